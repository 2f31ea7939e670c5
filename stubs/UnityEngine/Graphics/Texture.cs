// Stand-in for Unity's UnityEngine.Texture, Texture2D and texture enums (engine not available here).
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture width cannot be set"); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture height cannot be set"); } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
        public float mipMapBias;

        // Pixels as Unity keeps them: row 0 is the bottom row. Null when nothing was ever drawn into it.
        internal Color32[] m_Pixels;

        // Nearest-pixel copy of src (w x h) scaled to dstW x dstH.
        internal static Color32[] Scale(Color32[] src, int w, int h, int dstW, int dstH)
        {
            Color32[] dst = new Color32[dstW * dstH];
            if (src == null || w == 0 || h == 0) return dst;
            for (int y = 0; y < dstH; y++)
                for (int x = 0; x < dstW; x++)
                    dst[y * dstW + x] = src[(y * h / dstH) * w + x * w / dstW];
            return dst;
        }
    }

    public class Texture2D : Texture
    {
        TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Init(width, height, textureFormat);
        }

        void Init(int w, int h, TextureFormat f)
        {
            m_Width = Math.Max(w, 0);
            m_Height = Math.Max(h, 0);
            m_Format = f;
            m_Pixels = new Color32[m_Width * m_Height];
            if (!HasAlpha) for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i].a = 255;
        }

        bool HasAlpha { get { return m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565; } }

        public TextureFormat format { get { return m_Format; } }

        Color32 Fit(Color32 c)
        {
            if (!HasAlpha) c.a = 255;
            return c;
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0) return Color.clear;
            return m_Pixels[Index(x, y)];
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels.Length == 0) return;
            m_Pixels[Index(x, y)] = Fit(color);
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Fit(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Fit(colors[i]);
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") of " + m_Width + "x" + m_Height);
        }

        // Uploads to the graphics card in Unity; the pixels here are already current.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Copies from the active render target. Nothing is rendered here, so only pixels put into a
        // RenderTexture by Graphics.Blit come through; the rest reads as transparent black.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            Color32[] src = rt != null ? rt.m_Pixels : null;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int px = sx + i, py = sy + j, dx = destX + i, dy = destY + j;
                    if (px < 0 || py < 0 || px >= sw || py >= sh || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = Fit(src != null ? src[py * sw + px] : new Color32(0, 0, 0, 0));
                }
        }

        // PNG/JPG bytes; the texture takes the image's size and format (PNG as ARGB32, JPG as RGB24, as Unity does).
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            bool jpg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
            Init(img.Width, img.Height, jpg ? TextureFormat.RGB24 : TextureFormat.ARGB32);
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    int k = row + x * 4;
                    m_Pixels[y * m_Width + x] = Fit(new Color32(img.Data[k], img.Data[k + 1], img.Data[k + 2], img.Data[k + 3]));
                }
            }
            return true;
        }

        byte[] TopDownBytes(int comps)
        {
            byte[] b = new byte[m_Width * m_Height * comps];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[(m_Height - 1 - y) * m_Width + x];
                    int k = (y * m_Width + x) * comps;
                    b[k] = c.r; b[k + 1] = c.g; b[k + 2] = c.b;
                    if (comps == 4) b[k + 3] = c.a;
                }
            return b;
        }

        public byte[] EncodeToPNG()
        {
            if (m_Width == 0 || m_Height == 0) return new byte[0];
            int comps = HasAlpha ? 4 : 3;
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(comps), m_Width, m_Height,
                    comps == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            if (m_Width == 0 || m_Height == 0) return new byte[0];
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), m_Width, m_Height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }
    }
}
