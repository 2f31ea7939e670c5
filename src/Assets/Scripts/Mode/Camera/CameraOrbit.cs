using UnityEngine;

/// <summary>
/// 场景镜头: 拖动旋转, 滚轮缩放(内部改视野, 外部改距离), 闲置后自动旋转
/// </summary>
public class CameraOrbit : MonoBehaviour
{
    public delegate void ChangeFovEventHandler(float fov);

    public CameraRotationType RotationType = CameraRotationType.Inside;
    /// <summary>
    /// 外部环绕的中心
    /// </summary>
    public Vector3 Target = Vector3.zero;
    public float MinDistance = 2f;
    public float MaxDistance = 20f;
    public float Distance = 10f;
    public float MinFieldofview = 30f;
    public float MaxFieldofview = 90f;
    public float RotateSpeed = 3f;
    public float MinPitch = -80f;
    public float MaxPitch = 80f;
    /// <summary>
    /// 是否允许拖动旋转
    /// </summary>
    public bool IsMove = true;
    /// <summary>
    /// 闲置计时, 超过SelfRotaWait秒开始自动旋转; 置0停止
    /// </summary>
    public float SelfRotaTime;
    public float SelfRotaWait = 30f;
    public float SelfRotaSpeed = 5f;
    /// <summary>
    /// 视野改变时通知
    /// </summary>
    public ChangeFovEventHandler ChangeFov;

    Camera SelfCamera;
    float Yaw;
    float Pitch;
    bool IsDrag;

    void Start()
    {
        SelfCamera = GetComponent<Camera>();
        Vector3 euler = transform.eulerAngles;
        Yaw = euler.y;
        Pitch = euler.x > 180f ? euler.x - 360f : euler.x;
    }

    void Update()
    {
        bool input = false;
        if (Input.GetMouseButtonDown(0))
        {
            IsDrag = !IPointerOverUI.Instance.IsPointerOverUIObject();
        }
        if (Input.GetMouseButtonUp(0))
        {
            IsDrag = false;
        }
        if (IsMove && IsDrag && Input.GetMouseButton(0))
        {
            float dir = RotationType == CameraRotationType.Inside ? -1f : 1f;
            Yaw += Input.GetAxis("Mouse X") * RotateSpeed * dir;
            Pitch = Mathf.Clamp(Pitch - Input.GetAxis("Mouse Y") * RotateSpeed * dir, MinPitch, MaxPitch);
            input = true;
        }
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (IsMove && scroll != 0 && !IPointerOverUI.Instance.IsPointerOverUIObject())
        {
            if (RotationType == CameraRotationType.Inside)
            {
                if (SelfCamera != null)
                {
                    SetFov(SelfCamera.fieldOfView - scroll * 20f);
                    if (ChangeFov != null)
                    {
                        ChangeFov(SelfCamera.fieldOfView);
                    }
                }
            }
            else
            {
                Distance = Mathf.Clamp(Distance - scroll * 5f, MinDistance, MaxDistance);
            }
            input = true;
        }
        if (input)
        {
            SelfRotaTime = 0;
        }
        else
        {
            SelfRotaTime += Time.deltaTime;
            if (SelfRotaTime > SelfRotaWait)
            {
                Yaw += SelfRotaSpeed * Time.deltaTime;
                input = true;
            }
        }
        if (input)
        {
            Apply();
        }
    }

    void Apply()
    {
        Quaternion rotation = Quaternion.Euler(Pitch, Yaw, 0);
        transform.rotation = rotation;
        if (RotationType == CameraRotationType.Outside)
        {
            transform.position = Target - rotation * Vector3.forward * Distance;
        }
    }

    /// <summary>
    /// 设置视野(限制在Min/MaxFieldofview之间)
    /// </summary>
    public void SetFov(float fov)
    {
        if (SelfCamera == null)
        {
            SelfCamera = GetComponent<Camera>();
        }
        SelfCamera.fieldOfView = Mathf.Clamp(fov, MinFieldofview, MaxFieldofview);
    }
}
