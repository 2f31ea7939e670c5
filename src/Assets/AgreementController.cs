using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 用户协议: 首次启动显示, 同意后进入登录界面
/// </summary>
public class AgreementController : MonoBehaviour
{
    public Text Content;

    const string AgreeKey = "UserAgreement";

    public static void Show()
    {
        if (PlayerPrefs.GetInt(AgreeKey, 0) == 1)
        {
            SceneManager.LoadScene("Login");
            return;
        }
        GameObject go = Instantiate(Resources.Load("AgreementCanvas")) as GameObject;
        go.name = "AgreementCanvas";
    }

    void Start()
    {
        TextAsset text = Resources.Load<TextAsset>("TextAssets/Agreement");
        if (text != null)
        {
            Content.text = text.text;
        }
    }

    /// <summary>
    /// 同意
    /// </summary>
    public void Agree_Click()
    {
        PlayerPrefs.SetInt(AgreeKey, 1);
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// 不同意
    /// </summary>
    public void Disagree_Click()
    {
        UguiMessageBox.Show("提示", "您需要同意用户协议才能使用本软件，是否退出？", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                Application.Quit();
            }
        });
    }
}
