/*
 * Starts analytics tracking on wake, then sets the static initialized flag.
 */
using SA.Analytics.Google;
using UnityEngine;

public class GoogleAnalyticsManager : MonoBehaviour
{
	public static bool initialized = false;

	private void Awake()
	{
		Manager.StartTracking();

		initialized = true;
	}
}
