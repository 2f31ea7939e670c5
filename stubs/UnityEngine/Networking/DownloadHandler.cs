// Stand-in for Unity's UnityEngine.Networking download and upload handlers (engine not available here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal MemoryStream stored;   // the body, for handlers that keep it
        byte[] preallocated;

        internal DownloadHandler() { }
        internal DownloadHandler(byte[] preallocatedBuffer) { preallocated = preallocatedBuffer; }

        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => stored?.ToArray();

        protected virtual string GetText()
        {
            byte[] d = GetData();
            if (d == null) return null;
            int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(d, skip, d.Length - skip);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength)
        {
            stored?.Write(data, 0, dataLength);
            return true;
        }

        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }

        internal void ContentLength(long length) => ReceiveContentLength((int)Math.Min(length, int.MaxValue));

        internal void Complete()
        {
            isDone = true;
            CompleteContent();
        }

        // hands a received chunk over, through the preallocated buffer when there is one
        internal bool Deliver(byte[] chunk)
        {
            if (preallocated == null || preallocated.Length == 0) return ReceiveData(chunk, chunk.Length);
            for (int at = 0; at < chunk.Length; at += preallocated.Length)
            {
                int n = Math.Min(preallocated.Length, chunk.Length - at);
                Buffer.BlockCopy(chunk, at, preallocated, 0, n);
                if (!ReceiveData(preallocated, n)) return false;
            }
            return true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { stored = new MemoryStream(); }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public DownloadHandlerTexture() { stored = new MemoryStream(); }

        public Texture2D texture
        {
            get
            {
                if (decoded == null && isDone)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(stored.ToArray());
                }
                return decoded;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public abstract class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript() { }
        public DownloadHandlerScript(byte[] preallocatedBuffer) : base(preallocatedBuffer) { }
    }

    public class UploadHandler : IDisposable
    {
        internal UploadHandler() { }
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
