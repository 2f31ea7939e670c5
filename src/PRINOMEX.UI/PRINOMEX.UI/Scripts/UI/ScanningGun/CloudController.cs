/*
 * Keeps a history of scanned products in an XML file per user and shows it as a list. The file has
 * a root note whose index attribute is the next record id and child xml elements with id, cid,
 * title and time. Start builds the list from the file. Button_Click opens the scanner gun, camera
 * or NFC reader; each result is matched against GlobalClass.Products, appended to the file and the
 * list, and reported through CallBack. AddResult writes a record without touching the list, and
 * list items can be deleted or handed to CallBack. A missing or unreadable file is replaced by an
 * empty root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.Events;

public class CloudController : MonoBehaviour {
    /// <summary>
    /// Receives ("callBack", product id) after a scan is added and ("diyButton", product id) from
    /// an item's DIY button.
    /// </summary>
    public UnityAction<string, string> CallBack;
    string DefaultAction;
    public static string XMLPath {

        get
        {
            return GlobalClass.GetUser_CloudPath()+ "/List.xml";
        }
    }


    public RectTransform ButtonList;

    bool IsStart;
    public ScrollViewGrid SVG;
    public RectTransform List;
    /// <summary>
    /// Holds the first instance that wakes; later instances leave it unchanged.
    /// </summary>
    public static CloudController Init;
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    void Start()
    {
        IsStart = true;
        GlobalClass.ClearList(List);

        if (!File.Exists(XMLPath))
        {
            string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, XMLText);
        }

        IsStart = false;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.Load(XMLPath);
        }catch
        {
            string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, XMLText);
            doc.LoadXml(XMLText);
        }
        // Rows are added in file order and each goes to the top, so the newest record is shown
        // first.
        XmlNodeList node = doc.SelectSingleNode("note").ChildNodes;//获取note节点下所有的子节点
        foreach (XmlNode xe in node)
        {
            string ProductID = xe.Attributes["cid"].Value;
            string Title = xe.Attributes["title"].Value;
            string time = xe.Attributes["time"].Value;
            string ID = xe.Attributes["id"].Value;
            AddItem(ID, ProductID, Title,time);
        }
        SVG.UpdateItem();
    }
    /// <summary>
    /// 显示
    /// </summary>
    public static void Show(UnityAction<string, string> _callBack)
    {
        GameObject Prefab = Instantiate(Resources.Load("CloudCanvas")) as GameObject;
        Prefab.GetComponent<CloudController>().CallBack = _callBack;

    }
    /// <summary>
    /// 扫码枪
    /// </summary>
    /// <param name="Btn"></param>
    public void Button_Click(GameObject Btn)
    {
        switch (Btn.name)
        {
            case ("Gun"):
                ScanningGunViewer.Show((string Result) => {
                    ParsingURL(Result);
                });
                break;
            case ("Camera"):
                QRViewer.Show(delegate (string Result)
                  {
                      ParsingURL(Result);
                  });
                break;
            case ("Nfc"):
                NFC_USB.NFCController.Show(
                    (string Result) =>
                    {
                        // Only tags whose text is a known product id are recorded; other reads are
                        // ignored.
                        if (GlobalClass.Products.ContainsKey(Result))
                        {
                            ProductData proData = GlobalClass.Products[Result];
                            AddProduct(proData.Id, proData.ZHName);
                            if (CallBack != null)
                            {
                                CallBack("callBack", Result);
                            }
                        }
                    }
                    );

                break;
        }
    }
    
    /// <summary>
    /// 解析链接
    /// </summary>
    void ParsingURL(string ResultText)
    {
        Debug.Log(ResultText);
        // Text that does not contain the app's network URL is ignored; a matching URL without an
        // id parameter is opened externally instead.
        if (ResultText.Contains(GlobalClass.NetworkUrl))
        {
            string ID = GlobalClass.GetUrlParameter(ResultText, "id");
            Debug.Log(ID);
            if (ID != string.Empty)
            {
                string ProductID = string.Empty;
                if (GlobalClass.Products.ContainsKey(ID))
                {
                    Debug.Log(ID);
                    ProductData proData = GlobalClass.Products[ID];
                    AddProduct(proData.Id, proData.ZHName);
                    if (CallBack != null)
                    {
                        CallBack("callBack", ID);
                    }
                }
              
            }
            else
            {
                Application.OpenURL(ResultText);
            }
        }
    }

    /// <summary>
    /// 添加产品
    /// </summary>
    void AddProduct(string Id,string Title)
    {
        if (!File.Exists(XMLPath))
        {
            string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, XMLText);
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.Load(XMLPath);
        }catch
        {
            string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, XMLText);
            doc.LoadXml(XMLText);
        }
        XmlNode root = doc.SelectSingleNode("note");
        // The stored counter becomes the new record's id and is then increased, so ids are not
        // reused after deletions.
        int index = int.Parse(root.Attributes["index"].Value);


        string CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        XmlElement element1 = doc.CreateElement("xml");
        element1.SetAttribute("id", index.ToString());
        element1.SetAttribute("cid", Id);
        element1.SetAttribute("title", Title);
        element1.SetAttribute("time", CreateTime);
        root.AppendChild(element1);
        AddItem(index.ToString(), Id, Title, CreateTime);
       
        index++;
        root.Attributes["index"].Value = index.ToString();
        doc.Save(XMLPath);
    }
    /// <summary>
    /// Same as AddProduct but static and without a list row, for records added while this window is
    /// not open; unknown ids write nothing.
    /// </summary>
    public static void AddResult(string Id)
    {
        if (GlobalClass.Products.ContainsKey(Id))
        {
            ProductData proData = GlobalClass.Products[Id];
            if (!File.Exists(XMLPath))
            {
                string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
                File.WriteAllText(XMLPath, XMLText);
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(XMLPath);
            }
            catch
            {
                string XMLText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
                File.WriteAllText(XMLPath, XMLText);
                doc.LoadXml(XMLText);
            }
            XmlNode root = doc.SelectSingleNode("note");
            int index = int.Parse(root.Attributes["index"].Value);


            string CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            XmlElement element1 = doc.CreateElement("xml");
            element1.SetAttribute("id", index.ToString());
            element1.SetAttribute("cid", Id);
            element1.SetAttribute("title", proData.ZHName);
            element1.SetAttribute("time", CreateTime);
            root.AppendChild(element1);
            

            index++;
            root.Attributes["index"].Value = index.ToString();
            doc.Save(XMLPath);
        }
    }

    /// <summary>
    /// 添加item
    /// </summary>
    void AddItem(string Id, string PId, string Title,string Time)
    {
        // Records whose product is no longer known stay in the file but get no row.
        if (GlobalClass.Products.ContainsKey(PId))
        {
            ProductData proData = GlobalClass.Products[PId];
            GameObject item = Instantiate(Resources.Load("CloudBase")) as GameObject;
            // The name "id*cid" lets DeleteProduct find the XML record by the part before the
            // asterisk.
            item.transform.name = Id + "*" + PId;

            item.transform.Find("MainPanel/Image").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                ProductContent.Show(PId);
            });
            item.transform.Find("Text").GetComponent<Text>().text = Title + "\n" + Time;
            item.GetComponent<ImageItem>().ImagePath = "file://" + GlobalClass.EscapeURL(proData.MinPath);
           

            item.transform.SetParent(List, false);
            // Placed first so the latest addition shows at the top.
            item.transform.SetAsFirstSibling();
            item.transform.Find("DIY").GetComponent<Button>().onClick.AddListener(delegate
            {
                if (CallBack != null)
                {
                    CallBack("diyButton", PId);
                }
            });
            item.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                DeleteProduct(item);
            });

            SVG.UpdateItem();
        }

    }

    /// <summary>
    /// 删除记录
    /// </summary>
    void DeleteProduct(GameObject item)
    {
        //修改XML数值
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(XMLPath);
        XmlNode xn = xmlDoc.SelectSingleNode("note");
        // Removes the record whose id matches the row, saves the file, then destroys the row.
        XmlNode xe = xn.SelectSingleNode("xml[@id='" + item.name.Split('*')[0] + "']");
        xn.RemoveChild(xe);
        xmlDoc.Save(XMLPath);

        Destroy(item);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        Destroy(gameObject);
    }
}
