using UnityEngine;

/// <summary>
/// 双指缩放输入
/// </summary>
public class TouchInput : MonoBehaviour
{
    public static TouchInput Init;

    /// <summary>
    /// 本帧双指距离变化(相对屏幕高度)
    /// </summary>
    public float DoubleMoveDelt;
    /// <summary>
    /// 是否双指按下
    /// </summary>
    public bool DoubleDown;

    float LastDistance;

    public static void Initialize()
    {
        if (Init == null)
        {
            Init = new GameObject("TouchInput").AddComponent<TouchInput>();
        }
    }

    public static void Destroy()
    {
        if (Init != null)
        {
            UnityEngine.Object.Destroy(Init.gameObject);
            Init = null;
        }
    }

    void Update()
    {
        if (Input.touchCount > 1)
        {
            float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            DoubleMoveDelt = DoubleDown ? (distance - LastDistance) / Screen.height : 0f;
            LastDistance = distance;
            DoubleDown = true;
        }
        else
        {
            DoubleMoveDelt = 0f;
            DoubleDown = false;
        }
    }
}
