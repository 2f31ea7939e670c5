/*
 * Builds the settings canvas, whose tabs each reload their own content every time they are
 * selected: app shortcuts from an XML file, the user's media list, downloads, messages, about
 * text, help entries and activation info. For user media, OpenFile picks a path and sets a
 * preview. Images preview directly, while .mp4 files go through MediaPlayer events (MetaDataReady,
 * then FirstFrameReady, then MediaReady) to capture a frame and the duration. AddFile then copies
 * the file, writes the thumbnail and appends an XML entry keyed by a running counter. FilePath and
 * FileImage's sprite are shared between these steps, so AddFile relies on an earlier successful
 * OpenFile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;
using System.Xml;
using System.IO;
using RenderHeads.Media.AVProVideo;
using DG.Tweening;
using ZXing;
using System;

namespace WELLELOR
{
    public class SetUpController : MonoBehaviour
    {
        public TabsController Tabs;
        public Text VersionText;
        [Header("app")]
        public RectTransform AppList;
        [Header("本地文件")]
        public Image FileImage;
        /// <summary>
        /// Set only by OpenFile, after the path is confirmed to exist, and read by AddFile, so it
        /// keeps the last picked file until another one is picked.
        /// </summary>
        private string FilePath;
        public InputField TitleField;
        public InputField TimeField;
        public Button AddBtn;
        public RectTransform UserFileList;
        public ScrollRect SR;
        [Header("重置激活")]
        public GameObject Information;
        public Text DevNameText;
        public GameObject QRWindows;
        [Header("关于介绍")]
        public Text AboutText;
        [Header("帮助")]
        public RectTransform HelpList;

        /// <summary>
        /// When not empty, tab 3 opens this message's content right after loading the list; only
        /// the three-argument Show sets it.
        /// </summary>
        string MessageId = string.Empty;
        /// <summary>
        /// Holds the first instance registered in Awake; any later instance destroys its own
        /// GameObject.
        /// </summary>
        public static SetUpController Init;

        public static void Show()
        {
            GameObject go = Instantiate(Resources.Load("SetupCanvas")) as GameObject;
        }

        /// <summary>
        /// Setting Tabs.Index right after Instantiate picks the tab the canvas opens on.
        /// </summary>
        public static void Show(int index)
        {
            GameObject go = Instantiate(Resources.Load("SetupCanvas")) as GameObject;
            go.GetComponent<SetUpController>().Tabs.Index = index;
        }

        public static void Show(int index, string messageId)
        {
            GameObject go = Instantiate(Resources.Load("SetupCanvas")) as GameObject;
            go.GetComponent<SetUpController>().Tabs.Index = index;
            go.GetComponent<SetUpController>().MessageId = messageId;
        }

        /// <summary>
        /// Registering the listener here lets a video chosen in OpenFile reach OnMediaPlayerEvent.
        /// </summary>
        void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
            else
            {
                Destroy(gameObject);
            }
            VersionText.text = "版本号:" + Application.version;
            GetComponent<MediaPlayer>().Events.AddListener(OnMediaPlayerEvent);
        }

        /// <summary>
        /// Dispatches on indices 0 to 6, and any other index does nothing; for example, selecting
        /// tab 1 clears and rebuilds the user file list each time.
        /// </summary>
        public void Tab_ValueChange(TabsController tab)
        {
            switch (tab.Index)
            {
                case 0:
                    ReadAppSetup();
                    break;
                case 1:
                    LoadUserFileList();
                    break;
                case 2:
                    tab.Tabs[2].GetComponent<DownloadUI>().Show();
                    Debug.Log("2open");
                    break;
                case 3:
                    tab.Tabs[3].GetComponent<SetupMessageUI>().LoadMessage();
                    if (MessageId != string.Empty)
                    {
                        tab.Tabs[3].GetComponent<SetupMessageUI>().ShowMessageContent(MessageId);
                    }
                    break;
                case 4:
                    // If about_us.txt is missing, AboutText keeps whatever it showed before.
                    string fp = GlobalClass.GetKiosk_FilePath() + "/about_us.txt";
                    if (File.Exists(fp))
                    {
                        AboutText.text = File.ReadAllText(fp);
                    }
                    break;
                case 5:
                    LoadHelp();
                    break;
                case 6:
                    Information.SetActive(true);
                    DevNameText.text = "智慧屏名称：" + ActivationController.DevName;
                    QRWindows.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Each child of the note root is matched to the AppList child whose name equals its id
        /// attribute, and only those items are updated; all four attributes must be present.
        /// </summary>
        public void ReadAppSetup()
        {
            if (File.Exists(GlobalClass.AppXmlPath))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(GlobalClass.AppXmlPath);
                XmlNodeList xl = xmldoc.SelectSingleNode("note").ChildNodes;
                foreach (XmlNode x in xl)
                {
                    string id = x.Attributes["id"].Value;
                    string apppath = x.Attributes["apppath"].Value;
                    string appname = x.Attributes["appname"].Value;
                    string icopath = x.Attributes["icopath"].Value;
                    AppItem app = AppList.Find(id).GetComponent<AppItem>();
                    if (app != null)
                    {
                        app.SetInformation(icopath, apppath, appname);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each AppItem's XML fragment in a note root, skips items that return an empty
        /// string, and overwrites the whole file, so three items with one empty fragment save two
        /// nodes.
        /// </summary>
        public void SaveAppList()
        {
            string s = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>";
            string xmlitem = string.Empty;
            for (int i = 0; i < AppList.childCount; i++)
            {
                AppItem bi = AppList.GetChild(i).GetComponent<AppItem>();
                string content = bi.GetXMLString();
                if (content != string.Empty)
                {
                    xmlitem += content;
                }
            }
            s += xmlitem + "</note>";
            File.WriteAllText(GlobalClass.AppXmlPath, s);
            UguiNoticeBox.Show("保存成功");
        }

        public void OpenFile()
        {
            // A path that doesn't exist is ignored and the previous FilePath stays. The title
            // defaults to the bare file name, e.g. "C:/a/clip.mp4" gives "clip".
            FileDialog.Show("请输入图片或视频文件路径", (string path) =>
            {
                if (!File.Exists(path)) return;
                FilePath = path;
                TitleField.text = Path.GetFileNameWithoutExtension(path);
                // Only .mp4 in any letter case goes through the player; anything else is treated
                // as an image, and its play time stays editable.
                if (Path.GetExtension(path).ToLower() == ".mp4")
                {
                    GetComponent<MediaPlayer>().OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, path, false);
                }
                else
                {
                    TimeField.readOnly = false;
                    FileImage.sprite = ImageTool.LoadSpritSelfZoomByPath(path, 100, 100);
                }
            });
        }

        /// <summary>
        /// Playing and then pausing at MetaDataReady makes the player decode a frame, which raises
        /// FirstFrameReady and leads to MediaReady.
        /// </summary>
        public void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
        {
            switch (et)
            {
                case MediaPlayerEvent.EventType.MetaDataReady:
                    mp.Play();
                    mp.Pause();
                    break;
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    MediaReady(mp);
                    break;
            }
        }

        /// <summary>
        /// AddBtn stays disabled while the frame is extracted, so an add can't use a half-set
        /// preview.
        /// </summary>
        void MediaReady(MediaPlayer mp)
        {
            AddBtn.interactable = false;
            // Milliseconds become seconds, e.g. 12400 becomes 12.4, and the field later shows
            // "12".
            float duration = mp.Info.GetDurationMs() / 1000f;
            Debug.Log(duration);
            Texture2D imgtexture = new Texture2D(mp.Info.GetVideoWidth(), mp.Info.GetVideoHeight(), TextureFormat.RGBA32, false);
            // Takes the frame at 1 second for clips longer than 1 second; shorter clips use time
            // 0, so they still yield a frame.
            if (duration > 1)
            {
                imgtexture = mp.ExtractFrame(imgtexture, 1);
            }
            else
            {
                imgtexture = mp.ExtractFrame(imgtexture, 0);
            }
            TimeField.text = duration.ToString("0");
            // A video's play time comes from its real duration, so the field is locked, unlike for
            // images.
            TimeField.readOnly = true;
            FileImage.sprite = ImageTool.LoadSpritSelfZoomByPath(imgtexture, 100, 100);
            AddBtn.interactable = true;
        }

        /// <summary>
        /// Creates an empty store with index 0 if none exists. Duplicates are detected by file name
        /// with extension only, so a same-named file from another folder is rejected.
        /// </summary>
        public void AddFile()
        {
            string path = GlobalClass.UserFileXmlPath;
            if (!File.Exists(path))
            {
                string s = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
                File.WriteAllText(path, s);
            }
            FileInfo fi = new FileInfo(FilePath);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(path);
            XmlNode xn = xmldoc.SelectSingleNode("note");
            XmlNodeList xl = xn.ChildNodes;
            foreach (XmlNode x in xl)
            {
                string clientid = x.Attributes["filename"].Value;
                if (clientid == fi.Name)
                {
                    UguiMessageBox.Show("提示", "文件已存在");
                    return;
                }
            }
            // The root's index attribute is a counter for ids and thumbnail names: with index 3,
            // the node gets id "3" and thumbnail "3.png", and the root is saved as 4. DeleteFile
            // never lowers it, so ids aren't reused.
            int index = int.Parse(xn.Attributes["index"].Value);
            string imagePath = index.ToString() + ".png";
            // The thumbnail is encoded from whatever preview OpenFile or MediaReady put into
            // FileImage.
            File.WriteAllBytes(GlobalClass.GetUser_FilePath() + "/" + imagePath, FileImage.sprite.texture.EncodeToPNG());
            File.Copy(FilePath, GlobalClass.GetUser_FilePath() + "/" + fi.Name, true);
            XmlElement x1 = xmldoc.CreateElement("xml");
            x1.SetAttribute("id", index.ToString());
            x1.SetAttribute("title", TitleField.text);
            x1.SetAttribute("minimage", imagePath);
            x1.SetAttribute("filename", fi.Name);
            x1.SetAttribute("playtime", TimeField.text);
            // "1" marks mp4 and "0" anything else, the same split OpenFile uses.
            x1.SetAttribute("type", (fi.Extension.ToLower() == ".mp4") ? "1" : "0");
            xn.AppendChild(x1);
            AddList(index.ToString(), TitleField.text, imagePath, fi.Name, TimeField.text);
            index++;
            xn.Attributes["index"].Value = index.ToString();
            xmldoc.Save(path);
            // Only the preview and title are cleared; FilePath and TimeField keep their values.
            FileImage.sprite = null;
            TitleField.text = string.Empty;
            AdvController.Init.UpdateItems();
        }

        /// <summary>
        /// The id becomes the GameObject's name, which DeleteFile uses to find the thumbnail and
        /// the XML node.
        /// </summary>
        void AddList(string id, string title, string imagepath, string filename, string time)
        {
            GameObject go = Instantiate(Resources.Load("FileBase")) as GameObject;
            go.name = id;
            go.transform.Find("Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(GlobalClass.GetUser_FilePath() + "/" + imagepath, true);
            go.transform.Find("Text").GetComponent<Text>().text = title + "\n" + filename;
            go.transform.Find("TimeText").GetComponent<Text>().text = time + "秒";
            go.transform.Find("DeleteBtn").GetComponent<Button>().onClick.AddListener(delegate { DeleteFile(go); });
            go.transform.SetParent(UserFileList, false);
            // Scrolls the list back to the top after each add.
            SR.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// Rebuilds the list from scratch, creating an empty store if needed; title is optional,
        /// but id, minimage, filename and playtime must exist.
        /// </summary>
        void LoadUserFileList()
        {
            GlobalClass.ClearList(UserFileList);
            string path = GlobalClass.UserFileXmlPath;
            if (!File.Exists(path))
            {
                string s = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
                File.WriteAllText(path, s);
            }
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(path);
            XmlNode xn = xmldoc.SelectSingleNode("note");
            XmlNodeList xl = xn.ChildNodes;
            foreach (XmlNode x in xl)
            {
                string id = x.Attributes["id"].Value;
                string title = x.Attributes["title"] != null ? x.Attributes["title"].Value : string.Empty;
                string minimage = x.Attributes["minimage"].Value;
                string filename = x.Attributes["filename"].Value;
                string playtime = x.Attributes["playtime"].Value;
                AddList(id, title, minimage, filename, playtime);
            }
        }

        /// <summary>
        /// The thumbnail name "&lt;id&gt;.png" matches what AddFile wrote, and the XML node is
        /// found by an XPath match on the id attribute.
        /// </summary>
        void DeleteFile(GameObject Item)
        {
            string path = GlobalClass.UserFileXmlPath;
            File.Delete(GlobalClass.GetUser_FilePath() + "/" + Item.name + ".png");
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(path);
            XmlNode xn = xmldoc.SelectSingleNode("note");
            XmlNode node = xn.SelectSingleNode("xml[@id='" + Item.name + "']");
            File.Delete(GlobalClass.GetUser_FilePath() + "/" + node.Attributes["filename"].Value);
            xn.RemoveChild(node);
            xmldoc.Save(path);
            Destroy(Item);
            AdvController.Init.UpdateItems();
        }

        /// <summary>
        /// Every entry's toggle joins HelpList's ToggleGroup, so at most one help entry is open at
        /// a time.
        /// </summary>
        public void LoadHelp()
        {
            GlobalClass.ClearList(HelpList);
            string fullpath = GlobalClass.GetApp_XmlFilePath() + "/HelpList.xml";
            if (File.Exists(fullpath))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(fullpath);
                XmlNodeList xl = xmldoc.SelectSingleNode("note").ChildNodes;
                foreach (XmlNode x in xl)
                {
                    string title = x.Attributes["title"].Value;
                    string content = x.Attributes["content"].Value;

                    GameObject go = Instantiate(Resources.Load("HelpBase")) as GameObject;
                    go.transform.Find("Title/Label").GetComponent<Text>().text = title;
                    go.transform.Find("Content").GetComponent<Text>().text = content;
                    go.transform.Find("Title").GetComponent<Toggle>().group = HelpList.GetComponent<ToggleGroup>();
                    go.transform.Find("Title").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn)
                    {
                        go.transform.Find("Title/Background").gameObject.SetActive(!isOn);
                        go.transform.Find("Title/Checkmark").gameObject.SetActive(isOn);
                        go.transform.Find("Content").gameObject.SetActive(isOn);
                        go.GetComponent<DynamicHeight>().Padding = isOn ? 20 : 0;
                        if (isOn)
                        {
                            // Opening tweens the content's Y scale up to 1 over 0.5 seconds, while
                            // closing snaps it to 0 at once.
                            go.transform.Find("Content").GetComponent<RectTransform>().DOScaleY(1, 0.5f);
                        }
                        else
                        {
                            go.transform.Find("Content").GetComponent<RectTransform>().localScale = new Vector3(1, 0, 1);
                        }
                        StartCoroutine(ISHHelp(go,isOn));
                    });
                    go.transform.SetParent(HelpList, false);
                }
            }
        }

        /// <summary>
        /// Waits one frame so the active-state and padding changes take effect before HelpList's
        /// layout is rebuilt.
        /// </summary>
        IEnumerator ISHHelp(GameObject go, bool isOn)
        {
            yield return null;
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(HelpList);
        }

        /// <summary>
        /// Main reloads its app list first so saved changes show, and then the canvas is destroyed
        /// and unused assets are freed.
        /// </summary>
        public void Close()
        {
            Main.Init.LoadAppList();
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Deletes the temp folder recursively; any exception is swallowed, and then no
        /// confirmation appears.
        /// </summary>
        public void ClearCache()
        {
            try
            {
                Directory.Delete(GlobalClass.GetApp_TempPath(),true);
                UguiMessageBox.Show("提示","清理完毕");
            }
            catch { }
        }

        /// <summary>
        /// Swaps the info panel for the QR window before binding validation starts.
        /// </summary>
        public void ShowResetBinding(ActivationController ac)
        {
            Information.SetActive(false);
            QRWindows.SetActive(true);
            ac.ValidationBindingHardware();
        }
    }
}
