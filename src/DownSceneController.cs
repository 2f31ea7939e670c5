/*
 * Keeps a persistent queue of scene and package downloads, mirrors it to DownList.xml, and can
 * show it in a popup list. Awake restores the queue from the XML file; the Add methods append to
 * both the file and the in-memory list, and some of them start the StartDown coroutine. StartDown
 * always works on the head of HTList, fetches each scene file of that entry in turn, then calls
 * UpdateComplete and restarts itself for the next entry. The popup's rows are kept in the same
 * order as HTList, so child 0 of List is always the head entry's row. Update turns the running
 * request's progress into slider and item progress.
 */
using UnityEngine.Networking;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using DG;
using DG.Tweening;


/*
 * 下载列表
 */
public struct DownScene
{
    public string Id;//场景ID
    public string Number;//场景编号
    /// <summary>
    /// Holds -1 for failed, 0 for waiting and 1 for downloading, the same codes ExiteNumber
    /// returns.
    /// </summary>
    public int State;//下载状态
    /// <summary>
    /// Set to "Scene" by the first constructor and "HX" by the second; DeleteDownBase and
    /// UpdateComplete pick how to restore the scene item's state from it.
    /// </summary>
    public string Type;//下载类型
    public System.Collections.ArrayList SceneNumbers;//恢医版的场景编号列表
    /**
	 * 构造方法
	 */
    public DownScene(string _id, string _scenenumber, int _state)
    {
        Id = _id;
        Number = _scenenumber;
        State = _state;
        Type = "Scene";
        // A single-scene entry lists only its own number, so StartDown makes exactly one lookup
        // and at most one download for it.
        SceneNumbers = new System.Collections.ArrayList();
        SceneNumbers.Add(_scenenumber);
    }
    public DownScene(string _id, string _number, int _state, System.Collections.ArrayList _scenenumbers)
    {
        Id = _id;
        Number = _number;
        State = _state;

        Type = "HX";
        SceneNumbers = _scenenumbers;
        // The package number is appended to the list that was passed in, so the caller's list
        // itself gains it and StartDown also looks it up as a scene number.
        SceneNumbers.Add(_number);
    }
}
/**
 * 应当先实例化 DownSceneController 组件 
 * 在需要下载场景的地方调用 AddDown() 方法添加下载
 * AddDown( 场景ID , 场景编号 )
 */
public class DownSceneController : MonoBehaviour
{
    /*
     * 全局静态属性
     */
    public static DownSceneController Init;
    /*
     * 网络请求对象
     */
    private UnityWebRequest NetWorkObject;

    /// <summary>
    /// Content of the popup's scroll view; null until ShowDownSceneList runs. Each row is named
    /// after its entry's Id and sits at the same index as that entry in HTList.
    /// </summary>
    private RectTransform List;
    /// <summary>
    /// Row of the entry being downloaded; Update drives its slider and UpdateComplete destroys it
    /// or moves it to the end.
    /// </summary>
    private GameObject DownUI;
    public RectTransform SceneList;
    public ScenePage SPage;
    public SceneItem DownSceneItem;

	/// <summary>
	/// Queue of DownScene values; index 0 is the only entry StartDown works on. Being a struct
	/// list, a changed entry has to be written back by index.
	/// </summary>
	public System.Collections.ArrayList HTList = new System.Collections.ArrayList();//下载列表
    [NonSerialized]
    public bool IsStartDown;

    /*
     * 下载界面
     */
    private GameObject DownCanvasUI;
    /* 当前下载文件的总大小
     */
    private int DownFileTotal;
    /// <summary>
    /// Counts scene files already handled for the head entry; with DownFileTotal it forms the
    /// progress fraction in Update.
    /// </summary>
    private int DownedCount;

