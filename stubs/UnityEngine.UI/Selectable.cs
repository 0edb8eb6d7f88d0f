// Stand-in for the selectable UI controls of UnityEngine.UI (Selectable, Navigation, SpriteState,
// Button, Toggle, Slider): they keep their values and call their listeners; nothing is drawn.
// Own code, written from the game's calls.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Where gamepad or key navigation goes from a selectable.</summary>
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;

        public static Navigation defaultNavigation
        {
            get { return new Navigation { mode = Mode.Automatic }; }
        }
    }

    /// <summary>The sprites a selectable shows in its states.</summary>
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        private bool isInteractable = true;
        private Navigation nav = Navigation.defaultNavigation;
        private SpriteState sprites;

        /// <summary>The graphic that shows the state; when none was set, the Image on the same object.</summary>
        public Graphic targetGraphic;

        // Whether the selectable shows itself selected (set by OnSelect, cleared by OnDeselect).
        internal bool hasSelection;

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        public Navigation navigation
        {
            get { return nav; }
            set { nav = value; }
        }

        public SpriteState spriteState
        {
            get { return sprites; }
            set { sprites = value; }
        }

        public Image image
        {
            get
            {
                if ((object)targetGraphic == null && gameObject != null)
                {
                    return GetComponent<Image>();
                }
                return targetGraphic as Image;
            }
            set { targetGraphic = value; }
        }

        /// <summary>
        /// Interactable, and no CanvasGroup above it (or on it) turns interaction off.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!isInteractable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Not readonly, so that a copy made by Instantiate gets the listeners too.
        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        private float current;
        private float min;
        private float max = 1.0f;

        public float minValue
        {
            get { return min; }
            set { min = value; this.value = current; }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        /// <summary>Kept within minValue..maxValue (0..1 unless set otherwise).</summary>
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, min, max); }
        }
    }
}
