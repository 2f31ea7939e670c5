/*
 * Builds web views from the "UniWebViewObject" resource prefab, sets where they sit on screen,
 * hooks up any given event delegates, gives them a clear background and starts loading a URL. The
 * returned GameObject is the handle for later calls: pass it to the two-argument LoadNetUrl to
 * load another page in the same view, to Hide to hide or show it, and to Close to remove it. The
 * methods are static and keep no state between calls.
 */
using UnityEngine;

public class WebViewController : MonoBehaviour {
	
	public static GameObject LoadNetUrl(string Url, Rect Insets, UniWebView.MessageReceivedDelegate ReceivedMessage, UniWebView.PageFinishedDelegate LoadComplete, UniWebView.ShouldCloseDelegate WebViewShouldClose)
	{
		// Each call makes a new copy of the prefab, which stays in the scene until it is passed to
		// Close.
		GameObject webView = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
		// Any exception during setup is caught and dropped, so the object is still returned,
		// perhaps without every setting applied or without a load started.
		try
		{
			// Frame places the view by an explicit screen rectangle; the overloads that take a
			// RectTransform hand it to ReferenceRectTransform instead.
			webView.GetComponent<UniWebView>().Frame = Insets;
			// Null delegates are skipped, so callers may pass null for any event they do not
			// handle.
			if(ReceivedMessage!=null)
				webView.GetComponent<UniWebView>().OnMessageReceived +=ReceivedMessage;
			if(LoadComplete!=null)
				webView.GetComponent<UniWebView>().OnPageFinished += LoadComplete;
			if(WebViewShouldClose!=null)
				webView.GetComponent<UniWebView>().OnShouldClose += WebViewShouldClose;
			webView.GetComponent<UniWebView>().BackgroundColor = Color.clear;
			webView.transform.position = new Vector3(0,0,0);
			// Only spaces are escaped before loading: "a b.html" becomes "a%20b.html", and every
			// other character is passed on unchanged.
			webView.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
		}
		catch(System.Exception e)
		{
						
		}
		return webView;
	}

	public static GameObject LoadNetUrl(string Url, RectTransform rt, UniWebView.MessageReceivedDelegate ReceivedMessage, UniWebView.PageFinishedDelegate LoadComplete, UniWebView.ShouldCloseDelegate WebViewShouldClose)
	{
		GameObject webView = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
		try
		{
			webView.GetComponent<UniWebView>().ReferenceRectTransform = rt;
			if(ReceivedMessage!=null)
				webView.GetComponent<UniWebView>().OnMessageReceived +=ReceivedMessage;
			if(LoadComplete!=null)
				webView.GetComponent<UniWebView>().OnPageFinished += LoadComplete;
			if(WebViewShouldClose!=null)
				webView.GetComponent<UniWebView>().OnShouldClose += WebViewShouldClose;
			webView.GetComponent<UniWebView>().BackgroundColor = Color.clear;
			webView.transform.position = new Vector3(0,0,0);
			webView.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
		}
		catch(System.Exception e)
		{
						
		}
		return webView;
	}

	public static GameObject LoadNetUrl(string Url, RectTransform rt)
	{
		// Uses the RectTransform overload with no event delegates and no loading spinner.
		return LoadNetUrl(Url, rt, null, null, null);
	}

	public static void LoadNetUrl(GameObject webview, string Url)
	{
		// Loads a new URL into a view returned by an earlier LoadNetUrl call; the object must
		// still carry its UniWebView component.
		webview.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
	}

	public static GameObject LoadNetUrl(string Url, Rect Insets, string SpinnerLabelText, UniWebView.MessageReceivedDelegate ReceivedMessage, UniWebView.PageFinishedDelegate LoadComplete, UniWebView.ShouldCloseDelegate WebViewShouldClose)
	{
		GameObject webView = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
		try
		{

			webView.GetComponent<UniWebView>().Frame = Insets;

			if(ReceivedMessage!=null)
			{
				
				webView.GetComponent<UniWebView>().OnMessageReceived += ReceivedMessage;
			}
			if(LoadComplete!=null)
			{
				webView.GetComponent<UniWebView>().OnPageFinished += LoadComplete;
			}
			if(WebViewShouldClose!=null)
			{
				webView.GetComponent<UniWebView>().OnShouldClose += WebViewShouldClose;
			}
			
			// Turns on the spinner for page loads and shows SpinnerLabelText beside it.
			webView.GetComponent<UniWebView>().SetShowSpinnerWhileLoading(true);
			webView.GetComponent<UniWebView>().SetSpinnerText(SpinnerLabelText);
			webView.GetComponent<UniWebView>().BackgroundColor = Color.clear;
			webView.transform.position = new Vector3(0,0,0);
			webView.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
		}
		catch(System.Exception e)
		{
						
		}
		return webView;
	}

	public static GameObject LoadNetUrl(string Url, RectTransform rt, string SpinnerLabelText, UniWebView.MessageReceivedDelegate ReceivedMessage, UniWebView.PageFinishedDelegate LoadComplete, UniWebView.ShouldCloseDelegate WebViewShouldClose)
	{
		GameObject webView = Instantiate(Resources.Load("UniWebViewObject")) as GameObject;
		try
		{
			webView.GetComponent<UniWebView>().ReferenceRectTransform = rt;
			if(ReceivedMessage!=null)
			{
				
				webView.GetComponent<UniWebView>().OnMessageReceived += ReceivedMessage;
			}
			if(LoadComplete!=null)
			{
				webView.GetComponent<UniWebView>().OnPageFinished += LoadComplete;
			}
			if(WebViewShouldClose!=null)
			{
				webView.GetComponent<UniWebView>().OnShouldClose += WebViewShouldClose;
			}
			webView.GetComponent<UniWebView>().SetShowSpinnerWhileLoading(true);
			webView.GetComponent<UniWebView>().SetSpinnerText(SpinnerLabelText);
			webView.GetComponent<UniWebView>().BackgroundColor = Color.clear;
			webView.transform.position = new Vector3(0,0,0);
			webView.GetComponent<UniWebView>().Load(Url.Replace(" ","%20"));
		}
		catch(System.Exception e)
		{
						
		}
		return webView;
	}

	public static void Close(GameObject WebviewObject)
	{
		if (WebviewObject != null)
		{
			// The component and then its object are both passed to Destroy, which Unity carries
			// out at the end of the frame.
			Destroy(WebviewObject.GetComponent<UniWebView>());
			Destroy(WebviewObject);
			WebviewObject = null;
		}
	}

	public static void Hide(GameObject WebviewObject,bool hide)
	{
		// Unity's bool test on a GameObject is false for null and for destroyed objects, so a view
		// already passed to Close is skipped.
		if (WebviewObject)
		{
			// Hiding and showing both use no transition edge, a 0.4 second duration and no
			// completion callback.
			if(hide)
				WebviewObject.GetComponent<UniWebView>().Hide(false,UniWebViewTransitionEdge.None,0.4f,null);
			else
				WebviewObject.GetComponent<UniWebView>().Show(false,UniWebViewTransitionEdge.None,0.4f,null);
		}
	}
}
