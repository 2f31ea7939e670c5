/*
 * Downloads one URL to a file through a streaming handler. DownFileStart writes incoming bytes to
 * the target path plus ".temp", reports progress and adds to a public per-second byte counter that
 * FileDownload.NetSpeed reads. On a 200 or 206 response it moves the temp file over the target,
 * and a 416 response is treated as already complete. Init creates a new GameObject to host each
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace WELLELOR
{
    public class FileDownloader : MonoBehaviour
    {
        //当前网速
        public int SecondDownLoadLength;

        /// <summary>
        /// A factory rather than a shared instance: each call makes a new GameObject with one
        /// component.
        /// </summary>
        public static FileDownloader Init()
        {
            GameObject g = new GameObject("FileDownloader");
            g.AddComponent<FileDownloader>();
            return g.GetComponent<FileDownloader>();
        }

        /// <summary>
        /// 开始下载1
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="saveFile">保存文件路径</param>
        /// <param name="progress">下载进度回调</param>
        /// <param name="StartIndex">开始下载的进度</param>
        public IEnumerator DownFileStart(string url, string saveFile, UnityAction<string, int, int> progress, int StartIndex = 0)
        {
            UnityWebRequest www = new UnityWebRequest(url, "GET");
            www.disposeDownloadHandlerOnDispose = true;//在主线程中发生垃圾回收之前, 是否自动处理file handle、memory buffers等类型。如果设置为false, 则这Task交给user控制。
            // Requests from StartIndex to the end; FileDownload's calls all use the default of 0.
            www.SetRequestHeader("Range", "bytes = " + StartIndex + "-");

            string TempFilePath = saveFile + ".temp";
            string CompleteFilePath = saveFile;

            //如果不存在文件夹就创建
            string dirPath = GetDirectoryPath(saveFile);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // An existing temp file is cut to StartIndex, so with the default 0 any partial data
            // from an earlier attempt is dropped before the handler appends.
            if (File.Exists(TempFilePath))
            {
                using (FileStream tempStream = new FileStream(TempFilePath, FileMode.Open)) { tempStream.SetLength(StartIndex); }
            }
            MyDownloadHandler _downloadHandler = new MyDownloadHandler(TempFilePath, progress, this);//创建一个自定义的下载类
            www.downloadHandler = _downloadHandler;
            yield return www.SendWebRequest();//开始联网下载数据
            // A 416 arrives here as an HTTP error: an existing temp file is promoted, otherwise an
            // empty target is created. Other errors leave the temp file in place and the target
            // unchanged.
            if (www.isHttpError || www.isNetworkError)
            {
                if (www.responseCode == 416)
                {
                    if (File.Exists(TempFilePath))
                    {
                        if (File.Exists(CompleteFilePath))
                        {
                            File.Delete(CompleteFilePath);
                        }
                        File.Move(TempFilePath, CompleteFilePath);
                    }
                    else
                    {
                        File.Create(saveFile).Dispose();
                    }
                }
                Debug.Log(www.responseCode + ":" + www.error);
                yield break;
            }
            else
            {
                long code = www.responseCode;
                // Only 200 and 206 promote the temp file; the old target is deleted first because
                // File.Move does not overwrite.
                if (code == 200 || code == 206)//加载的数据
                {
                    if (File.Exists(TempFilePath))
                    {
                        if (File.Exists(CompleteFilePath))
                        {
                            File.Delete(CompleteFilePath);
                        }
                        File.Move(TempFilePath, CompleteFilePath);
                    }
                }
                else if (code == 416)
                {
                    if (File.Exists(TempFilePath))
                    {
                        File.Delete(TempFilePath);
                    }
                    File.Create(saveFile).Dispose();
                }
            }
        }

        /// <summary>
        /// 获取文件夹的路径
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string GetDirectoryPath(string filepath)
        {
            // Same segment-stripping rule as in FileDownload: "a/b/c.txt" gives "a/b".
            string[] paths = filepath.Split('/');
            string name = paths[paths.Length - 1];
            return filepath.Replace("/" + name, string.Empty);
        }

        /// <summary>
        /// 自定义下载类
        /// </summary>
        public class MyDownloadHandler : DownloadHandlerScript
        {
            /// <summary>
            /// 临时文件的保存位置
            /// </summary>
            public string TempFilePath;
            /// <summary>
            /// 文件总大小
            /// </summary>
            public int ContentLength;
            /// <summary>
            /// 已经下载的大小
            /// </summary>
            private int DownedLength;
            private UnityAction<string, int, int> _progress;
            private FileDownloader _FileDownloader;
            private FileStream fs;
            private string FileName;

            /// <summary>
            /// Unity fills the preallocated 512 KB buffer for each ReceiveData call. The stream
            /// opens in Append mode, creating the temp file if needed, and stays open until
            /// CompleteContent.
            /// </summary>
            public MyDownloadHandler(string FilePath, UnityAction<string, int, int> progress, FileDownloader filedowner) : base(new byte[524288])
            {
                TempFilePath = FilePath;
                Debug.Log(TempFilePath);
                fs = new FileStream(FilePath, FileMode.Append);
                _FileDownloader = filedowner;
                _progress = progress;
                string[] paths = TempFilePath.Split('/');
                // The last path segment without ".temp" is the name reported to the progress
                // callback.
                FileName = paths[paths.Length - 1].Replace(".temp", string.Empty);
            }

            /// <summary>
            ///  当有数据到达的时候将被自动执行
            /// </summary>
            /// <param name="data">收到的data</param>
            /// <param name="dataLength">收到的data的长度</param>
            /// <returns></returns>
            protected override bool ReceiveData(Byte[] data, int dataLength)
            {
                // Returning false tells Unity to abort the request. Only dataLength bytes are
                // written because the buffer may be partly filled.
                if (data == null || data.Length < 1)
                {
                    return false;
                }
                fs.Write(data, 0, dataLength);
                // Counter on the owning FileDownloader; NetSpeed reads it and resets it each
                // second.
                _FileDownloader.SecondDownLoadLength += dataLength;
                DownedLength += dataLength;
                if (_progress != null)
                {
                    _progress(FileName, DownedLength, ContentLength);
                }
                return true;
            }

            /// <summary>
            /// 当所有数据都到达之后自动 执行
            /// </summary>
            protected override void CompleteContent()
            {
                fs.Close();
                fs.Dispose();
            }

            /// <summary>
            ///  当获取到文件大小的时候将被自动执行
            /// </summary>
            /// <param name="contentLength">文件大小</param>
            protected override void ReceiveContentLength(int contentLength)
            {
                // Used for progress reports; it stays 0 if the server sends no length.
                ContentLength = contentLength;
            }
        }
    }
}
