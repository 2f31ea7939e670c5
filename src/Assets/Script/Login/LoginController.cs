/*
 * Runs the login scene. It checks a typed account, a face capture or an IC card against the server
 * API, and falls back to a locally stored record when the request fails. A successful online login
 * goes through a chain of callbacks: LoginCallBack, then GetSceneClick, then SceneClickCallBack,
 * then LoginComplete. That chain fills the static UserDataHelper session and ends in
 * FileDownloaded.Init.TestingFiles. The offline path checks the stored password hash, the expiry
 * date and an offline-login counter, then loads the Main scene directly. The same component also
 * drives registration and both password-change forms. Those forms share VerificationCodeID, which
 * ImageCodeView's callback sets and the submit handlers require. It also skins the skybox from
 * local images before any of this runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Xml;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class LoginController : MonoBehaviour {
    /// <summary>
    /// 登录窗口对象
    /// </summary>
    public GameObject LoginWindows;
    /// <summary>
    /// 注册窗口对象
    /// </summary>
    public GameObject RegistWindows;
    /// <summary>
    /// 身份输入框对象
    /// </summary>
    public GameObject IdentityInputField;
    
    // 加载资源的路径
    public static string FilePath = string.Empty;
    /// <summary>
    /// 下载窗口
    /// </summary>
    public GameObject DownLoadWindows;

    /// <summary>
    /// 修改密码窗口对象
    /// </summary>
    public GameObject ChangePasswordWindows;

    /// <summary>
    /// 下载界面进度条
    /// </summary>
    public ImageSlider DownLoadProgress;

    /// <summary>
    /// 角色类型
    /// </summary>
    string SelectRole = "4";  //1 试用 4 商业
    /// <summary>
    /// Identity_Change overwrites this with the name of the toggle the user picks. The code "4"
    /// makes RegistSumbit_Click require text in IdentityInputField, and the value is sent as
    /// contentAuth when registering.
    /// </summary>
    string Identity = "2";    //身份 2 设计师  3 工程经销商 4 工程商

    /// <summary>
    /// Holds the most recent request. Every submit method reassigns it before handing it to
    /// UguiWaitingBox, so it refers to whichever login, registration or password request was
    /// started last.
    /// </summary>
    WWW NetworkObject;
    /// <summary>
    /// Set only from ImageCodeView's callback and cleared before each new code request.
    /// Registration and the phone-based password change both refuse to submit while it is empty,
    /// and send it with the code the user typed.
    /// </summary>
    string VerificationCodeID = string.Empty;//验证码ID
    /// <summary>
    /// 轮询获取验证码的时间
    /// </summary>
    int WaitVerificationCodeTime;

    #region 文件下载
    /// <summary>
    /// 是否开始下载
    /// </summary>
    bool IsDownStart;
    /// <summary>
    /// 下载总量
    /// </summary>
    int DownMaxProgress;
    /// <summary>
    /// 已下载量
    /// </summary>
    int DownProgress;

    Thread DownThread;
    #endregion

    /// <summary>
    /// The six face names whose JPG files must all be present under the BackGround folder before
    /// Awake replaces any skybox texture. Awake loads files named after the SkyBox children, so
    /// those children need the same names.
    /// </summary>
    string[] SkyImages = new string[] { "Front", "Back", "Left", "Right", "Up", "Down" };
    public GameObject MainCamera;
    /// <summary>
    /// 天空盒
    /// </summary>
    public Transform SkyBox;
    /// <summary>
    /// VR切换按钮对象
    /// </summary>
    public GameObject VRButton;
    /// <summary>
    /// IC卡登录切换按钮
    /// </summary>
    public GameObject ICButton;

    /// <summary>
    /// Only the first instance to wake is stored here; a later instance leaves it pointing at the
    /// earlier one.
    /// </summary>
    public static LoginController Init;
    /// <summary>
    /// Static, so it survives scene reloads. Awake fills it from GlobalClass.DevId only while it is
    /// still empty, and each login request sends its MD5 as advid.
    /// </summary>
    public static string DeviceId = string.Empty;

    void Awake()
    {
        // Assign the static handle once; later Awake calls keep the first controller.
        if (Init == null)
        {
            Init = this;
        }
        // 关闭unity自带的日志输出
        Debug.unityLogger.logEnabled = false;
        // 如果本地有图片创建就赋值
        if (FileExists()&&SkyBox!=null)
        {
            // Runs only when FileExists found all six images. Each child of SkyBox gets the image
            // that matches its own name.
            for (int i = 0; i < SkyBox.childCount; i++)
            {
                // The 0x0 size is a placeholder; LoadImage resizes the texture to the decoded
                // JPG's dimensions.
                Texture2D tex = new Texture2D(0, 0, TextureFormat.RGB24, false);
                tex.LoadImage(File.ReadAllBytes(GlobalClass.GetApp_FilePath() + "/BackGround/" + SkyBox.GetChild(i).name + ".jpg"));
                // Repeat wrapping makes UV coordinates outside 0..1 tile the image instead of
                // stretching its edge pixels.
                tex.wrapMode = TextureWrapMode.Repeat;
                // Reading .material gives this renderer its own material instance, so each face
                // gets a separate texture without touching the shared material asset.
                SkyBox.GetChild(i).GetComponent<MeshRenderer>().material.mainTexture = tex;
            }
        }
        // Because DeviceId is static, only the first Awake after startup copies the device id;
        // returning to this scene keeps the value already set.
        if (DeviceId == string.Empty)
        {
            DeviceId = GlobalClass.DevId;
        }
    }
    /// <summary>
    /// 本地天空盒图片是否齐全
    /// </summary>
    /// <returns></returns>
    bool FileExists()
    {
        // Starts true and turns false at the first missing file, after which the loop stops. Six
        // present files return true; any single gap returns false.
        bool result = true;
        for (int i = 0; i < SkyImages.Length; i++)
        {
            if (!File.Exists(GlobalClass.GetApp_FilePath() + "/BackGround/" + SkyImages[i] + ".jpg"))
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 初始化界面并填入记录的用户名密码
    /// </summary>
    private void Start()
    {
        //设置离线空间数据库
        DataHelper.CreateAllSceneDataBase();
        // Start always opens on the login window with the other three windows hidden, whatever
        // state the scene was saved in.
        LoginWindows.SetActive(true);
        RegistWindows.SetActive(false);
        DownLoadWindows.SetActive(false);
        ChangePasswordWindows.SetActive(false);
        //验证记录登录用户
        SetRecordUser();
    }
    /// <summary>
    /// 退出软件
    /// </summary>
    public void Close_Application()
    {
        Application.Quit();
    }

    /// <summary>
    /// 验证记录登录用户
    /// </summary>
    void SetRecordUser()
    {
        // Expects a two-element array of stored user name and DES-encrypted password. Both are
        // written as empty strings when "remember password" was off, which selects the else
        // branch.
        string[] LoginUser = DataHelper.GetLoginUser();
        if (LoginUser[0] != string.Empty && LoginUser[1] != string.Empty)
        {
            LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn = true;
            LoginWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text = LoginUser[0];
            // Decrypts with the same key that LoginCallBack and LoginComplete use to encrypt it;
            // all three literals must stay identical or the restored password will not decrypt.
            LoginWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text = DESTool.DecryptDES(LoginUser[1], "12345678");
        }
        else
        {
            // No remembered pair, so the remember box starts unticked and the input fields keep
            // their defaults.
            LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn = false;
        }
    }


    /// <summary>
    /// 登录窗口点击 注册按钮
    /// </summary>
    public void Regist_Click()
    {
        // Hides login before ShowRegistWindows, which picks the title and fields for the current
        // SelectRole.
        LoginWindows.SetActive(false);
        ShowRegistWindows();
    }
   
    /// <summary>
    /// 选择注册身份类型
    /// </summary>
    /// <param name="Tog"></param>
    public void Identity_Change(Toggle Tog)
    {
        // Fires for toggles turning off as well; only the toggle that turns on changes the
        // selection.
        if (Tog.isOn)
        {
            // The toggle's GameObject name is the identity code itself, so renaming a toggle
            // changes what is sent to the server.
            Identity = Tog.name;
            switch (Tog.name)
            {
                // Code "4" needs a free-text identity name, so its input is shown.
                case "4":
                    IdentityInputField.SetActive(true);
                    break;
                // Every other code hides the name field and clears it, so text typed earlier is
                // not sent later as contentAuth_alias.
                default:
                    IdentityInputField.SetActive(false);
                    IdentityInputField.GetComponent<InputField>().text = string.Empty;
                    break;
            }
        }
    }
    /// <summary>
    /// 获取免费注册链接
    /// </summary>
    /// <returns></returns>
    string GetFreeRegistUrl()
    {
        // Builds the page address from the configured server root; FreeRegist_Sumbit encodes it as
        // a QR code.
        return GlobalClass.NetworkUrl + "/WXfeedback2.html";
    }

    /// <summary>
    /// 显示注册界面
    /// </summary>
    public void ShowRegistWindows()
    {
        // SelectRole is only read in this class and starts as "4", so the commercial branch is the
        // one taken. Any other value leaves the registration window hidden.
        switch (SelectRole)
        {
            case "1":
                RegistWindows.SetActive(true);
                RegistWindows.transform.Find("Title").GetComponent<Text>().text = "试用用户注册";
                // Trial users get no invite code field; RegistCanel_Click makes it active again
                // for the next opening.
                RegistWindows.transform.Find("InviteCodeInputField").gameObject.SetActive(false);
                break;
            case "4":
                RegistWindows.SetActive(true);
                RegistWindows.transform.Find("Title").GetComponent<Text>().text = "商业用户注册";
                break;
        }
    }
    /// <summary>
    /// 取消注册界面
    /// </summary>
    public void RegistCanel_Click()
    {
        // Clears the typed registration values so a reopened form starts empty.
        RegistWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("SecondPassWordInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("InviteCodeInputField").GetComponent<InputField>().text = string.Empty;
        // Restores the invite code field that the trial layout hides, keeping the default layout
        // for the next ShowRegistWindows.
        RegistWindows.transform.Find("InviteCodeInputField").gameObject.SetActive(true);


        LoginWindows.SetActive(true);
        RegistWindows.SetActive(false);

    }

    //生成试用链接二维码
    public void FreeRegist_Sumbit()
    {
        string codeStrbuilder = GetFreeRegistUrl();

        // Shows the QR texture in a viewer; the lambda runs when the viewer asks to save and
        // receives the texture to store.
        CreateImageView.Creat(QRTool.CreatQRTextureForString(codeStrbuilder), "配砖宝合伙人", (Texture2D texture) =>
        {
            // Quality 100 is the highest JPG setting, which keeps the QR modules sharp for
            // scanning.
            byte[] bytes = texture.EncodeToJPG(100);
            // SaveImage reports success as a bool, which picks the notice or the error box.
            if (ImageViewer.SaveImage(bytes, "peizhuanbao"))
            {
                UguiNoticeBox.Show("二维码保存成功");
            }
            else
            {
                UguiMessageBox.Show("提示", "二维码保存失败");
            }
        });
    }
    /// <summary>
    /// 获取邀请码
    /// </summary>
    public void GetInvitecode()
    {
        // Only the commercial role has an invite-code page; for any other role the button does
        // nothing.
        if (SelectRole == "4")
        {
            Application.OpenURL(GlobalClass.NetworkUrl + "/front/?a=applycode");
        }
    }
    /// <summary>
    /// 打开公司网址
    /// </summary>
    public void RalbenixUrl_Click()
    {
        // Opens a fixed external web page in the system browser.
        Application.OpenURL("http://www.vendor-site.example");
    }

    /// <summary>
    /// Returns how many logins may happen offline before an online login is required. It reads two
    /// characters at offset 4 of the permissions string, so "abcd07xyz" gives 7. An empty string
    /// gives the default of 3. A string shorter than six characters or with non-digits there makes
    /// Substring or int.Parse throw.
    /// </summary>
    public int GetOfflineLoginSum(string Permissions)
    {
        if (Permissions != string.Empty)
        {
            return int.Parse(Permissions.Substring(4, 2));
        }
        return 3;
    }
    /// <summary>
    /// 人脸登录
    /// </summary>
    public void FaceLogin()
    {
        // A null UserName marks a login without typed credentials. LoginComplete then takes the
        // account name from the server reply and skips saving credentials.
        UserName = null;
        // Asks for the phone number first, then runs face capture for that number. The resulting
        // request is handed to LoginCallBack, the same handler used by password login.
        InputPhoneNumber.Show((string PhoneNumber) =>
        {
            FaceController.ShowLogin((WWW result) =>
            {
                LoginCallBack(result);
            }, PhoneNumber);
        });	
    }
    /// <summary>
    /// 登录界面的登录按钮
    /// </summary>
    public void Login_Click()
    {
        // User names are compared in lower case everywhere in this class, so the typed name is
        // folded before it is used. The password is kept exactly as typed.
        UserName = LoginWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text.ToLower();
        Password = LoginWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text;
        // The name is checked before the password, so with both empty only the account prompt
        // appears.
        if (UserName != string.Empty)
        {
            if (Password != string.Empty)
            {
                SubmitLogin();
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入密码");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入账号");
        }
    }

    string UserName;
    string Password;
    void SubmitLogin()
    {
        // The "a" field selects the server action; every request in this class posts to the same
        // GlobalClass.NetworkApi address with a different action.
        WWWForm LoginForm = new WWWForm();
        LoginForm.AddField("a", "nlogin");
        LoginForm.AddField("name", UserName);
        LoginForm.AddField("type", FileDownloaded.Init.GetPlatform());
        // Only the lowercase MD5 of the password is sent. The offline check compares a stored hash
        // against the same lowercase form.
        LoginForm.AddField("password", GlobalClass.MD5Encrypt(Password).ToLower()); //通过MD5加密传播
        LoginForm.AddField("brandid", UserDataHelper.AppBrand);
        LoginForm.AddField("advid", GlobalClass.MD5Encrypt(DeviceId));
        NetworkObject = new WWW(GlobalClass.NetworkApi, LoginForm);
        UguiWaitingBox.Show("登录中...", NetworkObject, LoginCallBack);
    }
    //登录需要返回的数据集
    string[] LoginResults;

    /// <summary>
    /// Handles replies for password, face and IC login alike. If the request has no error, the
    /// server's answer decides the outcome. If it has an error, the login is tried against the
    /// local record saved by an earlier online login.
    /// </summary>
    void LoginCallBack(WWW WWWResult)
    {
        if (string.IsNullOrEmpty(WWWResult.error))
        {
            // Replies are '*'-separated fields with the status code in field 0. LoginComplete
            // later reads fields up to index 16 from this same array.
            LoginResults = WWWResult.text.Split('*');
            switch (LoginResults[0])
            {
                // Status "-1" carries a readable reason in field 1, which is shown as is.
                case "-1":
                    UguiMessageBox.Show("提示", LoginResults[1]);
                    break;
                // Status "1" means the account was accepted. The session is only filled after the
                // scene click counts arrive, through GetSceneClick and SceneClickCallBack into
                // LoginComplete.
                case "1":
                    // Awake disabled the Unity logger, so this writes nothing while logging stays
                    // off.
                    Debug.Log(WWWResult.text);
                    GetSceneClick();
                    break;
                default:
                    UguiMessageBox.Show("提示", "服务器异常，请重试");
                    break;
            }
        }
        else
        {
            // Returns null when this device has never completed an online login for the name,
            // which leads to the "first login needs network" message at the end.
            string[] permets = DataHelper.GetUserInformation(UserName);

            if (permets != null)
            {
                string LocalPassword = permets[0];
                string Brand = permets[1];
                string BrandName = permets[2];
                string Permissions = permets[3];
                string ExpirationTime = permets[4];
                string Role = permets[5];
                string _Identity= permets[6];
                string _IdentityName= permets[7];
                // Counts the offline logins used since the last online login; LoginComplete resets
                // it to "0" when it saves the record.
                int OfflineNum = int.Parse(permets[8]);

                // Roles "5" and "6" cannot log in offline at all; they stop here with a
                // network-failure message before the password is checked.
                switch (Role)
                {
                    case "5"://冻结
                    case "6"://停止
                        UguiMessageBox.Show("提示", "网络连接失败，请重试");
                        return;
                }
                // Compares the stored hash with the lowercase MD5 of the typed password. A
                // password changed elsewhere only reaches this record after an online login.
                if (LocalPassword == GlobalClass.MD5Encrypt(Password).ToLower())
                {
                    // A record without an expiry date cannot be used offline.
                    if (ExpirationTime != string.Empty)
                    {
                        DateTime hasExpirationTime = DateTime.Parse(ExpirationTime);
                        // Compares today's date at midnight with the stored expiry. With an expiry
                        // of 2030-05-10 00:00, a login on 2030-05-09 passes and one on 2030-05-10
                        // fails.
                        if (DateTime.Now.Date < hasExpirationTime)
                        {
                            // Uses the same remember-password handling as LoginComplete, so the
                            // next Start restores or clears the fields the same way.
                            if (LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn)
                            {
                                DataHelper.SetLoginUser(UserName, DESTool.EncryptDES(Password, "12345678"));
                            }
                            else
                            {
                                DataHelper.SetLoginUser(string.Empty, string.Empty);
                            }
                            // With OfflineNum 2 and a limit of 3, this login passes and stores 3.
                            // The next offline try compares 3 < 3 and is refused until an online
                            // login resets the counter.
                            if (OfflineNum < GetOfflineLoginSum(Permissions))
                            {
                                DataHelper.SetOfflineNum(UserName, (OfflineNum + 1).ToString());
                                // Fills the same session statics that LoginComplete sets from a
                                // server reply, using the values stored locally.
                                UserDataHelper.ExpirationTime = hasExpirationTime;
                                UserDataHelper.User_Name = UserName;
                                UserDataHelper.Brand = Brand;
                                UserDataHelper.Brand_Name = BrandName;
                                UserDataHelper.Permissions = Permissions;
                                UserDataHelper.Role = Role;
                                UserDataHelper.Identity = _Identity;
                                UserDataHelper.IdentityName = _IdentityName;
                                // Loginway "0" marks an offline session; LoginComplete sets "1"
                                // for online ones.
                                UserDataHelper.Loginway = "0";
                                // Offline login goes straight to Main. It skips the scene click
                                // request, the heartbeat and the file check that follow an online
                                // login.
                                SceneManager.LoadScene("Main");
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "您已经离线登录多次，请联网登录验证信息");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "该账号已经过期，请更换账号");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "本地记录过期，请联网登录");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "密码不正确\n(如果已经修改密码，请联网登录)");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "首次登录请连接网络");
            }
        }
    }
    
    /// <summary>
    /// Turns the last successful reply into session state. Field indexes of LoginResults: 1 brand,
    /// 2 person name, 3 phone, 4 sex, 5 brand name, 6 expiry, 7 permissions, 8 role, 9 file check
    /// data, 10 heartbeat device id, 11 download size, 12 account name, 13 face flag, 14
    /// recommender, 15 identity, 16 identity name.
    /// </summary>
    void LoginComplete()
    {
        //登录成功设置信息
        try
        {
            // Set only by Login_Click. Face and IC login clear it, so those logins never save
            // credentials or a local offline record.
            if (UserName != null)
            {
                if (LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn)
                {
                    DataHelper.SetLoginUser(UserName, DESTool.EncryptDES(Password, "12345678"));
                }
                else
                {
                    DataHelper.SetLoginUser(string.Empty, string.Empty);
                }
                UserDataHelper.User_Name = UserName;
            }
            else
            {
                // Without a typed name, the account name comes from the server's field 12.
                UserDataHelper.User_Name = LoginResults[12];
            }
            // DateTime.Parse throws on text it cannot read; the outer catch then reports broken
            // data instead of continuing.
            UserDataHelper.ExpirationTime =DateTime.Parse( LoginResults[6]);
            UserDataHelper.Brand = LoginResults[1];
            UserDataHelper.Brand_Name = LoginResults[5];
            UserDataHelper.PeopleName = LoginResults[2];
            UserDataHelper.PhoneNumber = LoginResults[3];
            UserDataHelper.Sex = LoginResults[4];
            UserDataHelper.Loginway = "1";
            UserDataHelper.Permissions = LoginResults[7];
            UserDataHelper.Role = LoginResults[8];
            //心跳返回标识
            HeartBeatController.LoginDeviceId = LoginResults[10];
            UserDataHelper.Recommender = LoginResults[14];

            // Fields 15 and 16 may be missing from a reply; the empty catch lets the login carry
            // on without them.
            try
            {
                UserDataHelper.Identity = LoginResults[15];
                UserDataHelper.IdentityName = LoginResults[16];
            }
            catch { }
           
            // Field 13 is "0" when face login is off for this account; any other value turns it
            // on.
            if (LoginResults[13] == "0")
                UserDataHelper.FaceOpen = false;
            else
                UserDataHelper.FaceOpen = true;
            // Field 11 is optional too; if it is missing, FileDownloaded.DownLoadSize keeps its
            // current value.
            try
            {
                FileDownloaded.DownLoadSize = LoginResults[11];
            }
            catch { }
            // Creates the per-user scene database only after User_Name is set for this session.
            UserDataHelper.CreatUserSceneDataBase();
            // Only roles "5" and "6" start the heartbeat here; those are the same roles refused by
            // the offline path.
            if (UserDataHelper.Role == "5" || UserDataHelper.Role == "6")
            {
                HeartBeatController.Init.StartHeartBeat();
            }
            // Saves what the offline path in LoginCallBack reads back, in the same order: password
            // hash, brand, brand name, permissions, expiry, role, identity, identity name and
            // offline count. The final "0" resets the offline counter.
            if (UserName != null)
            {
                DataHelper.SetUserInformation(UserName, GlobalClass.MD5Encrypt(Password), LoginResults[1], LoginResults[5], LoginResults[7], LoginResults[6], LoginResults[8], LoginResults[15], LoginResults[16], "0");
            }
            // Passes field 9 on to the file check, which continues the flow after login; this
            // method does not load a scene itself.
            FileDownloaded.Init.TestingFiles(LoginResults[9]);
        }
        catch
        {
            UguiMessageBox.Show("提示", "数据结构异常，请完全卸载软件并重装");
        }
	}

    #region 获取场景点击量
    /// <summary>
    /// 获取场景的点击量
    /// </summary>
    void GetSceneClick()
    {
        // The request body holds only the action name; the reply is read in SceneClickCallBack.
        WWWForm SceneClickForm = new WWWForm();
        SceneClickForm.AddField("a", "sceneuse");
        WWW SceneClick = new WWW(GlobalClass.NetworkApi, SceneClickForm);
        UguiWaitingBox.Show("获取数据...", SceneClick, SceneClickCallBack);
    }

    /// <summary>
    /// 获取场景点击量结果
    /// </summary>
    /// <param name="WWWResult"></param>
    private void SceneClickCallBack(WWW WWWResult)
    {
        // Whether or not this request succeeds, login continues into LoginComplete at the end.
        if (string.IsNullOrEmpty(WWWResult.error))
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities named in the
            // reply.
            doc.XmlResolver = null;
            doc.LoadXml(WWWResult.text);
            // Expects a root element "note" whose children each carry "id" and "usenum"
            // attributes. A different root makes SelectSingleNode return null and the call throws.
            XmlNodeList Xnode = doc.SelectSingleNode("note").ChildNodes;
            Hashtable Table = new Hashtable();
            foreach (XmlNode Xn in Xnode)
            {
                // Hashtable.Add throws on a repeated id, so the server must send each scene only
                // once.
                Table.Add(Xn.Attributes["id"].Value, Xn.Attributes["usenum"].Value);
            }
            GlobalClass.SceneClicks = Table;
        }
        else
        {
            // When offline, counts come from the local table instead; a null table leaves
            // GlobalClass.SceneClicks unchanged.
            DataTable SceneClicks = DataHelper.GetSceneClick();
            if (SceneClicks != null)
            {
                Hashtable Table = new Hashtable();
                for (int i = 0; i < SceneClicks.Rows.Count; i++)
                {
                    Table.Add(SceneClicks.Rows[i]["id"].ToString(), SceneClicks.Rows[i]["scene_clicksum"].ToString());
                }
                GlobalClass.SceneClicks = Table;
            }
        }
        // Reached after either branch, so a failed click request does not block an online login.
        LoginComplete();
    }
    #endregion

    /// <summary>
    /// 选择国码
    /// </summary>
    public void SelectCoutryCode()
    {
        // The selected label is later split on a space and its second token is used as the code. A
        // label "Name 44" yields "44"; a label without a space makes that split index throw.
        CoutryCodeController.OpenCoutryCode(RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>(), true);
    }

    #region 用户注册
    /// <summary>
    /// 场景提交注册信息
    /// </summary>
    public void RegistSumbit_Click()
    {
        // Registration folds the account name to lower case just as Login_Click does.
        string UserName = RegistWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text.ToLower();
        string Password = RegistWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text;
        string PeopleName =RegistWindows.transform.Find("PeopleNameInputField").GetComponent<InputField>().text;
        // Stays empty when neither toggle is on. If both are on, the later Woman check wins.
        string Sex=string.Empty;
        if (RegistWindows.transform.Find("Sex/Man").GetComponent<Toggle>().isOn)
        {
            Sex = "男"; 
        }
        if (RegistWindows.transform.Find("Sex/Woman").GetComponent<Toggle>().isOn)
        {
            Sex = "女";
        }
        string SecondPassword = RegistWindows.transform.Find("SecondPassWordInputField").GetComponent<InputField>().text;
        // Takes the second space-separated token of the country label, matching the format written
        // by CoutryCodeController.
        string CoutryCode=RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>().text.Split(' ')[1];
        string PhoneNumber = RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
        string InviteCode = RegistWindows.transform.Find("InviteCodeInputField").GetComponent<InputField>().text;
        string VerificationCode = RegistWindows.transform.Find("VerificationCodeInputField").GetComponent<InputField>().text;

        // Checks run in a fixed order and only the first missing or mismatched value is reported,
        // one message per click.
        if (UserName != string.Empty)
        {
            if (SelectRole != string.Empty)
            {
                
                if (Password!= string.Empty)
                {
                    if (SecondPassword != string.Empty)
                    {
                        if (Password == SecondPassword)
                        {
                            if (PhoneNumber != string.Empty)
                            {
                                if (VerificationCode != string.Empty)
                                {
                                    // VerificationCodeID is set only after the image-code dialog
                                    // succeeds; a typed code is not enough on its own.
                                    if (VerificationCodeID != string.Empty)
                                    {
                                        // Identity "4" needs the extra identity name; it is
                                        // checked last, just before submitting.
                                        if (Identity == "4" && string.IsNullOrEmpty(IdentityInputField.GetComponent<InputField>().text))
                                        {
                                            UguiMessageBox.Show("提示", "请输入身份");
                                            return;
                                        }
                                        // SelectRole goes out as the role type; Identity and
                                        // VerificationCodeID are read from fields inside
                                        // SumbitRegistInfromation.
                                        SumbitRegistInfromation(UserName, PeopleName, Sex, SelectRole, Password, CoutryCode, PhoneNumber, InviteCode, VerificationCode);
                                    }
                                    else
                                    {
                                        UguiMessageBox.Show("提示", "请先获取验证码");
                                    }
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "请输入验证码");
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "请输入手机号码");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "两次密码输入不一致");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请输入确认密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入密码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请选择一个身份");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入账号");
        }
    }
    /// <summary>
    /// 提交注册信息
    /// </summary>
    /// <param name="UserName">账号</param>
    /// <param name="PeopleName">昵称</param>
    /// <param name="sex">性别</param>
    /// <param name="Type">角色标识</param>
    /// <param name="Password">密码</param>
    /// <param name="CoutryCode">国家标识</param>
    /// <param name="PhoneNumber">电话号码</param>
    /// <param name="invitecode">邀请码</param>
    /// <param name="verificationcode">手机验证码</param>
    void SumbitRegistInfromation(string UserName, string PeopleName, string sex, string Type, string Password, string CoutryCode, string PhoneNumber, string invitecode, string verificationcode)
    {
        // Posts every registration value, plus the Identity and VerificationCodeID fields and the
        // identity-name input, as one form.
        WWWForm RegistForm = new WWWForm();
        RegistForm.AddField("a", "m_reg");
        RegistForm.AddField("name", UserName);
        RegistForm.AddField("nickname", PeopleName); 
        RegistForm.AddField("xingbie", sex);
        RegistForm.AddField("coutrycode", CoutryCode);
        RegistForm.AddField("tel", PhoneNumber);
        RegistForm.AddField("password", Password);
        RegistForm.AddField("type", Type);
        RegistForm.AddField("InviteCode",invitecode); //邀请码
        RegistForm.AddField("VerificationCode",verificationcode); //验证码
        RegistForm.AddField("VerificationId",VerificationCodeID); //验证码ID
        RegistForm.AddField("contentAuth",Identity); //身份
        RegistForm.AddField("contentAuth_alias", IdentityInputField.GetComponent<InputField>().text); //身份名称
        NetworkObject = new WWW(GlobalClass.NetworkApi, RegistForm);
        // Closes the waiting box first so that the message box shown next is not left behind it.
        UguiWaitingBox.Show("信息提交中...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // Uses the same '*'-separated status format as login replies.
                string[] Resault = WWWResult.text.Split('*');
                switch (Resault[0])
                {
                    // On success, pressing OK runs RegistCanel_Click, which clears the form and
                    // returns to the login window.
                    case "1":
                        UguiMessageBox.Show("提示", Resault[1], UguiMessageButtonStyle.Ok, (UguiMessageButton Ubtn) =>
                        {
                            RegistCanel_Click();
                        });
                        break;
                        case "-1":
                        UguiMessageBox.Show("提示", Resault[1]);
                        break;
                    // Any status other than "1" or "-1" gets a generic system-error message.
                    default:
                        UguiMessageBox.Show("提示", "系统错误，请联系软件管理员");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "注册失败，网络异常");
            }
        });
    }
    #endregion

    #region 获取验证码
    /// <summary>
    /// 获取验证码按钮
    /// </summary>
    public void GetVerificationCode_Click(Button Btn)
    {
        // The button's grandparent name tells which form it belongs to. Registration sends country
        // code and phone number, while the password-change form sends only the account name.
        if (Btn.transform.parent.parent.name == "RegistWindows")
        {
            string CoutryCode = RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>().text.Split(' ')[1];
            string PhoneNumber = RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
            if (CoutryCode != string.Empty)
            {
                if (PhoneNumber != string.Empty)
                {
                    // Cleared before the dialog opens, so a cancelled dialog leaves no old id that
                    // would let a submit pass.
                    VerificationCodeID = string.Empty;
                    // ImageCodeView returns the verification id through the callback once the code
                    // is sent. The countdown starts only then, so a cancelled dialog leaves the
                    // button enabled.
                    ImageCodeView.Show(CoutryCode, PhoneNumber, (string Result) =>
                    {
                        VerificationCodeID = Result;
                        // The coroutine is started by its string name; stopping it early would
                        // also need StopCoroutine with that same name.
                        StartCoroutine("IVerificationCodeTimer", Btn);
                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写手机号码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请选择国家码");
            }
        }
        else
        {
            // Password reset by phone identifies the account by user name; the server is expected
            // to know the phone number.
            string UserName = ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text;
            if (UserName != string.Empty)
            {
                VerificationCodeID = string.Empty;
                ImageCodeView.Show(UserName, (string Result) =>
                {
                    VerificationCodeID = Result;
                    StartCoroutine("IVerificationCodeTimer", Btn);
                });
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
    }
    /// <summary>
    /// Disables the button and shows a countdown from 60 down to 1, one step per WaitForSeconds(1),
    /// then restores the label and re-enables the button. WaitForSeconds follows Time.timeScale, so
    /// a changed time scale changes the real wait.
    /// </summary>
    IEnumerator IVerificationCodeTimer(Button Btn)
    {
        Btn.interactable = false;
        // Resets the shared counter to 60 each time a countdown starts.
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒";
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime.ToString() + LastText;
            yield return new WaitForSeconds(1);
            WaitVerificationCodeTime--;
        }
        Label.text = "获取验证码";
        Btn.interactable = true;
    }
    #endregion

    #region 修改密码
    /// <summary>
    /// 修改密码按钮
    /// </summary>
    public void ChangePassword_Click()
    {
        // Swaps the login window for the password-change window and selects the old-password mode.
        LoginWindows.SetActive(false);
        ChangePasswordWindows.SetActive(true);
        ChangePasswordWindows.transform.Find("Type/ByPassWord").GetComponent<Toggle>().isOn = true;
    }
    /// <summary>
    /// 修改密码选择类型
    /// </summary>
    public void ChangeType(Toggle Tog)
    {
        // Fires for both toggles of the mode group. The one turning on becomes non-interactable so
        // it cannot be unticked into a state with no mode; the one turning off becomes clickable
        // again.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            switch (Tog.name)
            {
                // Switching mode shows one panel, hides the other and clears the fields of the
                // panel being shown.
                case "ByPassWord":
                    ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(true);
                    ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(false);
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text = string.Empty;
                    break;
                case "ByPhone":
                    ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(false);
                    ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(true);
                    ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text = string.Empty;
                    break;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 取消修改密码
    /// </summary>
    public void ChangePasswordCanel_Click()
    {
        // Returns to login and clears only the panel that is currently active, found through
        // activeSelf.
        LoginWindows.SetActive(true);
        ChangePasswordWindows.SetActive(false);
        if (ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
        {
            ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text = string.Empty;
        }
        else if (ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
        {
            ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text = string.Empty;
        }
    }
    /// <summary>
    /// 确认修改密码
    /// </summary>
    public void ChangePasswordSumbit_Click()
    {
        // The active panel decides which fields are read and which server action is called.
        if (ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
        {
            // The account is folded to lower case before it is sent, just as in login and
            // registration.
            string UserName=ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text.ToLower();
            string OldPassWord =ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text;
            string NewPassWord = ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text;
            string SNewPassWord = ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text;
            if (UserName != string.Empty)
            {
                if (OldPassWord != string.Empty)
                {
                    if (NewPassWord != string.Empty)
                    {
                        if (SNewPassWord != string.Empty)
                        {
                            if (NewPassWord == SNewPassWord)
                            {
                                ChangePassWordByOldPasswordNetWork(UserName, OldPassWord, NewPassWord);
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "新密码两次输入不一致");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请填写确认新密码");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请填写新密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写原始密码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
        else if (ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
        {
            string UserName = ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text.ToLower();
            string VerificationCode = ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text;
            string NewPassWord = ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text;
            string SNewPassWord = ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text;

            if (UserName != string.Empty)
            {
                if (VerificationCode != string.Empty)
                {
                    if (NewPassWord != string.Empty)
                    {
                        if (SNewPassWord != string.Empty)
                        {
                            if (NewPassWord == SNewPassWord)
                            {
                                // The verification id is checked after all field checks, so a
                                // missing code request is reported only when the form is otherwise
                                // complete.
                                if (VerificationCodeID != string.Empty)
                                {
                                    ChangePassWordByPhoneNetWork(UserName, VerificationCode, VerificationCodeID, NewPassWord);
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "请先获取验证码");
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "新密码两次输入不一致");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请填写确认新密码");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请填写新密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写验证码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
    }

    /// <summary>
    /// 通过旧密码修改新密码
    /// </summary>
    /// <param name="user_name">账号</param>
    /// <param name="old_password">旧密码</param>
    /// <param name="new_password">新密码</param>
    void ChangePassWordByOldPasswordNetWork(string user_name, string old_password, string new_password)
    {
        // Posts the account with the old and new passwords as typed, using the "modify" action.
        WWWForm ChangeForm = new WWWForm();
        ChangeForm.AddField("a", "modify");
        ChangeForm.AddField("name", user_name);
        ChangeForm.AddField("oldpassword", old_password);
        ChangeForm.AddField("newpassword", new_password);
        NetworkObject = new WWW(GlobalClass.NetworkApi, ChangeForm);
        UguiWaitingBox.Show("正在修改密码...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Resualt = WWWResult.text.Split('*');
                // Only "1" and "-1" are handled. Any other status closes the waiting box and shows
                // nothing.
                switch (Resualt[0])
                {
                    case "1":
                        // After success, OK runs ChangePasswordCanel_Click, which clears the panel
                        // and returns to the login window.
                        UguiMessageBox.Show("提示", Resualt[1],UguiMessageButtonStyle.Ok, (UguiMessageButton Mbtn) => {
                            ChangePasswordCanel_Click();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Resualt[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
            }
        });
    }

    /// <summary>
    /// 通过手机注册码修改新密码
    /// </summary>
    /// <param name="user_name">账号</param>
    /// <param name="verification_code">验证码</param>
    /// <param name="verification_codeid">验证码ID</param>
    /// <param name="new_password">新密码</param>
    void ChangePassWordByPhoneNetWork(string user_name, string verification_code, string verification_codeid, string new_password)
    {
        // Posts the account, the typed code, the id from ImageCodeView and the new password, using
        // the "modifypassword" action.
        WWWForm ChangeForm = new WWWForm();
        ChangeForm.AddField("a", "modifypassword");
        ChangeForm.AddField("name", user_name);
        ChangeForm.AddField("VerificationCode", verification_code);
        ChangeForm.AddField("VerificationId", verification_codeid);
        ChangeForm.AddField("newpassword", new_password);
        NetworkObject = new WWW(GlobalClass.NetworkApi, ChangeForm);
        UguiWaitingBox.Show("正在修改密码...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Resualt = WWWResult.text.Split('*');
                // Same reply handling as the old-password variant: "1" returns to login after OK,
                // "-1" shows the server's reason.
                switch (Resualt[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", Resualt[1],UguiMessageButtonStyle.Ok, (UguiMessageButton Mbtn) => {
                            ChangePasswordCanel_Click();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Resualt[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
            }
        });
    }
    #endregion
    /// <summary>
    /// 帮助按钮
    /// </summary>
    public void Help_Click(Button Btn)
    {
        // The button's GameObject name is the key passed to the local help content.
        HelpController.HelpShowLocal(Btn.name);
    }
    /// <summary>
    /// 更新服务器地址
    /// </summary>
    public void UpdateServerURL()
    {
        // Only the Ok button of the confirm box acts; Cancel leaves the stored server address as
        // it is.
        UguiMessageBox.Show("提示", "是否要更新服务器地址?", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                // Deletes the stored server file and loads the "Load" scene, so startup runs again
                // without a saved server address.
                File.Delete(GlobalClass.persistentDataPath + "/Server");
                SceneManager.LoadScene("Load");
            }
        });
    }
    /// <summary>
    /// IC卡登录界面
    /// </summary>
    public void IC_Login()
    {
        // A null UserName makes LoginComplete take the account name from the reply and skip saving
        // credentials, just as with face login.
        UserName = null;
        // The card reader dialog returns the card id and a brand id. Both are used in place of the
        // typed account and UserDataHelper.AppBrand.
        NFC_USB.NFCController.Show((string id,string brandid) =>
        {
            WWWForm LoginForm = new WWWForm();
            LoginForm.AddField("a", "nloginIC");
            // The raw card id is never sent; only its MD5 is posted.
            LoginForm.AddField("icid", GlobalClass.MD5Encrypt(id));
            LoginForm.AddField("type", FileDownloaded.Init.GetPlatform());
            LoginForm.AddField("brandid", brandid);
            LoginForm.AddField("advid", GlobalClass.MD5Encrypt(DeviceId));
            NetworkObject = new WWW(GlobalClass.NetworkApi, LoginForm);
            // The reply goes through LoginCallBack, so IC login shares the online flow and the
            // offline fallback.
            UguiWaitingBox.Show("登录中...", NetworkObject, LoginCallBack);
        });
    }
}
