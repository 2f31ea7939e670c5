using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 把条目上的点击, 按钮, 开关事件带上发送者转发出去
/// </summary>
public class UIEvent : MonoBehaviour, IPointerClickHandler
{
    public delegate void UnityUIHandle<T>(T sender);

    /// <summary>
    /// 点击(参数为本物体)
    /// </summary>
    public event UnityUIHandle<GameObject> OnClick;
    /// <summary>
    /// 子物体中的按钮点击(参数为按钮)
    /// </summary>
    public event UnityUIHandle<Button> OnButtonClick;
    /// <summary>
    /// 开关值改变(参数为开关)
    /// </summary>
    public event UnityUIHandle<Toggle> OnToggleValueChange;

    /// <summary>
    /// 点击时发送的物体(如按钮所在的列表条目), 未设置时为本物体
    /// </summary>
    public GameObject Sender;

    Button SelfButton;

    void Awake()
    {
        SelfButton = GetComponent<Button>();
        if (SelfButton != null)
        {
            SelfButton.onClick.AddListener(Click);
        }
        foreach (Button btn in GetComponentsInChildren<Button>(true))
        {
            if (btn != SelfButton)
            {
                Button b = btn;
                b.onClick.AddListener(() => { if (OnButtonClick != null) OnButtonClick(b); });
            }
        }
        Toggle tog = GetComponent<Toggle>();
        if (tog != null)
        {
            tog.onValueChanged.AddListener((bool isOn) => { if (OnToggleValueChange != null) OnToggleValueChange(tog); });
        }
    }

    void Click()
    {
        if (OnClick != null)
        {
            OnClick(Sender != null ? Sender : gameObject);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (SelfButton == null)
        {
            Click();
        }
    }
}
