using UnityEngine;

/// <summary>
/// 图片进度条(登录界面下载进度的显示物体)
/// </summary>
public class ImageSlider : MonoBehaviour
{
}
