// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;          // a parked prefab asset (Resources layout): not in any scene, no lifecycle
        internal SceneData sceneData;   // meaningful on roots
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            var tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            sceneData = SceneManager.ActiveData;
            Engine.Register(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed) return false;
                for (var t = transform; t != null; t = t.parentT) if (!t.go.active) return false;
                return true;
            }
        }
        public Scene scene { get { var r = transform.root.go; return new Scene(r.isAsset ? null : r.sceneData); } }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            Engine.SyncTree(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) Engine.EnsureRect(this);
                return transform;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (Layout.DemandsRect(type)) Engine.EnsureRect(this);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in components) if (!c.destroyed && IsNamed(c.GetType(), type)) return c; return null; }
        static bool IsNamed(Type t, string n) { for (; t != null; t = t.BaseType) if (t.Name == n || t.FullName == n) return true; return false; }
        public T[] GetComponents<T>() { return Collect<T>(false, true).ToArray(); }
        public Component[] GetComponents(Type type) { return Collect<Component>(false, true).FindAll(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect<T>(true, includeInactive); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type type) { foreach (var c in Collect<Component>(true, false)) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive).ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect<Component>(true, includeInactive).FindAll(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                if (t.go.activeInHierarchy || t.go.isAsset) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy || t.go.isAsset) list.AddRange(t.go.GetComponents<T>());
            return list.ToArray();
        }

        // Depth-first over this object (and its subtree when deep); inactive objects are skipped unless asked for.
        List<T> Collect<T>(bool deep, bool includeInactive)
        {
            var list = new List<T>();
            Walk(this, deep, includeInactive, list);
            return list;
        }
        static void Walk<T>(GameObject g, bool deep, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !(g.isAsset ? g.active : g.activeInHierarchy)) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
            if (deep) foreach (var ch in g.transform.children.ToArray()) Walk(ch.go, true, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) any |= Engine.Send(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) Engine.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (var r in Engine.Roots())
                {
                    if (r.name != first) continue;
                    var t = i < 0 ? r.transform : r.transform.Find(path.Substring(i + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                if (name.StartsWith("/")) return null;
            }
            foreach (var g in Engine.SceneObjects())
                if (g.activeInHierarchy && (g.name == name || (name.Contains("/") && PathEnds(g.transform, name)))) return g;
            return null;
        }
        static bool PathEnds(Transform t, string path)
        {
            var parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentT)
                if (t == null || t.go.name != parts[i]) return false;
            return true;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { var all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var g in Engine.SceneObjects()) if (g.activeInHierarchy && g.tag == tag) list.Add(g);
            return list.ToArray();
        }
    }
}
