/*
 * Shows the message tab: SetupMessageUI fills MessageList from DataHelper's table, one
 * SetUpMessageBase per row, named by message id and wired so a click calls ShowMessageContent.
 * Clicking an unread item first marks it read through DataHelper and tells MessageContent to drop
 * it. Content is then fetched from the server by id, brand and device id. A "1*" reply is parsed
 * into a title, text, images and a QR code, while a "-1*" reply shows its text. Back clears the
 * content and returns to the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;
using System.Xml;
using System.Data;
using System;
using DG.Tweening;

namespace WELLELOR
{
    /// <summary>
    /// State "0" means unread and any other value means read; Click checks it before marking the
    /// message read.
    /// </summary>
    public class SetUpMessageBase : MessageData
    {
        public UnityEngine.Events.UnityAction<string> Item_Click;
        public GameObject DeleteBtn;
        public Image StateBG;
        public Text StateText;
        string State = "0";

        /// <summary>
        /// Fills the base fields, then sets the read label and color, with the delete button hidden
        /// at first.
        /// </summary>
        public void SetData(string _id, string _title, string _style, string _url, string _datetime, string _state)
        {
            SetData(_id, _title, _style, _url, _datetime);
            StateText.text = _state == "0" ? "未读" : "已读";
            StateBG.color = _state == "0" ? new Color(1, 0, 0, 1) : new Color(0.5f, 0.5f, 0.5f, 1);
            SetDelete(false);
            State = _state;
        }

        /// <summary>
        /// Shifts StyleText to x 35 to make room for the delete button, or back to x 10 when it is
        /// hidden.
        /// </summary>
        public void SetDelete(bool show)
        {
            DeleteBtn.SetActive(show);
            if (show)
            {
                StyleText.GetComponent<RectTransform>().anchoredPosition = new Vector2(35, 0);
            }
            else
            {
                StyleText.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 0);
            }
        }

        /// <summary>
        /// Removes the message from the store first, then shrinks MainPanel to zero over 0.5
        /// seconds before destroying the item.
        /// </summary>
        public void Delete()
        {
            DataHelper.DeleteMessage(Id);
            transform.Find("MainPanel").GetComponent<RectTransform>().DOScale(0, 0.5f).OnComplete(delegate ()
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Passes gameObject.name, which LoadMessage set to the message id, to the listener.
        /// </summary>
        public override void Click()
        {
            if (State == "0")
            {
                DataHelper.ReadMessage(Id);
                StateText.text = "已读";
                StateBG.color = new Color(0.5f, 0.5f, 0.5f, 1);
                MessageContent.Init.DeleteMessage(Id);
            }
            if (Item_Click != null)
            {
                Item_Click(gameObject.name);
            }
        }
    }

    public class SetupMessageUI : MonoBehaviour
    {

        public GameObject ListPanel;
        public GameObject ContentPanel;
        public GameObject WaitingPanel;
        public RectTransform MessageContentList;
        [Header("消息")]
        public RectTransform MessageList;
        public ScrollRect MessageSR;

        /// <summary>
        /// Clears the list first; a null table leaves it empty. Each new item is moved to first
        /// place, so rows A, B, C display as C, B, A.
        /// </summary>
        public void LoadMessage()
        {
            GlobalClass.ClearList(MessageList);
            DataTable dt = DataHelper.GetAllMessage();
            if(dt!=null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string title = dt.Rows[i]["title"].ToString();
                    string url = dt.Rows[i]["url"].ToString();
                    string style = dt.Rows[i]["style"].ToString();
                    string datetime = dt.Rows[i]["datetime"].ToString();
                    string state = dt.Rows[i]["state"].ToString();
                    GameObject go= Instantiate(Resources.Load("SetMessageBase")) as GameObject;
                    go.name = id;
                    go.GetComponent<SetUpMessageBase>().SetData(id,title,style,url,datetime, state);
                    go.GetComponent<SetUpMessageBase>().Item_Click += ShowMessageContent;
                    go.transform.SetParent(MessageList, false);
                    go.transform.SetAsFirstSibling();
                    MessageSR.verticalNormalizedPosition = 0;
                }
            }
        }

        /// <summary>
        /// The toggle turns delete mode on or off for every item at once.
        /// </summary>
        public void EditMessage(Toggle Tog)
        {
            for (int i = 0; i < MessageList.childCount; i++)
            {
                MessageList.GetChild(i).GetComponent<SetUpMessageBase>().SetDelete(Tog.isOn);
            }
        }

        /// <summary>
        /// Only Ok clears the store, this list and MessageContent's list; Cancel leaves everything
        /// as it was.
        /// </summary>
        public void CleraMessage()
        {
            UguiMessageBox.Show("提示", "您确定要清除所有消息记录吗？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton ubtn)
            {
                if (ubtn == UguiMessageButton.Ok)
                {
                    DataHelper.ClearMessage();
                    GlobalClass.ClearList(MessageList);
                    GlobalClass.ClearList(MessageContent.Init.MessageList);
                }
            });
        }

        /// <summary>
        /// The waiting panel shows until LoadMessageContent gets a response.
        /// </summary>
        public void ShowMessageContent(string Id)
        {
            ListPanel.SetActive(false);
            ContentPanel.SetActive(true);
            WaitingPanel.SetActive(true);
            StartCoroutine(LoadMessageContent(Id));
        }

        IEnumerator LoadMessageContent(string Id)
        {
            string url = GlobalClass.NetworkApi + "/Message";
            WWWForm message = new WWWForm();
            message.AddField("id", Id);
            message.AddField("groupid", GlobalClass.Brand);
            message.AddField("hardwareid", GlobalClass.DevId);
            WWW NetworkObject = new WWW(url, message);
            yield return NetworkObject;
            Debug.Log(NetworkObject.text);
            WaitingPanel.SetActive(false);
            if (string.IsNullOrEmpty(NetworkObject.error))
            {
                // The reply is '*'-separated with a status first, e.g. "-1*Not found" shows "Not
                // found"; other status values do nothing.
                string[] Results = NetworkObject.text.Split('*');
                switch (Results[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", Results[1]);
                        break;
                    case "1":
                        XmlDocument XDT = new XmlDocument();
                        // Dropping the first two characters removes the "1*" prefix, e.g.
                        // "1*<note><xml title='A'/></note>" becomes the bare XML. Only the first
                        // note/xml node is used, and its title is required.
                        XDT.LoadXml(NetworkObject.text.Substring(2, NetworkObject.text.Length - 2));
                        XmlNode node = XDT.SelectSingleNode("note/xml");
                        string TitleStr = node.Attributes["title"].Value;
                        string ContentStr = node.Attributes["content"] != null ? node.Attributes["content"].Value : string.Empty;
                        string ThumbStr = node.Attributes["thumb"] != null ? node.Attributes["thumb"].Value : string.Empty;
                        string UrlStr = node.Attributes["url"] != null ? node.Attributes["url"].Value : string.Empty;
                        GameObject title = Instantiate(Resources.Load("Message/Title")) as GameObject;
                        title.GetComponent<Text>().text = node.Attributes["title"].Value;
                        title.transform.SetParent(MessageContentList, false);
                        // Waits a frame so the Text has its final preferredHeight before the rect
                        // is sized from it; the content block gets 20 extra.
                        yield return null;
                        title.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, title.GetComponent<Text>().preferredHeight);
                        if (ContentStr != string.Empty)
                        {
                            GameObject content = Instantiate(Resources.Load("Message/Content")) as GameObject;
                            content.GetComponent<Text>().text = node.Attributes["content"].Value;
                            content.transform.SetParent(MessageContentList, false);
                            yield return null;
                            content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, content.GetComponent<Text>().preferredHeight + 20);
                        }
                        if (ThumbStr != string.Empty)
                        {
                            // thumb holds one or more image URLs separated by '|', and each
                            // becomes an aspect-keeping NetImage loaded from its URL.
                            string[] urllist = node.Attributes["thumb"].Value.Split('|');
                            for (int j = 0; j < urllist.Length; j++)
                            {
                                GameObject image = new GameObject();
                                image.AddComponent<NetImage>().Aspect = true;
                                image.GetComponent<NetImage>().Image = image.AddComponent<Image>();
                                image.transform.SetParent(MessageContentList, false);
                                image.GetComponent<NetImage>().URL = urllist[j];
                            }
                        }
                        if (UrlStr != string.Empty)
                        {
                            // The QR code is large when the URL is the only content and small
                            // otherwise.
                            if (ContentStr == string.Empty && ThumbStr == string.Empty)
                            {
                                GameObject QRBig = Instantiate(Resources.Load("Message/QRBig")) as GameObject;
                                QRBig.transform.Find("RawImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(UrlStr, true, false);
                                QRBig.transform.SetParent(MessageContentList, false);
                            }
                            else
                            {
                                GameObject QRMin = Instantiate(Resources.Load("Message/QRMin")) as GameObject;
                                QRMin.transform.Find("RawImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(UrlStr, true, false);
                                QRMin.transform.SetParent(MessageContentList, false);
                            }
                        }
                        break;
                }
            }
            else
            {
                // On a network error, confirming the dialog returns to the list through Back.
                UguiMessageBox.Show("提示", "加载失败", UguiMessageButtonStyle.Ok, (ubtn) =>
                {
                    Back();
                });
            }
        }

        /// <summary>
        /// Clearing the content list means the next message starts from an empty panel.
        /// </summary>
        public void Back()
        {
            GlobalClass.ClearList(MessageContentList);
            ListPanel.SetActive(true);
            ContentPanel.SetActive(false);
        }
    }
}
