using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分享窗口: 图片, 或链接的二维码(手机扫码打开)
/// </summary>
public class ShareController : MonoBehaviour
{
    public static ShareController Init;

    public Text Title;
    public RawImage ShareImage;
    public RawImage QRImage;
    public Text UrlText;

    static ShareController Creat(string imagePath, string title)
    {
        if (Init)
        {
            Destroy(Init.gameObject);
        }
        GameObject go = Instantiate(Resources.Load("ShareCanvas")) as GameObject;
        go.name = "ShareCanvas";
        Init = go.GetComponent<ShareController>();
        Init.Title.text = title;
        Init.ShareImage.texture = ImageTool.LoadTexture2DByPath(imagePath);
        return Init;
    }

    /// <summary>
    /// 分享图片
    /// </summary>
    public static void CreatShare(string imagePath, string title)
    {
        ShareController share = Creat(imagePath, title);
        share.QRImage.gameObject.SetActive(false);
        share.UrlText.text = string.Empty;
    }

    /// <summary>
    /// 分享链接, logoPath为配图
    /// </summary>
    public static void CreatShare(string url, string logoPath, string title)
    {
        ShareController share = Creat(logoPath, title);
        share.QRImage.texture = QRTool.CreatQRTextureForString(url);
        share.UrlText.text = url;
    }

    /// <summary>
    /// 分享产品详情链接
    /// </summary>
    public static void CreatProductShare(string id, string url, string imagePath)
    {
        string title = GlobalClass.Products != null && GlobalClass.Products.ContainsKey(id) ? GlobalClass.Products[id].ZHName : id;
        CreatShare(url, imagePath, title);
        SendMessageToServer.SendShareMessage("product", id);
    }

    /// <summary>
    /// 分享户型布局(url为上传后返回的地址)
    /// </summary>
    public static void CreatHXShare(string url, string imagePath, string hxNumber)
    {
        CreatShare(url, imagePath, hxNumber);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
