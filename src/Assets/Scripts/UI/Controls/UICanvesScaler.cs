using UnityEngine;

/// <summary>
/// 画布缩放(扩展模式): UI尺寸不小于参考分辨率, 多出的宽或高留给界面自适应
/// </summary>
public class UICanvesScaler : MonoBehaviour
{
    public Vector2 ReferenceResolution = new Vector2(1920, 1080);

    static Vector2 Reference = new Vector2(1920, 1080);

    void Awake()
    {
        Reference = ReferenceResolution;
    }

    /// <summary>
    /// 屏幕像素到UI单位的比例
    /// </summary>
    static float Scale
    {
        get { return Mathf.Min(Screen.width / Reference.x, Screen.height / Reference.y); }
    }

    /// <summary>
    /// UI高度
    /// </summary>
    public static float GetScaleHeight()
    {
        return Screen.height / Scale;
    }

    /// <summary>
    /// UI区域大小
    /// </summary>
    public Vector2 GetUIAreaSize()
    {
        return new Vector2(Screen.width / Scale, Screen.height / Scale);
    }

    /// <summary>
    /// UI宽度比参考宽度多出的部分
    /// </summary>
    public float WPoor
    {
        get { return Screen.width / Scale - Reference.x; }
    }

    /// <summary>
    /// 屏幕像素换算为UI单位
    /// </summary>
    public Vector2 PointToScreenPoint(Vector2 point)
    {
        return point / Scale;
    }
}
