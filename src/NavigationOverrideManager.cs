/*
 * When the named EventManager event fires, switches this object's Button to explicit navigation
 * and sets all four directions from the override fields. A null field leaves that direction with
 * no target. The listener is registered only when eventTrigger is non-empty, and without a Button
 * a message is logged instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationOverrideManager : MonoBehaviour
{
    public Selectable selectOnUpOverride;

    public Selectable selectOnDownOverride;

    public Selectable selectOnLeftOverride;

    public Selectable selectOnRightOverride;

    public string eventTrigger = string.Empty;

    private Button selectableButton = null;

    private void Awake()
    {
        if (eventTrigger.Length > 0)
        {
            EventManager.Instance.StartListening(eventTrigger, OnEventTrigger);
        }

        selectableButton = GetComponent<Button>();
    }

    private void OnDestroy()
    {
        // Unregistering is skipped during app quit.
        if (AppManager.isQuitting)
            return;

        EventManager.Instance.StopListening(eventTrigger, OnEventTrigger);
    }

    private void OnEventTrigger()
    {
        if (selectableButton)
        {
            // Navigation is a struct, so the edited copy must be assigned back to the Button.
            Navigation selectableButtonNavigation = selectableButton.navigation;
            selectableButtonNavigation.mode = Navigation.Mode.Explicit;
            selectableButtonNavigation.selectOnUp = selectOnUpOverride;
            selectableButtonNavigation.selectOnDown = selectOnDownOverride;
            selectableButtonNavigation.selectOnLeft = selectOnLeftOverride;
            selectableButtonNavigation.selectOnRight = selectOnRightOverride;
            selectableButton.navigation = selectableButtonNavigation;
        }
        else
        {
            Utils.LogMagenta("There is no object to override navigation for.");
        }
    }
}
