using UnityEngine;

/// <summary>
/// 户型空间预览（天空盒全景）
/// </summary>
public class UserVRController : MonoBehaviour
{
    public GameObject Sky;

    /// <summary>
    /// 关闭预览，回到界面
    /// </summary>
    public void Close()
    {
        Destroy(Sky);
        MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(true);
        MenuController.Init.UICanvas.gameObject.SetActive(true);
        Destroy(gameObject);
    }
}
