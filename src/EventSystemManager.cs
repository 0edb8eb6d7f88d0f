/*
 * Keeps a stack of UI objects for controller navigation, where the last entry is the one the
 * EventSystem selects. AddSelectable pushes an entry, can swap the current top for a
 * previous-level object, selects the new top and starts a short flash. RemoveSelectable drops an
 * entry and reselects only when the top was removed. While a flash runs, Update turns navigation
 * events off. Every public entry point does nothing unless controllers are supported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSystemManager : MonoBehaviour
{
    /// <summary>
    /// This list is used as a stack, and its last element is the current selection.
    /// </summary>
    private List<GameObject> selectedObjects = new List<GameObject>();

    private Coroutine flashCoroutine = null;

    private const int flashCount = 3;

    private const float flashInterval = 0.05f;

    /// <summary>
    /// FlashCoroutine clears this flag and sets it again when it ends. Update requires it, together
    /// with the raycast semaphore, before it allows navigation events.
    /// </summary>
    private bool canSendNavigationEvents = true;

    public static EventSystemManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(EventSystemManager)) as EventSystemManager;

                if (!instance)
                {
                    Utils.LogMagenta("There needs to be one active EventSystemManager script on a GameObject in your scene.");
                }
            }

            return instance;
        }
    }

    private static EventSystemManager instance;

    public static bool IsAvailable()
    {
        if (null == Instance)
        {
            return false;
        }

        return true;
    }

    public void Reset()
    {
        if (FeatureSet.SupportsControllersCached())
        {
            canSendNavigationEvents = true;

            StopFlashCoroutine();

            selectedObjects.Clear();
            EventSystem.current.SetSelectedGameObject(null, null);
        }
    }

    void SelectLast(bool _flash = false)
    {
        if (FeatureSet.SupportsControllersCached())
        {
            if (selectedObjects.Count == 0)
            {
                EventSystem.current.SetSelectedGameObject(null, null);
            }
            else
            {
                // The entry can be null, for example after its object was destroyed. OnSelect is
                // only sent when it is not null, and the object is assumed to carry a Selectable.
                EventSystem.current.SetSelectedGameObject(selectedObjects[selectedObjects.Count - 1], null);

                if (selectedObjects[selectedObjects.Count - 1] != null)
                {
                    selectedObjects[selectedObjects.Count - 1].GetComponent<Selectable>().OnSelect(new BaseEventData(EventSystem.current));
                }

                if (_flash)
                {
                    // Navigation stays blocked until FlashCoroutine finishes. If the Selectable is
                    // null, the coroutine sets the flag back on its first step.
                    canSendNavigationEvents = false;

                    GameObject last = selectedObjects[selectedObjects.Count - 1];
                    flashCoroutine = StartCoroutine(FlashCoroutine(last != null ? last.GetComponent<Selectable>() : null));
                }
            }
        }
    }

    void StopFlashCoroutine()
    {
        if (flashCoroutine != null)
        {
            StopCoroutine(flashCoroutine);
            flashCoroutine = null;
        }
    }

    void OnDestroy()
    {
        StopFlashCoroutine();
    }

    /// <summary>
    /// Blinks the highlight by deselecting and then reselecting the object three times, spending
    /// 0.05 s in each state, for about 0.3 s in total.
    /// </summary>
    IEnumerator FlashCoroutine(Selectable _selectable)
    {
        if (_selectable != null)
        {
            for (int i = 0; i < flashCount; ++i)
            {
                yield return new WaitForSeconds(flashInterval);

                // Unity's null check also catches an object that was destroyed during the wait.
                if (null != _selectable)
                {
                    _selectable.OnDeselect(new BaseEventData(EventSystem.current));
                }

                yield return new WaitForSeconds(flashInterval);

                if (null != _selectable)
                {
                    _selectable.OnSelect(new BaseEventData(EventSystem.current));
                }
            }
        }

        canSendNavigationEvents = true;
    }

    public void AddSelectable(GameObject _object, GameObject _previousLevelObject)
    {
        if (FeatureSet.SupportsControllersCached())
        {
            canSendNavigationEvents = true;

            // A flash that is stopped here never reaches its final line, which is why the flag is
            // set back to true just above.
            StopFlashCoroutine();

            //Remove parent object if present and save for later
            if (null != _previousLevelObject)
            {
                // With the stack [A], adding B with previous object P gives [P, B], so removing B
                // later selects P. With an empty stack, P is ignored and the result is [B].
                if (selectedObjects.Count > 0)
                {
                    selectedObjects.RemoveAt(selectedObjects.Count - 1);

                    selectedObjects.Add(_previousLevelObject);
                }
            }

            selectedObjects.Add(_object);

            SelectLast(true);
        }
    }

    public void RemoveSelectable(GameObject _object)
    {
        if (FeatureSet.SupportsControllersCached())
        {
            bool selectLast = false;

            canSendNavigationEvents = true;

            if (selectedObjects.Count > 0)
            {
                // Only the first matching entry is removed. If that entry was not the top, the
                // current selection stays as it is.
                for (int i = 0; i < selectedObjects.Count; ++i)
                {
                    if (selectedObjects[i] == _object)
                    {
                        if (i == selectedObjects.Count - 1)
                        {
                            selectLast = true;
                        }

                        selectedObjects.RemoveAt(i);

                        break;
                    }
                }
            }

            if (true == selectLast)
            {
                StopFlashCoroutine();
                SelectLast(false);
            }
        }
    }

    public void Update()
    {
        if (FeatureSet.SupportsControllersCached())
        {
            if (true == ControllerRaycastSemaphore.GreenLight() && canSendNavigationEvents == true)
            {
                EventSystem.current.sendNavigationEvents = true;
            }
            else
            {
                EventSystem.current.sendNavigationEvents = false;
            }
        }
    }
}
