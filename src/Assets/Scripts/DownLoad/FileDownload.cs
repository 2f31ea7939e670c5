/*
 * Keeps a local data folder in step with a remote manifest of files. A polling coroutine posts to
 * the network API every 60 seconds and saves the returned XML manifest to a temp path. It compares
 * that manifest's root version and file list with the manifest already in the data folder, and on
 * any difference it starts a download run. The run promotes the temp manifest and fetches each
 * listed file through a FileDownloader component. A file is fetched when it is absent or, with
 * oldFile, when its per-file version changed; local files the manifest does not list are then
 * deleted. Progress and a speed message are held in fields, and Update pushes them each frame to
 * the UI registered through SetUI while a run is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Xml;

namespace WELLELOR
{
    public class FileDownload : MonoBehaviour
    {
        public enum NetSpeedState
        {
            Start, Stop, Playing, Default
        }

        private Slider FileDownLoadProgress;//细则包数据下载的时候，当前文件的下载进度
        private Text FileNameText;//显示当前文件的下载进度中

        private Slider DownLoadProgress;//显示下载进度
        private Text MessageText;//提示当前下载状态

        /// <summary>
        /// Slider maximum for a run: manifest entry count plus one for the final cleanup step;
        /// DownProgress counts up towards it.
        /// </summary>
        private int DownMaxProgress;
        [NonSerialized]
        public string Message;

        private string FilePath;
        private NetSpeedState netSpeedState = NetSpeedState.Default;
        private int SecondDownLoadLength;
        public static string DownLoadSize;//下载数据包

        private FileDownloader fileDownloader;
        private string TempZipsPath;
        private string ZipsPath;

        /// <summary>
        /// Shared instance kept across scene loads; Awake destroys any later copy's GameObject.
        /// </summary>
        public static FileDownload Init;
         
        /// <summary>
        /// True while IDownFile runs; the poll loop skips its check while it is set, and Update
        /// refreshes the UI only while it is set.
        /// </summary>
        public bool IsDownStart { get; set; }
        public int DownProgress { get; set; }//下载进度

        /// <summary>
        /// 下载完成之后的回调
        /// </summary>
        private UnityAction DownloadCompleteCallBack;

        private void Awake()
        {
            // The first instance becomes the shared Init and survives scene changes, while any
            // later one destroys its own GameObject.
            if (Init == null)
            {
                Init = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            FilePath = GlobalClass.GetKiosk_FilePath();
            // Two manifest copies: ZipsPath in the data folder is the accepted one, and
            // TempZipsPath holds the latest server response until IDownFile moves it over.
            ZipsPath = GlobalClass.GetKiosk_FilePath() + "/zips.xml";
            TempZipsPath = GlobalClass.GetApp_TempPath() + "/zips.xml";
        }

        /// <summary>
        /// 更新细则包
        /// </summary>
        /// <returns></returns>
        public IEnumerator TestingFiles()
        {
            // Runs for the object's lifetime; every pass ends with a 60 second wait, including
            // passes skipped because a download is already running.
            while (true)
            {
            if (!IsDownStart)
            {
                Debug.Log("自动更新数据");
                string url = GlobalClass.NetworkApi + "/rlistxml";
                WWWForm message = new WWWForm();
                message.AddField("brandid", GlobalClass.Brand);
                message.AddField("username", "demo_user");
                message.AddField("type", "pc");
                message.AddField("panoramic", "true");
                message.AddField("appversion", GlobalClass.AppVersion);
                // Posts brand, platform type and app version as form fields; the response body is
                // read as the manifest XML.
                UnityWebRequest NetworkObject = UnityWebRequest.Post(url, message);
                yield return NetworkObject.SendWebRequest();
                if (UnityWebRequestTool.Success(NetworkObject))
                {
                    // The response goes only to the temp path, so the accepted manifest stays
                    // untouched until a download run promotes it.
                    if (File.Exists(TempZipsPath))
                    {
                        File.Delete(TempZipsPath);
                    }
                    string xmlstring = NetworkObject.downloadHandler.text;
                    File.WriteAllText(TempZipsPath, xmlstring);

                    string NewVersion = string.Empty;
                    if (File.Exists(TempZipsPath))
                    {
                        XmlDocument Xdoc = new XmlDocument();
                        Xdoc.Load(TempZipsPath);
                        XmlNode dataNode = Xdoc.SelectSingleNode("note");
                        // Reads the version attribute of the root note element; a missing
                        // attribute gives an empty string.
                        NewVersion = dataNode.Attributes["version"] != null ? dataNode.Attributes["version"].Value : string.Empty;
                    }

                    Debug.Log("newversion:" + NewVersion);
                    bool isUpdate = false;
                    string LocalVersion;
                    // An update is triggered when no readable local manifest exists, when the
                    // versions differ, or when they match but a title in the local manifest is
                    // missing from the data folder.
                    if (GetLocalVersion(out LocalVersion))
                    {
                        if (LocalVersion == NewVersion)
                        {
                            // The folder scan and XML parse run on a worker thread through
                            // WaitForThreadedTask; isUpdate is a captured local that the coroutine
                            // reads after the task has finished.
                            yield return new WaitForThreadedTask(() =>
                            {
                                Dictionary<string, string> LocalFileList = Init.GetLoaclFiles();
                                XmlDocument Xdoc = new XmlDocument();
                                Xdoc.Load(ZipsPath);
                                XmlNodeList DownFileNodes = Xdoc.SelectSingleNode("note").ChildNodes;
                                foreach (XmlNode node in DownFileNodes)
                                {
                                    if (node.Name == "xml")
                                    {
                                        // Keys from GetLoaclFiles are paths relative to the data
                                        // folder with forward slashes, so a title must be in that
                                        // form to match; one missing file is enough to stop the
                                        // scan.
                                        if (!LocalFileList.ContainsKey(node.Attributes["title"].Value))
                                        {
                                            isUpdate = true;
                                            break;
                                        }
                                    }
                                }
                            }, System.Threading.ThreadPriority.Normal);
                        }
                        else
                        {
                            isUpdate = true;
                        }
                    }
                    else
                    {
                        isUpdate = true;
                    }
                    if (isUpdate)
                    {
                        // Passes oldFile true so IDownFile promotes the temp manifest and compares
                        // per-file versions; the null callback replaces any callback given earlier
                        // to SetUI.
                        DownFile(true, null);
                    }
                }
            }
            yield return new WaitForSeconds(60);
            }
        }

        /// <summary>
        /// 调用下载
        /// </summary>
        /// <param name="callBack"></param>
        public void DownFile(bool oldFile, UnityAction callBack)
        {
            DownloadCompleteCallBack = callBack;
            Message = "准备开始下载数据";//第一次开始的时候，提示显示
            // Keeps the device awake and running while unfocused so a long download is not paused
            // by screen sleep or loss of focus.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;//当前屏幕永不休眠
            Application.runInBackground = true;
            StartCoroutine(IDownFile(oldFile));
        }

        private IEnumerator IDownFile(bool oldFile)
        {
            // Each run creates a new GameObject with a FileDownloader; NetSpeed reads the byte
            // counter of this instance.
            fileDownloader = FileDownloader.Init();//获取一个带有download组件的空物体
            IsDownStart = true;//正在下载中

            // Snapshot of files present before the run, keyed by relative path; entries still in
            // it after the loop are deleted in the cleanup step.
            Dictionary<string, string> LocalFileList = GetLoaclFiles();//获取本地文件
            Dictionary<string, string> LocalFileVersionList = null;
            Dictionary<string, string> DownFiles = new Dictionary<string, string>();
            // With oldFile, per-file versions are read from the accepted manifest before the temp
            // copy replaces it, and the temp manifest must exist for File.Move. Without oldFile,
            // the existing ZipsPath is used as is and no version comparison happens.
            if (oldFile)
            {
                LocalFileVersionList = GetLocalFilesVersion();//获取列表 key=文件名，value=版本号
                if (File.Exists(ZipsPath))
                {
                    File.Delete(ZipsPath);
                }
                File.Move(TempZipsPath, ZipsPath);
            }
            XmlDocument XDT = new XmlDocument();
            XDT.Load(ZipsPath);
            XmlNodeList DownFileNodes = XDT.SelectNodes("note/xml");
            // Example: a manifest with 10 xml entries gives a maximum of 11, and the last unit is
            // added after cleanup.
            DownMaxProgress = DownFileNodes.Count + 1;//加1，最后清理多余的本地文件
            Message = Application.productName + "正在努力下载中";
            // NetSpeed runs once a second, starting one second from now, and turns the
            // downloader's per-second byte count into Message.
            InvokeRepeating("NetSpeed", 1, 1);//实时刷新当前下载的网速

            for (int i = 0; i < DownFileNodes.Count; i++)
            {
                XmlNode node = DownFileNodes[i];
                string FileName = node.Attributes["title"].Value;
                string FileLocalPath = FilePath + "/" + FileName;
                // A title that resolves outside the data folder, for example through "../", is not
                // downloaded but still counts towards progress.
                if (!IsInsideFolder(FilePath, FileLocalPath))
                {
                    Debug.Log("skip file outside data folder:" + FileName);
                    DownProgress++;
                    continue;
                }
                // Absent files are downloaded. A file present locally is fetched again only when
                // its version changed, and a title already handled in this run is skipped.
                if (!LocalFileList.ContainsKey(FileName))
                {
                    yield return StartCoroutine(fileDownloader.DownFileStart(node.Attributes["url"].Value, FileLocalPath, FileDownLoadProgressEvent));
                }
                else if (!DownFiles.ContainsKey(FileName))
                {
                    // Only titles listed in the previous manifest are compared; a local file with
                    // no previous entry is kept as it is.
                    if (LocalFileVersionList != null && LocalFileVersionList.ContainsKey(FileName) && LocalFileVersionList[FileName] != node.Attributes["version"].Value)
                    {
                        // A failed delete is ignored; on a 200 or 206 response the downloader
                        // deletes the target again before moving the new file in.
                        try
                        {
                            File.Delete(FileLocalPath);
                        }
                        catch
                        {

                        }
                        yield return StartCoroutine(fileDownloader.DownFileStart(node.Attributes["url"].Value, FileLocalPath, FileDownLoadProgressEvent));
                    }
                    // Marks the local file as still wanted so cleanup keeps it; newly downloaded
                    // files are not in the snapshot, so cleanup cannot touch them.
                    DownFiles.Add(FileName, string.Empty);
                }
                DownProgress++;//下载进度
            }
            // Lets AdvController refresh its items once the files are in place, when an instance
            // exists.
            if (AdvController.Init)
            {
                AdvController.Init.UpdateItems();
            }
            CancelInvoke("NetSpeed");

            // Cleanup runs on a worker thread: it removes the kept titles from the snapshot, then
            // deletes every file still listed and ignores delete errors. Files named zips.xml were
            // left out of the snapshot, so they are not removed here.
            yield return new WaitForThreadedTask(() =>
            {
                foreach (string key in DownFiles.Keys)
                {
                    if (LocalFileList.ContainsKey(key))
                    {
                        LocalFileList.Remove(key);
                    }
                }
                if (LocalFileList.Count > 0)
                {
                    foreach (string key in LocalFileList.Keys)
                    {
                        string filePath = LocalFileList[key];
                        if (File.Exists(filePath))
                        {
                            try
                            {
                                File.Delete(filePath);
                            }
                            catch
                            {
                            }
                        }
                    }
                    LocalFileList.Clear();
                }
            }, System.Threading.ThreadPriority.Normal);
            Debug.Log("okdown");
            // The final step adds the last unit of DownMaxProgress. The one-frame wait lets Update
            // draw it before IsDownStart turns false and stops the refresh.
            DownProgress++;
            yield return null;
            IsDownStart = false;
            DownloadComplete();
        }

        /// <summary>
        /// 设置要显示的进度，文字
        /// </summary>
        /// <param name="fileProgress"></param>
        /// <param name="fileNameText"></param>
        /// <param name="downloadProgress"></param>
        /// <param name="messageText"></param>
        public void SetUI(Slider fileProgress, Text fileNameText, Slider downloadProgress, Text messageText, UnityAction callBack)
        {
            DownloadCompleteCallBack = callBack;
            DownLoadProgress = downloadProgress;
            DownLoadProgress.maxValue = DownMaxProgress;
            FileDownLoadProgress = fileProgress;
            FileNameText = fileNameText;
            MessageText = messageText;
        }

        /// <summary>
        /// Invokes only the callback stored last by DownFile or SetUI, and does nothing when that
        /// is null.
        /// </summary>
        private void DownloadComplete()
        {
            if (DownloadCompleteCallBack != null)
            {
                Debug.Log("complete");
                DownloadCompleteCallBack();
            }
        }

        /// <summary>
        /// Per-file progress from the download handler in bytes of the current request; contentsize
        /// stays 0 until a content length arrives, and FileNameText must be set whenever
        /// FileDownLoadProgress is.
        /// </summary>
        private void FileDownLoadProgressEvent(string fileName, int downloadsize, int contentsize)
        {
            if (FileDownLoadProgress != null)
            {
                FileDownLoadProgress.maxValue = contentsize;
                FileDownLoadProgress.value = downloadsize;
                FileNameText.text = fileName;
            }
        }

        //获取网速
        private void NetSpeed()
        {
            string message = Application.productName + "正在努力下载中，";
            // Bytes from the last second in KB, shown in MB above 1024 KB. Example: 2,621,440
            // bytes is 2560 KB, shown as 2.5MB/s in green; at or below 1024 KB, up to 100 is red,
            // above 100 and below 500 orange, and 500 or more green.
            float speed = ((float)fileDownloader.SecondDownLoadLength / 1024);
            if (speed > 1024)
            {
                speed = speed / 1024;
                Message = message + "当前网速【<color='#13FF00FF'>" + speed.ToString("0.0") + "MB/s</color>】";
            }
            else
            {
                if (speed <= 100)
                {
                    Message = message + "当前网速【<color='red'>" + speed.ToString("0.0") + "KB/s</color>】";
                }
                if (speed > 100 && speed < 500)
                {
                    Message = message + "当前网速【<color='#FF8300FF'>" + speed.ToString("0.0") + "KB/s</color>】";
                }
                else if (speed >= 500)
                {
                    Message = message + "当前网速【<color='#13FF00FF'>" + speed.ToString("0.0") + "KB/s</color>】";
                }
            }
            // Resets the counter so each call measures only the bytes of the next second.
            fileDownloader.SecondDownLoadLength = 0;
        }

        private void Update()
        {
            // Refreshes only while a run is active and a progress slider is registered;
            // MessageText must then be set too.
            if (IsDownStart && DownLoadProgress != null)
            {
                if (DownLoadProgress.maxValue != DownMaxProgress)
                {
                    DownLoadProgress.maxValue = DownMaxProgress;
                }
                DownLoadProgress.value = DownProgress;
                MessageText.text = Message;
            }
        }

        /// <summary>
        /// 获取文件夹的路径
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        private string GetDirectoryPath(string filepath)
        {
            // Removes the last slash-separated segment by string replace: "a/b/c.txt" gives "a/b",
            // and every occurrence of "/" plus that name is removed, not only the last.
            string[] paths = filepath.Split('/');
            string name = paths[paths.Length - 1];
            return filepath.Replace("/" + name, string.Empty);
        }

        private bool IsInsideFolder(string folder, string path)
        {
            try
            {
                // The root is given exactly one trailing separator so a sibling such as "/data2"
                // does not pass a prefix check for "/data"; an empty folder means the filesystem
                // root, and any error in resolving a path counts as outside.
                string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "/" : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取本地文件的版本
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetLocalFilesVersion()
        {
            // Maps each manifest title to its version. An entry missing either attribute, or with
            // a title already added, is logged and skipped, and a manifest that fails to load
            // gives an empty map.
            if (File.Exists(ZipsPath))
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                try
                {
                    XmlDocument Xdoc = new XmlDocument();
                    Xdoc.Load(ZipsPath);
                    XmlNodeList DownFileNodes = Xdoc.SelectNodes("note/xml");
                    foreach (XmlNode node in DownFileNodes)
                    {
                        try
                        {
                            dictionary.Add(node.Attributes["title"].Value, node.Attributes["version"].Value);
                        }
                        catch (Exception e)
                        {
                            Debug.Log("GetLocalFilesVersion:" + e.Message);
                        }
                    }
                }
                catch
                {
                }
                return dictionary;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// 获取本地版本
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool GetLocalVersion(out string version)
        {
            // Returns true when the accepted manifest exists and parses, even with no version
            // attribute on the root, in which case version is empty. A missing file or any load
            // error returns false.
            bool ishad = false;
            string LocalVersion = string.Empty;
            if (File.Exists(ZipsPath))
            {
                try
                {
                    XmlDocument Xdoc = new XmlDocument();
                    Xdoc.Load(ZipsPath);
                    XmlNode dataNode = Xdoc.SelectSingleNode("note");
                    LocalVersion = dataNode.Attributes["version"] != null ? dataNode.Attributes["version"].Value : string.Empty;
                    ishad = true;
                }
                catch
                {
                    LocalVersion = string.Empty;
                    ishad = false;
                }
            }
            else
            {
                LocalVersion = string.Empty;
                ishad = false;
            }
            version = LocalVersion;
            return ishad;
        }

        /// <summary>
        /// 获取本地的文件列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetLoaclFiles()
        {
            // Keys are paths relative to FilePath with forward slashes, and values are full native
            // paths; files named zips.xml at any depth are left out. Example: with FilePath
            // "C:/d", "C:\d\x\a.xml" becomes key "x/a.xml", which needs FilePath itself to use
            // forward slashes.
            Dictionary<string, string> NewFilesList = new Dictionary<string, string>();
            if (Directory.Exists(FilePath))
            {
                DirectoryInfo folder = new DirectoryInfo(FilePath);
                FileInfo[] FilesFolder = folder.GetFiles("*", SearchOption.AllDirectories);//整个文件路径下的所有文件
                foreach (FileInfo file in FilesFolder)
                {
                    if (file.Name != "zips.xml")
                    {
                        string key = file.FullName.Replace(@"\", "/").Replace(FilePath + "/", string.Empty);
                        NewFilesList.Add(key, file.FullName);
                    }
                }
            }
            return NewFilesList;
        }

        /// <summary>
        /// 清理缓存数据
        /// </summary>
        public void CleanCache()
        {
            // Deletes every file under the app's temporary cache path and ignores failures;
            // folders are kept.
            DirectoryInfo folder = new DirectoryInfo(Application.temporaryCachePath);
            FileInfo[] FilesFolder = folder.GetFiles("*", SearchOption.AllDirectories);//temporaryCachePath
            foreach (FileInfo file in FilesFolder)
            {
                try
                {
                    File.Delete(file.FullName);
                }
                catch { }
            }
        }

        /// <summary>
        /// Works bottom-up. Directory.Delete without recursion fails on a folder that is not empty,
        /// and that failure is ignored, so only empty folders are removed.
        /// </summary>
        private void DeleteEmptyDirectory(string path)
        {
            string[] Directorys = Directory.GetDirectories(path);
            for (int i = 0; i < Directorys.Length; i++)
            {
                DeleteEmptyDirectory(Directorys[i]);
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
}
