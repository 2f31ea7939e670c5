/*
 * Runs the on-screen interface of the tile-paving scene. It is one MonoBehaviour whose public
 * handlers are wired to toggles and buttons, and it slides panels and pop-up windows in and out
 * with DOTween. Start sets the frame rate and runs the InitializeUI coroutine, which sizes the
 * left menu, builds the share QR code and hooks the NFC background callback. Bottom toggles go
 * through BottomButtonValueChange, which hides the previous window and opens one of the
 * Convention, Irregular, Combination or Pinhua panels. Coroutines fill those panels from local jpg
 * thumbnails and asset bundles, and each bundle is cached in TextureAssetBundles until ClearAssets
 * unloads them all. ShowWindows remembers the last pop-up shown; windows are parked at y 700, and
 * a y above 650 means the window is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DG.Tweening;
using static UguiMessageBox;
using static ModeStaticClass;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NFC_USB;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// 产品底部菜单
    /// </summary>
    #region
    public RectTransform Left;
    public RectTransform Bottom;
    public RectTransform BottomList;
    public GameObject BottomMiddle;
    public GameObject BottomBlocker;
    public RectTransform ProductPanel;
    public RectTransform NFace;
    public RectTransform ProductButtonPanel;
    public RectTransform Product;
    public RectTransform Style;
    public GameObject StyleToggle;

    /// <summary>
    /// Left menu size, captured at the end of InitializeUI. ControllerButton_Click collapses Left
    /// to zero height and later tweens it back to this value.
    /// </summary>
    private Vector2 LeftSize;
    /// <summary>
    /// Captured in InitializeUI before anything can shrink the panel. ProductShow restores
    /// ProductPanel to this size when it reopens.
    /// </summary>
    private Vector2 ProductPanelSize;

    public RectTransform ConventionPanel;
    public RectTransform ConventionList;
    public RectTransform Convention;

    public RectTransform IrregularPanel;
    public RectTransform IrregularList;
    public RectTransform Irregular;
    public RectTransform IrregularWindows;

    public RectTransform CombinationPanel;
    public RectTransform Combination;
    public RectTransform CombinationWindows;
    public RectTransform CombinationUIList;

    [Header("拼花UI")]
    public RectTransform PinhuaPanel;
    public RectTransform Pinhua;
    public RectTransform PinhuaWindows;
    public RectTransform PinhuaUIList;
    public RectTransform PinhuaManageUIList;
    public RectTransform PinhuaCreatPanel;
    public RectTransform PinhuaManagePanel;
    public RectTransform PinhuaButtonPanel;

    [Header("产品底部按钮")]
    public GameObject PCBtn;
    public GameObject OtherBtn;

    [Header("区域")]
    public GameObject AreaPanel;
    #endregion

    [Header("切割UI")]
    public RectTransform Cut;
    public RectTransform CutWindows;

    [Header("二维码UI")]
    public RectTransform QRWindows;
    public RawImage QRImage;

    [Header("超级创意模式按钮")]
    public GameObject SC;

    /// <summary>
    /// Tween duration in seconds used by most animations here. Chained OnComplete steps add up: an
    /// open that runs two tweens in sequence takes 0.3 + 0.3 = 0.6 s.
    /// </summary>
    public float AnimSpeed = 0.3f;
    /// <summary>
    /// The pop-up window most recently slid in. BottomButtonValueChange and ControllerButton_Click
    /// read it to hide or reshow it. It is replaced but never set back to null, so its anchored
    /// position, not its presence, decides whether it still counts as shown.
    /// </summary>
    private RectTransform ShowWindows;
    /// <summary>
    /// Bottom toggle that most recently turned on. When BottomButtonValueChange receives null, it
    /// turns this toggle off.
    /// </summary>
    private Toggle ShowWindowsToggle;

    /// <summary>
    /// Static handle to the controller. Awake sets it only when it is still null, so the first
    /// instance to wake keeps it.
    /// </summary>
    public static UIController UIObject;
    /// <summary>
    /// Asset bundles loaded by the list coroutines, keyed by file name so each bundle file is
    /// loaded once per scene. ClearAssets unloads every entry when BackSceneKu leaves the scene.
    /// </summary>
    public Dictionary<string, AssetBundle> TextureAssetBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Share link text built in InitializeUI. SaveQRCode and PrintQR pass it to CreatPrint, so they
    /// depend on initialization having already run.
    /// </summary>
    private string qrtext = string.Empty;

    //空间顶部按钮
    public Button ChexiaoBtn;
    public Button HuanyuanBtn;
    public Toggle QuanjingBtn;
    [NonSerialized]
    public Toggle IsSelect;

    public Image Logo;
    public GameObject UIWindow;
    public GameObject ShareBtn;
    public GameObject VRButton;

    [NonSerialized]
    public float ShowPanelPosY = 0f;

    //FPS检测
    public Text fpsText;
    private float m_LastUpdateShowTime = 0f;  //上次更新帧率的时间;  
    private float m_UpdateShowDeltaTime = 0.5f;//更新帧率的时间间隔;  
    private int m_FrameUpdate = 0;//帧数;  
    private float m_FPS = 0;

    public GameObject HelpButton;

    private void Awake()
    {
        // Only the first instance registers itself. GetComponent here returns this same component.
        if (UIObject == null)
        {
            UIObject = GetComponent<UIController>();
        }

        //更改logo
        string LogoPath = GlobalClass.GetBrand_FilePath() + "/DIYLogo.png";
        if (File.Exists(LogoPath))
        {
            Logo.sprite = ImageTool.LoadSpritSelfZoomByPath(LogoPath, 145, 55, true, true, false);
        }
        ShowPanelPosY = GetPanelPosY();
    }

    /// <summary>
    /// 获取弹出面板的位置 确保显示完整
    /// </summary>
    /// <returns></returns>
    private float GetPanelPosY()
    {
        // Subtracts 120 and 195 from half the scaled canvas height. With a scaled height of 800,
        // PosY = 400 − 120 − 195 = 85, which is not negative, so the method returns 0. With a
        // height of 500, PosY = 250 − 315 = −65, so it returns 65 and windows stop 65 units off
        // their base position.
        float PosY = (UICanvesScaler.GetScaleHeight() / 2 - 120f) - 195f; 
        if (PosY >= 0)
        {
            return 0;
        }
        else
        {
            return -PosY;
        }
    }

    /// <summary>
    /// 初始化UI按钮
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitializeUI()
    {
        //隐藏地球定位
        if (ModeClass.LocationObject != null)
        {
            ModeClass.LocationObject.SetActive(false);
        }

        //关注事件
        if (ModeClass.IsPanoramic)
        {
            // Only panoramic mode subscribes FocusClick to Focus_Click. Setting QuanjingBtn on
            // starts the scene with camera orbiting enabled through its value-changed listeners;
            // outside panoramic mode the toggle is hidden instead.
            ModeClass.Focus_Click += FocusClick;
            QuanjingBtn.isOn = true;
        }
        else
        {
            QuanjingBtn.gameObject.SetActive(false);
        }
        
        RejectController.Init.InitializeReject();

        //顶部按钮初始显示
        ChexiaoBtn.interactable = false;
        HuanyuanBtn.interactable = false;

        // Must be read before ProductShow can collapse the panel, otherwise the collapsed size
        // would be restored later.
        ProductPanelSize = ProductPanel.sizeDelta;

        //卸载场景预加载
        if (PeiZhuanController.SceneTemp != null)
        {
            // Unload(false) releases the preloaded bundle but leaves any objects already created
            // from it.
            PeiZhuanController.SceneTemp.Unload(false);
        }

        //模式
        StyleToggle.SetActive(ModeClass.IsPSB);

        //二维码
        string key = GlobalClass.MD5Encrypt(GlobalClass.OpenSceneName).Substring(0, 8);
        qrtext = "http://app.tileplanner.example/api/index.php?m=scene&a=getSc&sceneid=" + GlobalClass.OpenSceneName + "&uid=" + DESTool.DESCodePHP(UserDataHelper.User_Name, key);
        // The share link text is turned into the QR texture shown in the QR window.
        QRImage.texture = QRTool.CreatQRTextureForString(qrtext, 1);

        // ShareBtn is hidden only for role "1". Any other role value shows it.
        if (UserDataHelper.Role != "1")
        {
            ShareBtn.SetActive(true);
        }
        else
        {
            ShareBtn.SetActive(false);
        }

        // The button set is fixed before the list is measured below: PCBtn is hidden, OtherBtn is
        // shown, the cloud entry is hidden and the QR entry is shown.
        PCBtn.SetActive(false);
        OtherBtn.SetActive(true);
        Left.Find("ScrollView/Viewport/ButtonList/CloudButton").gameObject.SetActive(false);
        Left.Find("ScrollView/Viewport/ButtonList/QRButton").gameObject.SetActive(true);

        // Waiting one frame lets the layout react to the visibility changes above, so the rect
        // height read next is current.
        yield return null;

        //设置左侧按钮界面大小
        float LeftHeight = UICanvesScaler.GetScaleHeight() - 180;
        float ListHeight = Left.Find("ScrollView/Viewport/ButtonList").GetComponent<RectTransform>().rect.size.y;
        Debug.Log(ListHeight);
        if (LeftHeight > ListHeight)
        {
            LeftHeight = ListHeight;
            Left.Find("More").gameObject.SetActive(false);

            Left.sizeDelta = new Vector2(100, LeftHeight);
        }
        else
        {
            Left.Find("More").gameObject.SetActive(true);

            Left.sizeDelta = new Vector2(100, LeftHeight);
        }

        //获取Left大小
        LeftSize = Left.sizeDelta;


        // Places the VR button at x 5, 60 units above the top of the left menu's final height.
        VRButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(5, LeftHeight + 60);

        //设置背景大小
        Bottom.sizeDelta = new Vector2(BottomList.sizeDelta.x + 10, 60);

        // The NFC background reports a product id, and LoadCardProduct runs with showMessage set
        // to false.
        NFCController.ShowBackground(Result =>
        {
            StartCoroutine(LoadCardProduct(Result,false));
        });
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        // When this scene UI is destroyed, the NFC controller's object goes with it. Unity's null
        // check skips this if that object is already gone.
        if (NFCController.Init)
        {
            Destroy(NFCController.Init.gameObject);
        }
    }

    /// <summary>
    /// 点击左侧菜单显示更多
    /// </summary>
    /// <param name="List"></param>
    public void LeftMore_Click(RectTransform List)
    {
        // Stops leftover scroll inertia so it does not move the list while the tween runs.
        Left.Find("ScrollView").GetComponent<ScrollRect>().velocity = Vector2.zero;
        // Pages by the visible height minus 30. Example: Left is 400 high, so a page is 370. A
        // list 1000 high at y 100 leaves 1000 − 370 − 100 = 530, which is more than 370, so the
        // list moves to 470. At y 470 only 160 remain, so it snaps to 1000 − 370 = 630, the last
        // page.
        float ShowHeight = Left.sizeDelta.y - 30;
        if (List.sizeDelta.y - ShowHeight - List.anchoredPosition.y > ShowHeight)
        {
            // The true argument makes the tween snap positions to whole numbers.
            List.DOAnchorPosY(List.anchoredPosition.y + ShowHeight, 0.3f, true);
        }
        else
        {
            List.DOAnchorPosY(List.sizeDelta.y - ShowHeight, 0.3f, true);
        }
    }

    /// <summary>
    /// 关注
    /// </summary>
    /// <param name="Btn"></param>
    private void FocusClick(Button Btn)
    {
        // Turning panorama off first stops camera orbiting, then the focus view opens for the
        // clicked button's name.
        QuanjingBtn.isOn = false;
        FocusController.Init.FocusShow(Btn.name);
    }

    private void Start()
    {
        // Uses the saved DIYFPS preference if there is one, otherwise 30. BackSceneKu resets the
        // rate to 30 when leaving.
        Application.targetFrameRate = PlayerPrefs.HasKey("DIYFPS") ? PlayerPrefs.GetInt("DIYFPS") : 30;
        StartCoroutine(InitializeUI());
    }
    /// <summary>
    /// 全景按钮打开关闭
    /// </summary>
    /// <param name="Tog"></param>
    public void QuanJing_ValueChange(Toggle Tog)
    {
        // Does nothing outside panoramic mode. When on, the camera may orbit and any selected
        // right-side tool is switched off; when off, orbiting stops and that tool is switched back
        // on. Swapping targetGraphic keeps the toggle's colour transition on whichever child is
        // visible.
        if (ModeClass.IsPanoramic)
        {
            if (Tog.isOn)
            {
                if (IsSelect != null)
                {
                    IsSelect.isOn = false;
                }
                ModeClass.CameraOrbitController.IsMove = true;
                Tog.targetGraphic = Tog.transform.Find("Mark").GetComponent<Graphic>();
                QuanjingBtn.transform.Find("Mark").gameObject.SetActive(true);
                QuanjingBtn.transform.Find("BackGround").gameObject.SetActive(false);
            }
            else
            {
                if (IsSelect != null)
                {
                    IsSelect.isOn = true;
                }
                ModeClass.CameraOrbitController.IsMove = false;
                Tog.targetGraphic = Tog.transform.Find("BackGround").GetComponent<Graphic>();
                QuanjingBtn.transform.Find("BackGround").gameObject.SetActive(true);
                QuanjingBtn.transform.Find("Mark").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 模式选择多铺和拼图
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeModel_Value(Toggle Tog)
    {
        // On selects ProductModel.Creat; off returns to ProductModel.Paving, the same fallback
        // SuperCreat uses.
        if (Tog.isOn)
        {
            TextureController.UserTexture.PM = ProductModel.Creat;

            Tog.targetGraphic = Tog.transform.Find("Mark").GetComponent<Graphic>();
            Tog.transform.Find("Mark").gameObject.SetActive(true);
            Tog.transform.Find("BackGround").gameObject.SetActive(false);
        }
        else
        {
            TextureController.UserTexture.PM = ProductModel.Paving;

            Tog.targetGraphic = Tog.transform.Find("BackGround").GetComponent<Graphic>();
            Tog.transform.Find("BackGround").gameObject.SetActive(true);
            Tog.transform.Find("Mark").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 禁止点击按钮
    /// </summary>
    public void ButtonListBlocker_Click()
    {
        UguiNoticeBox.Show("当前产品不允许使用这个功能");
    }

    /// <summary>
    /// 产品展开关闭
    /// </summary>
    /// <param name="Tog"></param>
    public void ControllerButton_Click(Toggle Tog)
    {
        // The toggle stays locked until the last tween of the chain finishes, so a second click
        // cannot start the opposite animation halfway through.
        Tog.interactable = false;
        if (Tog.isOn)
        {
            Tog.transform.Find("Background").gameObject.SetActive(false);
            Tog.transform.Find("CheckMark").gameObject.SetActive(true);
            Tog.targetGraphic = Tog.transform.Find("CheckMark").GetComponent<Graphic>();
            // Opening runs in order: Bottom widens back to its list width, then Left grows to
            // LeftSize and the middle strip returns. A remembered window whose anchored x is 0 is
            // then reactivated.
            Bottom.DOSizeDelta(new Vector2(BottomList.sizeDelta.x + 10, 60), AnimSpeed).OnComplete(() =>
            {
                Left.DOSizeDelta(LeftSize, AnimSpeed);
                BottomMiddle.SetActive(true);
                Tog.interactable = true;
                if (ShowWindows != null)
                {
                    if (ShowWindows.anchoredPosition.x == 0)
                    {
                        ShowWindows.gameObject.SetActive(true);
                    }
                }
            });
        }
        else
        {
            Tog.transform.Find("Background").gameObject.SetActive(true);
            Tog.transform.Find("CheckMark").gameObject.SetActive(false);
            Tog.targetGraphic = Tog.transform.Find("Background").GetComponent<Graphic>();

            if (ShowWindows != null)
            {
                // Closing reverses the order of opening: a shown window at x 0 and the middle
                // strip hide at once, Left collapses to zero height, and only after that does
                // Bottom shrink to zero width.
                if (ShowWindows.anchoredPosition.x == 0 && ShowWindows.gameObject.activeSelf)
                {
                    ShowWindows.gameObject.SetActive(false);
                }
            }
            BottomMiddle.SetActive(false);
            Left.DOSizeDelta(new Vector2(Left.sizeDelta.x, 0), AnimSpeed).OnComplete(() =>
            {
                Bottom.DOSizeDelta(new Vector2(0, Bottom.sizeDelta.y), AnimSpeed).OnComplete(() =>
                {
                    Tog.interactable = true;
                });
            });
        }
    }

    /// <summary>
    /// 产品选择界面展开关闭
    /// </summary>
    /// <param name="Tog"></param>
    public void ProductShow(Toggle Tog)
    {
        // Opening widens the button panel to 150 and then restores ProductPanel. NFace appears
        // only after both finish, and only if the loaded product reports IsNFace.
        Tog.interactable = false;
        if (Tog.isOn)
        {
            Tog.transform.Find("Background").gameObject.SetActive(false);
            Tog.transform.Find("CheckMark").gameObject.SetActive(true);
            ProductButtonPanel.DOSizeDelta(new Vector2(150, 50), AnimSpeed, true).OnComplete(() =>
            {
                ProductPanel.DOSizeDelta(ProductPanelSize, AnimSpeed).OnComplete(() =>
                {
                    Tog.interactable = true;
                    NFace.gameObject.SetActive(LoadProduct.LoadProductObject.IsNFace);
                });
            });
        }
        else
        {
            Tog.transform.Find("Background").gameObject.SetActive(true);
            Tog.transform.Find("CheckMark").gameObject.SetActive(false);
            NFace.gameObject.SetActive(false);
            // Closing pushes the panel's height to minus the scaled canvas height and then shrinks
            // the button panel to zero width. NFace is hidden before the tweens start.
            ProductPanel.DOSizeDelta(new Vector2(ProductPanelSize.x, -UICanvesScaler.GetScaleHeight()), AnimSpeed).OnComplete(() =>
            {
                ProductButtonPanel.DOSizeDelta(new Vector2(0, 50), AnimSpeed, true).OnComplete(() =>
                {
                    Tog.interactable = true;
                });
            });
        }
    }

    /// <summary>
    /// 切换产品界面和花色界面
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeProductAndStyle(Toggle Tog)
    {
        // Only a toggle turning on animates. It stays locked while on, so clicking it again does
        // nothing; a toggle turning off simply becomes clickable again.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "Product":
                    Product.gameObject.SetActive(true);
                    // Product slides to x 0 while Style moves out to 150, or Style slides to 0
                    // while Product moves out to −160. The panel that moved away is deactivated
                    // when its tween ends.
                    Product.DOLocalMoveX(0, AnimSpeed);
                    Style.DOLocalMoveX(150, AnimSpeed).OnComplete(() =>
                    {
                        Style.gameObject.SetActive(false);
                    });
                    break;
                case "Style":
                    Style.gameObject.SetActive(true);
                    Style.DOLocalMoveX(0, AnimSpeed);
                    Product.DOLocalMoveX(-160, AnimSpeed).OnComplete(() =>
                    {
                        Product.gameObject.SetActive(false);
                    });
                    break;         
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 帮助
    /// </summary>
    public void Help_Click()
    {
        HelpController.HelpShow("DIYHelp");
    }

    /// <summary>
    /// 底部功能按钮
    /// </summary>
    /// <param name="Tog"></param>
    public void BottomButtonValueChange(Toggle Tog)
    {
        // Every call first hides all four mode panels and the middle strip, so at most the one
        // chosen below is left showing.
        ConventionPanel.gameObject.SetActive(false);
        IrregularPanel.gameObject.SetActive(false);
        CombinationPanel.gameObject.SetActive(false);
        PinhuaPanel.gameObject.SetActive(false);
        BottomMiddle.SetActive(false);

        // A window counts as shown while its y is below ShowPanelPosY + 10; it is slid to 700 and
        // then deactivated. The local copy keeps the callback bound to that window even if
        // ShowWindows changes before the tween ends.
        if (ShowWindows != null)
        {
            if (ShowWindows.anchoredPosition.y < ShowPanelPosY + 10f)
            {
                RectTransform tempWindows = ShowWindows;
                tempWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() =>
                {
                    tempWindows.gameObject.SetActive(false);
                });
            }
        }
        // A null toggle means close everything: the last active bottom toggle is turned off, and
        // nothing new opens.
        if (Tog == null)
        {
            if (ShowWindowsToggle != null)
            {
                ShowWindowsToggle.isOn = false;
            }
            return;
        }

        if (Tog.isOn)
        {
            // Remembered so a later null call can turn this toggle off. It stays locked while on,
            // so leaving it goes through another toggle or the off branch.
            ShowWindowsToggle = Tog;
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "Convention":
                    BottomMiddle.SetActive(true);
                    // Choosing Convention sets the paving method right away; Irregular sets its
                    // method only when an item is clicked or applied.
                    TextureController.UserTexture.PavingType = PavingMethod.Convention;
                    ConventionPanel.gameObject.SetActive(true);
                    CreatConventionList();
                    break;
                case "Irregular":
                    BottomMiddle.SetActive(true);
                    IrregularPanel.gameObject.SetActive(true);
                    CreatIrregularList();
                    break;
                case "Combination":
                    BottomMiddle.SetActive(true);
                    CombinationClass.CmbObject.IsChangeTexture = true;
                    CombinationPanel.gameObject.SetActive(true);
                    // Combination items are built only when the list is empty, so reopening keeps
                    // the earlier list and its type.
                    if (CombinationUIList.childCount == 0)
                    {
                        CreatCombinationList();
                    }
                    break;
                case "Pinhua":
                    BottomMiddle.SetActive(true);
                    PinhuaPanel.gameObject.SetActive(true);
                    break;
                case "Area":
                    BottomMiddle.SetActive(true);
                    AreaPanel.SetActive(true);
                    break;
                case "RejectButton":
                    // The Reject and ZF controllers return their own windows, which are stored so
                    // the next bottom click can slide them away.
                    ShowWindows = RejectController.Init.ShowWindow();
                    break;
                case "DIYProcess":
                    DIYProcess.Init.Show();
                    break;
                case "ZFButton":
                    ShowWindows = ZFController.Init.Show();
                    break;
                case "QRCode":
                    QRWindows.gameObject.SetActive(true);
                    QRWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed);
                    ShowWindows = QRWindows;
                    break;
            }
        }
        else
        {
            Tog.interactable = true;
            // Turning off undoes only what some modes started. Convention and Irregular rely on
            // the panel hiding at the top of this method.
            switch (Tog.name)
            {
                case "DIYProcess":
                    DIYProcess.Init.Hide();
                    break;
                case "Combination":
                    CombinationClass.CmbObject.IsChangeTexture = false;
                    break;
                case "Pinhua":
                    PinhuaController.UserController.IsChangeTexture = false;
                    break;
                case "Area":
                    AreaPanel.SetActive(false);
                    break;
                case "QRCode":
                    QRWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() =>
                    {
                        QRWindows.gameObject.SetActive(false);
                    });
                    break;
            }
        }
    }

    public void CloseQRCode(Toggle QRToggle)
    {
        // Makes the QR toggle clickable and then turns it off, so closing from inside the window
        // matches a click on the bottom toggle.
        QRToggle.interactable = true;
        QRToggle.isOn = false;
    }

    public void SaveQRCode()
    {
        // Does nothing without an open scene. The style is taken from index 0 and the type from
        // index 1 of GetSceneStyleAndType. The share image arrives in a callback, is encoded as
        // JPG at quality 100 and is saved under the scene number; success and failure each show
        // their own message.
        if (GlobalClass.OpenSceneName != null)
        {
            string ScenenNumber = GlobalClass.OpenSceneName;
            string[] styleAndType = DataHelper.GetSceneStyleAndType(ScenenNumber);
            string style = styleAndType[0];
            string type = styleAndType[1];
            CreatPrint.CreatSceneShare(qrtext, ScenenNumber, style, type, (Texture2D texture) => {
                byte[] bytes = texture.EncodeToJPG(100);
                if (ImageViewer.SaveImage(bytes, ScenenNumber))
                {
                    UguiNoticeBox.Show("二维码保存成功");
                }
                else
                {
                    UguiMessageBox.Show("提示", "二维码保存失败");
                }
            });
        }
    }

    public void PrintQR()
    {
        if (GlobalClass.OpenSceneName != null)
        {
            string ScenenNumber = GlobalClass.OpenSceneName;
            string[] styleAndType = DataHelper.GetSceneStyleAndType(ScenenNumber);
            string style = styleAndType[0];
            string type = styleAndType[1];
            CreatPrint.CreatSceneShare(qrtext, ScenenNumber, style, type, (Texture2D texture) =>
            {
                // Before it goes to the Bluetooth print view, the share image is scaled to 384 by
                // 384.
                BlueToothPrintController.Show(ImageTool.ZoomTextureByTexture(texture, 384, 384, false, false));
            });
        }
    }
    /// <summary>
    /// 开启关闭地球定位
    /// </summary>
    /// <param name="Tog"></param>
    public void Location(Toggle Tog)
    {
        // Without a location object, the toggle's Background and Checkmark children are also left
        // unchanged. InitializeUI hides the object at startup.
        if (ModeClass.LocationObject != null)
        {
            if (Tog.isOn)
            {
                Tog.transform.Find("Background").gameObject.SetActive(false);
                Tog.transform.Find("Checkmark").gameObject.SetActive(true);
                ModeClass.LocationObject.SetActive(true);
            }
            else
            {
                Tog.transform.Find("Background").gameObject.SetActive(true);
                Tog.transform.Find("Checkmark").gameObject.SetActive(false);
                ModeClass.LocationObject.SetActive(false);
            }
        }
    }

    public void QRShow()
    {
        // The scanned text is handled in a coroutine, which waits one frame before parsing.
        QRViewer.Show(Result => {
            StartCoroutine(ParsingURL(Result));
        });
    }

    public void ReadCard()
    {
        ImportProduct.Show(Result => {
            StartCoroutine(LoadCardProduct(Result));
        });
    }

    public IEnumerator LoadCardProduct(string id,bool showMessage = true)
    {
        // An id found in GlobalClass.Products is selected through LoadProduct. An unknown id shows
        // a notice that includes the id.
        if (GlobalClass.Products.ContainsKey(id))
        {
            ProductData pd = GlobalClass.Products[id];
            LoadProduct.LoadProductObject.SelectId(id);
            yield return null;
        }
        else
        {
            UguiNoticeBox.Show("未找到对应的产品：" + id);
        }
    }

    /// <summary>
    /// 解析URl
    /// </summary>
    /// <param name="ResultText"></param>
    /// <returns></returns>
    private IEnumerator ParsingURL(string ResultText)
    {
        yield return null;
        Debug.Log(ResultText);
        // Only text containing GlobalClass.NetworkUrl is handled; other scans do nothing. With a
        // non-empty id parameter, the matching product is selected, and an id missing from
        // Products is ignored. Without an id, the whole text is opened as a URL.
        if (ResultText.Contains(GlobalClass.NetworkUrl))
        {
            string ProductId = GlobalClass.GetUrlParameter(ResultText, "id");
            if (ProductId != string.Empty)
            {
                string sceneID = string.Empty;
                if (GlobalClass.Products.ContainsKey(ProductId))
                {
                    ProductData Product = GlobalClass.Products[ProductId];
                    LoadProduct.LoadProductObject.SelectId(ProductId);
                }
            }
            else
            {
                Application.OpenURL(ResultText);
            }
        }
    }

    public void CloseVRWindow(Toggle Tog)
    {
        Tog.isOn = false;
    }

    /// <summary>
    /// 创意模式选项填充
    /// </summary>
    private void CreatConventionList()
    {
        StartCoroutine(GetConvention());
    }

    /// <summary>
    /// 填充常规Toggle
    /// </summary>
    private IEnumerator GetConvention()
    {
        // Waits one frame, then builds only if the list is empty, so repeated bottom clicks keep
        // the existing items.
        yield return null;
        if (ConventionList.childCount == 0)
        {
            // Reads images straight from the folder when the user has no Convention modes or the
            // third character of Permissions is "0". Otherwise only the modes listed for the user
            // are loaded, by name.
            if (UserDataHelper.GetModeSumByType("Convention") == 0 || UserDataHelper.Permissions.Substring(2, 1) == "0")
            {
                DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetConventionImage_Path());
                FileInfo[] Files = Folder.GetFiles("*.jpg");
                for (int i = 0; i < Files.Length; i++)
                {
                    // The check allows indices 0 to 10, so at most 11 thumbnails load from the
                    // folder.
                    if (i > 10)
                    {
                        break;
                    }
                    WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Files[i].FullName));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        GameObject Convention = Instantiate(Resources.Load("Convention/ConventionUIBase")) as GameObject;
                        Convention.name = Files[i].Name.Replace(Files[i].Extension, string.Empty);
                        Convention.transform.SetParent(ConventionList, false);
                        Convention.transform.localScale = new Vector3(1, 1, 1);
                        Convention.transform.Find("ConventionImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                        Convention.GetComponent<Toggle>().group = ConventionList.GetComponent<ToggleGroup>();
                        Convention.GetComponent<ToggleValueChange>().ValueChange += Convention_Click;
                        // The first item added is switched on; its ValueChange handler was
                        // attached just above, so that convention is applied at once.
                        if (ConventionList.childCount == 1)
                        {
                            ConventionList.GetChild(0).GetComponent<Toggle>().isOn = true;
                        }
                    }
                }
            }
            else
            {
                DataTable table = UserDataHelper.SelectModeByType("Convention");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Each row's mode_name names both the jpg file and the created item.
                    WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetConventionImage_Path() + "/" + table.Rows[i]["mode_name"].ToString() + ".jpg"));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        GameObject Convention = Instantiate(Resources.Load("Convention/ConventionUIBase")) as GameObject;
                        Convention.name = table.Rows[i]["mode_name"].ToString();
                        Convention.transform.SetParent(ConventionList, false);
                        Convention.transform.localScale = new Vector3(1, 1, 1);
                        Convention.transform.Find("ConventionImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                        Convention.GetComponent<Toggle>().group = ConventionList.GetComponent<ToggleGroup>();
                        Convention.GetComponent<ToggleValueChange>().ValueChange += Convention_Click;
                        if (ConventionList.childCount == 1)
                        {
                            ConventionList.GetChild(0).GetComponent<Toggle>().isOn = true;
                        }
                    }
                }
            }
        }
    }

    private void Convention_Click(Toggle Tog)
    {
        // Only the toggle turning on applies its name as the convention; off events from the group
        // are ignored.
        if (Tog.isOn)
        {
            ConventionController.UserConvention.SetConvention(Tog.name);
        }
    }

    /// <summary>
    /// 创建异型意模式UI列表
    /// </summary>
    public void CreatIrregularList()
    {
        // Unlike the convention list, this list is always cleared and rebuilt.
        ClearList(IrregularList);
        StartCoroutine(GetIrregular());
    }

    private IEnumerator GetIrregular()
    {
        // Every file in the Irregular bundle folder is loaded once and cached under its file name
        // before any thumbnails are built. Files that fail to load are not cached.
        DirectoryInfo BundleFolder = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Irregular");
        FileInfo[] Textures = BundleFolder.GetFiles();
        foreach(FileInfo temp in Textures)
        {
            if (!TextureAssetBundles.ContainsKey(temp.Name))
            {
                WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                yield return LoadAsset;
                if (string.IsNullOrEmpty(LoadAsset.error))
                {
                    TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                }
            }
        }

        yield return null;
        DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetIrregularImage_Path());
        FileInfo[] Files = Folder.GetFiles("*.jpg");
        for (int i = 0; i < Files.Length; i++)
        {
            WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Files[i].FullName));
            yield return LoadTexture;
            if(string.IsNullOrEmpty(LoadTexture.error))
            {
                string IrregularId = Files[i].Name.Replace(Files[i].Extension, string.Empty);
                bool IsTextrue = false;
                // With no modeList, every thumbnail is shown; otherwise only ids that are keys of
                // modeList. Example: with A.jpg and B.jpg present and modeList holding only A, one
                // item named A is created.
                if (LoadProduct.LoadProductObject.modeList == null)
                {
                    IsTextrue = true;
                }
                else
                {
                    if (LoadProduct.LoadProductObject.modeList.ContainsKey(IrregularId))
                    {
                        IsTextrue = true;
                    }
                }

                if (IsTextrue)
                {
                    GameObject Irregular = Instantiate(Resources.Load("Irregular/IrregularUIBase")) as GameObject;
                    Irregular.name = IrregularId;
                    Irregular.transform.SetParent(IrregularList, false);
                    Irregular.transform.localScale = new Vector3(1, 1, 1);
                    Irregular.transform.Find("IrregularImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                    Irregular.GetComponent<Toggle>().group = IrregularList.GetComponent<ToggleGroup>();
                    Irregular.GetComponent<ToggleValueChange>().ValueChange += Irregular_Click;
                }
            }
        }
    }

    private void Irregular_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            TextureController.UserTexture.PavingType = PavingMethod.Irregular;
            // A y above 650 means the window is parked off-screen. It slides in first and the mode
            // is built once the slide ends; if it is already shown, the mode is built at once.
            if (IrregularWindows.anchoredPosition.y > 650f)
            {
                ShowWindows = IrregularWindows;
                IrregularWindows.gameObject.SetActive(true);
                PublicModeClass.UserMode.IrregularCamera.gameObject.SetActive(true);
                IrregularWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed).OnComplete(()=>
                {
                    IrregularController.UserIrregular.CreatMode(Tog.name);
                });
            }
            else
            {
                IrregularController.UserIrregular.CreatMode(Tog.name);
            }
        }
    }

    public void Irregular_Show()
    {
        if (IrregularWindows.anchoredPosition.y > 650f)
        {
            ShowWindows = IrregularWindows;
            IrregularWindows.gameObject.SetActive(true);
            PublicModeClass.UserMode.IrregularCamera.gameObject.SetActive(true);
            IrregularWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed);
        }
    }

    public void Irregular_Canel()
    {
        // Cancelling resets paving to Convention, turns off the bottom Irregular toggle and clears
        // the built mode. It then slides the window to 700 and hides both the window and the
        // irregular camera.
        IrregularPanel.gameObject.SetActive(false);
        TextureController.UserTexture.PavingType = PavingMethod.Convention;
        Irregular.GetComponent<Toggle>().isOn = false;
        IrregularController.UserIrregular.ClearIrregular();
        IrregularWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() => {
            IrregularWindows.gameObject.SetActive(false);
            PublicModeClass.UserMode.IrregularCamera.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 异型模式去粒贴图
    /// </summary>
    public void Irregular_Apply()
    {
        // Reads the texture from the built mode before setting paving to Irregular. The window
        // closes the same way as cancel, but the panel and the bottom toggle stay as they are.
        IrregularController.UserIrregular.GetIrregularTexture();
        TextureController.UserTexture.PavingType = PavingMethod.Irregular;
        IrregularWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() => {
            IrregularWindows.gameObject.SetActive(false);
            PublicModeClass.UserMode.IrregularCamera.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 创建组合模式
    /// </summary>
    public void CreatCombinationList()
    {
        // Rebuilds for the current Combination type without selecting the first item. Any other
        // type builds nothing.
        switch (CombinationClass.CmbObject.Type)
        {
            case CombinationType.huapian:
                StartCoroutine(GetCombination(CombinationType.huapian.ToString(), false));
                break;
            case CombinationType.zjbdx:
                StartCoroutine(GetCombination(CombinationType.zjbdx.ToString(), false));
                break;
        }
    }

    public void ChangeCombinationType(Toggle Tog)
    {
        // The toggle name has to be "huapian" or "zjbdx" to match a case in GetCombination.
        // IsClick true makes the first item turn on and open the window.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            StartCoroutine(GetCombination(Tog.name, true));
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 填充组合模式Toggle
    /// </summary>
    private IEnumerator GetCombination(string type, bool IsClick)
    {
        // Caches the Combination bundle folder, the same folder GetPinhua reads, so whichever
        // coroutine runs first fills the cache for the other.
        DirectoryInfo BundleFolder = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination");
        FileInfo[] Textures = BundleFolder.GetFiles();
        foreach (FileInfo temp in Textures)
        {
            if (!TextureAssetBundles.ContainsKey(temp.Name))
            {
                WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                yield return LoadAsset;
                if (string.IsNullOrEmpty(LoadAsset.error))
                {
                    TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                }
            }
        }

        FileInfo[] Files = null;
        WWW LoadTexture = null;
        switch (type)
        {
            case "huapian":
                // The type is set before building. Each item checks it again after its image loads
                // and stops when another call has switched the type, which leaves the list to the
                // newer coroutine.
                CombinationClass.CmbObject.Type  = CombinationType.huapian;
                ClearList(CombinationUIList);
                // huapian uses square 40 by 40 cells; zjbdx below uses wide 200 by 40 cells.
                CombinationUIList.GetComponent<GridLayoutGroup>().cellSize = new Vector2(40, 40);
                CombinationUIList.anchoredPosition = new Vector2(0, 0);
                yield return null;
                // Same permission rule as the convention list: no huapian modes, or a "0" as the
                // third character of Permissions, means the folder is read directly and capped at
                // 11 images.
                if (UserDataHelper.GetModeSumByType("Combination-huapian") == 0 || UserDataHelper.Permissions.Substring(2, 1) == "0")
                {
                    DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetHuapianImage_Path());
                    Files = Folder.GetFiles("*.jpg");
                    for (int i = 0; i < Files.Length; i++)
                    {
                        if (i > 10)
                        {
                            break;
                        }
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Files[i].FullName));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            if (CombinationClass.CmbObject.Type == CombinationType.huapian)
                            {
                                GameObject Combination = Instantiate(Resources.Load("Huapian/CombinationUIBase")) as GameObject;
                                Combination.name = Files[i].Name.Replace(Files[i].Extension, string.Empty);
                                Combination.GetComponent<RectTransform>().Find("CombinationImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                                Combination.GetComponent<RectTransform>().SetParent(CombinationUIList, false);
                                Combination.GetComponent<Toggle>().group = CombinationUIList.GetComponent<ToggleGroup>();
                                Combination.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                                Combination.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                Combination.GetComponent<ToggleValueChange>().ValueChange += Huapian_Click;
                                // The first item turns on only for a click, which opens the window
                                // through Huapian_Click. Later items are forced off so that the
                                // group keeps a single selection.
                                if (CombinationUIList.childCount == 1)
                                {
                                    if (IsClick)
                                    {
                                        Combination.GetComponent<Toggle>().isOn = true;
                                    }
                                }
                                else
                                {
                                    Combination.GetComponent<Toggle>().isOn = false;
                                }
                                // Waits one frame after each item, so the list fills in gradually.
                                yield return null;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    DataTable table = UserDataHelper.SelectModeByType("Combination-huapian");
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetHuapianImage_Path() + "/" + table.Rows[i]["mode_name"].ToString() + ".jpg"));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            if (CombinationClass.CmbObject.Type == CombinationType.huapian)
                            {
                                GameObject Combination = Instantiate(Resources.Load("Huapian/CombinationUIBase")) as GameObject;
                                Combination.name = table.Rows[i]["mode_name"].ToString();
                                Combination.GetComponent<RectTransform>().Find("CombinationImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                                Combination.GetComponent<RectTransform>().SetParent(CombinationUIList, false);
                                Combination.GetComponent<Toggle>().group = CombinationUIList.GetComponent<ToggleGroup>();
                                Combination.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                                Combination.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                Combination.GetComponent<ToggleValueChange>().ValueChange += Huapian_Click;
                                if (CombinationUIList.childCount == 1)
                                {
                                    if (IsClick)
                                    {
                                        Combination.GetComponent<Toggle>().isOn = true;
                                    }
                                }
                                else
                                {
                                    Combination.GetComponent<Toggle>().isOn = false;
                                }
                                yield return null;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                
                break;
            case "zjbdx":
                CombinationClass.CmbObject.Type = CombinationType.zjbdx;
                ClearList(CombinationUIList);
                CombinationUIList.anchoredPosition = new Vector2(0, 0);
                CombinationUIList.GetComponent<GridLayoutGroup>().cellSize = new Vector2(200, 40);
                yield return null;
                
                if (UserDataHelper.GetModeSumByType("Combination-zjbdx") == 0 || UserDataHelper.Permissions.Substring(2, 1) == "0")
                {
                    DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetZjbdxImage_Path());
                    Files = Folder.GetFiles("*.jpg");
                    for (int i = 0; i < Files.Length; i++)
                    {
                        if (i > 10)
                        {
                            break;
                        }
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Files[i].FullName));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            if (CombinationClass.CmbObject.Type == CombinationType.zjbdx)
                            {
                                GameObject Combination = Instantiate(Resources.Load("ZjBdx/CombinationUIBase")) as GameObject;
                                Combination.name = Files[i].Name.Replace(Files[i].Extension, string.Empty);
                                Combination.GetComponent<RectTransform>().Find("CombinationImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                                Combination.GetComponent<RectTransform>().SetParent(CombinationUIList, false);
                                Combination.GetComponent<Toggle>().group = CombinationUIList.GetComponent<ToggleGroup>();
                                Combination.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                                Combination.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                Combination.GetComponent<ToggleValueChange>().ValueChange += ZjBdx_Click;
                                if (CombinationUIList.childCount == 1)
                                {
                                    if (IsClick)
                                    {
                                        Combination.GetComponent<Toggle>().isOn = true;
                                    }
                                }
                                else
                                {
                                    Combination.GetComponent<Toggle>().isOn = false;
                                }
                                yield return null;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    DataTable table = UserDataHelper.SelectModeByType("Combination-zjbdx");
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetZjbdxImage_Path() + "/" + table.Rows[i]["mode_name"].ToString() + ".jpg"));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            if (CombinationClass.CmbObject.Type == CombinationType.zjbdx)
                            {
                                GameObject Combination = Instantiate(Resources.Load("ZjBdx/CombinationUIBase")) as GameObject;
                                Combination.name = table.Rows[i]["mode_name"].ToString();
                                Combination.GetComponent<RectTransform>().Find("CombinationImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                                Combination.GetComponent<RectTransform>().SetParent(CombinationUIList, false);
                                Combination.GetComponent<Toggle>().group = CombinationUIList.GetComponent<ToggleGroup>();
                                Combination.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                                Combination.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                Combination.GetComponent<ToggleValueChange>().ValueChange += ZjBdx_Click;
                                if (CombinationUIList.childCount == 1)
                                {
                                    if (IsClick)
                                    {
                                        Combination.GetComponent<Toggle>().isOn = true;
                                    }
                                }
                                else
                                {
                                    Combination.GetComponent<Toggle>().isOn = false;
                                }
                                yield return null;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }               
                break;
        }
        // Frees assets that are no longer referenced, such as textures from items cleared above.
        Resources.UnloadUnusedAssets();
    }

    private void Huapian_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The combination camera is turned on before the position check, so it is active
            // whether or not the window was already shown.
            PublicModeClass.UserMode.CombinationCamera.gameObject.SetActive(true);
            if (CombinationWindows.anchoredPosition.y > 650f)
            {
                ShowWindows = CombinationWindows;
                CombinationWindows.gameObject.SetActive(true);
                CombinationWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed).OnComplete(() =>
                {
                    CombinationClass.CmbObject.CreatCombinationMode(Tog.name);
                });
            }
            else
            {
                CombinationClass.CmbObject.CreatCombinationMode(Tog.name);
            }
        }
    }

    private void ZjBdx_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // zjbdx turns on both ZhuanjiaoCamera and BodaxianCamera. Combination_Canel turns
            // these and CombinationCamera off together.
            PublicModeClass.UserMode.ZhuanjiaoCamera.gameObject.SetActive(true);
            PublicModeClass.UserMode.BodaxianCamera.gameObject.SetActive(true);
            if (CombinationWindows.anchoredPosition.y > 650f)
            {
                ShowWindows = CombinationWindows;
                CombinationWindows.gameObject.SetActive(true);
                CombinationWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed).OnComplete(() =>
                {
                    CombinationClass.CmbObject.CreatCombinationMode(Tog.name);
                });
            }
            else
            {
                CombinationClass.CmbObject.CreatCombinationMode(Tog.name);
            }
        }
    }

    public void Combination_Canel()
    {
        // Clears the built combination and stops texture changes before turning off the bottom
        // Combination toggle. The cameras go off only after the window has slid to 700.
        CombinationClass.CmbObject.ClearCombination();
        CombinationClass.CmbObject.IsChangeTexture = false;
        Combination.GetComponent<Toggle>().isOn = false;
        CombinationWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() => {
            CombinationWindows.gameObject.SetActive(false);
            PublicModeClass.UserMode.ZhuanjiaoCamera.gameObject.SetActive(false);
            PublicModeClass.UserMode.BodaxianCamera.gameObject.SetActive(false);
            PublicModeClass.UserMode.CombinationCamera.gameObject.SetActive(false);
        });
    }

    private void ClearList(RectTransform List)
    {
        // Destroy takes effect only at the end of the frame, which is why index-based iteration
        // still reaches every child. DetachChildren is what drops childCount to zero immediately,
        // so childCount == 0 checks made right after see an empty list.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    public void PinhuaBackButton(RectTransform BackPanel)
    {
        // Slides the given sub-panel out to x 260 and the button panel back to 0, then parks the
        // window at 700 and hides it along with the pinhua camera.
        BackPanel.DOAnchorPosX(260, AnimSpeed);
        PinhuaButtonPanel.DOAnchorPosX(0, AnimSpeed);
        PinhuaWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(()=>
        {
            PinhuaWindows.gameObject.SetActive(false);
            PublicModeClass.UserMode.PinhuaCamera.gameObject.SetActive(false);
        });
        PinhuaController.UserController.IsChangeTexture = false;
    }

    /// <summary>
    /// 拼花UI
    /// </summary>
    public void CreatPinhua()
    {
        // The creation list is filled only once, after the panel has finished sliding in.
        PinhuaButtonPanel.DOAnchorPosX(-260, AnimSpeed);
        PinhuaCreatPanel.DOAnchorPosX(0, AnimSpeed).OnComplete(()=> {
            if (PinhuaUIList.childCount == 0)
            {
                StartCoroutine(GetPinhua());
            }
        });
    }

    private IEnumerator GetPinhua()
    {
        DirectoryInfo BundleFolder = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination");
        FileInfo[] Textures = BundleFolder.GetFiles();
        foreach (FileInfo temp in Textures)
        {
            if (!TextureAssetBundles.ContainsKey(temp.Name))
            {
                WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                yield return LoadAsset;
                if (string.IsNullOrEmpty(LoadAsset.error))
                {
                    TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                }
            }
        }

        // Same permission rule and 11-image cap as the other lists. Every item starts off, so
        // nothing opens until the user picks one.
        if (UserDataHelper.GetModeSumByType("Pinhua") == 0 || UserDataHelper.Permissions.Substring(2, 1) == "0")
        {
            DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetPinhuaImage_Path());
            FileInfo[] Files = Folder.GetFiles("*.jpg");
            for (int i = 0; i < Files.Length; i++)
            {
                if (i > 10)
                {
                    break;
                }
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Files[i].FullName));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    GameObject Pinhua = Instantiate(Resources.Load("Pinhua/PinhuaUIBase")) as GameObject;
                    Pinhua.name = Files[i].Name.Replace(Files[i].Extension, string.Empty);
                    Pinhua.GetComponent<RectTransform>().Find("PinhuaImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                    Pinhua.GetComponent<RectTransform>().SetParent(PinhuaUIList, false);
                    Pinhua.GetComponent<Toggle>().group = PinhuaUIList.GetComponent<ToggleGroup>();
                    Pinhua.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    Pinhua.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    Pinhua.GetComponent<ToggleValueChange>().ValueChange += Pinhua_Click;
                    Pinhua.GetComponent<Toggle>().isOn = false;
                    yield return null;
                }
            }
        }
        else
        {
            DataTable table = UserDataHelper.SelectModeByType("Pinhua");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetPinhuaImage_Path() + "/" + table.Rows[i]["mode_name"].ToString() + ".jpg"));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    GameObject Pinhua = Instantiate(Resources.Load("Pinhua/PinhuaUIBase")) as GameObject;
                    Pinhua.name = table.Rows[i]["mode_name"].ToString();
                    Pinhua.GetComponent<RectTransform>().Find("PinhuaImage").GetComponent<RawImage>().texture = ImageTool.ApplyTextureByTexture(LoadTexture.texture);
                    Pinhua.GetComponent<RectTransform>().SetParent(PinhuaUIList, false);
                    Pinhua.GetComponent<Toggle>().group = PinhuaUIList.GetComponent<ToggleGroup>();
                    Pinhua.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    Pinhua.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    Pinhua.GetComponent<ToggleValueChange>().ValueChange += Pinhua_Click;
                    Pinhua.GetComponent<Toggle>().isOn = false;
                    yield return null;
                }
            }
        }

        Resources.UnloadUnusedAssets();
    }

    public void ManagePinhua()
    {
        PinhuaButtonPanel.DOAnchorPosX(-260, AnimSpeed);
        // The manage list is rebuilt from PinhuaController's saved list every time the panel
        // slides in.
        PinhuaManagePanel.DOAnchorPosX(0, AnimSpeed).OnComplete(()=> {
            LoadManageUIList();
        });
    }

    private void LoadManageUIList()
    {
        ClearList(PinhuaManageUIList);
        // Each item takes the saved object's name and stored image. UpdateManagePinhuaImage,
        // DeletePinhua and ShowPinhuaWidows all match on that name, so duplicate names resolve to
        // the first match.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject Pinhua = Instantiate(Resources.Load("Pinhua/PinhuaUIBase")) as GameObject;
            Pinhua.name = PinhuaController.UserController.PinhuaList[i].PinhuaObject.name;
            Pinhua.GetComponent<RectTransform>().Find("PinhuaImage").GetComponent<RawImage>().texture = PinhuaController.UserController.PinhuaList[i].Image;
            Pinhua.GetComponent<RectTransform>().SetParent(PinhuaManageUIList, false);
            Pinhua.GetComponent<Toggle>().group = PinhuaManageUIList.GetComponent<ToggleGroup>();
            Pinhua.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            Pinhua.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            Pinhua.GetComponent<ToggleValueChange>().ValueChange += ManagePinhua_Click;
            Pinhua.GetComponent<Toggle>().isOn = false;
        }
    }

    public void UpdateManagePinhuaImage(string Name, Texture2D Tex)
    {
        // Only the first child whose name matches gets the new texture; no match changes nothing.
        for (int i = 0; i < PinhuaManageUIList.childCount; i++)
        {
            if (PinhuaManageUIList.GetChild(i).name == Name)
            {
                PinhuaManageUIList.GetChild(i).Find("PinhuaImage").GetComponent<RawImage>().texture = Tex;
                break;
            }
        }
    }

    public void DeletePinhua(string Name)
    {
        for (int i = 0; i < PinhuaManageUIList.childCount; i++)
        {
            if (PinhuaManageUIList.GetChild(i).name == Name)
            {
                Destroy(PinhuaManageUIList.GetChild(i).gameObject);
                break;
            }
        }
    }

    private void Pinhua_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Texture changes are enabled before the window opens. The pinhua is created after the
            // slide-in ends, or at once if the window is already shown.
            PinhuaController.UserController.IsChangeTexture = true;
            if (PinhuaWindows.anchoredPosition.y > 650f)
            {
                ShowWindows = PinhuaWindows;
                PinhuaWindows.gameObject.SetActive(true);
                PublicModeClass.UserMode.PinhuaCamera.gameObject.SetActive(true);
                PinhuaWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed).OnComplete(() =>
                {
                    PinhuaController.UserController.CreatPinHua(Tog.name);
                });
            }
            else
            {
                PinhuaController.UserController.CreatPinHua(Tog.name);
            }
        }
    }

    private void ManagePinhua_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Same flow as Pinhua_Click, except that the end step opens the saved pinhua for
            // management instead of creating a new one.
            PinhuaController.UserController.IsChangeTexture = true;
            if (PinhuaWindows.anchoredPosition.y > 650f)
            {
                ShowWindows = PinhuaWindows;
                PinhuaWindows.gameObject.SetActive(true);
                PublicModeClass.UserMode.PinhuaCamera.gameObject.SetActive(true);
                PinhuaWindows.DOAnchorPosY(ShowPanelPosY, AnimSpeed).OnComplete(() =>
                {
                    PinhuaController.UserController.ManagePinhuaUI(Tog.name);
                });
            }
            else
            {
                PinhuaController.UserController.ManagePinhuaUI(Tog.name);
            }
        }
    }

    public void ShowPinhuaWidows(string Name)
    {
        // Turns on the bottom Pinhua toggle, then places the panels without animation: the create
        // panel out at 260, the buttons out at −260 and the manage panel in at 0. After the
        // rebuild, turning on the named item opens the window through ManagePinhua_Click.
        Pinhua.GetComponent<Toggle>().isOn = true;
        PinhuaCreatPanel.anchoredPosition = new Vector2(260, 0);
        PinhuaButtonPanel.anchoredPosition = new Vector2(-260, 0);
        PinhuaManagePanel.anchoredPosition = new Vector2(0, 0);
        LoadManageUIList();
        for (int i = 0; i < PinhuaManageUIList.childCount; i++)
        {
            if (PinhuaManageUIList.GetChild(i).name == Name)
            {
                PinhuaManageUIList.GetChild(i).GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    public void Pinhua_Canel()
    {
        // Turning off the bottom Pinhua toggle also clears IsChangeTexture through
        // BottomButtonValueChange's off branch; it is cleared again below.
        Pinhua.GetComponent<Toggle>().isOn = false;
        PinhuaWindows.DOAnchorPosY(700, AnimSpeed).OnComplete(() =>
        {
            PinhuaWindows.gameObject.SetActive(false);
            PublicModeClass.UserMode.PinhuaCamera.gameObject.SetActive(false);
        });
        PinhuaController.UserController.IsChangeTexture = false;
    }

    public void Pinhua_Apply()
    {
        // The window closes and texture changes stop before SavePinhua runs.
        Pinhua_Canel();
        PinhuaController.UserController.SavePinhua();
    }

    public void Pinhua_Delete()
    {
        Pinhua_Canel();
        // The UI copy is destroyed and its reference set to null before DeletePinhua runs, and the
        // freed assets are then unloaded.
        Destroy(PinhuaController.UserController.UIPinhua);
        PinhuaController.UserController.UIPinhua = null;
        PinhuaController.UserController.DeletePinhua();
        Resources.UnloadUnusedAssets();
    }


    public void RightButton_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Keeps at most one right tool on. A different selected toggle is turned off first; if
            // it shares this handler, its off branch turns panorama on and clears IsSelect before
            // this toggle takes over.
            if (IsSelect != null && IsSelect != Tog) 
            {
                IsSelect.isOn = false;
            }
            // IsSelect is set before panorama turns off, so when QuanJing_ValueChange tries to
            // turn IsSelect on it finds it already on and nothing changes.
            IsSelect = Tog;
            QuanjingBtn.isOn = false;
            Tog.transform.Find("Checkmark").gameObject.SetActive(true);
            Tog.transform.Find("Background").gameObject.SetActive(false);
            // RotateButton and MoveButton set the matching flags on TextureController. Other names
            // change only the visuals and the selection.
            switch (Tog.name)
            {
                case "RotateButton":
                    TextureController.UserTexture.IsRotate = true;
                    break;
                case "MoveButton":
                    TextureController.UserTexture.IsMove = true;
                    break;
            }
        }
        else
        {
            // Panorama turns on while IsSelect still points at this toggle, so
            // QuanJing_ValueChange's attempt to turn it off meets a toggle that is already off.
            QuanjingBtn.isOn = true;
            if (IsSelect != null && IsSelect == Tog)
            {
                IsSelect = null;
            }

            Tog.transform.Find("Background").gameObject.SetActive(true);
            Tog.transform.Find("Checkmark").gameObject.SetActive(false);
            switch (Tog.name)
            {
                case "RotateButton":
                    TextureController.UserTexture.IsRotate = false;
                    break;
                case "MoveButton":
                    TextureController.UserTexture.IsMove = false;
                    break;
            }
        }
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void BackSceneKu()
    {
        // Bundles are unloaded before leaving. If the hidden scene still exists, it becomes
        // active, the current scene is unloaded and the hidden scene's root objects are
        // reactivated; otherwise the PeiZhuan scene loads from scratch.
        ClearAssets();
        Application.targetFrameRate = 30;
        Scene tempScenen = SceneManager.GetSceneByName(GlobalClass.HideSceneName);
        if (tempScenen.IsValid())
        {
            Scene CurrentScene = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(tempScenen);
            SceneManager.UnloadScene(CurrentScene);
            GameObject[] Objects = tempScenen.GetRootGameObjects();
            for (int i = 0; i < Objects.Length; i++)
            {
                Objects[i].SetActive(true);
            }
            Resources.UnloadUnusedAssets();
        }
        else
        {
            SceneManager.LoadScene("PeiZhuan");
        }
    }

    /// <summary>
    /// 卸载所有的AssetBundle
    /// </summary>
    void ClearAssets()
    {
        // Unload(false) keeps objects already taken from each bundle. The dictionary entries
        // themselves are left in place.
        foreach (KeyValuePair<string, AssetBundle> item in TextureAssetBundles)
        {
            item.Value.Unload(false);
        }
    }
    /// <summary>
    /// 撤销
    /// </summary>
    public void CheXiao()
    {
        TextureController.UserTexture.UndoModePaving();
        // After stepping back, undo stays enabled unless Redo.Frist is set, and restore unless
        // Redo.Last is set; Huanyuan applies the same rule after stepping forward.
        ChexiaoBtn.interactable = !TextureController.UserTexture.Redo.Frist;
        HuanyuanBtn.interactable = !TextureController.UserTexture.Redo.Last;
    }

    /// <summary>
    /// 还原
    /// </summary>
    public void Huanyuan()
    {
        TextureController.UserTexture.ReductionModePaving();
        ChexiaoBtn.interactable = !TextureController.UserTexture.Redo.Frist;
        HuanyuanBtn.interactable = !TextureController.UserTexture.Redo.Last;
    }

    /// <summary>
    /// 产品图
    /// </summary>
    public void ShowProductImage()
    {
        string Show = string.Empty;
        string Id = TextureController.UserTexture.SelectTextureName;
        // Nothing opens when the selected id is not in Products. The label is the name part
        // followed by eight spaces, then the size part, and either part is left out when its value
        // is empty.
        if (GlobalClass.Products.ContainsKey(Id))
        {
            ProductData Product = GlobalClass.Products[Id];
            string name = Product.ZHName;
            string size = Product.Size;
            if (!string.IsNullOrEmpty(name))
            {
                Show = "产品名称：" + name + "        ";
            }
            if (!string.IsNullOrEmpty(size))
            {
                Show = Show + "产品尺寸：" + size;
            }
            string ImagePath = "file://" + GlobalClass.EscapeURL(Product.BigPath);
            uguiShowProduct.Show(ImagePath, Show);
        }
    }

    /// <summary>
    /// 计算器
    /// </summary>
    public void ShowJSQ()
    {
        JSQView.Show();
    }

    /// <summary>
    /// 铺贴模式打开关闭
    /// </summary>
    /// <param name="go"></param>
    public void DIYModeShow(GameObject go)
    {
        // If the third character of Permissions is "0", a prompt is shown instead, and OK opens
        // the app update URL. Otherwise, after DIYModeView's callback, all four lists are cleared
        // and only the list named by go is rebuilt right away.
        if (UserDataHelper.Permissions.Substring(2, 1) == "0")
        {
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, new MessageBoxButtonEventArgs(Ubtn =>
            {
                if (Ubtn == UguiMessageButton.OK)
                {
                    Application.OpenURL(GlobalClass.AppUpdateUrl);
                }
            }));
        }
        else
        {
            DIYModeView.Show(() =>
            {
                GlobalClass.ClearList(ConventionList);
                GlobalClass.ClearList(IrregularList);
                GlobalClass.ClearList(CombinationUIList);
                GlobalClass.ClearList(PinhuaUIList);
                switch (go.name)
                {
                    case "Convention":
                        StartCoroutine(GetConvention());
                        break;
                    case "Irregular":
                        StartCoroutine(GetIrregular());
                        break;
                    case "Combination":
                        switch (CombinationClass.CmbObject.Type)
                        {
                            case CombinationType.huapian:
                                StartCoroutine(GetCombination(CombinationType.huapian.ToString(), false));
                                break;
                            case CombinationType.zjbdx:
                                StartCoroutine(GetCombination(CombinationType.zjbdx.ToString(), false));
                                break;
                        }
                        break;
                    case "Pinhua":
                        StartCoroutine(GetPinhua());
                        break;
                }
            });
        }
    }

    /// <summary>
    /// 波打线
    /// </summary>
    public void Bodaxian()
    {
        // Requires a selected texture; without one, the user is asked to pick a product first.
        if (TextureController.UserTexture.SelectTexture != null)
        {
            BodaxianController.Init.Show();
        }
        else
        {
            UguiMessageBox.Show("提示", "请先选择一款产品");
        }
    }

    public void ARPaving()
    {
        ARPavingController.Init.Show();
    }

    /// <summary>
    /// 正贴模式铺贴
    /// </summary>
    public void NFace_Paving()
    {
        // Applies face textures only when the irregular window is active and a mode has been
        // built. Otherwise it turns on the bottom Irregular toggle so a template can be chosen,
        // and shows a notice asking the user to click again afterwards.
        if (IrregularWindows.gameObject.activeSelf && IrregularController.UserIrregular.UIMode != null)
        {
            LoadProduct.LoadProductObject.SetFaceTexturesToIrregular();
        }
        else
        {
            Irregular.GetComponent<Toggle>().isOn = true;
            UguiNoticeBox.Show("请在下方地板模式中选择一个模板，然后再次点击多铺模式");
        }
    }

    public void SuperCreat(Toggle Tog)
    {
        // On selects ProductModel.SuperCreat; off falls back to ProductModel.Paving.
        if (Tog.isOn)
        {
            TextureController.UserTexture.PM = ProductModel.SuperCreat;
        }
        else
        {
            TextureController.UserTexture.PM = ProductModel.Paving;
        }
    }

    public void Cloud_Click()
    {
        // The callback's second value is used as the product id, and the cloud view is closed
        // right after the load coroutine starts.
        CloudController.Show((action, Result) => {
            StartCoroutine(LoadCardProduct(Result));
            CloudController.Init.Close();
        });
    }
}
