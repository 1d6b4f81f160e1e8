// Stand-in for UnityEngine's Renderer family (Unity is not on this machine): draws nothing; keeps the sorting
// order/layer and a world-space bounds box (boundsSize scaled by the transform).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder;
        public int sortingLayerID;
        // Stand-in only: the local size of the drawn thing (a prefab may set it; a sprite stand-in may too).
        public Vector3 boundsSize = Vector3.one;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(boundsSize, transform.lossyScale)); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
