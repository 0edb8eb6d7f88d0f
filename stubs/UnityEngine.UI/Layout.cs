// Stand-in for the text, scrolling and layout parts of UnityEngine.UI (Text, ScrollRect,
// LayoutElement): they keep their values, and a scroll view moves its content; nothing is laid
// out or drawn. Own code, written from the game's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        public MovementType movementType = MovementType.Elastic;
        public RectTransform content;
        public bool vertical = true;

        /// <summary>
        /// 0 when the content's bottom meets the view's, 1 when its top does. It moves with the
        /// content's anchoredPosition.y, which runs from 0 down to minus the content's height beyond
        /// the view (the scroll object's own height), as a content anchored at the view's bottom
        /// moves. Values a little outside 0..1 (as an elastic scroll gives) stay as they are.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = HiddenHeight();
                return hidden > 0.0f ? -content.anchoredPosition.y / hidden : content.anchoredPosition.y < 0.0f ? 1.0f : 0.0f;
            }
            set
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, -value * HiddenHeight());
            }
        }

        private float HiddenHeight()
        {
            return System.Math.Max(content.rect.height - ((RectTransform)transform).rect.height, 0.0f);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }
}
