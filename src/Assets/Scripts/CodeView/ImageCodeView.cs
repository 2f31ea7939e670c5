/*
 * Shows an image captcha prefab and fetches its picture from the network API, either for a country
 * code and phone number or for a user name. Submitting the typed answer then asks the server to
 * send an SMS code. The static Show overloads instantiate the prefab, set the callback and
 * identity fields, and start the matching fetch coroutine. Whether UserName is empty decides which
 * identity Reset, Sumbit and the retry after a rejection send. When the server answers "1", the
 * second reply field goes to the callback and the canvas is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ImageCodeView : MonoBehaviour {

    /// <summary>
    /// Receives the second '*'-separated field of a successful sendsms reply.
    /// </summary>
    UnityAction<string> CallBack;
    public RawImage CodeImage;
    public MYUI.MyInputField CodeInputField;
    public GameObject Loading;

    /// <summary>
    /// These stay empty unless Show sets them. A non-empty UserName selects user-name mode in every
    /// later request.
    /// </summary>
    private string PhoneNumber = string.Empty;
    private string CountryCode = string.Empty;
    private string UserName = string.Empty;

    /// <summary>
    /// Phone-mode entry point. The fields are assigned before GetPhoneImage because the coroutine
    /// reads CountryCode and PhoneNumber when it builds the form.
    /// </summary>
    public static void Show(string countryCode, string phoneNumber, UnityAction<string> _callback)
    {
        GameObject Code = Instantiate(Resources.Load("ImageCodeCanvas")) as GameObject;
        Code.name = "ImageCodeCanvas";
        Code.GetComponent<ImageCodeView>().CallBack = _callback;
        Code.GetComponent<ImageCodeView>().CountryCode = countryCode;
        Code.GetComponent<ImageCodeView>().PhoneNumber = phoneNumber;
        Code.GetComponent<ImageCodeView>().GetPhoneImage();
    }

    /// <summary>
    /// User-name entry point; CountryCode and PhoneNumber stay empty in this mode.
    /// </summary>
    public static void Show(string userName, UnityAction<string> _callback)
    {
        GameObject Code = Instantiate(Resources.Load("ImageCodeCanvas")) as GameObject;
        Code.name = "ImageCodeCanvas";
        Code.GetComponent<ImageCodeView>().CallBack = _callback;
        Code.GetComponent<ImageCodeView>().UserName = userName;
        Code.GetComponent<ImageCodeView>().GetUserImage();
    }

    void GetPhoneImage()
    {
        StartCoroutine(IGetPhoneImage());
    }
    void GetUserImage()
    {
        StartCoroutine(IGetUserImage());
    }

    /// <summary>
    /// Clears the old picture and shows the loading indicator before the request, so the previous
    /// captcha is not visible while the new one loads.
    /// </summary>
    IEnumerator IGetPhoneImage()
    {
        CodeImage.texture = null;
        CodeImage.gameObject.SetActive(false);
        Loading.SetActive(true);

        WWWForm message = new WWWForm();
        message.AddField("a", "verify");
        message.AddField("coutrycode", CountryCode);
        message.AddField("tel", PhoneNumber);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if(string.IsNullOrEmpty(NetworkObject.error))
        {
            // A PNG content type means the body is the captcha image. Any other body is read as
            // '*'-separated text such as "-1*message".
            if(NetworkObject.responseHeaders["CONTENT-TYPE"] == "image/png")
            {
                CodeImage.texture = NetworkObject.textureNonReadable;
                CodeImage.gameObject.SetActive(true);
                Loading.SetActive(false);
            }
            else
            {
                string[] Result = NetworkObject.text.Split(new char[] { '*' });
                // On "-1" the server's own message is shown and the loading indicator is hidden.
                // Any other reply shows a generic failure and leaves the loading indicator active.
                if(Result[0]=="-1")
                {
                    UguiMessageBox.Show("提示", Result[1]);
                    CodeImage.gameObject.SetActive(false);
                    Loading.SetActive(false);
                }
                else
                {
                    UguiMessageBox.Show("提示", "加载失败，请重试");
                }
            }
        }
        else
        {
            // On a network error the loading indicator stays active, and the message tells the
            // user to request a new image.
            UguiMessageBox.Show("提示", "网络连接错误，请点击\"换一换\"重新获取");
        }
    }
    /// <summary>
    /// Same flow as IGetPhoneImage, but the request identifies the user only by name.
    /// </summary>
    IEnumerator IGetUserImage()
    {
        CodeImage.texture = null;
        CodeImage.gameObject.SetActive(false);
        Loading.SetActive(true);

        WWWForm message = new WWWForm();
        message.AddField("a", "verify");
        message.AddField("name",UserName);
        Debug.Log(UserName);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            if(NetworkObject.responseHeaders["CONTENT-TYPE"] == "image/png")
            {
                CodeImage.texture = NetworkObject.textureNonReadable;
                CodeImage.gameObject.SetActive(true);
                Loading.SetActive(false);
            }
            else
            {
                string[] Result = NetworkObject.text.Split(new char[] { '*' });
                if(Result[0]=="-1")
                {
                    UguiMessageBox.Show("提示", Result[1]);
                    CodeImage.gameObject.SetActive(false);
                    Loading.SetActive(false);
                }
                else
                {
                    UguiMessageBox.Show("提示", "加载失败，请重试");
                }
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误，请点击\"换一换\"重新获取");
        }
    }

     /// <summary>
     /// Fetches a fresh captcha, choosing the mode by whether UserName was set.
     /// </summary>
     public void Reset()
    {
        if(UserName!= string.Empty)
        {
            StartCoroutine(IGetUserImage());
        }
        else
        {
            StartCoroutine(IGetPhoneImage());
        }
    }

    /// <summary>
    /// Sends the typed answer. With an empty input only a prompt appears and nothing is sent.
    /// </summary>
    public void Sumbit()
    {
        if(CodeInputField.text != string.Empty)
        {
            WWWForm message = new WWWForm();
            message.AddField("a", "sendsms");
            if(UserName != string.Empty)
            {
                message.AddField("name", UserName);
            }
            else
            {
                message.AddField("coutrycode", CountryCode);
                message.AddField("tel", PhoneNumber);
            }
            message.AddField("verify", CodeInputField.text);
            // The brand id is added in both modes.
            message.AddField("brandid", UserDataHelper.AppBrand);
            WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);

            UguiWaitingBox.Show("获取验证码...", NetworkObject,(WWW WWWResult) => {
                UguiWaitingBox.Close();
                    if (string.IsNullOrEmpty(WWWResult.error))
                    {
                        string[] Result = WWWResult.text.Split(new char[] { '*' });
                        // Only "-1" and "1" are handled; any other first field is ignored without
                        // a message.
                        switch (Result[0])
                        {
                            case "-1":
                                // Once the user dismisses the server's message, a new captcha is
                                // fetched in the same mode.
                                UguiMessageBox.Show("提示", Result[1], UguiMessageButtonStyle.Ok, new UguiMessageBox.MessageBoxButtonEventArgs((UguiMessageButton Ubtn) => {
                                    if (UserName != string.Empty)
                                    {
                                        StartCoroutine(IGetUserImage());
                                    }
                                    else
                                    {
                                        StartCoroutine(IGetPhoneImage());
                                    }
                                }));
                                break;
                            case "1":
                                // Example: the reply "1*abc" passes "abc" to the callback, then
                                // the canvas is destroyed.
                                CallBack(Result[1]);
                                Close();
                                break;
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "网络错误，请重试");
                    }
                });
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入图形内容");
        }
    }

    public void Clear()
    {
        CodeInputField.text = string.Empty;
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }
}
