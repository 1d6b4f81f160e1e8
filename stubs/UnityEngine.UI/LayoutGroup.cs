// Stand-in for UnityEngine.UI's LayoutGroup, VerticalLayoutGroup and HorizontalLayoutGroup (Unity is not on this
// machine): a column of the active children, top to bottom, or a row, left to right, with spacing; minHeight is
// what the column needs.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] float _spacing;

        public float spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        // The children that take part in the layout: the active ones.
        protected List<RectTransform> LayoutChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                RectTransform rt = child as RectTransform;
                if (rt == null || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                list.Add(rt);
            }
            return list;
        }

        protected static LayoutElement Element(RectTransform child)
        {
            LayoutElement element = child.GetComponent<LayoutElement>();
            return element != null && element.enabled ? element : null;
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        // The children's minimum heights (LayoutElement.minHeight, else 0) and the spacing between them.
        public float minHeight
        {
            get
            {
                List<RectTransform> children = LayoutChildren();
                float h = spacing * Mathf.Max(0, children.Count - 1);
                foreach (RectTransform child in children)
                {
                    LayoutElement element = Element(child);
                    h += element != null && element.minHeight >= 0f ? element.minHeight : 0f;
                }
                return h;
            }
        }

        // Stacks the children from the top edge down; each takes its LayoutElement's min height when that is
        // larger than its own height. x is left as it is.
        public void LateUpdate()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            float top = rt.rect.yMax;
            foreach (RectTransform child in LayoutChildren())
            {
                float h = child.rect.height;
                LayoutElement element = Element(child);
                if (element != null)
                {
                    h = Mathf.Max(h, element.minHeight);
                }
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, top - h * (1f - child.pivot.y));
                top -= h + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        // Lines the children up from the left edge, each its own width. y is left as it is.
        public void LateUpdate()
        {
            float left = ((RectTransform)transform).rect.xMin;
            foreach (RectTransform child in LayoutChildren())
            {
                child.anchoredPosition = new Vector2(left + child.rect.width * child.pivot.x, child.anchoredPosition.y);
                left += child.rect.width + spacing;
            }
        }
    }
}
