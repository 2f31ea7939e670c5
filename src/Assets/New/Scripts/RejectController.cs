/*
 * Drives a settings panel for floor reflection, wall reflection and shadow. Scrollbar and toggle
 * changes go straight to the current model's reflection alpha and shadow objects, while the depth
 * and shadow fields hold the last accepted values. RejectApply copies the control values into
 * those fields, and RejectCanel writes the fields back into the controls. InitializeReject reads
 * the model's stored values and enables only the controls whose targets exist, so it needs the
 * current model to be set up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RejectController : MonoBehaviour {

    public Scrollbar FloorReflectionScrollbar;

    public Scrollbar WallReflectionScrollbar;

    /// <summary>
    /// NonSerialized keeps these accepted values out of the inspector and scene data; they are set
    /// only at runtime.
    /// </summary>
    [System.NonSerialized]
    public float FloorReflectionDepth;

    [System.NonSerialized]
    public float WallReflectionDepth;

    public Toggle ShadowToggle;

    [System.NonSerialized]
    public bool IsEnableShadow;

    public RectTransform RejectWindows;

    public RectTransform RejectBtn;

    /// <summary>
    /// The first instance to wake becomes Init; later instances leave it unchanged.
    /// </summary>
    public static RejectController Init;

    void Awake() {
        if (Init == null) {
            Init = this;
        }
    }
    /// <summary>
    /// Sets the controls and the accepted values together, so a later cancel restores these same
    /// values.
    /// </summary>
    public void SetReflectionAndShadow(float floorReflection, float wallReflection,bool isEnableShadow)
    {
        FloorReflectionScrollbar.value = floorReflection;
        WallReflectionScrollbar.value = wallReflection;
        ShadowToggle.isOn = isEnableShadow;
        FloorReflectionDepth = floorReflection; WallReflectionDepth = wallReflection; IsEnableShadow = isEnableShadow;
    }

    /// <summary>
    /// A control is enabled when the model has a matching target. Nothing here disables a control.
    /// </summary>
    public void InitializeReject() {
        if (ModeStaticClass.ModeClass.Reflection != null || ModeStaticClass.ModeClass.FloorReflectionGO != null) {
            FloorReflectionScrollbar.interactable = true;
        }
        if (ModeStaticClass.ModeClass.WallReflection != null || ModeStaticClass.ModeClass.WallReflectionGO != null) {
            WallReflectionScrollbar.interactable = true;
        }
        FloorReflectionScrollbar.value = ModeStaticClass.ModeClass.ReflectionDepth;
        WallReflectionScrollbar.value = ModeStaticClass.ModeClass.WallReflectionDepth;
        // Pushes the scrollbar values onto the model right away.
        FloorReflectionScrollbar_ValueChange();
        WallReflectionScrollbar_ValueChange();
        FloorReflectionDepth = ModeStaticClass.ModeClass.ReflectionDepth;
        WallReflectionDepth = ModeStaticClass.ModeClass.WallReflectionDepth;

        // Shadow state is read from the model only when a shadow target exists; otherwise the
        // earlier IsEnableShadow stays.
        if (ModeStaticClass.ModeClass.Shadow != null || ModeStaticClass.ModeClass.ShadowGO != null)
        {
            ShadowToggle.interactable = true;
            IsEnableShadow = ModeStaticClass.ModeClass.IsEnableShadow;
            ShadowToggle.isOn = IsEnableShadow;
        }
    }

    public RectTransform ShowWindow() {
        RejectWindows.gameObject.SetActive(true);
        // Slides the panel to the UI controller's show height; the closing methods slide it to y
        // 700 and then deactivate it.
        RejectWindows.DOAnchorPos(new Vector2(0, UIController.UIObject.ShowPanelPosY), GlobalClass.AnimSpeed);
        return RejectWindows;
    }

    /// <summary>
    /// Only interactable controls are reset, so controls without a target keep their values.
    /// </summary>
    public void RejectCanel() {
        RejectWindows.DOAnchorPos(new Vector2(0, 700f), GlobalClass.AnimSpeed).OnComplete(() => RejectWindows.gameObject.SetActive(false));
        if (FloorReflectionScrollbar.interactable) {
            FloorReflectionScrollbar.value = FloorReflectionDepth;
        }
        if (WallReflectionScrollbar.interactable) {
            WallReflectionScrollbar.value = WallReflectionDepth;
        }
        if (ShadowToggle.interactable)
        {
            ShadowToggle.isOn = IsEnableShadow;
        }
        // Turns off the RejectBtn toggle so it matches the closed panel.
        RejectBtn.GetComponent<Toggle>().isOn = false;
    }

    public void ShadowToggle_ValueChange()
    {
        if(ModeStaticClass.ModeClass.Shadow != null)
        {
            ModeStaticClass.ModeClass.Shadow.gameObject.SetActive(ShadowToggle.isOn);
        }
        if (ModeStaticClass.ModeClass.ShadowGO != null)
        {
            ModeStaticClass.ModeClass.ShadowGO.SetActive(ShadowToggle.isOn);
        }
    }

    /// <summary>
    /// Copies only the values of interactable controls into the accepted fields.
    /// </summary>
    public void RejectApply() {
        if (FloorReflectionScrollbar.interactable) {
            FloorReflectionDepth = FloorReflectionScrollbar.value;
        }
        if (WallReflectionScrollbar.interactable) {
            WallReflectionDepth = WallReflectionScrollbar.value;
        }
        if (ShadowToggle.interactable)
        {
            IsEnableShadow = ShadowToggle.isOn;
        }
        RejectWindows.DOAnchorPos(new Vector2(0, 700f), GlobalClass.AnimSpeed).OnComplete(() => RejectWindows.gameObject.SetActive(false));
        RejectBtn.GetComponent<Toggle>().isOn = false;
    }

    /// <summary>
    /// Changes only alpha: a value of 0.3 keeps the colour's RGB and sets alpha to 0.3. Reading
    /// material on the renderer gives that renderer its own material instance.
    /// </summary>
    public void FloorReflectionScrollbar_ValueChange() {
        if (ModeStaticClass.ModeClass.Reflection != null) {
            Color a = ModeStaticClass.ModeClass.Reflection.color;
            ModeStaticClass.ModeClass.Reflection.color = new Color(a.r, a.g, a.b, FloorReflectionScrollbar.value);
        }
        if (ModeStaticClass.ModeClass.FloorReflectionGO != null) {
            Color a = ModeStaticClass.ModeClass.FloorReflectionGO.GetComponent<MeshRenderer>().material.color;
            ModeStaticClass.ModeClass.FloorReflectionGO.GetComponent<MeshRenderer>().material.color = new Color(a.r, a.g, a.b, FloorReflectionScrollbar.value);
        }
    }
    /// <summary>
    /// Same alpha update as the floor handler, for the wall reflection targets.
    /// </summary>
    public void WallReflectionScrollbar_ValueChange() {
        if (ModeStaticClass.ModeClass.WallReflection != null) {
            Color a = ModeStaticClass.ModeClass.WallReflection.color;
            ModeStaticClass.ModeClass.WallReflection.color = new Color(a.r, a.g, a.b, WallReflectionScrollbar.value);
        }
        if (ModeStaticClass.ModeClass.WallReflectionGO != null) {
            Color a = ModeStaticClass.ModeClass.WallReflectionGO.GetComponent<MeshRenderer>().material.color;
            ModeStaticClass.ModeClass.WallReflectionGO.GetComponent<MeshRenderer>().material.color = new Color(a.r, a.g, a.b, WallReflectionScrollbar.value);
        }
    }
}
