using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J19, J20, J25: paving the open room's surfaces, areas, sharing the design, through the app's own scenes.</summary>
[Collection("App")]
public class PavingTests
{
    const string UI = "Canvas(Clone)/UIWindow/";
    const string Products = UI + "ProductPanel/Product/ScrollView/Viewport/ProductList/";
    // screen points on the room's placeholder surfaces (camera at eye height looking at the wall)
    static readonly Vector2 FloorPoint = new Vector2(960, 100), WallPoint = new Vector2(960, 540);
    readonly AppFixture app;

    public PavingTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
        MouseInput.IsMove = false;      // process-wide drag state another test's pointer may have left
    }

    static Material Surface(string name) => GameObject.Find("keting01/" + name).GetComponent<MeshRenderer>().material;

    bool Interactable(string path) => app.Get(path).GetComponent<Selectable>().interactable;

    [Fact]
    public void J19_DragProductOnSurfaces_RotateOffsetGrout_UndoRedo_ReflectionAndShadow()
    {
        app.OpenRoom("j19pave", "pave123", "13800001901");
        Assert.False(Interactable(UI + "Top/ChexiaoBtn"));

        app.PickProduct("102");
        int w = TextureController.UserTexture.SelectTexture.width;
        app.Drag(Products + "102", default, FloorPoint);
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
        app.Drag(Products + "102", default, WallPoint);
        Material wall = Surface("Wall");
        Assert.Equal("常规铺贴@cg01@102", wall.mainTexture.name);
        Assert.Equal(5f, wall.GetFloat("_ZFWidth"));
        Assert.Equal(1f, wall.GetFloat("_ZFType"));
        Assert.Equal(0f, wall.GetFloat("_TypeDirection"));
        Assert.Equal(Color.black, wall.GetColor("_ZFColor"));
        Assert.Equal(3f, floor.GetFloat("_ZFWidth"));      // paved before the change

        app.Click(UI + "Top/RotateButton");
        app.Press(FloorPoint);
        Assert.Equal(0.7854f, floor.GetFloat("_Angle"));
        app.Click(UI + "Top/RotateButton");
        app.Click(UI + "Top/MoveButton");
        app.Drag(null, FloorPoint, FloorPoint + new Vector2(200, 0));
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

        const string Faces = UI + "ProductPanel/NFace/ScrollView/Viewport/NFaceList/";
        app.Click(Products + "101");                         // a product with a variant face lists its faces
        app.Until(() => app.Find(Faces + "1011") != null, 5f, "101's faces");
        Assert.NotNull(app.Find(Faces + "101"));
        app.Click(Faces + "1011");
        app.Until(() => TextureController.UserTexture.SelectTextureName == "1011" && TextureController.UserTexture.SelectTexture != null, 5f, "face 1011");
        app.Drag(Faces + "1011", default, FloorPoint);
        Assert.Equal("常规铺贴@cg01@1011", floor.mainTexture.name);
    }

    [Fact]
    public void Undo_AfterANewStep_DropsTheStepsThatCouldBeRedone()
    {
        app.OpenRoom("j19undo", "pave123", "13800001902");
        app.PickProduct("102");
        app.Drag(Products + "102", default, FloorPoint);
        app.Drag(Products + "102", default, WallPoint);
        app.Click(UI + "Top/ChexiaoBtn");
        Assert.True(Interactable(UI + "Top/HuanyuanBtn"));
        app.Drag(Products + "102", default, WallPoint);                  // a new step after an undo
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
        app.Press(point);
    }

    [Fact]
    public void J20_Areas_AddResizeLayerDelete()
    {
        app.OpenRoom("j20area", "pave123", "13800002001");
        app.Click(UI + "Bottom/BottomList/Area");
        Assert.Equal(5, app.Get(UI + "Bottom/BottomMiddle/AreaPanel/AreaList").transform.childCount);
        app.Click(UI + "Bottom/BottomList/Area");

        AddArea("Area03", FloorPoint);
        AddArea("Area05", new Vector2(600, 100));
        app.Run(0.2f);
        Assert.NotNull(app.Find("keting01/Area03*0/R00"));
        Assert.NotNull(app.Find("keting01/Area05*1/Center1"));

        app.Click(UI + "Top/MoveButton");
        app.Press(FloorPoint);                                               // select the first area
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
        app.OpenRoom("j20keep", "pave123", "13800002002");
        Vector2 first = new Vector2(1300, 100), second = new Vector2(700, 100);
        AddArea("Area04", first);
        AddArea("Area04", second);
        app.Run(0.2f);
        app.PickProduct("102");
        app.Drag(Products + "102", default, second);                        // pave the second area
        Assert.Equal("常规铺贴@cg01@102", GameObject.Find("keting01/Area04*1/Center1").GetComponent<MeshRenderer>().material.mainTexture.name);
        string paving = TextureController.UserTexture.GetPavingPropertie("Center1");
        Assert.Contains("102", paving);

        app.Click(UI + "Top/MoveButton");
        app.Press(first);                                                    // select the first area and delete it
        app.Click(UI + "UIPanel/Delete");
        Assert.NotNull(app.Find("keting01/Area04*0/Center0"));
        Assert.Equal(paving, TextureController.UserTexture.GetPavingPropertie("Center0"));
        Assert.Null(TextureController.UserTexture.GetPavingPropertie("Center1"));
    }

    [Fact]
    public void AreaResize_PastTheSmallestSize_KeepsTheOppositeEdge()
    {
        app.OpenRoom("j20edge", "pave123", "13800002003");
        AddArea("Area04", FloorPoint);
        app.Run(0.2f);
        Transform area = app.Get("keting01/Area04*0").transform;
        float left = area.TransformPoint(new Vector3(-0.6f, 0, 0)).x;
        app.Click(UI + "Top/MoveButton");
        Vector2 handle = Camera.main.WorldToScreenPoint(area.Find("Right").position);
        app.Drag(null, handle, handle - new Vector2(500, 0));            // the right edge dragged far past the left one
        var a = area.GetComponent<AreaBase>();
        Assert.Equal(a.MinSize.x, a.Width, 4);
        Assert.Equal(left, area.TransformPoint(new Vector3(-a.Width / 2, 0, 0)).x, 3);
    }

    [Fact]
    public void AreaSelected_AfterOneWithALargerSmallestSize_ShowsItsOwnWidth()
    {
        app.OpenRoom("j20min", "pave123", "13800002004");
        Vector2 small = new Vector2(600, 100);
        AddArea("Area01", FloorPoint);                                       // its smallest width is 400
        AddArea("Area04", small);
        app.Run(0.2f);
        app.Click(UI + "Top/MoveButton");
        app.Press(small);
        app.Type(UI + "UIPanel/WidthInput", "300");
        app.Press(FloorPoint);
        app.Press(small);
        Assert.Equal("300", app.Input(UI + "UIPanel/WidthInput"));
    }

    [Fact]
    public void J25_Share_Screenshot_VRPanoramaUpload_SceneQR()
    {
        app.OpenRoom("j25share", "pave123", "13800002501");
        app.PickProduct("102");
        app.Drag(Products + "102", default, FloorPoint);

        app.Click(UI + "Top/ShareBtn");                                  // a panoramic room: picture or VR
        app.Click("PhoneShareCanvas/Box/ImageShare");
        app.Until(() => app.Find("ShareCanvas/Window/Title") != null, 5f, "the picture share");
        Assert.Equal("keting01", app.Text("ShareCanvas/Window/Title"));
        Assert.True(File.Exists(GlobalClass.GetUser_FilePath() + "/SceneImage.jpg"));
        app.Click("ShareCanvas/Window/Close");

        app.Click(UI + "Top/ShareBtn");
        app.Click("PhoneShareCanvas/Box/VRShare");
        app.Paced(() => app.Find("ShareCanvas/Window/UrlText") != null, "the VR share");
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

    [Fact]
    public void J25_MyVR_ListsTheVRSharesNewestFirst_ClickViewsThePanorama()
    {
        const string List = "MenuController/UIWindow/VR/ScrollView/Viewport/List/";
        app.OpenRoom("j25myvr", "pave123", "13800002502");
        for (int i = 0; i < 2; i++)
        {
            app.Click(UI + "Top/ShareBtn");
            app.Click("PhoneShareCanvas/Box/VRShare");
            app.Paced(() => app.Find("ShareCanvas/Window/UrlText") != null, "the VR share");
            app.Click("ShareCanvas/Window/Close");
        }
        app.Click(UI + "BackBtn");
        app.Until(() => app.Find("MenuController/Top/MenuButton") != null, 10f, "the scene catalogue");
        app.Click("MenuController/Top/MenuButton");
        app.Click("MenuController/Menu/List/VR/VR");

        Transform list = app.Get(List.TrimEnd('/')).transform;
        Assert.Equal(new[] { "1", "0" }, Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name));
        Assert.Matches(@"^编号：keting01\n创建时间：\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", app.Text(List + "1/Title"));
        Assert.NotNull(app.Get(List + "1/VRImage").GetComponent<Image>().sprite);

        app.Click(List + "1");
        Assert.NotNull(app.Get("SkyBox/Front").GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Null(app.Find(List + "1"));
        app.Click("Panoramic/Canvas/Close");
        Assert.Null(app.Find("Panoramic"));
        Assert.NotNull(app.Find(List + "0"));
    }
}
