/// <summary>
/// 消息框按钮样式
/// </summary>
public enum UguiMessageButtonStyle
{
    Ok,
    OkAndCancel
}

/// <summary>
/// 消息框按钮 (OK 与 Ok 为同一按钮)
/// </summary>
public enum UguiMessageButton
{
    Ok,
    Cancel,
    OK = Ok
}
