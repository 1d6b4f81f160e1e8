// Stand-in for UnityEngine.UI's HorizontalLayoutGroup (Unity is not on this machine): a row of the active children,
// left to right from the left edge, each its own width, with spacing between them; y is left as it is.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing;

        public void LateUpdate()
        {
            float left = ((RectTransform)transform).rect.xMin;
            foreach (RectTransform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.anchoredPosition = new Vector2(left + child.rect.width * child.pivot.x, child.anchoredPosition.y);
                    left += child.rect.width + spacing;
                }
            }
        }
    }
}
