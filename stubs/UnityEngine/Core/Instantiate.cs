// Stand-in for Unity's Object.Instantiate (engine not available here): a deep copy of a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    // Copied: app components' public and [SerializeField] fields; engine stand-in components' fields (their
    // state, as Unity's native copy would). References into the copied hierarchy are redirected to the copy;
    // references outside stay. Lists, arrays and [Serializable] classes are copied; UnityEvents keep their
    // persistent listeners (retargeted); runtime listeners and delegates are not copied.
    static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.building++;
            GameObject copy;
            try
            {
                copy = CopyObject(src, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldStays);
                else copy.sceneData = SceneManagement.SceneManager.ActiveData;
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Engine.building--; }
            Engine.SyncTree(copy);
            return original is Component oc ? (Object)map[oc] : copy;
        }

        static GameObject CopyObject(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            g.tag = src.tag; g.layer = src.layer; g.active = src.active;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform);
            if (src.transform is RectTransform sr) ((RectTransform)g.transform).CopyRect(sr);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (var t in src.transform.children)
            {
                var child = CopyObject(t.go, map);
                child.transform.parentT = g.transform;
                g.transform.children.Add(child.transform);
                child.sceneData = null;
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!engineType && !Serializable(f.FieldType)) continue;
                    var v = f.GetValue(src);
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && v == null) continue;
                    f.SetValue(dst, CopyValue(v, map, 0));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !IsSystem(t) && (t.IsValueType || t.IsSerializable);
        }

        static bool IsSystem(Type t) { return (t.Namespace ?? "").StartsWith("System"); }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is UnityEventBase e)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
                foreach (var l in e.PersistentListeners)
                    ne.AddPersistentListener(l.target != null && map.TryGetValue(l.target, out var mt) ? (Object)mt : l.target, l.method, l.arg is Object ao && map.TryGetValue(ao, out var ma) ? ma : l.arg);
                return ne;
            }
            if (depth > 8 || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) nl.Add(CopyValue(x, map, depth + 1));
                return nl;
            }
            if (v.GetType().IsSerializable && !IsSystem(v.GetType()) && v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(v.GetType(), true);
                foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
