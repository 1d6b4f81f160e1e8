// Stand-in for UnityEngine.UI's LayoutElement (Unity is not on this machine): the minimum height a layout group
// reads (-1 = not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float _minHeight = -1f;

        public float minHeight
        {
            get { return _minHeight; }
            set { _minHeight = value; }
        }
    }
}
