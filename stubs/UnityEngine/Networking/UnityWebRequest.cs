// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (engine not available here): real HTTP, file:// from disk.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // The transfer runs on a worker task; everything it learns is queued and applied on the main
    // thread (each frame through Engine.OnFrame, and whenever isDone is asked), as Unity does.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static int waitedFrame = -1;

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cancel;
        Action frame;
        UnityWebRequestAsyncOperation operation;
        bool started, done;
        long contentLength = -1, received;
        internal string reason;

        public string url;
        public string method;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public bool disposeDownloadHandlerOnDispose = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isDone { get { Pump(); return done; } }
        public float downloadProgress => done ? 1f : contentLength > 0 ? (float)received / contentLength : 0f;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            r.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return r;
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!started)
            {
                started = true;
                result = Result.InProgress;
                cancel = new CancellationTokenSource();
                var headers = new List<KeyValuePair<string, string>>(requestHeaders);
                byte[] body = uploadHandler?.data;
                string type = uploadHandler?.contentType ?? "application/octet-stream";
                string u = Engine.MapUrl(url), m = method;
                var token = cancel.Token;
                frame = OnFrame;
                Engine.OnFrame += frame;
                operation = new UnityWebRequestAsyncOperation(this);
                Task.Run(() => Transfer(u, m, headers, body, type, token));
            }
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (!started || done) return;
            cancel.Cancel();
            Finish("Request aborted", Result.ConnectionError);
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
        }

        void OnFrame()
        {
            // frames give a pending transfer a little real time, once per frame
            if (inbox.IsEmpty && waitedFrame != Time.frameCount)
            {
                waitedFrame = Time.frameCount;
                SpinWait.SpinUntil(() => !inbox.IsEmpty, 15);
            }
            Pump();
        }

        void Pump()
        {
            while (!done && inbox.TryDequeue(out var step)) step();
        }

        void Finish(string err, Result r)
        {
            if (done) return;
            done = true;
            error = err;
            result = r;
            Engine.OnFrame -= frame;
            try { if (r == Result.Success || r == Result.ProtocolError) downloadHandler?.Complete(); }
            finally { operation.SetDone(); }
        }

        void Head(long code, string why, Dictionary<string, string> headers, long length)
        {
            responseCode = code;
            reason = why;
            responseHeaders = headers;
            contentLength = length;
            if (length >= 0) downloadHandler?.ContentLength(length);
        }

        void Data(byte[] chunk)
        {
            received += chunk.Length;
            operation.progress = downloadProgress;
            if (downloadHandler != null && !downloadHandler.Deliver(chunk))
            {
                cancel.Cancel();
                Finish("Request aborted", Result.ConnectionError);
            }
        }

        async Task Transfer(string u, string m, List<KeyValuePair<string, string>> headers, byte[] body, string type, CancellationToken token)
        {
            try
            {
                string path = LocalPath(u);
                if (path != null)
                {
                    if (!File.Exists(path))
                    {
                        inbox.Enqueue(() => Finish("Cannot connect to destination host", Result.ConnectionError));
                        return;
                    }
                    using var file = File.OpenRead(path);
                    long length = file.Length;
                    inbox.Enqueue(() => Head(200, "OK", new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), length));
                    await Read(file, token);
                    inbox.Enqueue(() => Finish(null, Result.Success));
                    return;
                }
                using var request = new HttpRequestMessage(new HttpMethod(m), u);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in headers)
                {
                    if (request.Headers.TryAddWithoutValidation(h.Key, h.Value) || request.Content == null) continue;
                    request.Content.Headers.Remove(h.Key);
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                var got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers) got[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) got[h.Key] = string.Join(", ", h.Value);
                long code = (long)response.StatusCode;
                string why = response.ReasonPhrase;
                long len = response.Content.Headers.ContentLength ?? -1;
                inbox.Enqueue(() => Head(code, why, got, len));
                using (var stream = await response.Content.ReadAsStreamAsync(token)) await Read(stream, token);
                if (code >= 400) inbox.Enqueue(() => Finish("HTTP/1.1 " + code + " " + why, Result.ProtocolError));
                else inbox.Enqueue(() => Finish(null, Result.Success));
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                inbox.Enqueue(() => Finish("Cannot connect to destination host", Result.ConnectionError));
            }
            catch (Exception) { }
        }

        async Task Read(Stream stream, CancellationToken token)
        {
            var buffer = new byte[65536];
            int n;
            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                var chunk = new byte[n];
                Buffer.BlockCopy(buffer, 0, chunk, 0, n);
                inbox.Enqueue(() => Data(chunk));
            }
        }

        // file:///path, file://C:/path, file:///C:/path (maybe %-escaped) and plain rooted paths
        internal static string LocalPath(string u)
        {
            if (u == null) return null;
            if (u.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(u.Substring(5));
                if (p.StartsWith("//")) p = p.Substring(2);
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            return !u.Contains("://") && Path.IsPathRooted(u) ? u : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
