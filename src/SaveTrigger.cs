/*
 * A persistent MonoBehaviour that prepares saving. On wake it may shrink the history size on weak
 * devices, then loads the saves; on pause and on quit it saves everything.
 */
using UnityEngine;

public class SaveTrigger : MonoBehaviour
{
    public SaveTrigger()
    {
    }

    private void Awake()
    {
	    // The Minimal or Low setting, or under 512 MB of RAM shrinks the kept history to 16
	    // entries.
	    if (QualityIndex.Instance.GetIndex() == QualityIndexType.Minimal ||
	        (QualityIndex.Instance.GetIndex() == QualityIndexType.Low) ||
	         UnityEngine.SystemInfo.systemMemorySize < 512
	    )
	    {
		    BalanceHardcoded.historySize = 16;
	    }
	    
        // The history size is set before Load, so loading already uses the reduced limit.
        SaveManager.Instance.Load();

        // The object survives scene loads, so the pause and quit handlers stay active for the
        // whole session.
        DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationPause()
    {
        BeforeQuit();
    }

    private void OnApplicationQuit()
    {
        // The quitting flag is set before saving, so code that runs during the save can see it.
        AppManager.isQuitting = true;

        BeforeQuit();
    }

    private void BeforeQuit()
    {
        SaveManager.Instance.Save();

        if (FeatureSet.CloudAvailable() && FeatureSet.CrossPlatformSyncAvailable())
        {
            if (!App42.Instance.IsBusyOrNoNetwork())
            {
            }
        }
    }
}
