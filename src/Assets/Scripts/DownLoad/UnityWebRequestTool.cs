using UnityEngine.Networking;

/// <summary>
/// UnityWebRequest辅助
/// </summary>
public static class UnityWebRequestTool
{
    /// <summary>
    /// 请求是否成功(无网络错误且HTTP状态为2xx)
    /// </summary>
    public static bool Success(UnityWebRequest request)
    {
        return request.isDone && string.IsNullOrEmpty(request.error) && request.responseCode >= 200 && request.responseCode < 300;
    }
}
