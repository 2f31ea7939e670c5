// Stand-in for Unity's scene and prefab files (engine not available here): builds objects from plain text layouts.
//
// Layout format (src/Assets/Scenes/NAME.layout, src/Assets/Resources/NAME.layout), one line per object:
//   Path/To/Object: Component, Component  key=value  key=value ...
// - Blank lines and lines starting with '#' are ignored. A line without ':' just creates the object.
//   Parent objects are created implicitly; a path may appear on several lines (components/values add up).
// - Components are type names from the loaded assemblies (Text, Button, LoginController); use the full
//   name (Namespace.Type) when a simple name is ambiguous. An object gets a RectTransform when it lists
//   RectTransform, a UI component (UnityEngine.UI, Canvas, CanvasGroup, or one requiring a RectTransform),
//   or lies under such an object (an implicit parent of one gets it too).
// - key=value sets a field or property: `Component.member=value`, or `member=value` on the first component
//   of the object that has it (the line's components, then the others, then the transform).
//   Special keys: active=false (object starts inactive), tag=..., layer=N or layer=NAME (the project's layer).
// - Values: strings (quote "..." when they hold spaces; \" \n escapes), numbers, true/false, enum names
//   (A|B for flags), vectors (1,2) (1,2,3) (1,2,3,4), colors #RRGGBB or #RRGGBBAA, lists a,b,c; a type with a
//   one-string constructor from the text (Dropdown options).
//   Object fields: `@Path/To/Object` links an object of this layout by path (from a root object; a path
//   relative to the first root works too; else an active scene object); the member type picks the
//   GameObject, its Transform or its component. `@A,@B` fills arrays/lists. A bare name on an Object field
//   loads from Resources (a prefab, Sprite, Texture2D, TextAsset). A Material field takes NAME[:SHADER[:TEXTURE]] (a new
//   material of that name; no shader given = a bundle's stripped shader, named ""; TEXTURE from Resources).
// - Fields of app components left unset whose type is GameObject/Transform/a component are linked to the
//   object of the SAME NAME below their object (depth-first; exact name, then ignoring case).
// - Events: `onClick=Component.Method(arg)` or `onClick=@Path/To/Obj:Component.Method(arg)` adds a persistent
//   listener to the UnityEvent member of that name (`GameObject.SetActive(false)` targets the object itself;
//   several listeners separated by ';'). Method has 0 or 1 parameter; with `()` a 1-parameter method
//   receives the event's own argument.
// Links and events are resolved after all lines are built; then Awake/OnEnable run for a scene's active
// objects. A prefab (Resources) stays parked outside the scenes until instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class LayoutException : Exception { public LayoutException(string message) : base(message) { } }

    internal static class Layout
    {
        class Line
        {
            public int number;
            public string path;
            public readonly List<Type> comps = new List<Type>();
            public readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        }

        class Context
        {
            public string file;
            public readonly Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            public readonly List<GameObject> roots = new List<GameObject>();
            public readonly HashSet<string> rectPaths = new HashSet<string>();
            public readonly HashSet<Component> declared = new HashSet<Component>();
        }

        internal static void LoadScene(string file, SceneData scene)
        {
            var roots = Build(file, false, scene);
            foreach (var r in roots) if (!r.destroyed) Engine.SyncTree(r);
        }

        internal static GameObject LoadPrefab(string file, string name)
        {
            var roots = Build(file, true, null);
            if (roots.Count == 0) return null;
            roots[0].name = name;
            return roots[0];
        }

        /// <summary>A prefab from layout text (an asset bundle's placeholder model): the root object named `name`, or null.</summary>
        internal static GameObject LoadPrefab(string[] text, string source, string name)
        {
            var roots = Build(source, true, null, text);
            return roots.Find(r => r.name == name);
        }

        static List<GameObject> Build(string file, bool asset, SceneData scene, string[] text = null)
        {
            var ctx = new Context { file = Path.GetFileName(file) };
            var lines = Parse(text ?? File.ReadAllLines(file), ctx);
            foreach (var l in lines)
                if (l.comps.Exists(DemandsRect))
                {
                    ctx.rectPaths.Add(l.path);
                    for (var p = ParentPath(l.path); p != null && !lines.Exists(x => x.path == p); p = ParentPath(p)) ctx.rectPaths.Add(p);
                }
            Engine.building++;
            try
            {
                foreach (var l in lines)
                {
                    var go = GetOrCreate(l.path, ctx, asset, scene);
                    foreach (var t in l.comps)
                    {
                        var c = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
                        if (c != null) ctx.declared.Add(c);
                    }
                }
                foreach (var l in lines)
                    foreach (var kv in l.values)
                    {
                        try { Apply(ctx.byPath[l.path], l, kv.Key, kv.Value, ctx); }
                        catch (Exception e) when (!(e is LayoutException)) { throw Error(ctx, l, kv.Key + ": " + e.Message); }
                    }
                foreach (var c in ctx.declared) AutoLink(c);
            }
            finally { Engine.building--; }
            return ctx.roots;
        }

        static LayoutException Error(Context ctx, Line l, string message) { return new LayoutException(ctx.file + ":" + l.number + ": " + message); }

        static string ParentPath(string path) { int i = path.LastIndexOf('/'); return i < 0 ? null : path.Substring(0, i); }

        static GameObject GetOrCreate(string path, Context ctx, bool asset, SceneData scene)
        {
            if (ctx.byPath.TryGetValue(path, out var go)) return go;
            var pp = ParentPath(path);
            var parent = pp == null ? null : GetOrCreate(pp, ctx, asset, scene);
            bool rect = ctx.rectPaths.Contains(path) || (parent != null && parent.transform is RectTransform);
            go = new GameObject(pp == null ? path : path.Substring(pp.Length + 1), rect ? new[] { typeof(RectTransform) } : new Type[0]);
            go.isAsset = asset;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            else { go.sceneData = scene; ctx.roots.Add(go); }
            ctx.byPath[path] = go;
            return go;
        }

        internal static bool DemandsRect(Type t)
        {
            if (t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI") return true;
            if (t.Name == "Canvas" || t.Name == "CanvasGroup" || t.Name == "CanvasScaler" || t.Name == "GraphicRaycaster") return true;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform) || rc.m_Type2 == typeof(RectTransform)) return true;
            return false;
        }

        // ---- parsing ----
        static List<Line> Parse(string[] text, Context ctx)
        {
            var lines = new List<Line>();
            for (int n = 0; n < text.Length; n++)
            {
                var s = text[n].Trim();
                if (s.Length == 0 || s[0] == '#') continue;
                var line = new Line { number = n + 1 };
                int colon = s.IndexOf(':');
                line.path = (colon < 0 ? s : s.Substring(0, colon)).Trim().Trim('/');
                var tokens = Tokenize(colon < 0 ? "" : s.Substring(colon + 1));
                var compText = new StringBuilder();
                foreach (var tok in tokens)
                {
                    int eq = IndexOutside(tok, '=');
                    if (eq < 0 && line.values.Count == 0) { compText.Append(tok).Append(' '); continue; }
                    if (eq <= 0) throw Error(ctx, line, "expected key=value, got '" + tok + "'");
                    line.values.Add(new KeyValuePair<string, string>(tok.Substring(0, eq), tok.Substring(eq + 1)));
                }
                foreach (var name in compText.ToString().Split(','))
                    if (name.Trim().Length > 0) line.comps.Add(FindType(name.Trim()) ?? throw Error(ctx, line, "unknown component " + name.Trim()));
                lines.Add(line);
            }
            return lines;
        }

        // Splits on whitespace outside quotes and parentheses.
        static List<string> Tokenize(string s)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            bool quote = false; int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && quote && i + 1 < s.Length) { cur.Append(ch).Append(s[++i]); continue; }
                if (ch == '"') quote = !quote;
                else if (!quote && ch == '(') depth++;
                else if (!quote && ch == ')') depth--;
                if (char.IsWhiteSpace(ch) && !quote && depth == 0) { if (cur.Length > 0) { list.Add(cur.ToString()); cur.Clear(); } continue; }
                cur.Append(ch);
            }
            if (cur.Length > 0) list.Add(cur.ToString());
            return list;
        }

        static int IndexOutside(string s, char c)
        {
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '"') quote = !quote;
                else if (!quote && s[i] == c) return i;
                else if (!quote && (s[i] == '(')) return -1;
            }
            return -1;
        }

        static List<string> SplitTop(string s, char sep)
        {
            var list = new List<string>();
            bool quote = false; int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && quote) { i++; continue; }
                if (ch == '"') quote = !quote;
                else if (!quote && ch == '(') depth++;
                else if (!quote && ch == ')') depth--;
                else if (!quote && depth == 0 && ch == sep) { list.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            list.Add(s.Substring(start).Trim());
            return list;
        }

        static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length - 1)
                {
                    char e = s[++i];
                    sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        // ---- types and members ----
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var hit)) return hit;
                foreach (var an in new[] { "Assembly-CSharp", "Plugins" }) try { Assembly.Load(an); } catch (Exception) { }
                var found = new List<Type>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = Array.FindAll(e.Types, t => t != null); }
                    foreach (var t in ts)
                        if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition) found.Add(t);
                }
                if (found.Count > 1) found.RemoveAll(t => t.FullName != name && !(t.Namespace ?? "").StartsWith("UnityEngine"));
                if (found.Count > 1) throw new LayoutException("ambiguous component " + name + ": " + string.Join(", ", found.ConvertAll(t => t.FullName)));
                return types[name] = found.Count == 1 ? found[0] : null;
            }
        }

        static bool IsNamed(Type t, string n) { for (; t != null; t = t.BaseType) if (t.Name == n || t.FullName == n) return true; return false; }

        // A field or property of the type or its bases, any access (exact name, then ignoring case).
        internal static MemberInfo FindMember(Type type, string name)
        {
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((m is FieldInfo || m is PropertyInfo p && p.GetIndexParameters().Length == 0) && string.Equals(m.Name, name, cmp)) return m;
            return null;
        }
        internal static Type MemberType(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
        internal static object GetValue(MemberInfo m, object o) { return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o); }
        internal static void SetValue(MemberInfo m, object o, object v)
        {
            if (m is FieldInfo f) f.SetValue(o, v);
            else if (((PropertyInfo)m).CanWrite) ((PropertyInfo)m).SetValue(o, v);
            else throw new LayoutException(m.Name + " is read-only");
        }

        // ---- values ----
        static void Apply(GameObject go, Line l, string key, string value, Context ctx)
        {
            if (key == "active") { go.active = bool.Parse(value); return; }
            if (key == "tag") { go.tag = Unquote(value); return; }
            if (key == "layer") { go.layer = int.TryParse(value, out int n) ? n : LayerMask.NameToLayer(Unquote(value)); return; }
            int dot = key.LastIndexOf('.');
            string compName = dot > 0 ? key.Substring(0, dot) : null, member = dot > 0 ? key.Substring(dot + 1) : key;
            var candidates = new List<Component>();
            foreach (var t in l.comps) { var c = go.GetComponent(t); if (c != null) candidates.Add(c); }
            candidates.AddRange(go.components.FindAll(c => !(c is Transform)));
            candidates.Add(go.transform);
            foreach (var c in candidates)
            {
                if (compName != null && !IsNamed(c.GetType(), compName)) continue;
                var m = FindMember(c.GetType(), member);
                if (m == null) continue;
                var mt = MemberType(m);
                if (typeof(UnityEventBase).IsAssignableFrom(mt)) Wire(c, m, value, go, ctx);
                else SetValue(m, c, Convert(value, mt, ctx));
                return;
            }
            throw Error(ctx, l, "no component of " + l.path + " has a member " + key);
        }

        static object Convert(string raw, Type t, Context ctx)
        {
            if (t == typeof(string) || t == typeof(object)) return raw == "null" ? null : Unquote(raw);
            bool quoted = raw.StartsWith("\"");
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = raw.Length == 0 ? new List<string>() : SplitTop(raw, ',');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var it in items) list.Add(Convert(it, et, ctx));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            raw = Unquote(raw);
            if (!quoted && raw.StartsWith("@") && typeof(Object).IsAssignableFrom(t)) return Link(raw.Substring(1), t, ctx);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (raw == "null" || raw.Length == 0) return null;
                if (t == typeof(Material))   // a model's material: NAME[:SHADER[:TEXTURE]] (a bundle's stripped shader has an empty name)
                {
                    var m = raw.Split(':');
                    var mat = new Material(Shader.Find(m.Length > 1 ? m[1] : "")) { name = m[0] };
                    if (m.Length > 2) mat.mainTexture = (Texture)Convert(m[2], typeof(Texture2D), ctx);
                    return mat;
                }
                var o = Resources.Load(raw, t);
                if (o == null) Debug.LogWarning("Layout: no resource '" + raw + "' of type " + t.Name);
                return o;
            }
            if (t == typeof(bool)) return raw == "1" || bool.Parse(raw);
            if (t.IsEnum)
            {
                long v = 0;
                foreach (var part in raw.Split('|')) v |= System.Convert.ToInt64(Enum.Parse(t, part.Trim(), true));
                return Enum.ToObject(t, v);
            }
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
            if (raw.StartsWith("(") && raw.EndsWith(")"))
            {
                var parts = raw.Substring(1, raw.Length - 2).Split(',');
                var args = Array.ConvertAll(parts, p => (object)float.Parse(p.Trim(), CultureInfo.InvariantCulture));
                var sig = Array.ConvertAll(parts, p => typeof(float));
                var ctor = t.GetConstructor(sig) ?? throw new LayoutException(t.Name + " has no constructor of " + parts.Length + " floats");
                return ctor.Invoke(args);
            }
            if (raw.StartsWith("#") && (raw.Length == 7 || raw.Length == 9))
            {
                var b = new byte[4] { 0, 0, 0, 255 };
                for (int i = 0; i < (raw.Length - 1) / 2; i++) b[i] = byte.Parse(raw.Substring(1 + 2 * i, 2), NumberStyles.HexNumber);
                if (t.Name == "Color32") return Activator.CreateInstance(t, b[0], b[1], b[2], b[3]);
                return Activator.CreateInstance(t, b[0] / 255f, b[1] / 255f, b[2] / 255f, b[3] / 255f);
            }
            if (t.GetConstructor(new[] { typeof(string) }) is ConstructorInfo byText) return byText.Invoke(new object[] { raw });   // e.g. Dropdown options
            throw new LayoutException("cannot read '" + raw + "' as " + t.Name);
        }

        static GameObject FindPath(string path, Context ctx)
        {
            path = path.Trim('/');
            if (ctx.byPath.TryGetValue(path, out var go)) return go;
            foreach (var r in ctx.roots) if (ctx.byPath.TryGetValue(r.name + "/" + path, out go)) return go;
            return GameObject.Find(path);
        }

        static object Link(string path, Type t, Context ctx)
        {
            var go = FindPath(path, ctx) ?? throw new LayoutException("no object at @" + path);
            return Pick(go, t) ?? throw new LayoutException("@" + path + " has no " + t.Name);
        }

        static Object Pick(GameObject go, Type t)
        {
            if (t.IsAssignableFrom(typeof(GameObject))) return go;
            if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(go.transform) ? go.transform : null;
            return typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : null;
        }

        static void Wire(Component owner, MemberInfo m, string value, GameObject go, Context ctx)
        {
            var evt = (UnityEventBase)GetValue(m, owner);
            if (evt == null) { evt = (UnityEventBase)Activator.CreateInstance(MemberType(m), true); SetValue(m, owner, evt); }
            foreach (var spec in SplitTop(value, ';'))
            {
                if (spec.Length == 0) continue;
                var targetGo = go;
                var s = spec;
                if (s.StartsWith("@"))
                {
                    int colon = s.IndexOf(':');
                    if (colon < 0) throw new LayoutException("expected @Path:Component.Method in " + spec);
                    targetGo = FindPath(s.Substring(1, colon - 1), ctx) ?? throw new LayoutException("no object at " + s.Substring(0, colon));
                    s = s.Substring(colon + 1);
                }
                int paren = s.IndexOf('(');
                string call = paren < 0 ? s : s.Substring(0, paren);
                string arg = paren < 0 ? null : s.Substring(paren + 1, s.LastIndexOf(')') - paren - 1).Trim();
                int dot = call.LastIndexOf('.');
                if (dot <= 0) throw new LayoutException("expected Component.Method in " + spec);
                string compName = call.Substring(0, dot), method = call.Substring(dot + 1);
                Object target = compName == "GameObject" ? (Object)targetGo : targetGo.components.Find(c => IsNamed(c.GetType(), compName));
                if (target == null) throw new LayoutException(targetGo.name + " has no component " + compName);
                MethodInfo mi = null;
                for (var t = target.GetType(); t != null && mi == null; t = t.BaseType)
                    foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int n = cand.GetParameters().Length;
                        if (cand.Name != method || n > 1 || cand.IsGenericMethodDefinition) continue;
                        if (mi == null || (n == 1) == !string.IsNullOrEmpty(arg)) mi = cand;
                    }
                if (mi == null) throw new LayoutException(target.GetType().Name + " has no method " + method + " with 0 or 1 parameter");
                object argValue = null;
                if (!string.IsNullOrEmpty(arg) && mi.GetParameters().Length == 1) argValue = Convert(arg, mi.GetParameters()[0].ParameterType, ctx);
                evt.AddPersistentListener(target, mi, argValue);
            }
        }

        // Unity's loader would have these fields set in the Inspector: link them to the object of the same name below.
        static void AutoLink(Component c)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly || c is Transform) return;
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var ft = f.FieldType;
                    if (!(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
                    if (f.GetValue(c) is Object cur && cur != null) continue;
                    var found = Below(c.go, f.Name, StringComparison.Ordinal) ?? Below(c.go, f.Name, StringComparison.OrdinalIgnoreCase);
                    var v = found == null ? null : Pick(found, ft);
                    if (v != null) f.SetValue(c, v);
                }
        }

        static GameObject Below(GameObject go, string name, StringComparison cmp)
        {
            foreach (var ch in go.transform.children)
            {
                if (string.Equals(ch.go.name, name, cmp)) return ch.go;
                var deeper = Below(ch.go, name, cmp);
                if (deeper != null) return deeper;
            }
            return null;
        }
    }
}
