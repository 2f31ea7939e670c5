/// <summary>
/// 拼花类型
/// </summary>
public enum PinhuaType
{
    oneBodaxian,
    twoBodaxian,
    monomer
}
