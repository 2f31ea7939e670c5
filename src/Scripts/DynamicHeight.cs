/*
 * Sets this RectTransform's height to the summed heights of chosen children plus Padding, every
 * frame and also in the editor. When a LayoutElement is present, the total goes to its
 * preferredHeight so a parent layout group applies it. Otherwise sizeDelta.y is set directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UGUI;

namespace WELLELOR
{
    /// <summary>
    /// 动态调整长度
    /// </summary>
    [ExecuteInEditMode]
    public class DynamicHeight : MonoBehaviour
    {
        /// <summary>
        /// Children whose heights are summed; an inactive child, judged by activeSelf, counts as
        /// zero.
        /// </summary>
        public RectTransform[] Childers;
        public float Padding;
        private RectTransform _rt;
        public RectTransform RT
        {
            get
            {
                // Looked up once and cached, because Update reads it every frame.
                if (_rt == null)
                {
                    _rt = GetComponent<RectTransform>();
                }
                return _rt;
            }
        }
        private LayoutElement _layoutElement;
        public LayoutElement layoutElement
        {
            get
            {
                if (_layoutElement == null)
                {
                    _layoutElement = GetComponent<LayoutElement>();
                }
                return _layoutElement;
            }
        }
        float PHeight;
        void Start()
        {
            // Repeats Update's work, so the size is already correct before the first frame draws.
            if (Childers != null)
            {
                PHeight = GetHeight();
                if (layoutElement != null)
                {
                    if (layoutElement.preferredHeight != PHeight)
                    {
                        layoutElement.preferredHeight = PHeight;
                    }
                }
                else
                {
                    if (RT.sizeDelta.y != PHeight)
                    {
                        RT.sizeDelta = new Vector2(RT.sizeDelta.x, PHeight);
                    }
                }
            }
        }

        float GetHeight()
        {
            // Example: Padding 20 with children 100 and 50 tall, the second inactive, gives 120.
            float Height = Padding;
            foreach (var item in Childers)
            {
                Height += item.gameObject.activeSelf ? item.sizeDelta.y : 0;
            }
            return Height;
        }

        void Update()
        {
            if (Childers != null)
            {
                PHeight = GetHeight();
                if (layoutElement != null)
                {
                    // Assigning only on change keeps the layout from being marked dirty every
                    // frame.
                    if (layoutElement.preferredHeight != PHeight)
                    {
                        layoutElement.preferredHeight = PHeight;
                    }
                }
                else
                {
                    if (RT.sizeDelta.y != PHeight)
                    {
                        RT.sizeDelta = new Vector2(RT.sizeDelta.x, PHeight);
                    }
                }
            }
        }
    }

}
