/*
 * Records speech from the first microphone and posts it to a speech-recognition service, then puts
 * the recognized text into a caller's InputField. Show creates the canvas and hands it the field.
 * StartRecording and EndRecording are driven by the talk button. Update counts the seconds and
 * stops the recording by itself after ten. EndRecording trims the looping clip to the captured
 * samples, turns them into 16-bit PCM bytes and starts UploadAli. UploadAli signs the request,
 * parses the reply into ASRResult and resets the button. The WAV helpers build a 44-byte header
 * either in a file or in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using DG.Tweening;
using System.IO;
using System.Text;
using System.Security;

public class ASRController : MonoBehaviour {

    public RectTransform Box;
    public Text TimeText;
    /// <summary>
    /// Number of samples per channel actually captured, set by EndRecording and read by
    /// GetRecordData and SaveRecordData to trim the clip.
    /// </summary>
    int Length;
    AudioClip m_clip;
    bool isRecording;
    /// <summary>
    /// Seconds since recording started, added up in Update.
    /// </summary>
    float audioTime;


    public Button ListenBtn;
    InputField ResultInputField;

    public string AccessKeyID = string.Empty;
    public string AccessKeySecret = string.Empty;
    public string MicrophoneDevices = string.Empty;
    /// <summary>
    /// Endpoint that UploadAli posts the audio to; AccessKeyID and AccessKeySecret sign that
    /// request.
    /// </summary>
    public string Url = "https://nlsapi.aliyun.com/recognize?model=chat&version=2.0";
    /// <summary>
    /// 显示
    /// </summary>
    public static void Show(InputField Field)
    {
        GameObject Prefab = Instantiate(Resources.Load("ASRCanvas")) as GameObject;
        Prefab.GetComponent<ASRController>().ResultInputField = Field;
    }
    // Use this for initialization
    void Start()
    {
        Box.DOAnchorPosY(0, 0.3f);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, resets the talk button and timer and ends any recording still running,
        // without uploading it.
        if (!pauseStatus)
        {
            TimeText.text = string.Empty;
            audioTime = 0;
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
            if (Microphone.devices.Length > 0 && Microphone.IsRecording(MicrophoneDevices))
            {
                isRecording = false;
                Microphone.End(MicrophoneDevices);
            }
        }
    }

    // 开始录音
    public void StartRecording()
    {
        if (Microphone.devices.Length > 0)
        {
            MicrophoneDevices = Microphone.devices[0];
            TimeText.text = "0S";
            // Opens a looping 10-second, 16000 Hz buffer; once it is full, recording wraps around
            // to its start, which is why Update stops it after ten seconds.
            m_clip = Microphone.Start(MicrophoneDevices, true, 10, 16000);
            isRecording = true;
            audioTime = 0;
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "录音中...";
        }
    }
    // 结束录音
    public void EndRecording()
    {
        if (Microphone.devices.Length > 0 && Microphone.IsRecording(MicrophoneDevices))
        {
            isRecording = false;
            // At 10 seconds or more the whole buffer counts; before that the microphone position
            // gives the samples written so far, e.g. 3 seconds at 16000 Hz gives 48000.
            Length = audioTime >= 10 ? m_clip.samples : Microphone.GetPosition(MicrophoneDevices);
            Microphone.End(MicrophoneDevices);
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "识别中...";
            // If nothing was captured, the button goes back to its idle text and no upload starts.
            if (Length > 0)
            {
                StartCoroutine(UploadAli(GetRecordData(m_clip)));
            }
            else
            {
                TimeText.text = string.Empty;
                ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
            }
        }
    }
    void Update()
    {
        if (isRecording)
        {
            audioTime += Time.deltaTime;
            TimeText.text = audioTime.ToString("0.0") + "S";
            // Stops just past 10 seconds; clearing isRecording first keeps later frames from
            // counting on while EndRecording runs.
            if (audioTime > 10)
            {
                isRecording = false;
                EndRecording();
            }
        }
    }
    /// <summary>
    /// Copies the first Length * channels floats of the looping clip into a new clip of exactly
    /// Length samples and returns that clip as raw PCM bytes, with no WAV header. audioBytes2 is
    /// computed but not read.
    /// </summary>
    byte[] GetRecordData(AudioClip beforeclip)
    {
        byte[] audioBytes2 = GetClipData(beforeclip);

        float[] sound = new float[beforeclip.samples * beforeclip.channels];
        beforeclip.GetData(sound, 0);
        float[] newsound = new float[Length * beforeclip.channels];
        for (int i = 0; i < newsound.Length; i++)
        {
            newsound[i] = sound[i];
        }
        AudioClip cl = AudioClip.Create(beforeclip.name, Length, beforeclip.channels, beforeclip.frequency, false);

        cl.SetData(newsound, 0);
        return GetClipData(cl);
    }


    /// <summary>
    /// Trims the clip in the same way as GetRecordData and writes it to ASR.wav under the
    /// persistent data path.
    /// </summary>
    public void SaveRecordData(AudioClip beforeclip)
    {
        byte[] audioBytes2 = GetClipData(beforeclip);

        float[] sound = new float[beforeclip.samples * beforeclip.channels];
        beforeclip.GetData(sound, 0);
        float[] newsound = new float[Length * beforeclip.channels];
        for (int i = 0; i < newsound.Length; i++)
        {
            newsound[i] = sound[i];
        }

        AudioClip cl = AudioClip.Create(beforeclip.name, Length, beforeclip.channels, beforeclip.frequency, false);

        cl.SetData(newsound, 0);


        using (FileStream fileStream = CreateEmpty(GlobalClass.persistentDataPath + "/ASR.wav"))
        {
            // Audio goes in first and the header second, because WriteHeader reads the final
            // stream length for the RIFF chunk size.
            ConvertAndWrite(fileStream, cl);

            WriteHeader(fileStream, cl);
        }

    }

    /// <summary>
    /// Overwrites the 44 placeholder bytes at the start of the stream with a PCM WAV header. For a
    /// 16000 Hz mono clip the byte rate is 16000 * 1 * 2 = 32000 and the block align is 2.
    /// </summary>
    private void WriteHeader(FileStream stream, AudioClip clip)
    {
        int hz = clip.frequency;
        int channels = clip.channels;
        int samples = clip.samples;

        stream.Seek(0, SeekOrigin.Begin);

        Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
        stream.Write(riff, 0, 4);

        // The RIFF size counts every byte after the first eight: the file length minus "RIFF" and
        // this size field.
        Byte[] chunkSize = BitConverter.GetBytes(stream.Length - 8);
        stream.Write(chunkSize, 0, 4);

        Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
        stream.Write(wave, 0, 4);

        Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
        stream.Write(fmt, 0, 4);

        Byte[] subChunk1 = BitConverter.GetBytes(16);
        stream.Write(subChunk1, 0, 4);

        UInt16 two = 1;
        // Format code 1 marks uncompressed PCM.
        Byte[] audioFormat = BitConverter.GetBytes(two);
        stream.Write(audioFormat, 0, 2);

        // GetBytes of an int gives four bytes; only the first two are written, which hold the
        // value on a little-endian platform.
        Byte[] numChannels = BitConverter.GetBytes(channels);
        stream.Write(numChannels, 0, 2);

        Byte[] sampleRate = BitConverter.GetBytes(hz);
        stream.Write(sampleRate, 0, 4);

        Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2);
        stream.Write(byteRate, 0, 4);

        UInt16 blockAlign = (ushort)(channels * 2);
        stream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

        UInt16 bps = 16;
        Byte[] bitsPerSample = BitConverter.GetBytes(bps);
        stream.Write(bitsPerSample, 0, 2);

        Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
        stream.Write(datastring, 0, 4);

        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        stream.Write(subChunk2, 0, 4);

    }
    /// <summary>
    /// Reserves room for the header with 44 zero bytes so that sample data starts at byte 44. The
    /// caller owns the returned stream and must dispose it.
    /// </summary>
    FileStream CreateEmpty(string filepath)
    {
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();

        for (int i = 0; i < 44; i++)
        {
            fileStream.WriteByte(emptyByte);
        }

        return fileStream;
    }

    private void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {

        // The buffer holds clip.samples floats, one per sample frame, so this matches the clip's
        // data only for a mono clip.
        float[] samples = new float[clip.samples];

        clip.GetData(samples, 0);

        Int16[] intData = new Int16[samples.Length];
        //converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

        Byte[] bytesData = new Byte[samples.Length * 2];
        //bytesData array is twice the size of
        //dataSource array because a float converted in Int16 is 2 bytes.

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            // Scales the -1..1 float range to 16-bit integers; for example 0.5 becomes 16383.
            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = new Byte[2];
            byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }

        fileStream.Write(bytesData, 0, bytesData.Length);
    }
    /// <summary>
    /// 提取byte数组
    /// </summary>
    public static byte[] GetClipData(AudioClip clip)
    {
        if (clip == null)
        {
            return null;
        }

        float[] samples = new float[clip.samples];

        clip.GetData(samples, 0);

        byte[] outData = new byte[samples.Length * 2];

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            short tempShort = (short)(samples[i] * rescaleFactor);

            byte[] tempData = System.BitConverter.GetBytes(tempShort);

            outData[i * 2] = tempData[0];
            outData[i * 2 + 1] = tempData[1];
        }
        if (outData == null || outData.Length <= 0)
        {
            return null;
        }
        return outData;
    }
    /// <summary>
    /// 生成wav文件byte[]
    /// </summary>
    public static byte[] EncodeToWAV(AudioClip clip)
    {
        byte[] clipBytes = null;
        using (MemoryStream fs = new MemoryStream())
        {
            #region 写入44字节音频头
            fs.Write(new byte[44], 0, 44);
            #endregion

            #region 写入话筒数据
            byte[] bytes = GetClipData(clip);
            fs.Write(bytes, 0, bytes.Length);
            #endregion

            #region 填入音频头
            fs.Seek(0, SeekOrigin.Begin);

            byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
            fs.Write(riff, 0, 4);
            byte[] chunkSize = BitConverter.GetBytes(fs.Length - 8);
            fs.Write(chunkSize, 0, 4);
            byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
            fs.Write(wave, 0, 4);
            byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
            fs.Write(fmt, 0, 4);
            byte[] subChunk1 = BitConverter.GetBytes(16);
            fs.Write(subChunk1, 0, 4);
            UInt16 two = 1;
            byte[] audioFormat = BitConverter.GetBytes(two);
            fs.Write(audioFormat, 0, 2);
            byte[] numChannels = BitConverter.GetBytes(clip.channels);
            fs.Write(numChannels, 0, 2);
            byte[] sampleRate = BitConverter.GetBytes(clip.frequency);
            fs.Write(sampleRate, 0, 4);
            byte[] byteRate = BitConverter.GetBytes(clip.frequency * clip.channels * 2);
            fs.Write(byteRate, 0, 4);
            UInt16 blockAlign = (ushort)(clip.channels * 2);
            fs.Write(BitConverter.GetBytes(blockAlign), 0, 2);
            UInt16 bps = 16;
            byte[] bitsPerSample = BitConverter.GetBytes(bps);
            fs.Write(bitsPerSample, 0, 2);
            byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
            fs.Write(datastring, 0, 4);
            byte[] subChunk2 = BitConverter.GetBytes(clip.samples * clip.channels * 2);
            fs.Write(subChunk2, 0, 4);

            #endregion
            clipBytes = fs.ToArray();
        }
        return clipBytes;
    }

    /// <summary>
    /// 上传阿里云
    /// </summary>
    IEnumerator UploadAli(byte[] body)
    {
        // The button stays disabled until the reply is handled, so no second upload can start
        // meanwhile.
        ListenBtn.interactable = false;
        TimeText.text = "识别中...";
        // The "r" format gives an RFC 1123 GMT date; the same string goes into the signature and
        // into the date header, so they must match.
        string date = DateTime.Now.ToUniversalTime().ToString("r");
        int Lenght = body.Length;
        Debug.Log(body.Length);
        string method = "POST";
        string accept = "application/json";
        string content_type = "audio/wav;samplerate=16000";
        string bodyMd5 = MD5Base64(body);
        // The signed field is the Base64 MD5 of the Base64 MD5 string of the body, not the body's
        // MD5 itself.
        string md52 = MD5Base64(Encoding.UTF8.GetBytes(bodyMd5));

        // The string to sign is method, accept, digest, content type and date, joined by newlines
        // in this order.
        string feature = method + "\n" + accept + "\n" + md52 + "\n" + content_type + "\n" + date;

        string stringToSign = HMACSha1(feature, AccessKeySecret);

        WWWForm message = new WWWForm();
        string trimUrl = Url;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Dataplus " + AccessKeyID + ":" + stringToSign);
        headers.Add("accept", accept);
        headers.Add("content-type", content_type);
        headers.Add("date", date);
        headers.Add("Content-Lenght", Lenght.ToString());

        WWW post = new WWW(trimUrl, body, headers);
        yield return post;
        if (string.IsNullOrEmpty(post.error))
        {
            // A reply without error_code counts as success; only a non-empty result reaches the
            // field, where onEndEdit is also invoked so listeners react as if the user had typed
            // it.
            ASRResult result = JsonUtility.FromJson<ASRResult>(post.text);

            if (string.IsNullOrEmpty(result.error_code))
            {
                if (ResultInputField != null)
                {
                    if (result.result != string.Empty)
                    {
                        ResultInputField.text = result.result;
                        if (ResultInputField.onEndEdit != null)
                        {
                            ResultInputField.onEndEdit.Invoke(result.result);
                        }
                    }
                    else
                    {
                        UguiNoticeBox.Show("很抱歉，我听不到你在说什么");
                    }
                }
            }
            Debug.Log(post.text);
        }
        else
        {
            UguiMessageBox.Show("提示", "识别失败，请重试");
        }
        // Runs on every outcome, so the button and timer always return to their idle state.
        TimeText.text = string.Empty;
        ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
        ListenBtn.interactable = true;
    }
    /// <summary>
    /// 百度
    /// </summary>
    IEnumerator BaiduAI(byte[] body)
    {
        string speech = Convert.ToBase64String(body);
        string json = "{" + "\"format\":\"pcm\",\"rate\":16000,\"dev_pid\":1536,\"channel\":1,\"token\":YOUR_BAIDU_TOKEN," +
             "\"cuid\":" + GlobalClass.DevId + ",\"len\":" + body.Length + ",\"speech\":" + speech + ", " + "}";
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("content-type", "application/json");
        WWW post = new WWW("https://vop.baidu.com/server_api", ASCIIEncoding.UTF8.GetBytes(json), headers);
        yield return post;
        if (string.IsNullOrEmpty(post.error))
        {
            Debug.Log(post.text);
        }
        else
        {
            Debug.Log(post.error);
        }
    }


    /// <summary>
    /// Returns the MD5 of the bytes as a Base64 string, 24 characters for the 16-byte hash.
    /// </summary>
    public static string MD5Base64(byte[] EncryptByte)
    {
        MD5 MD5Hash = new MD5CryptoServiceProvider();

        string EncryptStr = string.Empty;
        EncryptStr = System.Convert.ToBase64String(MD5Hash.ComputeHash(EncryptByte));
        return EncryptStr;
    }
    /// <summary>
    /// Keys HMAC-SHA1 with the UTF-8 bytes of the key and returns the Base64 of the 20-byte hash.
    /// </summary>
    public static string HMACSha1(string data, string key)
    {
        HMACSHA1 hmac1 = new HMACSHA1(Encoding.UTF8.GetBytes(key));
        byte[] datas = System.Text.Encoding.UTF8.GetBytes(data);
        byte[] hashValue = hmac1.ComputeHash(datas);
        return Convert.ToBase64String(hashValue);
    }


    public void Close()
    {
        // Slides the box down and destroys the canvas once the 0.3 second tween ends.
        Box.DOAnchorPosY(-100, 0.3f).OnComplete(() =>
          {
              Destroy(gameObject);
          });
    }

}
/// <summary>
/// Filled by JsonUtility from the reply, whose keys must match these field names; result holds the
/// recognized text.
/// </summary>
public class ASRResult
{
    public string request_id;
    public string result;
    public string status;
    public string error_code;
    public string error_message;

}
