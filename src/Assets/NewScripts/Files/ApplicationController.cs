/*
 * Drives a kiosk-style home screen: it plays a looping slideshow of images and videos listed in
 * XML files, shows a dock of launchable apps, and keeps pushed messages in a local SQLite
 * database. AdvController builds the shared static Items list, with file-list entries first and
 * user entries appended, and then runs a self-restarting coroutine that shows one item per pass.
 * Each image stays up for its PlayTime and each video for its reported duration. Main shows the
 * clock, the dock and a playlist panel whose buttons call AdvController.ChangeIndex, and
 * AdvController.UpdateItems asks Main.Init to rebuild that panel. DataHelper wraps the messagelist
 * table: its static methods open a fresh connection per call, while its instance methods share one
 * connection opened in the constructor. MessageData renders one message row and marks it read when
 * clicked.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WELLELOR
{
    /// <summary>
    /// One message row: SetData stores the values and fills the labels, and Click marks the message
    /// read and removes the row.
    /// </summary>
    public class MessageData : MonoBehaviour
    {
        public Text StyleText, TitleText, TimeText;
        /// <summary>
        /// These are filled only through SetData at runtime, so Unity does not keep them in the
        /// scene or prefab.
        /// </summary>
        [System.NonSerialized] public string Id, Title, Style, Url, DateTime;
        public virtual void SetData(string _id, string _title, string _style, string _url, string _datetime)
        {
            this.Id = _id;
            this.Title = _title;
            this.Style = _style;
            this.Url = _url;
    	  	this.DateTime = _datetime;

            this.StyleText.text = this.Style;
            this.TitleText.text = this.Title;  

            // The Unix epoch shifted into the local time zone, so adding the raw timestamp gives a
            // local wall-clock time.
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

            Debug.Log(DateTime + ":" + startTime.ToString());
            System.DateTime newTime;
            // A 13-digit value is read as milliseconds and any other length as seconds, so
            // "1600000000000" and "1600000000" give the same moment. ulong.Parse throws on empty
            // or non-numeric text, so the time label is left unset in that case.
            if (DateTime.Length == 13)
            {
                newTime = startTime.AddMilliseconds(ulong.Parse(this.DateTime));
            }
            else
            {
                 newTime = startTime.AddSeconds(ulong.Parse(this.DateTime)); 
            }
            this.TimeText.text = newTime.ToString("yyyy/MM/dd HH:mm");
        }
        /// <summary>
        /// The read flag is written to the database before the row is removed. Unity defers Destroy
        /// to the end of the frame, so the later SetUpController.Show call still runs and gets this
        /// row's Id.
        /// </summary>
        public virtual void Click()
        {
            DataHelper.ReadMessage(Id);
            UnityEngine.Object.Destroy(this.gameObject);
            SetUpController.Show(3, Id);
        }
    }
    /// <summary>
    /// Popup opened by Show: it instantiates the "SMCanvas" prefab from Resources and configures
    /// the child object of the same name.
    /// </summary>
    public class MessageReadUI : MonoBehaviour
    {
        public string Url;
        public RectTransform Windows;
        public GameObject WaitingPanel;
        private GameObject WebViewObject;

        static DG.Tweening.TweenCallback pf;

        public static void Show(string url)
        {
            GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("SMCanvas")) as GameObject;
            // Url is assigned before LoadUrl runs, because LoadUrl works on the instance state.
            obj.transform.Find("SMCanvas").GetComponent<MessageReadUI>().Url = url;
            obj.transform.Find("SMCanvas").GetComponent<MessageReadUI>().LoadUrl();
        }


        /// <summary>
        /// Scales the window up to full size over half a second. The completion callback scales 358
        /// by the screen width relative to a 960-pixel reference, so a 1920-pixel-wide screen gives
        /// x = 2 and w = h = 716.
        /// </summary>
        public void LoadUrl()
        {
            Windows.DOScale(1f, 0.5f).OnComplete(delegate
             {
                 float x = Screen.width / (960f);
                 int w = Mathf.FloorToInt(358 * x);
                 int h = Mathf.FloorToInt(358 * x);
             });
        }

        /// <summary>
        /// Passes WebViewObject to WebViewController.Close before destroying this popup object.
        /// </summary>
        public void Close()
        {
            WebViewController.Close(WebViewObject);
            Object.Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// Slideshow player that owns the shared Items list and a MediaPlayer, and shows each entry
    /// either through ImageAdv or VideoAdv with fade transitions.
    /// </summary>
    public class AdvController : MonoBehaviour
    {
        /// <summary>
        /// Static so that Main can build its playlist from it. UpdateItems rebuilds it, and its
        /// order defines the play order.
        /// </summary>
        public static List<AdvData> Items;

        /// <summary>
        /// Position of the next item to play. PlayAdv advances and wraps it after reading an item,
        /// and ChangeIndex overwrites it from a playlist button.
        /// </summary>
        public int Index;

        public GameObject BG;
        public Image ImageAdv;
        public GameObject VideoAdv;
        public Toggle AudioSwitch;
        RenderHeads.Media.AVProVideo.MediaPlayer VPlayer;

        /// <summary>
        /// The first instance to wake becomes Init. Later instances keep running but do not replace
        /// it.
        /// </summary>
        public static AdvController Init;

        public Toggle SHDock;

        private void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }

            // Reuses a MediaPlayer already on the object or adds one, so VPlayer is set before
            // PlayAdv, ChangeIndex or OnApplicationFocus use it.
            this.VPlayer = this.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();

            if (VPlayer == null)
            {
                VPlayer = this.gameObject.AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
            }

            // The sound toggle is hidden until a video is actually shown.
            AudioSwitch.gameObject.SetActive(false);
            // Items are loaded in Awake so the list exists before Start launches PlayAdv.
            UpdateItems();
        }

        private bool isPush = false;
        /// <summary>
        /// Seconds left before the next item is shown. PlayAdv counts it down each frame, and
        /// ChangeIndex sets it to zero to skip the rest.
        /// </summary>
        private float waitTime;
        /// <summary>
        /// Lets OnApplicationFocus restart the loop only after Start has launched it once.
        /// </summary>
        private bool isStart = false;
        private void Start()
        {
            StartCoroutine(PlayAdv());
            isStart = true;
        }

        /// <summary>
        /// Any exception from the file list is swallowed, so user items are still appended to
        /// whatever Items holds. The playlist panel is then refreshed.
        /// </summary>
        public void UpdateItems()
        {
            try
            { 
                LoadItems();
            }
            catch { }
            LoadUserItems();
            // Unity's bool conversion is false when Main.Init is null or destroyed.
            if (Main.Init)
            {
                Main.Init.UpdatePlayList();
            }
        }
        /// <summary>
        /// Replaces Items with a fresh list built from the children of the root "note" element. The
        /// id, filepath, type and playtime attributes are required. When title is absent, it falls
        /// back to the file name without its extension, so "promo.mp4" becomes "promo".
        /// </summary>
        private void LoadItems()
        {
            string XmlFilePath = GlobalClass.GetApp_XmlFilePath() + "/FileList.xml";
            Items = new List<AdvData>();
            if (File.Exists(XmlFilePath))
            {
                System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(XmlFilePath);
                System.Xml.XmlNodeList xmlNodeList = XmlDoc.SelectSingleNode("note").ChildNodes;
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    string id = xmlNode.Attributes["id"].Value;
                    // filepath is relative to the kiosk folder.
                    string filepath = GlobalClass.GetKiosk_FilePath() + "/" + xmlNode.Attributes["filepath"].Value;
                    FileInfo fileInfo = new FileInfo(filepath);

                    string title = xmlNode.Attributes["title"] != null ? xmlNode.Attributes["title"].Value : fileInfo.Name.Replace(fileInfo.Extension, string.Empty);

                    string type = xmlNode.Attributes["type"].Value;
                    string playtime = xmlNode.Attributes["playtime"].Value;

                    Items.Add(new AdvData(id, title, filepath, type, playtime));
                }
            }
        }
        /// <summary>
        /// Appends to Items without resetting it, so it has to run after LoadItems. Here the file
        /// comes from the "filename" attribute under the user folder.
        /// </summary>
        private void LoadUserItems()
        {
            if (File.Exists(GlobalClass.UserFileXmlPath))
            {
                System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(GlobalClass.UserFileXmlPath);
                System.Xml.XmlNodeList xmlNodeList = XmlDoc.SelectSingleNode("note").ChildNodes;
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    string id = xmlNode.Attributes["id"].Value;
                    string filepath = GlobalClass.GetUser_FilePath() + "/" + xmlNode.Attributes["filename"].Value;
                    FileInfo fileInfo = new FileInfo(filepath);

                    string title = xmlNode.Attributes["title"] != null ? xmlNode.Attributes["title"].Value : fileInfo.Name.Replace(fileInfo.Extension, string.Empty);

                    string type = xmlNode.Attributes["type"].Value;
                    string playtime = xmlNode.Attributes["playtime"].Value;

                    Items.Add(new AdvData(id, title, filepath, type, playtime));
                }
            }
        }
        /// <summary>
        /// One pass of the loop: wait out waitTime, take Items[Index], advance Index, show the
        /// item, set the new waitTime, then start a fresh coroutine for the next pass while this
        /// one ends.
        /// </summary>
        private IEnumerator PlayAdv()
        {
            Debug.Log(Items.Count);
            // Counts down by frame time, so a PlayTime of 10 keeps the item up for about ten
            // seconds.
            while (waitTime > 0)
            {
                yield return null;
                waitTime -= Time.deltaTime;
            }

            Debug.Log("play:" + Index);

            // An empty list ends the loop without scheduling another pass. Playback then stays
            // stopped until OnApplicationFocus restarts it.
            if (Items.Count <= 0)
            {
                yield break;
            }

            AdvData data = Items[Index];

            // Wraps around at the end, so with three items the sequence is 0, 1, 2, 0.
            if (Index >= Items.Count - 1)
            {
                Index = 0;
            }
            else
            {
                Index++;
            }

            // Type "0" means an image. Any other value is played as a video.
            if (data.Type == "0")
            {
                UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture("file://" + data.FilePath);
                yield return www.SendWebRequest();
                // If the request fails, the display is left as it was, but waitTime is still set
                // below, so the failed item keeps its time slot.
                if (!www.isHttpError && !www.isNetworkError)
                {
                    Sprite newSprit = ImageTool.CreatSprite(UnityEngine.Networking.DownloadHandlerTexture.GetContent(www));
                    www = null;
                    // If an image is already showing, it is cross-faded in place. Otherwise a
                    // video was showing, so the video fades out and is closed, and the image is
                    // shown at zero alpha and faded in.
                    if (ImageAdv.gameObject.activeSelf)
                    {
                        ImageAdv.DOFade(0, 1f).OnComplete(delegate
                        {
                            BG.SetActive(false);
                            ImageAdv.sprite = newSprit;
                            ImageAdv.DOFade(1, 1f);
                            // Runs after the sprite swap so Unity can free assets that are no
                            // longer referenced.
                            Resources.UnloadUnusedAssets();
                        });
                    }
                    else
                    {
                        VideoAdv.GetComponent<RenderHeads.Media.AVProVideo.DisplayUGUI>().DOFade(0, 1f).OnComplete(delegate
                        {
                            VPlayer.CloseVideo();
                            BG.SetActive(false);
                            ImageAdv.color = new Color(1f, 1f, 1f, 0f);
                            ImageAdv.sprite = newSprit;
                            ImageAdv.gameObject.SetActive(true);
                            VideoAdv.SetActive(false);
                            AudioSwitch.gameObject.SetActive(false);

                            ImageAdv.DOFade(1, 1f);
                            Resources.UnloadUnusedAssets();
                        });
                    }
                }

                waitTime = data.PlayTime;
            }
            else
            {
                // Turns the dock toggle off every time a video starts.
                SHDock.isOn = false;
                // Opens the video with autoplay. If opening fails, waitTime stays at its spent
                // value, so the next pass follows almost at once.
                if (this.VPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, data.FilePath, true))
                {
                    if (AudioSwitch.isOn)
                    {
                        VPlayer.Control.MuteAudio(false);
                    }
                    else
                    {
                        VPlayer.Control.MuteAudio(true);
                    }
                    // Mute state and volume both follow the sound toggle, so a muted video also
                    // has volume 0.
                    VPlayer.Control.SetVolume(AudioSwitch.isOn ? 1 : 0);

                    VPlayer.Play();
                    float time = 0;
                    // Polls each frame until the player reports a duration, converting
                    // milliseconds to seconds, so 15000 becomes 15.
                    while (time == 0)
                    {
                        time = VPlayer.Info.GetDurationMs() / 1000;
                        yield return null;
                    }
                    // When the image is on screen, the video display is set to zero alpha, the
                    // image is faded out, and then the panels are swapped and the video is faded
                    // in.
                    if (!VideoAdv.activeSelf)
                    {
                        VideoAdv.GetComponent<RenderHeads.Media.AVProVideo.DisplayUGUI>().color = new Color(1f, 1f, 1f, 0f);
                        ImageAdv.DOFade(0, 1f).OnComplete(delegate
                        {
                            BG.SetActive(false);
                            ImageAdv.sprite = null;
                            ImageAdv.gameObject.SetActive(false);
                            VideoAdv.SetActive(true);
                            AudioSwitch.gameObject.SetActive(true);
                            VideoAdv.GetComponent<RenderHeads.Media.AVProVideo.DisplayUGUI>().DOFade(1, 1f);
                            Resources.UnloadUnusedAssets();
                        });
                    }
                    else
                    {
                        Resources.UnloadUnusedAssets();
                    }

                    // The next item comes after the video's full length.
                    waitTime = time;
                }
            }

            yield return null;
            // The new coroutine runs up to its first yield immediately, and this one then
            // finishes, so only one loop is active.
            StartCoroutine(PlayAdv());
        }
        /// <summary>
        /// Called by playlist buttons. Zeroing waitTime ends the current countdown on the next
        /// frame, and a playing video is stopped so the chosen index plays next.
        /// </summary>
        public void ChangeIndex(int index)
        {
            this.Index = index;
            waitTime = 0;
            if (VPlayer.VideoOpened && VPlayer.Control.IsPlaying())
            {
                VPlayer.Stop();
            }
        }

        /// <summary>
        /// Applies the toggle to mute and volume, then swaps the Background and Checkmark visuals.
        /// The label reads "sound on" or "sound off" in Chinese.
        /// </summary>
        public void AudioSwitch_ValueChange()
        {
            VPlayer.Control.MuteAudio(!AudioSwitch.isOn);
            VPlayer.Control.SetVolume(AudioSwitch.isOn ? 1 : 0);
            if (AudioSwitch.isOn)
            {
                AudioSwitch.transform.Find("BG/Background").gameObject.SetActive(true);
                AudioSwitch.transform.Find("BG/Checkmark").gameObject.SetActive(false);
                AudioSwitch.transform.Find("Label").GetComponent<Text>().text = "声音开";
            }
            else
            {
                AudioSwitch.transform.Find("BG/Background").gameObject.SetActive(false);
                AudioSwitch.transform.Find("BG/Checkmark").gameObject.SetActive(true);
                AudioSwitch.transform.Find("Label").GetComponent<Text>().text = "声音关";
            }
        }

        /// <summary>
        /// Losing focus stops every coroutine on this object, including PlayAdv, and pauses any
        /// open video, while waitTime keeps its value. Regaining focus starts a new pass that
        /// resumes the countdown where it stopped, and resumes the video unless it had finished.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            Debug.Log("OnApplicationFocus:" + hasFocus);
            if (!hasFocus)
            {
                StopAllCoroutines();
                if (VPlayer.VideoOpened)
                {
                    VPlayer.Pause();
                }
            }
            else
            {
                if (isStart)
                {
                    StartCoroutine(PlayAdv());
                }
                if (VPlayer.VideoOpened)
                {
                    if (!VPlayer.Control.IsFinished())
                        VPlayer.Play();
                }
            }
        }
    }
    /// <summary>
    /// One playlist entry. PlayTime is parsed with float.Parse under the current culture and throws
    /// on non-numeric text. PlayAdv uses PlayTime only for images.
    /// </summary>
    public class AdvData
    {
        public string Id;
        public string Title; public string FilePath; public float PlayTime; public string Type;

        public AdvData(string _id, string title, string _filepath, string _type, string _playtime)
        {
            this.Id = _id;
            this.Title = title;
            this.FilePath = _filepath;
            this.Type = _type;
            this.PlayTime = float.Parse(_playtime);
        }
    }

    /// <summary>
    /// SQLite access for messages. Static methods open and close their own connection per call. An
    /// instance opens SqlConn in its constructor, and its methods close and dispose it when
    /// IsCloseConn is true, after which the instance can run no more commands.
    /// </summary>
    public class DataHelper
    {
        /// <summary>
        /// Instance initializers run before the constructor body, so this uses Strcn as it stands
        /// at construction time.
        /// </summary>
        public Mono.Data.Sqlite.SqliteConnection SqlConn = new Mono.Data.Sqlite.SqliteConnection(Strcn);

        /// <summary>
        /// Set when the class is initialized. SetConnString recomputes it from the current
        /// persistentDataPath.
        /// </summary>
        public static string Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Message.db";

        public DataHelper()
        {
            SqlConn.Open();
        }
        public static void SetConnString()
        {
            Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Message.db";
        }

        #region 关闭数据库连接


        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            SqlConn.Close();
            SqlConn.Dispose();
        }
        #endregion

        #region 执行查询语句，返回DataTable（只用于系统初始化查询）


        /// <summary>
        /// 执行查询语句，返回DataTable
        /// </summary>
        /// <param name="sql">SELECT Sql语句</param>
        /// <param name="IsCloseConn">是否关闭连接 ,默认关闭</param>
        /// <returns></returns>
        public System.Data.DataTable ExecuteDataBase(string sql, bool IsCloseConn = true)
        {
            // Copies every column name and row value into a DataTable. Columns added by name alone
            // are string-typed, so values are stored as text. On any exception, it returns null
            // after the same optional close.
            try
            {

                Mono.Data.Sqlite.SqliteCommand cmd = new Mono.Data.Sqlite.SqliteCommand(sql, SqlConn);
                Mono.Data.Sqlite.SqliteDataReader reader = cmd.ExecuteReader();
                System.Data.DataTable dataTable1 = new System.Data.DataTable();

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dataTable1.Columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    System.Data.DataRow dataRow1 = dataTable1.NewRow();//生成行数据
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        dataRow1[i] = reader.GetValue(i);
                    }
                    dataTable1.Rows.Add(dataRow1); //向DataTable中添加带有数据的行。
                }
                cmd.Dispose();
                reader.Close();


                // Closing also disposes the shared connection, so this instance cannot be used
                // afterwards.
                if (IsCloseConn)
                {
                    SqlConn.Close();
                    SqlConn.Dispose();
                }

                return dataTable1;

            }
            catch
            {
                if (IsCloseConn)
                {
                    SqlConn.Close();
                    SqlConn.Dispose();
                }
                return null;
            }

        }
        #endregion

        #region 执行insert、update、delete语句

        /// <summary>
        /// 执行insert、update、delete语句
        /// </summary>
        /// <param name="strsq">insert、update、delete语句</param>
        /// <param name="IsCloseConn">是否关闭连接</param>
        /// <returns></returns>
        public bool ExecuteNonQueryInit(string strsq, bool IsCloseConn = true)
        {
            return ExecuteNonQueryInit(strsq, IsCloseConn, new Mono.Data.Sqlite.SqliteParameter[0]);
        }

        /// <summary>
        /// Attaches the parameters to one command on the shared connection and returns false
        /// instead of throwing.
        /// </summary>
        private bool ExecuteNonQueryInit(string strsq, bool IsCloseConn, params Mono.Data.Sqlite.SqliteParameter[] parameters)
        {
            try
            {
                Mono.Data.Sqlite.SqliteCommand insertSQL = new Mono.Data.Sqlite.SqliteCommand(strsq, SqlConn);
                insertSQL.Parameters.AddRange(parameters);
                insertSQL.ExecuteNonQuery();

                if (IsCloseConn)
                {
                    SqlConn.Close();
                    SqlConn.Dispose();
                }

                return true;
            }
            catch
            {
                if (IsCloseConn)
                {
                    SqlConn.Close();
                    SqlConn.Dispose();
                }
                return false;
            }
        }
        #endregion

        #region 同步数据

        /// <summary>
        /// If the id already exists, it returns true without writing anything; ExistsMessage checks
        /// this on its own static connection. _action is stored in the url column and _type in the
        /// style column. The shared connection is left open.
        /// </summary>
        public bool InsertScene(string _id, string _state, string _title, string _content, string _type, string _action)
        {
            if (!ExistsMessage(_id))
            {
                string sql = "insert into messagelist (id,state,title,url,style) values (@id,@state,@title,@action,@type)";
                return this.ExecuteNonQueryInit(sql, false,
                    new Mono.Data.Sqlite.SqliteParameter("@id", _id),
                    new Mono.Data.Sqlite.SqliteParameter("@state", _state),
                    new Mono.Data.Sqlite.SqliteParameter("@title", _title),
                    new Mono.Data.Sqlite.SqliteParameter("@content", _content),
                    new Mono.Data.Sqlite.SqliteParameter("@type", _type),
                    new Mono.Data.Sqlite.SqliteParameter("@action", _action));
            }
            return true;
        }
        /// <summary>
        /// Marks the message read on the shared connection and leaves the connection open for
        /// further calls.
        /// </summary>
        public bool UpdateMessageState(string _id)
        {
            string sql = "update messagelist set state='1' where id=@id";
            return this.ExecuteNonQueryInit(sql, false, new Mono.Data.Sqlite.SqliteParameter("@id", _id));
        }
        #endregion

        #region 生成初始数据库结构

        /// <summary>
        /// Makes sure the Data folder and Message.db exist. A new file gets both tables plus
        /// version "1.1". For an existing file, any stored version other than "1.1", including the
        /// empty string returned on a read failure, drops and recreates both tables, which erases
        /// all stored messages. Errors are logged and shown in a message box.
        /// </summary>
        public static void CreateAllSceneDataBase()
        {
            SetConnString();
            string DBVer = "1.1";
            string setState = "DROP TABLE IF EXISTS [messagelist];" +
                              "CREATE TABLE [messagelist]\r\n                                   " +
                              "([id] [integer](20) NOT NULL," +
                              "[state] [varcher](1) NOT NULL DEFAULT (0) ," +
                              "[title] [text] NOT NULL," +
                              "[url] [text] NOT NULL ," +
                              "[style] [varcher](1) NOT NULL," +
                              "[datetime][varcher](30)," +
                              "[show][varcher](1) NOT NULL DEFAULT (0))";
            string dbVerSql = "DROP TABLE IF EXISTS [dbversion];" +
                              "CREATE TABLE [dbversion]\r\n                                   " +
                              "([id] INTEGER PRIMARY KEY," +
                              "[version] [text] NOT NULL)";
            try
            {
                if (!Directory.Exists(GlobalClass.persistentDataPath + "/Data"))
                {
                    Directory.CreateDirectory(GlobalClass.persistentDataPath + "/Data");
                }
                string Path = GlobalClass.persistentDataPath + "/Data/Message.db";

                if (!File.Exists(Path))
                {
                    Mono.Data.Sqlite.SqliteConnection.CreateFile(Path);

                    Mono.Data.Sqlite.SqliteConnectionStringBuilder SSB = new Mono.Data.Sqlite.SqliteConnectionStringBuilder();
                    SSB.DataSource = Path;
                    DataHelper SQLHelper = new DataHelper();
                    // One batch creates dbversion, inserts the version and creates messagelist.
                    // The insert omits id, so INTEGER PRIMARY KEY assigns 1, which is the row
                    // GetDBVersion reads.
                    string strsql = dbVerSql + ";insert into dbversion (version) values ('" + DBVer + "');" + setState;
                    SQLHelper.ExecuteNonQueryInit(strsql);
                }
                else
                {
                    DataHelper SQLHelper = new DataHelper();
                    // false keeps the connection open for the following ExecuteNonQueryInit, which
                    // closes it by default.
                    string ver = SQLHelper.GetDBVersion(false);
                    if (ver != DBVer)
                    {
                        string strsql = dbVerSql + ";insert into dbversion (version) values ('" + DBVer + "');" + setState;
                        SQLHelper.ExecuteNonQueryInit(strsql);
                    }
                }


            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.ToString());
                 UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);
            }

        }
        /// <summary>
        /// Returns an empty string on any failure, including a missing table, a null result or an
        /// empty table where Rows[0] throws.
        /// </summary>
        public string GetDBVersion(bool IsCloseConn)
        {
            string Sql = "select version from dbversion where id=1";
            try
            {
                string ver = this.ExecuteDataBase(Sql, IsCloseConn).Rows[0][0].ToString();
                return ver;
            }
            catch
            {
                return string.Empty;
            }

        }
        #endregion


        /// <summary>
        /// 执行insert、update、delete语句
        /// </summary>
        /// <param name="strsq">insert、update、delete语句</param>
        /// <returns></returns>
        public static bool ExecuteNonQuery(string strsq)
        {
            return ExecuteNonQuery(strsq, new Mono.Data.Sqlite.SqliteParameter[0]);
        }

        /// <summary>
        /// Opens a new connection for each call and returns false instead of throwing.
        /// </summary>
        private static bool ExecuteNonQuery(string strsq, params Mono.Data.Sqlite.SqliteParameter[] parameters)
        {
            Mono.Data.Sqlite.SqliteConnection SqlConn = new Mono.Data.Sqlite.SqliteConnection(Strcn);
            try
            {
                SqlConn.Open();
                Mono.Data.Sqlite.SqliteCommand insertSQL = new Mono.Data.Sqlite.SqliteCommand(strsq, SqlConn);
                insertSQL.Parameters.AddRange(parameters);
                insertSQL.ExecuteNonQuery();
                SqlConn.Close();
                return true;
            }
            catch
            {
                SqlConn.Close();
                return false;
            }
        }

        public static System.Data.DataTable SelectDataBase(string sql)
        {
            return SelectDataBase(sql, new Mono.Data.Sqlite.SqliteParameter[0]);
        }

        /// <summary>
        /// Same copy into a string-typed DataTable as ExecuteDataBase, on its own connection that
        /// is always disposed. Returns null on failure.
        /// </summary>
        private static System.Data.DataTable SelectDataBase(string sql, params Mono.Data.Sqlite.SqliteParameter[] parameters)
        {
            Mono.Data.Sqlite.SqliteConnection SqlConn = new Mono.Data.Sqlite.SqliteConnection(Strcn);
            try
            {
                SqlConn.Open();
                Mono.Data.Sqlite.SqliteCommand cmd = new Mono.Data.Sqlite.SqliteCommand(sql, SqlConn);
                cmd.Parameters.AddRange(parameters);
                Mono.Data.Sqlite.SqliteDataReader reader = cmd.ExecuteReader();
                System.Data.DataTable dataTable1 = new System.Data.DataTable();

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dataTable1.Columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    System.Data.DataRow dataRow1 = dataTable1.NewRow();//生成行数据
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        dataRow1[i] = reader.GetValue(i);
                    }
                    dataTable1.Rows.Add(dataRow1); //向DataTable中添加带有数据的行。
                }
                cmd.Dispose();
                reader.Close();
                SqlConn.Close();
                SqlConn.Dispose();

                return dataTable1;
            }
            catch
            {
                SqlConn.Close();
                SqlConn.Dispose();
                return null;
            }
        }

        /// <summary>
        /// state and show are omitted, so they take the schema defaults.
        /// </summary>
        public static bool InsertMessage(string _id, string _title, string _style, string _url, string _datetime)
        {
            string sql = "insert into messagelist (id,title,style,url,datetime) values (@id,@title,@style,@url,@datetime)";
            return DataHelper.ExecuteNonQuery(sql,
                new Mono.Data.Sqlite.SqliteParameter("@id", _id),
                new Mono.Data.Sqlite.SqliteParameter("@title", _title),
                new Mono.Data.Sqlite.SqliteParameter("@style", _style),
                new Mono.Data.Sqlite.SqliteParameter("@url", _url),
                new Mono.Data.Sqlite.SqliteParameter("@datetime", _datetime));
        }

        /// <summary>
        /// max over an empty table still yields one row holding NULL, which comes back as an empty
        /// string. "0" is returned only when the query fails or yields no single row.
        /// </summary>
        public static string GetLastMessageId()
        {
            string sql = "select max(id) from messagelist";
            System.Data.DataTable table = DataHelper.SelectDataBase(sql);
            if (table != null)
            {
                if (table.Rows.Count == 1)
                {
                    return table.Rows[0][0].ToString();
                }
            }
            return "0";
        }

        public static bool ReadMessage(string id)
        {
            string sql = "update messagelist set state='1' where id=@id";
            return DataHelper.ExecuteNonQuery(sql, new Mono.Data.Sqlite.SqliteParameter("@id", id));
        }

        /// <summary>
        /// Returns unread messages that have not been hidden.
        /// </summary>
        public static System.Data.DataTable GetUnReadMessage()
        {
            string sql = "select * from messagelist where state='0' and show='0'";
            return DataHelper.SelectDataBase(sql);
        }
        public static System.Data.DataTable GetAllMessage()
        {
            string sql = "select * from messagelist where show='0'";
            return DataHelper.SelectDataBase(sql);
        }
        /// <summary>
        /// Hides the message by setting show to '1' rather than deleting the row. ClearMessage does
        /// the same for every row.
        /// </summary>
        public static bool DeleteMessage(string id)
        {
            string sql = "update messagelist set show='1' where id=@id";
            return DataHelper.ExecuteNonQuery(sql, new Mono.Data.Sqlite.SqliteParameter("@id", id));
        }
        public static bool ClearMessage()
        {
            string sql = "update messagelist set show='1'";
            return ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Also returns false when the query fails.
        /// </summary>
        public static bool ExistsMessage(string Id)
        {
            string sql = "select id from messagelist where id=@id";
            System.Data.DataTable table = DataHelper.SelectDataBase(sql, new Mono.Data.Sqlite.SqliteParameter("@id", Id));
            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Dock icon. The name-and-path overload is used for external apps, and the name-and-sprite
    /// overload for this app, which leaves AppPath unset. A click whose name equals the product
    /// name reloads the "Load" scene; any other click starts AppPath as a process.
    /// </summary>
    public class AppBase : MonoBehaviour
    {
        private string AppPath;
        private string AppName;

        public Image IcoImage;
        public Text NameText;

        public void SetApp(string appPath, string appName)
        {
            this.AppPath = appPath;
            this.AppName = appName;
            this.NameText.text = appName;
        }
        public void SetApp(string appName, Sprite appico)
        {
            this.AppName = appName;
            this.IcoImage.sprite = appico;
            this.NameText.text = appName;
        }

        public void Ico_Click()
        {
            if (AppName == Application.productName)
            {
                SceneManager.LoadScene("Load");
            }
            else
            {
                System.Diagnostics.Process.Start(AppPath);
            }
        }
    }

    public class Main : MonoBehaviour
    {
        public Texture2D mainIco;

        public GameObject Dock;
        public RectTransform AppList;

        public AdvController Adv;

        public Text TimeText, DayText;

        public GameObject HelpBtn;

        public GameObject PlayListPanel;
        public RectTransform PlayList;

        /// <summary>
        /// Singleton: the first instance becomes Init and any later duplicate destroys its own
        /// GameObject.
        /// </summary>
        public static Main Init;
        private void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
        private void Start()
        {
            // The help button shows only when QRHelp.ActionHelp returns true. The dock and its
            // toggle stay hidden until LoadAppList decides.
            HelpBtn.SetActive(QRHelp.ActionHelp());
            Dock.SetActive(false);
            Adv.SHDock.gameObject.SetActive(false);
            LoadAppList();//加载应用
            if (FileDownload.Init)
            {
                StartCoroutine(FileDownload.Init.TestingFiles());//测试文件
            }
        }

        private void Update()
        {
            // Refreshed every frame. The day line uses the zh-cn culture, so weekday names come
            // out in Chinese.
            TimeText.text = System.DateTime.Now.ToString("HH:mm");
            DayText.text = System.DateTime.Now.ToString("yyyy/MM/dd dddd", new System.Globalization.CultureInfo("zh-cn"));
        }


        /// <summary>
        /// Clears the list, adds this app's icon first under the name "-1", then adds one icon per
        /// "note" child using its id, apppath and appname. The dock and its toggle are shown only
        /// when the list has children.
        /// </summary>
        public void LoadAppList()
        {
            GlobalClass.ClearList(AppList);
            GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("AppBase")) as GameObject;
            obj.name = "-1";
            obj.GetComponent<AppBase>().SetApp(Application.productName, ImageTool.CreatSprite(mainIco));
            obj.transform.SetParent(AppList, false);

            if (File.Exists(GlobalClass.AppXmlPath))
            {
                System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(GlobalClass.AppXmlPath);
                System.Xml.XmlNodeList xmlNodeList = XmlDoc.SelectSingleNode("note").ChildNodes;
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    GameObject obj1 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("AppBase")) as GameObject;
                    obj1.name = xmlNode.Attributes["id"].Value;
                    obj1.GetComponent<AppBase>().SetApp(xmlNode.Attributes["apppath"].Value, xmlNode.Attributes["appname"].Value);
                    obj1.transform.SetParent(AppList, false);
                }
            }

            if (AppList.childCount > 0)
            {
                Dock.SetActive(true);
                Adv.SHDock.gameObject.SetActive(true);
            }
            else
            {
                Dock.SetActive(false);
                Adv.SHDock.gameObject.SetActive(false);
            }
        }

        public void SetUp()
        {
            SetUpController.Show();
        }

        /// <summary>
        /// Opens the panel and builds one button per Items entry, named by its index. The label
        /// prefix means video for a ".mp4" extension and image for anything else, so it depends on
        /// the extension, not on Type. Clicking a button parses the name back into an index and
        /// passes it to ChangeIndex.
        /// </summary>
        public void ShowPlayList()
        {
            PlayListPanel.SetActive(true);
            GlobalClass.ClearList(PlayList);
            for (int i = 0; i < AdvController.Items.Count; i++)
            {
                int index = i;
                GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("PlayFileBase")) as GameObject;
                obj.name = index.ToString();
                FileInfo fileInfo = new FileInfo(AdvController.Items[index].FilePath);
                obj.transform.Find("Text").GetComponent<Text>().text = (fileInfo.Extension.ToLower() == ".mp4" ? "视频：" : "图片：") + AdvController.Items[index].Title;
                obj.transform.SetParent(PlayList, false);
                obj.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    this.Adv.ChangeIndex(int.Parse(obj.name));
                });
                
            }
        }

        /// <summary>
        /// Same rebuild as ShowPlayList, but only while the panel is open, so a list update never
        /// opens it.
        /// </summary>
        public void UpdatePlayList()
        {
            if (PlayListPanel.activeSelf)
            {
                GlobalClass.ClearList(PlayList);
                for (int i = 0; i < AdvController.Items.Count; i++)
                {
                    int index = i;
                    GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("PlayFileBase")) as GameObject;
                    obj.name = index.ToString();
                    FileInfo fileInfo = new FileInfo(AdvController.Items[index].FilePath);
                    obj.transform.Find("Text").GetComponent<Text>().text = (fileInfo.Extension.ToLower() == ".mp4" ? "视频：" : "图片：") + AdvController.Items[index].Title;
                    obj.transform.SetParent(PlayList, false);
                    obj.GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        this.Adv.ChangeIndex(int.Parse(obj.name));
                    });

                }
            }
        }

        public void ClosePlayList()
        {
            PlayListPanel.SetActive(false);
        }

        /// <summary>
        /// Slides the dock to y = -100 when the toggle is off or to y = 20 when it is on, over one
        /// second. The toggle is disabled during the slide so tweens cannot stack. When the slide
        /// ends, the isOn/isOff visuals and the targetGraphic are swapped.
        /// </summary>
        public void SHDock(Toggle Tog)
        {
            if (!Tog.isOn)
            {
                Tog.interactable = false;
                Dock.GetComponent<RectTransform>().DOAnchorPosY(-100, 1f).OnComplete(delegate
                {
                    Tog.interactable = true;
                    Tog.transform.Find("isOn").gameObject.SetActive(false);
                    Tog.transform.Find("isOff").gameObject.SetActive(true);
                    Tog.targetGraphic = Tog.transform.Find("isOff").GetComponent<Graphic>();
                });
            }
            else
            {
                Tog.interactable = false;
                Dock.GetComponent<RectTransform>().DOAnchorPosY(20, 1f).OnComplete(delegate
                {
                    Tog.interactable = true;
                    Tog.transform.Find("isOn").gameObject.SetActive(true);
                    Tog.transform.Find("isOff").gameObject.SetActive(false);
                    Tog.targetGraphic = Tog.transform.Find("isOn").GetComponent<Graphic>();
                });
            }
        }

        public void ShowMessage()
        {
            // Opens setup page 3. MessageData.Click opens the same page with a message id.
            SetUpController.Show(3);
        }
        public void HelpShow()
        {
            QRHelp.Show();
        }
    }
}
