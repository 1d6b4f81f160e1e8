// Stand-in for DOTween's play controls and queries (DOTween is not on this machine). They are extension
// methods so that a tween field still null (never built) can be killed or asked safely, as callers do.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // Stops the tween for good (after jumping to its end if 'complete'); it is no longer valid.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
                t.DoKill(complete);
        }

        // Jumps to the end (the end of the current loop when loops are infinite) and fires OnComplete.
        public static void Complete(this Tween t)
        {
            if (t != null)
                t.DoComplete();
        }

        // Jumps to 'to' (seconds over all loops) without callbacks, then plays only if 'andPlay'.
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t != null)
                t.DoGoto(to, andPlay);
        }

        public static void PlayForward(this Tween t)
        {
            if (t != null)
                t.DoPlayForward();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t != null)
                t.DoPlayBackwards();
        }

        // Back to the start and paused; OnRewind fires if it had moved.
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t != null)
                t.DoRewind(includeDelay);
        }

        // Back to the start (start values kept from the first start) and playing forwards.
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null)
                t.DoRestart(includeDelay);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t._active)
                t._playing = false;
            return t;
        }

        // Plays on in the current direction (nothing if already at that end).
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.DoPlay();
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t._active && t._playing;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t._active && t._complete;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
                return 0f;
            return includeLoops ? t.TotalDuration : t._duration;
        }

        // Coroutines wait on these until the tween completes (or is killed)...
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(() => t != null && t._active && !t._complete);
        }

        // ...or until it is back at its start (or killed).
        public static CustomYieldInstruction WaitForRewind(this Tween t)
        {
            return new TweenWait(() => t != null && t._active && (t._fullPos > 0f || t._complete));
        }
    }
}
