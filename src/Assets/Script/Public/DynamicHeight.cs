/*
 * Sizes this object to Padding plus the heights of the active RectTransforms in Childers,
 * recalculating in Start and every frame, also in edit mode. The total goes to the LayoutElement's
 * preferredHeight when there is one, and otherwise to the RectTransform's height.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DynamicHeight : MonoBehaviour
{
    public RectTransform[] Childers;
    public float Padding;

    RectTransform _rt;
    /// <summary>
    /// Both accessors cache the component after the first lookup that finds one; while none is
    /// found, each call looks again.
    /// </summary>
    public RectTransform RT { get { if (_rt == null) { _rt = GetComponent<RectTransform>(); } return _rt; } }
    LayoutElement _layoutElement;
    public LayoutElement layoutElement { get { if (_layoutElement == null) { _layoutElement = GetComponent<LayoutElement>(); } return _layoutElement; } }

    float PHeight;
    // Use this for initialization
    void Start()
    {
        if (Childers != null)
        {
            PHeight = GetHeight();
            if (layoutElement != null)
            {
                if (layoutElement.preferredHeight != PHeight)
                {
                    layoutElement.preferredHeight = PHeight;
                }
            }
            else
            {
                if (RT.sizeDelta.y != PHeight)
                {
                    RT.sizeDelta = new Vector2(RT.sizeDelta.x, PHeight);
                }
            }
        }
    }

    float GetHeight()
    {
        float H = Padding;
        foreach (RectTransform rt in Childers)
        {
            // Only activeSelf is checked, so a child hidden by an inactive parent still counts.
            // Example: Padding 10, active heights 30 and 40 and one inactive child give 80.
            H += rt.gameObject.activeSelf ? rt.sizeDelta.y : 0;
        }
        return H;
    }

    // Update is called once per frame
    void Update()
    {
        if (Childers != null)
        {
            PHeight = GetHeight();
            if (layoutElement != null)
            {
                // Writes only when the value has changed.
                if (layoutElement.preferredHeight != PHeight)
                {
                    layoutElement.preferredHeight = PHeight;
                }
            }
            else
            {
                if (RT.sizeDelta.y != PHeight)
                {
                    RT.sizeDelta = new Vector2(RT.sizeDelta.x, PHeight);
                }
            }
        }
    }
}
