using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J9-J12: the main screen and its navigation, the catalogue, favourites and what a product page offers, through the app's own scenes.</summary>
[Collection("App")]
public class MainAndProductTests
{
    readonly AppFixture app;
    const string Series = "Product/MenuPanel/ScrollView/Viewport/MenuList/";
    const string Order = "ItemOrderCanvas/OrderWindows/";

    public MainAndProductTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    void OpenProducts(string series)
    {
        app.Click("MainController/MainPanel/Content/Product");
        app.Until(() => app.Find(Series + series + "/MenuList/Menu2Base(Clone)") != null, 10f, "the product menu");
        app.Click(Series + series + "/MenuList/Menu2Base(Clone)");
        app.Run(0.5f);
    }

    [Fact]
    public void J9_Main_ShowsUser_OpensProductsAndFunctions_SignsOut()
    {
        app.NewAccountToMain("j9main", "pass123", "13800000091");
        Assert.Equal("j9main[退出]", app.Text("MainController/UserPanel/UserName"));

        OpenProducts("10");
        Assert.Equal("PeiZhuan", app.ActiveScene);
        app.Click("MenuController/Top/MenuButton");
        app.Run(0.5f);
        Assert.True(app.Get("MenuController/Menu/List/Product/Product").GetComponent<Toggle>().isOn);
        Assert.Equal("当前账号:j9main", app.Text("MenuController/Menu/User/UserName"));
        app.Click("MenuController/Menu/Back");
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");

        app.Click("MainController/MainPanel/Content/Setting");
        app.Until(() => app.ActiveScene == "Function", 5f, "Function");
        app.Run(0.2f);
        Assert.Equal("Setting", FunctionMenu.OpenMemu);
        Assert.True(app.Get("FunctionMenu/Menu/List/Setting").GetComponent<Toggle>().isOn);
        app.Click("FunctionMenu/Back");
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");

        app.Click("MainController/UserPanel");
        Assert.Equal("当前账号:j9main\n您确定要退出该账号吗?", app.AnswerMessage());
        app.Until(() => app.ActiveScene == "Login", 5f, "Login");
        Assert.Null(GlobalClass.Products);
    }

    [Fact]
    public void UnpaidAccount_IsSentBackToLogin_ByTheExpiryCheck()
    {
        app.NewAccountToMain("j9unpaid", "pass123", "13800000092", paid: false);
        app.Run(30f);
        Assert.Equal("Main", app.ActiveScene);
        app.Until(() => app.ActiveScene == "Login", 40f, "the expiry check");
    }

    [Fact]
    public void J10_Catalogue_SeriesProducts_DetailPictures_Variants()
    {
        app.NewAccountToMain("j10user", "pass123", "13800000101");
        OpenProducts("10");
        Assert.Equal("耐磨防滑的地面砖", app.Text("Product/ProductPanel/DescribeBox/Summary/Describe"));
        Assert.Equal("米白抛光砖 Ivory Polished", app.Text("Product/ProductPanel/ProductPage/List/101/ProductName"));
        Assert.Equal("PG6002", app.Text("Product/ProductPanel/ProductPage/List/102/ProductNumber"));

        app.Click("Product/ProductPanel/ProductPage/List/101");
        app.Until(() => app.Find("PCCanvas(Clone)/Content/Image") != null, 5f, "the product detail");
        Assert.Equal("800X800mm", app.Text("PCCanvas(Clone)/Content/ProductText/ProductSize"));
        app.Click("PCCanvas(Clone)/Content/ButtonList/Viewport/List/peijian1");
        Assert.Equal("米白踢脚线", app.Text("PCCanvas(Clone)/Content/ProductText/ProducnName"));
        app.Click("PCCanvas(Clone)/Content/ButtonList/Viewport/List/product");
        app.Click("PCCanvas(Clone)/Content/Image");
        Assert.Equal("1/2", app.Text("ShowImageListCanvas/PageText"));
        app.Click("ShowImageListCanvas/Close");
        app.Click("PCCanvas(Clone)/Content/Close");

        app.Click("Product/ProductPanel/Back");
        app.Click(Series + "20/MenuList/Menu2Base(Clone)");
        app.Run(0.5f);
        app.Click("Product/ProductPanel/ProductPage/List/301");
        app.Until(() => app.Find("FLPCCanvas(Clone)/Content/SizeList/5kg") != null, 5f, "the sizes");
        app.Click("FLPCCanvas(Clone)/Content/SizeList/5kg");
        app.Click("FLPCCanvas(Clone)/Content/ColorList/c2");
        app.Run(0.2f);
        Assert.Equal("MF5002", app.Text("FLPCCanvas(Clone)/Content/Information/No."));
        Assert.Contains("86.00", app.Text("FLPCCanvas(Clone)/Content/Information/Price"));
    }

