/*
 * Applies a chosen paving texture to house surfaces picked with the mouse, lets the user slide or
 * turn a texture on a surface or move and turn objects on the Pinhua layer, and keeps an undo/redo
 * history of each application. Update works in three phases of the left button: the press picks a
 * target by raycast and starts a move or rotation, holding drags texture offsets or object
 * positions, and the release either applies the texture through SetNewTex or creates an area
 * through AreaController before ClearState resets the drag state. SetNewTex works out tiling from
 * the tile size and scale factors, records the material before and after through RecordModePaving
 * into Redo, and stores a signature per surface name in PavingProperties so an identical repeat is
 * skipped. UndoModePaving and ReductionModePaving rebuild a material from a recorded PavingStruct.
 * Awake publishes the instance through the static UserTexture.
 */
using UnityEngine;
using System.Collections;
using DrawHome;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour that other code reaches through UserTexture; whichever instance runs Awake last
/// is the one published.
/// </summary>
public class TextureController : MonoBehaviour
{
    /// <summary>
    /// History of before/after PavingStruct pairs. Awake creates it, and after each recorded change
    /// its Frist and Last flags set whether the two toolbar buttons are interactable.
    /// </summary>
    public RedoController Redo;
    /// <summary>
    /// Copied onto SelectTexture's name in SetSelectTexture and appended to prefixed texture names;
    /// the marker substrings tested against it decide whether that prefix is added.
    /// </summary>
    public string SelectTextureName = string.Empty;
    /// <summary>
    /// Selects the texture source in SetNewTex: RegularPaving uses the convention texture or a copy
    /// of SelectTexture, and Irregular uses IrregularController. Any other value leaves no texture
    /// chosen.
    /// </summary>
    public PavingMethod PavingType;
    public Texture2D SelectTexture;
    /// <summary>
    /// Tile size passed to SetSelectTexture. SetNewTex divides 1000 by it (times a scale) to get
    /// tiling, and CreatConventionRT uses it to size the render texture.
    /// </summary>
    public int width;
    public int height;
    public float speed = 2;
    /// <summary>
    /// Kept across frames: on release, the Creat and SuperCreat branches reuse hit from the last
    /// raycast made during the press or drag.
    /// </summary>
    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// Set in Awake to the live instance.
    /// </summary>
    public static TextureController UserTexture;
    /// <summary>
    /// When true, a press starts a move (texture offset or Pinhua object position) instead of a
    /// later texture application. The release applies a texture only when both this and IsRotate
    /// are false.
    /// </summary>
    [System.NonSerialized]
    public bool IsMove;
    /// <summary>
    /// When true, a press turns a Pinhua object or steps a surface's _Angle instead of a later
    /// texture application.
    /// </summary>
    [System.NonSerialized]
    public bool IsRotate;
    /// <summary>
    /// Running wall-drag texture offsets, built up frame by frame in Update and reset to 0 by
    /// ClearState.
    /// </summary>
    private float offsetX;
    private float offsetY;
    private string TexName;
    private Vector2 offset;
    /// <summary>
    /// For each surface name, a signature of the last paving applied: the target name, the texture
    /// name, the tiling and, when seams are on, the seam string. SetNewTex compares against it to
    /// skip a repeat, and undo/redo restore it.
    /// </summary>
    private Dictionary<string, string> PavingProperties = new Dictionary<string, string>();
    /// <summary>
    /// Release behaviour: Up applies textures and allows texture dragging, while Creat and
    /// SuperCreat create areas on wall, floor or beijingqiang surfaces.
    /// </summary>
    public ProductModel PM;
    /// <summary>
    /// Texture offset captured at the press. Drag offsets are added to this value, so each floor
    /// frame sets an absolute offset instead of adding to the previous frame's result.
    /// </summary>
    private Vector2 oldMainTextureOffset;
    /// <summary>
    /// Drag anchor point. Vector3.zero means "no anchor yet", so the first drag frame only records
    /// the anchor and moves nothing.
    /// </summary>
    private Vector3 OldMovePosition = Vector3.zero;
    /// <summary>
    /// Position of the Pinhua object at the press; drag offsets are applied to it.
    /// </summary>
    private Vector3 MoveGOPosition;
    /// <summary>
    /// Mouse position from the previous wall-drag frame. It supplies the sign of each step;
    /// Vector2.zero means "not started".
    /// </summary>
    private Vector2 OldMoveScreenPosition = Vector2.zero;
    /// <summary>
    /// Current target. It is set on the press or while ProductDrag hovers, and ResetGOColor clears
    /// it unless it is on the Pinhua layer.
    /// </summary>
    public GameObject MoveGO;
    /// <summary>
    /// Becomes true once the pointer moves more than 1 pixel from downPosition while held. A
    /// release after that counts as a drag and applies nothing.
    /// </summary>
    private bool mouseMove;
    private Vector3 downPosition;
    void Awake()
    {
        UserTexture = this;
        Redo = new RedoController();
    }
    void OnDestroy()
    {
        SelectTexture = null;
    }
    /// <summary>
    /// Forgets the stored signatures of the named surfaces, so the next SetNewTex on them is not
    /// skipped as a repeat. Names with no entry are ignored.
    /// </summary>
    public void RemovePavingPropertie(List<string> modeNames)
    {
        for (int i = 0; i < modeNames.Count; i++)
        {
            if (PavingProperties.ContainsKey(modeNames[i]))
            {
                PavingProperties.Remove(modeNames[i]);
            }
        }
    }
    /// <summary>
    /// Returns the stored signature, or null for a surface that has none.
    /// </summary>
    public string GetPavingPropertie(string key)
    {
        if (PavingProperties.ContainsKey(key))
        {
            return PavingProperties[key];
        }
        return null;
    }
    /// <summary>
    /// Inserts the value or overwrites the existing entry, so a key never appears twice.
    /// </summary>
    public void AddPavingPropertie(string key, string pvalue)
    {
        if (PavingProperties.ContainsKey(key))
        {
            PavingProperties[key] = pvalue;
        }
        else
        {
            PavingProperties.Add(key, pvalue);
        }
    }
    /// <summary>
    /// Takes a newly chosen texture and its tile size. Only the "public" product type does more
    /// than store the texture. With the cg01 convention mode, a mip-applied copy becomes the
    /// convention texture and the size is stored. With other modes, the convention camera's render
    /// texture is rebuilt, either every time (DynamicZF) or only when the size changes. In both
    /// cases setModeTexture then refreshes the convention.
    /// </summary>
    public void SetSelectTexture(Texture2D Tex, int w, int h)
    {
        // The field is cleared before UnloadUnusedAssets, so this component no longer holds the
        // previous texture during the unload.
        SelectTexture = null;
        Resources.UnloadUnusedAssets();
        SelectTexture = Tex;
        SelectTexture.name = SelectTextureName;
        if (LoadProduct.LoadProductObject.ProductType == "public")
        {
            if (ConventionController.UserConvention.CvMode.name == "cg01")
            {
                ConventionController.UserConvention.ConventionTexture = ImageTool.ApplyTextureOfMips(Tex);
                // The convention prefix is skipped when the name holds either marker substring,
                // and the texture keeps the name the copy was given.
                if (!SelectTextureName.Contains("组合铺贴")&&!SelectTextureName.Contains("不规则"))
                {
                    ConventionController.UserConvention.ConventionTexture.name = "常规铺贴@cg01@" + SelectTextureName;
                }
                width = w;
                height = h;
            }
            else
            {
                ConventionMode cm = ConventionController.UserConvention.CvMode.GetComponent<ConventionMode>();
                if (cm.DynamicZF)
                {
                    width = w;
                    height = h;
                    CreatConventionRT(true);
                }
                else if (width != w || height != h)
                {
                    width = w;
                    height = h;
                    CreatConventionRT(false);
                }
            }
            // Runs for the cg01 branch and the other branch alike, once the texture or render
            // target has been updated.
            ConventionController.UserConvention.setModeTexture();
        }
    }

