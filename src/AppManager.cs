/*
 * Gives static access to the scene's AppManager, found lazily and logged if absent, and keeps it
 * alive across scene loads.
 */
using UnityEngine;

public class AppManager : MonoBehaviour
{
	private static AppManager instance = null;

	public static AppManager Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(AppManager)) as AppManager;

				if (!instance)
				{
					Utils.LogMagenta("There needs to be one active AppManager script on a GameObject in your scene.", true);
				}
			}

			return instance;
		}
	}

	public static bool isQuitting;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Goes through Instance, so it may search the scene again while none is found.
	/// </summary>
	public static bool IsAvailable()
	{
		if (null == Instance)
		{
			return false;
		}

		return true;
	}
}
