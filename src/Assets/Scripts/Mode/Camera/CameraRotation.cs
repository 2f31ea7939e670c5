using UnityEngine;

/// <summary>
/// 全景(天空盒)镜头: 拖动环视, 滚轮改视野, 可自动旋转
/// </summary>
public class CameraRotation : MonoBehaviour
{
    public delegate void ChangeFovEventHandler(float fov);

    public Camera TargetCamera;
    public float MinFieldofview = 30f;
    public float MaxFieldofview = 90f;
    public float RotateSpeed = 3f;
    public float SelfRotaSpeed = 5f;
    /// <summary>
    /// 是否自动旋转
    /// </summary>
    public bool OpenSelfRota;
    /// <summary>
    /// 视野改变时通知
    /// </summary>
    public ChangeFovEventHandler ChangeFov;

    float Yaw;
    float Pitch;
    bool IsDrag;

    Camera Cam
    {
        get
        {
            if (TargetCamera == null)
            {
                TargetCamera = GetComponentInChildren<Camera>();
                if (TargetCamera == null) TargetCamera = Camera.main;
            }
            return TargetCamera;
        }
    }

    void Start()
    {
        if (Cam != null)
        {
            Vector3 euler = Cam.transform.rotation.eulerAngles;
            Yaw = euler.y;
            Pitch = euler.x > 180f ? euler.x - 360f : euler.x;
        }
    }

    void Update()
    {
        if (Cam == null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            IsDrag = !IPointerOverUI.Instance.IsPointerOverUIObject();
        }
        if (Input.GetMouseButtonUp(0))
        {
            IsDrag = false;
        }
        if (IsDrag && Input.GetMouseButton(0))
        {
            Yaw -= Input.GetAxis("Mouse X") * RotateSpeed;
            Pitch = Mathf.Clamp(Pitch + Input.GetAxis("Mouse Y") * RotateSpeed, -85f, 85f);
        }
        else if (OpenSelfRota)
        {
            Yaw += SelfRotaSpeed * Time.deltaTime;
        }
        Cam.transform.rotation = Quaternion.Euler(Pitch, Yaw, 0);
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0 && !IPointerOverUI.Instance.IsPointerOverUIObject())
        {
            SetFov(Cam.fieldOfView - scroll * 20f);
            if (ChangeFov != null)
            {
                ChangeFov(Cam.fieldOfView);
            }
        }
    }

    /// <summary>
    /// 设置视野(限制在Min/MaxFieldofview之间)
    /// </summary>
    public void SetFov(float fov)
    {
        if (Cam != null)
        {
            Cam.fieldOfView = Mathf.Clamp(fov, MinFieldofview, MaxFieldofview);
        }
    }
}
