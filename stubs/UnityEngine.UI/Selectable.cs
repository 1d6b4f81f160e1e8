// Stand-in for UnityEngine.UI's Selectable (Unity is not on this machine): the interactable state of a control.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Like Unity's, it takes pointer down/up itself, so a press on a control (or its label) stays with the control.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool _interactable = true;
        [SerializeField] Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        // The Image it tints: the target graphic, or else the Image on the same object.
        public Image image
        {
            get { return _targetGraphic as Image ?? GetComponent<Image>(); }
            set { _targetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
