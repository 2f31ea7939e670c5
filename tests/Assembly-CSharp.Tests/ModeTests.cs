using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J21-J23: medallions, waist lines and paving templates, from the design screen of an open room.</summary>
[Collection("App")]
public class ModeTests
{
    const string UI = "Canvas(Clone)/UIWindow/";
    const string Products = UI + "ProductPanel/Product/ScrollView/Viewport/ProductList/";
    const string Bottom = UI + "Bottom/BottomList/";
    const string Middle = UI + "Bottom/BottomMiddle/";
    readonly AppFixture app;

    public ModeTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    [Fact]
    public void J21_Medallion_FromTemplate_ProductInSlots_PlacedOnTheFloor()
    {
        app.OpenRoom("j21pinhua", "mode123", "13800002101");
        app.PickProduct("102");
        const string W = UI + "PinhuaWindows/";
        const string D = W + "DefaultPanel/";
        app.Click(Bottom + "Pinhua");
        app.Click(Middle + "PinhuaPanel/PinhuaButtonPanel/Creat");
        app.Until(() => app.Find(Middle + "PinhuaPanel/PinhuaCreatPanel/PinhuaUIList/ph01") != null, 5f, "the medallion templates");
        app.Click(Middle + "PinhuaPanel/PinhuaCreatPanel/PinhuaUIList/ph01");
        app.Until(() => PinhuaController.UserController.UIPinhua != null, 5f, "the template model");
        Assert.Equal("1200", app.Input(D + "WidthInput"));

        app.Click(D + "ChangeTexture");                                   // the corner slot is on first
        app.Click(D + "TextureList/Huapian");
        app.Click(D + "ChangeTexture");
        Assert.Equal(32, ((Texture2D)app.Get(D + "TextureList/Huapian/ProductImage").GetComponent<RawImage>().texture).width);
        app.Type(D + "WidthInput", "1500");
        app.Click(D + "BodaxianWidth/0.2");
        app.Click(W + "Apply");
        app.Run(0.5f);
        Assert.True(PinhuaController.UserController.CreatPinhua);

        app.Press(new Vector2(500, 150));                                     // on the floor
        app.Until(() => PinhuaController.UserController.PinhuaList.Count == 1, 5f, "the placed medallion");
        GameObject placed = PinhuaController.UserController.PinhuaMode;
        Assert.StartsWith("ph01*", placed.name);
        var layout = placed.GetComponent<PinhuaChildPosition>();
        Assert.Equal(new Vector3(1.5f, 0.01f, 1.2f), placed.transform.Find("centen").localScale);
        Assert.Equal(0.2f, placed.transform.Find("leftup").localScale.x, 3);
        Assert.Equal(-(0.2f + 1.5f) / 2, placed.transform.Find("leftup").localPosition.x, 3);
        Assert.Equal("102", layout.Huapian.name);
        Assert.Same(layout.Huapian, placed.transform.Find("centen").GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Equal(1000f / 32 * 0.5f, placed.transform.Find("centen").GetComponent<MeshRenderer>().material.mainTextureScale.x, 3);
        Assert.Contains("BodaxianDefault", layout.Bodaxian.name);
        Assert.Equal(-1.5f + 0.001f, placed.transform.position.y, 3);
        Assert.Equal(120, PinhuaController.UserController.PinhuaList[0].Image.width);
    }

    [Fact]
    public void J22_WaistLine_DrawnPointByPoint_SavedWithTheProduct()
    {
        app.OpenRoom("j22line", "mode123", "13800002201");
        const string B = "Canvas(Clone)/BodaxianUI/";
        app.Click(UI + "Left/ScrollView/Viewport/ButtonList/BodaxianBtn");   // no product picked yet
        Assert.Equal("请先选择一款产品", app.AnswerMessage());
        app.PickProduct("102");
        app.Click(UI + "Left/ScrollView/Viewport/ButtonList/BodaxianBtn");
        app.Run(0.5f);
        Assert.Null(app.Find("Canvas(Clone)/UIWindow"));
        app.Click(B + "Windows/Creat");
        app.Click(B + "EditWindows/Save");
        Assert.Equal("请先编辑波导线", app.AnswerMessage());

        app.Click(B + "EditWindows/EditButtonList/Brush");
        foreach (var point in new[] { new Vector2(500, 150), new Vector2(1100, 150), new Vector2(1100, 250) }) app.Press(point);
        Assert.Equal(3, DrawWaveLineController.Init.Points.Count);
        Assert.Equal(2, DrawWaveLineController.Init.Lines.Count);
        app.Click(B + "EditWindows/Save");
        Assert.Equal("波导线1", app.Input(B + "SaveWindows/NameInputField"));
        Assert.Equal("64", app.Input(B + "SaveWindows/WidthInputField"));   // the product picture's height
        app.Type(B + "SaveWindows/WidthInputField", "150");
        app.Click(B + "SaveWindows/Save");

        BodaxianData line = Assert.Single(BodaxianController.Init.BodaxianList);
        Assert.Equal(150f, line.Height);
        Assert.False(line.IsClose);
        GameObject go = app.Get("Canvas3D/波导线1");
        Assert.Equal("bodaxian", go.tag);
        Assert.Equal(8, go.GetComponent<MeshFilter>().mesh.vertices.Length);   // two strips of four corners, joined into one mesh
        Material mat = go.GetComponent<MeshRenderer>().material;
        Assert.Equal("102", mat.mainTexture.name);
        Assert.Equal(1000f / 64, mat.mainTextureScale.x, 3);
        string xml = line.GetXMLString(0);
        Assert.Contains("bodaxianname='波导线1' height='150'", xml);
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Match(xml, "points='([^']*)'").Groups[1].Value.Split('*').Length);
        Assert.NotNull(app.Find("Canvas(Clone)/UIWindow"));                    // back to the design screen
        Assert.Equal(1, app.Get("Canvas3D").transform.childCount);             // the drawing's points and lines are gone
    }

