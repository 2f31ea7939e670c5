/*
 * Checks the local resource files against a server manifest at startup, downloads whatever is
 * needed and rebuilds the scene database before loading the "Main" scene. TestingFiles sets the
 * paths and target version and starts the ITestingFiles coroutine. That coroutine compares the
 * combined local version with the new one and, when they match, looks for missing manifest
 * entries; the resulting State decides which message box is shown. DownZipFile fetches a fresh
 * manifest into the temp path, and DownFile starts DownFileThread on a background thread. That
 * thread writes DownProgress, DownMaxProgress, Message, netSpeedState and SecondDownLoadLength,
 * which Update and NetSpeed read on the main thread to drive the slider and speed text.
 * TestingFiles must run first, because it sets the paths every later step uses.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml;
using System.Net;
using UnityEngine.UI;


/// <summary>
/// Unity component that owns the update flow; the static Init refers to the first instance whose
/// Awake runs.
/// </summary>
public class FileDownloaded : MonoBehaviour {

    /// <summary>
    /// GetPlatform maps each value to the "type" field sent with the manifest request.
    /// </summary>
    public enum AppPlatform
    {
        Ios,
        Android,
        Windows
    }
    /// <summary>
    /// Awake overwrites this serialized value with Android before anything reads it.
    /// </summary>
    public AppPlatform Platform = AppPlatform.Windows;

    /// <summary>
    ///表示本地文件的状态，通过状态判断是否需要下载
    /// </summary>
    [Header("文件检测状态"),Tooltip("表示本地文件的状态，通过状态判断是否需要下载")]
    public State DownloadedState;
    /// <summary>
    /// OK loads Main directly; Update and First fetch a new manifest through DownZipFile; Defect
    /// reuses the installed manifest through DownFile. When the versions match and nothing is
    /// missing, ITestingFiles does not assign a state, so the previous value (the inspector value
    /// on a first run) decides the branch.
    /// </summary>
    public enum State
    {
        OK,
        Update,
        Defect,
        First
    }
    [System.NonSerialized]
    public string NewVersion = string.Empty;
    [Header("登录窗体")]
    public GameObject LoginWindow;
    public GameObject UpdateServerUI;
    [Header("下载窗体")]
    public GameObject DownLoadWindow;
    /// <summary>
    /// Set by the worker thread when downloading begins; Update does nothing until it is true.
    /// </summary>
    private bool IsDownStart = false;
    /// <summary>
    /// Set to the manifest's xml node count plus scene node count plus one. For example, 10 files
    /// and 4 scenes give 15: each loop iteration adds one to DownProgress and the final step adds
    /// the last one.
    /// </summary>
    private int DownMaxProgress = 0;
    /// <summary>
    /// Incremented exactly once per manifest node and once at the end, so reaching DownMaxProgress
    /// marks completion for Update.
    /// </summary>
    private int DownProgress = 0;
    public Slider DownLoadProgress;
    [System.NonSerialized]
    public string Message;
    /// <summary>
    /// Background thread running DownFileThread; OnDestroy waits for it before the component goes
    /// away.
    /// </summary>
    private System.Threading.Thread DownThread;
    private String FilePath;
    /// <summary>
    /// Byte counter added to by DownBigFile on the worker thread, then read and zeroed once a
    /// second by NetSpeed.
    /// </summary>
    private int SecondDownLoadLength = 0;
    /// <summary>
    /// Hand-off flag: the worker sets Start or Stop, and Update turns these into InvokeRepeating or
    /// CancelInvoke on the main thread, then moves the flag to Playing or Default so each request
    /// is acted on once.
    /// </summary>
    private NetSpeedState netSpeedState = NetSpeedState.Default;
    public enum NetSpeedState
    {
        Start,
        Stop,
        Playing,
        Default
    }
    /// <summary>
    /// Shown as an approximate size in the First-state prompts when not null or empty.
    /// </summary>
    public static string DownLoadSize;
    public static FileDownloaded Init;

    /// <summary>
    /// Temp location where DownZipFile writes the freshly fetched manifest before DownFileThread
    /// moves it over ZipsPath.
    /// </summary>
    private string TempZipsPath;
    private string ZipsPath;
    /// <summary>
    /// Prefixed to the progress messages shown during download.
    /// </summary>
    private string AppName;

    /// <summary>
    /// Registers the first instance as Init, publishes the platform to GlobalClass.App_Type and
    /// empties the temporary cache folder.
    /// </summary>
    void Awake()
    {
        if (Init == null)
            Init = this;
        AppName = Application.productName;
        //获取机型
        Platform = AppPlatform.Android;
        GlobalClass.App_Type = Platform;

        //删除系统产生的文件
        CleanCache();
    }

    public bool GetDownState()
    {
        // Lets other code learn whether DownFileThread has started.
        return IsDownStart;
    }
    /// <summary>
    /// 检查文件是否需要更新
    /// </summary>
    public void TestingFiles(string newVersion)
    {
        // The paths must be set before the coroutine starts, because GetLocalVersion and the later
        // steps read ZipsPath, TempZipsPath and FilePath.
        TempZipsPath = GlobalClass.GetBrand_TempPath() + "/zips.xml";
        ZipsPath = GlobalClass.GetBrand_FilePath() + "/zips.xml";
        FilePath = GlobalClass.GetApp_FilePath();
        NewVersion = newVersion;
        StartCoroutine(ITestingFiles());
    }

    public string GetPlatform()
    {
        string platform = string.Empty;
        // An unmatched value would return the empty string.
        switch (Platform)
        {
            case AppPlatform.Ios:
                platform = "iphone";
                break;
            case AppPlatform.Android:
                platform = "androidphone";
                break;
            case AppPlatform.Windows:
                platform = "pc";
                break;
        }
        return platform;
    }

    /// <summary>
    /// Chooses the download state, hides the login window and shows a prompt suited to the state
    /// and the current network reachability. Accepting starts DownZipFile or DownFile, skipping
    /// loads Main, and the back options reactivate the login window.
    /// </summary>
    System.Collections.IEnumerator ITestingFiles()
    {
        string LocalVersion = string.Empty;
        // Returns false when zips.xml is missing or, for roles other than "5", when the personal
        // products_content.xml is missing; either case leads to State.First.
        bool isExist = GetLocalVersion(out LocalVersion);

        if (isExist)
        {
            if (LocalVersion == NewVersion)
            {
                // The missing-file scan runs inside a WaitForThreadedTask delegate at normal
                // priority, and the state switch below runs after the coroutine yields on it.
                yield return new WaitForThreadedTask(delegate
                {
                    DataHelper DBHelper = new DataHelper();
                    //表示本地文件
                    Dictionary<string, string> Loacl_FileList = GetLoaclFiles();
                    XmlDocument document = new XmlDocument();
                    document.Load(ZipsPath);
                    // Walks xml and scene children in document order; the first missing entry sets
                    // Defect and stops the scan.
                    XmlNodeList SceneNodes = document.SelectSingleNode("note").ChildNodes;
                    foreach (XmlNode node in SceneNodes)
                    {
                        if (node.Name == "xml")
                        {
                            if (Loacl_FileList.ContainsKey(node.Attributes["title"].Value) == false)
                            {
                                // For role "5", missing personal files and the brand
                                // products_menu.xml and products_content.xml are not treated as
                                // defects, matching GetLoaclFiles, which leaves them out of the
                                // local list for that role.
                                if (UserDataHelper.Role == "5")
                                {
                                    if (node.Attributes["title"].Value.Contains("user/" + UserDataHelper.User_Name) || node.Attributes["title"].Value == UserDataHelper.Brand + "/xml/products_menu.xml" ||
                                        node.Attributes["title"].Value == UserDataHelper.Brand + "/xml/products_content.xml")
                                    {
                                        continue;
                                    }
                                }
                                DownloadedState = State.Defect;
                                Debug.Log(node.Attributes["title"].Value);
                                break;
                            }
                        }
                        else if (node.Name == "scene")
                        {
                            // Scene entries are checked against the database by their "id"
                            // attribute, not against files.
                            if (DBHelper.ExistsScene(node.Attributes["id"].Value) == false)
                            {
                                DownloadedState = State.Defect;
                                break;
                            }
                        }
                    }
                    // Releases the database helper created for this scan.
                    DBHelper.Close();
                }, System.Threading.ThreadPriority.Normal);

            }
            else
            {
                DownloadedState = State.Update;
            }
        }
        else
        {
            DownloadedState = State.First;
        }
        // Hidden before any prompt; the cancel and back handlers below show it again where the
        // flow returns to login.
        LoginWindow.SetActive(false);

        // Update and First fetch a new manifest first; Defect downloads against the manifest
        // already installed.
        switch (DownloadedState)
        {
            case State.Update:
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork://wifi
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件，是否需要更新？", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownZipFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork://3g/4g
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,是否需要更新？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownZipFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    // With no network the Ok button is relabelled as a back action and only
                    // restores the login window.
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,但当前网络不可用，如果需要更新，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    LoginWindow.SetActive(true);
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                }
                break;
            case State.OK:
                SceneManager.LoadScene("Main");
                break;
            case State.Defect:
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork://wifi
                        UguiMessageBox.Show("提示", "检测到本地文件不全，是否需要继续下载？", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork://3g/4g
                        UguiMessageBox.Show("提示", "检测到本地文件不全,是否需要继续下载？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到本地文件不全,但当前网络不可用，如果需要继续下载，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    LoginWindow.SetActive(true);
                                    break;
                                case (UguiMessageButton.Cancel):
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                }
                break;
            // For a first install, skipping is not offered: Cancel returns to the login window
            // instead of loading Main.
            case State.First:
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork://wifi
                        UguiMessageBox.Show("提示", "需要下载资源文件，确认下载吗"+ (!string.IsNullOrEmpty(DownLoadSize) ? ("\n(约"+ DownLoadSize + ")"):string.Empty), new string[] { "下载", "返回" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownZipFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    LoginWindow.SetActive(true);
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork://3g/4g
                        UguiMessageBox.Show("提示", "需要下载资源文件，确认下载吗\n(您当前使用的是移动网络，可能会消耗您的流量)"+ (!string.IsNullOrEmpty(DownLoadSize) ? ("\n(约" + DownLoadSize + ")") : string.Empty), new string[] { "下载", "返回" }, UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                        {
                            switch (Ubtn)
                            {
                                case (UguiMessageButton.Ok):
                                    DownZipFile();
                                    break;
                                case (UguiMessageButton.Cancel):
                                    LoginWindow.SetActive(true);
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.NotReachable:
                        // Offline first install has a single button, which leads back to login.
                        UguiMessageBox.Show("提示", "需要同步服务器数据，当前网络不可用，请开启网络（建议在Wifi环境下同步）", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubtn)
                        {
                            LoginWindow.SetActive(true);
                        });
                        break;
                }
                break;
        }


    }

    /// <summary>
    /// Posts the manifest request built from brand, user and platform, waits for the response in a
    /// waiting box, then stores it with URLs rewritten and continues into DownFile.
    /// </summary>
    void DownZipFile()
    {
        // Hidden while the manifest is fetched; the last callback passed to UguiWaitingBox.Show
        // restores it according to GlobalClass.IsEnableVR.
        LoginController.Init.VRButton.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("a", "rlistxml2");
        form.AddField("brandid", UserDataHelper.Brand);
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("type", GetPlatform());
        form.AddField("panoramic", "true");
        form.AddField("layout", "1");
        form.AddField("appversion", "7.0");
        WWW www = new WWW(GlobalClass.NetworkApi, form);

        UguiWaitingBox.Show("获取配置文件...", www, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // Any older temp manifest is removed before the new text is written to the same
                // path.
                if (File.Exists(TempZipsPath))
                {
                    File.Delete(TempZipsPath);
                }

                // Rewritten before saving, so the "url" attributes DownFileThread reads already
                // point at the replacement hosts.
                string newXML = ReplaceURL(WWWResult.text);
                File.WriteAllText(TempZipsPath, newXML);

                // Scene rows are cleared because DownFileThread reinserts every scene node from
                // the manifest.
                DataHelper.DeleteAllScene();
                DownFile();
            }
            else
            {
                // Retrying calls DownZipFile again with the same form values; cancelling loads
                // Main with the files already present.
                UguiMessageBox.Show("提示", "获取配置文件失败，是否需要重试", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
                {
                    switch (Ubtn)
                    {
                        case (UguiMessageButton.Ok):
                            DownZipFile();
                            break;
                        case (UguiMessageButton.Cancel):
                            SceneManager.LoadScene("Main");
                            break;
                    }
                });
            }
        }, delegate
        {
            LoginController.Init.VRButton.SetActive(GlobalClass.IsEnableVR());
            LoginWindow.SetActive(true);
        });
    }

    //  更新文件
    void DownFile()
    {
        // Prepares the download UI, keeps the screen awake and the app running in background, then
        // starts the worker. Update restores the sleep timeout and background setting when
        // progress completes.
        UpdateServerUI.SetActive(false);
        Message = "软件初始化";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetNoBackupFlag(GlobalClass.persistentDataPath);
        Application.runInBackground = true;
        DownLoadWindow.SetActive(true);
        DownThread = new System.Threading.Thread(DownFileThread);
        DownThread.Start();
    }
    /// <summary>
    /// Runs off the main thread. It installs the new manifest if one was fetched and downloads
    /// missing or changed files. It then reinserts every scene row and deletes local files the
    /// manifest no longer lists, adding one progress step per node and a final one at the end.
    /// </summary>
    void DownFileThread()
    {
        IsDownStart = true;
        // Snapshot taken before any download; entries still left in it at the end are treated as
        // stale and deleted.
        Dictionary<string, string> Loacl_FileList = GetLoaclFiles();
        Dictionary<string, string> version_dic = null;
        // Cleared again so the scene loop below starts from an empty table even on the Defect
        // path.
        DataHelper.DeleteAllScene();

        DataHelper DBHelper = new DataHelper();
        Dictionary<string, string> IsDownloadedFiles = new Dictionary<string, string>();
        // Old per-file versions are read from the installed manifest before the temp manifest
        // replaces it; on the Defect path the installed manifest is used unchanged.
        if (DownloadedState == State.Update || DownloadedState == State.First)
        {
            version_dic = GetLocalFilesVersion();

            if (File.Exists(ZipsPath))
            {
                File.Delete(ZipsPath);
            }
            File.Move(TempZipsPath, ZipsPath);
        }

        XmlDocument document = new XmlDocument();
        document.Load(ZipsPath);//远程配置文档
       
        XmlNodeList FileNodes = document.SelectNodes("note/xml");
        XmlNodeList SceneNodes = document.SelectNodes("note/scene");
        // The extra one is the final step, added after stale files are removed.
        DownMaxProgress = FileNodes.Count + SceneNodes.Count + 1;
        Message = AppName + "正在努力下载中";
        netSpeedState = NetSpeedState.Start;
        for (int i = 0; i < FileNodes.Count; i++)
        {
            XmlNode Node = FileNodes[i];

            string fileName = Node.Attributes["title"].Value;
            // A title that resolves outside FilePath, such as one starting with "../", is counted
            // as done but not downloaded.
            if (!IsInsideFilePath(fileName))
            {
                DownProgress += 1;
                continue;
            }
            // Files absent locally are downloaded, except role "5" files that NeedDownFile
            // rejects.
            if (Loacl_FileList.ContainsKey(fileName) == false)
            {
                if (UserDataHelper.Role == "5")
                {
                    if (!NeedDownFile(fileName))
                    {
                        DownProgress += 1;
                        continue;
                    }
                }

                // "title" is both the lookup key and the save path relative to FilePath.
                DownBigFile(Node.Attributes["url"].Value, FilePath + "/" + fileName);
            }
            else if (IsDownloadedFiles.ContainsKey(fileName) == false)
            {
                //个人区
                if (fileName == "user/" + UserDataHelper.User_Name + "/products_content.xml")
                {
                    string filePath = FilePath + "/" + fileName;
                    DownBigFile(Node.Attributes["url"].Value, filePath);
                }
                else if (DownloadedState == State.Update && (version_dic.ContainsKey(fileName) && version_dic[fileName] != Node.Attributes["version"].Value))
                {
                    string fileName_abs = FilePath + "/" + fileName;
                    // Errors are ignored because DownBigFile replaces the target by moving its
                    // temp file over it.
                    try
                    {
                        File.Delete(fileName_abs);
                    }
                    catch
                    {
                    }
                    DownBigFile(Node.Attributes["url"].Value, fileName_abs);
                }
                // Marks the local file as still listed, so it survives the stale-file cleanup and
                // a duplicate title in the manifest is handled once.
                IsDownloadedFiles.Add(fileName, string.Empty);
            }
            DownProgress += 1;
        }
        // Asks Update to stop the per-second speed display before the database phase.
        netSpeedState = NetSpeedState.Stop;
        Message = "正在更新数据库";
        // Each scene node is inserted even if InsertScene fails on it, so progress still advances
        // by one per node.
        for (int i = 0; i < SceneNodes.Count; i++)
        {
            XmlNode Node = SceneNodes[i];
            InsertScene(DBHelper, Node);
            DownProgress += 1;
        }
        DBHelper.Close();

        // Removing the still-listed files leaves only local files that no manifest title matched
        // in the branch above.
        foreach (string key in IsDownloadedFiles.Keys)
        {
            if (Loacl_FileList.ContainsKey(key))
                Loacl_FileList.Remove(key);
        }
        if (Loacl_FileList.Count > 0)
        {
            foreach (string key in Loacl_FileList.Keys)
            {
                string path = Loacl_FileList[key];//本地文件
                if (File.Exists(path))
                    File.Delete(path);
            }
            Loacl_FileList.Clear();
        }


        // This last step makes DownProgress equal DownMaxProgress, which Update treats as
        // completion and answers by loading Main.
        DownProgress += 1;
    }

    /// <summary>
    /// GetFullPath resolves ".." segments, and the trailing slash on the base keeps a sibling
    /// folder whose name starts with the base name from passing the ordinal prefix test. Any
    /// exception, such as invalid path characters, counts as outside.
    /// </summary>
    private bool IsInsideFilePath(string fileName)
    {
        try
        {
            string basePath = Path.GetFullPath(FilePath + "/");
            string fullPath = Path.GetFullPath(FilePath + "/" + fileName);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Copies the scene node's attributes into one database row. A missing required attribute
    /// throws when its Value is read; the error is logged and that scene is skipped.
    /// </summary>
    void InsertScene(DataHelper DBHelper, XmlNode node)
    {
        try
        {
            string id = node.Attributes["id"].Value;
            string name = node.Attributes["name"].Value;
            string src = node.Attributes["src"].Value;
            string version = node.Attributes["version"].Value;
            string text = node.Attributes["text"].Value;
            string FunctionSpace = node.Attributes["FunctionSpace"].Value;
            string SpaceStyle = node.Attributes["SpaceStyle"].Value;
            string ProductCate = node.Attributes["ProductCate"].Value;
            string url = node.Attributes["url"].Value;
            string title = node.Attributes["title"].Value;
            string istour = node.Attributes["istour"].Value;
            // An empty usenum is stored as "0".
            string usenum = node.Attributes["usenum"].Value == string.Empty ? "0" : node.Attributes["usenum"].Value;
            string StyleArea = node.Attributes["area"].Value;
            string layout = node.Attributes["layout"].Value;
            // scene_vip is the only optional attribute here; when it is absent, "0" is stored.
            string scene_vip = node.Attributes["scene_vip"] == null ? "0" : node.Attributes["scene_vip"].Value;
            // Note the argument order: scene_vip is passed before layout.
            DBHelper.InsertScene(id, name, src, version, text, FunctionSpace, SpaceStyle, ProductCate, url, title, istour, usenum, StyleArea, scene_vip, layout);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// 设置能否重新下载
    /// </summary>
    /// <param name="FileName"></param>
    /// <returns></returns>
    bool NeedDownFile(string FileName)
    {
        // Used only for role "5" files that are missing locally. The brand menu and content files
        // and anything under the user's folder are fetched only on a first install when the file
        // does not exist; every other file returns true.
        string menuFile = UserDataHelper.Brand + "/xml/products_menu.xml";
        string productContent = UserDataHelper.Brand + "/xml/products_content.xml";
        if (FileName == menuFile || FileName == productContent || FileName.Contains("user/" + UserDataHelper.User_Name))
        {
            if ((DownloadedState == State.First && File.Exists(FilePath + "/" + FileName) == false))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Invoked once a second by InvokeRepeating. Bytes counted in that second are divided by 1024
    /// for KB/s, and above 1024 KB the rate is shown in MB/s. For example, 300000 bytes give about
    /// 293.0 KB/s in orange, and 2097152 bytes give 2.0 MB/s in green.
    /// </summary>
    private void NetSpeed()
    {
        float val = (SecondDownLoadLength / 1024f);
        if (val > 1024f)
        {
            val = val / 1024;
            Message = AppName + "正在努力下载中，当前网速【<color='#13FF00FF'>" + val.ToString("0.0") + "MB/s</color>】";
        }
        else
        {
            // Up to 100 KB/s is red, above 100 and below 500 is orange, and 500 or more is green.
            if (val <= 100f)
            {
                Message = AppName + "正在努力下载中，当前网速【<color='red'>" + val.ToString("0.0") + "KB/s</color>】";
            }

            if (val > 100f && val < 500f)
            {
                Message = AppName + "正在努力下载中，当前网速【<color='#FF8300FF'>" + val.ToString("0.0") + "KB/s</color>】";
            }
            else if (val >= 500f)
            {
                Message = AppName + "正在努力下载中，当前网速【<color='#13FF00FF'>" + val.ToString("0.0") + "KB/s</color>】";
            }
        }
        // Reset so the next call measures only the following second.
        SecondDownLoadLength = 0;
    }
    /// <summary>
    /// Main-thread side of the download: applies the speed-timer requests from the worker, mirrors
    /// progress into the slider and leaves for Main once the slider is full.
    /// </summary>
    void Update()
    {
        if (IsDownStart == true)
        {
            switch (netSpeedState)
            {
                case NetSpeedState.Start:
                    netSpeedState = NetSpeedState.Playing;
                    InvokeRepeating("NetSpeed", 1f, 1f);
                    break;
                case NetSpeedState.Stop:
                    CancelInvoke("NetSpeed");
                    netSpeedState = NetSpeedState.Default;
                    break;
            }

            // Assigned only on change, since DownMaxProgress is written by the worker once the
            // manifest is loaded.
            if (DownLoadProgress.maxValue != DownMaxProgress)
            {
                DownLoadProgress.maxValue = DownMaxProgress;
            }
            DownLoadProgress.value = DownProgress;
            // The nonzero check matters: before the worker sets DownMaxProgress both values are 0,
            // which would otherwise count as finished.
            if (DownLoadProgress.maxValue == DownLoadProgress.value && DownLoadProgress.maxValue != 0)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Application.runInBackground = false;
                SceneManager.LoadScene("Main");
            }
        }
    }
    /// <summary>
    /// Streams a URL into "saveFile.tmp", replaces the target with it and rewrites URLs inside xml
    /// files. Exceptions are logged and swallowed, so the caller counts the file as done either
    /// way.
    /// </summary>
    void DownBigFile(string uri, string saveFile)
    {
        try
        {
            Debug.Log(uri + "\n" + saveFile);
            string saveFileTemp = saveFile + ".tmp";
            // 524288-byte read buffer.
            int buffer_length = 1024 * 1024 / 2;//最大的数据流长度
            byte[] buffer = new byte[buffer_length];
            // 设置参数
            HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            // When the response reports no positive length, an empty file is created at the target
            // instead.
            if (response.ContentLength > 0)
            {
                request.AddRange(0);
                //创建本地文件写入流
                string dir_path = GetDirectoryPath(saveFile);
                if (!Directory.Exists(dir_path))
                    Directory.CreateDirectory(dir_path);

                // 输入流
                Stream responseStream = (request.GetResponse() as HttpWebResponse).GetResponseStream();
                int length = responseStream.Read(buffer, 0, buffer_length);
                FileStream fs = new FileStream(saveFileTemp, System.IO.FileMode.Create);
                while (length > 0)
                {
                    fs.Write(buffer, 0, length);
                    length = responseStream.Read(buffer, 0, buffer_length);

                    // Feeds the per-second speed display.
                    SecondDownLoadLength += length;
                }
                // 关闭流
                responseStream.Close();
                // 关闭FileStream写文件流
                fs.Close();

                // Writing to the temp file first leaves an existing target untouched if the
                // transfer throws before this point.
                if (File.Exists(saveFileTemp))
                {
                    if (File.Exists(saveFile))
                    {
                        File.Delete(saveFile);
                    }
                    File.Move(saveFileTemp, saveFile);

                    FileInfo fileInf = new FileInfo(saveFile);

                    // Downloaded xml files get the same URL rewriting as the manifest, so links
                    // inside them point at the replacement hosts.
                    if (fileInf.Extension == ".xml")
                    {
                        string allText = ReplaceURL(File.ReadAllText(saveFile));
                        File.WriteAllText(saveFile, allText);
                    }
                }
            }
            else
            {
                string dir_path = GetDirectoryPath(saveFile);
                if (!Directory.Exists(dir_path))
                    Directory.CreateDirectory(dir_path);
                File.Create(saveFile).Close();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// GlobalClass.DownURLReplace holds pairs in the form "old;new" separated by '|'. For example,
    /// "a;b|c;d" replaces every "a" with "b", then every "c" with "d", and later pairs act on the
    /// output of earlier ones. An empty or null setting returns the text unchanged, and each pair
    /// needs a ';'.
    /// </summary>
    string ReplaceURL(string XMLString)
    {
        if (string.IsNullOrEmpty(GlobalClass.DownURLReplace))
        {
            return XMLString;
        }
        string[] replaceList = GlobalClass.DownURLReplace.Split('|');
        for (int i = 0; i < replaceList.Length; i++)
        {
            string[] item = replaceList[i].Split(';');
            XMLString = XMLString.Replace(item[0], item[1]);
        }
        return XMLString;
    }


    /// <summary>
    /// Gives the worker up to 1000 ms to finish, then aborts it.
    /// </summary>
    void OnDestroy()
    {
        if (DownThread != null && !DownThread.Join(1000))
        {
            DownThread.Abort();
        }
    }


    /// <summary>
    /// 设置不传输到云的标识
    /// </summary>
    /// <param name="filePath"></param>
    void SetNoBackupFlag(string filePath)
    {
    }

    /// <summary>  
    /// 获取文件的当前目录名  
    /// </summary>  
    /// <param name="filePath"></param>  
    /// <returns></returns>  
    string GetDirectoryPath(string filepath)
    {
        // Splits on '/' and removes "/" plus the last segment. For example, "root/brand/xml/a.xml"
        // becomes "root/brand/xml".
        string[] FielInfoObj = filepath.Split('/');
        string fileName = FielInfoObj[FielInfoObj.Length - 1];
        return filepath.Replace("/" + fileName, string.Empty);
    }

    /// <summary>
    /// 获取本地文件的版本信息
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, string> GetLocalFilesVersion()
    {
        // Maps each file title in the installed manifest to its version. Entries with a duplicate
        // title or a missing attribute are logged and skipped, so the first occurrence wins.
        // Without the file the map is empty, and no file counts as changed.
        if (File.Exists(ZipsPath))
        {
            Dictionary<string, string> LocalFilesHash = new Dictionary<string, string>();
            XmlDocument doc1 = new XmlDocument();
            doc1.Load(ZipsPath);
            XmlNodeList ListA = doc1.SelectNodes("note/xml");
            foreach (XmlNode node in ListA)
            {
                try
                {
                    LocalFilesHash.Add(node.Attributes["title"].Value, node.Attributes["version"].Value);
                }
                catch (Exception ex)
                {
                    Debug.Log("GetLocalFilesVersion:" + ex.Message);
                }

            }
            return LocalFilesHash;
        }
        else
        {
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// 获取本地文件的版本信息
    /// </summary>
    /// <returns></returns>
    private bool GetLocalVersion(out string version)
    {
        // Builds the local version string as the manifest's root version followed by the personal
        // products_content.xml root version (roles other than "5"). For example, "12" and "5" give
        // "125". It returns false if either required file is missing.
        bool isExist = false;
        string catVer = string.Empty;
        string productVer = string.Empty;
        if (File.Exists(ZipsPath))
        {
            XmlDocument doc1 = new XmlDocument();
            doc1.Load(ZipsPath);
            XmlNode selecteNode = doc1.SelectSingleNode("note");
            catVer = selecteNode.Attributes["version"] != null ? selecteNode.Attributes["version"].Value : string.Empty;
            isExist = true;
        }
        else
        {
            catVer = string.Empty;
            isExist = false;
        }

        //判断是否是个人区文件
        if (UserDataHelper.Role != "5")
        {
            string productXMLPath = GlobalClass.GetUserProduct_Path()+"/products_content.xml";
            if (File.Exists(productXMLPath))
            {
                XmlDocument doc1 = new XmlDocument();
                doc1.Load(productXMLPath);
                XmlNode selecteNode = doc1.SelectSingleNode("note");
                productVer = selecteNode.Attributes["version"] != null ? selecteNode.Attributes["version"].Value : string.Empty;
            }
            else
            {
                productVer = string.Empty;
                isExist = false;
            }
        }
        version = catVer + productVer;
        return isExist;
    }

    /// <summary>
    /// 获取目录下所有的文件列表的Hash值
    /// </summary>
    /// <returns></returns>
    Dictionary<string, string> GetLoaclFiles()
    {
        // Lists local files as relative path to full path. The brand folder is searched
        // recursively; scene, help and the user folder only at top level.
        Dictionary<string, string> LocalHashList = new Dictionary<string, string>();
        string Brand = FilePath + "/" + UserDataHelper.Brand;
        string Scene = FilePath + "/scene";
        string Help = FilePath + "/help";
        string User = FilePath + "/user/" + UserDataHelper.User_Name;

        if (Directory.Exists(Brand))
        {
            FileInfo[] files = new DirectoryInfo(Brand).GetFiles("*", SearchOption.AllDirectories);
            foreach (FileInfo file in files)
            {
                // For role "5", these brand files are left out of the list, so they are neither
                // checked nor deleted as stale.
                if ((file.Name == "products_menu.xml" || file.Name == "products_content.xml") && UserDataHelper.Role == "5")
                {
                    continue;
                }

                //过滤产物xml
                if (file.Name != "zips.xml")
                {
                    // Backslashes become slashes so full paths can be stripped of the "FilePath/"
                    // prefix; with FilePath "/p", "/p/brand/a.xml" becomes "brand/a.xml".
                    string filePath = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    LocalHashList.Add(filePath, file.FullName);
                }
            }
        }

        if (Directory.Exists(Scene))
        {
            FileInfo[] files = new DirectoryInfo(Scene).GetFiles();
            foreach (FileInfo file in files)
            {
                // Files with these three extensions are not listed, so the stale-file cleanup
                // never deletes them.
                if (file.Extension != ".unity3d" && file.Extension != ".hx" && file.Extension != ".version")
                {
                    string filePath = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    LocalHashList.Add(filePath, file.FullName);
                }
            }
        }

        if (Directory.Exists(Help))
        {
            FileInfo[] files = new DirectoryInfo(Help).GetFiles();
            foreach (FileInfo file in files)
            {
                string filePath = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                LocalHashList.Add(filePath, file.FullName);
            }
        }

        // For role "5" the user folder is skipped entirely, matching the role checks in
        // ITestingFiles and NeedDownFile.
        if (UserDataHelper.Role != "5")
        {
            if (Directory.Exists(User))
            {
                FileInfo[] files = new DirectoryInfo(User).GetFiles();
                foreach (FileInfo file in files)
                {
                    string filePath = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    LocalHashList.Add(filePath, file.FullName);
                }
            }

        }
        return LocalHashList;
    }

    /// <summary>
    /// Deletes every file under Application.temporaryCachePath, including subfolders, ignoring
    /// files that cannot be deleted; the folders themselves remain.
    /// </summary>
    public void CleanCache()
    {
        FileInfo[] files = new DirectoryInfo(Application.temporaryCachePath).GetFiles("*", SearchOption.AllDirectories);
        foreach (FileInfo file in files)
        {
            try
            {
                File.Delete(file.FullName);
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// 删除空目录
    /// </summary>
    /// <param name="path"></param>
    private void DeleteEmptyDirectory(string path)
    {
        // Recurses into children first, so a folder holding only empty subfolders is empty by the
        // time its own delete runs. Directory.Delete without the recursive flag fails on non-empty
        // folders, and that failure is swallowed, so only empty folders are removed.
        string[] directorys = Directory.GetDirectories(path);
        for (int i = 0; i < directorys.Length; i++)
        {
            DeleteEmptyDirectory(directorys[i]);
        }

        try
        {
            Directory.Delete(path);
        }
        catch
        {

        }
    }

}
