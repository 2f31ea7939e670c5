using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GlobalClass = WELLELOR.GlobalClass;

/// <summary>J13 find products by scanner, camera QR, voice and image; J14 the local product library and the folder import, through the app's own screens.</summary>
[Collection("App")]
public class SearchAndLibraryTests : IDisposable
{
    readonly AppFixture app;
    readonly string files = Path.Combine(AppFixture.DataFolder, "j13-input");
    const string Cloud = "CloudCanvas(Clone)/";
    const string Lib = "FunctionMenu/Content/EditProduct/";
    const string Create = Lib + "EditProductPanel/CreatProductPanel/";
    const string Products = "Canvas(Clone)/UIWindow/ProductPanel/Product/ScrollView/Viewport/ProductList/";

    public SearchAndLibraryTests(AppFixture fixture)
    {
        app = fixture;
        app.Reset();
        Directory.CreateDirectory(files);
    }

    public void Dispose()
    {
        Microphone.InputFile = null;
        WebCamTexture.InputFile = null;
    }

    void SignInToMain(string user, string tel)
    {
        app.NewAccountToMain(user, "pass123", tel);
        app.Until(() => GlobalClass.Products != null, 10f, "the product data");
    }

    string History => File.ReadAllText(CloudController.XMLPath);

    [Fact]
    public void J13_ScannerGunAndCameraQR_FindProducts_AndKeepTheScanHistory()
    {
        SignInToMain("j13scan", "13800000131");
        app.Click("MainController/MainPanel/Content/Product");
        app.Until(() => app.Find("Product/Top/Cloud") != null, 10f, "the catalogue");
        app.Click("Product/Top/Cloud");

        app.Click(Cloud + "ButtonList/Gun");
        app.Run(0.5f);
        app.Type("SGViewerCanvas/Windows/GunInput", AppFixture.ServerUrl + "/front/?a=product&id=101");
        app.Until(() => app.Find(Cloud + "SVG/Viewport/List/0*101") != null, 5f, "the scanned product");
        Assert.StartsWith("米白抛光砖\n", app.Text(Cloud + "SVG/Viewport/List/0*101/Text"));
        Assert.Contains("cid=\"101\"", History);
        app.Until(() => app.Find("PCCanvas(Clone)") != null, 5f, "the product page");
        Assert.Equal("米白抛光砖", app.Text("PCCanvas(Clone)/Content/ProductText/ProducnName"));

        string qr = Path.Combine(files, "qr102.png");
        File.WriteAllBytes(qr, QRTool.CreatQRTextureForString(AppFixture.ServerUrl + "/front/?a=product&id=102").EncodeToPNG());
        WebCamTexture.InputFile = qr;
        app.Click(Cloud + "ButtonList/Camera");
        app.Until(() => app.Find(Cloud + "SVG/Viewport/List/1*102") != null, 5f, "the product read by the camera");
        app.Until(() => app.Find("QRViewerCanvas") == null, 2f, "the scanner to close");

        app.Click(Cloud + "SVG/Viewport/List/0*101/Delete");
        app.Run(0.2f);
        Assert.Null(app.Find(Cloud + "SVG/Viewport/List/0*101"));
        Assert.DoesNotContain("cid=\"101\"", History);
        Assert.Contains("cid=\"102\"", History);
    }

    [Fact]
    public void QR_FromAPictureWithoutCode_AndScansOfOtherAddresses_AddNothing()
    {
        SignInToMain("j13noqr", "13800000132");
        CloudController.Show((action, id) => { });
        app.Run(0.2f);
        app.Click(Cloud + "ButtonList/Gun");
        app.Run(0.5f);
        app.Type("SGViewerCanvas/Windows/GunInput", AppFixture.ServerUrl + "/front/?a=product&id=999");
        app.Click(Cloud + "ButtonList/Camera");
        string blank = Path.Combine(files, "blank.png");
        File.WriteAllBytes(blank, new Texture2D(64, 64).EncodeToPNG());
        app.Click("QRViewerCanvas/Windows/Album");
        app.PickFile(blank);
        Assert.Equal("没有识别到二维码", app.AnswerMessage());
        Assert.Equal(0, app.Get(Cloud + "SVG/Viewport/List").transform.childCount);
    }

