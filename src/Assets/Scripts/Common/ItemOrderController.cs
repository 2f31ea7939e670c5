/*
 * Runs a popup order form that starts from one or more product ids, lists each product as a row,
 * keeps a running total and posts the order to the network API. The static Show methods create the
 * canvas, hand it the ids and call SetNetInformation, which resolves all UI references through
 * Initialize before any other method can use them. Rows carry OrderProduct components whose price
 * changes feed CalculateTotal, and OrderTotal, TypeName, Way and the customer fields hold the
 * state that SumbitNetWork sends. Customer details come from typed input, a customer picker or a
 * QR validation result, and each route ends in the address summary Sumbit requires.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MYUI;

public class ItemOrderController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance only; later instances leave it pointing at the first.
    /// </summary>
    public static ItemOrderController Init;

    public RectTransform OrderWindows;

    /// <summary>
    /// Kept so Add_Address can pass it to QRCodeValidationView.
    /// </summary>
    public string NetAddressUrl;


    private Image SceneImage;

    private RectTransform ProductList;
    private ScrollRect ProductScrollRect;
    private Toggle DeleteProductSwitch;

    private InputField OtherExpenses;
    private Text Total;

    private InputField NameInput;
    private InputField PhoneInput;
    private InputField AddressInput;
    private InputField NoteInput;
    private Text AddressText;
    private GameObject AddressEdit, AddressInformation;
    private MyInputField VerificationCodeText;
    /// <summary>
    /// Filled by the image-code callback in GetVerificationCode_Click and cleared each time a new
    /// code is requested.
    /// </summary>
    private string VerificationCodeId;
    /// <summary>
    /// Seconds left on the verification countdown, counted down from 60 by IVerificationCodeTimer.
    /// </summary>
    private int WaitVerificationCodeTime;

    public string CustomerName, CustomerPhone, CustomerAddress;
    /// <summary>
    /// Recomputed by CalculateTotal on each change; Sumbit checks it for zero and SumbitNetWork
    /// sends it with two decimals.
    /// </summary>
    public double OrderTotal;

    /// <summary>
    /// Ids the window starts with; SetNetInformation reads them, so they must be set before it is
    /// called.
    /// </summary>
    private List<string> ProductIds;
    /// <summary>
    /// The last id SetNetInformation found in GlobalClass.Products; ShowSceneImage opens that
    /// product.
    /// </summary>
    private string Product_Id;

    /// <summary>
    /// Name of the selected shipping toggle, set by ChangeWay and sent as the "shipping" field.
    /// </summary>
    public string Way = "0";
    private GameObject Type;
    /// <summary>
    /// Either "订单" or "上板"; SumbitNetWork maps the first to otype 1 and anything else to 2.
    /// </summary>
    private string TypeName = "订单";
    private Text Title, SumbitBtnText;

    /// <summary>
    /// Wraps the single id in a one-item list before SetNetInformation builds the rows from it.
    /// </summary>
    public static void Show(string Url, string ProductId)
    {
        GameObject go = Instantiate(Resources.Load("ItemOrderCanvas")) as GameObject;
        go.name = "ItemOrderCanvas";
        ItemOrderController Iorder = go.GetComponent<ItemOrderController>();

        List<string> L = new List<string>();
        L.Add(ProductId);
        Iorder.ProductIds = L;
        go.GetComponent<ItemOrderController>().SetNetInformation(Url);
    }
    public static void Show(List<string> Ids, string url)
    {
        GameObject go = Instantiate(Resources.Load("ItemOrderCanvas")) as GameObject;
        go.GetComponent<ItemOrderController>().ProductIds = Ids;
        go.GetComponent<ItemOrderController>().NetAddressUrl = url;
        go.GetComponent<ItemOrderController>().SetNetInformation(url);
    }
    /// <summary>
    /// Same as the single-id Show, then switches the type toggle to "ShangBan".
    /// </summary>
    public static void ShowShangeBan(string Url, string ProductId)
    {
        GameObject go = Instantiate(Resources.Load("ItemOrderCanvas")) as GameObject;
        go.name = "ItemOrderCanvas";
        ItemOrderController Iorder = go.GetComponent<ItemOrderController>();

        List<string> L = new List<string>();
        L.Add(ProductId);
        Iorder.ProductIds = L;
        go.GetComponent<ItemOrderController>().SetNetInformation(Url);
        // Type is only assigned inside Initialize, which SetNetInformation runs, so this must
        // follow that call; it also overrides the "Order" toggle Initialize turns on.
        go.GetComponent<ItemOrderController>().Type.transform.Find("ShangBan").GetComponent<Toggle>().isOn = true;
    }
    // Use this for initialization
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    /// <summary>
    /// Looks up every UI part by path under OrderWindows; those fields stay null until this runs,
    /// so nothing else works before it.
    /// </summary>
    void Initialize()
    {
        SceneImage = OrderWindows.Find("Product/SceneImage").GetComponent<Image>();
        ProductList = OrderWindows.Find("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
        ProductScrollRect = OrderWindows.Find("Product/ProductPanel").GetComponent<ScrollRect>();
        DeleteProductSwitch = OrderWindows.Find("Product/ProductEditor/DeleteProductBtn").GetComponent<Toggle>();

        OtherExpenses = OrderWindows.Find("Other/Expenses/ExpensesInputField").GetComponent<InputField>();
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

        Type.transform.Find("Order").GetComponent<Toggle>().isOn = true;
    }
    /// <summary>
    /// Only a toggle turning on changes the type, so the one turning off in the same group is
    /// ignored; title and button text both take the new name.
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
    public void CloseOrderWindows()
    {
        // Destroys the whole canvas, rows included, then frees assets nothing references any more.
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void SetNetInformation(string url)
    {
        Initialize();
        NetAddressUrl = url;

        // For each id found in the global product table a row is built; ids not found are skipped
        // silently.
        for (int i = 0; i < ProductIds.Count; i++)
        {
            string id = ProductIds[i];
            if (GlobalClass.Products.ContainsKey(id))
            {
                ProductData data = GlobalClass.Products[id];
                // The scene image is replaced by each found product in turn, so the last one found
                // stays shown.
                Sprite MaxSprite = ImageTool.LoadSpritSelfZoomByPath(data.MinPath, 200, 200);
                SceneImage.sprite = MaxSprite;
                Product_Id = id;


                GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                go.name = id;
                go.transform.SetParent(ProductList, false);

                go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + data.ZHName + '\n' + "规格：" + data.Size;
                go.transform.Find("ProductImage").GetComponent<Image>().sprite = MaxSprite;

                // The handler is attached before Price is set, so any change notice that
                // assignment raises already reaches CalculateTotal.
                go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                go.GetComponent<OrderProduct>().Price = double.Parse(data.Price);

                go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;
            }
        }
        // Run once after all rows exist so the total shows even when no row raised a change.
        CalculateTotal();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so DetachChildren is what empties the list at
    /// once.
    /// </summary>
    private void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Puts "0" back into an emptied field because CalculateTotal parses this text as a number.
    /// </summary>
    public void OtherExpensesEndEdit()
    {
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = ("0");
        }
        CalculateTotal();
    }
    public void OtherExpensesEdit()
    {
        // Trims to two decimals: for "12.345" the dot is at 2, which is less than 5 - 2 = 3, so
        // Substring(0, 5) gives "12.34".
        if (OtherExpenses.text.Contains("."))
        {
            if (OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
            {
                OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
            }
        }
        // Drops one leading zero unless a dot follows: "05" becomes "5" while "0.5" stays.
        if (OtherExpenses.text.Length > 1 && OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")
        {
            OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
        }
    }

    private void ShowProduct(Button Btn)
    {
        // The click comes from the ProductImage child, so its parent is the row, whose name is the
        // product id.
        string pId = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(pId))
        {
            ProductData data = GlobalClass.Products[pId];
            string zhName = data.ZHName; string size = data.Size;
            string title = string.Empty;
            // The name part is padded with spaces so the size part sits apart from it on the same
            // title line.
            if (!string.IsNullOrEmpty(zhName))
            {
                title = "产品名称：" + zhName + "        ";
            }
            if (!string.IsNullOrEmpty(size))
            {
                title += "产品尺寸：" + size;
            }
            string BigImagePath = "file://" + GlobalClass.EscapeURL(data.BigPath);
            uguiShowProduct.Show(BigImagePath, title);
        }
    }
    public void ShowSceneImage()
    {
        if (GlobalClass.Products.ContainsKey(Product_Id))
        {
            ProductData data = GlobalClass.Products[Product_Id];
            string zhName = data.ZHName; string size = data.Size;
            string title = string.Empty;
            if (!string.IsNullOrEmpty(zhName))
            {
                title = "产品名称：" + zhName + "        ";
            }
            if (!string.IsNullOrEmpty(size))
            {
                title += "产品尺寸：" + size;
            }
            string BigImagePath = "file://" + GlobalClass.EscapeURL(data.BigPath);
            uguiShowProduct.Show(BigImagePath, title);
        }
    }

    /// <summary>
    /// Adds RetailPrice times Sum for each row, then the other-expenses amount; e.g. rows 12.5×2
    /// and 3×1 plus "4" give 32.00.
    /// </summary>
    public void CalculateTotal()
    {
        double total = 0;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            double price = ProductList.GetChild(i).GetComponent<OrderProduct>().RetailPrice;
            int count = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            total += price * count;
        }
        // Expects OtherExpenses to hold a number, which OtherExpensesEndEdit keeps true by filling
        // in "0".
        total += double.Parse(OtherExpenses.text);
        Total.text = total.ToString("0.00");
        OrderTotal = total;
    }
    public void ChangeWay(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected shipping toggle is locked so it cannot be clicked off, and unlocked
            // again when another one takes over.
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// Shows or hides the DeletePanel on every row that exists when the switch changes.
    /// </summary>
    public void SwitchDeleteProduct(Toggle Tog)
    {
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
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCancel,
            delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.OK)
                {
                    // Destroy is deferred, so the row is unparented first to drop it from
                    // ProductList.childCount before the total is recalculated.
                    Btn.transform.parent.parent.parent = null;
                    Destroy(Btn.transform.parent.parent.gameObject);

                    CalculateTotal();
                }
            });
    }

    public void SelectCustomer()
    {
        // The picker result is read as name, phone and address in positions 0, 1 and 2.
        CustomerViewer.Show(delegate(string[] Results)
        {
            SetAddress(Results[0], Results[1], Results[2]);
        });
    }

    public void AddCustomer()
    {
        // Name, phone and address are checked in that order and the first empty one is reported.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCancel,
                    delegate(UguiMessageButton Ubtn)
                    {
                        // These steps run on either button, so the typed address is accepted for
                        // the order even when saving it as a customer is declined.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;

                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);

                        if (Ubtn == UguiMessageButton.OK)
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
    /// Posts the customer under the logged-in user; the reply is split on '*', "1" means success
    /// and "-1" carries a message in the second part.
    /// </summary>
    private void AddCustomer(string cName, string cPhone, string cAddress)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "addcustomer");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("customername", cName);
        form.AddField("customerphone", cPhone);
        form.AddField("customeraddress", cAddress);
        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("添加客户中...", www, delegate(WWW WWWResult)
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
                // On a network error the user may retry, which repeats this call with the same
                // arguments.
                UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCancel,
                delegate(UguiMessageButton Ubtn)
                {
                    if (Ubtn == UguiMessageButton.OK)
                    {
                        AddCustomer(cName, cPhone, cAddress);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Clearing the fields and hiding the summary makes Sumbit refuse until an address is confirmed
    /// again.
    /// </summary>
    public void EditAddress()
    {
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;

        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    /// <summary>
    /// Shared end point of the customer picker and the QR route: stores the values, fills the
    /// summary text and swaps the editor for the summary.
    /// </summary>
    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;

        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }

    public void Sumbit()
    {
        // The summary being active is the sign that shipping details were confirmed.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                // A zero total still submits, but only after the user confirms it.
                if (OrderTotal == 0)
                {
                    UguiMessageBox.Show("提示", "该" + TypeName + "合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCancel,
                    delegate(UguiMessageButton Ubtn)
                    {
                        if (Ubtn == UguiMessageButton.OK)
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

    /// <summary>
    /// Serialises all rows, attaches the big image of the first row's product and posts the whole
    /// order.
    /// </summary>
    private void SumbitNetWork()
    {
        string id = ProductList.GetChild(0).name;
        string Products = string.Empty;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct op = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string price = op.Price.ToString();
            string retailprice = op.RetailPrice.ToString();
            string sum = op.Sum.ToString();
            string note = op.Note;
            string pId = ProductList.GetChild(i).name;
            // Each row becomes "id*price*sum*note*retailprice" and rows are joined by '$', e.g.
            // "A*10*2*red*12$B*5*1**6".
            Products += (pId + '*' + price + '*' + sum + '*' + note + '*' + retailprice);
            if (i != ProductList.childCount - 1)
            {
                Products += '$';
            }
        }
        byte[] IMG_data = File.ReadAllBytes(GlobalClass.Products[id].BigPath);

        WWWForm form = new WWWForm();
        form.AddField("a", "order2add");
        if (TypeName == "订单")
        {
            form.AddField("otype", "1");
        }
        else
        {
            form.AddField("otype", "2");
        }

        form.AddBinaryData("post", IMG_data);
        form.AddField("pro", Products);
        form.AddField("shipping", Way);
        form.AddField("other", OtherExpenses.text);
        form.AddField("remaks", NoteInput.text);
        form.AddField("sname", CustomerName);
        form.AddField("saddress", CustomerAddress);
        form.AddField("stel", CustomerPhone);
        form.AddField("total", OrderTotal.ToString("0.00"));
        form.AddField("username", UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("提交中...", www, delegate(WWW WWWResult)
        {
            UguiWaitingBox.Close();

            Debug.Log(WWWResult.text);
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // On success the reply is split on '*' into code, number and a value passed to
                // PayController as its first argument.
                string[] Result = WWWResult.text.Split('*');
                switch (Result[0])
                {
                    case "1":
                        // The formatted total is captured now because the window, with its state,
                        // is destroyed right after the prompt is shown.
                        string total = OrderTotal.ToString("0.00");
                        UguiMessageBox.Show("提示", TypeName + "提交成功。\n" + TypeName + "编号是：" + Result[1] + "\n是否现在去付款？", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCancel,
                        delegate(UguiMessageButton Ubtn)
                        {
                            if (Ubtn == UguiMessageButton.OK)
                            {
                                PayController.Show(Result[2], Result[1], total);
                            }
                            else
                            {
                                UguiNoticeBox.Show("订单已提交，请到个人中心查看");
                            }
                        });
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

    public void QRAddProduct()
    {
        QRViewer.Show(delegate(string Result)
        {
            // Only scans that contain the app's network URL are read; the product id is taken from
            // their "id" query parameter.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string Id = GlobalClass.GetUrlParameter(Result, "id");
                if (Id != string.Empty)
                {
                    for (int i = 0; i < ProductList.childCount; i++)
                    {
                        if (Id == ProductList.GetChild(i).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            // Returns from the scan callback without adding anything when a row
                            // already has this id.
                            return;
                        }
                    }
                    ArrayList L = new ArrayList();
                    L.Add(Id);
                    StartCoroutine(CreatProduct(L));
                }
            }
        });
    }

    public void ShowAddProduct()
    {
        // The ids already listed are passed as keys so the product viewer knows what is already
        // chosen.
        Hashtable SelectProducts = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            SelectProducts.Add(ProductList.GetChild(i).name, null);
        }
        ProductViewer.Show(SelectProducts, AddProductInList);
    }

    public void AddProductInList(ArrayList SelectProducts)
    {
        StartCoroutine(CreatProduct(SelectProducts));
    }

    /// <summary>
    /// Builds rows the same way as SetNetInformation but loads each thumbnail asynchronously,
    /// skipping ids not in the product table and products under GlobalClass.UserProductPid.
    /// </summary>
    IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");
        // Yields one frame so the waiting box can draw before the loop starts.
        yield return null;
        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.Products[ProductId];
                if (data.ParentId != GlobalClass.UserProductPid)
                {
                    GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                    go.name = ProductId;
                    go.transform.SetParent(ProductList, false);

                    go.transform.Find("ProductText").GetComponent<Text>().text = "名称：" + data.ZHName + '\n' + "规格：" + data.Size;

                    var LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                    yield return LoadTexture;
                    // If the thumbnail fails to load, the row keeps the prefab's default image.
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60);
                    }

                    go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                    go.GetComponent<OrderProduct>().Price = double.Parse(data.Price);

                    go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                    go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;
                }
            }
        }
        UguiWaitingBox.Close();
        // Zero is the bottom of the scroll range, so the newly added rows come into view.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }
    public void Add_Address()
    {

        QRCodeValidationView.Show(NetAddressUrl, delegate(string Result)
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, the document's external references are not fetched while parsing.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(Result);
            // The result is read as a "note" root holding an "xml" element whose name, tel,
            // address and rem attributes fill the address and note.
            XmlNode node = xmldoc.SelectSingleNode("note/xml");
            SetAddress(node.Attributes["name"].Value, node.Attributes["tel"].Value, node.Attributes["address"].Value);
            NoteInput.text = node.Attributes["rem"].Value;
        });
    }

    public void GetVerificationCode_Click(Button Btn)
    {
        string account = UserDataHelper.User_Name;
        // Cleared first so a code from an earlier request is not kept if the new one is not
        // confirmed.
        VerificationCodeId = string.Empty;
        ImageCodeView.Show(account, delegate(string Result)
            {
                VerificationCodeId = Result;
                // The countdown starts only once the image-code view returns an id.
                StartCoroutine("IVerificationCodeTimer", Btn);
            });
    }
    /// <summary>
    /// Disables the button and shows the seconds left, "60秒" down to "1秒" one second apart, then
    /// restores the label and the button.
    /// </summary>
    IEnumerator IVerificationCodeTimer(Button Btn)
    {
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
