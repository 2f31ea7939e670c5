using System.Xml;
using GlobalClass = WELLELOR.GlobalClass;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J17-J18: the scene catalogue, downloading a scene and opening it, through the app's own scenes.</summary>
[Collection("App")]
public class SceneTests
{
    const string P = "MenuController/UIWindow/PeiZhuan";
    readonly AppFixture app;

    public SceneTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    /// <summary>Registers a paid account, signs in (answering the resource check), then opens Main's "场景配装".</summary>
    void OpenCatalogue(string user, string tel, string role = null)
    {
        app.NewAccountToMain(user, "scene123", tel, role: role);
        app.Click("MainController/MainPanel/Content/PeiZhuan");
        app.Paced(() => app.Find(P + "/ScenePage/List/1") != null || app.Find(P + "/ScenePage/List/6") != null, "the scene cells");
        app.Run(1);
    }

    /// <summary>The scene numbers the page shows (after the cells have filled, one a frame).</summary>
    string[] Numbers()
    {
        app.Run(0.5f);
        return Enumerable.Range(0, app.Get(P + "/ScenePage/List").transform.childCount)
        .Select(i => app.Get(P + "/ScenePage/List").transform.GetChild(i).gameObject).Where(g => g.activeSelf)
        .Select(g => g.transform.Find("UISceneNumberText").GetComponent<UnityEngine.UI.Text>().text.Replace("编号：", "")).ToArray();
    }

