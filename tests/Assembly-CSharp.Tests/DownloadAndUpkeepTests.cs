extern alias server;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;
using ServerApp = server::ServerApp;

/// <summary>J6-J8: resource download after sign-in, app update, session upkeep, through the app's own scenes.</summary>
[Collection("App")]
public class DownloadAndUpkeepTests
{
    const string Password = "pw123456";
    readonly AppFixture app;

    public DownloadAndUpkeepTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    static Dictionary<string, string> ServerSceneUse()
    {
        var doc = new XmlDocument();
        doc.LoadXml(AppFixture.Post("sceneuse"));
        return doc.SelectNodes("note/x").Cast<XmlElement>().ToDictionary(x => x.GetAttribute("id"), x => x.GetAttribute("usenum"));
    }

    [Fact]
    public void J6_ResourceCheck_DownloadsTheListsFilesAndScenes_WithProgress_ThenMain()
    {
        AppFixture.Register("j6user", Password, "13900000061");
        // the list's addresses as the start-up's address list rewrites them (DownURLReplace "old;new")
        string replace = GlobalClass.DownURLReplace, host = AppFixture.ServerUrl.Replace("127.0.0.1", "localhost");
        GlobalClass.DownURLReplace = AppFixture.ServerUrl + ";" + host;
        Slider progress;
        try
        {
            app.SignIn("j6user", Password);
            Assert.StartsWith("需要下载资源文件，确认下载吗", app.AnswerMessage());
            app.Until(() => app.Find("LoginController/DownLoadWindows/DownLoadProgress") != null, 10f, "the download window");
            progress = app.Get("LoginController/DownLoadWindows/DownLoadProgress").GetComponent<Slider>();
            app.Paced(() => app.ActiveScene == "Main", "Main");
        }
        finally
        {
            GlobalClass.DownURLReplace = replace;
        }

        var list = new XmlDocument();
        list.Load(GlobalClass.GetBrand_FilePath() + "/zips.xml");
        var files = list.SelectNodes("note/xml");
        var scenes = list.SelectNodes("note/scene");
        Assert.Equal(files.Count + scenes.Count + 1, progress.maxValue);
        Assert.Equal(progress.maxValue, progress.value);
        foreach (XmlElement file in files)
        {
            Assert.StartsWith(host + "/", file.GetAttribute("url"));
            Assert.True(File.Exists(GlobalClass.GetApp_FilePath() + "/" + file.GetAttribute("title")), file.GetAttribute("title"));
        }
        Assert.True(File.Exists(GlobalClass.GetUserProduct_Path() + "/products_content.xml"));
        Assert.Equal("1", DataHelper.SelectSceneBySceneNumber("keting01").Rows[0]["scene_version"]);

        // what the loaders read from the downloaded files
        GlobalClass.SetProductMenuAndContent();
        Assert.Equal("米白抛光砖", GlobalClass.Products["101"].ZHName);
        Assert.True(File.Exists(GlobalClass.Products["101"].MinPath));
    }

    [Fact]
    public void ResourceCheck_MissingFile_AsksToDownloadItAgain()
    {
        AppFixture.Register("j6defect", Password, "13900000062");
        app.SignInToMain("j6defect", Password);
        string help = GlobalClass.GetApp_FilePath() + "/help/help.txt";
        File.Delete(help);

        app.Reset();
        app.SignIn("j6defect", Password);
        Assert.StartsWith("检测到本地文件不全，是否需要继续下载？", app.AnswerMessage());
        app.Paced(() => app.ActiveScene == "Main", "Main");
        Assert.True(File.Exists(help));
    }

    [Fact]
    public void ResourceCheck_AfterAFullDownload_NextSignInGoesStraightToMain()
    {
        AppFixture.Register("j6again", Password, "13900000064");
        app.SignInToMain("j6again", Password);
        app.Reset();
        app.SignIn("j6again", Password);
        Assert.Null(app.Message);
        Assert.Equal("Main", app.ActiveScene);
    }

    [Fact]
    public void UserTile_SavedAfterTheDownload_KeepsItsPicturesAtTheNextSignIn()
    {
        AppFixture.Register("j6tile", Password, "13900000065");
        app.SignInToMain("j6tile", Password);
        // a tile saved as DIYProcess.UpLoadImage saves it: saveuserproduct, then its pictures and the list's new version kept locally
        byte[] jpg = new Texture2D(8, 8).EncodeToJPG();
        var form = new MultipartFormDataContent { { new StringContent("saveuserproduct"), "a" }, { new StringContent("j6tile"), "name" },
            { new StringContent("8X8mm"), "size" }, { new ByteArrayContent(jpg), "thumb", "thumb.jpg" }, { new ByteArrayContent(jpg), "minthumb", "minthumb.jpg" } };
        string[] saved = new HttpClient().PostAsync(AppFixture.ServerUrl + "/bluecfront/api", form).Result.Content.ReadAsStringAsync().Result.Split('*');
        string dir = GlobalClass.GetUserProduct_Path();
        File.WriteAllBytes(dir + "/" + saved[3], jpg);
        File.WriteAllBytes(dir + "/" + saved[4], jpg);
        var list = new XmlDocument();
        list.Load(dir + "/products_content.xml");
        ((XmlElement)list.DocumentElement).SetAttribute("version", saved[5]);
        list.Save(dir + "/products_content.xml");

        app.Reset();
        app.SignInToMain("j6tile", Password);
        Assert.True(File.Exists(dir + "/" + saved[3]) && File.Exists(dir + "/" + saved[4]), "the tile's pictures");
    }

