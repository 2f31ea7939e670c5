/*
 * Loads a named tiling template from an asset bundle, places it under the irregular camera, and
 * shows what that camera renders through a RawImage. CreatButtonList builds one toggle per
 * "Unlit/Texture" material on the template's "Zhuan" child, and each toggle is named after its
 * material index. The selected toggle sets Index, which SetTexture uses to choose the material
 * that gets a new texture. The product loaders and RandomTexture parse toggle names the same way,
 * so each material and its thumbnail stay in step. CompletionTex gives every material that still
 * has no product texture a random product already in use. GetIrregularTexture runs CompletionTex,
 * waits one frame, then copies a cropped region of the render into IrregularTexture and names it
 * after the template and products.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/*非规则（不规则）铺贴模式管理器
 * 1、点击加载模板
 * 2、第一个铺贴区块替换产品，下方列表事件显示所用到的替换产品的图片，点击选中，显示选中效果（产品大小提示）
 * 3、复杂铺贴区块替换产品，完成替换后，列表未复杂铺贴显示随机选中的产品图片，点击可查看
 * 4、摄像机显示跟随UI面板高度，UI面板设置竖直边框
 * 5、保存
 * */
public class IrregularController : MonoBehaviour {

    /// <summary>
    /// Parent of the material toggles. Each child's name is the material index it controls, which
    /// can differ from its child position when some materials are not "Unlit/Texture".
    /// </summary>
    public RectTransform ButtonList;
    /// <summary>
    /// RawImage that displays OverRenderTexture. UpdateRenderTexture activates it and
    /// ClearIrregular hides it.
    /// </summary>
    public RectTransform IrregularObject;
    /// <summary>
    /// Target texture of the irregular camera. UpdateRenderTexture replaces it, and it is released
    /// and destroyed on replacement and in OnDestroy.
    /// </summary>
    [NonSerialized]
    public RenderTexture OverRenderTexture;
    /// <summary>
    /// Current template instance. Its name is set to the template name, and CreatMode compares
    /// against that name to skip a reload.
    /// </summary>
    [NonSerialized]
    public GameObject UIMode;
    /// <summary>
    /// Running load coroutine. It is null when no load is pending and is cleared as soon as the
    /// request returns.
    /// </summary>
    private Coroutine _loadRoutine;
    /// <summary>
    /// Name of the template being loaded, so a repeated request for the same template is ignored.
    /// </summary>
    private string _loadingName;
    public Text FristSizeText;

    /// <summary>
    /// Material index of the selected toggle. CreatButtonList resets it to 0.
    /// </summary>
    [NonSerialized]
    public int Index = 0;

    /// <summary>
    /// Width and Height set the render texture size in UpdateRenderTexture and the crop aspect
    /// ratio in GetRTPixels.
    /// </summary>
    public int Width;

    public int Height;
    /// <summary>
    /// 保存到本地的不规则铺贴图片
    /// </summary>
    public Texture2D IrregularTexture;

    /// <summary>
    /// Last colour applied through SetZhuanFengColor, reapplied whenever a template finishes
    /// loading or is requested again. Start seeds it from ZFController.
    /// </summary>
    public Color ZhuanFengColor;

    /// <summary>
    /// Filled by IGetIrregularTexture with ZFController's string followed by the template name.
    /// </summary>
    [NonSerialized]
    public string IrregularCN = string.Empty;

    /// <summary>
    /// Mirrors SizeScale.value. It is updated by the slider callback and on loading a template
    /// whose IsGetProductSize is false.
    /// </summary>
    [NonSerialized]
    public float SizeScaleValue = 1;
    public Slider SizeScale;
    public static IrregularController UserIrregular;
    /// <summary>
    /// Scale reported by the template when IsGetProductSize is true, and Vector2.zero otherwise.
    /// </summary>
    public Vector2 ModeScale;
    public GameObject Text;
    public Toggle Single;
    /// <summary>
    /// Copied from the loaded template. When true, GetRTPixels takes a square crop instead of one
    /// with the Width:Height ratio.
    /// </summary>
    private bool IsGetProductSize = false;

    void Awake()
    {
        // Static access point. If several instances wake, the last one wins.
        UserIrregular = this;
    }