    //开始按钮
    private GameObject StartBtn;
    //停止按钮
    private GameObject StopBtn;
    //清空按钮
    private GameObject ClearBtn;
    /**
	 * 初始化方法
	 */
    void Awake()
    {
        // Only the first instance registers itself, survives scene loads and reads the saved
        // queue; later instances leave Init unchanged and skip loading.
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
            GetListXML();
            GlobalClass.GetScene_Path();
        }
    }
    /*
     * 开始下载按钮事件
     */
    public void StartButton_Click(Button Btn)
    {
        // An empty queue does nothing. On a local network the download starts at once; on mobile
        // data it starts only if the user confirms; with no network a message is shown.
        if (HTList.Count > 0)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UguiMessageBox.Show("提示", "网络不可用，请先开启网络");
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                StartDownLoad();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        StartDownLoad();
                    }
                });
            }
        }
    }
    private void StartDownLoad()
    {
        // Every entry, failed ones included, is reset to waiting so the whole queue is tried
        // again, and each visible row is shown as waiting.
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene temp = (DownScene)HTList[i];
            temp.State = 0;
            HTList[i] = temp;
            if (List != null && List.Find(temp.Id)!=null)
            {
                List.Find(temp.Id).Find("MainPanel/State").gameObject.SetActive(true);
                List.Find(temp.Id).Find("MainPanel/State").GetComponent<Text>().text = "等待中...";
                List.Find(temp.Id).Find("MainPanel/Slider").gameObject.SetActive(false);
                List.Find(temp.Id).Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(true);
            }
        }
        StopBtn.SetActive(true);
        ClearBtn.SetActive(false);
        // Started by name because StopDownLoad stops it with StopCoroutine("StartDown"), which in
        // Unity only stops coroutines started with the string form.
        StartCoroutine("StartDown");
        StartBtn.SetActive(false);
    }
    /*
     * 停止下载按钮事件
     */
    public void StopDownLoad(Button Btn)
    {
        // Only the head row and head entry are reset, since StartDown only ever marks the head as
        // downloading.
        if (List != null && List.childCount > 0)
        {
            List.GetChild(0).Find("MainPanel/State").gameObject.SetActive(true);
            List.GetChild(0).Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(true);
            List.GetChild(0).Find("MainPanel/State").GetComponent<Text>().text = "等待中...";
            List.GetChild(0).Find("MainPanel/Slider").gameObject.SetActive(false);
        }   
        if (DownSceneItem != null)
        {
            DownSceneItem.State = SceneItem.ItemState.Waiting;
        }
        if (HTList.Count > 0)
        {
            DownScene temp = (DownScene)HTList[0];
            temp.State = 0;
            HTList[0] = temp;
        }
        StartBtn.SetActive(true);
        ClearBtn.SetActive(true);
        Btn.gameObject.SetActive(false);
        if (NetWorkObject != null)
        {
            // Aborting the running request ends its transfer; the coroutine itself is stopped by
            // the StopCoroutine call below.
            NetWorkObject.Abort();
        }
        IsStartDown = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        StopCoroutine("StartDown");
    }
    //删除下载事件
    public void DeleteDownBase(GameObject Item)
    {
        string Id = Item.name;
        // Only the first entry whose Id equals the row's name is removed, from the queue, the XML
        // file and the popup.
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            if (Temp.Id == Id)
            {
                HTList.RemoveAt(i);
                Item.transform.parent = null;
                DeleteElement(Id);
                Destroy(Item);
                // Restores the matching scene item in the scene list: a single scene becomes
                // NoDownLoad if its file is missing or its version matches, else Update; a package
                // becomes Update whenever its file exists.
                if (SceneList != null && SceneList.Find(Id) != null)
                {
                    SceneItem SItem = SceneList.Find(Temp.Id).GetComponent<SceneItem>();
                    string _FilePath = GlobalClass.GetApp_FilePath() + "/" + SItem.Data.Scene_Path;
                    if (Temp.Type == "Scene")
                    {
                        if (File.Exists(_FilePath))
                        {
                            if (SceneItem.EqualsVersion(SItem.Data.Version, _FilePath))
                            {
                                SItem.State = SceneItem.ItemState.NoDownLoad;
                            }
                            else
                            {
                                SItem.State = SceneItem.ItemState.Update;
                            }
                        }
                        else
                        {
                            SItem.State = SceneItem.ItemState.NoDownLoad;
                        }
                    }
                    else
                    {
                        if (File.Exists(_FilePath))
                        {
                            SItem.State = SceneItem.ItemState.Update;
                        }
                        else
                        {
                            SItem.State = SceneItem.ItemState.NoDownLoad;
                        }
                    }
                }
                break;
            }
        }
        // With the queue empty the start and stop buttons are hidden; the clear button keeps its
        // state.
        if (HTList.Count == 0)
        {
            StopBtn.SetActive(false);
            StartBtn.SetActive(false);
        }
    }
    //关闭下载界面
    public void Close(GameObject GO)
    {
        RectTransform Windows = DownCanvasUI.transform.Find("UI/Window").GetComponent<RectTransform>();
        // Slides the window up to y 700 over 0.3 seconds and destroys the whole canvas only when
        // the tween ends.
        Windows.DOAnchorPosY(700f, 0.3f).OnComplete(delegate {
            Destroy(DownCanvasUI);
        });
    }
    /*
     * 显示下载场景列表
     */
    public void ShowDownSceneList()
    {
        // Builds a fresh popup from the DownListCanvas resource and hooks its close, start, stop
        // and clear buttons to this controller.
        GameObject DownCanvas = Instantiate(Resources.Load("DownListCanvas")) as GameObject;
        List = DownCanvas.transform.Find("UI/Window/ScrollView/Viewport/Content").GetComponent<RectTransform>();
        DownCanvas.transform.Find("UI/Window/Title/Close").GetComponent<UIEvent>().OnClick += Close;
        StartBtn = DownCanvas.transform.Find("UI/Window/Bottom/StartBtn").gameObject;
        StopBtn = DownCanvas.transform.Find("UI/Window/Bottom/StopBtn").gameObject;
        ClearBtn = DownCanvas.transform.Find("UI/Window/Bottom/Clear").gameObject;

        StartBtn.GetComponent<ButtonClick>().ButtonOnClick += StartButton_Click;
        StopBtn.GetComponent<ButtonClick>().ButtonOnClick += StopDownLoad;
        ClearBtn.GetComponent<UIEvent>().OnClick += ClearItems;
        // Button visibility follows the queue: nothing when empty, only Stop while downloading,
        // Start and Clear when idle.
        if (HTList.Count > 0)
        {
            if (IsStartDown)
            {
                ClearBtn.SetActive(false);
                StartBtn.SetActive(false);
                StopBtn.SetActive(true);
            }
            else
            {
                StartBtn.SetActive(true);
                StopBtn.SetActive(false);
                ClearBtn.SetActive(true);
            }
        }
        else
        {
            StartBtn.SetActive(false);
            StopBtn.SetActive(false);
            ClearBtn.SetActive(false);
        }
        DownCanvasUI = DownCanvas;
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            GameObject DownBase = Instantiate(Resources.Load("DownBase")) as GameObject;
            DownBase.name = Temp.Id;
            DownBase.transform.Find("MainPanel/SceneNumber").GetComponent<Text>().text = Temp.Number;
            DownBase.transform.Find("MainPanel/Edit/DeleteBtn").GetComponent<UIEvent>().OnClick += DeleteDownBase;
            // Each row shows its entry's state: a slider for the one downloading, which also
            // becomes DownUI, a waiting text, or a failed text; only non-downloading rows show the
            // delete button.
            if (Temp.State == 1)
            {
                DownBase.transform.Find("MainPanel/State").gameObject.SetActive(false);
                DownBase.transform.Find("MainPanel/Slider").gameObject.SetActive(true);
                DownBase.transform.Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(false);
                DownUI = DownBase;
            }
            else if (Temp.State == 0)
            {
                DownBase.transform.Find("MainPanel/State").gameObject.SetActive(true);
                DownBase.transform.Find("MainPanel/State").GetComponent<Text>().text = "等待中...";
                DownBase.transform.Find("MainPanel/Slider").gameObject.SetActive(false);
                DownBase.transform.Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(true);
            }
            else if (Temp.State == -1)
            {
                DownBase.transform.Find("MainPanel/State").gameObject.SetActive(true);
                DownBase.transform.Find("MainPanel/State").GetComponent<Text>().text = "下载失败！";
                DownBase.transform.Find("MainPanel/Slider").gameObject.SetActive(false);
                DownBase.transform.Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(true);
            }
            // Rows are parented in HTList order, which StartDown relies on when it takes child 0
            // as the head's row.
            DownBase.transform.SetParent(List, false);
        }
        StartCoroutine(IStart());
    }
    IEnumerator IStart()
    {
        // Waits one frame after the canvas is created, then slides the window to y 0 over 0.3
        // seconds.
        yield return null;
        RectTransform Windows = DownCanvasUI.transform.Find("UI/Window").GetComponent<RectTransform>();
        Windows.DOAnchorPosY(0f, 0.3f);
    }
    /*
     *清空列表  
     */
    void ClearItems(GameObject go)
    {
        UguiMessageBox.Show("提示", "您确定要清空下载列表吗", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton UBtn) {
            if (UBtn == UguiMessageButton.Ok)
            {
                // Stops any running download first, then empties the popup rows, the queue and the
                // XML file, which is rewritten as an empty note element.
                StopDownLoad(StopBtn.GetComponent<Button>());
                string Url = GlobalClass.GetApp_FilePath() + "/DownList.xml";
                GlobalClass.ClearList(List);
                HTList.Clear();
                string Info = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "<note></note>";
                File.WriteAllText(Url, Info);
                StartBtn.SetActive(false);
                go.SetActive(false);
                // Lets the scene page recompute its items' states once the queue is empty.
                if (SPage != null)
                {
                    SPage.UpdateItemState();
                }
            }
        });
    }
    /*
     * 检查场景是否存在
     * -2：不存在
     * -1: 下载失败
     * 0: 等待中...
     * 1: 下载中...
     */
    public int ExiteNumber(string Number)
    {
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene S = (DownScene)HTList[i];
            // Matching on an entry's own number returns that entry's state directly.
            if (S.Number == Number)
            {
                return S.State;
            }
            else
            {
                if (S.SceneNumbers != null)
                {
                    for (int j = 0; j < S.SceneNumbers.Count; j++)
                    {
                        if (S.SceneNumbers[j].ToString() == Number)
                        {
                            // A scene that is only part of a package reports waiting while the
                            // package downloads, since only the package entry carries state 1.
                            if (S.State == 1)
                            {
                                return 0;
                            }
                            else
                            {
                                return S.State;
                            }
                        }
                    }
                }               
            }
        }
        // For example, an empty queue gives -2, which is the value the Add methods require before
        // adding.
        return -2;
    }
    // Update is called once per frame
    void Update()
    {
        if (DownUI != null && NetWorkObject!=null)
        {
            // Overall progress counts finished files plus the current file's fraction: with 4
            // files, 2 done and the request at 0.5, the slider shows (0.5 + 2) / 4 = 0.625.
            DownUI.transform.Find("MainPanel/Slider").GetComponent<Slider>().value = (NetWorkObject.downloadProgress+DownedCount)/DownFileTotal;
        }
        if (DownSceneItem != null && NetWorkObject != null)
        {
            // The scene item gets the remaining share instead: with the same numbers, (4 - 0.5 -
            // 2) / 4 = 0.375.
            DownSceneItem.DownLoadProgress = (DownFileTotal-NetWorkObject.downloadProgress-DownedCount) / DownFileTotal;
        }
    }
    /*
     * 从下载场景列表XML中添加列表
     */
    public void GetListXML()
    {
        GlobalClass.GetHXLayout();
        string Url = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        // A missing or unreadable file is replaced by an empty note element, so loading always
        // ends with a root to read.
        if (!File.Exists(Url))
        {
            string InfoStart = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            string Info = InfoStart + "<note></note>";
            File.WriteAllText(Url,Info);
        }
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        try
        {
            xml.Load(Url);
        }
        catch
        {
            string InfoStart = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            string Info = InfoStart + "<note></note>";
            File.WriteAllText(Url, Info);
            xml.Load(Url);
        }
        XmlNode root = xml.SelectSingleNode("note");
        XmlNodeList XList = root.ChildNodes;
        for (int i = 0; i < XList.Count; i++)
        {
            // Entries typed "Scene" become single-scene downloads; other typed entries become
            // packages only if their Id is in HXLayout and are skipped otherwise; untyped entries
            // read their number from the scenenumber attribute.
            if (XList[i].Attributes["type"] != null)
            {
                if (XList[i].Attributes["type"].Value == "Scene")
                {
                    HTList.Add(new DownScene(XList[i].Attributes["id"].Value, XList[i].Attributes["number"].Value, 0));
                }
                else if (GlobalClass.HXLayout.Contains(XList[i].Attributes["id"].Value))
                {
                    XmlNodeList S = ((XmlNode)GlobalClass.HXLayout[XList[i].Attributes["id"].Value]).ChildNodes;
                    System.Collections.ArrayList SceneNumbers = new System.Collections.ArrayList();
                    foreach (XmlNode Node in S)
                    {
                        // Each child node of the package layout contributes its scene attribute as
                        // one scene number to fetch.
                        SceneNumbers.Add(Node.Attributes["scene"].Value);
                    }
                    HTList.Add(new DownScene(XList[i].Attributes["id"].Value, XList[i].Attributes["number"].Value, 0, SceneNumbers));
                }         
            }
            else
            {
                HTList.Add(new DownScene(XList[i].Attributes["id"].Value, XList[i].Attributes["scenenumber"].Value, 0));
            }
        }
        // Restored entries all start waiting; only a local network starts them automatically,
        // while no network or mobile data just shows a notice.
        if (HTList.Count > 0)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UguiNoticeBox.Show("检测到您有未完成的场景下载，但当前网络不可用，如需下载，请打开网络并在下载列表手动开启下载");
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                StartCoroutine("StartDown");
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                UguiNoticeBox.Show("检测到您有未完成的场景下载，但当前使用的是移动数据连接，如需下载，请在下载列表手动开启下载");
            }
        }
    }
    /*
     * 开始下载
     */
    IEnumerator StartDown()
    {
        // An empty queue ends the coroutine without changing IsStartDown or the sleep setting.
        if (HTList.Count > 0)
        {
            // Keeps the screen awake for the whole chain of downloads; it is reset to the system
            // setting when the chain ends or is stopped.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            DownScene Temp = (DownScene)HTList[0];
            bool IsError = false;
            if (Temp.State != -1)
            {
                if (List != null)
                {
                    // Takes the first row of an open popup as the head's row and switches it to
                    // the progress slider.
                    DownUI = List.GetChild(0).gameObject;
                    DownUI.transform.Find("MainPanel/State").gameObject.SetActive(false);
                    DownUI.transform.Find("MainPanel/Slider").gameObject.SetActive(true);
                    DownUI.transform.Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(false);
                }
                if (SceneList != null && SceneList.Find(Temp.Id) != null)
                {
                    DownSceneItem = SceneList.Find(Temp.Id).GetComponent<SceneItem>();
                    DownSceneItem.State = SceneItem.ItemState.DownLoading;
                }
                Temp.State = 1;
                HTList[0] = Temp;
                IsStartDown = true;
                DataTable DT = DataHelper.SelectSceneBySceneId(Temp.Id);
                // An Id with no row in the scene table is treated as done and removed without
                // downloading anything.
                if (DT.Rows.Count > 0)
                {
                    DownFileTotal = Temp.SceneNumbers.Count;
                    DownedCount = 0;
                    for (int i = 0; i < Temp.SceneNumbers.Count; i++)
                    {
                        DT = DataHelper.SelectSceneBySceneNumber(Temp.SceneNumbers[i].ToString());
                        if (DT.Rows.Count > 0)
                        {
                            string Url = DT.Rows[0]["scene_url"].ToString();
                            string Version = DT.Rows[0]["scene_version"].ToString();
                            string FilePath = GlobalClass.GetApp_FilePath() + "/" + DT.Rows[0]["scene_path"].ToString();
                            // Files whose stored version already matches are skipped but still
                            // counted in DownedCount, so progress still reaches the full total.
                            if (!SceneItem.EqualsVersion(Version, FilePath))
                            {
                                NetWorkObject = UnityWebRequest.Get(Url);
                                yield return NetWorkObject.Send();
                                if (string.IsNullOrEmpty(NetWorkObject.error) && NetWorkObject.responseCode == 200)
                                {
                                    // The body is stored together with its version through
                                    // PressData.StructToByte, and the version is also written to a
                                    // .version file beside it.
                                    File.WriteAllBytes(FilePath, PressData.StructToByte(new MySceneFile(NetWorkObject.downloadHandler.data, Version)));
                                    File.WriteAllText(FilePath + ".version", Version);
                                }
                                else
                                {
                                    IsError = true;
                                    Debug.Log("down:"+Temp.SceneNumbers[i].ToString());
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("data:"+Temp.SceneNumbers[i].ToString());
                            IsError = true;
                        }
                        DownedCount++;
                    }
                    // Any failed request or missing scene row fails the whole entry. The
                    // IsStartDown check means a failure reported after a stop cleared the flag
                    // leaves the entry in place.
                    if (!IsError)
                    {
                        UpdateComplete(Temp, true);
                    }
                    else
                    {
                        if (IsStartDown)
                        {
                            UpdateComplete(Temp, false);
                        }
                    }
                }
                else
                {
                    UpdateComplete(Temp, true);
                }
                if (IsStartDown)
                {
                    // Chains itself to the next head entry, again by name so
                    // StopCoroutine("StartDown") still reaches it.
                    yield return StartCoroutine("StartDown");
                }
                else
                {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
            }
            else
            {
                // When the head has failed, counts how many failed entries lead the queue, e.g.
                // states -1, -1, 0 give Next = 2.
                int Next = 1;
                while (Next < HTList.Count && ((DownScene)HTList[Next]).State == -1)
                {
                    Next++;
                }
                if (Next < HTList.Count)
                {
                    // Moves those failed entries and their rows to the end in order, so the first
                    // waiting entry becomes the head; if every entry has failed the chain stops
                    // instead.
                    for (int i = 0; i < Next; i++)
                    {
                        DownScene Failed = (DownScene)HTList[0];
                        HTList.RemoveAt(0);
                        HTList.Add(Failed);
                        if (List != null && List.Find(Failed.Id) != null)
                        {
                            List.Find(Failed.Id).SetAsLastSibling();
                        }
                    }
                    yield return StartCoroutine("StartDown");
                }
                else
                {
                    IsStartDown = false;
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
            }
        }
    }
    public void DownLoad()
    {
        // Does nothing while a download chain is running, so at most one StartDown chain is
        // started from here.
        if (!IsStartDown)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UguiNoticeBox.Show("网络不可用，如需下载，请开启网络并在下载列表中手动启动下载");
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                StartCoroutine("StartDown");
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        StartCoroutine("StartDown");
                    }
                });
            }
        }
    }
    /*
     * 下载完成后的移除操作
     */
    void UpdateComplete(DownScene Temp,bool Success)
    {
        if (Success)
        {
            // A finished entry is always the head, so it is removed at index 0 and from the XML
            // file, and its row is destroyed.
            HTList.RemoveAt(0);
            DeleteElement(Temp.Id);
            if (DownUI != null)
            {
                DownUI.transform.parent = null;
                Destroy(DownUI);
            }
            if (DownSceneItem != null)
            {
                DownSceneItem.State = SceneItem.ItemState.DownLoaded;
            }
            // With nothing left the chain is over, and an open popup hides its start and stop
            // buttons.
            if (HTList.Count == 0)
            {
                IsStartDown = false;
                if (DownCanvasUI != null)
                {
                    StartBtn.SetActive(false);
                    StopBtn.SetActive(false);
                }
            }
        }
        else
        {
            Temp.State = -1;
            // Adding before removing keeps the failed entry even when it is the only one: [A]
            // becomes [A, A-failed] and then [A-failed].
            HTList.Add(Temp);
            HTList.RemoveAt(0);
            if (DownUI != null)
            {
                // Moves the row to the end to match the entry's new place at the end of HTList.
                DownUI.GetComponent<RectTransform>().SetAsLastSibling();
                DownUI.transform.Find("MainPanel/State").gameObject.SetActive(true);
                DownUI.transform.Find("MainPanel/State").GetComponent<Text>().text = "下载失败！";
                DownUI.transform.Find("MainPanel/Slider").gameObject.SetActive(false);
                DownUI.transform.Find("MainPanel/Edit/DeleteBtn").gameObject.SetActive(true);
            }
            if (DownSceneItem != null)
            {
                if (Temp.Type == "Scene")
                {
                    DownSceneItem.State = SceneItem.ItemState.Waiting;
                }
                else if (Temp.Type == "HX")
                {
                    // A failed package shows Update if a .hx file for its number already exists in
                    // the scene path, otherwise Waiting.
                    if (File.Exists(GlobalClass.GetScene_Path()+"/"+Temp.Number+".hx"))
                    {
                        DownSceneItem.State = SceneItem.ItemState.Update;
                    }
                    else
                    {
                        DownSceneItem.State = SceneItem.ItemState.Waiting;
                    }
                }
            }
        }
    }
    /*
     * 向下载列表中添加成员
     * AddElement( 场景ID，场景编号，下载类型 )
     */
    public void AddElement(string Id,string Number,string Type)
    {
        string Url = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        // Expects DownList.xml to exist with a note root, as GetListXML ensures; appends one
        // element with id, number and type attributes.
        xml.Load(Url);
        XmlNode root = xml.SelectSingleNode("note");
        XmlElement xlist = xml.CreateElement("xml");
        xlist.SetAttribute("id", Id);
        xlist.SetAttribute("number", Number);
        xlist.SetAttribute("type", Type);
        root.AppendChild(xlist);
        xml.Save(Url);
    }
    /*
     * 从下载列表中删除
     * DeleteElement( 场景ID)
     */
    public void DeleteElement(string Id)
    {
        string Url = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(Url);
        XmlNode root = xml.SelectSingleNode("note");
        XmlNodeList XList = root.ChildNodes;
        // Scans from the end and removes only the last node with this Id, so duplicates leave
        // earlier ones in the file.
        for (int i = XList.Count - 1; i >= 0; i--)
        {
            XmlNode temp = XList[i];
            if (temp.Attributes["id"].Value == Id)
            {
                root.RemoveChild(temp);
                break;
            }
        }
        xml.Save(Url);
    }
    /*
     * 供外部调用的添加方法
     */
    public void AddDown(string Id, string SceneNumber)
    {
        // Numbers already queued, in any state, or contained in a queued package are ignored.
        if (ExiteNumber(SceneNumber) == -2)
        {
            AddElement(Id, SceneNumber, "Scene");
            HTList.Add(new DownScene(Id, SceneNumber, 0));
                // Starts the chain only when none is running; on mobile data the user must confirm
                // first.
                if(!IsStartDown)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        UguiNoticeBox.Show("网络不可用，如需下载，请开启网络并在下载列表中手动启动下载");
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        StartCoroutine("StartDown");
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                StartCoroutine("StartDown");
                            }
                        });
                    }
                }          
        }
    }
    /*
     * 供外部调用的添加方法，添加后不自动开始下载
     */
    public void AddThreadDown(string Id, string SceneNumber)
    {
        // Same check and storage as AddDown, but the caller has to start the download later.
        if (ExiteNumber(SceneNumber) == -2)
        {
            AddElement(Id, SceneNumber, "Scene");
            HTList.Add(new DownScene(Id, SceneNumber, 0));
        }
    }
    public void AddThreadHXDown(string Id, string Number)
    {
        // Both package adders need the Id in HXLayout; the scene numbers come from the scene
        // attribute of each child of that layout node.
        if (ExiteNumber(Number) == -2 && GlobalClass.HXLayout.Contains(Id))
        {
            XmlNodeList S = ((XmlNode)GlobalClass.HXLayout[Id]).ChildNodes;
            System.Collections.ArrayList SceneNumbers = new System.Collections.ArrayList();
            foreach (XmlNode Node in S)
            {
                SceneNumbers.Add(Node.Attributes["scene"].Value);
            }
            AddElement(Id, Number, "HX");
            HTList.Add(new DownScene(Id, Number, 0, SceneNumbers));
        }
    }
    public void AddHXDown(string Id, string Number)
    {
        // Like AddThreadHXDown, but also starts the chain when none is running, with the same
        // network checks as AddDown.
        if (ExiteNumber(Number) == -2 && GlobalClass.HXLayout.Contains(Id))
        {
            XmlNodeList S = ((XmlNode)GlobalClass.HXLayout[Id]).ChildNodes;
            System.Collections.ArrayList SceneNumbers = new System.Collections.ArrayList();
            foreach (XmlNode Node in S)
            {
                SceneNumbers.Add(Node.Attributes["scene"].Value);
            }
			
            AddElement(Id, Number, "HX");
            HTList.Add(new DownScene(Id, Number, 0, SceneNumbers));
            if (!IsStartDown)
            {
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					UguiNoticeBox.Show("网络不可用，如需下载，请开启网络并在下载列表中手动启动下载");
				}
				else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					StartCoroutine("StartDown");
				}
				else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
				{
					UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
						if (Ubtn == UguiMessageButton.Ok)
						{
							StartCoroutine("StartDown");
						}
					});
				}
            }
        }
    }
}
