// Stand-in for Unity's player loop and UnityEngine.Time (engine not available here): a frame loop driven by the Player and tests.
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static string DataFolder { get; private set; }
        public static string AssetsFolder { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<Exception> Errors = new List<Exception>();
        // Called once per frame after Update (tweens, pending web requests, UI).
        public static event Action OnFrame;

        /// <summary>Host-level address map (as a hosts file would do): requests to a key's address go to its value.</summary>
        public static readonly Dictionary<string, string> UrlMap = new Dictionary<string, string>();
        public static string MapUrl(string url)
        {
            foreach (var pair in UrlMap)
                if (url != null && url.StartsWith(pair.Key)) return pair.Value + url.Substring(pair.Key.Length);
            return url;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        internal static int building;   // > 0 while a layout or a copy is being put together: lifecycle waits

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        public static void Init(string dataFolder, string assetsFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            AssetsFolder = assetsFolder == null ? null : Path.GetFullPath(assetsFolder);
            Directory.CreateDirectory(DataFolder);
            Reset();
        }

        // Destroys everything and starts over from an empty scene (data folder and assets stay).
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
            lock (AsyncOperation.pending) AsyncOperation.pending.Clear();
            objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); Errors.Clear();
            building = 0;
            Time.Reset();
            Input.Reset();
            Screen.SetResolution(1920, 1080, true);
            Debug.unityLogger.logEnabled = true;
            QuitRequested = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resources.ClearCache();
            PlayerPrefs.Load();
            SceneManager.Reset();
        }

        public static void Step()
        {
            // what the user's input destroyed goes at the end of the input's frame, before the next frame's Start
            DestroyDue();
            Time.Advance();
            foreach (var mb in Behaviours())
                if (mb.enableCalled && !mb.started && !mb.IsDestroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start", null) is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                }
            foreach (var mb in Behaviours()) if (mb.started && mb.enableCalled && !mb.IsDestroyed) Call(mb, "Update", null);
            RunInvokes();
            RunCoroutines(false);
            if (OnFrame != null) foreach (Action a in OnFrame.GetInvocationList()) { try { a(); } catch (Exception e) { Report(e); } }
            foreach (var mb in Behaviours()) if (mb.started && mb.enableCalled && !mb.IsDestroyed) Call(mb, "LateUpdate", null);
            Render();
            RunCoroutines(true);
            DestroyDue();
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        static void DestroyDue()
        {
            for (int i = 0; i < toDestroy.Count; i++)
                if (toDestroy[i].Value <= Time.time + 1e-4f) { var o = toDestroy[i].Key; toDestroy.RemoveAt(i--); DestroyNow(o); }
        }

        // The render step: what Unity calls on a camera's scripts each frame (nothing is drawn, so the image is blank).
        static RenderTexture screen;
        static void Render()
        {
            foreach (var cam in Object.FindObjectsOfType<Camera>())
                if (cam.isActiveAndEnabled) foreach (var mb in cam.GetComponents<MonoBehaviour>())
                {
                    if (!mb.started || !mb.enabled || mb.IsDestroyed) continue;
                    Call(mb, "OnPostRender", null);
                    var m = mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (m == null) continue;
                    if (screen == null) screen = new RenderTexture(Screen.width, Screen.height, 24);
                    try { m.Invoke(mb, new object[] { screen, null }); } catch (Exception e) { Report(e); }
                }
        }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-4f;
            while (Time.unscaledTime < end) { Step(); PaceIO(); }
        }

        // Up to maxSeconds of simulated time; while I/O is outstanding, also up to maxSeconds of real time.
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            var real = Stopwatch.StartNew();
            bool io = false;
            while (!cond())
            {
                if (Time.unscaledTime >= end && (!io || real.Elapsed.TotalSeconds >= maxSeconds)) return false;
                Step();
                io = PaceIO();
                if (!io) Thread.Sleep(1);
            }
            return true;
        }

        // Lets real time pass while a coroutine waits on I/O, so HTTP and file reads can complete
        // (RunUntil also gives each frame a millisecond, so the app's own threads get on too).
        static bool PaceIO()
        {
            bool io;
            lock (AsyncOperation.pending) io = AsyncOperation.pending.Count > 0;
            foreach (var c in coroutines) io |= !c.done && c.WaitsOnIO;
            if (io) Thread.Sleep(10);
            return io;
        }

        // The user's pointer as the Player and the tests drive it: what the event system sends for a click, a press, a drag.
        public static void Click(GameObject go)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1, pointerEnter = go, rawPointerPress = go };
            SetMousePosition(go.transform.position);
            SetMouseButton(0, true);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            Step();
            SetMouseButton(0, false);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (go.activeInHierarchy) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        // A press and release at a screen point: a finger on the 3D view, where no UI object takes it.
        public static void Press(Vector2 point)
        {
            SetMousePosition(point);
            SetMouseButton(0, true);
            Step();
            SetMouseButton(0, false);
        }

        // Press (on go when given), move to `to` over ten frames, release; go gets pointer down/up and the drag events.
        public static void Drag(GameObject go, Vector2 from, Vector2 to)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from, pressPosition = from, pointerEnter = go, rawPointerPress = go };
            SetMousePosition(from);
            SetMouseButton(0, true);
            if (go != null) data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            Step();
            var dragged = go == null ? null : ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
            data.pointerDrag = dragged;
            for (int i = 1; i <= 10; i++)
            {
                var p = from + (to - from) * (i / 10f);
                data.delta = p - data.position;
                data.position = p;
                SetMousePosition(p);
                if (dragged != null)
                {
                    if (i == 1) ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
                    ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
                }
                Step();
            }
            SetMouseButton(0, false);
            if (go != null) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        }

        public static void SetMousePosition(Vector3 position) { Input.mousePos = position; }
        public static void SetMouseButton(int button, bool pressed) { Input.SetButton(button, pressed); }
        public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
        public static void SetInputString(string s) { Input.typed = s ?? ""; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }

        // Sends OnApplicationFocus(focus) and OnApplicationPause(!focus) as the player does when the window changes.
        public static void SetFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
            Broadcast("OnApplicationPause", !focus);
        }

        internal static void Broadcast(string method, object arg)
        {
            foreach (var mb in Behaviours()) if (mb.awoken && !mb.IsDestroyed) Send(mb, method, arg);
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        // ---- registry ----
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { foreach (var g in objects.ToArray()) if (!g.destroyed && !g.isAsset) yield return g; }
        internal static List<GameObject> Roots()
        {
            var l = new List<GameObject>();
            foreach (var g in objects) if (!g.destroyed && !g.isAsset && g.transform.parentT == null) l.Add(g);
            return l;
        }
        internal static int RootIndex(GameObject go) { return Roots().IndexOf(go); }
        static List<MonoBehaviour> Behaviours()
        {
            var l = new List<MonoBehaviour>();
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.isAsset) foreach (var c in g.components) if (c is MonoBehaviour mb && !c.destroyed) l.Add(mb);
            return l;
        }

        internal static void MarkAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (var c in go.transform.children) MarkAsset(c.go, asset);
        }

        // Replaces a plain Transform by a RectTransform (Unity does so when a UI component is added).
        internal static void EnsureRect(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { go = go };
            rt.CopyLocal(old);
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var c in old.children) c.parentT = rt;
            old.children.Clear();
            old.destroyed = true;
            go.components[0] = rt;
        }

        // ---- lifecycle ----
        internal static void Sync(Component c)
        {
            if (building > 0 || c.IsDestroyed) return;
            bool active = c.go.activeInHierarchy;
            var mb = c as MonoBehaviour;
            if (mb == null) { c.awoken = active || c.awoken; c.enableCalled = active && (!(c is Behaviour b) || b.enabled); return; }
            if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); if (mb.IsDestroyed) return; }
            bool on = mb.gameObject.activeInHierarchy && mb.enabled;
            if (on && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable", null); }
            else if (!on && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
            if (!mb.gameObject.activeInHierarchy) StopCoroutines(x => x.owner == mb);
        }

        internal static void SyncTree(GameObject go)
        {
            if (building > 0) return;
            var list = new List<GameObject>();
            Collect(go, list);
            foreach (var g in list) foreach (var c in g.components.ToArray()) Sync(c);
        }
        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var t in go.transform.children.ToArray()) Collect(t.go, list);
        }

        internal static void QueueDestroy(Object obj, float delay) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                // the whole hierarchy gets its callbacks (parent first) before any of it counts as destroyed
                var tree = new List<GameObject>();
                Subtree(go, tree);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) DestroyComponent(c);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                foreach (var g in tree)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    objects.RemoveAll(x => ReferenceEquals(x, g));
                    g.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted: destroy the GameObject instead.");
            else if (obj is Component c) { DestroyComponent(c); c.destroyed = true; c.go.components.RemoveAll(x => ReferenceEquals(x, c)); }
            else obj.destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var t in go.transform.children.ToArray()) Subtree(t.go, tree);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
                StopCoroutines(x => x.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy", null); }
            }
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines.ToArray()) if (which(c)) { c.Stop(); coroutines.Remove(c); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                if (c.owner.IsDestroyed || !c.owner.gameObject.activeInHierarchy) { c.Stop(); coroutines.Remove(c); continue; }
                bool ready;
                try { ready = c.Ready(endOfFrame); } catch (Exception e) { Report(e); c.Stop(); continue; }
                if (ready) c.Advance();
                if (c.done) coroutines.Remove(c);
            }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.IsDestroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.at - 1e-4f || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy || i.repeat <= 0f) Call(i.owner, i.method, null);
            }
        }

        // ---- messages (found by reflection, any access modifier, as Unity does) ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        // A method without parameters, or (withArg) preferably one with a single parameter.
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, withArg), out var m)) return m;
                MethodInfo none = null, one = null;
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n == 0 && none == null) none = mi;
                        if (n == 1 && one == null) one = mi;
                    }
                return methods[(type, name, withArg)] = withArg ? one ?? none : none;
            }
        }

        // Calls a message method if the behaviour declares it; exceptions are logged, as in Unity.
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, arg != null);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Report(e); return null; }
        }
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            if (FindMethod(mb.GetType(), name, arg != null) == null) return false;
            if (Call(mb, name, arg) is IEnumerator e) mb.StartCoroutine(e);
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; }
        public static float fixedTime { get { return time; } }
        public static float timeScale { get; set; }
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;

        internal static void Reset() { time = unscaledTime = levelLoadTime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; deltaTime = 0f; }
        internal static void Advance()
        {
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += Engine.FrameTime;
            frameCount++;
        }
    }
}
