/*
 * Lets the user browse or search the product catalog, pick products, and return the chosen product
 * ids to the caller's callback. ProductViewer builds the navigation menu, trimmed to nodes tagged
 * with ModeName when one is given. On each menu selection or search it collects matching
 * ProductData, each followed by its "N"-prefixed child products, and hands the list to
 * SelectProductPage. SelectProductPage loads thumbnails into item toggles and keeps the chosen ids
 * in SelectProduts across refills, capped by SelectCount unless that is -1. Product ids in
 * ToruleoutProductList are left out of every listing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnEvent;
using System.Xml;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ProductViewer : MonoBehaviour
{
    public SelectProductPage PList;
    public NavigationMenu Menu;
    public RectTransform Windows;
    private string ModeName;
    private UnityAction<ArrayList> CallBack;
    /// <summary>
    /// Keys are product ids to leave out; only the first Show overload fills it, and the others
    /// keep this empty table.
    /// </summary>
    private Hashtable ToruleoutProductList = new Hashtable();
    /// <summary>
    /// Each Show overload creates a new canvas; Start runs later, after these fields have been set.
    /// </summary>
    public static void Show(Hashtable ToruleoutProduct, UnityAction<ArrayList> callback)
    {
        GameObject cavans = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        cavans.GetComponent<ProductViewer>().ToruleoutProductList = ToruleoutProduct;
        cavans.GetComponent<ProductViewer>().CallBack = callback;
    }

    public static void Show(int SelectCount, UnityAction<ArrayList> callback)
    {
        GameObject cavans = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        cavans.GetComponent<ProductViewer>().PList.SelectCount = SelectCount;
        cavans.GetComponent<ProductViewer>().CallBack = callback;
    }

    public static void Show(string modeName, int SelectCount, UnityAction<ArrayList> callback)
    {
        GameObject cavans = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        cavans.GetComponent<ProductViewer>().PList.SelectCount = SelectCount;
        cavans.GetComponent<ProductViewer>().ModeName = modeName;
        cavans.GetComponent<ProductViewer>().CallBack = callback;
    }
    // Use this for initialization
    void Start()
    {
        StartCoroutine(IStart());
    }

    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(delegate
        {
            // With no ModeName the full menu is shown. Otherwise a node is kept if its
            // comma-separated "proputie" list has an entry exactly equal to ModeName, or, when the
            // list is empty, if ShowNode finds such a match below it. Example: ModeName "B" keeps
            // a node with "A,B" but not one with "AB".
            if(ModeName == null)
            {
                Menu.Initialize(GlobalClass.ProductMenuNodes, "6");
            }
            else
            {
                List<XmlNode> Nodes = new List<XmlNode>();
                foreach(XmlNode Node in GlobalClass.ProductMenuNodes)
                {
                    // Every menu node must carry "proputie", "tid" and "parentid" attributes,
                    // since their Value is read without a null check.
                    if(Node.Attributes["proputie"].Value != string.Empty)
                    {
                        string[] splits = Node.Attributes["proputie"].Value.Split(',');
                        for(int i = 0; i<splits.Length; i++)
                        {
                            if(splits[i] == ModeName)
                            {
                                Nodes.Add(Node);
                                break;
                            }
                        }
                        
                    }
                    else
                    {
                        if (ShowNode(Node.Attributes["tid"].Value))
                        {
                            Nodes.Add(Node);
                        }
                    }
                }
                Menu.Initialize(Nodes, "6");
            }
            
        });
    }

    /// <summary>
    /// Depth-first search over the nodes whose parentid equals id. It returns true at the first
    /// child whose proputie list contains ModeName, and recurses only into children with an empty
    /// list. A child with a non-empty list that does not match ends that branch.
    /// </summary>
    private bool ShowNode(string id)
    {
        foreach(XmlNode Node in GlobalClass.ProductMenuNodes)
        {
            if(Node.Attributes["parentid"].Value == id)
            {
                if(Node.Attributes["proputie"].Value != string.Empty)
                {
                    string[] splits = Node.Attributes["proputie"].Value.Split(',');
                    for (int i = 0; i < splits.Length; i++)
                    {
                        if (splits[i] == ModeName)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (ShowNode(Node.Attributes["tid"].Value))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// MenuStart lists the menu's FristSelectMenuId and MenuClick its SelectMenuId; both rebuild
    /// the listing through GetProduct.
    /// </summary>
    public void MenuStart(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.FristSelectMenuId));
    }

    public void MenuClick(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.SelectMenuId));
    }
    /// <summary>
    /// Lists products directly under parentid that are not excluded and, when ModeName is set,
    /// whose PutieModel contains it. Each one is followed by its "N"+Id children. Example: product
    /// "12" is followed by every product whose ParentId is "N12".
    /// </summary>
    IEnumerator GetProduct(string parentid)
    {
        ArrayList products = new ArrayList();
        foreach(string key in GlobalClass.Products.Keys)
        { 
            ProductData Data = GlobalClass.Products[key];
            bool Show = false;
            if (ModeName != null)
            {  
                if (Data.PutieModel.Contains(ModeName))
                {
                    Show = true;                 
                }
            }
            else
            {
                Show = true;
            }

            if (Data.ParentId == parentid && !ToruleoutProductList.Contains(Data.Id) && Show)
            {
                products.Add(Data);
                // GetNFaceDatas checks only the exclusion table, not ModeName, so children are
                // listed whatever their mode.
                List<ProductData> NFList = GetNFaceDatas(Data.Id);
                for(int i = 0; i< NFList.Count; i++)
                {
                    products.Add(NFList[i]);
                }
                
            }
        }
        // The list is passed on even when empty, and the empty notice appears one frame later.
        PList.SetItems(products);
        yield return null;
        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "该系列暂无产品", UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// Scans the whole catalog for each parent, so a listing compares every listed parent against
    /// every product.
    /// </summary>
    private List<ProductData> GetNFaceDatas(string id)
    {
        List<ProductData> NFList = new List<ProductData>();
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData Data = GlobalClass.Products[key];
            if (Data.ParentId == ("N" + id) && !ToruleoutProductList.Contains(Data.Id))
            {
                NFList.Add(Data);
            }
        }
        return NFList;
    }

    public void SelectProduct(InputField SelectText)
    {
        if (SelectText.text != string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }

    /// <summary>
    /// Matches a case-insensitive substring of ZHName, ignoring the menu's parent and ModeName; for
    /// example, "abc" finds "XABCY". With no match, the current page is left unchanged and only a
    /// notice is shown.
    /// </summary>
    IEnumerator GetSelectProduct(string SelectText)
    {
        yield return null;
        ArrayList products = new ArrayList();
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData Data = GlobalClass.Products[key];
            if (Data.ZHName.ToUpper().Contains(SelectText.ToUpper()) && !ToruleoutProductList.Contains(Data.Id))
            {
                products.Add(Data);
                List<ProductData> NFList = GetNFaceDatas(Data.Id);
                for (int i = 0; i < NFList.Count; i++)
                {
                    products.Add(NFList[i]);
                }
            }
        }
        if(products.Count == 0)
        {
            UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！",UguiMessageButtonStyle.Ok);
        }
        else
        {
            PList.SetItems(products);
        }
        Resources.UnloadUnusedAssets();
    }

    public void AddProduct()
    {
        if (PList.SelectProduts.Count > 0)
        {
            ArrayList Datas = new ArrayList();
            // The keys are the product ids the toggles were named with in SetProduct, and the
            // values are unused nulls. Hashtable keeps no insertion order, so Datas comes out in
            // no set order.
            foreach (DictionaryEntry de in PList.SelectProduts)
            {
                Datas.Add(de.Key);
            }
            if (CallBack != null)
            {
                CallBack(Datas);
            }
            CloseWindows();
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择要添加的产品");
        }
    }

    /// <summary>
    /// Slides the window up to y 700 over 0.3 seconds, then destroys the canvas.
    /// </summary>
    public void CloseWindows()
    {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(delegate
        {
            Destroy(gameObject);
        });
    }
}
/// <summary>
/// Shows products as Toggles named by product id; SelectProduts outlives page refills, so a product
/// stays chosen when its page is shown again.
/// </summary>
public class SelectProductPage : PageListBase
{
    public Text SelectCountText;
    /// <summary>
    /// True while SetProduct restores toggle states. Setting isOn raises the Toggle's value-changed
    /// event, and Select_Click ignores calls during that time so the restore does not alter the
    /// selection.
    /// </summary>
    private bool IsLoadPage = false;
    public Hashtable SelectProduts = new Hashtable();
    /// <summary>
    /// Highest number of products that can be chosen; -1 means no limit.
    /// </summary>
    public int SelectCount = -1;
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "ProductBase";
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.GetComponent<Toggle>().isOn = false;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(-800, 0.3f).OnComplete(delegate
        {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(800, 0.3f).OnComplete(delegate
        {
            Complete();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        StartCoroutine(SetProduct(Items));
    }

    /// <summary>
    /// Loads each product's MinPath thumbnail from disk, waiting for each load to finish. A product
    /// whose load fails is skipped and pindex does not advance, so shown items fill consecutive
    /// slots. Example: if the second of three fails, the third goes into slot 1.
    /// </summary>
    IEnumerator SetProduct(ArrayList templist)
    {
        IsLoadPage = true;
        yield return null;
        WWW LoadTexture = null;
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            ProductData data = (ProductData)templist[i];
            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
            yield return LoadTexture;

            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                if (SelectProduts.Contains(data.Id))
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = false;
                }
                // Scales the loaded texture to 168 by 168 through ImageTool.
                GameObjectItems[pindex].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 168, 168, true, true, false);
                // The slot name is the product id that Select_Click and AddProduct use as the
                // selection key.
                GameObjectItems[pindex].name = data.Id;
                GameObjectItems[pindex].transform.Find("ProductName").GetComponent<Text>().text = "名称：" + data.ZHName;
                GameObjectItems[pindex].SetActive(true);
                pindex++;
            }
        }
        LoadTexture = null;
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
        IsLoadPage = false;
    }

    /// <summary>
    /// When switched on, the id is added if there is no limit or fewer than SelectCount are chosen;
    /// at the limit, the toggle is switched back off with a notice. Example: with SelectCount 3 and
    /// three chosen, a fourth tap is undone. Switching off removes the id. Past the loading check,
    /// the count label is refreshed on every call.
    /// </summary>
    public void Select_Click(Toggle Tog)
    {
        if (IsLoadPage)
        { return; }

        if (Tog.isOn)
        {
            if (!SelectProduts.Contains(Tog.name))
            {
                if (SelectCount == -1)
                {
                    SelectProduts.Add(Tog.name, null);
                }
                else if (SelectProduts.Count < SelectCount)
                {
                    SelectProduts.Add(Tog.name, null);
                }
                else
                {
                    Tog.isOn = false;
                    UguiNoticeBox.Show("最多可选择" + SelectCount + "款产品");
                }
            }

        }
        else
        {
            if (SelectProduts.Contains(Tog.name))
            {
                SelectProduts.Remove(Tog.name);
            }
        }
        SelectCountText.text = "已选" + SelectProduts.Count + "款产品";
    }

    /// <summary>
    /// Switches on every active toggle in List until the selection reaches SelectCount. The count
    /// only grows if setting isOn reaches Select_Click. With SelectCount -1 the check never
    /// matches, so all active toggles are switched on.
    /// </summary>
    public void AllSelect()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            if (SelectProduts.Count == SelectCount)
            {
                break;
            }
            if (List.GetChild(i).gameObject.activeSelf)
            {
                if (!List.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    List.GetChild(i).GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }

    /// <summary>
    /// Switches off every active toggle that is on; inactive slots are left alone.
    /// </summary>
    public void AllCancel()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            if (List.GetChild(i).gameObject.activeSelf)
            {
                if (List.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    List.GetChild(i).GetComponent<Toggle>().isOn = false;
                }
            }
        }
    }
}
