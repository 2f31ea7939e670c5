using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J15, J16: tiles made of a photo, mirror tiles and cut tiles, from the design screen of an open room.</summary>
[Collection("App")]
public class DiyTileTests
{
    const string UI = "Canvas(Clone)/UIWindow/";
    const string Products = UI + "ProductPanel/Product/ScrollView/Viewport/ProductList/";
    const string DIY = UI + "DIYWindows/";
    const string Trans = "TransFormCanvas(Clone)/Box/";
    const string Mask = Trans + "OriginalImage/TransImageMask/";
    static readonly Color32 Red = new Color32(220, 30, 30, 255), Blue = new Color32(30, 40, 210, 255);
    readonly AppFixture app;

    public DiyTileTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
    }

    /// <summary>A 200x100 photo file, red where red(x, y), else blue.</summary>
    static string Photo(string name, Func<int, int, bool> red)
    {
        var tex = new Texture2D(200, 100);
        for (int y = 0; y < 100; y++)
            for (int x = 0; x < 200; x++) tex.SetPixel(x, y, red(x, y) ? Red : Blue);
        string path = Path.Combine(AppFixture.DataFolder, "..", name + ".png");
        File.WriteAllBytes(path, tex.EncodeToPNG());
        return Path.GetFullPath(path);
    }

    /// <summary>Share of the pixels near the colour (JPG keeps colours only roughly).</summary>
    static double Share(Texture2D tex, Color32 c) =>
        tex.GetPixels32().Count(p => Math.Abs(p.r - c.r) < 40 && Math.Abs(p.g - c.g) < 40 && Math.Abs(p.b - c.b) < 40) / (double)(tex.width * tex.height);

    /// <summary>Drags a corner handle by (dx, dy) units of the 1024-wide UI (DragPoint scales the pointer by 1024/Screen.width).</summary>
    void DragBy(string path, Vector2 units)
    {
        var go = app.Get(path);
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = go.transform.position, delta = units * (Screen.width / 1024f) };
        ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
        Engine.Step();
    }

    void ChoosePhoto(string button, string path)
    {
        app.Click(button);
        app.PickFile(path);
    }

    static Texture2D Load(string file)
    {
        var t = new Texture2D(2, 2);
        Assert.True(t.LoadImage(File.ReadAllBytes(file)));
        return t;
    }

    /// <summary>The user's products_content.xml entry of a product made here, and its big picture.</summary>
    static Texture2D SavedTile(string cid)
    {
        string dir = GlobalClass.GetUserProduct_Path();
        var doc = new XmlDocument();
        doc.Load(dir + "/products_content.xml");
        var node = (XmlElement)doc.SelectSingleNode("note/xml[@cid='" + cid + "']");
        Assert.NotNull(node);
        Assert.Equal("自定义产品", node.GetAttribute("ptitle"));
        Assert.True(File.Exists(Path.Combine(dir, node.GetAttribute("src"))));
        return Load(Path.Combine(dir, node.GetAttribute("puthumb")));
    }

    [Fact]
    public void J15_PhotoToTile_PerspectiveCropAndSize_SavedOnServerAndLocally()
    {
        app.OpenRoom("j15photo", "diy123", "13800001501");
        ChoosePhoto(UI + "Left/ScrollView/Viewport/ButtonList/PhotoBtn", Photo("j15", (x, y) => x < 100));
        app.Until(() => app.Find(Trans + "Save") != null, 5f, "the perspective window");
        app.Run(0.1f);

        // the photo's right half (blue) is the tile: drag both left corners to the middle (the photo shows 600 units wide)
        DragBy(Mask + "LeftTop", new Vector2(300, 0));
        DragBy(Mask + "LeftBottom", new Vector2(300, 0));
        app.Type(Trans + "Size/TransWidth", "120");
        app.Type(Trans + "Size/TransHeight", "80");
        app.Click(Trans + "Transform");
        var tile = (Texture2D)app.Get(Trans + "OriginalImage").GetComponent<RawImage>().texture;
        Assert.Equal((120, 80), (tile.width, tile.height));
        Assert.True(Share(tile, Blue) > 0.95, "the warped tile is the blue half: " + Share(tile, Blue));

        app.Click(Trans + "Save");
        Assert.Equal("是否需要上传到‘自定义产品’栏目中？", app.AnswerMessage(true));
        app.Until(() => TextureController.UserTexture.SelectTexture == tile && tile.name.StartsWith("d"), 20f, "the upload");
        string cid = tile.name;
        Assert.Equal(cid, TextureController.UserTexture.SelectTextureName);
        Assert.True(GlobalClass.Products.ContainsKey(cid));

        Texture2D saved = SavedTile(cid);
        Assert.Equal((120, 80), (saved.width, saved.height));
        Assert.True(Share(saved, Blue) > 0.9);
        string list = AppFixture.Post("userproducts", ("username", "j15photo"));
        Assert.Contains("cid=\"" + cid + "\"", list);
        Assert.Contains("size=\"120X80mm\"", list);
    }

    [Fact]
    public void PhotoTile_AMissingFileIsTold_AndADeclinedUploadPavesWithoutSaving()
    {
        app.OpenRoom("j15local", "diy123", "13800001502");
        ChoosePhoto(UI + "Left/ScrollView/Viewport/ButtonList/PhotoBtn", Path.Combine(AppFixture.DataFolder, "no-such-photo.png"));
        Assert.Equal("图片文件不存在", app.AnswerMessage());
        Assert.Null(app.Find("TransFormCanvas(Clone)"));

        ChoosePhoto(UI + "Left/ScrollView/Viewport/ButtonList/PhotoBtn", Photo("j15local", (x, y) => x < 100));
        app.Until(() => app.Find(Trans + "Save") != null, 5f, "the perspective window");
        app.Run(0.1f);
        var corner = app.Get(Mask + "LeftTop").GetComponent<RectTransform>();
        Vector2 start = corner.anchoredPosition;
        DragBy(Mask + "LeftTop", new Vector2(600, 0));                    // onto the right corner: the quad would fold, the corner stays
        Assert.Equal(start, corner.anchoredPosition);
        app.Click(Trans + "Transform");
        app.Click(Trans + "Save");
        app.AnswerMessage(false);
        Assert.StartsWith("Default", TextureController.UserTexture.SelectTextureName);
        Assert.Equal((200, 100), (TextureController.UserTexture.SelectTexture.width, TextureController.UserTexture.SelectTexture.height));
        Assert.Equal("图片加载成功，现在可以直接铺贴", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        Assert.DoesNotContain("<xml", AppFixture.Post("userproducts", ("username", "j15local")));
    }

    [Fact]
    public void J16_MirrorTileSaved_CutTileCropsAndZooms()
    {
        app.OpenRoom("j16diy", "diy123", "13800001601");
        app.Click(UI + "Bottom/BottomList/DIYProcess");
        app.Until(() => app.Find(DIY + "Alignment/Save") != null, 5f, "the DIY window");
        app.Click(DIY + "Alignment/Save");
        Assert.Equal("请选择类型", app.Text("NoticeBoxCanvas/ContentBox/Message"));

        ChoosePhoto(DIY + "Alignment/Photo", Photo("j16", (x, y) => y >= 75));
        app.Until(() => app.Find(Trans + "Save") != null, 5f, "the perspective window");
        app.Click(Trans + "Save");
        app.Until(() => app.Find(DIY + "Alignment/ProductImage") != null, 5f, "the photo in the mirror tab");
        int w = 200, h = 100;
        app.Click(DIY + "Alignment/TypePanel/Horizontal");
        Assert.Equal(2, app.Get(DIY + "Alignment/Area").transform.childCount);
        Assert.Equal((w.ToString(), (2 * h).ToString()), (app.Input(DIY + "Alignment/WidthInputField"), app.Input(DIY + "Alignment/HeightInputField")));
        app.Type(DIY + "Alignment/HeightInputField", h.ToString());          // use half of the tile's height, mirrored
        Assert.Equal(0.5f, app.Get(DIY + "Alignment/VerticalSlider").GetComponent<Slider>().value, 3);
        app.Click(DIY + "Alignment/Save");
        app.Until(() => TextureController.UserTexture.SelectTextureName?.StartsWith("d") == true, 20f, "the mirror tile's upload");
        Texture2D mirror = SavedTile(TextureController.UserTexture.SelectTextureName);
        Assert.Equal((w, h), (mirror.width, mirror.height));
        Assert.Contains("size=\"" + w + "X" + h + "mm\"", AppFixture.Post("userproducts", ("username", "j16diy")));

        app.Run(0.5f);                                                       // the window slides away
        app.Click(UI + "Bottom/BottomList/DIYProcess");
        app.Click(DIY + "TabList/Cut");
        app.Click(Products + "102");
        app.Until(() => TextureController.UserTexture.SelectTextureName == "102" && app.Input(DIY + "Cut/Width") is not ("" or "0"), 5f, "the product in the cut tab");
        Texture2D product = TextureController.UserTexture.SelectTexture;
        w = product.width; h = product.height;
        Assert.Equal(w.ToString(), app.Input(DIY + "Cut/Width"));
        app.Click(DIY + "Cut/Enlarge");                                       // two tiles a side: the picture doubles
        Assert.Equal((2 * w).ToString(), app.Input(DIY + "Cut/Width"));
        app.Type(DIY + "Cut/Width", w.ToString());
        app.Click(DIY + "Cut/Height/HeightMinus");
        app.Click(DIY + "Cut/Save");
        Texture2D cut = TextureController.UserTexture.SelectTexture;
        Assert.Equal((w, 2 * h - 100), (cut.width, cut.height));
        Texture2D twice = product.ZoomTextureByTexture(2 * w, 2 * h);
        Assert.Equal(twice.GetPixels(w / 2, 50, w, 2 * h - 100), cut.GetPixels());
    }
}
