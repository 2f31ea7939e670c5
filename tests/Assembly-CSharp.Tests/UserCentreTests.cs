using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J30-J32: the profile, the partner team and its poster, settings, feedback, help, the tile calculators, device binding by QR.</summary>
[Collection("App")]
public class UserCentreTests : IDisposable
{
    readonly AppFixture app;
    const string Info = "FunctionMenu/Content/UserInformation/Information/";
    const string Team = "FunctionMenu/Content/Team/";
    const string Calc = "JSQViewCanvas(Clone)/JSQWindow/";

    public UserCentreTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    // the quote setting lives in statics that outlast the account (the next sign-in on the device reads its own file, if any)
    public void Dispose()
    {
        SettingController.Type = "0";
        SettingController.Multiple = "1";
    }

    void OpenFunction(string name)
    {
        app.Click("MainController/MainPanel/Content/" + name);
        app.Until(() => app.Find("FunctionMenu/Content/" + name) != null, 5f, name);
        app.Run(0.2f);
    }

    /// <summary>A phone reads the QR code shown in a texture.</summary>
    static string Scan(Texture2D tex)
    {
        var rgb = tex.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b }).ToArray();
        return new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(rgb, tex.width, tex.height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24))?.Text;
    }

    /// <summary>Picture code, then SMS code, for the new phone on the profile page.</summary>
    void GetSmsCode(string tel)
    {
        app.Type(Info + "ModifyPhoneNumber/PhoneNumber/InputField", tel);
        app.Click(Info + "ModifyPhoneNumber/Verification/GetCode");
        app.Until(() => app.Find("ImageCodeCanvas/Box/CodeImage") != null, 5f, "the picture code");
        app.Type("ImageCodeCanvas/Box/CodeInputField", AppFixture.LastCaptcha());
        app.Click("ImageCodeCanvas/Box/Sumbit");
        app.Until(() => app.Text(Info + "ModifyPhoneNumber/Verification/GetCode/Text").Contains("秒后可以重新获取"), 5f, "the SMS code");
    }

    void KeyIn(string field, string number)
    {
        app.Click(Calc + field);
        foreach (char c in number) app.Click(Calc + "KeyboardGroup/" + c);
    }

    [Fact]
    public void J30_Profile_NicknameAndSex_PhoneBySms_Face_IcCard()
    {
        app.NewAccountToMain("j30user", "pass123", "13700000301");
        OpenFunction("UserInformation");
        Assert.Equal("j30user", app.Text(Info + "InformationPanel/UsreName/UserNmaeText"));
        Assert.Equal("13700000301", app.Text(Info + "InformationPanel/PhoneNumber/PhoneNumberText"));

        app.Click(Info + "InformationPanel/ModifyButton");
        app.Type(Info + "ModifyInformation/PeopleName/InputField", "小林");
        app.Click(Info + "ModifyInformation/Sex/0");
        app.Click(Info + "ModifyInformation/Sumbit");
        app.Until(() => app.Find(Info + "InformationPanel") != null, 5f, "the profile");
        Assert.Equal("小林", app.Text(Info + "InformationPanel/PeopleName/PeopleNameText"));
        Assert.Equal("女", app.Text(Info + "InformationPanel/Sex/SexText"));

        app.Click(Info + "InformationPanel/PhoneButton");
        GetSmsCode("13700000309");
        app.Type(Info + "ModifyPhoneNumber/Verification/InputField", AppFixture.LastSms());
        app.Click(Info + "ModifyPhoneNumber/Sumbit");
        Assert.Equal("手机号修改成功", app.AnswerMessage());
        app.Until(() => app.Find(Info + "InformationPanel") != null, 5f, "the profile");
        Assert.Equal("13700000309", app.Text(Info + "InformationPanel/PhoneNumber/PhoneNumberText"));

        WebCamTexture.InputFile = Path.Combine(AppFixture.AssetsFolder, "Resources", "AppIco.png");
        try
        {
            app.Click(Info + "InformationPanel/FaceButton");
            app.Until(() => app.Find("GetFaceCanvas(Clone)/VerticalPanel/Mask/CameraImage")?.GetComponent<RawImage>().texture != null, 5f, "the camera");
            app.Click("GetFaceCanvas(Clone)/VerticalPanel/Bottom/Cut");
            app.Click("GetFaceCanvas(Clone)/VerticalPanel/Bottom/Ok");
            Assert.Equal("人脸信息上传成功，可以使用人脸登录此账号了", app.AnswerMessage());
        }
        finally { WebCamTexture.InputFile = null; }
        app.Click(Info + "InformationPanel/Face/Show");
        app.Until(() => app.Find("ShowProductCanves/SR/Viewport/ProductImage") != null, 5f, "the enrolled face");

        // the IC button is switched off by the page's Start; its listener writes the account's card
        app.Get("FunctionMenu/Content/UserInformation").GetComponent<UserInformationController>().IC_Click();
        string ic = AppFixture.Post("getIcNum", ("userid", "j30user")).Substring(2);
        app.Until(() => NFC_USB.NFCController.CardId == ic, 5f, "the card written");

        string[] account = AppFixture.Post("nlogin", ("name", "j30user"), ("password", GlobalClass.MD5Encrypt("pass123")), ("brandid", UserDataHelper.AppBrand)).Split('*');
        Assert.Equal(new[] { "小林", "13700000309", "女" }, new[] { account[2], account[3], account[4] });
        Assert.Equal("1", account[13]);
    }

    [Fact]
    public void Profile_MistakesShowTheCodesMessages()
    {
        app.NewAccountToMain("j30oops", "pass123", "13700000311");
        OpenFunction("UserInformation");
        app.Click(Info + "InformationPanel/ModifyButton");
        app.Click(Info + "ModifyInformation/Sumbit");
        Assert.Equal("信息没有变动", app.AnswerMessage());
        app.Click(Info + "ModifyInformation/Close");

        app.Click(Info + "InformationPanel/PhoneButton");
        app.Click(Info + "ModifyPhoneNumber/Verification/GetCode");
        Assert.Equal("请填写手机号码", app.AnswerMessage());
        app.Type(Info + "ModifyPhoneNumber/PhoneNumber/InputField", "13700000319");
        app.Type(Info + "ModifyPhoneNumber/Verification/InputField", "123456");
        app.Click(Info + "ModifyPhoneNumber/Sumbit");
        Assert.Equal("请先获取验证码", app.AnswerMessage());
        GetSmsCode("13700000319");
        string wrong = AppFixture.LastSms() == "000000" ? "111111" : "000000";
        app.Type(Info + "ModifyPhoneNumber/Verification/InputField", wrong);
        app.Click(Info + "ModifyPhoneNumber/Sumbit");
        Assert.Equal("手机验证码错误", app.AnswerMessage());
        Assert.Equal("13700000311", AppFixture.Post("nlogin", ("name", "j30oops"), ("password", GlobalClass.MD5Encrypt("pass123")), ("brandid", UserDataHelper.AppBrand)).Split('*')[3]);
    }

    [Fact]
    public void J30_Team_ListsMembers_PosterWithTheInviteQr_SavedAndShared()
    {
        AppFixture.Post("verify", ("coutrycode", "+86"), ("tel", "13700000322"));
        string sent = AppFixture.Post("sendsms", ("coutrycode", "+86"), ("tel", "13700000322"), ("verify", AppFixture.LastCaptcha()));
        Assert.StartsWith("1*", AppFixture.Post("m_reg", ("name", "j30member"), ("coutrycode", "+86"), ("tel", "13700000322"), ("password", "pass123"),
            ("VerificationCode", AppFixture.LastSms()), ("VerificationId", sent.Substring(2)), ("InviteCode", "j30lead")));
        app.NewAccountToMain("j30lead", "pass123", "13700000321");
        OpenFunction("Team");
        app.Until(() => app.Find(Team + "TeamInformation/Scroll View/Viewport/Content/TeamBase(Clone)") != null, 5f, "the members");
        Assert.Equal("账号:j30lead", app.Text(Team + "TeamInformation/Title/UserText"));
        Assert.Equal("1", app.Text(Team + "TeamInformation/List/UserSum/SumText"));
        Assert.Equal("j30member", app.Text(Team + "TeamInformation/Scroll View/Viewport/Content/TeamBase(Clone)/MainPanel/UserText"));

        app.Click(Team + "TeamInformation/Title/BillButton");
        Assert.Equal("j30lead", app.Text(Team + "Bill/Text"));
        app.Click(Team + "Bill/Save");
        Assert.Equal("保存成功", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.True(File.Exists(Application.persistentDataPath + "/Pictures/j30leadBill.jpg.jpg"));
        app.Click(Team + "Bill/Share");
        Assert.NotNull(app.Get("ShareCanvas/Window/ShareImage").GetComponent<RawImage>().texture);
        var poster = new Texture2D(1, 1);
        poster.LoadImage(File.ReadAllBytes(GlobalClass.GetApp_Temp() + "/j30leadBill.jpg"));
        Assert.Equal(AppFixture.ServerUrl + "/front/?a=applycode&invite=j30lead", Scan(poster));
    }

    [Fact]
    public void J31_Settings_Help_Calculator_Feedback()
    {
        app.NewAccountToMain("j31user", "pass123", "13700000331");
        OpenFunction("Setting");
        app.Click("FunctionMenu/Content/Setting/Panel/1");
        app.Type("FunctionMenu/Content/Setting/Panel/MultipleInputField", "1.5");
        app.Click("FunctionMenu/Content/Setting/Save");
        Assert.Equal("设置成功", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        SettingController.Type = "0";
        SettingController.Initialize();
        Assert.Equal(("1", "1.5"), (SettingController.Type, SettingController.Multiple));
        app.Click("FunctionMenu/Back");
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");

        app.Click("MainController/MainPanel/Content/Manage");
        app.Until(() => app.Find("Manage/HelpButton") != null, 5f, "the management centre");
        app.Click("Manage/HelpButton");
        app.Until(() => UnityEngine.Object.FindObjectOfType<UniWebView>()?.Url != null, 5f, "the help page");
        Assert.Equal("file://" + GlobalClass.GetHelp_Path() + "/ManageHelp.html", UnityEngine.Object.FindObjectOfType<UniWebView>().Url);
        app.Click("HelpCanvas/Window/Close");
        app.Until(() => app.Find("HelpCanvas") == null && UnityEngine.Object.FindObjectOfType<UniWebView>() == null, 5f, "the help closed");

        app.Click("Manage/JSQ");
        app.Until(() => app.Find(Calc + "WallPanel/houseLong") != null, 5f, "the calculator");
        KeyIn("WallPanel/houseLong", "4");
        KeyIn("WallPanel/houseWidth", "3");
        KeyIn("WallPanel/houseHeight", "2.8");
        KeyIn("WallPanel/doorWidth", "0.9");
        KeyIn("WallPanel/doorHeight", "2.1");
        KeyIn("WallPanel/doorSum", "1");
        KeyIn("WallPanel/wallzhuanPrice", "35");
        app.Get(Calc + "WallPanel/wallDropdown").GetComponent<Dropdown>().value = 1;
        app.Click(Calc + "WallPanel/Sumbit");
        // (4+3)*2*2.8 - 0.9*2.1 = 37.31 m2 of 400*800 tiles
        Assert.Equal(("117", "4095.0"), (app.Text(Calc + "WallPanel/wallSumText"), app.Text(Calc + "WallPanel/wallTotal")));
        app.Click(Calc + "Close");
        app.Until(() => app.Find("JSQViewCanvas(Clone)") == null, 5f, "the calculator closed");

        app.Click("MenuController/Top/MenuButton");
        app.Run(0.5f);
        app.Click("MenuController/Menu/FeedBack");
        app.Until(() => app.Find("FeedbackCanvas(Clone)/Windows/Sumbit") != null, 5f, "the feedback form");
        app.Get("FeedbackCanvas(Clone)/Windows/TitleDropdown").GetComponent<Dropdown>().value = 1;
        app.Type("FeedbackCanvas(Clone)/Windows/PhoneInputField", "13700000331");
        app.Type("FeedbackCanvas(Clone)/Windows/ContentInputField", "希望增加木纹砖");
        app.Click("FeedbackCanvas(Clone)/Windows/Sumbit");
        Assert.Equal("信息提交成功", app.AnswerMessage());
        app.Until(() => app.Input("FeedbackCanvas(Clone)/Windows/ContentInputField") == "", 5f, "the form reset");
    }

    [Fact]
    public void Calculators_RangeAndAreaRules_AndTheManagePanel()
    {
        app.NewAccountToMain("j31calc", "pass123", "13700000341");
        app.Click("MainController/MainPanel/Content/Manage");
        app.Until(() => app.Find("Manage/JSQ") != null, 5f, "the management centre");
        app.Click("Manage/JSQ");
        app.Until(() => app.Find(Calc + "WallPanel/houseLong") != null, 5f, "the calculator");
        app.Click(Calc + "WallPanel/Sumbit");
        Assert.Equal("请输入房间长度", app.AnswerMessage());
        KeyIn("WallPanel/houseLong", "2");
        KeyIn("WallPanel/houseWidth", "1");
        KeyIn("WallPanel/houseHeight", "1");
        KeyIn("WallPanel/wallzhuanHeight", "300");
        KeyIn("WallPanel/wallzhuanWidth", "600");
        KeyIn("WallPanel/doorWidth", "3");
        KeyIn("WallPanel/doorHeight", "2");
        KeyIn("WallPanel/doorSum", "1");
        app.Click(Calc + "WallPanel/Sumbit");
        Assert.Equal("门窗的总面积大于墙砖总面积", app.AnswerMessage());
        app.Click(Calc + "Tabs/Floor");
        KeyIn("FloorPanel/floorLong", "120");
        KeyIn("FloorPanel/floorWidth", "4");
        app.Get(Calc + "FloorPanel/floorDropdown").GetComponent<Dropdown>().value = 1;
        app.Click(Calc + "FloorPanel/Sumbit");
        Assert.Equal("房间的长和宽范围在0-100之间", app.AnswerMessage());
        app.Click(Calc + "FloorPanel/floorLong");
        app.Click(Calc + "KeyboardGroup/Clear");
        KeyIn("FloorPanel/floorLong", "5");
        app.Click(Calc + "FloorPanel/Sumbit");
        Assert.Equal("32", app.Text(Calc + "FloorPanel/floorSumText"));
        app.Click(Calc + "Close");
        app.Until(() => app.Find("JSQViewCanvas(Clone)") == null, 5f, "the calculator closed");

        const string Panel = "Manage/ContentPanel/JSQPanel/";
        app.Click("Manage/TreeView/List/JSQManage");
        app.Until(() => app.Find(Panel + "Type/FloorBtn") != null, 5f, "the calculator panel");
        app.Click(Panel + "Type/FloorBtn");
        app.Type(Panel + "FloorPanel/floorHeight", "5");
        app.Type(Panel + "FloorPanel/floorWidth", "4");
        app.Click(Panel + "FloorPanel/Sizes/600*600");
        app.Type(Panel + "FloorPanel/floorzhuanPrice", "50");
        app.Click(Panel + "FloorPanel/Sumbit");
        Assert.Equal(("56", "2800.0"), (app.Text(Panel + "FloorPanel/floorSumText"), app.Text(Panel + "FloorPanel/floorTotal")));
        app.Type(Panel + "FloorPanel/floorzhuanWidth", "1600");
        app.Click(Panel + "FloorPanel/Sumbit");
        Assert.Equal("砖的长和宽范围在0-1500之间", app.AnswerMessage());
    }

    [Fact]
    public void Feedback_WithoutPhoneOrContent_IsNotSent()
    {
        app.NewAccountToMain("j31fb", "pass123", "13700000351");
        app.Click("MainController/MainPanel/Content/Product");
        app.Until(() => app.Find("MenuController/Top/MenuButton") != null, 5f, "the menu");
        app.Click("MenuController/Top/MenuButton");
        app.Run(0.5f);
        app.Click("MenuController/Menu/FeedBack");
        app.Until(() => app.Find("FeedbackCanvas(Clone)/Windows/Sumbit") != null, 5f, "the feedback form");
        app.Click("FeedbackCanvas(Clone)/Windows/Sumbit");
        Assert.Equal("请输入手机号码", app.AnswerMessage());
        app.Type("FeedbackCanvas(Clone)/Windows/PhoneInputField", "13700000351");
        app.Click("FeedbackCanvas(Clone)/Windows/Sumbit");
        Assert.Equal("请输入内容", app.AnswerMessage());
    }

    [Fact]
    public void J32_DeviceBinding_PhoneScansTheQr_BindsTheDevice()
    {
        AppFixture.Register("j32user", "pass123", "13700000361");
        app.LoadScene("QRBindingHardwareView");
        string url = Scan((Texture2D)app.Get("QRBindingHardwareCanvas/QRImage").GetComponent<RawImage>().texture);
        Assert.StartsWith(AppFixture.ServerUrl + "/app/index.php/yaocode/?uuid=", url);
        string uuid = GlobalClass.GetUrlParameter(url, "uuid");
        Assert.NotEmpty(uuid);

        var phone = new HttpClient();
        Assert.Contains("<form", phone.GetStringAsync(url).Result);
        string Bind(string password) => phone.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "j32user", ["password"] = password })).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("账号或密码错误", Bind("wrong"));
        app.Run(6f);
        Assert.NotNull(app.Find("QRBindingHardwareCanvas"));
        Assert.Equal("-2*等待绑定", AppFixture.Post("uPcYaoCodeT", ("brandid", UserDataHelper.AppBrand), ("uuid", uuid)));

        Assert.Contains("设备已绑定到 j32user", Bind("pass123"));
        app.Until(() => app.Find("QRBindingHardwareCanvas") == null, 15f, "the binding");
        Assert.Equal("1*j32user", AppFixture.Post("uPcYaoCodeT", ("brandid", UserDataHelper.AppBrand), ("uuid", uuid)));
    }
}
