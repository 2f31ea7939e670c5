using UnityEngine;
using UnityEngine.UI;

public class ImagePicker
{
    AndroidJavaClass jc;
   public enum PickerType
    {
        Camera = 0,
        Album = 1
    }

    public ImagePicker()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass("com.ralbenix.ImagePicker.ImagePicker");
        }
    }

    public void OpenCamera(string ObjectName, string CallBackName)
    {
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Camera.ToString());
    }
    public void OpenAlbum(string ObjectName, string CallBackName)
    {
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Album.ToString());
    }

    public bool SaveImage(string filePath,string fileName)
    {
        return jc.CallStatic<bool>("SaveImageGallery", filePath, fileName, Application.productName);
    }

    public class ImagePickerResult
    {
        public string mCode;
        public string Error;
        public string Path;
    }

}
