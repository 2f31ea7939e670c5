/*
 * Shows one product picture with an optional caption in a canvas prefab loaded from Resources, and
 * lets the user zoom and pan it. The static Show overloads create at most one viewer at a time,
 * tracked in ProductShowObject, and either assign a sprite directly or start a coroutine that
 * downloads the image through WWW; both routes end in SetProductImageSize, which fits the picture
 * into a box 1024 wide and as tall as the canvas. Each frame Update turns a pinch or the mouse
 * wheel into a clamped target Scale and switches scrolling on or off, while LateUpdate eases the
 * image's localScale toward that target. A double click either closes the viewer or tweens back to
 * scale 1, and Close clears ProductShowObject so the next Show can build a fresh viewer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 点击菜单，显示产品图片。
/// </summary>
public class uguiShowProduct : MonoBehaviour
{
    #region 菜单单击效果处理
    /// <summary>
    /// Shared by all instances; while it is non-null both Show overloads do nothing, so a second
    /// request is ignored until Close resets it.
    /// </summary>
    public static GameObject ProductShowObject;

    //缩放比例（屏幕上看到的图片的缩放比例
    private float Scale;

    /// <summary>
    /// True while a double-click tween back to scale 1 runs; Update and LateUpdate skip their work
    /// so the Lerp does not fight the tween.
    /// </summary>
    private bool RestoreSize;

    //图片相关说明文字
    public Text ProductText;

    //产品图片
    public Image ProductImage;

    //滚动条
    public ScrollRect SR;

    //单击时间
    private float ClickTime;

    #region 加载图片图标
    /// <summary>
    /// 图标框
    /// </summary>
    public GameObject LoadingIco;
    #endregion

    #endregion

    /// <summary>
    /// 最小缩放倍数
    /// </summary>
    public float MinZoomScale = 1f;
    /// <summary>
    /// 最大缩放倍数
    /// </summary>
    public float MaxZoomScale = 2.5f;

    /// <summary>
    /// Multiplier applied to the touch plugin's two-finger movement delta to get the per-frame
    /// change in Scale.
    /// </summary>
    [Header("缩放单位")]
    public float UnitScale = 5f;

    //带差值的缩放速度
    public float LerpSpeed = 10f;

    void Start()
    {
        // Seeds the target from the image's current x scale so LateUpdate does not animate away
        // from the prefab's starting size.
        Scale = ProductImage.GetComponent<RectTransform>().localScale.x;
        #region 初始触屏插件
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The touch plugin is set up only on Android and iOS; OnDestroy uses the same check to
            // tear it down.
            TouchInput.Initialize();
        }
        #endregion
    }

    #region 产品显示
    /// <summary>
    /// 产品图片显示
    /// </summary>
    /// <param name="path">网址或者绝对或者相对路径</param>
    /// <param name="productext">图片相关说明文字</param>
    public static void Show(string path, string productext)
    {
        if (ProductShowObject == null)
        {
            // The prefab must sit in a Resources folder under this exact name and carry a
            // uguiShowProduct component, because the next lines fetch it with GetComponent.
            ProductShowObject = (GameObject)Instantiate(Resources.Load("ShowProductCanves"));
            ProductShowObject.name = "ShowProductCanves";
            if (!string.IsNullOrEmpty(productext))
            {
                ProductShowObject.GetComponent<uguiShowProduct>().ProductText.text = productext;
            }
            // Loading is asynchronous, so the caption appears before the picture does.
            ProductShowObject.GetComponent<uguiShowProduct>().StartLoadImage(path);
        }
    }

    /// <summary>
    /// 显示图片
    /// </summary>
    /// <param name="image"></param>
    /// <param name="productext"></param>
    public static void Show(Sprite image, string productext)
    {
        if (ProductShowObject == null)
        {
            ProductShowObject = (GameObject)Instantiate(Resources.Load("ShowProductCanves"));
            ProductShowObject.name = "ShowProductCanves";
            if (!string.IsNullOrEmpty(productext))
            {
                ProductShowObject.GetComponent<uguiShowProduct>().ProductText.text = productext;
            }
            ProductShowObject.GetComponent<uguiShowProduct>().ProductImage.sprite = image;
            // The texture's pixel size is passed on so the drawing box can be fitted to the
            // canvas.
            float Swidth = image.texture.width;
            float Sheight = image.texture.height;
            ProductShowObject.GetComponent<uguiShowProduct>().SetProductImageSize(Swidth, Sheight);
        }
    }


    /// <summary>
    /// 设置产品实体大小
    /// </summary>
    /// <param name="Swidth"></param>
    /// <param name="Sheight"></param>
    private void SetProductImageSize(float Swidth, float Sheight)
    {
        // The height limit follows the scaled canvas height reported by UICanvesScaler, while the
        // width limit is fixed at 1024.
        float CanvesHeight = UICanvesScaler.GetScaleHeight();
        //按最适合原则，设置图片的实际绘制框的大小
        float Dit = Mathf.Max(Swidth / 1024, Sheight / CanvesHeight);
        // Pictures smaller than the box in both directions keep their native size; otherwise both
        // sides are divided by the larger ratio, which keeps the aspect and just fits. With a
        // canvas height of 768, a 2048x1024 picture gives Dit = max(2, 1.33) = 2 and a 1024x512
        // box, while 800x600 stays 800x600.
        if (Swidth < 1024 && Sheight < CanvesHeight)
        {
            ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Swidth, Sheight);
        }
        else
        {
            ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Swidth / Dit, Sheight / Dit);
        }
    }


    /// <summary>
    /// 显示结束
    /// </summary>
    public void Close()
    {
        // Sprite and text are cleared before unloading so the loaded texture is no longer
        // referenced by this viewer.
        ProductImage.sprite = null;
        ProductText.text = string.Empty;
        Resources.UnloadUnusedAssets();
        // Reset before Destroy so the static guard in Show lets a new viewer be created.
        ProductShowObject = null;
        Destroy(gameObject); //菜单销毁
    }
    #endregion

    #region 加载图片
    /// <summary>
    /// 开始加载图片
    /// </summary>
    /// <param name="path"></param>
    private void StartLoadImage(string path)
    {
        //启动加载等待图标
        if (path.Substring(0, 4).ToLower() != "file")//本地地址不用显示
        {
            // The waiting icon appears only when the first four characters of the path are not
            // "file" in any letter case; the path must therefore have at least four characters, or
            // Substring throws.
            LoadingIco.SetActive(true);
        }
        StartCoroutine(LoadImage(path));
    }

    /// <summary>
    /// 协同加载图片
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private IEnumerator LoadImage(string path)
    {
        WWW NetworkObject = new WWW(path);
        // Resumes once the request has finished, whether it succeeded or failed.
        yield return NetworkObject;

        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            float Swidth = NetworkObject.texture.width;
            float Sheight = NetworkObject.texture.height;
            // The pivot is centred so zooming grows the picture around its middle.
            ProductImage.sprite = Sprite.Create(NetworkObject.textureNonReadable,
                new Rect(new Vector2(0, 0), new Vector2(Swidth, Sheight)), new Vector2(0.5f, 0.5f));
            //设置图片大小
            SetProductImageSize(Swidth, Sheight);
        }
        else
        {
            // Pressing OK in the message box closes the whole viewer after a failed load.
            UguiMessageBox.Show("提示", "获取图片失败", UguiMessageButtonStyle.Ok,
                ubtn =>
                {
                    Close();
                });
        }
        //等待框删除
        LoadingIco.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region 图片缩放
    private void Update()
    {
        //如果是复原，其他系统阻止
        if (RestoreSize)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            #region 双点就绪
            // With two or more fingers scrolling is switched off so the drag acts as a pinch; for
            // example a plugin delta of 0.02 with UnitScale 5 raises Scale by 0.1, then the value
            // is held within MinZoomScale..MaxZoomScale.
            if (Input.touchCount > 1)
            {
                SetScrollRect(false);
                Scale += (TouchInput.Init.DoubleMoveDelt * UnitScale);
                if (Scale < MinZoomScale)
                {
                    Scale = MinZoomScale;
                }
                else if (Scale > MaxZoomScale)
                {
                    Scale = MaxZoomScale;
                }
            }
            else//单点
            {
                // With one finger at scale 1 or less the image cannot scroll and is tweened back
                // to the centre, except while the plugin still reports a two-finger press, so a
                // pinch that shrinks the image is not interrupted by recentring.
                if (Scale <= 1)
                {
                    //默认大小，不容许滚动
                    SetScrollRect(false);
                    //滚动条归位，双点缩小情况下，不允许归位
                    if (!TouchInput.Init.DoubleDown)
                        ProductImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, true);
                }
                else
                {
                    //放大，或者移动情况
                    if (!TouchInput.Init.DoubleDown)
                    {
                        // Scrolling is switched back on only after the plugin no longer reports
                        // two fingers down.
                        SetScrollRect(true);
                    }
                }
            }
            #endregion
        }
        else
        {
            //电脑
            if (Scale <= 1)
            {
                SetScrollRect(false);
            }
            else
            {
                SetScrollRect(true);
            }
            //电脑上滚轮处理
            float ScaleAdd = Input.GetAxis("Mouse ScrollWheel");
            // The wheel value is doubled, so an axis reading of 0.1 adds 0.2; at or below
            // MinZoomScale the image is also recentred. The scroll switch above uses the Scale
            // from before this change.
            Scale += (ScaleAdd * 2);
            if (Scale <= MinZoomScale)
            {
                Scale = MinZoomScale;
                //滚动条归位
                ProductImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, true);
            }
            else if (Scale > MaxZoomScale)
            {
                Scale = MaxZoomScale;
            }
        }
    }
    /// <summary>
    /// 带插值的缩放处理
    /// </summary>
    private void LateUpdate()
    {
        //如果是复原中，插值失效（复原采用的双击时间）

        if (!RestoreSize)
        {
            // Even if MinZoomScale is set under 1, the target is raised to 1 here, after Update
            // has run.
            if (Scale < 1)
            {
                //保证放大倍数最少是1，不然很小的数（0.0001），放大容易出问题
                Scale = 1;
            }
            // Moves a fraction Time.deltaTime * LerpSpeed of the remaining gap each frame; with
            // LerpSpeed 10 at 60 fps about a sixth of the gap closes per frame, giving an eased
            // zoom.
            ProductImage.transform.localScale = Vector3.Lerp(ProductImage.transform.localScale,
                new Vector3(Scale, Scale, 1), Time.deltaTime * LerpSpeed);
        }
    }

    /// <summary>
    /// 滚动条开关
    /// </summary>
    /// <param name="IsScroll"></param>
    private void SetScrollRect(bool IsScroll)
    {
        // Flags are written only when they change, since Update calls this every frame.
        if (SR.vertical != IsScroll)
        {
            SR.vertical = IsScroll;
        }
        if (SR.horizontal != IsScroll)
        {
            SR.horizontal = IsScroll;
            // Velocity is zeroed only when the horizontal flag actually flips, so a drag already
            // under way is not stopped every frame.
            SR.velocity = Vector2.zero;   //此语句关键：屏蔽滚动条惯性
        }
    }
    #endregion

    #region 图片单击功能：双击原始大小关闭，否则原始大小放大

    /// <summary>
    /// Two accepted clicks less than 0.2 s apart count as a double click. Multi-touch clicks return
    /// before ClickTime is updated, so they neither trigger nor start a double click.
    /// </summary>
    public void Image_Click()
    {
        //多点触控时，双（多击）击缩放触控所控制的缩放不处理
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 1)
            {
                return;
            }
        }
        float nowtime = Time.time;
        //双击  按时间判断双击
        if (nowtime - ClickTime < 0.2f)
        {
            // At scale 1 or less a double click closes the viewer; when zoomed it restores the
            // default size and position instead.
            if (Scale <= 1)
            {
                Close();
            }
            else
            {
                //双击缩小
                RestoreSize = true;
                // Inertia is off during the restore so leftover scroll motion does not move the
                // image against the position tween; the completion callback sets Scale to 1 so
                // LateUpdate resumes from the restored size instead of easing back to the old
                // zoom.
                SR.inertia = false;
                ProductImage.GetComponent<RectTransform>().DOScale(1, 0.3f).OnComplete(
                    () =>
                    {
                        RestoreSize = false;
                        SR.inertia = true;
                        Scale = 1;
                    }
                    );
                //滚动条归位
                ProductImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, true);
            }
        }
        ClickTime = nowtime;
    }
    #endregion

    private void OnDestroy()
    {
        //注销触屏插件
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Matches the platform check in Start, so the plugin is torn down only where it was
            // initialized.
            TouchInput.Destroy();
        }
    }
}
