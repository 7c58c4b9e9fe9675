// Stand-in for the DOTween shortcut extensions (DG.Tweening) on engine objects: DOScale, DOScaleX,
// DOPath (Transform), DOAnchorPosY (RectTransform), DOFade and DOColor (UI graphics, which TMPro
// texts are too), DOFade (CanvasGroup), and DOKill / DOComplete for the tweens of one exact target.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum PathType { Linear }
    public enum PathMode { Full3D }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                var from = target.localScale;
                return f => target.localScale = Vector3.LerpUnclamped(from, endValue, f);
            });

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                float from = target.localScale.x;
                return f => { var s = target.localScale; s.x = Mathf.LerpUnclamped(from, endValue, f); target.localScale = s; };
            });

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return f => { var p = target.anchoredPosition; p.y = Mathf.LerpUnclamped(from, endValue, f); target.anchoredPosition = p; };
            });

        /// Moves the position from where it is at the start through every waypoint at an even
        /// speed (straight lines between points), ending on the last one.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10) =>
            DOTween.To(target, duration, () =>
            {
                var pts = new List<Vector3> { target.position };
                pts.AddRange(path);
                if (pts.Count < 2) return f => { };
                var lengths = new float[pts.Count];
                for (int i = 1; i < pts.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
                float total = lengths[pts.Count - 1];
                return f =>
                {
                    float d = Mathf.Clamp01(f) * total;
                    int i = 1;
                    while (i < pts.Count - 1 && lengths[i] < d) i++;
                    float seg = lengths[i] - lengths[i - 1];
                    target.position = seg > 0f ? Vector3.LerpUnclamped(pts[i - 1], pts[i], (d - lengths[i - 1]) / seg) : pts[i];
                };
            });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                float from = target.color.a;
                return f => { var c = target.color; c.a = Mathf.LerpUnclamped(from, endValue, f); target.color = c; };
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                var from = target.color;
                return f => target.color = Color.LerpUnclamped(from, endValue, f);
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, duration, () =>
            {
                float from = target.alpha;
                return f => target.alpha = Mathf.LerpUnclamped(from, endValue, f);
            });

        /// Kills the tweens of this exact target; with complete, each first gets its end value and
        /// fires OnComplete. Returns how many.
        public static int DOKill(this Component target, bool complete = false) =>
            DOTween.ForTarget(target, t => t.Kill(complete));

        /// Completes the running tweens of this exact target. Returns how many.
        public static int DOComplete(this Component target) =>
            DOTween.ForTarget(target, t => t.Complete());
    }
}