    [Fact]
    public void J13_Voice_FillsTheSceneSearch_WithTheSpeechServicesText()
    {
        SignInToMain("j13voice", "13800000133");
        // half a second of a 440 Hz tone, 16 kHz mono 16-bit
        var samples = new short[8000];
        for (int i = 0; i < samples.Length; i++) samples[i] = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 16000.0));
        string wav = Path.Combine(files, "speech.wav");
        using (var w = new BinaryWriter(File.Create(wav)))
        {
            w.Write("RIFF"u8); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples.Length * 2);
            foreach (short s in samples) w.Write(s);
        }
        var said = new HttpClient().PostAsync(AppFixture.ServerUrl + "/admin/phrase?text=" + Uri.EscapeDataString("现代客厅"), new ByteArrayContent(File.ReadAllBytes(wav))).Result;
        Assert.Equal("1", said.Content.ReadAsStringAsync().Result);
        Microphone.InputFile = wav;

        app.Click("MainController/MainPanel/Content/PeiZhuan");
        app.Until(() => app.Find("PeiZhuan/Top/ASR") != null, 10f, "the scene catalogue");
        app.Click("PeiZhuan/Top/ASR");
        app.Click("ASRCanvas(Clone)/Box/ListenBtn");
        app.Run(1f);
        Assert.Equal("录音中...", app.Text("ASRCanvas(Clone)/Box/ListenBtn/Text"));
        app.Get("ASRCanvas(Clone)").GetComponent<ASRController>().EndRecording();
        app.Until(() => app.Input("PeiZhuan/Top/Search") != "", 10f, "the recognised text");
        Assert.Equal("现代客厅", app.Input("PeiZhuan/Top/Search"));

        // left to stop by itself after 10 s, the recording keeps all that was said
        app.Type("PeiZhuan/Top/Search", "");
        app.Click("ASRCanvas(Clone)/Box/ListenBtn");
        app.Run(10.5f);
        app.Until(() => app.Input("PeiZhuan/Top/Search") != "", 10f, "the recognised text");
        Assert.Equal("现代客厅", app.Input("PeiZhuan/Top/Search"));

        Microphone.InputFile = null;
        app.Click("ASRCanvas(Clone)/Box/ListenBtn");
        app.Run(0.5f);
        app.Get("ASRCanvas(Clone)").GetComponent<ASRController>().EndRecording();
        app.Until(() => app.Find("NoticeBoxCanvas/ContentBox/Message") != null, 10f, "the notice");
        Assert.Equal("很抱歉，我听不到你在说什么", app.Text("NoticeBoxCanvas/ContentBox/Message"));
    }

    [Fact]
    public void J13_Image_FindsTheProductsThatLookLikeThePicture()
    {
        SignInToMain("j13image", "13800000134");
        string picture = Path.Combine(files, "wall.png");
        File.WriteAllBytes(picture, new HttpClient().GetByteArrayAsync(AppFixture.ServerUrl + "/files/312/product/images/p201.png").Result);
        string result = null;
        ImageSearchController.Show(r => result = r);
        app.Run(0.5f);

        app.Click("ImageSearchCanvas(Clone)/Box/Album");
        app.PickFile(Path.Combine(files, "missing.png"));
        Assert.Equal("图片文件不存在", app.AnswerMessage());

        app.Click("ImageSearchCanvas(Clone)/Box/Album");
        app.PickFile(picture);
        app.Until(() => app.Find("TransFormCanvas(Clone)") != null, 5f, "the crop window");
        app.Click("TransFormCanvas(Clone)/Box/Save");
        app.Until(() => result != null, 10f, "the search result");
        Assert.StartsWith("1*201-", result);
        Assert.Null(app.Find("ImageSearchCanvas(Clone)"));
    }

    [Fact]
    public void DesignScreen_ProductPanel_FindsByImage_AndImportsAFolder()
    {
        MouseInput.IsMove = false;                                        // the drag state another test may have left, as PavingTests' start clears it
        app.OpenRoom("j13room", "pave123", "13800000135");                 // keting01's design screen, series 1 listed
        const string Panel = "Canvas(Clone)/UIWindow/ProductPanel/";
        string picture = Path.Combine(files, "room-wall.png");
        File.WriteAllBytes(picture, new HttpClient().GetByteArrayAsync(AppFixture.ServerUrl + "/files/312/product/images/p201.png").Result);
        app.Click(Panel + "ProductButtonPanel/ImageSearch");
        app.Click("ImageSearchCanvas(Clone)/Box/Album");
        app.PickFile(picture);
        app.Until(() => app.Find("TransFormCanvas(Clone)") != null, 5f, "the crop window");
        app.Click("TransFormCanvas(Clone)/Box/Save");
        app.Until(() => app.Find(Panel + "Product/ScrollView/Viewport/ProductList/201") != null, 10f, "the wall tile found");

        string folder = Path.Combine(files, "room-import");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "c.png"), new Texture2D(60, 20).EncodeToPNG());
        app.Click(Panel + "ProductButtonPanel/ReadCard");
        app.Click("ImportCanvas(Clone)/Box/Dir");
        app.PickFile(folder);
        app.Until(() => app.Find("NoticeBoxCanvas") != null, 10f, "the import");
        Assert.EndsWith("(60x20)", GlobalClass.Products["Dir0"].ZHName);

        app.Click(Panel + "Product/XiLie1/XiLie1List/Dir");                // the 文件夹导入 series: pave one, then delete it
        app.PickProduct("Dir0");
        Assert.StartsWith("您确定要删除该产品", app.AnswerMessage(false));      // a click on an imported product also offers to delete it
        app.Drag(Products + "Dir0", default, new Vector2(960, 100));
        Assert.Equal("常规铺贴@cg01@Dir0", GameObject.Find("keting01/Floor").GetComponent<MeshRenderer>().material.mainTexture.name);
        app.Click(Products + "Dir0/DeleteBtn");
        Assert.StartsWith("您确定要删除该产品", app.AnswerMessage());
        Assert.Null(app.Find(Products + "Dir0"));
        Assert.DoesNotContain("cid=\"Dir0\"", File.ReadAllText(GlobalClass.GetUser_DirImportPath() + "/products_content.xml"));
    }

    void OpenLibrary()
    {
        app.Click("MainController/MainPanel/Content/EditProduct");
        app.Until(() => app.Find(Lib + "Menu/SR/Viewport/MenuList/10") != null, 10f, "the product library");
    }

    [Fact]
    public void J14_Library_AddsEditsAndDeletesSeriesAndProducts()
    {
        SignInToMain("j14lib", "13800000141");
        string xml = GlobalClass.GetXml_Path(), pictures = GlobalClass.GetProduct_Path();
        OpenLibrary();
        app.Type(Lib + "EditMenuPanel/MenuNameInputField", "仿古砖");
        app.Get(Lib + "EditMenuPanel/MenuTypeDropdown").GetComponent<Dropdown>().value = 1;
        app.Click(Lib + "EditMenuPanel/Add");
        Assert.Contains("title=\"仿古砖\" parentid=\"6\" prodiy=\"0\" protype=\"beijingqiang\"", File.ReadAllText(xml + "/products_menu.xml"));

        app.Click(Lib + "Menu/SR/Viewport/MenuList/21");
        Assert.Equal("背景墙", app.Text(Lib + "EditProductPanel/TypeText"));
        app.Click(Lib + "EditProductPanel/ProductPanel/AddProduct");
        string picture = Path.Combine(files, "tile.png");
        File.WriteAllBytes(picture, new Texture2D(200, 100).EncodeToPNG());
        app.Click(Create + "OpenImage");
        app.PickFile(picture);
        Assert.Equal("尺寸：200x100", app.Text(Create + "SizeText"));
        // crop: the picture shows 600 units wide (3 per pixel); LeftMiddle dragged 150 units right leaves 150 pixels, then a typed height
        const string Cut = Lib + "CutPanel/OriginalImage/CutMask/";
        app.Click(Create + "OpneCutBtn");
        var handle = app.Get(Cut + "LeftMiddle").transform.position;
        app.Drag(Cut + "LeftMiddle", handle, handle + new Vector3(150 * Screen.width / 1024f, 0));
        Assert.Equal("原图尺寸：200x100\n切割区域：150x100", app.Text(Cut + "ImageSize"));
        app.Type(Cut + "CutHeight", "80");
        Assert.Equal("原图尺寸：200x100\n切割区域：150x80", app.Text(Cut + "ImageSize"));
        app.Click(Lib + "CutPanel/Save");
        Assert.Equal("尺寸：150x80", app.Text(Create + "SizeText"));
        app.Type(Create + "ProductName", "FG-6001");
        app.Type(Create + "Width", "600");
        app.Type(Create + "Height", "300");
        app.Click(Create + "Save");
        const string Item = Lib + "EditProductPanel/ProductPanel/ProductGridView/SR/Viewport/ProductList/305/MainPanel/";
        Assert.Equal("600X300mm", app.Text(Item + "Size"));
        var row = Row(xml, "305");
        Assert.Equal("FG-6001", row.GetAttribute("title"));
        Assert.Equal("仿古砖", row.GetAttribute("ptitle"));
        Assert.True(File.Exists(pictures + "/" + row.GetAttribute("puthumb")) && File.Exists(pictures + "/" + row.GetAttribute("src")));
        var big = new Texture2D(2, 2);
        Assert.True(big.LoadImage(File.ReadAllBytes(pictures + "/" + row.GetAttribute("bigthumb"))));
        Assert.Equal((150, 80), (big.width, big.height));

        app.Click("FunctionMenu/Back");                                      // the series and its product in a room (read at sign-in), then back to the library
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");
        app.Click("MainController/UserPanel");
        app.AnswerMessage();
        app.SignInToMain("j14lib", "pass123");
        app.OpenRoomFromMain();
        app.Click("Canvas(Clone)/UIWindow/ProductPanel/Product/XiLie1/XiLie1List/21");
        app.Until(() => app.Find(Products + "305") != null, 5f, "the series' product");
        app.PickProduct("305");
        Assert.Equal("beijingqiang", LoadProduct.LoadProductObject.ProductType);
        app.Click("Canvas(Clone)/UIWindow/BackBtn");
        app.Until(() => app.Find("MenuController/Top/MenuButton") != null, 10f, "the catalogue");
        app.Click("MenuController/Top/MenuButton");
        app.Run(0.5f);
        app.Click("MenuController/Menu/Back");
        app.Until(() => app.ActiveScene == "Main", 5f, "Main");
        OpenLibrary();
        app.Click(Lib + "Menu/SR/Viewport/MenuList/21");

        app.Click(Item + "Edit/Edit");
        Assert.Equal("FG-6001", app.Input(Create + "ProductName"));
        app.Type(Create + "ProductName", "FG-6002");
        app.Click(Create + "Save");
        Assert.Equal("FG-6002", app.Text(Item + "Name"));
        Assert.Equal("FG-6002", Row(xml, "305").GetAttribute("title"));
        Assert.False(File.Exists(pictures + "/" + row.GetAttribute("puthumb")));

        app.Click(Item + "Edit/Delete");
        Assert.Equal("您确定要删除这个产品吗？", app.AnswerMessage());
        Assert.Null(Row(xml, "305"));
        app.Click(Lib + "Menu/EditMenuToggle");
        const string Series = Lib + "EditMenuPanel/MenuGridView/SR/Viewport/List/21/";
        app.Click(Series + "Information/ButtonList/Edit");
        app.Type(Series + "Edit/NameInputField", "仿古砖2");
        app.Click(Series + "Edit/ButtonList/Save");
        Assert.Equal("仿古砖2", app.Text(Series + "Information/Name"));
        Assert.Equal("仿古砖2", app.Text(Lib + "Menu/SR/Viewport/MenuList/21/Text"));
        app.Click(Series + "Information/ButtonList/Delete");
        Assert.Equal("删除之后会清除该系列下边所有产品\n确定要删除吗?", app.AnswerMessage());
        Assert.DoesNotContain("仿古砖", File.ReadAllText(xml + "/products_menu.xml"));
        Assert.Null(app.Find(Lib + "Menu/SR/Viewport/MenuList/21"));
    }

    static XmlElement Row(string xml, string cid)
    {
        var doc = new XmlDocument();
        doc.Load(xml + "/products_content.xml");
        return doc.SelectSingleNode("note/xml[@cid='" + cid + "']") as XmlElement;
    }

    [Fact]
    public void Library_EmptyAndRepeatedNames_ShowTheCodesMessages()
    {
        SignInToMain("j14names", "13800000142");
        OpenLibrary();
        app.Click(Lib + "EditMenuPanel/Add");
        Assert.Equal("请输入分类名称", app.AnswerMessage());
        app.Type(Lib + "EditMenuPanel/MenuNameInputField", "地砖");
        app.Click(Lib + "EditMenuPanel/Add");
        Assert.Equal("分类名称已经存在", app.AnswerMessage());

        app.Click(Lib + "Menu/SR/Viewport/MenuList/1");
        app.Click(Lib + "EditProductPanel/ProductPanel/AddProduct");
        app.Click(Create + "Save");
        Assert.Equal("请输入产品编号", app.AnswerMessage());
        app.Type(Create + "ProductName", "米白抛光砖");
        app.Click(Create + "Save");
        Assert.Equal("请输入产品宽度", app.AnswerMessage());
        app.Type(Create + "Width", "800");
        app.Click(Create + "Save");
        Assert.Equal("请输入产品高度", app.AnswerMessage());
        app.Type(Create + "Height", "800");
        app.Click(Create + "Save");
        Assert.Equal("产品编号已经存在", app.AnswerMessage());
    }

    [Fact]
    public void J14_ImportFolder_AddsItsPicturesAsProducts()
    {
        SignInToMain("j14import", "13800000143");
        string folder = Path.Combine(files, "import");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "a.png"), new Texture2D(80, 40).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(folder, "b.jpg"), new Texture2D(30, 30).EncodeToJPG(90));
        File.WriteAllBytes(Path.Combine(folder, "c.PNG"), new Texture2D(20, 10).EncodeToPNG());
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
        ImportProduct.Show(id => { });
        app.Run(0.2f);

        app.Click("ImportCanvas(Clone)/Box/Dir");
        app.PickFile(Path.Combine(files, "no-such-folder"));
        Assert.Equal("文件夹不存在", app.AnswerMessage());

        app.Click("ImportCanvas(Clone)/Box/Dir");
        app.PickFile(folder);
        app.Until(() => app.Find("NoticeBoxCanvas") != null, 10f, "the import");
        Assert.Equal("保存成功，请手动刷新产品[文件夹导入]栏目", app.Text("NoticeBoxCanvas/ContentBox/Message"));
        var titles = new[] { GlobalClass.Products["Dir0"].ZHName, GlobalClass.Products["Dir1"].ZHName };
        Assert.Contains(titles, t => t.EndsWith("(80x40)"));
        Assert.Contains(titles, t => t.EndsWith("(30x30)"));
        Assert.Contains(GlobalClass.Products.Values, p => p.ZHName.EndsWith("(20x10)"));   // an upper-case extension
        Assert.True(File.Exists(GlobalClass.Products["Dir0"].MinPath) && File.Exists(GlobalClass.Products["Dir0"].PavPath));
        Assert.Contains("cid=\"Dir1\"", File.ReadAllText(GlobalClass.GetUser_DirImportPath() + "/products_content.xml"));
        Assert.Null(app.Find("ImportCanvas(Clone)"));
    }
}
