/// <summary>
/// 镜头旋转方式: 在场景内环视(全景), 在场景外环绕
/// </summary>
public enum CameraRotationType
{
    Inside,
    Outside
}
