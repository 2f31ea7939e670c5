using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

/// <summary>
/// 下载新版本安装包(显示下载进度)，下载完成后交给系统安装
/// </summary>
public class InstallationApp : MonoBehaviour
{
    public static InstallationApp Init;
    public Slider DownLoadProgress;
    public Text ProgressText;

    string Url;
    string Version;

    /// <summary>
    /// 安装包保存路径
    /// </summary>
    public static string getUpdatFile(string version)
    {
        return GlobalClass.UpdateFile(version);
    }

    public static void Show(string url, string version)
    {
        if (Init == null)
        {
            GameObject go = Instantiate(Resources.Load("InstallationAppCanvas")) as GameObject;
            go.name = "InstallationAppCanvas";
            Init = go.GetComponent<InstallationApp>();
        }
        Init.Url = url;
        Init.Version = version;
        Init.StartCoroutine(Init.DownLoad());
    }

    IEnumerator DownLoad()
    {
        DownLoadProgress.value = 0;
        ProgressText.text = "正在下载新版本 " + Version;
        WWW NetworkObject = new WWW(Url);
        while (!NetworkObject.isDone)
        {
            DownLoadProgress.value = NetworkObject.progress;
            ProgressText.text = "正在下载新版本 " + Version + "  " + (int)(NetworkObject.progress * 100) + "%";
            yield return null;
        }

        if (!string.IsNullOrEmpty(NetworkObject.error))
        {
            UguiMessageBox.Show("提示", "安装包下载失败，是否重试？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(DownLoad());
                }
                else
                {
                    Destroy(gameObject);
                }
            });
            yield break;
        }

        string FilePath = getUpdatFile(Version);
        File.WriteAllBytes(FilePath + ".tmp", NetworkObject.bytes);
        if (File.Exists(FilePath))
        {
            File.Delete(FilePath);
        }
        File.Move(FilePath + ".tmp", FilePath);

        DownLoadProgress.value = 1;
        ProgressText.text = "下载完成，正在安装新版本 " + Version;
        Application.OpenURL("file://" + FilePath);
    }
}
