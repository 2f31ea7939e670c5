using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片轮播(效果图、案例): TexturePaths为图片文件, 按间隔轮流显示
/// </summary>
public class Advertising : MonoBehaviour
{
    public RawImage ImageAdv;
    public Text PageText;
    public float Interval = 5f;
    public List<string> TexturePaths = new List<string>();

    private List<Texture2D> Textures = new List<Texture2D>();
    private int Index;

    public void SetImages()
    {
        Clear();
        foreach (string path in TexturePaths)
        {
            Texture2D tex = ImageTool.LoadTexture2DByPath(path, true);
            if (tex != null) Textures.Add(tex);
        }
        ShowImage(0);
        if (Textures.Count > 1 && gameObject.activeInHierarchy) StartCoroutine(IPlay());
    }

    IEnumerator IPlay()
    {
        while (true)
        {
            yield return new WaitForSeconds(Interval);
            ShowImage(Index + 1);
        }
    }

    public void Next_Click()
    {
        ShowImage(Index + 1);
    }

    public void Pro_Click()
    {
        ShowImage(Index - 1);
    }

    private void ShowImage(int i)
    {
        if (Textures.Count == 0)
        {
            ImageAdv.texture = null;
            PageText.text = string.Empty;
            return;
        }
        Index = (i + Textures.Count) % Textures.Count;
        ImageAdv.texture = Textures[Index];
        PageText.text = (Index + 1) + "/" + Textures.Count;
        UpdateSize();
    }

    /// <summary>
    /// 图片按比例适应显示区域
    /// </summary>
    public void UpdateSize()
    {
        if (ImageAdv.texture == null) return;
        Vector2 area = GetComponent<RectTransform>().rect.size;
        float scale = Mathf.Min(area.x / ImageAdv.texture.width, area.y / ImageAdv.texture.height);
        ImageAdv.rectTransform.sizeDelta = new Vector2(ImageAdv.texture.width * scale, ImageAdv.texture.height * scale);
    }

    public void Clear()
    {
        StopAllCoroutines();
        foreach (Texture2D tex in Textures) Destroy(tex);
        Textures.Clear();
        ImageAdv.texture = null;
        PageText.text = string.Empty;
        Index = 0;
    }
}
