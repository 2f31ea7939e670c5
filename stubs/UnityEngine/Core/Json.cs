// Stand-in for Unity's UnityEngine.JsonUtility (engine not available here): public and [SerializeField] fields, by exact name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Fill(doc.RootElement, objectToOverwrite);
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : ToNode(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true) && !f.IsInitOnly) yield return f;
        }

        static void Fill(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must be an object");
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonElement v, Type t, object current)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt64()) : Enum.Parse(t, v.GetString());
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (v.ValueKind == JsonValueKind.Array) foreach (var x in v.EnumerateArray()) list.Add(Read(x, et, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            var o = current ?? Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object) Fill(v, o);
            return o;
        }

        static JsonNode ToNode(object o)
        {
            if (o == null) return null;
            var t = o.GetType();
            if (o is string s) return JsonValue.Create(s);
            if (o is bool b) return JsonValue.Create(b);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(o));
            if (t.IsPrimitive || o is decimal) return JsonNode.Parse(Convert.ToString(o, CultureInfo.InvariantCulture));
            if (o is IList l) { var a = new JsonArray(); foreach (var x in l) a.Add(ToNode(x)); return a; }
            var n = new JsonObject();
            foreach (var f in Fields(t)) n[f.Name] = ToNode(f.GetValue(o));
            return n;
        }
    }
}
