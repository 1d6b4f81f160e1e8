// Stand-in for DOTween's static DOTween class and its update loop (DOTween is not on this machine):
// creates generic tweens and sequences; every top-level tween advances once a frame from the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Read by each tween when it is created.
        public static Ease defaultEaseType = Ease.OutQuad;

        public static void Init(bool recycleAllByDefault = false)
        {
            TweenManager.Hook();
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillAll(complete);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, getter, setter, endValue, duration, Lerps.Float, Lerps.AddFloat);
        }

        // Tweens only the alpha of a colour; the setter gets the current colour with the new alpha.
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, Lerps.Float, Lerps.AddFloat);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static bool _hooked;

        internal static void Hook()
        {
            if (_hooked)
                return;
            _hooked = true;
            PlayerLoop.UpdateHooks += Update;
        }

        internal static void Add(Tween t)
        {
            Hook();
            _tweens.Add(t);
        }

        internal static int KillAll(bool complete)
        {
            int n = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (t._active && t._owner == null)
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            _tweens.RemoveAll(t => !t._active);
            return n;
        }

        // One frame: tweens created during it (e.g. in a callback) first move next frame.
        static void Update()
        {
            float dt = Time.deltaTime;
            float unscaledDt = Time.unscaledDeltaTime;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t._active || t._owner != null)
                    continue;
                if (t.TargetDestroyed)
                {
                    t.DoKill();
                    continue;
                }
                try
                {
                    t.Tick(t._unscaled ? unscaledDt : dt);
                }
                catch (Exception e)
                {
                    PlayerLoop.Report(e);
                }
            }
            _tweens.RemoveAll(t => !t._active || t._owner != null);
        }
    }

    // Interpolation and addition for the value types the shortcuts tween (unclamped, for overshooting eases).
    internal static class Lerps
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static float AddFloat(float a, float b)
        {
            return a + b;
        }

        internal static Vector2 Vec2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Vector2 AddVec2(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Vector3 AddVec3(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Color Col(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Color AddCol(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }

        // Shortest way round, as a rotation tween without a rotate mode goes.
        internal static Quaternion Rot(Quaternion a, Quaternion b, float t)
        {
            return Quaternion.SlerpUnclamped(a, b, t);
        }

        internal static Quaternion AddRot(Quaternion a, Quaternion b)
        {
            return a * b;
        }
    }
}
