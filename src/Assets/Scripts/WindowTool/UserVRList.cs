using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml;

/// <summary>
/// 我的VR
/// </summary>
public class UserVRList : MonoBehaviour
{
    public RectTransform List;

    public HXShare Share;

    private void Start()
    {
        string XmlPath = GlobalClass.GetUser_VRPath() + "/VRList.xml";
        if (File.Exists(XmlPath))
        {
            XmlDocument XDT = new XmlDocument();
            XDT.Load(XmlPath);
            XmlNodeList nodes = XDT.SelectNodes("note/VR");
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodes[i].Attributes["type"].Value != "0")
                {
                    continue;
                }
                string Id = nodes[i].Attributes["id"].Value;
                GameObject go = Instantiate(Resources.Load("PeiZhuan/VRBase")) as GameObject;
                go.name = Id;
                go.transform.Find("Title").GetComponent<Text>().text = "编号：" + nodes[i].Attributes["title"].Value + "\n创建时间：" + nodes[i].Attributes["time"].Value;
                go.transform.Find("VRImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(GlobalClass.GetUser_VRPath() + "/" + Id + "/Image.jpg", true);
                go.GetComponent<UIEvent>().OnClick += Share.ShowVR_Click;
                go.transform.SetParent(List, false);
            }
        }
    }
}
