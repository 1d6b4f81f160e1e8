// Stand-in for UnityEngine's coroutine types (Unity is not on this machine): Coroutine, YieldInstruction,
// WaitForSeconds, CustomYieldInstruction. The PlayerLoop resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    // Waits while keepWaiting is true (checked once per frame after Update).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _done;
        object _waitFor;
        float _resumeAt;
        int _stepFrame = -1;
        readonly List<Coroutine> _waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, bool done)
        {
            _owner = owner;
            _routine = routine;
            _done = done;
        }

        // Runs the routine up to its next yield and records what it waits for.
        internal void Step()
        {
            if (_done)
                return;
            _stepFrame = Time.frameCount;
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Finish();
                PlayerLoop.Report(e);
                return;
            }
            if (!more)
            {
                Finish();
                return;
            }
            object y = _routine.Current;
            _waitFor = y;
            var seconds = y as WaitForSeconds;
            if (seconds != null)
                _resumeAt = Time.time + seconds._seconds;
            else if (y is IEnumerator && !(y is CustomYieldInstruction))
                _waitFor = _owner.StartCoroutine((IEnumerator)y);
            var child = _waitFor as Coroutine;
            if (child != null && !child._done)
                child._waiters.Add(this);
        }

        // Called by the loop once per frame after Update; resumes if what it waits for is over.
        internal void TryResume()
        {
            if (_done || _stepFrame >= Time.frameCount)
                return;
            var child = _waitFor as Coroutine;
            if (child != null && !child._done)
                return;
            // The small margin keeps float sums from costing an extra frame (1 s at 60 fps is 60 frames).
            if (_waitFor is WaitForSeconds && Time.time + 1e-4f < _resumeAt)
                return;
            var custom = _waitFor as CustomYieldInstruction;
            if (custom != null && custom.keepWaiting)
                return;
            Step();
        }

        internal void Stop()
        {
            if (_done)
                return;
            _done = true;
            _owner._coroutines.Remove(this);
        }

        void Finish()
        {
            Stop();
            // A parent waiting on this routine carries on right away, as in Unity.
            foreach (Coroutine parent in _waiters.ToArray())
            {
                if (parent._waitFor == this && !parent._done)
                    parent.Step();
            }
            _waiters.Clear();
        }
    }
}
