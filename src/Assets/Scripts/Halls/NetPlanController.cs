/*
 * Lets a user save the current scene's plan to a server, list the saved plans for the open scene,
 * delete them and open one. Show opens the panel and calls GetPlanList, which posts a form
 * request, parses the XML reply into Datas keyed by plan id, and then starts the LoadPlanList
 * coroutine to build one list item per entry. Clicking an item runs ShowPlan, which downloads and
 * extracts the plan zip into a per-user temp folder if that folder does not exist yet, and then
 * passes the folder to PlanController.UserPlan.RestoreNetPlan. UpLoad runs SavePlan, which
 * captures a thumbnail, writes the plan files, zips them and posts both. Server text replies are
 * split on '*': "1" is success, and "-1" carries a message in the second field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;

public class NetPlanController : MonoBehaviour
{
    public GameObject NetPlanUI;
    public GameObject WindowUI;
    public GameObject QuanJingBtn;
    public RectTransform ButtonPanel;
    public RectTransform Logo;
    public UICanvesScaler UICS;
    public Sprite DownIco;
    public Button NetPlanBtn;
    public RectTransform PlanList;
    public bool IsShow;
    //删除功能
    public GameObject UpLoadBtn;
    public GameObject DeleteBtn;
    public Toggle DeleteTog;
    //----------
    private string TempPath;
    /// <summary>
    /// Plan entries from the last list reply, keyed by id. Each list item's GameObject is named
    /// with the same id, which is how ShowPlan and DeletePlan find the entry for a clicked item.
    /// </summary>
    private Dictionary<string, NetPlanData> Datas = new Dictionary<string, NetPlanData>();
    /// <summary>
    /// Singleton reference. Only the first instance sets it and prepares TempPath; later instances
    /// skip all of Awake's setup.
    /// </summary>
    public static NetPlanController Init;
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
            // Per-user cache folder for downloaded plans. GetPlanPath builds the same path, so the
            // two must be changed together.
            TempPath = GlobalClass.persistentDataPath + "/Temp/" + UserDataHelper.User_Name + "_netplan";
            if (!Directory.Exists(TempPath))
            {
                Directory.CreateDirectory(TempPath);
            }
            // Reads the character at index 6 of the permissions string. When it is "1", the plan
            // button gets DownIco and the upload and delete buttons are hidden.
            if (UserDataHelper.Permissions.Substring(6, 1) == "1")
            {
                NetPlanBtn.transform.Find("BackGround").GetComponent<Image>().sprite = DownIco;
                UpLoadBtn.SetActive(false);
                DeleteBtn.SetActive(false);
            }

        }
    }
    public void Show()
    {
        NetPlanUI.SetActive(true);
        WindowUI.SetActive(false);
        // In a non-panoramic scene the panorama button is hidden and the button panel shrinks to
        // 65x60.
        if (!ModeStaticClass.ModeClass.IsPanoramic)
        {
            QuanJingBtn.gameObject.SetActive(false);
            ButtonPanel.sizeDelta = new Vector2(65, 60);
        }
        UIController.UIObject.QuanjingBtn.isOn = false;
        IsShow = true;
        GetPlanList();
    }
    public void Close()
    {
        // Turns the panorama toggle back on, removes the built list items, and then lets Unity
        // unload assets that are no longer referenced, such as loaded thumbnails.
        QuanJingBtn.GetComponent<Toggle>().isOn = true;
        GlobalClass.ClearList(PlanList);
        IsShow = false;
        WindowUI.SetActive(true);
        NetPlanUI.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
    public void UpLoad()
    {
        StartCoroutine(SavePlan());
    }
    IEnumerator SavePlan()
    {
        string Temppath = GlobalClass.persistentDataPath + "/Temp";
        string Dirpath = Temppath + "/Plan";
        NetPlanUI.SetActive(false);
        bool LocationShow = false;
        Vector2 UIAreaSize = UICS.GetUIAreaSize();
        float H = UIAreaSize.y;
        // The capture area is 4:3 at the full UI height. For example, a 1600x900 UI area gives W =
        // 1200 and SX = (1600 - 1200) / 2 + 5 = 205, so the logo sits just inside the captured
        // region. The upload callback moves it back to x = 5.
        float W = H / 0.75f;
        float SX = (UIAreaSize.x - W) / 2 + 5;
        Logo.anchoredPosition = new Vector2(SX, Logo.anchoredPosition.y);
        if (ModeStaticClass.ModeClass.LocationObject != null)
        {
            LocationShow = ModeStaticClass.ModeClass.LocationObject.activeSelf;
        }

        // The location markers are hidden so they do not appear in the thumbnail, and they are
        // shown again right after the pixels are read.
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(false);
        }
        // ReadPixels reads the current render target, so the coroutine waits until the frame,
        // including the panel hide and logo move above, is fully rendered.
        yield return new WaitForEndOfFrame();
        // The folder is emptied first so files from an earlier upload do not end up in the new
        // zip.
        if (Directory.Exists(Dirpath))
        {
            Directory.Delete(Dirpath, true);
        }
        Directory.CreateDirectory(Dirpath);

        //场景存图判定
        int Textureheight = Screen.height;
        // Applies the same 4:3 crop in screen pixels. For example, 1920x1080 gives width 1440 and
        // StartX = (1920 - 1440) / 2 = 240. StartX is clamped to 0 when the screen is narrower
        // than 4:3.
        int Texturewidth = Mathf.FloorToInt(Screen.height / 0.75f);
        int StartX = Mathf.FloorToInt((Screen.width - Texturewidth) / 2);
        if (StartX < 0)
        {
            StartX = 0;
        }

        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(StartX, 0, Texturewidth, Textureheight), 0, 0, false);
        // Scales the capture down to 360x270 before JPG encoding, so the thumbnail size does not
        // depend on screen resolution.
        t = ImageTool.ZoomTextureByTexture(t, 360, 270, false, false);
        byte[] SceneImageBtyes = t.EncodeToJPG();

        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(true);
        }

        //生成方案配置及其icon
        PlanController.UserPlan.CreatPlanXml(Dirpath, false);

        //上传代码
        //制作压缩包
        yield return new WaitForThreadedTask(() =>
        {
            ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
            FastZip Zip = new FastZip();
            Zip.Password = UserDataHelper.Brand;
            Zip.CreateZip(Temppath + "/plan.zip", Dirpath, true, null);
        }, System.Threading.ThreadPriority.Normal);
        //WWW
        WWWForm RequestForm = new WWWForm();
        RequestForm.AddField("a", "userPostPlan");
        RequestForm.AddField("username", UserDataHelper.User_Name);
        RequestForm.AddField("scene_number", GlobalClass.OpenSceneName);
        RequestForm.AddBinaryData("thumb", SceneImageBtyes);
        RequestForm.AddBinaryData("file", System.IO.File.ReadAllBytes(Temppath + "/plan.zip"));
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, RequestForm);
        // Runs when the request finishes. It restores the panel and the logo position either way,
        // and on "1" reloads the list so the new plan appears.
        UguiWaitingBox.Show("上传中...", NetWorkObject, (WWWResult) =>
        {
            UguiWaitingBox.Close();
            NetPlanUI.SetActive(true);
            Logo.anchoredPosition = new Vector2(5, Logo.anchoredPosition.y);
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                //上传成功后代码
                string[] WWWResults = WWWResult.text.Split('*');
                Debug.Log(WWWResult.text);
                switch (WWWResults[0])
                {
                    case "1":
                        GetPlanList();
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", WWWResults[1]);
                        break;
                    default:
                        break;
                }

            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }

        });
    }
    /// <summary>
    /// Shows or hides the "Close" child on every current list item. The label turns red while
    /// delete mode is on.
    /// </summary>
    public void DeleteToggle(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.transform.Find("Text").GetComponent<Text>().color = Color.red;
            for (int i = 0; i < PlanList.childCount; i++)
            {
                PlanList.GetChild(i).Find("Close").gameObject.SetActive(true);
            }
        }
        else
        {
            Tog.transform.Find("Text").GetComponent<Text>().color = Color.white;
            for (int i = 0; i < PlanList.childCount; i++)
            {
                PlanList.GetChild(i).Find("Close").gameObject.SetActive(false);
            }

        }
    }
    /// <summary>
    /// Uses the item's GameObject name as the plan id. Only on a "1" reply is the entry removed
    /// from Datas and the item destroyed, so a failed delete leaves the list unchanged.
    /// </summary>
    private void DeletePlan(Button Btn)
    {
        //删除方案操作
        WWWForm RequestForm = new WWWForm();
        RequestForm.AddField("a", "userDelPlan");
        RequestForm.AddField("id", Btn.transform.parent.name);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, RequestForm);
        UguiWaitingBox.Show("删除中...", NetWorkObject, (WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                //删除方案成功后读取删除结果
                string[] WWWResults = WWWResult.text.Split('*');
                switch (WWWResults[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", WWWResults[1]);
                        break;
                    case "1":
                        UguiNoticeBox.Show("删除成功", 1);
                        Datas.Remove(Btn.transform.parent.name);
                        Destroy(Btn.transform.parent.gameObject);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }
    /// <summary>
    /// Resets the delete-mode toggle before reloading. On success the waiting box stays open, and
    /// LoadPlanList closes it after building the items. A reply that does not start with "&lt;?xml"
    /// is ignored and the old list stays.
    /// </summary>
    public void GetPlanList()
    {
        DeleteTog.isOn = false;
        //加载网络方案列表
        WWWForm RequestForm = new WWWForm();
        RequestForm.AddField("a", "userGetPlan");
        RequestForm.AddField("username", UserDataHelper.User_Name);
        RequestForm.AddField("scene_number", GlobalClass.OpenSceneName);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, RequestForm);
        UguiWaitingBox.Show("加载列表中...", NetWorkObject, (WWWResult) =>
        {
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                //加载列表成功后解析列表读取
                string temp = WWWResult.text;
                if (temp.StartsWith("<?xml"))
                {
                    XmlDocument Xmlfile = new XmlDocument();
                    // With no resolver, the parser does not fetch external resources referenced by
                    // the reply.
                    Xmlfile.XmlResolver = null;
                    Xmlfile.LoadXml(temp);
                    // Expects a root "note" element whose children each carry id, title, thumb and
                    // file attributes. When ids are duplicated, the first one is kept.
                    XmlNodeList Nodes = Xmlfile.SelectSingleNode("note").ChildNodes;
                    Datas.Clear();
                    foreach (XmlNode Node in Nodes)
                    {
                        string id = Node.Attributes["id"].Value;
                        string title = Node.Attributes["title"].Value;
                        string thumb = Node.Attributes["thumb"].Value;
                        string file = Node.Attributes["file"].Value;
                        if (!Datas.ContainsKey(id))
                        {
                            Datas.Add(id, new NetPlanData(id, title, thumb, file));
                        }
                    }
                    Debug.Log(temp);
                    // Stops any list build still running from an earlier request, so two
                    // coroutines do not add items to PlanList at once.
                    StopAllCoroutines();
                    StartCoroutine(LoadPlanList());
                }

            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }
    /// <summary>
    /// Adds one item per frame. The ScrollViewGrid stays disabled until five items exist, or until
    /// the loop ends for shorter lists. Velocity and horizontal offset are reset so the view starts
    /// at the beginning.
    /// </summary>
    IEnumerator LoadPlanList()
    {
        GlobalClass.ClearList(PlanList);
        ScrollViewGrid SVG = PlanList.transform.parent.parent.GetComponent<ScrollViewGrid>();
        ScrollRect SR = PlanList.transform.parent.parent.GetComponent<ScrollRect>();
        SVG.enabled = false;
        SR.velocity = Vector2.zero;
        PlanList.anchoredPosition = new Vector2(0, PlanList.anchoredPosition.y);
        //逐方案加载缩略图
        Object Base = Resources.Load("NetPlan/PlanBase");
        foreach (string Key in Datas.Keys)
        {
            NetPlanData Data = Datas[Key];
            GameObject go = Instantiate(Base) as GameObject;
            go.name = Data.Id;
            go.transform.Find("MainPanel/Text").GetComponent<Text>().text = Data.Title;
            // Gives each item its thumbnail address and the cache folder, from Datas and TempPath.
            go.GetComponent<ImageItem>().ImagePath = Data.ImagePath;
            go.GetComponent<ImageItem>().TempPath = TempPath;
            // The whole item's click opens the plan, and its button click is routed to DeletePlan
            // with that button.
            go.GetComponent<UIEvent>().OnClick += this.ShowPlan;
            go.GetComponent<UIEvent>().OnButtonClick += this.DeletePlan;
            go.transform.SetParent(PlanList, false);
            yield return null;
            if (PlanList.childCount == 5)
            {
                SVG.enabled = true;
            }
        }
        if (!SVG.enabled)
        {
            SVG.enabled = true;
        }

        UguiWaitingBox.Close();
    }
    /// <summary>
    /// The cache is checked only by whether the folder plan_&lt;id&gt; exists. If it does, it is
    /// restored without downloading, so a changed server copy is not fetched again. A new download
    /// is written as a zip, extracted with the same password used for upload, and the zip is then
    /// deleted.
    /// </summary>
    private void ShowPlan(GameObject go)
    {
        Debug.Log(go.name);
        NetPlanData Data = Datas[go.name];
        string planpath = TempPath + "/plan_" + Data.Id;
        Debug.Log(planpath);
        if (!Directory.Exists(TempPath + "/plan_" + Data.Id))
        {
            WWW NetWorkObject = new WWW(Data.FilePath);
            UguiWaitingBox.Show("下载方案中...", NetWorkObject, (WWWResult) =>
             {
                 if (string.IsNullOrEmpty(WWWResult.error))
                 {
                     string zipPath = TempPath + "/plan_" + Data.Id + ".zip";
                     File.WriteAllBytes(zipPath, WWWResult.bytes);
                     ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
                     FastZip Zip = new FastZip();
                     Zip.Password = UserDataHelper.Brand;
                     Zip.ExtractZip(zipPath, planpath, null);
                     File.Delete(zipPath);
                     PlanController.UserPlan.RestoreNetPlan(planpath);
                 }
                 else
                 {
                     UguiMessageBox.Show("提示", "网络连接错误，请重试");
                 }
             });
        }
        else
        {
            PlanController.UserPlan.RestoreNetPlan(planpath);
        }
    }
    /// <summary>
    /// 获取与场景编号吻合的方案文件名
    /// </summary>
    /// <param name="Scene_Number"></param>
    /// <returns></returns>
    public static string GetPlanName(string Scene_Number)
    {
        string PlanPath = GetPlanPath();
        DirectoryInfo PlanDir = new DirectoryInfo(PlanPath);
        DirectoryInfo[] Plans = PlanDir.GetDirectories();
        for (int i = 0; i < Plans.Length; i++)
        {
            if (Plans[i].Name.Contains(Scene_Number))
            {
                return Plans[i].Name;
            }
        }
        Debug.Log("ok");
        return string.Empty;
    }
    /// <summary>
    /// 获取网络方案存放路径
    /// </summary>
    /// <returns></returns>
    public static string GetPlanPath()
    {
        string PlanPlace = GlobalClass.persistentDataPath + "/Temp/" + UserDataHelper.User_Name + "_netplan";
        if (!Directory.Exists(PlanPlace))
        {
            Directory.CreateDirectory(PlanPlace);
        }
        return PlanPlace;
    }

    /// <summary>
    /// 网络方案包含属性
    /// </summary>
    public struct NetPlanData
    {
        public string Id;
        public string Title;
        public string ImagePath;
        public string FilePath;
        public NetPlanData(string _id, string _title, string _imagepath, string _filepath)
        {
            Id = _id;
            Title = _title;
            ImagePath = _imagepath;
            FilePath = _filepath;
        }
    }
}
