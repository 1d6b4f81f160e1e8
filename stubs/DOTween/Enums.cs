// Stand-in for DOTween's enums (DOTween is not on this machine): the eases, rotate modes and path types the
// game names, with the easing maths.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutQuad,
        InCubic,
        OutCubic,
        OutQuart,
        InExpo,
        InBack
    }

    public enum RotateMode
    {
        LocalAxisAdd
    }

    public enum PathType
    {
        CatmullRom
    }

    internal static class Easing
    {
        const float BackOvershoot = 1.70158f;

        // Maps linear progress t (0..1) to eased progress; every ease gives 0 at 0 and 1 at 1.
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                {
                    float u = t - 1f;
                    return u * u * u + 1f;
                }
                case Ease.OutQuart:
                {
                    float u = 1f - t;
                    return 1f - u * u * u * u;
                }
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.InBack:
                    // Pulls back a little below 0 before heading to 1.
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                default:
                    return t;
            }
        }
    }
}
