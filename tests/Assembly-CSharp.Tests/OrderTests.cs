using System.Net.Http;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J26-J28: orders from a plan, order management and customer management, through the app's own scenes.</summary>
[Collection("App")]
public class OrderTests
{
    const string M = "MenuController/UIWindow/Manage/";
    const string Plans = M + "ContentPanel/Plan/PlanPanel/Mask/List/";
    const string Form = M + "ContentPanel/Plan/OrderWindows/";
    const string Orders = M + "ContentPanel/OrderManage/";
    const string Customers = M + "ContentPanel/Customer/Windows/";
    readonly AppFixture app;

    public OrderTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
        SettingController.Type = "0";                                          // quote settings as a fresh start has them
        SettingController.Multiple = "1";
    }

    /// <summary>A paid account (the test's own) signs in and opens the management centre from Main (after what it found there).</summary>
    void SignInToManage(string user, string tel, Action atMain = null)
    {
        app.NewAccountToMain(user, "pass123", tel);
        atMain?.Invoke();
        app.Click("MainController/MainPanel/Content/Manage");
        app.Until(() => app.Find(M + "ContentPanel/Plan") != null, 10f, "the management centre");
    }

    void Leaf(string parent, string leaf)
    {
        if (parent != null) app.Click(M + "TreeView/List/" + parent);
        app.Click(M + "TreeView/List/" + leaf);
        app.Run(1f);
    }

    /// <summary>A plan saved earlier in a room: its picture and paving list in the user's plan folder, its row in the user database.</summary>
    static string SavedPlan(string name, string productIds)
    {
        string dir = GlobalClass.GetUserPlan_Path() + "/" + name;
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(dir + "/SceneImage.jpg", new Texture2D(64, 36).EncodeToJPG());
        File.WriteAllText(dir + "/paving.xml", "<note><x objectname='Floor' pavingname='常规铺贴' pavingnum='cg01' productnames='" + productIds + "'/></note>");
        Assert.True(UserDataHelper.InsertPlan(name, "keting01", DateTime.Now.ToString("yyyy-MM-dd hh:mm")));
        return dir;
    }

    /// <summary>Opens the order window of the first plan in the list.</summary>
    void OrderFirstPlan()
    {
        app.Until(() => app.Find(Plans.TrimEnd('/')).transform.GetChild(0).name.Contains("*"), 5f, "the plan list");
        string row = app.Get(Plans.TrimEnd('/')).transform.GetChild(0).name;
        app.Click(Plans + row + "/Sumbit");
        app.Until(() => app.Find(Form + "Sumbit") != null && app.Find("WaitingBoxCanvas") == null, 10f, "the order window");
    }

    /// <summary>A swipe across the object, as the event system sends it (begin and end of a drag).</summary>
    void Swipe(string path, float dx)
    {
        var go = app.Get(path);
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = new Vector2(600, 300) };
        ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
        data.position = new Vector2(600 + dx, 300);
        ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
        app.Run(0.5f);
    }

    static string CustomerId(string user, string name) =>
        System.Text.RegularExpressions.Regex.Match(AppFixture.Post("cuslist", ("username", user)), "id=\"(\\d+)\" title=\"" + name + "\"").Groups[1].Value;

    /// <summary>An order posted by another device of the user (with the paving list of its plan when given); answers its id.</summary>
    static string PostOrder(string user, string pro, string total, string name, string paving = null)
    {
        var form = new MultipartFormDataContent();
        foreach (var (k, v) in new[] { ("a", "order2add"), ("otype", "1"), ("pro", pro), ("shipping", "1"), ("other", "0"), ("remaks", ""),
            ("sname", name), ("saddress", "杭州市西湖区5号"), ("stel", "13700000000"), ("total", total), ("username", user) })
            form.Add(new StringContent(v), k);
        if (paving != null) form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(paving)), "paving", "paving.xml");
        string reply = new HttpClient().PostAsync(AppFixture.ServerUrl + "/bluecfront/api", form).Result.Content.ReadAsStringAsync().Result;
        Assert.StartsWith("1*", reply);
        return System.Text.RegularExpressions.Regex.Match(AppFixture.Post("orderlist", ("username", user), ("state", "all"), ("select", reply.Split('*')[1])), "id=\"(\\d+)\"").Groups[1].Value;
    }

    [Fact]
    public void J26_OrderFromPlan_PickCustomer_AddressByQR_Submit_PayWindow()
    {
        SignInToManage("j26user", "13800002611", () => SavedPlan("keting01plan", "101"));
        AppFixture.Post("addcustomer", ("username", "j26user"), ("customername", "孙八"), ("customerphone", "13600000001"), ("customeraddress", "南京市鼓楼区8号"));
        OrderFirstPlan();
        Assert.Equal("128.00", app.Text(Form + "Other/Total/TotalText"));
        app.Click(Form + "Product/ProductEditor/AddProduct");                // add a product line from the catalogue
        const string Pick = "ProductViewerCanvas(Clone)/Windows/PList/List/";
        app.Until(() => app.Find(Pick + "102") != null, 10f, "the product picker");
        Assert.Null(app.Find(Pick + "101"));
        app.Click(Pick + "102");
        app.Click("ProductViewerCanvas(Clone)/Windows/Add");
        app.Until(() => app.Find(Form + "Product/ProductPanel/Viewport/List/102") != null && app.Find("WaitingBoxCanvas") == null, 5f, "the new line");
        Assert.Equal("名称：深灰哑光砖\n规格：600X600mm", app.Text(Form + "Product/ProductPanel/Viewport/List/102/ProductText"));
        Assert.Equal("224.00", app.Text(Form + "Other/Total/TotalText"));

        app.Click(Form + "Other/Address/AddressEditor/SelectCustomer");     // pick a customer
        string row = "CustomerCanvas(Clone)/Windows/CPage/List/" + CustomerId("j26user", "孙八");
        app.Until(() => app.Find(row) != null, 5f, "the customer list");
        app.Click(row + "/CustomerInformation/Select");
        app.Click("CustomerCanvas(Clone)/Windows/Sumbit");
        Assert.Equal("姓名：孙八    联系电话：13600000001\n地址：南京市鼓楼区8号", app.Text(Form + "Other/Address/AddressInformation/AddressText"));

        app.Click(Form + "Other/Address/AddressInformation/Edit");           // or the receiver fills in the address page by phone
        app.Click(Form + "Other/Address/AddressEditor/QRAddress");
        Assert.NotNull(app.Get("QRCodeAddressCanvas/Window/QRImage").GetComponent<RawImage>().texture);
        var phone = new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = "周九", ["tel"] = "13500000009", ["address"] = "苏州市姑苏区9号", ["rem"] = "周末送货" });
        Assert.Contains("地址已提交", new HttpClient().PostAsync(ManageOrderController.Init.NetAddressUrl, phone).Result.Content.ReadAsStringAsync().Result);
        app.Until(() => app.Find("QRCodeAddressCanvas") == null, 15f, "the address from the phone");
        Assert.Equal("姓名：周九    联系电话：13500000009\n地址：苏州市姑苏区9号", app.Text(Form + "Other/Address/AddressInformation/AddressText"));

        app.Click(Form + "Sumbit");
        string msg = app.AnswerMessage();
        Assert.StartsWith("订单提交成功。\n订单编号是：", msg);
        string number = msg.Split('：')[1].Split('\n')[0];
        app.Until(() => app.Find("PayCanvas") != null, 5f, "the pay window");
        Assert.Equal("订单编号：" + number, app.Text("PayCanvas/Window/OrderText"));
        Assert.Equal("需付款(元)：224.00", app.Text("PayCanvas/Window/TotalText"));
        app.Click("PayCanvas/Window/Close");
        Assert.Null(app.Find(Form + "Sumbit"));

        string list = AppFixture.Post("orderlist", ("username", "j26user"), ("state", "0"), ("select", number));
        Assert.Contains("address=\"苏州市姑苏区9号\"", list);
        Assert.Contains("remaks=\"周末送货\"", list);
        string id = System.Text.RegularExpressions.Regex.Match(list, "id=\"(\\d+)\"").Groups[1].Value;
        string info = AppFixture.Post("orderinfo", ("id", id));
        Assert.Contains("<pro proid=\"102\" price=\"96\" retailprice=\"96\" number=\"1\"", info);
        Assert.Contains("/paving.xml\"", info);
    }

    [Fact]
    public void OrderForm_Rules_EmptyPhone_NoProduct()
    {
        SignInToManage("j26rules", "13800002612", () => SavedPlan("rulesplan", "101"));
        OrderFirstPlan();
        app.Type(Form + "Other/Address/AddressEditor/NameInputField", "吴十");
        app.Click(Form + "Other/Address/AddressEditor/AddCustomer");
        Assert.Equal("请输入联系电话", app.AnswerMessage());
        app.Type(Form + "Other/Address/AddressEditor/PhoneInputField", "13400000010");
        app.Type(Form + "Other/Address/AddressEditor/AddressInputField", "广州市天河区10号");
        app.Click(Form + "Other/Address/AddressEditor/AddCustomer");
        Assert.Equal("是否将信息添加到客户列表？", app.AnswerMessage(ok: false));
        Assert.Equal("", CustomerId("j26rules", "吴十"));

        app.Click(Form + "Product/ProductEditor/DeleteProductBtn");
        app.Click(Form + "Product/ProductPanel/Viewport/List/101/DeletePanel/DeleteBtn");
        Assert.Equal("您确定要从列表中删除该产品吗？", app.AnswerMessage());
        Assert.Equal("0.00", app.Text(Form + "Other/Total/TotalText"));
        app.Click(Form + "Sumbit");
        Assert.Equal("请至少选择一个产品", app.AnswerMessage());
        Assert.DoesNotContain("orderid", AppFixture.Post("orderlist", ("username", "j26rules"), ("state", "all"), ("select", "")));
    }

    [Fact]
    public void J27_ManageOrders_ByState_Search_Details_Paving_Pay_Delete()
    {
        SignInToManage("j27user", "13800002711");
        string a = PostOrder("j27user", "101*128*2*门厅*128", "256.00", "王五",
            "<note><x objectname='Floor' pavingname='常规铺贴' pavingnum='cg01' productnames='101'/></note>");
        string b = PostOrder("j27user", "102*96*1**96", "96.00", "郑十一");
        Leaf("Order", "1Order");                                               // none unpaid yet
        Assert.Equal("当前分类：未付款", app.Text(Orders + "OrderWindows/TypeText"));
        Assert.True(app.Get(Orders + "OrderWindows/NullText").activeSelf);
        Leaf(null, "0Order");
        Assert.Equal("状态：确认中", app.Text(Orders + "OrderWindows/OPage/List/" + b + "/Information/StateText"));
        Assert.Equal("提货方式：物流", app.Text(Orders + "OrderWindows/OPage/List/" + b + "/Information/WayText"));
        app.Type(Orders + "OrderWindows/SelectInputField", "王五");
        app.Until(() => app.Find(Orders + "OrderWindows/OPage/List/" + b) == null && app.Find(Orders + "OrderWindows/OPage/List/" + a) != null, 5f, "the search");

        app.Click(Orders + "OrderWindows/OPage/List/" + a);                     // details
        const string D = Orders + "OrderInformation/OrderPanel/";
        app.Until(() => app.Find(D + "Product/ButtonList/PavingBtn") != null, 5f, "the details");
        Assert.Equal("成本价：128\n零售价：128", app.Text(D + "Product/ProductPanel/Viewport/List/101/PeiceText"));
        Assert.Equal("2", app.Text(D + "Product/ProductPanel/Viewport/List/101/SumText"));
        Assert.Equal("需付款(元)：256.00", app.Text(D + "Other/PayText"));

        app.Click(D + "Product/ButtonList/PavingBtn");                         // the paving list of its plan
        app.Until(() => app.Find(Orders + "PackageWindows/PavingPanel/Viewport/PavingList/cg01/ProductList/101") != null, 5f, "the paving");
        Assert.Equal("常规铺贴\nCG01", app.Text(Orders + "PackageWindows/PavingPanel/Viewport/PavingList/cg01/PavingText"));
        app.Click(Orders + "PackageWindows/Back");

        app.Click(D + "Product/ButtonList/PayBtn");                            // pay: the window stays unpaid when closed
        Assert.Equal("需付款(元)：256.00", app.Text("PayCanvas/Window/TotalText"));
        app.Click("PayCanvas/Window/Close");
        app.Run(0.5f);
        Assert.Equal("状态：确认中", app.Text(D + "Other/StateText"));
        Assert.Contains("state=\"0\"", AppFixture.Post("orderlist", ("username", "j27user"), ("state", "all"), ("select", "王五")));
        app.Click(D + "Product/ButtonList/PayBtn");                            // the payment platform's notice (the test's own call)
        PayController.Init.PayResult(true);
        app.Run(0.5f);
        Assert.Equal("状态：已付款", app.Text(D + "Other/StateText"));
        Assert.False(app.Get(D + "Product/ButtonList").transform.Find("PayBtn").gameObject.activeSelf);
        app.Click(Orders + "OrderInformation/Back");

        app.Type(Orders + "OrderWindows/SelectInputField", "");
        app.Until(() => app.Find(Orders + "OrderWindows/OPage/List/" + b) != null, 5f, "the whole list");
        app.Click(Orders + "OrderWindows/OPage/List/" + b + "/Edit/DeleteBtn");     // delete
        Assert.Equal("您确定要删除该订单吗？", app.AnswerMessage());
        Assert.Equal("删除成功", app.AnswerMessage());
        Assert.DoesNotContain("郑十一", AppFixture.Post("orderlist", ("username", "j27user"), ("state", "all"), ("select", "")));
        app.Click(Orders + "OrderWindows/OPage/List/" + a);                     // the row moved up is the remaining order
        app.Until(() => app.Find(D + "Product/ProductPanel/Viewport/List/101") != null, 5f, "its details");
        Assert.Equal("姓名：王五       联系电话：13700000000", app.Text(D + "Other/NameAndPhoneText"));
    }

    [Fact]
    public void J28_ManageCustomers_Search_Edit_Delete()
    {
        SignInToManage("j28user", "13800002811");
        AppFixture.Post("addcustomer", ("username", "j28user"), ("customername", "赵六"), ("customerphone", "13300000006"), ("customeraddress", "成都市武侯区6号"));
        AppFixture.Post("addcustomer", ("username", "j28user"), ("customername", "钱七"), ("customerphone", "13300000007"), ("customeraddress", "重庆市渝中区7号"));
        string c1 = Customers + "CPage/List/" + CustomerId("j28user", "赵六"), c2 = Customers + "CPage/List/" + CustomerId("j28user", "钱七");
        Leaf(null, "Customer");
        app.Until(() => app.Find(c2) != null, 5f, "the customers");
        app.Type(Customers + "SelectInputField", "渝中");
        Assert.Null(app.Find(c1));
        app.Type(Customers + "SelectInputField", "");
        Assert.Equal("成都市武侯区6号", app.Text(c1 + "/CustomerInformation/AddressText"));

        Swipe(c1, -200);                                                       // swipe left: edit or delete
        app.Click(c1 + "/ButtonPanel/Edit");
        Assert.Equal("赵六", app.Input(c1 + "/CustomerEdit/NameInputField"));
        app.Type(c1 + "/CustomerEdit/NameInputField", "");
        app.Click(c1 + "/CustomerEdit/Save");
        Assert.Equal("请输入姓名", app.AnswerMessage());
        app.Type(c1 + "/CustomerEdit/NameInputField", "赵六六");
        app.Click(c1 + "/CustomerEdit/Save");
        Assert.Equal("保存成功", app.AnswerMessage());
        Assert.Equal("赵六六", app.Text(c1 + "/CustomerInformation/NameText"));
        Assert.Contains("title=\"赵六六\"", AppFixture.Post("cuslist", ("username", "j28user")));

        app.Type(Customers + "SelectInputField", "钱");                         // delete a found one
        Swipe(c2, -200);
        app.Click(c2 + "/ButtonPanel/Delete");
        Assert.Equal("删除客户成功", app.AnswerMessage());
        Assert.Null(app.Find(c2));
        Assert.DoesNotContain("钱七", AppFixture.Post("cuslist", ("username", "j28user")));
        app.Type(Customers + "SelectInputField", "");
        Assert.Null(app.Find(c2));
        Assert.Equal("赵六六", app.Text(c1 + "/CustomerInformation/NameText"));
    }
}
