// Stand-in for UnityEngine's RectOffset (Unity is not on this machine): a layout group's padding.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}
