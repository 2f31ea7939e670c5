/*
 * Runs the profile screen. It fills read-only fields from UserDataHelper and opens sub-panels for
 * editing name and sex, changing the phone number, registering or viewing face data and fetching
 * card data. Each server call posts a form with an "a" action to GlobalClass.NetworkApi and splits
 * the reply on '*', with the status first: "1" means success and "-1" carries a message. Local
 * user data changes only after a success reply, and the fields are then refreshed through
 * SetUserInfromation. Changing the phone needs GetVerificationCode_Click to have stored a code ID,
 * which ModifyPhoneNumber_Sumbit checks before submitting.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UserInformationController : MonoBehaviour {

    /// <summary>个人信息窗口</summary>
    public GameObject InformationObject;

    /// <summary>信息展示面板</summary>
    public GameObject ShowInforamtinPanel;

    /// <summary>验证码ID</summary>
    private string VerificationCodeID = string.Empty;

    /// <summary>等待手机验证码时间</summary>
    private int WaitVerificationCodeTime=0;

    private void Start()
    {
        // The card button starts hidden.
        ShowInforamtinPanel.transform.Find("ICButton").gameObject.SetActive(false);
        SetUserInfromation();
        InformationObject.SetActive(true);
    }
    /// <summary>设置用户信息</summary>
    public void SetUserInfromation()
    {
        ShowInforamtinPanel.transform.Find("UsreName/UserNmaeText").GetComponent<Text>().text = UserDataHelper.User_Name;
        ShowInforamtinPanel.transform.Find("PeopleName/PeopleNameText").GetComponent<Text>().text = UserDataHelper.PeopleName;
        ShowInforamtinPanel.transform.Find("PhoneNumber/PhoneNumberText").GetComponent<Text>().text = UserDataHelper.PhoneNumber;
        ShowInforamtinPanel.transform.Find("Sex/SexText").GetComponent<Text>().text = UserDataHelper.Sex;
        // FaceOpen selects between the entered and not-entered labels.
        ShowInforamtinPanel.transform.Find("Face/FaceText").GetComponent<Text>().text = UserDataHelper.FaceOpen ? "已录入" : "未录入";
        // With face support off, both the face row and its button are hidden.
        if (!AppUpdate.FaceEnable)
        {
            ShowInforamtinPanel.transform.Find("Face").gameObject.SetActive(false);
            ShowInforamtinPanel.transform.Find("FaceButton").gameObject.SetActive(false);
        }
        ShowInforamtinPanel.transform.Find("Recommender/RecommenderText").GetComponent<Text>().text = UserDataHelper.Recommender;
        // The recommender row stays visible only for roles "6" and "5".
        if (UserDataHelper.Role != "6" && UserDataHelper.Role != "5")
        {
            ShowInforamtinPanel.transform.Find("Recommender").gameObject.SetActive(false);
        }
    }
    #region 修改基本信息
    public void ModifyInformationShow()
    {
        InformationObject.transform.Find("InformationPanel").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text = UserDataHelper.PeopleName;
        // An empty sex counts as the first choice, so the form always opens with one toggle on.
        if ((UserDataHelper.Sex == "男") || (UserDataHelper.Sex == string.Empty))
        {
            InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn = true;
        }
        else
        {
            InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn = true;
        }
    }
    public void ModifyInformationClose()
    {
        InformationObject.transform.Find("InformationPanel").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(false);
    }
    public void ModifyInformation_Sumbit()
    {
        string _Sex = string.Empty;
        // Toggle "1" maps to 男 and "0" to 女; if neither is on, sex is sent as an empty string.
        if (InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn)
        {
            _Sex = "男";
        }
        else if (InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn)
        {
            _Sex = "女";
        }
        string _People_Name = InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text;
        SumbitInformation(_People_Name, _Sex);
    }
    private void SumbitInformation(string people_name, string sex)
    {
        // A request is sent only if the name or sex differs from the stored values; otherwise the
        // user is told nothing changed.
        if ((people_name != UserDataHelper.PeopleName) || (sex != UserDataHelper.Sex))
        {
            WWWForm _Form = new WWWForm();
            _Form.AddField("a", "modify");
            // An empty name is left out of the form, and on success the stored name is then left
            // as it was.
            if (people_name != string.Empty)
            {
                _Form.AddField("nickname", people_name);
            }
            _Form.AddField("xingbie", sex);
            _Form.AddField("name", UserDataHelper.User_Name);
            WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
            UguiWaitingBox.Show("正在修改信息...", _WWW, delegate (WWW WWWResult)
            {
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    string[] result = WWWResult.text.Split('*');
                    switch (result[0])
                    {
                        case "1":
                            if (people_name != string.Empty)
                            {
                                UserDataHelper.PeopleName = people_name;
                            }
                            UserDataHelper.Sex = sex;
                            ModifyInformationClose();
                            SetUserInfromation();
                            // The menu may not exist, so its icon is updated only when Init is
                            // set.
                            if (MenuController.Init != null)
                            {
                                MenuController.Init.SetSexIcon(UserDataHelper.Sex);
                            }
                            break;
                        case "-1":
                            UguiMessageBox.Show("提示", result[1]);
                            break;
                    }

                }
                else
                {
                    // Any network error shows a generic retry message instead of the error text.
                    UguiMessageBox.Show("提示", "网络连接错误，请重试");
                }
            });
        }
        else
        {
            UguiMessageBox.Show("提示", "信息没有变动");
        }
    }
    #endregion
    #region 修改手机号码
    public void ModifyPhoneNumberShow()
    {
        InformationObject.transform.Find("InformationPanel").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(true);
    }
    /// <summary>选择国际区号</summary>
    public void SelectCoutryCode(Text CoutryCodeText)
    {
        CoutryCodeController.OpenCoutryCode(CoutryCodeText, true);
    }

    /// <summary>点击获取验证码</summary>
    public void GetVerificationCode_Click(Button Btn)
    {
        string _PhoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;
        // Takes the second space-separated token of the button label, so the label must contain a
        // space; "Name 44" gives "44".
        string _CoutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];
        // Checks run in order: country code first, then the phone number; the first empty one
        // shows its message.
        if (_CoutryCode != string.Empty)
        {
            if (_PhoneNumber != string.Empty)
            {
                // Cleared before the dialog opens, so an ID from an earlier attempt cannot be
                // submitted if this one is not completed.
                VerificationCodeID=string.Empty;
                ImageCodeView.Show(_CoutryCode, _PhoneNumber, delegate (string Result)
                {
                    VerificationCodeID=Result;
                    // The countdown starts only after the dialog reports a code ID, not when the
                    // button is pressed.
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
            UguiMessageBox.Show("提示", "请选择国际电话区号");
        }
    }
    /// <summary>获取手机验证码的计时器</summary>
    private IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // The button stays disabled for the whole countdown. The label shows 60, 59 and so on down
        // to 1, each for one second, and is then restored.
        Btn.interactable = false;
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒后可以重新获取";
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime.ToString() + LastText;
            yield return new WaitForSeconds(1f);
            WaitVerificationCodeTime--;
        }
        Label.text = "点击获取验证码";
        Btn.interactable = true;
    }
    
    public void ModifyPhoneNumberClose()
    {
        InformationObject.transform.Find("InformationPanel").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(false);
        // Both inputs are cleared on close, so the panel opens empty next time.
        InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text = string.Empty;
        InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text = string.Empty;
    }
    public void ModifyPhoneNumber_Sumbit()
    {
        string _PhoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;//电话号码
        string _VerificationStr = InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text;//填写的验证码
        string _CoutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];//国际代码  
        // Validation order is country code, phone, entered code, then code ID; only the first
        // failure is reported.
        if (_CoutryCode != string.Empty)
        {
            if (_PhoneNumber != string.Empty)
            {
                if (_VerificationStr != string.Empty)
                {
                    if (VerificationCodeID != string.Empty)
                    {
                        SumbitPhoneNumber(_CoutryCode, _PhoneNumber, _VerificationStr, VerificationCodeID);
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
                UguiMessageBox.Show("提示", "请输入手机号");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择国际电话区号");
        }
    }
    private void SumbitPhoneNumber(string coutrycode, string phone_number, string verification_cade, string verification_codeid)
    {
        WWWForm _Form = new WWWForm();
        _Form.AddField("a", "modifytel");
        // The code typed by the user is sent together with the ID from the image-code step, which
        // the server pairs with it.
        _Form.AddField("VerificationCode", verification_cade);
        _Form.AddField("VerificationId", verification_codeid);
        _Form.AddField("tel", phone_number);
        _Form.AddField("coutrycode", coutrycode);
        _Form.AddField("name", UserDataHelper.User_Name);
        WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
        UguiWaitingBox.Show("信息提交中...", _WWW, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        // The new number is stored and the panel closed only when the user
                        // confirms the success message.
                        UguiMessageBox.Show("提示", result[1], UguiMessageButtonStyle.Ok, delegate (UguiMessageButton MessageButton)
                        {
                            UserDataHelper.PhoneNumber = phone_number;
                            ModifyPhoneNumberClose();
                            SetUserInfromation();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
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

    #region 人脸
    public void FaceBtn_Click()
    {
        // FaceController hands back the captured image, which is sent as a quality-100 JPG in
        // Base64.
        FaceController.Show(delegate (Texture2D texture)
        {
            WWWForm _Form = new WWWForm();
            _Form.AddField("a", "AipFaceAdd");
            _Form.AddField("username", UserDataHelper.User_Name);
            _Form.AddField("file", Convert.ToBase64String(texture.EncodeToJPG(100)));
            WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
            UguiWaitingBox.Show("添加中...", _WWW, delegate (WWW WWWResult) {
                // The reply is split without checking the error field first; "1" and "-1" are the
                // only statuses handled.
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
                        break;
                    case "1":
                        UguiMessageBox.Show("提示", "人脸信息上传成功，可以使用人脸登录此账号了");
                        break;
                }
            });
        });
    }
    public void FaceShow_Click()
    {
        WWWForm _Form = new WWWForm();
        _Form.AddField("a", "AipFaceUinfo");
        _Form.AddField("username", UserDataHelper.User_Name);
        WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
        UguiWaitingBox.Show("获取中...", _WWW, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            // On status "1" the second part is a Base64 image.
            string[] Result = WWWResult.text.Split('*');
            Debug.Log(WWWResult.text);
            switch (Result[0])
            {
                case "-1":
                    UguiMessageBox.Show("提示", Result[1]);
                    break;
                case "1":
                    // The 1×1 texture is only a container; LoadImage resizes it to the decoded
                    // image and, with true, marks it non-readable.
                    Texture2D Tex = new Texture2D(1, 1);
                    Tex.LoadImage(Convert.FromBase64String(Result[1]), true);
                    uguiShowProduct.Show(ImageTool.CreatSprite(Tex),string.Empty);
                    break;
            }
        });
    }
    #endregion
    /// <summary>
    /// 写卡
    /// </summary>
    public void IC_Click()
    {
        WWWForm _Form = new WWWForm();
        _Form.AddField("a", "getIcNum");
        // The request carries the user name and brand; on success the second part of the reply is
        // passed unchanged to the NFC writer.
        _Form.AddField("userid", UserDataHelper.User_Name);
        _Form.AddField("brandid", UserDataHelper.Brand);
        WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
        UguiWaitingBox.Show("获取数据...", _WWW, delegate (WWW WWWResult){
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        NFC_USB.NFCController.ShowWrite(result[1]);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
                        break;
                }
            }
        });

    }
}
