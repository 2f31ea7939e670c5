/*
 * Displays one scene entry in the scene list. Assigning Data fills every visible part from a
 * SceneData record and then shows the object. Assigning State chooses which download-related
 * button or panel is visible, and Clear resets the entry and hides it for reuse. The static
 * helpers decide whether a layout id counts as downloaded: every bundle listed under it must exist
 * and match the version stored in the database. Each bundle's version is cached in a sibling
 * ".version" file.
 */
using DG.Tweening;
using System.Data;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml;
using System;
/// <summary>
/// 场景场景的单个样式
/// </summary>
public class SceneItem : MonoBehaviour
{
    /// <summary>
    /// 样式状态
    /// </summary>
    public enum ItemState
    {
        /// <summary>
        /// 刷新
        /// </summary>
        Update,
        /// <summary>
        /// 已经下载
        /// </summary>
        DownLoaded,
        /// <summary>
        /// 正在下载
        /// </summary>
        DownLoading,
        /// <summary>
        /// 等待中
        /// </summary>
        Waiting,
        /// <summary>
        /// 未下载
        /// </summary>
        NoDownLoad
    };

    // UI视图元素
    public ScenePage SPage;
    public RawImage UIImage;
    public GameObject DownLoadPanel;
    public Image UIDownLoadFileArea;
    public GameObject DownLoadBtn;
    public GameObject WatingBtn;
    public GameObject UpdateBtn;
    public GameObject DeleteBtn;
    public Toggle Collection;
    public GameObject Area;
    public GameObject VIP;
    public GameObject ClickCountObject;
    public GameObject VRLabel;
    public Text UISceneText;
    public Text UISceneNumberText;

    public GameObject ShowBigImage;


    // 相关数据
    private SceneData _data;
    private bool _isVR;
    private int _clickCount;
    /// <summary>
    /// Written only through DownLoadProgress, which also drives the fill image; Image.fillAmount
    /// works on a 0 to 1 scale.
    /// </summary>
    private float _downloadProgress = 1f;
    private ItemState _state;
    private string _sceneText;
    private string _sceneNumber;



