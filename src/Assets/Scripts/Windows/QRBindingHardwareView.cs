/*
 * Shows a QR code that links this device to the app's brand, then polls the server every five
 * seconds while it answers "-2". Any other reply is passed to the callback and the window is
 * destroyed. The device id is an MD5 of the MAC address, or GlobalClass.DevId when no MAC is
 * found, and it is sent both inside the QR text and in each poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO.Compression;
using DG.Tweening;
using UnEvent;

public class QRBindingHardwareView : MonoBehaviour
{
    public static string QRText;
    public RawImage QRImage;

    private string Result = "-2";
    private UnityAction<string> CallBack;
    public GameObject CloseBtn;

    public static void Show(bool closeEnable, UnityAction<string> _callback)
    {
        // Awake runs inside Instantiate, before the callback is set here; the first poll waits
        // five seconds, so CallBack is in place before any reply can use it.
        GameObject QRCanvas = Instantiate(Resources.Load("QRBindingHardwareCanvas") as GameObject) as GameObject;
        QRCanvas.name = "QRBindingHardwareCanvas";
        QRCanvas.GetComponent<QRBindingHardwareView>().CallBack = _callback;
        QRCanvas.GetComponent<QRBindingHardwareView>().CloseBtn.SetActive(closeEnable);

    }

    void Awake()
    {
        // The brand id is encoded with DESTool.DESCodePHP for the QR URL, while the polling
        // request sends it as it is.
        QRText = GlobalClass.NetworkUrl + "/app/index.php/yaocode/?uuid=" + DevId + "&brandid=" + DESTool.DESCodePHP(UserDataHelper.AppBrand, "DES_KEY_PLACEHOLDER");
        Debug.Log(DevId);
        ValidationBindingHardware();
    }

    /// <summary>
    /// Evaluated on each access, so the MAC is queried and hashed again every time.
    /// </summary>
    private string DevId
    {
        get
        {
            Debug.Log("mac:" + BindingHardware.GetMacAddress());
            string uuid = BindingHardware.GetMacAddress();
            string uid = GlobalClass.MD5Encrypt(uuid);
            if (uuid == string.Empty)
            {
                Debug.Log("null");
                uid = GlobalClass.DevId;
            }
            return uid;
        }
    }
    //验证绑定硬件
    public void ValidationBindingHardware()
    {

        QRImage.texture = QRTool.CreatQRTextureForString(QRText);
        StartCoroutine(ValidationHardware());
    }
    IEnumerator ValidationHardware(bool Waiting = true)
    {
        if (Waiting)
        {
            yield return new WaitForSeconds(5);
        }
        WWWForm message = new WWWForm();
        message.AddField("a", "uPcYaoCodeT");
        message.AddField("brandid", UserDataHelper.AppBrand);
        message.AddField("uuid", DevId);
        Debug.Log(GlobalClass.NetworkApi);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            Result = NetworkObject.text;
            string[] Results = NetworkObject.text.Split('*');
            // Only the first '*'-separated token is compared. "-2" starts another poll that waits
            // five seconds, and each such reply nests one more coroutine level; any other reply
            // goes to the callback.
            if (Results[0] == "-2")
            {
                yield return StartCoroutine(ValidationHardware());
            }
            else if (Waiting)
            {
                if (CallBack != null)
                {
                    CallBack(Result);
                }
                Destroy(gameObject);
            }
        }
        else
        {
            // After a network error, polling stops until the user presses Ok.
            UguiMessageBox.Show("提示", "服务器失联了，是否重试？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(ValidationHardware());
                }
            });
        }

    }

    /// <summary>
    /// Result starts as "-2", so closing before any reply reports that value; after a reply, it
    /// reports the last raw reply text.
    /// </summary>
    public void Close()
    {
        if (Result != string.Empty)
        {
            if (CallBack != null)
            {
                CallBack(Result);
            }
        }
        Destroy(gameObject);
    }
}
