// Stand-in for Unity's UnityEngine.WebCamTexture and WebCamDevice (engine not available here): one front camera
// whose picture is an image file (blank when none is given).
using System.IO;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        // Stand-in only: the image file the camera sees.
        public static string InputFile;

        readonly int requestedWidth, requestedHeight;

        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera (stand-in)", isFrontFacing = true } };

        public WebCamTexture() : this("", 640, 480, 30) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            m_Width = m_Height = 16;   // as Unity reports before the camera starts
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame => isPlaying;
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = true;
            var frame = new Texture2D(requestedWidth, requestedHeight);
            if (!string.IsNullOrEmpty(InputFile) && File.Exists(InputFile)) frame.LoadImage(File.ReadAllBytes(InputFile));
            m_Width = frame.width;
            m_Height = frame.height;
            m_Pixels = frame.GetPixels32();
        }

        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;

        public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
    }
}
