// Stand-in for DOTween's shortcut extensions (DO... on Transform, RectTransform, Graphic, CanvasGroup, Material, LayoutElement, ScrollRect).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                float from = t.localPosition.x;
                return k => { var p = t.localPosition; p.x = Tweener.Lerp(from, endValue, k, snapping); t.localPosition = p; };
            });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                float from = t.localPosition.y;
                return k => { var p = t.localPosition; p.y = Tweener.Lerp(from, endValue, k, snapping); t.localPosition = p; };
            });
        }

        // Turns each axis the short way round to endValue (Euler angles).
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            return Tweener.Make(t, duration, () =>
            {
                Vector3 from = t.localEulerAngles;
                Vector3 delta = new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
                return k => t.localEulerAngles = k >= 1f ? endValue : from + delta * k;
            });
        }

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return Tweener.Make(t, duration, () =>
            {
                Vector3 from = t.localScale;
                return k => t.localScale = new Vector3(Tweener.Lerp(from.x, endValue, k), Tweener.Lerp(from.y, endValue, k), Tweener.Lerp(from.z, endValue, k));
            });
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Tweener.Make(t, duration, () =>
            {
                float from = t.localScale.y;
                return k => { var s = t.localScale; s.y = Tweener.Lerp(from, endValue, k); t.localScale = s; };
            });
        }

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            return Tweener.Make(m, duration, () =>
            {
                float from = m.color.a;
                return k => { var c = m.color; c.a = Tweener.Lerp(from, endValue, k); m.color = c; };
            });
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                Vector2 from = t.anchoredPosition;
                return k => t.anchoredPosition = new Vector2(Tweener.Lerp(from.x, endValue.x, k, snapping), Tweener.Lerp(from.y, endValue.y, k, snapping));
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                float from = t.anchoredPosition.x;
                return k => { var p = t.anchoredPosition; p.x = Tweener.Lerp(from, endValue, k, snapping); t.anchoredPosition = p; };
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                float from = t.anchoredPosition.y;
                return k => { var p = t.anchoredPosition; p.y = Tweener.Lerp(from, endValue, k, snapping); t.anchoredPosition = p; };
            });
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(t, duration, () =>
            {
                Vector2 from = t.sizeDelta;
                return k => t.sizeDelta = new Vector2(Tweener.Lerp(from.x, endValue.x, k, snapping), Tweener.Lerp(from.y, endValue.y, k, snapping));
            });
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Tweener.Make(g, duration, () =>
            {
                float from = g.color.a;
                return k => { var c = g.color; c.a = Tweener.Lerp(from, endValue, k); g.color = c; };
            });
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return Tweener.Make(g, duration, () =>
            {
                float from = g.alpha;
                return k => g.alpha = Tweener.Lerp(from, endValue, k);
            });
        }

        public static Tweener DOPreferredSize(this LayoutElement e, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(e, duration, () =>
            {
                float w = e.preferredWidth, h = e.preferredHeight;
                return k => { e.preferredWidth = Tweener.Lerp(w, endValue.x, k, snapping); e.preferredHeight = Tweener.Lerp(h, endValue.y, k, snapping); };
            });
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(s, duration, () =>
            {
                float from = s.verticalNormalizedPosition;
                return k => s.verticalNormalizedPosition = Tweener.Lerp(from, endValue, k, snapping);
            });
        }
    }
}
