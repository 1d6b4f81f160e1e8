// Stand-in for UnityEngine.ParticleSystem (Unity is not on this machine): emits nothing, keeps its state.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        bool _playing;

        public bool isPlaying
        {
            get { return _playing; }
        }

        // Stand-in only: particles emitted so far.
        public int emittedCount { get; private set; }

        public void Play()
        {
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Emit(int count)
        {
            emittedCount += count;
        }
    }
}
