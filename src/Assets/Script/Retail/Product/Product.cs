/*
 * Builds a two-level product menu from XML menu nodes held by GlobalClass, then shows a paged list
 * of the products under a chosen entry and routes product clicks to a content view or a scene
 * viewer. Start fills the menu data and runs LoadMenu, whose buttons call Menu_Click, which swaps
 * panels and runs GetProduct to filter GlobalClass.Products and hand the matches to ProductPage.
 * ProductPage fills pooled item objects one per frame and, once the server accepts a favorite,
 * raises FavAnim, which Product handles by flying the product image toward the favorites button.
 * Back undoes the panel swap and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;

public class Product : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every Product instance; Product_Click writes the button name here
    /// before checking it, so it holds even ids missing from GlobalClass.Products.
    /// </summary>
    public static string ProductId;
    public ProductPage PPage;
    public GameObject MenuPanel;
    public GameObject ProductPanel;
    public Image DescribeBG;
    public Text DescribeTitle;
    public Text Describe;
    public RectTransform MenuList;
    public GameObject FavoritesBtn;
    public GameObject AnimBlocker;
    public GameObject Blocker;

    public GameObject HelpButton;

    void Start()
    {
        // The menu node list must be filled before LoadMenu iterates GlobalClass.ProductMenuNodes,
        // so this runs before the coroutine starts.
        GlobalClass.SetProductMenuAndContent();
        StartCoroutine(LoadMenu());
        // Lets ProductPage start the fly-to-favorites animation after a successful favorite
        // request.
        PPage.FavAnim += FavAnim;
    }

    /// <summary>
    /// Makes two nested passes over the same node list: a node whose parentid is "6" becomes a
    /// top-level entry named by its tid, and any node whose parentid equals that tid becomes a
    /// child button inside it. For example, tid "12" with parentid "6" creates entry "12", and a
    /// node with parentid "12" lands in that entry's MenuList; nodes one level deeper get no
    /// button.
    /// </summary>
    IEnumerator LoadMenu()
    {
        Blocker.SetActive(true);
        // Waiting one frame lets the blocker appear before the loop starts creating objects.
        yield return 0;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == "6")
            {
                GameObject Menu1 = Instantiate(Resources.Load("Product/Menu1Base")) as GameObject;
                Menu1.name = node.Attributes["tid"].Value;
                Menu1.transform.Find("Title").GetComponent<Text>().text = node.Attributes["title"].Value;
                Menu1.transform.SetParent(MenuList, false);
                foreach (XmlNode node2 in GlobalClass.ProductMenuNodes)
                {
                    if (node2.Attributes["parentid"].Value == Menu1.name)
                    {
                        GameObject Menu2 = Instantiate(Resources.Load("Product/Menu2Base")) as GameObject;
                        Menu2.transform.Find("zhText").GetComponent<Text>().text = node2.Attributes["title"].Value;
                        Menu2.transform.Find("Image").GetComponent<Image>().sprite =
                            ImageTool.LoadSpritByPath(GlobalClass.GetProduct_Path() + "/" + node2.Attributes["thumb"].Value, true);
                        Menu2.transform.SetParent(Menu1.transform.Find("MenuList"), false);
                        // Clicking a child button opens the product list for the menu node it was
                        // built from.
                        Menu2.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            Menu_Click(node2);
                        });
                        // One frame per child button spreads a long menu over many frames; Blocker
                        // stays active until the whole loop ends.
                        yield return 0;
                    }
                }
            }
        }
        Blocker.SetActive(false);
    }

    void Menu_Click(XmlNode _node)
    {
        MenuPanel.SetActive(false);
        ProductPanel.SetActive(true);
        StartCoroutine(GetProduct(_node));
    }

    /// <summary>
    /// Fills the header from the node, collects every product whose ParentId equals the node's tid
    /// and passes them to PPage. It then loads a background image from the local file named by the
    /// node's "lang" attribute. The sprite changes only when the load reports no error, so a failed
    /// load leaves the null sprite that Back sets.
    /// </summary>
    IEnumerator GetProduct(XmlNode node)
    {
        DescribeTitle.text = node.Attributes["title"].Value;
        Describe.text = node.Attributes["summary"].Value;
        // An empty summary hides the whole description box rather than showing an empty one.
        Describe.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(Describe.text));
        ArrayList products = new ArrayList();
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData pd = GlobalClass.Products[key];
            if (pd.ParentId == node.Attributes["tid"].Value)
            {
                products.Add(pd);
            }
        }

        // prodiy "0" makes ISetProduct show the Chinese and English names plus the number; any
        // other value shows only PutieModel.
        PPage.DIYShow = node.Attributes["prodiy"].Value == "0";

        PPage.SetItems(products);
        // The empty-series message appears only after the list has been handed over and a frame
        // has passed.
        yield return 0;

        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "该系列暂无产品", UguiMessageButtonStyle.Ok);
        }

        WWW LoadTexture = new WWW("file://" + GlobalClass.GetProduct_Path() + "/" + node.Attributes["lang"].Value);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            DescribeBG.sprite = ImageTool.CreatSprite(LoadTexture.textureNonReadable);
        }
    }

    /// <summary>
    /// Uses the first node whose tid matches and returns true only if its prodiy is "0"; an unknown
    /// id returns false.
    /// </summary>
    public static bool IsDiyShow(string id)
    {
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                if (node.Attributes["prodiy"].Value == "0")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The button's name is the product id. A product with no Scene, Effect or Video opens
    /// ProductContent; otherwise the scene viewer opens on the canvas that holds the button. The
    /// click is reported to the server only for known ids.
    /// </summary>
    public void Product_Click(GameObject Btn)
    {
        ProductId = Btn.name;

        if (GlobalClass.Products.ContainsKey(ProductId))
        {
            ProductData pd = GlobalClass.Products[ProductId];
            if (pd.Scene == null && pd.Effect == null && pd.Video == null)
            {
                ProductContent.Show(Btn.name);
            }
            else
            {
                SceneVRCtontroller.Show(new string[] { ProductId }, GetCanvas(Btn.GetComponent<RectTransform>()).gameObject);
            }
            SendMessageToServer.SendProductClickMessage(Btn.name);
        }
    }

    /// <summary>
    /// Clearing the sprite and the items lets the next GetProduct start from an empty page.
    /// </summary>
    public void Back()
    {
        MenuPanel.SetActive(true);
        ProductPanel.SetActive(false);
        DescribeBG.sprite = null;
        PPage.ClearItems();
    }

    public void ShowJSQ()
    {
        JSQView.Show();
    }

    /// <summary>
    /// Only Loginway "1" is treated as online; every other value shows the offline message.
    /// </summary>
    public void Favorites_Click()
    {
        if (UserDataHelper.Loginway == "1")
        {
            GetFavorites();
        }
        else
        {
            UguiMessageBox.Show("提示", "当前是离线登录状态，请打开网络并重新登录！");
        }
    }

    /// <summary>
    /// Posts "Get_Userfavorite" with user and brand, and expects XML whose root "note" has one
    /// child per favorite with id and proid attributes. Each child becomes a ProductFavoriteData in
    /// reply order. The waiting box is closed first in both outcomes.
    /// </summary>
    void GetFavorites()
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "Get_Userfavorite");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("brandid", UserDataHelper.Brand);

        WWW www = new WWW(GlobalClass.NetworkApi, form);

        UguiWaitingBox.Show("获取数据...", www, WWWResult =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(WWWResult.text);
                XmlNodeList nodelist = xd.SelectSingleNode("note").ChildNodes;
                ArrayList AL = new ArrayList();
                foreach (XmlNode node in nodelist)
                {
                    AL.Add(new ProductFavoriteData(node.Attributes["id"].Value, node.Attributes["proid"].Value));
                }
                ProductFavorites.Show(AL);
            }
            else
            {
                UguiMessageBox.Show("提示", "获取失败，请重试");
            }
        });
    }

    public void QRShow()
    {

    }

    /// <summary>
    /// Converts the favorites button and the tapped item to screen points through the canvas
    /// camera, places a FavObject clone at the item's spot in canvas space, and tweens it to the
    /// button while shrinking it. Duration is distance times 0.001, clamped to 0.5 to 1 second: 300
    /// units gives 0.5s, 800 gives 0.8s, 2000 gives 1s.
    /// </summary>
    public void FavAnim(Sprite sprite, Transform tf)
    {
        Debug.Log("playanim");
        // AnimBlocker is released on every path: on tween completion or when either point
        // conversion fails.
        AnimBlocker.SetActive(true);
        Vector2 p1, p2;
        Canvas CV = GetCanvas(FavoritesBtn.GetComponent<RectTransform>());
        p1 = RectTransformUtility.WorldToScreenPoint(CV.worldCamera, FavoritesBtn.transform.position);
        p2 = RectTransformUtility.WorldToScreenPoint(CV.worldCamera, tf.position);
        Vector2 DownPoint;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(CV.GetComponent<RectTransform>(), p2, CV.worldCamera, out DownPoint))
        {
            GameObject Image = Instantiate(Resources.Load("Product/FavObject")) as GameObject;
            Image.transform.Find("Image").GetComponent<Image>().sprite = sprite;
            Image.transform.SetParent(CV.transform, false);
            Image.transform.localScale = Vector3.one;
            Image.GetComponent<RectTransform>().anchoredPosition = DownPoint;

            Vector2 p;

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), p1, CV.worldCamera, out p))
            {
                float dis = Vector2.Distance(p, DownPoint);
                float time = dis * 0.001f;
                time = Mathf.Clamp(time, 0.5f, 1.0f);

                Image.GetComponent<RectTransform>().DOAnchorPos(p, time);
                // Both tweens use the same duration, so the image vanishes as it arrives; only
                // this one's completion destroys the clone.
                Image.transform.DOScale(0, time).OnComplete(() =>
                {
                    Destroy(Image);
                    AnimBlocker.SetActive(false);
                    UguiNoticeBox.Show("关注成功");
                });
            }
            else
            {
                AnimBlocker.SetActive(false);
            }
        }
        else
        {
            AnimBlocker.SetActive(false);
        }

    }

    public void Help_Click()
    {
        HelpController.HelpShow("ProductHelp");
    }

    public void PrintListShow()
    {
        PrintListController.Show();
    }

    public void ShowShopCar()
    {
        ShopCarController.Show();
    }

    /// <summary>
    /// "diyButton" stores the recognized id in LoadProduct.ProductId for later DIY use, "callBack"
    /// opens that product's content, and any other action is ignored.
    /// </summary>
    public void Cloud_Click()
    {
        CloudController.Show((action, result) =>
        {
            switch (action)
            {
                case "diyButton":
                    LoadProduct.ProductId = result;
                    UguiNoticeBox.Show("识别到可用产品，选择场景后可直接使用产品进行DIY");
                    break;
                case "callBack":
                    ProductContent.Show(result);
                    break;
            }
        });
    }

    void OnDestroy()
    {
        // Unity's object truth test is false for a null or destroyed controller, so only a live
        // one is destroyed.
        if (NFC_USB.NFCController.Init)
        {
            Destroy(NFC_USB.NFCController.Init.gameObject);
        }
    }

    /// <summary>
    /// Checks the transform itself, then its parent, then recurses from the parent upward; returns
    /// null for a null input, a root without a Canvas, or a parent lacking a RectTransform.
    /// </summary>
    Canvas GetCanvas(RectTransform rt)
    {
        if (rt == null)
        {
            return null;
        }
        if (rt.GetComponent<Canvas>() != null)
        {
            return rt.GetComponent<Canvas>();
        }
        if (rt.parent == null)
        {
            return null;
        }
        if (rt.parent.GetComponent<Canvas>())
        {
            return rt.parent.GetComponent<Canvas>();
        }
        return GetCanvas(rt.parent.GetComponent<RectTransform>());
    }
}

public class ProductPage : PageListBase
{
    /// <summary>
    /// 产品列表间的间距的最大值
    /// </summary>
    public float MaxSpacingY = 40;
    /// <summary>
    /// Set by Product before SetItems, so it applies to the whole page being filled.
    /// </summary>
    public bool DIYShow = true;
    /// <summary>
    /// Raised with the item's sprite and image transform after the server confirms a favorite.
    /// </summary>
    public event UnityAction<Sprite, Transform> FavAnim;
    /// <summary>
    /// 使用一个Item的名字来表示该Item是空的
    /// </summary>
    /// <param name="Item"></param>
    public override void ClearItem(GameObject Item)
    {
        // A reused slot is hidden and emptied so nothing from the previous product shows through.
        Item.SetActive(false);
        Item.name = "object";
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("ProductNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units left over AnimSpeed before the page change continues.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(() =>
        {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Mirror of NextPageAnimation, sliding right.
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() =>
        {
            Complete();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Stopping by name ends a fill still running from an earlier page, so two fills never
        // write the same slots; the string form is needed because only coroutines started by name
        // can be stopped by name.
        StopCoroutine("ISetProduct");
        StartCoroutine("ISetProduct", Items);
    }

    /// <summary>
    /// Writes item i into slot i, one slot per frame, so GameObjectItems needs at least Items.Count
    /// entries. The slot is named with the product id, which Product_Click and Collection_Click
    /// read back.
    /// </summary>
    IEnumerator ISetProduct(ArrayList Items)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            ProductData data = (ProductData)Items[i];
            Debug.Log(data.MinPath);
            GameObjectItems[i].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(data.MinXGPath, true);
            // Offline login ("0") or Role "5" hides the favorite button.
            if (UserDataHelper.Loginway == "0" || UserDataHelper.Role == "5")
            {
                GameObjectItems[i].transform.Find("Collection").gameObject.SetActive(false);
            }
            else
            {
                GameObjectItems[i].transform.Find("Collection").gameObject.SetActive(true);
            }

            GameObjectItems[i].name = data.Id;
            if (DIYShow)
            {
                GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = data.ZHName + " " + data.USName;
                GameObjectItems[i].transform.Find("ProductNumber").GetComponent<Text>().text = data.Number;
            }
            else
            {
                GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = data.PutieModel;
            }

            GameObjectItems[i].SetActive(true);
            yield return 0;
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        // Frees sprites from the previous page that no slot still references.
        Resources.UnloadUnusedAssets();
    }

    public void Collection_Click(GameObject Item)
    {
        // A synthetic pointer-exit clears the item's hover state before the request begins.
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        string pid = Item.name;
        Image Pimage = Item.transform.Find("ProductImage").GetComponent<Image>();
        UpdateCollection(pid, Pimage.sprite, Pimage.transform);
    }

    /// <summary>
    /// Posts "Add_Userfavorite" and splits the reply on '*'. "1" plays the animation, and "-1"
    /// shows the text after the star, so "-1*msg" shows "msg". Other codes do nothing.
    /// </summary>
    void UpdateCollection(string Pid, Sprite sprit, Transform TF)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "Add_Userfavorite");
        form.AddField("proid", Pid);
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("brandid", UserDataHelper.Brand);


        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("关注中...", www, WWWResult =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] str = WWWResult.text.Split('*');
                switch (str[0])
                {
                    case "1":
                        FavAnim(sprit, TF);
                        break;
                    case "-1":
                        UguiNoticeBox.Show(str[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "添加失败，请检查网络连接");
            }
        });
    }
}
