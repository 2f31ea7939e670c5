// Stand-in for the Unity player (engine not available here): loads a scene, runs frames and takes a user's input from stdin.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// dotnet run --project stubs/Player -- [--server URL] [--data DIR] [SCENE]
// Commands, one a line: type PATH TEXT | click PATH | select PATH N | call PATH Component.Method [ARG] |
// press X Y | drag PATH X Y | drag X Y X2 Y2 | wait SECONDS | dump [PATH] | scene NAME | key KEYCODE | mic WAVFILE | camera IMAGEFILE | card ID | quit. PATH: an object path from a root
// (Canvas/Login/OK) or an active object's name. Each command answers `ok` or `error: ...`.
static class Program
{
    // The server address the program's own settings name (src/Assets/Resources/TextAssets/Url).
    const string DefaultServer = "http://127.0.0.1:5080";

    static int Main(string[] args)
    {
        string server = null, data = null, scene = "Start";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else scene = args[i];
        }
        Console.OutputEncoding = Encoding.UTF8;
        Assembly app = null;
        try { app = Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
        Engine.Init(data ?? Path.Combine(Directory.GetCurrentDirectory(), "rundata"), FindAssets());
        if (server != null)
        {
            server = server.TrimEnd('/');
            Engine.UrlMap[DefaultServer] = server;
            var global = app?.GetType("WELLELOR.GlobalClass");
            foreach (var name in new[] { "NetworkUrl", "AppUpdateUrl" })
            {
                var p = global?.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                var f = global?.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null) p.SetValue(null, server); else f?.SetValue(null, server);
            }
        }
        SceneManager.LoadScene(scene);
        Engine.Step();

        var commands = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();

        while (!Engine.QuitRequested)
        {
            while (commands.TryDequeue(out var cmd) && !Engine.QuitRequested)
            {
                if (cmd.Trim().Length == 0) continue;
                try { Run(cmd.Trim()); Engine.Step(); Console.WriteLine("ok"); }
                catch (Exception e) { Console.WriteLine("error: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException.Message : e.Message)); }
                Console.Out.Flush();
            }
            if (Engine.QuitRequested) break;
            PacedStep();
        }
        return 0;
    }

    // One frame, paced to real time, so the program's own threads get the seconds its frames count.
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static void PacedStep()
    {
        try { Engine.Step(); } catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        int wait = (int)(Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
        if (wait > 0) Thread.Sleep(wait);
        clock.Restart();
    }

    static string FindAssets()
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets"))) return Path.Combine(dir.FullName, "src", "Assets");
        throw new DirectoryNotFoundException("src/Assets not found above " + AppContext.BaseDirectory + " or the current directory");
    }

    // PATH may be quoted ("Canvas/User Name") when a name holds spaces.
    static string NextPath(ref string rest)
    {
        rest = rest.Trim();
        int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
        string path = end < 0 ? rest.Trim('"') : rest.Substring(rest.StartsWith("\"") ? 1 : 0, end - (rest.StartsWith("\"") ? 1 : 0));
        rest = end < 0 ? "" : rest.Substring(end + 1).TrimStart();
        return path;
    }

    static void Run(string cmd)
    {
        var parts = cmd.Split(' ', 2);
        string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (verb)
        {
            case "type": { var go = Find(NextPath(ref rest)); TypeText(go, rest); break; }
            case "click": Click(Find(NextPath(ref rest))); break;
            case "select":
                {
                    var dd = Find(NextPath(ref rest)).GetComponent<Dropdown>() ?? throw new Exception("no Dropdown there");
                    dd.value = int.Parse(rest);
                    break;
                }
            case "call": Call(Find(NextPath(ref rest)), rest); break;
            case "press": { var a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries); Engine.Press(new Vector2(Num(a[0]), Num(a[1]))); break; }
            case "drag": Drag(rest); break;
            case "wait":
                {
                    float end = Time.unscaledTime + float.Parse(rest, CultureInfo.InvariantCulture) - 1e-4f;
                    while (Time.unscaledTime < end) PacedStep();
                    break;
                }
            case "dump":
                if (rest.Length > 0) Dump(Find(NextPath(ref rest)).transform, 0);
                else foreach (var r in SceneRoots()) Dump(r.transform, 0);
                break;
            case "scene": SceneManager.LoadScene(rest); break;
            case "key":
                {
                    var k = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                    Engine.SetKey(k, true); Engine.Step(); Engine.SetKey(k, false);
                    break;
                }
            case "mic": Microphone.InputFile = rest; break;
            case "camera": WebCamTexture.InputFile = rest; break;
            case "card": NFC_USB.NFCController.CardId = rest; break;
            case "quit": Application.Quit(); break;
            default: throw new Exception("unknown command " + verb);
        }
    }

