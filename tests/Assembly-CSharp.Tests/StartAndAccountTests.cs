using GlobalClass = WELLELOR.GlobalClass;
using UnityEngine;
using Xunit;

/// <summary>J1-J5: start-up, sign-in, registration, password change/reset, IC-card and face sign-in, through the app's own scenes.</summary>
[Collection("App")]
public class StartAndAccountTests
{
    readonly AppFixture app;

    public StartAndAccountTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    static string Md5(string s) => GlobalClass.MD5Encrypt(s).ToLower();

    static bool SignsIn(string name, string password) => AppFixture.Post("nlogin", ("name", name), ("password", Md5(password))).StartsWith("1*");

    void Fill(string name, string password)
    {
        app.LoadScene("Login");
        app.Type("LoginWindows/UserNameInputField", name);
        app.Type("LoginWindows/PassWordInputField", password);
    }

    void SignIn(string name, string password)
    {
        Fill(name, password);
        app.Click("LoginWindows/Login");
    }

    /// <summary>After a sign-in the login window gives way to the resource check (its dialog, or Main when all is there).</summary>
    void UntilResourceCheck(string user)
    {
        app.Until(() => app.Find("LoginController/LoginWindows") == null && (app.Message != null || app.ActiveScene == "Main"), 30f, "the resource check");
        Assert.Equal(user, UserDataHelper.User_Name);
        Assert.Equal("1", UserDataHelper.Loginway);
    }

    [Fact]
    public void J1_StartUp_FetchesServerAddresses_Agreement_ThenLogin()
    {
        File.Delete(GlobalClass.persistentDataPath + "/Server");
        PlayerPrefs.DeleteKey("UserAgreement");
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";

        app.LoadScene("Start");
        app.Until(() => app.ActiveScene == "WELLELORMain", 20f, "the kiosk home");
        app.Until(() => app.Find("AppList/-1") != null, 10f, "the app's own icon");
        app.Click("AppList/-1");
        app.Until(() => app.Find("AgreementCanvas") != null, 20f, "the agreement");
        app.Run(0.1f);

        Assert.Equal(AppFixture.ServerUrl, GlobalClass.NetworkUrl);
        Assert.Equal(AppFixture.ServerUrl, GlobalClass.AppUpdateUrl);
        Assert.True(File.Exists(GlobalClass.persistentDataPath + "/Server"));
        Assert.Contains("用户协议", app.Text("AgreementCanvas/Window/ScrollView/Viewport/Content"));

        app.Click("AgreementCanvas/Window/Agree");
        app.Until(() => app.ActiveScene == "Login" && app.Find("LoginController/LoginWindows") != null, 10f, "the login window");
    }

    [Fact]
    public void Load_WithCachedAddresses_GoesStraightToLogin_AndDisagreeAsksToQuit()
    {
        File.WriteAllText(GlobalClass.persistentDataPath + "/Server",
            DESTool.DESCodePHP(AppFixture.ServerUrl + "*" + AppFixture.ServerUrl + "*", GlobalClass.MD5Encrypt(UserDataHelper.AppBrand).Substring(0, 8).ToUpper()));
        PlayerPrefs.DeleteKey("UserAgreement");
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";

        app.LoadScene("Load");
        app.Until(() => app.Find("AgreementCanvas") != null, 5f, "the agreement");
        Assert.Equal(AppFixture.ServerUrl, GlobalClass.NetworkUrl);
        app.Click("AgreementCanvas/Window/Disagree");
        Assert.Contains("同意用户协议", app.AnswerMessage(ok: false));
        app.Click("AgreementCanvas/Window/Agree");
        app.Until(() => app.ActiveScene == "Login", 5f, "Login");

        app.LoadScene("Load");
        app.Until(() => app.ActiveScene == "Login", 5f, "Login without the agreement once agreed");
    }

    [Fact]
    public void J2_LogIn_RemembersPassword_SavesLocalRecord_ThenResourceCheck()
    {
        AppFixture.Register("j2user", "secret2", "13800000002");

        app.LoadScene("Login");
        app.Type("LoginWindows/UserNameInputField", "J2User");
        app.Type("LoginWindows/PassWordInputField", "secret2");
        app.Click("LoginWindows/RememberPwd");
        app.Click("LoginWindows/Login");
        UntilResourceCheck("j2user");

        string[] local = DataHelper.GetUserInformation("j2user");
        Assert.Equal(Md5("secret2"), local[0]);
        Assert.Equal("j2user", DataHelper.GetLoginUser()[0]);

        // the next start of the program, the kiosk first, still has them
        app.LoadScene("Start");
        app.Until(() => app.ActiveScene == "WELLELORMain", 20f, "the kiosk home");
        app.LoadScene("Login");
        Assert.Equal("j2user", app.Input("LoginWindows/UserNameInputField"));
        Assert.Equal("secret2", app.Input("LoginWindows/PassWordInputField"));
    }

