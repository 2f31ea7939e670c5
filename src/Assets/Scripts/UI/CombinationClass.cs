/*
 * Drives the combination-tiling editor. It loads a pattern model from a local asset bundle,
 * renders it through dedicated cameras into RawImages, and lists one toggle button per
 * "Unlit/Texture" material so the user can pick a slot. Type selects one of two modes: huapian
 * uses a single model under CombinationCamera, while zjbdx loads a corner model and a border model
 * that share material indices, so each texture edit is applied to both. Button names hold the
 * material index, which ties ChangeTexture, RandomTexture and ILoadProduct back to the mesh.
 * Saving reads the camera render textures back into Texture2D, writes JPG files named from the
 * model and texture names, and closes the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 类功能:组合铺贴
/// </summary>
public class CombinationClass : MonoBehaviour
{
    /// <summary>
    /// 花片组合模型
    /// </summary>
    public GameObject CombinationHuapianMode;
    /// <summary>
    /// 转角组合模型
    /// </summary>
    [NonSerialized]
    public GameObject CombinationZhuanjiaoMode;
    /// <summary>
    /// 波打线组合模型
    /// </summary>
    [NonSerialized]
    public GameObject CombinationBodaxianMode;
    /// <summary>
    /// 是否改变了组合贴图,使保存按钮状态改变
    /// </summary>
    [NonSerialized]
    public bool IsChangeTexture = false;
    /// <summary>
    /// 选中贴图按钮
    /// </summary>
    [NonSerialized]
    public GameObject SelectTexture;
    #region MyPublic
    /// <summary>
    /// 所有UI的父类
    /// </summary>
    public Canvas CanvasObject;
    ///<summary>
    /// 组合铺贴滚动条
    ///</summary>
    public RectTransform ComBinationObject;
    /// <summary>
    /// 转角组合面板
    /// </summary>
    public RectTransform ZhuanjiaoObject;
    /// <summary>
    /// 波打线组合面板
    /// </summary>
    public RectTransform BodaxianObject;
    /// <summary>
    /// 尺寸和类型UI
    /// </summary>
    public RectTransform SizeAndType;
    /// <summary>
    /// 转角波打线参考平面
    /// </summary>
    public RectTransform ZjBaxPanelObject;
    /// <summary>
    /// 按钮的集合
    /// </summary>
    public RectTransform ButtonList;
    /// <summary>
    /// 组合铺贴类型
    /// </summary>
    public CombinationType Type;
    /// <summary>
    /// 是否转图成功
    /// </summary>
    public bool IsChangedTexture = false;
    /// <summary>
    /// 静态实例
    /// </summary>
    public static CombinationClass CmbObject;
    #endregion
    #region MyPrivate
    /// <summary>
    /// 模型名称
    /// </summary>
    private string ModeName = string.Empty;
    /// <summary>
    /// 图片保存宽度
    /// </summary>
    private MYUI.MyInputField WidthInputField;
    /// <summary>
    /// 图片保存高度
    /// </summary>
    private MYUI.MyInputField HeightInputField;
    /// <summary>
    /// 保存图片类型的列表
    /// </summary>
    private RectTransform TypeList;
    #endregion
    #region SystemMethod
    /// <summary>
    /// Sets the static instance in Awake, so other scripts can reach CmbObject in their own Start,
    /// which Unity runs after every Awake.
    /// </summary>
    private void Awake()
    {
        CmbObject = this;
    }

    private void Start()
    {
        // These two RawImages show whatever the corner and border cameras render, so any model
        // parented under those cameras appears here without further wiring.
        ZhuanjiaoObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.ZhuanjiaoCamera.GetComponent<Camera>().targetTexture;
        BodaxianObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.BodaxianCamera.GetComponent<Camera>().targetTexture;
        // Both preview panels start hidden; LoadCombinationMode shows the one that matches Type
        // once a model has loaded.
        ZjBaxPanelObject.gameObject.SetActive(false);
        ComBinationObject.gameObject.SetActive(false);
        // The input fields and the type list are found by child path under SizeAndType; if those
        // children are renamed, Find returns null and the later GetComponent call throws.
        WidthInputField = SizeAndType.Find("Width/WidthInputField").GetComponent<MYUI.MyInputField>();
        HeightInputField = SizeAndType.Find("Height/HeightInputField").GetComponent<MYUI.MyInputField>();
        TypeList = SizeAndType.Find("List").GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        // Detaches the camera render textures from the RawImages when this component is destroyed.
        ZhuanjiaoObject.GetComponent<RawImage>().texture = null;
        BodaxianObject.GetComponent<RawImage>().texture = null;
        ComBinationObject.GetComponent<RawImage>().texture = null;
    }
    #endregion
    /// <summary>
    /// 创建模型
    /// </summary>
    /// <param name="name">模型名称</param>
    public void CreatCombinationMode(string name)
    {
        // A request for the model that is already loaded is ignored. ClearCombination resets
        // ModeName to empty, so the clear must run before the new name is stored; after a clear, a
        // request for the same name loads it again.
        if (name != ModeName)
        {
            //清除模型和相机
            ClearCombination();
            ModeName = name;
            // Loading runs as a coroutine because the bundle is read asynchronously through WWW;
            // buttons and previews are built only after the file has arrived.
            StartCoroutine(LoadCombinationMode(name));
        }
    }

    /// <summary>
    /// 加载组合铺贴模型
    /// </summary>
    /// <param name="name">产品ID</param>
    private IEnumerator LoadCombinationMode(string name)
    {
        // Both branches read the bundle file named by name from the asset bundle folder. A
        // non-empty WWW error shows a message box and leaves that mode's preview hidden.
        WWW LoadAsset = null;
        switch (Type)
        {
            case CombinationType.huapian:
                SizeAndType.gameObject.SetActive(true);
                ZjBaxPanelObject.gameObject.SetActive(false);
                // Resets the flag so a freshly loaded pattern is not written to disk on save until
                // at least one slot's texture has been replaced.
                IsChangedTexture = false;
                LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + name));
                yield return LoadAsset;
                if (String.IsNullOrEmpty(LoadAsset.error))
                {
                    GameObject Combination = Instantiate(LoadAsset.assetBundle.LoadAsset(name)) as GameObject;
                    // Unload(false) frees the bundle file but keeps the instantiated model and the
                    // assets it already uses.
                    LoadAsset.assetBundle.Unload(false);
                    Combination.name = name;
                    // The CombinationMode component on the model gives the pixel size of the
                    // render target, so the capture has the pattern's own resolution before it is
                    // rescaled on save.
                    int CombinationWidth = Combination.GetComponent<CombinationMode>().Width;
                    int CombinationHeight = Combination.GetComponent<CombinationMode>().Height;
                    // Reuses the camera's render texture when its size already matches and creates
                    // a new one only when width or height differ. For example, an existing 512x512
                    // target is kept for a 512x512 pattern, but a 1024x512 pattern gets a new
                    // target.
                    if (PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture != null)
                    {
                        var OldWidth = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.width;
                        var OldHeight = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.height;
                        if (OldWidth != CombinationWidth || OldHeight != CombinationHeight)
                        {
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture = new RenderTexture(CombinationWidth, CombinationHeight, 24, RenderTextureFormat.ARGB32);
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.anisoLevel = 16;
                            PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.filterMode = FilterMode.Trilinear;
                        }
                    }
                    else
                    {
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture = new RenderTexture(CombinationWidth, CombinationHeight, 24, RenderTextureFormat.ARGB32);
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.anisoLevel = 16;
                        PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture.filterMode = FilterMode.Trilinear;
                    }
                    //整体贴图
                    ComBinationObject.GetComponent<RawImage>().texture = PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture;
                    CombinationHuapianMode = Combination;
                    // Parents the model without keeping its world position and places it 5 units
                    // in front of the camera so it falls inside the view.
                    Combination.transform.SetParent(PublicModeClass.UserMode.CombinationCamera, false);
                    Combination.transform.localPosition = new Vector3(0, 0, 5);
                    Combination.transform.localScale = new Vector3(1, 1, 1);
                    // Adds one button per material whose shader is "Unlit/Texture". The button
                    // name is the material index i and the label shows i + 1, so material 0
                    // appears as "1".
                    for (int i = 0; i < Combination.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        //使用Standrand会使按钮颜色也发生变化，所以只保存贴图材质
                        if (Combination.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                        {
                            GameObject TextureObject = Instantiate(Resources.Load("Prefabs/CombinationUIBtnBase")) as GameObject;
                            TextureObject.name = i.ToString();
                            TextureObject.transform.SetParent(ButtonList, false);
                            TextureObject.transform.localScale = new Vector3(1, 1, 1);
                            TextureObject.transform.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                            RawImage raw = TextureObject.transform.Find("ProductImage").GetComponent<RawImage>();
                            raw.texture = Combination.GetComponent<MeshRenderer>().materials[i].mainTexture;
                            // Scales the thumbnail so its longer side is 80 while keeping the
                            // aspect ratio. A 400x200 texture gives Yu = 5 and a size of 80x40; a
                            // 100x300 texture gives Yu = 3.75 and about 26.7x80.
                            var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
                            raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
                            // Sharing one ToggleGroup keeps a single slot selected, and
                            // Texture_Click records which slot that is.
                            TextureObject.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                            TextureObject.GetComponent<ToggleValueChange>().ValueChange += Texture_Click;
                            // Preselects only material 0, so when material 0 uses another shader,
                            // no button starts switched on here.
                            if (i == 0)
                            {
                                TextureObject.GetComponent<Toggle>().isOn = true;
                                SelectTexture = TextureObject;
                            }
                            else
                            {
                                TextureObject.GetComponent<Toggle>().isOn = false;
                            }
                        }
                    }
                    ComBinationObject.gameObject.SetActive(true);
                }
                else
                {
                    UguiMessageBox.Show("提示", "缺少文件，加载失败");
                }
                break;
            case CombinationType.zjbdx:
                SizeAndType.gameObject.SetActive(false);
                // Corner-and-border mode hides the huapian size panel and preview;
                // ZjBaxPanelObject is shown only after both models have loaded.
                ComBinationObject.gameObject.SetActive(false);
                LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + name));
                yield return LoadAsset;
                if (String.IsNullOrEmpty(LoadAsset.error))
                {
                    //模型名称
                    string ModeName = name.Replace("zjbdx", string.Empty);
                    GameObject ZhuanjiaoMode = Instantiate(LoadAsset.assetBundle.LoadAsset("Zhuanjiao" + ModeName)) as GameObject;
                    ZhuanjiaoMode.name = "zj" + ModeName;
                    CombinationZhuanjiaoMode = ZhuanjiaoMode;
                    // SetParent keeps the world position here; the next line then sets
                    // localPosition to put the model 5 units in front of the corner camera.
                    ZhuanjiaoMode.transform.SetParent(PublicModeClass.UserMode.ZhuanjiaoCamera);
                    ZhuanjiaoMode.transform.localPosition = new Vector3(0, 0, 5);
                    for (int i = 0; i < ZhuanjiaoMode.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (ZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                        {
                            // Replaces the material's shader with the shader of the same name
                            // found in the running player.
                            ZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find("Unlit/Texture");
                            GameObject TextureObject = Instantiate(Resources.Load("Prefabs/CombinationUIBtnBase")) as GameObject;
                            TextureObject.name = i.ToString();
                            TextureObject.transform.SetParent(ButtonList, false);
                            TextureObject.transform.localScale = new Vector3(1, 1, 1);
                            RawImage raw = TextureObject.transform.Find("ProductImage").GetComponent<RawImage>();
                            raw.texture = ZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture;
                            var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
                            raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
                            TextureObject.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                            TextureObject.GetComponent<ToggleValueChange>().ValueChange += Texture_Click;
                            if (i == 0)
                            {
                                TextureObject.GetComponent<Toggle>().isOn = true;
                                SelectTexture = TextureObject;
                            }
                            else
                            {
                                TextureObject.GetComponent<Toggle>().isOn = false;
                            }
                        }
                    }
                    //加载波打线
                    GameObject BodaxianMode = Instantiate(LoadAsset.assetBundle.LoadAsset("Bodaxian" + ModeName)) as GameObject;
                    BodaxianMode.name = "bdx" + ModeName;
                    // Reassigns the shader by name on every border material, not only on the
                    // Unlit/Texture ones.
                    for (int i = 0; i < BodaxianMode.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        BodaxianMode.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find(BodaxianMode.GetComponent<MeshRenderer>().materials[i].shader.name);
                    }
                    CombinationBodaxianMode = BodaxianMode;
                    BodaxianMode.transform.SetParent(PublicModeClass.UserMode.BodaxianCamera);
                    BodaxianMode.transform.localPosition = new Vector3(0, 0, 5);
                    //卸载AssetBundle包
                    LoadAsset.assetBundle.Unload(false);
                    ZjBaxPanelObject.gameObject.SetActive(true);
                }
                else
                {
                    UguiMessageBox.Show("提示", "缺少文件，加载失败");
                }
                break;
        }
        // Runs after either branch, success or failure, to release assets that are no longer
        // referenced.
        LoadAsset = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 当产品选择完成后
    /// </summary>
    public void ChangeTexture()
    {
        // Does nothing until a slot has been selected, either through Texture_Click or by the
        // preselection at load.
        if (SelectTexture != null)
        {
            //改贴图时要更改相应的RawImage的贴图
            RawImage raw = SelectTexture.GetComponent<RectTransform>().Find("ProductImage").GetComponent<RawImage>();
            // Takes the texture most recently chosen in TextureController and shows it on the
            // selected button.
            raw.texture = TextureController.UserTexture.SelectTexture;
            //看是否宽大于高，如果大于高的话要红色的方框里居中，如果不是贴墙边，这里我认为纸皮砖的宽高比是80：40，所以选择一张大图时，我认为设这张图的宽高都为80
            var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
            raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
            switch (Type)
            {
                case CombinationType.huapian:
                    IsChangedTexture = true;
                    // The button name is the material index set at load, so parsing it finds the
                    // material to retexture. In huapian mode this also marks the pattern as
                    // changed, which lets saving write its JPG.
                    CombinationHuapianMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    break;
                case CombinationType.zjbdx:
                    // Applies the same index to corner and border, relying on both meshes listing
                    // their materials in the same order.
                    CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[int.Parse(SelectTexture.name)].mainTexture = TextureController.UserTexture.SelectTexture;
                    break;
            }
        }
    }
    /// <summary>
    /// 选择贴图
    /// </summary>
    public void Texture_Click(Toggle Tog)
    {
        // Ignores toggles being switched off. The toggle group turns the old slot off and the new
        // slot on, and only the new slot updates SelectTexture.
        if (Tog.isOn)
        {
            SelectTexture = Tog.gameObject;
        }
    }
    /// <summary>
    /// 保存组合
    /// </summary>
    public void SaveHuaPian_Click()
    {
        // Computes a scale factor against a 768-pixel-high reference; for example, 1080 / 768 =
        // 1.40625. It is passed on to the capture coroutines.
        float screenzoom = (float)Screen.height / 768f;
        switch (Type)
        {
            case CombinationType.huapian:
                StartCoroutine(getHuapianTexture(screenzoom));
                break;
            case CombinationType.zjbdx:
                StartCoroutine(getZjBdxTexture(screenzoom));
                break;
        }
    }
    /// <summary>
    /// 获取花片图片
    /// </summary>
    private IEnumerator getHuapianTexture(float screenzoom)
    {
        // Both size fields must be filled and each value must lie in 1..4000; otherwise a message
        // names the failing field and nothing is saved. Text that int.Parse cannot read makes it
        // throw, which ends the coroutine.
        if (WidthInputField.text != string.Empty)
        {
            if (HeightInputField.text != string.Empty)
            {
                int width = int.Parse(WidthInputField.text);
                int height = int.Parse(HeightInputField.text);
                if (width > 0 && width <= 4000)
                {
                    if (height > 0 && height <= 4000)
                    {
                        // The saved type defaults to "public" and becomes the name of the first
                        // switched-on toggle under TypeList.
                        string type = "public";
                        for (int i = 0; i < TypeList.childCount; i++)
                        {
                            if (TypeList.GetChild(i).GetComponent<Toggle>().isOn)
                            {
                                type = TypeList.GetChild(i).name;
                                break;
                            }
                        }
                        // Waits one frame so the combination camera has rendered the latest
                        // texture changes into its target before it is read back.
                        yield return null;
                        Texture2D SaveTexture = GetRTPixels(PublicModeClass.UserMode.CombinationCamera.GetComponent<Camera>().targetTexture);
                        // The capture has the render texture's size and is rescaled to the
                        // requested width and height before JPG encoding.
                        SaveTexture = ImageTool.ZoomTextureByTexture(SaveTexture, width, height);
                        byte[] byt = SaveTexture.EncodeToJPG();
                        if (!Directory.Exists(GlobalClass.GetZDYHP_Path()))
                        {
                            Directory.CreateDirectory(GlobalClass.GetZDYHP_Path());
                        }
                        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZDYHP_Path());
                        FileInfo[] files = dir.GetFiles();
                        // Proceeds only while the folder holds fewer than 20 files. Otherwise a
                        // message refuses the save, and the editor stays open with nothing
                        // applied.
                        if (files.Length < 20)
                        {
                            string TextureName = string.Empty;
                            // Builds TextureName by joining with "$" the names of the non-default
                            // textures on Unlit/Texture materials. For example, textures "A",
                            // "DefaultTile" and "B" give "A$B".
                            for (int i = 0; i < CombinationHuapianMode.GetComponent<MeshRenderer>().materials.Length; i++)
                            {
                                if (CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture" && IsNotDefaultTextrue(CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name))
                                {
                                    if (TextureName == string.Empty)
                                    {
                                        TextureName += CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                                    }
                                    else
                                    {
                                        TextureName += "$" + CombinationHuapianMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                                    }
                                }
                            }
                            // The selection name puts the "组合铺贴" prefix before the model name, the
                            // texture list and the type, all separated by "@"; the file name uses
                            // the same parts without the prefix.
                            string combinationName = "组合铺贴@" + CombinationHuapianMode.name + "@" + TextureName + "@" + type;
                            // Writes the JPG only when a slot has changed since load; an untouched
                            // pattern is still applied below but is not stored.
                            if (IsChangedTexture)
                            {
                                File.WriteAllBytes(GlobalClass.GetZDYHP_Path() + "/" + CombinationHuapianMode.name + "@" + TextureName + "@" + type + ".jpg", byt);
                                // Refreshes the product list only when it is currently showing
                                // this folder's series.
                                if (LoadProduct.LoadProductObject.XilieName == "ZDYHP")
                                {
                                    LoadProduct.LoadProductObject.RefreshZDYHP();
                                }
                            }
                            // Closes the editor and hands the captured texture to
                            // TextureController as a conventional paving selection that carries
                            // the chosen type.
                            UIController.UIObject.Combination_Canel();
                            TextureController.UserTexture.PavingType = PavingMethod.Convention;
                            LoadProduct.LoadProductObject.ProductType = type;
                            TextureController.UserTexture.SelectTextureName = combinationName;
                            TextureController.UserTexture.SetSelectTexture(SaveTexture, SaveTexture.width, SaveTexture.height);
                        }
                        else
                        {
                            UguiMessageBox.Show("提醒", "您只能保存20张组合图片，请您删除一部分组合图片，并重新保存", UguiMessageButtonStyle.Ok);
                        }
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "高度范围（0-4000）");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "宽度范围（0-4000）");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入高度");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入宽度");
        }
    }
    /// <summary>
    /// 是否为默认贴图
    /// </summary>
    /// <param name="name">贴图名称</param>
    private bool IsNotDefaultTextrue(string name)
    {
        bool IsNotDefault = true;
        // Treats any name that contains "Default", or an empty name, as a default texture, which
        // keeps it out of saved file names.
        if (name.Contains("Default") || name == string.Empty)
        {
            IsNotDefault = false;
        }
        return IsNotDefault;
    }
    private IEnumerator getZjBdxTexture(float screenzoom)
    {
        yield return null;
        // Scales the corner capture to 200x200 and the border strip to 800x200, and encodes both
        // as JPG at quality 100.
        Texture2D texZj2D = ImageTool.ZoomTextureByTexture(GetRTPixels(PublicModeClass.UserMode.ZhuanjiaoCamera.GetComponent<Camera>().targetTexture), 200, 200);
        byte[] zjByte = texZj2D.EncodeToJPG(100);
        Texture2D texBdx2D = ImageTool.ZoomTextureByTexture(GetRTPixelsBDX(PublicModeClass.UserMode.BodaxianCamera.GetComponent<Camera>().targetTexture), 800, 200);
        byte[] bdxByte = texBdx2D.EncodeToJPG(100);
        if (!Directory.Exists(GlobalClass.GetZJBDX_Path()))
        {
            Directory.CreateDirectory(GlobalClass.GetZJBDX_Path());
        }
        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZJBDX_Path());
        FileInfo[] files = dir.GetFiles();
        // Each save writes two files, one corner image and one border image, and proceeds only
        // while the folder holds fewer than 19 files.
        if (files.Length < 19)
        {
            string TextureName = string.Empty;
            for (int i = 0; i < CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture" && IsNotDefaultTextrue(CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name))
                {
                    if (TextureName == string.Empty)
                    {
                        TextureName += CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                    }
                    else
                    {
                        TextureName += "$" + CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[i].mainTexture.name;
                    }
                }
            }
            // Both file names share TextureName, so the two images of one save differ only by
            // their "zj" or "bdx" model-name prefix.
            string zjName = CombinationZhuanjiaoMode.name + "@" + TextureName;
            string bdxName = CombinationBodaxianMode.name + "@" + TextureName;
            File.WriteAllBytes(GlobalClass.GetZJBDX_Path() + "/" + zjName + ".jpg", zjByte);
            File.WriteAllBytes(GlobalClass.GetZJBDX_Path() + "/" + bdxName + ".jpg", bdxByte);
            UIController.UIObject.Combination_Canel();
            if (LoadProduct.LoadProductObject.XilieName == "ZJBDX")
            {
                LoadProduct.LoadProductObject.RefreshZJBDX();
            }
        }
        else
        {
            UguiMessageBox.Show("提醒", "您只能保存20张转角波导线组合图片，请您删除一部分图片，并重新保存", UguiMessageButtonStyle.Ok);
        }
        Resources.UnloadUnusedAssets();
    }

    #region 读取RT的像素
    /// <summary>
    /// 读取波打线RT的像素
    /// </summary>
    /// <param name="rt">存储波打线图片的RT</param>
    private Texture2D GetRTPixelsBDX(RenderTexture rt)
    {
        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        int width = rt.width;
        // Reads a horizontal strip a quarter as tall as the texture is wide, centred vertically.
        // An 800x600 target gives a height of 200 starting 200 pixels in, since (600 - 200) / 2 =
        // 200.
        int height = Mathf.FloorToInt(rt.width / 4f);
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        //截取图片的部分区域
        texture.ReadPixels(new Rect(0, (rt.height - height) / 2f, width, height), 0, 0);
        // ReadPixels copies from the active render texture, so the target is made active before
        // the copy and cleared after it; Apply then uploads the pixels.
        RenderTexture.active = null;
        texture.anisoLevel = 16;
        texture.mipMapBias = -1.5f; //-1.5~0
        texture.filterMode = FilterMode.Trilinear;
        texture.Apply();
        return texture;
    }
    /// <summary>
    /// 读取RT的像素
    /// </summary>
    /// <param name="rt">要读取的RT</param>
    private Texture2D GetRTPixels(RenderTexture rt)
    {
        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        // Copies the whole render texture into an RGB24 texture of the same size, which drops the
        // alpha channel.
        Texture2D texture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        // 读取像素
        texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        RenderTexture.active = null;
        texture.anisoLevel = 16;
        texture.filterMode = FilterMode.Trilinear;
        texture.Apply();
        return texture;
    }
    #endregion
    #region 清除组合铺贴的模型和相机
    /// <summary>
    /// 清除按钮列表
    /// </summary>
    /// <param name="List">要清除的列表</param>
    private void ClearList(RectTransform List)
    {
        // Destroy takes effect at the end of the frame, so childCount stays stable during this
        // loop. DetachChildren then removes the children from the list at once, so childCount and
        // the new buttons reflect only the next model.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 清除组合模型
    /// </summary>
    public void ClearCombination()
    {
        // Removes the buttons, hides both preview panels and empties ModeName, so the next
        // CreatCombinationMode call always loads again.
        ClearList(ButtonList);
        ComBinationObject.gameObject.SetActive(false);
        ZjBaxPanelObject.gameObject.SetActive(false);
        ModeName = string.Empty;
        // Destroys only the first child of each camera, matching the single model that
        // LoadCombinationMode parents under each one.
        if (PublicModeClass.UserMode.CombinationCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.CombinationCamera.GetChild(0).gameObject);
        }
        if (PublicModeClass.UserMode.ZhuanjiaoCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.ZhuanjiaoCamera.GetChild(0).gameObject);
        }
        if (PublicModeClass.UserMode.BodaxianCamera.childCount > 0)
        {
            Destroy(PublicModeClass.UserMode.BodaxianCamera.GetChild(0).gameObject);
        }
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region 获取随机贴图
    /// <summary>
    /// 随机贴图
    /// </summary>
    public void RandomTexture()
    {
        List<int> indexs;
        List<Texture2D> mTextureList;
        List<Texture2D> Randoms = new List<Texture2D>();
        switch (Type)
        {
            case CombinationType.huapian:
                if (CombinationHuapianMode != null)
                {
                    mTextureList = GetTextures(CombinationHuapianMode, out indexs);
                    // With fewer than two texture slots there is nothing to rearrange, so the
                    // method returns without changes.
                    if (indexs.Count < 2) return;
                    // Exactly two slots are swapped, so the result always differs from the current
                    // layout.
                    if (indexs.Count == 2)
                    {
                        Randoms.Add(mTextureList[1]);
                        Randoms.Add(mTextureList[0]);
                    }
                    else if (indexs.Count > 2)
                    {
                        // More than two slots are shuffled by drawing without replacement from
                        // mTextureList. For example, textures A, B, C could come out as C, A, B,
                        // and the original order can also come back.
                        for (int i = 0; i < indexs.Count; i++)
                        {
                            int Index = UnityEngine.Random.Range(0, mTextureList.Count);
                            Randoms.Add(mTextureList[Index]);
                            mTextureList.RemoveAt(Index);
                        }
                    }
                    for (int i = 0; i < indexs.Count; i++)
                    {
                        // Randoms[i] goes to material indexs[i], and the button for that material
                        // is found by its index name.
                        CombinationHuapianMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = Randoms[i];
                        //改贴图时要更改相应的RawImage的贴图
                        RawImage raw = ButtonList.Find(indexs[i].ToString()).transform.Find("ProductImage").GetComponent<RawImage>();
                        raw.texture = Randoms[i];
                        //看是否宽大于高，如果大于高的话要红色的方框里居中，如果不是贴墙边，这里我认为纸皮砖的宽高比是80：40，所以选择一张大图时，我认为设这张图的宽高都为80
                        var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
                        raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
                    }
                }
                break;
            case CombinationType.zjbdx:
                if (CombinationZhuanjiaoMode != null)
                {
                    mTextureList = GetTextures(CombinationZhuanjiaoMode, out indexs);
                    if (indexs.Count < 2) return;
                    if (indexs.Count == 2)
                    {
                        Randoms.Add(mTextureList[1]);
                        Randoms.Add(mTextureList[0]);
                    }
                    else if (indexs.Count > 2)
                    {
                        for (int i = 0; i < indexs.Count; i++)
                        {
                            int Index = UnityEngine.Random.Range(0, mTextureList.Count);
                            Randoms.Add(mTextureList[Index]);
                            mTextureList.RemoveAt(Index);
                        }
                    }
                    for (int i = 0; i < indexs.Count; i++)
                    {
                        // Both meshes receive the same shuffled texture at the same material
                        // index.
                        CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = Randoms[i];
                        CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[indexs[i]].mainTexture = Randoms[i];
                        //改贴图时要更改相应的RawImage的贴图
                        RawImage raw = ButtonList.Find(indexs[i].ToString()).transform.Find("ProductImage").GetComponent<RawImage>();
                        raw.texture = Randoms[i];
                        //看是否宽大于高，如果大于高的话要红色的方框里居中，如果不是贴墙边，这里我认为纸皮砖的宽高比是80：40，所以选择一张大图时，我认为设这张图的宽高都为80
                        var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
                        raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// 获取组合模型中的贴图
    /// </summary>
    /// <param name="go">组合模型</param>
    public List<Texture2D> GetTextures(GameObject go, out List<int> indexs)
    {
        // Returns parallel lists: mTextureList[k] is the main texture of material indexs[k], and a
        // main texture that is not a Texture2D is added as null.
        List<Texture2D> mTextureList = new List<Texture2D>();
        indexs = new List<int>();
        for (int i = 0; i < go.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            if (go.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
            {
                mTextureList.Add(go.GetComponent<MeshRenderer>().materials[i].mainTexture as Texture2D);
                indexs.Add(i);
            }
        }
        return mTextureList;
    }
    #endregion
    /// <summary>
    /// 选择产品
    /// </summary>
    public void SelectProduct()
    {
        // Tells the viewer how many texture slots there are; its callback receives the chosen
        // product IDs.
        ProductViewer.Show(ButtonList.childCount, SelectProduct_CallBack);
    }
    /// <summary>
    /// 选择产品回调
    /// </summary>
    /// <param name="Items">多选</param>
    private void SelectProduct_CallBack(ArrayList Items)
    {
        // Starts the coroutine by method name, which passes Items as its single argument.
        StartCoroutine("ILoadProduct", Items);
    }
    /// <summary>
    /// 加载产品
    /// </summary>
    /// <param name="Items">多选</param>
    private IEnumerator ILoadProduct(ArrayList Items)
    {
        // The i-th selected product goes to the i-th button, and that button's name gives the
        // material index, so Items must not outnumber the buttons.
        for (int i = 0; i < Items.Count; i++)
        {
            int Index = int.Parse(ButtonList.GetChild(i).name);
            string ProductId = Items[i].ToString();
            // Skips IDs that are not in GlobalClass.Products, which leaves that slot's texture
            // unchanged.
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.Products[ProductId];
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.PavPath));
                yield return LoadTexture;
                if (String.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D texture = LoadTexture.texture;
                    // Naming the texture with the product ID makes that ID appear in saved file
                    // names through TextureName and IsNotDefaultTextrue.
                    texture.name = data.Id;
                    switch (Type)
                    {
                        case CombinationType.huapian:
                            IsChangedTexture = true;
                            CombinationHuapianMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            break;
                        case CombinationType.zjbdx:
                            CombinationZhuanjiaoMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            CombinationBodaxianMode.GetComponent<MeshRenderer>().materials[Index].mainTexture = texture;
                            break;
                    }
                    //改贴图时要更改相应的RawImage的贴图
                    RawImage raw = ButtonList.Find(Index + "/ProductImage").GetComponent<RawImage>();
                    raw.texture = texture;
                    //看是否宽大于高，如果大于高的话要红色的方框里居中，如果不是贴墙边，这里我认为纸皮砖的宽高比是80：40，所以选择一张大图时，我认为设这张图的宽高都为80
                    var Yu = Mathf.Max(raw.texture.width / 80f, raw.texture.height / 80f);
                    raw.GetComponent<RectTransform>().sizeDelta = new Vector2(raw.texture.width / Yu, raw.texture.height / Yu);
                }
            }
        }
        // Runs once after every selected product has been processed, releasing assets that no
        // longer have references.
        Resources.UnloadUnusedAssets();
    }
}
