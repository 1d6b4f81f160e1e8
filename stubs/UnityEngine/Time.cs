// Stand-in for UnityEngine.Time (Unity is not on this machine): game time advanced by the PlayerLoop's fixed
// step; every clock is game time, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime;
        static float _unscaledDeltaTime;
        static float _levelLoadTime;
        static float _timeScale = 1f;

        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return _unscaledDeltaTime; }
        }

        // One physics step per frame: the fixed step is the frame's scaled step.
        public static float fixedDeltaTime
        {
            get { return PlayerLoop.FrameStep * _timeScale; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - _levelLoadTime; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Mathf.Max(0f, value); }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            _unscaledDeltaTime = step;
            _deltaTime = step * _timeScale;
            time += _deltaTime;
        }

        internal static void LevelLoaded()
        {
            _levelLoadTime = time;
        }
    }
}