    /// <summary>
    /// Builds a new square ARGB32 render texture with the side length computed below and makes it
    /// the convention camera's target.
    /// </summary>
    public void CreatConventionRT(bool DynamicZF)
    {
        if (DynamicZF)
        {
            // The scales are floored before multiplying. Example: width 600, height 300,
            // WidthScale 2.7 (2), HeightScale 3.2 (3) gives max(1200, 900) = 1200, which is inside
            // 300..2000. A scale below 1 floors to 0, and the clamp then raises the side to 300.
            int w = Mathf.Max(width * Mathf.FloorToInt(ConventionController.UserConvention.WidthScale), height * Mathf.FloorToInt(ConventionController.UserConvention.HeightScale));
            w = Mathf.Clamp(w, 300, 2000);
            Debug.Log(width + "x" + height + ":" + ConventionController.UserConvention.WidthScale + "x" + ConventionController.UserConvention.HeightScale + ":" + w);
            RenderTexture rt = new RenderTexture(w, w, 0, RenderTextureFormat.ARGB32);
            rt.anisoLevel = 16;
            rt.filterMode = FilterMode.Trilinear;
            PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture = rt;
        }
        else
        {
            int w = 0;
            // Screens taller than 768 pixels scale the render size by the convention scales;
            // smaller screens use the raw size.
            float r2 = Screen.height / 768f;
            if (r2 > 1)
            {
                // Here flooring happens after multiplying. Example: width 800, height 400,
                // WidthScale 1.5, HeightScale 1 gives rw 600 and rh 200, so w = 600.
                int rw = Mathf.FloorToInt(width * ConventionController.UserConvention.WidthScale * 0.5f);
                int rh = Mathf.FloorToInt(height * ConventionController.UserConvention.HeightScale * 0.5f);
                w = Mathf.Max(rw, rh);
                w = Mathf.Clamp(w, 300, 2000);
            }
            else
            {
                // Example: 800x400 gives rw 400 and rh 200, so w = 400, kept inside 200..1000.
                int rw = Mathf.FloorToInt(width * 0.5f);
                int rh = Mathf.FloorToInt(height * 0.5f);
                w = Mathf.Max(rw, rh);
                w = Mathf.Clamp(w, 200, 1000);
            }
      	    RenderTexture rt = new RenderTexture(w, w, 0, RenderTextureFormat.ARGB32);
            rt.anisoLevel = 16;
            rt.filterMode = FilterMode.Trilinear;
            PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture = rt;
        }
    }
    /// <summary>
    /// Per-frame mouse handling in three phases: the press picks the target and starts a move or
    /// rotation, holding drags or highlights, and the release applies or creates, then ClearState.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press while a Pinhua is being created or over UI is ignored; mouseMove and
            // downPosition keep their previous values.
            if (PinhuaController.UserController.CreatPinhua || IPointerOverUI.Instance.IsPointerOverUIObject())
            {
                return;
            }
            mouseMove = false;
            downPosition = Input.mousePosition;
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The Pinhua layer is tested before the House layer, so a Pinhua object in front of a
            // wall takes the click.
            if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Pinhua")))
            {
                if (hit.collider.tag == "pinhua")
                {
                    MoveGO = hit.collider.gameObject;
                    if (IsRotate)
                    {
                        // Toggles the object's Y rotation: any Y of 90 or more becomes 0, anything
                        // less becomes 90, and Z is reset to 0.
                        if (hit.transform.rotation.eulerAngles.y >= 90)
                        {
                            hit.collider.transform.rotation = Quaternion.Euler(hit.collider.transform.eulerAngles.x, 0, 0);
                        }
                        else
                        {
                            hit.collider.transform.rotation = Quaternion.Euler(hit.collider.transform.eulerAngles.x, 90, 0);
                        }
                    }
                    if (IsMove)
                    {
                        MoveGOPosition = MoveGO.transform.position;
                    }
                    // A Pinhua hit ends the press here, so the House raycast below does not
                    // replace MoveGO.
                    return;
                }
                else
                {
                    // A Pinhua-layer collider without the pinhua tag clears the target in move
                    // mode. Otherwise the House raycast below still runs.
                    if (IsMove)
                    {
                        MoveGO = null;
                        return;
                    }
                }
            }
            if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("House")))
            {
                // MoveGO is set even for bodaxian or Pinhua-layer objects, so a later release can
                // still apply a texture to them.
                MoveGO = hit.collider.gameObject;

                if (MoveGO.tag != "bodaxian" && MoveGO.layer != LayerMask.NameToLayer("Pinhua"))
                {
                    if (IsMove)
                    {
                        // Captures the texture offset that the hold phase adds drag offsets to.
                        oldMainTextureOffset = MoveGO.GetComponent<Renderer>().material.mainTextureOffset;
                        MouseMoveClass.Initialize();
                    }
                    else if (IsRotate)
                    {
                        // Steps _Angle through 0, 0.7854, 1.571, 2.356 and back to 0. Each test
                        // compares the old angle, so only one matches, and a value that matches
                        // none of the four becomes 0. The hold phase feeds this angle to Cos and
                        // Sin.
                        float angle = MoveGO.GetComponent<Renderer>().material.GetFloat("_Angle");
                        float newAngle = 0;
                        if (angle == 0)
                        {
                            newAngle = 0.7854f;
                        }
                        if (angle == 0.7854f)
                        {
                            newAngle = 1.571f;
                        }
                        if (angle == 1.571f)
                        {
                            newAngle = 2.356f;
                        }
                        if (angle == 2.356f)
                        {
                            newAngle = 0;
                        }
                        MoveGO.GetComponent<Renderer>().material.SetFloat("_Angle", newAngle);
                    }
                }
            }
        }
        if (Input.GetMouseButton(0))
        {
            if (!mouseMove)
            {
                // A move of more than 1 pixel from the press marks the gesture as a drag, which
                // stops the release from applying a texture.
                if (Vector3.Distance(Input.mousePosition, downPosition) > 1f)
                {
                    mouseMove = true;
                }
            }
            // While a product is dragged, the ray starts at ProductDrag.Init.JT's position instead
            // of the mouse, and the House surface under it is highlighted.
            if (ProductDrag.IsDrag)
            {
                Debug.Log("jt:" + ProductDrag.Init.JT.position);
                ray = Camera.main.ScreenPointToRay(ProductDrag.Init.JT.position);
                if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("House")))
                {
                    if (hit.collider != null)
                    {
                        Debug.Log("drag:" + hit.collider.gameObject.name);
                        if (MoveGO != null)
                        {
                            if (hit.collider.gameObject != MoveGO)
                            {
                                // ResetGOColor also sets MoveGO to null, so the new target has to
                                // be assigned after it.
                                ResetGOColor(MoveGO);
                                MoveGO = hit.collider.gameObject;
                            }
                            SelectGOColor(MoveGO);
                        }
                        else
                        {
                            MoveGO = hit.collider.gameObject;
                            SelectGOColor(MoveGO);
                        }
                    }
                    else
                    {
                        // Losing the surface clears the highlight and, through ResetGOColor, the
                        // target.
                        ResetGOColor(MoveGO);
                    }
                }
                else
                {
                    ResetGOColor(MoveGO);
                }
            }
            else
            {
                if (PinhuaController.UserController.CreatPinhua || IPointerOverUI.Instance.IsPointerOverUIObject())
                {
                    return;
                }
                if (MoveGO == null)
                {
                    return;
                }
                if (IsMove)
                {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // The House raycast here only supplies a point under the mouse; the object
                    // that moves is MoveGO.
                    if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("House")))
                    {
                        if (MoveGO.layer == LayerMask.NameToLayer("Pinhua"))
                        {
                            if (OldMovePosition == Vector3.zero)
                            {
                                OldMovePosition = hit.point;
                            }
                            else
                            {
                                // Example: anchor (1,0,1), new hit (1.5,0,0.8), start position
                                // (3,0,2) gives (3.5,0,1.8). The move is applied only when that
                                // point projects inside the screen rectangle, and Y is kept.
                                Vector3 newPosition = hit.point;
                                Vector3 offset = newPosition - OldMovePosition;
                                Vector3 rPosition = offset + MoveGOPosition;
                                Rect inRect = new Rect(0, 0, Screen.width, Screen.height);
                                Vector3 sPp = Camera.main.WorldToScreenPoint(rPosition);
                                if (inRect.Contains(sPp))
                                {
                                    MoveGO.transform.position = new Vector3(rPosition.x, MoveGO.transform.position.y, rPosition.z);
                                }
                            }
                        }
                        else
                        {
                            if (PM == ProductModel.Up)
                            {
                                // Texture dragging stops while the pointer is off the surface that
                                // was pressed.
                                if (MoveGO != hit.collider.gameObject)
                                {
                                    return;
                                }
                                float angle = MoveGO.GetComponent<Renderer>().material.GetFloat("_Angle");

                                if (MoveGO.tag == "floor")
                                {
                                    if (OldMovePosition == Vector3.zero)
                                    {
                                        // Floor points are taken in the parent's local space, so
                                        // the offset follows the room's own axes.
                                        OldMovePosition = MoveGO.transform.parent.InverseTransformPoint(hit.point);
                                    }
                                    else
                                    {
                                        Vector3 newPosition = MoveGO.transform.parent.InverseTransformPoint(hit.point);
                                        Vector3 off = newPosition - OldMovePosition;
                                        // The local X/Z delta is turned by _Angle and then scaled
                                        // by the tiling. Example: off (0.1, 0, 0), angle 0, scale
                                        // (2,2) gives SP (0.2, 0). The anchor is not updated, so
                                        // each frame sets an absolute offset from the press.
                                        Vector2 SP = new Vector2(off.x * Mathf.Cos(angle) - off.z * Mathf.Sin(angle), off.x * Mathf.Sin(angle) + off.z * Mathf.Cos(angle));
                                        Vector2 ms = MoveGO.GetComponent<Renderer>().material.mainTextureScale;
                                        SP = new Vector2(SP.x * ms.x, SP.y * ms.y);
                                        // The direction of the offset depends on whether
                                        // DrawController.Init exists.
                                        if (DrawController.Init != null)
                                        {
                                            MoveGO.GetComponent<Renderer>().material.mainTextureOffset = oldMainTextureOffset - SP;
                                        }
                                        else
                                        {
                                            MoveGO.GetComponent<Renderer>().material.mainTextureOffset = oldMainTextureOffset + SP;
                                        }
                                    }
                                }
                                else
                                {
                                    Vector3 forward = hit.normal;

                                    Vector2 clickScreenPosition = Input.mousePosition;
                                    if (OldMovePosition == Vector3.zero || OldMoveScreenPosition == Vector2.zero)
                                    {
                                        // The hit point is turned so that the surface normal maps
                                        // to Vector3.back; its X and Y then lie along the wall
                                        // face.
                                        OldMovePosition = Quaternion.FromToRotation(Vector3.back, forward) * hit.point;
                                        OldMoveScreenPosition = Input.mousePosition;
                                    }
                                    else
                                    {
                                        Vector2 moveSign = clickScreenPosition - OldMoveScreenPosition;
                                        // The screen movement gives only the sign of each step,
                                        // and the size comes from the world delta. Example: a move
                                        // right of 0.05 gives offsetX -= 0.05.
                                        moveSign = new Vector2(Mathf.Sign(moveSign.x), Mathf.Sign(moveSign.y));

                                        Vector3 newPosition = Quaternion.FromToRotation(Vector3.back, forward) * hit.point;

                                        Vector2 offset = (Vector2)(newPosition - OldMovePosition);


                                        offsetX -= Mathf.Abs(offset.x) * moveSign.x;
                                        offsetY -= Mathf.Abs(offset.y) * moveSign.y;

                                        // The running offset is turned by _Angle in the same way
                                        // as floors.
                                        Vector2 rOffset = new Vector2(offsetX * Mathf.Cos(angle) - offsetY * Mathf.Sin(angle), offsetX * Mathf.Sin(angle) + offsetY * Mathf.Cos(angle));
                                        Vector2 ms = MoveGO.GetComponent<Renderer>().material.mainTextureScale;
                                        if (MoveGO.tag == "beijingqiang")
                                        {
                                            if (hit.collider.GetComponent<MeshRenderer>().bounds.size.x > 1f)
                                            {
                                                // For beijingqiang, the tiling is divided by the
                                                // surface extent (X when wider than 1, else Z, and Y
                                                // for height). Example: extent 2 with tiling 4 gives
                                                // 2.
                                                ms.x = 1f / (hit.collider.GetComponent<MeshRenderer>().bounds.size.x / ms.x);
                                            }
                                            else
                                            {
                                                ms.x = 1f / (hit.collider.GetComponent<MeshRenderer>().bounds.size.z / ms.x);
                                            }
                                            
                                            ms.y = 1f / (hit.collider.GetComponent<MeshRenderer>().bounds.size.y / ms.y);
                                        }   
                                        rOffset = new Vector2(rOffset.x * ms.x, rOffset.y * ms.y);
                                        
                                        MoveGO.GetComponent<Renderer>().material.mainTextureOffset = oldMainTextureOffset + rOffset;
                                        // Wall anchors advance every frame, because offsetX/Y
                                        // already hold the running total.
                                        OldMoveScreenPosition = clickScreenPosition;
                                        OldMovePosition = newPosition;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Release. A drag, any blocking state, or no target ends the gesture without applying
            // anything.
            if (mouseMove)
            {
                ClearState();
                return;
            }
            // Blocks on mouse movement state, open AR or net plan panels, Pinhua creation, UI
            // under the pointer, or an active wavy-line tool.
            if (MouseInput.IsMove || ARPavingController.Init.IsShow || NetPlanController.Init.IsShow || PinhuaController.UserController.CreatPinhua || IPointerOverUI.Instance.IsPointerOverUIObject()|| DrawWaveLineController.Init!=null)
            {
                ClearState();
                return;
            }
            if (MoveGO == null)
            {
                ClearState();
                return;
            }
            if (PM == ProductModel.Up)
            {
                // The texture is applied only on a plain click, and never to tagged Pinhua
                // objects.
                if (!IsMove && !IsRotate)
                {
                    if (MoveGO.tag != "pinhua")
                    {
                        SetNewTex(MoveGO.tag, MoveGO);
                    }
                }
            }
            else if (PM == ProductModel.Creat)
            {
                if (MoveGO.tag == "wall" || MoveGO.tag == "floor" || MoveGO.tag == "beijingqiang")
                {
                    // Checks MoveGO's tag but passes hit, which still holds the last raycast from
                    // the press or drag.
                    AreaController.Init.CreatHP(hit);
                }
            }
            else if (PM == ProductModel.SuperCreat)
            {
                if (hit.collider.tag == "wall" || hit.collider.tag == "floor" || hit.collider.tag == "beijingqiang")
                {
                    GameObject newMode = AreaController.Init.CreatSuperHP(hit);
                    // The texture goes onto the new area through a coroutine rather than directly.
                    StartCoroutine(ISetNewTex(newMode));
                }
            }
            // ClearState also drops the highlight and, except for Pinhua-layer objects, the
            // target.
            ClearState();
        }
    }
    /// <summary>
    /// Resets both drag anchors and the running wall offsets, then restores the target's colour and
    /// drops it.
    /// </summary>
    void ClearState()
    {
        OldMovePosition = Vector3.zero;
        OldMoveScreenPosition = Vector2.zero;
        offsetX = 0;
        offsetY = 0;
        ResetGOColor(MoveGO);
    }
    /// <summary>
    /// Tints a MeshRenderer with the selection colour, and writes the colour only when it differs.
    /// </summary>
    void SelectGOColor(GameObject GO)
    {
        if (GO != null)
        {
            if (GO.GetComponent<MeshRenderer>().material.color != GlobalClass.SelectModeColor)
            {
                GO.GetComponent<MeshRenderer>().material.color = GlobalClass.SelectModeColor;
            }
        }
    }
    /// <summary>
    /// Area objects restore their own colour; others go back to white. Pinhua-layer objects are
    /// left alone and stay as MoveGO.
    /// </summary>
    void ResetGOColor(GameObject GO)
    {
        if (GO != null && GO.layer != LayerMask.NameToLayer("Pinhua"))
        {
            if (GO.tag == "area")
            {
                GO.GetComponent<AreaEntity>().ResetColor();
            }
            else
            {
                GO.GetComponent<MeshRenderer>().material.color = Color.white;
            }
            MoveGO = null;
        }
    }
    /// <summary>
    /// Applies the selected texture to the surface highlighted during the ProductDrag phase of
    /// Update, then clears the highlight and the target.
    /// </summary>
    public void EndProductDrag()
    {
        if (MoveGO != null)
        {
            SetNewTex(MoveGO.tag, MoveGO);
            ResetGOColor(MoveGO);
        }
    }
    /// <summary>
    /// Waits one frame after CreatSuperHP, then applies the texture to the object returned by
    /// Area04.GetCenterObject, using that object's own tag.
    /// </summary>
    IEnumerator ISetNewTex(GameObject _target)
    {
        yield return null;
        GameObject go = _target.GetComponent<Area04>().GetCenterObject();
        SetNewTex(go.tag, go);
    }
    /// <summary>
    /// Applies the current selection to one surface. It picks a texture source and scale factors
    /// for the paving type, sets the seam flags, works out the tiling for the tag, and skips the
    /// change when the signature matches the stored one. Otherwise it records a before/after pair
    /// for undo.
    /// </summary>
    void SetNewTex(string _tag, GameObject _target)
    {
        // bodaxian surfaces are handed to BodaxianController, with no signature and no undo
        // record.
        if (_tag == "bodaxian")
        {
            BodaxianController.Init.ChangeTexture(_target, SelectTexture);
            return;
        }
        Texture2D tempTexture = null;
        float SizeScale = 0;
        float HeightScale = 0;
        int w = 0;
        int h = 0;
        float zhuanfeng = 0;
        Vector2 Way = Vector2.one;
        string tempName = string.Empty;
        // Seam settings are read before any _OpenZF write below, so the "before" record keeps the
        // old values.
        TempZF tzf = GetTempZF(_target);
        if (LoadProduct.LoadProductObject.ProductType == "public")
        {
            if (PavingType == PavingMethod.RegularPaving)
            {
                // Area surfaces and cg01 mode use a mip-applied copy of SelectTexture at scale 1.
                // Other modes use the convention render output with its scales, which also become
                // Way.
                if (_tag == "area" || ConventionController.UserConvention.CvMode.name == "cg01")
                {
                    if (SelectTexture == null)
                    {
                        return;
                    }
                    tempTexture = ImageTool.ApplyTextureOfMips(SelectTexture);
                    if (!SelectTextureName.Contains("组合铺贴"))
                    {
                        tempTexture.name = "常规铺贴@cg01@" + SelectTextureName;
                    }
                    SizeScale = 1;
                    HeightScale = 1;
                    w = width;
                    h = height;
                }
                else
                {
                    tempTexture = ConventionController.UserConvention.ConventionTexture;
                    SizeScale = ConventionController.UserConvention.WidthScale;
                    HeightScale = ConventionController.UserConvention.HeightScale;
                    Way = new Vector2(SizeScale, HeightScale);
                    w = width;
                    h = height;
                }
                if (tempTexture != null)
                {
                    if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name) || _tag == "area")
                    {
                        // _OpenZF and zhuanfeng become 1 when ModeNoZhuanFeng is true and 0
                        // otherwise. This applies only to surfaces listed in HaveZhuanFeng or
                        // tagged area.
                        if (ConventionController.UserConvention.ModeNoZhuanFeng)
                        {
                            _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                            zhuanfeng = 1;
                        }
                        else
                        {
                            _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                            zhuanfeng = 0;
                        }
                    }
                    // Called for every target once a texture exists, not only for seam surfaces.
                    ZFController.Init.SetZhuanFeng(_target, false);
                }
                else
                {
                    return;
                }
            }
            else if (PavingType == PavingMethod.Irregular)
            {
                tempTexture = IrregularController.UserIrregular.IrregularTexture;
                // The irregular name starts the signature, so switching irregular patterns counts
                // as a change.
                tempName = IrregularController.UserIrregular.IrregularCN;
                if (tempTexture != null)
                {
                    // A zero ModeScale turns seams off. Otherwise, surfaces that take seams get
                    // ModeScale as Way.
                    if (IrregularController.UserIrregular.ModeScale == Vector2.zero)
                    {
                        _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                        zhuanfeng = 0;
                    }
                    else if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name) || _tag == "area")
                    {
                        _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                        zhuanfeng = 1;
                        Way = IrregularController.UserIrregular.ModeScale;
                        ZFController.Init.SetZhuanFeng(_target, false);
                    }
                    // A single SizeScaleValue scales both axes.
                    SizeScale = IrregularController.UserIrregular.SizeScaleValue;
                    HeightScale = IrregularController.UserIrregular.SizeScaleValue;
                    w = IrregularController.UserIrregular.Width;
                    h = IrregularController.UserIrregular.Height;
                }
                else
                {
                    return;
                }
            }
        }
        // Makes sure the key exists, so the comparisons below and RecordModePaving's lookup find
        // an entry.
        if (!PavingProperties.ContainsKey(_target.name))
        {
            PavingProperties.Add(_target.name, string.Empty);
        }
        switch (_tag)
        {
            case "area":
            case "wall":
            case "floor":
                if (LoadProduct.LoadProductObject.ProductType == "public")
                {
                    Debug.Log("ok");
                    // Tiling is 1000 divided by the scaled tile size. Example: w 600, SizeScale 1
                    // gives Mx about 1.667, and h 300 gives My about 3.333. For non-public
                    // products w and h stay 0, and the else branch shows a notice instead.
                    float Mx = 1000f / (w * SizeScale);
                    float My = 1000f / (h * HeightScale);
                    tempName += _target.name + tempTexture.name + new Vector2(Mx, My).ToString() + (zhuanfeng == 1 ? ZFController.Init.GetZFString() : string.Empty);
                    if (tempName != PavingProperties[_target.name])
                    {
                        // The "before" snapshot must be taken before the material changes below.
                        PavingStruct ps = RecordModePaving(_target, tzf);
                        PavingProperties[_target.name] = tempName;
                        tempTexture.wrapMode = TextureWrapMode.Repeat;
                        _target.GetComponent<MeshRenderer>().material.mainTexture = tempTexture;

                        AreaEntity ae = _target.GetComponent<AreaEntity>();
                        if (ae != null)
                        {
                            // An AreaEntity receives the scaled tile size and does its own tiling
                            // instead of getting Mx/My.
                            ae.SetMainTextureScale(new Vector2(SizeScale * w, HeightScale * h), zhuanfeng, Way);
                        }
                        else
                        {
                            _target.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(Mx, My);
                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name) || _tag == "area")
                            {
                                // The seam vector is the tiling multiplied by Way, for example
                                // (1.667 * 2.7, 3.333 * 3.2) under the convention scales.
                                float rxZF = Mx * Way.x;
                                float ryZF = My * Way.y;
                                _target.GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector2(rxZF, ryZF));
                            }
                        }

                        PavingStruct psNew = RecordModePaving(_target, GetTempZF(_target));
                        // After the new state is recorded, the buttons are refreshed from Redo's
                        // position flags.
                        Redo.AddRedo(ps, psNew);
                        UIController.UIObject.ChexiaoBtn.interactable = !Redo.Frist;
                        UIController.UIObject.HuanyuanBtn.interactable = !Redo.Last;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("当前产品不可用于所选位置");
                }
                break;
            case "yaoxian":
                if (LoadProduct.LoadProductObject.ProductType == "yaoxian")
                {
                    // For yaoxian, the signature uses SelectTexture's pixel size. The texture
                    // source and seam values above apply only to public products, so this branch
                    // reads SelectTexture directly.
                    tempName += _target.name + SelectTexture.name + new Vector2(SelectTexture.width, SelectTexture.height).ToString() + (zhuanfeng == 1 ? ZFController.Init.GetZFString() : string.Empty);
                    if (tempName != PavingProperties[_target.name])
                    {
                        PavingStruct ps = RecordModePaving(_target, tzf);
                        PavingProperties[_target.name] = tempName;
                        // Example: width 500 gives Mx = 2, so the texture repeats twice along the
                        // strip and once across it.
                        float Mx = 1000f / ((float)SelectTexture.width);
                        _target.GetComponent<MeshRenderer>().material.mainTexture = ImageTool.ZoomPinHuaTexture(SelectTexture);
                        if (_target.GetComponent<MeshRenderer>().material.mainTexture.name != string.Empty && !_target.GetComponent<MeshRenderer>().material.mainTexture.name.Contains("组合铺贴"))
                        {
                            _target.GetComponent<MeshRenderer>().material.mainTexture.name = "腰线@@" + _target.GetComponent<MeshRenderer>().material.mainTexture.name;
                        }
                        _target.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(Mx, 1);
                        if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name))
                        {
                            float MzF = 1000f / ((float)SelectTexture.width);
                            _target.GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector2(MzF, 1));
                        }

                        // Pixel height sets the object's local Y scale. Example: height 250 gives
                        // 2.5.
                        float newChangScale = (float)SelectTexture.height / 100f;

                        _target.GetComponent<Transform>().localScale = new Vector3(_target.GetComponent<Transform>().localScale.x, newChangScale, _target.GetComponent<Transform>().localScale.z);

                        PavingStruct psNew = RecordModePaving(_target, GetTempZF(_target));
                        Redo.AddRedo(ps, psNew);
                        UIController.UIObject.ChexiaoBtn.interactable = !Redo.Frist;
                        UIController.UIObject.HuanyuanBtn.interactable = !Redo.Last;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("当前产品不可用于所选位置");
                }
                break;
            case "beijingqiang":
                if (LoadProduct.LoadProductObject.ProductType == "public")
                {
                    bool BGQBoo = false;
                    if (tempTexture.name.Contains("不规则铺贴"))
                    {
                        // Reads the fourth '@'-separated field of the texture name as a bool; true
                        // means a single stretched texture without tiling.
                        BGQBoo = bool.Parse(tempTexture.name.Split('@')[3]);
                    }

                    if (!BGQBoo)
                    {
                        float px = 0;
                        float py = 0;
                        // The horizontal extent is X when wider than 1, else Z. Example: X 3.2, w
                        // 800, SizeScale 1 gives px 3200 and localMx 4.
                        if (_target.GetComponent<MeshRenderer>().bounds.size.x > 1f)
                        {
                            px = _target.GetComponent<MeshRenderer>().bounds.size.x * 1000f;
                            py = _target.GetComponent<MeshRenderer>().bounds.size.y * 1000f;
                        }
                        else
                        {
                            px = _target.GetComponent<MeshRenderer>().bounds.size.z * 1000f;
                            py = _target.GetComponent<MeshRenderer>().bounds.size.y * 1000f;
                        }

                        float localMx = px / (w * SizeScale);
                        float localMy = py / (h * HeightScale);
                        tempTexture.wrapMode = TextureWrapMode.Repeat;
                        tempName += _target.name + tempTexture.name + new Vector2(localMx, localMy).ToString() + (zhuanfeng == 1 ? ZFController.Init.GetZFString() : string.Empty);
                        if (tempName != PavingProperties[_target.name])
                        {
                            PavingStruct ps = RecordModePaving(_target, tzf);
                            PavingProperties[_target.name] = tempName;
                            _target.GetComponent<MeshRenderer>().material.mainTexture = tempTexture;
                            _target.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(localMx, localMy);
                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name))
                            {
                                Debug.Log(_target.name);
                                float rzf1 = localMx * Way.x;
                                float rzf2 = localMy * Way.y;
                                // The seam vector also carries the surface size in px and py.
                                _target.GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(rzf1, rzf2,px,py));
                            }
                            PavingStruct psNew = RecordModePaving(_target, GetTempZF(_target));
                            Redo.AddRedo(ps, psNew);
                            UIController.UIObject.ChexiaoBtn.interactable = !Redo.Frist;
                            UIController.UIObject.HuanyuanBtn.interactable = !Redo.Last;
                        }
                    }
                    else
                    {
                        // Stretched once across the surface with seams turned off, and the
                        // signature fixed at tiling (1,1).
                        tempName += _target.name + tempTexture.name + new Vector2(1, 1).ToString() + (zhuanfeng == 1 ? ZFController.Init.GetZFString() : string.Empty);
                        if (tempName != PavingProperties[_target.name])
                        {
                            PavingStruct ps = RecordModePaving(_target, tzf);
                            PavingProperties[_target.name] = tempName;
                            _target.GetComponent<MeshRenderer>().material.mainTexture = tempTexture;
                            _target.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 1);
                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name))
                            {
                                _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                            }
                            PavingStruct psNew = RecordModePaving(_target, GetTempZF(_target));
                            Redo.AddRedo(ps, psNew);
                            UIController.UIObject.ChexiaoBtn.interactable = !Redo.Frist;
                            UIController.UIObject.HuanyuanBtn.interactable = !Redo.Last;
                        }
                    }
                }
                else if (LoadProduct.LoadProductObject.ProductType == "beijingqiang")
                {
                    // A beijingqiang product applies SelectTexture unscaled. Its signature joins
                    // the name, width and height with no separator.
                    tempName += _target.name + SelectTexture.name + SelectTexture.width + SelectTexture.height;
                    if (tempName != PavingProperties[_target.name])
                    {
                        PavingStruct ps = RecordModePaving(_target, tzf);
                        PavingProperties[_target.name] = tempName;
                        _target.GetComponent<MeshRenderer>().material.mainTexture = SelectTexture;
                        if (_target.GetComponent<MeshRenderer>().material.mainTexture.name != string.Empty && !_target.GetComponent<MeshRenderer>().material.mainTexture.name.Contains("组合铺贴"))
                        {
                            _target.GetComponent<MeshRenderer>().material.mainTexture.name = "背景墙@@" + _target.GetComponent<MeshRenderer>().material.mainTexture.name;
                        }
                        _target.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 1);
                        if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(_target.name))
                        {
                            _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                        }
                        PavingStruct psNew = RecordModePaving(_target, GetTempZF(_target));
                        Redo.AddRedo(ps, psNew);
                        UIController.UIObject.ChexiaoBtn.interactable = !Redo.Frist;
                        UIController.UIObject.HuanyuanBtn.interactable = !Redo.Last;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("当前产品不可用于所选位置");
                }
                break;
        }
        // Runs after every path that reaches the switch, including a skipped repeat.
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Snapshots the seam shader properties of the surface's material, so they can go into a
    /// PavingStruct.
    /// </summary>
    public TempZF GetTempZF(GameObject mode)
    {
        TempZF tzf;
        tzf = new TempZF();
        Material material = mode.GetComponent<MeshRenderer>().material;
        tzf.OpenZF = material.GetFloat("_OpenZF");
        tzf.ZFWidth = material.GetFloat("_ZFWidth");
        tzf.ZFType = material.GetFloat("_ZFType");
        tzf.TypeWidth = material.GetFloat("_TypeWidth");
        tzf.TypeDirection = material.GetFloat("_TypeDirection");
        tzf.ZFColor = material.GetColor("_ZFColor");
        tzf.ZhuanFeng = material.GetVector("_ZhuanFeng");
        return tzf;
    }
    /// <summary>
    /// Records everything undo/redo restores. Vectors and colours are stored as strings with five
    /// decimals, and the tile colour comes from AreaEntity's default or is white. PavingProperties
    /// must already hold mode.name.
    /// </summary>
    public PavingStruct RecordModePaving(GameObject mode,TempZF tzf)
    {
        PavingStruct ps = new PavingStruct();
        Material material = mode.GetComponent<MeshRenderer>().material;
        ps.ModeName = mode.name;
        ps.ModeLocalScale = mode.transform.localScale.ToString("0.00000");
        try
        {
            // A failure anywhere in this block, such as a texture that is missing, not a Texture2D
            // or not readable, leaves MainTexture null and MainTextureName unset.
            Texture2D m = (Texture2D)material.mainTexture;
            // Formats other than RGB24, RGBA32 and ARGB32 go through ImageTool.DeCompress before
            // JPG encoding.
            if (m.format != TextureFormat.RGB24 && m.format != TextureFormat.RGBA32 && m.format != TextureFormat.ARGB32)
            {
                m = ImageTool.DeCompress(m);
            } 
            ps.MainTexture = m.EncodeToJPG(100);
            ps.MainTextureName = material.mainTexture.name;
        }
        catch
        {
            ps.MainTexture = null;
        }
        ps.PavingPropertie = PavingProperties[mode.name];
        ps.OpenZF = tzf.OpenZF;
        ps.MainTextureScale = material.mainTextureScale.ToString("0.00000");
        ps.MainTextureOffset = material.mainTextureOffset.ToString("0.00000");
        ps.ZFWidth = tzf.ZFWidth;
        ps.ZFType = tzf.ZFType;
        ps.TypeWidth = tzf.TypeWidth;
        ps.TypeDirection = tzf.TypeDirection;
        ps.ZFColor = tzf.ZFColor.ToString("0.00000");
        // Stored so that a texture-less surface gets its colour back on restore.
        ps.Color = mode.GetComponent<AreaEntity>() != null ? mode.GetComponent<AreaEntity>().DefaultColor.ToString("0.00000"):Color.white.ToString("0.00000");
        ps.ZhuanFeng = tzf.ZhuanFeng.ToString("0.00000");
        return ps;
    }
    /// <summary>
    /// Takes the previous snapshot from Redo and writes it back onto the surface found by name. It
    /// also restores the PavingProperties entry, so reapplying the same paving is detected
    /// correctly.
    /// </summary>
    public void UndoModePaving()
    {
        PavingStruct ps = Redo.Undo();
        if (ps == null)
        {
            return;
        }
        Debug.Log(ps.ModeName);
        GameObject mode = ModeStaticClass.ModeClass.GetGameObject(ps.ModeName);
        mode.transform.localScale = GlobalClass.StringToVector3(ps.ModeLocalScale);
        Material material = mode.GetComponent<MeshRenderer>().material;
        if (ps.MainTexture != null)
        {
            // LoadImage resizes the 1x1 placeholder to the stored image.
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(ps.MainTexture);
            texture.Apply();
            material.mainTexture = texture;
            material.mainTexture.name = ps.MainTextureName;
        }
        else
        {
            // A snapshot with no texture removes the current one; ReductionModePaving leaves the
            // texture in place in that case.
            material.mainTexture = null;
        }
        material.mainTextureOffset = GlobalClass.StringToVector2(ps.MainTextureOffset);
        material.mainTextureScale = GlobalClass.StringToVector2(ps.MainTextureScale);
        material.SetFloat("_ZFWidth", ps.ZFWidth);
        material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(ps.ZhuanFeng));
        material.SetFloat("_ZFType", ps.ZFType);
        material.SetFloat("_TypeWidth", ps.TypeWidth);
        material.SetFloat("_TypeDirection", ps.TypeDirection);
        material.SetColor("_ZFColor", GlobalClass.StringToColor(ps.ZFColor));
        material.SetFloat("_OpenZF", ps.OpenZF);
        // Textured surfaces are reset to white so the tint does not change the image; untextured
        // ones get their stored colour.
        material.color = ps.MainTexture != null ? Color.white : GlobalClass.StringToColor(ps.Color);
        PavingProperties[ps.ModeName] = ps.PavingPropertie;
    }
    /// <summary>
    /// Takes the next snapshot from Redo and applies it like UndoModePaving, except that a snapshot
    /// without a texture keeps the current texture.
    /// </summary>
    public void ReductionModePaving()
    {
        PavingStruct ps = Redo.Redo();
        if (ps == null)
        {
            return;
        }
        GameObject mode = ModeStaticClass.ModeClass.GetGameObject(ps.ModeName);
        mode.transform.localScale = GlobalClass.StringToVector3(ps.ModeLocalScale);
        Material material = mode.GetComponent<MeshRenderer>().material;
        if (ps.MainTexture != null)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(ps.MainTexture);
            texture.Apply();
            material.mainTexture = texture;
            material.mainTexture.name = ps.MainTextureName;
        }
        material.mainTextureOffset = GlobalClass.StringToVector2(ps.MainTextureOffset);
        material.mainTextureScale = GlobalClass.StringToVector2(ps.MainTextureScale);
        material.SetFloat("_ZFWidth", ps.ZFWidth);
        material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(ps.ZhuanFeng));
        material.SetFloat("_ZFType", ps.ZFType);
        material.SetFloat("_TypeWidth", ps.TypeWidth);
        material.SetFloat("_TypeDirection", ps.TypeDirection);
        material.SetColor("_ZFColor", GlobalClass.StringToColor(ps.ZFColor));
        material.SetFloat("_OpenZF", ps.OpenZF);
        material.color = ps.MainTexture != null ? Color.white : GlobalClass.StringToColor(ps.Color);
        PavingProperties[ps.ModeName] = ps.PavingPropertie;
    }
    /// <summary>
    /// Depth-first search by name below parent. It returns the first match in pre-order, or null
    /// when none is found, and the loop stops searching once a match comes back from a subtree.
    /// </summary>
    private GameObject FindGameObject(string name, Transform parent)
    {
        GameObject FindGO = null;
        for (int i = 0; i < parent.childCount; i++)
        {
            if (FindGO == null)
            {
                if (parent.GetChild(i).name == name)
                {
                    FindGO = parent.GetChild(i).gameObject;
                    return FindGO;
                }
                else
                {
                    FindGO = FindGameObject(name, parent.GetChild(i));
                }
            }
        }
        return FindGO;
    }
}