    public SceneData Data
    {
        get { return _data; }
        set
        {
            _data = value;
            // Scene_Image is a path relative to the app folder, joined with "/".
            UIImage.texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetApp_FilePath() + "/" + _data.Scene_Image, true);
            Area.SetActive(true);
            //计算面积
            Area.transform.Find("Text").GetComponent<Text>().text = _data.Area + "m²";
            //计算出该场景属于哪种样式;
            gameObject.name = _data.Scene_ID;
            UISceneNumberText.text = "编号：" + _data.Scene_Number;
            // Type 0 entries show the big-image button and a style label looked up from the scene
            // number. All other types hide that button and show Scene_Text as is.
            if (_data.Type == 0)
            {
                ShowBigImage.SetActive(true);
                UISceneText.text = "风格：" + DataHelper.GetSceneStyle(_data.Scene_Number);
            }
            else
            {
                ShowBigImage.SetActive(false);
                UISceneText.text = _data.Scene_Text;
            }
            //判断是否是VR
            IsVR = _data.Istour == "0" ? false : true;
            if (GlobalClass.SceneClicks.Contains(_data.Scene_ID))
            {
                // The stored value is parsed through its string form, so a non-integer value
                // throws FormatException.
                ClickCount = int.Parse(GlobalClass.SceneClicks[_data.Scene_ID].ToString());
                ClickCountObject.SetActive(true);
            }
            else
            {
                ClickCountObject.SetActive(false);
            }
            //判断是否是VIP用户
            if (UserDataHelper.Role == "5")
            {
                VIP.SetActive(_data.VIP == "1" ? true : false);
            }
            else
            {
                VIP.SetActive(false);
            }
            // The object is activated last, after all fields are filled.
            gameObject.SetActive(true);
        }
    }
    public bool IsVR
    {
        get
        {
            return _isVR;
        }
        set
        {
            _isVR = value;
            VRLabel.SetActive(value);
        }
    }

    public float DownLoadProgress
    {
        set
        {
            _downloadProgress = value;
            UIDownLoadFileArea.fillAmount = value;
        }
    }

    public int ClickCount
    {
        set
        {
            _clickCount = value;
            ClickCountObject.transform.Find("Text").GetComponent<Text>().text = _clickCount.ToString();
        }
    }

    /// <summary>
    /// 状态
    /// </summary>
    public ItemState State
    {
        get { return _state; }
        set
        {
            _state = value;
            // Each assignment reapplies visibility, even when the value has not changed.
            ChangeState();
        }
    }
    /// <summary>
    /// 介绍文字
    /// </summary>
    public string SceneText
    {
        get { return _sceneText; }
        set
        {
            _sceneText = value;
            UISceneText.text = value;
        }
    }
    /// <summary>
    /// 场景编号
    /// </summary>
    public string SceneNumber
    {
        get { return _sceneNumber; }
        set
        {
            _sceneNumber = value;
            UISceneNumberText.text = value;
        }
    }
    /// <summary>
    /// 改变样式的状态
    /// </summary>
    void ChangeState()
    {

        // Each state shows exactly one of the four buttons or the progress panel. Waiting shows
        // WatingBtn, DownLoaded shows DeleteBtn, Update shows UpdateBtn, DownLoading shows only
        // the progress panel, and NoDownLoad shows DownLoadBtn. Any other value leaves the current
        // layout unchanged.
        switch (_state)
        {
            case ItemState.Waiting:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(true);
                break;
            case ItemState.DownLoaded:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(true);
                WatingBtn.SetActive(false);
                break;
            case ItemState.Update:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(true);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
            case ItemState.DownLoading:
                DownLoadPanel.SetActive(true);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
            case ItemState.NoDownLoad:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(true);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
            default:
                break;
        }
    }
    //清除数据disable
    public void Clear()
    {
        gameObject.name = "SceneBase";
        UISceneNumberText.text = string.Empty;
        UISceneText.text = string.Empty;
        // Goes through the State setter so the buttons return to the download layout.
        State = ItemState.NoDownLoad;
        UIImage.texture = null;
        Area.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        // Replaces the record with whatever GetEmpty returns on the current record, rather than
        // setting it to null.
        _data = _data.GetEmpty();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 判断分布式版本和内部文件中的版本是否一致
    /// </summary>
    /// <param name="version"></param>
    /// <param name="FilePath"></param>
    /// <returns></returns>
    public static bool EqualsVersion(string version, string FilePath)
    {
        // Any exception while reading either file is swallowed and vs keeps this initial value.
        // The result then depends only on whether version is itself empty.
        string vs = string.Empty;
        try
        {
            // The cache sits beside the bundle, so "x.unity3d" has its cache at
            // "x.unity3d.version".
            string filepath = FilePath + ".version";
            if (File.Exists(filepath))
            {
                vs = System.IO.File.ReadAllText(filepath);
            }
            else
            {
                // When no cache exists, the whole bundle is deserialized to read its Version, and
                // the cache is written for later checks. Once the cache exists it is read instead
                // of the bundle, so it must be rewritten or removed whenever the bundle is
                // replaced.
                MySceneFile file = PressData.DescSerialization<MySceneFile>(File.ReadAllBytes(FilePath));
                vs = file.Version;
                File.WriteAllText(filepath, file.Version);
            }
        }
        catch
        {

        }
        // An exact, case-sensitive comparison of the two version strings.
        if (version == vs)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 判断是否这一块还没下载
    /// </summary>
    /// <param name="Id">场景的ID</param>
    /// <returns>false:没下载;true:已经下载</returns>
    public static bool GetFileDownComplete(string Id)
    {
        // Starts as true, so a layout node with no children counts as complete.
        bool complete = true;

        // An id missing from HXLayout counts as not downloaded.
        if (GlobalClass.HXLayout.ContainsKey(Id))
        {
            XmlNodeList ItemList = GlobalClass.HXLayout[Id].ChildNodes;
            foreach (XmlNode item in ItemList)
            {
                // Each child's scene attribute names one bundle. For example, a scene value of
                // "abc" is checked at "<scene path>/abc.unity3d".
                string filePath = GlobalClass.GetScene_Path() + "/" + item.Attributes["scene"].Value + ".unity3d";
                if (!File.Exists(filePath))
                {
                    complete = false;
                    break;
                }
                // A scene with no database row skips the version check, so the file existing is
                // enough.
                DataTable sceneInfo = DataHelper.SelectSceneBySceneNumber(item.Attributes["scene"].Value);
                if (sceneInfo.Rows.Count > 0)
                {
                    string version = sceneInfo.Rows[0]["scene_version"].ToString();
                    if (!EqualsVersion(version, filePath))
                    {
                        complete = false;
                        break;
                    }
                }
            }
        }
        else
        {
            complete = false;
        }

        return complete;
    }

    /// <summary>
    /// 判断是否这一块还没下载
    /// </summary>
    /// <param name="Id">场景的ID</param>
    /// <param name="ScenePath">场景的文件的地址</param>
    /// <returns>false:没下载;true:已经下载</returns>
    public static bool GetFileThreadDownComplete(string Id, string ScenePath)
    {
        // Applies the same rules as GetFileDownComplete, except that bundles are looked up under
        // ScenePath instead of GlobalClass.GetScene_Path().
        bool complete = true;

        if (GlobalClass.HXLayout.ContainsKey(Id))
        {
            XmlNodeList ItemList = GlobalClass.HXLayout[Id].ChildNodes;
            foreach (XmlNode item in ItemList)
            {
                string filePath = ScenePath + "/" + item.Attributes["scene"].Value + ".unity3d";
                if (!File.Exists(filePath))
                {
                    complete = false;
                    break;
                }
                DataTable sceneInfo = DataHelper.SelectSceneBySceneNumber(item.Attributes["scene"].Value);
                if (sceneInfo.Rows.Count > 0)
                {
                    string version = sceneInfo.Rows[0]["scene_version"].ToString();
                    if (!EqualsVersion(version, filePath))
                    {
                        complete = false;
                        break;
                    }
                }
            }
        }
        else
        {
            complete = false;
        }

        return complete;
    }
}
