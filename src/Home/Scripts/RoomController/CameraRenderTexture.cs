using UnityEngine;

namespace DrawHome
{
    public class CameraRenderTexture : MonoBehaviour
    {
        //实例化本类
        public static CameraRenderTexture Init;

        public RenderTexture rt;
        private void Awake()
        {
            if (Init == null)
            {
                Init = this;
            }
        }
        void OnRenderImage(RenderTexture src, RenderTexture des)
        {
            if (rt == null)
            {
                rt = RenderTexture.GetTemporary(src.width, src.height);
            }
            Graphics.Blit(src, rt);//画面渲染到rt中，做想做的处理
            Graphics.Blit(src, des);//画面渲染到des贴图中（null表示渲染到屏幕）
        }
        void OnDestroy()
        {
            if (rt != null)
            {
                RenderTexture.ReleaseTemporary(rt);
            }
        }
    }
}
