// Stand-in for UnityEngine's AudioSource and AudioClip (Unity is not on this machine): plays nothing; keeps
// the state the game sets and reads (clip, volume, loop, playing, time).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder clip lasts this long (seconds).
        public float length = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool _playing;
        bool _paused;
        float _startTime;
        float _pausedAt;

        // Stand-in only: the last clip given to PlayOneShot.
        public AudioClip lastOneShot { get; private set; }

        // A non-looping clip stops by itself after its length of (unscaled) time.
        public bool isPlaying
        {
            get { return _playing && !_paused && (loop || clip == null || Elapsed() < clip.length); }
        }

        public float time
        {
            get
            {
                if (!_playing)
                    return 0f;
                float t = _paused ? _pausedAt : Elapsed();
                return clip != null && clip.length > 0f && loop ? t % clip.length : t;
            }
            set { _startTime = Time.unscaledTime - value; }
        }

        float Elapsed()
        {
            return Time.unscaledTime - _startTime;
        }

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!_playing || _paused)
                return;
            _paused = true;
            _pausedAt = Elapsed();
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }
    }
}
