extern alias server;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using WELLELOR;
using Xunit;
using ServerApp = server::ServerApp;
using KioskDb = WELLELOR.DataHelper;

/// <summary>J33-J35: the kiosk launcher (scene WELLELORMain): adverts and apps, push messages, settings, file sync, heartbeat, update.</summary>
[Collection("App")]
public class KioskTests
{
    readonly AppFixture app;

    public KioskTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    /// <summary>The kiosk started from its first scene, as far as its home.</summary>
    void Kiosk()
    {
        app.LoadScene("Start");
        app.Until(() => app.ActiveScene == "WELLELORMain", 20f, "the kiosk home");
    }

    static string Files => GlobalClass.GetKiosk_FilePath();

    /// <summary>The kiosk home, with the server's files synced (the first visit downloads them; the next one plays them).</summary>
    void Home()
    {
        Kiosk();
        app.Until(() => File.Exists(Files + "/xml/FileList.xml") && !FileDownload.Init.IsDownStart, 30f, "the file sync");
    }

    [Fact]
    public void J33_Home_PlaysSyncedImageAndVideoAdverts_AndListsApps()
    {
        File.WriteAllText(GlobalClass.AppXmlPath, "<note><x id=\"1\" apppath=\"/opt/apps/catalog\" appname=\"电子画册\" icopath=\"\"/></note>");
        Home();

        app.LoadScene("Start");
        app.Until(() => app.ActiveScene == "WELLELORMain", 20f, "the kiosk home after the update check");
        app.Until(() => app.Find("AppList/1") != null, 5f, "the app list");
        Assert.Equal(Application.productName, app.Text("AppList/-1/NameText"));
        Assert.Equal("电子画册", app.Text("AppList/1/NameText"));
        Assert.NotNull(app.Get("Main/Adv/BG").GetComponent<Image>().sprite);

        var image = app.Get("Main/Adv/ImageAdv").GetComponent<Image>();
        app.Until(() => image.sprite != null && app.Find("Main/Adv/BG") == null, 10f, "the first picture");
        app.Until(() => app.Find("Main/Adv/VideoAdv") != null, 15f, "the video");
        var player = app.Get("Main/Adv").GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
        Assert.EndsWith("adv/show.mp4", player.m_VideoPath);
        Assert.True(player.Control.IsPlaying());
        Assert.Equal(6000f, player.Info.GetDurationMs());
        app.Until(() => app.Find("Main/Adv/ImageAdv") != null && app.Find("Main/Adv/VideoAdv") == null, 15f, "the next picture");
        Assert.False(player.VideoOpened);

        app.Click("Main/PlayListBtn");
        Assert.Equal(new[] { "图片：新品瓷砖", "视频：展厅视频", "图片：门店活动" },
            Enumerable.Range(0, 3).Select(i => app.Text("PlayList/" + i + "/Text")));
    }

    [Fact]
    public void J34_PushedMessage_ShowsOnHome_AndReadsInSettings()
    {
        long id = ServerApp.AddMessage(GlobalClass.Brand, "周末促销", "全场瓷砖八折", "72/images/msg1.png", "http://vip.kiosk-portal.example/sale");
        Kiosk();
        app.Until(() => app.Find("MessageList/" + id) != null, 10f, "the pushed message");
        Assert.Equal("周末促销", app.Text("MessageList/" + id + "/TitleText"));
        Assert.True(KioskDb.ExistsMessage(id.ToString()));

        app.Click("MessageList/" + id);
        app.Until(() => app.Find("MessageContentList/Content(Clone)") != null, 10f, "the message");
        Assert.Equal("周末促销", app.Text("MessageContentList/Title(Clone)"));
        Assert.Equal("全场瓷砖八折", app.Text("MessageContentList/Content(Clone)"));
        app.Until(() => app.Find("MessageContentList/New Game Object")?.GetComponent<Image>().sprite != null, 10f, "the picture");
        Assert.NotNull(app.Get("MessageContentList/QRMin(Clone)/RawImage").GetComponent<RawImage>().texture);
        Assert.Null(app.Find("Main/Messages/SR/Viewport/MessageList/" + id));
        Assert.DoesNotContain(KioskDb.GetUnReadMessage().Rows.Cast<System.Data.DataRow>(), r => r["id"].ToString() == id.ToString());

        app.Click("ContentPanel/Back");
        Assert.Equal("已读", app.Text("Panels/Message/ListPanel/MessageSR/Viewport/MessageList/" + id + "/MainPanel/StateBG/StateText"));
    }

