/*
 * Builds a two-row drill-down menu from a flat list of XML nodes whose parentid, tid and title
 * attributes form a tree. The top row is a breadcrumb trail of NavigationBase buttons, and the
 * lower row lists the children of the current crumb. Clicking a child that has children adds a
 * crumb and loads them; clicking a leaf adds a crumb, stores it in SelectMenuId and SelectMenuText
 * and fires OnMenu_Click. Data come from MenuText in Start under root id "Menu", or from
 * Initialize when MenuText is empty. A More button pages the child row when it is wider than the
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class NavigationMenu : MonoBehaviour {
    public RectTransform NavigationList;
    public RectTransform ChildMenuList;
    public GameObject MoreBtn;
    [System.NonSerialized]
    public List<XmlNode> Menus;

    public TextAsset MenuText;

    [System.NonSerialized]
    public string SelectNavigationId = string.Empty;
    [System.NonSerialized]
    public string SelectMenuId = string.Empty;
    [System.NonSerialized]
    public string SelectMenuText = string.Empty;
    [System.NonSerialized]
    public string FristSelectMenuId = string.Empty;

    [SerializeField]
    private MenuEvent onMenu_Click = new MenuEvent();
    [SerializeField]
    private MenuEvent onNavigation_Click = new MenuEvent();
    [SerializeField]
    private MenuEvent onNavigationStart = new MenuEvent();

    public MenuEvent OnMenu_Click
    {
        get { return onMenu_Click; }
        set { onMenu_Click = value; }
    }
    public MenuEvent OnNavigation_Click
    {
        get { return onNavigation_Click; }
        set { onNavigation_Click = value; }
    }
    public MenuEvent NabigationStart
    {
        get { return onNavigationStart; }
        set { onNavigationStart = value; }
    }

    [System.NonSerialized]
    public string ParentId = string.Empty;


    /// <summary>
    /// Acts only when no MenuText is assigned, so XML set in the Inspector and loaded in Start
    /// takes precedence. It copies the nodes, rebuilds the trail from pid and fires
    /// NabigationStart.
    /// </summary>
    public void Initialize(XmlNodeList nodes, string pid)
    {
        if (MenuText == null)
        {
            Menus = new List<XmlNode>();
            foreach (XmlNode node in nodes)
            {
                Menus.Add(node);
            }
            if (Menus != null)
            {
                ParentId = pid;
                LoadParentMenu();
                FristSelectMenuId = GetChildMenu(ParentId);
                if (onNavigationStart != null)
                {
                    onNavigationStart.Invoke();
                }
            }
        }
    }

    public void Initialize(List<XmlNode> nodes, string pid)
    {
        if (MenuText == null)
        {
            Menus = nodes;
            if (Menus != null)
            {
                ParentId = pid;
                LoadParentMenu();
                FristSelectMenuId = GetChildMenu(ParentId);
                if (onNavigationStart != null)
                {
                    onNavigationStart.Invoke();
                }
            }
        }
    }

    void Start()
    {
        if (MenuText != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(MenuText.text);
            // Menu items are the direct children of the root element named note.
            XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
            Menus = new List<XmlNode>();
            foreach (XmlNode node in nodes)
            {
                Menus.Add(node);
            }
            ParentId = "Menu";
            LoadParentMenu();
            FristSelectMenuId = GetChildMenu(ParentId);

            if (onNavigationStart != null)
            {
                onNavigationStart.Invoke();
            }
        }
    }

    public void ClearMenu()
    {
        Menus = null;
        ClearList(NavigationList);
        ClearList(ChildMenuList);
        SelectMenuId = string.Empty;
        SelectMenuText = string.Empty;
        SelectNavigationId = string.Empty;
        FristSelectMenuId = string.Empty;
        MoreBtn.SetActive(false);
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Resets the trail to a single root crumb named after ParentId and clicks it at once, which
    /// loads the top-level children.
    /// </summary>
    void LoadParentMenu()
    {
        if (Menus != null)
        {
            ClearList(NavigationList);
            AddNavigation(ParentId, "全部");
            Navigation_Click(NavigationList.GetChild(0).GetComponent<Button>());
        }
    }

    void AddNavigation(string Id, string Title, bool Interacable = true)
    {
        GameObject NavigationGo = Instantiate(Resources.Load("NavigationBase")) as GameObject;
        NavigationGo.name = Id;
        // The sprite depends on the current crumb count. The first crumb is Left and the second is
        // Right; from the third on, the previous last crumb becomes Middle and the new one is
        // Right. With three crumbs the trail reads Left, Middle, Right.
        if (NavigationList.childCount < 1)
        {
            NavigationGo.GetComponent<NavigationBase>().SetType(NavigationBase.NavigationType.Left);
        }
        else
        {
            if (NavigationList.childCount == 1)
            {
                NavigationGo.GetComponent<NavigationBase>().SetType(NavigationBase.NavigationType.Right);
            }
            else if (NavigationList.childCount > 1)
            {
                NavigationBase LastNav = NavigationList.GetChild(NavigationList.childCount - 1).GetComponent<NavigationBase>();
                LastNav.SetType(NavigationBase.NavigationType.Middle);
                NavigationGo.GetComponent<NavigationBase>().SetType(NavigationBase.NavigationType.Right);
            }
        }
        NavigationGo.transform.Find("Text").GetComponent<Text>().text = Title;
        NavigationGo.GetComponent<Selectable>().interactable = Interacable;
        NavigationGo.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Navigation_Click);
        NavigationGo.transform.SetParent(NavigationList, false);
    }

    /// <summary>
    /// A click on the crumb already shown is ignored. Otherwise the leaf selection is cleared and
    /// the crumb is disabled before its children are loaded.
    /// </summary>
    void Navigation_Click(Button Btn)
    {
        if (SelectNavigationId != Btn.name)
        {
            SelectMenuId = string.Empty;
            SelectMenuText = string.Empty;
            Btn.interactable = false;
            LoadChildMenu(Btn.name);
        }
    }

    void LoadChildMenu(string Pid)
    {
        // Stops any scroll motion and returns the child row to x=0, so the new list starts at its
        // left edge.
        ChildMenuList.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ChildMenuList.anchoredPosition = new Vector2(0, ChildMenuList.anchoredPosition.y);
        SelectNavigationId = Pid;
        if (onNavigation_Click != null)
        {
            onNavigation_Click.Invoke();
        }
        // Walks back from the last crumb, destroying crumbs until it reaches the one named Pid;
        // index 0, the root crumb, is never removed. Destroy is deferred to the end of the frame,
        // so childCount and GetChild stay stable during the loop.
        for (int i = NavigationList.childCount - 1; i > 0; i--)
        {
            if (NavigationList.GetChild(i).name != Pid)
            {
                Destroy(NavigationList.GetChild(i).gameObject);
            }
            else
                break;
        }
        ClearList(ChildMenuList);

        // Each node whose parentid equals Pid becomes a child button named by its tid and labelled
        // with its title.
        for (int i = 0; i < Menus.Count; i++)
        {
            XmlNode node = Menus[i];
            if (node.Attributes["parentid"].Value == Pid)
            {
                GameObject MenuGo = Instantiate(Resources.Load("ChildMenuBase")) as GameObject;
                MenuGo.name = node.Attributes["tid"].Value;
                MenuGo.transform.Find("Text").GetComponent<Text>().text = node.Attributes["title"].Value;
                MenuGo.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ChildMenu_Click);
                MenuGo.transform.SetParent(ChildMenuList, false);
            }
        }
        StartCoroutine("UpdateMoreState");
    }

    IEnumerator UpdateMoreState()
    {
        // Waits one frame so the layout includes the new children before they are measured.
        yield return null;
        RectTransform Viewport = ChildMenuList.parent.GetComponent<RectTransform>();
        float MoreWidth = MoreBtn.GetComponent<RectTransform>().sizeDelta.x;
        // When the children's preferred width exceeds the menu width minus the More button's
        // width, the More button appears and the viewport's right edge is pulled in by that width.
        if (UnityEngine.UI.LayoutUtility.GetPreferredWidth(ChildMenuList) > GetMenuWidth()-MoreWidth)
        {
            MoreBtn.SetActive(true);
            Viewport.offsetMax = new Vector2(-MoreWidth, Viewport.offsetMax.y);
        }
        else
        {
            Viewport.offsetMax = new Vector2(0, Viewport.offsetMax.y);
            MoreBtn.SetActive(false);
        }
    }

    float GetMenuWidth()
    {
        Bounds ChildBounds = new Bounds(GetComponent<RectTransform>().rect.center, GetComponent<RectTransform>().rect.size);
        return ChildBounds.size.x;
    }

    public void More_Click()
    {
        float MoreWidth = MoreBtn.GetComponent<RectTransform>().sizeDelta.x;
        float ViewWidth = GetMenuWidth()-MoreWidth;
        // Pages the child row left by one view width, or to its last page when less than another
        // full page remains. Example: with a view of 400 and a row of 1000 at x=0, 0+400 < 600, so
        // the row moves to -400. On the next click 400+400 is not below 600, so it stops at -600.
        if (Mathf.Abs(ChildMenuList.anchoredPosition.x) + ViewWidth < ChildMenuList.sizeDelta.x - ViewWidth)
        {
            ChildMenuList.DOAnchorPosX(ChildMenuList.anchoredPosition.x - ViewWidth, 0.3f, true);
        }
        else
        {
            ChildMenuList.DOAnchorPosX(-(ChildMenuList.sizeDelta.x - ViewWidth), 0.3f, true);
        }
    }

    void ChildMenu_Click(Button Btn)
    {
        string Id = Btn.name;
        string Title = Btn.transform.Find("Text").GetComponent<Text>().text;
        if (SelectMenuId != Id)
        {
            // If the last crumb is not the current navigation level, it is a previously picked
            // leaf. It is taken off the trail before the new crumb is added, and destroyed only
            // when the child row has items.
            Transform lastForm = NavigationList.GetChild(NavigationList.childCount - 1);
            if (lastForm.name != SelectNavigationId)
            {
                lastForm.parent = null;
                if (ChildMenuList.childCount > 0)
                {
                    Destroy(lastForm.gameObject);
                }
            }
            AddNavigation(Id, Title, false);
            
            if (IsHaveChild(Id))
            {
                LoadChildMenu(Id);
            }
            else
            {
                SelectMenuId = Id;
                SelectMenuText = Title;
                if (onMenu_Click != null)
                {
                    onMenu_Click.Invoke();
                }
            }
            
            // The crumb before the new one is re-enabled unless it is the current level. After
            // drilling down it is the previous level and becomes clickable; after picking a leaf
            // it is the level shown and stays disabled.
            if (NavigationList.GetChild(NavigationList.childCount - 2).name != SelectNavigationId)
            {
                NavigationList.GetChild(NavigationList.childCount - 2).GetComponent<Selectable>().interactable = true;
            }
        }
    }

    void ClearList(RectTransform List)
    {
        // Destroy is deferred, so DetachChildren empties the list at once and childCount reads 0
        // for later code in the same frame.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    bool IsHaveChild(string id)
    {
        bool ret = false;
        foreach (XmlNode node in Menus)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Follows the first child of each node until it reaches a node with no children and returns
    /// that id, or returns id itself if it has no children. For example, Menu → A → A1 returns A1.
    /// </summary>
    public string GetChildMenu(string id)
    {
        string ret = string.Empty;
        foreach (XmlNode node in Menus)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                ret = GetChildMenu(node.Attributes["tid"].Value);
                break;
            }
        }
        if (ret == string.Empty)
        {
            ret = id;
        }
        return ret;
    }

    /// <summary>
    /// Logs the current leaf or navigation id of the given menu.
    /// </summary>
    public void _MenuClick(NavigationMenu Navigation)
    {
        Debug.Log("menu:"+Navigation.SelectMenuId);
    }
    public void _NavigationClick(NavigationMenu Navigation)
    {
        Debug.Log("navigation:"+Navigation.SelectNavigationId);
    }

    /// <summary>
    /// A concrete serializable UnityEvent subclass, so the three event fields can be set up in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class MenuEvent : UnityEvent { }
}
