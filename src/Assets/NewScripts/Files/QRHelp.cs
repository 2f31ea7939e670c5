using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace WELLELOR
{
    /// <summary>
    /// 扫码帮助: 帮助页地址来自同步的 xml/QRHelp.xml (&lt;note title='' url=''/&gt;)
    /// </summary>
    public static class QRHelp
    {
        static XmlElement GetHelp()
        {
            string path = GlobalClass.GetApp_XmlFilePath() + "/QRHelp.xml";
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(path);
                XmlElement note = XmlDoc.SelectSingleNode("note") as XmlElement;
                return note != null && note.GetAttribute("url") != string.Empty ? note : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 是否有帮助
        /// </summary>
        public static bool ActionHelp()
        {
            return GetHelp() != null;
        }

        public static void Show()
        {
            XmlElement help = GetHelp();
            if (help == null)
            {
                UguiMessageBox.Show("提示", "暂无帮助信息");
                return;
            }
            GameObject go = Object.Instantiate(Resources.Load("QRHelpCanvas")) as GameObject;
            go.name = "QRHelpCanvas";
            go.transform.Find("Windows/Title").GetComponent<Text>().text = help.GetAttribute("title");
            go.transform.Find("Windows/QRImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(help.GetAttribute("url"), true, false);
        }
    }
}
