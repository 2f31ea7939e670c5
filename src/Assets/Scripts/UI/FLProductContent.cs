/*
 * Shows one product's details in a layout with size and color selectors, and acts on the product
 * shown. Awake replaces any earlier panel held in the static Init and hides QR-panel buttons by
 * role. Start runs CreatProductContent for ProductId, which fills the text fields from
 * GlobalClass.Products, builds the size and color toggles from GlobalClass.FLS on the first run
 * only, sets the share URL and its QR texture, and after one frame loads the large image. Choosing
 * a toggle records the choice, and ChangeProduct reruns CreatProductContent for the matching
 * product in the same family. The share, save, cart, order, print and NFC handlers all use
 * ContentData and ProductShareUrl as last set.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using ZXing;
using ZXing.QrCode;
using ICSharpCode.SharpZipLib.Zip;
public class FLProductContent : MonoBehaviour
{
    /// <summary>
    /// Id of the product to show. It must be set before Start runs, as ProductContent.Show does
    /// right after Instantiate. ChangeProduct never changes it, so it stays the root of the family
    /// being browsed.
    /// </summary>
    public string ProductId;
    /// <summary>
    /// Most recently awakened panel; a new panel destroys the previous one, so only one stays open.
    /// </summary>
    public static FLProductContent Init;
    /// <summary>
    /// Run by Close just before the panel is destroyed; it may be null.
    /// </summary>
    public UnityEngine.Events.UnityAction CallBack;

    public RectTransform Information;
    public RawImage QRImage;
    public Image ProductImage;

    public RectTransform SizeList;
    public RectTransform ColorList;

    /// <summary>
    /// Size with "mm"/"MM" removed, so it compares equal to the size button names and to product
    /// sizes stripped the same way, e.g. "20mm" and "20MM" both become "20". SelectColor holds a
    /// color Id, not a display name.
    /// </summary>
    string SelectSize;
    string SelectColor;
    /// <summary>
    /// Starts as an empty product so the button handlers have an object before loading finishes;
    /// they check Id or MinPath to skip acting on it.
    /// </summary>
    ProductData ContentData = ProductData.GetEmpty();
    string ProductShareUrl = string.Empty;
    //初始化
    void Awake()
    {
        // A destroyed Unity object tests false, so this only destroys a previous panel that still
        // exists.
        if (Init)
        {
            Destroy(Init.gameObject);
        }
        Init = this;

        // The NFC write button is hidden for every role.
        QRImage.transform.Find("WriteNFC").gameObject.SetActive(false);

        #region "不同权限页面区分"
        //游客
        if (UserDataHelper.Role == "5")
        {
            // Hiding the QR image also hides the action buttons under it.
            QRImage.gameObject.SetActive(false);
        }
        // Role "1" keeps the QR code visible but removes every action button under it.
        if (UserDataHelper.Role == "1")
        {
            QRImage.transform.Find("AddShopCar").gameObject.SetActive(false);
            QRImage.transform.Find("Order").gameObject.SetActive(false);
            QRImage.transform.Find("Shangban").gameObject.SetActive(false);
            QRImage.transform.Find("Save").gameObject.SetActive(false);
            QRImage.transform.Find("Share").gameObject.SetActive(false);
            QRImage.transform.Find("Print").gameObject.SetActive(false);
        }
        #endregion
    }
    //开始
    void Start()
    {
        // Run from Start rather than Awake because Awake fires inside Instantiate, before the
        // caller has assigned ProductId.
        StartCoroutine(CreatProductContent(ProductId));
    }
    //创建产品详情
    IEnumerator CreatProductContent(string id)
    {
        // An unknown id leaves the panel blank and raises no error.
        if (GlobalClass.Products.ContainsKey(id))
        {
            ContentData = GlobalClass.Products[id];

            Information.Find("Name").GetComponent<Text>().text = ContentData.ZHName + "   " + ContentData.USName;
            Information.Find("No.").GetComponent<Text>().text = ContentData.Number;
            Information.Find("Material").GetComponent<Text>().text = ContentData.Material;
            Information.Find("Sum").GetComponent<Text>().text = ContentData.Fnum;
            Debug.Log(ContentData.GetDisplayPrice());
            // "{0:N}" gives group separators and two decimals, e.g. 1234.5 shows as "1,234.50" in
            // an en-US culture. When PriceType is not empty it is appended in black as
            // "/PriceType".
            Information.Find("Price").GetComponent<Text>().text = "<size=16>￥</size>" + string.Format("{0:N}", ContentData.GetDisplayPrice()) +
                (ContentData.PriceType != string.Empty ? "<color=black>/" + ContentData.PriceType + "</color>" : string.Empty);

            //规格面料表
            if (GlobalClass.FLS.ContainsKey(id))
            {
                // The current product's size and color become the initial selection, stored in the
                // same stripped form as the button names.
                SelectSize = ContentData.Size.Replace("mm", string.Empty).Replace("MM", string.Empty);
                SelectColor = ContentData.Color;
                FuLiaoData flData = GlobalClass.FLS[id];
                Debug.Log(flData.Sizes.Length + ":" + flData.PColors.Count);
                // The lists are built only on the first call. When ChangeProduct reruns this
                // method, the existing toggles and their on/off state are kept.
                if (SizeList.childCount == 0)
                {
                    //创建规格选择按钮
                    for (int i = 0; i < flData.Sizes.Length; i++)
                    {
                        string sizeName = flData.Sizes[i].Replace("mm", string.Empty).Replace("MM", string.Empty);
                        GameObject SizeGO = Instantiate(Resources.Load("FLSelectBase")) as GameObject;
                        SizeGO.name = sizeName;
                        SizeGO.transform.Find("Label").GetComponent<Text>().text = sizeName;
                        // The button for the current size starts on and non-interactable, so the
                        // active choice cannot be clicked off.
                        if (sizeName == SelectSize)
                        {
                            SizeGO.GetComponent<Toggle>().isOn = true;
                            SizeGO.GetComponent<Toggle>().interactable = false;
                        }

                        // When a button turns on, it locks itself, records its name as the size
                        // and reloads the matching product. When it turns off because another
                        // button in the group took over, it becomes clickable again.
                        SizeGO.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                        {
                            SizeGO.GetComponent<Toggle>().interactable = !isOn;
                            if (isOn)
                            {
                                SelectSize = SizeGO.name;
                                ChangeProduct();
                            }
                        });
                        // The ToggleGroup keeps only one size button on at a time.
                        SizeGO.GetComponent<Toggle>().group = SizeList.GetComponent<ToggleGroup>();
                        SizeGO.transform.SetParent(SizeList, false);
                    }
                }
                if (ColorList.childCount == 0)
                {
                    for (int i = 0; i < flData.PColors.Count; i++)
                    {
                        PColorData ColorData = flData.PColors[i];
                        GameObject ColorGO = Instantiate(Resources.Load("FLSelectBase")) as GameObject;
                        // The button is named by color Id because SelectColor is compared with
                        // ContentData.Color. The label shows ColorName instead.
                        ColorGO.name = ColorData.Id;
                        ColorGO.transform.Find("Label").GetComponent<Text>().text = ColorData.ColorName;
                        if (ColorData.Id == SelectColor)
                        {
                            ColorGO.GetComponent<Toggle>().isOn = true;
                            ColorGO.GetComponent<Toggle>().interactable = false;
                        }
                        ColorGO.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) =>
                        {
                            ColorGO.GetComponent<Toggle>().interactable = !isOn;
                            if (isOn)
                            {
                                SelectColor = ColorGO.name;
                                ChangeProduct();
                            }
                        });
                        ColorGO.GetComponent<Toggle>().group = ColorList.GetComponent<ToggleGroup>();
                        ColorGO.transform.SetParent(ColorList, false);
                    }
                }
            }
            // Builds the share link from the product id plus the brand and user name, each
            // encrypted by DESTool.DESCodePHP with the same key. Save, share and print reuse this
            // URL.
            ProductShareUrl = GlobalClass.NetworkUrl + "/front/?a=product&id=" + id +
                                                        "&brandid=" + DESTool.DESCodePHP(UserDataHelper.Brand, "DES_KEY_PLACEHOLDER") +
                                                        "&username=" + DESTool.DESCodePHP(UserDataHelper.User_Name, "DES_KEY_PLACEHOLDER");
            //分享详情链接
            QRImage.texture = QRTool.CreatQRTextureForString(ProductShareUrl, true);

            // Waiting one frame lets the text and QR code show before the image file is loaded.
            yield return null;
            ProductImage.sprite =ImageTool.LoadSpritByPath(ContentData.BigPath, true);
        }
    }
    /// <summary>
    /// Scans every product for the first one whose stripped size equals SelectSize and whose Color
    /// equals SelectColor. It must also be ProductId itself or have ProductId as ParentId. Example:
    /// root A with child B at "25mm"/red; choosing 25 while red is selected reloads with B. If
    /// nothing matches, the content stays as it was while the toggle shows the new choice.
    /// </summary>
    void ChangeProduct()
    {
        //调取匹配的产品id
        foreach (var item in GlobalClass.Products.Keys)
        {
            var pData = GlobalClass.Products[item];

            if (pData.Size.Replace("mm", string.Empty).Replace("MM", string.Empty) == SelectSize && pData.Color == SelectColor)
                if (pData.Id == ProductId || pData.ParentId == ProductId)
                {
                    //刷新界面
                    StartCoroutine(CreatProductContent(pData.Id));
                    // Only one reload is started. If several products match, dictionary order
                    // decides which one wins.
                    break;
                }
        }
    }
    //关闭
    public void Close()
    {
        if (CallBack != null)
            CallBack();
        Destroy(gameObject);
        // Unloading after the destroy lets the panel's loaded textures be freed once nothing
        // references them.
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Builds one info line for the preview and skips empty fields. The name part is always present
    /// because the "   " separator keeps name from being empty.
    /// </summary>
    public void XiaoGuoShow_Click(Image XG)
    {
        string name = ContentData.ZHName + "   " + ContentData.USName;
        string size = ContentData.Size;

        string pInfo = string.Empty;
        if (!string.IsNullOrEmpty(name))
            pInfo = "名称：" + name + "        ";
        if (!string.IsNullOrEmpty(ContentData.Number))
            pInfo += "编号：" + ContentData.Number + "        ";
        if (!string.IsNullOrEmpty(size))
            pInfo += "规格：" + size;

        uguiShowProduct.Show(XG.sprite, pInfo);//打开展示界面
    }

    //分享二维码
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
            // hands back a texture. That texture is encoded as JPEG at quality 100 and saved under
            // the product name, and a message box reports a failed save.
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
        // The id is checked again so a panel left with an empty or removed product adds nothing to
        // the cart.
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
        // Requests an order code for this user and device; the uuid is the MD5 of the device id.
        paramsWWWForm.AddField("a", "ordergetcode");
        paramsWWWForm.AddField("username", UserDataHelper.User_Name);
        paramsWWWForm.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));
        WWW request = new WWW(GlobalClass.NetworkApi, paramsWWWForm);
        UguiWaitingBox.Show("处理中...", request, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The reply is "status*payload", e.g. "1*ABC" splits into ["1","ABC"]. Status "-1"
                // shows the payload as a message, "1" opens the order editor with the code, and
                // any other status is ignored.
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
    /// Sends the same order-code request as AddOrder; only the success step differs, opening
    /// ShowShangeBan instead.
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
            // The price is formatted with two fixed decimals, e.g. 12.5 becomes "12.50".
            PrintProductController.Show(ProductShareUrl, ContentData.ZHName, UserDataHelper.Brand_Name, ContentData.Size, ContentData.GetDisplayPrice().ToString("0.00"));
        }
    }
}
