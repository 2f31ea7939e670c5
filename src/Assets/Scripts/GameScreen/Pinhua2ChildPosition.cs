/*
 * Builds a flat rectangular panel out of child quads: a center piece scaled to w by h, four square
 * corner pieces of side BodaxianWidth, and each edge split into three strips. Initialize finds the
 * children by name and sets up their shaders. It then assigns the four textures through SetTexture
 * and runs CalculationOfposition, which sets each child's scale, position and texture tiling from
 * w, h, BodaxianWidth and the texture sizes. Update re-runs that work whenever the fields no
 * longer match what the children show, so changing w, h, Angle, BodaxianWidth or a texture field
 * at run time reshapes the panel.
 */
using UnityEngine;

/// <summary>
/// Every child named in Initialize must exist and carry a MeshRenderer; a missing one leaves its
/// field null and the first member access on it throws.
/// </summary>
public class Pinhua2ChildPosition : MonoBehaviour
{
    #region public变量

    /// <summary>
    /// Corner pieces; each gets the Zhuanjiao texture and is placed diagonally just outside one
    /// corner of centen.
    /// </summary>
    public Transform leftup;
    public Transform rightup;
    public Transform leftbottom;
    public Transform rightbottom;
    /// <summary>
    /// Center piece; its X and Z scale are w and h, and every other child is positioned from its
    /// scale.
    /// </summary>
    public Transform centen;
    /// <summary>
    /// Top and bottom edge strips: the middle ones get Bodaxian2, the end ones Bodaxian.
    /// </summary>
    public Transform centenupleft;
    public Transform centenupcenten;
    public Transform centenupright;
    public Transform centenbottomleft;
    public Transform centenbottomcenten;
    public Transform centenbottomright;
    /// <summary>
    /// Left and right edge strips, laid out like the top and bottom ones but along Z.
    /// </summary>
    public Transform centenleftup;
    public Transform centenleftcenten;
    public Transform centenleftbottom;
    public Transform centenrightup;
    public Transform centenrightcenten;
    public Transform centenrightbottom;
    /// <summary>
    /// Only looked up so Initialize can destroy that child.
    /// </summary>
    public Transform centenzf;
    public static LayerMask huapianLayer;
    /// <summary>
    /// 长
    /// </summary>
    public float w;
    /// <summary>
    /// 宽
    /// </summary>
    public float h;
    /// <summary>
    /// Corner texture; its pixel size sets corner tiling when IsDaZhuanCut is true.
    /// </summary>
    public Texture2D Zhuanjiao;
    /// <summary>
    /// End-strip texture, forced to Repeat wrap; its height sets the edge tiling across the strip
    /// when IsDaZhuanCut is true.
    /// </summary>
    public Texture2D Bodaxian;
    /// <summary>
    /// Texture for the four middle edge strips.
    /// </summary>
    public Texture2D Bodaxian2;
    /// <summary>
    /// Center texture, forced to Repeat wrap; a name containing "Default" gets a fixed tiling of
    /// 1.25, otherwise tiling comes from its pixel size. Replacing it at run time makes Update do a
    /// full refresh including SetZhuanFeng.
    /// </summary>
    public Texture2D Huapian;
    /// <summary>
    /// Written to the center material's _Angle; Update compares it to that material value every
    /// frame and re-lays out on any difference.
    /// </summary>
    public float Angle;
    /// <summary>
    /// Passed with centen to ZFController.Init.SetZhuanFeng in Initialize, and reassigned from the
    /// same controller when Huapian changes.
    /// </summary>
    public ZhuanFeng ZF = new ZhuanFeng(0, 0, 0, 0, 0);
    /// <summary>
    /// Thickness of every edge strip and side length of each corner square, in local units; it also
    /// feeds the tiling when IsDaZhuanCut is true.
    /// </summary>
    public float BodaxianWidth = 0.15f;

