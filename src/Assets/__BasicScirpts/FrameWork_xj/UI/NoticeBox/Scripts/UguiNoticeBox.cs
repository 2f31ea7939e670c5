/*
 * Shows a one-line notice from a prefab that slides in, stays for Times seconds, fades out and
 * destroys itself. Awake sets Init during Instantiate, so Init always points to the latest notice.
 * Each Show destroys the previous one first, so only one notice is visible at a time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UguiNoticeBox : MonoBehaviour {

    public Text Message;
    public RectTransform ContentBox;
    float Times = 5;//默认存在5秒

    public static UguiNoticeBox Init;

    void Awake()
    {
        Init = this;
    }

    public static void Show(string message)
    {
        if (Init != null)
        {
            Destroy(Init.gameObject);
        }
        GameObject go = Instantiate(Resources.Load("NoticeBoxCanvas")) as GameObject;
        go.name = "NoticeBoxCanvas";
        go.GetComponent<UguiNoticeBox>().ShowBox(message);
    }
    public static void Show(string message, float times)
    {
        if (Init != null)
        {
            Destroy(Init.gameObject);
        }
        GameObject go = Instantiate(Resources.Load("NoticeBoxCanvas")) as GameObject;
        go.name = "NoticeBoxCanvas";
        go.GetComponent<UguiNoticeBox>().Times = times;//定义存在时间
        go.GetComponent<UguiNoticeBox>().ShowBox(message);
    }

    public void ShowBox(string message)
    {
        Message.text = message;
        ContentBox.DOAnchorPosY(0, 0.5f, true).OnComplete(() =>
        {
            // The display timer starts only after the 0.5 s slide-in ends. With the 0.5 s fade, a
            // notice is visible for about Times plus 1 s in all.
            Invoke("Hide", Times);
        });
    }
    public void Hide()
    {
        ContentBox.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
