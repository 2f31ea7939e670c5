/*
 * Lets a user mark a four-cornered region on a displayed image with draggable handles, draws that
 * region's outline as a mesh, and warps the image by perspective from it. SetOriginalImage fits a
 * texture into MaxMaskSize, sizes a threefold magnified copy and resets the handles to this rect's
 * corners through SetAdjustPoint. DragMove moves one handle and clamps it to the rect. It undoes
 * the move if the shape gets too small or stops being convex, then pans the magnified copy to the
 * handle and marks the graphic dirty so OnPopulateMesh redraws the outline. TransformImage
 * converts handle positions to texture pixels, applies the perspective transform and an optional
 * resize, and shows the result while keeping the stored texture for ResetImage. Awake must run
 * before any of this, since it caches the rect and finds the four handles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.cv;
using System.Collections.Generic;

public partial class TransformImageMask : Graphic
{
    /// <summary>
    /// Texture restored by ResetImage; only Awake and SetOriginalImage calls with IsReset false
    /// replace it, so results shown with IsReset true leave it unchanged.
    /// </summary>
    private Texture2D OriginalTexture;
    /// <summary>
    /// Registers the pivot as driven by this component in OnPopulateMesh, keeping it under script
    /// control.
    /// </summary>
    private DrivenRectTransformTracker m_Tracker;
    public RawImage OriginalImage;
    public GameObject AMagnifyingGlass;
    /// <summary>
    /// Magnified copy, three times the displayed size, panned by DragMove to the dragged handle's
    /// spot.
    /// </summary>
    public RawImage BigImage;
    /// <summary>
    /// Optional target size in pixels; TransformImage resizes only when both fields hold text, and
    /// int.Parse throws on text that is not an integer.
    /// </summary>
    public InputField TransWidth;
    public InputField TransHeight;

    /// <summary>
    /// Box the displayed image is scaled to fit, keeping its aspect ratio.
    /// </summary>
    public Vector2 MaxMaskSize = new Vector2(600,400);
    private RectTransform rt;
    /// <summary>
    /// Handles in clockwise order LeftTop, RightTop, RightBottom, LeftBottom; the outline band, the
    /// convex test and the pixel mapping all depend on this order.
    /// </summary>
    private RectTransform Move0;
    private RectTransform Move1;
    private RectTransform Move2;
    private RectTransform Move3;

    private Vector2 Self0;
    private Vector2 Self1;
    private Vector2 Self2;
    private Vector2 Self3;

    public Color LineColor;
    /// <summary>
    /// Outline width in local units; Awake scales it by 0.9375 and raises it to at least 1.
    /// </summary>
    public float LineThicknes = 1f;

    [ContextMenu("Awake")]
    protected override void Awake()
	{
        // For example 2 becomes 1.875, while 1 becomes 0.9375 and is then raised to 1.
        LineThicknes *= 0.9375f;
        LineThicknes = LineThicknes < 1f ? 1 : LineThicknes;
        rt = GetComponent<RectTransform>();
        rt.pivot = new Vector2(0.5f,0.5f);
        // Find returns null when no child has that name, and GetComponent on null throws, so the
        // four named children must exist.
        Move0 = transform.Find("LeftTop").GetComponent<RectTransform>();
        Move1 = transform.Find("RightTop").GetComponent<RectTransform>();
        Move2 = transform.Find("RightBottom").GetComponent<RectTransform>();
        Move3 = transform.Find("LeftBottom").GetComponent<RectTransform>();
        // Null if the image holds a texture that is not a Texture2D.
        OriginalTexture = OriginalImage.texture as Texture2D;
        SetAdjustPoint();
    }

    public bool SetOriginalImage(Texture2D Tex, bool IsReset = false)
    {
        // Rejects empty textures with false before anything is changed.
        if(Tex.width > 0 && Tex.height > 0)
        {
            if(!IsReset)
            {
                OriginalTexture = Tex;
            }
            OriginalImage.texture = Tex;
            
            // The larger ratio sets the scale so both sides fit: 1200x400 in 600x400 gives dw 2,
            // dh 1, dd 2 and a 600x200 display; a 300x200 texture gives dd 0.5 and is enlarged to
            // 600x400.
            float dw = Tex.width / MaxMaskSize.x;
            float dh = Tex.height / MaxMaskSize.y;
            float dd = Mathf.Max(dw,dh);

            BigImage.texture = Tex;

            OriginalImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / dd, Tex.height / dd);
            BigImage.GetComponent<RectTransform>().sizeDelta = OriginalImage.GetComponent<RectTransform>().sizeDelta * 3;

            // Every accepted image resets the handles to the rect corners.
            SetAdjustPoint();
            return true;
        }
        return false;
    }

    public void ResetImage()
    {
        // The stored texture is reassigned to itself, so only the display, magnifier and handles
        // are reset.
        SetOriginalImage(OriginalTexture, false);
    }

    public void SetAdjustPoint()
    {
        // Only the size is used, so handles sit at plus or minus half the width and height; a
        // 600x400 rect puts LeftTop at (-300, 200).
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        Vector2 p = bounds.size;

        Move0.anchoredPosition = new Vector2(-p.x, p.y) * 0.5f;
        Move1.anchoredPosition = new Vector2(p.x, p.y) * 0.5f;
        Move2.anchoredPosition = new Vector2(p.x, -p.y) * 0.5f;
        Move3.anchoredPosition = new Vector2(-p.x, -p.y) * 0.5f;

        BigImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        // Schedules OnPopulateMesh to rebuild the outline from the new handle positions.
        SetAllDirty();
    }

	protected override void OnPopulateMesh(VertexHelper vh)
	{
        // The mesh can be requested before Awake has cached the rect; drawing nothing avoids
        // touching uncached handles.
        if(rt == null)
        {
            return;
        }

        m_Tracker.Add(this, rt, DrivenTransformProperties.Pivot);
        
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

        Self0 = new Vector2(bounds.min.x, bounds.max.y);
        Self1 = new Vector2(bounds.max.x, bounds.max.y);
        Self2 = new Vector2(bounds.max.x, bounds.min.y);
        Self3 = new Vector2(bounds.min.x, bounds.min.y);

        vh.Clear();

        // Each side runs from one handle to the next; its direction is turned 90 degrees
        // counterclockwise and offset half the width both ways, giving two parallel lines, the +r
        // one outside for clockwise handles. For a 600x400 rect and width 2, the top side runs
        // (1,0), r0 is (0,1), L0p is (-300,201) and L0w is (-300,199).
        Vector2 p0 = (Move1.anchoredPosition - Move0.anchoredPosition).normalized;
        Vector2 r0 = Quaternion.Euler(0, 0, 90) * p0;
        Vector2 L0p = r0 * 0.5f * LineThicknes + Move0.anchoredPosition;
        Vector2 L0r = r0 * 0.5f * LineThicknes + Move1.anchoredPosition;
        Vector2 L0y = -r0 * 0.5f * LineThicknes + Move1.anchoredPosition;
        Vector2 L0w = -r0 * 0.5f * LineThicknes + Move0.anchoredPosition;

        Vector2 p1 = (Move2.anchoredPosition - Move1.anchoredPosition).normalized;
        Vector2 r1 = Quaternion.Euler(0, 0, 90) * p1;
        Vector2 L1p = r1 * 0.5f * LineThicknes + Move1.anchoredPosition;
        Vector2 L1r = r1 * 0.5f * LineThicknes + Move2.anchoredPosition;
        Vector2 L1y = -r1 * 0.5f * LineThicknes + Move2.anchoredPosition;
        Vector2 L1w = -r1 * 0.5f * LineThicknes + Move1.anchoredPosition;

        Vector2 p2 = (Move3.anchoredPosition - Move2.anchoredPosition).normalized;
        Vector2 r2 = Quaternion.Euler(0, 0, 90) * p2;
        Vector2 L2p = r2 * 0.5f * LineThicknes + Move2.anchoredPosition;
        Vector2 L2r = r2 * 0.5f * LineThicknes + Move3.anchoredPosition;
        Vector2 L2y = -r2 * 0.5f * LineThicknes + Move3.anchoredPosition;
        Vector2 L2w = -r2 * 0.5f * LineThicknes + Move2.anchoredPosition;

        Vector2 p3 = (Move0.anchoredPosition - Move3.anchoredPosition).normalized;
        Vector2 r3 = Quaternion.Euler(0, 0, 90) * p3;
        Vector2 L3p = r3 * 0.5f * LineThicknes + Move3.anchoredPosition;
        Vector2 L3r = r3 * 0.5f * LineThicknes + Move0.anchoredPosition;
        Vector2 L3y = -r3 * 0.5f * LineThicknes + Move0.anchoredPosition;
        Vector2 L3w = -r3 * 0.5f * LineThicknes + Move3.anchoredPosition;

        // Each band corner is where the offset lines of the two sides meeting at a handle cross;
        // P0 to P3 are outer corners at handles 0 to 3, P4 to P7 inner ones. At LeftTop, y=201
        // meets the left side's outer line x=-301, giving P0 (-301,201). The preset values stay
        // when lines are parallel.
        Vector2 P0 = L0p;
        IntersectionPoint(L0r, L0p, L3r, L3p, ref P0);
        Vector2 P1 = L1p;
        IntersectionPoint(L0r, L0p, L1r, L1p, ref P1);
        Vector2 P2 = L2p;
        IntersectionPoint(L1r, L1p, L2r, L2p, ref P2);
        Vector2 P3 = L3p;
        IntersectionPoint(L2r, L2p, L3r, L3p, ref P3);
        Vector2 P4 = L0w;
        IntersectionPoint(L0w, L0y, L3w, L3y, ref P4);
        Vector2 P5 = L1w;
        IntersectionPoint(L0w, L0y, L1w, L1y, ref P5);
        Vector2 P6 = L2w;
        IntersectionPoint(L1w, L1y, L2w, L2y, ref P6);
        Vector2 P7 = L3w;
        IntersectionPoint(L2w, L2y, L3w, L3y, ref P7);

        UIVertex v = UIVertex.simpleVert;

        v.color = LineColor;
        v.position = P0;
        vh.AddVert(v);
        v.position = P1;
        vh.AddVert(v);
        v.position = P2;
        vh.AddVert(v);
        v.position = P3;
        vh.AddVert(v);
        v.position = P4;
        vh.AddVert(v);
        v.position = P5;
        vh.AddVert(v);
        v.position = P6;
        vh.AddVert(v);
        v.position = P7;
        vh.AddVert(v);

        // Two triangles per side join outer corners i and i+1 to inner corners i+5 and i+4,
        // forming a closed band of four quads.
        vh.AddTriangle(0, 1, 5);
        vh.AddTriangle(0, 5, 4);
        vh.AddTriangle(1, 2, 6);
        vh.AddTriangle(1, 6, 5);
        vh.AddTriangle(2, 3, 7);
        vh.AddTriangle(2, 7, 6);
        vh.AddTriangle(3, 0, 4);
        vh.AddTriangle(3, 4, 7);

    }

    public void DragMove(RectTransform Move, Vector2 Delta)
    {
        // Kept so the move can be undone if the resulting shape is rejected.
        Vector2 lastSafePosition = Move.anchoredPosition;
        Vector2 position = Move.anchoredPosition + Delta;

        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);

        float dx = position.x;
        float dy = position.y;
        // Clamps each axis separately, so a handle dragged past a corner stops on that corner.
        if(!bounds.Contains(position))
        {
            if (dx > bounds.max.x)
            {
                dx = bounds.max.x;
            }
            if (dx < bounds.min.x)
            {
                dx = bounds.min.x;
            }
            if (dy > bounds.max.y)
            {
                dy = bounds.max.y;
            }
            if (dy < bounds.min.y)
            {
                dy = bounds.min.y;
            }
        }

        position = new Vector2(dx, dy);
        Move.anchoredPosition = position;

        // All six handle pairs, the four sides and two diagonals, must stay at least 57 units
        // apart, or the handle returns to where it was; this also keeps two handles from meeting.
        if ((Move0.anchoredPosition - Move2.anchoredPosition).magnitude < 57
            || (Move1.anchoredPosition - Move3.anchoredPosition).magnitude < 57
            || (Move0.anchoredPosition - Move1.anchoredPosition).magnitude < 57
            || (Move0.anchoredPosition - Move3.anchoredPosition).magnitude < 57
            || (Move1.anchoredPosition - Move2.anchoredPosition).magnitude < 57
            || (Move2.anchoredPosition - Move3.anchoredPosition).magnitude < 57
            )
        {
            Move.anchoredPosition = lastSafePosition;
        }

        // Arguments are LeftBottom, RightBottom, LeftTop, RightTop, so the test's pairs a-d and
        // b-c are the two diagonals.
        if (!transform_polygon_is_convex(Move3.anchoredPosition, Move2.anchoredPosition, Move0.anchoredPosition, Move1.anchoredPosition))
        {
            Move.anchoredPosition = lastSafePosition;
        }

        // Converts the handle to texture pixels from the rect's bottom-left, then to magnifier
        // units, negated so the image shifts opposite the handle. For rect 600x400, texture 1200
        // wide, magnifier 1800 wide and handle (-300,200): (0,400) times 2 is (0,800), times 1.5
        // and negated gives (0,-1200).
        float ds = OriginalImage.texture.width / bounds.size.x;
        Vector2 bigimageMovPos = (Move.anchoredPosition + (Vector2)bounds.size * 0.5f) * ds;

        RectTransform bigimage = BigImage.GetComponent<RectTransform>();
        bigimage.anchoredPosition = -bigimageMovPos * bigimage.sizeDelta.x / OriginalImage.texture.width;

        SetAllDirty();
    }

    //两条线是否相交
    bool IntersectionPoint(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref Vector2 OutPoint)
    {
        //线段a:y = a1.y + (x - a1.x) * halfPi, 线段b:y = b2.y + (x-b2.x) * halfPj
        if (Mathf.Approximately(a1.x, a2.x))
        {
            // Both pairs are read as infinite lines, and OutPoint is written only when true is
            // returned. Here line a is vertical: if b is vertical too they are parallel; otherwise
            // x is a's x and y is read off line b.
            if (Mathf.Approximately(b1.x, b2.x))
            {
                return false;
            }
            else
            {
                OutPoint.x = a1.x;
                OutPoint.y = (OutPoint.x - b1.x) * (b2.y - b1.y) / (b2.x - b1.x) + b1.y;
                return true;
            }
        }
        else
        {
            if (Mathf.Approximately(b1.x, b2.x))
            {
                if (Mathf.Approximately(a1.x, a2.x))
                {
                    return false;
                }
                else
                {
                    // Line b vertical and a not: x is b's x and y comes from line a.
                    OutPoint.x = b1.x;
                    OutPoint.y = (OutPoint.x - a1.x) * (a2.y - a1.y) / (a2.x - a1.x) + a1.y;
                    return true;
                }

            }
        }
        // Neither line vertical: halfPi and halfPj are the slopes, and equal slopes mean parallel
        // lines with no point.
        float halfPi = (a1.y - a2.y) / (a1.x - a2.x);
        float halfPj = (b1.y - b2.y) / (b1.x - b2.x);
        if (Mathf.Approximately(halfPi, halfPj))
        {
            return false;
        }
        // Solves a1.y + halfPi(x - a1.x) = b1.y + halfPj(x - b1.x); slopes 1 and -1 through (0,0)
        // and (0,2) give x = 1, y = 1.
        OutPoint.x = (halfPi * a1.x - halfPj * b1.x + b1.y - a1.y) / (halfPi - halfPj);
        OutPoint.y = a1.y + (OutPoint.x - a1.x) * halfPi;
        return true;
    }

    /// <summary>
    /// 计算拖拽结点的位置，移动结点不能与两边重合。
    /// </summary>
    /// <param name="currentMousePosition">Current mouse position.</param>
    /// <param name="lastSafePosition">Last safe position.</param>
    /// <param name="focusHandle">Focus handle.</param>
    /// <param name="allHandles">All handles.</param>
    Vector2 CaculateHandleSafePosition(Vector2 currentMousePosition, Vector2 lastSafePosition, RectTransform focusHandle, RectTransform[] allHandles)
    {
        float ConstMoveDis = 10f;//约束距离，距离直线10
        Vector2 bTargetPos;
        bTargetPos.x = currentMousePosition.x;
        bTargetPos.y = currentMousePosition.y;

        Vector2 currentFrameSafePosition;
        currentFrameSafePosition.x = lastSafePosition.x;
        currentFrameSafePosition.y = lastSafePosition.y;

        // Step wanted this frame; it is trimmed below until it no longer comes too close to any
        // line.
        Vector2 moveDistance = bTargetPos - currentFrameSafePosition;  //每一帧移动的距离

        List<Vector2> lineEndPoints = new List<Vector2>(); //可能形成直线的端点

        // Each pair of the other handles defines a line the focus handle must stay ConstMoveDis
        // away from.
        for (int i = 0; i < allHandles.Length; i++)
        {
            if (allHandles[i] != focusHandle)
            {
                lineEndPoints.Add(allHandles[i].anchoredPosition);
            }
        }

        List<Vector2> allLineParam = new List<Vector2>(); //直线方程参数
        int totalNum = 0; //三个点能形成的直线个数
        // Line k is stored as the two points allLineParam[2k] and [2k+1]; three other handles give
        // three lines.
        for (int i = 0; i < lineEndPoints.Count - 1; i++)
        {
            for (int j = i + 1; j < lineEndPoints.Count; j++)
            {
                totalNum++;
                allLineParam.Add(new Vector2((lineEndPoints[i].x), (lineEndPoints[i].y)));
                allLineParam.Add(new Vector2((lineEndPoints[j].x), (lineEndPoints[j].y)));
            }
        }

        int GetFindLoopMax = 10;//最多寻找10次，可以理解成拖拽到这个位置后，弹回来的次数
        int minLineIndex = -1;
        bool safe = true;
        float OverLengthDistance = float.PositiveInfinity;
        float CaculateOverLengthDistance = 0f;
        Vector2 OverLengthDirection = Vector2.zero;
        Vector2 calOutPosition = lastSafePosition;
        while (GetFindLoopMax > 0)
        {
            //prepare
            GetFindLoopMax--;
            minLineIndex = -1;
            safe = true;

            //Caculate All Overlength Distance And Direction
            for (int i = 0; i < totalNum; i++)
            {
                Vector2 OutDirection;
                float Distance = GetPointDistanceToLine(currentFrameSafePosition, allLineParam[i * 2], allLineParam[i * 2 + 1], out OutDirection);
                
                // dis is the step's projection on the direction returned with the distance; the
                // step is unsafe when it exceeds the distance left after ConstMoveDis by more than
                // 0.01.
                float dis = Vector2.Dot(OutDirection, moveDistance);
                if(dis - (Distance - ConstMoveDis) > 0.01f)
                {
                    safe = false;
                    // Keeps the line with the largest dis/Distance ratio; the stored ratio starts
                    // as 0 over infinity, which is 0.
                    if(dis / Distance > (CaculateOverLengthDistance / OverLengthDistance))
                    {
                        CaculateOverLengthDistance = dis;
                        OverLengthDistance = Distance;
                        OverLengthDirection = OutDirection;
                        minLineIndex = i;
                    }

                }

            }
 
            if (safe)
            {
                currentFrameSafePosition = moveDistance + currentFrameSafePosition;
                calOutPosition.x = currentFrameSafePosition.x;
                calOutPosition.y = currentFrameSafePosition.y;
                break;
            }
            else
            {
                Debug.Log("not safe before:" + moveDistance + ",Direction: "+ OverLengthDirection + ",Distance: " + OverLengthDistance + ",First: "+ minLineIndex);
                //移动到最近直线的安全距离
                moveDistance = moveDistance - OverLengthDirection * Vector2.Dot(OverLengthDirection, moveDistance) + OverLengthDirection * (OverLengthDistance - ConstMoveDis);
            }
        }

        // If ten rounds pass without a safe step, lastSafePosition comes back unchanged.
        return calOutPosition;
    }

    bool transform_polygon_is_convex(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
        float ax = a.x, bx = b.x, cx = c.x, dx = d.x;
        float ay = a.y, by = b.y, cy = c.y, dy = d.y;
        float ABD = (bx - ax) * (dy - ay) - (dx - ax) * (by - ay);// 第一个三角形两边向量的方向
        float ADC = (dx - ax) * (cy - ay) - (cx - ax) * (dy - ay);// 第二个三角形的两边向量方向
        float BDC = (dx - bx) * (cy - by) - (cx - bx) * (dy - by);//第三个三角形的两边向量方向
        float BCA = (cx - bx) * (ay - by) - (ax - bx) * (cy - by);//第四个三角形的向量方向

        // ABD*ADC > 0 puts b and c on opposite sides of line a-d, and BDC*BCA > 0 puts a and d on
        // opposite sides of line b-c, so segments a-d and b-c cross; as diagonals they cross only
        // for a strictly convex shape. Collinear points give 0 and false.
        return ABD * ADC > 0 && BDC * BCA > 0;
    }

    public void TransformImage()
    {
        // Warps only when a handle has left the rect corners; otherwise only the optional resize
        // runs.
        if(NeedMove())
        {
            Debug.Log("ok");
            Texture2D input = OriginalImage.texture as Texture2D;
            // Same size and format without mipmaps; the warp result is written here, so the shown
            // texture keeps its pixels.
            Texture2D arTex = new Texture2D(input.width, input.height, input.format, false);

            arTex.SetPixels32(input.GetPixels32());

            Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
            Vector2 p = bounds.size;

            // The width-based scale is applied to both axes; for a 600x400 rect and a 1200-wide
            // texture, RightTop (300,200) maps to (1200,800) and LeftBottom to (0,0).
            float ds = input.width / p.x;

            Vector2 cod = (Move3.anchoredPosition + (Vector2)bounds.size * 0.5f) * ds;
            Vector2 rod = (Move2.anchoredPosition + (Vector2)bounds.size * 0.5f) * ds;
            Vector2 clt = (Move0.anchoredPosition + (Vector2)bounds.size * 0.5f) * ds;
            Vector2 ort = (Move1.anchoredPosition + (Vector2)bounds.size * 0.5f) * ds;

            Mat src = new Mat(arTex);

            // Source corners span the full image, from (0,0) to (cols-1, row-1).
            Point src_lt = new Point(0,0);
            Point src_rt = new Point(src.cols - 1, 0);
            Point src_ld = new Point(0, src.row - 1);
            Point src_rd = new Point(src.cols - 1, src.row - 1);
            
            Point dst_lt = new Point(Mathf.FloorToInt(clt.x), Mathf.FloorToInt(clt.y));
            Point dst_rt = new Point(Mathf.FloorToInt(ort.x), Mathf.FloorToInt(ort.y));
            Point dst_ld = new Point(Mathf.FloorToInt(cod.x), Mathf.FloorToInt(cod.y));
            Point dst_rd = new Point(Mathf.FloorToInt(rod.x), Mathf.FloorToInt(rod.y));

            // Destination points go bottom pair first, then top pair, unlike the source order;
            // changing either order changes the warp.
            Matrix3x3 K = PerspectiveTransform.TransformMatrix(src_lt,src_rt, src_ld,src_rd, dst_ld,dst_rd, dst_lt,dst_rt);

            Mat dst = PerspectiveTransform.Transform(src,K);

            // dst.data must hold one color per pixel of arTex; Apply uploads the pixels before
            // display.
            arTex.SetPixels32(dst.data);
            arTex.Apply();

            if(TransWidth.text != string.Empty && TransHeight.text != string.Empty)
            {
                Debug.Log(arTex.width + ":" + arTex.height);
                // IsReset true shows the result without replacing OriginalTexture, so ResetImage
                // still returns to the earlier image.
                SetOriginalImage(ImageTool.ZoomTextureByTexture(arTex, int.Parse(TransWidth.text), int.Parse(TransHeight.text), false, false),true);
            }
            else
            {
                SetOriginalImage(arTex,true);
            }
        }
        else
        {
            // With unmoved handles, the shown texture is resized only when both size fields hold
            // text; otherwise nothing changes.
            if (TransWidth.text != string.Empty && TransHeight.text != string.Empty)
            {
                Texture2D input = OriginalImage.texture as Texture2D;
                SetOriginalImage(ImageTool.ZoomTextureByTexture(input, int.Parse(TransWidth.text), int.Parse(TransHeight.text), false, false), true);
            }
        }
        
    }

    private bool NeedMove()
    {
        Bounds bounds = new Bounds(rt.rect.center, rt.rect.size);
        Vector2 p = bounds.size;

        // A handle counts if it equals any rect corner, so SourcePosition's order does not matter;
        // Unity's Vector2 equality allows a tiny tolerance.
        Vector2[] CurrentPosition = new Vector2[] { Move0.anchoredPosition, Move1.anchoredPosition, Move2.anchoredPosition, Move3.anchoredPosition };
        Vector2[] SourcePosition = new Vector2[] { new Vector2(-p.x / 2, p.y / 2), new Vector2(-p.x / 2, -p.y / 2), new Vector2(p.x / 2, p.y / 2), new Vector2(p.x / 2, -p.y / 2) };
        int SamePosition = 0;

        for (int i = 0; i < CurrentPosition.Length; i++)
        {
            for (int j = 0; j < SourcePosition.Length; j++)
            {
                if (CurrentPosition[i] == SourcePosition[j])
                {
                    SamePosition++;
                    break;
                }
            }
        }

        // False only when all four handles sit on corners, as right after SetAdjustPoint; one
        // handle moved off gives 3 and true.
        if (SamePosition == 4)
        {
            return false;
        }
        return true;
    }
}
