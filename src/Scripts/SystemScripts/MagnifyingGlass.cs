/*
 * Shows a magnified patch around a target in a RawImage and keeps the window away from the mouse.
 * OnEnable places the window and starts Cut, which spawns a camera from the
 * "MagnifyingGlassCamera" resource rendering into a RenderTexture sized to the screen aspect.
 * After each frame, Cut copies a square patch centred on SelectTransform's screen position into a
 * new Texture2D and displays it. Update repositions the window every frame, and OnDisable destroys
 * the spawned camera.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MagnifyingGlass : MonoBehaviour
{
    //放大镜相机
    public GameObject MagnifyingGlassCamera;
    //放大的内容
    public Transform SelectTransform;
    //截图的宽
    int CutWidth = 60;
    //截图的高
    int CutHeight = 60;
    //RT的宽
    int RTWidth = 1024;
    //RT的高
    int RTHeight = 768;
    void Start()
    {
        AjustRectPosition(Vector2.zero);
    }

    void Update()
    {
        AjustRectPosition(Input.mousePosition);
    }
    IEnumerator Cut()
    {
        GameObject MainCameraObject = Camera.main.gameObject;
        MagnifyingGlassCamera = Instantiate(Resources.Load("MagnifyingGlassCamera")) as GameObject;
        MagnifyingGlassCamera.GetComponent<CameraController>().MainCamera = MainCameraObject.GetComponent<Camera>();
        RTHeight = Mathf.FloorToInt(Screen.height * 1024f / Screen.width);
        RenderTexture MagnifyingGlassTexture = new RenderTexture(RTWidth, RTHeight, 24, RenderTextureFormat.ARGB32);
        MagnifyingGlassTexture.antiAliasing = 2;
        MagnifyingGlassCamera.GetComponent<Camera>().targetTexture = MagnifyingGlassTexture;
        Texture2D Tex = null;
        int i = 0;
        while (gameObject.activeSelf)
        {
            // Waiting for end of frame lets the camera finish rendering into the texture before it
            // is read.
            yield return new WaitForEndOfFrame();
            i++;
            Vector2 position = Clamp(MagnifyingGlassCamera.GetComponent<Camera>().WorldToScreenPoint(SelectTransform.position));
            Tex = GetRTPixels(MagnifyingGlassCamera.GetComponent<Camera>().targetTexture, position);
            GetComponent<RawImage>().texture = Tex;
            // A new Texture2D is allocated every frame. On every 31st frame,
            // Resources.UnloadUnusedAssets is called so earlier textures that are no longer
            // referenced can be released.
            if (i > 30)
            {
                i = 0;
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private Texture2D GetRTPixels(RenderTexture rt, Vector2 position)
    {
        // ReadPixels reads from RenderTexture.active, so it is set here and cleared after the
        // read.
        RenderTexture.active = rt;
        Texture2D currentTexture2D = new Texture2D(CutWidth, CutWidth, TextureFormat.RGB24, true);
        int x = 0;
        int y = 0;
        float worldXCorner = position.x - CutWidth / 2;
        float worldYCorner = position.y - CutHeight / 2;
        // Near the left or bottom edge, the read rectangle is clipped at 0 and written further
        // into the texture. Example: position.x = 10 gives x = 20, corner 0 and width 40, filling
        // columns 20–59.
        if (position.x < CutWidth / 2)
        {
            x = Mathf.FloorToInt(CutWidth / 2 - position.x);
        }
        if (position.y < CutHeight / 2)
        {
            y = Mathf.FloorToInt(CutHeight / 2 - position.y);
        }
        if (worldXCorner < 0)
        {
            worldXCorner = 0;
        }
        if (worldYCorner < 0)
        {
            worldYCorner = 0;
        }
        int width = CutWidth - x;
        // Near the right or top edge, the size is cut to the pixels left: rt.width 1024 with
        // position.x 1010 gives corner 980 and width 44.
        if (rt.width - worldXCorner < CutWidth)
        {
            width = Mathf.FloorToInt(rt.width - worldXCorner);
        }
        int height = CutHeight - y;
        if (rt.height - worldYCorner < CutHeight)
        {
            height = Mathf.FloorToInt(rt.height - worldYCorner);
        }
        currentTexture2D.ReadPixels(new Rect(worldXCorner, worldYCorner, width, height), x, y, true);
        RenderTexture.active = null;
        currentTexture2D.anisoLevel = 16;
        currentTexture2D.mipMapBias = -1.5f;
        currentTexture2D.filterMode = FilterMode.Trilinear;
        currentTexture2D.Apply();
        return currentTexture2D;
    }

    private void OnEnable()
    {
        AjustRectPosition(Input.mousePosition);
        StartCoroutine(Cut());
        
    }

    private void OnDisable()
    {
        Destroy(MagnifyingGlassCamera);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 根据鼠标位置移动窗口位置
    /// </summary>
    /// <param name="v"></param>
    private void AjustRectPosition(Vector2 v)
    {
        RectTransform CanvasRect = transform.parent.GetComponent<RectTransform>();
        RectTransform ParentRect = GetComponent<RectTransform>();
        Vector2 targetPosition = ParentRect.anchoredPosition;
        // The window moves only when the mouse is in the bottom 30% of the screen. It goes to the
        // canvas's min-x side if the mouse is on the right half, and to the max-x side otherwise;
        // elsewhere it stays where it is.
        if (v.y < Screen.height * 0.3f)
        {
            if (v.x > Screen.width * 0.5f)
            {
                targetPosition = new Vector2(CanvasRect.rect.min.x - ParentRect.rect.min.x, CanvasRect.rect.min.y - ParentRect.rect.min.y);
            }
            else
            {
                targetPosition = new Vector2(CanvasRect.rect.max.x - ParentRect.rect.max.x, CanvasRect.rect.min.y - ParentRect.rect.min.y);
            }
        }
        GetComponent<RectTransform>().anchoredPosition = targetPosition;
    }

    private Vector2 Clamp(Vector2 v)
    {
        Debug.Log(v);
        float x = v.x;
        float y = v.y;
        if (x < 0)
        {
            x = 0;
        }
        else if (x > RTWidth)
        {
            x = RTWidth;
        }
        if (y < 0)
        {
            y = 0;
        }
        else if (y > RTHeight)
        {
            y = RTHeight;
        }
        return new Vector2(x, y);
    }
}
