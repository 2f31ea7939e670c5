/*
 * Runs an order-entry window in Unity. SetOrderInformation stores the plan folder and starts
 * CreatOrder, which loads the folder's SceneImage.jpg and paving.xml, builds one list row per
 * product id found in the XML, and then shows the window. Rows can be added through the product
 * picker or a QR scan and removed after a confirmation. Each change re-runs CalculateTotal, which
 * adds retail price times quantity for every row plus the other-expenses field into OrderTotal.
 * Sumbit requires the confirmed-address panel to be visible and at least one row, then
 * SumbitNetWork posts the order as a form, and CloseOrderWindows resets everything and returns to
 * UIWindows. Start must run before the public handlers, because it resolves the private controls
 * by hierarchy path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using MYUI;

public class OrderController : MonoBehaviour
{
    /// <summary>
    /// Static handle to the first instance. Awake assigns it only while it is still null, so a
    /// later instance does not replace it.
    /// </summary>
    public static OrderController Init;

    /// <summary>
    /// 控件
    /// </summary>
    private Image SceneImage; //场景图
    private RectTransform ProductList;//产品列表
    private ScrollRect ProductScrollRect;
    private Toggle DeleteProductSwitch;//删除产品按钮
    private MyInputField OtherExpenses; //其他费用
    private Text Total;//产品和其他费用合计金额
    private InputField NameInput;
    private InputField PhoneInput;
    private InputField AddressInput;
    private InputField NoteInput;
    private Text AddressText;
    private GameObject AddressEdit;
    private GameObject AddressInformation;
    private MyInputField VerificationCodeText;
    /// <summary>
    /// Seconds left in the verification-code countdown. IVerificationCodeTimer sets it to 60 and
    /// lowers it once per second.
    /// </summary>
    private int WaitVerificationCodeTime;
    public RectTransform UIWindows;
    public RectTransform OrderWindows;
    public RectTransform OrderUI;
    private GameObject Type;//图片类型
    private Text Title;//标题显示方案名字
    private Text SumbitBtnText;
    /// <summary>
    /// Folder holding SceneImage.jpg and paving.xml. It is empty until SetOrderInformation runs,
    /// and ShowSceneImage, SumbitNetWork, ShowPaving and SaveToPicture all build their file paths
    /// from it.
    /// </summary>
    private string PlanPath = string.Empty;
    private string SceneNumber = string.Empty;
    /// <summary>
    /// Set to the result of the ImageCodeView callback and cleared before each new code request.
    /// </summary>
    private string VerificationCodeId = string.Empty;

    public OrderPaving PavingInit; 

    public string NetAddressUrl;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;

    /// <summary>
    /// ChangeWay copies the selected toggle's name into this field, so the delivery toggles' names
    /// are the values sent as "shipping".
    /// </summary>
    public string Way = "0";//发货方式：自提"0"，送货上门"1"
    /// <summary>
    /// Recomputed by CalculateTotal. Sumbit asks for confirmation when it is exactly 0, and
    /// SumbitNetWork sends it formatted to two decimals.
    /// </summary>
    public double OrderTotal;//订单总额
    /// <summary>
    /// Chosen by TypeChange and shown in the title, the submit button and the messages.
    /// SumbitNetWork sends otype "1" for "订单" and "2" for anything else. CloseOrderWindows does not
    /// reset it.
    /// </summary>
    private string TypeName = "订单";

    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    //初始化
    private void Start()
    {
        // Every path below must match the prefab hierarchy exactly as written. If one no longer
        // resolves, Find returns null and the GetComponent call throws.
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

        //开始设置订单类型为正常订单
        Type.transform.Find("Order").GetComponent<Toggle>().isOn = true;//开始设置订单类型为正常订单
    }

    /// <summary>
    /// Handler for the order-type toggles. Off events are ignored, so only the newly selected
    /// toggle updates the texts. An unrecognised toggle name keeps the previous TypeName but still
    /// rewrites both labels.
    /// </summary>
    public void TypeChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            switch (Tog.name)
            {
                case "Order":
                    TypeName = "订单";
                    break;
                case "ShangBan":
                    TypeName = "上板";
                    break;
            }
            Title.text = "添加" + TypeName;

            SumbitBtnText.text = "提交" + TypeName;
        }
    }

    //关闭窗口
    public void CloseOrderWindows()
    {
        // Other expenses are reset to "0" rather than emptied, because CalculateTotal parses this
        // field with double.Parse.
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

        // Clears the customer fields and switches back to the editor panel. Sumbit will then
        // refuse the next order until an address is confirmed again.
        EditAddress();//设置编辑收货信息状态

        // Hides the order window and its UI root, then shows the main UI window again.
        OrderWindows.gameObject.SetActive(false);
        OrderUI.gameObject.SetActive(false);
        UIWindows.gameObject.SetActive(true);
    }

    public void SetNetInformation(string URL)
    {
        NetAddressUrl = URL;
    }

    /// <summary>
    /// 清空列表
    /// </summary>
    /// <param name="List">列表</param>
    private void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame, so childCount stays stable during
        // this loop.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching removes the rows immediately, so childCount reads 0 straight away. CreatOrder
        // builds new rows and CalculateTotal iterates childCount within the same frame, so both
        // depend on this.
        List.DetachChildren();
        // Releases sprites and textures that the destroyed rows no longer reference.
        Resources.UnloadUnusedAssets();
    }

    //结束编辑其它费用
    public void OtherExpensesEndEdit()
    {
        // An empty field is turned into "0" before totalling, because double.Parse would throw on
        // an empty string.
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }

    //编辑其它费用时限制输入
    public void OtherExpensesEdit()
    {
        //限制小数点后两位
        if (OtherExpenses.text.Contains(".") && OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
        {
            // Keeps at most two digits after the point. For "12.345", IndexOf(".") is 2 and Length
            // - 2 is 4, so it is cut to Substring(0, 5) = "12.34". "12.3" gives 2 < 2, which is
            // false, so it is left as is.
            OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
        }

        //限制输入值以0开头然后不是以'.'开头，这样做是为了去掉输入的数字中前面的'0'
        if (OtherExpenses.text.Length > 1 && OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")
        {
            // Drops one leading zero unless a point follows. "05" becomes "5" and "00" becomes
            // "0", while "0.5" is kept.
            OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
        }
    }

    /// <summary>
    /// 显示产品信息
    /// </summary>
    /// <param name="Btn">触发按钮</param>
    private void ShowProduct(Button Btn)
    {
        // The button's parent is the list row, and rows are named with their product id when they
        // are built.
        string PID = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(PID))
        {
            ProductData Data = GlobalClass.Products[PID];

            string ZHName = Data.ZHName;
            string Size = Data.Size;
            string Info = string.Empty;

            if (!string.IsNullOrEmpty(ZHName))
            {
                Info = "产品名称：" + ZHName + "        ";
            }

            if (!string.IsNullOrEmpty(Size))
            {
                Info += "产品尺寸：" + Size;
            }

            // The full-size image path is turned into a file URL for the viewer. An id missing
            // from GlobalClass.Products shows nothing.
            string PicUrl = "file://" + GlobalClass.EscapeURL(Data.BigPath);

            uguiShowProduct.Show(PicUrl, Info);
        }
    }

    /// <summary>
    /// 查看场景图
    /// </summary>
    public void ShowSceneImage()
    {
        // Uses the PlanPath stored by SetOrderInformation, so before that call the path has no
        // folder part.
        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(PlanPath + "/SceneImage.jpg"), "场景编号：" + SceneNumber);
    }

    /// <summary>
    /// 彩图预览后提交预览参数
    /// </summary>
    /// <param name="_PlanName">方案名称</param>
    /// <param name="_SceneNumber">场景编号</param>
    /// <param name="_PlanPath">方案路径</param>
    public void SetOrderInformation(string _PlanName, string _SceneNumber, string _PlanPath)
    {
        PlanPath = _PlanPath;
        SceneNumber = _SceneNumber;
        // PlanPath and SceneNumber are stored before the coroutine starts, so the other handlers
        // can use them while rows are still loading.
        StartCoroutine(CreatOrder(_PlanName, _PlanPath));
    }

    /// <summary>
    /// 创建订单
    /// </summary>
    /// <param name="planName">方案名称</param>
    /// <param name="planPath">方案路径</param>
    /// <returns></returns>
    private IEnumerator CreatOrder(string planName, string planPath)
    {
        // Yielding one frame lets the waiting box draw before the file loads begin.
        UguiWaitingBox.Show("信息采集中...");
        yield return null;

        //场景图
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(planPath + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Scales the height to a fixed width of 200 while keeping the aspect ratio. For
            // example, 1600×1200 gives floor(1200 × 200 / 1600) = 150. If the load fails, the
            // sprite is left as it was.
            int H = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
            SceneImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, H, true, true);
        }

        // Removes any earlier rows so that products from a previous plan are not carried over.
        ClearList(ProductList);

        //读取产品
        string xmlpath = planPath + "/paving.xml";
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            //读取铺贴信息得到产品列表
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            // Expects a root element named "note". Each child must be an element carrying a
            // "productnames" attribute, because the value is read directly.
            XmlNodeList pavnodes = xmldoc.SelectSingleNode("note").ChildNodes;
            ArrayList Products = new ArrayList();//产品列表
            foreach (XmlNode xtemp in pavnodes)
            {
                string[] ar;
                // Ids are separated by '$'. For example, "A$B$$A" splits into A, B, "", A. The
                // empty entry and the repeated A are skipped, leaving A, B in first-seen order.
                ar = ((XmlElement)xtemp).GetAttributeNode("productnames").Value.Split('$');
                for (int i = 0; i < ar.Length; i++)
                {
                    if (ar[i] != string.Empty)
                    {
                        string ProductId = ar[i];
                        if (!Products.Contains(ProductId))
                        {
                            Products.Add(ProductId);
                        }
                    }
                }
            }

            //设置产品列表
            for (int i = 0; i < Products.Count; i++)
            {
                string ProductId = Products[i].ToString();
                if (GlobalClass.Products.ContainsKey(ProductId))
                {
                    ProductData Data = GlobalClass.Products[ProductId];
                    // Products whose ParentId is the user-product id or "Dir" get no row.
                    // CreatProduct excludes only the first of these.
                    if (Data.ParentId != GlobalClass.UserProductPid && Data.ParentId != "Dir")
                    {
                        GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                        // The row name carries the product id. ShowProduct, the QR duplicate
                        // check, ShowAddProduct and SumbitNetWork all read it back from here.
                        go.name = ProductId;
                        go.transform.SetParent(ProductList, false);
                        go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + Data.ZHName + "\n规格：" + Data.Size;
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Data.MinPath));
                        // Thumbnails are awaited one at a time, so rows appear in order while the
                        // waiting box stays up.
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true);
                        }
                        // PriceChange is hooked to CalculateTotal so that edits inside the row
                        // update the total. Data.Price must parse as a number, or the coroutine
                        // stops at this point.
                        go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                        go.GetComponent<OrderProduct>().Price = double.Parse(Data.Price);
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                        go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;
                    }
                }
            }

            // The total is computed once after every row exists, and only then is the window
            // shown.
            CalculateTotal();

            UguiWaitingBox.Close();
            OrderUI.gameObject.SetActive(true);
            OrderWindows.gameObject.SetActive(true);
        }
        else//读取方案错误
        {
            // If paving.xml cannot be read, the order window stays hidden. Pressing OK in the
            // message box returns to the main UI window.
            UguiWaitingBox.Close();
            UguiMessageBox.Show("提示", LoadXml.error, UguiMessageButtonStyle.Ok, Ubtn =>
            {
                UIWindows.gameObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// 计算合计费用
    /// </summary>
    public void CalculateTotal()
    {
        // Each row contributes RetailPrice × Sum, not Price. For example, rows 12.5 × 4 and 30 × 1
        // plus other expenses "5" give 50 + 30 + 5 = 85, shown as "85.00". Every child of
        // ProductList must carry an OrderProduct component.
        double allTotal = 0;//所有产品的总和=产品的单价*数量 得到每个产品的总价  把每个产品的总价加起来等到所有产品的费用
        for (int i = 0; i < ProductList.childCount; i++)
        {
            double Price = ProductList.GetChild(i).GetComponent<OrderProduct>().RetailPrice;//获得产品零售价
            int Sum = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;//产品选择的数量
            allTotal += Price * Sum;
        }

        allTotal += double.Parse(OtherExpenses.text);//其它费用
        Total.text = allTotal.ToString("0.00");
        OrderTotal = allTotal;//赋值给订单的总费用
    }

    /// <summary>
    /// 选择发货方式
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeWay(Toggle Tog)
    {
        // The selected toggle is made non-interactable so it cannot be clicked off again. It
        // becomes interactable once another toggle turns it off.
        if (Tog.isOn)
        {
            Tog.interactable = false;

            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 删除产品切换
    /// </summary>
    /// <param name="Tog">触发按钮</param>
    public void SwitchDeleteProduct(Toggle Tog)
    {
        // Shows or hides the DeletePanel on every row currently in the list.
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

    /// <summary>
    /// 删除产品
    /// </summary>
    /// <param name="Btn"></param>
    private void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCancel, Ubtn =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // Btn sits in DeletePanel, whose parent is the row. Clearing the row's parent
                // removes it from ProductList at once, so the CalculateTotal call below does not
                // count a row that is only waiting for the deferred Destroy.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }

    /// <summary>
    /// 选择客户信息
    /// </summary>
    public void SelectCustomer()
    {
        // The viewer returns name, phone and address at indices 0, 1 and 2, matching SetAddress's
        // parameters.
        CustomerViewer.Show(Results =>
        {
            SetAddress(Results[0], Results[1], Results[2]);
        });
    }

    /// <summary>
    /// 添加客户信息
    /// </summary>
    public void AddCustomer()
    {
        // Fields are checked in the order name, phone, address, and only the first empty one is
        // reported.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    // The address is confirmed whichever button is pressed. Only OK also saves the
                    // customer to the server-side list.
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCancel, Ubtn =>
                    {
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

    /// <summary>
    /// 添加客户信息*
    /// </summary>
    /// <param name="cName">客户名字</param>
    /// <param name="cPhone">电话</param>
    /// <param name="cAddress">地址</param>
    private void AddCustomer(string cName, string cPhone, string cAddress)
    {
        // The response text is split on '*'. "1" means success, "-1" carries a message in the
        // second part, and anything else gets a generic error.
        WWWForm form = new WWWForm();
        form.AddField("a", "addcustomer");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("customername", cName);
        form.AddField("customerphone", cPhone);
        form.AddField("customeraddress", cAddress);

        WWW Data = new WWW(GlobalClass.NetworkApi, form);

        UguiWaitingBox.Show("添加客户中...", Data, WWWResult =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Result = WWWResult.text.Split('*');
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
                // On a network error, OK retries by calling this method again with the same
                // values.
                UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCancel, Ubtn =>
                 {
                     if (Ubtn == UguiMessageButton.Ok)
                     {
                         AddCustomer(cName, cPhone, cAddress);
                     }
                 });
            }
        });
    }

    /// <summary>
    /// 编辑收货地址
    /// </summary>
    public void EditAddress()
    {
        // Clears the confirmed values so that a half-edited address is not submitted, and shows
        // the editor panel again.
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    /// <summary>
    /// 填写收货地址
    /// </summary>
    /// <param name="cName"></param>
    /// <param name="cPhone"></param>
    /// <param name="cAddress"></param>
    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        // Used by SelectCustomer and Add_Address. Showing AddressInformation is the condition
        // Sumbit checks before it will submit.
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }

    /// <summary>
    /// 提交订单
    /// </summary>
    public void Sumbit()
    {

        //检测客户收货信息是否完成
        if (AddressInformation.activeSelf)
        {
            //检测是否有选择产品
            if (ProductList.childCount != 0)
            {
                //检查总金额是否正确
                if (OrderTotal != 0)
                {
                    // A non-zero total is submitted without a prompt.
                    SumbitNetWork();
                }
                else
                {
                    // A total of exactly 0, for example all quantities 0 and other expenses "0",
                    // needs explicit confirmation before submitting.
                    UguiMessageBox.Show("提示", "该" + TypeName + "合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCancel, Ubtn =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            SumbitNetWork();
                        }
                    });
                }
            }
            else
            {
                // Shown when the product list is empty.
                UguiMessageBox.Show("提示", "请至少选择一个产品");
            }
        }
        else
        {
            // Shown when the address has not been confirmed, meaning the editor panel is still
            // showing.
            UguiMessageBox.Show("提示", "请确定收货信息");
        }
    }

    //提交网络
    private void SumbitNetWork()
    {
        // Rows are joined with '$', and each row is id*Price*Sum*Note*RetailPrice. For example:
        // "A*10*2*note*12$B*5*1**6".
        string Product = string.Empty;//所有产品数据
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct OP = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string singlePrice = OP.Price.ToString();
            string rePrice = OP.RetailPrice.ToString();
            string singleSum = OP.Sum.ToString();
            string singleNote = OP.Note;
            string singleid = ProductList.GetChild(i).name;

            Product += singleid + "*" + singlePrice + "*" + singleSum + "*" + singleNote + "*" + rePrice;
            // Adds the separator between rows only, so the string has no trailing '$'.
            if (i != ProductList.childCount - 1)
            {
                Product += "$";
            }
        }

        //准备平面图
        byte[] Pavingbyte = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");

        //读取铺贴文件
        byte[] XMLbyte = File.ReadAllBytes(PlanPath + "/paving.xml");

        // The form action, the order type, both plan files, the product string, the delivery
        // method, other expenses, the note, the customer and the total are all sent in one post.
        WWWForm form = new WWWForm();
        form.AddField("a", "order2add");
        if (TypeName == "订单")
        {
            form.AddField("otype", "1");//工程单
        }
        else
        {
            form.AddField("otype", "2");//上板单
        }
        // The scene image is posted without a file name and the paving XML with one. Both are read
        // from PlanPath just above.
        form.AddBinaryData("post", Pavingbyte);
        form.AddBinaryData("paving", XMLbyte, "paving.xml");
        form.AddField("pro", Product);
        form.AddField("shipping", Way);
        form.AddField("other", OtherExpenses.text);
        form.AddField("remaks", NoteInput.text);
        form.AddField("sname", CustomerName);
        form.AddField("saddress", CustomerAddress);
        form.AddField("stel", CustomerPhone);
        // Uses the same two-decimal format as the on-screen total.
        form.AddField("total", OrderTotal.ToString("0.00"));
        form.AddField("username", UserDataHelper.User_Name);

        WWW Data = new WWW(GlobalClass.NetworkApi, form);

        // The waiting box tracks the request and invokes this callback once the request finishes.
        UguiWaitingBox.Show("提交中...", Data, WWWResult =>
        {
            UguiWaitingBox.Close();

            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Result = WWWResult.text.Split('*');
                Debug.Log(WWWResult.text);
                switch (Result[0])
                {
                    case "1":
                        // The total is captured here because CloseOrderWindows, called just below,
                        // resets OrderTotal to 0 before the user answers the payment prompt.
                        string total = OrderTotal.ToString("0.00");
                        UguiMessageBox.Show("提示", TypeName + "提交成功。\n" + TypeName + "编号是：" + Result[1] + "\n是否现在去付款？", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCancel, Ubtn =>
                        {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                // The second part of the response is the order number and the
                                // third is passed to PayController as its first argument.
                                PayController.Show(Result[2], Result[1], total);
                            }
                            else
                            {
                                UguiNoticeBox.Show("订单已提交，请到个人中心查看");
                            }
                        });

                        // The window is closed straight away, without waiting for the answer to
                        // the payment prompt.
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
                // Transport errors get only a retry hint. The order is kept so it can be submitted
                // again.
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }

    /// <summary>
    /// 二维码扫描添加产品到列表
    /// </summary>
    public void QRAddProduct()
    {
        QRViewer.Show(Result =>
        {
            // Only scans containing the network URL are used, and any other scan is ignored. The
            // "id" parameter must be non-empty.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string ID = GlobalClass.GetUrlParameter(Result, "id");
                if (ID != string.Empty)
                {
                    // Compares against the row names, which hold product ids, to reject a product
                    // that is already listed.
                    for (int j = 0; j < ProductList.childCount; j++)
                    {
                        if (ID == ProductList.GetChild(j).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            return;
                        }
                    }
                    ArrayList IDList = new ArrayList();
                    IDList.Add(ID);
                    StartCoroutine(CreatProduct(IDList));
                }
            }
        });
    }

    /// <summary>
    /// 查看选择产品
    /// </summary>
    public void ShowAddProduct()
    {
        // The ids already in the list are passed to the picker. AddProductInList receives the
        // selection.
        Hashtable ProductIDs = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            ProductIDs.Add(ProductList.GetChild(i).name, null);
        }

        ProductViewer.Show(ProductIDs, AddProductInList);
    }

    /// <summary>
    /// 将挑选的产品添加到列表
    /// </summary>
    public void AddProductInList(ArrayList SelectProducts)
    {
        // Rows are built asynchronously, so a thumbnail load does not block the picker callback.
        StartCoroutine(CreatProduct(SelectProducts));
    }

    /// <summary>
    /// 创建产品列表
    /// </summary>
    /// <param name="SelectProducts"></param>
    /// <returns></returns>
    private IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");
        yield return null;

        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData Data = GlobalClass.Products[ProductId];
                // Only user products are excluded here. "Dir" entries are not filtered on this
                // path.
                if (Data.ParentId != GlobalClass.UserProductPid)
                {
                    GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                    go.name = ProductId;
                    go.transform.SetParent(ProductList, false);
                    go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + Data.ZHName + "\n规格：" + Data.Size;
                    WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Data.MinPath));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true);
                    }
                    go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                    go.GetComponent<OrderProduct>().Price = double.Parse(Data.Price);
                    go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                    go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;
                }
            }
        }
        UguiWaitingBox.Close();

        // Scrolls to the bottom so the newly appended rows are visible.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// 查看铺贴效果图简图
    /// </summary>
    public void ShowPaving()
    {
        // Passes the current plan folder to the paving preview.
        PavingInit.LoadPaving(PlanPath);
    }

    /// <summary>
    /// 保存场景图（铺贴效果图）到本地相册
    /// </summary>
    public void SaveToPicture()
    {
        //存入相册取名
        string directoryName = PlanPath.Split('/')[PlanPath.Split('/').Length - 1];
        // The album name is the plan folder's last path segment followed by "SceneImage". For
        // example, "a/b/Plan1" gives "Plan1SceneImage". A trailing '/' gives an empty segment.
        string saveName = directoryName + "SceneImage";
        if (ImageViewer.SaveImage(PlanPath + "/SceneImage.jpg", saveName))
        {
            UguiNoticeBox.Show("图片已经保存到相册中");
        }
    }

    /// <summary>
    /// 调用二维码读取用户收货地址数据
    /// </summary>
    public void Add_Address()
    {
        // The returned text must be XML with a "note/xml" element carrying the name, tel, address
        // and rem attributes.
        QRCodeValidationView.Show(NetAddressUrl, Result =>
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(Result);
            XmlNode xtemp = xmldoc.SelectSingleNode("note/xml");

            SetAddress(((XmlElement)xtemp).GetAttributeNode("name").Value,
                ((XmlElement)xtemp).GetAttributeNode("tel").Value,
                ((XmlElement)xtemp).GetAttributeNode("address").Value);

            // The rem attribute fills the order note field.
            NoteInput.text = ((XmlElement)xtemp).GetAttributeNode("rem").Value;
        });
    }

    public void GetVerificationCode_Click(Button Btn)
    {
        // The logged-in user name is sent to the image-code view as the phone number.
        string PhoneNumber = UserDataHelper.User_Name;

        VerificationCodeId = string.Empty;

        ImageCodeView.Show(PhoneNumber, Result =>
        {
            VerificationCodeId = Result;
            // The countdown starts only after ImageCodeView returns a result. It is started
            // through its method-name string, which allows a single argument.
            StartCoroutine("IVerificationCodeTimer", Btn);
        });
    }

    private IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // Disables the button for 60 seconds and shows the remaining seconds on its label. The
        // label text and interactivity are restored when the countdown reaches 0.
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
}
