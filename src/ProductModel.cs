/// <summary>
/// 产品(绘制)模式 (Self 与 Custom 为同一自定义模式)
/// </summary>
public enum ProductModel
{
    Paving,
    Up = Paving,
    Creat,
    SuperCreat,
    Custom,
    Self = Custom
}
