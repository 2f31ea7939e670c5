/*
 * Forwards pointer drags on a crop handle to whichever of CutImageMask and TransformImageMask is
 * assigned. It passes its own RectTransform so the mask can tell handles apart by name, and it
 * shows that mask's magnifier only while the drag lasts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragPoint : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private RectTransform ParentRect;
    public TransformImageMask TransformMask;
    public CutImageMask Mask;

    private RectTransform SelfRect;

    //按下时鼠标位置
    private Vector2 PressPosition;

    private void Awake()
    {
        // Cached for DragMove, which reads this handle's name, size and position.
        SelfRect = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(Mask != null)
        {
            Mask.AMagnifyingGlass.SetActive(true);
        }
        if(TransformMask != null)
        {
            TransformMask.AMagnifyingGlass.SetActive(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Uses the same 1024-over-screen-width scaling as CutImageMask.OnDrag, so handle drags and
        // whole-crop drags move alike.
        float Rate = 1024f / Screen.width;
        if(Mask != null)
        {
            Mask.DragMove(SelfRect, eventData.delta * Rate);
        }
        if(TransformMask != null)
        {
            TransformMask.DragMove(SelfRect, eventData.delta * Rate);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Mask != null)
        {
            Mask.AMagnifyingGlass.SetActive(false);
        }
        if(TransformMask != null)
        {
            TransformMask.AMagnifyingGlass.SetActive(false);
        }
    }

    /// <summary>
    /// 继承往上找
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="go"></param>
    /// <returns></returns>
    private T FindInParents<T>(GameObject go) where T : Component
    {
        // Checks the object itself first, then walks up the parents, returning the nearest match,
        // or null when go is null or no match is found.
        if (go == null)
        {
            return default(T);
        }
        var comp = go.GetComponent<T>();
        if (comp != null)
        {
            return comp;
        }

        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
}
