// Stand-in for Unity's UnityEngine.AudioClip, AudioSource and Microphone (engine not available here): no sound is made.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] sampleData = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, sampleData = new float[lengthSamples * channels] };

        // reads and writes wrap around the clip's end, as Unity's do
        public bool GetData(float[] data, int offsetSamples) => Copy(data, offsetSamples, false);
        public bool SetData(float[] data, int offsetSamples) => Copy(data, offsetSamples, true);

        bool Copy(float[] data, int offsetSamples, bool write)
        {
            if (data == null || sampleData.Length == 0) return false;
            int n = Math.Min(data.Length, sampleData.Length), at = offsetSamples * channels;
            for (int i = 0; i < n; i++)
            {
                int j = (at + i) % sampleData.Length;
                if (write) sampleData[j] = data[i]; else data[i] = sampleData[j];
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startedAt, pausedAt;

        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying => playing && !paused && clip != null && (loop || Time.time - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            paused = false;
            startedAt = Time.time;
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            if (!playing || paused) return;
            paused = true;
            pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt += Time.time - pausedAt;
        }
    }

    public static class Microphone
    {
        // Stand-in only: the WAV file that the one device "hears" (silence when unset).
        public static string InputFile;

        static AudioClip recording;
        static bool looping;
        static float startedAt;

        public static string[] devices => new[] { "Microphone (stand-in)" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            if (!string.IsNullOrEmpty(InputFile) && File.Exists(InputFile)) recording.SetData(ReadWav(InputFile, frequency, recording.samples), 0);
            looping = loop;
            startedAt = Time.time;
            return recording;
        }

        public static bool IsRecording(string deviceName) => recording != null && (looping || Time.time - startedAt < recording.length);

        public static int GetPosition(string deviceName)
        {
            if (recording == null || recording.samples == 0) return 0;
            long at = (long)((Time.time - startedAt) * recording.frequency);
            return (int)(looping ? at % recording.samples : Math.Min(at, recording.samples));
        }

        public static void End(string deviceName) => recording = null;

        // PCM 8/16/24/32-bit or float WAV, mixed to mono and resampled (nearest sample) to the given rate
        static float[] ReadWav(string path, int frequency, int maxSamples)
        {
            byte[] b = File.ReadAllBytes(path);
            int format = 1, chans = 1, rate = frequency, bits = 16, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4), body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, body);
                    chans = Math.Max(1, (int)BitConverter.ToInt16(b, body + 2));
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    int step = bits / 8, frames = Math.Min(size, b.Length - body) / (step * chans);
                    int count = (int)Math.Min(maxSamples, (long)frames * frequency / Math.Max(1, rate));
                    var output = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int frame = (int)((long)i * rate / frequency);
                        float sum = 0;
                        for (int c = 0; c < chans; c++)
                        {
                            int at = body + (frame * chans + c) * step;
                            sum += format == 3 ? BitConverter.ToSingle(b, at)
                                : bits == 8 ? (b[at] - 128) / 128f
                                : bits == 16 ? BitConverter.ToInt16(b, at) / 32768f
                                : bits == 24 ? ((b[at] << 8 | b[at + 1] << 16 | b[at + 2] << 24) >> 8) / 8388608f
                                : BitConverter.ToInt32(b, at) / 2147483648f;
                        }
                        output[i] = sum / chans;
                    }
                    return output;
                }
                pos = body + size + (size & 1);
            }
            return new float[0];
        }
    }
}
