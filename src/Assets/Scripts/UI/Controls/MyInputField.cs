using UnityEngine.UI;

namespace MYUI
{
    /// <summary>
    /// 项目的输入框(与InputField相同: text, readOnly, interactable, onEndEdit)
    /// </summary>
    public class MyInputField : InputField
    {
    }
}
