using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 等待框(可等待一个WWW完成后回调)
/// </summary>
public class UguiWaitingBox : MonoBehaviour {

    public Text Message;
    public Button CancelButton;

    /// <summary>
    /// 当前显示的等待框, 关闭时为null
    /// </summary>
    public static UguiWaitingBox WaitingBox;

    //等待WWW的协程宿主(等待框关闭后其他等待仍继续)
    static UguiWaitingBox Runner;
    static int WaitCount;

    int WaitId;
    Coroutine WaitCoroutine;
    UnityAction CancelEvent;

    void OnDestroy()
    {
        if (WaitingBox == this)
        {
            WaitingBox = null;
        }
    }

    public static void Show(string message)
    {
        if (WaitingBox == null)
        {
            GameObject go = Instantiate(Resources.Load("WaitingBoxCanvas")) as GameObject;
            go.name = "WaitingBoxCanvas";
            WaitingBox = go.GetComponent<UguiWaitingBox>();
            WaitingBox.CancelButton.onClick.AddListener(WaitingBox.CancelButton_Click);
        }
        WaitingBox.Message.text = message;
        WaitingBox.WaitId = 0;
        WaitingBox.CancelEvent = null;
        WaitingBox.CancelButton.gameObject.SetActive(false);
    }

    public static void Show(string message, WWW www, UnityAction<WWW> GetCompleteEvent)
    {
        Show(message);
        if (Runner == null)
        {
            GameObject go = new GameObject("UguiWaitingBoxRunner");
            DontDestroyOnLoad(go);
            Runner = go.AddComponent<UguiWaitingBox>();
        }
        WaitingBox.WaitId = ++WaitCount;
        WaitingBox.WaitCoroutine = Runner.StartCoroutine(Wait(WaitingBox.WaitId, www, GetCompleteEvent));
    }

    public static void Show(string message, WWW www, UnityAction<WWW> GetCompleteEvent, UnityAction CancelCompleteEvent)
    {
        Show(message, www, GetCompleteEvent);
        WaitingBox.CancelEvent = CancelCompleteEvent;
        WaitingBox.CancelButton.gameObject.SetActive(CancelCompleteEvent != null);
    }

    static IEnumerator Wait(int id, WWW www, UnityAction<WWW> GetCompleteEvent)
    {
        yield return www;
        if (WaitingBox != null && WaitingBox.WaitId == id)
        {
            Close();
        }
        if (GetCompleteEvent != null)
        {
            GetCompleteEvent(www);
        }
    }

    public void CancelButton_Click()
    {
        UnityAction cancel = CancelEvent;
        if (WaitCoroutine != null && Runner != null)
        {
            Runner.StopCoroutine(WaitCoroutine);
        }
        Close();
        if (cancel != null)
        {
            cancel();
        }
    }

    public static void Close()
    {
        if (WaitingBox != null)
        {
            Destroy(WaitingBox.gameObject);
            WaitingBox = null;
        }
    }
}
