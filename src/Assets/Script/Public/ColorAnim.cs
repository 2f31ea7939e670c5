/*
 * Tints a target Graphic and an optional list of extra Graphics with the normal, highlighted or
 * disabled color. The choice depends on pointer hover and on the interactable flag of the
 * Selectable on the same object. The Interactable setter applies the matching color, and Update
 * copies the Selectable's flag into it whenever the two differ. The pointer handlers track hover
 * and recolor only while the object is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ColorAnim : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
{
    /// <summary>
    /// Backing field, not serialized; the pointer handlers and OnDisable read it directly and skip
    /// the setter's recoloring.
    /// </summary>
    [System.NonSerialized]
    public bool interactable;
    public Graphic TargetGraphic;
    public Graphic[] TargetGraphicList;
    public Color NormalColor = Color.white;
    public Color HighlightedColor = Color.white;
    public Color DisabledColor = Color.white;

    private bool isPointInside;

    public bool Interactable
    {
        get
        {
            return interactable;
        }
        set
        {
            interactable = value;
            // Without a TargetGraphic the setter stores the flag but changes no colors, not even
            // those in the list.
            if (TargetGraphic != null)
            {
                if (!value)
                {
                    TargetGraphic.color = DisabledColor;
                    SetTargetGraphicListColor(DisabledColor);
                }
                else
                {
                    if (isPointInside)
                    {
                        TargetGraphic.color = HighlightedColor;
                        SetTargetGraphicListColor(HighlightedColor);
                    }
                    else
                    {
                        TargetGraphic.color = NormalColor;
                        SetTargetGraphicListColor(NormalColor);
                    }
                }
            }
        }
    }

    void Start()
    {
        // Matches the colors to the Selectable's starting state.
        Interactable = GetComponent<Selectable>().interactable;
    }

    void SetTargetGraphicListColor(Color TempColor)
    {
        if (TargetGraphicList != null)
        {
            for (int i = 0; i < TargetGraphicList.Length; i++)
            {
                TargetGraphicList[i].color = TempColor;
            }
        }
    }
	void OnDisable()
	{		
		// On disable, any highlight is replaced by the normal or disabled color; isPointInside
		// itself is not cleared.
		if (interactable)
		{
			TargetGraphic.color = NormalColor;
			SetTargetGraphicListColor(NormalColor);
		}
		else
		{
			TargetGraphic.color = DisabledColor;
			SetTargetGraphicListColor(DisabledColor);
		}
	}

    //==============接口实现=================

	public void OnPointerEnter(PointerEventData EventData)
    {

        // While a press is in progress, entering counts as hover only when the press began on this
        // object; with no press, any entry counts.
        if (EventData.eligibleForClick)
        {
            if (EventData.pointerPress == gameObject)
            {
                isPointInside = true;
            }
        }
        else
        {
            isPointInside = true;
        }

        if (interactable && isPointInside)
        {
            TargetGraphic.color = HighlightedColor;
            SetTargetGraphicListColor(HighlightedColor);
        }
    }

	public void OnPointerExit(PointerEventData EventData)
    {
        isPointInside = false;
        if (interactable)
        {
            TargetGraphic.color = NormalColor;
            SetTargetGraphicListColor(NormalColor);
        }
    }

    void Update()
    {
        if (GetComponent<Selectable>() != null)
        {
            // Colors are reapplied only when the Selectable's flag differs from the stored one.
            if (GetComponent<Selectable>().interactable != Interactable)
            {
                Interactable = GetComponent<Selectable>().interactable;
            }
        }
    }
}
