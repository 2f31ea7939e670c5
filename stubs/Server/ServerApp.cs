// Part of the server stand-in for the app's backend: start-up, routing and the request/reply helpers.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

/// <summary>A request as the handlers see it: the posted/query fields, uploaded files, raw body and this server's base URL.</summary>
internal class Req
{
    public Backend B;
    public string Path, Base;
    public Dictionary<string, string> F = new Dictionary<string, string>();
    public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public byte[] Body = Array.Empty<byte>();
    public string this[string key] => F.TryGetValue(key, out var v) ? v : (Files.TryGetValue(key, out var b) ? Encoding.UTF8.GetString(b) : "");
    public byte[] Bin(string key) => Files.TryGetValue(key, out var b) ? b : (F.TryGetValue(key, out var v) && v != "" ? Encoding.UTF8.GetBytes(v) : null);
}

/// <summary>One running server: its store and its content.</summary>
internal class Backend
{
    public Store Db;
    public Content Data;
    public string PostKey;
}

public static class ServerApp
{
    /// <summary>Key the start-up page uses to read the app's DES-coded AppName (the Server component's PostKey).</summary>
    public const string DefaultPostKey = "ADXDPOST";

    static readonly List<Backend> live = new List<Backend>();
    static readonly Dictionary<string, Func<Req, IResult>> actions = new Dictionary<string, Func<Req, IResult>>(StringComparer.OrdinalIgnoreCase);

    static ServerApp()
    {
        Accounts.Register(actions);
        Content.Register(actions);
        Orders.Register(actions);
    }

    /// <summary>Builds the server; dataFolder (or --store DIR) is its run-data folder (SQLite file and uploads; default "store" beside the binary).
    /// Other options: --content DIR (sample content, default the copied data/), --postkey KEY, --urls URL.</summary>
    public static WebApplication Build(string[] args, string dataFolder = null)
    {
        string Opt(string name, string def)
        {
            int i = Array.IndexOf(args, "--" + name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : def;
        }
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        string data = Opt("content", FindData());
        var b = new Backend
        {
            Db = new Store(dataFolder ?? Opt("store", Path.Combine(AppContext.BaseDirectory, "store"))),
            PostKey = Opt("postkey", DefaultPostKey)
        };
        b.Data = new Content(data, b.Db);
        if (Opt("release", "").Split('/') is { Length: 4 } rel) b.Data.Release(rel[0], rel[1], rel[2], rel[3]);
        lock (live) live.Add(b);
        app.Lifetime.ApplicationStopped.Register(() => { lock (live) live.Remove(b); });
        app.Map("/{**path}", (Delegate)((HttpContext ctx) => Handle(ctx, b)));
        return app;
    }

    static string FindData()
    {
        foreach (var d in new[] { Path.Combine(AppContext.BaseDirectory, "data"), "stubs/Server/data", "data" })
            if (Directory.Exists(d)) return Path.GetFullPath(d);
        return Path.Combine(AppContext.BaseDirectory, "data");
    }

    /// <summary>Test hook only: sets an account's expiry date (the server itself never dates an account past its registration).</summary>
    public static bool SetExpiry(string user, DateTime date)
    {
        bool found = false;
        lock (live)
            foreach (var b in live)
                if (b.Db.Row("SELECT name FROM accounts WHERE name=$0", user) != null)
                {
                    b.Db.Exec("UPDATE accounts SET expiry=$1 WHERE name=$0", user, date.ToString("yyyy-MM-dd"));
                    found = true;
                }
        return found;
    }

    /// <summary>Test hook (and the option --release APP/BRAND/PLATFORM/VERSION): publishes an app version, as the back office would.</summary>
    public static void Release(string app, string brand, string platform, string version)
    {
        lock (live)
            foreach (var b in live) b.Data.Release(app, brand, platform, version);
    }

    /// <summary>Test hook (and /admin/role?name=..&amp;role=..): sets an account's role, as the back office would (5 and 6 sign in with a heartbeat).</summary>
    public static bool SetRole(string user, string role)
    {
        bool found = false;
        lock (live)
            foreach (var b in live) found |= SetRole(b, user, role);
        return found;
    }

    static bool SetRole(Backend b, string user, string role)
    {
        if (b.Db.Row("SELECT name FROM accounts WHERE name=$0", user) == null) return false;
        b.Db.Exec("UPDATE accounts SET role=$1 WHERE name=$0", user, role);
        return true;
    }

    /// <summary>Test hook: posts a kiosk message to a group (the brand's back office would); returns its id.</summary>
    public static long AddMessage(string groupid, string title, string content, string thumb = "", string url = "")
    {
        long id = 0;
        lock (live)
            foreach (var b in live)
                id = b.Db.Exec("INSERT INTO messages(groupid, title, content, thumb, url, style, time) VALUES($0,$1,$2,$3,$4,'1',$5)", groupid, title, content, thumb, url, Now());
        return id;
    }

    /// <summary>Test hook: how many heartbeats a kiosk (group and hardware id) has sent.</summary>
    public static long Heartbeats(string groupid, string hardwareid)
    {
        long n = 0;
        lock (live)
            foreach (var b in live) n += b.Db.Count("heartbeat", groupid + "/" + hardwareid, 0);
        return n;
    }

    /// <summary>Test hooks: the code drawn in the latest captcha / sent in the latest SMS (a user reads them off the picture / phone).</summary>
    public static string LastCaptcha() => LastCode("captcha");
    public static string LastSms() => LastCode("sms");

    static string LastCode(string kind)
    {
        lock (live)
            for (int i = live.Count - 1; i >= 0; i--)
                if (live[i].Db.Row("SELECT code FROM codes WHERE kind=$0 ORDER BY id DESC LIMIT 1", kind) is { } row)
                    return (string)row["code"];
        return null;
    }

    /// <summary>/admin/phrase?text=.. with a WAV as the body: registers the text the clip stands for (looked up by the hash of the audio, as the app sends it, less its trailing silence).</summary>
    static bool AddPhrase(Backend b, byte[] audio, string text)
    {
        if (audio == null) return false;
        b.Db.Exec("INSERT OR REPLACE INTO phrases(hash, text) VALUES($0, $1)", Hash(Orders.Speech(audio)), text);
        return true;
    }

    internal static string Hash(byte[] data) => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(data ?? Array.Empty<byte>())).ToLowerInvariant();

