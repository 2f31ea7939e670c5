/*
 * Builds a slide-in list of saved panoramas that match the scenes of one layout, posts the matched
 * combination to the server to create a share, records the server's reply in a local XML index,
 * and opens a clicked panorama as a six-sided skybox. ShowPanel slides the panel in and then runs
 * LoadShareItems, which fills SceneList from GlobalClass.HXLayout and then narrows it to scenes
 * that have a local VR entry. Submit reads that narrowed SceneList, so it gives the intended
 * result only after loading has finished. On a successful reply AddUserVR appends a VR node and
 * copies HXImagePath into a new numbered folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class HXShare : MonoBehaviour 
{
    /// <summary>
    /// 选中的方案和位置
    /// </summary>
    public string HXId;

    /// <summary>
    /// 方案编号
    /// </summary>
    public string HXNumber;

    /// <summary>
    /// 首页截图
    /// </summary>
    public string HXImagePath;

    /// <summary>
    /// 观察点集合
    /// </summary>
    public List<HXFPointInformation> HXPoints;

    /// <summary>
    /// 原本图片
    /// </summary>
    public string ImageSize;

    /// <summary>
    /// 场景列表
    /// </summary>
    private Dictionary<string, string> SceneList = new Dictionary<string, string>();

    /// <summary>
    /// 右侧的空间预览
    /// </summary>
    public RectTransform Panel;

    /// <summary>
    /// 空间预览下的列表
    /// </summary>
    public RectTransform List;

    /// <summary>
    /// Static handle to this component, claimed in Awake by the first instance to wake; later
    /// instances leave it unchanged.
    /// </summary>
    public static HXShare Init;

    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }

    }

    /// <summary>
    /// 显示空间预览列表
    /// </summary>
    public void ShowPanel()
    {
        // The activeSelf guard stops repeated calls from restarting the tween and adding a second
        // copy of the list while the panel is shown.
        if (!Panel.gameObject.activeSelf)
        {
            Panel.gameObject.SetActive(true);
            // The list is built only after the 0.3 s slide to x = 0 finishes; HidePanel moves the
            // panel back to x = 415.
            Panel.DOAnchorPosX(0f, 0.3f).OnComplete(delegate()
            {
                StartCoroutine(LoadShareItems());
            });
        }
    }

    /// <summary>
    /// 加载列表的场景
    /// </summary>
    private IEnumerator LoadShareItems()
    {
        Debug.Log(HXId);
        // When HXId has no layout entry, nothing is built and SceneList keeps whatever it held
        // before.
        if (GlobalClass.HXLayout.Contains(HXId))
        {
            Debug.Log(HXId + "ok");
            XmlNodeList SceneNodes = (GlobalClass.HXLayout[HXId] as XmlNode).ChildNodes;
            SceneList.Clear();
            foreach (XmlNode Temp in SceneNodes)
            {
                // Each scene attribute maps to "scene*title", for example "A01*Kitchen"; a
                // repeated scene attribute makes Dictionary.Add throw.
                SceneList.Add(Temp.Attributes["scene"].Value, Temp.Attributes["scene"].Value + "*" + Temp.Attributes["title"].Value);
                Debug.Log(Temp.Attributes["scene"].Value);
            }
            Dictionary<string, string> TempList = new Dictionary<string, string>();
            // sum counts the scenes still without a match, and the scan stops once it reaches
            // zero.
            int sum = SceneList.Count;
				string XmlPath =  GlobalClass.GetUser_VRPath()+"/VRList.xml";
            if (File.Exists(XmlPath))
            {
                XmlDocument XDT = new XmlDocument();
                XDT.Load(XmlPath);
                XmlNodeList nodes = XDT.SelectNodes("note/VR");
                // Walking from the last node to the first picks the newest entry for each scene,
                // because AddUserVR appends to the end; older entries with the same title are
                // skipped by the TempList check.
                for (int i = nodes.Count - 1; i >= 0; i--)
                {
                    if (sum > 0)
                    {
                        string SceneNumber = nodes[i].Attributes["title"].Value;
                        // The id is the last segment of url after splitting on '/', so "x/y/123"
                        // gives "123".
                        string[] Strs = nodes[i].Attributes["url"].Value.Split('/');
                        string id = Strs[Strs.Length-1];
                        if (SceneList.ContainsKey(SceneNumber))
                        {
                            if (TempList.ContainsKey(SceneNumber))
                            {
                                continue;
                            }
                            // The stored value grows to "scene*title*id", for example
                            // "A01*Kitchen*123", and Submit joins these values into content.
                            TempList.Add(SceneNumber, SceneList[SceneNumber] + "*" + id);
                            sum--;
                            string Id = nodes[i].Attributes["id"].Value;
                            string CreatTime = nodes[i].Attributes["time"].Value;
                            string Url = nodes[i].Attributes["url"].Value;
						string Image =  GlobalClass.GetUser_VRPath()+"/"+ Id + "/Image.jpg";
                            GameObject go = Instantiate(Resources.Load("PeiZhuan/VRBase")) as GameObject;
                            go.name = Id;
                            string[] StyleAndType = DataHelper.GetSceneStyleAndType(SceneNumber);
                            string Style = StyleAndType[0];
                            // Index 1 of "scene*title" is the title from the layout node, shown
                            // here as the space type.
                            string Type = SceneList[SceneNumber].Split('*')[1];
                            go.transform.Find("Title").GetComponent<Text>().text = "编号：" + SceneNumber + "\n风格：" + Style + "\n空间：" + Type + "\n创建时间：" + CreatTime;
                            go.transform.Find("VRImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Image, true);
                            go.GetComponent<UIEvent>().OnClick += ShowVR_Click;
                            go.transform.SetParent(List, false);
                            // Yielding after each item spreads the instantiation and image loading
                            // over several frames.
                            yield return null;
                        }
                    }
                    else
                    {
                        break;
                    }

                }
            }
            // Scenes with no local VR entry drop out here, so Submit's count check sees only
            // usable combinations.
            SceneList = TempList;
        }
    }

    /// <summary>
    /// 创建分享的方案资讯
    /// </summary>
    public void Submit()
    {
        // Needs at least one scene matched by LoadShareItems; an empty SceneList shows a message
        // instead.
        if (SceneList.Count >= 1)
        {
        //创建第一个观察点URL
        WWWForm From = new WWWForm();
            From.AddField("a", "layoutShare");
        From.AddField("scene_id", HXId);
        From.AddField("username", UserDataHelper.User_Name);
        string content = string.Empty;
        foreach (string key in SceneList.Keys)
        {
            content += SceneList[key] + "$";
        }
        // Drops the trailing "$", giving for example "A01*Kitchen*123$B02*Bed*456".
        content = content.Remove(content.Length - 1);
        From.AddField("content", content);
            string address = string.Empty;
            // Each observation point becomes "Text*Position", joined with "$" in the same way as
            // content.
            for (int i = 0; i < HXPoints.Count; i++)
            {
                address += HXPoints[i].Text + "*" + HXPoints[i].Position + "$";
            }
            address = address.Remove(address.Length - 1);
            From.AddField("address", address);
            From.AddField("size", ImageSize);
        Debug.Log(content);
        WWW www = new WWW(GlobalClass.NetworkApi, From);
        // The callback runs when the request completes and closes the waiting box before reading
        // the reply.
        UguiWaitingBox.Show("提交中...", www, delegate(WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply is "code*payload": "-1" shows the payload as a message, while "1"
                // treats the payload as the share URL; any other code is only logged.
                string[] MessageList = WWWResult.text.Split('*');
                switch (MessageList[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", MessageList[1]);
                        break;
                    case "1":
                            
                            // The URL is stored in the local index first, and the returned logo
                            // path is not used here.
                            AddUserVR(MessageList[1]);
                            ShareController.CreatHXShare(MessageList[1], HXImagePath, HXNumber);
                        break;
                }
                Debug.Log(WWWResult.text);
            }
        });
        }
        else
        {
            UguiMessageBox.Show("提示", "没有可用的分享组合");
        }
    }
    
    /// <summary>
    /// 添加本地VR
    /// </summary>
    /// <param name="Url"></param>
    private string AddUserVR(string Url)
    {
			string XmlPath =  GlobalClass.GetUser_VRPath()+"/VRList.xml";
        // A missing index file is created with vrindex 0, so the first entry gets folder 0.
        if (!File.Exists(XmlPath))
        {
            string Title = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><index vrindex='0'/></note>";
                File.WriteAllText(XmlPath, Title);
        }
        XmlDocument XDT = new XmlDocument();
            XDT.Load(XmlPath);
        XmlNode NodeNote = XDT.SelectSingleNode("note");
        XmlNode NodeIndex = XDT.SelectSingleNode("note/index");
        // vrindex holds the next free folder number; this entry takes it, and the number is then
        // incremented and saved, so ids run 0, 1, 2 and so on.
        int Index = int.Parse(NodeIndex.Attributes["vrindex"].Value);
		string bigDir =  GlobalClass.GetUser_VRPath()+"/"+Index;
        Directory.CreateDirectory(bigDir);
        // The cover screenshot is copied in as Image.jpg, which LoadShareItems loads as the
        // thumbnail for this entry.
        File.WriteAllBytes(bigDir + "/Image.jpg", File.ReadAllBytes(HXImagePath));
            XmlElement NodeItem = XDT.CreateElement("VR");
            NodeItem.SetAttribute("id", Index.ToString());
            NodeItem.SetAttribute("title", HXNumber);
            NodeItem.SetAttribute("url", Url);
            // This timestamp is what LoadShareItems shows as the creation time.
            NodeItem.SetAttribute("time", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            NodeItem.SetAttribute("type", "1");
            Index++;
            NodeIndex.Attributes["vrindex"].Value = Index.ToString();
            NodeNote.AppendChild(NodeItem);
            XDT.Save(XmlPath);
        // Returns a path to ShareLogo.jpg inside the new folder; this method does not write that
        // file.
        return bigDir + "/ShareLogo.jpg";
    }

    /// <summary>
    /// 查看全景VR
    /// </summary>
    /// <param name="Url"></param>
    public  void ShowVR_Click(GameObject Item)
    {
		// Item.name was set to the VR id in LoadShareItems, so this is that entry's folder holding
		// the six face images.
		string Url = GlobalClass.GetUser_VRPath() + "/" + Item.name;
        Texture2D Front = ImageTool.LoadTexture2DByPath(Url + "/Front.jpg", true);
        Texture2D Back = ImageTool.LoadTexture2DByPath(Url + "/Back.jpg", true);
        Texture2D Up = ImageTool.LoadTexture2DByPath(Url + "/Up.jpg", true);
        Texture2D Down = ImageTool.LoadTexture2DByPath(Url + "/Down.jpg", true);
        Texture2D Left = ImageTool.LoadTexture2DByPath(Url + "/Left.jpg", true);
        Texture2D Right = ImageTool.LoadTexture2DByPath(Url + "/Right.jpg", true);
        Front.wrapMode = TextureWrapMode.Repeat;
        Back.wrapMode = TextureWrapMode.Repeat;
        Up.wrapMode = TextureWrapMode.Repeat;
        Down.wrapMode = TextureWrapMode.Repeat;
        Left.wrapMode = TextureWrapMode.Repeat;
        Right.wrapMode = TextureWrapMode.Repeat;
        // The skybox is placed at the origin, and each child face receives the matching texture.
        GameObject Sky = Instantiate(Resources.Load("UserVR/SkyBox")) as GameObject;
        Sky.name = "SkyBox";
        Sky.transform.position = Vector3.zero;
        Sky.transform.Find("Front").GetComponent<MeshRenderer>().material.mainTexture = Front;
        Sky.transform.Find("Back").GetComponent<MeshRenderer>().material.mainTexture = Back;
        Sky.transform.Find("Up").GetComponent<MeshRenderer>().material.mainTexture = Up;
        Sky.transform.Find("Down").GetComponent<MeshRenderer>().material.mainTexture = Down;
        Sky.transform.Find("Left").GetComponent<MeshRenderer>().material.mainTexture = Left;
        Sky.transform.Find("Right").GetComponent<MeshRenderer>().material.mainTexture = Right;
        GameObject Panoramic = Instantiate(Resources.Load("UserVR/Panoramic")) as GameObject;
        Panoramic.name = "Panoramic";
        Panoramic.transform.position = Vector3.zero;
        // The Panoramic controller receives the skybox it works with.
        Panoramic.GetComponent<UserVRController>().Sky = Sky;
        // Turning off the UI camera and canvas leaves only the panorama on screen.
        MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(false);
        MenuController.Init.UICanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// 隐藏空间预览
    /// </summary>
    public void HidePanel()
    {
        // Slides out to x = 415 over 0.3 s, then clears the items and deactivates the panel, so
        // the next ShowPanel builds a fresh list.
        Panel.DOAnchorPosX(415f, 0.3f).OnComplete(delegate()
        {
            GlobalClass.ClearList(List);
            Panel.gameObject.SetActive(false);
        });
    }
}
