// Part of the server stand-in for the app's backend: sample content (lists, files, images, scenes), counters, favorites, user products.
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Http;
using static ServerApp;

internal class Content
{
    readonly string dir;
    readonly Store db;
    readonly XmlDocument config = new XmlDocument();
    /// <summary>Generated files (images, placeholder scene bundles) by relative path.</summary>
    readonly Dictionary<string, byte[]> made = new Dictionary<string, byte[]>();

    public Content(string dataDir, Store store)
    {
        dir = dataDir;
        db = store;
        config.Load(Path.Combine(dir, "brands.xml"));
        // images.txt: "path width height r g b" a line; each becomes a striped PNG of that colour
        foreach (var line in System.IO.File.ReadAllLines(Path.Combine(dir, "images.txt")))
        {
            var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 6 && !line.StartsWith("#"))
                made[p[0]] = Png.Stripes(p[0], int.Parse(p[1]), int.Parse(p[2]), byte.Parse(p[3]), byte.Parse(p[4]), byte.Parse(p[5]));
        }
        foreach (XmlElement s in config.SelectNodes("note/brand/scene"))
            made["scene/" + s.GetAttribute("name") + ".unity3d"] = Encoding.ASCII.GetBytes("placeholder scene bundle " + s.GetAttribute("name") + "\n");
        foreach (XmlElement m in config.SelectNodes("note/message"))
            if (store.Row("SELECT id FROM messages WHERE id=$0", m.GetAttribute("id")) == null)
                store.Exec("INSERT INTO messages(id, groupid, title, content, thumb, url, style, time) VALUES($0,$1,$2,$3,$4,$5,$6,$7)", m.GetAttribute("id"),
                    m.GetAttribute("groupid"), m.GetAttribute("title"), m.GetAttribute("content"), m.GetAttribute("thumb"), m.GetAttribute("url"), m.GetAttribute("style"), m.GetAttribute("time"));
    }

    XmlElement Brand(string id) => config.SelectSingleNode("note/brand[@id='" + (id ?? "").Replace("'", "") + "']") as XmlElement;
    public bool HasBrand(string id) => !string.IsNullOrEmpty(id) && Brand(id) != null;
    public string FirstBrand => ((XmlElement)config.SelectSingleNode("note/brand")).GetAttribute("id");
    public string BrandName(string id) => Brand(id)?.GetAttribute("name") ?? "";
    /// <summary>The brand's feature flags for its accounts (0 plans, 1 own pictures, 2 paving modes, 4-5 offline sign-ins, 6 plans read-only).</summary>
    public string Permissions(string id) => Brand(id)?.GetAttribute("permissions") ?? "";

    /// <summary>The brand's downloadable files (relative path, bytes or disk path): its folder, scene/ and help/ on disk, plus generated images.
    /// Scene packages (.unity3d, .hx) are not among them: the app fetches each by its scene's url when the user downloads the scene.</summary>
    SortedDictionary<string, Func<byte[]>> Files(string brand)
    {
        var list = new SortedDictionary<string, Func<byte[]>>(StringComparer.Ordinal);
        foreach (var top in new[] { brand, "scene", "help" })
        {
            string d = Path.Combine(dir, top);
            if (Directory.Exists(d))
                foreach (var f in Directory.GetFiles(d, "*", SearchOption.AllDirectories))
                {
                    string file = f;
                    if (top == "scene" && (f.EndsWith(".hx") || f.EndsWith(".unity3d"))) continue;
                    list[Path.GetRelativePath(dir, f).Replace('\\', '/')] = () => System.IO.File.ReadAllBytes(file);
                }
            foreach (var kv in made)
                if (kv.Key.StartsWith(top + "/") && !kv.Key.EndsWith(".unity3d")) list[kv.Key] = () => kv.Value;
        }
        return list;
    }

    public string ListVersion(string brand)
    {
        var sb = new StringBuilder(brand);
        foreach (var kv in Files(brand)) sb.Append('|').Append(kv.Key).Append(':').Append(Md5(Convert.ToBase64String(kv.Value())));
        foreach (XmlElement s in Brand(brand)?.SelectNodes("scene") ?? (XmlNodeList)new XmlDocument().CreateElement("x").ChildNodes) sb.Append('|').Append(s.OuterXml);
        return Md5(sb.ToString()).Substring(0, 8);
    }

    public string SizeText(string brand)
    {
        long n = Files(brand).Values.Sum(f => (long)f().Length);
        return n < 1024 * 1024 ? (n / 1024.0).ToString("0.0") + "KB" : (n / 1048576.0).ToString("0.0") + "MB";
    }

    public static string UserVersion(Req r, string user) => r.B.Db.Count("userver", user, 0).ToString();

    /// <summary>rlistxml2 / rlistxml: note@version, note/xml(title url version) for each file, note/scene for each scene.</summary>
    IResult List(Req r)
    {
        string brand = r["brandid"];
        if (!HasBrand(brand)) return Text("-1*品牌不存在");
        string user = r["username"];
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note version=\"" + ListVersion(brand) + "\">");
        foreach (var kv in Files(brand))
            sb.Append("<xml title=\"" + Esc(kv.Key) + "\" url=\"" + Esc(r.Base + "/files/" + kv.Key) + "\" version=\"" + Md5(Convert.ToBase64String(kv.Value())).Substring(0, 8) + "\"/>");
        if (user != "" && db.Row("SELECT name FROM accounts WHERE name=$0", user) != null)
        {
            string v = UserVersion(r, user);
            sb.Append("<xml title=\"user/" + Esc(user) + "/products_content.xml\" url=\"" + Esc(r.Base + "/bluecfront/api/userproducts?username=" + Uri.EscapeDataString(user)) + "\" version=\"" + v + "\"/>");
            foreach (var p in db.Rows("SELECT * FROM userproducts WHERE username=$0", user))
                foreach (var k in new[] { "thumb", "minthumb" })
                    sb.Append("<xml title=\"user/" + Esc(user) + "/" + Esc(UserFile(p, k)) + "\" url=\"" + Esc(r.Base + "/u/" + p[k] + "/" + UserFile(p, k)) + "\" version=\"" + v + "\"/>");
        }
        foreach (XmlElement s in Brand(brand).SelectNodes("scene"))
        {
            long use = db.Count("openscene", s.GetAttribute("id"), 0);
            sb.Append("<scene");
            foreach (var a in new[] { "id", "name", "src", "version", "text", "FunctionSpace", "SpaceStyle", "ProductCate", "title", "istour", "area", "layout", "scene_vip" })
                sb.Append(" " + a + "=\"" + Esc(s.GetAttribute(a)) + "\"");
            sb.Append(" usenum=\"" + use + "\" url=\"" + Esc(r.Base + "/files/" + s.GetAttribute("title")) + "\">" + s.InnerXml + "</scene>");
        }
        return Results.Text(sb.Append("</note>").ToString(), "text/xml; charset=utf-8");
    }

    /// <summary>rlistxml (the kiosk): note@version, note/xml(title url version) for each file of the brand's own folder, titled relative to it.</summary>
    IResult KioskList(Req r)
    {
        string brand = r["brandid"];
        if (!HasBrand(brand)) return Text("-1*品牌不存在");
        var files = Files(brand).Where(kv => kv.Key.StartsWith(brand + "/"))
            .Select(kv => (title: kv.Key.Substring(brand.Length + 1), url: r.Base + "/files/" + kv.Key, version: Md5(Convert.ToBase64String(kv.Value())).Substring(0, 8))).ToList();
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note version=\"" + Md5(string.Join("|", files.Select(f => f.title + ":" + f.version))).Substring(0, 8) + "\">");
        foreach (var f in files) sb.Append("<xml title=\"" + Esc(f.title) + "\" url=\"" + Esc(f.url) + "\" version=\"" + f.version + "\"/>");
        return Results.Text(sb.Append("</note>").ToString(), "text/xml; charset=utf-8");
    }

    static string UserFile(Dictionary<string, object> p, string kind) => "d" + p["id"] + (kind == "thumb" ? ".jpg" : "_min.jpg");

    /// <summary>The user's own products as the app keeps them: user/NAME/products_content.xml.</summary>
    IResult UserProducts(Req r)
    {
        string user = r["username"];
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note version=\"" + UserVersion(r, user) + "\">");
        foreach (var p in db.Rows("SELECT * FROM userproducts WHERE username=$0", user))
            sb.Append("<xml src=\"" + UserFile(p, "minthumb") + "\" puthumb=\"" + UserFile(p, "thumb") + "\" parentid=\"user\" cid=\"d" + p["id"] + "\" title=\"" + Esc(p["title"]) + "\" ptitle=\"自定义产品\" size=\"" + Esc(p["size"]) + "\"/>");
        return Results.Text(sb.Append("</note>").ToString(), "text/xml; charset=utf-8");
    }

    /// <summary>A content file; in XML lists "{server}" stands for this server's address (e.g. a showroom's picture host).</summary>
    public IResult File(string rel, string server = null)
    {
        if (rel.Contains("..")) return Results.NotFound();
        byte[] data = made.TryGetValue(rel, out var m) ? m : System.IO.File.Exists(Path.Combine(dir, rel)) ? System.IO.File.ReadAllBytes(Path.Combine(dir, rel)) : null;
        if (data == null) return Results.NotFound("no such file: " + rel);
        if (server != null && rel.EndsWith(".xml")) data = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(data).Replace("{server}", server));
        return Results.Bytes(data, Type(rel));
    }

    static string Type(string name) => Path.GetExtension(name).ToLower() switch
    {
        ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".xml" => "text/xml; charset=utf-8", ".txt" => "text/plain; charset=utf-8",
        ".zip" => "application/zip", _ => "application/octet-stream"
    };

    public IResult Stored(long id)
    {
        var f = db.Row("SELECT * FROM files WHERE id=$0", id);
        return f == null ? Results.NotFound() : Results.Bytes((byte[])f["data"], Type(Convert.ToString(f["name"])));
    }

    /// <summary>The update version XML for an app (pzb, wellelor), brand and platform, from brands.xml.</summary>
    public IResult Version(Req r, string app, string brand, string platform)
    {
        var u = config.SelectSingleNode("note/update[@app='" + app + "' and @brand='" + brand.Replace("'", "") + "' and @platform='" + platform.Replace("'", "") + "']") as XmlElement;
        if (u == null) return Results.NotFound("no version for " + app + "/" + brand + "/" + platform);
        string link = r.Base + "/" + app + "/install/" + brand + "/" + platform + "/setup-" + u.GetAttribute("version") + ".bin";
        return Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><xml version=\"" + Esc(u.GetAttribute("version")) + "\" link=\"" + Esc(link) +
            "\" content=\"" + Esc(u.GetAttribute("content")) + "\" force=\"" + Esc(u.GetAttribute("force")) + "\"/></note>", "text/xml; charset=utf-8");
    }

    /// <summary>Publishes an app version for an app, brand and platform: the version XML names it from then on.</summary>
    public void Release(string app, string brand, string platform, string version)
    {
        lock (config)
        {
            if (config.SelectSingleNode("note/update[@app='" + app + "' and @brand='" + brand + "' and @platform='" + platform + "']") is not XmlElement u)
            {
                u = config.CreateElement("update");
                u.SetAttribute("app", app); u.SetAttribute("brand", brand); u.SetAttribute("platform", platform); u.SetAttribute("force", "0");
                config.DocumentElement.AppendChild(u);
            }
            u.SetAttribute("version", version);
            u.SetAttribute("content", "新版本 " + version);
        }
    }

    /// <summary>The installer the version XML names: a small placeholder naming what it stands for.</summary>
    public IResult Installer(string app, string brand, string platform, string file)
    {
        if (config.SelectSingleNode("note/update[@app='" + app + "' and @brand='" + brand.Replace("'", "") + "' and @platform='" + platform.Replace("'", "") + "']") is not XmlElement u
            || file != "setup-" + u.GetAttribute("version") + ".bin")
            return Results.NotFound();
        return Results.Bytes(Encoding.UTF8.GetBytes("placeholder installer " + app + " " + brand + " " + platform + " " + u.GetAttribute("version") + "\n"), "application/octet-stream", file);
    }

    /// <summary>/front/?a=product&id=..: the page a product's QR code opens; /front/?a=applycode: how to get an invite code.</summary>
    public IResult FrontPage(Req r)
    {
        if (r["a"] == "product")
        {
            foreach (var kv in made.Keys.Concat(Directory.GetFiles(dir, "products_content.xml", SearchOption.AllDirectories)).Where(k => k.EndsWith("products_content.xml")))
            {
                var d = new XmlDocument(); d.Load(kv);
                if (d.SelectSingleNode("note/xml[@cid='" + r["id"].Replace("'", "") + "']") is XmlElement p)
                    return Html("<h1>" + Esc(p.GetAttribute("title")) + "</h1><p>" + Esc(p.GetAttribute("size")) + "</p>");
            }
            return Html("产品不存在");
        }
        return Html("请联系品牌商获取邀请码");
    }

    public static void Register(Dictionary<string, Func<Req, IResult>> a)
    {
        a["rlistxml2"] = r => r.B.Data.List(r);
        a["rlistxml"] = r => r.B.Data.KioskList(r);
        a["userproducts"] = r => r.B.Data.UserProducts(r);
        a["sceneuse"] = r => Xml("x", r.B.Db.Rows("SELECT key AS id, num AS usenum FROM counters WHERE kind='openscene'"));
        a["openscenenum"] = r =>
        {
            if (!r.B.Data.HasScene(r["sceneid"])) return Text("-1*场景不存在");
            r.B.Db.Count("openscene", r["sceneid"], 1);
            return Text("1*" + r.B.Db.Exec("INSERT INTO shares(username, kind, scene) VALUES($0, 'open', $1)", r["username"], r["sceneid"]));
        };
        a["productclick"] = r => Text("1*" + r.B.Db.Count("productclick", r["productid"], 1));
        a["statisticNum"] = r => Text("1*" + r.B.Db.Count("statistic:" + r["type"], r["id"], 1));
        a["showsceneimage"] = r =>
        {
            string src = r.B.Data.SceneAttr(r["sceneid"], "src");
            return src != null && r.B.Data.made.TryGetValue(src, out var img) ? Results.Bytes(img, "image/png") : Text("null");
        };
        a["Get_Userfavorite"] = r => Xml("x", r.B.Db.Rows("SELECT id, proid FROM favorites WHERE username=$0 AND brand=$1", r["username"], r["brandid"]));
        a["Add_Userfavorite"] = r =>
        {
            if (r["proid"] == "" || r["username"] == "") return Text("-1*参数错误");
            if (r.B.Db.Row("SELECT id FROM favorites WHERE username=$0 AND brand=$1 AND proid=$2", r["username"], r["brandid"], r["proid"]) != null) return Text("-1*已经收藏过了");
            r.B.Db.Exec("INSERT INTO favorites(username, brand, proid) VALUES($0,$1,$2)", r["username"], r["brandid"], r["proid"]);
            return Text("1");
        };
        a["Del_Userfavorite"] = r =>
        {
            if (r.B.Db.Row("SELECT id FROM favorites WHERE id=$0", r["id"]) == null) return Text("-1");
            r.B.Db.Exec("DELETE FROM favorites WHERE id=$0", r["id"]);
            return Text("1");
        };
        a["PubSeaImg"] = r => r.B.Data.SearchImage(r);
        a["saveuserproduct"] = SaveUserProduct;
        a["delproduct"] = DelProduct;
    }

    bool HasScene(string id) => SceneAttr(id, "id") != null;
    string SceneAttr(string id, string attr) => (config.SelectSingleNode("note/brand/scene[@id='" + (id ?? "").Replace("'", "") + "']") as XmlElement)?.GetAttribute(attr);

    /// <summary>An XML list: note/NAME with the rows' columns as attributes.</summary>
    public static IResult Xml(string name, IEnumerable<Dictionary<string, object>> rows)
    {
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>");
        foreach (var row in rows)
        {
            sb.Append('<').Append(name);
            foreach (var kv in row) sb.Append(' ').Append(kv.Key).Append("=\"").Append(Esc(kv.Value)).Append('"');
            sb.Append("/>");
        }
        return Results.Text(sb.Append("</note>").ToString(), "text/xml; charset=utf-8");
    }

    /// <summary>PubSeaImg: "1*cid-score$cid-score..." for the products whose picture looks like the posted one (average colours on a 4x4 grid).</summary>
    IResult SearchImage(Req r)
    {
        var h = ImageHash.Of(r.Bin("file"));
        if (h == null) return Text("-1*图片无法识别");
        var hits = new List<(string id, int d)>();
        foreach (var path in Directory.GetFiles(dir, "products_content.xml", SearchOption.AllDirectories))
        {
            var d = new XmlDocument(); d.Load(path);
            string brand = Path.GetRelativePath(dir, path).Replace('\\', '/').Split('/')[0];
            foreach (XmlElement p in d.SelectNodes("note/xml"))
            {
                int best = 255;
                foreach (var a in new[] { "src", "puthumb" })
                    if (made.TryGetValue(brand + "/product/" + p.GetAttribute(a), out var bytes) && ImageHash.Of(bytes) is byte[] ph)
                        best = Math.Min(best, ImageHash.Distance(ph, h));
                if (best <= 16) hits.Add((p.GetAttribute("cid"), best));
            }
        }
        return Text("1*" + string.Join("$", hits.OrderBy(x => x.d).Select(x => x.id + "-" + (255 - x.d))));
    }

    /// <summary>saveuserproduct: keeps the user's picture as a product; "1*cid*title*bigfile*minfile*version".</summary>
    static IResult SaveUserProduct(Req r)
    {
        string user = r["name"];
        if (r.B.Db.Row("SELECT name FROM accounts WHERE name=$0", user) == null) return Text("-1*账号不存在");
        var big = r.Bin("thumb"); var min = r.Bin("minthumb");
        if (big == null || min == null) return Text("-1*没有图片");
        long count = r.B.Db.Rows("SELECT id FROM userproducts WHERE username=$0", user).Count;
        string title = "自定义产品" + (count + 1);
        long id = r.B.Db.Exec("INSERT INTO userproducts(username, title, size, thumb, minthumb) VALUES($0,$1,$2,$3,$4)", user, title, r["size"],
            r.B.Db.SaveFile("big.jpg", big), r.B.Db.SaveFile("min.jpg", min));
        string v = r.B.Db.Count("userver", user, 1).ToString();
        return Text(string.Join("*", "1", "d" + id, title, "d" + id + ".jpg", "d" + id + "_min.jpg", v));
    }

    /// <summary>delproduct: removes one of the user's own products; "1*newVersion".</summary>
    static IResult DelProduct(Req r)
    {
        string id = r["id"].StartsWith("d") ? r["id"].Substring(1) : r["id"];
        var p = r.B.Db.Row("SELECT * FROM userproducts WHERE id=$0 AND username=$1", id, r["name"]);
        if (p == null) return Text("-1*产品不存在");
        r.B.Db.Exec("DELETE FROM userproducts WHERE id=$0", id);
        r.B.Db.Exec("DELETE FROM files WHERE id IN ($0, $1)", p["thumb"], p["minthumb"]);
        return Text("1*" + r.B.Db.Count("userver", r["name"], 1));
    }
}

/// <summary>A 4x4 grid of average colours of a PNG/JPG picture, to tell alike pictures without a recognition service.</summary>
internal static class ImageHash
{
    public static byte[] Of(byte[] data)
    {
        if (data == null || data.Length == 0) return null;
        try
        {
            var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlue);
            var sum = new double[48];
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                    for (int c = 0; c < 3; c++)
                        sum[((y * 4 / img.Height) * 4 + x * 4 / img.Width) * 3 + c] += img.Data[(y * img.Width + x) * 3 + c];
            double n = img.Width * img.Height / 16.0;
            return sum.Select(v => (byte)Math.Min(255, v / n)).ToArray();
        }
        catch { return null; }
    }

    /// <summary>Mean difference of the grid colours, 0 (same) to 255.</summary>
    public static int Distance(byte[] a, byte[] b) => (int)a.Zip(b, (x, y) => Math.Abs(x - y)).Average();
}
