using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 翻页动画完成
/// </summary>
public delegate void ChangePageAmimationOnCompleteEvent();

/// <summary>
/// 分页列表基类: List下的条目按页显示, Items为全部数据
/// </summary>
public abstract class PageListBase : MonoBehaviour
{
    /// <summary>
    /// 条目的父物体(第一个子物体作为条目模板)
    /// </summary>
    public RectTransform List;
    /// <summary>
    /// 每页条目数
    /// </summary>
    public int pageItems = 8;
    /// <summary>
    /// 当前页的条目
    /// </summary>
    public GameObject[] GameObjectItems;
    /// <summary>
    /// 全部数据
    /// </summary>
    public ArrayList Items = new ArrayList();
    public float AnimSpeed = 0.3f;
    /// <summary>
    /// 加载期间遮挡操作的物体
    /// </summary>
    public GameObject ColliderGamgObject;
    /// <summary>
    /// 当前页(从0开始)
    /// </summary>
    public int PageIndex;

    bool IsChangePage;

    protected virtual void Start()
    {
        InitItems();
    }

    /// <summary>
    /// 按屏幕计算每页条目数
    /// </summary>
    public virtual void AdaptiveScreen()
    {
    }

    /// <summary>
    /// 按pageItems准备条目物体
    /// </summary>
    void InitItems()
    {
        if (GameObjectItems != null && GameObjectItems.Length > 0 && GameObjectItems.Length == pageItems && GameObjectItems[0] != null)
        {
            return;
        }
        AdaptiveScreen();
        if (pageItems < 1)
        {
            pageItems = 1;
        }
        GameObject template = List.GetChild(0).gameObject;
        GameObjectItems = new GameObject[pageItems];
        for (int i = 0; i < pageItems; i++)
        {
            GameObject item;
            if (i < List.childCount)
            {
                item = List.GetChild(i).gameObject;
            }
            else
            {
                item = Instantiate(template) as GameObject;
                item.transform.SetParent(List, false);
            }
            GameObjectItems[i] = item;
            ClearItem(item);
        }
        for (int i = List.childCount - 1; i >= pageItems; i--)
        {
            Destroy(List.GetChild(i).gameObject);
        }
    }

    public virtual void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
    }

    /// <summary>
    /// 设置一个条目(SetPageOrItems未重写时使用)
    /// </summary>
    public virtual void SetItem(GameObject ItemObject, object ItemData)
    {
        ItemObject.SetActive(true);
    }

    /// <summary>
    /// 显示一页数据, Items为这一页的数据
    /// </summary>
    public virtual void SetPageOrItems(ArrayList Items)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            SetItem(GameObjectItems[i], Items[i]);
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
    }

    public virtual void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        Complete();
    }

    public virtual void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        Complete();
    }

    /// <summary>
    /// 删除的是本页唯一的条目
    /// </summary>
    public virtual void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// 删除后填充本页: index为删除的条目在本页的位置, ItemsIndex为它在Items中的位置(现为其后一项)
    /// </summary>
    public virtual void DeleteUpdateItems(int index, int ItemsIndex)
    {
        for (int i = index; i < pageItems; i++)
        {
            if (ItemsIndex < Items.Count)
            {
                SetItem(GameObjectItems[i], Items[ItemsIndex]);
            }
            else
            {
                ClearItem(GameObjectItems[i]);
            }
            ItemsIndex++;
        }
    }

    /// <summary>
    /// 设置全部数据并显示第一页
    /// </summary>
    public void SetItems(ArrayList items)
    {
        InitItems();
        Items = items ?? new ArrayList();
        PageIndex = 0;
        ShowPage();
    }

    /// <summary>
    /// 清空全部数据
    /// </summary>
    public void ClearItems()
    {
        InitItems();
        StopAllCoroutines();
        Items = new ArrayList();
        PageIndex = 0;
        foreach (GameObject item in GameObjectItems)
        {
            ClearItem(item);
        }
    }

    public int PageCount
    {
        get { return Mathf.Max(1, (Items.Count + pageItems - 1) / pageItems); }
    }

    void ShowPage()
    {
        foreach (GameObject item in GameObjectItems)
        {
            ClearItem(item);
        }
        int start = PageIndex * pageItems;
        int count = Mathf.Clamp(Items.Count - start, 0, pageItems);
        if (count == 0)
        {
            if (ColliderGamgObject != null)
            {
                ColliderGamgObject.SetActive(false);
            }
            return;
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(true);
        }
        SetPageOrItems(Items.GetRange(start, count));
    }

    void ChangePage(int page)
    {
        IsChangePage = false;
        PageIndex = page;
        ShowPage();
        Vector3 p = List.localPosition;
        List.localPosition = new Vector3(0, p.y, p.z);
    }

    /// <summary>
    /// 下一页
    /// </summary>
    public void NextPage()
    {
        if (IsChangePage || PageIndex >= PageCount - 1) return;
        IsChangePage = true;
        NextPageAnimation(List, () => ChangePage(PageIndex + 1));
    }

    /// <summary>
    /// 上一页
    /// </summary>
    public void ProPage()
    {
        if (IsChangePage || PageIndex <= 0) return;
        IsChangePage = true;
        ProPageAnimation(List, () => ChangePage(PageIndex - 1));
    }

    /// <summary>
    /// 条目在Items中的位置
    /// </summary>
    public int GetIndexInItems(GameObject Item)
    {
        return PageIndex * pageItems + Array.IndexOf(GameObjectItems, Item);
    }

    /// <summary>
    /// 子物体在父物体中的序号
    /// </summary>
    public int GetChildIndex(GameObject Item, Transform Parent)
    {
        for (int i = 0; i < Parent.childCount; i++)
        {
            if (Parent.GetChild(i).gameObject == Item)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 删除一个条目并填充本页
    /// </summary>
    public void DeleteItem(GameObject Item)
    {
        int index = Array.IndexOf(GameObjectItems, Item);
        if (index < 0) return;
        int ItemsIndex = PageIndex * pageItems + index;
        if (ItemsIndex >= Items.Count) return;
        Items.RemoveAt(ItemsIndex);
        if (index == 0 && ItemsIndex >= Items.Count)
        {
            DeleteFirstItem(Item);
            if (PageIndex > 0)
            {
                IsChangePage = true;
                ProPageAnimation(List, () => ChangePage(PageIndex - 1));
            }
        }
        else
        {
            DeleteUpdateItems(index, ItemsIndex);
        }
    }
}
