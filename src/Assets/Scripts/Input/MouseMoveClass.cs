using UnityEngine;

/// <summary>
/// 每帧更新MouseInput
/// </summary>
public class MouseMoveClass : MonoBehaviour
{
    /// <summary>
    /// 移动超过此像素算拖动
    /// </summary>
    public float MoveThreshold = 5f;

    static MouseMoveClass Init;
    Vector2 DownPosition;
    Vector2 LastPosition;

    public static void Initialize()
    {
        if (Init == null)
        {
            GameObject go = new GameObject("MouseMoveClass");
            DontDestroyOnLoad(go);
            Init = go.AddComponent<MouseMoveClass>();
        }
    }

    void Awake()
    {
        DownPosition = LastPosition = Input.mousePosition;
        MouseInput.IsMove = false;
    }

    void Update()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            DownPosition = position;
            MouseInput.IsMove = false;
            MouseInput.MousePositionDatle = Vector2.zero;
        }
        else if (Input.GetMouseButton(0))
        {
            MouseInput.MousePositionDatle = position - LastPosition;
            if (Vector2.Distance(position, DownPosition) > MoveThreshold)
            {
                MouseInput.IsMove = true;
            }
        }
        else
        {
            MouseInput.MousePositionDatle = Vector2.zero;
        }
        LastPosition = position;
    }
}
