// Stand-in for DOTween (DG.Tweening): the shortcut extensions src calls on its components (Transform, RectTransform,
// CanvasGroup, Image, Text, TMP_Text, SpriteRenderer, Material, Light); each tween's target is the component itself.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.intensity, v => target.intensity = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.localPosition, v => target.localPosition = DOTween.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = DOTween.Snap(new Vector3(p.x, y, p.z), snapping);
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.position, v => target.position = DOTween.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return DOTween.Punch(target, punch, duration, vibrato, elasticity, snapping);
        }

        /// <summary>
        /// The randomness argument is ignored: every direction is drawn uniformly around the circle
        /// in the x-y plane, whereas DOTween uses it to limit how far each direction turns from the
        /// last.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOTween.Shake(target, duration, strength, vibrato, snapping, fadeOut);
        }

        // Jumps every tween on the target to its end and fires its OnComplete; returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Kill(target, true); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = DOTween.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.sizeDelta, v => target.sizeDelta = DOTween.Snap(v, snapping), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp);
        }

        // Scales the text's transform; the tween's target stays the text.
        public static Tweener DOScale(this TMP_Text target, float endValue, float duration)
        {
            Transform t = target.transform;
            return DOTween.Make(target, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration, DOTween.Lerp);
        }
    }
}