    static GameObject[] SceneRoots()
    {
        var list = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < SceneManager.sceneCount; i++) list.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Transform>()) if (g.parent == null && !list.Contains(g.gameObject)) list.Add(g.gameObject);
        return list.ToArray();
    }

    static GameObject Find(string path)
    {
        return GameObject.Find(path) ?? throw new Exception("no active object " + path);
    }

    static void TypeText(GameObject go, string text)
    {
        var field = go.GetComponent<InputField>() ?? throw new Exception(go.name + " has no InputField");
        var simulate = field.GetType().GetMethod("SimulateTyping", new[] { typeof(string) });
        if (simulate != null) simulate.Invoke(field, new object[] { text });
        else { field.text = text; field.onEndEdit.Invoke(field.text); }
    }

    // A press and release on the object: pointer down, a frame, pointer up and click, as the event system sends them.
    static void Click(GameObject go)
    {
        if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) == null && ExecuteEvents.GetEventHandler<IPointerDownHandler>(go) == null
            && ExecuteEvents.GetEventHandler<IPointerUpHandler>(go) == null)
            throw new Exception(go.name + " takes no clicks");
        Engine.Click(go);
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // drag PATH X Y | drag X Y X2 Y2
    static void Drag(string rest)
    {
        GameObject go = null;
        var a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Vector2 from;
        if (a.Length != 4 || !float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x0))
        {
            go = Find(NextPath(ref rest));
            from = go.transform.position;
            a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }
        else { from = new Vector2(x0, Num(a[1])); a = new[] { a[2], a[3] }; }
        Engine.Drag(go, from, new Vector2(Num(a[0]), Num(a[1])));
    }

    static void Call(GameObject go, string rest)
    {
        var a = rest.Split(' ', 2);
        if (a[0].IndexOf('.') <= 0) throw new Exception("call PATH Component.Method [ARG]");
        int dot = a[0].LastIndexOf('.');
        string compName = a[0].Substring(0, dot), method = a[0].Substring(dot + 1);
        Component comp = null;
        foreach (var c in go.GetComponents<Component>())
            for (var t = c.GetType(); t != null && comp == null; t = t.BaseType) if (t.Name == compName || t.FullName == compName) comp = c;
        if (comp == null) throw new Exception(go.name + " has no component " + compName);
        MethodInfo m = null;
        foreach (var mi in comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (mi.Name == method && mi.GetParameters().Length == (a.Length > 1 ? 1 : 0)) m = mi;
        if (m == null) throw new Exception(comp.GetType().Name + " has no method " + method + (a.Length > 1 ? " taking one argument" : " without arguments"));
        object[] args = null;
        if (a.Length > 1)
        {
            var pt = m.GetParameters()[0].ParameterType;
            args = new[] { pt.IsEnum ? Enum.Parse(pt, a[1], true) : pt == typeof(string) ? a[1] : Convert.ChangeType(a[1], pt, CultureInfo.InvariantCulture) };
        }
        var result = m.Invoke(m.IsStatic ? null : comp, args);
        if (result is IEnumerator routine && comp is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    // What a phone pointed at the screen reads from a QR code shown in a picture.
    static string QR(Texture2D tex)
    {
        if (tex == null || tex.width < 21) return "";
        var result = new ZXing.BarcodeReader().Decode(tex.GetPixels32(), tex.width, tex.height);
        return result == null ? "" : " [qr: " + result.Text + "]";
    }

    static void Dump(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is Text text && !(t.parent != null && t.parent.GetComponent<InputField>() != null)) sb.Append("  \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            else if (c is InputField input) sb.Append("  [input: ").Append(input.text).Append(']');
            else if (c is Toggle toggle) sb.Append(toggle.isOn ? "  [x]" : "  [ ]");
            else if (c is Dropdown dd) sb.Append("  [select ").Append(dd.value).Append(dd.options.Count > dd.value && dd.value >= 0 ? ": " + dd.options[dd.value].text : "").Append(']');
            else if (c is Image image && image.sprite != null) sb.Append("  <").Append(image.sprite.name).Append('>').Append(QR(image.sprite.texture));
            else if (c is RawImage raw && raw.texture != null) sb.Append("  <").Append(raw.texture.name).Append('>').Append(QR(raw.texture as Texture2D));
            else if (c is Slider slider) sb.Append("  [").Append(slider.value).Append('/').Append(slider.maxValue).Append(']');
            else if (c is UniWebView web && web.Url != null) sb.Append("  [page: ").Append(web.Url).Append(']');
            else if (c is Button) sb.Append("  (button)");
        }
        Console.WriteLine(sb.ToString());
        foreach (Transform child in t) Dump(child, depth + 1);
    }
}
