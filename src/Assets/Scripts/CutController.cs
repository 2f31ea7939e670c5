/*
 * Lets the user crop a block of pixels out of a product texture. GetProduct loads the texture into
 * a preview whose longer side is defaultTexSize. The Width and Height fields and their ±100
 * buttons set the crop size in texture pixels, and SetTextureMaskSize draws that size as the Area
 * overlay in preview units. Rotation and the 1 to 3 Scale steps replace Tex and rerun the same
 * layout through RefreshProduct. SetFoorTex maps Area's position back to pixels, copies that block
 * into a new texture, hands it to TextureController or offers an upload first, and then DisMemory
 * clears the state.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using MYUI;
using DG.Tweening;

public class CutController : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is kept; CutRectMove and DIYProcess reach this controller
    /// through this static field.
    /// </summary>
    public static CutController UserCut = null;
    /// <summary>
    /// Width and Height hold the crop size in texture pixels as text, and every method here reads
    /// them back with int.Parse.
    /// </summary>
    public MyInputField Width, Height, ProductWidth, ProductHeight;
    public Button WidthMinus, WidthAdd, HeightMinus, HeightAdd;
    public RectTransform Product, Area;
    public Text ProductSizeText;
    /// <summary>
    /// DIYProcess sets this while the cut tab is active, and DIYProcess.ChangeTexture then sends
    /// the selected texture to GetProduct.
    /// </summary>
    [NonSerialized]
    public bool IsCut = false;

    /// <summary>
    /// Size of the preview in UI units, with the longer side equal to defaultTexSize. The mask size
    /// and the crop offset both convert between pixels and UI units through these values.
    /// </summary>
    private float ProductW, ProductH;

    /// <summary>
    /// The working texture. Rotation and scaling replace it, and DisMemory clears it.
    /// </summary>
    public Texture2D Tex;

    public int defaultTexSize = 300;

    /// <summary>
    /// While set, SetFoorTex asks whether to upload the crop before applying it. DisMemory and the
    /// dialog's answer both clear it.
    /// </summary>
    public static bool IsFromPhoto = false;

    void Awake()
    {
        if (UserCut == null)
        {
            UserCut = this;
        }
    }

    void OnDestroy()
    {
        Tex = null;
        WidthMinus = null;
        WidthAdd = null;
        HeightMinus = null;
        HeightAdd = null;
    }


    /// <summary>
    /// 设置遮罩在产品上的大小
    /// 遮罩镜头大小=产品宽或高*截图方框大小/产品图片宽或高
    /// </summary>
    private void SetTextureMaskSize()
    {
        // With no texture in the preview, every input and button is disabled and the mask
        // collapses to zero size.
        if (Product.GetComponent<RawImage>().texture != null)
        {
            // All buttons are re-enabled first, so each clamp below only disables the button whose
            // limit was reached.
            Width.interactable = Height.interactable = true;
            WidthMinus.interactable = HeightMinus.interactable = HeightAdd.interactable = WidthAdd.interactable = true;
            if (Width.text != string.Empty)
            {
                // The second check parses the possibly clamped text again, so Width always ends in
                // the range 0 to Tex.width.
                if (int.Parse(Width.text) >= Tex.width)
                {
                    Width.text = Tex.width.ToString();
                    WidthAdd.interactable = false;
                }
                if (int.Parse(Width.text) <= 0)
                {
                    Width.text = ("0");
                    WidthMinus.interactable = false;
                }
            }
            if (Height.text != string.Empty)
            {
                if (int.Parse(Height.text) >= Tex.height)
                {
                    Height.text = Tex.height.ToString();
                    HeightAdd.interactable = false;
                }
                if (int.Parse(Height.text) <= 0)
                {
                    Height.text = "0";
                    HeightMinus.interactable = false;
                }
            }

            // A zero or empty field on either axis collapses the whole mask rather than drawing a
            // line.
            if (Width.text != "0" && Height.text != "0" && Width.text != string.Empty && Height.text != string.Empty)
            {
                // Pixels are converted to preview units. Example: Tex 600x300 gives ProductW 300,
                // so a Width of 300 gives an Area 300*300/600 = 150 wide.
                float area_sizw_x = float.Parse(Width.text) * ProductW / Tex.width;
                float area_sizw_y = float.Parse(Height.text) * ProductH / Tex.height;
                Area.sizeDelta = new Vector2(area_sizw_x, area_sizw_y);
            }
            else
            {
                Area.sizeDelta = new Vector2(0f, 0f);
            }
        }
        else
        {
            Width.interactable = Height.interactable = false;
            WidthMinus.interactable = HeightMinus.interactable = HeightAdd.interactable = WidthAdd.interactable = false;
            Area.sizeDelta = new Vector2(0f, 0f);
        }

        // Any size change recentres the mask, so SetFoorTex starts from the middle of the texture.
        Area.anchoredPosition = new Vector2(0f, 0f);
    }

    /// <summary>
    /// 自动递增100
    /// </summary>
    /// <param name="Textbox"></param>
    public void AddSum(MyInputField Textbox)
    {
        // An empty field starts at 100 instead of adding. SetTextureMaskSize then clamps the
        // result to the texture size.
        if (Textbox.text == string.Empty)
        {
            Textbox.text = "100";
        }
        else
        {
            Textbox.text = (int.Parse(Textbox.text) + 100).ToString();
        }
        SetTextureMaskSize();
    }

    /// <summary>
    /// Reapplies the same clamping and mask sizing that the buttons trigger.
    /// </summary>
    public void TextBoxEndInput()
    {
        SetTextureMaskSize();
    }

    /// <summary>
    /// 自动递减100
    /// </summary>
    /// <param name="Textbox"></param>
    public void MinusSum(MyInputField Textbox)
    {
        // An empty field also becomes 100 here. A result below zero is clamped to 0 by
        // SetTextureMaskSize, which also disables the minus button.
        if (Textbox.text == string.Empty)
        {
            Textbox.text = "100";
        }
        else
        {
            Textbox.text = (int.Parse(Textbox.text) - 100).ToString();
        }
        SetTextureMaskSize();
    }

    /// <summary>
    /// 获取产品的花片
    /// 根据花片大小适应产品大小
    /// 重置截图区域
    /// </summary>
    /// <param name="texture"></param>
    public void GetProduct(Texture2D texture)
    {
        // A null texture is ignored, and the current crop state stays as it was.
        if (texture != null)
        {
            // Scale is reset, so a newly loaded texture starts at step 1.
            Scale = 1f;
            Tex = texture;
            // The crop starts as the whole texture.
            Width.text = Tex.width.ToString();
            Height.text = Tex.height.ToString();
            Product.GetComponent<RawImage>().texture = Tex;
            ProductSizeText.text = Tex.width.ToString() + "x" + Tex.height.ToString() + "(" + Scale.ToString() + ")";
            // The longer side is fitted to defaultTexSize. Example: 600x300 with the default of
            // 300 gives a 300x150 preview.
            if (Tex.width == Tex.height)
            {
                ProductW = defaultTexSize;
                ProductH = defaultTexSize;
                Product.sizeDelta = new Vector2(ProductW, ProductH);
            }
            else if (Tex.width > Tex.height)
            {
                ProductW = defaultTexSize;
                ProductH = (float)(defaultTexSize * Tex.height) / Tex.width;
                Product.sizeDelta = new Vector2(ProductW, ProductH);
            }
            else if (Tex.width < Tex.height)
            {
                ProductH = defaultTexSize;
                ProductW = (float)(defaultTexSize * Tex.width) / Tex.height;
                Product.sizeDelta = new Vector2(ProductW, ProductH);
            }
            SetTextureMaskSize();
        }
    }

    /// <summary>
    /// 定材裁剪
    /// 创建遮罩的碎片
    /// 设置新碎片的数据
    /// </summary>
    public void SetFoorTex()
    {
        // Runs only with a loaded texture and a non-zero crop on both axes. After DisMemory the
        // fields read "0", so nothing happens until a new product is loaded.
        if (Product.GetComponent<RawImage>().texture != null && (Width.text != string.Empty && Height.text != string.Empty) && Width.text != "0" && Height.text != "0")
        {
            int NewX = 0, NewY = 0;
            // Area is positioned from the preview's centre, so its left edge sits ProductW/2 + x -
            // width/2 from the left side. Example: a 300-unit preview of a 600-pixel texture, with
            // a 150-unit Area at x 0, gives (150 + 0 - 75) * 2 = pixel 150. When the Area spans
            // the full width, the offset stays 0.
            if (Area.sizeDelta.x != ProductW)
            {
                NewX = Mathf.FloorToInt((ProductW / 2 + Area.anchoredPosition.x - Area.sizeDelta.x / 2) * Tex.width / ProductW);
            }
            if (Area.sizeDelta.y != ProductH)
            {
                NewY = Mathf.FloorToInt((ProductH / 2 + Area.anchoredPosition.y - Area.sizeDelta.y / 2) * Tex.height / ProductH);
            }
            // Pulls the block back so it ends at the texture edge; flooring or a mask at the
            // border could otherwise run one pixel past it.
            if ((NewX + int.Parse(Width.text)) > Tex.width)
            {
                NewX = Tex.width - int.Parse(Width.text);
            }
            if (NewY + int.Parse(Height.text) > Tex.height)
            {
                NewY = Tex.height - int.Parse(Height.text);
            }

            // A block that extends past the left or bottom edge is pinned at 0.
            if (NewX < 0)
            {
                NewX = 0;
            }
            if (NewY < 0)
            {
                NewY = 0;
            }

            //获取截图区域
            Texture2D newTex = new Texture2D(int.Parse(Width.text), int.Parse(Height.text), TextureFormat.RGB24, false);
            newTex.anisoLevel = 16;
            newTex.filterMode = FilterMode.Trilinear;

            // Unity texture coordinates start at the bottom-left corner, so NewY counts up from
            // the bottom of the image.
            Color[] pix = Tex.GetPixels(NewX, NewY, int.Parse(Width.text), int.Parse(Height.text));

            newTex.SetPixels(pix);
            // Apply pushes the copied pixels to the GPU before the texture is used anywhere.
            newTex.Apply();

            // Only photo crops are offered for upload, and users whose role is "5" are never
            // asked.
            if (IsFromPhoto && UserDataHelper.Role != "5")
            {
                // The callback keeps its own reference to newTex, so the cleanup below does not
                // take the crop away from it.
                UguiMessageBox.Show("提示", "是否需要上传到‘自定义产品’栏目中？", UguiMessageButtonStyle.OkAndCancel, new UguiMessageBox.MessageBoxButtonEventArgs((UguiMessageButton Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.OK)
                    {
                        // On OK, UpLoadImage selects the texture itself once the server has
                        // answered.
                        DIYProcess.Init.UpLoadImage(newTex);
                    }
                    else
                    {
                        // On cancel, the crop is applied locally under a name made from "Default"
                        // and a timestamp.
                        TextureController.UserTexture.SelectTextureName = "Default" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
                        TextureController.UserTexture.SetSelectTexture(newTex, newTex.width, newTex.height);
                        newTex = null;
                        Resources.UnloadUnusedAssets();
                        // In custom irregular paving, the irregular panel is shown again so the
                        // new texture can be placed.
                        if (TextureController.UserTexture.PavingType == PavingMethod.Irregular && TextureController.UserTexture.PM == ProductModel.Custom)
                        {
                            UIController.UIObject.Irregular_Show();
                        }
                    }
                    IsFromPhoto = false;
                }));
            }
            else
            {
                TextureController.UserTexture.SetSelectTexture(newTex, newTex.width, newTex.height);
                newTex = null;
                Resources.UnloadUnusedAssets();
                if (TextureController.UserTexture.PavingType == PavingMethod.Irregular && TextureController.UserTexture.PM == ProductModel.Custom)
                {
                    UIController.UIObject.Irregular_Show();
                }
            }
            // Closes the cut panel and clears the crop state in the same way for both branches.
            DIYProcess.Init.DIYProcessToggle.isOn = false;
            DisMemory();
        }
    }

    /// <summary>
    /// Discards the current crop without applying anything.
    /// </summary>
    public void Cancel()
    {
        DisMemory();
        DIYProcess.Init.DIYProcessToggle.isOn = false;
    }

    /// <summary>
    /// 释放内存
    /// </summary>
    public void DisMemory()
    {
        // Resets the fields to "0", which keeps SetFoorTex inactive until GetProduct runs again.
        Width.text = Height.text = "0";
        Product.GetComponent<RawImage>().texture = null;
        Tex = null;
        Area.sizeDelta = new Vector2(0f, 0f);
        Area.anchoredPosition = new Vector2(0f, 0f);
        IsFromPhoto = false;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 旋转花片
    /// </summary>
    /// <param name="Btn"></param>
    public void RotationImage(Button Btn)
    {
        //防止未获取图片时亦可旋转
        if (Tex == null)
        {
            return;
        }
        // Chooses the direction by the pressed button's GameObject name; any other name does
        // nothing.
        switch (Btn.name)
        {
            case "RightRotation":
                StartCoroutine(RotationTextureRight(Tex));
                break;
            case "LeftRotation":
                StartCoroutine(RotationTextureLeft(Tex));
                break;
        }
    }


    /// <summary>
    /// 顺时针旋转
    /// 新花片为原花片宽高反转
    /// </summary>
    /// <param name="Texture"></param>
    /// <returns></returns>
    IEnumerator RotationTextureRight(Texture2D Texture)
    {
        // Waits one frame, then rotates the whole texture pixel by pixel within a single frame.
        yield return null;
        int width = Texture.width;
        int height = Texture.height;
        // The new texture swaps width and height and keeps the original format.
        Texture2D NewTexture2d = new Texture2D(height, width, Texture.format, false);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Example: a 2x1 row A,B becomes a 1x2 column; new (0,0) is old (1,0), which is B
                // at the bottom, and A is on top, which is a clockwise turn.
                NewTexture2d.SetPixel(i, j, Texture.GetPixel(width - j - 1, i));
            }
        }
        NewTexture2d.Apply();
        Tex = NewTexture2d;
        RefreshProduct();
    }

    /// <summary>
    /// 逆时针旋转
    /// </summary>
    /// <param name="Texture"></param>
    /// <returns></returns>
    IEnumerator RotationTextureLeft(Texture2D Texture)
    {
        yield return null;
        int width = Texture.width;
        int height = Texture.height;
        Texture2D NewTexture2d = new Texture2D(height, width, Texture.format, false);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Example: a 2x1 row A,B becomes a column with A at the bottom and B on top, which
                // is a counter-clockwise turn.
                NewTexture2d.SetPixel(i, j, Texture.GetPixel(j, height - i - 1));
            }
        }
        NewTexture2d.Apply();
        Tex = NewTexture2d;
        RefreshProduct();
    }

    /// <summary>
    /// 刷新自定义产品（缩放，旋转后）
    /// </summary>
    private void RefreshProduct()
    {
        // Unlike GetProduct, Scale is kept. The crop is reset to the new full size and the preview
        // is fitted again.
        Width.text = Tex.width.ToString();
        Height.text = Tex.height.ToString();
        Product.GetComponent<RawImage>().texture = Tex;
        ProductSizeText.text = Tex.width.ToString() + "x" + Tex.height.ToString() + "(" + Scale.ToString() + ")";
        if (Tex.width == Tex.height)
        {
            ProductW = defaultTexSize;
            ProductH = defaultTexSize;
            Product.sizeDelta = new Vector2(ProductW, ProductH);
        }
        else if (Tex.width > Tex.height)
        {
            ProductW = defaultTexSize;
            ProductH = (float)(defaultTexSize * Tex.height) / Tex.width;
            Product.sizeDelta = new Vector2(ProductW, ProductH);
        }
        else if (Tex.width < Tex.height)
        {
            ProductH = defaultTexSize;
            ProductW = (float)(defaultTexSize * Tex.width) / Tex.height;
            Product.sizeDelta = new Vector2(ProductW, ProductH);
        }
        SetTextureMaskSize();
    }

    /// <summary>
    /// Zoom step from 1 to 3. Enlarge and Narrow keep the texture at roughly its size at step 1
    /// multiplied by Scale.
    /// </summary>
    private float Scale = 1f;

    /// <summary>
    /// 放大（面数加1）
    /// </summary>
    public void Enlarge()
    {
        if (Tex == null)
        {
            return;
        }
        // Example: 600 pixels wide at step 1 becomes 600/1*2 = 1200 at step 2, then 1200/2*3 =
        // 1800 at step 3.
        if (Scale < 3)
        {
            Scale += 1f;
            int width = Mathf.FloorToInt(Tex.width / (Scale - 1) * Scale);
            int height = Mathf.FloorToInt(Tex.height / (Scale - 1) * Scale);
            Tex = ImageTool.ZoomTextureByTexture(Tex, width, height, false, false);
            RefreshProduct();
        }
    }

    /// <summary>
    /// 缩小（面数-1）
    /// </summary>
    public void Narrow()
    {
        if (Tex == null)
        {
            return;
        }
        if (Scale > 1)
        {
            Scale -= 1f;
            // Example: going from step 3 to step 2 turns 1800 into 1800/3*2 = 1200 pixels.
            int width = Mathf.FloorToInt(Tex.width / (Scale + 1) * Scale);
            int height = Mathf.FloorToInt(Tex.height / (Scale + 1) * Scale);
            Tex = ImageTool.ZoomTextureByTexture(Tex, width, height, false, false);
            RefreshProduct();
        }
    }
}
