using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 列表条目的图片: 由ScrollViewGrid通知加载ImagePath, 有TempPath时缓存到该目录
/// </summary>
public class ImageItem : MonoBehaviour
{
    public Image ImageBase;
    /// <summary>
    /// 图片地址(http或file://)
    /// </summary>
    public string ImagePath;
    /// <summary>
    /// 缓存目录
    /// </summary>
    public string TempPath;

    string LoadedPath;
    int LoadingCount;

    void OnDisable()
    {
        if (LoadingCount > 0)
        {
            LoadedPath = null;
            LoadingCount = 0;
        }
    }

    void Awake()
    {
        if (ImageBase == null)
        {
            ImageBase = GetComponentInChildren<Image>();
        }
    }

    /// <summary>
    /// 加载图片(同一地址只加载一次)
    /// </summary>
    public void Load()
    {
        if (string.IsNullOrEmpty(ImagePath) || ImagePath == LoadedPath || !gameObject.activeInHierarchy)
        {
            return;
        }
        LoadedPath = ImagePath;
        LoadingCount++;
        StartCoroutine(ILoad(ImagePath));
    }

    IEnumerator ILoad(string url)
    {
        string cache = null;
        if (!string.IsNullOrEmpty(TempPath) && !url.StartsWith("file://"))
        {
            cache = TempPath + "/" + Path.GetFileName(new Uri(url).LocalPath);
            if (File.Exists(cache))
            {
                url = "file://" + cache;
                cache = null;
            }
        }
        WWW www = new WWW(url);
        yield return www;
        if (LoadingCount > 0)
        {
            LoadingCount--;
        }
        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            if (cache != null)
            {
                File.WriteAllBytes(cache, www.bytes);
            }
            ImageBase.sprite = ImageTool.CreatSprite(www.texture);
        }
    }
}
