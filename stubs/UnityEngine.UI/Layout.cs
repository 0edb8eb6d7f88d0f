// Stand-in for the text, scrolling and layout parts of UnityEngine.UI (Text, ScrollRect,
// LayoutElement): they keep their values; nothing is laid out or drawn. Own code, written from the
// game's calls.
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
        /// 0 is the bottom of the content, 1 the top. It is kept as set: nothing is laid out here,
        /// so values a little outside 0..1 (as an elastic scroll gives) stay as they are.
        /// </summary>
        public float verticalNormalizedPosition;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }
}