    [Fact]
    public void J11_Favourites_Add_List_Delete()
    {
        app.NewAccountToMain("j11user", "pass123", "13800000111");
        OpenProducts("10");
        app.Click("Product/ProductPanel/ProductPage/List/102/Collection");
        app.Until(() => app.Find("NoticeBoxCanvas/ContentBox/Message")?.GetComponent<Text>().text == "关注成功", 10f, "关注成功");
        app.Click("Product/ProductPanel/ProductPage/List/102/Collection");
        app.Until(() => app.Find("NoticeBoxCanvas/ContentBox/Message")?.GetComponent<Text>().text == "已经收藏过了", 10f, "已经收藏过了");

        string fav = System.Text.RegularExpressions.Regex.Match(AppFixture.Post("Get_Userfavorite", ("username", "j11user"), ("brandid", UserDataHelper.Brand)), "id=\"(\\d+)\"").Groups[1].Value;
        string item = "FavoritesCanvas(Clone)/Windows/PFPage/List/" + fav + "*102";
        app.Click("Product/Top/Favorites");
        app.Until(() => app.Find(item) != null, 10f, "the favourites");
        Assert.Equal("名称：深灰哑光砖", app.Text(item + "/ProductName"));
        app.Click(item + "/Delete");
        Assert.Equal("您确定要取消这个产品的关注吗？", app.AnswerMessage());
        app.Until(() => app.Find(item) == null, 10f, "the favourite to go");
        Assert.DoesNotContain("proid", AppFixture.Post("Get_Userfavorite", ("username", "j11user"), ("brandid", UserDataHelper.Brand)));
    }

    [Fact]
    public void J12_ProductPage_Share_Print_ShopCar_Order()
    {
        app.NewAccountToMain("j12user", "pass123", "13800000121");
        OpenProducts("10");
        app.Click("Product/ProductPanel/ProductPage/List/101");
        app.Until(() => app.Find("PCCanvas(Clone)/Content/QrCodeImage/Share") != null, 5f, "the product detail");
        const string Q = "PCCanvas(Clone)/Content/QrCodeImage/";

        app.Click(Q + "Share");
        Assert.StartsWith(AppFixture.ServerUrl + "/front/?a=product&id=101", app.Text("ShareCanvas/Window/UrlText"));
        Assert.Equal(256, ((Texture2D)app.Get("ShareCanvas/Window/QRImage").GetComponent<RawImage>().texture).width);
        app.Click("ShareCanvas/Window/Close");

        app.Click(Q + "Print");
        Assert.Equal("￥128.00", app.Text("PrintProductCanvas/Sheet/PriceText"));
        app.Click("PrintProductCanvas/Print");
        Assert.Equal("已发送1张打印单到打印机", app.AnswerMessage());
        Assert.Contains("价格：￥128.00", File.ReadAllText(PrintListController.GetPrint_Path() + "/米白抛光砖_800X800mm.txt"));

        app.Click(Q + "AddShopCar");
        Assert.Equal(new[] { "101" }, ShopCarController.GetElements());

        NFC_USB.NFCController.CardId = "";
        app.Get("PCCanvas(Clone)").GetComponent<ProductContent>().WriteNfc();
        Assert.Equal("101", NFC_USB.NFCController.CardId);

        app.Click(Q + "Order");
        app.Until(() => app.Find(Order + "Sumbit") != null, 10f, "the order window");
        app.Click(Order + "Sumbit");
        Assert.Equal("请确定收货信息", app.AnswerMessage());
        app.Type(Order + "Other/Address/AddressEditor/NameInputField", "张三");
        app.Type(Order + "Other/Address/AddressEditor/PhoneInputField", "13900000001");
        app.Type(Order + "Other/Address/AddressEditor/AddressInputField", "上海市浦东新区1号");
        app.Click(Order + "Other/Address/AddressEditor/AddCustomer");
        Assert.Equal("是否将信息添加到客户列表？", app.AnswerMessage(ok: false));
        app.Click(Order + "Product/ProductPanel/Viewport/List/101/SumInputField/Add");
        Assert.Equal("256.00", app.Text(Order + "Other/Total/TotalText"));
        app.Click(Order + "Sumbit");
        Assert.StartsWith("订单提交成功。", app.AnswerMessage(ok: false));
        string list = AppFixture.Post("orderlist", ("username", "j12user"), ("state", "all"), ("select", ""));
        Assert.Contains("256.00", list);
        Assert.Contains("张三", list);
    }
}
