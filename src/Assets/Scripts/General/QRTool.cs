using UnityEngine;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// 二维码生成
/// </summary>
public static class QRTool
{
    const int Size = 256;

    public static Texture2D CreatQRTextureForString(string text)
    {
        return CreatQRTextureForString(text, 1);
    }

    /// <summary>
    /// margin: 四周留白(模块数)
    /// </summary>
    public static Texture2D CreatQRTextureForString(string text, int margin)
    {
        return Creat(text, margin, false);
    }

    /// <summary>
    /// margin: 是否四周留白; transparent: 白色部分透明
    /// </summary>
    public static Texture2D CreatQRTextureForString(string text, bool margin, bool transparent = false)
    {
        return Creat(text, margin ? 1 : 0, transparent);
    }

    static Texture2D Creat(string text, int margin, bool transparent)
    {
        BarcodeWriter writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        writer.Options = new QrCodeEncodingOptions { Width = Size, Height = Size, Margin = margin, CharacterSet = "UTF-8" };
        Color32[] pixels = writer.Write(text);
        //ZXing从上往下, 贴图从下往上
        Color32[] rows = new Color32[pixels.Length];
        for (int y = 0; y < Size; y++)
        {
            for (int x = 0; x < Size; x++)
            {
                Color32 c = pixels[(Size - 1 - y) * Size + x];
                if (transparent && c.r > 128)
                {
                    c.a = 0;
                }
                rows[y * Size + x] = c;
            }
        }
        Texture2D tex = new Texture2D(Size, Size, TextureFormat.RGBA32, false);
        tex.SetPixels32(rows);
        tex.Apply();
        return tex;
    }
}
