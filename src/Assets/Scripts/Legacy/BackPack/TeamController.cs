/*
 * Drives a team panel and a promotion poster. Awake finds the UI by fixed child paths, puts the
 * user name and a QR texture on the poster, and posts a request. The reply is split on '*': status
 * "1" carries an XML payload for SetTeamInformation, "-1" carries a message to show, and other
 * statuses are ignored. SetTeamInformation fills the totals, rebuilds the QR and keeps the member
 * nodes in Nodes; SetUsers reads Nodes, so it only has data after that reply. SaveBill and Share
 * both render the poster through Bill.Show and then save or share it as a JPG.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Xml;

public class TeamController : MonoBehaviour {
    // 获取团队信息窗口
    private GameObject TeamInformation;
    // 推广海报窗口
    private GameObject BillObject;
    // 用户名
    private Text UserNameText;
    // 用户总量
    private Text UserSumText;
    // 订单数量
    private Text OrderSumText;
    // 总收入
    private Text OrderTotalText;
    // 滚动视图
    private ScrollViewGrid SR;

    // 玩家条目窗口
    private RectTransform List;
    // 条目基础
    private GameObject ItemBase;
    // 海报用户名
    private Text BillUserNameText;
    // 推广海报二维码
    private RawImage BillQRImage;
    //分享
    private GameObject ShareBtn;

    //二维码内容
    private string QRString;
    // XMl队列
    private XmlNodeList Nodes;
    void Awake()
    {
        TeamInformation = transform.Find("TeamInformation").gameObject;
        BillObject = transform.Find("Bill").gameObject;
        UserNameText = TeamInformation.transform.Find("Title/UserText").GetComponent<Text>();
        UserSumText = TeamInformation.transform.Find("List/UserSum/SumText").GetComponent<Text>();
        OrderSumText = TeamInformation.transform.Find("List/OrderSum/SumText").GetComponent<Text>();
        OrderTotalText = TeamInformation.transform.Find("List/MoneySum/SumText").GetComponent<Text>();
        List = TeamInformation.transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        ItemBase = TeamInformation.transform.Find("Scroll View/TeamBase").gameObject;
        BillUserNameText = BillObject.transform.Find("Text").GetComponent<Text>();
        BillQRImage = BillObject.transform.Find("RawImage").GetComponent<RawImage>();
        BillUserNameText.text = UserDataHelper.User_Name;
        // The poster starts with a QR built from a fixed string, which SetTeamInformation replaces
        // with the one from the reply.
        BillQRImage.texture = QRTool.CreatQRTextureForString("garnoria", false);
        SR = TeamInformation.transform.Find("Scroll View").GetComponent<ScrollViewGrid>();
        ShareBtn = BillObject.transform.Find("Share").gameObject;
        WWWForm _Form = new WWWForm();
        // The "a" field selects the server operation; the username field tells the server whose
        // team to return.
        _Form.AddField("a", "myhehuoren");
        _Form.AddField("username", UserDataHelper.User_Name);
        WWW _WWW = new WWW(GlobalClass.NetworkApi, _Form);
        UguiWaitingBox.Show("加载中...", _WWW, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            Debug.Log(WWWResult.text);
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The first part is the status and the second the payload or message; a reply
                // without '*' has only one part.
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        SetTeamInformation(result[1]);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", WWWResult.error);
            }
        });
    }
    /// <summary>设置我的团队信息</summary>
    private void SetTeamInformation(string XMLString)
    {
        UserNameText.text = "账号:" + UserDataHelper.User_Name;
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(XMLString);
        // Expects a root note element holding one mem element, whose attributes carry the totals
        // and QR text, and any number of xml elements for members; a missing node or attribute
        // throws here.
        XmlNode xn = xd.SelectSingleNode("note");
        XmlNode bn = xn.SelectSingleNode("mem");
        QRString = bn.Attributes["qrcode"].Value;
        UserSumText.text = bn.Attributes["member_count"].Value;
        OrderSumText.text = bn.Attributes["order_count"].Value;
        OrderTotalText.text = bn.Attributes["order_paid"].Value;
        BillQRImage.texture = QRTool.CreatQRTextureForString(QRString, false);
        Nodes = xn.SelectNodes("xml");
        // Selecting the tab named "1" happens only after Nodes is set, so any handler on that
        // toggle already sees the data.
        TeamInformation.transform.Find("GridTitle/1").GetComponent<Toggle>().isOn = true;
    }
    public void SetUsers(Toggle Tog)
    {
        // Scrolling is off while items are cleared and added. It is switched back on once the list
        // holds seven children, or after the loop, so it always ends enabled.
        SR.enabled = false;
        GlobalClass.ClearList(List);
        Debug.Log(Nodes.Count);
        foreach (XmlNode Node in Nodes)
        {
            if (Node.Attributes["lv"].Value == Tog.name)
            {
                string _UserName = Node.Attributes["title"].Value;
                string _OrderSum = Node.Attributes["order_count"].Value;
                string _OrderMoney = Node.Attributes["order_paid"].Value;
                // Copies the template row; SetParent with false keeps its local layout, and
                // SetActive shows the copy.
                GameObject item = Instantiate(ItemBase);
                item.transform.SetParent(List, false);
                item.transform.Find("MainPanel/UserText").GetComponent<Text>().text = _UserName;
                item.transform.Find("MainPanel/OrderText").GetComponent<Text>().text = _OrderSum;
                item.transform.Find("MainPanel/MoneyText").GetComponent<Text>().text = _OrderMoney;
                item.SetActive(true);
                if (List.childCount == 7)
                {
                    SR.enabled = true;
                }
            }
        }
        if (!SR.enabled)
        {
            SR.enabled = true;
        }
    }
    public void ShowBill()
    {
        BillObject.SetActive(true);
        TeamInformation.SetActive(false);
    }
    public void HideBill()
    {
        BillObject.SetActive(false);
        TeamInformation.SetActive(true);
    }
    /// <summary>保存海报</summary>
    public void SaveBill()
    {
        // The callback gets the rendered poster texture, which save writes as a quality-100 JPG
        // named after the user.
        Bill.Show("garnoria", QRString, delegate (Texture2D Tex)
         {
             save(Tex);
         });

    }
    void save(Texture2D texture)
    {

        byte[] bytes = texture.EncodeToJPG(100);
        // The file is named after the user, so each save for the same user uses the same name.
        if (ImageViewer.SaveImage(bytes, UserDataHelper.User_Name + "Bill.jpg"))
        {
            UguiNoticeBox.Show("保存成功");
        }
        else
        {
            UguiMessageBox.Show("提示", "保存失败");
        }
    }
    /// <summary>分享</summary>
    public void Share()
    {
        Bill.Show("garnoria", QRString, delegate (Texture2D Tex)
        {
            // The poster is written to the app's temp folder first, because the share call takes a
            // file path.
            string FilePath = GlobalClass.GetApp_Temp() + "/" + UserDataHelper.User_Name + "Bill.jpg";
            File.WriteAllBytes(FilePath, Tex.EncodeToJPG(100));
            ShareController.CreatShare(FilePath, string.Empty);
        });
    }
}
