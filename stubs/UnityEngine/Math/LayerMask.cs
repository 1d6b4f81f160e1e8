// Stand-in for UnityEngine's LayerMask (Unity is not on this machine): a bit mask of layers, as an int.
namespace UnityEngine
{
    public struct LayerMask
    {
        int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }
    }
}
