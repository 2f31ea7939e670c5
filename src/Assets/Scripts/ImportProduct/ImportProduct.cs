/*
 * An import dialog with two sources: a folder of images and an NFC controller. Folder import loads
 * each .jpg or .png and writes an original copy plus two resized versions into the user's import
 * directory. It adds one element per image to products_content.xml and merges the new ProductData
 * entries into GlobalClass.Products. The XML root's index attribute is a counter kept in the file,
 * so item numbers continue across imports. The NFC path only forwards the controller's result
 * string to the callback given to Show.
 */
using System.Xml;
using System.IO;
using UnityEngine;
using NFC_USB;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 导入功能
/// </summary>
public class ImportProduct : MonoBehaviour
{
    //委托函数
    public UnityAction<string> CallBack;

    public static void Show(UnityAction<string> _callBack)
    {

        GameObject Import = Instantiate(Resources.Load("ImportCanvas")) as GameObject;
        Import.GetComponent<ImportProduct>().CallBack = _callBack;
    }

    /// <summary>
    /// 从文件夹导入
    /// </summary>
    public void DirClick()
    {
        // An empty folder string is ignored silently; any other path that does not exist shows a
        // message.
        FileDialog.Show("请输入要导入的图片文件夹", (string folder) =>
        {
            if (Directory.Exists(folder))
            {
                StartCoroutine(ILoadDir(folder));
            }
            else if (folder != string.Empty)
            {
                UguiMessageBox.Show("提示", "文件夹不存在");
            }
        });
    }

