// Stand-in for a Bluetooth printer (a device): it logs the picture and answers that no printer is connected.
using UnityEngine;

/// <summary>
/// 蓝牙打印: 打印机是设备, 这里只记录要打印的图片
/// </summary>
public class BlueToothPrintController : MonoBehaviour
{
    public static void Show(Texture2D texture)
    {
        Debug.Log("BlueToothPrint: " + texture.width + "x" + texture.height + " " + texture.name);
        UguiMessageBox.Show("提示", "未连接蓝牙打印机");
    }
}
