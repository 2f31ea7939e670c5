// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are built from Assets/Scenes/NAME.layout.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex = -1;
        public bool isLoaded;
        public int handle;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public string path { get { return data == null ? "" : "Assets/Scenes/" + data.name + ".unity"; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public int handle { get { return data == null ? 0 : data.handle; } }
        public bool IsValid() { return data != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            if (data != null) foreach (var g in Engine.Roots()) if (g.sceneData == data) list.Add(g);
            return list.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.handle; }
    }

    // LoadScene and LoadSceneAsync take effect at the end of the current frame, as in Unity. A name without a
    // layout file (a scene from a downloaded asset bundle) loads as an empty scene. The build index of a scene
    // is its position among the layout files in name order.
    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static SceneData active;
        static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true, handle = -1 };
        static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveData { get { return active; } }

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear();
            active = new SceneData { name = "Untitled", isLoaded = true, handle = ++nextHandle };
            loaded.Add(active);
        }

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return BuildScenes().Length; } }
        public static Scene GetActiveScene() { return new Scene(active); }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(loaded.Find(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(loaded.Find(s => s.buildIndex == index)); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded || !loaded.Contains(scene.data)) return false;
            var old = active;
            active = scene.data;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(BuildScenes()[sceneBuildIndex], mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(BuildScenes()[sceneBuildIndex], mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.progress = 0.9f;
            pending.Add((sceneName, mode, op));
            return op;
        }

        public static bool UnloadScene(string sceneName) { return Unload(loaded.Find(s => s.name == sceneName)); }
        public static bool UnloadScene(Scene scene) { return Unload(scene.data); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Done(UnloadScene(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Done(UnloadScene(scene)); }
        static AsyncOperation Done(bool ok) { if (!ok) return null; var op = new AsyncOperation(); op.SetDone(); return op; }

        static bool Unload(SceneData s)
        {
            if (s == null || !loaded.Contains(s) || loaded.Count == 1) return false;
            foreach (var g in new Scene(s).GetRootGameObjects()) Engine.DestroyNow(g);
            s.isLoaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded[0];
            sceneUnloaded?.Invoke(new Scene(s));
            return true;
        }

        internal static void MarkDontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.sceneData = dontDestroy;
        }

        static string[] BuildScenes()
        {
            var dir = Engine.AssetsFolder == null ? null : Path.Combine(Engine.AssetsFolder, "Scenes");
            if (dir == null || !Directory.Exists(dir)) return new string[0];
            var names = Array.ConvertAll(Directory.GetFiles(dir, "*.layout"), f => Path.GetFileNameWithoutExtension(f));
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        // Runs at the end of each frame: performs the loads asked for during it.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.op.allowSceneActivation) return;
                pending.RemoveAt(0);
                if (p.mode == LoadSceneMode.Single)
                {
                    foreach (var g in Engine.Roots()) if (g.sceneData != dontDestroy) Engine.DestroyNow(g);
                    foreach (var s in loaded) s.isLoaded = false;
                    loaded.Clear();
                }
                var data = new SceneData { name = p.name, isLoaded = true, handle = ++nextHandle, buildIndex = Array.IndexOf(BuildScenes(), p.name) };
                loaded.Add(data);
                if (p.mode == LoadSceneMode.Single) { active = data; Time.levelLoadTime = Time.time; }
                var file = Engine.AssetsFolder == null ? null : Path.Combine(Engine.AssetsFolder, "Scenes", p.name + ".layout");
                if (file != null && File.Exists(file)) Layout.LoadScene(file, data);
                else Debug.Log("Scene '" + p.name + "' has no layout: loaded as an empty scene.");
                p.op.SetDone();
                sceneLoaded?.Invoke(new Scene(data), p.mode);
            }
        }
    }
}
