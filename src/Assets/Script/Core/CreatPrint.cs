using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 场景二维码海报: 白底, 二维码居中, 名称记录编号/风格/空间
/// </summary>
public static class CreatPrint
{
    const int Width = 600;
    const int Height = 800;

    public static void CreatSceneShare(string qrText, string sceneNumber, string style, string type, UnityAction<Texture2D> callBack)
    {
        Texture2D qr = QRTool.CreatQRTextureForString(qrText, 1).ZoomTextureByTexture(480, 480);
        Texture2D poster = new Texture2D(Width, Height, TextureFormat.RGB24, false);
        Color32[] pixels = new Color32[Width * Height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = new Color32(255, 255, 255, 255);
        }
        poster.SetPixels32(pixels);
        poster.SetPixels((Width - qr.width) / 2, Height - qr.height - 60, qr.width, qr.height, qr.GetPixels());
        poster.Apply();
        poster.name = "编号：" + sceneNumber + " 风格：" + style + " 空间：" + type;
        if (callBack != null)
        {
            callBack(poster);
        }
    }
}