    const string Library = "DIYModeViewCanvas(Clone)/Windows/DIYMode/";

    string[] Shown(string list) => Enumerable.Range(0, app.Get(list).transform.childCount).Select(i => app.Get(list).transform.GetChild(i).gameObject)
        .Where(g => g.activeSelf).Select(g => g.name).OrderBy(n => n).ToArray();

    [Fact]
    public void J23_RegularTemplate_PavesTheFloor_AndTheLibraryChoosesTheTemplatesShown()
    {
        app.OpenRoom("j23mode", "mode123", "13800002301");
        string list = Middle + "ConventionPanel/ConventionList";
        app.Click(Bottom + "Convention");
        app.Until(() => app.Get(list).transform.childCount == 3, 5f, "the regular templates");
        app.Click(list + "/cg02");
        app.Until(() => ConventionController.UserConvention.CvMode != null && ConventionController.UserConvention.CvMode.name == "cg02", 5f, "template cg02");
        Assert.Equal("这个模板的砖缝是固定的，所以只能调整砖缝颜色", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.Equal(2f, ConventionController.UserConvention.WidthScale);
        app.PickProduct("102");
        Material tile = ConventionController.UserConvention.CvMode.transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[0];
        Assert.Equal("102", tile.mainTexture.name);                                  // the template's tiles carry the product

        app.Drag(Products + "102", default, new Vector2(960, 100));
        Material floor = GameObject.Find("keting01/Floor").GetComponent<MeshRenderer>().material;
        Assert.StartsWith("常规铺贴@cg02@102@", floor.mainTexture.name);
        Assert.Equal(1000f / (64 * 2), floor.mainTextureScale.x, 3);
        Assert.Equal(1000f / 64, floor.mainTextureScale.y, 3);

        app.Click(Middle + "ConventionPanel/DIYMode");                                // the user's template library
        app.Until(() => app.Find(Library + "Square") != null, 5f, "the library");
        app.Click(Library + "Types/Convention");
        app.Until(() => Shown(Library + "Square/List").Length == 3, 5f, "the regular templates to add");
        app.Click(Library + "Square/List/cg02/AddBtn");
        app.Click(Library + "Square/List/cg05/AddBtn");
        Assert.Equal(new[] { "cg01" }, Shown(Library + "Square/List"));
        app.Click(Library + "Sets/IsSelect");
        app.Until(() => Shown(Library + "Square/List").Length == 2, 5f, "the chosen templates");
        app.Click(Library + "Square/List/cg05/DeleteBtn");
        Assert.Equal("每个类型最少需要2个以上才可以删除", app.AnswerMessage());
        Assert.Equal(2, UserDataHelper.GetModeSumByType(GlobalClass.ConventionMode));
        app.Click("DIYModeViewCanvas(Clone)/Windows/Close");
        app.Until(() => app.Find("DIYModeViewCanvas(Clone)") == null && app.Get(list).transform.childCount == 2, 5f, "the list of chosen templates");
        Assert.Equal(new[] { "cg02", "cg05" }, Shown(list));
    }

    [Fact]
    public void IrregularTemplate_FillsTheEmptySlots_AndPavesWithItsPicture()
    {
        app.OpenRoom("j23irr", "mode123", "13800002302");
        const string W = UI + "IrregularWindows/";
        app.Run(1f);                                                           // the room has made its template lists
        app.Click(Bottom + "Irregular");
        app.Until(() => app.Find(Middle + "IrregularPanel/IrregularList/bg01") != null, 5f, "the irregular templates");
        app.Run(3f);
        Assert.Null(app.Message);                                              // opening the tab loads no template
        app.Click(Middle + "IrregularPanel/IrregularList/bg01");
        app.Until(() => IrregularController.UserIrregular.UIMode != null, 5f, "template bg01");
        Assert.Equal("第一块产品尺寸(mm)：60x30", app.Text(W + "FristSizeText"));
        Assert.Equal(3, app.Get(W + "ButtonList").transform.childCount);
        app.PickProduct("102");
        app.Click(W + "SetTexture");                                       // the first slot; its size sets the template's
        Assert.Equal(128, IrregularController.UserIrregular.Width);
        app.Click(W + "Apply");
        app.Run(0.5f);
        Assert.Equal("不规则铺贴@bg01@102$102$102@False", IrregularController.UserIrregular.IrregularTexture.name);

        app.Press(new Vector2(960, 100));                                      // irregular paving goes on the surface pressed
        Material floor = GameObject.Find("keting01/Floor").GetComponent<MeshRenderer>().material;
        Assert.Same(IrregularController.UserIrregular.IrregularTexture, floor.mainTexture);
        Assert.Equal(new Vector2(1000f / 128, 1000f / 64), floor.mainTextureScale);
    }

    [Fact]
    public void CombinationPicker_TakesAtMostTheTemplatesSlots_AndSaveKeepsThePicture()
    {
        app.OpenRoom("j23comb", "mode123", "13800002303");
        const string W = UI + "CombinationWindows/";
        const string Pick = "ProductViewerCanvas(Clone)/Windows/PList/List/";
        app.Click(Bottom + "Combination");
        app.Until(() => app.Find(Middle + "CombinationPanel/CombinationUIList/hp01") != null, 5f, "the combination templates");
        app.Click(Middle + "CombinationPanel/CombinationUIList/hp01");
        app.Until(() => app.Get(W + "ButtonList").transform.childCount == 2, 5f, "the template's two slots");
        app.Click(W + "SelectProduct");
        app.Until(() => app.Find(Pick + "1011") != null, 5f, "the product picker");
        app.Click(Pick + "101");
        app.Click(Pick + "102");
        app.Click(Pick + "1011");
        Assert.Equal("最多可选择2款产品", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.False(app.Get(Pick + "1011").GetComponent<Toggle>().isOn);
        app.Click("ProductViewerCanvas(Clone)/Windows/Add");
        string[] Slots() => new[] { "0", "1" }.Select(i => app.Get(W + "ButtonList/" + i + "/ProductImage").GetComponent<RawImage>().texture.name).ToArray();
        app.Until(() => Slots().OrderBy(n => n).SequenceEqual(new[] { "101", "102" }), 5f, "the products in the slots");
        string picked = string.Join("$", Slots());                        // the picker hands the ids back unordered

        app.Type(W + "SizeAndType/Width/WidthInputField", "");
        app.Click(W + "Save");
        Assert.Equal("请输入宽度", app.AnswerMessage());
        app.Type(W + "SizeAndType/Width/WidthInputField", "800");
        app.Click(W + "Save");
        app.Until(() => TextureController.UserTexture.SelectTextureName == "组合铺贴@hp01@" + picked + "@public", 5f, "the combination as the paving picture");
        Assert.Equal(800, TextureController.UserTexture.SelectTexture.width);
        var saved = new Texture2D(1, 1);
        Assert.True(saved.LoadImage(File.ReadAllBytes(GlobalClass.GetZDYHP_Path() + "/hp01@" + picked + "@public.jpg")));
        Assert.Equal(new Vector2(800, 600), new Vector2(saved.width, saved.height));
    }

    [Fact]
    public void WaistLine_NameTaken_ShowsTheMessage_AndKeepsTheDrawing()
    {
        app.OpenRoom("j22name", "mode123", "13800002202");
        const string B = "Canvas(Clone)/BodaxianUI/";
        app.PickProduct("102");
        for (int n = 0; n < 2; n++)
        {
            app.Click(UI + "Left/ScrollView/Viewport/ButtonList/BodaxianBtn");
            app.Run(0.5f);
            app.Click(B + "Windows/Creat");
            app.Click(B + "EditWindows/EditButtonList/Brush");
            app.Press(new Vector2(500, 150 + 50 * n));
            app.Press(new Vector2(1100, 150 + 50 * n));
            app.Click(B + "EditWindows/Save");
            app.Type(B + "SaveWindows/NameInputField", "门口");
            app.Click(B + "SaveWindows/Save");
        }
        Assert.Equal("名称已存在", app.AnswerMessage());
        Assert.Equal(2, DrawWaveLineController.Init.Points.Count);          // the second drawing is still there
        app.Type(B + "SaveWindows/NameInputField", "门口2");
        app.Click(B + "SaveWindows/Save");
        Assert.Equal(new[] { "门口", "门口2" }, BodaxianController.Init.BodaxianList.Select(l => l.Name).ToArray());

        app.Click(UI + "Left/ScrollView/Viewport/ButtonList/BodaxianBtn");  // the list: delete the first
        app.Run(0.5f);
        app.Click(B + "Windows/List");
        app.Click(B + "BodaxianListWindows/BodaxianUIList/门口/Delete");
        Assert.Equal("门口2", Assert.Single(BodaxianController.Init.BodaxianList).Name);
        app.Run(0.1f);
        Assert.Null(app.Find("Canvas3D/门口"));
    }
}
