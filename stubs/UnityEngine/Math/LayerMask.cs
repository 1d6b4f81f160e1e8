// Stand-in for UnityEngine's LayerMask (Unity is not on this machine): a bit mask of layers, as an int.
namespace UnityEngine
{
    public struct LayerMask
    {
    }
}
