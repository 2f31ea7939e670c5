// Stand-in for Unity's UnityEngine.Resources and TextAsset (engine not available here): loads from the assets' Resources folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    // A path names a file under any folder called Resources in the assets, without its extension.
    // NAME.layout loads as a prefab GameObject (kept parked, outside the scenes); .png/.jpg as Texture2D or
    // Sprite; anything else as TextAsset. Loaded assets are cached, so each load returns the same object.
    public static class Resources
    {
        static Dictionary<string, List<string>> index;
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static void ClearCache() { cache.Clear(); index = null; }

        static Dictionary<string, List<string>> Index()
        {
            if (index != null) return index;
            index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (Engine.AssetsFolder == null || !Directory.Exists(Engine.AssetsFolder)) return index;
            foreach (var dir in Directory.GetDirectories(Engine.AssetsFolder, "Resources", SearchOption.AllDirectories))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (f.EndsWith(".meta") || f.EndsWith(".cs")) continue;
                    var rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                    var key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (!index.TryGetValue(key, out var l)) index[key] = l = new List<string>();
                    l.Add(f);
                }
            return index;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Index().TryGetValue(path.Trim('/'), out var files)) return null;
            foreach (var f in files) { var o = LoadFile(f, systemTypeInstance); if (o != null) return o; }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string prefix = path.Trim('/');
            foreach (var kv in Index())
                if (prefix.Length == 0 || kv.Key.Equals(prefix, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
                    foreach (var f in kv.Value) { var o = LoadFile(f, systemTypeInstance); if (o != null) list.Add(o); }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.SetDone(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }

        static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var texType = engine.GetType("UnityEngine.Texture2D");
            var spriteType = engine.GetType("UnityEngine.Sprite");
            Type kind;
            if (ext == ".layout") kind = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : null;
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") kind = texType != null && type.IsAssignableFrom(texType) ? texType : spriteType != null && type.IsAssignableFrom(spriteType) ? spriteType : null;
            else kind = type.IsAssignableFrom(typeof(TextAsset)) ? typeof(TextAsset) : null;
            if (kind == null) return null;
            if (!cache.TryGetValue((file, kind), out var result) || result == null)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (kind == typeof(GameObject)) result = Layout.LoadPrefab(file, name);
                else if (kind == texType) result = LoadTexture(file, texType);
                else if (kind == spriteType)
                {
                    var tex = LoadFile(file, texType);
                    var size = new Vector2((int)texType.GetProperty("width").GetValue(tex), (int)texType.GetProperty("height").GetValue(tex));
                    result = (Object)spriteType.GetMethod("Create", new[] { texType, typeof(Rect), typeof(Vector2) })
                        .Invoke(null, new object[] { tex, new Rect(0f, 0f, size.x, size.y), new Vector2(0.5f, 0.5f) });
                }
                else result = new TextAsset(File.ReadAllBytes(file));
                if (result == null) return null;
                if (kind != typeof(GameObject)) result.name = name;
                cache[(file, kind)] = result;
            }
            return typeof(Component).IsAssignableFrom(type) ? ((GameObject)result).GetComponent(type) : result;
        }

        static Object LoadTexture(string file, Type texType)
        {
            var tex = (Object)Activator.CreateInstance(texType, 2, 2);
            var bytes = File.ReadAllBytes(file);
            var m = texType.GetMethod("LoadImage", new[] { typeof(byte[]) });
            if (m != null) m.Invoke(tex, new object[] { bytes });
            else engine.GetType("UnityEngine.ImageConversion").GetMethod("LoadImage", new[] { texType, typeof(byte[]) }).Invoke(null, new object[] { tex, bytes });
            return tex;
        }
    }
}
