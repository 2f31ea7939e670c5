// Stand-in for Unity's UnityEngine.WWW (engine not available here); like Unity's, it runs on a UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "application/x-www-form-urlencoded") { }
        public WWW(string url, byte[] postData) : this(url, postData, null, "application/x-www-form-urlencoded") { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, "application/x-www-form-urlencoded") { }

        WWW(string url, byte[] body, Dictionary<string, string> headers, string contentType)
        {
            this.url = url;
            request = new UnityWebRequest(url, body == null ? "GET" : "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (body != null) request.uploadHandler = new UploadHandlerRaw(body) { contentType = contentType };
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        public string url { get; }
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public override bool keepWaiting => !request.isDone;

        // "404 Not Found" for HTTP errors, the transfer's message for others, null on success
        public string error => !isDone ? null : request.isHttpError ? request.responseCode + " " + request.reason : request.error;

        public byte[] bytes => isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => isDone ? request.downloadHandler.text ?? "" : "";

        public Dictionary<string, string> responseHeaders =>
            (isDone ? request.GetResponseHeaders() : null) ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Texture2D texture => Decode();
        public Texture2D textureNonReadable => Decode();

        Texture2D Decode()
        {
            var t = new Texture2D(2, 2);
            t.LoadImage(bytes);
            return t;
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && error == null)
                {
                    bundle = AssetBundle.LoadFromMemory(bytes);
                    if (bundle != null) bundle.name = Path.GetFileNameWithoutExtension(UnityWebRequest.LocalPath(url) ?? new Uri(url).AbsolutePath);
                }
                return bundle;
            }
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        public void Dispose() => request.Dispose();
    }
}
