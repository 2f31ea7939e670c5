/*
 * Turns a product list item into a drag source. A mostly horizontal drag, when EnableDrag allows
 * it, creates an icon from the "Prefabs/DragProduct" resource that follows the pointer. Any other
 * drag is passed on to the parent ScrollRect, and to its ScrollViewGrid when that is enabled.
 * Ending an icon drag destroys the icon and calls TextureController.UserTexture.EndProductDrag,
 * while the static IsDrag and Init expose the drag to other code.
 */
using System.ComponentModel;
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ProductDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{

    /// <summary>
    ///内部变量
    /// </summary>
    public Image ProductImage;
    public Text ProductName;
    private GameObject m_DraggingIcon;  // The icon that will follow the mouse
    private RectTransform m_DraggingPlane;  // The hit plane that is under the drag icon
    public ScrollRect ParentScrollRect;
    private Vector2 PointPosition;
    /// <summary>
    /// Set to true when an icon is created and to false in OnEndDrag.
    /// </summary>
    public static bool IsDrag = false;
    /// <summary>
    /// Set to the item that began the latest drag, even when that drag went to the scroll view.
    /// </summary>
    public static ProductDrag Init;
    [System.NonSerialized]
    public Transform JT;
    public static int gi;
    public bool dragOnSurfaces = true;  // Whether the icon will be dragged onto UI elements (like the Panel) or the actual playing field

    public void OnBeginDrag(PointerEventData eventData) // We have clicked something that can be dragged. What we want to do is create an icon for this.
    {
        Init = this;
        var canvas = FindInParents<Canvas>(gameObject);
        if (canvas == null)
            return;

        // The first drag delta picks the mode. For example, (5,2) drags a product, while (2,5) or
        // a tie scrolls the list.
        if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) && EnableDrag())
        {

            if(GetComponent<Toggle>()!=null)
                GetComponent<Toggle>().isOn = true;

            m_DraggingIcon = Instantiate(Resources.Load("Prefabs/DragProduct")) as GameObject;
            m_DraggingIcon.name = "icon";
            JT = m_DraggingIcon.transform.Find("JT");
            // Passing false keeps the prefab's local layout under the canvas, and SetAsLastSibling
            // draws the icon above the other UI.
            m_DraggingIcon.transform.SetParent(canvas.transform, false);
            m_DraggingIcon.transform.SetAsLastSibling();
            m_DraggingIcon.transform.Find("Image").GetComponent<Image>().sprite = ProductImage.sprite;
            m_DraggingIcon.transform.Find("Image").GetComponent<Image>().preserveAspect = true;
            m_DraggingIcon.transform.Find("Text").GetComponent<Text>().text = ProductName.text;
            if (dragOnSurfaces)
            {
                m_DraggingPlane = transform as RectTransform;
            }
            else
            {
                m_DraggingPlane = canvas.transform as RectTransform;
            }
            IsDrag = true;
            SetDraggedPosition(eventData);
        }
        else
        {
            // Stops the release from also counting as a click on this item once it scrolls.
            eventData.eligibleForClick = false;
            ParentScrollRect.OnBeginDrag(eventData);
            if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
            {
                ParentScrollRect.GetComponent<ScrollViewGrid>().OnBeginDrag(eventData);
            }
        }
    }

    /// <summary>
    /// Blocks product dragging while irregular paving, a texture change, cutting or a Pinhua
    /// texture change is active.
    /// </summary>
    public static bool EnableDrag()
    {
        if (TextureController.UserTexture.PavingType == PavingMethod.Irregular || CombinationClass.CmbObject.IsChangeTexture || CutController.UserCut.IsCut || PinhuaController.UserController.IsChangeTexture)
        {
            return false;
        }
        return true;
    }

    public void OnDrag(PointerEventData data)
    {
        if (m_DraggingIcon != null)
            SetDraggedPosition(data);
        else
        {
            ParentScrollRect.OnDrag(data);
            if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
            {
                ParentScrollRect.GetComponent<ScrollViewGrid>().OnDrag(data);
            }
        }
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        // With dragOnSurfaces, the plane follows whichever RectTransform is under the pointer, so
        // the icon takes that element's rotation.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
        {
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;
        }

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // The icon moves only when the screen point can be mapped onto the plane, and otherwise it
        // keeps its last position.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = m_DraggingPlane.rotation;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_DraggingIcon != null)
        {
            Destroy(m_DraggingIcon);
            IsDrag = false;
           
            // Only a real product drag notifies the texture controller, while a scroll drag just
            // ends the scroll.
            TextureController.UserTexture.EndProductDrag();
        }
        else
        {
            ParentScrollRect.OnEndDrag(eventData);
            if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
            {
                ParentScrollRect.GetComponent<ScrollViewGrid>().OnEndDrag(eventData);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Destroys a leftover icon on release but leaves IsDrag and EndProductDrag to OnEndDrag.
        if (m_DraggingIcon != null)
        {
            Destroy(m_DraggingIcon);
        }
    }

    /// <summary>
    /// Checks the object itself and then each ancestor in turn, and returns the nearest match. It
    /// returns null when go is null or no component is found.
    /// </summary>
    static public T FindInParents<T>(GameObject go) where T : UnityEngine.Component
    {
        if (go == null) return null;
        T comp = go.GetComponent<T>();
        if (comp != null)
            return comp;

        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
}
