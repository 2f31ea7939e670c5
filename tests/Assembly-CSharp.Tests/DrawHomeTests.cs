using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

namespace DrawHome.Tests;   // DrawHome's own UIController, CameraController and LineData before the global ones

/// <summary>J29: draw a floor plan in the DrawHome scene as PeiZhuan opens it, with the pointer on the drawing.</summary>
[Collection("App")]
public class DrawHomeTests
{
    readonly AppFixture app;

    public DrawHomeTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    static DrawController Draw => DrawController.Init;

    // What PeiZhuanController.DrawHome_Click (new plan) and ManagePaving's PlanPage.RestorePlan (saved "DH" plan) do.
    void Open(string planId)
    {
        UIController.PlanId = planId;
        SceneManager.LoadScene("DrawHome", LoadSceneMode.Additive);
        app.Until(() => Draw != null && CameraController.Init != null, 5f, "the drawing");
        app.Run(0.2f);
    }

    static Vector3 Screen(float x, float z) => CameraController.Init._MainCamera.WorldToScreenPoint(new Vector3(x, 0, z));

    // A wall drawn by dragging; the keypad then asks for its length (keys typed, or none to keep the dragged one).
    void Wall(float x0, float z0, float x1, float z1, string typedMm = "")
    {
        app.Drag(null, Screen(x0, z0), Screen(x1, z1));
        if (app.Find("Keyboard/1") == null) return;   // ended on an existing point: no length asked
        foreach (char c in typedMm) app.Click("Keyboard/" + c);
        app.Click("InputCanvas(Clone)/Panel/Ok");
    }

    static string[] Lengths(LineData line) =>
        new[] { line.LineGO.transform.Find("InsideText").GetComponent<TextMesh>().text, line.LineGO.transform.Find("OutsideText").GetComponent<TextMesh>().text };

    static float Area(FloorData floor)
    {
        float a = 0;
        for (int i = 0; i < floor.Vertices.Count; i++)
        {
            Vector3 p = floor.Vertices[i], q = floor.Vertices[(i + 1) % floor.Vertices.Count];
            a += p.x * q.z - q.x * p.z;
        }
        return Mathf.Abs(a / 2);
    }

    void Room()
    {
        app.Click("UI/Brush");
        Wall(-2, -1.5f, 1.9f, -1.5f, "4000");   // dragged 3.9 m, typed 4 m
        Wall(2, -1.5f, 2, 1.5f);
        Wall(2, 1.5f, -2, 1.5f);
        Wall(-2, 1.5f, -2, -1.5f);              // back onto the first point: the room closes
    }

