using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace DrawHome
{
    public class MagnifyingGlass : MonoBehaviour
    {
        public RenderTexture rt;

        int CutWidth = 120;
        int CutHeight = 120;
        IEnumerator Cut()
        {
            int i = 0;
            Texture2D Tex = null;
            while (gameObject.activeSelf)
            {
                i++;
                yield return new WaitForEndOfFrame();
                rt = CameraRenderTexture.Init.rt;
                //获取鼠标位置
                Vector2 position = Clamp(Input.mousePosition);

                //截取对应rt
                Tex = GetRTPixels(CameraRenderTexture.Init.rt, position);
                //将截取的RT画到RawImage上
                GetComponent<RawImage>().texture = Tex;


                //每30帧清除一次
                if (i > 30)
                {
                    i = 0;
                    Resources.UnloadUnusedAssets();
                }
            }
        }

        //主要方法，根据参数截取像素生成Texture2D
        Texture2D GetRTPixels(RenderTexture rt, Vector2 position)
        {
            //激活渲染贴图
            RenderTexture.active = rt;
            //一般rt的width和height是相同的，新建一个Texture2D,CutWidth和CutHeight为要截取的像素区域，必须是整数   
            Texture2D tex = new Texture2D(CutWidth, CutWidth, TextureFormat.RGB24, true);

            int xret = 0, yret = 0;
            float x = position.x - CutWidth / 2.0f, y = position.y - CutHeight / 2.0f;

            if (position.x < CutWidth / 2.0f)
            {
                xret = Mathf.FloorToInt(CutWidth / 2.0f - position.x);
            }

            if (position.y < CutHeight / 2.0f)
            {
                yret = Mathf.FloorToInt(CutHeight / 2.0f - position.y);
            }
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            int CW = CutWidth - xret, CH = CutHeight - yret;
            if (rt.width - x < CutWidth)
            {
                CW = Mathf.FloorToInt(rt.width - x);
            }
            if (rt.height - y < CutHeight)
            {
                CH = Mathf.FloorToInt(rt.height - y);
            }
            tex.ReadPixels(new Rect(x, y, CW, CH), xret, yret);

            //释放渲染贴图
            RenderTexture.active = null;
            //设置Texture2D各属性
            tex.anisoLevel = 16;
            tex.mipMapBias = -1.5f;
            tex.filterMode = FilterMode.Bilinear;
            tex.Apply();
            return tex;
        }
        private void OnEnable()
        {
            StartCoroutine(Cut());
        }
        private void OnDisable()
        {
            Resources.UnloadUnusedAssets();
        }

        private void AjustRectPosition(Vector2 v)
        {
            RectTransform parent = transform.parent.GetComponent<RectTransform>();//获取父节点的rect transform
            RectTransform self = this.GetComponent<RectTransform>();//获取本节点的rect transform
            Vector2 ap = self.anchoredPosition;

            if (v.y < (Screen.height * 0.3f))
            {
                if (v.x > (Screen.width * 0.5f))
                {
                    ap = new Vector2(parent.rect.min.x - self.rect.min.x, parent.rect.min.y - self.rect.min.y);
                }
                else
                {
                    ap = new Vector2(parent.rect.max.x - self.rect.max.x, parent.rect.min.y - self.rect.min.y);
                }
            }

            this.GetComponent<RectTransform>().anchoredPosition = ap;
        }

        //在Texture2D上截取对应像素防止越界
        Vector2 Clamp(Vector2 v)
        {
            float x = v.x, y = v.y;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > rt.width)
            {
                x = rt.width;
            }
            if (y < 0)
            {
                y = 0;
            }
            else if (y > rt.height)
            {
                y = rt.height;
            }
            return new Vector2(x, y);
        }
    }

}
