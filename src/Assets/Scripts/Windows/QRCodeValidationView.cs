/*
 * Shows a QR code for a given URL. The callback form also polls that URL with the user name every
 * five seconds until the reply is non-empty, then passes the reply to the callback and destroys
 * the window. The plain form only shows the code, using the "QRCodeValidationCanvas" prefab. The
 * static AddressUrl remembers the last polled URL across windows, so showing the same URL again
 * starts with an immediate check.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnEvent;

public class QRCodeValidationView : MonoBehaviour
{
    public static string AddressUrl;
    public RawImage QRImage;
    private string AddResult;
    private UnityAction<string> CallBack;
    public GameObject ResetBtn;

    public static void Show(string Url, UnityAction<string> _callback)
    {
        GameObject QRCanvas = Instantiate(Resources.Load("QRCodeAddressCanvas") as GameObject) as GameObject;
        QRCanvas.name = "QRCodeAddressCanvas";
        QRCanvas.GetComponent<QRCodeValidationView>().CallBack = _callback;
        // For the same URL as last time, the first check runs at once with Waiting false. A new
        // URL is stored, and its first check waits five seconds.
        if (AddressUrl == Url)
        {
            QRCanvas.GetComponent<QRCodeValidationView>().Add_Address(true);
        }
        else
        {
            AddressUrl = Url;
            QRCanvas.GetComponent<QRCodeValidationView>().Add_Address(false);
        }
    }

    public static void Show(string Url)
    {
        GameObject QRCanvas = Instantiate(Resources.Load("QRCodeValidationCanvas") as GameObject) as GameObject;
        QRCanvas.name = "QRCodeValidationCanvas";
        QRCanvas.GetComponent<QRCodeValidationView>().QRImage.texture = QRTool.CreatQRTextureForString(Url, false);
    }

    /// <summary>
    /// Clears AddResult so Close reports nothing until a reply is stored, and hides the reset
    /// button.
    /// </summary>
    public void Add_Address(bool IsRepeat = false)
    {
        AddResult = string.Empty;
        ResetBtn.SetActive(false);
        QRImage.texture = QRTool.CreatQRTextureForString(AddressUrl);
        if (IsRepeat)
        {
            StartCoroutine(ValidationAddress(false));
        }
        else
        {
            StartCoroutine(ValidationAddress(true));
        }
    }

    /// <summary>
    /// Waiting both delays the request five seconds and decides whether a non-empty reply goes to
    /// the callback and destroys the window; otherwise such a reply only shows the reset button.
    /// Reset adds type=pzb to the form. An empty reply starts a default poll with no type field, so
    /// only the first request after Reset carries pzb.
    /// </summary>
    IEnumerator ValidationAddress(bool Waiting = true, bool Reset = false)
    {
        if (Waiting)
        {
            yield return new WaitForSeconds(5);
        }
        WWWForm message = new WWWForm();
        if (Reset)
        {
            message.AddField("type", "pzb");
        }
        message.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(AddressUrl, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            if (NetworkObject.text == string.Empty)
            {
                if (Reset)
                {
                    ResetBtn.SetActive(false);
                }
                yield return StartCoroutine(ValidationAddress());
            }
            else
            {
                if (Waiting)
                {
                    AddResult = NetworkObject.text;
                    if (CallBack != null)
                    {
                        CallBack(AddResult);
                    }
                    // Destroy takes effect at the end of the frame, so the line below still runs.
                    Destroy(gameObject);
                }
                ResetBtn.SetActive(true);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "服务器失联了，是否重试？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    // A retry repeats the request with the same Waiting and Reset values.
                    StartCoroutine(ValidationAddress(Waiting, Reset));
                }
            });
        }

    }

    /// <summary>
    /// Sends type=pzb with no delay; an empty reply hides the button and resumes five-second
    /// polling.
    /// </summary>
    public void Reset()
    {
        StartCoroutine(ValidationAddress(false, true));
    }

    /// <summary>
    /// Reports AddResult only when a reply has been stored.
    /// </summary>
    public void Close()
    {
        if (AddResult != string.Empty)
        {
            if (CallBack != null)
            {
                CallBack(AddResult);
            }
        }
        Destroy(gameObject);
    }
}
