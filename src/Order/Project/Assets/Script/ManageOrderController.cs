/*
 * Drives the order screen: it fills a product list from a plan's paving.xml, totals prices plus
 * extra expenses, collects the recipient's details and posts the order to the network API as a
 * form. SetOrderInformation is the entry point: it stores the plan path and scene number and
 * starts CreatOrder, which loads the scene image, builds one list item per product, then shows
 * OrderWindows. Each list item's OrderProduct raises PriceChange into CalculateTotal, so
 * OrderTotal and the Total label follow edits to items. Sumbit only proceeds once the address
 * panel is in its confirmed state and at least one product is listed. CloseOrderWindows resets
 * every field and returns to PlanWindows.
 */
using System.Xml;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using MYUI;

public class ManageOrderController : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance created; set in Awake and not overwritten by later instances.
    /// </summary>
    public static ManageOrderController Init;
    public RectTransform PlanWindows;
    public RectTransform OrderWindows;

    /// <summary>
    /// Server address handed to QRCodeValidationView in Add_Address; set through SetNetInformation.
    /// </summary>
    public string NetAddressUrl;

    private Image SceneImage;
    private RectTransform ProductList;
    private ScrollRect ProductScrollRect;
    private Toggle DeleteProductSwitch;
    private MyInputField OtherExpenses;
    private Text Total;
    private InputField NameInput;
    private InputField PhoneInput;
    private InputField AddressInput;
    private InputField NoteInput;
    private Text AddressText;
    private GameObject AddressEdit;
    private GameObject AddressInformation;
    private MyInputField VerificationCodeText;
    /// <summary>
    /// Seconds left in the verification-code countdown, counted down from 60 by
    /// IVerificationCodeTimer.
    /// </summary>
    private int WaitVerificationCodeTime;

    /// <summary>
    /// Recipient details sent with the order; filled by SetAddress or AddCustomer and emptied by
    /// EditAddress and CloseOrderWindows.
    /// </summary>
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    /// <summary>
    /// Last value computed by CalculateTotal; Sumbit asks for confirmation when it is exactly 0.
    /// </summary>
    public double OrderTotal;

    /// <summary>
    /// Folder of the current plan; SceneImage.jpg and paving.xml are read from it by
    /// ShowSceneImage, SumbitNetWork and SaveToPicture.
    /// </summary>
    private string PlanPath = string.Empty;
    private string SceneNumber = string.Empty;
    private string VerificationCodeId = string.Empty;
    /// <summary>
    /// Shipping method sent as the "shipping" field; ChangeWay sets it to the name of the selected
    /// toggle.
    /// </summary>
    public string Way = "0";
    private GameObject Type;
    private Text Title;
    private Text SumbitBtnText;
    /// <summary>
    /// Label of the submission type; it prefixes the title and button texts, and SumbitNetWork
    /// sends otype "1" when it equals the order label and "2" otherwise.
    /// </summary>
    private string TypeName = "订单";

    void Awake()
    {
        // Only the first instance is kept, so Init keeps pointing at it even if another copy wakes
        // later.
        if (Init == null)
        {
            Init = this;
        }
    }

    void Start()
    {
        // Every UI reference is looked up once by its hierarchy path under OrderWindows; renaming
        // or moving any of these children makes Find return null and the GetComponent call throw.
        SceneImage = OrderWindows.Find("Product/SceneImage").GetComponent<Image>();
        ProductList = OrderWindows.Find("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
        ProductScrollRect = OrderWindows.Find("Product/ProductPanel").GetComponent<ScrollRect>();
        DeleteProductSwitch = OrderWindows.Find("Product/ProductEditor/DeleteProductBtn").GetComponent<Toggle>();
        OtherExpenses = OrderWindows.Find("Other/Expenses/ExpensesInputField").GetComponent<MyInputField>();
        Total = OrderWindows.Find("Other/Total/TotalText").GetComponent<Text>();
        NameInput = OrderWindows.Find("Other/Address/AddressEditor/NameInputField").GetComponent<InputField>();
        PhoneInput = OrderWindows.Find("Other/Address/AddressEditor/PhoneInputField").GetComponent<InputField>();
        AddressInput = OrderWindows.Find("Other/Address/AddressEditor/AddressInputField").GetComponent<InputField>();
        NoteInput = OrderWindows.Find("Other/NoteInputField").GetComponent<InputField>();
        AddressText = OrderWindows.Find("Other/Address/AddressInformation/AddressText").GetComponent<Text>(); 
        AddressEdit = OrderWindows.Find("Other/Address/AddressEditor").gameObject;
        AddressInformation = OrderWindows.Find("Other/Address/AddressInformation").gameObject;
        VerificationCodeText = OrderWindows.Find("Other/CodeInputField").GetComponent<MyInputField>();
        Title = OrderWindows.Find("Titel/Text").GetComponent<Text>();
        Type = OrderWindows.Find("Titel/Type").gameObject;
        SumbitBtnText = OrderWindows.Find("Sumbit/Text").GetComponent<Text>();
        // Turns on the Order toggle so the visible selection matches the default TypeName.
        Type.transform.Find("Order").GetComponent<Toggle>().isOn = true;
    }

    public void TypeChange(Toggle Tog)
    {
        // Toggle groups also raise the change event on the toggle being switched off; only the one
        // turning on updates the type. A toggle with any other name still rewrites both labels
        // with the unchanged TypeName.
        if (Tog.isOn)
        {
            switch (Tog.name)
            {
                case "Order": TypeName = "订单"; break;
                case "ShangBan": TypeName = "上板"; break;
            }
            Title.text = "添加" + TypeName;
            SumbitBtnText.text = "提交" + TypeName;
        }
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void CloseOrderWindows()
    {
        // Clears every input and total, restores expenses to "0" so CalculateTotal can parse it
        // later, and reopens the address editor so the next order needs the address confirmed
        // again.
        SceneImage.sprite = null;
        ClearList(ProductList);
        DeleteProductSwitch.isOn = false;
        OtherExpenses.text = "0";
        Total.text = string.Empty;
        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;
        NoteInput.text = string.Empty;
        VerificationCodeText.text = string.Empty;
        CustomerName = CustomerPhone = CustomerAddress = string.Empty;
        OrderTotal = 0;
        EditAddress();
        OrderWindows.gameObject.SetActive(false);
        PlanWindows.gameObject.SetActive(true);
    }

    /// <summary>
    /// 地址验证
    /// </summary>
    /// <param name="URL">地址</param>
    public void SetNetInformation(string URL)
    {
        NetAddressUrl = URL;
    }

    /// <summary>
    /// 清空列表
    /// </summary>
    void ClearList(RectTransform List)
    {
        // Destroy is deferred to the end of the frame, so childCount stays constant while this
        // loop runs and every child is visited.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching right away drops childCount to 0 at once, so code running in the same frame,
        // such as the list rebuild in CreatOrder, does not count the items still awaiting
        // destruction.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 运费修改检查
    /// </summary>
    public void OtherExpensesEndEdit()
    {
        // An emptied field is put back to "0" before totalling, because CalculateTotal parses this
        // text as a number.
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }

    /// <summary>
    /// 运费小数限制
    /// </summary>
    public void OtherExpensesEdit()
    {
        // Cuts the text to two decimals: for "12.345" the dot is at index 2, which is below 6 - 2
        // = 4, so the text becomes Substring(0, 5) = "12.34".
        if (OtherExpenses.text.Contains("."))
        {
            if (OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
            {
                OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
            }
        }
        // Drops one leading zero unless a dot follows: "05" becomes "5", while "0.5" stays as it
        // is.
        if (OtherExpenses.text.Length > 1)
        {
            if (OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")
            {
                OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
            }
        }
    }

    private void ShowProduct(Button Btn)
    {
        // The clicked button sits on the list item, whose GameObject name is the product id given
        // in CreatOrder or CreatProduct.
        string ProductId = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(ProductId))
        {
            ProductData data = GlobalClass.Products[ProductId];
            string Name = data.ZHName;
            string Size = data.Size;
            string Describetion = string.Empty;
            // Name and size are each added only when present, so the caption can be just the name,
            // just the size, or empty.
            if (!string.IsNullOrEmpty(Name))
            {
                Describetion = "产品名称：" + Name + "        ";
            }
            if (!string.IsNullOrEmpty(Size))
            {
                Describetion += "产品尺寸：" + Size;
            }
            string URL = "file://" + GlobalClass.EscapeURL(data.BigPath);
            uguiShowProduct.Show(URL, Describetion);
        }
    }

    public void ShowSceneImage()
    {
        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(PlanPath + "/SceneImage.jpg"), "场景编号：" + SceneNumber);
    }

    /// <summary>
    /// 创建订单
    /// </summary>
    /// <param name="_PlanName">方案名称</param>
    /// <param name="_PlanPath">方案路径</param>
    /// <param name="_SceneNumber">场景编号</param>
    public void SetOrderInformation(string _PlanName, string _SceneNumber, string _PlanPath)
    {
        // Stored for later use by ShowSceneImage, SumbitNetWork and SaveToPicture.
        PlanPath = _PlanPath;
        SceneNumber = _SceneNumber;

        StartCoroutine(CreatOrder(_PlanName, _PlanPath));
    }

    IEnumerator CreatOrder(string planName, string planPath)
    {
        UguiWaitingBox.Show("信息采集中...");
        // Yields one frame so the waiting box can show before the file loads begin.
        yield return null;

        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(planPath + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Scales the scene image to 200 px wide and keeps its aspect ratio: a 1600x900 texture
            // gives floor(900 * 200 / 1600) = floor(112.5) = 112 px high.
            int scaleHeight = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
            SceneImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, scaleHeight, true, true, false);
        }

        // Empties the list left from the previous plan before new items are added.
        ClearList(ProductList);

        string xmlpath = planPath + "/paving.xml";
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            XmlNodeList pavnodes = xmldoc.SelectSingleNode("note").ChildNodes;

            ArrayList Products = new ArrayList();
            foreach (XmlNode pavnode in pavnodes)
            {
                // Each child of the note node lists product ids joined by '$'. Empty pieces are
                // skipped and repeated ids are added once, so "a$b$$a" yields a and b.
                string[] nodestrings = pavnode.Attributes["productnames"].Value.Split('$');
                for (int n = 0; n < nodestrings.Length; n++)
                {
                    if (nodestrings[n] != string.Empty)
                    {
                        string ProductId = nodestrings[n];
                        if (!Products.Contains(ProductId))
                        {
                            Products.Add(ProductId);
                        }
                    }
                }
            }
            for (int i = 0; i < Products.Count; i++)
            {
                string ProductId = Products[i].ToString();
                if (GlobalClass.Products.ContainsKey(ProductId))
                {
                    ProductData data = GlobalClass.Products[ProductId];
                    // Ids missing from GlobalClass.Products, and products whose ParentId is the
                    // user-product parent or "Dir", get no list item.
                    if (data.ParentId != GlobalClass.UserProductPid && data.ParentId != "Dir")
                    {
                        GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                        go.name = ProductId;
                        go.transform.SetParent(ProductList, false);
                        go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + data.ZHName + "\n规格：" + data.Size;
                        WWW LoadTexture1 = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                        // Waits for each thumbnail before wiring the item, so items are completed
                        // one after another; a failed load leaves the prefab's default image.
                        yield return LoadTexture1;
                        if (string.IsNullOrEmpty(LoadTexture1.error))
                        {
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture1.texture, 60, 60, true, true, false);
                        }
                        // CreatProduct adds items the same way but never calls CalculateTotal
                        // itself, so this PriceChange subscription is the only way its items reach
                        // the total.
                        go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                        go.GetComponent<OrderProduct>().Price = double.Parse(data.Price); //此方法调用须在委托创建后
                        // Tapping the thumbnail opens the large preview through ShowProduct; the
                        // delete button is handled by DeleteProduct.
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                        go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                    }
                }
            }
            // Recomputes the total once all items exist, then shows the order window.
            CalculateTotal();
            UguiWaitingBox.Close();
            OrderWindows.gameObject.SetActive(true);
        }
        else
        {
            UguiWaitingBox.Close();
            // When paving.xml fails to load, the order window stays hidden and the plan window
            // comes back after the message is acknowledged.
            UguiMessageBox.Show("提示", LoadXml.error, UguiMessageButtonStyle.Ok, (MessageButton) =>
            {
                PlanWindows.gameObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// 价格合计
    /// </summary>
    public void CalculateTotal()
    {
        double total = 0;

        // Adds RetailPrice times Sum for each item, then the expenses: items 10.5 x 2 and 3 x 1
        // with expenses 5 give 21 + 3 + 5 = 29, shown as "29.00".
        for (int i = 0; i < ProductList.childCount; i++)
        {
            double Price = ProductList.GetChild(i).GetComponent<OrderProduct>().RetailPrice;
            int Num = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            total = total + Price * Num;
        }

        // Assumes OtherExpenses holds a number; OtherExpensesEndEdit and CloseOrderWindows keep it
        // at "0" when emptied.
        total = total + double.Parse(OtherExpenses.text);
        Total.text = total.ToString("0.00");
        OrderTotal = total;
    }

    public void ChangeWay(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected toggle is locked so it cannot be switched off by clicking it again, and
            // it is unlocked when another toggle takes over.
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void SwitchDeleteProduct(Toggle Tog)
    {
        // Shows or hides the DeletePanel on every item according to the switch state.
        if (Tog.isOn)
        {
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(false);
            }
        }
    }

    private void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The button sits in DeletePanel inside the list item, so parent.parent is the
                // item. Unparenting it first removes it from ProductList at once, so the
                // CalculateTotal call below no longer counts it even though Destroy takes effect
                // later.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }

    #region 收货信息
    public void SelectCustomer()
    {
        CustomerViewer.Show((string[] Results) =>
        {
            // The viewer's result is read as name, phone and address at indexes 0, 1 and 2.
            SetAddress(Results[0], Results[1], Results[2]);
        });
    }

    public void AddCustomer()
    {
        // Checks name, then phone, then address, and reports the first one that is empty.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                    {
                        // These steps run for both answers, so the entered address is applied
                        // either way; only Ok also saves the customer on the server.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            AddCustomer(CustomerName, CustomerPhone, CustomerAddress);
                        }
                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地址");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入姓名");
        }
    }

    private void AddCustomer(string cName, string cPhone, string cAddress)
    {
        WWWForm msg = new WWWForm();
        msg.AddField("a", "addcustomer");
        msg.AddField("username", UserDataHelper.User_Name);
        msg.AddField("customername", cName);
        msg.AddField("customerphone", cPhone);
        msg.AddField("customeraddress", cAddress);
        // Posts the form with action "addcustomer" to GlobalClass.NetworkApi; the reply is split
        // on '*'.
        WWW www = new WWW(GlobalClass.NetworkApi, msg);
        UguiWaitingBox.Show("添加客户中...", www, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Result = WWWResult.text.Split('*');
                // "1" means success, "-1" carries a message to show in the second part, and
                // anything else is treated as a failure.
                switch (Result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "客户添加成功");
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        // Retries with the same values; each further failure offers another retry.
                        AddCustomer(cName, cPhone, cAddress);
                    }
                });
            }
        });
    }

    /// <summary>
    /// 显示地址编辑器
    /// </summary>
    public void EditAddress()
    {
        // Clears the confirmed recipient and brings back the editor; Sumbit refuses to send while
        // the editor is shown.
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    /// <summary>
    /// 设置地址
    /// </summary>
    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        // Puts the details on the summary panel and switches to it; an active summary panel is
        // what Sumbit takes as a confirmed address.
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }
    #endregion

    #region 上传
    public void Sumbit()
    {
        // Checks run in order: address confirmed, then a non-empty list, then a zero total, which
        // needs explicit confirmation.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                if (OrderTotal == 0)
                {
                    UguiMessageBox.Show("提示", "该" + TypeName + "合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            SumbitNetWork();
                        }
                    });
                }
                else
                {
                    SumbitNetWork();
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请至少选择一个产品");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请确定收货信息");
        }
    }

    private void SumbitNetWork()
    {
        string pro = string.Empty;
        // Builds the "pro" field: items joined by '$', each as id*price*quantity*note*retail
        // price, for example "p1*10*2**12$p2*5*1*red*6".
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct itemdata = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string Price = itemdata.Price.ToString();
            string RetailPrice = itemdata.RetailPrice.ToString();
            string Number = itemdata.Sum.ToString();
            string Rem = itemdata.Note;
            string ProductId = ProductList.GetChild(i).name;
            pro = pro + ProductId + "*" + Price + "*" + Number + "*" + Rem + "*" + RetailPrice;
            if (i != ProductList.childCount - 1)
            {
                pro += "$";
            }
        }
        //发送订单
        byte[] BG = System.IO.File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
        // Both plan files are read synchronously from PlanPath and uploaded as binary fields; a
        // missing file throws here before any request is made.
        byte[] PV = System.IO.File.ReadAllBytes(PlanPath + "/paving.xml");

        WWWForm msg = new WWWForm();
        msg.AddField("a", "order2add");
        if (TypeName == "订单")
        {
            msg.AddField("otype", "1");
        }
        else
        {
            msg.AddField("otype", "2");
        }
        msg.AddBinaryData("post", BG);
        msg.AddBinaryData("paving", PV, "paving.xml");
        msg.AddField("pro", pro);
        msg.AddField("shipping", Way);
        msg.AddField("other", OtherExpenses.text);
        msg.AddField("remaks", NoteInput.text);
        msg.AddField("sname", CustomerName);
        msg.AddField("saddress", CustomerAddress);
        msg.AddField("stel", CustomerPhone);
        msg.AddField("total", OrderTotal.ToString("0.00"));
        msg.AddField("username", UserDataHelper.User_Name);
        
        Debug.Log("post:" + BG.Length + "\n" + "pro:" + pro + "\n" + "shipping:" + Way + "\n" + "other:" + OtherExpenses.text + "\n" + "remaks:" + NoteInput.text + "\n" + "sname:" + CustomerName + "\n" + "saddress:" + CustomerAddress + "\n" + "stel:" + CustomerPhone + "\n" + "total:" + OrderTotal + "\n" + "username:" + UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, msg);
        UguiWaitingBox.Show("提交中...", www, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // On success the reply has the form "1*number*orderno"; the number is shown to the
                // user and both values go to PayController.
                string[] Result = WWWResult.text.Split('*');
                Debug.Log(WWWResult.text);
                switch (Result[0])
                {
                    case "1":
                        string Number = Result[1];
                        string orderno = Result[2];
                        // The total string is taken before CloseOrderWindows runs below, which
                        // sets OrderTotal to 0; the payment dialog would otherwise receive "0.00".
                        string total = OrderTotal.ToString("0.00");
                        UguiMessageBox.Show("提示", TypeName + "提交成功。\n" + TypeName + "编号是：" + Number + "\n是否现在去付款？", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                        {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                PayController.Show(orderno, Number, total);
                            }
                            else
                            {
                                UguiNoticeBox.Show("订单已提交，请到个人中心查看");
                            }
                        });
                        // The order window is reset right away while the payment question stays
                        // open, so the dialog's callback uses only values already captured.
                        CloseOrderWindows();
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }
    #endregion

    #region 添加产品
    public void QRAddProduct()
    {
        QRViewer.Show((string Result) =>
        {
            // Only scans containing GlobalClass.NetworkUrl are used; other results and an empty id
            // are ignored without a message.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string id = GlobalClass.GetUrlParameter(Result, "id");
                if (id != string.Empty)
                {
                    // An id already in the list is reported and nothing is added.
                    for (int i = 0; i < ProductList.childCount; i++)
                    {
                        if (id == ProductList.GetChild(i).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            return;
                        }
                    }
                    ArrayList products = new ArrayList();
                    products.Add(id);
                    StartCoroutine(CreatProduct(products));
                }
            }
        });
    }

    public void ShowAddProduct()
    {
        // Turns off delete mode before the picker opens.
        DeleteProductSwitch.isOn = false;
        Hashtable SelectIds = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            // Passes the ids already listed as keys with null values so the viewer can tell which
            // products are already chosen.
            SelectIds.Add(ProductList.GetChild(i).name, null);
        }
        ProductViewer.Show(SelectIds, AddProductInList);
    }

    private void AddProductInList(ArrayList SelectProducts)
    {
        StartCoroutine(CreatProduct(SelectProducts));
    }

    IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");
        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.Products[ProductId];
                // Unlike CreatOrder, only the user-product parent is excluded here; "Dir" entries
                // are not filtered out.
                if (data.ParentId != GlobalClass.UserProductPid)
                {
                    GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                    go.name = ProductId;
                    go.transform.SetParent(ProductList, false);
                    go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + data.ZHName + "\n规格：" + data.Size;
                    WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                    }
                    go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                    go.GetComponent<OrderProduct>().Price = double.Parse(data.Price); //此方法调用须在委托创建后
                    go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                    go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                }
            }
        }
        UguiWaitingBox.Close();
        // A vertical position of 0 scrolls the list to the bottom, where the new items were
        // appended.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }
    #endregion

    #region 功能
    /// <summary>
    /// 保存场景图片
    /// </summary>
    public void SaveToPicture()
    {
        // The file name is the last segment of PlanPath plus "SceneImage": "/plans/A12" gives
        // "A12SceneImage", and a trailing slash leaves just "SceneImage".
        string PictureName = PlanPath.Split(new char[] { '/' })[PlanPath.Split(new char[] { '/' }).Length - 1] + "SceneImage";
        if (ImageViewer.SaveImage(PlanPath + "/SceneImage.jpg", PictureName))
        {
            UguiNoticeBox.Show("图片已经保存到相册中");
        }
    }

    //地址验证
    public void Add_Address()
    {
        QRCodeValidationView.Show(NetAddressUrl, (string Result) =>
        {
            XmlDocument xmldoc = new XmlDocument();
            // A null XmlResolver keeps LoadXml from fetching external entities or DTDs referenced
            // by the scanned text.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(Result);
            XmlNode node = xmldoc.SelectSingleNode("note/xml");
            // Reads name, tel, address and rem attributes from the note/xml node; the address is
            // applied through SetAddress, which also marks it as confirmed, and rem replaces the
            // note text.
            SetAddress(node.Attributes["name"].Value, node.Attributes["tel"].Value, node.Attributes["address"].Value);
            NoteInput.text = node.Attributes["rem"].Value;
        });
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void GetVerificationCode_Click(Button Btn)
    {
        string UserPhone = UserDataHelper.User_Name;
        // The old id is cleared before the image-code dialog opens, and a new one is stored only
        // when the dialog returns a result.
        VerificationCodeId = string.Empty;
        ImageCodeView.Show(UserPhone, (string Result) =>
        {
            VerificationCodeId = Result;
            // Started by name, so the countdown can be stopped with StopCoroutine using the same
            // string.
            StartCoroutine("IVerificationCodeTimer", Btn);
        });
    }

    IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // Locks the button and shows the remaining seconds from 60 down to 1, one second apart,
        // then restores the label and unlocks it after about 60 seconds.
        Btn.interactable = false;
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒";
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime.ToString() + LastText;
            yield return new WaitForSeconds(1);
            WaitVerificationCodeTime--;
        }
        Label.text = "获取验证码";
        Btn.interactable = true;
    }
    #endregion
}
