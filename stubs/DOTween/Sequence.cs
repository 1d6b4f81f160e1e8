// Stand-in for DOTween's Sequence (DOTween is not on this machine): a timeline of nested tweens and
// callbacks that it owns and runs (they no longer run on their own).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Passed;     // a callback the playhead has gone past
        }

        readonly List<Item> _items = new List<Item>();
        float _lastStart;           // where Join puts the next tween

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            return Insert(_duration, t);
        }

        // Starts with the tween, interval or callback added last.
        public Sequence Join(Tween t)
        {
            return Insert(_lastStart, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t._active || t._owner != null)
                return this;
            t._owner = this;
            t._playing = false;
            float start = atPosition + t._delay;
            Add(new Item { Start = start, Tween = t });
            _lastStart = atPosition;
            if (start + t.SeqLength > _duration)
                _duration = start + t.SeqLength;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = _duration;
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _lastStart = _duration;
            Add(new Item { Start = _duration, Callback = callback });
            return this;
        }

        // Keeps items ordered by start time, in insertion order among equals.
        void Add(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].Start > item.Start)
                i--;
            _items.Insert(i, item);
        }

        internal override void Startup()
        {
        }

        internal override void KillNested()
        {
            foreach (Item item in _items)
            {
                if (item.Tween != null)
                    item.Tween.DoKill();
            }
        }

        // Brings every item in line with local time 'to': forwards in timeline order, backwards in
        // reverse order, so the last one applied is the one the time belongs to. Items not yet reached are
        // left alone (their start values are captured when the playhead first gets to them).
        internal override void Advance(float to, bool forward, bool update)
        {
            if (forward)
            {
                for (int i = 0; i < _items.Count; i++)
                    Visit(_items[i], to, true, update);
            }
            else
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                    Visit(_items[i], to, false, update);
            }
        }

        void Visit(Item item, float time, bool forward, bool update)
        {
            if (item.Callback != null)
            {
                bool passed = forward ? time >= item.Start : time > item.Start;
                if (passed && !item.Passed)
                {
                    item.Passed = true;
                    if (update && forward)
                        Fire(item.Callback);
                }
                else if (!passed && item.Passed)
                {
                    item.Passed = false;
                }
                return;
            }

            Tween t = item.Tween;
            if (!t._active)
                return;
            if (t.TargetDestroyed)
            {
                t.DoKill();
                return;
            }
            float len = t.SeqLength;
            float local = time - item.Start;
            if (forward && time >= _duration)
                local = Math.Max(local, len);   // the sequence's end is every tween's end, whatever the float sums say
            if (!t._started && (local < 0f || (local == 0f && !forward)))
                return;
            bool atEnd = len > 0f ? local >= len : (forward ? local >= 0f : local > 0f);
            float target = local < 0f ? 0f : (local > len ? len : local);
            if (t._started && t._fullPos == target && t._complete == atEnd)
                return;
            bool wasComplete = t._complete;
            t.MoveTo(target, forward, atEnd, update);
            if (update && forward && t._complete && !wasComplete)
                Fire(t._onComplete);
        }
    }
}
