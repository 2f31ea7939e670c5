using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 计算器输入框: 点击获得焦点, 由计算器键盘输入
/// </summary>
public class JSQInputField : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 显示文字
    /// </summary>
    public Text TextValue;
    /// <summary>
    /// 获得焦点时显示
    /// </summary>
    public GameObject Focus;
    /// <summary>
    /// 最多字符数
    /// </summary>
    public int MaxLength = 10;

    string _text = string.Empty;

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            if (TextValue != null)
            {
                TextValue.text = _text;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (JSQView.Init != null && JSQView.Init.SetSelectInputField(this) && Focus != null)
        {
            Focus.SetActive(true);
        }
    }

    /// <summary>
    /// 键盘输入: 数字, ".", "Delete"(退格), "Clear"(清空)
    /// </summary>
    public void InputChar(string key)
    {
        switch (key)
        {
            case "Delete":
                if (Text.Length > 0) Text = Text.Substring(0, Text.Length - 1);
                break;
            case "Clear":
                Text = string.Empty;
                break;
            case ".":
                if (!Text.Contains(".") && Text.Length < MaxLength) Text = (Text.Length == 0 ? "0" : Text) + ".";
                break;
            default:
                if (key.Length == 1 && char.IsDigit(key[0]) && Text.Length < MaxLength)
                {
                    Text = Text == "0" ? key : Text + key;
                }
                break;
        }
    }

    /// <summary>
    /// 失去焦点
    /// </summary>
    public void MissFocus()
    {
        if (Focus != null)
        {
            Focus.SetActive(false);
        }
    }
}
