/*
 * Drives the floor-pattern editor around a preview object, UIPinhua, which is loaded from an asset
 * bundle or cloned from a placed pattern and shown through PinhuaCamera's render texture. The UI
 * toggles and inputs edit the preview, and SavePinhua then either writes the settings back to the
 * placed pattern (PinhuaMode) or, when PinhuaMode is null, only arms CreatPinhua. In that second
 * case LateUpdate waits for a click on the floor and LoadAssetBundle builds the new pattern there.
 * The code handles three PinhuaType cases: patterns driven by PinhuaChildPosition, patterns driven
 * by Pinhua2ChildPosition, and monomer meshes whose materials are edited slot by slot through
 * ButtonList. Each placed pattern is kept in PinhuaList with a snapshot from the camera and is
 * found again by its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dest.Math;
using UnityEngine;
using UnityEngine.UI;
using MYUI;
using DG.Tweening;

public class PinhuaController : MonoBehaviour
{
    /// <summary>
    /// Set by DaWenLiCut_Change and copied into the pattern on save through SetDaZhuanCut or on
    /// creation through IsDaZhuanCut; SetPinhuaUI reads the preview's value back into
    /// DaZhuanCutToggle.
    /// </summary>
    public bool DaZhuanBoDaXian; //大转波打线

    public Toggle DaZhuanCutToggle;

    #region 图片变量    
    /// <summary>
    /// Textures cached from the slot buttons by SavePinhua in create mode and used by
    /// LoadAssetBundle when the floor is clicked; ClearDefault, DeletePinhua and OnDestroy set them
    /// to null.
    /// </summary>
    [NonSerializedAttribute]
    public Texture2D Zhuanjiao;
    [NonSerializedAttribute]
    public Texture2D Bodaxian;
    [NonSerializedAttribute]
    public Texture2D Bodaxian2;
    [NonSerializedAttribute]
    public Texture2D Huapian;
    #endregion

    #region UI相关变量
    /// <summary>
    /// Material index of the selected monomer slot, parsed from the slot button's name;
    /// ChangeTexture uses it both as the index into materials and as the child name in ButtonList.
    /// </summary>
    private int MonomerIndex;
    /// <summary>
    /// Name of the selected slot toggle, which ChangeTexture matches against "ZhuanJiao",
    /// "Huapian", "BoDaXian01" and "BoDaXian02"; Start seeds it with ZhuanjiaoBtn's name.
    /// </summary>
    private string TextureName = string.Empty;
    /// <summary>
    /// Border width shared between the UI and the patterns; ChangeBoDaXianWidth replaces it, and it
    /// is written to fresh previews, to edited patterns on save and to new placements.
    /// </summary>
    private float BodaxianWidth = 0.15f;
    public MyInputField WidthInput;     //输入长
    public MyInputField HeightInput;    //输入高
    public RectTransform[] PinhuaUITextureList; //默认铺花UI的3张材质列表
    public GameObject DefaultPanel;             //默认铺花面板
    public GameObject MonomerPanel;             //单体模型铺花面板
    public RectTransform ZhuanjiaoBtn;          //转角按钮列表
    public RectTransform BodaxianBtn;           //波打线按钮
    public RectTransform Bodaxian2Btn;          //波打线2按钮
    public RectTransform HuapianBtn;            //画片按钮
    [NonSerializedAttribute]
    public bool IsChangeTexture = false;        //铺花换图片判断
    #endregion

    #region 铺花物体相关变量
    /// <summary>
    /// Preview object assigned by SetPinhuaUI; SavePinhua in edit mode, LoadAssetBundle and
    /// DeletePinhua destroy it.
    /// </summary>
    [NonSerializedAttribute]
    public GameObject UIPinhua;     //操作的铺花模型
    /// <summary>
    /// Assigned by the first instance in Awake.
    /// </summary>
    public static PinhuaController UserController;

    /// <summary>
    /// Placed pattern being edited; it is null while a new pattern is being made, and it becomes
    /// the new object after LoadAssetBundle succeeds.
    /// </summary>
    [NonSerializedAttribute]
    public GameObject PinhuaMode;   //放在地面上的铺花
    public RawImage PinhuaUIObject; //铺花预览图片
    /// <summary>
    /// Armed by SavePinhua in create mode; LateUpdate clears it on the first floor hit, and
    /// CreatPinhuaUI, ManagePinhuaUI and LoadAssetBundle clear it as well.
    /// </summary>
    public bool CreatPinhua = false;//开始创建铺花的bool值
    #endregion

    /// <summary>
    /// Monomer slot buttons, each named with the material index it edits rather than its position,
    /// so every lookup goes through child names.
    /// </summary>
    public RectTransform ButtonList; //单体模型的按钮列表
    public MyInputField DiameterInput; //输入半径的变量
    /// <summary>
    /// One entry per placed pattern, pairing the object with its snapshot; SavePinhua and
    /// ManagePinhuaUI match entries by object name, and DeletePinhua matches them by reference.
    /// </summary>
    public List<PinhuaData> PinhuaList; //为了保存使用

    private void Awake()
    {
        // Only the first instance registers itself as UserController and creates the list.
        if (UserController == null)
        {
            UserController = GetComponent<PinhuaController>();
            PinhuaList = new List<PinhuaData>();
        }
    }
    private void Start()
    {
        // The preview RawImage shows what PinhuaCamera renders, and GetRTPixelsPinhuaImage reads
        // the same render texture back for the list snapshots.
        PinhuaUIObject.texture = PublicModeClass.UserMode.PinhuaCamera.targetTexture;

        TextureName = ZhuanjiaoBtn.name;
    }
    /// <summary>
    /// Drops the cached texture references and detaches the camera's render texture from the
    /// preview image.
    /// </summary>
    private void OnDestroy()
    {
        Zhuanjiao = null;
        Bodaxian = null;
        Bodaxian2 = null;
        Huapian = null;
        PinhuaUIObject.texture = null;
    }

    #region 铺花素材材质以及注释
    /// <summary>
    /// 铺花旋转45度
    /// </summary>
    public void RotationHP()
    {
        // Steps the preview's Angle through 0, 0.786, 1.57, 2.355 and back to 0. Each if tests the
        // original value, not the one just chosen, so one call moves only one step; for example
        // 0.786 becomes 1.57 and goes no further. Exact float equality is used, so any other Angle
        // leaves a at 0 and resets the rotation. Monomer previews have no case and are left
        // unchanged.
        switch (UIPinhua.GetComponent<PinhuaTypeObject>().Type)
        {
            case PinhuaType.oneBodaxian:
                float oneAngle = UIPinhua.GetComponent<PinhuaChildPosition>().Angle;
                float a = 0;
                if (oneAngle == 0)
                {
                    a = 0.786f;
                }
                if (oneAngle == 0.786f)
                {
                    a = 1.57f;
                }
                if (oneAngle == 1.57f)
                {
                    a = 2.355f;
                }
                if (oneAngle == 2.355f)
                {
                    a = 0;
                }
                UIPinhua.GetComponent<PinhuaChildPosition>().Angle = a;
                break;
            // Same four-step cycle for two-border previews, through Pinhua2ChildPosition.
            case PinhuaType.twoBodaxian:
                float towAngle = UIPinhua.GetComponent<Pinhua2ChildPosition>().Angle;
                float b = 0;
                if (towAngle == 0)
                {
                    b = 0.786f;
                }
                if (towAngle == 0.786f)
                {
                    b = 1.57f;
                }
                if (towAngle == 1.57f)
                {
                    b = 2.355f;
                }
                if (towAngle == 2.355f)
                {
                    b = 0;
                }
                UIPinhua.GetComponent<Pinhua2ChildPosition>().Angle = b;
                break;
        }
    }

    /// <summary>
    /// 波打线大小修改
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeBoDaXianWidth(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The toggle's name is the width, so a toggle named "0.2" gives 0.2, and a non-numeric
            // name makes float.Parse throw. Only the turn-on event acts, so the off event from the
            // toggle that was deselected is ignored.
            BodaxianWidth = float.Parse(Tog.name);
            if (UIPinhua != null)
            {
                // Whichever position component the preview has receives the width; a monomer
                // preview has neither, so only the field changes.
                if (UIPinhua.GetComponent<PinhuaChildPosition>() != null)
                {
                    UIPinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = BodaxianWidth;
                }
                else if (UIPinhua.GetComponent<Pinhua2ChildPosition>() != null)
                {
                    UIPinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = BodaxianWidth;
                }
            }
        }
    }

    /// <summary>
    /// 选择贴图名称
    /// </summary>
    public void TextureChange(Toggle Tog)
    {
        // The off event from the deselected toggle is ignored, so TextureName follows the toggle
        // that was turned on.
        if (Tog.isOn)
        {
            TextureName = Tog.name;
        }
    }

    /// <summary>
    /// 更改贴图
    /// </summary>
    public void ChangeTexture()
    {
        // Applies TextureController's selected texture to the preview slot chosen by TextureName,
        // or by MonomerIndex for monomers, and shows it on that slot's button. A name with no
        // matching case leaves TargetImage null and changes nothing.
        if (UIPinhua != null)
        {
            RawImage TargetImage = null;
            switch (UIPinhua.GetComponent<PinhuaTypeObject>().Type)
            {
                case PinhuaType.oneBodaxian:
                    // One-border patterns have no BoDaXian02 case, so that slot name does nothing
                    // here.
                    switch (TextureName)
                    {
                        case "ZhuanJiao":
                            // The selected texture is passed through ImageTool.ZoomPinHuaTexture
                            // first, and the button then shows the texture read back from the
                            // component.
                            UIPinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = ZhuanjiaoBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao;
                            break;
                        case "Huapian":
                            UIPinhua.GetComponent<PinhuaChildPosition>().Huapian = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = HuapianBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<PinhuaChildPosition>().Huapian;
                            break;
                        case "BoDaXian01":
                            UIPinhua.GetComponent<PinhuaChildPosition>().Bodaxian = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = BodaxianBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<PinhuaChildPosition>().Bodaxian;
                            break;
                    }
                    break;
                case PinhuaType.twoBodaxian:
                    switch (TextureName)
                    {
                        case "ZhuanJiao":
                            UIPinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = ZhuanjiaoBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao;
                            break;
                        case "Huapian":
                            UIPinhua.GetComponent<Pinhua2ChildPosition>().Huapian = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = HuapianBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<Pinhua2ChildPosition>().Huapian;
                            break;
                        case "BoDaXian01":
                            UIPinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = BodaxianBtn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian;
                            break;
                        case "BoDaXian02":
                            UIPinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                            TargetImage = Bodaxian2Btn.Find("ProductImage").GetComponent<RawImage>();
                            TargetImage.texture = UIPinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2;
                            break;
                    }
                    break;
                case PinhuaType.monomer:
                    // The materials are indexed by MonomerIndex, the material index stored in the
                    // selected button's name, and the same name finds that button in ButtonList.
                    UIPinhua.GetComponent<MeshRenderer>().materials[MonomerIndex].mainTexture = ImageTool.ZoomPinHuaTexture(TextureController.UserTexture.SelectTexture);
                    TargetImage = ButtonList.Find(MonomerIndex.ToString()).transform.Find("ProductImage").GetComponent<RawImage>();
                    TargetImage.texture = UIPinhua.GetComponent<MeshRenderer>().materials[MonomerIndex].mainTexture;
                    break;
            }
            if (TargetImage != null)
            {
                // Fits the thumbnail into an 80 by 80 box and keeps its aspect. For example,
                // 400x200 gives SetNum 5 and a size of 80x40, while 40x20 gives SetNum 0.5 and is
                // enlarged to 80x40.
                float SetNum = Mathf.Max(TargetImage.texture.width / 80f, TargetImage.texture.height / 80f);
                TargetImage.GetComponent<RectTransform>().sizeDelta = new Vector2(TargetImage.texture.width / SetNum, TargetImage.texture.height / SetNum);
            }
        }
    }
    #endregion

    /// <summary>
    /// 保存铺花
    /// </summary>
    public void SavePinhua()
    {
        // A non-null PinhuaMode means the preview edits a pattern already placed; otherwise a new
        // pattern is being made.
        if (PinhuaMode != null) //修改铺花
        {
            if (UIPinhua.GetComponent<PinhuaTypeObject>().Type != PinhuaType.monomer)
            {
                if (UIPinhua != null && WidthInput.text != string.Empty && HeightInput.text != string.Empty)
                {
                    // The textures are read from the slot buttons' images, which ChangeTexture and
                    // SetPinhuaUI keep in step with the preview.
                    Zhuanjiao = ZhuanjiaoBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    Bodaxian = BodaxianBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    // Bodaxian2 is replaced only when the second border slot holds a texture;
                    // otherwise the field keeps its previous value.
                    if (Bodaxian2Btn.Find("ProductImage").GetComponent<RawImage>().texture != null)
                    {
                        Bodaxian2 = Bodaxian2Btn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    }
                    Huapian = HuapianBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;

                    switch (UIPinhua.GetComponent<PinhuaTypeObject>().Type)
                    {
                        case PinhuaType.oneBodaxian:
                            // The input text is divided by 1000, so 1200 becomes 1.2; SetPinhuaUI
                            // multiplies by 1000 for display, so the values round-trip.
                            PinhuaMode.GetComponent<PinhuaChildPosition>().w = float.Parse(WidthInput.text) / 1000f;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().h = float.Parse(HeightInput.text) / 1000f;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().Zhuanjiao = Zhuanjiao;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().Bodaxian = Bodaxian;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().Huapian = Huapian;
                            // Angle is taken from the preview, where RotationHP changed it,
                            // because no field holds it.
                            PinhuaMode.GetComponent<PinhuaChildPosition>().Angle = UIPinhua.GetComponent<PinhuaChildPosition>().Angle;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().BodaxianWidth = BodaxianWidth;
                            PinhuaMode.GetComponent<PinhuaChildPosition>().SetDaZhuanCut(DaZhuanBoDaXian);
                            break;
                        case PinhuaType.twoBodaxian:
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().w = float.Parse(WidthInput.text) / 1000f;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().h = float.Parse(HeightInput.text) / 1000f;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = Zhuanjiao;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().Bodaxian = Bodaxian;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = Bodaxian2;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().Huapian = Huapian;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().Angle = UIPinhua.GetComponent<Pinhua2ChildPosition>().Angle;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = BodaxianWidth;
                            PinhuaMode.GetComponent<Pinhua2ChildPosition>().SetDaZhuanCut(DaZhuanBoDaXian);
                            break;
                    }
                    // Replaces this pattern's entry, matched by name, with a fresh snapshot and
                    // sends the new image to UIController's management list.
                    for (int i = 0; i < PinhuaList.Count; i++)
                    {
                        if (PinhuaList[i].PinhuaObject.name == PinhuaMode.name)
                        {
                            // The snapshot reads PinhuaCamera's render texture, which shows the
                            // preview at this moment.
                            PinhuaList[i] = new PinhuaData(GetRTPixelsPinhuaImage(PublicModeClass.UserMode.PinhuaCamera.GetComponent<Camera>().targetTexture), PinhuaMode);
                            UIController.UIObject.UpdateManagePinhuaImage(PinhuaMode.name, PinhuaList[i].Image);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Monomer edit: each button's texture goes to the material whose index is the
                // button's name, and then the diameter is set from the input divided by 1000.
                if (DiameterInput.text != string.Empty)
                {
                    for (int i = 0; i < ButtonList.childCount; i++)
                    {
                        PinhuaMode.GetComponent<MeshRenderer>().materials[int.Parse(ButtonList.GetChild(i).name)].mainTexture = ButtonList.GetChild(i).transform.Find("ProductImage").GetComponent<RawImage>().texture;
                    }
                    PinhuaMode.GetComponent<PinhuaMonomer>().Diameter = float.Parse(DiameterInput.text) / 1000f;
                    for (int i = 0; i < PinhuaList.Count; i++)
                    {
                        if (PinhuaList[i].PinhuaObject.name == PinhuaMode.name)
                        {
                            PinhuaList[i] = new PinhuaData(GetRTPixelsPinhuaImage(PublicModeClass.UserMode.PinhuaCamera.GetComponent<Camera>().targetTexture), PinhuaMode);
                            UIController.UIObject.UpdateManagePinhuaImage(PinhuaMode.name, PinhuaList[i].Image);
                            break;
                        }
                    }
                }
            }
            // The preview is destroyed in edit mode even when the inputs were empty and nothing
            // was written.
            Destroy(UIPinhua);
        }
        else //创建铺花
        {
            // Create mode only caches the textures and arms CreatPinhua; the object is built on
            // the next click on the floor.
            if (UIPinhua.GetComponent<PinhuaTypeObject>().Type != PinhuaType.monomer)
            {
                if (UIPinhua != null && WidthInput.text != string.Empty && HeightInput.text != string.Empty)
                {
                    Zhuanjiao = ZhuanjiaoBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    Bodaxian = BodaxianBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    if (Bodaxian2Btn.Find("ProductImage").GetComponent<RawImage>().texture != null)
                    {
                        Bodaxian2 = Bodaxian2Btn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    }
                    Huapian = HuapianBtn.Find("ProductImage").GetComponent<RawImage>().texture as Texture2D;
                    CreatPinhua = true;
                }
            }
            else
            {
                // Monomer textures are not cached here, because LoadAssetBundle reads them from
                // ButtonList when it places the object.
                if (DiameterInput.text != string.Empty)
                {
                    CreatPinhua = true;
                }
            }
        }
    }
    private void LateUpdate()
    {
        // On a left click, casts a ray from the main camera for up to 100 units; placement starts
        // only on a hit whose collider is tagged "floor" while CreatPinhua is armed.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);//从摄像机发出到点击坐标的射线
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f) && hit.collider.tag == "floor" && CreatPinhua)
            {
                // The flag is cleared before the coroutine starts, so further clicks during the
                // load do not start a second placement.
                CreatPinhua = false;
                StartCoroutine(LoadAssetBundle(hit));
            }
        }
    }
    /// <summary>
    /// 创建铺花
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadAssetBundle(RaycastHit hit)
    {
        // Loads the bundle that matches the preview's type, instantiates it at the hit point with
        // the settings gathered by SavePinhua, and records it; the preview is destroyed at the end
        // whether or not the load worked.
        GameObject Pinhua = null;
        WWW LoadBundle = null;
        switch (UIPinhua.GetComponent<PinhuaTypeObject>().Type)
        {
            case PinhuaType.oneBodaxian:
                //加载AssetBunlde
                LoadBundle = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph01"));
                yield return LoadBundle;
                // On a load error no object is made, Pinhua stays null and nothing is added to
                // PinhuaList.
                if (string.IsNullOrEmpty(LoadBundle.error))
                {
                    Pinhua = Instantiate(LoadBundle.assetBundle.LoadAsset("ph01")) as GameObject;
                    // Unload(false) releases the bundle but keeps the assets that the new instance
                    // already uses.
                    LoadBundle.assetBundle.Unload(false);
                    // The instance ID suffix makes the name unique, and SavePinhua and
                    // ManagePinhuaUI find list entries by this name.
                    Pinhua.name = "ph01*" + Pinhua.GetInstanceID().ToString();

                    //位置比例
                    Pinhua.GetComponent<PinhuaChildPosition>().w = float.Parse(WidthInput.text) / 1000;
                    Pinhua.GetComponent<PinhuaChildPosition>().h = float.Parse(HeightInput.text) / 1000;
                    //贴图
                    Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = Zhuanjiao;
                    Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian = Bodaxian;
                    Pinhua.GetComponent<PinhuaChildPosition>().Huapian = Huapian;
                    //转缝大小
                    Pinhua.GetComponent<PinhuaChildPosition>().ZF = UIPinhua.GetComponent<PinhuaChildPosition>().ZF;
                    //转缝旋转角度
                    Pinhua.GetComponent<PinhuaChildPosition>().Angle = UIPinhua.GetComponent<PinhuaChildPosition>().Angle;
                    //波打线大小
                    Pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = BodaxianWidth;
                    //是否大转波打线
                    Pinhua.GetComponent<PinhuaChildPosition>().IsDaZhuanCut = DaZhuanBoDaXian;
                    //位置
                    Pinhua.transform.position = new Vector3(hit.point.x, hit.point.y + 0.001f, hit.point.z);
                    // The pattern is flattened to 0.001 on Y and raised 0.001 above the hit point,
                    // so it lies just over the floor.
                    Pinhua.transform.localScale = new Vector3(1f, 0.001f, 1f);
                    // Initialize runs last, after every size, texture and setting above has been
                    // assigned.
                    Pinhua.GetComponent<PinhuaChildPosition>().Initialize();
                }
                break;
            case PinhuaType.twoBodaxian:
                LoadBundle = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph02"));
                yield return LoadBundle;
                if (string.IsNullOrEmpty(LoadBundle.error))
                {
                    Pinhua = Instantiate(LoadBundle.assetBundle.LoadAsset("ph02")) as GameObject;
                    LoadBundle.assetBundle.Unload(false);
                    Pinhua.name = "ph02*" + Pinhua.GetInstanceID().ToString();

                    //位置比例
                    Pinhua.GetComponent<Pinhua2ChildPosition>().w = float.Parse(WidthInput.text) / 1000;
                    Pinhua.GetComponent<Pinhua2ChildPosition>().h = float.Parse(HeightInput.text) / 1000;
                    //贴图
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = Zhuanjiao;
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = Bodaxian;
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = Bodaxian2;
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian = Huapian;
                    //转缝大小
                    Pinhua.GetComponent<Pinhua2ChildPosition>().ZF = UIPinhua.GetComponent<Pinhua2ChildPosition>().ZF;
                    //转缝旋转角度
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Angle = UIPinhua.GetComponent<Pinhua2ChildPosition>().Angle;
                    //波打线大小
                    Pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = BodaxianWidth;
                    //是否大转波打线
                    Pinhua.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut = DaZhuanBoDaXian;
                    //位置
                    Pinhua.transform.position = new Vector3(hit.point.x, hit.point.y + 0.001f, hit.point.z);
                    Pinhua.transform.localScale = new Vector3(1f, 0.001f, 1f);
                    Pinhua.GetComponent<Pinhua2ChildPosition>().Initialize();
                }
                break;
            case PinhuaType.monomer:
                //加载AssetBunlde
                LoadBundle = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + UIPinhua.name));
                // In create mode the preview's name is the bundle name set by CreatPinhuaUI, so
                // the bundle and the asset are loaded under that name.
                yield return LoadBundle;
                if (string.IsNullOrEmpty(LoadBundle.error))
                {
                    Pinhua = Instantiate(LoadBundle.assetBundle.LoadAsset(UIPinhua.name)) as GameObject;
                    LoadBundle.assetBundle.Unload(false);
                    Pinhua.name = UIPinhua.name + "*" + Pinhua.GetInstanceID().ToString();

                    //材质
                    for (int m = 0; m < ButtonList.childCount; m++)
                    {
                        // Same mapping as in SavePinhua: each child's name gives the material
                        // index that receives its texture.
                        Pinhua.GetComponent<MeshRenderer>().materials[int.Parse(ButtonList.GetChild(m).name)].mainTexture = ButtonList.GetChild(m).transform.Find("ProductImage").GetComponent<RawImage>().texture;
                    }
                    Pinhua.GetComponent<PinhuaMonomer>().Diameter = float.Parse(DiameterInput.text) / 1000f;
                    // Monomers keep their scale and are raised 0.01 instead of being flattened.
                    Pinhua.transform.position = new Vector3(hit.point.x, hit.point.y + 0.01f, hit.point.z);
                }
                break;
        }

        CreatPinhua = false;
        if (Pinhua != null)
        {
            // The new object becomes PinhuaMode, so a following SavePinhua edits it instead of
            // creating another.
            PinhuaMode = Pinhua;
            // The snapshot reads PinhuaCamera now, while the preview that is destroyed below is
            // still shown.
            PinhuaList.Add(new PinhuaData(GetRTPixelsPinhuaImage(PublicModeClass.UserMode.PinhuaCamera.GetComponent<Camera>().targetTexture), Pinhua));
        }

        Destroy(UIPinhua);
    }

    private Texture2D GetRTPixelsPinhuaImage(RenderTexture rt)
    {
        // ReadPixels copies from the active render texture, so rt is made active for the read and
        // the active slot is reset afterward.
        RenderTexture.active = rt;
        int width = rt.width;
        int height = rt.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        RenderTexture.active = null;
        tex.anisoLevel = 16;
        tex.filterMode = FilterMode.Trilinear;

        // Apply uploads the read pixels; the texture is then passed to
        // ImageTool.ZoomTextureByTexture with a size of 120 by 120.
        tex.Apply();

        return ImageTool.ZoomTextureByTexture(tex, 120, 120, false, false);
    }

    /// <summary>
    /// 判断是否打开大转波打线
    /// </summary>
    /// <param name="Tog"></param>
    public void DaWenLiCut_Change(Toggle Tog)
    {
        // The value is stored for later saves and creations and is applied at once to the preview
        // through whichever position component it has.
        DaZhuanBoDaXian = Tog.isOn;
        if (UIPinhua != null)
        {
            if (UIPinhua.GetComponent<PinhuaChildPosition>() != null)
            {
                UIPinhua.GetComponent<PinhuaChildPosition>().SetDaZhuanCut(DaZhuanBoDaXian);
            }
            else if (UIPinhua.GetComponent<Pinhua2ChildPosition>() != null)
            {
                UIPinhua.GetComponent<Pinhua2ChildPosition>().SetDaZhuanCut(DaZhuanBoDaXian);
            }
        }
    }

    /// <summary>
    /// 清楚默认铺花贴图列表
    /// </summary>
    public void ClearDefault()
    {
        // Only the cached fields are cleared; the slot images keep their textures.
        Zhuanjiao = null;
        Bodaxian = null;
        Bodaxian2 = null;
        Huapian = null;
    }
    /// <summary>
    /// 清理单体铺花贴图列表
    /// </summary>
    public void ClearMonomer()
    {
        ClearList(ButtonList);
    }

    /// <summary>
    /// 创建单体模型的按钮列表
    /// </summary>
    public void CreatMonomerButtonList()
    {
        // Rebuilds the slot buttons for the preview mesh. Only materials whose shader is
        // "Unlit/Texture" get a button, named by the material index and labelled index + 1, so the
        // names can skip numbers.
        ClearList(ButtonList);
        for (int i = 0; i < UIPinhua.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            if (UIPinhua.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
            {
                Texture2D Texture = UIPinhua.GetComponent<MeshRenderer>().materials[i].mainTexture as Texture2D;
                // Each button is made from the Resources prefab "Prefabs/MonomerUIBtnBase" and
                // parented without keeping its world position.
                GameObject ButtonBase = Instantiate(Resources.Load("Prefabs/MonomerUIBtnBase")) as GameObject;
                ButtonBase.name = i.ToString();
                ButtonBase.transform.SetParent(ButtonList, false);
                ButtonBase.transform.localScale = new Vector3(1f, 1f, 1f);
                ButtonBase.transform.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                RawImage Target = ButtonBase.transform.Find("ProductImage").GetComponent<RawImage>();
                Target.texture = Texture;

                float SetNum = Mathf.Max(Target.texture.width / 80f, Target.texture.height / 80f);
                Target.GetComponent<RectTransform>().sizeDelta = new Vector2(Target.texture.width / SetNum, Target.texture.height / SetNum);

                // All buttons share the list's ToggleGroup, and each reports changes to
                // MonomerButton_ValueChange.
                ButtonBase.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                ButtonBase.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(MonomerButton_ValueChange);
                // Only the button for material 0 is turned on; if material 0 uses a different
                // shader, no button starts selected and MonomerIndex keeps its earlier value.
                if (i == 0)
                {
                    ButtonBase.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    ButtonBase.GetComponent<Toggle>().isOn = false;
                }

                Texture = null;
            }
        }
        // Frees the assets that are no longer referenced now that the old buttons have been
        // cleared.
        Resources.UnloadUnusedAssets();
    }

    void MonomerButton_ValueChange(Toggle Tog)
    {
        // The toggle's name is the material index given to it in CreatMonomerButtonList.
        MonomerIndex = int.Parse(Tog.name);
    }

    #region 产品主界面铺花操作
    /// <summary>
    /// 用户创建铺花界面
    /// </summary>
    /// <param name="name"></param>
    public void CreatPinHua(string name)
    {
        // Stops every coroutine still running on this component, including a pending load, before
        // the new preview starts loading.
        StopAllCoroutines();
        StartCoroutine(CreatPinhuaUI(name));
    }
    private IEnumerator CreatPinhuaUI(string PinhuaName)
    {
        // Cancels any armed placement and removes the old preview; a null PinhuaMode puts
        // SavePinhua in create mode.
        CreatPinhua = false;
        if (UIPinhua != null)
        {
            Destroy(UIPinhua);
        }
        PinhuaMode = null;
        WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + PinhuaName));
        yield return LoadAsset;
        if (string.IsNullOrEmpty(LoadAsset.error))
        {
            // The object takes the bundle name, which LoadAssetBundle uses to load monomers again
            // when placing them.
            GameObject go = Instantiate(LoadAsset.assetBundle.LoadAsset(PinhuaName)) as GameObject;
            LoadAsset.assetBundle.Unload(false);
            go.name = PinhuaName;
            // UpdateZF true takes the joint setting from ZFController and the current border
            // width.
            SetPinhuaUI(go, true);

        }
        else
        {
            // On a load error the method only logs and shows a message box, so no preview exists
            // afterward.
            Debug.Log(LoadAsset.error + "\n" + GlobalClass.GetAssetBunlde_Path() + "/" + this.name);
            UguiMessageBox.Show("提示", "缺少文件，加载失败");
        }
    }

    /// <summary>
    /// 铺花管理界面
    /// </summary>
    /// <param name="PinhuaName"></param>
    public void ManagePinhuaUI(string PinhuaName)
    {
        // Finds the placed pattern by name, clones it as the preview and points PinhuaMode at the
        // original, so SavePinhua writes back to it.
        for (int i = 0; i < PinhuaList.Count; i++)
        {
            if (PinhuaList[i].PinhuaObject.name == PinhuaName)
            {
                CreatPinhua = false;
                if (UIPinhua != null)
                {
                    Destroy(UIPinhua);
                }
                PinhuaMode = null;
                GameObject go = Instantiate(PinhuaList[i].PinhuaObject) as GameObject;
                go.name = PinhuaName;
                PinhuaMode = PinhuaList[i].PinhuaObject;
                // UpdateZF false copies the joint setting and border width from the placed
                // pattern.
                SetPinhuaUI(go, false);

                break;
            }
        }
    }

    private void SetPinhuaUI(GameObject go, bool UpdateZF = false)
    {
        // The preview is parented to the preview root at its origin and flattened to 0.01 on Y.
        go.transform.SetParent(PublicModeClass.UserMode.PinhuaObject);
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = new Vector3(1f, 0.01f, 1f);

        switch (go.GetComponent<PinhuaTypeObject>().Type)
        {
            case PinhuaType.oneBodaxian:
                PublicModeClass.UserMode.PinhuaCamera.orthographicSize = 0.6f;
                DefaultPanel.SetActive(true);
                MonomerPanel.SetActive(false);

                // The inputs show the real size before w and h are replaced by the preview size
                // below; swapping the order would show the preview size instead.
                WidthInput.text = (go.GetComponent<PinhuaChildPosition>().w * 1000f).ToString();
                HeightInput.text = (go.GetComponent<PinhuaChildPosition>().h * 1000f).ToString();

                // Each slot button is made visible first, and BoDaXian02 is then hidden for
                // one-border patterns.
                for (int i = 0; i < PinhuaUITextureList.Length; i++)
                {
                    PinhuaUITextureList[i].gameObject.SetActive(true);
                    switch (PinhuaUITextureList[i].name)
                    {
                        case "ZhuanJiao":
                            // The ZhuanJiao slot is selected each time a preview is set up.
                            PinhuaUITextureList[i].GetComponent<Toggle>().isOn = true;
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<PinhuaChildPosition>().Zhuanjiao;
                            break;
                        case "Huapian":
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<PinhuaChildPosition>().Huapian;
                            break;
                        case "BoDaXian01":
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<PinhuaChildPosition>().Bodaxian;
                            break;
                        case "BoDaXian02":
                            PinhuaUITextureList[i].gameObject.SetActive(false);
                            break;
                    }
                }
                // The preview is drawn at a fixed 0.8 with camera size 0.6; the real size lives
                // only in the inputs until SavePinhua reads them.
                go.GetComponent<PinhuaChildPosition>().w = 0.8f;
                go.GetComponent<PinhuaChildPosition>().h = 0.8f;
                if (UpdateZF)
                {
                    go.GetComponent<PinhuaChildPosition>().ZF = ZFController.Init.GetZhuanFeng();
                    go.GetComponent<PinhuaChildPosition>().BodaxianWidth = BodaxianWidth;
                }
                else
                {
                    // Edit mode reads PinhuaMode, which ManagePinhuaUI sets before calling this
                    // method.
                    go.GetComponent<PinhuaChildPosition>().ZF = PinhuaMode.GetComponent<PinhuaChildPosition>().ZF;
                    go.GetComponent<PinhuaChildPosition>().BodaxianWidth = PinhuaMode.GetComponent<PinhuaChildPosition>().BodaxianWidth;
                }
                go.GetComponent<PinhuaChildPosition>().Initialize();
                // Brings the toggle into line with the preview's own setting.
                DaZhuanCutToggle.isOn = go.GetComponent<PinhuaChildPosition>().IsDaZhuanCut;
                UIPinhua = go;

                break;
            case PinhuaType.twoBodaxian:
                PublicModeClass.UserMode.PinhuaCamera.orthographicSize = 1.4f;
                DefaultPanel.SetActive(true);
                MonomerPanel.SetActive(false);

                WidthInput.text = (go.GetComponent<Pinhua2ChildPosition>().w * 1000f).ToString();
                HeightInput.text = (go.GetComponent<Pinhua2ChildPosition>().h * 1000f).ToString();

                // Re-showing every slot here undoes the hiding of BoDaXian02 left by an earlier
                // one-border preview.
                for (int i = 0; i < PinhuaUITextureList.Length; i++)
                {
                    PinhuaUITextureList[i].gameObject.SetActive(true);
                    switch (PinhuaUITextureList[i].name)
                    {
                        case "ZhuanJiao":
                            PinhuaUITextureList[i].GetComponent<Toggle>().isOn = true;
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<Pinhua2ChildPosition>().Zhuanjiao;
                            break;
                        case "Huapian":
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<Pinhua2ChildPosition>().Huapian;
                            break;
                        case "BoDaXian01":
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<Pinhua2ChildPosition>().Bodaxian;
                            break;
                        case "BoDaXian02":
                            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = go.GetComponent<Pinhua2ChildPosition>().Bodaxian2;
                            break;
                    }
                }
                // Two-border previews use a fixed 2.4 with camera size 1.4.
                go.GetComponent<Pinhua2ChildPosition>().w = 2.4f;
                go.GetComponent<Pinhua2ChildPosition>().h = 2.4f;
                if (UpdateZF)
                {
                    go.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = BodaxianWidth;
                    go.GetComponent<Pinhua2ChildPosition>().ZF = ZFController.Init.GetZhuanFeng();
                }
                else
                {
                    go.GetComponent<Pinhua2ChildPosition>().ZF = PinhuaMode.GetComponent<Pinhua2ChildPosition>().ZF;
                    go.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = PinhuaMode.GetComponent<Pinhua2ChildPosition>().BodaxianWidth;
                }
                go.GetComponent<Pinhua2ChildPosition>().Initialize();
                DaZhuanCutToggle.isOn = go.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut;
                UIPinhua = go;
                break;
            case PinhuaType.monomer:
                // In edit mode the input shows the placed object's diameter, otherwise the
                // prefab's, multiplied by 1000.
                DiameterInput.text = PinhuaMode != null ? (PinhuaMode.GetComponent<PinhuaMonomer>().Diameter * 1000f).ToString() : (go.GetComponent<PinhuaMonomer>().Diameter * 1000f).ToString();
                // The camera size comes from the prefab's own PinhuaTypeObject.
                PublicModeClass.UserMode.PinhuaCamera.orthographicSize = go.GetComponent<PinhuaTypeObject>().PinhuaCameraSize;
                DefaultPanel.SetActive(false);
                MonomerPanel.SetActive(true);
                UIPinhua = go;
                // UIPinhua must be set before this call, because the button list is built from its
                // materials.
                CreatMonomerButtonList();
                break;
        }
    }


    /// <summary>
    /// 删除铺花模型
    /// </summary>
    public void DeletePinhua()
    {
        // Finds the list entry by reference to PinhuaMode.
        int pinhuaIndex = 0;
        for (int i = 0; i < PinhuaList.Count; i++)
        {
            if (PinhuaList[i].PinhuaObject == PinhuaMode)
            {
                pinhuaIndex = i;
                break;
            }
        }
        // The management UI entry is removed by name before PinhuaMode is cleared.
        UIController.UIObject.DeletePinhua(PinhuaMode.name);
        Destroy(PinhuaMode);
        Destroy(UIPinhua);
        PinhuaMode = null;
        Zhuanjiao = null;
        Bodaxian = null;
        Bodaxian2 = null;
        Huapian = null;
        // Empties the default slot images so the next pattern starts with blank slots.
        for (int i = 0; i < PinhuaUITextureList.Length; i++)
        {
            PinhuaUITextureList[i].Find("ProductImage").GetComponent<RawImage>().texture = null;
        }
        PinhuaList.RemoveAt(pinhuaIndex);
        ClearMonomer();
    }
    #endregion

    /// <summary>
    /// 清理列表
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List)
    {
        // Destroy takes effect at the end of the frame, so childCount does not change during the
        // loop; DetachChildren then empties the list at once, so buttons added in the same frame
        // are not mixed with the old ones in Find and GetChild.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    public void RandomTexture()
    {
        // Shuffles the textures among the monomer's slots; GetTextures returns the textures and
        // puts the matching slot indices in Index.
        if (UIPinhua != null)
        {
            List<int> Index;
            List<Texture2D> Textures = UIPinhua.GetComponent<PinhuaMonomer>().GetTextures(out Index);
            List<Texture2D> Random = new List<Texture2D>();
            // With fewer than two slots there is nothing to shuffle.
            if (Index.Count < 2)
            {
                return;
            }
            else if (Index.Count == 2)
            {
                // With exactly two slots, the textures are swapped instead of drawn at random.
                Random.Add(Textures[1]);
                Random.Add(Textures[0]);
            }
            else if (Index.Count > 2)
            {
                // With more slots, each pass picks one remaining texture at random and removes it,
                // so none repeats; for example, [A,B,C] may become [C,A,B]. The integer Range
                // excludes its upper bound.
                for (int i = 0; i < Index.Count; i++)
                {
                    int Index01 = UnityEngine.Random.Range(0, Textures.Count);
                    Random.Add(Textures[Index01]);
                    Textures.RemoveAt(Index01);
                }
            }
            // Each texture goes to its slot on the mesh and to the button named with that index,
            // and the thumbnail is resized as in ChangeTexture.
            for (int i = 0; i < Index.Count; i++)
            {
                UIPinhua.GetComponent<PinhuaMonomer>().ChangeTexture(Index[i], Random[i]);
                RawImage ImageTexture = ButtonList.Find(Index[i].ToString()).transform.Find("ProductImage").GetComponent<RawImage>();
                ImageTexture.texture = Random[i];
                float SetNum = Mathf.Max(ImageTexture.texture.width / 80f, ImageTexture.texture.height / 80f);
                ImageTexture.GetComponent<RectTransform>().sizeDelta = new Vector2(ImageTexture.texture.width / SetNum, ImageTexture.texture.height / SetNum);
            }
        }
    }
    //选择产品
    public void SelectProduct()
    {
        // Opens the product picker with as many items as there are slot buttons; the chosen IDs
        // come back to SelectProduct_CallBack.
        ProductViewer.Show(ButtonList.childCount, SelectProduct_CallBack);
    }
    private void SelectProduct_CallBack(ArrayList Items)
    {
        // The coroutine is started by name, and StopAllCoroutines in CreatPinHua also ends it.
        StartCoroutine("ILoadProduct", Items);
    }
    private IEnumerator ILoadProduct(ArrayList Items)
    {
        // The i-th picked item goes to the i-th button, whose name gives the material index.
        for (int i = 0; i < Items.Count; i++)
        {
            int Index = int.Parse(ButtonList.GetChild(i).name);
            string ProductId = Items[i].ToString();
            // Product IDs missing from GlobalClass.Products are skipped.
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData Data = GlobalClass.Products[ProductId];

                // Each image is loaded from the product's PavPath, one load at a time, waiting for
                // each to finish.
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Data.PavPath));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D t = LoadTexture.texture;
                    // The texture is named with the product ID.
                    t.name = Data.Id;
                    UIPinhua.GetComponent<PinhuaMonomer>().ChangeTexture(Index, t);
                    // The button image is found through the path "index/ProductImage".
                    RawImage ImageTexture = ButtonList.Find(Index + "/ProductImage").GetComponent<RawImage>();
                    ImageTexture.texture = t;
                    float SetNum = Mathf.Max(ImageTexture.texture.width / 80f, ImageTexture.texture.height / 80f);
                    ImageTexture.GetComponent<RectTransform>().sizeDelta = new Vector2(ImageTexture.texture.width / SetNum, ImageTexture.texture.height / SetNum);
                }
            }
        }
        // Unused assets are freed once, after all the loads have finished.
        Resources.UnloadUnusedAssets();
    }
}
