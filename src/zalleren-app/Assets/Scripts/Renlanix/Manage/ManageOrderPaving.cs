/*
 * Loads an order's paving plan from an XML URL and shows one card per plan, each listing its
 * products. CreatPavingInformation clears PavingList, fetches the XML while a waiting box is
 * shown, and parses each child of the root "note" into a ModePavingInformation keyed by
 * objectname. The SetProducts coroutine then instantiates a PavingBase card per plan, with a
 * preview chosen by plan name, and a PackageBase entry for each product found in
 * GlobalClass.Products. Both the success and the failure path end by closing the waiting box and
 * swapping OrderWindows for PackageWindows. BackOrderWindows reverses that swap, and ShowProduct
 * opens a product's large image from a click.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System;
public class ManageOrderPaving : MonoBehaviour
{
    public GameObject PackageWindows;
    public GameObject OrderWindows;
    public RectTransform PavingList;
    public ManageOrderPaving(){}
    //加载订单铺贴方案
    public void LoadPaving(string url)
    {
        CreatPavingInformation(url);
    }
    //从XML文件读取对应的产品信息
    private void CreatPavingInformation(string xmlpath)
    {
        // Clearing and resetting the scroll position shows the new plan from the top, with no
        // cards left from a previous order.
        ClearList(PavingList);
        PavingList.anchoredPosition = new Vector2(0, 0);
        WWW xmlWWW = new WWW(xmlpath);
        // The callback runs when the request ends. The waiting box stays open until SetProducts or
        // the error branch closes it.
        UguiWaitingBox.Show("信息加载中...", xmlWWW, delegate (WWW WWWResult)
        {
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                XmlDocument tempxml = new XmlDocument();
                tempxml.LoadXml(WWWResult.text);
                // Each child node needs the objectname, pavingname, pavingnum and productnames
                // attributes.
                XmlNodeList tempNl = tempxml.SelectSingleNode("note").ChildNodes;
                Hashtable tempPavingModes = new Hashtable();
                foreach (XmlNode node in tempNl)
                {
                    ArrayList tempPName = new ArrayList();
                    // productnames is '$'-separated, so "p1$p2" gives two ids. An empty attribute
                    // gives one empty id, which then matches no product.
                    for (int i = 0; i < node.Attributes["productnames"].Value.Split('$').Length; i++)
                    {
                        tempPName.Add(node.Attributes["productnames"].Value.Split('$')[i]);
                    }
                    // Keys are objectnames, so a repeated objectname makes Hashtable.Add throw.
                    tempPavingModes.Add(node.Attributes["objectname"].Value, new ModePavingInformation(node.Attributes["pavingname"].Value, node.Attributes["pavingnum"].Value, tempPName));
                }
                StartCoroutine(this.SetProducts(tempPavingModes));
            }
            else
            {
                // On a failed request the package window is still shown, just with an empty list.
                Resources.UnloadUnusedAssets();
                OrderWindows.SetActive(false);
                PackageWindows.SetActive(true);
                UguiWaitingBox.Close();
            }
        });
    }

    IEnumerator SetProducts(Hashtable PavingModes)
    {
        foreach (DictionaryEntry temp in PavingModes)
        {
            ModePavingInformation paving = (ModePavingInformation)temp.Value;
            // Cards are built only for plans with at least one id; Hashtable order decides card
            // order.
            if (paving.ProductNames.Count > 0)
            {
                GameObject pav = Instantiate(Resources.Load("Manage/PavingBase")) as GameObject;
                pav.transform.SetParent(PavingList, false);
                // The card is named after the plan number, which also names its preview image
                // file.
                pav.name = paving.PavingNum;
                pav.transform.localScale = new Vector3(1, 1, 1);
                pav.transform.Find("PavingText").GetComponent<Text>().text = paving.PavingName + "\n" + paving.PavingNum.ToUpper();
                // Each of the four plan names picks its GlobalClass image folder; any other name
                // leaves the preview empty.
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
                    // Ids missing from GlobalClass.Products are skipped silently, so such a
                    // product gets no entry.
                    if (GlobalClass.Products.ContainsKey(id))
                    {
                        ProductData data = (ProductData)GlobalClass.Products[id];
                        GameObject pack = Instantiate(Resources.Load("Manage/PackageBase")) as GameObject;
                        // The entry's name is the product Id, which ShowProduct reads back from
                        // the clicked image's parent.
                        pack.name = data.Id;
                        pack.transform.Find("ProductName").GetComponent<Text>().text = data.ZHName;
                        pack.transform.Find("ProductType").GetComponent<Text>().text = data.Ptitle;
                        pack.transform.Find("ProductSize").GetComponent<Text>().text = data.Size;
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                        // Thumbnails load one at a time, and each product adds one more frame
                        // before the next.
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            pack.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 80, 80, true, true, false);
                        }
                        pack.transform.SetParent(pav.transform.Find("ProductList").transform, false);
                        pack.transform.localScale = new Vector3(1, 1, 1);
                        pack.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                        LoadTexture = null;
                        yield return null;
                    }
                }
                // If none of the plan's product ids were found, the card shows a message saying
                // the product is off the shelf.
                if (pav.transform.Find("ProductList").transform.childCount == 0)
                {
                    pav.transform.Find("Message").GetComponent<Text>().text = "该产品已经下架";
                    pav.transform.Find("Message").gameObject.SetActive(true);
                }
            }
        }
        // Reached only after every plan is built, so the window swap shows a complete list.
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(false);
        PackageWindows.SetActive(true);
        UguiWaitingBox.Close();
    }

    //清空列表
    private void ClearList(RectTransform List)
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // runs. DetachChildren then empties the hierarchy at once, so new cards start from an
        // empty list.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();//卸载资源
    }

    /// <summary>
    /// 根据产品父节点tid找到产品类型
    /// </summary>
    private string GetTypeFromProduct(string parentid)
    {
        // Follows parentid links upward from the given tid through ProductMenuNodes until it
        // reaches a node whose parentid is "6", and returns that node's title. An id with no
        // matching node yields the empty string.
        string productType = string.Empty;
        foreach (XmlNode p in GlobalClass.ProductMenuNodes)
        {
            if (p.Attributes["tid"].Value == parentid)
            {
                if (p.Attributes["parentid"].Value == "6")
                {
                    productType = p.Attributes["title"].Value;
                    break;
                }
                else
                {
                    productType = GetTypeFromProduct(p.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return productType;
    }


    /// <summary>
    /// 显示产品大图和信息
    /// </summary>
    private void ShowProduct(Button Btn)
    {
        // The clicked button's parent is the PackageBase entry, named by product Id in
        // SetProducts.
        string tempid = Btn.transform.parent.name;
        if (GlobalClass.Products.ContainsKey(tempid))//从当前显示的产品中获取
        {
            ProductData P = (ProductData)GlobalClass.Products[tempid];
            string Name = P.ZHName;
            string Size = P.Size;
            string ShowMessage = string.Empty;
            // The name and size are each added only when present, so the message can be blank.
            if (!string.IsNullOrEmpty(Name))
            {
                ShowMessage = "产品名称：" + Name + "        ";
            }
            if (!string.IsNullOrEmpty(Size))
            {
                ShowMessage += "产品尺寸：" + Size;
            }
            string tempPath = "file://" + GlobalClass.EscapeURL(P.BigPath);
            uguiShowProduct.Show(tempPath, ShowMessage);
        }
    }
    /// <summary>
    /// 返回方案窗口
    /// </summary>
    public void BackOrderWindows()
    {
        PackageWindows.SetActive(false);
        // Clearing here removes every card and its loaded textures before the order list returns.
        ClearList(PavingList);//清空方案下的所有包
        OrderWindows.SetActive(true);
        Resources.UnloadUnusedAssets();//卸载资源
    }
}