    /// <summary>
    /// Shows the wait box and yields one frame before the file work starts.
    /// </summary>
    IEnumerator ILoadDir(string folder)
    {
        UguiWaitingBox.Show("导入中...");
        yield return null;
        // Only files directly in the folder are listed; subfolders are not searched.
        string[] filePaths = Directory.GetFiles(folder);
        WWW LoadTexture = null;
        string xmlPath = GlobalClass.GetUser_DirImportPath() + "/products_content.xml";
        string filePath = GlobalClass.GetUser_DirImportPath();
        // On first use this writes a root note element with index 0, which Load and the index
        // parse below then read.
        if (!File.Exists(xmlPath))
        {
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(xmlPath, content);
        }
        Dictionary<string, ProductData> AddData = new Dictionary<string, ProductData>();
        XmlDocument XDT = new XmlDocument();
        XDT.Load(xmlPath);
        XmlNode note = XDT.SelectSingleNode("note");
        int Index = int.Parse(note.Attributes["index"].Value);

        for (int i = 0; i < filePaths.Length; i++)
        {

            FileInfo file = new FileInfo(filePaths[i]);
            // The extension is lowercased before comparing, so ".JPG" matches but ".jpeg" does
            // not.
            if (file.Extension.ToLower() == ".jpg" || file.Extension.ToLower() == ".png")
            {
                LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(file.FullName));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D Tex = LoadTexture.texture;
                    int width = Tex.width;
                    int height = Tex.height;
                    // A file name is a random number from 0 to 999 followed by the current time to
                    // the second and ".jpg". The thumbnail takes a "0" prefix and the large
                    // version a "1" prefix.
                    string RandmomNumber = Random.Range(0, 1000) + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                    string thumbStr = "0" + RandmomNumber;
                    string bigthumbStr = "1" + RandmomNumber;



                    // The original is re-encoded at its own size as a quality-100 JPEG.
                    Texture2D OrgTex = ImageTool.ZoomTextureByTexture(Tex, width, height, false, false);
                    File.WriteAllBytes(filePath + "/" + RandmomNumber, OrgTex.EncodeToJPG(100));

                    // The thumbnail is scaled so its larger side equals 840/2.5 = 336 pixels,
                    // which also enlarges small images. For example, 1008x504 gives a factor of 3
                    // and a 336x168 thumbnail.
                    float MaxThumb = Mathf.Max(width * 1f / (840/2.5f), height * 1f / (840 / 2.5f));//新的大小
                    Texture2D THumbTex = ImageTool.ZoomTextureByTexture(Tex, Mathf.FloorToInt(width / MaxThumb),
                        Mathf.FloorToInt(height / MaxThumb), false, false);

                    File.WriteAllBytes(filePath + "/" + thumbStr, THumbTex.EncodeToJPG(100));

                    // The large version shrinks only when a side exceeds 1024. For example,
                    // 2048x1024 gives a factor of 2 and 1024x512; smaller images are written at
                    // their own size.
                    float MaxBigThumb = Mathf.Max(width * 1f / 1024f, height * 1f / 1024f);
                    if (MaxBigThumb > 1)
                    {
                        Texture2D BigTex = ImageTool.ZoomTextureByTexture(Tex, Mathf.FloorToInt(Tex.width / MaxBigThumb),
                      Mathf.FloorToInt(Tex.height / MaxBigThumb), false, false);
                        File.WriteAllBytes(filePath + "/" + bigthumbStr, BigTex.EncodeToJPG(100));
                        Destroy(BigTex);
                    }
                    else
                    {
                        File.WriteAllBytes(filePath + "/" + bigthumbStr, Tex.EncodeToJPG(100));
                    }
                    // Each texture is destroyed after encoding so that memory is released before
                    // the next image in the loop.
                    Destroy(OrgTex);
                    Destroy(THumbTex);
                    Destroy(Tex);


                    //写入数据
                    string Id = "Dir" + Index.ToString();
                    // Example: index 5 for an 800x600 image gives id "Dir5" and title
                    // "5(800x600)".
                    string Title = Index.ToString() + "(" + width.ToString() + "x" + height.ToString() + ")";
                    string src = thumbStr;
                    string puthumb = RandmomNumber;
                    string bigthumb = bigthumbStr;
                    string parentid = "Dir";
                    string ptitle = "文件夹导入";
                    string size = width.ToString() + "X" + height.ToString() + "mm";
                    string protype = "public";


                    // Each image becomes an element named "xml" under note, carrying the same
                    // values passed to the ProductData below.
                    XmlElement xmlEle = XDT.CreateElement("xml");
                    xmlEle.SetAttribute("cid", Id);
                    xmlEle.SetAttribute("title", Title);
                    xmlEle.SetAttribute("src", src);
                    xmlEle.SetAttribute("puthumb", puthumb);
                    xmlEle.SetAttribute("bigthumb", bigthumb);
                    xmlEle.SetAttribute("parentid", parentid);
                    xmlEle.SetAttribute("ptitle", ptitle);
                    xmlEle.SetAttribute("protype", protype);
                    xmlEle.SetAttribute("size", size);
                    note.AppendChild(xmlEle);
                    ProductData AddItem = new ProductData(Id, parentid, protype, Title, string.Empty, string.Empty, src, src,
                    puthumb, bigthumb, size, string.Empty, string.Empty, string.Empty, "0", string.Empty,
                    ptitle, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, null, null, null);
                    // The ContainsKey check stops a repeated id from being added twice within this
                    // import.
                    if (!AddData.ContainsKey(Id))
                    {
                        AddData.Add(Id, AddItem);
                    }
                    Index++;
                }
            }
        }



        // The advanced counter is stored, and the XML saved, only after every file has been
        // processed.
        note.Attributes["index"].Value = Index.ToString();
        XDT.Save(xmlPath);

        //添加数据到全局列表
        foreach (string key in GlobalClass.Products.Keys)
        {
            // Existing products are added only where their key is not already taken, so an
            // imported entry replaces an existing one with the same id.
            if (!AddData.ContainsKey(key))
            {
                AddData.Add(key, GlobalClass.Products[key]);
            }
        }

        // The merged dictionary replaces the global product list.
        GlobalClass.Products = AddData;
        UguiWaitingBox.Close();
        Close();
        UguiNoticeBox.Show("保存成功，请手动刷新产品[文件夹导入]栏目");
    }



    /// <summary>
    /// NFC导入
    /// </summary>
    public void NfcClick()
    {
        //选择导入模式：NFC有线/NFC无线/蓝牙
        NFC_USB.NFCController.Show(new UnityAction<string>((string Result) => {

            // The result is forwarded only if a callback was supplied, and the import dialog stays
            // open.
            if (CallBack != null)
            {
                CallBack(Result);
            }

        }));
    }


    public void Close()
    {
        Destroy(this.gameObject);
    }
}
