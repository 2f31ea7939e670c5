/// <summary>
/// 组合类型: 花片, 转角波打线
/// </summary>
public enum CombinationType
{
    huapian,
    zjbdx
}
