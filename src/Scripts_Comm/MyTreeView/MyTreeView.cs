/*
 * Builds a collapsible single-column tree menu inside a UGUI list from flat records that each
 * carry an id, a parent id and a title, read either from the MenuText XML asset at Start or from
 * an XmlNodeList given to Initialize. Assigning Items rebuilds the list with only the records
 * whose parent is RootId; deeper levels are inserted right below their parent when a
 * MyTreeViewItem expands (CreatItemChild) and removed recursively when it collapses
 * (DeleteItemChild). Leaf rows share the list's ToggleGroup so only one leaf is selected at a
 * time, while branch rows toggle on their own. After each change UpdateItemWidth waits a frame and
 * gives every row the widest row's width, and initialization ends by computing FristSelectItemId
 * and raising TreeViewStart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// 自定义简易树形视图（UGUI）
/// MyTreeView
/// 建议树形菜单，不宜过于复杂。
/// </summary>
public class MyTreeView : MonoBehaviour
{
    #region 树形菜单基本成员变量
    /// <summary>
    /// 菜单模板
    /// </summary>
    public UnityEngine.Object ItemTemplete;
    /// <summary>
    /// 显示列表（必须带有垂直Layout组件，树菜单附加在该组件上）
    /// </summary>
    public RectTransform List;

    /// <summary>
    /// 根菜单的子菜单的父菜单ID
    /// </summary>
    public string RootId = "6";

    /// <summary>
    /// 菜单缩进层次变量。每一层的缩进尺度
    /// </summary>
    public float Shrinkage = 10;
    /// <summary>
    /// 树形菜单定义菜单集合。
    /// </summary>
    private List<MyTreeViewItemData> _items = new List<MyTreeViewItemData>();

    /// <summary>
    /// 禁用的树形菜单ID（由于只有子菜单才有功能，给出ID避免在父菜单上才有功能节点重新选择时id改变重新可用）
    /// 或者某子菜单总是可用，在重新初始化菜单时，调用恢复功能
    /// </summary>
    public string DisenableItemId = string.Empty;

    #region 菜单单击事件
    /// <summary>
    /// 菜单选中外部交互变量
    /// </summary>
    public MyTreeViewItem SelectItem;
    /// <summary>
    /// 选中代理
    /// </summary>
    [SerializeField]
    private TreeItemEvent onItem_Click = new TreeItemEvent();
    /// <summary>
    /// 菜单选中外部接口--菜单选中事件
    /// </summary>
    public TreeItemEvent OnItem_Click
    {
        get { return onItem_Click; }
        set { onItem_Click = value; }
    }
    #endregion

    #region 物理菜单数据生成链接
    /// <summary>
    /// 菜单数据外部连接XML文件
    /// XML文件定义格式：title(菜单显示title)/tid(菜单id)/parentid(菜单父id)属性
    /// </summary>
    public TextAsset MenuText;
    #endregion

    #region 初始化处理（首先选中第一个没有子菜单菜单功能）
    /// <summary>
    /// 树形菜单初始化事件
    /// </summary>
    [SerializeField]
    private TreeItemEvent onTreeViewStart = new TreeItemEvent();
    /// <summary>
    /// 菜单初始化动作（主要是第一菜单选中工作）
    /// </summary>
    public TreeItemEvent TreeViewStart
    {
        get { return onTreeViewStart; }
        set { onTreeViewStart = value; }
    }
    /// <summary>
    /// 树菜单初始化，首选菜单项ID
    /// </summary>
    [NonSerialized]
    public string FristSelectItemId = string.Empty;
    #endregion

    #endregion

    /// <summary>
    /// 树形菜单定义菜单集合。
    /// </summary>
    public List<MyTreeViewItemData> Items
    {
        get
        {
            return _items;
        }
        set
        {
            //清除上一次菜单树形
            _items = value;
            // Every row under List is removed first, including children that an earlier tree had
            // expanded.
            GlobalClass.ClearList(List);
            for (int i = 0; i < _items.Count; i++)
            {
                // Only top-level records get rows now; their children are created when the row is
                // expanded.
                if (_items[i].ParentId == RootId)
                {
                    //生成菜单
                    GameObject item = Instantiate(ItemTemplete) as GameObject;
                    item.SetActive(true);
                    item.GetComponent<MyTreeViewItem>().Data = _items[i];
                    bool havechild = HaveChild(_items[i].Id);
                    if (!havechild)
                    {
                        // Only leaves join the ToggleGroup; branch rows act as independent expand
                        // and collapse switches.
                        item.GetComponent<MyTreeViewItem>().UITog.group = List.GetComponent<ToggleGroup>();
                    }
                    item.GetComponent<MyTreeViewItem>().HaveChild = havechild;
                    item.transform.SetParent(List, false);
                }
            }
            // The width pass waits one frame, matching the frame each row waits before measuring
            // its own label.
            StartCoroutine(UpdateItemWidth());
        }
    }

    /// <summary>
    /// 菜项重新设置宽度，使所有在一个列中的菜项保持相同的宽度
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateItemWidth()
    {
        yield return null;
        //获取最大宽度
        float width = 0;
        // Two passes: find the largest Width among all rows, then set it as every row's minimum
        // width so the column lines up.
        for (int i = 0; i < List.childCount; i++)
        {
            if (List.GetChild(i).GetComponent<MyTreeViewItem>().Width > width)
            {
                width = List.GetChild(i).GetComponent<MyTreeViewItem>().Width;
            }
        }
        //设置相同宽度
        for (int i = 0; i < List.childCount; i++)
        {
            List.GetChild(i).GetComponent<MyTreeViewItem>().LElement.minWidth = width;
        }
    }

    /// <summary>
    /// 外部调用物理XmlNodeList数据集实现菜单数据集合初始化实现
    /// </summary>
    /// <param name="nodes"></param>
    /// <param name="pid"></param>
    public void Initialize(XmlNodeList nodes, string pid)
    {
        // Ignored when MenuText is assigned, since the XML asset is used at Start instead, or when
        // nodes is null; otherwise pid becomes the RootId.
        if (MenuText == null && nodes != null)
        {
            RootId = pid;
            InitializeItems(nodes);
        }
    }

    #region 物理文件地址或者容器调用树形菜单初始化过程
    private void Start()
    {
        if (MenuText != null)
        {
            //使用内部XML文本绑定菜单集合
            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(MenuText.text);
            // Expects a root element named "note" whose children each carry title, tid and
            // parentid attributes; top-level entries must use parentid "Menu", because RootId is
            // forced to that value.
            XmlNodeList nodes = XmlDoc.SelectSingleNode("note").ChildNodes;
            RootId = "Menu";
            InitializeItems(nodes);
        }
    }

    /// <summary>
    /// 实现菜单数据集合初始化实现
    /// </summary>
    /// <param name="Nodes"></param>
    private void InitializeItems(XmlNodeList Nodes)
    {
        List<MyTreeViewItemData> items = new List<MyTreeViewItemData>();
        for (int i = 0; i < Nodes.Count; i++)
        {
            XmlNode node = Nodes[i];
            // If a node lacks one of these attributes the indexer yields null and reading Value
            // throws, so no items are built.
            string title = node.Attributes["title"].Value;
            string tid = node.Attributes["tid"].Value;
            string parentid = node.Attributes["parentid"].Value;
            items.Add(new MyTreeViewItemData(tid, parentid, title));
        }
        Items = items;
        // Records Menu→A, A→B and A→C make GetFristChild("Menu") return "B", the first leaf
        // reached by following first children.
        FristSelectItemId = GetFristChild(RootId);
        //树形菜单初始化事件
        if (onTreeViewStart != null)
        {
            onTreeViewStart.Invoke();
        }
    }
    #endregion

    /// <summary>
    /// 绑定子节点
    /// </summary>
    /// <param name="TreeView"></param>
    public void CreatItemChild(MyTreeViewItem TreeView)
    {
        // While this is true any ShowOrHide call on a row returns at once, including one raised by
        // forcing the locked leaf's toggle on below.
        IsSetState = true;//防止连续点击菜单
        // Children are placed right after their parent and InsertIndex grows, so they keep the
        // record order: a parent at index 2 with two children puts them at 3 and 4 and pushes
        // later rows down.
        int InsertIndex = GetItemIndex(TreeView.transform) + 1;
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].ParentId == TreeView.Data.Id)
            {
                //生成菜单
                GameObject item = Instantiate(ItemTemplete) as GameObject;
                item.SetActive(true);
                //缩进层数增加
                item.GetComponent<MyTreeViewItem>().shrinkage = TreeView.shrinkage + Shrinkage;
                item.GetComponent<MyTreeViewItem>().Data = _items[i];
                bool havechild = HaveChild(_items[i].Id);
                if (!havechild)
                {
                    item.GetComponent<MyTreeViewItem>().UITog.group = List.GetComponent<ToggleGroup>();
                }
                // Expanding a branch again rebuilds its children, so the leaf selected earlier is
                // shown on and locked once more.
                if (item.GetComponent<MyTreeViewItem>().Data.Id == DisenableItemId)
                {
                    item.GetComponent<Toggle>().isOn = true;
                    item.GetComponent<Toggle>().interactable = false;
                }
                item.GetComponent<MyTreeViewItem>().HaveChild = havechild;
                item.transform.SetParent(List, false);
                item.transform.SetSiblingIndex(InsertIndex++);
            }
        }
        StartCoroutine(UpdateItemWidth());
        IsSetState = false;//允许连续点击
    }

    /// <summary>
    /// 删除子菜单（此过程由于递归实现）
    /// </summary>
    /// <param name="TreeView">父菜单</param>
    public void DeleteItemChild(MyTreeViewItem TreeView)
    {
        // Walks backwards over the rows; each child row of the collapsed item first has its own
        // children removed by recursion. Destroy takes effect only at the end of the frame, so the
        // rows destroyed here stay in List and index i remains valid.
        for (int i = List.childCount - 1; i >= 0; i--)
        {
            MyTreeViewItem Item = List.GetChild(i).GetComponent<MyTreeViewItem>();
            if (Item.Data.ParentId == TreeView.Data.Id)
            {
                if (Item.HaveChild)
                {
                    DeleteItemChild(Item);//递归删除
                }
                Destroy(List.GetChild(i).gameObject);
                //如果是递归最后项，退出
                if (List.GetChild(i).GetComponent<MyTreeViewItem>().Data.Id == TreeView.Data.Id)
                {
                    break;
                }
            }
        }
        StartCoroutine(UpdateItemWidth());
    }

    /// <summary>
    /// 判断是否能绑定子菜单
    /// </summary>
    /// <param name="id">父菜单ID</param>
    /// <returns></returns>
    private bool HaveChild(string id)
    {
        // Linear scan over all records; it runs once per created row, so building a level costs
        // rows times records comparisons.
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].ParentId == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取菜项的序列号
    /// </summary>
    /// <returns></returns>
    private int GetItemIndex(Transform Item)
    {
        // Returns -1 when Item is not a child of List, which makes CreatItemChild insert at index
        // 0.
        int retIndex = -1;
        for (int i = 0; i < List.childCount; i++)
        {
            if (Item == List.GetChild(i))
            {
                retIndex = i;
                break;
            }
        }
        return retIndex;
    }

    /// <summary>
    /// 选择第一个没有子菜单的菜单id功能
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetFristChild(string id)
    {
        // Follows the first record in list order whose parent is id, depth first, until a record
        // with no children; an id that has no children is returned unchanged.
        string retstring = string.Empty;
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].ParentId == id)
            {
                retstring = GetFristChild(_items[i].Id);
                break;
            }
        }
        if (retstring == string.Empty)
        {
            retstring = id;
        }
        return retstring;
    }



    /// <summary>
    /// 菜单在进行操作时过程中，为防止连续菜单选择操作，加入选择操作
    /// </summary>
    [NonSerialized]
    public bool IsSetState;

    #region 自定义单击事件
    /// <summary>
    /// 继承UnityEvent空间
    /// </summary>
    [Serializable]
    public class TreeItemEvent : UnityEvent
    {

    }
    #endregion
}
