using UnityEngine;

/// <summary>
/// Questo script, quando viene attivato su un game object del gioco, inizializza ed attiva 
/// il subsistema di comunicazione App42, per mezzo del gameObject che lo contiene.
/// </summary>
public class App42LoadingTrigger : MonoBehaviour 
{	
	//
	// UnityEvents.
	//
	
	void OnEnable() 
	{	
	    if (FeatureSet.CloudAvailable())
			if (Save.Persistent.RegisteredInCloud())
			{
			    // Syncs when cross-platform sync is on, or when the save is invalid. An invalid
			    // save is first validated and the ownership message queued, then synced.
			    if (FeatureSet.CrossPlatformSyncAvailable() || !SaveManager.Instance.IsValid())
			    {
			        if (!SaveManager.Instance.IsValid())
			        {
			            SaveManager.Instance.Validate();
			            MainViewManager.ShowOwnershipChangeMessageOnEnable();
			        }
			        App42.Instance.RunCustomCode(App42RequestType.SyncSilent, null, 1);
			    }
			}
	}
}
