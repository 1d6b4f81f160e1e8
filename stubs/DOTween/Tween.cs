// Stand-in for DOTween's Tween (DOTween is not on this machine): the play state shared by tweeners and
// sequences (direction, pause, loops, delay, auto-kill) and the controls the game calls on them.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float _duration;               // one loop, delay excluded
        internal bool _infinite;                // loops forever; otherwise plays once
        internal Ease _ease = DOTween.defaultEaseType;
        internal float _delay;
        internal float _elapsedDelay;
        internal bool _autoKill = true;
        internal bool _unscaled;
        internal bool _relative;
        internal bool _active = true;           // false once killed
        internal bool _playing = true;          // tweens are created playing
        internal bool _backwards;
        internal bool _started;                 // start values captured
        internal bool _complete;                // at the end of its last loop
        internal float _fullPos;                // time over all loops, delay excluded
        internal Sequence _owner;               // a nested tween is run by its sequence only
        internal UnityEngine.Object _target;
        internal TweenCallback _onComplete;
        internal TweenCallback _onRewind;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        // Captures start values (tweeners) the first time the tween moves.
        internal abstract void Startup();

        // Moves the playhead inside the current loop to local time 'to'.
        // 'update' is true for a normal frame (callbacks fire), false for a jump (Complete, Goto, Rewind...).
        internal abstract void Advance(float to, bool forward, bool update);

        internal virtual void KillNested()
        {
        }

        internal float TotalDuration
        {
            get { return _infinite ? float.PositiveInfinity : _duration; }
        }

        // Length on a parent sequence's timeline: one loop, also for an infinite child.
        internal float SeqLength
        {
            get { return _duration; }
        }

        internal bool TargetDestroyed
        {
            get { return (object)_target != null && _target == null; }
        }

        public float fullPosition
        {
            get { return _fullPos; }
            set { DoGoto(value, _playing); }
        }

        // --- frame update (top-level tweens only) ---

        internal void Tick(float dt)
        {
            if (!_active || !_playing)
                return;
            if (!_backwards && _elapsedDelay < _delay)
            {
                _elapsedDelay += dt;
                if (_elapsedDelay < _delay)
                    return;
                dt = _elapsedDelay - _delay;
                _elapsedDelay = _delay;
            }
            float prev = _fullPos;
            bool wasComplete = _complete;
            float target = _backwards ? _fullPos - dt : _fullPos + dt;
            MoveTo(target, !_backwards, target >= TotalDuration, true);
            if (_complete && !wasComplete)
            {
                _playing = false;
                Fire(_onComplete);
                if (_complete && _autoKill)
                    DoKill();
            }
            else if (!_backwards && _complete)
            {
                _playing = false;
            }
            else if (_backwards && _fullPos <= 0f && !_complete)
            {
                _playing = false;
                if (prev > 0f || wasComplete)
                    Fire(_onRewind);
            }
        }

        // Puts the playhead at 'target' (time over all loops). 'toEnd' means the target is the end of a
        // loop (the end of the tween when it is the last loop), which also decides zero-length tweens.
        internal void MoveTo(float target, bool forward, bool toEnd, bool update)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            float total = TotalDuration;
            if (target < 0f)
                target = 0f;
            if (target >= total)
            {
                target = total;
                if (total > 0f)
                    toEnd = true;   // a zero-length tween is told its side by the caller
            }
            bool wasComplete = _complete;

            if (_duration <= 0f)
            {
                // No length: only the side matters, start or end.
                Advance(0f, toEnd, update);
                _fullPos = 0f;
                _complete = toEnd && !_infinite;
            }
            else
            {
                int la, lb;
                float pa, pb;
                Locate(_fullPos, wasComplete, out la, out pa);
                Locate(target, toEnd, out lb, out pb);
                bool ahead = lb > la || (lb == la && pb >= pa);
                if (lb == la && pb == pa)
                    ahead = forward;
                // Many loops in one step: skip to two loops before the end (same state).
                if (ahead && lb - la > 2)
                    la = lb - 2;
                else if (!ahead && la - lb > 2)
                    la = lb + 2;
                if (ahead)
                {
                    for (int k = la; k <= lb; k++)
                    {
                        if (k > la)
                            Advance(0f, false, false); // restart: jump back to the loop start
                        Advance(k == lb ? pb : _duration, true, update);
                    }
                }
                else
                {
                    for (int k = la; k >= lb; k--)
                    {
                        if (k < la)
                            Advance(_duration, true, false);
                        Advance(k == lb ? pb : 0f, false, update);
                    }
                }
                _fullPos = target;
                _complete = toEnd && target >= total;
            }
        }

        // Loop index and time inside it; at an exact boundary 'atEnd' picks the end of the previous loop.
        void Locate(float f, bool atEnd, out int loop, out float pos)
        {
            loop = (int)Math.Floor(f / _duration);
            if (atEnd && loop > 0 && f - loop * _duration <= 1e-6f)
                loop--;
            if (!_infinite && loop > 0)
                loop = 0;
            if (loop < 0)
                loop = 0;
            pos = Math.Max(0f, Math.Min(_duration, f - loop * _duration));
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                PlayerLoop.Report(e);
            }
        }

        // --- controls (public through TweenExtensions) ---

        internal void DoKill(bool complete = false)
        {
            if (!_active)
                return;
            if (complete)
            {
                DoComplete();
                if (!_active)
                    return;
            }
            _active = false;
            _playing = false;
            KillNested();
        }

        internal void DoComplete()
        {
            if (!_active || _complete)
                return;
            _elapsedDelay = _delay;
            float end = TotalDuration;
            if (_infinite)
                end = (float)(Math.Floor(_fullPos / Math.Max(_duration, 1e-6f)) + 1) * _duration;
            MoveTo(end, true, true, false);
            _complete = true;
            if (_owner == null)
                _playing = false;
            Fire(_onComplete);
            if (_active && _complete && _autoKill && _owner == null)
                DoKill();
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!_active)
                return;
            _elapsedDelay = _delay;
            if (to < 0f)
                to = 0f;
            bool forward = to > _fullPos || (to == _fullPos && to > 0f);
            MoveTo(to, forward, to >= TotalDuration && (to > 0f || _duration > 0f), false);
            _playing = andPlay;
        }

        internal void DoPlayForward()
        {
            if (!_active)
                return;
            _backwards = false;
            _playing = !_complete;
        }

        internal void DoPlayBackwards()
        {
            if (!_active)
                return;
            _backwards = true;
            _playing = _fullPos > 0f || _complete;
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!_active)
                return;
            bool moved = _fullPos > 0f || _complete;
            if (_started)
                MoveTo(0f, false, false, false);
            _playing = false;
            _backwards = false;
            if (includeDelay)
                _elapsedDelay = 0f;
            if (moved)
                Fire(_onRewind);
        }

        internal void DoRestart(bool includeDelay)
        {
            if (!_active)
                return;
            if (_started)
                MoveTo(0f, false, false, false);
            _elapsedDelay = includeDelay ? 0f : _delay;
            _backwards = false;
            _playing = true;
        }

        internal void DoPlay()
        {
            if (!_active)
                return;
            _playing = _backwards ? (_fullPos > 0f || _complete) : !_complete;
        }
    }

    // What WaitForCompletion/WaitForRewind hand to a coroutine: it waits while the condition holds.
    internal sealed class TweenWait : CustomYieldInstruction
    {
        readonly Func<bool> _keepWaiting;

        internal TweenWait(Func<bool> keepWaiting)
        {
            _keepWaiting = keepWaiting;
        }

        public override bool keepWaiting
        {
            get { return _keepWaiting(); }
        }
    }
}
