/*
 * Shows a modal message box from a prefab loaded from Resources, with either one OK button or OK
 * and Cancel buttons. The static Show overloads instantiate the prefab and call ShowBox, which
 * fills the texts, picks the button row and slides the box into place. A button handler slides the
 * box out, destroys it and then raises MessageBoxButtonClick with the pressed button. The static
 * IsShow flag is shared by all instances and turns every Show into a no-op while a box is up, so a
 * second request is dropped rather than queued.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UguiMessageBox : MonoBehaviour {
    public Text TitleText;
    public Text Message;
    public RectTransform ContentBox;
    public GameObject ButtonListDouble;
    public GameObject ButtonListOne;
    public event MessageBoxButtonEventArgs MessageBoxButtonClick;
    /// <summary>
    /// ShowBox sets this true, and it goes back to false when the box is destroyed, whether through
    /// a button handler or any other destroy.
    /// </summary>
    public static bool IsShow = false;
    void OnDestroy()
    {
        IsShow = false;
    }
    public delegate void MessageBoxButtonEventArgs(UguiMessageButton MessageButton);

    public void ShowBox(string title, string message, UguiMessageButtonStyle messagebuttonStyle)
    {

        UguiWaitingBox.Close();

        IsShow = true;
        TitleText.text = title;
        Message.text = message;
        // Only Ok and OkAndCancel switch rows; any other style leaves both rows as the prefab had
        // them.
        switch (messagebuttonStyle)
        {
            case UguiMessageButtonStyle.Ok:
                ButtonListDouble.SetActive(false);
                ButtonListOne.SetActive(true);
                break;
            case UguiMessageButtonStyle.OkAndCancel:
                ButtonListDouble.SetActive(true);
                ButtonListOne.SetActive(false);
                break;
        }
        // Above 128 units of preferred text height, the ScrollRect two parents up scrolls
        // vertically. For example, a message 200 high scrolls and one 100 high does not.
        if (Message.preferredHeight > 128)
        {
            Message.transform.parent.parent.GetComponent<ScrollRect>().vertical = true;
        }
        else
        {
            Message.transform.parent.parent.GetComponent<ScrollRect>().vertical = false;
        }

        ContentBox.DOLocalMoveY(0, 0.2f, true);
    }

    public void CanelButton_Click()
    {
        // The callback fires only after the 0.2 s slide to y=500 ends, and after the object is
        // queued for destruction, so listeners run while the box is already closing.
        ContentBox.DOLocalMoveY(500, 0.2f, true).OnComplete(() =>
        {
            Destroy(transform.gameObject);
            IsShow = false;
            if (MessageBoxButtonClick != null)
            {
                MessageBoxButtonClick(UguiMessageButton.Cancel);
            }
        });
    }
    public void OkButton_Click()
    {
        ContentBox.DOLocalMoveY(500, 0.2f, true).OnComplete(() =>
        {
            Destroy(transform.gameObject);
            IsShow = false;
            if (MessageBoxButtonClick != null)
            {
                MessageBoxButtonClick(UguiMessageButton.Ok);
            }
        });
    }
    /// <summary>
    /// Like every Show overload, this does nothing while IsShow is true.
    /// </summary>
    public static void Show(string title, string message)
    {
        if (!IsShow)
        {
            GameObject go = Instantiate(Resources.Load("MessageBoxCanvas")) as GameObject;
            go.name = "MessageBoxCanvas";
            go.GetComponent<UguiMessageBox>().ShowBox(title, message, UguiMessageButtonStyle.Ok);
        }
    }
    public static void Show(string title, string message, UguiMessageButtonStyle messagebuttonStyle)
    {
        if (!IsShow)
        {
            GameObject go = Instantiate(Resources.Load("MessageBoxCanvas")) as GameObject;
            go.name = "MessageBoxCanvas";
            go.GetComponent<UguiMessageBox>().ShowBox(title, message, messagebuttonStyle);
        }
    }
    public static void Show(string title, string message, UguiMessageButtonStyle messagebuttonStyle, MessageBoxButtonEventArgs MessageBoxButton_Click)
    {
        Debug.Log("show:" + IsShow);
        if (!IsShow)
        {
            GameObject go = Instantiate(Resources.Load("MessageBoxCanvas")) as GameObject;
            go.name = "MessageBoxCanvas";
            go.GetComponent<UguiMessageBox>().ShowBox(title, message, messagebuttonStyle);
            go.GetComponent<UguiMessageBox>().MessageBoxButtonClick += new MessageBoxButtonEventArgs(MessageBoxButton_Click);
        }
    }
    /// <summary>
    /// btnText needs at least two entries: index 0 labels the Ok button of both rows, index 1
    /// labels the Cancel button, and a null or empty entry keeps the built-in default label.
    /// </summary>
    public static void Show(string title, string message, string[] btnText, UguiMessageButtonStyle messagebuttonStyle,
        MessageBoxButtonEventArgs MessageBoxButton_Click)
    {
        if (!IsShow)
        {
            GameObject go = Instantiate(Resources.Load("MessageBoxCanvas")) as GameObject;
            go.name = "MessageBoxCanvas";
            go.GetComponent<UguiMessageBox>().ShowBox(title, message, messagebuttonStyle);
            go.transform.Find("UIArea/Box/ButtonListDouble/Ok/Text").GetComponent<Text>().text = !string.IsNullOrEmpty(btnText[0]) ? btnText[0] : "确定";
            go.transform.Find("UIArea/Box/ButtonListDouble/Cancel/Text").GetComponent<Text>().text = !string.IsNullOrEmpty(btnText[1]) ? btnText[1] : "取消";
            go.transform.Find("UIArea/Box/ButtonListOne/Ok/Text").GetComponent<Text>().text = !string.IsNullOrEmpty(btnText[0]) ? btnText[0] : "确定";
            go.GetComponent<UguiMessageBox>().MessageBoxButtonClick += new MessageBoxButtonEventArgs(MessageBoxButton_Click);
        }
    }
}
