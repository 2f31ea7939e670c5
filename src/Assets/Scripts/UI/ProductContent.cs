/*
 * Shows a product's details with a tabbed image viewer. The static Show methods choose between
 * this panel (PCCanvas) and FLProductContent (FLPCCanvas) by calling IsDiyShow on the product's
 * ParentId. Awake keeps a single live panel through Init and hides buttons by role and context.
 * Start runs CreatProductContent, which fills the text and QR code, collects gallery paths with
 * GetProductImages and, after one frame, builds one toggle for the main image, one per effect
 * image and one per accessory. Turning a toggle on calls ChangeImage, which loads that image from
 * disk through GetBigImage and records the tab in ShowImageName for the preview.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Mono.Data.Sqlite;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using ZXing;
using ZXing.QrCode;
using ICSharpCode.SharpZipLib.Zip;
public class ProductContent : MonoBehaviour
{
    public RectTransform Content;
    /// <summary>
    /// Holds the image tab toggles; they are rebuilt for each product.
    /// </summary>
    public RectTransform ContentBtnList;//按钮列表

    /// <summary>
    /// Name of the tab that is on: "product", "xiaoguoN" or "peijianN". XiaoGuoShow_Click uses it
    /// to decide between the gallery and a single-image preview.
    /// </summary>
    private string ShowImageName;
    public string ProductId;
    public static ProductContent Init;
    /// <summary>
    /// Private, so it is set only through the Show overload that takes a callback.
    /// </summary>
    UnityEngine.Events.UnityAction CallBack;
    
    ProductData ContentData = ProductData.GetEmpty();
    /// <summary>
    /// Main image path first, then the large images of products whose ParentId is "N" plus this
    /// product's Id.
    /// </summary>
    List<string> ProductImages = new List<string>();
    string ProductShareUrl = string.Empty;

    /// <summary>
    /// The Products indexer throws if id is absent, before any panel is created. The fields are
    /// assigned after Instantiate but before the panel's Start, so CreatProductContent sees them.
    /// </summary>
    public static void Show(string id, UnityEngine.Events.UnityAction _callBack)
    {
        if (IsDiyShow(GlobalClass.Products[id].ParentId))
        {
            //创建界面
            GameObject go = Instantiate(Resources.Load("PCCanvas")) as GameObject;
            //得到组件
            ProductContent Comp = go.GetComponent<ProductContent>();
            Comp.ProductId = id;
            Comp.CallBack = _callBack;
        }
        else
        {
            //创建界面
            GameObject go = Instantiate(Resources.Load("FLPCCanvas")) as GameObject;
            //得到组件
            FLProductContent Comp = go.GetComponent<FLProductContent>();
            Comp.ProductId = id;
            Comp.CallBack = _callBack;
        }
    }
    /// <summary>
    /// Same choice of panel as the overload above, but CallBack stays null, so closing runs nothing
    /// extra.
    /// </summary>
    public static void Show(string Id)
    {
        if (IsDiyShow(GlobalClass.Products[Id].ParentId))
        {
            //创建界面
            GameObject go = Instantiate(Resources.Load("PCCanvas")) as GameObject;
            //得到组件
            ProductContent Comp = go.GetComponent<ProductContent>();
            Comp.ProductId = Id;
        }
        else
        {
            //创建界面
            GameObject go = Instantiate(Resources.Load("FLPCCanvas")) as GameObject;
            //得到组件
            FLProductContent Comp = go.GetComponent<FLProductContent>();
            Comp.ProductId = Id;
        }
    }
    void Awake()
    {
        //Init
        if (Init)
        {
            Destroy(Init.gameObject);
        }
        Init = this;

        //NFC
        Content.Find("QrCodeImage/WriteNFC").gameObject.SetActive(false);
     
        // The scene button is hidden whenever UIController.UIObject exists.
        if (UIController.UIObject!=null)
        {
            Content.Find("SceneBtn").gameObject.SetActive(false);
        }

        #region "不同权限页面区分"
        //游客
        if (UserDataHelper.Role== "5")
        {
            // Hiding the QR image also hides the action buttons under it.
            Content.Find("QrCodeImage").gameObject.SetActive(false);
        }
        // Role "1" keeps the QR code but removes every action button under it.
        if (UserDataHelper.Role== "1")
        {
            Content.Find("QrCodeImage/AddShopCar").gameObject.SetActive(false);
            Content.Find("QrCodeImage/Order").gameObject.SetActive(false);
            Content.Find("QrCodeImage/Shangban").gameObject.SetActive(false);
            Content.Find("QrCodeImage/Save").gameObject.SetActive(false);
            Content.Find("QrCodeImage/Share").gameObject.SetActive(false);
            Content.Find("QrCodeImage/Print").gameObject.SetActive(false);
        }
        #endregion
    }

    void Start()
    {
        // Run from Start rather than Awake because Awake fires inside Instantiate, before Show
        // assigns ProductId.
        StartCoroutine(CreatProductContent(ProductId));
    }

    /// <summary>
    /// 菜单中该分类是否使用自定义展示
    /// </summary>
    public static bool IsDiyShow(string id)
    {
        // Returns true only when the first menu node whose "tid" equals id has "prodiy" equal to
        // "0". Any other prodiy value, or no matching node, returns false, which sends Show to
        // FLProductContent. Every node visited must carry a "tid" attribute, and the matching node
        // a "prodiy" attribute, or reading Value throws.
        foreach (XmlNode pro in GlobalClass.ProductMenuNodes)
        {
            if (pro.Attributes["tid"].Value == id)
            {
                if (pro.Attributes["prodiy"].Value == "0")
                    return true;
                else return false;
            }
        }
        return false;
    }

    IEnumerator CreatProductContent(string id)
    {
        //清理上一个产品
        GlobalClass.ClearList(ContentBtnList);
        // Horizontal scrolling is off and the list is reset to the start; it is turned back on
        // below only when there are enough tabs.
        Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = false;
        ContentBtnList.anchoredPosition = new Vector2(0, 0);
        // An unknown id leaves the panel empty and raises no error.
        if (GlobalClass.Products.ContainsKey(id))
        {
            //数据库获取产品信息
            ProductData productData = GlobalClass.Products[id];
            ContentData = productData;
            // Called after ContentData is set, because it reads ContentData.Id and BigPath.
            GetProductImages();

            // The image stays hidden until a tab is selected and ChangeImage loads it.
            Content.Find("Image").gameObject.SetActive(false);
            Content.Find("ProductText/XilieName").GetComponent<Text>().text = productData.Ptitle;
            Content.Find("ProductText/ProducnName").GetComponent<Text>().text = productData.ZHName;
            Content.Find("ProductText/ProductSize").GetComponent<Text>().text = productData.Size;
            Content.Find("ProductText/Price").GetComponent<Text>().text = "<size=16>￥</size>" + string.Format("{0:N}", productData.GetDisplayPrice()) +
                (productData.PriceType != string.Empty ? "<color=black>/" + productData.PriceType + "</color>" : string.Empty);

            //获取分享链接
            ProductShareUrl = GlobalClass.NetworkUrl + "/front/?a=product&id=" + id +
                                                        "&brandid=" + DESTool.DESCodePHP(UserDataHelper.Brand, "DES_KEY_PLACEHOLDER") +
                                                        "&username=" + DESTool.DESCodePHP(UserDataHelper.User_Name, "DES_KEY_PLACEHOLDER");
            //链接二维码
            Content.Find("QrCodeImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(ProductShareUrl, true);
            // Waiting one frame lets the text and QR code show before the buttons are built.
            yield return null;
            // The main-image tab is always created first and named "product", the name ChangeImage
            // switches on.
            GameObject productBtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
            productBtn.name = "product";
            productBtn.transform.Find("Label").GetComponent<Text>().text = "产品主图";
            productBtn.transform.SetParent(ContentBtnList, false);
            productBtn.transform.localScale = new Vector3(1, 1, 1);
            productBtn.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
            // ValueChange passes the toggle to ChangeImage, which reads the toggle's name to pick
            // the image.
            productBtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            //遍历创建产品图片按钮  获取产品对象
            for (int i = 0; i < ContentData.Xiaoguo.Count; i++)
            {
                GameObject xiaoguoBtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                // Names are 1-based, e.g. "xiaoguo1" for Xiaoguo[0]; ChangeImage subtracts 1 to
                // get back the index.
                xiaoguoBtn.name = "xiaoguo" + (i + 1).ToString();
                xiaoguoBtn.transform.Find("Label").GetComponent<Text>().text = "效果图" + (i + 1).ToString();
                xiaoguoBtn.transform.SetParent(ContentBtnList, false);
                xiaoguoBtn.transform.localScale = new Vector3(1, 1, 1);
                xiaoguoBtn.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
                xiaoguoBtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }
            // Accessory tabs follow the effect tabs and use the same 1-based naming with
            // "peijian".
            for (int i = 0; i < ContentData.Peijian.Count; i++)
            {
                GameObject peijianBtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                peijianBtn.name = "peijian" + (i + 1).ToString();
                peijianBtn.transform.Find("Label").GetComponent<Text>().text = "配件" + (i + 1).ToString();
                peijianBtn.transform.SetParent(ContentBtnList, false);
                peijianBtn.transform.localScale = new Vector3(1, 1, 1);
                peijianBtn.GetComponent<Toggle>().group = ContentBtnList.GetComponent<ToggleGroup>();
                peijianBtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }
            // For example, the main tab plus one effect image makes 2 children and stays fixed,
            // while three or more children can scroll.
            if (ContentBtnList.childCount > 2)
            {
                Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = true;
            }
            // Switching the main tab on selects it, and through its handler the main image is
            // shown.
            productBtn.GetComponent<Toggle>().isOn = true;
        }
    }

    //进入场景按钮
    public void SceneBtn_Click()
    {
        // The static LoadProduct.ProductId is set before Close destroys this panel, so the product
        // id is still there when SelectPeiZhuan runs.
        LoadProduct.ProductId = ContentData.Id;
        Close();
        MenuController.Init.SelectPeiZhuan();
    }

    public void XiaoGuoShow_Click(Image XG)
    {
        // Name and size are read from the labels, so they show whatever the current tab set, such
        // as an accessory's name.
        string name = Content.Find("ProductText/ProducnName").GetComponent<Text>().text;
        string size = Content.Find("ProductText/ProductSize").GetComponent<Text>().text;

        string pInfo = string.Empty;
        if (!string.IsNullOrEmpty(name))
            pInfo = "产品名称：" + name + "        ";
        if (!string.IsNullOrEmpty(size))
            pInfo += "产品尺寸：" + size;

        // On the main tab with more than one image, the full gallery opens at the first image.
        // Otherwise only the sprite that is shown is previewed.
        if (ShowImageName == "product" && ProductImages.Count > 1)
        {
            System.Collections.ArrayList images = new System.Collections.ArrayList();
            for (int i = 0; i < ProductImages.Count; i++)
            {
                images.Add(new uguiShowImageList.ImageItem(pInfo, ProductImages[i]));
            }
            uguiShowImageList.Show(images, 0);
        }
        else
            uguiShowProduct.Show(XG.sprite, pInfo);//打开展示界面
    }

    //切换产品图片
    public void ChangeImage(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected tab cannot be clicked off; when another tab in the group takes over,
            // the else branch makes it clickable again.
            Tog.interactable = false;
            ShowImageName = Tog.name;
            switch (Tog.name)
            {
                case "product":
                    Content.Find("ProductText/ProducnName").GetComponent<Text>().text = ContentData.ZHName;
                    Content.Find("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Size;
                    Content.Find("Image").GetComponent<Image>().sprite = GetBigImage(ContentData.BigPath);
                    Content.Find("Image").gameObject.SetActive(true);
                    // The multi-image marker appears only when the gallery has more than one
                    // image.
                    Content.Find("Image/Images").gameObject.SetActive(ProductImages.Count > 1);
                    break;
                default:
                    int i = -1;
                    Content.Find("Image/Images").gameObject.SetActive(false);
                    // Names are tested in this order, so the prefix decides the branch, and
                    // anything that matches neither only hides the marker.
                    if (Tog.name.Contains("xiaoguo"))
                    {
                        // "xiaoguo3" gives index 2. The stored entry is a file name that is joined
                        // to the product folder path.
                        i = int.Parse(Tog.name.Replace("xiaoguo", string.Empty)) - 1;
                        Content.Find("ProductText/ProducnName").GetComponent<Text>().text = ContentData.ZHName;
                        Content.Find("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Size;
                        Content.Find("Image").GetComponent<Image>().sprite = GetBigImage(GlobalClass.GetProduct_Path() + @"/" + ContentData.Xiaoguo[i]);
                        Content.Find("Image").gameObject.SetActive(true);
                    }
                    else if (Tog.name.Contains("peijian"))
                    {
                        // "peijian2" gives index 1. The accessory's own name, size and image path
                        // replace the main product's values.
                        i = int.Parse(Tog.name.Replace("peijian", string.Empty)) - 1;
                        Content.Find("ProductText/ProducnName").GetComponent<Text>().text = ContentData.Peijian[i].Name;
                        Content.Find("ProductText/ProductSize").GetComponent<Text>().text = ContentData.Peijian[i].Size;
                        Content.Find("Image").GetComponent<Image>().sprite = GetBigImage(ContentData.Peijian[i].Image);
                        Content.Find("Image").gameObject.SetActive(true);
                    }
                    break;
            }
            // Unloading after the sprite swap lets the previous texture be freed once nothing
            // references it.
            Resources.UnloadUnusedAssets();//清空内存
        }
        else { Tog.interactable = true; }
    }
    //获取产品图片
    void GetProductImages()
    {
        // Rebuilt from scratch each time, so images from an earlier product do not remain.
        ProductImages.Clear();
        ProductImages.Add(ContentData.BigPath);//先添加主图
        foreach (var item in GlobalClass.Products.Keys)
        {
            var pData = GlobalClass.Products[item];
            // Gallery children are marked with "N" before the parent's Id, e.g. ParentId "N42" for
            // product "42".
            if (pData.ParentId == "N" + ContentData.Id)
            {
                ProductImages.Add(pData.BigPath);
            }
        }
    }
    //获取大图 文件
    Sprite GetBigImage(string fileName)
    {
        // Reads the whole file and decodes it into a texture that LoadImage resizes to the image's
        // size; true marks it non-readable afterwards. The sprite covers the full texture with its
        // pivot at the bottom-left. Any failure, such as a missing file, returns null and leaves
        // the Image without a sprite.
        try
        {
            Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            tex.LoadImage(File.ReadAllBytes(fileName), true);
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        }
        catch
        {
            return null;
        }
    }
    //关闭界面
    public void Close()
    {
        // The callback runs before the destroy, while the panel still exists.
        if (CallBack != null)
            CallBack();//调用CallBack 回调函数
        Destroy(gameObject);
        // Unloading after the destroy lets the textures made by GetBigImage be freed once nothing
        // references them.
        Resources.UnloadUnusedAssets();
    }
    //分享产品
    public void ShareProduct()
    {
        // Sharing needs the small image path; without one the button does nothing.
        if (!string.IsNullOrEmpty(ContentData.MinPath))
        {
            string filePath = ContentData.MinPath;
            ShareController.CreatProductShare(ContentData.Id, ProductShareUrl, filePath);
        }
    }
    //保存二维码
    public void SaveQRImage()
    {
        // An empty Id means no product has loaded, so nothing is saved.
        if (!string.IsNullOrEmpty(ContentData.Id))
        {
            var ProductName = ContentData.ZHName;
            // CreateImageView.Creat receives the QR texture and a "brand--product" title, then
            // hands back a texture. That texture is saved as a quality-100 JPEG under the product
            // name, and a message box reports a failed save.
            CreateImageView.Creat(
                    QRTool.CreatQRTextureForString(ProductShareUrl, 0),
                    UserDataHelper.Brand_Name + "--" + ProductName,
                    (texture) =>
                    {
                        //保存图片
                        byte[] bytes = texture.EncodeToJPG(100);
                        if (!ImageViewer.SaveImage(bytes, ProductName))
                        {
                            UguiMessageBox.Show("提示", "二维码保存失败");
                        }
                    });

        }
    }
    //添加购物车
    public void AddShopCar()
    {
        // The id is checked again so an empty or removed product is not added to the cart.
        if (GlobalClass.Products.ContainsKey(ContentData.Id))
        {
            ShopCarController.AddElement(ContentData.Id);
        }
    }
    //创建报价单
    public void AddOrder()
    {
        //	1  订单号, 2 使用于创建单品报价单
        WWWForm paramsWWWForm = new WWWForm();
        // Requests an order code for this user; the uuid sent is the MD5 of the device id.
        paramsWWWForm.AddField("a", "ordergetcode");
        paramsWWWForm.AddField("username", UserDataHelper.User_Name);
        paramsWWWForm.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));
        WWW request = new WWW(GlobalClass.NetworkApi, paramsWWWForm);
        UguiWaitingBox.Show("处理中...", request, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The reply is "status*payload", e.g. "-1*text" shows the text and "1*CODE" opens
                // the order editor with CODE. Other statuses are ignored.
                string[] infos = ResultWWW.text.Split('*');
                switch (infos[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", infos[1]);
                        break;
                    case "1":
                        ItemOrderController.Show(infos[1], ContentData.Id);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }

    /// <summary>
    /// Sends the same order-code request as AddOrder; only the success step differs, calling
    /// ShowShangeBan.
    /// </summary>
    public void AddShangBan()
    {

        //	1  订单号, 2 使用于创建单品报价单
        WWWForm paramsWWWForm = new WWWForm();
        paramsWWWForm.AddField("a", "ordergetcode");
        paramsWWWForm.AddField("username", UserDataHelper.User_Name);
        paramsWWWForm.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));
        WWW request = new WWW(GlobalClass.NetworkApi, paramsWWWForm);
        UguiWaitingBox.Show("处理中...", request, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                string[] infos = ResultWWW.text.Split('*');
                switch (infos[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", infos[1]);
                        break;
                    case "1":
                        ItemOrderController.ShowShangeBan(infos[1], ContentData.Id);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }
    public void WriteNfc()
    {
        //写入NFC
        string id = ContentData.Id;
        // The current Id is passed even when it is empty.
        NFC_USB.NFCController.ShowWrite(id);
    }
    //打印二维码
    public void PrintQR()
    {
        if (!string.IsNullOrEmpty(ContentData.Id))
        {
            // The price is formatted with two fixed decimals, e.g. 8 becomes "8.00".
            PrintProductController.Show(ProductShareUrl, ContentData.ZHName, UserDataHelper.Brand_Name, ContentData.Size, ContentData.GetDisplayPrice().ToString("0.00"));
        }
    }
}
