/*
 * Places pattern areas in the scene and edits them: it builds a toggle list of five area kinds,
 * then creates an area of the chosen kind where a raycast hit lands. Each area's AreaBase is kept
 * in Areas, whose index is also the area's Layer and the number after '*' in its object name.
 * Clicks in Update select an area, fill the size panel from it and disable the other areas'
 * colliders until release. Panel handlers write sizes back, scaled by 1000 and clamped to MinSize
 * and 15000, while IsSetInformation mutes handlers during the code's own writes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using MYUI;
using System;

public class AreaController : MonoBehaviour
{
    /// <summary>
    /// Parent of the generated kind toggles; it must carry a ToggleGroup, which LoadAreaList
    /// assigns to each toggle so only one kind is on at a time.
    /// </summary>
    public RectTransform List;

    /// <summary>
    /// Kind chosen in the list, such as "Area01"; CreatHP switches on it, so Area_Click must have
    /// set it before an area is created.
    /// </summary>
    private string SelectAreaName;

    public Toggle AreaToggle;

    private Toggle SelectAreaToggle;

    /// <summary>
    /// Static handle to the first instance that ran Awake; later instances leave it unchanged.
    /// </summary>
    public static AreaController Init;

    [NonSerialized]
    public List<AreaBase> Areas = new List<AreaBase>();

    [Header("UI")]
    public GameObject UIPanel;
    public MyInputField WidthInput;
    public MyInputField HeightInput;
    public Slider WidthSlider;
    public Slider HeightSlider;
    public Toggle LockToggle;

    public GameObject RectPanel;

    public GameObject R0UI;
    public MyInputField R0Input;

    public GameObject R1UI;
    public MyInputField R1Input;

    public GameObject R2UI;
    public MyInputField R2Input;

    public Toggle SingleToggle;

    private Ray ray;
    private RaycastHit hit;

    /// <summary>
    /// Area root currently shown in the panel, or null when nothing is selected; most panel
    /// handlers read it without a null check, so they assume the panel is only reachable while an
    /// area is selected.
    /// </summary>
    private GameObject SelectAreaObject;

    /// <summary>
    /// Selected area's minimum size in panel units (area units times 1000), so an area MinSize of
    /// (0.3, 0.2) is stored as (300, 200).
    /// </summary>
    public Vector2 MinSize;

    /// <summary>
    /// Raised while this class writes panel controls itself; the change handlers return at once
    /// while it is true, so filling the panel does not resize the area.
    /// </summary>
    private bool IsSetInformation = false;

    /// <summary>
    /// Width over height captured when locking is turned on; 0 means unlocked, and each handler
    /// tests it against 0 to pick the locked or free branch.
    /// </summary>
    private float AspectRatio;

    private void Awake()
    {
        // Only the first instance claims Init, so a second controller cannot replace it.
        if (Init == null)
            Init = this;
    }

    private void Start()
    {
        LoadAreaList();
    }

    /// <summary>
    /// 加载分区列表
    /// </summary>
    private void LoadAreaList()
    {
        // Creates five toggles named Area01 to Area05; these names must match the cases in CreatHP
        // and ShowUIPanel, and each toggle also loads the sprite of the same name.
        for (int pinahua = 1; pinahua < 6; pinahua++)
        {
            //实例化分区UI图标
            GameObject go = Instantiate(Resources.Load("Area/ListUIBase")) as GameObject;
            go.name = "Area0" + pinahua;
            go.transform.SetParent(List, false);
            go.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Area/Area0" + pinahua);
            go.GetComponent<Toggle>().group = List.GetComponent<ToggleGroup>();
            //添加事件
            go.GetComponent<UIEvent>().OnToggleValueChange += Area_Click;
        }
    }

    private void Area_Click(Toggle Tog)
    {
        Debug.Log(Tog.name);
        // A toggle that is on becomes non-interactable, so the user cannot switch the chosen kind
        // off by clicking it again, and it becomes clickable once it turns off.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            //将当前toggle存储
            SelectAreaToggle = Tog;
            SelectAreaName = Tog.name;
            // Choosing a kind turns off the SC toggle, puts the texture controller in Creat mode
            // and clears any IsSelect toggle, so the next placement creates an area instead of
            // painting.
            UIController.UIObject.SC.GetComponent<Toggle>().isOn = false;
            TextureController.UserTexture.PM = ProductModel.Creat;
            if (UIController.UIObject.IsSelect)
                UIController.UIObject.IsSelect.isOn = false;
        }
    }

    /// <summary>
    /// 生成花型
    /// </summary>
    /// <param name="hit"></param>
    public void CreatHP(RaycastHit hit)
    {
        // Both toggles turn off, so after one placement the user must pick a kind again for the
        // next area.
        SelectAreaToggle.isOn = false;
        AreaToggle.isOn = false;

        // The name is kind plus '*' plus the list index it will take; for example, with three
        // areas present a new Area02 is named "Area02*3" and gets Layer 3.
        GameObject area = new GameObject(SelectAreaName + "*" + Areas.Count);
        switch (SelectAreaName)
        {
            case "Area01": area.AddComponent<Area01>(); break;
            case "Area02": area.AddComponent<Area02>(); break;
            case "Area03": area.AddComponent<Area03>(); break;
            case "Area04": area.AddComponent<Area04>(); break;
            case "Area05": area.AddComponent<Area05>(); break;
        }

        // The Layer is set before SetUp, so SetUp already sees the area's final index.
        Areas.Add(area.GetComponent<AreaBase>());
        area.GetComponent<AreaBase>().Layer = Areas.Count - 1;
        area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent);
        area.GetComponent<AreaBase>().SetUp(hit);
        UIController.UIObject.SC.GetComponent<Toggle>().isOn = false;
        // After placement the controller returns to Paving mode, and SelectAreaName is cleared so
        // a stale kind is not reused.
        TextureController.UserTexture.PM = ProductModel.Paving;

        SelectAreaName = string.Empty;
        UguiNoticeBox.Show("提示：开启移动功能可以对创意部分进行缩放和移动以及删除\n(拖动指引区域可以快速调整尺寸)", 1);
    }

    /// <summary>
    /// Always creates an Area04 at the hit and returns its object to the caller; unlike CreatHP it
    /// leaves the kind toggles and the texture mode unchanged.
    /// </summary>
    public GameObject CreatSuperHP(RaycastHit hit)
    {
        GameObject area = new GameObject("Area04" + "*" + Areas.Count);
        area.AddComponent<Area04>();
        Areas.Add(area.GetComponent<AreaBase>());
        area.GetComponent<AreaBase>().Layer = Areas.Count - 1;
        area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent);
        area.GetComponent<AreaBase>().SetUp(hit);

        SelectAreaName = string.Empty;

        if (UIController.UIObject.IsSelect) 
            UIController.UIObject.IsSelect.isOn = false;
        UguiNoticeBox.Show("提示：开启移动功能可以对创意部分进行缩放和移动以及删除\n(拖动指引区域可以快速调整尺寸)", 1);

        return area;
    }

    private void Update()
    {
        // Selection is decided on mouse down only; a click while the number keyboard is showing is
        // ignored entirely.
        if (Input.GetMouseButtonDown(0))
        {
            if (NumberKeyBoard.IsShow)  //当前数学键盘显示
                return;
            // A click over UI keeps the selection only when the 2D ray hits the object named
            // AreaPanel; any other UI click closes the panel.
            if (IPointerOverUI.Instance.IsPointerOverUIObject())
            {
                RaycastHit2D _hit = Physics2D.Raycast(Input.mousePosition, Vector2.zero);
                if (_hit.collider != null && _hit.collider.gameObject.name == "AreaPanel")
                {
                    return;
                }
                else
                {
                    CancelSelect();
                    return;
                }
            }

            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Casts at most 100 units against the Pinhua layer first; a hit on a collider tagged
            // "pinhua" deselects, and other hits select only while IsMove is on.
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Pinhua")))
            {
                if (hit.collider.gameObject.tag == "pinhua")
                {
                    CancelSelect();
                }
                else if (TextureController.UserTexture.IsMove)
                {
                    // The hit collider may be on the area root itself or on a direct child; both
                    // paths select the root that holds AreaBase.
                    if (hit.collider.GetComponent<AreaBase>() != null)
                    {
                        ShowUIPanel(hit.collider.gameObject);
                        //设置碰撞器状态
                        for (int i = 0; i < Areas.Count; i++)
                        {
                            // Colliders of every other area are switched off so that, while the
                            // button is held, rays only meet the selected area; the mouse-up
                            // branch below turns them all back on.
                            if (Areas[i] != hit.collider.GetComponent<AreaBase>())
                                Areas[i].SetCollider(false);
                        }
                    }
                    else if(hit.collider.transform.parent!=null&& hit.collider.transform.parent.GetComponent<AreaBase>() != null)
                    {
                        ShowUIPanel(hit.collider.transform.parent.gameObject);
                        //设置碰撞器状态
                        for (int i = 0; i < Areas.Count; i++)
                        {
                            if (Areas[i] != hit.collider.transform.parent.GetComponent<AreaBase>())
                                Areas[i].SetCollider(false);
                        }
                    }
                }
            }
            else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {
                CancelSelect();
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            for (int i = 0; i < Areas.Count; i++)
            {
                Areas[i].SetCollider(true);
            }
        }
    }

    /// <summary>
    /// 取消当前选中
    /// </summary>
    private void CancelSelect()
    {
        SelectAreaObject = null;
        for (int i = 0; i < Areas.Count; i++)
        {
            Areas[i].SetCollider(true);
        }
        UIPanel.SetActive(false);
    }

    private void ShowUIPanel(GameObject AreaObject)
    {
        // The flag stays up for the whole fill, so the handlers ignore the slider, text and toggle
        // writes below until it drops at the end.
        IsSetInformation = true;
        SelectAreaObject = AreaObject;
        // Gives the area ModeChangeSize as its size callback, so size changes reported by the area
        // are mirrored into the panel.
        SelectAreaObject.GetComponent<AreaBase>().ChangeSize = ModeChangeSize;

        AreaCenter center = SelectAreaObject.GetComponentInChildren<AreaCenter>();
        if (center != null)
            SingleToggle.isOn = center.Single;

        // Area values are multiplied by 1000 for the panel; for example, an area 1.25 wide with
        // MinSize.x 0.3 sets the width slider minimum to 300 and its value to 1250.
        MinSize = SelectAreaObject.GetComponent<AreaBase>().MinSize * 1000;
        Debug.Log(AreaObject.name);
        UIPanel.SetActive(true);
        // The kind is read from the name before '*'; it decides which R fields are shown: Area01
        // shows three, Area02 two, Area03 and Area05 one, and Area04 hides the R panel.
        switch (AreaObject.name.Split('*')[0])
        {
            case "Area01":
                {
                    Area01 ThisArea = AreaObject.GetComponent<Area01>();
                    WidthSlider.minValue = ThisArea.MinSize.x * 1000;
                    WidthSlider.value = ThisArea.Width * 1000;
                    WidthInput.text = WidthSlider.value.ToString();

                    HeightSlider.minValue = ThisArea.MinSize.y * 1000;
                    HeightSlider.value = ThisArea.Height * 1000;
                    HeightInput.text = HeightSlider.value.ToString();

                    R0Input.text = ThisArea.R0Width.ToString();
                    R1Input.text = ThisArea.R1Width.ToString();
                    R2Input.text = ThisArea.R2Width.ToString();

                    R0UI.gameObject.SetActive(true);
                    R1UI.gameObject.SetActive(true);
                    R2UI.gameObject.SetActive(true);
                    RectPanel.SetActive(true);
                    break;
                }
            case "Area02":
                {
                    Area02 ThisArea = AreaObject.GetComponent<Area02>();
                    WidthSlider.minValue = ThisArea.MinSize.x * 1000;
                    WidthSlider.value = ThisArea.Width * 1000;
                    WidthInput.text = WidthSlider.value.ToString();

                    HeightSlider.minValue = ThisArea.MinSize.y * 1000;
                    HeightSlider.value = ThisArea.Height * 1000;
                    HeightInput.text = HeightSlider.value.ToString();

                    R0Input.text = ThisArea.R0Width.ToString();
                    R1Input.text = ThisArea.R1Width.ToString();

                    R0UI.gameObject.SetActive(true);
                    R1UI.gameObject.SetActive(true);
                    R2UI.gameObject.SetActive(false);
                    RectPanel.SetActive(true);
                    break;
                }
            case "Area03":
                {
                    Area03 ThisArea = AreaObject.GetComponent<Area03>();
                    WidthSlider.minValue = ThisArea.MinSize.x * 1000;
                    WidthSlider.value = ThisArea.Width * 1000;
                    WidthInput.text = WidthSlider.value.ToString();

                    HeightSlider.minValue = ThisArea.MinSize.y * 1000;
                    HeightSlider.value = ThisArea.Height * 1000;
                    HeightInput.text = HeightSlider.value.ToString();

                    R0Input.text = ThisArea.R0Width.ToString();

                    R0UI.gameObject.SetActive(true);
                    R1UI.gameObject.SetActive(false);
                    R2UI.gameObject.SetActive(false);
                    RectPanel.SetActive(true);
                    break;
                }
            case "Area04":
                {
                    Area04 ThisArea = AreaObject.GetComponent<Area04>();
                    WidthSlider.minValue = ThisArea.MinSize.x * 1000;
                    WidthSlider.value = ThisArea.Width * 1000;
                    WidthInput.text = WidthSlider.value.ToString();
                    HeightSlider.minValue = ThisArea.MinSize.y * 1000;
                    HeightSlider.value = ThisArea.Height * 1000;
                    HeightInput.text = HeightSlider.value.ToString();

                    RectPanel.SetActive(false);
                    break;
                }
            case "Area05":
                {
                    Area05 ThisArea = AreaObject.GetComponent<Area05>();
                    WidthSlider.minValue = ThisArea.MinSize.x * 1000;
                    WidthSlider.value = ThisArea.Width * 1000;
                    WidthInput.text = WidthSlider.value.ToString();

                    HeightSlider.minValue = ThisArea.MinSize.y * 1000;
                    HeightSlider.value = ThisArea.Height * 1000;
                    HeightInput.text = HeightSlider.value.ToString();

                    // Area05 keeps its single R value in RWidth, which the R0 controls edit.
                    R0Input.text = ThisArea.RWidth.ToString();

                    R0UI.gameObject.SetActive(true);
                    R1UI.gameObject.SetActive(false);
                    R2UI.gameObject.SetActive(false);
                    RectPanel.SetActive(true);
                    break;
                }
        }
        IsSetInformation = false;
    }

    #region 公共函数
    //锁定宽高比
    public void Lock(Toggle Tog)
    {
        // Turning the lock on captures the current slider ratio; for example, width 2000 and
        // height 1000 give 2, while turning it off stores 0 to mean unlocked.
        if (Tog.isOn)
        {
            AspectRatio = WidthSlider.value / HeightSlider.value;
        }
        else
        {
            AspectRatio = 0;
        }
    }

    /// <summary>
    /// Receives a size in panel units and copies it into the sliders; the lock toggle is turned off
    /// first and IsSetInformation raised, so WidthChange and HeightChange return early and do not
    /// resize the area again.
    /// </summary>
    public void ModeChangeSize(Vector2Int size)
    {
        LockToggle.isOn = false;
        IsSetInformation = true;
        // Values are compared with the floored slider value, so a slider already showing the same
        // whole number is not written again.
        if (size.x != Mathf.FloorToInt(WidthSlider.value))
            WidthSlider.value = size.x;
        if (size.y != Mathf.FloorToInt(HeightSlider.value))
            HeightSlider.value = size.y;
        IsSetInformation = false;
    }
    #endregion

    #region UI事件

    //宽度滑动条
    public void WidthChange(Slider slider)
    {
        if (IsSetInformation) return;

        // Locked: height follows width and both are clamped. With ratio 2 and MinSize.y 500, a
        // width of 800 gives height 400, below 500, so height becomes 500 and width is pushed back
        // to 1000.
        if (AspectRatio != 0)
        {
            IsSetInformation = true;
            int intX = Mathf.FloorToInt(slider.value);
            int intY = Mathf.FloorToInt(slider.value / AspectRatio);
            // The 15000 cap on height also limits width: with ratio 2, height is held at 15000 and
            // width becomes 30000.
            if (intY > 15000)
            {
                intY = 15000;
                intX = Mathf.FloorToInt(15000 * AspectRatio);
                slider.value = intX;
            }
            else if (intY < MinSize.y)
            {
                intY = Mathf.FloorToInt(MinSize.y);
                intX = Mathf.FloorToInt(MinSize.y * AspectRatio);
                slider.value = intX;
            }
            // Writing HeightSlider here does not reach HeightChange's logic, because
            // IsSetInformation is still true.
            HeightSlider.value = intY;
            // Panel values are multiplied by 0.001 to return to area units, so 1000 becomes 1.0.
            SelectAreaObject.GetComponent<AreaBase>().Width = intX * 0.001f;
            SelectAreaObject.GetComponent<AreaBase>().Height = intY * 0.001f;
            WidthInput.text = intX.ToString();
            HeightInput.text = intY.ToString();
            IsSetInformation = false;
        }
        else
        {
            // Unlocked: only width changes, and the slider's own limits are the only range
            // applied.
            WidthInput.text = slider.value.ToString();
            SelectAreaObject.GetComponent<AreaBase>().Width = slider.value * 0.001f;
        }
    }

    //高度滑动条
    public void HeightChange(Slider slider)
    {
        if (IsSetInformation) return;

        // Mirror of WidthChange with the roles swapped: width is derived as ratio times height,
        // then clamped to MinSize.x and 15000, and height is recomputed from the clamped width.
        if (AspectRatio != 0)
        {
            IsSetInformation = true;
            int intX = Mathf.FloorToInt(AspectRatio * slider.value);
            int intY = Mathf.FloorToInt(slider.value);
            if (intX > 15000)
            {
                intX = 15000;
                intY = Mathf.FloorToInt(15000 / AspectRatio);
                slider.value = intY;
            }
            else if (intX < MinSize.x)
            {
                intX = Mathf.FloorToInt(MinSize.x);
                intY = Mathf.FloorToInt(MinSize.x / AspectRatio);
                slider.value = intY;
            }
            WidthSlider.value = intX;
            SelectAreaObject.GetComponent<AreaBase>().Width = intX * 0.001f;
            SelectAreaObject.GetComponent<AreaBase>().Height = intY * 0.001f;
            WidthInput.text = intX.ToString();
            HeightInput.text = intY.ToString();
            IsSetInformation = false;
        }
        else
        {
            HeightInput.text = slider.value.ToString();
            SelectAreaObject.GetComponent<AreaBase>().Height = slider.value * 0.001f;
        }
    }

    //宽度编辑结束
    public void WidthEndEdit(MyInputField IField)
    {
        if (IsSetInformation) return;
        AreaBase ThisArea = SelectAreaObject.GetComponent<AreaBase>();
        if (IField.text == string.Empty || int.Parse(IField.text) < MinSize.x)
        {
            IField.text = Mathf.FloorToInt(MinSize.x).ToString();
        }
        else if (int.Parse(IField.text) > 15000)
        {
            IField.text = 15000.ToString();
        }
        int intX = int.Parse(IField.text);
        // With the lock on, height is derived and clamped the same way as in WidthChange, but the
        // corrected width is written back to the input field instead of the slider.
        if (AspectRatio != 0)
        {
            IsSetInformation = true;
            int intY = Mathf.FloorToInt(intX / AspectRatio);
            if (intY > 15000)
            {
                intY = 15000;
                intX = Mathf.FloorToInt(15000 * AspectRatio);
                IField.text = intX.ToString();
            }
            else if (intY < MinSize.y)
            {
                intY = Mathf.FloorToInt(MinSize.y);
                intX = Mathf.FloorToInt(MinSize.y * AspectRatio);
                IField.text = intX.ToString();
            }
            HeightInput.text = intY.ToString();
            SelectAreaObject.GetComponent<AreaBase>().Width = intX * 0.001f;
            SelectAreaObject.GetComponent<AreaBase>().Height = intY * 0.001f;
            WidthSlider.value = intX;
            HeightSlider.value = intY;
            IsSetInformation = false;
        }
        else
        {
            // Unlocked: writing the slider here is done with IsSetInformation false, so
            // WidthChange may run as well and set the same width again.
            WidthSlider.value = intX;
            SelectAreaObject.GetComponent<AreaBase>().Width = intX * 0.001f;
        }
    }

    //高度编辑结束
    public void HeightEndEdit(MyInputField IField)
    {
        if (IsSetInformation) return;
        AreaBase ThisArea = SelectAreaObject.GetComponent<AreaBase>();
        if (IField.text == string.Empty || int.Parse(IField.text) < MinSize.y)
        {
            IField.text = Mathf.FloorToInt(MinSize.y).ToString();
        }
        else if (int.Parse(IField.text) > 15000)
        {
            IField.text = 15000.ToString();
        }
        int intY = int.Parse(IField.text);
        if (AspectRatio != 0)
        {
            IsSetInformation = true;
            int intX = Mathf.FloorToInt(intY * AspectRatio);
            if (intX > 15000)
            {
                intX = 15000;
                intY = Mathf.FloorToInt(15000 / AspectRatio);
                IField.text = intY.ToString();
            }
            else if (intX < MinSize.x)
            {
                intX = Mathf.FloorToInt(MinSize.x);
                // Height is recomputed from the clamped width, so with ratio 2 and MinSize.x 300 a
                // typed height of 100 becomes width 300 and height 150.
                intY = Mathf.FloorToInt(intX / AspectRatio);
                IField.text = intY.ToString();
            }
            WidthInput.text = intX.ToString();
            SelectAreaObject.GetComponent<AreaBase>().Width = intX * 0.001f;
            SelectAreaObject.GetComponent<AreaBase>().Height = intY * 0.001f;
            WidthSlider.value = intX;
            HeightSlider.value = intY;
            IsSetInformation = false;
        }
        else
        {
            HeightSlider.value = intY;
            SelectAreaObject.GetComponent<AreaBase>().Height = intY * 0.001f;
        }
    }

    //控制宽度的按钮
    public void WidthButton(Button Btn)
    {
        // Steps the width slider by 50 in panel units, held within [MinSize.x, 15000]; the area is
        // not written here, only WidthSlider.value changes.
        AreaBase ThisArea = SelectAreaObject.GetComponent<AreaBase>();
        if (ThisArea == null) return;
        switch (Btn.name)
        {
            case "Add":
                if (WidthSlider.value + 50 > 15000)
                    WidthSlider.value = 15000;
                else
                    WidthSlider.value += 50;
                break;
            case "Minuse":
                if (WidthSlider.value - 50 < MinSize.x)
                    WidthSlider.value = MinSize.x;
                else
                    WidthSlider.value -= 50;
                break;
        }
    }

    //控制高度的按钮
    public void HeightButton(Button Btn)
    {
        // Height counterpart of WidthButton: steps by 50 and holds the slider within [MinSize.y,
        // 15000].
        AreaBase ThisArea = SelectAreaObject.GetComponent<AreaBase>();
        if (ThisArea == null) return;
        switch (Btn.name)
        {
            case "Add":
                if (HeightSlider.value + 50 > 15000)
                    HeightSlider.value = 15000;
                else
                    HeightSlider.value += 50;
                break;
            case "Minuse":
                if (HeightSlider.value - 50 < MinSize.y)
                    HeightSlider.value = MinSize.y;
                else
                    HeightSlider.value -= 50;
                break;
        }
    }

    //R0结束编辑
    public void R0Width(MyInputField IField)
    {
        // R values are clamped to [50, 1000] panel units, with an empty field treated as 50,
        // before being applied through the int overload.
        if (IsSetInformation) return;

        if (IField.text == string.Empty || int.Parse(IField.text) < 50)
        {
            IField.text = 50.ToString();
        }
        else if (int.Parse(IField.text) > 1000)
        {
            IField.text = 1000.ToString();
        }
        R0Width(int.Parse(IField.text));
    }

    //控制R0的按钮
    public void R0Button(Button Btn)
    {
        // Reads the current text, steps it by 50 within [50, 1000], shows the result and applies
        // it; for example 980 plus 50 gives 1000.
        int width = int.Parse(R0Input.text);
        switch (Btn.name)
        {
            case "Add":
                if (width + 50 > 1000)
                    width = 1000;
                else
                    width += 50;
                break;
            case "Minuse":
                if (width - 50 < 50)
                    width = 50;
                else
                    width -= 50;
                break;
        }
        R0Input.text = width.ToString();
        R0Width(width);
    }

    /// <summary>
    /// Writes the value to the kind's R0 field (RWidth for Area05) and then re-reads the area's
    /// MinSize, since a new R value can change the smallest size the area allows.
    /// </summary>
    private void R0Width(int width)
    {
        // Area04 has no case here, so R0 changes do nothing for it; the panel hides the R controls
        // for that kind.
        switch (SelectAreaObject.name.Split('*')[0])
        {
            case "Area01":
                {
                    Area01 ThisArea = SelectAreaObject.GetComponent<Area01>();
                    ThisArea.R0Width =width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
            case "Area02":
                {
                    Area02 ThisArea = SelectAreaObject.GetComponent<Area02>();
                    ThisArea.R0Width = width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
            case "Area03":
                {
                    Area03 ThisArea = SelectAreaObject.GetComponent<Area03>();
                    ThisArea.R0Width =width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
            case "Area05":
                {
                    Area05 ThisArea = SelectAreaObject.GetComponent<Area05>();
                    ThisArea.RWidth = width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
        }
    }

    //R1结束编辑
    public void R1Width(MyInputField IField)
    {
        if (IsSetInformation) return;

        if (IField.text == string.Empty || int.Parse(IField.text) < 50)
        {
            IField.text = 50.ToString();
        }
        else if (int.Parse(IField.text) > 1000)
        {
            IField.text = 1000.ToString();
        }
        R1Width(int.Parse(IField.text));
    }

    //控制R1的按钮
    public void R1Button(Button Btn)
    {
        int width = int.Parse(R1Input.text);
        switch (Btn.name)
        {
            case "Add":
                if (width + 50 > 1000)
                    width = 1000;
                else
                    width += 50;
                break;
            case "Minuse":
                if (width - 50 < 50)
                    width = 50;
                else
                    width -= 50;
                break;
        }
        R1Input.text = width.ToString();
        R1Width(width);
    }

    /// <summary>
    /// Only Area01 and Area02 have an R1 value; any other kind leaves this switch without effect.
    /// </summary>
    private void R1Width(int width)
    {
        switch (SelectAreaObject.name.Split('*')[0])
        {
            case "Area01":
                {
                    Area01 ThisArea = SelectAreaObject.GetComponent<Area01>();
                    ThisArea.R1Width = width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
            case "Area02":
                {
                    Area02 ThisArea = SelectAreaObject.GetComponent<Area02>();
                    ThisArea.R1Width = width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
        }
    }

    //R2结束编辑
    public void R2Width(MyInputField IField)
    {
        if (IsSetInformation) return;

        if (IField.text == string.Empty || int.Parse(IField.text) < 50)
        {
            IField.text = 50.ToString();
        }
        else if (int.Parse(IField.text) > 1000)
        {
            IField.text = 1000.ToString();
        }
        R2Width(int.Parse(IField.text));
    }

    //控制R2的按钮
    public void R2Button(Button Btn)
    {
        int width = int.Parse(R2Input.text);
        switch (Btn.name)
        {
            case "Add":
                if (width + 50 > 1000)
                    width = 1000;
                else
                    width += 50;
                break;
            case "Minuse":
                if (width - 50 < 50)
                    width = 50;
                else
                    width -= 50;
                break;
        }
        R2Input.text = width.ToString();
        R2Width(width);
    }

    /// <summary>
    /// Only Area01 has an R2 value, matching the R2 controls that ShowUIPanel shows only for that
    /// kind.
    /// </summary>
    private void R2Width(int width)
    {
        switch (SelectAreaObject.name.Split('*')[0])
        {
            case "Area01":
                {
                    Area01 ThisArea = SelectAreaObject.GetComponent<Area01>();
                    ThisArea.R2Width = width;
                    MinSize = ThisArea.MinSize * 1000;
                    break;
                }
        }
    }

    //播放碰撞器动画
    public void PlayAnim()
    {
        // Calls PlayAnim on every AreaCollider under the selected area, including nested children.
        AreaCollider[] areaColliders = SelectAreaObject.GetComponentsInChildren<AreaCollider>();
        for (int i = 0; i < areaColliders.Length; i++)
        {
            areaColliders[i].PlayAnim();
        }
    }

    /// <summary>
    /// Copies the toggle into the selected area's AreaCenter, if it has one; skipped while the
    /// panel is being filled, since ShowUIPanel sets SingleToggle from that same value.
    /// </summary>
    public void Single(Toggle Tog)
    {
        if (IsSetInformation)
            return;
        AreaCenter center = SelectAreaObject.GetComponentInChildren<AreaCenter>();
        if (center != null)
            center.Single = Tog.isOn;
    }
    #endregion

    #region 按键干预

    //置顶
    public void FristLayer()
    {
        // Moves the selected area to the end of Areas. With [A, B, C] and A selected, A is added
        // first and given Layer 2, B and C are renamed 0 and 1, and each Insert(i) goes before A,
        // giving [B, C, A].
        List<AreaBase> NewAreas = new List<AreaBase>();
        AreaBase SelAreaBase = SelectAreaObject.GetComponent<AreaBase>();

        NewAreas.Add(SelAreaBase);
        Areas.Remove(SelAreaBase);
        // Setting name on the component renames its GameObject, so the suffix after '*' stays
        // equal to the new list index.
        SelAreaBase.name = SelectAreaObject.name.Split('*')[0] + "*" + Areas.Count.ToString();
        SelAreaBase.Layer = Areas.Count;

        for (int i = 0; i < Areas.Count; i++)
        {
            AreaBase ThisArea = Areas[i];
            ThisArea.name = ThisArea.name.Split('*')[0] + "*" + i;
            ThisArea.Layer = i;
            NewAreas.Insert(i, Areas[i]);
        }
        Areas = NewAreas;
    }

    //置底
    public void LastLayer()
    {
        // Moves the selected area to the front: with [A, B, C] and C selected, C gets Layer 0 and
        // name suffix 0, then A and B are appended with 1 and 2, giving [C, A, B].
        List<AreaBase> NewAreas = new List<AreaBase>();
        AreaBase SelAreaBase = SelectAreaObject.GetComponent<AreaBase>();

        NewAreas.Add(SelAreaBase);
        Areas.Remove(SelAreaBase);
        SelAreaBase.name = SelectAreaObject.name.Split('*')[0] + "*" + "0";
        SelAreaBase.Layer = 0;

        for (int i = 0; i < Areas.Count; i++)
        {
            AreaBase ThisArea = Areas[i];
            ThisArea.name = ThisArea.name.Split('*')[0] + "*" + (i + 1);
            ThisArea.Layer = i + 1;
            NewAreas.Add(Areas[i]);
        }
        Areas = NewAreas;
    }

    /// <summary>
    /// Removes the selected area, if any, along with its paving properties, then renumbers the
    /// remaining areas so their names and layers match their new indices; the renumbering runs even
    /// when nothing is selected.
    /// </summary>
    public void Delete()
    {
        if (SelectAreaObject != null)
        {
            TextureController.UserTexture.RemovePavingPropertie(SelectAreaObject.GetComponent<AreaBase>().ModeNames);
            Areas.Remove(SelectAreaObject.GetComponent<AreaBase>());
            Destroy(SelectAreaObject);
        }

        // Saves each remaining area's paving property under its current ModeNames key before any
        // rename, so the values can be restored after the names change.
        Dictionary<string, string> NewPropertieInfo = new Dictionary<string, string>();
        for (int i = 0; i < Areas.Count; i++)
        {
            AreaBase ThisArea = Areas[i];

            for (int j = 0; j < ThisArea.ModeNames.Count; j++)
            {
                string ModeName = ThisArea.ModeNames[j];
                string ModeMainTextureMask = TextureController.UserTexture.GetPavingPropertie(ModeName);
                NewPropertieInfo?.Add(ModeName, ModeMainTextureMask);
            }
        }

        for (int i = 0; i < Areas.Count; i++)
        {
            AreaBase ThisArea = Areas[i];
            TextureController.UserTexture.RemovePavingPropertie(ThisArea.ModeNames);
            // OldNames is copied before the rename, so the saved values are looked up by the names
            // they were stored under and re-added under the entries of ModeNames after
            // renumbering.
            List<string> OldNames = new List<string>(ThisArea.ModeNames);
            ThisArea.name = ThisArea.name.Split('*')[0] + "*" + i;
            ThisArea.Layer = i;

            for (int j = 0; j < ThisArea.ModeNames.Count; j++)
            {
                if (NewPropertieInfo[OldNames[j]] != null)
                {
                    TextureController.UserTexture.AddPavingPropertie(ThisArea.ModeNames[j], NewPropertieInfo[OldNames[j]]);
                }
            }
        }

        CancelSelect();
    }

    /// <summary>
    /// Destroys every area object, empties the list and drops the selection; the panel's visibility
    /// is left unchanged.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < Areas.Count; i++)
        {
            Destroy(Areas[i].gameObject);
        }
        Areas.Clear();
        SelectAreaObject = null;
    }

    #endregion
}