    /// <summary>
    /// When false, corner tiling and edge tiling across the strip stay at 1; set it through
    /// SetDaZhuanCut so the layout is redone at once.
    /// </summary>
    public bool IsDaZhuanCut;
    #endregion

    #region 初始化
    /// <summary>
    /// Must be called before the panel works: until it assigns centen, Update skips everything.
    /// </summary>
    public void Initialize()
    {
        leftup = transform.Find("leftup");
        rightup = transform.Find("rightup");
        leftbottom = transform.Find("leftbottom");
        rightbottom = transform.Find("rightbottom");
        centen = transform.Find("centen");
        centenupleft = transform.Find("centenupleft");
        centenupcenten = transform.Find("centenupcenten");
        centenupright = transform.Find("centenupright");
        centenbottomleft = transform.Find("centenbottomleft");
        centenbottomcenten = transform.Find("centenbottomcenten");
        centenbottomright = transform.Find("centenbottomright");
        centenleftup = transform.Find("centenleftup");
        centenleftcenten = transform.Find("centenleftcenten");
        centenleftbottom = transform.Find("centenleftbottom");
        centenrightup = transform.Find("centenrightup");
        centenrightcenten = transform.Find("centenrightcenten");
        centenrightbottom = transform.Find("centenrightbottom");
        centenzf = transform.Find("centenzf");
        // Destroy takes effect at the end of the frame, so this child is still among those visited
        // by the shader loop below.
        if (centenzf != null)
        {
            Destroy(centenzf.gameObject);
        }
        // Y is held at 0.01 so the center stays a thin flat slab.
        centen.localScale = new Vector3(w, 0.01f, h);
        // Gives every child a shader: centen gets its dedicated one, the rest keep or reacquire
        // their current shader.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "centen")
            {
                // The _Angle and _ZhuanFeng values written in CalculationOfposition go to this
                // material, so centen must have this shader first.
                transform.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/PHZhuan");
                transform.GetChild(i).GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
            }
            else
            {
                // A material with an empty shader name falls back to Unlit/Texture; otherwise the
                // shader is looked up again by its own name and reassigned.
                if (string.IsNullOrEmpty(transform.GetChild(i).GetComponent<MeshRenderer>().material.shader.name))
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Texture");
                }
                else
                {
                    transform.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find(transform.GetChild(i).GetComponent<MeshRenderer>().material.shader.name);
                }
            }

        }
        // The center object gets ZF before textures and layout are applied.
        ZFController.Init.SetZhuanFeng(centen.gameObject, ZF);
        // Textures go on before layout; Update compares these material textures with the fields,
        // so after this its texture checks stay quiet until a field changes.
        SetTexture();
        CalculationOfposition();
    }

    /// <summary>
    /// Re-lays out right away so the new tiling mode shows without waiting for Update.
    /// </summary>
    public void SetDaZhuanCut(bool _isDaZhuanCut)
    {
        IsDaZhuanCut = _isDaZhuanCut;
        CalculationOfposition();
    }

    /// <summary>
    /// 设置位置
    /// </summary>
    private void CalculationOfposition()
    {
        // Reads only fields, texture sizes and the Huapian name, so it can run again and again;
        // Update calls it whenever a watched value drifts.
        centen.localScale = new Vector3(w, 0.01f, h);
        float x;
        float y;
        #region 转角
        // With IsDaZhuanCut true, tiling is BodaxianWidth*1000 divided by the texture size times
        // ImageTool.PinhuaScale(): for width 0.15, a 300-pixel-wide Zhuanjiao and scale 1, x =
        // 150/300 = 0.5.
        if (IsDaZhuanCut)
        {
            x = (BodaxianWidth * 1000 / Zhuanjiao.width * ImageTool.PinhuaScale());
            y = (BodaxianWidth * 1000 / Zhuanjiao.height * ImageTool.PinhuaScale());
        }
        else
        {
            x = 1;
            y = 1;
        }
        // Each corner is offset by half of (corner size + centen size) on both axes: with w = 2, h
        // = 1 and width 0.15, leftup sits at (-1.075, 0, 0.575), flush against the top-left corner
        // of centen.
        leftup.localScale = new Vector3(BodaxianWidth, leftup.localScale.y, BodaxianWidth);
        leftup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
        leftup.localPosition = new Vector3(-(leftup.localScale.x + centen.localScale.x) / 2, 0, (leftup.localScale.z + centen.localScale.z) / 2);
        rightup.localScale = new Vector3(BodaxianWidth, rightup.localScale.y, BodaxianWidth);
        rightup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
        rightup.localPosition = new Vector3((rightup.localScale.x + centen.localScale.x) / 2, 0, (rightup.localScale.z + centen.localScale.z) / 2);
        leftbottom.localScale = new Vector3(BodaxianWidth, leftbottom.localScale.y, BodaxianWidth);
        leftbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
        leftbottom.localPosition = new Vector3(-(leftbottom.localScale.x + centen.localScale.x) / 2, 0, -(leftbottom.localScale.z + centen.localScale.z) / 2);
        rightbottom.localScale = new Vector3(BodaxianWidth, rightbottom.localScale.y, BodaxianWidth);
        rightbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
        rightbottom.localPosition = new Vector3((rightbottom.localScale.x + centen.localScale.x) / 2, 0, -(rightbottom.localScale.z + centen.localScale.z) / 2);
        #endregion

        #region 花片
        centen.localPosition = new Vector3(0, 0, 0);
        // Default-named textures use fixed tiling 1.25; otherwise tiling is 1000 / pixel size *
        // PinhuaScale(), so a 500-pixel-wide image at scale 1 gives x = 2.
        if (Huapian.name.Contains("Default"))
        {
            x = 1.25f;
            y = 1.25f;
        }
        else
        {
            x = 1000f / Huapian.width * ImageTool.PinhuaScale();
            y = 1000f / Huapian.height * ImageTool.PinhuaScale();
        }
        centen.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
        centen.GetComponent<MeshRenderer>().material.SetFloat("_Angle", Angle);
        // Packs the center tiling (x, y) with the panel size (w, h) for the shader.
        centen.GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(x, y, w, h));
        #endregion

        #region 上下
        if (IsDaZhuanCut)
        {
            // Middle-strip tiling along the edge is its length divided by 0.8: for w = 1.5 the
            // strips are 0.5 long, giving 0.625; for w = 3 the middle is 1.4 long, giving 1.75.
            x = (centen.localScale.x / 3 < 0.8f ? centen.localScale.x / 3 : centen.localScale.x - 1.6f) / 0.8f;
            // Across the strip the tiling follows the same BodaxianWidth formula as the corners,
            // using Bodaxian's height.
            y = (BodaxianWidth * 1000 / Bodaxian.height * ImageTool.PinhuaScale());
        }
        else
        {
            x = (centen.localScale.x / 3 < 0.8f ? centen.localScale.x / 3 : centen.localScale.x - 1.6f) / 0.8f;
            y = 1;
        }
        // Below w = 2.4 the edge is cut into three equal strips; from 2.4 up the end strips are
        // fixed at 0.8 and the middle one takes the rest. At w = 2.4 both rules give three 0.8
        // strips, so the switch is seamless.
        if (centen.localScale.x / 3 < 0.8f)
        {
            // Strips of length w/3 centered at -w/3, 0 and +w/3 exactly cover -w/2..w/2.
            centenupleft.localScale = new Vector3(centen.localScale.x / 3, centenupleft.localScale.y, BodaxianWidth);
            centenupleft.localPosition = new Vector3(-(centen.localScale.x / 3), 0, (centenupleft.localScale.z + centen.localScale.z) / 2);
            // End strips keep tiling 1 along the edge; only the middle strip stretches its tiling
            // with its length.
            centenupleft.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenupcenten.localScale = new Vector3(centen.localScale.x / 3, centenupcenten.localScale.y, BodaxianWidth);
            centenupcenten.localPosition = new Vector3(0, 0, (centenupcenten.localScale.z + centen.localScale.z) / 2);
            centenupcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenupright.localScale = new Vector3(centen.localScale.x / 3, centenupright.localScale.y, BodaxianWidth);
            centenupright.localPosition = new Vector3(centen.localScale.x / 3, 0, (centenupright.localScale.z + centen.localScale.z) / 2);
            centenupright.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenbottomleft.localScale = new Vector3(centen.localScale.x / 3, centenbottomleft.localScale.y, BodaxianWidth);
            centenbottomleft.localPosition = new Vector3(-(centen.localScale.x / 3), 0, -(centenbottomleft.localScale.z + centen.localScale.z) / 2);
            centenbottomleft.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenbottomcenten.localScale = new Vector3(centen.localScale.x / 3, centenbottomcenten.localScale.y, BodaxianWidth);
            centenbottomcenten.localPosition = new Vector3(0, 0, -(centenbottomcenten.localScale.z + centen.localScale.z) / 2);
            centenbottomcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenbottomright.localScale = new Vector3(centen.localScale.x / 3, centenbottomright.localScale.y, BodaxianWidth);
            centenbottomright.localPosition = new Vector3(centen.localScale.x / 3, 0, -(centenbottomright.localScale.z + centen.localScale.z) / 2);
            centenbottomright.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);

        }
        else
        {
            // With w = 3 the end strips are centered at ±1.1 and cover ±0.7..±1.5, and the
            // 1.4-long middle one covers -0.7..0.7.
            centenupleft.localScale = new Vector3(0.8f, centenupleft.localScale.y, BodaxianWidth);
            centenupleft.localPosition = new Vector3(-(centen.localScale.x / 2 - 0.4f), 0, (centenupleft.localScale.z + centen.localScale.z) / 2);
            centenupleft.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenupcenten.localScale = new Vector3(centen.localScale.x - 1.6f, centenupcenten.localScale.y, BodaxianWidth);
            centenupcenten.localPosition = new Vector3(0, 0, (centenupcenten.localScale.z + centen.localScale.z) / 2);
            centenupcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenupright.localScale = new Vector3(0.8f, centenupright.localScale.y, BodaxianWidth);
            centenupright.localPosition = new Vector3(centen.localScale.x / 2 - 0.4f, 0, (centenupright.localScale.z + centen.localScale.z) / 2);
            centenupright.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenbottomleft.localScale = new Vector3(0.8f, centenbottomleft.localScale.y, BodaxianWidth);
            centenbottomleft.localPosition = new Vector3(-(centen.localScale.x / 2 - 0.4f), 0, -(centenbottomleft.localScale.z + centen.localScale.z) / 2);
            centenbottomleft.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenbottomcenten.localScale = new Vector3(centen.localScale.x - 1.6f, centenbottomcenten.localScale.y, BodaxianWidth);
            centenbottomcenten.localPosition = new Vector3(0, 0, -(centenbottomcenten.localScale.z + centen.localScale.z) / 2);
            centenbottomcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenbottomright.localScale = new Vector3(0.8f, centenbottomright.localScale.y, BodaxianWidth);
            centenbottomright.localPosition = new Vector3(centen.localScale.x / 2 - 0.4f, 0, -(centenbottomright.localScale.z + centen.localScale.z) / 2);
            centenbottomright.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
        }
        #endregion

        #region 左右
        if (IsDaZhuanCut)
        {
            // Same rule as the top and bottom edges, driven by h (centen's Z scale) instead of w.
            x = (centen.localScale.z / 3 < 0.8f ? centen.localScale.z / 3 : centen.localScale.z - 1.6f) / 0.8f;
            y = (BodaxianWidth * 1000 / Bodaxian.height * ImageTool.PinhuaScale());
        }
        else
        {
            x = (centen.localScale.z / 3 < 0.8f ? centen.localScale.z / 3 : centen.localScale.z - 1.6f) / 0.8f;
            y = 1;
        }
        if (centen.localScale.z / 3 < 0.8f)
        {
            // The strip length is written to local X, and the outward offset uses the strip's Z
            // scale (BodaxianWidth). Positions along Z are ±h/3, matching the top and bottom
            // layout with the axes swapped.
            centenleftup.localScale = new Vector3(centen.localScale.z / 3, centenleftup.localScale.y, BodaxianWidth);
            centenleftup.localPosition = new Vector3(-(centenleftup.localScale.z + centen.localScale.x) / 2, 0, centen.localScale.z / 3);
            centenleftup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenleftcenten.localScale = new Vector3(centen.localScale.z / 3, centenleftcenten.localScale.y, BodaxianWidth);
            centenleftcenten.localPosition = new Vector3(-(centenleftcenten.localScale.z + centen.localScale.x) / 2, 0, 0);
            centenleftcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenleftbottom.localScale = new Vector3(centen.localScale.z / 3, centenleftbottom.localScale.y, BodaxianWidth);
            centenleftbottom.localPosition = new Vector3(-(centenleftbottom.localScale.z + centen.localScale.x) / 2, 0, -(centen.localScale.z / 3));
            centenleftbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenrightup.localScale = new Vector3(centen.localScale.z / 3, centenrightup.localScale.y, BodaxianWidth);
            centenrightup.localPosition = new Vector3((centenrightup.localScale.z + centen.localScale.x) / 2, 0, centen.localScale.z / 3);
            centenrightup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenrightcenten.localScale = new Vector3(centen.localScale.z / 3, centenrightcenten.localScale.y, BodaxianWidth);
            centenrightcenten.localPosition = new Vector3((centenrightcenten.localScale.z + centen.localScale.x) / 2, 0, 0);
            centenrightcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenrightbottom.localScale = new Vector3(centen.localScale.z / 3, centenrightbottom.localScale.y, BodaxianWidth);
            centenrightbottom.localPosition = new Vector3((centenrightbottom.localScale.z + centen.localScale.x) / 2, 0, -(centen.localScale.z / 3));
            centenrightbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
        }
        else
        {
            // End strips are fixed at 0.8 and centered at ±(h/2 - 0.4); the middle one is h - 1.6
            // long.
            centenleftup.localScale = new Vector3(0.8f, centenleftup.localScale.y, BodaxianWidth);
            centenleftup.localPosition = new Vector3(-(centenleftup.localScale.z + centen.localScale.x) / 2, 0, centen.localScale.z / 2 - 0.4f);
            centenleftup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenleftcenten.localScale = new Vector3(centen.localScale.z - 1.6f, centenleftcenten.localScale.y, BodaxianWidth);
            centenleftcenten.localPosition = new Vector3(-(centenleftcenten.localScale.z + centen.localScale.x) / 2, 0, 0);
            centenleftcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenleftbottom.localScale = new Vector3(0.8f, centenleftbottom.localScale.y, BodaxianWidth);
            centenleftbottom.localPosition = new Vector3(-(centenleftbottom.localScale.z + centen.localScale.x) / 2, 0, -(centen.localScale.z / 2 - 0.4f));
            centenleftbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenrightup.localScale = new Vector3(0.8f, centenrightup.localScale.y, BodaxianWidth);
            centenrightup.localPosition = new Vector3((centenrightup.localScale.z + centen.localScale.x) / 2, 0, centen.localScale.z / 2 - 0.4f);
            centenrightup.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
            centenrightcenten.localScale = new Vector3(centen.localScale.z - 1.6f, centenrightcenten.localScale.y, BodaxianWidth);
            centenrightcenten.localPosition = new Vector3((centenrightcenten.localScale.z + centen.localScale.x) / 2, 0, 0);
            centenrightcenten.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
            centenrightbottom.localScale = new Vector3(0.8f, centenrightbottom.localScale.y, BodaxianWidth);
            centenrightbottom.localPosition = new Vector3((centenrightbottom.localScale.z + centen.localScale.x) / 2, 0, -(centen.localScale.z / 2 - 0.4f));
            centenrightbottom.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, y);
        }
        #endregion

        // The collider covers centen plus one corner width on each side: with w = 2, h = 1 and
        // width 0.15 it is 2.3 by 1.3.
        GetComponent<BoxCollider>().size = new Vector3(centen.localScale.x + leftup.localScale.x*2, 0.01f, centen.localScale.z + leftup.localScale.z*2);
    }

    /// <summary>
    /// Repeat wrap is set on Bodaxian and Huapian so tiling above 1 repeats the image; Zhuanjiao
    /// and Bodaxian2 keep their wrap mode.
    /// </summary>
    private void SetTexture()
    {
        Bodaxian.wrapMode = TextureWrapMode.Repeat;
        Huapian.wrapMode = TextureWrapMode.Repeat;
        leftup.GetComponent<Renderer>().material.mainTexture = Zhuanjiao;
        rightup.GetComponent<Renderer>().material.mainTexture = Zhuanjiao;
        leftbottom.GetComponent<Renderer>().material.mainTexture = Zhuanjiao;
        rightbottom.GetComponent<Renderer>().material.mainTexture = Zhuanjiao;
        centenupleft.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenupcenten.GetComponent<Renderer>().material.mainTexture = Bodaxian2;
        centenupright.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenbottomleft.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenbottomcenten.GetComponent<Renderer>().material.mainTexture = Bodaxian2;
        centenbottomright.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenleftup.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenleftcenten.GetComponent<Renderer>().material.mainTexture = Bodaxian2;
        centenleftbottom.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenrightup.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centenrightcenten.GetComponent<Renderer>().material.mainTexture = Bodaxian2;
        centenrightbottom.GetComponent<Renderer>().material.mainTexture = Bodaxian;
        centen.GetComponent<Renderer>().material.mainTexture = Huapian;
    }

    /// <summary>
    /// Reassigns ZF from ZFController.Init.SetZhuanFeng, given the center material.
    /// </summary>
    private void SetZhuanFeng()
    {
        Material centenmaterial = centen.GetComponent<MeshRenderer>().material;
        ZF = ZFController.Init.SetZhuanFeng(centenmaterial);
    }

    #endregion

    /// <summary>
    /// Polls every frame instead of reacting to events, so any field edit takes effect by the next
    /// frame.
    /// </summary>
    void Update()
    {
        if (centen != null)
        {
            // Floats are compared exactly; since CalculationOfposition writes these same values
            // back, the check settles after one pass.
            if (centen.transform.localScale.x != w || centen.transform.localScale.z != h || centen.GetComponent<MeshRenderer>().material.GetFloat("_Angle") != Angle || leftup.localScale.x != BodaxianWidth)
            {
                CalculationOfposition();
            }
            // A new Huapian also refreshes ZF, which happens before textures and layout are
            // redone.
            if (centen.GetComponent<MeshRenderer>().material.mainTexture != Huapian)
            {
                SetZhuanFeng();
                SetTexture();
                CalculationOfposition();
            }

            // Only three renderers are checked as a sign that Zhuanjiao, Bodaxian or Bodaxian2
            // changed; SetTexture then reassigns all of them.
            if (leftup.GetComponent<Renderer>().material.mainTexture != Zhuanjiao || centenupleft.GetComponent<Renderer>().material.mainTexture != Bodaxian || centenupcenten.GetComponent<Renderer>().material.mainTexture != Bodaxian2)
            {
                SetTexture();
                CalculationOfposition();
            }
        }
    }
}
