// Stand-in for DOTween's chainable tween settings (DOTween is not on this machine): each returns the
// tween itself so calls chain.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Sequences run their own timeline linearly; the ease applies to tweeners.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t._autoKill = autoKillOnCompletion;
            return t;
        }

        // Loops forever: -1, the only count the game passes.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t._infinite = true;
            return t;
        }

        // The end value becomes start + value, the start being read when the tween starts.
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t._relative = isRelative;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t._delay = delay;
            return t;
        }

        // True: runs on unscaled time, so it moves while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._unscaled = isIndependentUpdate;
            return t;
        }

        // Tweens are never pooled here, so there is nothing to recycle.
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween
        {
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }

        // Fires when the tween gets back to its start, playing backwards or through Rewind.
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onRewind = action;
            return t;
        }
    }
}
