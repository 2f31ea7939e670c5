/*
 * Represents one row of the tree: shows a title, indents its icon and label by shrinkage, and
 * shows the State arrow only when the row has children. Setting Data names the GameObject after
 * the id and measures the row width a frame later. ShowOrHide reacts to the toggle by asking Tree
 * to insert or remove child rows and rotating the arrow, or, for leaves, locking the chosen leaf
 * and storing it as DisenableItemId; turning a row on also raises Tree.OnItem_Click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using DG.Tweening.Core.Easing;

/// <summary>
/// 单个菜单项
/// </summary>
public class MyTreeViewItem : MonoBehaviour
{
    //菜单容器视图
    public MyTreeView Tree;
    //菜单菜数据
    private MyTreeViewItemData _data;
    //缩进分级变量（子菜单缩进）
    public float shrinkage;
    //菜单文字
    public Text Label;
    //菜单子菜单图标位置
    public RectTransform State;
    //菜单图标
    public RectTransform IcoRect;
    //开关
    public Toggle UITog;
    //存在子菜单
    private bool _haveChild;
    //宽度
    public float Width;
    //内容偏移量
    public float Padding = 5;
    /// <summary>
    /// 菜项有关视图元素
    /// </summary>
    [System.NonSerialized]
    public LayoutElement LElement;

    public MyTreeViewItemData Data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
            gameObject.name = _data.Id;
            Label.text = _data.Title;
            // StartCoroutine needs an active GameObject, which is why MyTreeView activates each
            // new row before assigning Data.
            StartCoroutine(UpdateWidth());
        }
    }

    public bool HaveChild
    {
        get
        {
            return _haveChild;
        }
        set
        {
            _haveChild = value;
            State.gameObject.SetActive(value);
        }
    }

    private void Start()
    {
        LElement = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// 刷新（主副视图 左缩进，主视图菜单菜项宽度调整）
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateWidth()
    {
        // With Padding 5, shrinkage 10 and an icon 20 wide, the icon sits at x = 15 and the label
        // at 5 + 15 + 20 = 40.
        IcoRect.anchoredPosition = new Vector2(Padding + shrinkage, 0);
        //子菜单缩进
        RectTransform LabelRect = Label.GetComponent<RectTransform>();
        LabelRect.anchoredPosition = new Vector2(Padding + IcoRect.anchoredPosition.x + IcoRect.sizeDelta.x, 0);

        yield return null;
        // Measured one frame later so the label's preferred width reflects the new text.
        Width = Label.preferredWidth + LabelRect.anchoredPosition.x;
        // The larger of the measured width and the current minimum is kept, so a width already
        // matched by the tree is never reduced.
        if (Width > LElement.minWidth)
        {
            LElement.minWidth = Width;
        }
        else
        {
            Width = LElement.minWidth;
        }
    }

    /// <summary>
    /// 菜单选中事件
    /// </summary>
    /// <param name="Tog"></param>
    public void ShowOrHide(Toggle Tog)
    {
        //左小箭头旋转90度，子菜单出现（提升层数等于父菜单层数+Tree菜单层级数）
        if (Tree.IsSetState)
        {
            // The tree is still inserting rows, so this toggle change is ignored.
            return;
        }
        if (Tog.isOn)
        {
            Tree.SelectItem = this;//界面菜单操作选择实体
            if (_haveChild)
            {
                Tree.CreatItemChild(Tog.GetComponent<MyTreeViewItem>());
                State.DOLocalRotate(new Vector3(0, 0, -90), 0.3f);
            }
            else
            {
                //没有子菜单，取消菜单选择功能
                Tree.DisenableItemId = Data.Id;
                // A selected leaf is locked so clicking it again cannot deselect it; it becomes
                // clickable again when another leaf in the group turns it off.
                Tog.interactable = false;
            }
            //菜单选中事件
            if (Tree.OnItem_Click != null)
            {
                Tree.OnItem_Click.Invoke();
            }
        }
        else
        {
            if (_haveChild)
            {
                //菜单取消（删除子菜单）
                Tree.DeleteItemChild(Tog.GetComponent<MyTreeViewItem>());
                // The arrow turns back while the child rows are removed.
                State.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
            }
            else
            {
                Tog.interactable = true;
            }
        }
    }
}
