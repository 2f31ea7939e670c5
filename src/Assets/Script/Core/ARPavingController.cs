// Stand-in for AR paving (a device feature): this device answers that it has no AR.
using UnityEngine;

/// <summary>
/// AR铺贴: AR是设备功能, 本设备不支持
/// </summary>
public class ARPavingController : MonoBehaviour
{
    public static ARPavingController Init;

    [System.NonSerialized]
    public bool IsShow;

    void Awake()
    {
        Init = this;
    }

    public void Show()
    {
        IsShow = false;
        UguiMessageBox.Show("提示", "当前设备不支持AR");
    }
}
