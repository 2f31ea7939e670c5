/*
 * Hides every child row of GridList that lies outside the window the Mask shows, and shows the
 * rest again, once per frame in LateUpdate after the scroll position has moved. Rows are taken to
 * be 50 units tall, so height is half a row and height / 2 a quarter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 国家列表显示
/// </summary>
public class ContryList : MonoBehaviour
{
    public RectTransform Mask;

    public RectTransform GridList;


    private void LateUpdate()
    {
        float height = 50.0f / 2;
        float distancePernetX = (-GridList.anchoredPosition.y + height);
        float distancePernetCX = (GridList.anchoredPosition.y + Mask.rect.height + height);

        for (int i = 0; i < GridList.childCount; i++)
        {
            // The visible band runs from -y + 25 down to -(y + mask height + 25); a row is hidden
            // when it lies wholly past either edge.
            if (GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y + height / 2 < -distancePernetCX || GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y - height / 2 > distancePernetX)
            {
                GridList.GetChild(i).gameObject.SetActive(false);
                continue;
            }
            else
            {
                GridList.GetChild(i).gameObject.SetActive(true);
            }

        }

    }
}
