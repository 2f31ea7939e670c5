using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J19, J20, J25: paving the open room's surfaces, areas, sharing the design, through the app's own scenes.</summary>
[Collection("App")]
public class PavingTests
{
    const string P = "MenuController/UIWindow/PeiZhuan";
    const string UI = "Canvas(Clone)/UIWindow/";
    const string Products = UI + "ProductPanel/Product/ScrollView/Viewport/ProductList/";
    // screen points on the room's placeholder surfaces (camera at eye height looking at the wall)
    static readonly Vector2 FloorPoint = new Vector2(960, 100), WallPoint = new Vector2(960, 540);
    readonly AppFixture app;

    // the undo steps and the downloaded room are BinaryFormatter blobs, as the Player's runtime config allows
    static PavingTests() => AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);

    public PavingTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
        MouseInput.IsMove = false;      // process-wide drag state another test's pointer may have left
    }

    /// <summary>A paid account of role 4 signs in, downloads the room keting01 in the catalogue and opens it.</summary>
    internal void OpenRoom(string user, string tel)
    {
        AppFixture.Register(user, "pave123", tel);
        Assert.True(AppFixture.SetExpiry(user, DateTime.Today.AddDays(30)));
        app.LoadScene("Login");
        app.Type("LoginWindows/UserNameInputField", user);
        app.Type("LoginWindows/PassWordInputField", "pave123");
        app.Click("LoginWindows/Login");
        app.Until(() => app.Message != null || app.ActiveScene == "Main", 30f, "the resource check");
        if (app.ActiveScene != "Main") app.AnswerMessage();
        Paced(() => app.ActiveScene == "Main", "Main");
        app.Click("MainController/MainPanel/Content/PeiZhuan");
        Paced(() => app.Find(P + "/ScenePage/Next") != null, "the catalogue");
        app.Click(P + "/ScenePage/Next");
        app.Until(() => app.Find(P + "/ScenePage/List/1/UISceneNumberText") != null, 5f, "keting01's cell");
        app.Run(0.5f);
        if (app.Find(P + "/ScenePage/List/1/DownLoadBtn") != null) app.Click(P + "/ScenePage/List/1/DownLoadBtn");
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

    /// <summary>A press and release at a screen point (the Player's press X Y).</summary>
    void Press(Vector2 point)
    {
        Engine.SetMousePosition(point);
        Engine.SetMouseButton(0, true);
        Engine.Step();
        Engine.SetMouseButton(0, false);
        Engine.Step();
    }

    /// <summary>Press on an object (or a point), move to a screen point over ten frames, release (the Player's drag).</summary>
    void Drag(string path, Vector2 from, Vector2 to)
    {
        GameObject go = path == null ? null : app.Get(path);
        if (go != null) from = go.transform.position;
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from, pressPosition = from, pointerEnter = go, rawPointerPress = go };
        Engine.SetMousePosition(from);
        Engine.SetMouseButton(0, true);
        if (go != null) data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Step();
        var dragged = go == null ? null : ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
        for (int i = 1; i <= 10; i++)
        {
            Vector2 p = from + (to - from) * (i / 10f);
            data.delta = p - data.position;
            data.position = p;
            Engine.SetMousePosition(p);
            if (dragged != null)
            {
                if (i == 1) ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            }
            Engine.Step();
        }
        Engine.SetMouseButton(0, false);
        if (go != null) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
        if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        Engine.Step();
    }

    /// <summary>Picks a product in the list and waits for its paving picture.</summary>
    void PickProduct(string id)
    {
        app.Click(Products + id);
        app.Until(() => TextureController.UserTexture.SelectTexture != null && TextureController.UserTexture.SelectTextureName == id, 5f, "product " + id);
    }

    static Material Surface(string name) => GameObject.Find("keting01/" + name).GetComponent<MeshRenderer>().material;

    bool Interactable(string path) => app.Get(path).GetComponent<Selectable>().interactable;

    [Fact]
    public void J19_DragProductOnSurfaces_RotateOffsetGrout_UndoRedo_ReflectionAndShadow()
    {
        OpenRoom("j19pave", "13800001901");
        Assert.False(Interactable(UI + "Top/ChexiaoBtn"));

        PickProduct("102");
        int w = TextureController.UserTexture.SelectTexture.width;
        Drag(Products + "102", default, FloorPoint);
        Material floor = Surface("Floor");
        Assert.Equal("常规铺贴@cg01@102", floor.mainTexture.name);
        Assert.Equal(1000f / w, floor.mainTextureScale.x, 3);
        Assert.True(Interactable(UI + "Top/ChexiaoBtn"));

        app.Click(UI + "Bottom/BottomList/ZFButton");       // grout: 5 mm, chamfered, direction 0, black
        app.Type(UI + "ZFWindows/WidthInput", "5");
        app.Click(UI + "ZFWindows/TypeList/Chamfer");
        app.Click(UI + "ZFWindows/DirectionList/0");
        app.Click(UI + "ZFWindows/ColorList/Black");
        app.Type(UI + "ZFWindows/TypeWidthInput", "");           // left empty: keeps its value
        Assert.Equal("10", app.Input(UI + "ZFWindows/TypeWidthInput"));
        app.Click(UI + "ZFWindows/Close");
        app.Run(0.5f);
        Assert.Null(app.Find(UI + "ZFWindows"));
        Drag(Products + "102", default, WallPoint);
        Material wall = Surface("Wall");
        Assert.Equal("常规铺贴@cg01@102", wall.mainTexture.name);
        Assert.Equal(5f, wall.GetFloat("_ZFWidth"));
        Assert.Equal(1f, wall.GetFloat("_ZFType"));
        Assert.Equal(0f, wall.GetFloat("_TypeDirection"));
        Assert.Equal(Color.black, wall.GetColor("_ZFColor"));
        Assert.Equal(3f, floor.GetFloat("_ZFWidth"));      // paved before the change

        app.Click(UI + "Top/RotateButton");
        Press(FloorPoint);
        Assert.Equal(0.7854f, floor.GetFloat("_Angle"));
        app.Click(UI + "Top/RotateButton");
        app.Click(UI + "Top/MoveButton");
        Drag(null, FloorPoint, FloorPoint + new Vector2(200, 0));
        Assert.NotEqual(Vector2.zero, floor.mainTextureOffset);
        app.Click(UI + "Top/MoveButton");

        app.Click(UI + "Top/ChexiaoBtn");                    // undo the wall, then the floor
        Assert.Null(wall.mainTexture);
        app.Click(UI + "Top/ChexiaoBtn");
        Assert.Null(floor.mainTexture);
        Assert.False(Interactable(UI + "Top/ChexiaoBtn"));
        app.Click(UI + "Top/HuanyuanBtn");                   // redo the floor
        Assert.Equal("常规铺贴@cg01@102", floor.mainTexture.name);
        Assert.True(Interactable(UI + "Top/HuanyuanBtn"));

        app.Click(UI + "Bottom/BottomList/RejectButton");
        app.Run(0.5f);
        Assert.True(Interactable(UI + "RejectWindows/FloorReflectionScrollbar"));
        app.Get(UI + "RejectWindows/FloorReflectionScrollbar").GetComponent<Scrollbar>().value = 0.3f;
        app.Click(UI + "RejectWindows/ShadowToggle");
        Assert.Equal(0.3f, Surface("FloorReflection").color.a, 3);
        Assert.Null(app.Find("keting01/Shadow"));
        app.Click(UI + "RejectWindows/Apply");
        app.Run(0.5f);
        Assert.Null(app.Find(UI + "RejectWindows"));
        Assert.Equal(0.3f, RejectController.Init.FloorReflectionDepth, 3);
        Assert.False(RejectController.Init.IsEnableShadow);
    }

    [Fact]
    public void Undo_AfterANewStep_DropsTheStepsThatCouldBeRedone()
    {
        OpenRoom("j19undo", "13800001902");
        PickProduct("102");
        Drag(Products + "102", default, FloorPoint);
        Drag(Products + "102", default, WallPoint);
        app.Click(UI + "Top/ChexiaoBtn");
        Assert.True(Interactable(UI + "Top/HuanyuanBtn"));
        Drag(Products + "102", default, WallPoint);                  // a new step after an undo
        Assert.False(Interactable(UI + "Top/HuanyuanBtn"));
        app.Click(UI + "Top/HuanyuanBtn");                             // nothing left to redo
        Assert.Equal("常规铺贴@cg01@102", Surface("Wall").mainTexture.name);
        app.Click(UI + "Top/ChexiaoBtn");
        app.Click(UI + "Top/ChexiaoBtn");
        Assert.Null(Surface("Floor").mainTexture);
        Assert.Null(Surface("Wall").mainTexture);
    }

    void AddArea(string type, Vector2 point)
    {
        app.Click(UI + "Bottom/BottomList/Area");
        app.Click(UI + "Bottom/BottomMiddle/AreaPanel/AreaList/" + type);
        Press(point);
    }

    [Fact]
    public void J20_Areas_AddResizeLayerDelete()
    {
        OpenRoom("j20area", "13800002001");
        app.Click(UI + "Bottom/BottomList/Area");
        Assert.Equal(5, app.Get(UI + "Bottom/BottomMiddle/AreaPanel/AreaList").transform.childCount);
        app.Click(UI + "Bottom/BottomList/Area");

        AddArea("Area03", FloorPoint);
        AddArea("Area05", new Vector2(600, 100));
        app.Run(0.2f);
        Assert.NotNull(app.Find("keting01/Area03*0/R00"));
        Assert.NotNull(app.Find("keting01/Area05*1/Center1"));

        app.Click(UI + "Top/MoveButton");
        Press(FloorPoint);                                               // select the first area
        Assert.Equal("1200", app.Get(UI + "UIPanel/WidthInput").GetComponent<InputField>().text);
        app.Type(UI + "UIPanel/WidthInput", "99999");                  // past the 15 m limit: held at it
        Assert.Equal("15000", app.Get(UI + "UIPanel/WidthInput").GetComponent<InputField>().text);
        app.Type(UI + "UIPanel/WidthInput", "2000");
        Assert.Equal(2f, app.Get("keting01/Area03*0").GetComponent<AreaBase>().Width);
        app.Click(UI + "UIPanel/FristLayer");
        Assert.NotNull(app.Find("keting01/Area03*1/Center1"));
        Assert.NotNull(app.Find("keting01/Area05*0/Center0"));
        app.Click(UI + "UIPanel/Delete");
        app.Run(0.2f);
        Assert.Null(app.Find("keting01/Area03*1"));
        Assert.Single(AreaController.Init.Areas);
        Assert.Null(app.Find(UI + "UIPanel"));
    }

    [Fact]
    public void AreaDelete_KeepsThePavingOfTheAreasThatMoveDown()
    {
        OpenRoom("j20keep", "13800002002");
        Vector2 first = new Vector2(1300, 100), second = new Vector2(700, 100);
        AddArea("Area04", first);
        AddArea("Area04", second);
        app.Run(0.2f);
        PickProduct("102");
        Drag(Products + "102", default, second);                        // pave the second area
        Assert.Equal("常规铺贴@cg01@102", GameObject.Find("keting01/Area04*1/Center1").GetComponent<MeshRenderer>().material.mainTexture.name);
        string paving = TextureController.UserTexture.GetPavingPropertie("Center1");
        Assert.Contains("102", paving);

        app.Click(UI + "Top/MoveButton");
        Press(first);                                                    // select the first area and delete it
        app.Click(UI + "UIPanel/Delete");
        Assert.NotNull(app.Find("keting01/Area04*0/Center0"));
        Assert.Equal(paving, TextureController.UserTexture.GetPavingPropertie("Center0"));
        Assert.Null(TextureController.UserTexture.GetPavingPropertie("Center1"));
    }

    [Fact]
    public void AreaResize_PastTheSmallestSize_KeepsTheOppositeEdge()
    {
        OpenRoom("j20edge", "13800002003");
        AddArea("Area04", FloorPoint);
        app.Run(0.2f);
        Transform area = app.Get("keting01/Area04*0").transform;
        float left = area.TransformPoint(new Vector3(-0.6f, 0, 0)).x;
        app.Click(UI + "Top/MoveButton");
        Vector2 handle = Camera.main.WorldToScreenPoint(area.Find("Right").position);
        Drag(null, handle, handle - new Vector2(500, 0));            // the right edge dragged far past the left one
        var a = area.GetComponent<AreaBase>();
        Assert.Equal(a.MinSize.x, a.Width, 4);
        Assert.Equal(left, area.TransformPoint(new Vector3(-a.Width / 2, 0, 0)).x, 3);
    }

    [Fact]
    public void J25_Share_Screenshot_VRPanoramaUpload_SceneQR()
    {
        OpenRoom("j25share", "13800002501");
        PickProduct("102");
        Drag(Products + "102", default, FloorPoint);

        app.Click(UI + "Top/ShareBtn");                                  // a panoramic room: picture or VR
        app.Click("PhoneShareCanvas/Box/ImageShare");
        app.Until(() => app.Find("ShareCanvas/Window/Title") != null, 5f, "the picture share");
        Assert.Equal("keting01", app.Text("ShareCanvas/Window/Title"));
        Assert.True(File.Exists(GlobalClass.GetUser_FilePath() + "/SceneImage.jpg"));
        app.Click("ShareCanvas/Window/Close");

        app.Click(UI + "Top/ShareBtn");
        app.Click("PhoneShareCanvas/Box/VRShare");
        Paced(() => app.Find("ShareCanvas/Window/UrlText") != null, "the VR share");
        string url = app.Text("ShareCanvas/Window/UrlText");
        Assert.StartsWith(AppFixture.ServerUrl, url);
        string page = new System.Net.Http.HttpClient().GetStringAsync(url).Result;
        Assert.Contains("j25share", page);
        Assert.Contains("objectname='Floor' pavingname='常规铺贴' pavingnum='cg01' productnames='102'", System.Net.WebUtility.HtmlDecode(page));
        var list = new XmlDocument();
        list.Load(GlobalClass.GetUser_VRPath() + "/VRList.xml");
        Assert.Equal(url, ((XmlElement)list.SelectSingleNode("note/VR")).GetAttribute("url"));
        Assert.True(File.Exists(GlobalClass.GetUser_VRPath() + "/0/Front.jpg"));
        Assert.True(File.Exists(GlobalClass.GetUser_VRPath() + "/0/ShareLogo.jpg"));

        app.Click(UI + "Bottom/BottomList/QRCode");
        app.Click(UI + "QRWindows/Save");
        string saved = Application.persistentDataPath + "/Pictures/keting01.jpg";
        Assert.True(File.Exists(saved));
        var poster = new Texture2D(1, 1);
        poster.LoadImage(File.ReadAllBytes(saved));
        var rgb = poster.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b }).ToArray();
        var qr = new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(rgb, poster.width, poster.height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24));
        Assert.Contains("sceneid=keting01&uid=", qr.Text);
    }
}
