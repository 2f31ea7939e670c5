/*
 * Holds one JSON member as a pair of a string key and its JsonData value, both readable and
 * replaceable.
 */
namespace LitJson
{
    public class JsonKeyValuePair
    {
        JsonData data;
        private string key;

        public JsonKeyValuePair(string key, JsonData data)
        {
            this.key = key;
            this.data = data;
        }

        public JsonData Value
        {
            get { return data; }
            set { data = value; }
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }
    }
}
