// Stand-in for DOTween's DG.Tweening.Core.Easing.EaseManager: the ease curves of the tweens.
using UnityEngine;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        // Eased position (0..1) of a tween at time of duration.
        public static float Evaluate(Ease easeType, float time, float duration)
        {
            float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }
    }
}
