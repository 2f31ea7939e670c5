using UnityEngine;

namespace DrawHome
{
    /// <summary>
    /// 户型绘制的相机
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public static CameraController Init;

        public Camera _MainCamera;

        private void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
            if (_MainCamera == null)
            {
                _MainCamera = GetComponent<Camera>();
            }
        }
    }
}