    [Fact]
    public void J35_Settings_SaveApps_DataSync_Activation()
    {
        string program = Path.Combine(Path.GetTempPath(), "kiosk-app-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".sh");
        File.WriteAllText(program, "#!/bin/sh\ntouch \"$0.started\"\n");
        File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Home();
        app.Click("Main/SetUpBtn");
        app.Type("AppList/2/NameField", "样品库存");
        app.Type("AppList/2/PathField", program);
        app.Click("Panels/App/Save");
        Assert.Equal("保存成功", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.Contains("appname=\"样品库存\"", File.ReadAllText(GlobalClass.AppXmlPath));

        app.Click("Tabs/File");
        app.Click("Panels/File/OpenFile");
        app.PickFile(Path.Combine(AppFixture.AssetsFolder, "Resources", "AppIco.png"));
        app.Type("Panels/File/TimeField", "8");
        app.Click("Panels/File/AddBtn");
        Assert.Equal("AppIco\nAppIco.png", app.Text("UserFileList/0/Text"));
        Assert.True(File.Exists(GlobalClass.GetUser_FilePath() + "/AppIco.png"));

        app.Click("Tabs/Download");
        string listed = AppFixture.Post("rlistxml", ("brandid", GlobalClass.Brand));
        Assert.Contains("version=\"" + app.Text("Download/DataVersionText").Replace("数据版本：", "") + "\"", listed);

        string user = "kiosk" + Guid.NewGuid().ToString("N").Substring(0, 6);
        AppFixture.Register(user, "pw123456", "139" + new System.Random().Next(10000000, 99999999));
        app.Click("Tabs/Activation");
        app.Click("Information/Reset");
        Assert.NotNull(app.Get("QRWindows/QRImage").GetComponent<RawImage>().texture);
        var bind = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user, ["password"] = "pw123456" });
        new HttpClient().PostAsync(AppFixture.ServerUrl + "/app/index.php/yaocode/?uuid=" + GlobalClass.DevId + "&brandid=72", bind).GetAwaiter().GetResult();
        app.Until(() => app.Find("Information/DevNameText") != null, 15f, "the activation");
        Assert.Equal("智慧屏名称：" + user, app.Text("Information/DevNameText"));

        app.Click("SetupCanvas(Clone)/Close");
        Assert.Equal("样品库存", app.Text("AppList/2/NameText"));
        app.Click("Main/Dock/AppList/2");                  // the dock starts the app's program
        app.Paced(() => File.Exists(program + ".started"), "the app's program to run");
    }

    [Fact]
    public void FileSync_FetchesMissingFiles_AndDropsFilesTheServerNoLongerLists()
    {
        Home();
        app.Reset();
        File.Delete(Files + "/adv/adv2.png");
        File.WriteAllText(Files + "/adv/old.png", "gone from the server");

        Kiosk();
        app.Until(() => File.Exists(Files + "/adv/adv2.png") && !FileDownload.Init.IsDownStart, 20f, "the missing file");
        Assert.False(File.Exists(Files + "/adv/old.png"));
    }

    [Fact]
    public void FileSync_KeepsTheTileAppsResources()
    {
        string user = "sync" + Guid.NewGuid().ToString("N").Substring(0, 6);
        app.NewAccountToMain(user, "pw123456", "139" + new System.Random().Next(10000000, 99999999));
        string[] resources = Directory.GetFiles(GlobalClass.GetApp_FilePath(), "*", SearchOption.AllDirectories);

        Home();
        File.WriteAllText(Files + "/adv/old.png", "gone from the server");
        app.Click("Main/SetUpBtn");
        app.Click("Tabs/Download");
        app.Click("Panels/Download/DownBtn");
        app.Until(() => app.Find("NoticeBoxCanvas/ContentBox/Message")?.GetComponent<Text>().text == "数据同步完成", 20f, "the sync");
        Assert.False(File.Exists(Files + "/adv/old.png"));
        Assert.All(resources, f => Assert.True(File.Exists(f), f));

        app.SignIn(user, "pw123456");
        Assert.Equal("Main", app.ActiveScene);
    }

    [Fact]
    public void Heartbeat_ReportsTheKioskEvery30Seconds()
    {
        long before = ServerApp.Heartbeats(GlobalClass.Brand, GlobalClass.DevId);
        Kiosk();
        app.Run(31f);
        app.Until(() => ServerApp.Heartbeats(GlobalClass.Brand, GlobalClass.DevId) == before + 1, 10f, "a heartbeat");
    }

    [Fact]
    public void MessageGoneFromServer_ShowsTheServersMessage()
    {
        KioskDb.CreateAllSceneDataBase();
        KioskDb.InsertMessage("0", "旧消息", "1", "", "1767607200");
        Kiosk();
        app.Until(() => app.Find("MessageList/0") != null, 10f, "the stored message");
        app.Click("MessageList/0");
        Assert.Equal("消息不存在", app.AnswerMessage());
    }

    [Fact]
    public void OlderKiosk_IsOfferedTheUpdate_AndCanSkipIt()
    {
        string version = Application.version;
        try
        {
            Application.version = "0.9";
            app.LoadScene("Start");
            Assert.Contains("最新版本：1.0", app.AnswerMessage(ok: false));
            app.Until(() => app.ActiveScene == "WELLELORMain", 10f, "the kiosk home");
        }
        finally
        {
            Application.version = version;
        }
    }
}
