// Stand-in for Unity's UnityEngine.WWWForm (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                void Text(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                for (int i = 0; i < fields.Count; i++)
                {
                    var f = fields[i];
                    if (!multipart)
                    {
                        Text((i > 0 ? "&" : "") + WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value)));
                        continue;
                    }
                    Text("--" + boundary + "\r\nContent-Type: " + (f.mime ?? "text/plain; charset=\"utf-8\"")
                        + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"" : "") + "\r\n\r\n");
                    body.Write(f.value, 0, f.value.Length);
                    Text("\r\n");
                }
                if (multipart) Text("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
