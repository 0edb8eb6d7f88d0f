/*
 * Component with an empty Awake; it carries no fields or behaviour.
 */
using UnityEngine;
using TMPro;

public class PanelChoicesManager : MonoBehaviour {

    private void Awake()
    {

    }
}