    static async Task<IResult> Handle(HttpContext ctx, Backend b)
    {
        var r = new Req { B = b, Path = ctx.Request.Path.Value ?? "/", Base = ctx.Request.Scheme + "://" + ctx.Request.Host };
        foreach (var q in ctx.Request.Query) r.F[q.Key] = q.Value.ToString();
        if (ctx.Request.HasFormContentType && !r.Path.Equals("/recognize", StringComparison.OrdinalIgnoreCase))
        {
            var form = await ctx.Request.ReadFormAsync();
            foreach (var f in form) r.F[f.Key] = f.Value.ToString();
            foreach (var file in form.Files)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                r.Files[file.Name] = ms.ToArray();
            }
        }
        else
        {
            using var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            r.Body = ms.ToArray();
        }
        try
        {
            return Route(r);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error on " + r.Path + ": " + ex.Message);
            return Text("-1*服务器错误: " + ex.Message);
        }
    }

    static IResult Route(Req r)
    {
        string p = r.Path.TrimEnd('/');
        if (p.Equals("/appDomain/index.php", StringComparison.OrdinalIgnoreCase)) return Startup(r);
        var m = Regex.Match(p, "^/(pzb|wellelor)/version/([^/]+)/([^/]+)-v$");
        if (m.Success) return r.B.Data.Version(r, m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
        m = Regex.Match(p, "^/(pzb|wellelor)/install/([^/]+)/([^/]+)/([^/]+)$");
        if (m.Success) return r.B.Data.Installer(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value);
        if (p.Equals("/bluecfront/api", StringComparison.OrdinalIgnoreCase)) return Act(r, r["a"]);
        if (p.StartsWith("/bluecfront/api/", StringComparison.OrdinalIgnoreCase)) return Act(r, p.Substring(16));
        if (p.StartsWith("/files/")) return r.B.Data.File(Uri.UnescapeDataString(p.Substring(7)), r.Base);
        m = Regex.Match(p, "^/u/(\\d+)/");
        if (m.Success) return r.B.Data.Stored(long.Parse(m.Groups[1].Value));
        m = Regex.Match(p, "^/addr/([0-9a-f]+)$");
        if (m.Success) return Orders.AddressPage(r, m.Groups[1].Value);
        m = Regex.Match(p, "^/pay/([^/]+)$");
        if (m.Success) return Orders.PayPage(r, m.Groups[1].Value);
        if (p.Equals("/app/index.php/yaocode", StringComparison.OrdinalIgnoreCase)) return Accounts.BindPage(r);
        if (p.Equals("/admin/role", StringComparison.OrdinalIgnoreCase))
            return Text(SetRole(r.B, r["name"].ToLower(), r["role"]) ? "1" : "-1*账号不存在");
        if (p.Equals("/admin/phrase", StringComparison.OrdinalIgnoreCase))
            return Text(AddPhrase(r.B, Orders.Pcm(r.Body), r["text"]) ? "1" : "-1*需要16位PCM的WAV");
        if (p.Equals("/recognize", StringComparison.OrdinalIgnoreCase)) return Orders.Recognize(r);
        if (p.Equals("/front", StringComparison.OrdinalIgnoreCase)) return r.B.Data.FrontPage(r);
        if (p.Equals("/WXfeedback2.html", StringComparison.OrdinalIgnoreCase))
            return Html("<form method='post' action='/bluecfront/api'><input type='hidden' name='a' value='feedback'>标题 <input name='title'> 电话 <input name='phone'> 内容 <textarea name='content'></textarea><button>提交</button></form>");
        return Results.NotFound("no such page: " + r.Path);
    }

    static IResult Act(Req r, string a)
    {
        if (actions.TryGetValue(a ?? "", out var h)) return h(r);
        return Text("-1*未知操作: " + a);
    }

    /// <summary>/appDomain/index.php: AppName = DES(AppBrand*ADXD*time, PostKey) in; "1*" + DES("NetworkUrl*AppUpdateUrl*DownURLReplace", key of AppBrand) out.</summary>
    static IResult Startup(Req r)
    {
        string plain = DESTool.DESUNCodePHP(r["AppName"], r.B.PostKey);
        string[] parts = plain.Split('*');
        if (parts.Length < 3 || parts[1] != "ADXD") return Text("-1*应用未授权");
        if (!r.B.Data.HasBrand(parts[0])) return Text("-1*品牌不存在: " + parts[0]);
        string urls = r.Base + "*" + r.Base + "*" + r.Base + ";" + r.Base;
        return Text("1*" + DESTool.DESCodePHP(urls, DESTool.GetKey(parts[0])));
    }

    internal static IResult Text(string s) => Results.Text(s, "text/plain; charset=utf-8");
    internal static IResult Html(string s) => Results.Text("<html><head><meta charset='utf-8'></head><body>" + s + "</body></html>", "text/html; charset=utf-8");
    internal static string Esc(object s) => System.Security.SecurityElement.Escape(Convert.ToString(s) ?? "");
    internal static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    internal static string Md5(string s) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s ?? ""))).ToLowerInvariant();
}
