extern alias server;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ServerApp = server::ServerApp;
using GlobalClass = WELLELOR.GlobalClass;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>All tests that drive the engine share this collection: the engine and the app's statics are process-wide.</summary>
[CollectionDefinition("App", DisableParallelization = true)]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>
/// Starts the server stand-in on a free loopback port, points the app at it (GlobalClass URLs, and the address
/// the program's settings name, as the Player does) and drives the engine as the Player does.
/// One server and one data folder for the whole run; Reset() starts each test from an empty engine.
/// </summary>
public sealed class AppFixture : IDisposable
{
    static readonly object gate = new object();
    static WebApplication app;
    static readonly HttpClient http = new HttpClient();

    public static string ServerUrl { get; private set; }
    public static string DataFolder { get; private set; }
    public static string AssetsFolder { get; private set; }

    // downloaded rooms, scene files and undo steps are BinaryFormatter blobs, as the Player's runtime config allows
    static AppFixture() => AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);

    public AppFixture()
    {
        lock (gate)
        {
            if (app != null) return;
            string repo = RepoRoot();
            string root = Path.Combine(Path.GetTempPath(), "frontend-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--content", Path.Combine(repo, "stubs", "Server", "data") }, Path.Combine(root, "server"));
            app.StartAsync().GetAwaiter().GetResult();
            ServerUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
            DataFolder = Path.Combine(root, "data");
            AssetsFolder = Path.Combine(repo, "src", "Assets");
            Engine.Init(DataFolder, AssetsFolder);
            Engine.UrlMap["http://127.0.0.1:5080"] = ServerUrl;   // as the Player maps the address the program's settings name
        }
    }

    public void Dispose() { }

    static string RepoRoot([CallerFilePath] string source = "")
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return d.FullName;
        throw new DirectoryNotFoundException("src/Assets not found");
    }

    /// <summary>Starts a test from an empty engine, with the app pointed at this server.</summary>
    public void Reset()
    {
        Engine.Reset();
        GlobalClass.NetworkUrl = ServerUrl;
        GlobalClass.AppUpdateUrl = ServerUrl;
    }

    // ---- driving the app as the Player does ----

    public void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
        Engine.Step();
        Engine.Step();
    }

    public string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Runs frames until the condition holds (fails the test after maxSeconds of simulated time).</summary>
    public void Until(Func<bool> cond, float maxSeconds = 20f, string what = null)
    {
        Assert.True(Engine.RunUntil(cond, maxSeconds), "timed out waiting for " + (what ?? "condition") + Errors());
    }

    public void Run(float seconds) => Engine.RunFor(seconds);

    public GameObject Find(string path) => GameObject.Find(path);

    public GameObject Get(string path) => GameObject.Find(path) ?? throw new Xunit.Sdk.XunitException("no active object " + path + Errors());

    public void Type(string path, string text)
    {
        var field = Get(path).GetComponent<InputField>() ?? throw new Xunit.Sdk.XunitException(path + " has no InputField");
        field.SimulateTyping(text);
        Engine.Step();
    }

    /// <summary>A press and release on the object, as the Player's click does.</summary>
    public void Click(string path)
    {
        Engine.Click(Get(path));
        Engine.Step();
    }

    public string Text(string path) => Get(path).GetComponent<Text>().text;

    public string Input(string path) => Get(path).GetComponent<InputField>().text;

    /// <summary>The message of the open message box (null when none is shown).</summary>
    public string Message => Find("MessageBoxCanvas/UIArea/Box/ScrollView/Viewport/Message")?.GetComponent<Text>().text;

    /// <summary>Waits for a message box and answers it with its Ok (or, with two buttons, Cancel) button.</summary>
    public string AnswerMessage(bool ok = true)
    {
        Until(() => Message != null, 20f, "a message box");
        string msg = Message;
        bool two = Find("MessageBoxCanvas/UIArea/Box/ButtonListDouble") != null;
        Click("MessageBoxCanvas/UIArea/Box/" + (two ? "ButtonListDouble/" + (ok ? "Ok" : "Cancel") : "ButtonListOne/Ok"));
        Until(() => Find("MessageBoxCanvas") == null, 5f, "the message box to close");
        return msg;
    }

    /// <summary>Frames paced with real time, for work the app does on its own threads (downloads); fails after that many real seconds.</summary>
    public void Paced(Func<bool> cond, string what, double seconds = 30)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!cond())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + Errors());
            Engine.Step();
            Thread.Sleep(5);
        }
    }

    /// <summary>A press and release at a screen point (the Player's press X Y).</summary>
    public void Press(Vector2 point)
    {
        Engine.Press(point);
        Engine.Step();
    }

    /// <summary>Press on an object (or, with no path, at a point), move to a screen point over ten frames, release (the Player's drag).</summary>
    public void Drag(string path, Vector2 from, Vector2 to)
    {
        GameObject go = path == null ? null : Get(path);
        Engine.Drag(go, go != null ? (Vector2)go.transform.position : from, to);
        Engine.Step();
    }

    /// <summary>Picks a file in the file chooser that stands in for the phone's album and camera.</summary>
    public void PickFile(string path)
    {
        Until(() => Find("FileDialogCanvas") != null, 5f, "the file chooser");
        Type("FileDialogCanvas/Box/PathInputField", path);
        Click("FileDialogCanvas/Box/Ok");
        Run(0.5f);
    }

    // ---- the user's way in ----

    /// <summary>Signs in through the Login scene, up to the resource check (its dialog, or Main when all is there).</summary>
    public void SignIn(string user, string password)
    {
        LoadScene("Login");
        Type("LoginWindows/UserNameInputField", user);
        Type("LoginWindows/PassWordInputField", password);
        Click("LoginWindows/Login");
        Until(() => Message != null || ActiveScene == "Main", 30f, "the resource check");
    }

    /// <summary>Signs in and answers the resource check with its download button, until Main shows the user.</summary>
    public void SignInToMain(string user, string password)
    {
        SignIn(user, password);
        if (ActiveScene != "Main") AnswerMessage();
        Paced(() => ActiveScene == "Main", "Main");
        Until(() => Find("MainController/UserPanel/UserName")?.GetComponent<Text>().text.Length > 0, 5f, "Main");
    }

    /// <summary>Registers the test's own account (paid for 30 days unless told otherwise, of the given role), signs it in and takes the resource download to Main.</summary>
    public void NewAccountToMain(string user, string password, string tel, bool paid = true, string role = null)
    {
        Register(user, password, tel);
        if (paid) Assert.True(SetExpiry(user, DateTime.Today.AddDays(30)));
        if (role != null) ServerApp.SetRole(user, role);
        SignInToMain(user, password);
    }

    /// <summary>A paid account signs in, downloads the room keting01 in the scene catalogue and opens it, up to the design screen's products.</summary>
    public void OpenRoom(string user, string password, string tel)
    {
        NewAccountToMain(user, password, tel);
        OpenRoomFromMain();
    }

    /// <summary>From Main: downloads keting01 in the scene catalogue and opens it, up to the design screen's products.</summary>
    public void OpenRoomFromMain()
    {
        const string P = "MenuController/UIWindow/PeiZhuan/ScenePage/";
        Click("MainController/MainPanel/Content/PeiZhuan");
        Paced(() => Find(P + "Next") != null, "the catalogue");
        Click(P + "Next");
        Until(() => Find(P + "List/1/UISceneNumberText") != null, 5f, "keting01's cell");
        Run(0.5f);
        if (Find(P + "List/1/DownLoadBtn") != null) Click(P + "List/1/DownLoadBtn");
        Paced(() => Find(P + "List/1/DeleteBtn") != null, "keting01 downloaded");
        Click(P + "List/1");
        Until(() => Find(Products + "102") != null, 10f, "the design screen and its products");
    }

    /// <summary>The product list of the design screen of an open room.</summary>
    const string Products = "Canvas(Clone)/UIWindow/ProductPanel/Product/ScrollView/Viewport/ProductList/";

    /// <summary>Picks a product in the design screen's list and waits for its paving picture.</summary>
    public void PickProduct(string id)
    {
        Click(Products + id);
        Until(() => TextureController.UserTexture.SelectTexture != null && TextureController.UserTexture.SelectTextureName == id, 5f, "product " + id);
    }

    static string Errors() => Engine.Errors.Count == 0 ? "" : "\nengine errors:\n" + string.Join("\n", Engine.Errors.Select(e => e.ToString()));

    // ---- the server's side (what a user reads off the captcha picture and the phone; test-only expiry) ----

    public static string LastCaptcha() => ServerApp.LastCaptcha();
    public static string LastSms() => ServerApp.LastSms();
    public static bool SetExpiry(string user, DateTime date) => ServerApp.SetExpiry(user, date);

    /// <summary>Posts an action to the server's API as the app does; returns the reply text.</summary>
    public static string Post(string action, params (string key, string value)[] fields)
    {
        var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("a", action) };
        foreach (var f in fields) form.Add(new KeyValuePair<string, string>(f.key, f.value));
        return http.PostAsync(ServerUrl + "/bluecfront/api", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Registers an account on the server (picture code, SMS code, m_reg), as another device of the user would.</summary>
    public static void Register(string name, string password, string tel, string country = "+86")
    {
        Post("verify", ("coutrycode", country), ("tel", tel));
        string sent = Post("sendsms", ("coutrycode", country), ("tel", tel), ("verify", LastCaptcha()), ("brandid", UserDataHelper.AppBrand));
        Assert.StartsWith("1*", sent);
        string reply = Post("m_reg", ("name", name), ("nickname", name), ("xingbie", "男"), ("coutrycode", country), ("tel", tel), ("password", password),
            ("type", "4"), ("VerificationCode", LastSms()), ("VerificationId", sent.Substring(2)), ("contentAuth", "2"));
        Assert.StartsWith("1*", reply);
    }
}
