/// <summary>
/// 绘制工具状态
/// </summary>
public enum ToolsState
{
    None,
    Brush,
    Delete,
    Move,
    Rotate
}
