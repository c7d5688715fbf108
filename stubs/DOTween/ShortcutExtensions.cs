// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO… tweens of Transforms, RectTransforms, UI Graphics and Materials.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // Each tween reads its start value when it starts playing (after its delay) and moves to the end value.
    // snapping: the values are rounded to whole numbers.
    public static class ShortcutExtensions
    {
        #region Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () => target.position, v => target.position = v, (s, e) => Snap(Vector3.LerpUnclamped(s, endValue, e), snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, (s, e) => Snap(Vector3.LerpUnclamped(s, endValue, e), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, (s, e) => Mathf.LerpUnclamped(s, endValue, e));
        }

        // Fast: to the rotation endValue (euler angles) the short way round; LocalAxisAdd: turns by endValue around the local axes.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return To(target, duration, () => target.rotation, q => target.rotation = q, (s, e) => s * Quaternion.Euler(endValue * e));
            }
            return To(target, duration, () => target.rotation.eulerAngles, a => target.rotation = Quaternion.Euler(a), (s, e) => s + ShortestTurn(s, endValue) * e);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, v => target.localScale = v, (s, e) => Vector3.LerpUnclamped(s, endValue, e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localScale.x, x =>
            {
                Vector3 scale = target.localScale;
                scale.x = x;
                target.localScale = scale;
            }, (s, e) => Mathf.LerpUnclamped(s, endValue, e));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localScale.y, y =>
            {
                Vector3 scale = target.localScale;
                scale.y = y;
                target.localScale = scale;
            }, (s, e) => Mathf.LerpUnclamped(s, endValue, e));
        }

        // The scale swings by up to punch around its start, vibrato times, and settles back at the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            PunchOptions options = new PunchOptions { punch = punch, vibrato = vibrato, elasticity = elasticity };
            return To(target, duration, () => target.localScale, v => target.localScale = v, (s, e) => s + options.Offset(e)).SetEase(Ease.Linear);
        }

        // Shakes the local position by up to strength on x and y.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        // Shakes the local position by up to strength per axis, vibrato swings a second; back at the start at the end.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            ShakeOptions options = new ShakeOptions(strength, duration, vibrato, randomness, fadeOut);
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, (s, e) => Snap(s + options.Offset(e), snapping)).SetEase(Ease.Linear);
        }

        #endregion

        #region RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, (s, e) => Snap(Vector2.LerpUnclamped(s, endValue, e), snapping));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return To(target, duration, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            }, (s, e) => Mathf.LerpUnclamped(s, endValue, e));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, (s, e) => Snap(Mathf.LerpUnclamped(s, endValue, e), snapping));
        }

        #endregion

        #region Graphic and Material

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, duration, () => target.color, c => target.color = c, (s, e) => s + (endValue - s) * e);
        }

        // Tweens the alpha only.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, (s, e) => Mathf.LerpUnclamped(s, endValue, e));
        }

        // Tweens the material's colour property of that name.
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return To(target, duration, () => target.GetColor(property), c => target.SetColor(property, c), (s, e) => s + (endValue - s) * e);
        }

        #endregion

        #region Control by target

        // Jumps the target's playing tweens to their end (running their OnComplete).
        // withCallbacks concerns a sequence's parts, and sequences have no target here.
        public static void DOComplete(this Component target, bool withCallbacks = false)
        {
            DOTween.TweensOf(target).ForEach(tween => tween.Complete());
        }

        // Stops the target's playing tweens where they are.
        public static void DOKill(this Component target)
        {
            DOTween.TweensOf(target).ForEach(tween => tween.Kill());
        }

        public static void DOKill(this Material target)
        {
            DOTween.TweensOf(target).ForEach(tween => tween.Kill());
        }

        #endregion

        #region Helpers

        private static Tweener To<T>(object target, float duration, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> value)
        {
            return DOTween.Play(new TweenerCore<T>(target, duration, getter, setter, value));
        }

        // Per axis, the turn from euler angles a to b in (-180, 180].
        private static Vector3 ShortestTurn(Vector3 a, Vector3 b)
        {
            return new Vector3(Turn(a.x, b.x), Turn(a.y, b.y), Turn(a.z, b.z));
        }

        private static float Turn(float from, float to)
        {
            float d = Mathf.Repeat(to - from, 360f);
            return d > 180f ? d - 360f : d;
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        private static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        #endregion
    }
}