    [Fact]
    public void ResourceCheck_ListUnreachable_OffersRetry_AndSkipOpensMain()
    {
        AppFixture.Register("j6fail", Password, "13900000063");
        app.SignIn("j6fail", Password);
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        app.AnswerMessage();
        Assert.Equal("获取配置文件失败，是否需要重试", app.AnswerMessage(ok: false));
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");
    }

    [Fact]
    public void J7_AppUpdate_NewerVersion_Prompt_ThenInstallerDownload()
    {
        ServerApp.Release("pzb", UserDataHelper.AppBrand, "android", "1.1");
        try
        {
            string installer = InstallationApp.getUpdatFile("1.1");
            File.Delete(installer);
            app.LoadScene("Login");
            Assert.Contains("最新版本：1.1", app.AnswerMessage());
            app.Until(() => app.Find("InstallationAppCanvas") != null, 5f, "the download window");
            app.Until(() => app.Text("InstallationAppCanvas/Box/ProgressText").StartsWith("下载完成"), 10f, "the installer");
            Assert.Equal(1f, app.Get("InstallationAppCanvas/Box/DownLoadProgress").GetComponent<Slider>().value);
            Assert.Equal("placeholder installer pzb 312 android 1.1\n", File.ReadAllText(installer));
        }
        finally
        {
            ServerApp.Release("pzb", UserDataHelper.AppBrand, "android", "1.0");
        }
    }

    [Fact]
    public void InstallerDownloadFailure_OffersRetry_AndCancelClosesTheWindow()
    {
        InstallationApp.Show(AppFixture.ServerUrl + "/pzb/install/312/android/setup-0.9.bin", "0.9");
        Assert.Equal("安装包下载失败，是否重试？", app.AnswerMessage(ok: false));
        app.Until(() => app.Find("InstallationAppCanvas") == null, 5f, "the window to close");
        Assert.False(File.Exists(InstallationApp.getUpdatFile("0.9")));
    }

    [Fact]
    public void J8_Upkeep_SceneCountsEveryMinute_AndSceneStatistics()
    {
        AppFixture.Register("j8user", Password, "13900000081");
        AppFixture.SetExpiry("j8user", DateTime.Today.AddDays(30));
        app.SignInToMain("j8user", Password);
        AppFixture.Post("openscenenum", ("username", "someone"), ("sceneid", "2"), ("brandid", "312"));
        string count = ServerSceneUse()["2"];

        app.Run(61);
        Assert.Equal("Main", app.ActiveScene);
        Assert.Equal(count, GlobalClass.SceneClicks["2"]);
        app.Paced(() => DataHelper.SelectSceneBySceneId("2").Rows[0]["scene_clicksum"].ToString() == count, "the local click count", 5);

        SendMessageToServer.SendSceneMessage("2");
        string next = (int.Parse(count) + 1).ToString();
        app.Until(() => next.Equals(GlobalClass.SceneClicks["2"]), 5f, "the scene statistic");
        Assert.Equal(next, ServerSceneUse()["2"]);
        Assert.Equal(next, DataHelper.SelectSceneBySceneId("2").Rows[0]["scene_clicksum"].ToString());
    }

    [Fact]
    public void UnpaidAccount_IsSentBackToLogin_ByTheMinuteExpiryCheck()
    {
        AppFixture.Register("j8unpaid", Password, "13900000082");
        app.SignInToMain("j8unpaid", Password);
        app.Run(58);
        Assert.Equal("Main", app.ActiveScene);
        app.Run(3);
        Assert.Equal("Login", app.ActiveScene);
    }

    [Fact]
    public void Heartbeat_SignInOnAnotherDevice_ForcesThisOneOffline()
    {
        AppFixture.Register("j8shared", Password, "13900000083");
        AppFixture.SetExpiry("j8shared", DateTime.Today.AddDays(30));
        ServerApp.SetRole("j8shared", "5");
        app.SignInToMain("j8shared", Password);
        app.Run(31);
        Assert.Null(app.Message);

        Assert.StartsWith("1*", AppFixture.Post("nlogin", ("name", "j8shared"), ("password", GlobalClass.MD5Encrypt(Password).ToLower()), ("brandid", UserDataHelper.AppBrand)));
        app.Run(31);
        Assert.Equal("您的账号在其他地方登录，您被迫下线", app.AnswerMessage());
        app.Until(() => app.ActiveScene == "Login", 5f, "Login");
    }

    [Fact]
    public void Heartbeat_ThreeFailuresInARow_EndTheSession()
    {
        AppFixture.Register("j8offline", Password, "13900000084");
        AppFixture.SetExpiry("j8offline", DateTime.Today.AddDays(30));
        ServerApp.SetRole("j8offline", "5");
        app.SignInToMain("j8offline", Password);
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        app.Run(61);
        Assert.Null(app.Message);
        app.Run(31);
        Assert.Equal("与服务器的连接已中断", app.AnswerMessage());
        app.Until(() => app.ActiveScene == "Login", 5f, "Login");
    }
}