    void Start() {

        ZhuanFengColor = ZFController.Init.Color;
    }
    void OnDestroy()
    {
        IrregularTexture = null;
        // Release frees the GPU memory before the object itself is destroyed.
        if (OverRenderTexture != null)
        {
            OverRenderTexture.Release();
            Destroy(OverRenderTexture);
        }
        OverRenderTexture = null;
    }
    /// <summary>
    /// 实例化模型
    /// </summary>
    /// <param name="name">Name.</param>
    public void CreatMode(string name)
    {
        // Loading an irregular template drops ConventionController's texture reference.
        if (ConventionController.UserConvention.ConventionTexture != null)
        {
            ConventionController.UserConvention.ConventionTexture = null;
        }
        // 正在加载的模版：同个则返回，否则停止加载
        if (_loadRoutine != null)
        {
            // A second request for the template already loading is ignored. A different name stops
            // the old coroutine so its result is never instantiated.
            if (_loadingName == name) { return; }
            StopCoroutine(_loadRoutine);
            _loadRoutine = null;
        }
        if (UIMode != null)
        {
            // A different template is destroyed and unused assets are unloaded. The same template
            // is kept and only gets the stored colour again.
            if (UIMode.name != name)
            {
                Destroy(UIMode);
                UIMode = null;
                Resources.UnloadUnusedAssets();
            }
            else
            {
                SetZhuanFengColor(ZhuanFengColor);
                return;
            }
        }       
        _loadingName = name;
        // The name is both the bundle file name under the asset bundle path and the asset name
        // inside the bundle.
        _loadRoutine = StartCoroutine(LoadAssetMode(name, GlobalClass.GetAssetBunlde_Path() + "/" + name));
    }


