/*
 * Chooses and applies the game window's resolution and fullscreen state. Awake switches to a
 * fullscreen resolution no wider than 1.8:1, reads the stored window settings and keeps the object
 * across scene loads. OnEnable subscribes to "OnWindowModeUpdateRequired". One second later it
 * records the current screen size as the cap for later picks and applies the mode. Each update
 * picks a fullscreen resolution first; in windowed mode it then derives a smaller one with a
 * matching aspect ratio from that pick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowModeManager : MonoBehaviour
{
    /// <summary>
    /// These caps start far above any listed resolution, so only the aspect ratio limits the first
    /// pick. DelayedOnWindowModeUpdateRequired later replaces them with the observed screen size.
    /// </summary>
    private float defaultFullscreenWidth = 16384f;
    private float defaultFullscreenHeight = 8192f;
	private const float maxAllowedAspectRatio = 1.8f;
	private const float windowedModeResolutionCoefPass1 = 0.6f;
	private const float windowedModeResolutionCoefPass2 = 0.75f;
	private const float windowedModeResolutionCoefPass3 = 1.0f;
	private const float aspectRationSimilarityErrorMargin = 0.01f;

	void Awake()
	{
		// On awake
		// 1. Set resolution and fullscreen when the app first opens
		// 2. Read values from PlayerPrefs
		// 2. Persist between scene loads

		Resolution _targetResolution = PickOptimalFullscreenResolution();

		Screen.SetResolution(_targetResolution.width, _targetResolution.height, true);
		PopupSettingsManager.ReadWindowModeSettings();
		DontDestroyOnLoad(gameObject);
	}

	void OnDisable()
	{
        // While quitting, the listener stays registered and EventManager.Instance is not touched.
        if (AppManager.isQuitting)
            return;

		EventManager.Instance.StopListening("OnWindowModeUpdateRequired", OnWindowModeUpdateRequired);
	}

	void OnEnable()
	{
		EventManager.Instance.StartListening("OnWindowModeUpdateRequired", OnWindowModeUpdateRequired);
        StartCoroutine(DelayedOnWindowModeUpdateRequired());
	}

    IEnumerator DelayedOnWindowModeUpdateRequired()
    {
        // The size captured below is whatever the screen reports one second after enabling, which
        // is after Awake's SetResolution request.
        yield return new WaitForSeconds(1f);

        // Persist the first full screen value observed, so that we don't lose aspect ration or resolution when toggling our full-screen mode
        defaultFullscreenWidth = Screen.width;
        defaultFullscreenHeight = Screen.height;

        OnWindowModeUpdateRequired();
    }

    void OnWindowModeUpdateRequired()
	{
		Resolution _targetResolution = PickOptimalFullscreenResolution();

		if (PopupSettingsManager.isFullscreen)
		{
			Screen.SetResolution(_targetResolution.width, _targetResolution.height, true);
		}
		else
		{
			Resolution _lowerResolution = PickOptimalWindowedResolution(_targetResolution);
			Screen.SetResolution(_lowerResolution.width, _lowerResolution.height, false);
		}
	}

	bool IsOptimalAspectRatio(float width, float height)
	{
		// Example: 1920x1080 gives 1.778 and passes; 2560x1080 gives 2.37 and is rejected.
		return ((width/height) <= maxAllowedAspectRatio);
	}

	/// <summary>
	/// Three passes cap the pixel count at 60%, 75% and 100% of the fullscreen pick. Example: for
	/// 1920x1080 (2,073,600 pixels) pass 1 allows up to 1,244,160, so 1600x900 (1,440,000) is
	/// passed over and 1280x720 (921,600) qualifies. The fullscreen pick comes from this same list
	/// and matches its own ratio, so pass 3 can return it.
	/// </summary>
	Resolution PickOptimalWindowedResolution(Resolution _optimalFullscreenResolution)
	{
		// Pass 1: windowedModeResolutionCoef = windowedModeResolutionCoefPass1
		float maxPixelCount = _optimalFullscreenResolution.width * _optimalFullscreenResolution.height * windowedModeResolutionCoefPass1;
		Resolution[] resolutions = Screen.resolutions;
		for (int i = resolutions.Length - 1; i >= 0; i--)
		{
			float pixelCount = resolutions[i].width * resolutions[i].height;
			if (pixelCount <= maxPixelCount && AspectRatioSimilar(_optimalFullscreenResolution, resolutions[i]))
				return resolutions[i];
		}

		// Pass 2: windowedModeResolutionCoef = windowedModeResolutionCoefPass2
		maxPixelCount = _optimalFullscreenResolution.width * _optimalFullscreenResolution.height * windowedModeResolutionCoefPass2;
		for (int i = resolutions.Length - 1; i >= 0; i--)
		{
			float pixelCount = resolutions[i].width * resolutions[i].height;
			if (pixelCount <= maxPixelCount && AspectRatioSimilar(_optimalFullscreenResolution, resolutions[i]))
				return resolutions[i];
		}

        // Pass 3: windowedModeResolutionCoef = windowedModeResolutionCoefPass3
        maxPixelCount = _optimalFullscreenResolution.width * _optimalFullscreenResolution.height * windowedModeResolutionCoefPass3;
        for (int i = resolutions.Length - 1; i >= 0; i--)
        {
            float pixelCount = resolutions[i].width * resolutions[i].height;
            if (pixelCount <= maxPixelCount && AspectRatioSimilar(_optimalFullscreenResolution, resolutions[i]))
                return resolutions[i];
        }

        // Lowest allowed resolution
        return resolutions[resolutions.Length - 1];
	}

	bool AspectRatioSimilar(Resolution _r1, Resolution _r2)
	{
		// Example: 1366x768 (1.7786) against 1920x1080 (1.7778) differs by 0.0008 and counts as
		// similar; 1280x800 (1.6) does not.
		if (Mathf.Abs(((float)_r1.width / (float)_r1.height) - ((float)_r2.width / (float)_r2.height)) < aspectRationSimilarityErrorMargin)
			return true;
		return false;
	}

	Resolution PickOptimalFullscreenResolution()
	{
		Resolution[] resolutions = Screen.resolutions;
		// Scans from the last entry back and returns the first one inside both caps whose ratio
		// passes IsOptimalAspectRatio. If none does, the last entry is returned whatever its
		// ratio.
		for (int i = resolutions.Length - 1; i >= 0; i--)
		{
			if (resolutions[i].width <= defaultFullscreenWidth && resolutions[i].height <= defaultFullscreenHeight && IsOptimalAspectRatio(resolutions[i].width, resolutions[i].height))
				return resolutions[i];
		}
		return resolutions[resolutions.Length - 1];
	}
}
