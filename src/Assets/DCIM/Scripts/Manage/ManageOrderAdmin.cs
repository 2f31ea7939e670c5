/*
 * Runs an admin order screen: a list of orders, filtered by state and search text, and a detail
 * panel for one order. GetOrder, Select and UpdateDate post an "orderlist" request to
 * GlobalClass.NetworkApi, turn the XML reply into OrderData entries and hand them to OPage.
 * ShowInformation swaps the list for the detail panel and posts "orderinfo" for the clicked item.
 * The header is filled from that item's ManageOrderBase, while CreatProducts builds product rows
 * and reads fees, paving path and note from the reply. OrderItem, OrderNumber, PayUrl, BigImage
 * and PavingFilePath are set while details load, so Pay, ShowBigImage and ShowPaving only make
 * sense after ShowInformation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.IO;
using System.Xml;
using Mono.Data.Sqlite;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

public class ManageOrderAdmin : MonoBehaviour
{
    public InputField SelectInput;
    public OrderPage OPage;
    public Text TypeText;
    public RectTransform ProductList;
    public GameObject OrderWindows;
    public GameObject OrderInformation;
    public GameObject NullText;
    public string Type = "1";
    /// <summary>
    /// Current filter sent as the "state" field: "all" or one of the state codes that
    /// ConversionState maps.
    /// </summary>
    public string State = "all";
    /// <summary>
    /// Last search text Select acted on, compared so an unchanged query does not trigger another
    /// request.
    /// </summary>
    private string SelectText = string.Empty;

    private string BigImage;
    public ManageOrderPaving PavingInit;
    private string PavingFilePath;
    /// <summary>
    /// Set only when the orderinfo reply's root carries a PayUrl attribute; otherwise it keeps its
    /// earlier value.
    /// </summary>
    private string PayUrl;

    private string OrderNumber;

    /// <summary>
    /// List item whose details are shown; its GameObject name is the order id sent to the server
    /// and matched in UpdateItemState.
    /// </summary>
    private GameObject OrderItem;
    private Image SceneImage;
    private Text NumberText;
    private Text TimeText;
    private Text WayText;
    private Text OtherExpensesText;
    private Text TotalText;
    private Text PayText;
    private Text StateText;
    private Text NameAndPhoneText;
    private Text AddressText;
    private Text NoteText;
    private GameObject PavingBtn;
    private GameObject PayBtn;

    // Use this for initialization
    void Start()
    {
        // These paths are fixed relative to OrderInformation; if a child is renamed, Find returns
        // null and the GetComponent call throws.
        SceneImage = OrderInformation.transform.Find("OrderPanel/Product/SceneImage").GetComponent<Image>();
        NumberText = OrderInformation.transform.Find("OrderPanel/Other/NumberText").GetComponent<Text>();
        TimeText = OrderInformation.transform.Find("OrderPanel/Other/TimeText").GetComponent<Text>();
        WayText = OrderInformation.transform.Find("OrderPanel/Other/WayText").GetComponent<Text>();
        OtherExpensesText = OrderInformation.transform.Find("OrderPanel/Other/OtherExpensesText").GetComponent<Text>();
        TotalText = OrderInformation.transform.Find("OrderPanel/Other/TotalText").GetComponent<Text>();
        PayText = OrderInformation.transform.Find("OrderPanel/Other/PayText").GetComponent<Text>();
        StateText = OrderInformation.transform.Find("OrderPanel/Other/StateText").GetComponent<Text>();
        NameAndPhoneText = OrderInformation.transform.Find("OrderPanel/Other/NameAndPhoneText").GetComponent<Text>();
        AddressText = OrderInformation.transform.Find("OrderPanel/Other/AddressText").GetComponent<Text>();
        NoteText = OrderInformation.transform.Find("OrderPanel/Other/NoteText").GetComponent<Text>();

        PavingBtn=OrderInformation.transform.Find("OrderPanel/Product/ButtonList/PavingBtn").gameObject;
        PayBtn = OrderInformation.transform.Find("OrderPanel/Product/ButtonList/PayBtn").gameObject;
        // Both buttons stay hidden until loaded order data decides whether they apply.
        PavingBtn.SetActive(false);
        PayBtn.SetActive(false);
    }

    /// <summary>
    /// Turns a state code into its display label; "all" is handled here for the filter caption, and
    /// an unknown code gives an empty string.
    /// </summary>
    string ConversionState(string _orderState)
    {
        string StateText = string.Empty;
        switch (_orderState)
        {
            case "all":
                StateText = "全部";
                break;
            case "0":
                StateText = "确认中";
                break;
            case "1":
                StateText = "未付款";
                break;
            case "2":
                StateText = "已付款";
                break;
            case "3":
                StateText = "处理中";
                break;
            case "4":
                StateText = "已发货";
                break;
            case "5":
                StateText = "已收货";
                break;
            case "6":
                StateText = "退货";
                break;
            case "7":
                StateText = "已完成";
                break;
            case "8":
                StateText = "异常";
                break;
        }
        return StateText;
    }

    /// <summary>
    /// For example, GetOrder("1") stores "1" as the filter, shows the unpaid label in the caption
    /// and fetches the list again.
    /// </summary>
    public void GetOrder(string _state)
    {
        State = _state;
        TypeText.text = "当前分类：" + ConversionState(_state);
        GetNetOrder();
    }

    void GetNetOrder()
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "orderlist");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("state", State);
        // The raw field text is sent, so the filter in force is whatever the input holds at
        // request time.
        form.AddField("select", SelectInput.text);

        WWW LoadOrders = new WWW(GlobalClass.NetworkApi, form);
        // The waiting box is closed first, so both the success path and the error path leave no
        // overlay.
        UguiWaitingBox.Show("获取数据中...", LoadOrders, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                try
                {
                    XmlDocument NetXML = new XmlDocument();
                    NetXML.LoadXml(WWWResult.text);
                    // Only direct children of the root "note" element become orders; a missing
                    // attribute makes .Value throw, and that lands in the catch below.
                    XmlNodeList NodeList = NetXML.SelectSingleNode("note").ChildNodes;
                    ArrayList OrderInfo = new ArrayList();
                    // The empty-list hint shows only when the reply holds zero orders.
                    NullText.SetActive(NodeList.Count ==0);
                    foreach (XmlNode XN in NodeList)
                    {
                        string OrderId = XN.Attributes["id"].Value;

                        string Orderid = XN.Attributes["orderid"].Value;

                        string Time = XN.Attributes["time"].Value;

                        string Total = XN.Attributes["total"].Value;

                        string Paid = XN.Attributes["paid"].Value;

                        // This local shadows the State field, which keeps holding the filter.
                        string State = XN.Attributes["state"].Value;

                        string Shipping = XN.Attributes["shipping"].Value;

                        string Remaks = XN.Attributes["remaks"].Value;

                        string MinImage = XN.Attributes["minthumb"].Value;

                        string BigImage = XN.Attributes["thumb"].Value;

                        string Username = XN.Attributes["username"].Value;

                        string Phone = XN.Attributes["phone"].Value;

                        string Address = XN.Attributes["address"].Value;

                        OrderInfo.Add(new OrderData(OrderId, Orderid, Time, Total, Paid, State, Shipping, Remaks, MinImage, BigImage, Username, Phone, Address));

                    }
                    // The whole parsed list replaces the page's items in one call.
                    OPage.SetItems(OrderInfo);
                }
                catch
                {
                    UguiMessageBox.Show("提示", "服务器故障，请重试");
                }

            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接失败");
            }
        });
    }

    public void UpdateDate()
    {
        StartCoroutine("GetNetOrder");
    }

    ///搜索框
    public void Select(InputField InputText)
    {
        // The list is refetched only when the submitted text differs from the last search.
        if(InputText.text!=SelectText)
        {
            SelectText = InputText.text;
            UpdateDate();
        }
    }

    public void ShowInformation(GameObject Item)
    {
        OrderWindows.SetActive(false);
        OrderInformation.SetActive(true);
        GetOrderInformation(Item);
    }

    /// <summary>
    /// Item.name is the order id; the reply supplies PayUrl and the product and extra nodes, while
    /// number, time, totals and customer come from the item's ManageOrderBase.
    /// </summary>
    void GetOrderInformation(GameObject Item)
    {
        OrderItem = Item;
        WWWForm form = new WWWForm();
        form.AddField("a", "orderinfo");
        form.AddField("id", Item.name);

        WWW LoadImg = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("获取数据中...", LoadImg, delegate (WWW WWWResult) {
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                XmlDocument NetXML = new XmlDocument();
                NetXML.LoadXml(WWWResult.text);

                XmlNode Xml = NetXML.SelectSingleNode("note");
                if (Xml.Attributes["PayUrl"] != null)
                {
                    PayUrl= Xml.Attributes["PayUrl"].Value;
                }

                XmlNodeList NodeList= NetXML.SelectSingleNode("note").ChildNodes;

                ManageOrderBase MB = Item.GetComponent<ManageOrderBase>();

                SceneImage.sprite = MB.MinImage;

                OrderNumber = MB.OrderNumber;
                NumberText.text = "编号：" + MB.OrderNumber;
                TimeText.text = "创建时间：" + MB.OrderTime;
                WayText.text = "提货方式：" + MB.OrderWay;
                TotalText.text = "合计：" + MB.OrderTotal;
                // States "0" and "1" show the Pay button and the amount due; any other state shows
                // the amount paid. OrderPay must parse as a float, e.g. "12.5" shows as "12.50".
                if (MB.OrderState == "0"||MB.OrderState=="1")
                {
                    PayBtn.SetActive(true);
                    PayText.text = "需付款(元)：" + float.Parse(MB.OrderPay).ToString("0.00");
                }
                else
                {
                    PayBtn.SetActive(false);
                    PayText.text = "实际付款(元)：" + float.Parse(MB.OrderPay).ToString("0.00");
                }
                StateText.text = "状态：" + ConversionState(MB.OrderState);
                NameAndPhoneText.text = "姓名：" + MB.CustomerName + "       联系电话：" + MB.CustomerPhone;
                AddressText.text = "地址：" + MB.CustomerAddress;
                BigImage= MB.BigImage;

                // Rows are built in a coroutine because each thumbnail is loaded before the next
                // row; that coroutine closes the waiting box.
                StartCoroutine(CreatProducts(NodeList));

            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        });
    }

    // 更新当前列表中的状态
    void UpdateItemState(GameObject Item, string State)
    {
        for (int i = 0; i < OPage.Items.Count; i++)
        {
            OrderData orderInfo = (OrderData)OPage.Items[i];
            if (orderInfo.OrderId == OrderItem.name)
            {
                orderInfo.OrderState = State;
                OPage.Items[i] = orderInfo;
                OrderItem.GetComponent<ManageOrderBase>().SetState(State);
                break;
            }
        }
    }

    /// <summary>
    /// 付款
    /// </summary>
    public void Pay()
    {
        // On success the state is set to "2" locally, both in the panel and in the list, without
        // fetching the order again.
        PayController.Show(PayUrl, OrderItem.name, OrderNumber, OrderItem.GetComponent<ManageOrderBase>().OrderTotal, OrderItem.GetComponent<ManageOrderBase>().OrderPay, (string oid, bool success) => {
            if (success)
            {
                // 更新订单状态
                StateText.text = "状态：" + ConversionState("2");
                PayBtn.SetActive(false);
                UpdateItemState(OrderItem, "2");
            }
        });
    }
    /// <summary>
    /// Walks the orderinfo children: each "pro" node whose proid is in GlobalClass.Products gets a
    /// row, and unknown ids are skipped. An "xml" node fills other fees, note and paving. Each
    /// yield on a local image load means rows appear one at a time.
    /// </summary>
    IEnumerator CreatProducts(XmlNodeList nodes)
    {
        WWW LoadTexture = null;
        foreach (XmlNode node in nodes)
        {
            if (node.Name == "pro")
            {
                string ProductId = node.Attributes["proid"].Value;
                if (GlobalClass.Products.ContainsKey(ProductId))
                {
                    ProductData GP = GlobalClass.Products[ProductId];
                    GameObject Items = Instantiate(Resources.Load("Manage/OrderProductBase")) as GameObject;
                    // The row is named by product id because ShowProduct reads it back from the
                    // image button's parent.
                    Items.name = ProductId;
                    Items.transform.SetParent(ProductList, false);
                    Items.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + GP.ZHName + "\n规格：" + GP.Size;

                    // 订单界面的单价根据系统设置的成本价显示
                    if(SettingController.Type=="0")
                    {
                        Items.transform.Find("PeiceText").GetComponent<Text>().text = "成本价：" + node.Attributes["price"].Value + "\n零售价：" + node.Attributes["retailprice"].Value;
                    }
                    else
                    {
                        Items.transform.Find("PeiceText").GetComponent<Text>().text = node.Attributes["price"].Value;
                    }
                    
                    Items.transform.Find("SumText").GetComponent<Text>().text = node.Attributes["number"].Value;
                    Items.transform.Find("NoteText").GetComponent<Text>().text = node.Attributes["remaks"].Value;

                    LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GP.MinPath));
                    yield return LoadTexture;
                    // If the image fails to load, the row keeps its default sprite, but the click
                    // handler below is still attached.
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        Items.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                    }
                    Items.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                }

            }
            else if (node.Name == "xml")
            {
                OtherExpensesText.text = "其他费用：" + node.Attributes["other"].Value;
                // A missing or empty paving attribute leaves PavingFilePath empty, and that hides
                // the paving button.
                PavingFilePath = node.Attributes["paving"] != null ? node.Attributes["paving"].Value : string.Empty;
                if(PavingFilePath== string.Empty)
                {
                    PavingBtn.SetActive(false);
                }
                else
                {
                    PavingBtn.SetActive(true);
                }
                NoteText.text = "备注：" + node.Attributes["remaks"].Value;
            }

        }
        UguiWaitingBox.Close();
    }

    /// <summary>
    /// Relies on the image button being a direct child of the row named by product id. For example,
    /// name "A" with an empty size gives only the name part, with trailing spaces.
    /// </summary>
    void ShowProduct(Button Btn)
    {
        string Oid = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(Oid))
        {
            ProductData Pd = GlobalClass.Products[Oid];
            string ZHNameStr = Pd.ZHName;
            string SizeStr = Pd.Size;
            string NameStr = string.Empty;
            if (!string.IsNullOrEmpty(ZHNameStr))
            {
                NameStr = "产品名称：" + ZHNameStr + "        ";
            }
            if (!string.IsNullOrEmpty(SizeStr))
            {
                NameStr += "产品尺寸：" + SizeStr;
            }
            string Path = "file://" + GlobalClass.EscapeURL(Pd.BigPath);

            uguiShowProduct.Show(Path, NameStr);
        }
    }
    public void ShowBigImage()
    {
        uguiShowProduct.Show(BigImage, string.Empty);
    }
    /// <summary>
    /// Resets the detail panel's texts and image, destroys the product rows and returns to the list
    /// window.
    /// </summary>
    public void CloseInformation()
    {
        SceneImage.sprite = null;
        NumberText.text = string.Empty;
        TimeText.text = string.Empty;
        WayText.text = string.Empty;
        TotalText.text = string.Empty;
        PayText.text = string.Empty;
        NameAndPhoneText.text = string.Empty;
        StateText.text = string.Empty;
        AddressText.text = string.Empty;
        BigImage = string.Empty;
        OtherExpensesText.text = string.Empty;
        NoteText.text = string.Empty;
        ClearList(ProductList);
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(true);
        OrderInformation.SetActive(false);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays stable while the loop runs;
    /// DetachChildren then empties the parent at once so new rows start from zero.
    /// </summary>
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Uses the path read from the last "xml" node; it is empty when no paving was given.
    /// </summary>
    public void ShowPaving()
    {
        PavingInit.LoadPaving(PavingFilePath);
    }


    // 调用语音识别
    public void ASR(InputField CallBackField)
    {
        // Hands the target input field to ASRController, which is expected to write recognised
        // text into it.
        ASRController.Show(CallBackField);
    }
}
