// Stand-in for RenderHeads' AVPro Video MediaPlayer (a video player is a renderer: no frame is decoded or drawn).
// It opens the file (or URL), reads an MP4's duration and size from its header (10 s and 1280x720 when they cannot be
// read, e.g. for a URL), plays in simulated time and reports its state and events on the frames.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None, LoadFailed, DecodeFailed }

    [Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }

    public interface IMediaControl
    {
        void MuteAudio(bool mute);
        void SetVolume(float volume);
        bool IsPlaying();
        bool IsFinished();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
        int GetVideoWidth();
        int GetVideoHeight();
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPeristentDataFolder }

        const float StandInDurationMs = 10000f;

        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;
        public bool m_AutoStart = true;
        public bool m_Loop;
        public bool m_Muted;
        public float m_Volume = 1f;
        [SerializeField] MediaPlayerEvent m_events;

        bool opened, loading, ready, playing, finished;
        float durationMs, timeMs;
        int width, height;

        public MediaPlayerEvent Events { get { return m_events ?? (m_events = new MediaPlayerEvent()); } }
        public IMediaControl Control { get { return this; } }
        public IMediaInfo Info { get { return this; } }
        public bool VideoOpened { get { return opened; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path)) return false;
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            opened = loading = true;
            ready = playing = finished = false;
            durationMs = timeMs = 0;
            width = height = 0;
            return true;
        }

        public void Play() { if (opened) { playing = true; finished = false; } }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; }
        public void CloseVideo() { opened = loading = ready = playing = finished = false; }

        // The stand-in has no decoded frames: the texture comes back as it was given.
        public Texture2D ExtractFrame(Texture2D target, float timeSeconds = -1f, bool accurateSeek = true, int timeoutMs = 1000)
        {
            return target;
        }

        void Update()
        {
            if (loading) Load();
            else if (ready && playing)
            {
                timeMs += Time.deltaTime * 1000f;
                if (timeMs < durationMs) return;
                if (m_Loop) { timeMs %= durationMs; return; }
                timeMs = durationMs;
                playing = false;
                finished = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
        }

        void Load()
        {
            loading = false;
            string path = FullPath();
            bool url = path.Contains("://") && !path.StartsWith("file://");
            if (!url && path.StartsWith("file://")) path = path.Substring(7);
            if (!url && !File.Exists(path))
            {
                Debug.LogError("[AVProVideo] file not found: " + path);
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return;
            }
            durationMs = StandInDurationMs;
            width = 1280;
            height = 720;
            if (!url) ReadMp4Header(path);
            ready = true;
            if (m_AutoStart) playing = true;
            Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
            if (playing) Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
        }

        string FullPath()
        {
            switch (m_VideoLocation)
            {
                case FileLocation.RelativeToStreamingAssetsFolder: return Path.Combine(Application.streamingAssetsPath, m_VideoPath);
                case FileLocation.RelativeToDataFolder: return Path.Combine(Application.dataPath, m_VideoPath);
                case FileLocation.RelativeToPeristentDataFolder: return Path.Combine(Application.persistentDataPath, m_VideoPath);
                case FileLocation.RelativeToProjectFolder: return Path.Combine(Application.dataPath, "..", m_VideoPath);
                default: return m_VideoPath;
            }
        }

        // Duration from the 'mvhd' box and size from the first video 'tkhd' box of an MP4/MOV file's 'moov' box.
        void ReadMp4Header(string path)
        {
            try
            {
                using (var fs = File.OpenRead(path))
                {
                    var head = new byte[16];
                    while (fs.Position + 8 <= fs.Length)
                    {
                        long start = fs.Position;
                        fs.ReadExactly(head, 0, 8);
                        long size = Be(head, 0, 4);
                        string type = Encoding.ASCII.GetString(head, 4, 4);
                        if (size == 1) { fs.ReadExactly(head, 8, 8); size = Be(head, 8, 8); }
                        else if (size == 0) size = fs.Length - start;
                        if (size < 8) return;
                        if (type == "moov")
                        {
                            var moov = new byte[Math.Min(size, 1 << 24)];
                            fs.Position = start;
                            fs.ReadExactly(moov, 0, moov.Length);
                            ReadMoov(moov);
                            return;
                        }
                        fs.Position = start + size;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[AVProVideo] unreadable header, stand-in duration used: " + e.Message);
            }
        }

        void ReadMoov(byte[] b)
        {
            for (int i = 4; i + 5 < b.Length; i++)
            {
                if (b[i] != 'm' && b[i] != 't') continue;
                string type = Encoding.ASCII.GetString(b, i, 4);
                int p = i + 4; // version byte
                bool v1 = b[p] == 1;
                if (type == "mvhd" && p + (v1 ? 32 : 20) <= b.Length)
                {
                    long scale = Be(b, p + (v1 ? 20 : 12), 4);
                    long units = Be(b, p + (v1 ? 24 : 16), v1 ? 8 : 4);
                    if (scale > 0 && units > 0) durationMs = units * 1000f / scale;
                }
                else if (type == "tkhd" && p + (v1 ? 96 : 84) <= b.Length)
                {
                    int w = (int)(Be(b, p + (v1 ? 88 : 76), 4) >> 16), h = (int)(Be(b, p + (v1 ? 92 : 80), 4) >> 16);
                    if (w > 0 && h > 0) { width = w; height = h; return; }
                }
            }
        }

        static long Be(byte[] b, int at, int n)
        {
            long v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | b[at + i];
            return v;
        }

        public void MuteAudio(bool mute) { m_Muted = mute; }
        public void SetVolume(float volume) { m_Volume = volume; }
        public bool IsPlaying() { return ready && playing; }
        public bool IsFinished() { return finished; }
        public float GetDurationMs() { return durationMs; }
        public int GetVideoWidth() { return width; }
        public int GetVideoHeight() { return height; }
    }
}