    [Fact]
    public void J29_DrawRoom_DoorWallsAndFloor_SaveThenRestore()
    {
        Open(string.Empty);
        Room();

        Assert.Equal(4, Draw.Lines.Count);
        Assert.Equal(4, Draw.Points.Count);
        Assert.Equal(0f, Vector3.Distance(new Vector3(2, 0, -1.5f), Draw.Lines[0].EndPoint), 4);
        Assert.Equal(new[] { "3760", "4240" }, Lengths(Draw.Lines[0]).OrderBy(s => s));   // inside and outside of a 0.24 m wall
        FloorData floor = Assert.Single(Draw.Floors);
        Assert.Equal(3.76f * 2.76f, Area(floor), 3);

        // a door dragged from the palette onto the first wall
        app.Drag("DW/Door1", default, Screen(0, -1.45f));
        string doorName = Assert.Single(Draw.Lines[0].LineGO.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Door1-")).name;
        string floorName = floor.FloorGO.name;

        app.Click("UI/Wall");
        Assert.Equal(8, GameObject.FindGameObjectsWithTag("wall").Length);
        Assert.Equal(Draw.WallHeight, GameObject.FindGameObjectsWithTag("wall")[0].GetComponent<MeshFilter>().sharedMesh.bounds.size.y, 3);

        app.Click("UI/Save");
        string id = GlobalClass.OpenSceneName;
        Assert.StartsWith("DH", id);
        string xml = File.ReadAllText(GlobalClass.GetUser_FilePath() + "/DHPlan/" + id + ".xml");
        Assert.Equal(4, xml.Split("<line ").Length - 1);
        Assert.Contains("<dw name='" + doorName + "'", xml);
        Assert.Contains("<floor name='" + floorName + "'", xml);

        SceneManager.UnloadScene("DrawHome");
        Engine.Step();
        Open(id);
        Assert.Equal(4, Draw.Lines.Count);
        Assert.Equal(floorName, Assert.Single(Draw.Floors).FloorGO.name);
        Assert.Equal(3.76f * 2.76f, Area(Draw.Floors[0]), 3);
        Assert.NotNull(Draw.Lines[0].LineGO.transform.Find(doorName));
        app.Click("UI/Wall");   // the restored plan's walls build again
        Assert.Equal(8, GameObject.FindGameObjectsWithTag("wall").Length);
    }

    [Fact]
    public void J29_DrawnHome_PavedAndSavedAsPlan_ReopensFromManage()
    {
        const string C = "Canvas(Clone)/UIWindow/";
        const string Plans = "MenuController/UIWindow/Manage/ContentPanel/Plan/PlanPanel/Mask/List/";
        app.NewAccountToMain("j29plan", "plan123", "13800002901");
        app.Click("MainController/MainPanel/Content/PeiZhuan");
        app.Paced(() => app.Find("PeiZhuan/Top/DrawHome") != null, "the scene catalogue");
        app.Click("PeiZhuan/Top/DrawHome");
        app.Until(() => Draw != null && app.Find(C + "ProductPanel/Product/ScrollView/Viewport/ProductList/102") != null, 10f, "the drawing and its paving screen");
        Room();
        app.Click("UI/Save");
        string id = GlobalClass.OpenSceneName;
        string floor = Draw.Floors[0].FloorGO.name;

        app.PickProduct("102");
        app.Drag(C + "ProductPanel/Product/ScrollView/Viewport/ProductList/102", default, Screen(0, 0));
        Assert.Equal("常规铺贴@cg01@102", Draw.Floors[0].FloorGO.GetComponent<MeshRenderer>().material.mainTexture.name);
        app.Click(C + "Left/ScrollView/Viewport/ButtonList/SavePlanBtn");
        app.Paced(() => app.Find("Canvas(Clone)/OrderUI/OrderWindows/Close") != null, "the plan saved");
        app.Click("Canvas(Clone)/OrderUI/OrderWindows/Close");
        app.Click("UI/Back");
        Assert.Null(app.Find("Canvas(Clone)"));   // the paving screen leaves with the drawing
        app.Click("MenuController/Top/MenuButton");
        app.Click("MenuController/Menu/List/Manage/Manage");
        app.Until(() => app.Find(Plans.TrimEnd('/')) != null, 5f, "the plan list");
        app.Run(0.5f);
        Transform row = app.Get(Plans.TrimEnd('/')).transform.GetChild(0);
        Assert.Equal(id, row.Find("SceneNumber").GetComponent<UnityEngine.UI.Text>().text);

        app.Click(Plans + row.name + "/Restore");
        app.Paced(() => Draw != null && Draw.Floors.Count == 1 && PlanController.UserPlan != null && !PlanController.IsLoadPlan, "the plan reopened");
        Assert.Equal(4, Draw.Lines.Count);
        Assert.Equal(floor, Draw.Floors[0].FloorGO.name);
        Assert.Equal("常规铺贴@cg01@102", Draw.Floors[0].FloorGO.GetComponent<MeshRenderer>().material.mainTexture.name);
    }

    [Fact]
    public void WallEndingOnAnotherWall_SplitsIt_AndMakesTwoRooms()
    {
        Open(string.Empty);
        Room();
        Wall(-2, -1.5f, 0, 1.45f);   // from a corner to near the middle of the far wall: it snaps onto it

        Assert.Equal(6, Draw.Lines.Count);
        Assert.Equal(5, Draw.Points.Count);
        Assert.Equal(2, Draw.Floors.Count);
        Assert.Contains(Draw.Points, p => p.Position == new Vector3(0, 0, 1.5f) && p.LinesCount == 3);
        // the rooms either side of the 0.24 m diagonal wall, inside the 4 x 3 m room's inner faces
        float[] areas = Draw.Floors.Select(Area).OrderBy(a => a).ToArray();
        Assert.Equal(2.056f, areas[0], 3);
        Assert.Equal(7.551f, areas[1], 3);
    }

    [Fact]
    public void DeletingAWall_OpensTheRoom_AndCancelKeepsTheDraggedLength()
    {
        Open(string.Empty);
        Room();
        app.Click("UI/Delete");
        app.Press(Screen(2, 0));
        Assert.Equal(3, Draw.Lines.Count);
        Assert.Empty(Draw.Floors);

        app.Click("UI/Brush");
        app.Drag(null, Screen(-3, -2.5f), Screen(-1, -2.5f));
        foreach (char c in "123") app.Click("Keyboard/" + c);
        app.Click("InputCanvas(Clone)/Panel/Cancel");
        Assert.Equal(2f, Draw.Lines[^1].Length, 3);

        Wall(-3, -3.5f, -1, -3.5f, "1500..7");   // a second decimal point is not taken
        Assert.Equal(1.501f, Draw.Lines[^1].Length, 3);
    }
}
