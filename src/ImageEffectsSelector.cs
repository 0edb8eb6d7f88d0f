/*
 * Keeps sixteen camera post effects as plain records and lets game code switch them on and off,
 * one at a time or all together, and fetch them to write their settings. The effects are gathered
 * once into a fixed-order list. Awake records each effect's on/off state in that same order, so
 * AwakeEffects can restore it later. The single Show, Hide and Get methods work on the fields
 * directly, while the all-effect methods go through the list.
 */
using UnityEngine;

/// <summary>
/// Switches the post effects of one camera on and off and hands out their settings. The effects
/// draw nothing here: each keeps only its on/off state and the values written to it. All effects
/// start switched on with every setting at 0, so a shown effect with untouched settings changes
/// nothing.
/// </summary>
public class ImageEffectsSelector : MonoBehaviour
{
	/// <summary>
	/// The fields are readonly, so each getter hands out the same instance for the selector's whole
	/// life, and settings written through it stay in place.
	/// </summary>
	private readonly CameraImageEffect analogGlitch20 = new CameraImageEffect();
	private readonly CameraImageEffect analogGlitch = new CameraImageEffect();
	private readonly CameraImageEffect bloomOptimized = new CameraImageEffect();
	private readonly CameraImageEffect colorCorrectionCurves = new CameraImageEffect();
	private readonly CameraImageEffect contrastEnhance = new CameraImageEffect();
	private readonly CameraImageEffect digitalGlitch = new CameraImageEffect();
	private readonly CameraImageEffect noiseAndGrain = new CameraImageEffect();
	private readonly CameraImageEffect noiseAndScratches = new CameraImageEffect();
	private readonly CameraImageEffect retroPixelPro = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchNoiseDigital = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchOldTape = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchOldTV = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchShift = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchSpectrumOffset = new CameraImageEffect();
	private readonly CameraImageEffect videoGlitchSpectrumOffsetMask = new CameraImageEffect();
	private readonly CameraImageEffect vignetteAndChromaticAberration = new CameraImageEffect();

	/// <summary>
	/// Built on first use rather than where it is declared, because a C# field initializer cannot
	/// read other instance fields.
	/// </summary>
	private CameraImageEffect[] effects;

	/// <summary>
	/// The on/off state each effect had when the selector woke up; AwakeEffects returns to it.
	/// </summary>
	private bool[] enabledOnAwake;

	/// <summary>
	/// Every effect is created switched on, so the snapshot is all true unless something toggled an
	/// effect before this ran.
	/// </summary>
	private void Awake()
	{
		CameraImageEffect[] all = GetEffects();
		enabledOnAwake = new bool[all.Length];
		for (int i = 0; i < all.Length; i++)
		{
			// Index i here matches index i of the effects list, and AwakeEffects relies on that
			// pairing.
			enabledOnAwake[i] = all[i].enabled;
		}
	}

	private CameraImageEffect[] GetEffects()
	{
		if (null == effects)
		{
			// Order matters only because enabledOnAwake follows it. A new effect must be added
			// here, or the all-effect methods and AwakeEffects will skip it.
			effects = new CameraImageEffect[] {
				analogGlitch20, analogGlitch, bloomOptimized, colorCorrectionCurves, contrastEnhance,
				digitalGlitch, noiseAndGrain, noiseAndScratches, retroPixelPro, videoGlitchNoiseDigital,
				videoGlitchOldTape, videoGlitchOldTV, videoGlitchShift, videoGlitchSpectrumOffset,
				videoGlitchSpectrumOffsetMask, vignetteAndChromaticAberration
			};
		}
		return effects;
	}

	// all effects

	/// <summary>
	/// Wakes the effects up again: each goes back to the on/off state it had when the selector
	/// woke. The settings are left as they are.
	/// </summary>
	public void AwakeEffects()
	{
		CameraImageEffect[] all = GetEffects();
		for (int i = 0; i < all.Length; i++)
		{
			// Before Awake has run there is no snapshot, so every effect is switched on, which is
			// the state they were created in.
			all[i].enabled = (null == enabledOnAwake) || enabledOnAwake[i];
		}
	}

	public void ShowAllEffects()
	{
		SetAllEffects(true);
	}

	public void HideAllEffects()
	{
		SetAllEffects(false);
	}

	/// <summary>
	/// Only enabled changes, so settings survive a hide and return with the next show.
	/// </summary>
	private void SetAllEffects(bool _enabled)
	{
		CameraImageEffect[] all = GetEffects();
		for (int i = 0; i < all.Length; i++)
		{
			all[i].enabled = _enabled;
		}
	}

