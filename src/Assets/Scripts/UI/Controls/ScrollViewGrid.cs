using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 滚动列表: 启用期间加载新条目(ImageItem)的图片, 转发子物体的拖拽
/// </summary>
public class ScrollViewGrid : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    ScrollRect SR;

    ScrollRect Scroll
    {
        get
        {
            if (SR == null) SR = GetComponent<ScrollRect>();
            return SR;
        }
    }

    void LateUpdate()
    {
        UpdateItem();
    }

    /// <summary>
    /// 加载列表中条目的图片
    /// </summary>
    public void UpdateItem()
    {
        if (!enabled || Scroll == null || Scroll.content == null)
        {
            return;
        }
        foreach (ImageItem item in Scroll.content.GetComponentsInChildren<ImageItem>())
        {
            item.Load();
        }
    }

    /// <summary>
    /// 滚动到第index个条目, -1为最后一个
    /// </summary>
    public void ScrollBarSetItem(int index)
    {
        int count = Scroll.content.childCount;
        if (index < 0 || index >= count)
        {
            index = count - 1;
        }
        float pos = count > 1 ? (float)index / (count - 1) : 0f;
        if (Scroll.vertical)
        {
            Scroll.verticalNormalizedPosition = 1f - pos;
        }
        else
        {
            Scroll.horizontalNormalizedPosition = pos;
        }
        UpdateItem();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Scroll.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Scroll.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Scroll.OnEndDrag(eventData);
        UpdateItem();
    }
}
