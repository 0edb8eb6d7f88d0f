/*
 * A persistent singleton that sets Application.targetFrameRate and vSync. SetFps changes the
 * target either at once or over a transition that Update interpolates each frame from a Timer.
 * ResetFps cancels any transition and restores a 30 fps cap when locked or on mobile, or vSync
 * with no cap on desktop. currentFps holds the last requested target, with -1 meaning uncapped.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;

public class FpsManager : MonoBehaviour
{
	// singleton accessor
	private static FpsManager instance;
	/// <summary>
	/// Finds the scene instance on first use and logs when none exists, in which case it returns
	/// null, which is what IsAvailable tests.
	/// </summary>
	public static FpsManager Instance
	{
		get
		{
			if(!instance)
			{
				instance = FindObjectOfType(typeof(FpsManager)) as FpsManager;			
				if (!instance)
				{			
					Utils.LogMagenta("There needs to be one active FpsManager script on a GameObject in your scene.",true);
				}
			}			
			return instance;
		}
	}

	// public functions
	public static bool IsAvailable()
	{
		if(null == FpsManager.Instance)
		{
			return false;
		}
		return true;
	}

	// private data
	private float currentFps = -1.0f;
	private Timer transitionTimer;
	private float transitionFpsStart;
	private float transitionFpsEnd;
	private bool lockFps;

	// public functions
	public void LockFps()
	{
		lockFps = true;
	}

	public void UnlockFps()
	{
		lockFps = false;
	}

	// game loop functions
	void Awake()
	{		
		// make this singleton persist
		GameObject.DontDestroyOnLoad(this.gameObject);
		
	} // Awake()

	private void Start()
	{
		ResetFps();
	}

	void ResetMobile()
	{
		currentFps = Application.targetFrameRate = 30;
		// vSync is turned off so the frame-rate target takes effect, because Unity ignores
		// targetFrameRate while vSync is on.
		QualitySettings.vSyncCount = 0;
	} // ResetMobile()

	void ResetDesktop()
	{
		currentFps = -1;
		Application.targetFrameRate = -1;
		QualitySettings.vSyncCount = 1;
	} // ResetDesktop()

	// reset fps to default
	public void ResetFps()
	{
		if(null != transitionTimer)
		{
			Timer.ReleaseTimer(transitionTimer);
			transitionTimer = null;
		}
		if(lockFps)
		{
			currentFps = Application.targetFrameRate = 30;
			QualitySettings.vSyncCount = 0;
		}
		else if(FeatureSet.MobilePlatform())
		{
			ResetMobile();
		}
		else
		{
			ResetDesktop();
		}
	} // ResetFps()

	public void Update()
	{
		if(null != transitionTimer)
		{
			// For example, going from 30 to 60 with a lerp of 0.5 gives 45, and the int cast
			// truncates any fraction.
			Application.targetFrameRate = (int)Mathf.Lerp(transitionFpsStart,transitionFpsEnd,transitionTimer.GetLerp());
			if(transitionTimer.Fired())
			{
				Timer.ReleaseTimer(transitionTimer);
				transitionTimer = null;
			}
		}

	}

	// set target fps
	public void SetFps(int _value, float _transitionTime = 0.0f)
	{
		QualitySettings.vSyncCount = 0;

		// A negative target means uncapped, so there is no rate to interpolate from and the value
		// is applied at once.
		if(Mathf.Approximately(_transitionTime,0.0f) || Application.targetFrameRate < 0 || currentFps < 0)
		{
			if(null != transitionTimer)
			{
				Timer.ReleaseTimer(transitionTimer);
				transitionTimer = null;
			}
			Application.targetFrameRate = _value;
		}
		else
		{
			transitionFpsStart = currentFps;
			transitionFpsEnd = _value;
			if(null != transitionTimer)
			{
				Timer.ReleaseTimer(transitionTimer);
				transitionTimer = null;
			}
			transitionTimer = Timer.NewTimer();
			transitionTimer.Reset(_transitionTime);
		}
		currentFps = _value;
	} // SetFps()
	
} // class FpsManager
