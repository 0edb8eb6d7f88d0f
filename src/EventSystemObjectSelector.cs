/*
 * Adds firstObjectToSelect to the EventSystemManager selection stack when this component is
 * enabled and removes it when disabled. Removal is skipped during app quit or when no manager
 * exists.
 */
using UnityEngine;

public class EventSystemObjectSelector : MonoBehaviour
{
    public GameObject firstObjectToSelect;

    public GameObject previousLevelObjectToSelect;

    private void OnEnable()
    {
        EventSystemManager.Instance.AddSelectable(firstObjectToSelect, previousLevelObjectToSelect);
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
            return;

        if (EventSystemManager.IsAvailable())
        {
            EventSystemManager.Instance.RemoveSelectable(firstObjectToSelect);
        }
    }
}
