// Stand-in for Spine's AnimationState (Spine is not on this machine): tracks of queued entries that play for their
// animation's stand-in length, firing Start, Complete and End as Spine's runtime does; no bones are posed.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Unlike Spine's AnimationStateData, it holds no mix durations, so a track switches entries at
    /// once with no crossfade.
    /// </summary>
    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
    }

    public class TrackEntry
    {
        public Animation animation;
        internal bool loop;
        internal float time;
        internal float delay;
        internal TrackEntry next;
        internal bool ended;

        /// <summary>
        /// This is the only event here, whereas Spine's TrackEntry also raises Start and Complete.
        /// </summary>
        public event AnimationState.StartEndDelegate End;

        internal void OnEnd(AnimationState state, int trackIndex)
        {
            if (End != null)
                End(state, trackIndex);
        }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public event StartEndDelegate Start;
        public event CompleteDelegate Complete;

        public AnimationState(AnimationStateData data)
        {
            Data = data;
            TimeScale = 1f;
        }

        public AnimationStateData Data { get; private set; }
        public float TimeScale { get; set; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        // Replaces the track's entry and drops whatever was queued after it.
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = NewEntry(animation, loop);
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null)
                current.next = null;
            SetCurrent(trackIndex, entry, false);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        // Queues after the last entry; a delay <= 0 means "when the previous one reaches its end" (plus the delay).
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry, false);
                return entry;
            }
            while (last.next != null)
                last = last.next;
            last.next = entry;
            // For a delay <= 0, Spine also subtracts the mix duration; with no mixes in this stub,
            // nothing is subtracted.
            entry.delay = delay <= 0f ? delay + last.animation.Duration : delay;
            return entry;
        }

        /// <summary>
        /// This is private here, whereas Spine's ClearTrack is public.
        /// </summary>
        void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
                return;
            current.next = null;
            _tracks[trackIndex] = null;
            FireEnd(current, trackIndex);
        }

        // Advances every track by delta seconds (scaled by TimeScale).
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry entry = _tracks[i];
                if (entry == null)
                    continue;
                float last = entry.time;
                entry.time += delta;
                float duration = Math.Max(entry.animation.Duration, 0.0001f);

                bool completed = entry.loop
                    ? (int)(entry.time / duration) > (int)(last / duration)
                    : last < duration && entry.time >= duration;
                if (completed && Complete != null)
                    Complete(this, i, (int)(entry.time / duration));
                if (_tracks[i] != entry)
                    continue;   // a handler replaced or cleared it

                TrackEntry next = entry.next;
                if (next != null)
                {
                    if (entry.time >= next.delay)
                    {
                        float overflow = entry.time - next.delay;
                        if (SetCurrent(i, next, true))
                            next.time = overflow;
                    }
                }
                else if (!entry.loop && entry.time >= duration)
                {
                    ClearTrack(i);
                }
            }
        }

        Animation Find(string animationName)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName);
            return animation;
        }

        static TrackEntry NewEntry(Animation animation, bool loop)
        {
            if (animation == null)
                throw new ArgumentNullException("animation");
            return new TrackEntry { animation = animation, loop = loop };
        }

        // End for the outgoing entry, then Start for the new one. If an End handler puts another entry on the track,
        // a queued entry gives way to it; an explicitly set one replaces it (ending it).
        bool SetCurrent(int index, TrackEntry entry, bool fromQueue)
        {
            while (_tracks.Count <= index)
                _tracks.Add(null);
            TrackEntry old = _tracks[index];
            if (old != null)
                FireEnd(old, index);
            TrackEntry now = _tracks[index];
            if (now != old && now != null)
            {
                if (fromQueue)
                    return false;
                FireEnd(now, index);
            }
            if (old != null)
                old.next = null;
            _tracks[index] = entry;
            if (Start != null)
                Start(this, index);
            return true;
        }

        void FireEnd(TrackEntry entry, int index)
        {
            if (entry.ended)
                return;
            entry.ended = true;
            entry.OnEnd(this, index);
        }
    }
}
