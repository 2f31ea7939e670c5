/*
 * Draws an image-cropping overlay as a UI Graphic: a shaded frame fills the space between this
 * rect's edges and a crop rectangle, and a border in LineColor outlines the crop. Eight named
 * child handles hold the crop rectangle's corners and edge midpoints as anchoredPositions in this
 * rect's centered local space, and every method reads or writes the rectangle through them. Handle
 * drags arrive through DragMove, whole-rectangle drags through OnDrag, and typed sizes through
 * SetCutArea; each repositions the handles, keeps the midpoints centered, refreshes the size text
 * and marks the mesh dirty. GetCutTex maps the handles back to texture pixels to copy out the
 * chosen region.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class CutImageMask : Graphic, IDragHandler
{
    /// <summary>
    /// Marks the pivot as driven by this component; entries are added in OnPopulateMesh.
    /// </summary>
    private DrivenRectTransformTracker m_Tracker;

    /// <summary>
    /// Shown by DragPoint when a handle drag begins and hidden when it ends.
    /// </summary>
    public GameObject AMagnifyingGlass;
    /// <summary>
    /// Magnified copy of the texture, sized at three times the displayed image by SetOriginalImage
    /// and panned by DragMove to follow the dragged handle.
    /// </summary>
    public RawImage BigImage;
    /// <summary>
    /// Displays the source texture; its size is the reference for every conversion between local
    /// units and pixels, and most methods assume it is set.
    /// </summary>
    public RawImage OriginalImage;

    /// <summary>
    /// Box that SetOriginalImage fits the displayed image into while keeping the texture's aspect
    /// ratio.
    /// </summary>
    public Vector2 MaxMaskSize = new Vector2(600, 400);
    /// <summary>
    /// Width of the crop border in local units, rescaled once in Awake.
    /// </summary>
    public float LineThicknes = 1.0f;
    /// <summary>
    /// This component's RectTransform; its rect, centered on the origin, gives the bounds every
    /// handle is clamped to.
    /// </summary>
    private RectTransform rt;
    /// <summary>
    /// Handles Move0 to Move7 go clockwise from the top-left: even numbers are corners (0 top-left,
    /// 2 top-right, 4 bottom-right, 6 bottom-left) and odd numbers are edge midpoints (1 top, 3
    /// right, 5 bottom, 7 left).
    /// </summary>
    private RectTransform Move0;
    private RectTransform Move1;
    private RectTransform Move2;
    private RectTransform Move3;
    private RectTransform Move4;
    private RectTransform Move5;
    private RectTransform Move6;
    private RectTransform Move7;
    private RectTransform Move8;
    /// <summary>
    /// Corners of this rect (top-left, top-right, bottom-right, bottom-left), refreshed on every
    /// mesh rebuild to form the outer edge of the shaded frame.
    /// </summary>
    private Vector2 Self0;
    private Vector2 Self1;
    private Vector2 Self2;
    private Vector2 Self3;
    /// <summary>
    /// Color of the crop border; the shaded frame uses the Graphic's own color.
    /// </summary>
    public Color LineColor;

    //图片大小
    public Text ImageSize;

    //切割区域
    public InputField CutWidth;
    /// <summary>
    /// Together with CutWidth, holds the crop size in texture pixels; SetCutArea reads these fields
    /// and GetCutTex takes its cut size from them, so they must stay in step with the handles.
    /// </summary>
    public InputField CutHeight;

    private static Dictionary<string, int> qw;

    /// <summary>
    /// When false the handles are hidden, and SetAdjustPoint still resets the crop to the whole
    /// rect.
    /// </summary>
    private bool _openCut = true;
    public bool OpenCut
    {
        get
        {
            return _openCut;
        }

        set
        {
            _openCut = value;
            // Resetting the handles before refreshing keeps the reported cut size in step with the
            // toggled state.
            SetAdjustPoint();
            RefreshImageSize();
        }
    }

    /// <summary>
    /// 刷新图片大小信息
    /// </summary>
    /// <param name="UpdateInputField">是否更新输入的宽高</param>
    private void RefreshImageSize(bool UpdateInputField = true)
    {
        // Does nothing until a texture is assigned.
        if (OriginalImage.texture)
        {
            int ImageWidth = OriginalImage.texture.width;
            int ImageHeight = OriginalImage.texture.height;
            ImageSize.text = "原图尺寸：" + ImageWidth.ToString() + "x" + ImageHeight.ToString();
            if (_openCut)
            {
                Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
                Vector2 Rect = bounds.size;
                // Pixels per local unit on each axis; e.g. a 1200x800 texture over a 600x400 rect
                // gives 2 and 2, so a 250x100 crop reports 500x200.
                float rate_x = OriginalImage.texture.width / Rect.x;
                float rate_y = OriginalImage.texture.height / Rect.y;
                // Crop width is the left-to-right midpoint distance and height the top-to-bottom
                // one, each floored to whole pixels.
                int cut_x = Mathf.FloorToInt((Move7.anchoredPosition - Move3.anchoredPosition).magnitude * rate_x);
                int cut_y = Mathf.FloorToInt((Move1.anchoredPosition - Move5.anchoredPosition).magnitude * rate_y);
                ImageSize.text += "\n切割区域：" + cut_x.ToString() + "x" + cut_y.ToString();
                // SetMovesPosition passes false so values just typed into the fields are not
                // replaced by this floored recomputation.
                if (UpdateInputField)
                {
                    CutWidth.text = cut_x.ToString();
                    CutHeight.text = cut_y.ToString();
                }
            }
        }
    }

    /// <summary>
    /// ContextMenu lets Awake be rerun from the inspector. The handle references and rt are set
    /// only here, so every other member depends on it having run.
    /// </summary>
    [ContextMenu("Awake")]
    protected override void Awake()
    {
        // Scales the configured thickness by 0.9375 and floors it at 1: 2 becomes 1.875, while 1
        // becomes 0.9375 and is raised back to 1.
        LineThicknes = 0.9375f * LineThicknes;
        LineThicknes = LineThicknes < 1 ? 1 : LineThicknes;
        rt = GetComponent<RectTransform>();
        // Centering the pivot puts rt.rect symmetrically around the origin, matching the symmetric
        // bounds the handle math relies on.
        rt.pivot = new Vector2(0.5f, 0.5f);

        // Handles are bound by child name; a missing child makes Find return null and the
        // GetComponent call throw.
        Move0 = transform.Find("LeftTop").GetComponent<RectTransform>();
        Move1 = transform.Find("MiddleTop").GetComponent<RectTransform>();
        Move2 = transform.Find("RightTop").GetComponent<RectTransform>();
        Move3 = transform.Find("RightMiddle").GetComponent<RectTransform>();
        Move4 = transform.Find("RightBottom").GetComponent<RectTransform>();
        Move5 = transform.Find("MiddleBottom").GetComponent<RectTransform>();
        Move6 = transform.Find("LeftBottom").GetComponent<RectTransform>();
        Move7 = transform.Find("LeftMiddle").GetComponent<RectTransform>();

        // BigImage starts out showing the same texture as the displayed image.
        BigImage.texture = OriginalImage.texture;

        //锚点
        SetAdjustPoint();
    }

    /// <summary>
    /// 获取RectTransform的实际大小
    /// </summary>
    /// <param name="RT"></param>
    /// <returns>返回宽高大小</returns>
    private Vector2 GetRectSize(RectTransform RT)
    {
        Bounds bounds = new Bounds(RT.rect.center, RT.rect.size);
        Vector2 Rect = bounds.size;
        return Rect;
    }

    /// <summary>
    /// 设置切割区域
    /// </summary>
    public void SetCutArea()
    {
        int CutWidth_int = 0;
        int CutHeight_int = 0;

        // An empty field falls back to the full texture width; otherwise int.Parse throws on
        // non-numeric text.
        if (CutWidth.text != string.Empty)
        {
            CutWidth_int = int.Parse(CutWidth.text);
            // Clamped to the texture width, then raised to at least twice the handle width; the
            // minimum is applied last, so it wins on a texture narrower than that.
            if (CutWidth_int > OriginalImage.texture.width)
            {
                CutWidth_int = OriginalImage.texture.width;
                CutWidth.text = CutWidth_int.ToString();
            }
            if (CutWidth_int < Move0.sizeDelta.x * 2)
            {
                CutWidth_int = Mathf.FloorToInt(Move0.sizeDelta.x * 2);
                CutWidth.text = CutWidth_int.ToString();
            }
        }
        else
        {
            CutWidth_int = OriginalImage.texture.width;
            CutWidth.text = CutWidth_int.ToString();
        }

        if (CutHeight.text != string.Empty)
        {
            CutHeight_int = int.Parse(CutHeight.text);
            if (CutHeight_int > OriginalImage.texture.height)
            {
                CutHeight_int = OriginalImage.texture.height;
                CutHeight.text = CutHeight_int.ToString();
            }
            if (CutHeight_int < Move0.sizeDelta.y * 2)
            {
                CutHeight_int = Mathf.FloorToInt(Move0.sizeDelta.y * 2);
                CutHeight.text = CutHeight_int.ToString();
            }
        }
        else
        {
            CutHeight_int = OriginalImage.texture.height;
            CutHeight.text = CutHeight_int.ToString();
        }

        Vector2 Conter = Vector2.zero;
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        Vector2 Rect = bounds.size;
        // Converts pixels to local units with the horizontal scale for both axes; e.g. a
        // 1200-pixel-wide texture over a 600-unit rect turns 400x300 into 200x150.
        Vector2 Size = new Vector2(CutWidth_int, CutHeight_int) * Rect.x / OriginalImage.texture.width;
        // The crop is re-centered on the rect's middle, and SetMovesPosition then clamps it inside
        // the bounds.
        SetMovesPosition(Conter, Size);
    }

    /// <summary>
    /// 设置原图
    /// </summary>
    /// <param name="Tex"></param>
    /// <returns></returns>
    public bool SetOriginalImage(Texture2D Tex)
    {
        // Rejects a texture with a zero dimension, leaving the current state untouched and
        // returning false.
        if (Tex.width > 0 && Tex.height > 0)
        {
            OriginalImage.texture = Tex;

            float w_rate = (float)(Tex.width) / MaxMaskSize.x;
            float h_rate = (float)(Tex.height) / MaxMaskSize.y;
            // The larger ratio makes the image fit both limits; e.g. 1200x600 against 600x400
            // gives 2 and 1.5, so the image is shown at 600x300.
            float ImageRate = Mathf.Max(w_rate, h_rate);

            OriginalImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / ImageRate, Tex.height / ImageRate);
            BigImage.texture = Tex;
            // BigImage is three times the displayed size, which sets the magnification.
            BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3;

            //锚点
            SetAdjustPoint();
            // The crop is reset to the whole rect, and the size text and fields are rewritten for
            // the new texture.
            RefreshImageSize();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化锚点
    /// </summary>
    public void SetAdjustPoint()
    {
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        Vector2 Rect = bounds.size;

        // Corners go to the rect's corners, so the crop starts out as the whole area.
        Move0.anchoredPosition = new Vector2(-Rect.x, Rect.y) * 0.5f;
        Move2.anchoredPosition = new Vector2(Rect.x, Rect.y) * 0.5f;
        Move4.anchoredPosition = new Vector2(Rect.x, -Rect.y) * 0.5f;
        Move6.anchoredPosition = new Vector2(-Rect.x, -Rect.y) * 0.5f;

        // Each midpoint is the start corner plus half the direction times the full length, which
        // equals the average of the two corners; e.g. (-300,200) and (300,200) give (0,200).
        // Coincident corners give a zero direction, so the result is the start point, which is
        // still the midpoint.
        Move1.anchoredPosition = (Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude + Move0.anchoredPosition;
        Move7.anchoredPosition = (Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude + Move0.anchoredPosition;
        Move3.anchoredPosition = (Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude + Move2.anchoredPosition;
        Move5.anchoredPosition = (Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude + Move6.anchoredPosition;

        // Handles are hidden when cutting is off, but their positions are reset either way.
        Move0.gameObject.SetActive(_openCut);
        Move1.gameObject.SetActive(_openCut);
        Move2.gameObject.SetActive(_openCut);
        Move3.gameObject.SetActive(_openCut);
        Move4.gameObject.SetActive(_openCut);
        Move5.gameObject.SetActive(_openCut);
        Move6.gameObject.SetActive(_openCut);
        Move7.gameObject.SetActive(_openCut);

        // Marks the vertices dirty so OnPopulateMesh redraws with the new handle positions.
        SetAllDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Skips drawing while rt is unset, because every position below depends on Awake having
        // run.
        if (rt == null)
        {
            return;
        }

        // Records the pivot as driven so the inspector shows it as controlled by this component.
        m_Tracker.Add(this, rt, DrivenTransformProperties.Pivot);

        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

        Self0 = new Vector2(bounds.min.x, bounds.max.y);
        Self1 = new Vector2(bounds.max.x, bounds.max.y);
        Self2 = new Vector2(bounds.max.x, bounds.min.y);
        Self3 = new Vector2(bounds.min.x, bounds.min.y);

        vh.Clear();

        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;

        // Vertices 0 to 3 are the crop corners clockwise from the top-left, and vertices 4 to 7
        // are the rect corners in the same order.
        vertex.position = Move0.anchoredPosition;
        vh.AddVert(vertex);

        vertex.position = Move2.anchoredPosition;
        vh.AddVert(vertex);

        vertex.position = Move4.anchoredPosition;
        vh.AddVert(vertex);

        vertex.position = Move6.anchoredPosition;
        vh.AddVert(vertex);


        vertex.position = Self0;
        vh.AddVert(vertex);

        vertex.position = Self1;
        vh.AddVert(vertex);

        vertex.position = Self2;
        vh.AddVert(vertex);

        vertex.position = Self3;
        vh.AddVert(vertex);

        // Four pairs of triangles fill the top, right, bottom and left strips between the two
        // rectangles; the crop area itself gets no triangles, so it stays uncovered while the
        // frame around it is tinted.
        vh.AddTriangle(0, 4, 5);
        vh.AddTriangle(0, 5, 1);
        vh.AddTriangle(1, 6, 5);
        vh.AddTriangle(1, 6, 2);
        vh.AddTriangle(2, 6, 7);
        vh.AddTriangle(2, 7, 3);
        vh.AddTriangle(3, 7, 4);
        vh.AddTriangle(3, 4, 0);


        //LeftTop RightTop
        vertex.position = Move0.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        // Border vertices from index 8 on use LineColor; each corner gets an outer and an inner
        // vertex, offset diagonally by half the thickness, so the border straddles the crop edge.
        vertex.color = LineColor;
        vh.AddVert(vertex);

        vertex.position = Move2.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);

        vertex.position = Move2.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);

        vertex.position = Move0.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);

        // Indices 8 to 11 form the top edge; the right, bottom and left edges reuse the corner
        // vertices already added, so the border needs only 16 vertices in all.
        vh.AddTriangle(8, 9, 10);
        vh.AddTriangle(8, 10, 11);

        //RightTop RightBottom
        vertex.position = Move4.anchoredPosition + new Vector2(0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);

        vertex.position = Move4.anchoredPosition + new Vector2(-0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);

        vh.AddTriangle(9, 12, 13);
        vh.AddTriangle(9, 13, 10);

        //LeftBottom RightBottom
        vertex.position = Move6.anchoredPosition + new Vector2(-0.5f * LineThicknes, -0.5f * LineThicknes);
        vh.AddVert(vertex);

        vertex.position = Move6.anchoredPosition + new Vector2(0.5f * LineThicknes, 0.5f * LineThicknes);
        vh.AddVert(vertex);

        vh.AddTriangle(12, 14, 15);
        vh.AddTriangle(12, 15, 13);

        //LeftTop LeftBottom
        vh.AddTriangle(14, 8, 11);
        vh.AddTriangle(14, 11, 15);
    }

    /// <summary>
    /// 节点拖拽
    /// </summary>
    /// <param name="Move">拖拽节点</param>
    /// <param name="Delta">增量</param>
    public void DragMove(RectTransform Move, Vector2 Delta)
    {
        // The proposed position is clamped into the rect bounds before any handle-specific rule
        // applies.
        Vector2 Pos = Move.anchoredPosition + Delta;
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        float x = Pos.x;
        float y = Pos.y;
        if (!bounds.Contains(Pos))
        {
            if (x > bounds.max.x)
            {
                x = bounds.max.x;
            }
            if (x < bounds.min.x)
            {
                x = bounds.min.x;
            }
            if (y > bounds.max.y)
            {
                y = bounds.max.y;
            }
            if (y < bounds.min.y)
            {
                y = bounds.min.y;
            }
        }
        // The handle is identified by its GameObject name, so renaming a child affects both this
        // switch and the lookup in Awake.
        switch (Move.name)
        {
            //左上角
            case "LeftTop":
                // Each corner keeps at least twice the handle size away from the opposite edges,
                // then drags along the two corners that share its edges while the diagonal corner
                // stays put; e.g. with a 20-wide handle and the right edge at 300, the top-left x
                // cannot exceed 260.
                if (Move2.anchoredPosition.x - x < Move.sizeDelta.x * 2)
                {
                    x = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                if (y - Move6.anchoredPosition.y < Move.sizeDelta.y * 2)
                {
                    y = Move6.anchoredPosition.y + Move.sizeDelta.y * 2;
                }

                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, y);
                Move6.anchoredPosition = new Vector2(x, Move6.anchoredPosition.y);
                break;
            //右上角
            case "RightTop":
                if (x - Move0.anchoredPosition.x < Move.sizeDelta.x * 2)
                {
                    x = Move0.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                if (y - Move4.anchoredPosition.y < Move.sizeDelta.y * 2)
                {
                    y = Move4.anchoredPosition.y + Move.sizeDelta.y * 2;
                }

                Pos = new Vector2(x, y);
                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, y);
                Move4.anchoredPosition = new Vector2(x, Move4.anchoredPosition.y);
                break;
            //右下角
            case "RightBottom":
                if (x - Move6.anchoredPosition.x < Move.sizeDelta.x * 2)
                {
                    x = Move6.anchoredPosition.x + Move.sizeDelta.x * 2;
                }
                if (Move2.anchoredPosition.y - y < Move.sizeDelta.y * 2)
                {
                    y = Move2.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                Pos = new Vector2(x, y);
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, y);
                Move2.anchoredPosition = new Vector2(x, Move2.anchoredPosition.y);
                break;
            //左下角
            case "LeftBottom":
                if (Move4.anchoredPosition.x - x < Move.sizeDelta.x * 2)
                {
                    x = Move2.anchoredPosition.x - Move.sizeDelta.x * 2;
                }
                if (Move0.anchoredPosition.y - y < Move.sizeDelta.y * 2)
                {
                    y = Move0.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                Pos = new Vector2(x, y);
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, y);
                Move0.anchoredPosition = new Vector2(x, Move0.anchoredPosition.y);
                break;
            //上
            case "MiddleTop":
                // Edge midpoints move on one axis only: the other coordinate is locked to the
                // handle's current value, and both corners of that edge follow.
                if (y - Move5.anchoredPosition.y < Move.sizeDelta.y * 2)
                {
                    y = Move5.anchoredPosition.y + Move.sizeDelta.y * 2;
                }
                x = Move1.anchoredPosition.x;
                Move2.anchoredPosition = new Vector2(Move2.anchoredPosition.x, y);
                Move0.anchoredPosition = new Vector2(Move0.anchoredPosition.x, y);
                break;
            //下
            case "MiddleBottom":
                if (Move1.anchoredPosition.y - y < Move.sizeDelta.y * 2)
                {
                    y = Move1.anchoredPosition.y - Move.sizeDelta.y * 2;
                }
                x = Move5.anchoredPosition.x;
                Move6.anchoredPosition = new Vector2(Move6.anchoredPosition.x, y);
                Move4.anchoredPosition = new Vector2(Move4.anchoredPosition.x, y);
                break;
            //右
            case "RightMiddle":
                if (x - Move7.anchoredPosition.x < Move.sizeDelta.y * 2)
                {
                    x = Move7.anchoredPosition.x + Move.sizeDelta.y * 2;
                }
                y = Move3.anchoredPosition.y;
                Move2.anchoredPosition = new Vector2(x, Move2.anchoredPosition.y);
                Move4.anchoredPosition = new Vector2(x, Move4.anchoredPosition.y);
                break;
            //左
            case "LeftMiddle":
                if (Move3.anchoredPosition.x - x < Move.sizeDelta.y * 2)
                {
                    x = Move3.anchoredPosition.x - Move.sizeDelta.y * 2;
                }
                y = Move7.anchoredPosition.y;
                Move0.anchoredPosition = new Vector2(x, Move0.anchoredPosition.y);
                Move6.anchoredPosition = new Vector2(x, Move6.anchoredPosition.y);
                break;
        }

        Pos = new Vector2(x, y);
        Move.anchoredPosition = Pos;

        // Midpoints are recomputed from the corners, except the dragged one, which was already
        // placed with its locked coordinate.
        if (Move.name != Move1.name)
        {
            Move1.anchoredPosition = (Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * ((Move2.anchoredPosition - Move0.anchoredPosition).magnitude) + Move0.anchoredPosition;
        }
        if (Move.name != Move7.name)
        {
            Move7.anchoredPosition = (Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude + Move0.anchoredPosition;
        }
        if (Move.name != Move3.name)
        {
            Move3.anchoredPosition = (Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude + Move2.anchoredPosition;
        }
        if (Move.name != Move5.name)
        {
            Move5.anchoredPosition = (Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude + Move6.anchoredPosition;
        }

        //放大镜
        float Rate = OriginalImage.texture.width / bounds.size.x;
        // Converts the handle's local position to texture pixels: adding half the bounds moves the
        // origin to the bottom-left, then Rate scales it; e.g. bounds 600x400, a 1200x800 texture
        // and a handle at (100,50) give pixel (800,500).
        Vector2 conter = (Move.anchoredPosition + (Vector2)bounds.size * 0.5f) * Rate;
        RectTransform BigImageRect = BigImage.GetComponent<RectTransform>();
        // BigImage is moved opposite to that pixel, rescaled into BigImage's own width, so the
        // magnified view follows the handle.
        BigImageRect.anchoredPosition = -conter * BigImageRect.sizeDelta.x / OriginalImage.texture.width;

        //图片大小
        RefreshImageSize();
        // Redraws the frame and border for the new handle positions.
        SetAllDirty();
    }

    /// <summary>
    /// 拖动移动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // Pointer deltas are multiplied by 1024 divided by the screen width, the same scaling
        // DragPoint uses; on a 2048-pixel-wide screen a 10-pixel move becomes 5 units.
        float Rate = 1024f / Screen.width;
        Vector2 Delta = eventData.delta * Rate;

        float width = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float height = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;

        // Center of the crop, taken as the midpoint of the top-left and bottom-right corners.
        Vector2 conter = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * ((Move0.anchoredPosition - Move4.anchoredPosition).magnitude) + Move4.anchoredPosition;

        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        // Moves only when the crop is smaller than the rect on some axis, since a full-size crop
        // has nowhere to go; the size is passed unchanged, so this pans without resizing. Raycast
        // accepts only points inside the crop, so this runs only for drags over it.
        if (!Mathf.Approximately(width, bounds.size.x) || !Mathf.Approximately(height, bounds.size.y))
        {
            Vector2 NewPoint = conter + Delta;
            SetMovesPosition(NewPoint, new Vector2(width, height));
        }
    }

    /// <summary>
    /// 设置节点
    /// </summary>
    /// <param name="Conter">节点中心点</param>
    /// <param name="Size">节点宽高</param>
    private void SetMovesPosition(Vector2 Conter, Vector2 Size)
    {
        float x = Conter.x;
        float y = Conter.y;
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

        float width = Size.x;
        float height = Size.y;

        // Clamps the center so the rectangle stays inside the bounds; e.g. bounds -300 to 300,
        // width 200 and x 250 give x 200. When the size exceeds the bounds, the left and bottom
        // checks run last and win, so the rectangle is pinned to those edges.
        if (width / 2 + x > bounds.max.x)
        {
            x = bounds.max.x - width / 2;
        }
        if (x - width / 2 < bounds.min.x)
        {
            x = bounds.min.x + width / 2;
        }
        if (height / 2 + y > bounds.max.y)
        {
            y = bounds.max.y - height / 2;
        }
        if (y - height / 2 < bounds.min.y)
        {
            y = bounds.min.y + height / 2;
        }

        // Corners are rebuilt from the center and size, and the midpoints are derived from them,
        // so the previous handle layout is replaced entirely.
        Move0.anchoredPosition = new Vector2(x - width / 2, y + height / 2);
        Move2.anchoredPosition = new Vector2(x + width / 2, y + height / 2);
        Move4.anchoredPosition = new Vector2(x + width / 2, y - height / 2);
        Move6.anchoredPosition = new Vector2(x - width / 2, y - height / 2);
        Move1.anchoredPosition = (Move2.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move2.anchoredPosition - Move0.anchoredPosition).magnitude + Move0.anchoredPosition;
        Move7.anchoredPosition = (Move6.anchoredPosition - Move0.anchoredPosition).normalized * 0.5f * (Move6.anchoredPosition - Move0.anchoredPosition).magnitude + Move0.anchoredPosition;
        Move3.anchoredPosition = (Move4.anchoredPosition - Move2.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move2.anchoredPosition).magnitude + Move2.anchoredPosition;
        Move5.anchoredPosition = (Move4.anchoredPosition - Move6.anchoredPosition).normalized * 0.5f * (Move4.anchoredPosition - Move6.anchoredPosition).magnitude + Move6.anchoredPosition;

        //图片大小
        RefreshImageSize(false);

        SetAllDirty();
    }

    /// <summary>
    /// This graphic counts as hit only inside the crop rectangle, so pointer events on the shaded
    /// frame do not reach OnDrag.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        float width = (Move7.anchoredPosition - Move3.anchoredPosition).magnitude;
        float height = (Move1.anchoredPosition - Move5.anchoredPosition).magnitude;
        // The center is the midpoint of the top and bottom midpoints, and the size comes from the
        // midpoint distances.
        Vector2 conter = (Move1.anchoredPosition - Move5.anchoredPosition).normalized * 0.5f * (Move1.anchoredPosition - Move5.anchoredPosition).magnitude + Move5.anchoredPosition;
        Bounds bounds = new Bounds();
        bounds.center = conter;
        bounds.size = new Vector2(width, height);

        // A screen point that cannot be mapped into this rect's local space counts as a miss.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out Vector2 LocalPos))
        {
            if (bounds.Contains(LocalPos))
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// 获取切割后的图片
    /// </summary>
    /// <returns></returns>
    public Texture2D GetCutTex()
    {
        // Returns null when no texture is set.
        if (OriginalImage.texture != null)
        {
            // The as-cast yields null for a texture that is not a Texture2D.
            Texture2D Tex = OriginalImage.texture as Texture2D;
            float width = Mathf.FloorToInt((Move7.anchoredPosition - Move3.anchoredPosition).magnitude);
            float height = Mathf.FloorToInt((Move1.anchoredPosition - Move5.anchoredPosition).magnitude);

            Vector2 conter = (Move0.anchoredPosition - Move4.anchoredPosition).normalized * 0.5f * ((Move0.anchoredPosition - Move4.anchoredPosition).magnitude) + Move4.anchoredPosition;
            Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

            Vector2 Rect = bounds.size;
            // A crop covering the whole rect returns the original texture object itself rather
            // than a copy.
            if (!Mathf.Approximately(width, bounds.size.x) || !Mathf.Approximately(height, bounds.size.y))
            {
                float rate = Tex.width / Rect.x;

                // The cut size comes from the input fields rather than the handles;
                // RefreshImageSize writes them after handle drags and SetCutArea after typing, and
                // int.Parse throws if they hold non-numeric text.
                int cut_x = int.Parse(CutWidth.text);
                int cut_y = int.Parse(CutHeight.text);

                Debug.Log(Move6.anchoredPosition + ":" + (Vector2)bounds.size + ":" + rate);

                //(0.5,0.5)中心点
                Vector2 AnchoredPosition = (Move6.anchoredPosition + (Vector2)bounds.size * 0.5f) * rate;
                // The bottom-left corner converted to pixels, with the origin shifted to the
                // rect's bottom-left as in DragMove; GetPixels also counts from the bottom-left.
                int x = Mathf.FloorToInt(AnchoredPosition.x);
                int y = Mathf.FloorToInt(AnchoredPosition.y);

                // Shifts the origin back so the cut fits, then floors it at zero; e.g. a 1200-wide
                // texture, x of 900 and a cut of 400 give x of 800.
                if (x + cut_x > Tex.width)
                {
                    x = Tex.width - cut_x;
                }
                if (y + cut_y > Tex.height)
                {
                    y = Tex.height - cut_y;
                }
                if (x < 0)
                {
                    x = 0;
                }
                if (y < 0)
                {
                    y = 0;
                }
                // RGB24 stores no alpha, so any transparency in the source is dropped; GetPixels
                // needs the source texture to be readable.
                Texture2D destTex = new Texture2D(cut_x, cut_y, TextureFormat.RGB24, false);
                destTex.filterMode = FilterMode.Trilinear; //去掉图片锯齿
                Color[] colors = Tex.GetPixels(x, y, cut_x, cut_y); //值是相对于0,0位置，自直接向右为x，网上为y
                destTex.SetPixels(colors);
                destTex.Apply();

                return destTex;
            }
            else
            {
                return OriginalImage.texture as Texture2D;
            }
        }
        return null;
    }
}
