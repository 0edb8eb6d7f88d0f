/*
 * Survives scene loads and enables detailed ad logging on wake.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);

		AdsWrapper.DebugEnableDetailedLog();
	}
}
