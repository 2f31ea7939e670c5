using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WELLELOR
{
    public class NetImage : MonoBehaviour
    {
        public Image Image;
        public bool Aspect;//size同比
        public Texture2D Texture;
        private bool _isLoadImage = false;//io判断图片是否加载
        /// <summary>
        /// Vector2.zero turns scaling off; any other value is floored to a pixel size for
        /// ImageTool.
        /// </summary>
        public Vector2 ScaleSize = Vector2.zero; //小于0不生效. 生效的时候最好，宽高比为1:1
        private string _url;
        public event UnityAction OnLoadComplete;

        public bool IsLoadImage
        {
            get { return _isLoadImage; }
            // Setting true starts a load only on a change from false; setting false clears the
            // sprite and hides the image without stopping a running load.
            set
            {
                if (value)
                {
                    if (!_isLoadImage)
                    {
                        Image.gameObject.SetActive(true);
                        StartCoroutine(LoadImage(_url));
                    }
                }
                else
                {
                    Image.GetComponent<Image>().sprite = null;
                    Image.gameObject.SetActive(false);
                }
                _isLoadImage = value;
            }
        }

        public string URL
        {
            set
            {
                StopAllCoroutines();
                _url = value;
                StartCoroutine(LoadImage(_url));
            }
        }

        private IEnumerator LoadImage(string path)
        {
            string[] urls = path.Split('/');
            string FileName = urls[urls.Length - 1];
            string TempFilePath = GlobalClass.GetApp_TempPath() + "/" + FileName;
            WWW NetWorkObject = null;
            // URLs with the same last segment share one cache file, even from different hosts or
            // folders.
            if (!File.Exists(TempFilePath))
            {
                NetWorkObject = new WWW(path);
                yield return NetWorkObject;
                if (string.IsNullOrEmpty(NetWorkObject.error))
                {
                    File.WriteAllBytes(TempFilePath, NetWorkObject.bytes);
                }
            }
            else
            {
                NetWorkObject = new WWW("file://" + TempFilePath);
                yield return NetWorkObject;
            }
            if (string.IsNullOrEmpty(NetWorkObject.error))
            {
                // The scaled path stores the original texture in Texture; the unscaled path uses
                // the non-readable texture and leaves Texture unchanged.
                if (ScaleSize != Vector2.zero)
                {
                    Image.sprite = ImageTool.CreatSprite(ImageTool.ZoomTextureByTexture(NetWorkObject.texture, Mathf.FloorToInt(ScaleSize.x), Mathf.FloorToInt(ScaleSize.y), false, true));
                    Texture = NetWorkObject.texture;
                    Debug.Log("setTexture");
                }
                else
                {
                    Image.sprite = ImageTool.CreatSprite(NetWorkObject.textureNonReadable);
                }

                //验证图片的比例
                if (Aspect)
                {
                    float width = Image.GetComponent<RectTransform>().sizeDelta.x;
                    // Keeps the width and derives the height from the texture ratio: width 200
                    // with a 400x300 texture gives height 150.
                    float height = (width * NetWorkObject.texture.height) / NetWorkObject.texture.width;
                    Image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                }
                if (OnLoadComplete != null)
                {
                    OnLoadComplete();
                }
            }
            else
            {
                Debug.Log(path);
                Debug.Log(NetWorkObject.error);
            }
            NetWorkObject = null;
            // Releases assets that are no longer referenced once the load has finished.
            Resources.UnloadUnusedAssets();
        }
    }
}
