// Stand-in for DOTween's Tweener (DOTween is not on this machine): a tween of one value from the value it
// finds when it starts to an end value, plus the additive (blendable), path and punch kinds.
using System;
using UnityEngine;
using DG.Tweening.Plugins.Core.PathCore;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration)
        {
            _target = target;
            _duration = Math.Max(0f, duration);
        }

        // Sets the value the tween starts from (instead of the one captured when it starts) and puts it
        // at its start, keeping its play state.
        public virtual Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            throw new NotSupportedException("ChangeStartValue is not supported on this kind of tween");
        }

        // Linear progress of a tweener at local time 'to' (a zero-length one is at 0 or 1 by side).
        internal float Progress(float to, bool forward)
        {
            float t = _duration > 0f ? to / _duration : (forward ? 1f : 0f);
            return Math.Max(0f, Math.Min(1f, t));
        }
    }

    // Tweens a value read by a getter and written by a setter; lerp must extrapolate for eases past 1.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly T _endValue;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        T _start;
        T _end;

        internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add) : base(target, duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            _add = add;
        }

        internal override void Startup()
        {
            _start = _getter();
            ComputeEnd();
        }

        void ComputeEnd()
        {
            _end = _relative ? _add(_start, _endValue) : _endValue;
        }

        internal override void Advance(float to, bool forward, bool update)
        {
            float e = Easing.Evaluate(_ease, Progress(to, forward));
            _setter(_lerp(_start, _end, e));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            if (!_active)
                return this;
            _start = (T)newStartValue;
            _started = true;
            ComputeEnd();
            if (newDuration > 0f)
                _duration = newDuration;
            MoveTo(0f, false, false, false);
            return this;
        }
    }

    // Adds its change to the target a frame's difference at a time, so several blendable tweens on one
    // target add up.
    internal sealed class BlendTweener : Tweener
    {
        readonly Vector3 _by;
        readonly Action<Vector3> _addDelta;
        Vector3 _applied;

        internal BlendTweener(UnityEngine.Object target, Vector3 by, float duration, Action<Vector3> addDelta)
            : base(target, duration)
        {
            _by = by;
            _addDelta = addDelta;
        }

        internal override void Startup()
        {
            _applied = Vector3.zero;
        }

        internal override void Advance(float to, bool forward, bool update)
        {
            float e = Easing.Evaluate(_ease, Progress(to, forward));
            Vector3 now = _by * e;
            Vector3 delta = now - _applied;
            _applied = now;
            if (delta.x != 0f || delta.y != 0f || delta.z != 0f)
                _addDelta(delta);
        }
    }

    // Moves a transform along a path that begins where the transform is when the tween starts.
    internal sealed class PathTweener : Tweener
    {
        readonly Transform _transform;
        readonly Vector3[] _waypoints;
        Path _path;

        internal PathTweener(Transform transform, Vector3[] waypoints, float duration)
            : base(transform, duration)
        {
            _transform = transform;
            _waypoints = (Vector3[])waypoints.Clone();
        }

        internal override void Startup()
        {
            var points = new Vector3[_waypoints.Length + 1];
            points[0] = _transform.position;
            Array.Copy(_waypoints, 0, points, 1, _waypoints.Length);
            _path = new Path(points);
        }

        internal override void Advance(float to, bool forward, bool update)
        {
            _transform.position = _path.GetPoint(Easing.Evaluate(_ease, Progress(to, forward)));
        }
    }

    // Shakes a 2D value away from its start and back: a sine of 'vibrato' half-swings fading out linearly,
    // ending exactly on the start value.
    internal sealed class PunchTweener : Tweener
    {
        readonly Func<Vector2> _getter;
        readonly Action<Vector2> _setter;
        readonly Vector2 _punch;
        readonly int _vibrato;
        Vector2 _start;

        internal PunchTweener(UnityEngine.Object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 punch,
            float duration, int vibrato) : base(target, duration)
        {
            _getter = getter;
            _setter = setter;
            _punch = punch;
            _vibrato = Math.Max(1, vibrato);
        }

        internal override void Startup()
        {
            _start = _getter();
        }

        internal override void Advance(float to, bool forward, bool update)
        {
            float t = Progress(to, forward);
            float swing = (float)Math.Sin(t * _vibrato * Math.PI) * (1f - t);
            _setter(_start + _punch * swing);
        }
    }
}
