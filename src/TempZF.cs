using UnityEngine;

/// <summary>
/// 模型材质上的砖缝参数
/// </summary>
public struct TempZF
{
    public float OpenZF;
    public float ZFWidth;
    public float ZFType;
    public float TypeWidth;
    public float TypeDirection;
    public Color ZFColor;
    public Vector4 ZhuanFeng;
}
