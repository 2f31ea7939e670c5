using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Camera MainCamera;
    Camera SelfCamera;
    bool IsUpdate = true;
    // Start is called before the first frame update
    void Start()
    {
        // Start copies the main camera's field of view and pose once, so even when IsUpdate is
        // false this camera begins aligned with it.
        SelfCamera = GetComponent<Camera>();
        SelfCamera.fieldOfView = MainCamera.fieldOfView;
        transform.position = MainCamera.transform.position;
        transform.rotation = MainCamera.transform.rotation;
        if(MainCamera.GetComponent<CameraOrbit>())
        {
            MainCamera.GetComponent<CameraOrbit>().SelfRotaTime = 0;
        }
        IsUpdate = ModeStaticClass.ModeClass.IsPanoramic;
    }

    // Update is called once per frame
    void Update()
    {
        // Following is on only in panoramic mode, and SelfRotaTime is forced back to zero every
        // frame while following.
        if (IsUpdate)
        {
            SelfCamera.fieldOfView = MainCamera.fieldOfView;
            transform.position = MainCamera.transform.position;
            transform.rotation = MainCamera.transform.rotation;

            if (MainCamera.GetComponent<CameraOrbit>())
            {
                MainCamera.GetComponent<CameraOrbit>().SelfRotaTime = 0;
            }
        }


    }
}