    [Fact]
    public void J17_Catalogue_Tabs_Search_Paging_Favourites()
    {
        OpenCatalogue("j17user", "13800001701");
        Assert.Equal(new[] { "canting01", "weishengjian01", "keting02", "chufang01" }, Numbers());
        Assert.Equal("风格：现代", app.Text(P + "/ScenePage/List/6/UISceneText"));
        app.Click(P + "/ScenePage/Next");
        Assert.Equal(new[] { "keting01" }, Numbers());

        app.Type(P + "/Top/Search", "厨房");   // a type name searches by that type
        Assert.Equal(new[] { "chufang01" }, Numbers());
        app.Type(P + "/Top/Search", "");
        app.Click(P + "/Top/Filter");
        app.Click(P + "/FilterPanel/Scene/FunctionList/101");
        Assert.Equal(new[] { "canting01", "keting02", "keting01" }, Numbers());

        app.Click(P + "/ScenePage/List/4/Collection");
        Assert.Equal("已关注，请到【风格分类-状态-关注】查看", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.Contains("id=\"4\"", File.ReadAllText(GlobalClass.GetUser_FilePath() + "/SceneCollection.xml"));
        app.Click(P + "/FilterPanel/Scene/StateList/Favorites");
        Assert.Equal(new[] { "keting02" }, Numbers());

        app.Click(P + "/Top/Tabs/HX");
        Assert.Equal(new[] { "hx01" }, Numbers());
        app.Click(P + "/Top/Tabs/City");
        app.Click(P + "/FilterPanel/City/CityList/702");
        Assert.Empty(Numbers());
        app.Click(P + "/FilterPanel/City/CityList/701");
        Assert.Equal("珠江新城", app.Text(P + "/FilterPanel/City/HouseList/801/Label"));
        Assert.Equal(new[] { "hx01" }, Numbers());
        app.Click(P + "/FilterPanel/City/CityList/702");
        app.Click(P + "/Top/Tabs/HX");   // the floor plans take no city
        Assert.Equal(new[] { "hx01" }, Numbers());
    }

    [Fact]
    public void J18_DownloadScenes_OpenOne_WalkByHotspot_CountsTheOpening()
    {
        foreach (string f in Directory.GetFiles(GlobalClass.GetScene_Path(), "*.unity3d*")) File.Delete(f);   // rooms other tests fetched
        OpenCatalogue("j18user", "13800001801");
        app.Click(P + "/ScenePage/List/2/DownLoadBtn");
        app.Click(P + "/ScenePage/Next");
        app.Until(() => app.Find(P + "/ScenePage/List/1/DownLoadBtn") != null, 5f, "keting01's cell");
        app.Click(P + "/ScenePage/List/1/DownLoadBtn");
        app.Paced(() => app.Find(P + "/ScenePage/List/1/DeleteBtn") != null, "keting01 downloaded");

        string file = GlobalClass.GetApp_FilePath() + "/scene/keting01.unity3d";
        MySceneFile scene = PressData.ByteToStruct(File.ReadAllBytes(file));
        Assert.Equal("1", scene.Version);
        Assert.StartsWith("placeholder scene bundle keting01", System.Text.Encoding.ASCII.GetString(scene.AbByte));
        Assert.True(File.Exists(GlobalClass.GetApp_FilePath() + "/scene/chufang01.unity3d"));
        Assert.Empty(new XmlDocument { InnerXml = File.ReadAllText(GlobalClass.GetApp_FilePath() + "/DownList.xml").Trim('\uFEFF') }.SelectNodes("note/xml"));

        string before = UseCount("1");
        app.Click(P + "/ScenePage/List/1");
        app.Until(() => app.ActiveScene == "keting01" && ModeStaticClass.ModeClass != null, 10f, "keting01 open");
        Assert.Equal("keting01", GlobalClass.OpenSceneName);
        Assert.NotNull(PublicModeClass.UserMode);
        Assert.True(ModeStaticClass.ModeClass.FocusToPanoramic.ContainsKey("Focus01"));   // the scene start ran through
        Assert.All(SceneManager.GetSceneByName("PeiZhuan").GetRootGameObjects(), g => Assert.False(g.activeSelf));   // the catalogue is hidden, not gone
        app.Paced(() => UseCount("1") != before, "the opening counted");
        Assert.Equal(int.Parse(before) + 1, int.Parse(UseCount("1")));

        app.Click("keting01/Hotspots/Panel/chufang01");
        app.Until(() => app.ActiveScene == "chufang01" && ModeStaticClass.ModeClass != null && ModeStaticClass.ModeClass.gameObject.scene.name == "chufang01", 10f, "chufang01 open");
        Assert.False(SceneManager.GetSceneByName("keting01").isLoaded);
        Assert.Equal("回客厅", app.Text("chufang01/Hotspots/Panel/keting01/TextBG/Label"));
    }

    [Fact]
    public void J18_Showroom_PanoramaEffectsCasesAndVideo()
    {
        OpenCatalogue("j18room", "13800001803");
        app.Click("MenuController/Top/MenuButton");
        app.Run(0.5f);
        app.Click("MenuController/Menu/List/Product/Product");
        const string series = "Product/MenuPanel/ScrollView/Viewport/MenuList/10/MenuList/Menu2Base(Clone)";
        app.Until(() => app.Find(series) != null, 10f, "the product menu");
        app.Click(series);
        app.Run(0.5f);
        app.Click("Product/ProductPanel/ProductPage/List/102");
        const string R = "SceneVR(Clone)/";
        app.Paced(() => File.Exists(GlobalClass.GetApp_Temp() + "/d.png"), "the panorama's six faces");
        Assert.Equal("深灰哑光砖", app.Text(R + "Left/ZHNameText"));
        Assert.Contains("产品编号：PG6002", app.Text(R + "Left/InformationText"));
        Assert.NotNull(app.Get(R + "SkyBox").GetComponent<Skybox>().material.GetTexture("_DownTex"));

        app.Click(R + "Left/ButtonList/e1");
        Assert.Equal("1/2", app.Text(R + "RightPanel/Adv/AdvPage"));
        app.Click(R + "RightPanel/Adv/Next");
        Assert.Equal("2/2", app.Text(R + "RightPanel/Adv/AdvPage"));
        app.Click(R + "Left/ButtonList/v1");
        app.Run(0.5f);
        Assert.Null(app.Find(R + "RightPanel/Adv"));
        Assert.True(app.Get(R + "RightPanel/VPlayer").GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>().Control.IsPlaying());
        app.Click(R + "Left/ButtonList/s1");   // the panorama again, with its zoom
        app.Run(0.5f);
        Assert.NotNull(app.Find(R + "FovSlider"));

        app.Click(R + "Back");
        Assert.Null(app.Find("SceneVR(Clone)"));
        Assert.NotNull(app.Find("Product/ProductPanel/ProductPage/List/102"));
    }

    [Fact]
    public void RoomVersion_MissingOne_IsDownloadedThenOpened()
    {
        OpenCatalogue("j18psb", "13800001804");
        app.Click(P + "/ScenePage/Next");
        app.Until(() => app.Find(P + "/ScenePage/List/1/DownLoadBtn") != null || app.Find(P + "/ScenePage/List/1/DeleteBtn") != null, 5f, "keting01's cell");
        if (app.Find(P + "/ScenePage/List/1/DownLoadBtn") != null) app.Click(P + "/ScenePage/List/1/DownLoadBtn");
        app.Paced(() => app.Find(P + "/ScenePage/List/1/DeleteBtn") != null, "keting01 downloaded");
        File.Delete(GlobalClass.GetScene_Path() + "/keting02.unity3d");
        app.Click(P + "/ScenePage/List/1");
        const string L = "keting01/PSBCanvas/ScrollView/Viewport/ProductList/";
        app.Until(() => app.Find(L + "p2") != null, 10f, "the room's versions");
        Assert.True(app.Get(L + "p1").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Equal(0.5f, app.Get(L + "p2").GetComponent<ImageItem>().ImageBase.color.a);   // not downloaded yet

        app.Click(L + "p2");
        app.Paced(() => app.ActiveScene == "keting02" && ModeStaticClass.ModeClass != null, "keting02 open");
        Assert.Equal("1", PressData.ByteToStruct(File.ReadAllBytes(GlobalClass.GetScene_Path() + "/keting02.unity3d")).Version);
        Assert.False(SceneManager.GetSceneByName("keting01").isLoaded);
    }

    static string UseCount(string id) =>
        new XmlDocument { InnerXml = AppFixture.Post("sceneuse") }.SelectSingleNode("note/x[@id='" + id + "']")?.Attributes["usenum"].Value ?? "0";

    [Fact]
    public void VipScene_IsClosedToFreeAccounts()
    {
        OpenCatalogue("j18free", "13800001802", "5");
        Assert.True(app.Find(P + "/ScenePage/List/2/VIP") != null);
        app.Click(P + "/ScenePage/List/2");
        Assert.Equal("这个场景是VIP场景，暂未向免费用户开放使用", app.AnswerMessage());
        Assert.False(File.Exists(GlobalClass.GetApp_FilePath() + "/DownList.xml") && File.ReadAllText(GlobalClass.GetApp_FilePath() + "/DownList.xml").Contains("chufang01"));
    }
}
