using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 分享方式选择: ImageShare(图片), VRShare(全景), ImageVRShare(图片带全景二维码)
/// </summary>
public class PhoneShare : MonoBehaviour
{
    private UnityAction<string> CallBack;

    public static void Show(UnityAction<string> onSelect)
    {
        GameObject go = Instantiate(Resources.Load("PhoneShareCanvas")) as GameObject;
        go.name = "PhoneShareCanvas";
        go.GetComponent<PhoneShare>().CallBack = onSelect;
    }

    public void Select(string name)
    {
        Destroy(gameObject);
        CallBack(name);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
