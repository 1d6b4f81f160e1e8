// Stand-in for UnityEngine's CanvasGroup (Unity is not on this machine): alpha, interactable and raycast blocking
// for a UI subtree (Selectable.IsInteractable and EventSystem.IsRaycastTarget read them).
using System;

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

        // Whether every enabled group from t up allows it, stopping above a group that ignores its parents.
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!allows(group))
                    {
                        return false;
                    }
                    stop |= group.ignoreParentGroups;
                }
                if (stop)
                {
                    return true;
                }
            }
            return true;
        }
    }
}
