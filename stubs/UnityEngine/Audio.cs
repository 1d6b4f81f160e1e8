// Stand-in for UnityEngine's AudioSource and AudioClip (Unity is not on this machine): plays nothing; keeps
// the state the game sets and reads (clip, volume, loop, playing).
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

        // A non-looping clip stops by itself after its length of (unscaled) time.
        public bool isPlaying
        {
            get { return _playing && !_paused && (loop || clip == null || Elapsed() < clip.length); }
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
            if (_playing)
                _paused = true;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
