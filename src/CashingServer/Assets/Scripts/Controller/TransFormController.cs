/*
 * Opens an image-adjust canvas for a texture and returns the result through a callback. Show
 * instantiates the prefab and sets the texture and callback before Start runs, so Start can pass
 * the texture to the mask. The four-argument overload also fills in the width and height fields
 * and makes them read-only. Save sends the texture currently held by the mask's image to the
 * callback, then destroys the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TransFormController : MonoBehaviour
{
	public TransformImageMask TransImageMask;
	UnityAction<Texture2D> CallBack;
	Texture2D OriginalTexture2D;

	public static void Show(Texture2D Tex, UnityAction<Texture2D> _callback)
	{
		GameObject TransCanvas = Instantiate(Resources.Load("TransFormCanvas")) as GameObject;
		TransCanvas.GetComponent<TransFormController>().OriginalTexture2D = Tex;
		TransCanvas.GetComponent<TransFormController>().CallBack = _callback;
	}

	public static void Show(Texture2D Tex, UnityAction<Texture2D> _callback,int Width,int Height)
	{
		GameObject TransCanvas = Instantiate(Resources.Load("TransFormCanvas")) as GameObject;
		TransCanvas.GetComponent<TransFormController>().OriginalTexture2D = Tex;
		TransCanvas.GetComponent<TransFormController>().CallBack = _callback;
		TransCanvas.GetComponent<TransFormController>().TransImageMask.TransWidth.text = Width.ToString();
		TransCanvas.GetComponent<TransFormController>().TransImageMask.TransHeight.text = Height.ToString();
		TransCanvas.GetComponent<TransFormController>().TransImageMask.TransWidth.interactable = false;
		TransCanvas.GetComponent<TransFormController>().TransImageMask.TransHeight.interactable = false;
	}
  

	// Use this for initialization
	void Start()
	{
		TransImageMask.SetOriginalImage(OriginalTexture2D, false);
	}

    public void Save()
    {

        // The returned texture is whatever the mask's image holds at save time, which may differ
        // from OriginalTexture2D.
        Texture2D tex = TransImageMask.OriginalImage.texture as Texture2D;

        if (CallBack != null)
        {
            CallBack(tex);
        }
        Quit();
    }

	public void Quit()
	{
	    Destroy(gameObject);
	}
}
