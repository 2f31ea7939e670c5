// Stand-in for LitJson's JsonData and JsonMapper, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonData
    {
        JsonNode node;

        internal JsonData(JsonNode node) { this.node = node; }

        public bool IsObject { get { return node is JsonObject; } }
        public bool IsArray { get { return node is JsonArray; } }
        public bool IsString { get { return GetJsonType() == JsonType.String; } }

        public JsonType GetJsonType()
        {
            if (node is JsonObject) return JsonType.Object;
            if (node is JsonArray) return JsonType.Array;
            if (node == null) return JsonType.None;
            switch (node.GetValueKind())
            {
                case JsonValueKind.String: return JsonType.String;
                case JsonValueKind.True: case JsonValueKind.False: return JsonType.Boolean;
                case JsonValueKind.Number:
                    string s = node.ToJsonString();
                    return s.Contains('.') || s.Contains('e') || s.Contains('E') ? JsonType.Double : long.TryParse(s, out long l) && l >= int.MinValue && l <= int.MaxValue ? JsonType.Int : JsonType.Long;
                default: return JsonType.None;
            }
        }

        public int Count
        {
            get
            {
                if (node is JsonObject o) return o.Count;
                if (node is JsonArray a) return a.Count;
                return 0;
            }
        }

        public ICollection<string> Keys { get { return node is JsonObject o ? o.Select(p => p.Key).ToList() : new List<string>(); } }

        public JsonData this[string key] { get { return Wrap(((JsonObject)node)[key]); } }
        public JsonData this[int index] { get { return Wrap(((JsonArray)node)[index]); } }

        public string ToJson() { return node == null ? "null" : node.ToJsonString(JsonMapper.Options); }

        public override string ToString()
        {
            if (node == null) return "";
            return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : ToJson();
        }

        static JsonData Wrap(JsonNode n) { return n == null ? null : new JsonData(n); }

        public static explicit operator string(JsonData d) { return d == null ? null : d.ToString(); }
        public static explicit operator int(JsonData d) { return int.Parse(d.ToString()); }
        public static explicit operator double(JsonData d) { return double.Parse(d.ToString(), System.Globalization.CultureInfo.InvariantCulture); }
        public static explicit operator bool(JsonData d) { return d.node.GetValue<bool>(); }
    }

    public static class JsonMapper
    {
        // LitJson maps public fields as well as properties.
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static JsonData ToObject(string json) { return new JsonData(JsonNode.Parse(json)); }

        public static T ToObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, Options); }

        public static string ToJson(object obj)
        {
            return obj is JsonData d ? d.ToJson() : JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), Options);
        }
    }
}
