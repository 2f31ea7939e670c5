using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 合伙人海报：背景图加二维码
/// </summary>
public class Bill : MonoBehaviour
{
    public static void Show(string Brand, string QRString, UnityAction<Texture2D> CallBack)
    {
        Texture2D QR = QRTool.CreatQRTextureForString(QRString);
        Texture2D BG = Resources.Load<Texture2D>("Bill/" + Brand);
        Texture2D Poster = new Texture2D(BG != null ? BG.width : QR.width * 2, BG != null ? BG.height : QR.height * 3);
        Color[] Pixels = new Color[Poster.width * Poster.height];
        if (BG != null)
        {
            Pixels = BG.GetPixels();
        }
        else
        {
            for (int i = 0; i < Pixels.Length; i++) Pixels[i] = Color.white;
        }
        Poster.SetPixels(Pixels);
        int X = (Poster.width - QR.width) / 2;
        int Y = Poster.height / 8;
        Poster.SetPixels(X, Y, QR.width, QR.height, QR.GetPixels());
        Poster.Apply();
        CallBack(Poster);
    }
}
