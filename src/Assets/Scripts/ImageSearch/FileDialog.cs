// Stand-in for the phone's photo picker and camera (devices): the user names an image file or folder.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 桌面版的文件选择框: 输入图片文件或文件夹的路径(手机上由ImagePicker插件打开相册/相机)
/// </summary>
public class FileDialog : MonoBehaviour {

    public Text TitleText;
    public InputField PathInputField;
    UnityAction<string> CallBack;

    /// <summary>
    /// 显示, 确定时回调输入的路径, 取消时回调空字符串
    /// </summary>
    public static void Show(string Title, UnityAction<string> _callback)
    {
        GameObject Prefab = Instantiate(Resources.Load("FileDialogCanvas")) as GameObject;
        Prefab.name = "FileDialogCanvas";
        Prefab.GetComponent<FileDialog>().TitleText.text = Title;
        Prefab.GetComponent<FileDialog>().CallBack = _callback;
    }

    /// <summary>
    /// 选择图片, 结果以插件的格式发送给ObjectName的CallBackName方法
    /// </summary>
    public static void ShowImage(string ObjectName, string CallBackName)
    {
        Show("请输入图片文件路径", (string FilePath) =>
        {
            ImagePicker.ImagePickerResult Result = new ImagePicker.ImagePickerResult();
            Result.mCode = File.Exists(FilePath) ? "1" : "-1";
            Result.Path = FilePath;
            Result.Error = FilePath == string.Empty ? "已取消选择图片" : "图片文件不存在";
            GameObject Receiver = GameObject.Find(ObjectName);
            if (Receiver != null)
            {
                Receiver.SendMessage(CallBackName, JsonUtility.ToJson(Result));
            }
        });
    }

    public void Ok()
    {
        Close(PathInputField.text.Trim());
    }

    public void Cancel()
    {
        Close(string.Empty);
    }

    void Close(string FilePath)
    {
        Destroy(gameObject);
        if (CallBack != null)
        {
            CallBack(FilePath);
        }
    }
}