    IEnumerator LoadAssetMode(string realName,string path)
    {
        WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(path));
        yield return LoadAsset;
        // Cleared before the error check, so a failed load does not make later calls for the same
        // name return early.
        _loadRoutine = null;
        if (string.IsNullOrEmpty(LoadAsset.error))
        {
            GameObject GO = Instantiate(LoadAsset.assetBundle.LoadAsset(realName)) as GameObject;
            // Unload(false) frees the bundle but keeps the instantiated object and the assets it
            // uses.
            LoadAsset.assetBundle.Unload(false);
            GO.name = realName;
            // SetParent with false keeps local values, which are then set to unit scale and 5
            // units along the camera's local z.
            GO.transform.SetParent(PublicModeClass.UserMode.IrregularCamera, false);
            GO.transform.localScale = new Vector3(1, 1, 1);
            GO.transform.localPosition = new Vector3(0, 0, 5);
            UIMode = GO;


            // The toggle list is built from the new instance's materials before the stored colour
            // is applied.
            CreatButtonList();
            SetZhuanFengColor(ZhuanFengColor);

            if (GO.GetComponent<IrregularMode>().IsGetProductSize)
            {
                IsGetProductSize = true;
                SizeScale.gameObject.SetActive(false);
                Text.gameObject.SetActive(true);
                ModeScale = GO.GetComponent<IrregularMode>().Scale;
            }
            else
            {
                IsGetProductSize = false;
                // When IsGetProductSize is false, the size slider is shown, its value is copied,
                // and a notice is shown to the user.
                SizeScaleValue = SizeScale.value;
                SizeScale.gameObject.SetActive(true);
                Text.gameObject.SetActive(false);
                ModeScale = Vector2.zero;
                UguiNoticeBox.Show("这个模板的砖缝是固定的，所以只能调整砖缝颜色");
            }
        }
        else
        {
            // A bundle that fails to load leaves UIMode null and shows a message.
            UguiMessageBox.Show("提示", "缺少文件，加载失败");

        }
    }


    /// <summary>
    /// 更新RenderTexture，当模型改变（纹理、颜色）重新更新render
    /// </summary>
    public void UpdateRenderTexture()
    {

        float tempfloat = 0;
        int antiAliasing = 2;
        // Anti-aliasing is 4 above 768 pixels of screen height and 2 otherwise. For example,
        // 1080/768 = 1.41 gives 4.
        tempfloat = Screen.height / 768f;
        if (tempfloat > 1)
        {
            antiAliasing = 4;
        }
        // The larger of Width and Height, clamped to 300..2000, becomes the texture width, and the
        // height is 0.75 of it. For example, Width 2400 and Height 1200 give 2000x1500, and Width
        // 600 and Height 800 give 800x600.
        float OutTextureSize = Mathf.Max(Width, Height);
        OutTextureSize = Mathf.Clamp(OutTextureSize, 300, 2000);

        RenderTexture OldRenderTexture = OverRenderTexture;
        OverRenderTexture = new RenderTexture(Mathf.FloorToInt(OutTextureSize), Mathf.FloorToInt(OutTextureSize * 0.75f), 0,RenderTextureFormat.ARGB32);
        OverRenderTexture.antiAliasing =antiAliasing;

        OverRenderTexture.anisoLevel = 16;
        OverRenderTexture.filterMode = FilterMode.Trilinear;
        // The camera and RawImage are pointed at the new texture before the old one is released,
        // so neither keeps a destroyed texture.
        PublicModeClass.UserMode.IrregularCamera.GetComponent<Camera>().targetTexture = OverRenderTexture;
        IrregularObject.GetComponent<RawImage>().texture = OverRenderTexture;
        if (OldRenderTexture != null)
        {
            OldRenderTexture.Release();
            Destroy(OldRenderTexture);
        }
        if (!IrregularObject.gameObject.activeSelf)
        {
            IrregularObject.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 创建按钮列表（改变铺贴缝颜色不执行）
    /// </summary>
    private void CreatButtonList()
    {
        ClearList(ButtonList);
        // One toggle is created per material whose shader is "Unlit/Texture". Other materials get
        // no toggle.
        for (int j = 0; j < UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials.Length; j++)
        {
            if (UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture")
            {
                Texture2D Tex = UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].mainTexture as Texture2D;
                // The size label is set only when material 0 is a textured one. It shows the
                // texture's pixel dimensions.
                if (j == 0)
                {
                    FristSizeText.text = "第一块产品尺寸(mm)：" + Tex.width + "x" + Tex.height;
                }

                GameObject Button = Instantiate(Resources.Load("Prefabs/IrregularUIBtnBase")) as GameObject;

                // The toggle name is the material index, not the list position, and other methods
                // parse it back with int.Parse.
                Button.name = j.ToString();              
                Button.transform.SetParent(ButtonList, false);
                Button.transform.localScale = new Vector3(1, 1, 1);
                Button.transform.Find("ProductImage").GetComponent<RawImage>().texture = Tex;
                Button.transform.Find("Number").GetComponent<Text>().text = (j + 1).ToString();

                    // The thumbnail fits into an 80x80 box with its aspect ratio kept. For
                    // example, 200x100 becomes 80x40 and 100x200 becomes 40x80.
                    if (Tex.width > Tex.height)
                    {
                        Button.transform.Find("ProductImage").GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80f * Tex.height / Tex.width);

                    }
                    else if (Tex.width < Tex.height)
                    {
                        Button.transform.Find("ProductImage").GetComponent<RectTransform>().sizeDelta = new Vector2(80f * Tex.width / Tex.height, 80);

                    }
                    else
                    {
                        Button.transform.Find("ProductImage").GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);

                    }




                // The shared ToggleGroup keeps the selection exclusive, and the event handler
                // keeps Index in step with it.
                Button.GetComponent<Toggle>().group = ButtonList.GetComponent<ToggleGroup>();
                Button.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(IrregularButton_ValueChange);

                if (j == 0)
                {
                    // Only material 0's toggle starts on. If material 0 is not "Unlit/Texture", no
                    // toggle starts selected.
                    Button.GetComponent<Toggle>().isOn = true;
                }
                else {
                    Button.GetComponent<Toggle>().isOn = false;
                }
                Tex = null;
                Index = 0;
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    ///选择按钮更改Index
    /// </summary>
    /// <param name="Tog"></param>
    private void IrregularButton_ValueChange(Toggle Tog)
    {
        // Index becomes the material index encoded in the toggle's name.
        Index = int.Parse(Tog.name);
    }

    /// <summary>
    /// 设置贴图（PJ）
    /// </summary>
    public void SetTexture()
    {
        if (UIMode != null)
        {
            // Applies TextureController's selected texture to material Index, then updates the
            // toggle whose name matches Index.
            UIMode.GetComponent<IrregularMode>().SetTexture(TextureController.UserTexture.SelectTexture, Index);
            RawImage Img = ButtonList.Find(Index.ToString()).Find("ProductImage").GetComponent<RawImage>();
            Img.texture = TextureController.UserTexture.SelectTexture;

                if (Index == 0)
                {
                    FristSizeText.text = "第一块产品尺寸(mm)：" + TextureController.UserTexture.SelectTexture.width + "x" + TextureController.UserTexture.SelectTexture.height;
                }
            // M is the larger of width/80 and height/80, so the longer side becomes exactly 80.
            // For example, 600x300 gives M = 7.5 and a 80x40 thumbnail, and 40x20 gives M = 0.5
            // and is scaled up to 80x40.
            float M = Mathf.Max(Img.texture.width / 80f, Img.texture.height / 80f);
            Img.GetComponent<RectTransform>().sizeDelta = new Vector2( Img.texture.width / M, Img.texture.height / M);


        }
    }


    /// <summary>
    /// 补齐剩余铺贴区域（PJ）
    /// </summary>
    public void CompletionTex()
    {
        // Collects thumbnails showing a real product, meaning a non-null texture whose name
        // contains neither "Irregular" nor "Default".
        List<RawImage> TempTextures = new List<RawImage>();
        for (int i = 0; i < ButtonList.childCount; i++)
        {
            Debug.Log(i + "+");
            RawImage image = ButtonList.GetChild(i).Find("ProductImage").GetComponent<RawImage>();
            Debug.Log(image.name);
            if (image.texture != null && !image.texture.name.Contains("Irregular") && !image.texture.name.Contains("Default"))
            {
                TempTextures.Add(image);
            }
        }

        // With no real product in use, nothing is filled.
        if (TempTextures.Count > 0)
        {
            for (int i = 0; i < ButtonList.childCount; i++)
            {
                RawImage image = ButtonList.GetChild(i).Find("ProductImage").GetComponent<RawImage>();
                if (image.texture == null || image.texture.name.Contains("Irregular") || image.texture.name.Contains("Default"))
                {
                    // Each empty slot draws independently from the collected thumbnails, so a
                    // product can repeat. Random.Range with ints excludes the upper bound.
                    int RandomInt = UnityEngine.Random.Range(0, TempTextures.Count);
                    // The material index comes from the toggle name, not from i.
                    int MatIndex = int.Parse(ButtonList.GetChild(i).name);
                    if (MatIndex == 0)
                    {
                        FristSizeText.text = "第一块产品尺寸(mm)：" + TempTextures[RandomInt].texture.width + "x" + TempTextures[RandomInt].texture.height;
                    }
                    UIMode.GetComponent<IrregularMode>().SetTexture(TempTextures[RandomInt].texture, MatIndex);
                    image.texture = TempTextures[RandomInt].texture;


                        float M = Mathf.Max(image.texture.width / 80f, image.texture.height / 80f);
                        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.texture.width / M, image.texture.height / M);
                    
                   
                }
            }
        }
    }


    /// <summary>
    /// 设置砖缝颜色
    /// </summary>
    /// <param name="clr">Clr.</param>
    public void SetZhuanFengColor(Color clr)
    {
        // Without a template the call is ignored and the stored colour stays unchanged.
        if (UIMode != null)
        {
            ZhuanFengColor = clr;
            UIMode.GetComponent<IrregularMode>().SetZhuanFengColor(clr);
        }
    }

    /// <summary>
    /// 获取铺贴之后模型画面
    /// </summary>
    public void GetIrregularTexture()
    {
        if (UIMode != null)
        {
            StartCoroutine(IGetIrregularTexture());
         
        }
    }

    IEnumerator IGetIrregularTexture()
    {
        // Empty slots are filled first, and one frame is yielded so the camera renders the new
        // materials before the render texture is read.
        CompletionTex();
        yield return null;
        IrregularTexture = GetRTPixels(OverRenderTexture);
        string ProductNames = string.Empty;
        // Collects the texture names of "Unlit/Texture" materials joined by '$'. Names containing
        // "Irregular" and empty names are skipped.
        for (int j = 0; j < UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials.Length; j++)
        {
            if (UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture"
                && IsNotDefaultTextrue(UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].mainTexture.name))
            {
                if (ProductNames == string.Empty)
                {
                    ProductNames += UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].mainTexture.name;
                }
                else
                {
                    ProductNames += "$" + UIMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[j].mainTexture.name;
                }
            }
        }

        if (ProductNames != string.Empty)
        {
            // For example, template "T1", products "A" and "B", and Single on give the name
            // "不规则铺贴@T1@A$B@True". With no products the name is empty.
            IrregularTexture.name = "不规则铺贴@" + UIMode.name + "@" + ProductNames + "@" + Single.isOn.ToString();
        }
        else {
            IrregularTexture.name = string.Empty;
        }
        IrregularCN = ZFController.Init.GetZFString() +UIMode.name;
    }
    /// <summary>
    /// 是否是默认纹理
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private bool IsNotDefaultTextrue(string name)
    {
        if (name.Contains("Irregular") || name == string.Empty)
        {
            return false;
        }
        else
        {
            return true;
        }

    }

    /// <summary>
    /// 将RenderTexture转换为Texture
    /// </summary>
    /// <returns></returns>
    private Texture2D GetRTPixels(RenderTexture rt)
    {
        // ReadPixels reads from the active render texture, so rt must be made active first.
        RenderTexture.active = rt;

		Texture2D t2d = null;
        // Takes a square of side rt.height, centred horizontally. For example, a 1000x750 texture
        // gives a 750x750 crop starting at x = 125.
        if (IsGetProductSize) {
			int heighttemp = rt.height;
			int widthtemp = rt.height;
			t2d = new Texture2D(widthtemp,heighttemp, TextureFormat.RGB24, true);
			t2d.ReadPixels(new Rect(Mathf.FloorToInt((rt.width - widthtemp)/2f), 0,widthtemp,heighttemp), 0, 0);
		} else if (Width > Height) {
			int widthtemp = rt.width;
			// Takes the full width and a height in the Width:Height ratio, centred vertically. For
			// example, 1600x800 on a 1600x1200 texture gives 799 (floor of 800 - 0.1) at y = 200.
			// The -0.1 makes an exact result drop by one pixel.
			int heighttemp = Mathf.FloorToInt((float)widthtemp * (float)Height / (float)Width - 0.1f);
			if (heighttemp <= rt.height) {
				t2d = new Texture2D (widthtemp, heighttemp, TextureFormat.RGB24, true);
				t2d.ReadPixels (new Rect (0, Mathf.FloorToInt((rt.height - heighttemp) / 2f), widthtemp, heighttemp), 0, 0);
			} else {
				// When the scaled height exceeds the texture, the height is used in full and the
				// width is scaled instead. For example, 1000x900 on a 1000x750 texture gives width
				// 833 at x = 83.
				heighttemp = rt.height;
				widthtemp = Mathf.FloorToInt((float)heighttemp * (float)Width / (float)Height - 0.1f);
				t2d = new Texture2D (widthtemp, heighttemp, TextureFormat.RGB24, true);
				t2d.ReadPixels (new Rect (Mathf.FloorToInt((rt.width - widthtemp) / 2f), 0, widthtemp, heighttemp), 0, 0);
			}
		} else if (Width <= Height) {
			// The height is used in full and the width is scaled. For example, 600x800 on an
			// 800x600 texture gives width 449 at x = 175.
			int heighttemp = rt.height;
			int widthtemp = Mathf.FloorToInt((float)heighttemp * (float)Width / (float)Height - 0.1f);
			t2d = new Texture2D(widthtemp,heighttemp, TextureFormat.RGB24, true);
			t2d.ReadPixels(new Rect(Mathf.FloorToInt((rt.width - widthtemp)/2f), 0,widthtemp,heighttemp), 0, 0);
		}
        RenderTexture.active = null;
        t2d.anisoLevel = 16;
        t2d.mipMapBias = -1.5f;
        t2d.filterMode = FilterMode.Trilinear;
        // Apply uploads the read pixels and builds the mipmaps requested in the constructor.
        t2d.Apply();
        return t2d;
    }
    /// <summary>
    /// 清除列表
    /// </summary>
    private void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // Destroy only takes effect at the end of the frame. DetachChildren empties the list
            // at once, so code running later in the same frame sees childCount 0.
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 清除不规则数据
    /// </summary>
    public void ClearIrregular()
    {
        ClearList(ButtonList);
        // Removes the template and list and hides the display. The render texture is kept.
        Destroy(UIMode);
        IrregularTexture = null;
        IrregularObject.gameObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }

    public void SizeSliderValueChange(RectTransform Size )
    {
        // Shows the slider value as a percentage. For example, 0.85 shows "85%".
        Size.Find("SizeText").GetComponent<Text>().text = (SizeScale.value * 100).ToString("0") + "%";
        SizeScaleValue = SizeScale.value;
    }


    public void RandomTexture() {
        if (UIMode != null) {
            List<int> Triangles;
            // Gets a list of textures and, through the out list, the material indices they belong
            // to. The indices also match toggle names.
            List<Texture2D> TempTextures= UIMode.GetComponent<IrregularMode>().GetTextures(out Triangles);
            List<Texture2D> ExchangeTextures = new List<Texture2D>();
            // With fewer than two materials there is nothing to exchange.
            if (Triangles.Count < 2) {
                return;
            }
            if (Triangles.Count == 2)
            {
                // With exactly two materials the textures always swap.
                ExchangeTextures.Add(TempTextures[1]);
                ExchangeTextures.Add(TempTextures[0]);
            }
            else if(Triangles.Count>2) {
                // With more materials, textures are drawn without replacement, giving a random
                // permutation. This needs at least as many textures as indices.
                for (int i = 0; i < Triangles.Count;i++) {
                    int TempInt = UnityEngine.Random.Range(0, TempTextures.Count);
                    ExchangeTextures.Add(TempTextures[TempInt]);
                    TempTextures.RemoveAt(TempInt);
                }
            }

            for (int i = 0; i < Triangles.Count; i++)
            {
                UIMode.GetComponent<IrregularMode>().SetTexture(ExchangeTextures[i], Triangles[i]);
                RawImage Img = ButtonList.Find(Triangles[i].ToString()).transform.Find("ProductImage").GetComponent<RawImage>();
                Img.texture = ExchangeTextures[i];
                float M = Mathf.Max(Img.texture.width / 80f, Img.texture.height / 80f);
                Img.GetComponent<RectTransform>().sizeDelta = new Vector2(Img.texture.width / M, Img.texture.height / M);
            }

        }
    }

    public void SelectProduct()
    {
        // Opens the product picker with the template name and the toggle count. The chosen product
        // ids arrive in the callback.
        ProductViewer.Show(UIMode.name, ButtonList.childCount, SelectProduct_CallBack);
    }

    private void SelectProduct_CallBack(ArrayList Items)
    {
        // Started by string name, which allows stopping it by name.
        StartCoroutine("ILoadProduct", Items);
    }

    IEnumerator ILoadProduct(ArrayList Items)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            // Item i goes to the i-th toggle by child position, and the material index comes from
            // that toggle's name.
            int Index = int.Parse(ButtonList.GetChild(i).name);
            string ProductId = Items[i].ToString();
            // Unknown ids are skipped. A texture that fails to load leaves its slot unchanged.
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data =GlobalClass.Products[ProductId];
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.PavPath));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D Tex = LoadTexture.texture;
                    // The texture is named after the product id, so IGetIrregularTexture later
                    // lists ids in the saved name.
                    Tex.name = data.Id;
                    UIMode.GetComponent<IrregularMode>().SetTexture(Tex, Index);

                    RawImage Img = ButtonList.Find(Index.ToString() + "/ProductImage").GetComponent<RawImage>();

                    Img.texture = Tex;
                    float M = Mathf.Max(Img.texture.width / 80f, Img.texture.height / 80f);


                
                        Img.GetComponent<RectTransform>().sizeDelta = new Vector2(Img.texture.width / M, Img.texture.height / M);

              
                }
            }
        }
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// 设置面料
    /// </summary>
    /// <param name="Datas"></param>
    public void SetNFaceList(List<ProductData> Datas)
    {
        StartCoroutine(ISetNFaceList(Datas));
    }

    IEnumerator ISetNFaceList(List<ProductData> Datas)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            // Products beyond the number of toggles end the loop.
            if (i<ButtonList.childCount)
            {
                int Index = int.Parse(ButtonList.GetChild(i).name);
                ProductData data = Datas[i];
                // A product is applied only if its PutieModel string contains the template name.
                // Otherwise a notice is shown and the slot is left unchanged.
                if (data.PutieModel.Contains(UIMode.name))
                {
					
					WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.PavPath));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        Texture2D Tex = LoadTexture.texture;
						Tex.name=data.Id;
                        UIMode.GetComponent<IrregularMode>().SetTexture(Tex, Index);

						RawImage Img = ButtonList.Find(Index.ToString()+"/ProductImage").GetComponent<RawImage>();

						Img.texture = Tex;
						float M = Mathf.Max(Img.texture.width/80f,Img.texture.height/80f);


						
							Img.GetComponent<RectTransform>().sizeDelta = new Vector2( Img.texture.width / M, Img.texture.height / M);
					
                       


                    }
                }
                else {
                	UguiNoticeBox.Show("产品不适用该模板");
                }
            }
            else
            {
                break;
            }
        }

        // After all loads, slots that still have no product receive random products that are in
        // use.
        CompletionTex();

    }

}
