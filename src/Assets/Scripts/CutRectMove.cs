/*
 * Keeps the crop rectangle inside the preview it sits in. It clamps the rectangle's centre offset
 * to half the size difference on each axis, and it only acts while CutController's preview holds a
 * texture.
 */
using UnityEngine;

public class CutRectMove : MonoBehaviour
{
    /// <summary>
    /// The dragged crop rectangle. The clamp expects both it and this object to be centred, so
    /// anchoredPosition 0 means the rectangle is centred in the preview.
    /// </summary>
    public RectTransform CutRect;
    private Vector2 Size;
    float x, y;

    /// <summary>
    /// 不超过矩形区域
    /// </summary>
    public void ChangeValue()
    {
        if (CutController.UserCut.Product.GetComponent<UnityEngine.UI.RawImage>().texture != null)
        {
            Size = GetComponent<RectTransform>().sizeDelta;
            x = CutRect.anchoredPosition.x;
            y = CutRect.anchoredPosition.y;

            // Example: with a 300-wide preview and a 100-wide rectangle, x is held between -100
            // and 100. If the rectangle is as wide as the preview, x becomes 0.
            if (CutRect.anchoredPosition.x > (Size.x - CutRect.sizeDelta.x) / 2)
            {
                x = ((Size.x - CutRect.sizeDelta.x) / 2);
            }
            if (CutRect.anchoredPosition.x < -(Size.x - CutRect.sizeDelta.x) / 2)
            {
                x = -((Size.x - CutRect.sizeDelta.x) / 2);
            }
            if (CutRect.anchoredPosition.y > (Size.y - CutRect.sizeDelta.y) / 2)
            {
                y = ((Size.y - CutRect.sizeDelta.y) / 2);
            }
            if (CutRect.anchoredPosition.y < -(Size.y - CutRect.sizeDelta.y) / 2)
            {
                y = -((Size.y - CutRect.sizeDelta.y) / 2);
            }
            CutRect.anchoredPosition = new Vector2(x, y);
        }
    }
}
