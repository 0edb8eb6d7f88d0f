/*
 * Component with an empty Awake; it holds no state or behaviour.
 */
using UnityEngine;

public class PanelAllTransmissionsManager : MonoBehaviour
{
    private void Awake()
    {

    }
}
