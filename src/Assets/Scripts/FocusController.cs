/*
 * Manages the focus window and its web view. A failed page load closes the web view and shows an
 * error text. Closing slides the "Focus" child up, then hides the window and resets the error
 * text.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class FocusController : MonoBehaviour
{
    public static FocusController Init;
    [System.NonSerialized]
    public GameObject WebViewObject;
    public GameObject FocusWindows;
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    /// <summary>
    /// Closes the web view through WebViewController, if one has been assigned.
    /// </summary>
    void Close()
    {
        if (WebViewObject != null)
        {
            WebViewController.Close(WebViewObject);
        }
    }

    public void FocusShow(string Product_Id)
    {
    }

    void WebviewOnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        UguiWaitingBox.Close();
        if (!success)
        {
            Init.Close();
            // The error text is a child named "ErrorText" under the window's "Focus" child.
            FocusWindows.GetComponent<RectTransform>().Find("Focus").transform.Find("ErrorText").gameObject.SetActive(true);
        }
    }

    public void FocusClose()
    {
        Init.Close();
        // Slides "Focus" to local y 700 with pixel snapping; the window is deactivated and the
        // error text is hidden only when the slide completes.
        FocusWindows.GetComponent<RectTransform>().Find("Focus").GetComponent<RectTransform>().DOLocalMoveY(700, UIController.UIObject.AnimSpeed, true).OnComplete(() =>
        {
            FocusWindows.SetActive(false);
            FocusWindows.GetComponent<RectTransform>().Find("Focus").transform.Find("ErrorText").gameObject.SetActive(false);

        });
    }
}
