/*
 * A feedback form that slides into view and checks that phone and content are filled in. It then
 * posts them, with the selected title and the current user name, to the network API. Show only
 * instantiates the prefab. Start registers the first instance in the static Init and animates the
 * window a frame later. Close slides the window out and destroys the object held in Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 联系我们，客户反馈
/// </summary>
public class FeedbackController : MonoBehaviour
{
    public RectTransform Windows;
    /// <summary>
    /// Set only by the first instance to start. Close destroys the object referenced here, not
    /// necessarily the one it was called on.
    /// </summary>
    public static FeedbackController Init;
    public Dropdown TitleDropdown;
    public InputField PhoneInputField;
    public InputField ContentInputField;

    void Start()
    {
        if(Init == null)
        {
            Init = this;
            StartCoroutine(IStart());
        }
    }

    public static void Show()
    {
        GameObject FeedbackCanvas = Instantiate(Resources.Load("FeedbackCanvas")) as GameObject;
    }

    /// <summary>
    /// Waits one frame, then tweens the window's anchored Y to 0 over 0.3 seconds.
    /// </summary>
    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0f,0.3f);
    }

    public void Close()
    {
        Windows.DOAnchorPosY(700f, 0.3f).OnComplete(
            ()=> {

                Destroy(FeedbackController.Init.gameObject);
            }
            );
    }

    public void Sumbit_Click()
    {
        // Phone is checked before content, so with both empty only the phone prompt appears.
        if(PhoneInputField.text != string.Empty)
        {
            if (ContentInputField.text != string.Empty)
            {
                StartCoroutine(SumbitFeedBack(UserDataHelper.User_Name,TitleDropdown.captionText.text,PhoneInputField.text,ContentInputField.text));
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入内容", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入手机号码", UguiMessageButtonStyle.Ok);
        }
    }
    /// <summary>
    /// The waiting box is closed as soon as the request finishes, before the reply is checked.
    /// </summary>
    IEnumerator SumbitFeedBack(string UserID,string Title,string Phone,string Content)
    {
        UguiWaitingBox.Show("信息提交中...");
        WWWForm message = new WWWForm();
        message.AddField("a", "feedback");
        message.AddField("title", Title);
        message.AddField("phone", Phone);
        message.AddField("content", Content);
        message.AddField("name", UserID);
        Debug.Log(Title+":"+Content+":"+UserID);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetWorkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            Debug.Log(NetWorkObject.text);
            // The whole body is compared. "1" shows success and clears both fields once the
            // message is dismissed, "-1" shows failure, and any other body shows nothing.
            switch (NetWorkObject.text)
            {
                case "1":
                   UguiMessageBox.Show("提示", "信息提交成功", UguiMessageButtonStyle.Ok, new UguiMessageBox.MessageBoxButtonEventArgs((UguiMessageButton Ubtn) => {

                        Reset_Click();


                        }));
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", "信息提交失败，请重试");
                    break;
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误，请重试");
        }
    }

    public void Reset_Click()
    {
        // Only the two text fields are cleared; the title dropdown keeps its selection.
        ContentInputField.text = PhoneInputField.text = string.Empty;
    }
}
