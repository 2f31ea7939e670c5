using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace WELLELOR
{
    /// <summary>
    /// 设置里的一个应用位: 名称, 程序路径, 图标路径
    /// </summary>
    public class AppItem : MonoBehaviour
    {
        public InputField NameField;
        public InputField PathField;
        public InputField IcoField;
        public Image IcoImage;

        public void SetInformation(string icopath, string apppath, string appname)
        {
            NameField.text = appname;
            PathField.text = apppath;
            IcoField.text = icopath;
            if (File.Exists(icopath))
            {
                IcoImage.sprite = ImageTool.LoadSpritByPath(icopath, true);
            }
        }

        /// <summary>
        /// 没有名称或路径时返回空
        /// </summary>
        public string GetXMLString()
        {
            string name = NameField.text.Trim();
            string path = PathField.text.Trim();
            if (name == string.Empty || path == string.Empty)
            {
                return string.Empty;
            }
            return "<x id=\"" + Escape(gameObject.name) + "\" apppath=\"" + Escape(path) + "\" appname=\"" + Escape(name) + "\" icopath=\"" + Escape(IcoField.text.Trim()) + "\"/>";
        }

        static string Escape(string s)
        {
            return System.Security.SecurityElement.Escape(s);
        }
    }
}
