/*
 * Checks a remote version feed at startup and after long pauses, and prompts the user to update
 * when the server version is newer than the app's. Awake deletes any leftover update file for the
 * current version and claims the static Init slot. Start runs IGetServerVersion, which downloads
 * an XML note, caches its version to a local file and reads its link, content and force
 * attributes. FaceShow uses the cached version to decide whether to reveal FaceLoginBtn. When the
 * server version is newer, the prompt appears at once if nothing blocks it; otherwise
 * IWaitingMessage retries every two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System;

public class AppUpdate : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it alone and never set their
    /// own FilePath.
    /// </summary>
    public static AppUpdate Init = null;
    public GameObject FaceLoginBtn;
    /// <summary>
    /// Becomes true once the first version check has ended, whether it succeeded or not; until then
    /// OnApplicationPause ignores pause events.
    /// </summary>
    bool IsStart;
    /// <summary>
    /// Time of the last pause, compared on resume to decide whether more than an hour has passed.
    /// </summary>
    DateTime PauseTime;

    string Url = string.Empty;
    string serverVersion = string.Empty;
    string updateText = string.Empty;
    /// <summary>
    /// Taken from the note's force attribute: true when the attribute is "1" and also when the
    /// attribute is absent.
    /// </summary>
    bool Mandatory;

    /// <summary>
    /// Local file that holds the last version string received from the server.
    /// </summary>
    string FilePath;

    public static bool FaceEnable;


    private void Awake()
    {
        try
        {
            // Any failure while deleting is swallowed, so startup continues.
            if (File.Exists(InstallationApp.getUpdatFile(GlobalClass.AppVersion)))
            {
                File.Delete(InstallationApp.getUpdatFile(GlobalClass.AppVersion));
            }
        }
        catch { }


        if (Init == null)
        {
            FaceLoginBtn.SetActive(false);
            Init = this;
            FilePath = GlobalClass.persistentDataPath + "/NetVersion";
        }
    }

    void FaceShow()
    {
        // Ver is null when no version has ever been cached, so the button stays hidden until a
        // check has succeeded at least once.
        string Ver = GetNetVersion();
        if (Ver != null)
        {
            // The button is shown when the cached version equals the app version or is newer; for
            // example, app 1.2 with cached 1.1 leaves it hidden, because NeedUpdate returns false.
            if (Ver == GlobalClass.AppVersion || NeedUpdate(Ver))
            {
                FaceLoginBtn.SetActive(true);
                FaceEnable = true;
            }
        }
    }

    string GetNetVersion()
    {
        if (File.Exists(FilePath))
        {
            return File.ReadAllText(FilePath);
        }
        else
        {
            return null;
        }
    }

    void SaveNetVersion(string version)
    {
        // Overwrites the whole file, so only the latest server version is kept.
        File.WriteAllText(FilePath, version);
    }


    string ServiceUrl;
    void Start()
    {
        StartCoroutine(IGetServerVersion());
    }

    IEnumerator IGetServerVersion()
    {
        yield return 0;
        ServiceUrl = GlobalClass.AppUpdateUrl + "/pzb/version/";
        // Produces AppUpdateUrl + "/pzb/version/" + brand + "/android-v", because GetAppPlatform
        // always returns "android".
        ServiceUrl += UserDataHelper.AppBrand + "/" + GetAppPlatform() + "-v";

        WWW NetworkObject = new WWW(ServiceUrl);
        Debug.Log(ServiceUrl);
        // Suspends until the download finishes; error is empty on success.
        yield return NetworkObject;
        var IsMessage = false;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            Debug.Log(NetworkObject.text);
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(NetworkObject.text);
                // A missing node or a missing version or link attribute throws here or below; the
                // empty catch then ends the check without a prompt.
                XmlNode note = xd.SelectSingleNode("note/xml");
                serverVersion = note.Attributes["version"].Value;
                // The version is cached and FaceShow is rechecked before link is read, so a note
                // with no link still updates the cache.
                SaveNetVersion(serverVersion);
                FaceShow();
                Url = note.Attributes["link"].Value;
                updateText = note.Attributes["content"] != null ? note.Attributes["content"].Value : string.Empty;
                Mandatory = note.Attributes["force"] != null ? note.Attributes["force"].Value == "1" : true;


                if (NeedUpdate(serverVersion))
                {
                    // The prompt is shown only when no waiting box or message box is open and
                    // either there is no FileDownloaded instance or it reports no active download.
                    if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                    {
                        if (FileDownloaded.Init == null)
                        {
                            IsMessage = true;
                            ShowUpdateText();
                        }
                        else if (!FileDownloaded.Init.GetDownState())
                        {
                            IsMessage = true;
                            ShowUpdateText();
                        }
                    }


                    // If anything blocked the prompt, polling takes over.
                    if (!IsMessage)
                    {
                        Debug.Log("waiting");
                        StartCoroutine(IWaitingMessage());
                    }
                }
            }
            catch { }
        }
        // Set even when the request or the parsing failed.
        IsStart = true;
    }

    IEnumerator IWaitingMessage()
    {
        bool Message = false;
        yield return new WaitForSeconds(2);
        // Polls every two seconds with no limit until the prompt can be shown.
        while (!Message)
        {
            if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
            {
                if (FileDownloaded.Init == null)
                {
                    Message = true;
                    ShowUpdateText();
                }
                else if (!FileDownloaded.Init.GetDownState())
                {
                    Message = true;
                    ShowUpdateText();
                }
            }
            Debug.Log("WaitingMessage");
            yield return new WaitForSeconds(2);
        }
    }

    void ShowUpdateText()
    {
        // Both branches show the same text and button labels; only the style differs, Ok alone
        // when mandatory and OkAndCancel otherwise. Only the Ok button starts InstallationApp.Show
        // with the link and version.
        if (Mandatory)
        {
            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, UguiMessageButtonStyle.Ok, Ubtn =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    InstallationApp.Show(Url, serverVersion);
                }
            });
        }
        else
        {
            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, UguiMessageButtonStyle.OkAndCancel, Ubtn =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    InstallationApp.Show(Url, serverVersion);
                }
            });
        }
    }

    string GetAppPlatform()
    {
        return "android";
    }

    /// <summary>
    /// Compares the dot-separated numeric parts from left to right, and the first part that differs
    /// decides. For example, local 1.2 against server 1.3 gives true, local 1.2.1 against server
    /// 1.2 gives false, equal versions give false, and local 1.2 against server 1.2.1 gives true
    /// because the server has a further non-empty part. A non-numeric part makes int.Parse throw.
    /// </summary>
    bool NeedUpdate(string ServerVersion)
    {
        string[] NowVersion = ServerVersion.Split('.');
        string[] myVersion = GlobalClass.AppVersion.Split('.');

        int i = 0;
        for (; i < myVersion.Length; i++)
        {
            if (i > NowVersion.Length - 1)
                return false;

            if (int.Parse(myVersion[i]) < int.Parse(NowVersion[i]))
                return true;

            if (int.Parse(myVersion[i]) > int.Parse(NowVersion[i]))
                return false;
        }

        if (i < NowVersion.Length)
        {
            if (!string.IsNullOrEmpty(NowVersion[NowVersion.Length - 1]))
            {
                return true;
            }
        }
        return false;
    }

    //退出超过1小时重新刷新网络版本
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnapplicationPause:" + pauseStatus + ":" + IsStart);
        if (IsStart)
        {
            Debug.Log("OnapplicationPause:" + pauseStatus);
            if (!pauseStatus)
            {

                // Refreshes the check only when the app resumes more than one hour after the
                // recorded pause time.
                if (DateTime.Now.AddHours(-1) > PauseTime)
                {
                    StartCoroutine(IGetServerVersion());
                }
            }
            else
            {
                PauseTime = DateTime.Now;
            }
        }
    }
}
