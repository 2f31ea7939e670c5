/*
 * Builds the product-picking side panel of a Unity UI from the menu nodes in
 * GlobalClass.ProductMenuNodes and the product records in GlobalClass.Products, instantiating
 * toggle prefabs into two series lists, a product list and an N-face list. A series toggle either
 * drills one level deeper into the second series list or starts GetProduct, which fills
 * ProductList; clicking a product loads its full image into TextureController.UserTexture or, when
 * other products have the parent id "N"+id, first lists those faces. Each list-building coroutine
 * records the XilieName (or SelectProductId) it was started for and stops adding tiles once that
 * shared field changes, so a newer selection wins. The class also lists saved combination and
 * corner-line images from disk, runs name and image searches, and deletes imported products
 * locally or user products through a server request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
//产品资源的加载
public class LoadProduct : MonoBehaviour
{
    /// <summary>
    /// 单面系列层 一
    /// </summary>
    public GameObject XiLie1;
    /// <summary>
    /// 单面系列列表
    /// </summary>
    public RectTransform XiLie1List;
    /// <summary>
    /// 产品列表
    /// </summary>
    public RectTransform ProductList;
    /// <summary>
    /// 单面系列层 二
    /// </summary>
    public GameObject XiLie2;
    /// <summary>
    /// 单面系列列表
    /// </summary>
    public RectTransform XiLie2List;
    /// <summary>
    /// 一面系列名字
    /// </summary>
    [NonSerialized]
    public string XilieName;
    /// <summary>
    /// 系列一 的id
    /// </summary>
    public string XiLie1Pid = "6";
    /// <summary>
    /// 系列二 的父ID
    /// </summary>
    private string XiLiePid= String.Empty;
    /// <summary>
    /// 用户类型
    /// </summary>
    public string ProductType = "public";
    //模式
    public Dictionary<string, string> modeList;
    /// <summary>
    /// 是否有N面
    /// </summary>
    public bool IsNFace;
    /// <summary>
    /// Panel that holds NFaceList; it is shown only while a product with N faces is selected, and
    /// it is hidden again by GetProduct, LoadYunProduct, CancelSelect and by clicks on products
    /// without faces.
    /// </summary>
    public GameObject NFace;
    /// <summary>
    /// 一石N面的容器
    /// </summary>
    public RectTransform NFaceList;
    [Header("一石N面")]
    List<ProductData> NFaceDatas = new List<ProductData>();
    /// <summary>
    /// Id of the last clicked product. LoadNFace compares it with the id it was started for to stop
    /// early, and Product_Click uses it to skip rebuilding the face list when the same N-face
    /// product is clicked again.
    /// </summary>
    string SelectProductId;
    /// <summary>
    /// True while the product list comes from a search (GetSelectProduct, ISearchImage) rather than
    /// from a series; GetBigProduct then rebuilds modeList from the clicked product's own parent,
    /// and series clicks reset it to false.
    /// </summary>
    bool IsSelect=false;
    //单例化
    public static LoadProduct LoadProductObject;

    /// <summary>
    /// The singleton is assigned in Awake so that other scripts can reach it from their own Start
    /// or later callbacks.
    /// </summary>
    private void Awake()
    {
        LoadProductObject = this;
    }
    private void Start()
    {
        // Building the first series level starts as soon as the scene runs, which also loads the
        // products of the first entry.
        CreatXiLie1();
    }
    /// <summary>
    /// 创建系列一
    /// </summary>
    void CreatXiLie1()
    {
        // XiLiePid starts at the root id so BackProXilie has a level to climb from.
        XiLiePid = XiLie1Pid;
        StartCoroutine(GetXiLie1());
    }
    
    
    /// <summary>
    /// 获取所有的子菜单
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetChildMenu(string id)
    {
        // Follows only the first child at each level until a node has no children and returns that
        // deepest tid. Example: "6" has first child "12", whose first child "30" has none, so the
        // result is "30"; an id with no children returns itself.
        string suroundingMenu = string.Empty;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                suroundingMenu = GetChildMenu(node.Attributes["tid"].Value);
                // Only the first matching child is followed; its siblings are never visited.
                break;
            }
        }
        if (suroundingMenu == string.Empty)
        {
            suroundingMenu = id;
        }
        return suroundingMenu;
    }

    /// <summary>
    /// 根据ID获取相应的类型
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    string GetTypeByID(string id)
    {
        // Returns the protype attribute of the node whose tid equals id, or an empty string when
        // no node matches.
        string _type = string.Empty;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                _type = node.Attributes["protype"].Value;
                break;
            }
        }
        return _type;
    }
    /// <summary>
    /// 获取 系列 一
    /// </summary>
    IEnumerator GetXiLie1()//XiLie1Pid
    {
        // Adds one series toggle per menu node whose parent is XiLie1Pid and whose prodiy is "0",
        // yielding a frame after each so the UI stays responsive, then appends the optional
        // custom-product toggle and the folder-import toggle.
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == XiLie1Pid&&node.Attributes["prodiy"].Value=="0")
            {
                GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                // The toggle's object name carries the menu tid; the click handlers read Tog.name
                // as the series id.
                product.name = node.Attributes["tid"].Value;
                product.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                product.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
                //父类为 ContentList
                product.GetComponent<RectTransform>().SetParent(XiLie1List, false);
                // Scale is reset after parenting because the prefab lands under a scaled canvas.
                product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Switched off before the click handler is attached, so setting it does not
                // trigger XiLie1_Click.
                product.GetComponent<Toggle>().isOn = false;
                product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie1_Click);
                yield return null;
            }
        }
        //自定义产品
        if (UserDataHelper.Permissions.Substring(1, 1) == "1" && UserDataHelper.Role != "5")
        {
            GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
            // Named after GlobalClass.UserProductPid so selecting it loads user products, and
            // GetProduct then attaches the long-press delete handler to each tile.
            product.name = GlobalClass.UserProductPid;
            product.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = "自定义产品";
            product.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
            //父类为 ContentList
            product.GetComponent<RectTransform>().SetParent(XiLie1List, false);
            product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            product.GetComponent<Toggle>().isOn = false;
            product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie1_Click);
        }
        //文件夹导入
        GameObject DirProduct = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
        // The name "Dir" is the series id for imported products; GetProduct shows a delete button
        // on tiles of that series.
        DirProduct.name = "Dir";
        DirProduct.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = "文件夹导入";
        DirProduct.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
        DirProduct.GetComponent<RectTransform>().SetParent(XiLie1List, false);
        DirProduct.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        DirProduct.GetComponent<Toggle>().isOn = false;
        DirProduct.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie1_Click);
        //刷新当前的产品列表
        //XilieName 为 />id
        string id = XiLie1List.GetChild(0).name;
        //XilieName是需要读取的菜单子栏目的TID
        XilieName = GetChildMenu(id);
        //获取模式列表
        modeList = GetModeList(XilieName);
        //生成通用模式的菜单
        UIController.UIObject.CreatIrregularList();
        //加载产品
        yield return StartCoroutine(GetProduct(XilieName));
    }
   
    /// <summary>
    /// 云端的产品列表
    /// </summary>
    /// <param name="Tog"></param>
    void YunXiLie_Click(Toggle Tog)
    {
        // A toggle that is on cannot be clicked again, which prevents reloading the same list; it
        // becomes clickable once another toggle in the group takes over.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            // A null modeList means the mode menu built by CreatIrregularList has no series modes.
            modeList = null;
            UIController.UIObject.CreatIrregularList();
            StartCoroutine(LoadYunProduct(Tog.name));
        }
    }

    /// <summary>
    /// Lists products named in List.xml under the user's cloud folder; each child's cid attribute
    /// is looked up in GlobalClass.Products and only records with a non-empty PavPath get a tile.
    /// </summary>
    IEnumerator LoadYunProduct(string ParentId)
    {
        XilieName = ParentId;
        string XMLPath = GlobalClass.GetUser_CloudPath() + "/List.xml";
        //文件不存在
        if (!File.Exists(XMLPath))
        {
            // A missing file is created with an empty note root, so the load below always has
            // something to read.
            string Init = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, Init);
        }
        XmlDocument XDT = new XmlDocument();
        XDT.XmlResolver = null;
        try
        {
            XDT.Load(XMLPath);
        }
        catch
        {
            string Init = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, Init);
            XDT.LoadXml(Init);
        }
        XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;
        //清空容器
        ClearList(NFaceList);
        NFace.SetActive(false);
        ClearList(ProductList);
        // The grid component is disabled while tiles are added and re-enabled at the tenth tile or
        // at the end, so it does not lay out a list that is still growing.
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        // Resets scrolling to the top of the new list.
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;
        foreach (XmlNode node in nodes)
        {
            string pid = node.Attributes["cid"].Value;
            ProductData data = GlobalClass.Products[pid];
            if (!string.IsNullOrEmpty(data.PavPath))
            {
                
                string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
                //如果系列没被改变
                if (XilieName == ParentId)
                {
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    //绑定数据
                    ProductObject.name = data.Id;
                   
                    if (GetNFace(data.Id))
                    {
                        // Products with N faces get the face icon and lose their drag behaviour,
                        // so they are clicked to open the faces rather than dragged onto the
                        // surface.
                        ProductObject.transform.Find("MainPanel/NFaceIco").gameObject.SetActive(true);
                        Destroy(ProductObject.GetComponent<ProductDrag>());
                    }
                    ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList, false);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();

                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                    // Reaching ten tiles enables the grid early so the visible part is laid out
                    // before the rest finishes.
                    if (ProductList.childCount == 10) { ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true; }
                    yield return null;
                }
                else
                {
                    IsBreak = true;
                    break;
                }
            }
        }
        // If the loop was cut short the grid stays disabled here, because the coroutine that
        // replaced this one manages it.
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled&& IsBreak == false)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }
    /// <summary>
    /// 系列一栏目的点击方法
    /// </summary>
    /// <param name="Tog"></param>
    void XiLie1_Click(Toggle Tog)
    {
        // A toggle for a series with no child series loads its products; one with child series
        // opens the second series level.
        if (Tog.isOn)
        {
            //选择产品
            if (!IsHaveMenuTwo(Tog.name))
            {
                // A series click replaces any search result, so the list is no longer treated as a
                // search.
                IsSelect = false;
                modeList = GetModeList(Tog.name);
                //生成通用模式的菜单
                UIController.UIObject.CreatIrregularList();
                //当前按钮设为不可交互
                Tog.interactable = false;
                //同时做个记录，系列全局唯一变量
                XilieName = Tog.name;
                //加载选择的系列
                StartCoroutine(GetProduct(XilieName));
            }
            else
            {
                //选择系列
                XiLiePid = Tog.name;
                // The clicked id becomes XiLiePid so BackProXilie knows which level to return
                // from.
                CreatXiLie2(XiLiePid);
                // The branch toggle is switched back off so it does not stay selected and can be
                // clicked again after returning.
                Tog.isOn = false;
            }
        }
        else
        {
            // A toggle turned off by the group becomes clickable again.
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 判断是否有带有子栏目
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    bool IsHaveMenuTwo(string id)
    {
        // True when any menu node names id as its parent; prodiy is not checked here, so a series
        // counts as a branch even if GetXiLie2 would show none of its children.
        bool flag = false;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }
    /// <summary>
    /// 根据id查询子栏目
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Dictionary<string, string> GetModeList(string id)
    {
        // Reads the comma-separated proputie attribute of the node with this tid into a dictionary
        // whose keys and values are the same mode names, skipping repeats. Example: "a,b,a" gives
        // {a:a, b:b}.
        Dictionary<string, string> _list = new Dictionary<string, string>();
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                string[] list = node.Attributes["proputie"].Value.Split(',');
                for (int i = 0; i < list.Length; i++)
                {
                    if (!_list.ContainsKey(list[i]))
                    {
                        _list.Add(list[i], list[i]);
                    }
                }
                // Only the first node with this tid is read.
                break;
            }
        }
        if (_list.Count == 0)
        {
            // No matching node yields null rather than an empty dictionary; callers set modeList
            // to this value directly.
            _list = null;
        }
        return _list;
    }
    /// <summary>
    /// 创建系列二
    /// </summary>
    /// <param name="id"></param>
    void CreatXiLie2(string id)
    {
        // The two series levels share the panel, so level one is hidden while level two is shown.
        XiLie1.gameObject.SetActive(false);
        XiLie2.gameObject.SetActive(true);
        StartCoroutine(GetXiLie2(id));
    }
    /// <summary>
    /// 获取二级系列
    /// </summary>
    IEnumerator GetXiLie2(string id)
    {
        // ClearList destroys the old entries and the following frame wait lets those Destroy calls
        // take effect before new toggles are added.
        ClearList(XiLie2List);
        yield return null;
        // Scroll position is reset so a deeper level opens at its start.
        XiLie2List.anchoredPosition = new Vector2(0, 0);
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            // Same filter as level one: children of id whose prodiy is "0".
            if (node.Attributes["parentid"].Value == id&&node.Attributes["prodiy"].Value == "0")
            {
                GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                product.name = node.Attributes["tid"].Value;
                product.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                product.GetComponent<Toggle>().group = XiLie2List.GetComponent<ToggleGroup>();
                //父类为 ContentList
                product.GetComponent<RectTransform>().SetParent(XiLie2List, false);
                product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Level-two toggles use XiLie2_Click, which reuses this same list for still deeper
                // levels.
                product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie2_Click);
                yield return null;
            }
        }
    }
    /// <summary>
    /// 二级系列按钮的点击方法
    /// </summary>
    /// <param name="Tog"></param>
    void XiLie2_Click(Toggle Tog)
    {
        // Mirrors XiLie1_Click: a leaf loads its products, a branch rebuilds this same
        // second-level list with its children.
        if (Tog.isOn)
        {
            //选择产品
            if (!IsHaveMenuTwo(Tog.name))
            {
                IsSelect = false;
                modeList = GetModeList(Tog.name);
                //生成通用模式的菜单
                UIController.UIObject.CreatIrregularList();
                //当前按钮设为不可交互
                Tog.interactable = false;
                //同时做个记录，系列全局唯一变量
                XilieName = Tog.name;
                //加载选择的系列
                StartCoroutine(GetProduct(XilieName));
            }
            else
            {
                //选择系列
                XiLiePid = Tog.name;
                CreatXiLie2(XiLiePid);
                Tog.isOn = false;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 获取父栏目
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    string GetXiliePid(string id)
    {
        string pid = string.Empty;
        // Falls back to the root id when no node has this tid, so going back from an unknown id
        // returns to level one.
        pid = XiLie1Pid;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                pid = node.Attributes["parentid"].Value;
                break;
            }
        }
        return pid;
    }
    /// <summary>
    /// 返回上一级系列
    /// </summary>
    public void BackProXilie()
    {
        // Climbs one level. Example: XiLiePid "20" whose parent is "6" (the root) hides level two
        // and shows level one; if the parent is "15", level two is rebuilt with the children of
        // "15".
        string pid = GetXiliePid(XiLiePid);
        XiLiePid = pid;
        if (pid == XiLie1Pid)
        {
            XiLie2.SetActive(false);
            // Scrolling is stopped and reset so level two opens at the top next time.
            XiLie2.transform.Find("ScrollView").GetComponent<ScrollRect>().velocity = Vector2.zero;
            XiLie2List.anchoredPosition = new Vector2(XiLie2List.anchoredPosition.x, 0);
            XiLie1.SetActive(true);
        }
        else
        {
            CreatXiLie2(pid);
        }
    }
    /// <summary>
    /// 创建自定义画面
    /// </summary>
    /// <param name="Tog"></param>
    void CreatZDYHP(Toggle Tog)
    {
        // Handler for a saved-combination series toggle; it reads the image folder only if the
        // folder exists, otherwise it shows a notice that nothing has been saved.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            //同时做个记录，系列全局唯一变量
            XilieName = Tog.name;
            //遍历自定义画面文件夹
            if (Directory.Exists(GlobalClass.GetZDYHP_Path()))
            {
                // Started by name, which is how both this handler and RefreshZDYHP start the same
                // coroutine.
                StartCoroutine("GetZDYHP");
            }
            else
            {
                UguiMessageBox.Show("提醒", "您还未保存组合方案");
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
    public void RefreshZDYHP()
    {
        // Setting XilieName first lets the guard inside GetZDYHP pass for every file.
        XilieName = "ZDYHP";
        StartCoroutine("GetZDYHP");
    }

    IEnumerator GetZDYHP()
    {
        // The grid is disabled before the list is rebuilt; this coroutine does not enable it
        // again.
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        yield return null;
        //获取文件夹下所有文件
        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZDYHP_Path());
        FileInfo[] images = dir.GetFiles();
        WWW LoadTexture = null;
        // The old list is cleared only when the folder has files; an empty folder shows a notice
        // and then clears the list.
        if (images.Length > 0)
        {
            ClearList(ProductList);
            foreach (FileInfo temp in images)
            {
                //加载文件
                if (temp.Extension == ".jpg" || temp.Extension == ".png")
                {
                    // Each image is read through a file URL and the coroutine waits for the load
                    // before building its tile.
                    LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        //如果机关选择已经改变
                        if (XilieName == "ZDYHP")
                        {
                            GameObject Product = Instantiate(Resources.Load("Prefabs/ZDYHPProduct")) as GameObject;
                            // The tile's name is the file name; the click and delete handlers
                            // rebuild paths from it.
                            Product.name = temp.Name;
                            Texture2D SelectTexture = LoadTexture.texture;
                            // The thumbnail is produced by ImageTool from the loaded texture with
                            // a 70 by 70 size.
                            Product.GetComponent<RectTransform>().Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(SelectTexture, 70, 70, true, true, false);
                            Product.GetComponent<RectTransform>().SetParent(ProductList, false);
                            Product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                            //设置选中项为false
                            Product.GetComponent<Toggle>().isOn = false;
                            Product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                            Product.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                            Product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(ZDYHP_Click);
                            Product.GetComponent<RectTransform>().Find("DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteZDYHP_Click);
                            SelectTexture = null;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // One frame passes per file, including skipped and failed ones.
                yield return null;
            }
            LoadTexture = null;
            // Releases assets no longer referenced once the loop ends.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            UguiMessageBox.Show("提醒", "您还未保存组合方案");
            ClearList(ProductList);
        }
    }
    void ZDYHP_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The tile name is the image file name, which GetBigZDYHP uses to find and label the
            // texture.
            StartCoroutine(GetBigZDYHP(Tog.name));
        }
    }

    IEnumerator GetBigZDYHP(string name)
    {
        if (UIController.UIObject.IsSelect != null)
        {
            UIController.UIObject.IsSelect.isOn = false;
        }
        try
        {
            ProductType = name.Split('.')[0].Split('@')[2];
        }
        catch
        {
            ProductType = "public";
        }
        // The bottom blocker is hidden regardless of the parsed type.
        IsPublic(true);
        // The file is reloaded only when a different combination is selected; the selected name is
        // the combination prefix plus the file name without extension.
        if (TextureController.UserTexture.SelectTextureName != "组合铺贴@" + name.Split('.')[0])
        {
            WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetZDYHP_Path() + "/" + name));
            yield return LoadTexture;
            if (String.IsNullOrEmpty(LoadTexture.error))
            {
                int LoadTextureWidth = LoadTexture.texture.width;
                int LoadTextureHeight = LoadTexture.texture.height;
                TextureController.UserTexture.SelectTextureName = "组合铺贴@" + name.Split('.')[0];

                TextureController.UserTexture.SetSelectTexture(ImageTool.ApplyTextureByTexture(LoadTexture.texture), LoadTextureWidth, LoadTextureHeight);
                // Marks the combination as having a new texture after the texture is set.
                CombinationClass.CmbObject.IsChangedTexture = true;
            }
            LoadTexture = null;
            Resources.UnloadUnusedAssets();
        }
        // The texture change is applied even when the file load failed or was skipped.
        DIYProcess.Init.ChangeTexture(ProductType);
    }

    void DeleteZDYHP_Click(Button btn)
    {
        // The tile's object name is the file name, so the path points at the image shown by this
        // tile.
        string path = GlobalClass.GetZDYHP_Path()+ "/" + btn.transform.parent.name;
        File.Delete(path);
        Destroy(btn.transform.parent.gameObject);
        // Releases the deleted tile's assets.
        Resources.UnloadUnusedAssets();
    }

    void IsPublic(bool Public)
    {
        // Passing true only hides the blocker; false shows it, hides BottomMiddle, makes four
        // bottom toggles clickable again, turns off the Irregular, Combination and Pinhua toggles
        // and cancels those three modes.
        if (Public)
        {
            UIController.UIObject.BottomBlocker.SetActive(false);
        }
        else
        {
            UIController.UIObject.BottomBlocker.SetActive(true);
            UIController.UIObject.BottomMiddle.SetActive(false);
            UIController.UIObject.BottomList.Find("Convention").GetComponent<Toggle>().interactable = true;
            UIController.UIObject.BottomList.Find("Irregular").GetComponent<Toggle>().interactable = true;
            UIController.UIObject.BottomList.Find("Irregular").GetComponent<Toggle>().isOn = false;

            UIController.UIObject.BottomList.Find("Combination").GetComponent<Toggle>().interactable = true;
            UIController.UIObject.BottomList.Find("Combination").GetComponent<Toggle>().isOn = false;

            UIController.UIObject.BottomList.Find("Pinhua").GetComponent<Toggle>().interactable = true;
            UIController.UIObject.BottomList.Find("Pinhua").GetComponent<Toggle>().isOn = false;
            UIController.UIObject.Irregular_Canel();
            UIController.UIObject.Pinhua_Canel();
            UIController.UIObject.Combination_Canel();
        }
    }
    

    #region 转角波导线
    /// <summary>
    /// 创建转角波导线
    /// </summary>
    /// <param name="Tog"></param>
    void CreatZJBDX(Toggle Tog)
    {
        // Same flow as CreatZDYHP but for the corner-line folder and its own notice.
        if (Tog.isOn)
        {
            //当前按钮设为不可交互
            Tog.interactable = false;
            //同时做个记录，系列全局唯一变量
            XilieName = Tog.name;
            //遍历自定义画面文件夹
            if (Directory.Exists(GlobalClass.GetZJBDX_Path()))
            {
                StartCoroutine("GetZJBDX");
            }
            else
            {
                UguiMessageBox.Show("提醒", "您还未保存转角波导线方案");
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// Same as GetZDYHP for the corner-line folder, except the tile uses the ZJBDXProduct prefab,
    /// the sprite is made without resizing, and the guard compares XilieName with "ZJBDX".
    /// </summary>
    IEnumerator GetZJBDX()
    {
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        yield return null;
        //获取文件夹下所有文件
        DirectoryInfo dir = new DirectoryInfo(GlobalClass.GetZJBDX_Path());
        FileInfo[] images = dir.GetFiles();
        WWW LoadTexture = null;
        if (images.Length > 0)
        {
            ClearList(ProductList);
            foreach (FileInfo temp in images)
            {
                //加载文件
                if (temp.Extension == ".jpg" || temp.Extension == ".png")
                {
                    LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        //如果机关选择已经改变
                        if (XilieName == "ZJBDX")
                        {
                            GameObject Product = Instantiate(Resources.Load("Prefabs/ZJBDXProduct")) as GameObject;
                            Product.name = temp.Name;
                            Texture2D SelectTexture = LoadTexture.texture;
                            // CreatSprite builds the sprite from the full loaded texture;
                            // ZJBDX_Click later reads this texture back.
                            Product.GetComponent<RectTransform>().Find("ProductImage").GetComponent<Image>().sprite = ImageTool.CreatSprite(LoadTexture.texture);
                            Product.GetComponent<RectTransform>().SetParent(ProductList, false);
                            Product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                            //设置选中项为false
                            Product.GetComponent<Toggle>().isOn = false;
                            Product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                            Product.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                            Product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(ZJBDX_Click);
                            Product.GetComponent<RectTransform>().Find("DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteZJBDX_Click);
                            SelectTexture = null;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                yield return null;
            }
            // Drops the reference to the last load before unloading unused assets.
            LoadTexture = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            UguiMessageBox.Show("提醒", "您还未保存转角波导线方案");
            ClearList(ProductList);
        }
    }

    void ZJBDX_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Any toggle UIController holds as selected is switched off before the texture
            // changes.
            if (UIController.UIObject.IsSelect != null)
            {
                UIController.UIObject.IsSelect.isOn = false;
            }
            // Corner-line images are always handled as public products.
            ProductType = "public";
            IsPublic(true);
            if (UIController.UIObject.IsSelect != null)
            {
                UIController.UIObject.IsSelect.isOn = false;
            }
            // Uses the texture already held by the tile's sprite instead of rereading the file.
            if (TextureController.UserTexture.SelectTextureName != "组合铺贴@" + Tog.name.Split('.')[0])
            {
                Texture2D LoadTexture = Tog.GetComponent<RectTransform>().Find("ProductImage").GetComponent<Image>().sprite.texture;
                int LoadTextureWidth = LoadTexture.width;
                int LoadTextureHeight = LoadTexture.height;
                // The selected name is updated only when the tile name contains "@"; otherwise the
                // previous name stays.
                if (Tog.name.Contains("@"))
                {
                    TextureController.UserTexture.SelectTextureName = "组合铺贴@" + Tog.name.Split('.')[0];
                }
                TextureController.UserTexture.SetSelectTexture(ImageTool.ApplyTextureByTexture(LoadTexture), LoadTextureWidth, LoadTextureHeight);
                CombinationClass.CmbObject.IsChangedTexture = true;
            }
            DIYProcess.Init.ChangeTexture(ProductType);
        }
    }

    void DeleteZJBDX_Click(Button btn)
    {
        // The tile's parent name is the file name, as set in GetZJBDX.
        string path = GlobalClass.GetZJBDX_Path()+"/"+btn.transform.parent.name;
        File.Delete(path);
        Destroy(btn.transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void RefreshZJBDX()
    {
        // Setting XilieName first lets the guard in GetZJBDX pass.
        XilieName = "ZJBDX";
        StartCoroutine("GetZJBDX");
    }
    #endregion

    /// <summary>
    /// Destroy is deferred, so childCount stays constant during the loop and every child is
    /// visited; DetachChildren then empties the container at once, so childCount reads zero
    /// immediately for the ten-tile checks that follow.
    /// </summary>
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 加载产品
    /// </summary>
    /// <param name="parentid"></param>
    /// <returns></returns>
    IEnumerator GetProduct(string parentid)
    {
        //清空容器
        ClearList(NFaceList);
        // Any open N-face list is cleared and hidden before a new product list is shown.
        NFace.SetActive(false);
        ClearList(ProductList);
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;
        // A non-empty static ProductId shows only that product, with the mode menu built from its
        // parent series; otherwise every product of parentid is listed.
        if (ProductId != string.Empty)
        {
            //只加载指定的产品
            if (GlobalClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.Products[ProductId];
                //获取模式列表
                modeList = GetModeList(data.ParentId);
                //生成通用模式的菜单
                UIController.UIObject.CreatIrregularList();
                string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
                GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                // Tiles in the user-product series get a long-press handler that offers deletion.
                if (parentid == GlobalClass.UserProductPid)
                {
                    ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                }
                ProductObject.name = data.Id;
                if (GetNFace(data.Id))
                {
                    ProductObject.transform.Find("MainPanel/NFaceIco").gameObject.SetActive(true);
                    Destroy(ProductObject.GetComponent<ProductDrag>());
                }
                ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                ProductObject.GetComponent<RectTransform>().SetParent(ProductList, false);
                ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                ProductObject.GetComponent<Toggle>().isOn = false;
                ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();

                ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
            }
        }
        else
        {
            // Lists every product whose ParentId equals parentid and whose PavPath is set, in the
            // dictionary's enumeration order.
            foreach (string key in GlobalClass.Products.Keys)
            {
                ProductData data = GlobalClass.Products[key];
                if (data.ParentId == parentid && !string.IsNullOrEmpty(data.PavPath))
                {
                    string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
                    //如果系列没被改变
                    if (parentid == XilieName)
                    {
                        GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                        if (parentid == GlobalClass.UserProductPid)
                        {
                            ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                        }
                        //绑定数据
                        ProductObject.name = data.Id;
                        if (GetNFace(data.Id))
                        {
                            ProductObject.transform.Find("MainPanel/NFaceIco").gameObject.SetActive(true);
                            Destroy(ProductObject.GetComponent<ProductDrag>());
                        }
                        //导入的产品可删除
                        if (parentid == "Dir")
                        {
                            ProductObject.transform.Find("DeleteBtn").gameObject.SetActive(true);
                            ProductObject.GetComponent<UIEvent>().OnClick += new UIEvent.UnityUIHandle<GameObject>(DeleteDirProduct);
                        }
                        ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                        ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                        ProductObject.GetComponent<RectTransform>().SetParent(ProductList, false);
                        ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                        ProductObject.GetComponent<Toggle>().isOn = false;
                        ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();

                        ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                        ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                        // Ten tiles enable the grid early, as in LoadYunProduct.
                        if (ProductList.childCount == 10) { ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true; }
                        yield return null;
                    }
                    else
                    {
                        IsBreak = true;
                        break;
                    }
                }
            }
        }
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && IsBreak == false)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
        // ProductId is cleared so the next call lists a whole series again.
        ProductId = string.Empty;
    }
    /// <summary>
    /// 加载不规则产品
    /// </summary>
    /// <returns></returns>
    public void SetFaceTexturesToIrregular()
    {
        // Hands the current face list to IrregularController; the list object is created with the
        // field, and this passes that same list.
        if (this.NFaceDatas != null)
        {
            
            IrregularController.UserIrregular.SetNFaceList(this.NFaceDatas);
        }
    }

    /// <summary>
    /// 搜索方法
    /// </summary>
    /// <param name="SelectText"></param>
    public void SelectProduct(InputField SelectText)
    {
        // An empty search box starts nothing and leaves the list as it is.
        if(SelectText.text != string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }
    /// <summary>
    /// Lists every product, not only the current series, whose Chinese name contains the text
    /// ignoring case, whose PavPath is set and whose id has no "d". Example: "ab" matches "xAByz".
    /// </summary>
    IEnumerator GetSelectProduct(string SelectText)
    {
        IsSelect = true;
        ClearList(ProductList);
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;

        // The series at start is kept so the loop stops when another series is picked meanwhile.
        string parentid = this.XilieName;
        foreach (string key in GlobalClass.Products.Keys)
        {
            if (parentid == XilieName)
            {
                ProductData data = GlobalClass.Products[key];
                if (data.ZHName.ToUpper().Contains(SelectText.ToUpper()) && !String.IsNullOrEmpty(data.PavPath) && !data.Id.Contains("d"))
                {
                    string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    // Long-press delete is attached when the series that was current at the start
                    // is the user-product series.
                    if (parentid == GlobalClass.UserProductPid)
                    {
                        ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                    }
                    if (GetNFace(data.Id))
                    {
                        ProductObject.transform.Find("MainPanel/NFaceIco").gameObject.SetActive(true);
                        Destroy(ProductObject.GetComponent<ProductDrag>());
                    }
                    ProductObject.name = data.Id;
                    ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList, false);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();

                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                    if (ProductList.childCount == 10) { ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true; }
                    yield return null;
                }
            }
            else
            {
                IsBreak = true;
                break;
            }
        }
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && IsBreak == false)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }

    /// <summary>
    /// Opens the speech-input dialog, which is given the search field.
    /// </summary>
    public void ASR(InputField CallBackField)
    {
        ASRController.Show(CallBackField);
    }

    public void ImageSearch()
    {
        ImageSearchController.Show((string Result) =>
        {
            // The result is split on '*': "1" is followed by '$'-separated entries to list, "-1"
            // shows an error, and any other code is ignored.
            switch (Result.Split('*')[0])
            {
                case "1":
                    string[] productIds = Result.Split('*')[1].Split('$');
                    StartCoroutine(ISearchImage(productIds));
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", "检索错误");
                    break;
            }
        });
    }
    /// <summary>
    /// 以图搜图
    /// </summary>
    /// <param name="productIds"></param>
    /// <returns></returns>
    IEnumerator ISearchImage(string[] productIds)
    {
        // Shows the given entries in order as a search result; the series at start acts as the
        // stop guard, as in GetSelectProduct.
        IsSelect = true;
        ClearList(ProductList);
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        string parentid = XilieName;
        bool IsBreak = false;
        for (int i = 0; i < productIds.Length; i++)
        {
            //如果选择的系列没有被改变
            if (parentid == XilieName)
            {
                // Only the part before the first '-' is used as the product id. Example: "101-x"
                // gives "101".
                string id = productIds[i].Split('-')[0];
                // Unknown ids and ids containing "d" are skipped without a tile.
                if (GlobalClass.Products.ContainsKey(id) && !id.Contains("d"))
                {
                    ProductData data = GlobalClass.Products[id];
                    string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    if (parentid == GlobalClass.UserProductPid)
                    {
                        ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                    }
                    if (GetNFace(data.Id))
                    {
                        ProductObject.transform.Find("MainPanel/NFaceIco").gameObject.SetActive(true);
                        Destroy(ProductObject.GetComponent<ProductDrag>());
                    }
                    ProductObject.name = data.Id;
                    ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList, false);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();

                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                    if (ProductList.childCount == 10) { ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true; }
                    yield return null;
                }
            }
            else
            {
                IsBreak = true;
                break;
            }
        }
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && IsBreak == false)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }
    public void SelectId(string id)
    {
        // Reuses the image-search listing to show one product.
        StartCoroutine(ISearchImage(new string[] { id }));
    }
    public void CancelSelect()
    {
        // Clearing the id makes the next click on any product reload it.
        SelectProductId = String.Empty;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            // Turning off the selected tile also clears the face list and the selected texture and
            // its name, so no product remains selected.
            if (ProductList.GetChild(i).GetComponent<Toggle>().isOn)
            {
                ProductList.GetChild(i).GetComponent<Toggle>().isOn = false;
                NFaceDatas.Clear();
                GlobalClass.ClearList(NFaceList);
                NFace.SetActive(false);
                TextureController.UserTexture.SelectTexture = null;
                TextureController.UserTexture.SelectTextureName = string.Empty;
            }
        }
    }

    #region 一石N面

    /// <summary>
    /// Set from outside before GetProduct runs to restrict the list to one product; GetProduct
    /// clears it when done.
    /// </summary>
    public static string ProductId = string.Empty;
    /// <summary>
    /// 删除自定义产品
    /// </summary>
    /// <param name="GameObj"></param>
    void DeleteDirProduct(GameObject go)
    {
        // After confirmation, finds the entry whose cid matches the tile name in the import
        // folder's products_content.xml, deletes its src, puthumb and bigthumb files, removes it
        // from GlobalClass.Products and the XML, saves, and destroys the tile.
        UguiMessageBox.Show("提示", "您确定要删除该产品" + go.transform.Find("MainPanel/ProductName").GetComponent<Text>().text + "吗", UguiMessageButtonStyle.OkAndCancel, new UguiMessageBox.MessageBoxButtonEventArgs((UguiMessageButton ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                string id = go.name;
                string XmlConfig = GlobalClass.GetUser_DirImportPath()+ "/products_content.xml";
                string ImportPath = GlobalClass.GetUser_DirImportPath();
                XmlDocument XDT = new XmlDocument();
                XDT.XmlResolver = null;
                XDT.Load(XmlConfig);
                XmlNode RootNode = XDT.SelectSingleNode("note");
                XmlNodeList nodes = XDT.SelectNodes("note/xml");
                List<XmlNode> Removes = new List<XmlNode>();
                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes["cid"].Value == id)
                    {
                        try
                        {
                            // File errors are swallowed so the entry is still removed from the XML
                            // and the product table.
                            File.Delete(ImportPath + "/" + node.Attributes["src"].Value);
                            File.Delete(ImportPath + "/" + node.Attributes["puthumb"].Value);
                            File.Delete(ImportPath + "/" + node.Attributes["bigthumb"].Value);
                        }
                        catch
                        {
                        }
                        if (GlobalClass.Products.ContainsKey(id))
                        {
                            GlobalClass.Products.Remove(id);
                        }
                        RootNode.RemoveChild(node);
                        // The file is saved right after the removal and the loop breaks, so it
                        // never continues over a node list it has just changed.
                        XDT.Save(XmlConfig);
                        break;
                    }
                }
                // The tile is destroyed once OK is pressed, whether or not a matching entry was
                // found.
                Destroy(go);
            }
        }));
    }
    /// <summary>
    /// 删除用户产品
    /// </summary>
    /// <param name="GameObj"></param>
    void DeleteProduct(Toggle tog)
    {
        UguiMessageBox.Show("提示", "您确定要删除该产品" + tog.transform.Find("MainPanel/ProductName").GetComponent<Text>().text + "吗", UguiMessageButtonStyle.OkAndCancel, new UguiMessageBox.MessageBoxButtonEventArgs((UguiMessageButton ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                // Deletion goes through the server; the tile is destroyed only after the server
                // confirms.
                StartCoroutine(DeleteUserProductByNetwork(tog.name, tog.gameObject));
                
            }
        }));
    }

    /// <summary>
    /// 联网删除产品
    /// </summary>
    /// <param name="id"></param>
    /// <param name="go"></param>
    /// <returns></returns>
    IEnumerator DeleteUserProductByNetwork(string id,GameObject go)
    {
        // Reads the local version attribute (empty when missing) and posts it with the id and user
        // name; a reply "1*v" stores v as the new version and removes the product's files and
        // entries, while "-1*text" shows text.
        yield return null;
        string LocalVersion = String.Empty;
        if (File.Exists(GlobalClass.GetUserProduct_Path()+ "/products_content.xml"))
        {
            XmlDocument XDT = new XmlDocument();
            XDT.XmlResolver = null;

            XDT.Load(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
            XmlNode RootNode = XDT.SelectSingleNode("note");
            if (RootNode.Attributes["version"] != null)
            {
                LocalVersion = RootNode.Attributes["version"].Value;
            }
        }
        WWWForm message = new WWWForm();
        message.AddField("a", "delproduct");
        message.AddField("id", id);
        message.AddField("name", UserDataHelper.User_Name);
        message.AddField("version",LocalVersion);
        // The form is posted to GlobalClass.NetworkApi and the coroutine waits for the reply.
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            string[] retms = NetworkObject.text.Split('*');
            // Only codes "-1" and "1" are handled; other replies are just logged.
            Debug.Log(NetworkObject.text);
            switch (retms[0])
            {
                case "-1":
                    UguiMessageBox.Show("提示", retms[1]);
                    break;
                case "1":
                    XmlDocument XDT = new XmlDocument();
                    XDT.XmlResolver = null;
                    XDT.Load(GlobalClass.GetUserProduct_Path()+ "/products_content.xml");
                    XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;
                    XmlNode RootNode = XDT.SelectSingleNode("note");
                    if (RootNode.Attributes["version"] != null)
                    {
                        // The server's version is written back, creating the attribute if the root
                        // has none.
                        RootNode.Attributes["version"].Value = retms[1];
                    }
                    else
                    {
                        XmlElement xe = (XmlElement)RootNode;
                        xe.SetAttribute("version", retms[1]);
                    }
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes["cid"].Value == id)
                        {
                            // Deletes the product's image and thumbnail from the user product
                            // folder.
                            File.Delete(GlobalClass.GetUserProduct_Path() + "/" + node.Attributes["src"].Value);
                            File.Delete(GlobalClass.GetUserProduct_Path() + "/" + node.Attributes["puthumb"].Value);
                            try
                            {
                                string Filepath = GlobalClass.GetBrand_FilePath()+ "/zips.xml";
                                XmlDocument XMLfile = new XmlDocument();
                                XMLfile.XmlResolver = null;
                                XMLfile.Load(Filepath);
                                XmlNodeList ZipsNode = XMLfile.SelectNodes("note/xml");
                                XmlNode myroot = XMLfile.SelectSingleNode("note");
                                int Count = 0;
                                // Scans zips.xml from the end so removing a node does not shift
                                // entries not yet visited, and stops after two removals, the src
                                // and puthumb entries whose titles are "user/" plus user name plus
                                // file.
                                for (int i = ZipsNode.Count - 1; i >= 0; i--)
                                {
                                    if (ZipsNode[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + node.Attributes["src"].Value|| ZipsNode[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + node.Attributes["puthumb"].Value)
                                    {
                                        myroot.RemoveChild(ZipsNode[i]);
                                        Count++;
                                    }
                                    if (Count == 2)
                                    {
                                        break;
                                    }
                                }
                                XMLfile.Save(GlobalClass.GetBrand_FilePath() + "/zips.xml");
                            }
                            catch { }
                            // The product node is removed and the tile destroyed only for the
                            // first matching cid.
                            RootNode.RemoveChild(node);
                            Destroy(go);
                            break;
                        }
                    }
                    // Saved even when no node matched, so the new version is still stored.
                    XDT.Save(GlobalClass.GetUserProduct_Path() + "/products_content.xml");

                    // Afterwards GlobalClass is asked to reset its product content.
                    GlobalClass.ResetProductContent();
                    break;
            }
        }
        else
        {
            Debug.Log(NetworkObject.error);
        }
    }
    /// <summary>
    /// 刷新用户产品列表
    /// </summary>
    public void RefreshUserProduct()
    {
        // Reloads only when the user-product series is the one on screen.
        if (XilieName == GlobalClass.UserProductPid)
        {
            StartCoroutine(GetProduct(GlobalClass.UserProductPid));
        }
    }
    /// <summary>
    /// 产品点击
    /// </summary>
    /// <param name="Tog"></param>
    void Product_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Whether faces exist is read from the icon state set when the tile was built.
            IsNFace = Tog.transform.Find("MainPanel/NFaceIco").gameObject.activeSelf;
            if (IsNFace)
            {
                // Clicking the same N-face product again leaves its face list as it is.
                if (SelectProductId != Tog.name)
                {
                    SelectProductId = Tog.name;
                    ClearList(NFaceList);
                    NFace.SetActive(true);
                    StartCoroutine(LoadNFace(Tog.name));
                }
            }
            else
            {
                // A product without faces closes any face list and loads its image directly.
                SelectProductId = Tog.name;
                NFace.SetActive(false);
                ClearList(NFaceList);
                StartCoroutine(GetBigProduct(Tog.name));
            }
        }
    }
    /// <summary>
    /// 获取大图
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator GetBigProduct(string id)
    {
        // Any toggle UIController holds as selected is switched off before the product texture is
        // applied.
        if (UIController.UIObject.IsSelect != null)
        {
            UIController.UIObject.IsSelect.isOn = false;
        }
        // Skips loading when this id is already the selected texture; the name is set before the
        // load finishes, so a second click during loading is skipped too.
        if (TextureController.UserTexture.SelectTextureName != id)
        {
            WWW LoadTexture = null;
            if (GlobalClass.Products.ContainsKey(id))
            {
                ProductData data = GlobalClass.Products[id];
                // After a search the list may mix series, so the mode menu is rebuilt from this
                // product's parent and the irregular mode is cancelled.
                if (IsSelect)
                {
                    //获取模式列表
                    modeList = GetModeList(data.ParentId);
                    //生成通用模式的菜单
                    UIController.UIObject.CreatIrregularList();
                    UIController.UIObject.Irregular_Canel();
                }
                ProductType = data.Type;
                LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.PavPath));

                // Public products hide the blocker; others show it and reset the bottom modes
                // through IsPublic.
                if (ProductType == "public")
                {
                    IsPublic(true);
                    
                }
                else
                {
                    IsPublic(false);
                }
                TextureController.UserTexture.SelectTextureName = id;
                yield return LoadTexture;
                if (String.IsNullOrEmpty(LoadTexture.error))
                {
                    int LoadTextureWidth = LoadTexture.texture.width;
                    int LoadTextureHeight = LoadTexture.texture.height;
                    // Products outside the user-product series are reported to the server, but
                    // only when no texture is selected or the selected texture's name differs from
                    // this id.
                    if (data.ParentId != GlobalClass.UserProductPid)
                    {
                        if (TextureController.UserTexture.SelectTexture != null)
                        {
                            if (TextureController.UserTexture.SelectTexture.name != id)
                            {
                                SendMessageToServer.SendProductMessage(id);
                                
                            }
                        }
                        else 
                        {
                            SendMessageToServer.SendProductMessage(id);
                            
                        }
                        Debug.Log("product_click");
                    }

                    // The texture is passed through ImageTool before it becomes the selection,
                    // together with its size.
                    TextureController.UserTexture.SetSelectTexture(ImageTool.ApplyTextureByTexture(LoadTexture.texture), LoadTextureWidth, LoadTextureHeight);
                }
            }
            LoadTexture = null;
            Resources.UnloadUnusedAssets();
        }
        // ChangeTexture runs even when loading was skipped, so the current product type is always
        // applied.
        DIYProcess.Init.ChangeTexture(ProductType);
    }
    /// <summary>
    /// 加载N面
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadNFace(string parentid)
    {
        // Fills NFaceDatas first; the loop stops when another product is clicked and
        // SelectProductId changes.
        GetNFaceDatas(parentid);
        NFaceList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        NFaceList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        NFaceList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;
        for (int i = 0; i < NFaceDatas.Count; i++)
        {
            ProductData data = NFaceDatas[i];
            string ImagePath = "file://" + GlobalClass.EscapeURL(data.MinPath);
            //如果系列没被改变
            if (parentid == SelectProductId)
            {
                // Face tiles use the same prefab as products but call NFaceProduct_Click, which
                // loads the face image without touching the face list.
                GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                //绑定数据
                ProductObject.name = data.Id;
                ProductObject.GetComponent<RectTransform>().Find("MainPanel/ProductName").GetComponent<Text>().text = data.ZHName;
                ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;

                ProductObject.GetComponent<RectTransform>().SetParent(NFaceList, false);
                ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                ProductObject.GetComponent<Toggle>().isOn = false;
                ProductObject.GetComponent<ProductDrag>().ParentScrollRect = NFaceList.transform.parent.parent.GetComponent<ScrollRect>();
                ProductObject.GetComponent<Toggle>().group = NFaceList.GetComponent<ToggleGroup>();
                ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(NFaceProduct_Click);
                // Ten tiles enable the face grid early, as in the product list.
                if (NFaceList.childCount == 10) { NFaceList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true; }
                yield return null;
            }
            else
            {
                IsBreak = true;
                break;
            }
        }
        if (!NFaceList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && IsBreak == false)
        {
            NFaceList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }

    /// <summary>
    /// N面的点击
    /// </summary>
    /// <param name="Tog"></param>
    void NFaceProduct_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // A face click loads that face's image through the same path as a product click.
            StartCoroutine(GetBigProduct(Tog.name));
        }
    }
    /// <summary>
    /// 获取同级
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    void GetNFaceDatas(string id)
    {
        // The product itself is the first entry, followed by every product whose ParentId is "N"
        // plus its id. Example: id "88" collects products with ParentId "N88".
        NFaceDatas.Clear();
        NFaceDatas.Add(GlobalClass.Products[id]);
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData data = GlobalClass.Products[key];
            if (data.ParentId == "N" + id)
            {
                NFaceDatas.Add(data);
            }
        }
    }
    /// <summary>
    /// 判断是否有N面
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    bool GetNFace(string id)
    {
        // Scans all products and returns true at the first whose ParentId is "N" plus id, so a
        // product has faces when at least one such record exists.
        foreach (string key in GlobalClass.Products.Keys)
        {
            ProductData data = GlobalClass.Products[key];
            if (data.ParentId == "N" + id)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
