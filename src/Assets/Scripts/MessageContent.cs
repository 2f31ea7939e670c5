using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using System.Xml;

namespace WELLELOR
{
    /// <summary>
    /// Bottom message panel listing unread messages. New arrivals from the server are added here
    /// and stored through DataHelper.
    /// </summary>
    public class MessageContent : MonoBehaviour
    {
        public AudioSource AudioPlayer;
        public ScrollRect SR;
        public RectTransform MessageList;
        public GameObject TitleText;
        public GameObject NoMSText;
        public GameObject ClearBtn;
        public static MessageContent Init;
        /// <summary>
        /// Only the first instance becomes Init. Later instances stay alive but are not reachable
        /// through it.
        /// </summary>
        void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
        }

        void Start()
        {
            DataHelper.CreateAllSceneDataBase();
            LoadUnReadMessage();
            StartCoroutine(GetIMessage());
        }

        /// <summary>
        /// Polls every 60 seconds, whether or not the request succeeded, by starting a fresh copy
        /// of itself after the wait. Polling ends when this object is disabled or destroyed.
        /// </summary>
        IEnumerator GetIMessage()
        {
            string url = GlobalClass.NetworkApi + "/pushMessage";
            WWWForm message = new WWWForm();
            message.AddField("groupid", GlobalClass.Brand);
            message.AddField("id", DataHelper.GetLastMessageId());
            message.AddField("hardwareid", GlobalClass.DevId);
            UnityWebRequest NetworkObject = UnityWebRequest.Post(url, message);
            yield return NetworkObject.SendWebRequest();
            if (UnityWebRequestTool.Success(NetworkObject))
            {
                Debug.Log(NetworkObject.downloadHandler.text);
                ProcessMessage(NetworkObject.downloadHandler.text);
            }
            yield return new WaitForSeconds(60);
            StartCoroutine(GetIMessage());
        }

        /// <summary>
        /// Expects a "note" root whose children each carry id, title, url, style and time; a
        /// missing attribute throws and ends the pass. Ids already stored are skipped, so repeated
        /// polls add nothing twice. The sound plays once per pass that adds a message.
        /// </summary>
        void ProcessMessage(string xmlstring)
        {
            XmlDocument XDT = new XmlDocument();
            XDT.LoadXml(xmlstring);
            XmlNodeList xl = XDT.SelectSingleNode("note").ChildNodes;
            bool flag = false;
            foreach (XmlNode x in xl)
            {
                string id = x.Attributes["id"].Value;
                string title = x.Attributes["title"].Value;
                string url = x.Attributes["url"].Value;
                string style = x.Attributes["style"].Value;
                string time = x.Attributes["time"].Value;
                if (!DataHelper.ExistsMessage(id))
                {
                    GameObject go = Instantiate(Resources.Load("MessageBase")) as GameObject;
                    go.name = id;
                    go.GetComponent<MessageData>().SetData(id, title, style, url,time);
                    go.transform.SetParent(MessageList, false);
                    // The newest message goes to the top. A value of 0 below is the bottom of the
                    // scroll view.
                    go.transform.SetAsFirstSibling();
                    SR.verticalNormalizedPosition = 0;
                    DataHelper.InsertMessage(id, title, style, url, time);
                    flag = true;
                }
            }
            if(flag)
            {
                AudioPlayer.Play();
            }
        }

        /// <summary>
        /// Each row is moved to the top, so the last row returned ends up first. Rows use a
        /// "datetime" column where server messages use a "time" attribute.
        /// </summary>
        private void LoadUnReadMessage()
        {
            DataTable dt = DataHelper.GetUnReadMessage();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string title = dt.Rows[i]["title"].ToString();
                    string url = dt.Rows[i]["url"].ToString();
                    string style = dt.Rows[i]["style"].ToString();
                    string datetime = dt.Rows[i]["datetime"].ToString();
                    GameObject go = Instantiate(Resources.Load("MessageBase")) as GameObject;
                    go.name = id;
                    go.GetComponent<MessageData>().SetData(id, title, style, url,datetime);
                    go.transform.SetParent(MessageList, false);
                    go.transform.SetAsFirstSibling();
                    SR.verticalNormalizedPosition = 0;
                }
            }
        }

        private void Update()
        {
            if (MessageList.childCount > 0)
            {
                NoMSText.SetActive(false);
                TitleText.SetActive(true);
                ClearBtn.SetActive(true);
            }
            else
            {
                NoMSText.SetActive(true);
                TitleText.SetActive(false);
                ClearBtn.SetActive(false);
            }
        }

        public void Clear_Click()
        {
            // Destroy is deferred to the end of the frame, so children stay in place and indices
            // remain valid during the loop. Item names are message ids.
            for (int i = 0; i < MessageList.childCount; i++)
            {
                DataHelper.ReadMessage(MessageList.GetChild(i).name);
                Destroy(MessageList.GetChild(i).gameObject);
            }
            // Empties childCount at once, so Update shows the empty state in this frame.
            MessageList.DetachChildren();
        }

        /// <summary>
        /// Removes only the list item named by the id. The stored message is not touched, and an
        /// unknown id does nothing.
        /// </summary>
        public void DeleteMessage(string id)
        {
            if(MessageList.Find(id) != null)
            {
                Destroy(MessageList.Find(id).gameObject);
            }
        }
    }
}
