// Stand-in for Unity's UnityEngine.RenderTexture (engine not available here; nothing is rendered into it).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        bool m_Created;
        bool m_Temporary;

        public int depth;
        public RenderTextureFormat format;
        public int antiAliasing = 1;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public override int width { get { return m_Width; } set { if (value != m_Width) { m_Width = value; m_Pixels = null; } } }
        public override int height { get { return m_Height; } set { if (value != m_Height) { m_Height = value; m_Pixels = null; } } }

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (pool)
            {
                for (int i = 0; i < pool.Count; i++)
                {
                    RenderTexture t = pool[i];
                    if (t.m_Width == width && t.m_Height == height && t.depth == depthBuffer && t.format == format)
                    {
                        pool.RemoveAt(i);
                        return t;
                    }
                }
            }
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.m_Temporary = true;
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || !temp.m_Temporary) return;
            lock (pool) { if (!pool.Contains(temp)) pool.Add(temp); }
        }
    }
}
