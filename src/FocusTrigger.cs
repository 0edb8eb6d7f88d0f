using UnityEngine;


public class FocusTrigger : MonoBehaviour
{	
	/// <summary>
	/// Off until StartListening is called, so pauses before then never trigger a sync.
	/// </summary>
	private static bool listenToEvents = false;


	private void Awake()
	{		
		// make this singleton persist
		GameObject.DontDestroyOnLoad(this.gameObject);
				
	} // Awake()


	private void OnApplicationPause(bool pauseStatus)
	{
		// event = pausing
		if(pauseStatus)
		{
			if(false != listenToEvents)
			{
				SilentSync();				
			}
		}
		
	} // OnApplicationPause()



	// sync without warning
	private void SilentSync()
	{
		// make sure facebook is available and signed in
		if(FeatureSet.CloudAvailable() && FeatureSet.CrossPlatformSyncAvailable())
		{
			// Skip the sync when the service is busy, there is no network, or the player is signed
			// out.
			if(!App42.Instance.IsBusyOrNoNetwork() && Save.Persistent.IsSignedIn())
			{	
				App42.Instance.RunCustomCode(App42RequestType.SyncSilent, null);
			}
		}

	}  // SilentSync()



	public static void StartListening()
	{
		listenToEvents = true;		
	} // StartListening()

	public static void StopListening()
	{
		listenToEvents = false;		
	} // StopListening()

	
} // class FocusTrigger
