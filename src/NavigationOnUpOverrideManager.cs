/*
 * When the named EventManager event fires, switches this object's Button to explicit navigation
 * and points its up direction at the override. The other directions keep their current targets.
 * The listener is registered only when a name is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationOnUpOverrideManager : MonoBehaviour
{
    public Selectable selectOnUpOverride;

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
        if (AppManager.isQuitting)
            return;

        EventManager.Instance.StopListening(eventTrigger, OnEventTrigger);
    }

    private void OnEventTrigger()
    {
        if (selectableButton)
        {
            // Navigation is a struct, so the copy must be assigned back for the change to take
            // effect.
            Navigation selectableButtonNavigation = selectableButton.navigation;
            selectableButtonNavigation.mode = Navigation.Mode.Explicit;
            selectableButtonNavigation.selectOnUp = selectOnUpOverride;
            selectableButton.navigation = selectableButtonNavigation;
        }
        else
        {
            Utils.LogMagenta("There is no object to override navigation for.");
        }
    }
}
