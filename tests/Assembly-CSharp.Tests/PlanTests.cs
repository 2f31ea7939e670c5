using System.Data;
using UnityEngine;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J24: design plans saved locally and in the cloud, and the floor-plan layout share, through the app's own scenes.</summary>
[Collection("App")]
public class PlanTests
{
    const string P = "MenuController/UIWindow/PeiZhuan";
    const string UI = "Canvas(Clone)/UIWindow/";
    const string Buttons = UI + "Left/ScrollView/Viewport/ButtonList/";
    const string Products = UI + "ProductPanel/Product/ScrollView/Viewport/ProductList/";
    const string Plans = "MenuController/UIWindow/Manage/ContentPanel/Plan/PlanPanel/Mask/List/";
    const string Net = "Canvas(Clone)/NetPlanUI/";
    static readonly Vector2 FloorPoint = new Vector2(960, 100);
    readonly AppFixture app;

    public PlanTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    /// <summary>Picks product 102 and drags it onto the floor (the Player's drag).</summary>
    void PaveFloor()
    {
        app.PickProduct("102");
        app.Drag(Products + "102", default, FloorPoint);
        Assert.Equal("常规铺贴@cg01@102", Floor.mainTexture.name);
    }

    static Material Floor => GameObject.Find("keting01/Floor").GetComponent<MeshRenderer>().material;

    /// <summary>Back from the room to the catalogue, then the side menu's management centre (its first leaf: the plans).</summary>
    void OpenManagePlans()
    {
        app.Click(UI + "BackBtn");
        app.Until(() => app.Find("MenuController/Top/MenuButton") != null, 5f, "the catalogue");
        app.Click("MenuController/Top/MenuButton");
        app.Click("MenuController/Menu/List/Manage/Manage");
        app.Until(() => app.Find(Plans.TrimEnd('/')) != null, 5f, "the plan list");
        app.Run(0.5f);
    }

    GameObject FirstPlan => app.Get(Plans.TrimEnd('/')).transform.GetChild(0).gameObject;

