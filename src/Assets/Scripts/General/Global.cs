/*
 * Groups the app's runtime controllers. Some are persistent singletons that poll a server through
 * WWW form posts for account expiry, single-device login and per-scene usage counts. Others report
 * scene, product and share clicks, and the rest drive scene UI such as the main menu, the slide-in
 * side menu, a VR view toggle and small settings widgets. The persistent objects are created on
 * demand by static helpers and kept across scene loads with DontDestroyOnLoad. They are torn down
 * alongside GlobalClass.ClearMemory before the Login scene is loaded. Shared state lives in
 * statics such as GlobalClass.SceneClicks, UserDataHelper fields and MenuController.SceneName,
 * which one scene sets before loading the scene that reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Threading;
using System.Xml;

using DG.Tweening;
using MYUI;

/// <summary>
/// Copies the placeholder Text's visibility onto this object's Text every frame, so this text is
/// shown only while the placeholder is.
/// </summary>
public class TextFormat : MonoBehaviour
{
    public Text Placeholder;
    /// <summary>
    /// Taken from this same GameObject in Start, which Unity runs before the first Update.
    /// </summary>
    Text FormatText;

    void Start()
    {
        FormatText = GetComponent<Text>();
        FormatText.enabled = Placeholder.enabled;
    }
    void Update()
    {
        bool isShow = Placeholder.enabled;
        FormatText.enabled = isShow;
        if (isShow)
        {
            FormatText.enabled = Placeholder.enabled;
        }
    }
}
/// <summary>
/// Swaps the normal camera and UI for a VR camera and canvas instantiated from Resources prefabs,
/// then swaps back when the in-VR close button fires.
/// </summary>
public class VRShowController : MonoBehaviour
{
    public GameObject MainCamera;

    GameObject VRCamera;

    public GameObject UI;
    GameObject VRUI;
    GameObject CloseVRBtn;

    /// <summary>
    /// Seconds since the last tap while the VR canvas is up; once it passes 2 the close button is
    /// hidden again.
    /// </summary>
    float UIShowTime;

    public void ShowVR(Button Btn)
    {
        // A new canvas is instantiated on each call and stored in VRUI, which both Update and
        // CloseVR read.
        VRUI = Instantiate(Resources.Load("VRCanvas")) as GameObject;
        VRUI.transform.localScale = new Vector3(1, 1, 1);

        CloseVRBtn = VRUI.transform.Find("UIWindow/CloseVRBtn").gameObject;
        // This subscription is what connects the close button inside the VR prefab back to CloseVR
        // here.
        CloseVRBtn.GetComponent<ButtonClick>().ButtonOnClick += CloseVR;

        VRCamera = Instantiate(Resources.Load("VRCamera")) as GameObject;
        VRCamera.transform.localScale = new Vector3(1, 1, 1);
        // The VR camera starts at the main camera's position, so the viewpoint stays where it was
        // when switching.
        VRCamera.transform.position = MainCamera.transform.position;

        // The main camera and UI are deactivated rather than destroyed, so CloseVR can reactivate
        // them unchanged.
        MainCamera.SetActive(false);
        UI.SetActive(false);

        VRCamera.SetActive(true); 
        VRUI.SetActive(true);
    }

    public void CloseVR(Button Btn)
    {
        MainCamera.SetActive(true);
        UI.SetActive(true);

        // Unity destroys the objects at the end of the frame, and afterwards VRUI compares equal
        // to null through Unity's overloaded operator, which stops the Update logic.
        Destroy(VRCamera);
        Destroy(VRUI);
    }


    void Update()
    {
        // Skips everything until ShowVR has created the canvas, and again once CloseVR's Destroy
        // has taken effect.
        if (VRUI == null) return;

        if(VRUI.activeSelf)
        {
            // Any left click or touch while VR is shown reveals the close button and restarts its
            // timer; for example, tapping again at 1.5 s resets the timer to 0, so the button
            // stays visible for another 2 s.
            if (Input.GetMouseButtonDown(0) )
            {
                CloseVRBtn.SetActive(true);
                UIShowTime = 0f;
            }
        }
        if(CloseVRBtn.activeSelf)
        {
            UIShowTime += Time.deltaTime;
            if(UIShowTime > 2f )
            {
                CloseVRBtn.SetActive(false);
            }
        }
    }

}
/// <summary>
/// Persistent singleton that runs two 60-second polling loops: one checks account expiry, the other
/// syncs per-scene usage counts into GlobalClass.SceneClicks and the local database.
/// </summary>
public class ApplicationController : MonoBehaviour
{
    /// <summary>
    /// Assigned only by CreatApplicationController; later scenes see it is set and skip creation,
    /// and the static Destroy uses it to find the object.
    /// </summary>
    public static ApplicationController Init;
    Thread UpdateClick;

    public static void CreatApplicationController()
    {
        if (Init == null)
        {
            GameObject obj = new GameObject();
            obj.AddComponent<ApplicationController>();
            obj.name = "ApplicationController";
            Init = obj.GetComponent<ApplicationController>();
            // The object survives scene loads, so both coroutines keep running across scenes until
            // Destroy is called.
            DontDestroyOnLoad(obj);
        }
    }
    void Start()
    {
        // Both coroutines are started by name, so those strings must match the method names below
        // exactly.
        StartCoroutine("GetUserExpirationTime");
        StartCoroutine("GetSceneClickCount");
    }
    /// <summary>
    /// Every 60 s it compares the stored expiration with local time. Once the time has passed, it
    /// clears memory, loads Login and destroys this controller; otherwise it starts a nested run of
    /// itself.
    /// </summary>
    IEnumerator GetUserExpirationTime()
    {
        yield return new WaitForSeconds(60);
        if (UserDataHelper.ExpirationTime < DateTime.Now)
        {
            GlobalClass.ClearMemory();
            SceneManager.LoadScene("Login");
            Destroy(gameObject);
        }
        else
        {
            // Yielding on the nested run means each check waits inside the previous one's chain
            // until expiry ends it.
            yield return StartCoroutine("GetUserExpirationTime");
        }
    }
    IEnumerator GetSceneClickCount()
    {
        yield return new WaitForSeconds(60);

        WWWForm message = new WWWForm();
        message.AddField("a", "sceneuse");

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;

        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(NetworkObject.text);

            // Expects a root element "note" whose children each carry "id" and "usenum"
            // attributes.
            XmlNodeList list = xmlDoc.SelectSingleNode("note").ChildNodes;

            // OSceneClikcs becomes the complete new snapshot, while UseNumBer holds only the
            // changed entries; for example, previous {A:"3"} plus server rows A=3 and B=1 gives
            // UseNumBer {B:"1"}.
            Hashtable OSceneClikcs = new Hashtable();
            Hashtable UseNumBer = new Hashtable();

            foreach (XmlNode node in list)
            {
                // Hashtable.Add throws ArgumentException if the server sends the same id twice.
                OSceneClikcs.Add(node.Attributes["id"].Value, node.Attributes["usenum"].Value);
                object oldCount = GlobalClass.SceneClicks[node.Attributes["id"].Value];
                // The comparison is on strings, so "03" and "3" count as different values.
                if (oldCount == null || node.Attributes["usenum"].Value != oldCount.ToString())
                {
                    UseNumBer.Add(node.Attributes["id"].Value, node.Attributes["usenum"].Value);
                }
            }
            // Database writes for the changed entries run on a separate thread, off Unity's main
            // thread, and that thread receives UseNumBer as its argument. The field keeps only the
            // most recent thread, which OnDestroy waits for.
            UpdateClick = new Thread(UpdateSceneClick);
            UpdateClick.Start(UseNumBer);
            // The snapshot is swapped in after the thread has started; the thread reads only its
            // own UseNumBer table.
            GlobalClass.SceneClicks = OSceneClikcs;
        }
        // Polling restarts after both success and error, so a failed request simply waits for the
        // next 60-second round.
        StartCoroutine("GetSceneClickCount");

    }

    /// <summary>
    /// Runs on the worker thread; one DataHelper is opened for the whole batch and closed after the
    /// last row.
    /// </summary>
    void UpdateSceneClick(object List)
    {
        DataHelper DH = new DataHelper();

        Hashtable list = (Hashtable)List;
        foreach (DictionaryEntry item in list)
        {
            DH.UpdateSceneClick(item.Key.ToString(), item.Value.ToString());
        }
        DH.Close();
    }

    private void OnDestroy()
    {
        // Waits up to 1000 ms for the last update thread to finish, and aborts it if it has not.
        if (UpdateClick != null && !UpdateClick.Join(1000))
        {
            UpdateClick.Abort();
        }
    }
    /// <summary>
    /// Static teardown used on logout; Unity's bool conversion of Init is false when it is unset or
    /// already destroyed.
    /// </summary>
    public static void Destroy()
    {
        if (Init)
        {
            Destroy( Init.gameObject);
        }
    }
}
/// <summary>
/// Every 30 s it asks the server which device id holds the current user's login. It forces a return
/// to Login on a device mismatch, when more than an hour has passed since the last heartbeat, or
/// after three failed requests in a row.
/// </summary>
public class HeartBeatController : MonoBehaviour
{
    public static HeartBeatController Init;
    /// <summary>
    /// Cleared on a device mismatch or a lost connection; while it is false, SendHeartBeat stops
    /// rescheduling itself.
    /// </summary>
    bool Login = true;
    /// <summary>
    /// Number of consecutive failed requests; any successful reply resets it to 0.
    /// </summary>
    int ErrorNumber;
    /// <summary>
    /// Time of the last successful heartbeat, used for the one-hour check.
    /// </summary>
    DateTime HeartBeatTime;
    string DeviceId;
    public static string LoginDeviceId;
    /// <summary>
    /// The first instance takes Init and persists; later instances do not take the slot.
    /// </summary>
    void Awake()
    {
        if (Init == null)
        {
            Init =  this;
            DontDestroyOnLoad(gameObject);
        }
    }
    /// <summary>
    /// Resets the login flag and the heartbeat clock, then starts the self-rescheduling coroutine.
    /// </summary>
    public void StartHeartBeat()
    {
        Login = true;
        HeartBeatTime = DateTime.Now;
        StartCoroutine(SendHeartBeat());
    }

    IEnumerator SendHeartBeat()
    {
        Debug.Log("SendHeartBeat");
        yield return new WaitForSeconds(30);
        WWWForm message = new WWWForm();
        message.AddField("a", "LoginDeviceId");
        message.AddField("username", UserDataHelper.User_Name);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;

        bool IsMessage = false;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            ErrorNumber = 0 ;
            // If the previous success was, say, 65 minutes ago (for example because the app was
            // paused), the session is treated as expired.
            if (DateTime.Now.AddHours(-1) > HeartBeatTime)
            {
                UguiMessageBox.Show("提示", "登录已过期，请重新登录", UguiMessageButtonStyle.Ok, (Ubnt) =>
                {
                    GlobalClass.ClearMemory();
                    SceneManager.LoadScene("Login");
                });
            }
            else
            {
                HeartBeatTime = DateTime.Now;

                // The response body is compared with the static LoginDeviceId; any difference
                // means another device now owns this login.
                if (NetworkObject.text != LoginDeviceId)
                {
                    Login = false;

                    // The forced-logout box is shown at once only when no waiting box or message
                    // box is open and no download is running (no FileDownloaded instance, or
                    // GetDownState is false); otherwise IWaitingMessage keeps retrying.
                    if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                    {
                        if (FileDownloaded.Init == null)
                        {
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, (Ubnt) =>
                            {
                                GlobalClass.ClearMemory();
                                SceneManager.LoadScene("Login");
                            });
                        }
                        else if (!FileDownloaded.Init.GetDownState())
                        {
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, (Ubnt) =>
                            {
                                GlobalClass.ClearMemory();
                                SceneManager.LoadScene("Login");
                            });
                        }
                    }

                    if (!IsMessage)
                    {
                        StartCoroutine(IWaitingMessage());
                    }
                }
            }
        }
        else
        {
            ErrorNumber++;
        }

        // Three consecutive failures end the session, while a success in between resets the count;
        // for example, fail, fail, success leaves ErrorNumber at 0.
        if (ErrorNumber > 2)
        {
            Login = false;

            UguiMessageBox.Show("提示", "与服务器的连接已中断", UguiMessageButtonStyle.Ok, (Ubnt) =>
            {
                GlobalClass.ClearMemory();
                SceneManager.LoadScene("Login");
            });
        }
        else if(Login)
        {
            // Reschedules only while Login is true; the expired-session branch does not clear
            // Login, so polling continues along that path.
            StartCoroutine(SendHeartBeat());
        }
    }

    /// <summary>
    /// Checks every 2 s until no waiting box or message box is open and FileDownloaded.Init is
    /// null, then shows the forced-logout box once. This condition is stricter than
    /// SendHeartBeat's, which also accepts an idle download.
    /// </summary>
    IEnumerator IWaitingMessage()
    {
        bool Message = false;
        yield return new WaitForSeconds(2f);
        while (!Message)
        {
            if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow && FileDownloaded.Init == null)
            {
                Message = true;
                UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, (Ubnt) =>
                {
                    GlobalClass.ClearMemory();
                    SceneManager.LoadScene("Login");
                });
            }
            yield return new WaitForSeconds(2f);
        }
    }

    public static void Destroy()
    {
        if (Init)
        {
            Destroy( Init.gameObject);
        }
    }
}

/// <summary>
/// Persistent host object for statistics coroutines; each static entry point creates it on demand,
/// then sends a form post to GlobalClass.NetworkApi.
/// </summary>
public class SendMessageToServer : MonoBehaviour
{
    public static SendMessageToServer STS;
    /// <summary>
    /// Session id from the last successful scene-open reply; product clicks are reported with it,
    /// or with "Product" after SendProductClickMessage.
    /// </summary>
    public string OpenSceneId = string.Empty;
    /// <summary>
    /// Scene item whose ClickCount is refreshed when its reply succeeds; another
    /// SendSceneMessage(SceneItem) before that reply replaces it.
    /// </summary>
    SceneItem ClickHXItem;
    public static void Init()
    {
        if (!STS)
        {
            GameObject obj = new GameObject("STSObject");
            obj.AddComponent<SendMessageToServer>();
            DontDestroyOnLoad(obj);
            STS = obj.GetComponent<SendMessageToServer>();
        }
    }

    //发送场景点击量
    public static void SendSceneMessage(string Scene_id)
    {
        if (!STS)
        {
            //如果未初始化则初始化
            Init();
        }
        STS.SceneClick(Scene_id);
    }

    public static void SendSceneMessage(SceneItem Item)
    {
        if (!STS)
        {
            //如果未初始化则初始化
            Init();
        }
        STS.ClickHXItem = Item;
        // The item's GameObject name is sent as the scene id.
        STS.SceneClick(Item.name);
    }

    public void SceneClick(string Scene_id)
    {
        StartCoroutine(Scene_Click(Scene_id));
    }

    IEnumerator Scene_Click(string Scene_id)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "openscenenum");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("sceneid", Scene_id);
        message.AddField("brandid", UserDataHelper.Brand);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;

        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // A successful reply has the form "1*<id>"; for example, "1*857" sets OpenSceneId to
            // "857". Any other shape is ignored.
            string[] texts = NetworkObject.text.Split('*');

            if (texts.Length == 2 && texts[0] == "1")
            {
                OpenSceneId = texts[1];

                if (GlobalClass.SceneClicks.Contains(Scene_id))
                {
                    // Counts are stored as strings, so the increment parses and reformats them:
                    // "4" becomes "5".
                    GlobalClass.SceneClicks[Scene_id] = (int.Parse(GlobalClass.SceneClicks[Scene_id].ToString()) + 1).ToString();
                }
                else
                {
                    GlobalClass.SceneClicks.Add(Scene_id, "1");
                }

                if (ClickHXItem != null)
                {
                    // Reads the count by the item's name, which equals Scene_id when the call came
                    // through the SceneItem overload.
                    ClickHXItem.ClickCount = int.Parse(GlobalClass.SceneClicks[ClickHXItem.name].ToString());
                    ClickHXItem = null;
                }

                DataHelper.AddSceneClick(Scene_id);
            }
        }
    }

    //发送产品点击率
    public static void SendProductClickMessage(string Product_Id)
    {
        if (!STS)
        {
            //如果未初始化则初始化
            Init();
        }
        
        // Overwrites the session id, so later SendProductMessage calls also report "Product" until
        // a scene click succeeds again.
        STS.OpenSceneId = "Product";
        STS.ProductClick(Product_Id);
    }

    //发送产品信息
    public static void SendProductMessage(string Product_Id)
    {
        if (!STS)
        {
            //如果未初始化则初始化
            Init();
        }
        Debug.Log(Product_Id);
        STS.ProductClick(Product_Id);
    }

    public void ProductClick(string Product_Id)
    {
        StartCoroutine(Product_Click(Product_Id));
    }

    /// <summary>
    /// Posts the product click with the current OpenSceneId; the response is not inspected.
    /// </summary>
    IEnumerator Product_Click(string Product_Id)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "productclick");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("sceneid", OpenSceneId);
        message.AddField("productid", Product_Id);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
    }

    public static void SendShareMessage(string _type, string _id)
    {
        if (!STS)
        {
            Init();
        }
        // The coroutine is started on the STS instance because this method is static.
        STS.StartCoroutine(STS.Share_Click(_type, _id));
    }

    IEnumerator Share_Click(string type, string id)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "statisticNum");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("type", type);
        message.AddField("id", id);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
    }

    public static void Destroy()
    {
        if (STS)
        {
            Destroy(STS.gameObject);
        }
    }
}
/// <summary>
/// Controller for the main scene. It ensures the persistent services exist, loads product data
/// once, routes menu buttons to other scenes and handles logout.
/// </summary>
public class MainController : MonoBehaviour
{
    public PanelWidth pw;
    GameObject WebViewObject;

    public RectTransform Content;

    public GameObject MainPanel,WELLELORButton ;

    private void Start()
    {
        // Ensures the polling singleton exists each time this scene loads; later loads reuse the
        // existing one.
        ApplicationController.CreatApplicationController();
        SettingController.Initialize();

        pw.SetUserName(UserDataHelper.User_Name);

        StartCoroutine(LoadProductData());
        WELLELORButton.SetActive(false);
    }

    IEnumerator LoadProductData()
    {
        // Skipped when both product tables are already loaded.
        if (GlobalClass.Products == null || GlobalClass.ProductMenuNodes == null)
        {
            UguiWaitingBox.Show("初始化数据...");
            // Runs SetProductMenuAndContent off the main thread while the waiting box stays up;
            // the coroutine resumes once it finishes.
            yield return new WaitForThreadedTask(() =>
            {
                GlobalClass.SetProductMenuAndContent();
            }, System.Threading.ThreadPriority.Normal);
            UguiWaitingBox.Close();
        }
    }
    public void Menu_Click(GameObject Btn)
    {

        // Three button names open the "PeiZhuan" scene, with MenuController.SceneName choosing its
        // first menu entry; any other name opens "Function" with that name stored in
        // FunctionMenu.OpenMemu.
        switch (Btn.name)
        {
            case "Manage":
            case "Product":
            case "PeiZhuan":
                MenuController.SceneName = Btn.name;
                SceneManager.LoadScene("PeiZhuan");
                break;
            default:
                FunctionMenu.OpenMemu = Btn.name;
                SceneManager.LoadScene("Function");
                break;
        }
    }
    public void ExitApplication()
    {
        UguiMessageBox.Show("提示", "当前账号:"+ UserDataHelper.User_Name+"\n您确定要退出该账号吗?", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // Logout order: clear shared data, destroy the three persistent controllers, then
                // load Login.
                GlobalClass.ClearMemory();
                HeartBeatController.Destroy();
                SendMessageToServer.Destroy();
                ApplicationController.Destroy();
                SceneManager.LoadScene("Login");
            }
        });
    }

    public void RalbenixUrl_Click()
    {
        Application.OpenURL("http://www.vendor-site.example");
    }

    /// <summary>
    /// Same teardown as logout, but with no confirmation and a different destination scene.
    /// </summary>
    public void BackWELLELOR()
    {
        GlobalClass.ClearMemory();
        HeartBeatController.Destroy();
        SendMessageToServer.Destroy();
        ApplicationController.Destroy();

        SceneManager.LoadScene("WELLELORMain");
    }
}
/// <summary>
/// Slide-in side menu whose toggles swap the content prefab shown in UIWindow. It also shows the
/// user name and the sex icon.
/// </summary>
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Written by MainController before it loads this scene, and read in Start to choose the toggle
    /// that is switched on first.
    /// </summary>
    public static string SceneName = "PeiZhuan";

    public GameObject MenuBlocker;
    public RectTransform MenuRectTransform;
    public Image MenuIco;

    [Header("性别设置")]
    public Sprite[] SexIconList;
    public Image SexIcon;

    public float Left = 45f;
    /// <summary>
    /// Makes ShowMenu and HideMenu ignore calls while their 0.3 s tween is still running.
    /// </summary>
    bool AnimPlay = false;

    public GameObject ShowScene;
    public RectTransform UIWindow;
    public Canvas UICanvas;
    public static MenuController Init;
    public Text UserName;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }

        SetSexIcon(UserDataHelper.Sex);
    }

    private void Start()
    {
        ApplicationController.CreatApplicationController();

        UserName.text = "当前账号:" + UserDataHelper.User_Name;

        // Role "1" hides the VR menu entry.
        if(UserDataHelper.Role == "1")//限制VR功能
        {
            MenuRectTransform.Find("List/VR").gameObject.SetActive(false);
        }
        StartCoroutine((Initialize(SceneName)));
    }

    public void SelectPeiZhuan()//选中配装状态//
    {
        MenuRectTransform.gameObject.SetActive(true);//显示整个MenuRectTransform面板
        var ListTransform = MenuRectTransform.Find("List"); 
        for (int i = 0; i < ListTransform.childCount; i++)
        {
            if (ListTransform.GetChild(i).name == "PeiZhuan")
            {
                ListTransform.GetChild(i).Find("PeiZhuan").GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    IEnumerator Initialize(string SceneName)
    {
        // Each entry is a child of List named after its scene, holding a Toggle with the same
        // name; this toggle is turned on here, and its listeners decide what happens next.
        Toggle Tog = MenuRectTransform.Find("List/" + SceneName + "/" + SceneName).GetComponent<Toggle>();
        Tog.isOn = true;

        yield return null;
    }

    public void ShowMenu()
    {
        if (AnimPlay) return;

        MenuBlocker.SetActive(true);
        AnimPlay = true;
        MenuRectTransform.gameObject.SetActive(true);
        // Slides to x = width − 45; for example, a width of 300 gives 255.
        MenuRectTransform.DOAnchorPosX(MenuRectTransform.sizeDelta.x - 45f, 0.3f).OnComplete(() => AnimPlay = false);
    }

    public void HideMenu()
    {
        if (AnimPlay) return;

        AnimPlay = true;
        // Slides back to −45, then deactivates the panel and the blocker; AnimPlay stays set until
        // OnComplete runs.
        MenuRectTransform.DOAnchorPosX(-45f, 0.3f).OnComplete(() =>
        {
            MenuRectTransform.gameObject.SetActive(false);
            MenuBlocker.SetActive(false);
            AnimPlay = false;
        });
    }

    void CloseMenu()
    {
        // Jumps with no tween to x = −Left − width (Left 45 and width 300 give −345) and leaves
        // AnimPlay unchanged.
        MenuRectTransform.anchoredPosition = new Vector2(-Left - MenuRectTransform.sizeDelta.x, MenuRectTransform.anchoredPosition.y);
        MenuRectTransform.gameObject.SetActive(false);
        MenuBlocker.SetActive(false);
    }

    public void Back()
    {
        SceneManager.LoadScene("Main");
    }
    public void FeedBack()
    {
        CloseMenu();
        FeedbackController.Show();
    }

    public void SetSexIcon(string Sex)
    {

        // Two specific strings select sprites 0 and 1, and any other value, null included, selects
        // sprite 2, so SexIconList needs at least three entries.
        switch (Sex)
        {
            case "男":
                SexIcon.sprite = SexIconList[0];
                break;
            case "女":
                SexIcon.sprite = SexIconList[1];
                break;
            default:
                SexIcon.sprite = SexIconList[2];
                break;
        }

        MenuIco.sprite = SexIcon.sprite;
    }
    public void Menu_Click(Toggle Tog)
    {
        // Turning a toggle on makes it non-interactable, so clicking the current entry again does
        // nothing; it becomes interactable again once another toggle turns it off.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            if (ShowScene != null)
            {
                Destroy(ShowScene);
            }
            // Replaces the shown content with the prefab in Resources/Scene that has the toggle's
            // name.
            ShowScene = Instantiate(Resources.Load("Scene/" + Tog.name)) as GameObject;
            ShowScene.name = Tog.name;
            ShowScene.transform.SetParent(UIWindow, false);
            // Leaving the PeiZhuan page clears the product ids held in Product and LoadProduct.
            if (Tog.name != "PeiZhuan") {
                Product.ProductId = string.Empty;
                LoadProduct.ProductId = string.Empty;
            }
            MenuIco.sprite = Tog.transform.Find("Background/Ico").GetComponent<Image>().sprite;

            CloseMenu();
        }
        else
        {
            Tog.interactable = true;
        }

    }
    /// <summary>
    /// Unlike MainController.ExitApplication, this logout does not destroy the persistent
    /// controllers.
    /// </summary>
    public void CloseApplication()
    {
        UguiMessageBox.Show("提示", "当前账号：" + UserDataHelper.User_Name + "\n您确定要退出该账号吗", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                GlobalClass.ClearMemory();
                SceneManager.LoadScene("Login");
            }
        });
    }
}
/// <summary>
/// Widens this panel to fit the user-name label.
/// </summary>
public class PanelWidth : MonoBehaviour
{
    public Text UserNameText;
    RectTransform RT;
    private void Awake()
    {
        RT = GetComponent<RectTransform>();
    }
    public void SetUserName(string username)
    {
        UserNameText.text = username + "[退出]";
        StartCoroutine(UpdateUI());
    }
    IEnumerator UpdateUI()
    {
        // Waits one frame so that preferredWidth reflects the new text before it is read.
        yield return null;
        Debug.Log(UserNameText.preferredWidth);
        // Width is the text width plus 50; for example, 120 gives 170.
        RT.sizeDelta = new Vector2(UserNameText.preferredWidth + 50, RT.sizeDelta.y);
    }
}

/// <summary>
/// Edits a frame-rate value stored in PlayerPrefs under "DIYFPS", and shows 30 when no value has
/// been saved.
/// </summary>
public class FPSSetting : MonoBehaviour
{
    public MyInputField Field;
    
    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.HasKey("DIYFPS")){
            Field.text = PlayerPrefs.GetInt("DIYFPS").ToString();
        }
        else
        {
            Field.text = "30";
        }
    }

    public void Save()
    {
        // Zero or a negative entry is stored as -1; for example, "0" becomes "-1".
        if(int.Parse(Field.text) <= 0)
        {
            Field.text = "-1";
        }
        PlayerPrefs.SetInt("DIYFPS", int.Parse(Field.text));
        UguiNoticeBox.Show("设置成功");
    }

}
