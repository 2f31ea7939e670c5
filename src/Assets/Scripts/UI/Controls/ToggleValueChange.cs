using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 开关值改变与长按事件(参数为开关本身)
/// </summary>
public class ToggleValueChange : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public delegate void ToggleValueChangeEventHandler(Toggle sender);
    public delegate void LongPressEventHandler(Toggle sender);

    public event ToggleValueChangeEventHandler ValueChange;
    public event LongPressEventHandler LongPress;

    /// <summary>
    /// 长按时间(秒)
    /// </summary>
    public float LongPressTime = 1f;

    Toggle Tog;
    bool IsDown;
    float DownTime;

    void Awake()
    {
        Tog = GetComponent<Toggle>();
        Tog.onValueChanged.AddListener((bool isOn) =>
        {
            if (ValueChange != null)
            {
                ValueChange(Tog);
            }
        });
    }

    void Update()
    {
        if (IsDown && Time.time - DownTime >= LongPressTime)
        {
            IsDown = false;
            if (LongPress != null)
            {
                LongPress(Tog);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        IsDown = true;
        DownTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        IsDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsDown = false;
    }
}
