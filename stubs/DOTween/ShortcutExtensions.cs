// Stand-in for DOTween's shortcut extensions (DOTween is not on this machine): DO* tweens on the Unity
// objects the game animates (Transform, RectTransform, Graphic, CanvasGroup, AudioSource).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // --- Transform ---

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, Lerps.Float, Lerps.AddFloat);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        // Turns the shortest way to the given euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Quaternion>(target, () => target.rotation, q => target.rotation = q,
                Quaternion.Euler(endValue), duration, Lerps.Rot, Lerps.AddRot);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Quaternion>(target, () => target.localRotation, q => target.localRotation = q,
                Quaternion.Euler(endValue), duration, Lerps.Rot, Lerps.AddRot);
        }

        // The path starts where the transform is when the tween starts and goes through each point.
        // Always a Catmull-Rom curve, the one path type there is.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            return new PathTweener(target, path, duration);
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return new BlendTweener(target, byValue, duration, d => target.position += d);
        }

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            return new BlendTweener(target, byValue, duration, d => target.localScale += d);
        }

        // Spins by the euler angles (a full 360 is a full turn) about the local axes.
        // Always LocalAxisAdd, the one rotate mode there is.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration,
            RotateMode mode)
        {
            return new BlendTweener(target, byValue, duration, d => target.localRotation = target.localRotation * Quaternion.Euler(d));
        }

        // --- RectTransform ---

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, Lerps.Vec2, Lerps.AddVec2);
        }

        // Shakes the anchored position by 'punch' and back to where it started.
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10)
        {
            return new PunchTweener(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                punch, duration, vibrato);
        }

        // --- UI ---

        // Fades only the alpha; the colour's rgb is read fresh each frame.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Lerps.Float, Lerps.AddFloat);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c,
                endValue, duration, Lerps.Col, Lerps.AddCol);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.alpha, a => target.alpha = a,
                endValue, duration, Lerps.Float, Lerps.AddFloat);
        }

        // --- Audio ---

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.volume, v => target.volume = v,
                endValue, duration, Lerps.Float, Lerps.AddFloat);
        }

        static Tweener V3(Transform target, System.Func<Vector3> getter, System.Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, getter, setter, endValue, duration, Lerps.Vec3, Lerps.AddVec3);
        }
    }
}
