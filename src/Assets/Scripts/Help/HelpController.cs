/*
 * Opens a help window from a prefab and fills its content area. The content is either a local HTML
 * file in a web view or a prefab loaded from Resources. The HTML variants do nothing unless the
 * file exists. They create the web view only after the window has slid to Y 0, and keep it in
 * WebViewObject so Close can dispose of it. Close shuts that web view, slides the window up by the
 * scaled scene height, and destroys the canvas.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HelpController : MonoBehaviour {

    public RectTransform Window;
    public RectTransform Content;
    public GameObject WebViewObject;

    /// <summary>
    /// Uses help.html from the brand directory.
    /// </summary>
    public static void HelpShow()
    {
        string FilePath = GlobalClass.GetBrand_FilePath() + "/help.html";
        if(System.IO.File.Exists(FilePath))
        {
            GameObject HelpWindows = Instantiate(Resources.Load("HelpCanvas")) as GameObject;
            HelpWindows.name = "HelpCanvas";
            HelpWindows.GetComponent<HelpController>().Window.DOLocalMoveY(0f, 0.2f, true).OnComplete(
                () =>
                {
                    HelpController HelpWindow = HelpWindows.GetComponent<HelpController>();
                    HelpWindow.WebViewObject = WebViewController.LoadNetUrl("file://" + FilePath, HelpWindow.Content);
                });
        }
    }

    /// <summary>
    /// The path is the help directory plus HelpTheme plus ".html"; for example "login" resolves to
    /// .../login.html.
    /// </summary>
    public static void HelpShow(string HelpTheme)
    {
        string FilePath = GlobalClass.GetHelp_Path() + "/" + HelpTheme + ".html";
        if (System.IO.File.Exists(FilePath))
        {
            GameObject HelpWindows = Instantiate(Resources.Load("HelpCanvas")) as GameObject;
            HelpWindows.name = "HelpCanvas";
            HelpWindows.GetComponent<HelpController>().Window.DOLocalMoveY(0f, 0.2f, true).OnComplete(
                () =>
                {
                    HelpController HelpWindow = HelpWindows.GetComponent<HelpController>();
                    HelpWindow.WebViewObject = WebViewController.LoadNetUrl("file://" + FilePath, HelpWindow.Content);
                });
        }
    }

    /// <summary>
    /// There is no file check here; helpTheme is a Resources path. Any ScrollRect on the loaded
    /// prefab is disabled during the slide-in and re-enabled when the tween completes.
    /// WebViewObject is not assigned on this path.
    /// </summary>
    public static void HelpShowLocal(string helpTheme)
    {
        GameObject HelpWindows = Instantiate(Resources.Load("HelpCanvas")) as GameObject;
        HelpWindows.name = "HelpCanvas";
        GameObject go = Instantiate(Resources.Load(helpTheme)) as GameObject;
        if (go.GetComponent<ScrollRect>() != null)
        {
            go.GetComponent<ScrollRect>().enabled = false;
        }
        // Parenting with worldPositionStays false and zeroing both offsets makes the instance's
        // edges match its anchors inside Content.
        go.transform.SetParent(HelpWindows.GetComponent<HelpController>().Content, false);
        go.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
        go.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        HelpWindows.GetComponent<HelpController>().Window.DOLocalMoveY(0f, 0.2f, true).OnComplete(
            () =>
            {
                if (go.GetComponent<ScrollRect>() != null)
                {
                    go.GetComponent<ScrollRect>().enabled = true;
                }
            });
    }

    public void Close()
    {
        // When the window came from HelpShowLocal, WebViewObject was never assigned and Close
        // passes null here.
        WebViewController.Close(WebViewObject);
        Window.DOLocalMoveY(GlobalClass.GetScaleSceneHeight(), 0.2f, true).
        OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

}
