/*
 * Holds a tvOS submit button name and looks up this object's standalone input module on Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StandaloneInputModuleExt : MonoBehaviour
{
    public string submitButton_tvOS;

    void Awake()
    {
        StandaloneInputModule inputModule = GetComponent<StandaloneInputModule>();
    }
}
