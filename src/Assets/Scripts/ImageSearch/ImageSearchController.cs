/*
 * An image search dialog. It takes an image from the album or camera through ImageViewer, lets the
 * user adjust it in TransFormController with 300 and 300 passed as arguments, and uploads it as a
 * JPEG to the network API. The raw response text goes to the callback given to Show. The panel
 * slides in on Start and slides down to -100 before being destroyed on Close. A successful search
 * destroys it at once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 图像检索控制器,使用方法：ImageSearchController.Show(_callback);
/// </summary>
public class ImageSearchController : MonoBehaviour {

    UnityAction<string> CallBack;//输入检索图像回调函数   
    public RectTransform Box;
    public GameObject CameraBtn;


    /// <summary>
    /// 图像检索窗口
    /// </summary>
    /// <param name="_callback"></param>
    public static void Show(UnityAction<string> _callback)
    {
        GameObject Search = Instantiate(Resources.Load("ImageSearchCanvas")) as GameObject;
        Search.GetComponent<ImageSearchController>().CallBack = _callback;
    }

    private void Start()
    {
        Box.DOAnchorPosY(0, 0.3f);
    }

    /// <summary>
    /// 打开相册
    /// </summary>
    /// <param name="go"></param>
    public void Album(GameObject go)
    {
        // A null texture from the viewer means the pick failed. Both Album and Camera send a valid
        // texture on to SuccessGetImage.
        ImageViewer.GetImageForPhoto(new UnityAction<Texture2D>((Tex)=> {
            if(Tex!=null)
            {
                SuccessGetImage(Tex);
            }
            else
            {
                UguiMessageBox.Show("提示", "图像获取失败");
            }
        }),go);
 
    }
    /// <summary>
    /// 打开相机
    /// </summary>
    public void Camera()
    {
        ImageViewer.GetImageForCamera(new UnityAction<Texture2D>((Tex) => {
            if (Tex != null)
            {
                SuccessGetImage(Tex);
            }
            else
            {
                UguiMessageBox.Show("提示", "图像获取失败");
            }
        }));
    }

    /// <summary>
    /// The search request is built only after TransFormController hands back the result texture.
    /// </summary>
    void SuccessGetImage(Texture2D Tex)
    {
        TransFormController.Show(Tex, (Texture2D ResultTexture) =>
        {
            WWWForm From = new WWWForm();
            From.AddField("a", "PubSeaImg");
            From.AddField("username", UserDataHelper.User_Name);
            // The image is sent as a quality-100 JPEG in the "file" field.
            From.AddBinaryData("file", ResultTexture.EncodeToJPG(100));
            WWW w = new WWW(GlobalClass.NetworkApi, From);
            UguiWaitingBox.Show("检索中...", w,
                (WWW WWWResult) => {
                    UguiWaitingBox.Close();
                    // On error the dialog stays open for another attempt. On success the callback
                    // is invoked only if one was given, and the dialog is destroyed either way.
                    if (string.IsNullOrEmpty(WWWResult.error))
                    {
                        Debug.Log(WWWResult.text);
                        if (CallBack != null)
                        {
                            CallBack(WWWResult.text);
                        }
                        Destroy(this.gameObject);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "服务器连接失败");
                    }
                });
        }, 300, 300);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {

        // Slides the box down by 100 over 0.3 seconds before destroying the whole object.
        Box.DOAnchorPosY(-100f, 0.3f).OnComplete(() =>
        {

            Destroy(this.gameObject);
        });
    }
}
