/*
 * Resolves the service addresses at startup while showing an animated loading text. Awake first
 * reads the cached Server file, decoded with a key taken from the MD5 of the app brand; if the
 * file is missing or decoding fails, it decodes the bundled list of candidate URLs with Key and
 * starts Net. Net posts an encoded app name and timestamp to each candidate in turn, and on a "1"
 * reply decodes and stores the three addresses, caches the still-encoded reply and shows the
 * agreement dialog. Update appends zero to three dots to MessageText, changing every half second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class Server : MonoBehaviour
{
    /// <summary>
    /// UI界面(请求服务器期间的loading界面)
    /// </summary>
    public GameObject UI;

    /// <summary>
    /// UI界面文本(loading动画所用)
    /// </summary>
    public Text MessageText;
    private string Message = "获取服务器地址";
    /// <summary>
    /// Seconds elapsed within the current 2 s dot cycle.
    /// </summary>
    private float shotIndex = 0;

    /// <summary>
    /// 请求服务器服务地址路径所需的Key
    /// </summary>
    public string Key;

    /// <summary>
    /// 请求服务器服务地址路径所需的提交参数
    /// </summary>
    public string PostKey;

    /// <summary>
    /// 服务地址集合(取其中一个地址，请求服务器服务地址)
    /// </summary>
    private string[] URLS;

    /// <summary>
    /// 本地存放服务器传来的地址的路径
    /// </summary>
    private string FilePath;

    //触摸点UI验证开关
    public bool EnableTouch;
    private void Awake()
    {
        GlobalClass.IsTouch = false;
        FilePath = GlobalClass.persistentDataPath + "/Server";
        if (!System.IO.File.Exists(FilePath))
        {
            UI.SetActive(true);
            URLS = DESTool.DESUNCodePHP(Resources.Load<TextAsset>("TextAssets/Url").text, Key).Split('*');
            GetURL();
        }
        else
        {
            // Any failure while decoding or splitting the cache, including fewer than three
            // fields, falls back to the network lookup.
            try
            {
                // The key is the first 8 characters of the brand's MD5 in upper case, the same key
                // Net uses on the server reply, so the cached reply decodes here.
                string[] TempList = DESTool.DESUNCodePHP(System.IO.File.ReadAllText(FilePath), GlobalClass.MD5Encrypt(UserDataHelper.AppBrand).Substring(0, 8).ToUpper()).Split('*');
                GlobalClass.NetworkUrl = TempList[0];
                GlobalClass.AppUpdateUrl = TempList[1];
                GlobalClass.DownURLReplace = TempList[2];
                AgreementController.Show();

            }
            catch
            {
                UI.SetActive(true);
                URLS = DESTool.DESUNCodePHP(Resources.Load<TextAsset>("TextAssets/Url").text, Key).Split('*');
                GetURL();
            }
        }
    }
    /// <summary>
    /// 获取服务地址
    /// </summary>
    private void GetURL()
    {
        // Starts with the first candidate URL; Net advances the index itself.
        StartCoroutine(Net(0));
    }

    /// <summary>
    /// 获取少数精数据
    /// </summary>
    private IEnumerator Net(int i)
    {
        Debug.Log(i);
        WWWForm form = new WWWForm();
        // AppName carries the brand, a fixed tag and the current timestamp, encoded with PostKey.
        form.AddField("AppName", DESTool.DESCodePHP(UserDataHelper.AppBrand + "*ADXD*" + GetTimeStamp(), PostKey));
        WWW NetWorkObject = new WWW(URLS[i] + "/appDomain/index.php?m=index&a=index", form);
        yield return NetWorkObject;
        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            string[] MessageList = NetWorkObject.text.Split('*');
            switch (MessageList[0])
            {
                case "1":
                    string[] TempList = DESTool.DESUNCodePHP(MessageList[1], GlobalClass.MD5Encrypt(UserDataHelper.AppBrand).Substring(0, 8).ToUpper()).Split('*');
                        GlobalClass.NetworkUrl = TempList[0];
                        GlobalClass.AppUpdateUrl = TempList[1];
                        GlobalClass.DownURLReplace = TempList[2];
                        System.IO.File.WriteAllText(FilePath, MessageList[1]);
                        AgreementController.Show();
                    yield break;
                case "-1":
                    // A "-1" from any but the last URL moves on to the next one; only the last
                    // URL's message is shown.
                    if (i == URLS.Length - 1)
                    {
                        UguiMessageBox.Show("提示", MessageList[1]);
                        yield break;
                    }
                    break;
                default:
                    if (i == URLS.Length - 1)
                    {
                        UguiMessageBox.Show("提示", "服务器地址获取失败,软件将退出", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton ubtn)
                        {
                            Application.Quit();
                        });
                        yield break;
                    }
                    break;
            }
        }
        else
        {
            // Request errors and unknown codes also advance; on the last URL the app quits after
            // the user presses Ok.
            if (i == URLS.Length - 1)
            {
                UguiMessageBox.Show("提示", "服务器地址获取失败,软件将退出", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton ubtn)
                {
                    Application.Quit();
                });
                yield break;
            }
        }
        // Each retry starts a new coroutine for the next index while this one ends.
        i++;
        StartCoroutine(Net(i));
    }

    /// <summary>
    /// 时间戳
    /// </summary>
    /// <returns></returns>
    public string GetTimeStamp()
    {
        // Whole seconds from 1970-01-01 to the local current time, rounded by Convert.ToInt64.
        return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }
    void Update()
    {
        // Example: at 1.2 s the text shows two dots; on reaching 2 s the cycle resets and that
        // frame leaves the text unchanged.
        shotIndex += Time.deltaTime;
        if (shotIndex > 0f && shotIndex < 0.5f)
        {
            MessageText.text = Message;
        }
        else if (shotIndex >= 0.5f && shotIndex < 1f)
        {
            MessageText.text = Message + ".";
        }
        else if (shotIndex >= 1f && shotIndex < 1.5f)
        {
            MessageText.text = Message + "..";
        }
        else if (shotIndex >= 1.5f && shotIndex < 2f)
        {
            MessageText.text = Message + "...";
        }
        else if (shotIndex >= 2f)
        {
            shotIndex = 0;
        }
    }
}
