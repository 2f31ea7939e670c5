// Stand-in for ZXing's Unity binding (BarcodeWriter/BarcodeReader over Color32[]), built on the ZXing.Net package.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    // Writes a barcode as Color32 pixels, row after row (width = Options.Width), ready for Texture2D.SetPixels32.
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() { Renderer = new Color32Renderer(); }
    }

    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32 Foreground = new Color32(0, 0, 0, 255);
        public Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? Foreground : Background;
            return pixels;
        }
    }

    // Reads barcodes from Color32 pixels (as Texture2D.GetPixels32 or a camera gives them).
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            return Decode(new Color32LuminanceSource(rawColor32, width, height));
        }
    }

    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] pixels, int width, int height) : base(width, height)
        {
            for (int i = 0; i < pixels.Length && i < luminances.Length; i++)
                luminances[i] = (byte)((pixels[i].r * 77 + pixels[i].g * 150 + pixels[i].b * 29) >> 8);
        }

        Color32LuminanceSource(byte[] luminanceArray, int width, int height) : base(luminanceArray, width, height) { }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
        {
            return new Color32LuminanceSource(newLuminances, width, height);
        }
    }
}
