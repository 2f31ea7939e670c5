/*
 * Drives a panel created from the SceneVR resource that shows product details next to a six-sided
 * skybox viewer. The first Show overload pages through product ids through Initialize, Pro_Click,
 * Next_Click and SetData, while the second opens one scene directly through ShowVR. ILoadData
 * fills the text fields, builds scene, effect, case and video buttons into ButtonList, and then
 * clicks the first one. The right side shows one mode at a time (skybox, image gallery or video),
 * and each loader hides the other modes. vrLoadVersion lets a newer skybox load cancel an older
 * one, and isReceiveFov keeps camera-driven slider updates from being sent back to the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SceneVRCtontroller : MonoBehaviour
{
    //展厅资料
    private GameObject HideUI;
    /// <summary>
    /// These are the product ids paged by Index. Only the first Show overload sets them, before it
    /// calls Initialize.
    /// </summary>
    private string[] Pids;
    //正面右边
    public RectTransform Left;
    public Image ProductImage;
    public Text ZHNameText;
    public Text USNameText;
    public Text InformationText;
    public Text IntroduceTitleText;
    public Text IntroduceText;
    public RectTransform ButtonList;

    //正面左边
    private string ShowProductId;

    public Skybox SkyBox;
    //反面左边
    public GameObject RightPanel;
    public Advertising Adv;
    public GameObject CaseTitle;
    public MyVideoPlayer VPlayer;
    //确定
    public Button ProBtn;
    public Button NextBtn;
    //Page
    public Text PageText;

    //控制器
    public Slider FovSlider;
    public GameObject StopAndPlayGameObject;

    public UICanvesScaler UICanvas;

    public GameObject CloseBtn;

    /// <summary>
    /// Zero-based position in Pids of the shown product; it starts at 0, matching the
    /// SetData(Pids[0]) call in Initialize.
    /// </summary>
    private int Index;
    //是否接收镜头
    private bool isReceiveFov;
    /// <summary>
    /// The running ILoadData coroutine, kept so SetData can stop it before starting another and two
    /// loads never append buttons to ButtonList at once.
    /// </summary>
    private Coroutine loadDataRoutine;
    /// <summary>
    /// Raised by every accepted ILoadVRImage call; a load that finds a different value after a
    /// download stops, so only the latest scene writes skybox textures.
    /// </summary>
    private int vrLoadVersion;

    //外部打开
    public static void Show(string[] productIds,GameObject hideUI)
    {
        // Both overloads create a new panel from the SceneVR resource. HideUI must be assigned
        // before Initialize or ShowVR, because both deactivate it immediately.
        GameObject VR = Instantiate(Resources.Load("SceneVR")) as GameObject;
        VR.transform.localScale = new Vector3(1f, 1f, 1f);
        VR.GetComponent<SceneVRCtontroller>().HideUI = hideUI;
        VR.GetComponent<SceneVRCtontroller>().Pids = productIds;
        // Pids must be non-empty, because Initialize reads Pids[0] and Pids.Length directly.
        VR.GetComponent<SceneVRCtontroller>().Initialize();
    }

    public static void Show(string vrid,GameObject hideUI)
    {
        GameObject VR = Instantiate(Resources.Load("SceneVR")) as GameObject;
        VR.transform.localScale = new Vector3(1f, 1f, 1f);
        VR.GetComponent<SceneVRCtontroller>().HideUI = hideUI;
        // Pids is not set on this path; ShowVR hides the Left product panel instead.
        VR.GetComponent<SceneVRCtontroller>().ShowVR(vrid);
    }

    //初始化
    private void Initialize()
    {
        HideUI.SetActive(false);
        // Registers ReceiveFov so the camera component can push its field of view back into
        // FovSlider.
        SkyBox.GetComponent<CameraRotation>().ChangeFov = ReceiveFov;//传递镜头

        // These GlobalClass calls run before SetData, whose lookups read GlobalClass.Products and
        // the Scenes, Effects, Cases and Videos tables.
        GlobalClass.SetProductMenuAndContent();
        GlobalClass.SetSceneATContent();
        GlobalClass.SetEffectContent();
        GlobalClass.SetVideoContent();
        GlobalClass.SetCaseContent();

        ProBtn.interactable = false;
        // Paging starts on page 1, so Previous is off and Next is on only when there is more than
        // one product; e.g. 3 ids show 1/3 with Next enabled.
        NextBtn.interactable = Pids.Length > 1;

        PageText.text = "1/" + Pids.Length.ToString();
        SetData(Pids[0]);
    }

    //展厅打开
    private void ShowVR(string id)
    {
        // In direct scene mode the product panel is hidden, CloseBtn is shown, and the scene's
        // images start loading.
        HideUI.SetActive(false);
        Left.gameObject.SetActive(false);
        CloseBtn.SetActive(true);
        StartCoroutine(ILoadVRImage(id));
    }

   

    public void Pro_Click()
    {
        // Both buttons are disabled and then re-enabled from the new Index; e.g. with 3 products,
        // going from Index 1 to 0 leaves Previous off, Next on and the page text 1/3.
        ProBtn.interactable = false;
        NextBtn.interactable = false;
        Index--;
        if (Index > 0) ProBtn.interactable = true;
        if (Index < Pids.Length-1) NextBtn.interactable = true;

        PageText.text = (Index + 1).ToString() + "/" + Pids.Length.ToString();

        SetData(Pids[Index]);
    }

    public void Next_Click()
    {
        ProBtn.interactable = false;
        NextBtn.interactable = false;
        // Index is not bounds-checked here; it relies on NextBtn being disabled on the last page,
        // just as Pro_Click relies on ProBtn on the first.
        Index++;
        if (Index > 0) ProBtn.interactable = true;
        if (Index < Pids.Length-1) NextBtn.interactable = true;

        PageText.text = (Index + 1).ToString() + "/" + Pids.Length.ToString();
        SetData(Pids[Index]);
    }

    private void SetData(string pid)
    {
        // Unknown ids are ignored, leaving the previous product's content and buttons in place.
        if (GlobalClass.Products.ContainsKey(pid))
        {
            // Stopping the old coroutine before clearing ButtonList keeps the previous product's
            // buttons from being added to the new list.
            if (loadDataRoutine != null) StopCoroutine(loadDataRoutine);
            GlobalClass.ClearList(ButtonList);
            loadDataRoutine = StartCoroutine(ILoadData(pid));
        }
    }

    private IEnumerator ILoadData(string pid)
    {
        yield return null;
        ShowProductId = pid;

        ProductData data = GlobalClass.Products[pid];
        ProductImage.sprite = ImageTool.LoadSpritByPath(data.MinPath, true);
        ZHNameText.text = data.ZHName;
        USNameText.text = data.USName;
        IntroduceTitleText.text = data.IntroduceTitle;
        IntroduceText.text = data.Introduce;
        InformationText.text = "所属系列："+data.PPtitle+"\n产品类别：" + data.Ptitle + 
                                "\n产品编号：" + data.Number + "\n产品尺寸："+data.Size+
                                "\n产品价格：" + data.GetDisplayPrice();

        #region 场景按钮        
        // Four button groups are built in order: scenes, effects, cases, videos. Ids missing from
        // their GlobalClass table are skipped, and each created button yields one frame, so the
        // list fills over several frames.
        if (data.Scene != null)
        {
            foreach (string vrid in data.Scene)
            {
                if (GlobalClass.Scenes.ContainsKey(vrid))
                {
                    SceneAtData sdata = GlobalClass.Scenes[vrid];
                    GameObject vrbase = Instantiate(Resources.Load("VRButton")) as GameObject;
                    // The button's name carries the scene id, and the click handler reads it back
                    // through vrbase.name.
                    vrbase.name = sdata.Id;
                    vrbase.transform.Find("Text").GetComponent<Text>().text = sdata.Title;
                    vrbase.transform.Find("Rect/Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(sdata.ImagePath, true);
                    vrbase.GetComponent<Button>().onClick.AddListener(()=> { StartCoroutine(ILoadVRImage(vrbase.name)); });
                    vrbase.transform.SetParent(ButtonList, false);
                    yield return null;
                }
            }
        }
        #endregion

        #region 效果按钮
        if (data.Effect != null)
        {
            foreach (string effectid in data.Effect)
            {
                if (GlobalClass.Effects.ContainsKey(effectid))
                {
                    EffectData edata = GlobalClass.Effects[effectid];
                    GameObject ebase = Instantiate(Resources.Load("XGTButton")) as GameObject;
                    ebase.name = edata.Id;
                    ebase.transform.Find("Text").GetComponent<Text>().text = edata.Name;
                    ebase.transform.Find("Rect/Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(edata.Image, true);
                    ebase.GetComponent<Button>().onClick.AddListener(() => { LoadEffect(ebase.name); });
                    ebase.transform.SetParent(ButtonList, false);
                    yield return null;
                }
            }
        }
        #endregion

        #region 案例按钮
        if (data.Case != null)
        {
            foreach (string caseid in data.Case)
            {
                Debug.Log(GlobalClass.Cases.Count);
                if (GlobalClass.Cases.ContainsKey(caseid))
                {
                    CaseData cdata = GlobalClass.Cases[caseid];
                    GameObject cbase = Instantiate(Resources.Load("CaseButton")) as GameObject;
                    cbase.name = cdata.Id;
                    cbase.transform.Find("Text").GetComponent<Text>().text = cdata.Name;
                    cbase.transform.Find("Rect/Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(cdata.Image, true);
                    cbase.GetComponent<Button>().onClick.AddListener(() => { LoadCase(cbase.name); });
                    cbase.transform.SetParent(ButtonList, false);
                    yield return null;
                }
            }
        }
        #endregion

        #region 视频按钮
        if (data.Video != null)
        {
            foreach (string videoid in data.Video)
            {
                if (GlobalClass.Videos.ContainsKey(videoid))
                {
                    VideoData vdata = GlobalClass.Videos[videoid];
                    GameObject vbase = Instantiate(Resources.Load("VideoButton")) as GameObject;
                    vbase.name = vdata.Id;
                    vbase.transform.Find("Text").GetComponent<Text>().text = vdata.Name;
                    vbase.transform.Find("Rect/Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(vdata.Image, true);
                    vbase.GetComponent<Button>().onClick.AddListener(() => { LoadVideo(vbase.name); });
                    vbase.transform.SetParent(ButtonList, false);
                    yield return null;
                }
            }
        }
        #endregion

        // Invoking the first button opens the first available item; in group order a scene comes
        // before any effect, case or video.
        if (ButtonList.childCount > 0) ButtonList.GetChild(0).GetComponent<Button>().onClick.Invoke();
    }

    #region 场景按钮
    //加载场景
    private IEnumerator ILoadVRImage(string Id)
    {
        // An unknown scene id does nothing, leaving the current view unchanged.
        if (GlobalClass.Scenes.ContainsKey(Id))
        {
            HideAdv();
            HideVPlayer();
            ClearSkybox();
            SkyBox.GetComponent<CameraRotation>().SetFov(80f);
            // The version is captured after the reset, so a later call replaces it while this
            // call's downloads are still in flight.
            int version = ++vrLoadVersion;
            StopAndPlayGameObject.SetActive(true);
            FovSlider.gameObject.SetActive(true);
            SkyBox.gameObject.SetActive(true);

            RightPanel.SetActive(false);

            SceneAtData data = GlobalClass.Scenes[Id];
            // The VRImages index maps to skybox faces: 0 front, 1 left, 2 back, 3 right, 4 up, 5
            // down. Images past index 5 are loaded but never assigned.
            for (int i = 0; i < data.VRImages.Length; i++)
            {
                string FileName = data.VRImages[i];
                Debug.Log(FileName);
                string TempFilePath = GlobalClass.GetApp_Temp() + "/" + FileName;
                WWW NetWorkObject = null;
                Texture2D Tex = null;
                if (!System.IO.File.Exists(TempFilePath))
                {
                    NetWorkObject = new WWW(data.Host + FileName);
                    yield return NetWorkObject;
                    if (string.IsNullOrEmpty(NetWorkObject.error))
                    {
                        System.IO.File.WriteAllBytes(TempFilePath, NetWorkObject.bytes);
                        Tex = NetWorkObject.textureNonReadable;
                    }
                    else
                    {
                        // On a download error that face stays empty and the loop goes on to the
                        // next image.
                        Debug.Log(NetWorkObject.error);
                    }
                }
                else
                {
                    NetWorkObject = new WWW("file://" + GlobalClass.EscapeURL(TempFilePath));
                    yield return NetWorkObject;
                    if (string.IsNullOrEmpty(NetWorkObject.error))
                    {
                        Tex = NetWorkObject.textureNonReadable;
                    }
                }

                // Checked after every yield: if another scene load started meanwhile, this one
                // stops without touching the skybox.
                if (version != vrLoadVersion) yield break;
                if (Tex != null)
                {
                    Tex.wrapMode = TextureWrapMode.Clamp;
                    switch (i)
                    {
                        case 0:
                            SkyBox.material.SetTexture("_FrontTex", Tex);
                            break;
                        case 1:
                            SkyBox.material.SetTexture("_LeftTex", Tex);
                            break;
                        case 2:
                            SkyBox.material.SetTexture("_BackTex", Tex);
                            break;
                        case 3:
                            SkyBox.material.SetTexture("_RightTex", Tex);
                            break;
                        case 4:
                            SkyBox.material.SetTexture("_UpTex", Tex);
                            break;
                        case 5:
                            SkyBox.material.SetTexture("_DownTex", Tex);
                            break;
                    }
                }
            }
        }
    }
    #endregion

    #region 效果案例视频按钮

    #region 效果
    /// <summary>
    /// Effects and cases share the Adv gallery. The skybox and video are hidden, and Adv is cleared
    /// and given the item's big image paths; effects hide CaseTitle, while LoadCase shows it with
    /// the case name.
    /// </summary>
    private void LoadEffect(string Id)
    {
        if (GlobalClass.Effects.ContainsKey(Id))
        {
            CaseTitle.SetActive(false);
            HideVR();
            RightPanel.SetActive(true);
            Adv.gameObject.SetActive(true);
            HideVPlayer();

            EffectData data = GlobalClass.Effects[Id];
            Adv.Clear();
            Adv.TexturePaths = data.BigImages;
            Adv.SetImages();
        }
    }
    #endregion

    #region 案例
    private void LoadCase(string Id)
    {
        if (GlobalClass.Cases.ContainsKey(Id))
        {
            HideVR();
            RightPanel.SetActive(true);
            Adv.gameObject.SetActive(true);
            HideVPlayer();

            CaseData data = GlobalClass.Cases[Id];
            CaseTitle.transform.Find("Text").GetComponent<Text>().text = data.Name;
            CaseTitle.SetActive(true);

            Adv.Clear();
            Adv.TexturePaths = data.BigImages;
            Adv.SetImages();
        }
    }
    #endregion

    #region 视频
    /// <summary>
    /// Video mode hides the skybox and the gallery, then plays the video's file in VPlayer.
    /// </summary>
    private void LoadVideo(string Id)
    {
        if (GlobalClass.Videos.ContainsKey(Id))
        {
            HideVR();
            RightPanel.SetActive(true);
            HideAdv();
            VPlayer.gameObject.SetActive(true);

            VideoData data = GlobalClass.Videos[Id];
            VPlayer.Play(data.VideoFile);
        }
    }
    #endregion

    #region 隐藏
    private void HideVR()
    {
        // HideVR also clears the skybox faces, so going back to a scene reloads its images.
        SkyBox.gameObject.SetActive(false);
        ClearSkybox();
        FovSlider.gameObject.SetActive(false);
        StopAndPlayGameObject.SetActive(false);
    }

    private void HideAdv()
    {
        Adv.Clear();
        Adv.gameObject.SetActive(false);
    }

    private void HideVPlayer()
    {
        VPlayer.Stop();
        VPlayer.Clear();
        VPlayer.gameObject.SetActive(false);
    }
    #endregion

    #endregion

    #region 控制器

    //角度传递回来
    private void ReceiveFov(float fov)
    {
        // If SetCameraFov runs while the flag is raised, it returns early, so a value coming from
        // the camera is not written back to the camera.
        isReceiveFov = true;
        FovSlider.value = fov;
        isReceiveFov = false;
    }

    //修改摄像角度
    public void SetCameraFov(Slider sld)
    {
        if (isReceiveFov) return;
        SkyBox.GetComponent<CameraRotation>().SetFov(sld.value);
    }


    //显示产品详情
    public void ShowProductContent()
    {
        gameObject.SetActive(false);
        // The panel is hidden while ProductContent is shown. The callback compares
        // LoadProduct.ProductId with the shown product: on a match it restores HideUI and destroys
        // this panel, otherwise it reactivates the panel.
        ProductContent.Show(ShowProductId, () =>
        {
            if (LoadProduct.ProductId == ShowProductId)
            {
                HideUI.SetActive(true);
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(true);
            }
        });
    }

    //返回
    public void Back()
    {
        // Exceptions from restoring HideUI or clearing the skybox are swallowed, so Destroy still
        // runs.
        try
        {
            HideUI.SetActive(true);
            ClearSkybox();
        }
        catch { }
        Destroy(gameObject);
    }
    //清理内存
    private void ClearSkybox()
    {
        SkyBox.material.SetTexture("_FrontTex", null);
        SkyBox.material.SetTexture("_LeftTex", null);
        SkyBox.material.SetTexture("_BackTex", null);
        SkyBox.material.SetTexture("_RightTex", null);
        SkyBox.material.SetTexture("_UpTex", null);
        SkyBox.material.SetTexture("_DownTex", null);
        // The face references are dropped first, so UnloadUnusedAssets can release the loaded face
        // textures.
        Resources.UnloadUnusedAssets();
    }


    //小箭头
    public void HideLeft(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Slides Left to x 0, then sets the left offsets of VPlayer and Adv to Left's width so
            // they sit beside it, and refreshes the Adv layout.
            Left.DOAnchorPosX(0f, 0.3f).OnComplete(() =>
            {
                Tog.transform.Find("Hide").gameObject.SetActive(true);
                Tog.transform.Find("Open").gameObject.SetActive(false);


                VPlayer.GetComponent<RectTransform>().offsetMin = new Vector2(Left.sizeDelta.x,0f);//调整左边间距
                Adv.GetComponent<RectTransform>().offsetMin = new Vector2(Left.sizeDelta.x,0f);

                Adv.UpdateSize();
            });
        }
        else
        {
            // The hidden position is Left's width plus half of UICanvas.WPoor; e.g. a width of 400
            // and a WPoor of 200 slide Left to x -500.
            float Width = Left.sizeDelta.x + UICanvas.WPoor / 2.0f;//因为锚点在中心点，多移动宽度一半
            Left.DOAnchorPosX(-Width, 0.3f).OnComplete(() =>
            {
                Tog.transform.Find("Hide").gameObject.SetActive(false);
                Tog.transform.Find("Open").gameObject.SetActive(true);


                VPlayer.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                Adv.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                Adv.UpdateSize();
            });
        }
    }

    public void StopAndPlay(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // When the toggle is on, the camera's self rotation stops; when it is off, the
            // rotation resumes.
            SkyBox.GetComponent<CameraRotation>().OpenSelfRota = false;
        }
        else
        {
            SkyBox.GetComponent<CameraRotation>().OpenSelfRota = true;
        }
    }
    #endregion

}
