using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 多张产品图片浏览(上一张/下一张)
/// </summary>
public class uguiShowImageList : MonoBehaviour
{
    public class ImageItem
    {
        public string Info;
        public string Path;
        public ImageItem(string info, string path)
        {
            Info = info;
            Path = path;
        }
    }

    public static GameObject ShowObject;

    public Image ProductImage;
    public Text ProductText;
    public Text PageText;

    ArrayList Images;
    int Index;

    public static void Show(ArrayList images, int index)
    {
        if (ShowObject == null)
        {
            ShowObject = Instantiate(Resources.Load("ShowImageListCanvas")) as GameObject;
            ShowObject.name = "ShowImageListCanvas";
        }
        uguiShowImageList list = ShowObject.GetComponent<uguiShowImageList>();
        list.Images = images;
        list.SetIndex(index);
    }

    void SetIndex(int index)
    {
        Index = Mathf.Clamp(index, 0, Images.Count - 1);
        ImageItem item = (ImageItem)Images[Index];
        ProductImage.sprite = ImageTool.LoadSpritByPath(item.Path, true);
        ProductText.text = item.Info;
        PageText.text = (Index + 1) + "/" + Images.Count;
    }

    public void Next_Click()
    {
        SetIndex(Index + 1);
    }

    public void Pro_Click()
    {
        SetIndex(Index - 1);
    }

    public void Close()
    {
        ShowObject = null;
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }
}