	// show

	public void ShowAnalogGlitch20Effect() { analogGlitch20.enabled = true; }
	/// <summary>
	/// Color correction, contrast and bloom have no single show, so once one of them is switched
	/// off, only ShowAllEffects or AwakeEffects turns it on again.
	/// </summary>
	public void ShowAnalogGlitchEffect() { analogGlitch.enabled = true; }
	public void ShowDigitalGlitchEffect() { digitalGlitch.enabled = true; }
	public void ShowNoiseAndGrainEffect() { noiseAndGrain.enabled = true; }
	public void ShowNoiseAndScratchesEffect() { noiseAndScratches.enabled = true; }
	public void ShowRetroPixelProEffect() { retroPixelPro.enabled = true; }
	public void ShowVideoGlitchNoiseDigitalEffect() { videoGlitchNoiseDigital.enabled = true; }
	public void ShowVideoGlitchOldTapeEffect() { videoGlitchOldTape.enabled = true; }
	public void ShowVideoGlitchOldTVEffect() { videoGlitchOldTV.enabled = true; }
	public void ShowVideoGlitchShiftEffect() { videoGlitchShift.enabled = true; }
	public void ShowVideoGlitchSpectrumOffsetEffect() { videoGlitchSpectrumOffset.enabled = true; }
	public void ShowVideoGlitchSpectrumOffsetMaskEffect() { videoGlitchSpectrumOffsetMask.enabled = true; }
	public void ShowVignetteAndChromaticAberrationEffect() { vignetteAndChromaticAberration.enabled = true; }

	// hide

	public void HideAnalogGlitch20Effect() { analogGlitch20.enabled = false; }
	public void HideAnalogGlitchEffect() { analogGlitch.enabled = false; }
	/// <summary>
	/// Bloom has no single hide either; it changes only through the all-effect methods.
	/// </summary>
	public void HideColorCorrectionCurvesEffect() { colorCorrectionCurves.enabled = false; }
	public void HideContrastEnhanceEffect() { contrastEnhance.enabled = false; }
	public void HideDigitalGlitchEffect() { digitalGlitch.enabled = false; }
	public void HideNoiseAndGrainEffect() { noiseAndGrain.enabled = false; }
	public void HideNoiseAndScratchesEffect() { noiseAndScratches.enabled = false; }
	public void HideRetroPixelProEffect() { retroPixelPro.enabled = false; }
	public void HideVideoGlitchNoiseDigitalEffect() { videoGlitchNoiseDigital.enabled = false; }
	public void HideVideoGlitchOldTapeEffect() { videoGlitchOldTape.enabled = false; }
	public void HideVideoGlitchOldTVEffect() { videoGlitchOldTV.enabled = false; }
	public void HideVideoGlitchShiftEffect() { videoGlitchShift.enabled = false; }
	public void HideVideoGlitchSpectrumOffsetEffect() { videoGlitchSpectrumOffset.enabled = false; }
	public void HideVideoGlitchSpectrumOffsetMaskEffect() { videoGlitchSpectrumOffsetMask.enabled = false; }
	public void HideVignetteAndChromaticAberrationEffect() { vignetteAndChromaticAberration.enabled = false; }

	// settings

	public CameraImageEffect GetAnalogGlitch20Effect() { return analogGlitch20; }
	/// <summary>
	/// Each getter returns the live effect object rather than a copy, so a hidden effect can still
	/// be given settings, and they apply once it is shown.
	/// </summary>
	public CameraImageEffect GetAnalogGlitchEffect() { return analogGlitch; }
	public CameraImageEffect GetBloomOptimizedEffect() { return bloomOptimized; }
	public CameraImageEffect GetDigitalGlitchEffect() { return digitalGlitch; }
	public CameraImageEffect GetNoiseAndGrainEffect() { return noiseAndGrain; }
	public CameraImageEffect GetNoiseAndScratchesEffect() { return noiseAndScratches; }
	public CameraImageEffect GetRetroPixelProEffect() { return retroPixelPro; }
	public CameraImageEffect GetVideoGlitchNoiseDigitalEffect() { return videoGlitchNoiseDigital; }
	public CameraImageEffect GetVideoGlitchOldTapeEffect() { return videoGlitchOldTape; }
	public CameraImageEffect GetVideoGlitchShiftEffect() { return videoGlitchShift; }
	public CameraImageEffect GetVideoGlitchSpectrumOffsetEffect() { return videoGlitchSpectrumOffset; }
	public CameraImageEffect GetVignetteAndChromaticAberrationEffect() { return vignetteAndChromaticAberration; }
}
