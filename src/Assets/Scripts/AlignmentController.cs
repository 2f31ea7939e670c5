/*
 * Builds mirrored tiling previews from one picked image and passes the chosen size and trim on to
 * the DIY flow. A camera or album image goes through TransFormController.Show, then SetTexture
 * stores it in OriginalTexture, sets a preview sprite and calls CreatTypeUI, which fills Area with
 * two or four RawImage copies whose uvRect signs mirror them around the centre. The sliders, a
 * drag on the area or the size fields set how much of each copy is kept, and UpdateAreaChild
 * re-lays the tiles and writes the resulting pixel size into the fields. Save and Apply send
 * OriginalTexture, that size, Type and both slider values to DIYProcessApplyTexture.ShowAlignment,
 * then Clear the panel.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlignmentController : MonoBehaviour
{
    /// <summary>
    /// Horizontal stacks a copy above an upside-down copy, Vertical puts a copy beside a left-right
    /// flipped one, All fills four quadrants, and None builds no tiles and makes Save and Apply
    /// refuse.
    /// </summary>
    public enum AlignmentType
    {
        /// <summary>
        /// 左右对称
        /// </summary>
        Horizontal,
        /// <summary>
        /// 上下对称
        /// </summary>
        Vertical,
        /// <summary>
        /// 无缝
        /// </summary>
        All,
        /// <summary>
        /// 无
        /// </summary>
        None
    }

    /// <summary>
    /// Starts as None, so Save and Apply show a notice until a toggle picks a layout.
    /// </summary>
    private AlignmentType _type = AlignmentType.None;
    public AlignmentType Type
    {
        get { return _type; }
        // Every assignment rebuilds the tiles, even when the value is unchanged, so picking a
        // layout again resets its trim slider to 1.
        set
        {
            _type = value;
            CreatTypeUI();
        }
    }

    [Header("产品区")]
    public Image ProductImage;

    [Header("显示区域")]
    public RectTransform Area;
    /// <summary>
    /// The size fields and rotation read this texture, while the tiles display
    /// ProductImage.sprite.texture; it is null after Clear, which makes RotateTexture and
    /// InputFieldEndEdit return early.
    /// </summary>
    private Texture2D OriginalTexture;
    public Slider HorizontalSlider;
    public Slider VerticalSlider;

    [Header("类型")]
    public RectTransform TypePanel;

    [Header("尺寸")]
    public MYUI.MyInputField WidthField;
    public MYUI.MyInputField HeightField;

    public bool IsChangeTexture;

    /// <summary>
    /// Static instance set by the first Awake; a later instance leaves it in place and skips the
    /// slider setup.
    /// </summary>
    public static AlignmentController Init;
    public Texture2D ApplyTexture;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            // Both trims start at 1, the full tile.
            HorizontalSlider.value = VerticalSlider.value = 1.0f;
        }
    }

    /// <summary>
    /// Hides the preview and sliders, removes the tiles, switches every type toggle off and empties
    /// the size fields; _type and OriginalTexture are left as they are, and Clear nulls the image
    /// before calling this.
    /// </summary>
    public void Reset()
    {
        ProductImage.gameObject.SetActive(false);
        GlobalClass.ClearList(Area);
        HorizontalSlider.gameObject.SetActive(false);
        VerticalSlider.gameObject.SetActive(false);

        for (int i = 0; i < TypePanel.childCount; i++)
        {
            // Expects every child of TypePanel to carry a Toggle; switching them off makes
            // Type_ValueChange set each one interactable again.
            TypePanel.GetChild(i).GetComponent<Toggle>().isOn = false;
        }


        WidthField.text = HeightField.text = string.Empty;

        IsChangeTexture = false;
    }
    public void OpenCamera()
    {
        // The second character of UserDataHelper.Permissions gates the import; any other value
        // instead offers to open GlobalClass.AppUpdateUrl.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1")
        {
            ImageViewer.GetImageForCamera(new UnityEngine.Events.UnityAction<Texture2D>(delegate (Texture2D Tex) { if (Tex != null) { SuccessLoadImage(Tex); } else { UguiMessageBox.Show("提示", "操作失败"); } }));
        }
        else
        {
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) { if (Ubtn == UguiMessageButton.OK) { Application.OpenURL(GlobalClass.AppUpdateUrl); } });
        }
    }
    public void OpenAlbum(GameObject go)
    {
        // Same permission check as OpenCamera; go is handed on to ImageViewer.GetImageForPhoto.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1")
        {
            ImageViewer.GetImageForPhoto(new UnityEngine.Events.UnityAction<Texture2D>(delegate (Texture2D Tex)
            {
                if (Tex != null) { SuccessLoadImage(Tex); } else { UguiMessageBox.Show("提示", "操作失败"); }
            }), go);
        }
        else
        {
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) { if (Ubtn == UguiMessageButton.OK) { Application.OpenURL(GlobalClass.AppUpdateUrl); } });
        }
    }
    private void SuccessLoadImage(Texture2D Tex)
    {
        // Only the result of TransFormController.Show reaches SetTexture, named with the current
        // time to the second, a name Save later copies onto its output.
        TransFormController.Show(Tex, delegate (Texture2D ResultTexture) { ResultTexture.name = "Default" + DateTime.Now.ToString("yyyyMMddHHmmss"); SetTexture(ResultTexture); });
    }
    /// <summary>
    /// Entry point for each new image, including every rotation result: it stores the image,
    /// rebuilds the preview and then the tiles for the current Type.
    /// </summary>
    public void SetTexture(Texture2D Tex)
    {
        Debug.Log("set");
        OriginalTexture = Tex;
        ProductImage.sprite = ImageTool.LoadSpritSelfZoomByPath(Tex, 150, 150, true, true, false);
        ProductImage.gameObject.SetActive(true);

        // CreatTypeUI depends on the sprite set above; without it, it returns right after clearing
        // Area.
        CreatTypeUI();
    }

    /// <summary>
    /// The checked toggle becomes non-interactable so it cannot be clicked off; only toggles named
    /// Horizontal, Vertical or All change Type, and switching a toggle off changes nothing.
    /// </summary>
    public void Type_ValueChange(Toggle Tog)
    {
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            switch (Tog.name)
            {
                case "Horizontal":
                    Type = AlignmentType.Horizontal;
                    break;
                case "Vertical":
                    Type = AlignmentType.Vertical;
                    break;
                case "All":
                    Type = AlignmentType.All;
                    break;
            }
        }
    }
    /// <summary>
    /// 创建类型UI
    /// </summary>
    private void CreatTypeUI()
    {
        // Old tiles are removed and both sliders hidden first, so only the sliders of the chosen
        // layout reappear.
        GlobalClass.ClearList(Area);
        HorizontalSlider.gameObject.SetActive(false);
        VerticalSlider.gameObject.SetActive(false);

        // Without a loaded image Area stays empty and the fields are left untouched.
        if (ProductImage.sprite == null) { return; }
        Vector2 AreaSize = Area.sizeDelta;
        // Unlocks both fields; Horizontal and Vertical then relock the one dimension their
        // mirroring keeps fixed.
        WidthField.readOnly = HeightField.readOnly = false;
        WidthField.interactable = HeightField.interactable = true;
        switch (_type)
        {
            case AlignmentType.Horizontal:

                for (int i = 0; i < 2; i++)// i = 0 ,上半块；i= 1 ,下半块；
                {
                    GameObject clone = new GameObject(i.ToString());
                    Texture tex = ProductImage.sprite.texture;
                    clone.AddComponent<RawImage>().texture = tex;
                    clone.transform.SetParent(Area, false);

                    #region 计算与设置大小、位置
                    // Scale factor that fits one tile inside half of Area in both directions, so
                    // two or four tiles fit together. Example: a 300×150 texture in a 600×400 area
                    // gives max(300/300, 150/200) = 1, a 300×150 tile; a 600×150 texture gives 2,
                    // a 300×75 tile.
                    float ratio = Mathf.Max(tex.width / (AreaSize.x * 0.5f), tex.height / (AreaSize.y * 0.5f));
                    Vector2 cellsize = new Vector2(tex.width / ratio, tex.height / ratio);
                    // Full, untrimmed tile size that AreaDrag and UpdateAreaChild scale from.
                    CellSize = cellsize;
                    clone.GetComponent<RectTransform>().sizeDelta = cellsize;
                    if (i == 0)
                    {
                        // Tile 0 sits above the centre line with its bottom edge on it.
                        clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, cellsize.y * 0.5f);
                    }
                    else
                    {
                        clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -cellsize.y * 0.5f);
                        // A negative uvRect height draws the texture upside down, so the lower
                        // tile mirrors the upper one across the centre line.
                        clone.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, -1);
                    }
                    #endregion
                }
                // Stacking keeps the width and doubles the height, so the width field is fixed and
                // locked.
                WidthField.text = OriginalTexture.width.ToString();
                WidthField.readOnly = true;
                WidthField.interactable = false;
                HeightField.text = (OriginalTexture.height * 2).ToString();
                // Full trim for the new layout; this layout uses only the vertical slider.
                VerticalSlider.value = 1;
                VerticalSlider.gameObject.SetActive(true);
                break;
            // Side by side: tile 0 left of centre, tile 1 right of it with a negative uvRect width
            // that flips it left to right.
            case AlignmentType.Vertical:
                for (int i = 0; i < 2; i++)// 左右两块
                {
                    GameObject clone = new GameObject(i.ToString());
                    Texture tex = ProductImage.sprite.texture;
                    clone.AddComponent<RawImage>().texture = tex;
                    clone.transform.SetParent(Area, false);

                    #region 计算与设置大小、位置
                    float ratio = Mathf.Max(tex.width / (AreaSize.x * 0.5f), tex.height / (AreaSize.y * 0.5f));
                    Vector2 cellsize = new Vector2(tex.width / ratio, tex.height / ratio);
                    CellSize = cellsize;
                    clone.GetComponent<RectTransform>().sizeDelta = cellsize;
                    if (i == 0)
                    {
                        clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellsize.x * 0.5f, 0);
                    }
                    else
                    {
                        clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellsize.x * 0.5f, 0);
                        clone.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, 1);
                    }
                    #endregion
                }
                // Width doubles while the height stays fixed and locked.
                WidthField.text = (OriginalTexture.width * 2).ToString();
                HeightField.text = OriginalTexture.height.ToString();
                HeightField.readOnly = true;
                HeightField.interactable = false;

                HorizontalSlider.value = 1;
                HorizontalSlider.gameObject.SetActive(true);
                break;
            case AlignmentType.All:
                // Each quadrant's uvRect signs flip it so that every neighbouring pair mirrors
                // across their shared edge; both fields stay editable because both sizes double.
                for (int i = 0; i < 4; i++)//0,左上；1，右上；2，右下，3，左下
                {
                    GameObject clone = new GameObject(i.ToString());
                    Texture tex = ProductImage.sprite.texture;
                    clone.AddComponent<RawImage>().texture = tex;
                    clone.transform.SetParent(Area, false);

                    #region 计算与设置大小、位置
                    float ratio = Mathf.Max(tex.width / (AreaSize.x * 0.5f), tex.height / (AreaSize.y * 0.5f));
                    Vector2 cellsize = new Vector2(tex.width / ratio, tex.height / ratio);
                    CellSize = cellsize;
                    clone.GetComponent<RectTransform>().sizeDelta = cellsize;
                    switch (i)
                    {
                        case 0:
                            clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellsize.x * 0.5f, cellsize.y * 0.5f);
                            break;
                        case 1:
                            clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellsize.x * 0.5f, cellsize.y * 0.5f);
                            clone.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, 1);
                            break;
                        case 2:
                            clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(cellsize.x * 0.5f, -cellsize.y * 0.5f);
                            clone.GetComponent<RawImage>().uvRect = new Rect(0, 0, -1, -1);
                            break;
                        case 3:
                            clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(-cellsize.x * 0.5f, -cellsize.y * 0.5f);
                            clone.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, -1);
                            break;
                    }
                    #endregion
                }
                WidthField.text = (OriginalTexture.width * 2).ToString();
                HeightField.text = (OriginalTexture.height * 2).ToString();

                // Both trims back to full and both sliders shown.
                HorizontalSlider.value = VerticalSlider.value = 1;
                VerticalSlider.value = 1;
                HorizontalSlider.gameObject.SetActive(true);
                VerticalSlider.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// The button's GameObject name picks the direction; other names, or no image loaded, do
    /// nothing.
    /// </summary>
    public void RotateTexture(GameObject Btn)
    {
        if (OriginalTexture == null) { return; }
        switch (Btn.name)
        {
            case "RightRotation":
                StartCoroutine(RotationTexture(OriginalTexture, 1));
                break;
            case "LeftRotation":
                StartCoroutine(RotationTexture(OriginalTexture, -1));
                break;
        }
    }
    /// <summary>
    /// Rotates by a quarter turn into a new texture with width and height swapped, then SetTexture
    /// rebuilds the preview and tiles from it. The pixel remap runs on a worker thread through
    /// WaitForThreadedTask, while GetPixels, SetPixels and Apply stay on the main thread.
    /// </summary>
    private IEnumerator RotationTexture(Texture2D Texture, int Direction)
    {
        UguiWaitingBox.Show("处理中...");
        // Gives the waiting box time to appear before the work starts.
        yield return new WaitForSeconds(0.2f);
        int width = Texture.width;
        int height = Texture.height;

        Texture2D NewTexture2d = new Texture2D(height, width, Texture.format, false);
        // GetPixels returns rows from the bottom-left, so pixel (x, y) sits at y*width + x;
        // ncolors uses the same layout with row width nwidth.
        Color[] colors = Texture.GetPixels();
        Color[] ncolors = new Color[width * height];
        if (Direction == 1)
        {
            int nwidth = height;
            int nheight = width;

            yield return new WaitForThreadedTask(() =>
            {
                for (int i = 0; i < nwidth; i++)
                {
                    for (int j = 0; j < nheight; j++)
                    {
                        // New pixel (i, j) takes old pixel (width-1-j, i), a clockwise turn.
                        // Example: the 2×1 row A B becomes a 1×2 column with A on top and B at the
                        // bottom.
                        ncolors[i + j * nwidth] = colors[i * width + nheight - 1 - j];
                    }
                }
            }, System.Threading.ThreadPriority.Highest);
            NewTexture2d.SetPixels(ncolors);
            NewTexture2d.Apply();
        }
        else
        {
            int nwidth = height;
            int nheight = width;
            yield return new WaitForThreadedTask(() =>
            {
                for (int i = 0; i < nwidth; i++)
                {
                    for (int j = 0; j < nheight; j++)
                    {
                        // New pixel (i, j) takes old pixel (j, height-1-i), a counter-clockwise
                        // turn: the 2×1 row A B becomes a column with A at the bottom and B on
                        // top.
                        ncolors[i + j * nwidth] = colors[(height - 1 - i) * width + j];
                    }
                }
            }, System.Threading.ThreadPriority.Highest);
            NewTexture2d.SetPixels(ncolors);
            NewTexture2d.Apply();
        }
        SetTexture(NewTexture2d);

        UguiWaitingBox.Close();
    }

    /// <summary>
    /// Needs a layout and two non-empty fields; an empty field makes it return silently, and
    /// non-numeric text makes float.Parse throw. The callback uploads the result through
    /// DIYProcess, closes the DIY toggle and clears this panel.
    /// </summary>
    public void Save()
    {
        if (Type == AlignmentType.None) { UguiNoticeBox.Show("请选择类型"); return; }
        if (WidthField.text != string.Empty && HeightField.text != string.Empty)
        {
            float W = float.Parse(WidthField.text);
            float H = float.Parse(HeightField.text);

            DIYProcessApplyTexture.ShowAlignment(OriginalTexture, new Vector2(W, H), Type, HorizontalSlider.value, VerticalSlider.value,
                 delegate (Texture2D Tex)
                 {
                     // Read before Clear nulls OriginalTexture.
                     Tex.name = OriginalTexture.name;
                     DIYProcess.Init.UpLoadImage(Tex);
                     DIYProcess.Init.DIYProcessToggle.isOn = false;

                     Clear();
                 });
        }
    }
    /// <summary>
    /// Same checks and ShowAlignment call as Save, but the result becomes TextureController's
    /// selected texture instead of being uploaded.
    /// </summary>
    public void Apply()
    {
        if (Type == AlignmentType.None) { UguiNoticeBox.Show("请选择类型"); return; }
        if (WidthField.text != string.Empty && HeightField.text != string.Empty)
        {
            float W = float.Parse(WidthField.text);
            float H = float.Parse(HeightField.text);
            DIYProcessApplyTexture.ShowAlignment(OriginalTexture, new Vector2(W, H), Type, HorizontalSlider.value, VerticalSlider.value,
                 delegate (Texture2D Tex)
                 {
                     TextureController.UserTexture.SelectTextureName = OriginalTexture.name;
                     TextureController.UserTexture.SetSelectTexture(Tex, Tex.width, Tex.height);
                     Resources.UnloadUnusedAssets();
                     DIYProcess.Init.DIYProcessToggle.isOn = false;

                     Clear();
                 }
              );
        }
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void Cancel()
    {
        DIYProcess.Init.DIYProcessToggle.isOn = false;
    }

    /// <summary>
    /// With the sprite null, a later CreatTypeUI returns early until a new image arrives; unused
    /// assets are released last.
    /// </summary>
    private void Clear()
    {
        OriginalTexture = null;
        ProductImage.sprite = null;
        GlobalClass.ClearList(Area);
        Reset();
        Resources.UnloadUnusedAssets();
    }

    #region 修改粗细

    public UICanvesScaler UICS;
    /// <summary>
    /// Full tile size from the last CreatTypeUI; zero before any tiles have been built.
    /// </summary>
    private Vector2 CellSize;
    /// <summary>
    /// 拖拽
    /// </summary>
    /// <param name="data"></param>
    public void AreaDrag(UnityEngine.EventSystems.BaseEventData data)
    {
        Vector2 Free = UICS.PointToScreenPoint(((UnityEngine.EventSystems.PointerEventData)data).delta);
        Vector2 VectorSize = new Vector2(Free.x / CellSize.x, Free.y / CellSize.y);
        // In every layout tile 0's uvRect height and width equal the current trim, or 1 in a
        // direction that layout does not mirror, which then clamps to 1.
        VerticalSlider.value = Mathf.Clamp(Area.GetChild(0).GetComponent<RawImage>().uvRect.height + VectorSize.y, 0.1f, 1);
        HorizontalSlider.value = Mathf.Clamp(Area.GetChild(0).GetComponent<RawImage>().uvRect.width + VectorSize.x, 0.1f, 1);
        UpdateAreaChild();
    }
    /// <summary>
    /// Each kept band is trim × full tile in size and placed flush against the centre, and the
    /// fields show the output size, 2 × original size × trim, rounded. Example: a 400-pixel-tall
    /// image at vertical trim 0.5 in Horizontal shows 400.
    /// </summary>
    private void UpdateAreaChild()
    {
        if (Area.childCount == 0) { return; }
        WidthField.readOnly = HeightField.readOnly = false;
        switch (Type)
        {
            case AlignmentType.Horizontal:
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Rect = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage RawImage = Area.GetChild(i).GetComponent<RawImage>();
                    Vector2 NowSize = Rect.sizeDelta;
                    float Y = VerticalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // Tile 0 samples v from -Y to 0 upright and tile 1 samples the same
                            // band reversed, so both show one strip and meet on v = -Y along the
                            // centre line, keeping the seam a mirror.
                            RawImage.uvRect = new Rect(0, 0 - Y, 1, Y);
                            Rect.sizeDelta = new Vector2(CellSize.x, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(0, Rect.sizeDelta.y * 0.5f);
                            break;
                        case 1:
                            RawImage.uvRect = new Rect(0, 0, 1, -Y);
                            Rect.sizeDelta = new Vector2(CellSize.x, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(0, -Rect.sizeDelta.y * 0.5f);
                            break;
                    }
                }
                // Width is fixed in this layout; only the height follows the trim.
                WidthField.text = OriginalTexture.width.ToString();
                WidthField.readOnly = true;
                HeightField.text = (OriginalTexture.height * 2 * VerticalSlider.value).ToString("0");
                break;
            case AlignmentType.Vertical:
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Rect = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage RawImage = Area.GetChild(i).GetComponent<RawImage>();
                    Vector2 NowSize = Rect.sizeDelta;
                    float X = HorizontalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // The left tile keeps u from 0 to X, and the right tile runs from X
                            // back to 0, so both meet at u = X on the centre line.
                            RawImage.uvRect = new Rect(0f, 0, X, 1);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y);
                            Rect.anchoredPosition = new Vector2(-Rect.sizeDelta.x * 0.5f, 0);
                            break;
                        case 1:
                            RawImage.uvRect = new Rect(X, 0, -X, 1);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y);
                            Rect.anchoredPosition = new Vector2(Rect.sizeDelta.x * 0.5f, 0);
                            break;
                    }
                }
                // Height is fixed in this layout; only the width follows the trim.
                WidthField.text = (OriginalTexture.width * 2 * HorizontalSlider.value).ToString("0");
                HeightField.text = OriginalTexture.height.ToString();
                HeightField.readOnly = true;
                break;
            case AlignmentType.All:
                for (int i = 0; i < Area.childCount; i++)
                {
                    RectTransform Rect = Area.GetChild(i).GetComponent<RectTransform>();
                    RawImage RawImage = Area.GetChild(i).GetComponent<RawImage>();
                    Vector2 NowSize = Rect.sizeDelta;
                    float X = HorizontalSlider.value, Y = VerticalSlider.value;
                    switch (i)
                    {
                        case 0:
                            // Each quadrant combines the vertical band of Horizontal with the
                            // horizontal band of Vertical, flipped per quadrant so that all four
                            // meet at u = X and v = -Y in the centre.
                            RawImage.uvRect = new Rect(0, 0 - Y, X, Y);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(-Rect.sizeDelta.x * 0.5f, Rect.sizeDelta.y * 0.5f);
                            break;
                        case 1:
                            RawImage.uvRect = new Rect(X, 0 - Y, -X, Y);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(Rect.sizeDelta.x * 0.5f, Rect.sizeDelta.y * 0.5f);
                            break;
                        case 2:
                            RawImage.uvRect = new Rect(X, 0, -X, -Y);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(Rect.sizeDelta.x * 0.5f, -Rect.sizeDelta.y * 0.5f);
                            break;
                        case 3:
                            RawImage.uvRect = new Rect(0, 0, X, -Y);
                            Rect.sizeDelta = new Vector2(CellSize.x * X, CellSize.y * Y);
                            Rect.anchoredPosition = new Vector2(-Rect.sizeDelta.x * 0.5f, -Rect.sizeDelta.y * 0.5f);
                            break;
                    }
                }
                WidthField.text = (OriginalTexture.width * 2 * HorizontalSlider.value).ToString("0");
                HeightField.text = (OriginalTexture.height * 2 * VerticalSlider.value).ToString("0");
                break;
        }
    }

    /// <summary>
    /// Half the typed total is one tile's width or height, which is divided by the original size
    /// and clamped to 0.1..1. Example: 600 typed for a 400-wide image gives 300/400 = 0.75. Fields
    /// are told apart by GameObject name, and text that isn't a number makes float.Parse throw.
    /// </summary>
    public void InputFieldEndEdit(MYUI.MyInputField field)
    {
        if (OriginalTexture == null) { return; }
        switch (field.name)
        {
            case "WidthInputField":
                float W = float.Parse(field.text) * 0.5f;
                HorizontalSlider.value = Mathf.Clamp(W / OriginalTexture.width, 0.1f, 1f);
                Debug.Log("widthInputfield：" + W + ":" + (W / OriginalTexture.width));
                break;
            case "HeightInputField":
                float H = float.Parse(field.text) * 0.5f;
                VerticalSlider.value = Mathf.Clamp(H / OriginalTexture.height, 0.1f, 1f);
                break;
        }
    }

    public void Slider_ValueChange(Slider slider)
    {
        // UpdateAreaChild reads both slider values itself, so either slider can route here.
        UpdateAreaChild();
    }
    #endregion
}
