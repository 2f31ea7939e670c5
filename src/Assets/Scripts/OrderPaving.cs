/*
 * Fills a scroll list with paving-scheme cards read from a folder's paving.xml and switches from
 * the order window to the paving window once the list is built. LoadPaving starts the
 * CreatPavingInformation coroutine, which clears PavingList, parses one entry per child of the
 * root "note" node, and builds a card per scheme with a preview image and one product tile per
 * listed id found in GlobalClass.Products. Each product tile's image button is wired to
 * ShowProduct, which finds the product by the tile's name and opens its large image with a
 * caption. BackOrderWindows reverses the switch and empties the list again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 订购铺贴界面脚本
/// </summary>
public class OrderPaving : MonoBehaviour
{
    //铺贴界面
	public GameObject PackageWindows;
    //订购界面
	public GameObject OrderWindows;

    /// <summary>
    /// Content container of the paving scroll view; every card is parented here and removed again
    /// by ClearList.
    /// </summary>
    public RectTransform PavingList;

	public void LoadPaving(string dirPath)
    {
        // The XML is expected directly inside dirPath; the load itself runs as a coroutine so file
        // reading and per-product thumbnails spread over frames.
        string xmlpath = dirPath + "/paving.xml";
        StartCoroutine(CreatPavingInformation(xmlpath));
    }

    /// <summary>
    /// 创建铺贴图片信息
    /// </summary>
    /// <param name="xmlpath"></param>
    /// <returns></returns>
    IEnumerator CreatPavingInformation(string xmlpath)
    {
        // Earlier cards are removed and the scroll position reset before loading, so calling
        // LoadPaving twice shows only the newest folder.
        ClearList(PavingList);
        PavingList.anchoredPosition = new Vector2(0, 0);
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            // Each child of the root must carry productnames, objectname, pavingname and pavingnum
            // attributes, or the attribute lookups below fail.
            XmlNodeList pavnodes = xmldoc.SelectSingleNode("note").ChildNodes;
            Hashtable PavingModes = new Hashtable();
            foreach (XmlNode pavingnode in pavnodes)
            {
                ArrayList ProductNames = new ArrayList();
                // productnames is a '$'-separated id list, e.g. "A1$B2" gives two ids; an empty
                // attribute yields one empty id, which matches no product, so that card ends with
                // the message shown below.
                for (int i = 0; i < pavingnode.Attributes["productnames"].Value.Split('$').Length; i++)
                {
                    ProductNames.Add(pavingnode.Attributes["productnames"].Value.Split('$')[i]);
                }
                // Schemes are keyed by objectname, so each objectname must be unique or
                // Hashtable.Add throws and stops the coroutine.
                PavingModes.Add(pavingnode.Attributes["objectname"].Value, new ModePavingInformation(pavingnode.Attributes["pavingname"].Value, pavingnode.Attributes["pavingnum"].Value, ProductNames));
            }
            // Hashtable enumeration order is not tied to the order of nodes in the file, so cards
            // may appear in a different order.
            foreach (DictionaryEntry temp in PavingModes)
            {
                ModePavingInformation paving = (ModePavingInformation)temp.Value;
                if (paving.ProductNames.Count > 0)
                {
                    GameObject pav = Instantiate(Resources.Load("Order/PavingBase")) as GameObject;
                    pav.transform.SetParent(PavingList, false);
                    // The card is named after its paving number; the text shows the name and the
                    // number in upper case on two lines.
                    pav.name = paving.PavingNum;
                    pav.transform.localScale = new Vector3(1, 1, 1);
                    pav.transform.Find("PavingText").GetComponent<Text>().text = paving.PavingName + "\n" + paving.PavingNum.ToUpper();
                    // The paving type name picks which image folder holds "<PavingNum>.jpg"; a
                    // name matching none of the four cases leaves the prefab's image unchanged.
                    switch (paving.PavingName)
                    {
                        case "常规铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetConventionImage_Path() + "/" + paving.PavingNum + ".jpg", true);
                            break;
                        case "组合铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetHuapianImage_Path() + "/" + paving.PavingNum + ".jpg", true);
                            break;
                        case "不规则铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetIrregularImage_Path() + "/" + paving.PavingNum + ".jpg", true);
                            break;
                        case "拼花":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + paving.PavingNum + ".jpg", true);
                            break;
                    }
                    for (int i = 0; i < paving.ProductNames.Count; i++)
                    {
                        WWW LoadTexture = null;
                        string id = paving.ProductNames[i].ToString();
                        // Ids not present in the loaded product table are skipped silently.
                        if (GlobalClass.Products.ContainsKey(id))
                        {
                            ProductData data = GlobalClass.Products[id];
                            GameObject pack = Instantiate(Resources.Load("Order/PackageBase")) as GameObject;
                            // The tile's name holds the product id; ShowProduct reads it back
                            // through the image button's parent, so ProductImage must stay a
                            // direct child of the tile.
                            pack.name = data.Id;
                            pack.transform.Find("ProductName").GetComponent<Text>().text = data.ZHName;
                            pack.transform.Find("ProductType").GetComponent<Text>().text = data.Ptitle;
                            pack.transform.Find("ProductSize").GetComponent<Text>().text = data.Size;
                            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                            // Waits until the thumbnail file has been read; on error the prefab's
                            // default sprite is kept.
                            yield return LoadTexture;
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                // The thumbnail is fitted into an 80x80 sprite.
                                pack.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 80, 80, true, true, false);
                            }
                            pack.transform.SetParent(pav.transform.Find("ProductList").transform, false);
                            pack.transform.localScale = new Vector3(1, 1, 1);
                            pack.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                            LoadTexture = null;
                            // Yielding one frame per product keeps long lists from stalling the
                            // UI.
                            yield return null;
                        }
                    }
                    // An empty product list means none of the scheme's ids exist in the product
                    // table.
                    if (pav.transform.Find("ProductList").transform.childCount == 0)
                    {
                        pav.transform.Find("Message").GetComponent<Text>().text = "该产品已经下架";
                        pav.transform.Find("Message").gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            Debug.Log(LoadXml.error);
        }
        // Runs whether or not the XML loaded, so the paving window opens even on failure, just
        // empty.
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(false);
        PackageWindows.SetActive(true);
    }

    /// <summary>
    /// 清空List
    /// </summary>
    void ClearList(RectTransform List)
    {
        // Destroy takes effect at end of frame, so childCount stays stable while iterating by
        // index.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching removes the children from the hierarchy immediately, so the list is empty
        // right away even though destruction is deferred.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 递归检测产品类别
    /// </summary>
    /// <param name="parentid"></param>
    /// <returns></returns>
    string GetTypeFromProduct(string parentid)
    {
        // Walks up the menu tree from parentid until it reaches a node whose parent is "6" and
        // returns that node's title; e.g. tid 12 with parent 9, and tid 9 with parent 6, returns
        // node 9's title. An id with no matching node gives an empty string.
        string Title = string.Empty;
        foreach (XmlNode menunode in GlobalClass.ProductMenuNodes)
        {
            if (menunode.Attributes["tid"].Value == parentid)
            {
                if (menunode.Attributes["parentid"].Value == "6")
                {
                    Title = menunode.Attributes["title"].Value;
                    break;
                }
                Title = GetTypeFromProduct(menunode.Attributes["parentid"].Value);
                break;
            }
        }
        return Title;
    }

    /// <summary>
    /// 显示一张指定的产品大图
    /// </summary>
    void ShowProduct(Button Btn)
    {
        // The clicked button sits inside a product tile whose name is the product id.
        string Id = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(Id))
        {
            ProductData data = GlobalClass.Products[Id];
            string zhname = data.ZHName;
            string size = data.Size;
            string text = string.Empty;
            // Each part of the caption is added only when present, so a product without size shows
            // only its name.
            if (!string.IsNullOrEmpty(zhname))
            {
                text = "产品名称：" + zhname + "        ";
            }
            if (!string.IsNullOrEmpty(size))
            {
                text += "产品尺寸：" + size;
            }
            // The large image path is escaped and given a file URL before being handed to the
            // viewer.
            string Path = "file://" + GlobalClass.EscapeURL(data.BigPath);
            uguiShowProduct.Show(Path, text);
        }
    }

    /// <summary>
    /// 返回订购总界面，并清空List
    /// </summary>
    public void BackOrderWindows()
    {
        // The list is cleared on leaving so the next LoadPaving starts from an empty container.
        PackageWindows.SetActive(false);
        ClearList(PavingList);
        OrderWindows.SetActive(true);
        Resources.UnloadUnusedAssets();
    }
}
