// Stand-in for UnityEngine's CanvasGroup (Unity is not on this machine): alpha and raycast blocking for a UI
// subtree (EventSystem.IsRaycastTarget reads the latter).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;
        [SerializeField] bool _blocksRaycasts = true;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }

        // Whether raycasts reach t: no enabled group from t up turns them off.
        internal static bool RaycastsReach(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
