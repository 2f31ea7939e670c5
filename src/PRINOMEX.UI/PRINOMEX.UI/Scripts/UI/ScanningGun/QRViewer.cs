using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using ZXing;

/// <summary>
/// 二维码扫描: 摄像头画面识别二维码, 也可以从相册选择二维码图片, 使用方法: QRViewer.Show(_callback);
/// </summary>
public class QRViewer : MonoBehaviour {

    public RectTransform Windows;
    public RawImage CameraImage;

    UnityAction<string> CallBack;
    WebCamTexture CameraTexture;
    BarcodeReader Reader = new BarcodeReader();
    bool IsScan;
    float ScanTime;

    /// <summary>
    /// 显示
    /// </summary>
    public static void Show(UnityAction<string> _callback)
    {
        GameObject Prefab = Instantiate(Resources.Load("QRViewerCanvas")) as GameObject;
        Prefab.name = "QRViewerCanvas";
        Prefab.GetComponent<QRViewer>().CallBack = _callback;
    }

    void Start()
    {
        Windows.DOAnchorPosY(0, 0.3f);
        if (WebCamTexture.devices.Length == 0)
        {
            UguiMessageBox.Show("提示", "无法打开摄像头");
            return;
        }
        CameraTexture = new WebCamTexture(WebCamTexture.devices[0].name, 640, 480, 30);
        CameraImage.texture = CameraTexture;
        CameraTexture.Play();
        IsScan = true;
    }

    void Update()
    {
        //每0.3秒识别一次摄像头画面
        ScanTime += Time.deltaTime;
        if (IsScan && ScanTime > 0.3f && CameraTexture.didUpdateThisFrame)
        {
            ScanTime = 0;
            Decode(CameraTexture.GetPixels32(), CameraTexture.width, CameraTexture.height);
        }
    }

    bool Decode(Color32[] Pixels, int Width, int Height)
    {
        Result QRResult = Reader.Decode(Pixels, Width, Height);
        if (QRResult == null)
        {
            return false;
        }
        IsScan = false;
        if (CallBack != null)
        {
            CallBack(QRResult.Text);
        }
        Close();
        return true;
    }

    /// <summary>
    /// 从相册识别
    /// </summary>
    public void Album(GameObject Btn)
    {
        ImageViewer.GetImageForPhoto((Texture2D Tex) =>
        {
            if (!Decode(Tex.GetPixels32(), Tex.width, Tex.height))
            {
                UguiMessageBox.Show("提示", "没有识别到二维码");
            }
        }, Btn);
    }

    public void Close()
    {
        IsScan = false;
        if (CameraTexture != null)
        {
            CameraTexture.Stop();
        }
        Windows.DOAnchorPosY(-700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
