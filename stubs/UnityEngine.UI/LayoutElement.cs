// Stand-in for UnityEngine.UI's LayoutElement (Unity is not on this machine): size overrides a layout group reads
// (-1 = not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool _ignoreLayout;
        [SerializeField] float _minHeight = -1f;
        [SerializeField] float _preferredHeight = -1f;

        public bool ignoreLayout
        {
            get { return _ignoreLayout; }
            set { _ignoreLayout = value; }
        }

        public float minHeight
        {
            get { return _minHeight; }
            set { _minHeight = value; }
        }

        public float preferredHeight
        {
            get { return _preferredHeight; }
            set { _preferredHeight = value; }
        }
    }
}
