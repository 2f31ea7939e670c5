/*
 * Renders mirrored copies of a texture off-screen and captures the result as a new Texture2D.
 * ShowAlignment instantiates the prefab far from the origin and calls CreatAlignment straight
 * away. CreatAlignment sizes a RenderTexture for the layout, makes it the camera's target, and
 * adds two or four RawImage cells under Area. Negative uvRect widths or heights flip some of the
 * copies. Because this all happens before Start, rt exists when the capture coroutine runs. The
 * coroutine reads rt into a Texture2D, frees rt, passes the texture to the callback and destroys
 * the object.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Events;
using System.Collections.Generic;

using UnityEngine.UI;

public class DIYProcessApplyTexture : MonoBehaviour
{

    private UnityAction<Texture2D> CallBack;
    public RectTransform Area;

    private RenderTexture rt;

    public static void ShowAlignment(Texture2D Tex,Vector2 Size, AlignmentController.AlignmentType type,float horizontal,float vertical, UnityAction<Texture2D> _CallBack)
    {
        GameObject uiAddCanvas = Instantiate(Resources.Load("DIYProcessApplyTexture")) as GameObject;
        uiAddCanvas.name = "DIYProcessApplyTexture";
        // The instance is moved to (1000,1000,1000), placing it at a distance from content laid
        // out near the origin.
        uiAddCanvas.transform.position = Vector3.one * 1000f;
        uiAddCanvas.GetComponent<DIYProcessApplyTexture>().CreatAlignment(Tex, Size,type, horizontal, vertical, _CallBack);
    }

    private void CreatAlignment(Texture2D Tex, Vector2 Size, AlignmentController.AlignmentType type, float horizontal, float vertical, UnityAction<Texture2D> _CallBack)
    {
        CallBack = _CallBack;
        switch (type)
        {
            case AlignmentController.AlignmentType.Horizontal:
                // The render area is one cropped texture wide and two tall, for example 512x256
                // with horizontal 1 and vertical 0.5 gives 512x256. Sizes are floored to whole
                // pixels.
                Vector2 size = new Vector2(Tex.width * horizontal, Tex.height * 2f * vertical);
                rt = new RenderTexture(Mathf.FloorToInt(size.x), Mathf.FloorToInt(size.y), 0, RenderTextureFormat.ARGB32);
                GetComponent<Camera>().targetTexture = rt;

                for(int i=0;i<2;i++)
                {
                    GameObject test = new GameObject(i.ToString());
                    Texture tex = Tex;
                    test.AddComponent<RawImage>().texture = tex;
                    test.transform.SetParent(Area, false);

                    // scale is the larger of the cell's ratios to its share of the area, so the
                    // cell fits both ways. In the example, max(512/512, 128/128) = 1 gives a
                    // 512x128 cell.
                    float scale = Mathf.Max(tex.width *horizontal / size.x, tex.height * vertical / (size.y * 0.5f));
                    Vector2 cellSize= new Vector2(tex.width * horizontal / scale, tex.height * vertical / scale);
                    test.GetComponent<RectTransform>().sizeDelta = cellSize;

                    if (i==0)
                    {
                        // Both cells sample the same v band from -vertical to 0, the second with a
                        // negative height, so the lower cell is the upper one flipped across their
                        // shared edge. What appears outside 0..1 depends on the texture's wrap
                        // mode.
                        test.GetComponent<RawImage>().uvRect = new Rect(0f, -vertical, 1f, vertical);
                        test.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, cellSize.y * 0.5f);
                    }
                    else
                    {
                        test.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -cellSize.y * 0.5f);
                        test.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, -vertical);
                    }

                }

                break;
            case AlignmentController.AlignmentType.Vertical:

                // Here two cells sit side by side. Each samples u from 0 to horizontal, and the
                // right one has a negative width, so it mirrors the left.
                size = new Vector2(Tex.width * 2f * horizontal, Tex.height * vertical);
                rt = new RenderTexture(Mathf.FloorToInt(size.x), Mathf.FloorToInt(size.y), 0, RenderTextureFormat.ARGB32);
                GetComponent<Camera>().targetTexture = rt;

                for (int i = 0; i < 2; i++)
                {
                    GameObject test = new GameObject(i.ToString());
                    Texture tex = Tex;
                    test.AddComponent<RawImage>().texture = tex;
                    test.transform.SetParent(Area, false);

                    float scale = Mathf.Max(tex.width * horizontal / (size.x * 0.5f), tex.height * vertical / size.y);
                    Vector2 cellSize = new Vector2(tex.width * horizontal / scale, tex.height * vertical / scale);
                    test.GetComponent<RectTransform>().sizeDelta = cellSize;

                    if (i==0)
                    {
                        test.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, horizontal, 1f);
                        test.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellSize.x * 0.5f, 0f);
                    }
                    else
                    {
                        test.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellSize.x * 0.5f, 0f);
                        test.GetComponent<RawImage>().uvRect = new Rect(horizontal, 0f, -horizontal, 1f);
                    }

                }

                break;
            case AlignmentController.AlignmentType.All:

                // Four cells fill the quadrants of a two-by-two area. For a 400x300 texture with
                // horizontal 0.5 and vertical 1, size is 400x600. scale is max(200/200, 300/300) =
                // 1, giving 200x300 cells.
                size = new Vector2(Tex.width * 2f * horizontal, Tex.height * 2f * vertical);
                rt = new RenderTexture(Mathf.FloorToInt(size.x), Mathf.FloorToInt(size.y), 0, RenderTextureFormat.ARGB32);
                GetComponent<Camera>().targetTexture = rt;

                for (int i = 0; i < 4; i++)
                {
                    GameObject test = new GameObject(i.ToString());
                    Texture tex = Tex;
                    test.AddComponent<RawImage>().texture = tex;
                    test.transform.SetParent(Area, false);

                    float scale = Mathf.Max(tex.width * horizontal / (size.x * 0.5f), tex.height * vertical / (size.y * 0.5f));
                    Vector2 cellSize = new Vector2(tex.width * horizontal / scale, tex.height * vertical / scale);
                    test.GetComponent<RectTransform>().sizeDelta = cellSize;

                    switch (i)
                    {
                        // Each quadrant uses its own uvRect: top-left plain, top-right flipped in
                        // u, bottom-right flipped in both, bottom-left flipped in v. Together they
                        // mirror one image around the centre.
                        case 0:
                            test.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellSize.x * 0.5f, cellSize.y * 0.5f);
                            test.GetComponent<RawImage>().uvRect= new Rect(0f, -vertical, (horizontal), (vertical));
                            break;
                        case 1:
                            test.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellSize.x * 0.5f, cellSize.y * 0.5f);
                            test.GetComponent<RawImage>().uvRect = new Rect((horizontal), -vertical, (-horizontal), (vertical));
                            break;
                        case 2:
                            test.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellSize.x * 0.5f, -cellSize.y * 0.5f);
                            test.GetComponent<RawImage>().uvRect = new Rect((horizontal), 0f, (-horizontal), (-vertical));
                            break;
                        case 3:
                            test.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellSize.x * 0.5f, -cellSize.y * 0.5f);
                            test.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, (horizontal), (-vertical));
                            break;
                    }

                }

                break;
        }


    }

    void Start()
    {
        StartCoroutine("IGetRTexture");
    }

    IEnumerator IGetRTexture()
    {
        // The waits give the camera frames to render the new cells into rt before it is read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        RenderTexture.active = rt;
        Texture2D tex = null;
        int h = rt.height;
        int w = rt.width;
        tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        RenderTexture.active = null;
        // The camera's target is cleared before rt is released and destroyed, so the camera does
        // not keep a texture that no longer exists.
        GetComponent<Camera>().targetTexture = null;
        rt.Release();
        Destroy(rt);
        // Trilinear filtering here only affects how the returned texture is sampled later, not the
        // captured pixels.
        tex.filterMode = FilterMode.Trilinear;
        tex.Apply();
        CallBack(tex);
        Destroy(gameObject);
    }

}
