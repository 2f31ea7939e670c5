/*
 * Checks a server for a newer build at startup, and again after long pauses. It then either
 * prompts the user to install it or reveals the start screen by activating appStart.
 * IGetServerVersion fetches an XML descriptor and compares its version with the running one
 * through NeedUpdate. It shows the prompt through ShowUpdateText only when no waiting box, message
 * box or running download is on screen; otherwise IWaitingMessage retries every two seconds. Every
 * path that does not install activates appStart. IsStart and PauseTime gate the re-check that
 * OnApplicationPause starts on resume.
 */
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using UGUI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace WELLELOR
{
    /// <summary>  
    /// 软件更新  
    /// </summary>  
    public class AppUpdate : MonoBehaviour
    {
        /// <summary>
        /// The first instance registers itself here, and FilePath is set only for that instance.
        /// </summary>
        public static AppUpdate Init;

        public AppStart appStart;

        private bool IsStart = false;

        /// <summary>
        /// Set when the app goes to the background and compared against the clock on resume.
        /// </summary>
        private DateTime PauseTime;

        /// <summary>
        /// Selects the Ok-only button style in ShowUpdateText; it is true when the server omits
        /// "force".
        /// </summary>
        private bool Mandatory;

        string Url = string.Empty;
        string serverVersion = string.Empty;
        string updateText = string.Empty;

        string FilePath;

        string ServiceUrl;

        void Awake()
        {
            ServiceUrl = GlobalClass.AppUpdateUrl + "/wellelor/version/";
            if (Init == null)
            {
                Init = this;
                FilePath = GlobalClass.persistentDataPath + "/NetVersion";
            }
            // Removes any installer file named for the running version; IO errors are ignored so
            // startup continues.
            string UpdateFile = GlobalClass.UpdateFile(Application.version);
            try
            {
                if (File.Exists(UpdateFile))
                {
                    File.Delete(UpdateFile);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 获取最后版本
        /// </summary>
        /// <returns></returns>
        string GetNetVersion()
        {
            // Returns the cached text, or null when nothing has been saved yet.
            if (File.Exists(FilePath))
            {
                return File.ReadAllText(FilePath);
            }
            return null;
        }

        void SaveNetVersion(string version)
        {
            File.WriteAllText(FilePath, version);
        }

        void Start()
        {
            StartCoroutine(IGetServerVersion());
        }

        IEnumerator IGetServerVersion()
        {
            UguiWaitingBox.Show("检查软件更新");
            // Yielding one frame lets the waiting box appear before the request starts.
            yield return null;

            string url = ServiceUrl + GlobalClass.Brand + "/pctouch-v";
            Debug.Log(url);
            WWW NetworkObject = new WWW(url);
            yield return NetworkObject;
            UguiWaitingBox.Close();

            bool IsMessage = false;
            if (string.IsNullOrEmpty(NetworkObject.error))
            {
                Debug.Log(NetworkObject.text);
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(NetworkObject.text);
                    // Expects a "note" root with an "xml" child. A missing node, or a missing
                    // version or link attribute, throws, and the catch turns that into a normal
                    // start.
                    XmlNode root = doc.SelectSingleNode("note/xml");
                    serverVersion = root.Attributes["version"].Value;
                    Url = root.Attributes["link"].Value;
                    updateText = (root.Attributes["content"] != null) ?
                        root.Attributes["content"].Value : string.Empty;
                    // A "force" value other than "1" makes the update optional; an absent
                    // attribute makes it mandatory.
                    Mandatory = (root.Attributes["force"] != null) ?
                         root.Attributes["force"].Value == "1" :
                         true;
                    // A non-numeric version segment makes int.Parse throw inside NeedUpdate, which
                    // also lands in the catch and starts the app.
                    if (NeedUpdate(serverVersion))
                    {
                        // Prompts only when nothing else is modal and no download is running, so
                        // two boxes never overlap.
                        if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                        {
                            if (FileDownload.Init == null)
                            {
                                IsMessage = true;
                                ShowUpdateText();
                            }
                            else
                            {
                                if (!FileDownload.Init.IsDownStart)
                                {
                                    IsMessage = true;
                                    ShowUpdateText();
                                }
                            }
                        }
                        // Defers the prompt while another box or a download is busy.
                        if(!IsMessage)
                        {
                            Debug.Log("waiting");
                            StartCoroutine(IWaitingMessage());
                        }
                    }
                    else
                    {
                        // Up to date: reveal the start screen.
                        appStart.gameObject.SetActive(true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    appStart.gameObject.SetActive(true);
                }
            }
            else
            {
                // Network error: start without updating.
                appStart.gameObject.SetActive(true);
            }

            // Marks the first check as done, so OnApplicationPause may schedule re-checks.
            IsStart = true;
        }

        /// <summary>
        /// Polls the same conditions as IGetServerVersion every two seconds, shows the prompt once,
        /// then ends.
        /// </summary>
        IEnumerator IWaitingMessage()
        {
            bool Message = false;
            yield return new WaitForSeconds(2);
            while (!Message)
            {
                if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                {
                    if (FileDownload.Init == null)
                    {
                        Message = true;
                        ShowUpdateText();
                    }
                    else
                    {
                        if (!FileDownload.Init.IsDownStart)
                        {
                            Message = true;
                            ShowUpdateText();
                        }
                    }
                }
                Debug.Log("WaitingMessage");
                yield return new WaitForSeconds(2);
            }
        }

        void ShowUpdateText()
        {
            // Mandatory prompt uses the Ok-only style; any result other than Ok still activates
            // appStart.
            if (Mandatory)
            {
                UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, UguiMessageButtonStyle.Ok,
               (Ubtn) =>
               {
                   if (Ubtn == UguiMessageButton.Ok)
                   {
                       // InstallationApp takes over the download and install, using the link and
                       // version read from the server.
                       InstallationApp.Show(Url, serverVersion);
                   }
                   else
                   {
                       appStart.gameObject.SetActive(true);
                   }
               });
            }
            else
            {
                Debug.Log("box1");
                // Optional prompt: Cancel starts the app, and any other result falls through the
                // switch doing nothing.
                UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, UguiMessageButtonStyle.OkAndCancel,
                     (Ubtn) =>
                     {
                         Debug.Log("box");
                         switch (Ubtn)
                         {
                             case UguiMessageButton.Ok:
                                 InstallationApp.Show(Url, serverVersion);
                                 break;
                             case UguiMessageButton.Cancel:
                                 appStart.gameObject.SetActive(true);
                                 break;
                         }
                     });
            }
        }

        /// <summary>
        /// 判断是否需要更新
        /// </summary>
        /// <param name="ServerVersion">"1.0.0"</param>
        /// <returns></returns>
        bool NeedUpdate(string ServerVersion)
        {
            // Compares dot-separated numeric segments from left to right, and the first differing
            // segment decides. Example: app "1.2" against server "1.2.1" matches segments 0 and 1
            // and ends the loop at i=2; the server still has a non-empty third segment, so the
            // result is true. App "1.3" against "1.2.9" returns false at i=1.
            string[] serve = ServerVersion.Split(new char[] { '.' });
            string[] app = GlobalClass.AppVersion.Split(new char[] { '.' });
            int i = 0;
            for (i = 0; i < app.Length; i++)
            {
                if (i > serve.Length - 1)
                {
                    // The server has fewer segments and all compared ones match, so "1.2.0"
                    // against "1.2" is not an update.
                    return false;
                }
                if (int.Parse(app[i]) < int.Parse(serve[i]))
                {
                    return true;
                }
                else if (int.Parse(app[i]) > int.Parse(serve[i]))
                {
                    return false;
                }
            }
            // Extra trailing server segments count as newer unless the last one is empty; for
            // example, "1.2." against "1.2" gives false.
            if (i < serve.Length && !string.IsNullOrEmpty(serve[serve.Length - 1]))
            {
                return true;
            }
            return false;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("OnapplicationPause:" + pauseStatus + ":" + IsStart);
            if (IsStart)
            {
                Debug.Log("OnapplicationPause:" + pauseStatus);
                if (!pauseStatus)
                {
                    // Re-checks only when the app was paused for more than an hour.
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
}