    [Fact]
    public void LogIn_EmptyFieldsAndWrongPassword_ShowTheCodesMessages()
    {
        AppFixture.Register("j2wrong", "right22", "13800000012");
        Fill("", "");
        app.Click("LoginWindows/Login");
        Assert.Equal("请输入账号", app.AnswerMessage());
        app.Type("LoginWindows/UserNameInputField", "j2wrong");
        app.Click("LoginWindows/Login");
        Assert.Equal("请输入密码", app.AnswerMessage());
        app.Type("LoginWindows/PassWordInputField", "wrong22");
        app.Click("LoginWindows/Login");
        Assert.Equal("密码错误", app.AnswerMessage());
        Assert.NotNull(app.Find("LoginController/LoginWindows"));
    }

    [Fact]
    public void OfflineLogIn_KeepsTheExpiryCheck()
    {
        AppFixture.Register("j2offline", "offline2", "13800000022");
        SignIn("j2offline", "offline2");
        UntilResourceCheck("j2offline");

        // no network: the local record of an unpaid account (expiry = registration day) is expired
        Fill("j2offline", "offline2");
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        app.Click("LoginWindows/Login");
        Assert.Equal("该账号已经过期，请更换账号", app.AnswerMessage());
        app.Type("LoginWindows/PassWordInputField", "nope");
        app.Click("LoginWindows/Login");
        Assert.StartsWith("密码不正确", app.AnswerMessage());

        // once the account is paid and the record refreshed online, offline sign-in opens Main
        AppFixture.SetExpiry("j2offline", DateTime.Today.AddDays(30));
        GlobalClass.NetworkUrl = AppFixture.ServerUrl;
        SignIn("j2offline", "offline2");
        UntilResourceCheck("j2offline");
        Fill("j2offline", "offline2");
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        app.Click("LoginWindows/Login");
        app.Until(() => app.ActiveScene == "Main", 20f, "Main");
        Assert.Equal("0", UserDataHelper.Loginway);
    }

    [Fact]
    public void J3_Register_CountryCode_PictureCode_SmsCode()
    {
        app.LoadScene("Login");
        app.Click("LoginWindows/Regist");
        Assert.Equal("商业用户注册", app.Text("RegistWindows/Title"));
        app.Click("RegistWindows/CoutryCode");
        app.Until(() => app.Find("CoutryCodeCanvas/Windows/Mask/GridList/852") != null, 5f, "the country list");
        app.Click("CoutryCodeCanvas/Windows/Mask/GridList/852");
        app.Until(() => app.Find("CoutryCodeCanvas") == null, 5f, "the country list to close");
        Assert.Equal("中国香港 +852", app.Text("RegistWindows/CoutryCode/Text"));

        app.Type("RegistWindows/UserNameInputField", "j3user");
        app.Type("RegistWindows/PassWordInputField", "pass33");
        app.Type("RegistWindows/SecondPassWordInputField", "pass33");
        app.Type("RegistWindows/PeopleNameInputField", "张三");
        app.Type("RegistWindows/PhoneNumInputField", "61234567");
        app.Click("RegistWindows/VerificationCodeInputField/GetCode");
        app.Until(() => app.Find("ImageCodeCanvas/Box/CodeImage") != null, 10f, "the picture code");
        app.Type("ImageCodeCanvas/Box/CodeInputField", AppFixture.LastCaptcha());
        app.Click("ImageCodeCanvas/Box/Sumbit");
        app.Until(() => app.Find("ImageCodeCanvas") == null, 10f, "the SMS code to be sent");
        Assert.EndsWith("秒", app.Text("RegistWindows/VerificationCodeInputField/GetCode/Text"));

        app.Type("RegistWindows/VerificationCodeInputField", AppFixture.LastSms());
        app.Click("RegistWindows/Sumbit");
        Assert.Equal("注册成功", app.AnswerMessage());
        Assert.NotNull(app.Find("LoginController/LoginWindows"));
        Assert.True(SignsIn("j3user", "pass33"));
    }

    [Fact]
    public void Register_Mistakes_ShowTheCodesMessages()
    {
        app.LoadScene("Login");
        app.Click("LoginWindows/Regist");
        app.Type("RegistWindows/UserNameInputField", "j3bad");
        app.Type("RegistWindows/PassWordInputField", "pass33");
        app.Type("RegistWindows/SecondPassWordInputField", "pass34");
        app.Click("RegistWindows/Sumbit");
        Assert.Equal("两次密码输入不一致", app.AnswerMessage());

        app.Click("RegistWindows/VerificationCodeInputField/GetCode");
        Assert.Equal("请填写手机号码", app.AnswerMessage());
        app.Type("RegistWindows/PhoneNumInputField", "13800000033");
        app.Click("RegistWindows/VerificationCodeInputField/GetCode");
        app.Until(() => app.Find("ImageCodeCanvas/Box/CodeImage") != null, 10f, "the picture code");
        app.Type("ImageCodeCanvas/Box/CodeInputField", "x" + AppFixture.LastCaptcha());
        app.Click("ImageCodeCanvas/Box/Sumbit");
        Assert.Equal("图形验证码错误", app.AnswerMessage());
        app.Until(() => app.Find("ImageCodeCanvas/Box/CodeImage") != null, 10f, "a new picture code");
        app.Click("ImageCodeCanvas/Box/Close");
        app.Run(0.1f);
        app.Type("RegistWindows/SecondPassWordInputField", "pass33");
        app.Type("RegistWindows/VerificationCodeInputField", "123456");
        app.Click("RegistWindows/Sumbit");
        Assert.Equal("请先获取验证码", app.AnswerMessage());
    }

