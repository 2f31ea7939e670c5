using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视频播放(AVPro): 播放本地视频文件, 播放/暂停
/// </summary>
public class MyVideoPlayer : MonoBehaviour
{
    public MediaPlayer Player;
    public Toggle PlayToggle;
    public GameObject ErrorText;

    void Awake()
    {
        Player.Events.AddListener(OnMediaPlayerEvent);
    }

    public void Play(string file)
    {
        ErrorText.SetActive(false);
        if (Player.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, file, true))
        {
            PlayToggle.isOn = true;
        }
    }

    public void Stop()
    {
        Player.Stop();
        PlayToggle.isOn = false;
    }

    public void Clear()
    {
        Player.CloseVideo();
    }

    public void PlayAndPause(Toggle Tog)
    {
        if (Tog.isOn) Player.Play();
        else Player.Pause();
    }

    void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.FinishedPlaying:
                PlayToggle.isOn = false;
                break;
            case MediaPlayerEvent.EventType.Error:
                ErrorText.SetActive(true);
                break;
        }
    }
}
