/*
 * On enable it waits for two end-of-frame points and then caches the Button component, but only if
 * controllers are supported; while no button is cached, each enable starts that wait again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ControllerHighlightManager : MonoBehaviour 
{
    private Button button;

    private void OnEnable()
    {
        if(null == button)
        {
            StartCoroutine(SpritesInitDelayed());
        }
    }

    private IEnumerator SpritesInitDelayed()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if(FeatureSet.SupportsControllersCached())
        {
            button = GetComponent<Button>();
        }
    }
}
