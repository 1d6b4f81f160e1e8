// Stand-in for UnityEngine's CanvasGroup (Unity is not on this machine): alpha, interactable and raycast blocking
// for a UI subtree (Selectable.IsInteractable and EventSystem.IsRaycastTarget read them).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;
        [SerializeField] bool _interactable = true;
        [SerializeField] bool _blocksRaycasts = true;
        [SerializeField] bool _ignoreParentGroups;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return _ignoreParentGroups; }
            set { _ignoreParentGroups = value; }
        }
    }
}
