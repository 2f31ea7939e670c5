/*
 * Sets this RectTransform's width to the summed widths of chosen children plus Padding, every
 * frame and also in the editor. With a LayoutElement present, the total goes to preferredWidth for
 * a parent layout group to apply. Otherwise sizeDelta.x is written directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UGUI;

namespace WELLELOR
{
    /// <summary>
    /// 动态调整宽度
    /// </summary>
    [ExecuteInEditMode]
    public class DynamicWidth : MonoBehaviour
    {
        /// <summary>
        /// Children whose widths are summed; an inactive child, judged by activeSelf, adds nothing.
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
        float PWidth;
        void Start()
        {
            // Repeats Update's work, so the width is correct before the first frame draws.
            if (Childers != null)
            {
                PWidth = GetWidth();
                if (layoutElement != null)
                {
                    if (layoutElement.preferredWidth != PWidth)
                    {
                        layoutElement.preferredWidth = PWidth;
                    }
                }
                else
                {
                    if (RT.sizeDelta.x != PWidth)
                    {
                        RT.sizeDelta = new Vector2(PWidth, RT.sizeDelta.y);
                    }
                }
            }
        }

        float GetWidth()
        {
            // Example: Padding 10 with children 80 and 40 wide, both active, gives 130.
            float Width = Padding;
            foreach (var item in Childers)
            {
                Width += item.gameObject.activeSelf ? item.sizeDelta.x : 0;
            }
            return Width;
        }

        void Update()
        {
            if (Childers != null)
            {
                PWidth = GetWidth();
                if (layoutElement != null)
                {
                    // Writing only on change keeps the layout from being rebuilt every frame.
                    if (layoutElement.preferredWidth != PWidth)
                    {
                        layoutElement.preferredWidth = PWidth;
                    }
                }
                else
                {
                    if (RT.sizeDelta.x != PWidth)
                    {
                        RT.sizeDelta = new Vector2(PWidth, RT.sizeDelta.y);
                    }
                }
            }
        }
    }

}
