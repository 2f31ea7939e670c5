using System.Data;
using UnityEngine;
using UnityEngine.EventSystems;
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

    // downloaded rooms are BinaryFormatter blobs, as the Player's runtime config allows
    static PlanTests() => AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);

    public PlanTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    /// <summary>A paid account signs in, downloads keting01 in the catalogue and opens it.</summary>
    void OpenRoom(string user, string tel)
    {
        AppFixture.Register(user, "plan123", tel);
        Assert.True(AppFixture.SetExpiry(user, DateTime.Today.AddDays(30)));
        app.LoadScene("Login");
        app.Type("LoginWindows/UserNameInputField", user);
        app.Type("LoginWindows/PassWordInputField", "plan123");
        app.Click("LoginWindows/Login");
        app.Until(() => app.Message != null || app.ActiveScene == "Main", 30f, "the resource check");
        if (app.ActiveScene != "Main") app.AnswerMessage();
        Paced(() => app.ActiveScene == "Main", "Main");
        app.Click("MainController/MainPanel/Content/PeiZhuan");
        Paced(() => app.Find(P + "/ScenePage/Next") != null, "the catalogue");
        app.Click(P + "/ScenePage/Next");
        app.Until(() => app.Find(P + "/ScenePage/List/1/DownLoadBtn") != null, 5f, "keting01's cell");
        app.Click(P + "/ScenePage/List/1/DownLoadBtn");
        Paced(() => app.Find(P + "/ScenePage/List/1/DeleteBtn") != null, "keting01 downloaded");
        app.Click(P + "/ScenePage/List/1");
        app.Until(() => app.Find(Products + "102") != null, 10f, "the design screen and its products");
    }

    void Paced(Func<bool> cond, string what, double seconds = 30)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!cond())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + string.Concat(Engine.Errors.Select(e => "\n" + e)));
            Engine.Step();
            Thread.Sleep(5);
        }
    }

    /// <summary>Picks product 102 and drags it onto the floor (the Player's drag).</summary>
    void PaveFloor()
    {
        app.Click(Products + "102");
        app.Until(() => TextureController.UserTexture.SelectTextureName == "102", 5f, "product 102");
        GameObject go = app.Get(Products + "102");
        Vector2 from = go.transform.position;
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from, pressPosition = from, pointerEnter = go, rawPointerPress = go };
        Engine.SetMousePosition(from);
        Engine.SetMouseButton(0, true);
        data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Step();
        var dragged = ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
        for (int i = 1; i <= 10; i++)
        {
            Vector2 p = from + (FloorPoint - from) * (i / 10f);
            data.delta = p - data.position;
            data.position = p;
            Engine.SetMousePosition(p);
            if (i == 1) ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            Engine.Step();
        }
        Engine.SetMouseButton(0, false);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        Engine.Step();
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

    static void DumpTree(Transform t, string ind) { Console.WriteLine(ind + t.name + (t.gameObject.activeSelf ? "" : " (off)")); foreach (Transform c in t) DumpTree(c, ind + "  "); }

    GameObject FirstPlan => app.Get(Plans.TrimEnd('/')).transform.GetChild(0).gameObject;

    [Fact]
    public void J24_LocalPlan_Save_List_PavingList_Restore_Delete()
    {
        OpenRoom("j24local", "13800002401");
        app.Click(Buttons + "SavePlanBtn");
        Assert.Equal("必须使用一种产品才可以保存方案", app.AnswerMessage());

        PaveFloor();
        app.Click(Buttons + "SavePlanBtn");
        Paced(() => app.Find("Canvas(Clone)/OrderUI/OrderWindows/Close") != null, "the plan saved and its order window");
        app.Click("Canvas(Clone)/OrderUI/OrderWindows/Close");
        DataRow row = UserDataHelper.GetPlan().Rows[0];
        Assert.Equal("keting01", row["scene_number"]);
        string dir = GlobalClass.GetUserPlan_Path() + "/" + row["plan_name"];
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
        Assert.Equal("常规铺贴\nCG01", app.Text(Pav + "ScrollView/Viewport/PavingList/cg01/PavingText"));
        Assert.Equal("1", app.Text(Pav + "ScrollView/Viewport/PavingList/cg01/ProductList/102/Num/Text"));
        app.Click(Pav + "Back");

        app.Click(Plans + item.name + "/Restore");                    // the plan in its room
        Paced(() => app.ActiveScene == "keting01" && PlanController.UserPlan != null && !PlanController.IsLoadPlan, "the plan restored");
        Assert.Equal("常规铺贴@cg01@102", Floor.mainTexture.name);

        app.Click(UI + "BackBtn");
        app.Until(() => app.Find(Plans + item.name) != null, 5f, "the plan list again");
        app.Click(Plans + item.name + "/Delete");
        Assert.Equal("您确定要删除该方案吗", app.AnswerMessage());
        Assert.Equal(0, UserDataHelper.GetPlan().Rows.Count);
        Assert.False(Directory.Exists(dir));
        Assert.False(FirstPlan.activeSelf);
    }
}
