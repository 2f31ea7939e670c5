// Stand-in for the UniWebView plugin's web view (a web view is a renderer: no page is shown).
// Load fetches the page (http(s) with HttpClient, file:// from disk) off the frame loop and raises OnPageFinished on a frame;
// the user's actions come in as InternalOnMessageReceived (a uniwebview:// link taken) and InternalOnShouldClose (back/close).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageFinishedDelegate OnPageFinished;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    public Rect Frame;
    public RectTransform ReferenceRectTransform;
    public Color BackgroundColor = Color.white;

    static readonly HttpClient http = new HttpClient();
    Task<int> pending;
    string pendingUrl;
    bool showSpinner;
    string spinnerText;
    bool shown;

    public string Url { get; private set; }

    public void Load(string url)
    {
        if (url.StartsWith("uniwebview://"))
        {
            InternalOnMessageReceived(url);
            return;
        }
        pendingUrl = url;
        pending = Fetch(url);
    }

    // Status code of the page: what the server answers, or 200/404 for a local file.
    static async Task<int> Fetch(string url)
    {
        try
        {
            if (url.StartsWith("file://"))
                return File.Exists(Uri.UnescapeDataString(url.Substring(7))) ? 200 : 404;
            using (var response = await http.GetAsync(url))
            {
                await response.Content.ReadAsByteArrayAsync();
                return (int)response.StatusCode;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("[UniWebView] " + url + ": " + e.Message);
            return 0;
        }
    }

    void Update()
    {
        if (pending == null) return;
        if (!pending.IsCompleted) pending.Wait(15); // a frame gives the pending page a little real time
        if (!pending.IsCompleted) return;
        int status = pending.Result;
        pending = null;
        Url = pendingUrl;
        if (OnPageFinished != null) OnPageFinished(this, status, Url);
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        shown = true;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        shown = false;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public void SetShowSpinnerWhileLoading(bool flag) { showSpinner = flag; }
    public void SetSpinnerText(string text) { spinnerText = text; }

    // The page took a uniwebview:// link (e.g. "uniwebview://close?id=3").
    public void InternalOnMessageReceived(string rawMessage)
    {
        if (OnMessageReceived != null) OnMessageReceived(this, new UniWebViewMessage(rawMessage));
    }

    // The user pressed back/close: the web view goes away unless a listener answers false.
    public void InternalOnShouldClose()
    {
        if (OnShouldClose == null || OnShouldClose(this)) Destroy(this);
    }
}
