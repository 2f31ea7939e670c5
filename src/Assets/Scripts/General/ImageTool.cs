using System.IO;
using UnityEngine;

/// <summary>
/// 图片工具: 读取, 缩放, 生成Sprite, 生成mipmap
/// </summary>
public static class ImageTool
{
    /// <summary>
    /// 拼花贴图的缩放比例(拼花贴图按此比例缩小, 计算平铺时再乘回)
    /// </summary>
    public static float PinhuaScale()
    {
        return 0.5f;
    }

    /// <summary>
    /// 不规则贴图的缩放比例
    /// </summary>
    public static float IrregularScale()
    {
        return 1f;
    }

    public static Sprite CreatSprite(Texture2D tex)
    {
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 读取本地图片
    /// </summary>
    public static Texture2D LoadTexture2DByPath(string path, bool markNonReadable = false)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (!tex.LoadImage(File.ReadAllBytes(path), markNonReadable))
        {
            return null;
        }
        tex.name = Path.GetFileNameWithoutExtension(path);
        return tex;
    }

    public static Sprite LoadSpritByPath(string path, bool markNonReadable = false)
    {
        Texture2D tex = LoadTexture2DByPath(path, markNonReadable);
        return tex == null ? null : CreatSprite(tex);
    }

    /// <summary>
    /// 读取本地图片并缩放到width*height内
    /// </summary>
    public static Sprite LoadSpritSelfZoomByPath(string path, int width, int height, bool keepAspect = true, bool noEnlarge = true, bool mipmap = false)
    {
        Texture2D tex = LoadTexture2DByPath(path);
        if (tex == null)
        {
            return null;
        }
        Sprite sprite = LoadSpritSelfZoomByPath(tex, width, height, keepAspect, noEnlarge, mipmap);
        Object.Destroy(tex);
        return sprite;
    }

    /// <summary>
    /// 把图片缩放到width*height内生成Sprite; keepAspect保持宽高比, noEnlarge小图不放大
    /// </summary>
    public static Sprite LoadSpritSelfZoomByPath(Texture2D tex, int width, int height, bool keepAspect = true, bool noEnlarge = true, bool mipmap = false)
    {
        int w = width;
        int h = height;
        if (keepAspect)
        {
            float scale = Mathf.Min(width * 1f / tex.width, height * 1f / tex.height);
            w = Mathf.Max(1, Mathf.RoundToInt(tex.width * scale));
            h = Mathf.Max(1, Mathf.RoundToInt(tex.height * scale));
        }
        if (noEnlarge && w >= tex.width && h >= tex.height)
        {
            w = tex.width;
            h = tex.height;
        }
        return CreatSprite(ZoomTextureByTexture(tex, w, h, mipmap, false));
    }

    /// <summary>
    /// 缩放图片(双线性), mipmap生成多级纹理, makeNoLongerReadable之后不可读
    /// </summary>
    public static Texture2D ZoomTextureByTexture(this Texture2D tex, int width, int height, bool mipmap = false, bool makeNoLongerReadable = false)
    {
        width = Mathf.Max(1, width);
        height = Mathf.Max(1, height);
        Color32[] src = tex.GetPixels32();
        int sw = tex.width;
        int sh = tex.height;
        Color32[] dst = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            float fy = Mathf.Clamp((y + 0.5f) * sh / height - 0.5f, 0, sh - 1);
            int y0 = (int)fy;
            int y1 = Mathf.Min(y0 + 1, sh - 1);
            float ty = fy - y0;
            for (int x = 0; x < width; x++)
            {
                float fx = Mathf.Clamp((x + 0.5f) * sw / width - 0.5f, 0, sw - 1);
                int x0 = (int)fx;
                int x1 = Mathf.Min(x0 + 1, sw - 1);
                float tx = fx - x0;
                Color32 top = Color32.Lerp(src[y0 * sw + x0], src[y0 * sw + x1], tx);
                Color32 bottom = Color32.Lerp(src[y1 * sw + x0], src[y1 * sw + x1], tx);
                dst[y * width + x] = Color32.Lerp(top, bottom, ty);
            }
        }
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, mipmap);
        result.name = tex.name;
        result.SetPixels32(dst);
        result.Apply(mipmap, makeNoLongerReadable);
        return result;
    }

    /// <summary>
    /// 按拼花比例缩小贴图
    /// </summary>
    public static Texture2D ZoomPinHuaTexture(Texture2D tex)
    {
        return ZoomTextureByTexture(tex, Mathf.FloorToInt(tex.width * PinhuaScale()), Mathf.FloorToInt(tex.height * PinhuaScale()), true, false);
    }

    static Texture2D Copy(Texture2D tex, bool mipmap)
    {
        Texture2D result = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, mipmap);
        result.name = tex.name;
        result.SetPixels32(tex.GetPixels32());
        result.Apply(mipmap, false);
        return result;
    }

    /// <summary>
    /// 生成带mipmap的贴图(远处不闪烁)
    /// </summary>
    public static Texture2D ApplyTextureOfMips(this Texture2D tex)
    {
        return Copy(tex, true);
    }

    /// <summary>
    /// 复制为可读写的贴图
    /// </summary>
    public static Texture2D ApplyTextureByTexture(this Texture2D tex)
    {
        return Copy(tex, false);
    }

    /// <summary>
    /// 压缩格式的贴图转为RGBA32
    /// </summary>
    public static Texture2D DeCompress(Texture2D tex)
    {
        return Copy(tex, false);
    }
}
