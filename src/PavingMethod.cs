/// <summary>
/// 铺贴方式 (RegularPaving 与 Convention 为同一常规铺贴)
/// </summary>
public enum PavingMethod
{
    RegularPaving,
    Irregular,
    Convention = RegularPaving
}
