/*
 * Turns ImagePicker's name-based callbacks into a Texture2D callback. Each static Get method
 * creates a temporary GameObject named "ImageView" carrying this component, and the picker is told
 * that object's name and the method to call. The returned JSON is decoded and the picked file is
 * loaded as a texture and passed to the callback. The temporary object then destroys itself. The
 * SaveImage overloads put bytes or an existing file into the gallery through ImagePicker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ImageViewer :  MonoBehaviour {

    UnityAction<Texture2D> CallBack;


    /// <summary>
    /// ImagePicker saves from a file path, so the bytes are first written to a fixed SaveImage.jpg
    /// under persistentDataPath. That file is deleted only when saving succeeds, and any exception
    /// returns false.
    /// </summary>
    public static bool SaveImage(byte[] Bytes, string ImageName)
    {
        try
        {
            ImagePicker Picker = new ImagePicker();
            string ImagePath = GlobalClass.persistentDataPath + "/SaveImage.jpg";
            System.IO.File.WriteAllBytes(ImagePath, Bytes);
            if (Picker.SaveImage(ImagePath, ImageName))
            {
                System.IO.File.Delete(ImagePath);
                UguiNoticeBox.Show("图片已经保存到相册中");
                return true;
            }
            else
            {
                return false;
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the byte overload, this uses no temporary file and shows no notice; it returns
    /// ImagePicker's result as is.
    /// </summary>
    public static bool SaveImage(string ImagePath,string ImageName)
    {
        ImagePicker Picker = new ImagePicker();
        if (Picker.SaveImage(ImagePath, ImageName))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static void GetImageForPhoto(UnityAction<Texture2D> _CallBack, GameObject GO)
    {
        GameObject ViewerObj = new GameObject();
        ViewerObj.AddComponent<ImageViewer>();
        ViewerObj.name = "ImageView";
        ViewerObj.GetComponent<ImageViewer>().CallBack = _CallBack;
        ViewerObj.GetComponent<ImageViewer>().GetImage();
    }

    void GetImage()
    {
        ImagePicker Picker = new ImagePicker();
        Picker.OpenAlbum(this.gameObject.name, "OpenImagePickerCallBack");
    }

    /// <summary>
    /// Called by name with JSON text. mCode "1" loads the image at Path, "2" shows a processing
    /// wait box that LoadImage closes later, and "-1" shows the Error text. Any other code does
    /// nothing, and the object stays alive.
    /// </summary>
    void OpenImagePickerCallBack(string Result)
    {
        ImagePicker.ImagePickerResult Data = JsonUtility.FromJson<ImagePicker.ImagePickerResult>(Result);
        switch (Data.mCode)
        {
            case "1":
                StartCoroutine(LoadImage(Data.Path));
                break;
            case "2":
                UguiWaitingBox.Show("图片处理中...");
                break;
            case "-1":
                UguiMessageBox.Show("提示", Data.Error);
                break;
        }
    }
    /// <summary>
    /// An empty path shows a failure message, while a load error or null texture passes nothing on
    /// and shows nothing. In every case the wait box is closed and the viewer destroyed, so the
    /// callback runs at most once.
    /// </summary>
    IEnumerator LoadImage(string result)
    {
        if(!string.IsNullOrEmpty(result))
        { 
        WWW LoadTexture = new WWW("file://" + result);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error) && LoadTexture.texture != null)
        {
                Texture2D ResultTexture = LoadTexture.texture;
                // Trilinear filtering is set before the texture is handed to the callback.
                ResultTexture.filterMode = FilterMode.Trilinear;
                if (CallBack != null)
                {
                    CallBack(ResultTexture);
                }
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "获取图片失败");
        }
        UguiWaitingBox.Close();
        Destroy(this.gameObject);
    }

    public static void GetImageForCamera(UnityAction<Texture2D> _CallBack)
    {
        GameObject ViewerObj = new GameObject();
        ViewerObj.AddComponent<ImageViewer>();
        ViewerObj.name = "ImageView";
        ViewerObj.GetComponent<ImageViewer>().CallBack = _CallBack;
        ViewerObj.GetComponent<ImageViewer>().GetCameraImage();
    }

    void GetCameraImage()
    {
        ImagePicker Picker = new ImagePicker();
        Picker.OpenCamera(this.gameObject.name, "OpenImagePickerCallBack");
    }
}
