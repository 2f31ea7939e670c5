using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 砖缝控制: 当前砖缝设置, 并把砖缝写入材质
/// </summary>
public class ZFController : MonoBehaviour
{
    public static ZFController Init;

    /// <summary>
    /// 当前砖缝(宽度,类型,倒角宽度,倒角方向,颜色序号)
    /// </summary>
    public ZhuanFeng ZF = new ZhuanFeng(3, 0, 10, 2, 0);

    /// <summary>
    /// 砖缝颜色表
    /// </summary>
    public Color[] Colors = new Color[] { Color.white, Color.gray, Color.black };

    /// <summary>
    /// 砖缝设置窗口
    /// </summary>
    public RectTransform Window;

    public delegate void ZFValueChangeEventHandler();
    public event ZFValueChangeEventHandler ZFValueChange;

    void Awake()
    {
        Init = this;
    }

    /// <summary>
    /// 当前砖缝颜色
    /// </summary>
    public Color Color
    {
        get { return GetColor(ZF.ColorIndex); }
    }

    Color GetColor(int index)
    {
        if (Colors == null || Colors.Length == 0)
        {
            return UnityEngine.Color.white;
        }
        return Colors[Mathf.Clamp(index, 0, Colors.Length - 1)];
    }

    public RectTransform Show()
    {
        RectTransform rt = Window != null ? Window : transform as RectTransform;
        rt.gameObject.SetActive(true);
        return rt;
    }

    /// <summary>
    /// 界面修改砖缝后调用
    /// </summary>
    public void SetValue(int width, int type, int typewidth, int typedirection, int colorindex)
    {
        ZF = new ZhuanFeng(width, type, typewidth, typedirection, colorindex);
        if (ZFValueChange != null)
        {
            ZFValueChange();
        }
    }

    /// <summary>
    /// 砖缝宽度(mm)输入完成
    /// </summary>
    public void WidthEndEdit(InputField field)
    {
        int value;
        if (int.TryParse(field.text, out value) && value >= 0)
        {
            SetValue(value, ZF.ZFType, ZF.TypeWidth, ZF.TypeDirection, ZF.ColorIndex);
        }
        field.text = ZF.ZFWidth.ToString();
    }

    /// <summary>
    /// 倒角宽度输入完成
    /// </summary>
    public void TypeWidthEndEdit(InputField field)
    {
        int value;
        if (int.TryParse(field.text, out value) && value >= 0)
        {
            SetValue(ZF.ZFWidth, ZF.ZFType, value, ZF.TypeDirection, ZF.ColorIndex);
        }
        field.text = ZF.TypeWidth.ToString();
    }

    /// <summary>
    /// 倒角开关(与普通砖缝同组)
    /// </summary>
    public void ChamferChange(bool isOn)
    {
        SetValue(ZF.ZFWidth, isOn ? 1 : 0, ZF.TypeWidth, ZF.TypeDirection, ZF.ColorIndex);
    }

    /// <summary>
    /// 倒角方向: 选中项在列表中的序号
    /// </summary>
    public void DirectionChange(Toggle tog)
    {
        if (tog.isOn)
        {
            SetValue(ZF.ZFWidth, ZF.ZFType, ZF.TypeWidth, tog.transform.GetSiblingIndex(), ZF.ColorIndex);
        }
    }

    /// <summary>
    /// 砖缝颜色按钮
    /// </summary>
    public void ColorClick(int index)
    {
        SetValue(ZF.ZFWidth, ZF.ZFType, ZF.TypeWidth, ZF.TypeDirection, index);
    }

    public ZhuanFeng GetZhuanFeng()
    {
        return ZF;
    }

    public string GetZFString()
    {
        return ZF.ToString();
    }

    /// <summary>
    /// 把砖缝写入材质
    /// </summary>
    public void SetZhuanFeng(Material material, ZhuanFeng zf)
    {
        material.SetFloat("_ZFWidth", zf.ZFWidth);
        material.SetFloat("_ZFType", zf.ZFType);
        material.SetFloat("_TypeWidth", zf.TypeWidth);
        material.SetFloat("_TypeDirection", zf.TypeDirection);
        material.SetColor("_ZFColor", GetColor(zf.ColorIndex));
    }

    /// <summary>
    /// 把当前砖缝写入材质, 返回当前砖缝
    /// </summary>
    public ZhuanFeng SetZhuanFeng(Material material)
    {
        SetZhuanFeng(material, ZF);
        return ZF;
    }

    public void SetZhuanFeng(GameObject mode, ZhuanFeng zf)
    {
        SetZhuanFeng(mode.GetComponent<Renderer>().material, zf);
    }

    /// <summary>
    /// 把当前砖缝写入模型, allMaterials为true时写入模型的全部材质
    /// </summary>
    public void SetZhuanFeng(GameObject mode, bool allMaterials)
    {
        Renderer renderer = mode.GetComponent<Renderer>();
        if (allMaterials)
        {
            foreach (Material m in renderer.materials)
            {
                SetZhuanFeng(m, ZF);
            }
        }
        else
        {
            SetZhuanFeng(renderer.material, ZF);
        }
    }
}
