/*
 * Expands and collapses a grid list under a toggle with DOTween. Switch animates the list's
 * LayoutElement preferred height between zero and the height GetListHeight computes from the
 * grid's rows, rotates the state icon, and locks the toggle until the 0.3 s tween ends. When
 * expanding, IMoveBottom waits a frame and scrolls the ScrollRect to the bottom if the opened list
 * would end below the viewport. AdjustSize repeats the height calculation as a static helper that
 * tweens any grid list to fit its current children.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class ListSwitch : MonoBehaviour {
    public RectTransform List;
    public RectTransform StateIco;
    public ScrollRect SR;

    /// <summary>
    /// Called with the toggle already holding its new state; the toggle stays non-interactable
    /// until the open or close tween completes, so clicks during the animation are ignored.
    /// </summary>
    public void Switch(Toggle Tog)
    {
        Tog.interactable = false;
        // Activated in both branches so the collapse tween is visible; the list is hidden again
        // only when the collapse finishes.
        List.gameObject.SetActive(true);
        LayoutElement EL = List.GetComponent<LayoutElement>();
        if (Tog.isOn)
        {
            float TargetHeight = GetListHeight();
            StateIco.DOLocalRotate(new Vector3(0f, 0f, -90f), 0.3f);
            EL.DOPreferredSize(new Vector2(EL.preferredWidth,TargetHeight), 0.3f).OnComplete(delegate () {
                Tog.interactable = true;
            });
            StartCoroutine(IMoveBottom(TargetHeight));
        }
        else
        {
            StateIco.DOLocalRotate(Vector3.zero, 0.3f);
            EL.DOPreferredSize(new Vector2(EL.preferredWidth, 0f), 0.3f).OnComplete(delegate ()
            {
                Tog.interactable = true;
                List.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 获取列表高度
    /// </summary>
    /// <returns>高度</returns>
    private float GetListHeight()
    {
        GridLayoutGroup GridLayout = List.GetComponent<GridLayoutGroup>();
        // Rows = ceil(children / columns): 7 children with constraintCount 3 give 2 by integer
        // division, and the remainder 1 adds a third row.
        int Val1 = List.childCount / GridLayout.constraintCount;
        if (List.childCount % GridLayout.constraintCount > 0)
        {
            Val1++;
        }
        float VerticalSpacing = 0f;
        // Spacing only falls between rows, so 3 rows add 2 × spacing.y; with 0 or 1 row it stays
        // 0.
        if (Val1 > 1)
        {
            VerticalSpacing = (Val1 - 1) * GridLayout.spacing.y;
        }
        float ItemHeight = Val1 * GridLayout.cellSize.y;
        // Example: 3 rows of height 100, spacing 10 and padding 5 + 5 give 5 + 5 + 20 + 300 = 330.
        float TargetHeight = (GridLayout.padding.top + GridLayout.padding.bottom + VerticalSpacing + ItemHeight);
        return TargetHeight;
    }

    /// <summary>
    /// 列表超出时,下移一个列表的高度
    /// </summary>
    /// <param name="ListHeight"></param>
    /// <returns></returns>
    private IEnumerator IMoveBottom(float ListHeight)
    {
        //等一帧,RectTransform的es.content.anchoredPosition等属性才可用,不然都是0
        yield return null;

        // The negated viewport height is its lower edge measured downward from the top; the list's
        // bottom is its anchored y minus its height, shifted by the content's scroll offset into
        // the same frame.
        float MaskBottomY = -GlobalClass.GetRectSize(SR.viewport).y;
        float ListBottomY = List.anchoredPosition.y - ListHeight + SR.content.anchoredPosition.y;
        
        // Scrolls only when the opened list reaches below the visible area; normalized position 0
        // is the bottom.
        if (ListBottomY < MaskBottomY)
        {
            SR.DOVerticalNormalizedPos(0f,0.3f);
        }
    }

    /// <summary>
    /// 调整列表大小
    /// </summary>
    /// <param name="List"></param>
    public static void AdjustSize(RectTransform List)
    {
        // Same row and height arithmetic as GetListHeight, but static so callers can refit any
        // grid list after changing its children.
        GridLayoutGroup GridLayout = List.GetComponent<GridLayoutGroup>();
        int Val1 = List.childCount / GridLayout.constraintCount;
        if (List.childCount % GridLayout.constraintCount > 0)
        {
            Val1++;
        }

        float VerticalSpacing = 0f;
        if (Val1 > 1)
        {
            VerticalSpacing = (Val1 - 1) * GridLayout.spacing.y;
        }

        float ItemHeight = Val1 * GridLayout.cellSize.y;

        float TargetHeight = (GridLayout.padding.top + GridLayout.padding.bottom + VerticalSpacing + ItemHeight);

        LayoutElement EL = List.GetComponent<LayoutElement>();
        EL.DOPreferredSize(new Vector2(EL.preferredWidth, TargetHeight), 0.3f);
    }
}
