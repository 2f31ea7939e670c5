/*
 * Captures one frame of a camera's render target into a readable Texture2D and passes it to a
 * caller's callback. Creat either instantiates the "CreateImageCamera" prefab and fills in its
 * image, title and callback, or, when Init already holds an instance, refills that one and
 * restarts the capture. Awake registers the first instance as Init and takes the RenderTexture
 * from its Camera. The capture coroutine, started from Start or from Creat, reads the pixels,
 * calls back and then destroys Init's GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using UnityEngine.Events;

public class CreateImageView : MonoBehaviour
{
    public RawImage ShowImage;
    public Text Title;
    private RenderTexture RTexture;
    private UnityAction<Texture2D> CallBack;

    public static CreateImageView Init;//单例

    public static void Creat(Texture2D _Texture,string _title,UnityAction<Texture2D> _callback)
    {
        // A null callback makes the whole call a no-op, so no prefab is created and no capture
        // runs.
        if (_callback!=null)
        {
            if (Init==null)
            {
                GameObject uiAddCanvas = Instantiate(Resources.Load("CreateImageCamera")) as GameObject; 
                uiAddCanvas.GetComponent<CreateImageView>().ShowImage.texture = _Texture;
                uiAddCanvas.GetComponent<CreateImageView>().Title.text = _title;
                uiAddCanvas.GetComponent<CreateImageView>().CallBack = _callback;
            }
            else
            {
                Init.Title.text = _title;
                Init.ShowImage.texture = _Texture;
                Init.CallBack = _callback;
                Init.StartCoroutine("IGetRTexture");
            }
            
        }

    }

    void Awake()
    {
        if(Init==null)
        {
            Init = this;
            RTexture = transform.GetComponent<Camera>().targetTexture;
        }
    }

	void Start ()
    {
        StartCoroutine("IGetRTexture");
    }

    IEnumerator IGetRTexture()
    {
        // Two end-of-frame waits give the camera frames to render the newly set texture and title
        // before the pixels are read back.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // ReadPixels copies from whatever RenderTexture is active, so the target must be made
        // active first and is reset to null straight after.
        RenderTexture.active = RTexture;
        Texture2D tex = null;
        int h = RTexture.height;
        int w = RTexture.width;
        tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        RenderTexture.active = null;
        tex.filterMode = FilterMode.Point;
        tex.Apply();
        CallBack(tex);
        Destroy(Init.gameObject);
    }

}
