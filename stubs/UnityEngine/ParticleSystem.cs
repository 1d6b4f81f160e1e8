// Stand-in for UnityEngine.ParticleSystem (Unity is not on this machine): emits nothing, keeps its start colour.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;

        public void Play()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
