/*
 * Keeps one tiling template active and captures its render as a cached texture. SetConvention
 * swaps the template: "cg01" becomes an empty placeholder object, and any other name is loaded by
 * coroutine from an asset bundle file and placed under ConventionCamera, where it gets the
 * selected texture, the ZhuanFeng colour and its scales. ConventionTexture reads the camera's
 * RenderTexture into a Texture2D and reuses it while the key from GetTextureName stays the same;
 * assigning null forces a re-read. ZFController changes reach the template through UpdateZF.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 拼贴模式类
/// </summary>
public class ConventionController : MonoBehaviour
{
    /// <summary>
    /// Copied from the loaded ConventionMode, and set to 1 for cg01.
    /// </summary>
    public float WidthScale;
    public float HeightScale;
    [NonSerialized]
    public bool ModeNoZhuanFeng = true;

    private Texture2D _Texture;
    /// <summary>
    /// Re-reads the camera target only when nothing is cached or the key has changed; with no
    /// template or no target texture it returns whatever is cached, possibly null.
    /// </summary>
    public Texture2D ConventionTexture
    {
        get
        {
            string n = GetTextureName();
            if (_Texture == null || _Texture.name != n)
            {
                RenderTexture r = PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture;
                if (CvMode != null && r != null)
                {
                    _Texture = GetRTPixels(r);
                    _Texture.name = n;
                }
            }
            return _Texture;
        }
        set { _Texture = value; }
    }

    /// <summary>
    /// 产品名称
    /// </summary>
    private string ProductName;

    private Color _zhuanfengcolor;
    public Color ZhuanFengColor
    {
        get { return _zhuanfengcolor; }
        set
        {
            // The colour is always stored, but only a loaded template, not the cg01 placeholder,
            // receives it, and the cached render is dropped so the next read captures again.
            _zhuanfengcolor = value;
            if (CvMode != null && CvMode.name != "cg01")
            {
                CvMode.GetComponent<ConventionMode>().SetZhuanfengcolor(_zhuanfengcolor);
                ConventionTexture = null;
            }
        }
    }
    public GameObject CvMode;
    public static ConventionController UserConvention;
    /// <summary>
    /// Running bundle load and the template name it loads, so a repeated request for the same
    /// template can be ignored.
    /// </summary>
    private Coroutine _loadRoutine;
    private string _loadingName;

    void Awake()
    {
        UserConvention = this;
    }
    /// <summary>
    /// Runs on every ZFController change: templates with dynamic joints pass their Zhuan to
    /// ZFController.SetZhuanFeng, others copy ZFController's colour through ZhuanFengColor; the
    /// placeholder has no ConventionMode and is skipped.
    /// </summary>
    void UpdateZF()
    {
        if (CvMode == null) { return; }
        ConventionMode cm = CvMode.GetComponent<ConventionMode>();
        if (!cm) { return; }
        if (cm.DynamicZF)
        {
            ZFController.Init.SetZhuanFeng(cm.Zhuan, true);
        }
        else
        {
            ZhuanFengColor = ZFController.Init.Color;
        }
    }
    void Start()
    {
        ZFController.Init.ZFValueChange += UpdateZF;
        // Set on the field, bypassing the setter, since no template exists yet.
        _zhuanfengcolor = ZFController.Init.Color;

        SetConvention("cg01");
    }

    void OnDestroy()
    {
        ConventionTexture = null;
    }
    /// <summary>
    /// Order matters: a running load of the same name wins and any other running load is stopped;
    /// then an existing template of the same name is kept, while a different one is destroyed, with
    /// the cache dropped and unused assets released, before the new one is made.
    /// </summary>
    public void SetConvention(string name)
    {
        if (IrregularController.UserIrregular.IrregularTexture != null)
        {
            IrregularController.UserIrregular.IrregularTexture = null;
        }
        // 正在加载的模版：同个则返回，否则停止加载
        if (_loadRoutine != null)
        {
            if (_loadingName == name) { return; }
            StopCoroutine(_loadRoutine);
            _loadRoutine = null;
        }
        // 存在上一个模式，则删除
        if (CvMode != null)
        {
            if (CvMode.name != name)
            {
                Destroy(CvMode);
                CvMode = null;
                ConventionTexture = null;
                Resources.UnloadUnusedAssets();
            }
            else
            {
                // 如果是同个模版，则返回
                return;
            }
        }
        // 加载新的拼贴模式
        // 如果不是基本铺贴
        if (name != "cg01")
        {
            _loadingName = name;
            _loadRoutine = StartCoroutine(LoadAssetMode(name, GlobalClass.GetAssetBunlde_Path() + "/" + name));
        }
        else
        {
            CvMode = new GameObject("cg01");
            WidthScale = HeightScale = 1f;
            ModeNoZhuanFeng = true;
        }
    }
    IEnumerator LoadAssetMode(string realName, string path)
    {
        WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(path));
        yield return LoadAsset;
        _loadRoutine = null;
        if (string.IsNullOrEmpty(LoadAsset.error))
        {
            InstantiateMode(LoadAsset.assetBundle.LoadAsset(realName), realName);
            // Unload(false) frees the bundle but keeps the assets of the template just
            // instantiated.
            LoadAsset.assetBundle.Unload(false);
        }
        else
        {
            UguiMessageBox.Show("提示", "缺少文件，加载失败");
        }
    }

    /// <summary>
    /// 实例化
    /// </summary>
    /// <param name="ObjectBase"></param>
    /// <param name="realName"></param>
    void InstantiateMode(UnityEngine.Object ObjectBase, string realName)
    {
        GameObject GoInstantMode = Instantiate(ObjectBase) as GameObject;
        GoInstantMode.name = realName;
        GoInstantMode.transform.SetParent(PublicModeClass.UserMode.ConventionCamera);
        GoInstantMode.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // z = 5 in ConventionCamera's local space places the template in front of that camera,
        // whose target texture ConventionTexture reads.
        GoInstantMode.transform.localPosition = new Vector3(0, 0, 5);

        ModeNoZhuanFeng = GoInstantMode.GetComponent<ConventionMode>().NoZhuanFeng;
        CvMode = GoInstantMode;
        ConventionMode c = CvMode.GetComponent<ConventionMode>();

        // Without a selected texture the template keeps its own until setModeTexture is called.
        if (TextureController.UserTexture.SelectTexture != null)
        {
            c.SetTexture(TextureController.UserTexture.SelectTexture);
            ProductName = TextureController.UserTexture.SelectTexture.name;
            ConventionTexture = null;
        }
        c.SetZhuanfengcolor(_zhuanfengcolor);
        WidthScale = c.WidthScale;
        HeightScale = c.HeightScale;

        // 如果是动态砖缝则创建RT
        if (c.DynamicZF)
        {
            // Templates with dynamic joints need TextureController to build a convention
            // RenderTexture.
            TextureController.UserTexture.CreatConventionRT(true);
        }

        if (!c.NoZhuanFeng && !c.DynamicZF)
        {
            UguiNoticeBox.Show("这个模板的砖缝是固定的，所以只能调整砖缝颜色");
        }
        if (realName == "cg03" || realName == "cg04")
        {
            UguiNoticeBox.Show("这个模版需要两块互为镜像的产品才可以实现效果");
        }

    }
    /// <summary>
    /// 将原始图传入基本铺贴
    /// </summary>
    public void setModeTexture()
    {
        if (CvMode != null && CvMode.name != "cg01")
        {
            Debug.Log("setTexture");
            CvMode.GetComponent<ConventionMode>().SetTexture(TextureController.UserTexture.SelectTexture);
            ProductName = TextureController.UserTexture.SelectTexture.name;
            ConventionTexture = null;
        }
    }

    /// <summary>
    /// 获取贴图名称
    /// </summary>
    string GetTextureName()
    {
        if (CvMode == null) { return string.Empty; }
        string name = string.Empty;
        if (!string.IsNullOrEmpty(ProductName))
        {
            if (ProductName.Split('@').Length == 1)
            {
                name = "常规铺贴@" + CvMode.name + "@" + ProductName;
            }
            else
            {
                name = ProductName;
            }

            ConventionMode cm = CvMode.GetComponent<ConventionMode>();
            if (cm)
            {
                if (cm.DynamicZF)
                {
                    name += "@" + ZFController.Init.GetZFString();
                }
                else if (!cm.NoZhuanFeng)
                {
                    name += "@" + ZhuanFengColor.ToString("0.0000");
                }
            }
        }
        return name;
    }
    Texture2D GetRTPixels(RenderTexture rt)
    {
        // 激活RT，从中中读取像素
        RenderTexture.active = rt;
        // ReadPixels copies from RenderTexture.active, so the target is made active first and
        // reset to null afterwards; the result is RGB24 with mipmaps.
        Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, true);
        screenShot.ReadPixels(new Rect(0, 0, screenShot.width, screenShot.height), 0, 0, true);

        RenderTexture.active = null;
        // Anisotropic level 16, a negative mip bias that favours sharper mip levels and trilinear
        // filtering are set before Apply uploads the pixels and mip levels.
        screenShot.anisoLevel = 16;
        screenShot.mipMapBias = -1.5f;
        screenShot.filterMode = FilterMode.Trilinear;
        screenShot.Apply();
        return screenShot;
    }
}
