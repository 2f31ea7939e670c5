/*
 * Wraps a native Android image picker. On Android it calls static Java methods; elsewhere it falls
 * back to FileDialog for picking and to a copy under persistentDataPath/Pictures for saving. Pick
 * results arrive later through a method named by the caller on a GameObject named by the caller.
 * The text is JSON that ImageViewer decodes into ImagePickerResult.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImagePicker
{
    /// <summary>
    /// Stays null on every platform except Android, and a null value selects the fallback paths
    /// below.
    /// </summary>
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
        if (jc == null) { FileDialog.ShowImage(ObjectName, CallBackName); return; }
        // The picker type is passed as the enum's name, "Camera" or "Album".
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Camera.ToString());
    }
    public void OpenAlbum(string ObjectName, string CallBackName)
    {
        if (jc == null) { FileDialog.ShowImage(ObjectName, CallBackName); return; }
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Album.ToString());
    }

    public bool SaveImage(string filePath,string fileName)
    {
        if (jc == null)
        {
            string Gallery = Application.persistentDataPath + "/Pictures";
            System.IO.Directory.CreateDirectory(Gallery);
            // The copy overwrites any existing file and keeps the source extension; for example
            // "/tmp/a.png" saved as "x" becomes Pictures/x.png.
            System.IO.File.Copy(filePath, Gallery + "/" + fileName + System.IO.Path.GetExtension(filePath), true);
            return true;
        }
        return jc.CallStatic<bool>("SaveImageGallery", filePath, fileName, Application.productName);
    }

    public class ImagePickerResult
    {
        public string mCode;
        public string Error;
        public string Path;
    }

}