    [Fact]
    public void J24_LocalPlan_Save_List_PavingList_Restore_Delete()
    {
        app.OpenRoom("j24local", "plan123", "13800002401");
        app.Click(Buttons + "SavePlanBtn");
        Assert.Equal("必须使用一种产品才可以保存方案", app.AnswerMessage());

        string dir = SavePlan();
        DataRow row = Assert.Single(UserDataHelper.GetPlan().Rows.Cast<DataRow>());
        Assert.Equal("keting01", row["scene_number"]);
        string plan = File.ReadAllText(dir + "/plan.xml");
        Assert.Contains("<version content='7.0'/>", plan);
        Assert.Contains("modename='Floor' type='zhuan' texturename='Floor.jpg' productname='常规铺贴@cg01@102'", plan);
        Assert.Contains("objectname='Floor' pavingname='常规铺贴' pavingnum='cg01' productnames='102'", File.ReadAllText(dir + "/paving.xml"));
        Assert.True(File.Exists(dir + "/SceneImage.jpg") && File.Exists(dir + "/Floor.jpg"));

        OpenManagePlans();
        GameObject item = FirstPlan;
        Assert.Equal("1*" + row["plan_name"], item.name);
        Assert.Equal("方案：1", item.transform.Find("PlanNumber").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("keting01", item.transform.Find("SceneNumber").GetComponent<UnityEngine.UI.Text>().text);

        app.Click(Plans + item.name + "/Paving");                     // the plan's paving list
        const string Pav = "MenuController/UIWindow/Manage/ContentPanel/Plan/PackagePanel/";
        app.Until(() => app.Find(Pav + "ScrollView/Viewport/PavingList/cg01/ProductList/102") != null, 5f, "the paving list");
        app.Run(0.2f);
        Assert.Equal("常规铺贴\nCG01", app.Text(Pav + "ScrollView/Viewport/PavingList/cg01/PavingText"));
        Assert.Equal("1", app.Text(Pav + "ScrollView/Viewport/PavingList/cg01/ProductList/102/Num/Text"));
        app.Click(Pav + "Back");

        app.Click(Plans + item.name + "/Restore");                    // the plan in its room
        app.Paced(() => app.ActiveScene == "keting01" && PlanController.UserPlan != null && !PlanController.IsLoadPlan, "the plan restored");
        Assert.Equal("常规铺贴@cg01@102", Floor.mainTexture.name);

        app.Click(UI + "BackBtn");
        app.Until(() => app.Find(Plans + item.name) != null, 5f, "the plan list again");
        app.Click(Plans + item.name + "/Delete");
        Assert.Equal("您确定要删除该方案吗", app.AnswerMessage());
        Assert.Equal(0, UserDataHelper.GetPlan().Rows.Count);
        Assert.False(Directory.Exists(dir));
        Assert.False(item.activeSelf);
    }

    /// <summary>Paves the floor, saves the plan and closes its order window; returns the plan's folder.</summary>
    string SavePlan()
    {
        PaveFloor();
        app.Click(Buttons + "SavePlanBtn");
        app.Paced(() => app.Find("Canvas(Clone)/OrderUI/OrderWindows/Close") != null, "the plan saved and its order window");
        app.Click("Canvas(Clone)/OrderUI/OrderWindows/Close");
        return GlobalClass.GetUserPlan_Path() + "/" + UserDataHelper.GetPlan().Rows[0]["plan_name"];
    }

    [Fact]
    public void OlderPlan_Version4_IsConverted_AndAnUnknownVersionIsRefused()
    {
        app.OpenRoom("j24old", "plan123", "13800002405");
        string dir = SavePlan();
        // a plan left by the app's 4.0 version: grout by index, an old floor-plan medallion (now an Area04)
        File.WriteAllText(dir + "/plan.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><scenenumber psbparent=''>keting01</scenenumber>"
            + "<version content='4.0'/><xml type='reject' floorReflection='0.3' wallReflection='0' isEnableShadow='True' />"
            + "<xml modename='Floor' type='zhuan' texturename='Floor.jpg' productname='常规铺贴@cg01@102' tiling='(2.000, 2.000)' offset='(0.000, 0.000)' angle='0.000' openzf='1' zftiling='(1.000, 1.000)' zfindex='2' zfcolorindex='1' chamferzfid='1'/>"
            + "<xml modename='Product1' type='housepinhua' texturename='Floor.jpg' productname='常规铺贴@cg01@102' position='(0.000, -1.490, 0.000)' rotation='(0.000, 0.000, 0.000)' scale='(2.000, 1.000, 1.500)' angle='0' iszhuanfeng='True' zfindex='3' zfcolorindex='0'/></note>");
        OpenManagePlans();
        string item = FirstPlan.name;
        app.Click(Plans + item + "/Restore");
        app.Paced(() => app.ActiveScene == "keting01" && PlanController.UserPlan != null && !PlanController.IsLoadPlan, "the 4.0 plan restored");
        Assert.Equal("常规铺贴@cg01@102", Floor.mainTexture.name);
        Assert.Equal(new Vector2(2, 2), Floor.mainTextureScale);
        var zf = (ZhuanFeng)ModeStaticClass.ModeClass.HaveZhuanFeng["Floor"];
        Assert.Equal((6, 1, 1), (zf.ZFWidth, zf.ZFType, zf.ColorIndex));
        AreaBase area = Assert.Single(AreaController.Init.Areas);
        Assert.Equal("Area04*1", area.name);
        Assert.Equal((2f, 1.5f), (area.Width, area.Height));
        Assert.Equal(0.3f, RejectController.Init.FloorReflectionDepth, 3);

        File.WriteAllText(dir + "/plan.xml", File.ReadAllText(dir + "/plan.xml").Replace("content='4.0'", "content='3.0'"));
        app.Click(UI + "BackBtn");
        app.Until(() => app.Find(Plans + item) != null, 5f, "the plan list again");
        app.Click(Plans + item + "/Restore");
        app.Paced(() => app.Message != null, "the plan refused");
        Assert.Equal("由于系统功能更新，您当前的方案已经不可用！", app.AnswerMessage());
    }

    [Fact]
    public void J24_CloudPlan_Upload_List_Open_Delete()
    {
        app.OpenRoom("j24cloud", "plan123", "13800002402");
        PaveFloor();
        app.Click(Buttons + "NetPlanBtn");
        app.Until(() => app.Find("WaitingBoxCanvas") == null, 10f, "the cloud plan list");
        Assert.Equal(0, app.Get(Net + "ScrollView/Viewport/PlanList").transform.childCount);

        app.Click(Net + "ButtonPanel/UpLoadBtn");
        app.Paced(() => app.Find(Net + "ScrollView/Viewport/PlanList") != null && app.Get(Net + "ScrollView/Viewport/PlanList").transform.childCount == 1 && app.Find("WaitingBoxCanvas") == null, "the plan uploaded and listed");
        GameObject item = app.Get(Net + "ScrollView/Viewport/PlanList").transform.GetChild(0).gameObject;
        Assert.Equal("方案1", item.transform.Find("MainPanel/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains("id=\"" + item.name + "\"", AppFixture.Post("userGetPlan", ("username", "j24cloud"), ("scene_number", "keting01")));

        app.Click(Net + "Close");                                            // undo the paving, then open the cloud plan
        app.Click(UI + "Top/ChexiaoBtn");
        Assert.Null(Floor.mainTexture);
        app.Click(Buttons + "NetPlanBtn");
        app.Paced(() => app.Find(Net + "ScrollView/Viewport/PlanList/" + item.name) != null && app.Find("WaitingBoxCanvas") == null, "the cloud plan list");
        app.Click(Net + "ScrollView/Viewport/PlanList/" + item.name);
        app.Paced(() => Floor.mainTexture != null && app.Find("WaitingBoxCanvas") == null, "the cloud plan opened");
        Assert.Equal("常规铺贴@cg01@102", Floor.mainTexture.name);
        Assert.True(File.Exists(GlobalClass.persistentDataPath + "/Temp/j24cloud_netplan/plan_" + item.name + "/plan.xml"));

        app.Click(Net + "ButtonPanel/DeleteBtn");                            // delete mode: each plan shows its Close
        app.Click(Net + "ScrollView/Viewport/PlanList/" + item.name + "/Close");
        app.Paced(() => app.Find(Net + "ScrollView/Viewport/PlanList/" + item.name) == null, "the plan deleted");
        Assert.Equal("删除成功", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.DoesNotContain("<x", AppFixture.Post("userGetPlan", ("username", "j24cloud"), ("scene_number", "keting01")));
        app.Click(Net + "Close");
        Assert.True(app.Get(UI.TrimEnd('/')).activeSelf);
    }

    /// <summary>From the catalogue's floor-plan tab: downloads hx01's rooms and opens the plan.</summary>
    void OpenFloorPlan()
    {
        app.Click(P + "/Top/Tabs/HX");
        app.Until(() => app.Find(P + "/ScenePage/List/3/DownLoadBtn") != null || app.Find(P + "/ScenePage/List/3/UpdateBtn") != null || app.Find(P + "/ScenePage/List/3/DeleteBtn") != null, 5f, "hx01's cell");
        foreach (string button in new[] { "DownLoadBtn", "UpdateBtn" })
            if (app.Find(P + "/ScenePage/List/3/" + button) != null) app.Click(P + "/ScenePage/List/3/" + button);   // the plan and its rooms are fetched by the download queue
        app.Paced(() => app.Find(P + "/ScenePage/List/3/DeleteBtn") != null, "hx01's rooms downloaded");
        app.Click(P + "/ScenePage/List/3");
        app.Until(() => app.Find(P + "/HXDetail/HXParent/3/chufang01") != null, 5f, "the floor plan");
        Assert.Equal("厨房", app.Text(P + "/HXDetail/HXParent/3/chufang01/TextBG/Label"));
    }

    [Fact]
    public void FloorPlanShare_WithNoVRCapture_IsRefused()
    {
        app.NewAccountToMain("j24novr", "plan123", "13800002404");
        app.Click("MainController/MainPanel/Content/PeiZhuan");
        app.Paced(() => app.Find(P + "/Top/Tabs/HX") != null, "the catalogue");
        OpenFloorPlan();
        app.Click(P + "/HXDetail/Share");
        app.Run(1f);
        app.Click(P + "/HXDetail/SharePanel/Submit");
        Assert.Equal("没有可用的分享组合", app.AnswerMessage());
    }

    [Fact]
    public void J24_FloorPlanLayoutShare_WithTheVRCaptureOfItsRoom()
    {
        app.OpenRoom("j24share", "plan123", "13800002403");
        app.Click(UI + "Top/ShareBtn");                                     // a VR capture of the room (J25)
        app.Click("PhoneShareCanvas/Box/VRShare");
        app.Paced(() => app.Find("ShareCanvas/Window/UrlText") != null, "the room's VR capture");
        app.Click("ShareCanvas/Window/Close");
        app.Click(UI + "BackBtn");
        app.Until(() => app.Find(P + "/Top/Tabs/HX") != null, 5f, "the catalogue");
        foreach (string menu in new[] { "Product", "VR", "PeiZhuan" })      // 我的VR on the way leaves the floor-plan share to 场景配装
        {
            app.Click("MenuController/Top/MenuButton");
            app.Click("MenuController/Menu/List/" + menu + "/" + menu);
            app.Run(0.5f);
        }
        app.Until(() => app.Find(P + "/Top/Tabs/HX") != null, 5f, "场景配装");

        OpenFloorPlan();
        app.Click(P + "/HXDetail/Share");
        const string Item = P + "/HXDetail/SharePanel/ScrollView/Viewport/List/0";
        app.Until(() => app.Find(Item) != null, 5f, "the room's capture in the share panel");
        Assert.StartsWith("编号：keting01\n风格：", app.Text(Item + "/Title"));
        app.Click(P + "/HXDetail/SharePanel/Submit");
        app.Paced(() => app.Find("ShareCanvas/Window/UrlText") != null, "the layout share");
        Assert.Equal("hx01", app.Text("ShareCanvas/Window/Title"));
        string page = System.Net.WebUtility.HtmlDecode(new System.Net.Http.HttpClient().GetStringAsync(app.Text("ShareCanvas/Window/UrlText")).Result);
        Assert.Contains("j24share 的分享 3", page);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, @"keting01\*客厅\*share\?id=\d+"));
        app.Click("ShareCanvas/Window/Close");

        app.Click(Item);                                                     // view the capture, then back to the plan
        Assert.NotNull(app.Get("SkyBox/Front").GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Null(app.Find("MenuController"));
        app.Click("Panoramic/Canvas/Close");
        Assert.NotNull(app.Find(P + "/HXDetail/HXParent/3"));
        Assert.Null(app.Find("SkyBox"));
        app.Click(P + "/HXDetail/HXParent/3/chufang01");                    // a room's hotspot opens the room
        app.Paced(() => app.ActiveScene == "chufang01" && ModeStaticClass.ModeClass != null, "chufang01 open");

        app.Until(() => app.Find(UI + "BackBtn") != null, 10f, "the design screen");
        app.Click(UI + "BackBtn");
        app.Until(() => app.Find("MenuController/Top/MenuButton") != null, 10f, "the catalogue");
        app.Click("MenuController/Top/MenuButton");
        app.Click("MenuController/Menu/List/VR/VR");                        // 我的VR: the room's capture, not the layout share
        Assert.Equal(1, app.Get("MenuController/UIWindow/VR/ScrollView/Viewport/List").transform.childCount);
    }
}
