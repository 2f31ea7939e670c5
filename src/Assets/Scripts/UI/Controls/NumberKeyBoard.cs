using UnityEngine;

/// <summary>
/// 数字键盘: 显示期间IsShow为true(场景点击不处理)
/// </summary>
public class NumberKeyBoard : MonoBehaviour
{
    public static bool IsShow;

    void OnEnable()
    {
        IsShow = true;
    }

    void OnDisable()
    {
        IsShow = false;
    }
}
