// Stand-in for UnityEngine.EventSystems (EventSystem, BaseEventData, the input modules): the
// event system keeps the selected object and tells selectables when they gain or lose the
// selection; the host hands the player's input to the game. Own code, written from the game's calls.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        private bool isUsed;

        public virtual bool used
        {
            get { return isUsed; }
        }

        public virtual void Use()
        {
            isUsed = true;
        }

        public virtual void Reset()
        {
            isUsed = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem)
        {
            system = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value, this); }
        }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, in the order they were enabled; the first is the current one.
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        private GameObject selected;
        private bool selecting;

        /// <summary>Whether navigation (move, submit, cancel) events are sent. The host's input may read it.</summary>
        public bool sendNavigationEvents = true;

        /// <summary>The enabled event system of the scene, or null when there is none.</summary>
        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
            set
            {
                if (value != null)
                {
                    enabledSystems.Remove(value);
                    enabledSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        protected virtual void OnEnable()
        {
            if (!enabledSystems.Contains(this))
            {
                enabledSystems.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            SetSelectedGameObject(selectedObject, new BaseEventData(this));
        }

        /// <summary>
        /// Makes selectedObject the selection: the old one's selectables get OnDeselect, the new
        /// one's OnSelect (only active, enabled ones). Selecting what is already selected does
        /// nothing.
        /// </summary>
        public void SetSelectedGameObject(GameObject selectedObject, BaseEventData pointer)
        {
            if (selecting)
            {
                System.Console.Error.WriteLine("Attempting to select " + selectedObject + " while already selecting an object.");
                return;
            }
            if (pointer == null)
            {
                pointer = new BaseEventData(this);
            }
            if (selectedObject == selected)
            {
                return;
            }
            selecting = true;
            try
            {
                GameObject previous = selected;
                if (previous != null)
                {
                    foreach (Selectable s in previous.GetComponents<Selectable>())
                    {
                        if (s.isActiveAndEnabled)
                        {
                            s.OnDeselect(pointer);
                        }
                    }
                }
                selected = selectedObject;
                if (selectedObject != null)
                {
                    foreach (Selectable s in selectedObject.GetComponents<Selectable>())
                    {
                        if (s.isActiveAndEnabled)
                        {
                            s.OnSelect(pointer);
                        }
                    }
                }
            }
            finally
            {
                selecting = false;
            }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    /// <summary>
    /// The input module of a scene: the Up, Down, Left and Right buttons move the selection along
    /// the selected object's navigation, Left and Right move a selected slider that has nothing
    /// on that side a tenth of its range, and Submit clicks the selected button.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
        private void Update()
        {
            EventSystem system = EventSystem.current;
            GameObject selected = system != null && system.sendNavigationEvents ? system.currentSelectedGameObject : null;
            Selectable from = selected != null ? selected.GetComponent<Selectable>() : null;
            if (from == null)
            {
                return;
            }
            Navigation n = from.navigation;
            bool left = Input.GetButtonUp("Left");
            bool right = Input.GetButtonUp("Right");
            Selectable to = Input.GetButtonUp("Up") ? n.selectOnUp : Input.GetButtonUp("Down") ? n.selectOnDown
                : left ? n.selectOnLeft : right ? n.selectOnRight : null;
            if (to != null && to.gameObject.activeInHierarchy && to.interactable)
            {
                system.SetSelectedGameObject(to.gameObject);
            }
            else if ((left || right) && to == null && from is Slider slider)
            {
                slider.value += (right ? 0.1f : -0.1f) * (slider.maxValue - slider.minValue);
            }
            else if (Input.GetButtonUp("Submit") && from is Button button && button.interactable)
            {
                button.onClick.Invoke();
            }
        }
    }
}
