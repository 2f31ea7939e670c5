/*
 * Lays out children left to right: each child keeps the preferred width of its LayoutElement, gets
 * the fixed cellHeight, and moves to a new row when it would pass the container's width.
 * CalculateLayoutInputVertical walks the children to count rows, reports the resulting height and
 * resizes its own RectTransform to match. SetLayoutVertical then repeats the same wrapping walk to
 * place each child, so a change to the wrap rules must be made in both walks.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Flow layout: children keep their preferred width and wrap into rows of a fixed height.
/// </summary>
public class MyGridLayoutGroup : LayoutGroup
{
    /// <summary>
    /// Height given to every child; together with spacing.y it sets the distance from one row to
    /// the next.
    /// </summary>
    [SerializeField] protected float m_CellHeight = 100f;

    /// <summary>
    /// The height to use for each cell in the grid.
    /// </summary>
    public float cellHeight { get { return m_CellHeight; } set { SetProperty(ref m_CellHeight, value); } }

    /// <summary>
    /// x is the gap between neighbours in a row and y the gap between rows; x enters the wrap test
    /// and y the height formula.
    /// </summary>
    [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

    /// <summary>
    /// The spacing to use between layout elements in the grid on both axises.
    /// </summary>
    public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }  

    protected MyGridLayoutGroup()
    {
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

      // Reports the container's current width as both minimum and preferred width, so its width is
      // not derived from its children.
      SetLayoutInputForAxis(rectTransform.rect.size.x, rectTransform.rect.size.x,-1, 0);
    }
    public override void CalculateLayoutInputVertical()
    {
        // _ChildW is the running right edge of the current row, starting at padding.left, and it
        // equals padding.left exactly when the next child opens a row. Example: width 300,
        // padding.left 10, spacing.x 10, widths 100, 100, 100 give 110, then 220, then 230 + 100 =
        // 330 > 300, so one wrap occurs and the final row makes 2 rows. Every child transform is
        // counted here, active or not, while placement walks rectChildren.
        int _Line = 0;//行数,默认为0行  
        float _W = rectTransform.rect.size.x;//父物体的宽
        float _ChildW = padding.left;//子物体的总宽
        for (int i = 0; i < rectTransform.childCount; i++)
        {
            // Every child needs a LayoutElement, whose preferredWidth is its cell width.
            float _ChildCellW = rectTransform.GetChild(i).GetComponent<LayoutElement>().preferredWidth;
            if (_ChildW == padding.left)
            {
                //第一个
                _ChildW = _ChildW + _ChildCellW;
                // A single child wider than the container logs a warning and returns before any
                // height is set.
                if (_ChildW > _W)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    return;
                }
            }
            else
            {
                //第一个以后
                _ChildW = _ChildW + spacing.x;
                // If the gap alone reaches the edge, the child wraps without its width being added
                // first.
                if (_ChildW >= _W)
                {
                    _Line++;
                    _ChildW = padding.left + _ChildCellW;
                }
                else
                {
                    _ChildW = _ChildW + _ChildCellW;
                    if (_ChildW > _W)
                    {
                        _Line++;
                        _ChildW = padding.left + _ChildCellW;
                    }
                    else if (_ChildW == _W)
                    {
                        // A child that ends exactly at the width stays on this row; resetting to
                        // padding.left makes the next child open a new row as a first child.
                        _Line++;
                        _ChildW = padding.left;
                    }
                }

            }
        }
        // Counts the row still being filled, so a container with at least one child has at least
        // one row.
        _Line++;
        // Rows times pitch, minus the gap after the last row. Example: 2 rows, cellHeight 100,
        // spacing.y 5, padding 10 top and 10 bottom give 20 + 210 - 5 = 225.
        float _H = padding.vertical + (cellHeight + spacing.y) * _Line - spacing.y;
        SetLayoutInputForAxis(_H, _H, -1, 1);
        // Pins the container to its parent's top edge and stretches it across the width, then sets
        // the bottom offset so the height is _H; with offsetMax.y 0 and _H 225 the bottom offset
        // becomes -225.
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.offsetMax = new Vector2(0, rectTransform.offsetMax.y);
        rectTransform.offsetMin = new Vector2(0, rectTransform.offsetMax.y - _H);
    }

    /// <summary>
    /// Called by the layout system. Also see ILayoutElement
    /// </summary>
    public override void SetLayoutHorizontal()
    {

    }

    /// <summary>
    /// Called by the layout system. Also see ILayoutElement
    /// </summary>
    public override void SetLayoutVertical()
    {
        // The horizontal pass is empty, so both x and y of each child are set here.
        SetCellsAlongAxis(1);
    }

    private void SetCellsAlongAxis(int axis)
    {
        // Axis 0 only drives anchors, position and pivot through the tracker and sets sizes,
        // without placing the children.
        if (axis == 0)
        {
            // Only set the sizes
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform rect = rectChildren[i];

                m_Tracker.Add(this, rect,
                    DrivenTransformProperties.Anchors |
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.Pivot);

                rect.anchorMin = Vector2.up;
                rect.anchorMax = Vector2.up;
                rect.sizeDelta = new Vector2(rect.GetComponent<LayoutElement>().preferredWidth, cellHeight);

            }
            return;
        }
        int _Line = 0;//行数,默认为0行  
        float _W = rectTransform.rect.size.x;//父物体的宽
        float _ChildW = padding.left;//子物体的总宽
        // _ChildPosX is the child's left edge, including padding.left, and _ChildPosY is its row
        // index.
        float _ChildPosX = 0;//起点位置
        float _ChildPosY = 0;//所在行
        for (int i = 0; i < rectChildren.Count; i++)
        {
            // The row is read before the wrap test, so a child that exactly fills a row keeps the
            // old row while _Line moves on for the next child.
            _ChildPosY = _Line;
            float _ChildCellW = rectChildren[i].GetComponent<LayoutElement>().preferredWidth;
            if (_ChildW == padding.left)
            {
                //第一个
                _ChildW = _ChildW + _ChildCellW;
                if (_ChildW > _W)
                {
                    Debug.LogWarning("单个子物体宽度大于容器宽度");
                    return;
                }
                else
                {
                    // The left edge is the running edge minus this child's width, which for a
                    // first child is padding.left.
                    _ChildPosX = _ChildW - _ChildCellW;
                }
            }
            else
            {
                //第一个以后
                _ChildW = _ChildW + spacing.x;
                if (_ChildW >= _W)
                {
                    _Line++;
                    _ChildPosY = _Line;
                    _ChildW = padding.left + _ChildCellW;
                    _ChildPosX = _ChildW - _ChildCellW;
                }
                else
                {
                    _ChildW = _ChildW + _ChildCellW;
                    if (_ChildW > _W)
                    {
                        _Line++;
                        _ChildPosY = _Line;
                        _ChildW = padding.left + _ChildCellW;
                        _ChildPosX = _ChildW - _ChildCellW;
                    }
                    else if (_ChildW == _W)
                    {
                        _Line++;
                        _ChildPosX = _ChildW - _ChildCellW;
                        _ChildW = padding.left;
                        Debug.Log(rectChildren[i].name + ":" + _ChildPosX);
                    }
                    else
                    {
                        _ChildPosX = _ChildW - _ChildCellW;
                    }

                }

            }
            RectTransform rect = rectChildren[i];

            float min = LayoutUtility.GetMinSize(rect, axis);
            float preferred = LayoutUtility.GetPreferredSize(rect, axis);
            float _CW = rect.GetComponent<LayoutElement>().preferredWidth;
            // Top-left anchors make SetChildAlongAxis measure x from the left and y down from the
            // top.
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(_CW, cellHeight);
            SetChildAlongAxis(rect, 0, _ChildPosX, _CW);//设置基点
            // y is padding.top plus the row index times the row pitch; for row 1 with cellHeight
            // 100, spacing.y 5 and top padding 10 that is 115.
            SetChildAlongAxis(rectChildren[i], 1, padding.top + (cellHeight + spacing[1]) * _ChildPosY, cellHeight);//行

        }
    }

}
