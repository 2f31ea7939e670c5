/*
 * Lets the user place a rectangular area on surfaces of the "House" layer, then move or resize it
 * with the mouse or a single touch. Awake sizes the root BoxCollider, puts the object on layer
 * "Pinhua" with tag "area", and builds eight handle children around the rectangle. Update runs a
 * press, drag and release cycle. A press on the body sets IsMove, and a press on a handle stores
 * that handle in MoveGO. Dragging then either slides the area over hit surfaces or resizes it and
 * shifts its centre, and release re-enables colliders and clears both. Subclasses supply the mesh,
 * the mode names and XML save and restore through the abstract members.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Awake and the Layer setter call GetComponent&lt;BoxCollider&gt;() without a null check, so this
/// attribute is what makes sure a BoxCollider is present.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public abstract class AreaBase : MonoBehaviour
{
    //属性-共有
    public Vector2 MinSize;
    /// <summary>
    /// Backing fields for Width and Height; Awake and CreatAdjustGO use these 1.2 by 1.2 starting
    /// values before any drag changes them.
    /// </summary>
    private float _width = 1.2f;
    private float _height = 1.2f;
    /// <summary>
    /// Upper limit for Width (x) and Height (y) during handle drags; a drag past it snaps the size
    /// to exactly 15.
    /// </summary>
    private Vector2 MaxSize = new Vector2(15f, 15f);
    /// <summary>
    /// Vertical step per Layer. NonSerialized keeps it at 0.0001 instead of a value stored with the
    /// scene. Example: Layer 3 puts children and the collider centre at local y 0.0003.
    /// </summary>
    [System.NonSerialized]
    public float LayerValue = 0.0001f;
    /// <summary>
    /// Thickness of the edge handles and side of the corner handles. Handles sit outside the
    /// rectangle, their centres half of this beyond each edge.
    /// </summary>
    private float AdjustWidth = 0.1f;
    //属性-共有-表面模式
    public List<string> ModeNames = new List<string>();

    //路径插画优化添加
    private Ray ray;
    /// <summary>
    /// Shared by every raycast in Update, so each cast overwrites the previous result before it is
    /// read.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// True only between a press on this area's body and the next mouse release; while set,
    /// dragging moves the whole area.
    /// </summary>
    private bool IsMove;
    private int m_layer;
    /// <summary>
    /// Invoked after each resize step with Width and Height multiplied by 1000 and floored. It is
    /// not invoked when the area is only moved.
    /// </summary>
    public UnityAction<Vector2Int> ChangeSize;


    /// <summary>
    /// Assigning a different value redraws through DrawMesh and then repositions the handles;
    /// assigning the current value does nothing. UpdateAdjustPosition finds the handles by name, so
    /// Width must not change before Awake has created them.
    /// </summary>
    public float Width
    {
        get
        {
            return _width;
        }
        set
        {
            if (_width != value)
            {
                _width = value;
                DrawMesh();
                UpdateAdjustPosition();
            }
        }
    }
    /// <summary>
    /// Same rules as Width: only a changed value triggers DrawMesh and UpdateAdjustPosition, which
    /// needs the handles from CreatAdjustGO to exist already.
    /// </summary>
    public float Height
    {
        get
        {
            return _height;
        }
        set
        {
            if (_height != value)
            {
                _height = value;
                DrawMesh();
                UpdateAdjustPosition();
            }
        }
    }
    /// <summary>
    /// A changed layer renames matching children and raises every child, including the handles, and
    /// the collider centre to Layer * LayerValue. It then calls SetModeNames so subclasses can
    /// react to the new layer.
    /// </summary>
    public int Layer
    {
        get
        {
            return m_layer;
        }
        set
        {
            if (m_layer != value)
            {
                m_layer = value;
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform cTransform = transform.GetChild(i);
                    // Checks run in the order R0, R1, R2, Center and the first match wins. The
                    // prefix is kept and the layer number appended, so with Layer 2 a child whose
                    // name contains "R0" becomes "R02".
                    if (cTransform.name.Contains("R0"))
                    {
                        cTransform.name = "R0" + Layer.ToString();
                    }
                    else if (cTransform.name.Contains("R1"))
                    {
                        cTransform.name = "R1" + Layer.ToString();
                    }
                    else if (cTransform.name.Contains("R2"))
                    {
                        cTransform.name = "R2" + Layer.ToString();
                    }
                    else if (cTransform.name.Contains("Center"))
                    {
                        cTransform.name = "Center" + Layer.ToString();
                    }

                    // Handle heights elsewhere use a literal 0.0001, which matches this
                    // LayerValue-based height only while LayerValue keeps its default.
                    cTransform.localPosition = new Vector3(cTransform.localPosition.x, m_layer * LayerValue, cTransform.localPosition.z);
                }
                BoxCollider col = GetComponent<BoxCollider>();
                col.center = new Vector3(col.center.x, m_layer * LayerValue, col.center.z);
                SetModeNames();
            }
        }
    }
    /// <summary>
    /// Order matters. The collider is set up first, then the layer and tag that Update's raycast
    /// and tag test depend on, then the mode names, and last the handles that the Width and Height
    /// setters later look up.
    /// </summary>
    private void Awake()
    {
        // Zero thickness in y gives a flat box lying in the local x-z plane, matching the
        // rectangle the handles outline.
        GetComponent<BoxCollider>().size = new Vector3(Width, 0, Height);
        BoxCollider col = GetComponent<BoxCollider>();
        col.center = new Vector3(col.center.x, m_layer * LayerValue, col.center.z);
        // Update's first raycast only sees layer "Pinhua", and a press counts as a hit on the body
        // only if the collider is tagged "area".
        gameObject.layer = LayerMask.NameToLayer("Pinhua");
        gameObject.tag = "area";
        SetModeNames();
        //生成Adjust
        CreatAdjustGO();
    }
    /// <summary>
    /// 生成调整大小的物体
    /// </summary>
    private void CreatAdjustGO()
    {
        // Each handle is an empty child on layer "Pinhua" tagged "areaadjust", which is how Update
        // tells handle presses from body presses. Its name is what the resize switch and
        // UpdateAdjustPosition key on.
        GameObject go = new GameObject("TopLeft");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        // With Width = Height = 1.2 and AdjustWidth = 0.1 this corner sits at local (-0.65, y,
        // 0.65), just outside the 0.6 half-size on both axes.
        go.transform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);
        go.transform.localScale = new Vector3(AdjustWidth, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();

        go = new GameObject("TopMiddle");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(0, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);
        // Top and bottom strips stretch over the full Width in x; the Left and Right strips below
        // stretch over Height in z instead.
        go.transform.localScale = new Vector3(Width, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();

        go = new GameObject("TopRight");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);
        go.transform.localScale = new Vector3(AdjustWidth, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();

        go = new GameObject("Left");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, 0);
        go.transform.localScale = new Vector3(AdjustWidth, 1, Height);
        go.AddComponent<AreaCollider>();

        go = new GameObject("Right");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, 0);
        go.transform.localScale = new Vector3(AdjustWidth, 1, Height);
        go.AddComponent<AreaCollider>();

        go = new GameObject("BottomLeft");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);
        go.transform.localScale = new Vector3(AdjustWidth, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();

        go = new GameObject("BottomMiddle");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(0, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);
        go.transform.localScale = new Vector3(Width, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();

        go = new GameObject("BottomRight");
        go.layer = LayerMask.NameToLayer("Pinhua");
        go.tag = "areaadjust";
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);
        go.transform.localScale = new Vector3(AdjustWidth, 1, AdjustWidth);
        go.AddComponent<AreaCollider>();
    }
    /// <summary>
    /// Recomputes handle placement with the same formulas as CreatAdjustGO. Corners only move,
    /// strips also rescale to the new Width or Height, and the root collider is resized. Renaming a
    /// handle makes its Find return null here.
    /// </summary>
    private void UpdateAdjustPosition()
    {
        Transform CinTransform = transform.Find("TopLeft");
        CinTransform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);

        CinTransform = transform.Find("TopMiddle");
        CinTransform.localPosition = new Vector3(0, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);
        CinTransform.localScale = new Vector3(Width, 1, AdjustWidth);

        CinTransform = transform.Find("TopRight");
        CinTransform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, (Height + AdjustWidth) * 0.5f);

        CinTransform = transform.Find("Left");
        CinTransform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, 0);
        CinTransform.localScale = new Vector3(AdjustWidth, 1, Height);

        CinTransform = transform.Find("Right");
        CinTransform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, 0);
        CinTransform.localScale = new Vector3(AdjustWidth, 1, Height);

        CinTransform = transform.Find("BottomLeft");
        CinTransform.localPosition = new Vector3(-(Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);

        CinTransform = transform.Find("BottomMiddle");
        CinTransform.localPosition = new Vector3(0, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);
        CinTransform.localScale = new Vector3(Width, 1, AdjustWidth);

        CinTransform = transform.Find("BottomRight");
        CinTransform.localPosition = new Vector3((Width + AdjustWidth) * 0.5f, m_layer * 0.0001f, -(Height + AdjustWidth) * 0.5f);

        GetComponent<BoxCollider>().size = new Vector3(Width, 0, Height);
    }

    //平铺和路径的插画 改位置 大小部分功能
    private Vector3 OldHitPoint;
    private Vector3 OldhitNormal;
    private float Angle = 0;

    /// <summary>
    /// A press decides what the gesture acts on, holding moves the area or resizes it, and release
    /// restores colliders and ends the gesture. Only one of IsMove and MoveGO is set by a press.
    /// </summary>
    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {//点击整体
            // Presses and drags over UI are ignored, so a gesture never starts or advances under a
            // UI element.
            if (IPointerOverUI.Instance.IsPointerOverUIObject()) //检测新版ugui是否击中UI  有效防止点击穿透
            {
                return;
            }

            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Pinhua")))
            {
                // Both move and resize are gated by this outside flag; when it is off a press
                // selects nothing, but OldHitPoint below is still recorded.
                if (TextureController.UserTexture.IsMove)
                {
                    // Ownership is decided by GameObject name, so only an area whose name matches
                    // the hit collider's name, or its parent's name for a handle, takes the
                    // gesture.
                    if (hit.collider.tag == "area" && hit.collider.name == gameObject.name)
                    {
                        //关闭自身Collider
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            // Only children tagged "area" are disabled; the handles ("areaadjust")
                            // and the root's own BoxCollider keep their colliders. Release
                            // re-enables the same set.
                            if (transform.GetChild(i).gameObject.tag == "area")
                            {
                                transform.GetChild(i).GetComponent<Collider>().enabled = false;
                            }
                        }
                        //将所有的管理关闭
                        UIController.UIObject.QuanjingBtn.isOn = false;
                        // From now on, held frames move the whole area instead of resizing it.
                        IsMove = true;

                    }
                    else if (hit.collider.tag == "areaadjust" && hit.collider.transform.parent.name == gameObject.name)
                    {
                        //调整大小
                        MoveGO = hit.collider.gameObject;
                        //移动不用关闭Collider,仅关闭该挂载本脚本的gameObject的Collider
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            // Same collider handling as a body press; MoveGO, set above, routes
                            // held frames into the resize branch.
                            if (transform.GetChild(i).gameObject.tag == "area")
                            {
                                transform.GetChild(i).GetComponent<Collider>().enabled = false;
                            }
                        }
                    }
                }
            }

            // Records the surface point under the pointer at press time, the start for the first
            // frame's drag delta.
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                OldHitPoint = hit.point;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // A drag that passes over UI pauses for that frame without ending the gesture or
            // updating OldHitPoint.
            if (IPointerOverUI.Instance.IsPointerOverUIObject()) //检测新版ugui是否击中UI  有效防止点击穿透
            {
                return;
            }
            if (IsMove)
            {
                // On mobile, a second finger suspends the move, so multi-touch input does not drag
                // the area.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (Input.touchCount > 1)
                    {
                        return;
                    }
                }
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
                {
                    // Only walls, floors and "beijingqiang" surfaces accept the area; other
                    // House-layer hits leave it where it is.
                    if (hit.collider.tag == "wall"
                        || hit.collider.tag == "floor"
                        || hit.collider.tag == "beijingqiang")
                    {

                        // A different normal means the pointer reached another face, so the area
                        // is snapped and reoriented instead of translated.
                        if (OldhitNormal != hit.normal)
                        {
                            transform.position = hit.point;
                            transform.up = hit.normal;
                            // After transform.up matches the normal, the extra yaw from GetAngle
                            // plus Angle turns the rectangle about its own up axis.
                            transform.rotation = transform.rotation * Quaternion.AngleAxis(GetAngle(hit.normal) + this.Angle, Vector3.up);
                            OldhitNormal = hit.normal;
                            // The 0.001 lift along the normal is applied only when snapping to a
                            // new face; plain translation keeps the existing offset.
                            transform.position += hit.normal * 0.001f;
                        }
                        else
                        {
                            // Same face: the area follows the pointer by the world-space
                            // difference since the last frame, so the grab offset is kept.
                            transform.Translate(hit.point - OldHitPoint, Space.World);
                        }
                        OldHitPoint = hit.point;
                    }
                }
            }
            else if (MoveGO != null)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
                {
                    if (hit.collider.tag == "wall"
                        || hit.collider.tag == "floor"
                        || hit.collider.tag == "beijingqiang")
                    {
                        // The transform's own position in its local space is always the origin, so
                        // newcurrent is (0,0,0) and terms using it drop out.
                        var newcurrent = transform.InverseTransformPoint(transform.position);
                        var newHitPoint = transform.InverseTransformPoint(hit.point);
                        var newOld = transform.InverseTransformPoint(OldHitPoint);

                        Vector3 v = Vector3.zero;//位置
                        float w = 0, h = 0;//新大小
                        float sw = 0, sh = 0;//相对大小的差值  xiangduiwidth ...
                        float xdw = 0, xdh = 0;//中间变量

                        // sw and sh are the growth of Width and Height, signed so that dragging
                        // the handle outward is positive. w and h are the matching full shift of
                        // the dragged edge in local x and z; the centre later moves half of it.
                        // Example with the Right handle: Width 2 and a drag from local x 1.05 to
                        // 1.45 give sw = 0.4 and w = 0.4. Width becomes 2.4 and the centre moves
                        // 0.2, so the left edge stays at -1.
                        switch (MoveGO.name)
                        {
                            case "TopLeft":
                                sw = newOld.x - newHitPoint.x;
                                // Since newcurrent.z is 0, this is newHitPoint.z - newOld.z, the
                                // same upward growth the TopRight case uses.
                                sh = (newHitPoint.z - newcurrent.z) - newOld.z - newcurrent.z;
                                xdw = Width + sw;
                                // Clamp pattern used by every case. Past the maximum, w is only
                                // the remaining room, Width is set directly and sw is zeroed so
                                // the later Width += sw adds nothing. Example with the Right
                                // handle: Width 14.8 and a 0.5 drag give w = 0.2, Width 15 and a
                                // centre shift of 0.1.
                                if (xdw > MaxSize.x)
                                {
                                    w = -(MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    // Within limits the edge follows the pointer exactly, and its
                                    // local x change becomes the shift.
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    // Below the minimum on the left edge, w = Width - MinSize.x is
                                    // positive: the left edge moves right by the lost width while
                                    // the right edge stays put.
                                    w = (Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }

                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    h = (MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = -(Height - MinSize.y);
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                break;
                            case "TopRight":
                                // Right-side and top-side handles grow when dragged towards +x or
                                // +z, so their growth is newHit minus newOld. Left and bottom
                                // handles use the reverse.
                                sw = newHitPoint.x - newOld.x;
                                sh = newHitPoint.z - newOld.z;
                                xdw = Width + sw;
                                if (xdw > MaxSize.x)
                                {
                                    // Right-side clamps keep the sign of the growth: room to the
                                    // maximum moves the centre towards +x, and shrinking to the
                                    // minimum moves it towards -x.
                                    w = (MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    w = -(Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }

                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    h = (MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = -(Height - MinSize.y);
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                break;
                            case "BottomLeft":
                                sw = newOld.x - newHitPoint.x;
                                sh = newOld.z - newHitPoint.z;
                                xdw = Width + sw;
                                if (xdw > MaxSize.x)
                                {
                                    w = -(MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    w = (Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }

                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    // For bottom handles the shift to the maximum is negative
                                    // because the bottom edge extends towards -z. Shrinking to the
                                    // minimum moves the edge towards +z.
                                    h = -(MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = (Height - MinSize.y);
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                break;
                            case "BottomRight":
                                sw = newHitPoint.x - newOld.x;
                                sh = newOld.z - newHitPoint.z;
                                xdw = Width + sw;
                                if (xdw > MaxSize.x)
                                {
                                    w = (MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    w = -(Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }

                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    h = -(MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = (Height - MinSize.y);
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                break;
                            case "TopMiddle":
                                // Middle handles change only one dimension; the other's growth and
                                // shift are forced to zero below.
                                sh = newHitPoint.z - newOld.z;
                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    h = (MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = -(Height - MinSize.y);
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                sw = 0;
                                w = 0;
                                break;
                            case "BottomMiddle":
                                sh = newOld.z - newHitPoint.z;
                                xdh = Height + sh;
                                if (xdh > MaxSize.y)
                                {
                                    h = -(MaxSize.y - Height);
                                    Height = MaxSize.y;
                                    sh = 0;
                                }
                                else if (xdh <= MaxSize.y && xdh >= MinSize.y)
                                {
                                    h = (newHitPoint.z - newOld.z); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    h = Height - MinSize.y;
                                    Height = MinSize.y;
                                    sh = 0;
                                }
                                Debug.Log(sh);
                                sw = 0;
                                w = 0;
                                break;
                            case "Left":
                                // The Left strip resizes only Width, with the same sign rules as
                                // the left corners.
                                sw = newOld.x - newHitPoint.x;
                                xdw = Width + sw;
                                if (xdw > MaxSize.x)
                                {
                                    w = -(MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    w = (Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }
                                sh = 0;
                                h = 0;
                                break;
                            case "Right":
                                sw = newHitPoint.x - newOld.x;
                                xdw = Width + sw;
                                if (xdw > MaxSize.x)
                                {
                                    w = (MaxSize.x - Width);
                                    Width = MaxSize.x;
                                    sw = 0;
                                }
                                else if (xdw <= MaxSize.x && xdw >= MinSize.x)
                                {
                                    w = (newHitPoint.x - newOld.x); // newcurrent 坐标系中心点；
                                }
                                else
                                {
                                    w = -(Width - MinSize.x);
                                    Width = MinSize.x;
                                    sw = 0;
                                }
                                sh = 0;
                                h = 0;
                                break;
                            // A MoveGO with any other name leaves every delta at zero, so size and
                            // position stay as they are, though ChangeSize still fires.
                            default:
                                break;
                        }
                        Debug.Log(MoveGO.name + " :" + sw + ":" + sh + "  " + v);
                        // Clamped cases have already assigned Width or Height, and the zeroed sw
                        // or sh makes these assignments no-ops. Unclamped cases apply the growth
                        // here, which runs DrawMesh and moves the handles.
                        Width += sw;
                        Height += sh;
                        if (ChangeSize != null)
                        {
                            // Example: Width 1.5 and Height 2.25 are reported as (1500, 2250).
                            ChangeSize(new Vector2Int(Mathf.FloorToInt(Width * 1000), Mathf.FloorToInt(Height * 1000))); //尺寸计算
                        }
                        v = new Vector3(w, 0, h);//往各方向移动
                        // Moving the centre by half of the edge shift keeps the opposite edge
                        // fixed while the dragged edge takes the full shift.
                        transform.Translate(v * 0.5f, Space.Self);
                        // The next frame measures from the handle's world position after this
                        // resize, not from the raw hit, which keeps the edge under the pointer
                        // without accumulating drift.
                        OldHitPoint = MoveGO.transform.position;
                    }
                }
            }
        }

        // Checked separately from the press and hold branches, so every release ends the gesture
        // whatever happened on earlier frames.
        if (Input.GetMouseButtonUp(0))
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.tag == "area")
                {
                    transform.GetChild(i).GetComponent<Collider>().enabled = true;
                }
            }
            MoveGO = null;
            IsMove = false;
        }
    }
    /// <summary>
    /// Returns the extra yaw, in degrees, applied about local up after up has been aligned to
    /// normal n. Horizontal normals with both x and z nonzero in three of the four quadrants get a
    /// signed angle to forward. Tilted normals lying in an axis plane get 0. Otherwise the unsigned
    /// angle to forward is returned, unless it is a multiple of 90.
    /// </summary>
    private float GetAngle(Vector3 n)
    {
        if (n.x < 0 && n.z < 0 && n.y == 0)
        {
            // Example: n = (-0.707, 0, -0.707) gives the angle between forward and (0.707, 0,
            // 0.707), which is 45.
            return Vector3.Angle(Vector3.forward, -n);
        }
        else if (n.x > 0 && n.z < 0 && n.y == 0)
        {
            return -Vector3.Angle(Vector3.forward, -n);
        }
        else if (n.x < 0 && n.z > 0 && n.y == 0)
        {
            return -Vector3.Angle(Vector3.forward, n);
        }
        else if (n.y != 0 && n.x == 0 || n.y != 0 && n.z == 0)
        {
            return 0;
        }
        float r = Vector3.Angle(Vector3.forward, n);
        // Example: a wall facing (1,0,0) gives 90 and (0,0,-1) gives 180, so both return 0. An x >
        // 0, z > 0 normal returns its plain angle to forward.
        if (r == 90 || r == 180 || r == 270 || r == 360)
        {
            return 0;
        }
        return r;
    }
    /// <summary>
    /// Places the area from an external raycast using the same face-change rule as the drag branch.
    /// Unlike the drag branch, it adds the 0.001 lift on every call.
    /// </summary>
    public void SetUp(RaycastHit hit)
    {
        if (OldhitNormal != hit.normal)
        {
            transform.position = hit.point;
            transform.up = hit.normal;
            transform.rotation = transform.rotation * Quaternion.AngleAxis(GetAngle(hit.normal) + this.Angle, Vector3.up);
            OldhitNormal = hit.normal;
        }
        else
        {
            // Same face: shifts by the difference between this hit and the last recorded one, then
            // records this hit as the new reference.
            transform.position = transform.position + (hit.point - OldHitPoint);
        }
        transform.position += hit.normal * 0.001f;//防止与模型表面衔接不好;
        OldHitPoint = hit.point;
    }

    /// <summary>
    /// The handle being dragged, set by a handle press and cleared on release; non-null routes held
    /// frames into the resize branch.
    /// </summary>
    private GameObject MoveGO = null;

    /// <summary>
    /// Subclass hooks. SetModeNames runs in Awake and after each Layer change, DrawMesh after each
    /// Width or Height change. GetXMLString and the Reduction coroutine handle saving to and
    /// restoring from XML against a file path.
    /// </summary>
    public abstract void SetModeNames();
    public abstract void DrawMesh();
    public abstract string GetXMLString(string filepath);
    public abstract IEnumerator Reduction(XmlNode node, string filepath);

    /// <summary>
    /// Toggles every Collider on this object and its active children, handles and the root
    /// BoxCollider included.
    /// </summary>
    public void SetCollider(bool enable)
    {
        Collider[] cols = GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = enable;
        }
    }
}
