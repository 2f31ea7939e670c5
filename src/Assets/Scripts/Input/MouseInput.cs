using UnityEngine;

/// <summary>
/// 鼠标拖动状态(由MouseMoveClass每帧更新)
/// </summary>
public static class MouseInput
{
    /// <summary>
    /// 按住时本帧鼠标移动量
    /// </summary>
    public static Vector2 MousePositionDatle;
    /// <summary>
    /// 本次按下后是否移动过(拖动而非点击)
    /// </summary>
    public static bool IsMove;
}