    [Fact]
    public void J4_ChangePassword_ThenResetItBySms()
    {
        AppFixture.Register("j4user", "old444", "13800000004");
        app.LoadScene("Login");
        app.Click("LoginWindows/ChangePassword");
        app.Type("Content/ByPassWord/UserName", "j4user");
        app.Type("Content/ByPassWord/OldPassWord", "bad444");
        app.Type("Content/ByPassWord/NewPassWord", "new444");
        app.Type("Content/ByPassWord/SNewPassWord", "new445");
        app.Click("ChangePasswordWindows/Sumbit");
        Assert.Equal("新密码两次输入不一致", app.AnswerMessage());
        app.Type("Content/ByPassWord/SNewPassWord", "new444");
        app.Click("ChangePasswordWindows/Sumbit");
        Assert.Equal("原密码错误", app.AnswerMessage());
        app.Type("Content/ByPassWord/OldPassWord", "old444");
        app.Click("ChangePasswordWindows/Sumbit");
        Assert.Equal("密码修改成功", app.AnswerMessage());
        Assert.NotNull(app.Find("LoginController/LoginWindows"));
        Assert.True(SignsIn("j4user", "new444"));

        app.Click("LoginWindows/ChangePassword");
        app.Click("ChangePasswordWindows/Type/ByPhone");
        app.Type("Content/ByPhone/UserName", "j4user");
        app.Click("Content/ByPhone/GetCode");
        app.Until(() => app.Find("ImageCodeCanvas/Box/CodeImage") != null, 10f, "the picture code");
        app.Type("ImageCodeCanvas/Box/CodeInputField", AppFixture.LastCaptcha());
        app.Click("ImageCodeCanvas/Box/Sumbit");
        app.Until(() => app.Find("ImageCodeCanvas") == null, 10f, "the SMS code to be sent");
        app.Type("Content/ByPhone/VerificationCodeInputField", AppFixture.LastSms());
        app.Type("Content/ByPhone/NewPassWord", "sms444");
        app.Type("Content/ByPhone/SNewPassWord", "sms444");
        app.Click("ChangePasswordWindows/Sumbit");
        Assert.Equal("密码修改成功", app.AnswerMessage());
        Assert.True(SignsIn("j4user", "sms444"));
        Assert.False(SignsIn("j4user", "new444"));
    }

    [Fact]
    public void J5_IcCardLogin_And_FaceLogin()
    {
        AppFixture.Register("j5user", "pass55", "13800000005");
        string card = AppFixture.Post("getIcNum", ("userid", "j5user")).Substring(2);
        var face = new Texture2D(480, 480, TextureFormat.RGB24, false);
        AppFixture.Post("AipFaceAdd", ("username", "j5user"), ("file", Convert.ToBase64String(face.EncodeToJPG(100))));

        AppFixture.Register("j5typed", "pass56", "13800000006");
        Fill("j5typed", "wrong56");                             // a failed password sign-in first: the card's sign-in is not taken for it
        app.Click("LoginWindows/Login");
        Assert.Equal("密码错误", app.AnswerMessage());
        app.Click("LoginWindows/ICButton");
        NFC_USB.NFCController.CardId = "not-a-card";
        Assert.Equal("IC卡未绑定账号", app.AnswerMessage());
        app.Click("LoginWindows/ICButton");
        NFC_USB.NFCController.CardId = card;
        UntilResourceCheck("j5user");

        app.LoadScene("Login");
        app.Until(() => app.Find("LoginWindows/FaceLoginBtn") != null, 10f, "the face login button");
        foreach (string tel in new[] { "13800000099", "13800000005" })
        {
            app.Click("LoginWindows/FaceLoginBtn");
            app.Until(() => app.Find("InputPhoneCanvas(Clone)") != null, 5f, "the keypad");
            foreach (char c in tel) app.Click("InputPhoneCanvas(Clone)/Box/Keyboard/" + c);
            Assert.Equal(tel, app.Text("InputPhoneCanvas(Clone)/Box/Input/TextComponent"));
            app.Click("InputPhoneCanvas(Clone)/Box/Ok");
            app.Until(() => app.Find("FaceLoginCanvas(Clone)/VerticalPanel/Mask/CameraImage") != null, 5f, "the camera");
            if (tel != "13800000005") Assert.Equal("未找到匹配的人脸信息", app.AnswerMessage());
        }
        UserDataHelper.User_Name = string.Empty;
        UntilResourceCheck("j5user");
    }
}
