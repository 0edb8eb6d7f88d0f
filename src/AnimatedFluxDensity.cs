/*
 * Shows a jittering number between about 120.1 and 120.9 followed by the localized "jansky" unit.
 * fluxReset periodically restarts flux with a new random value and scale, and the label is
 * rewritten every frame.
 */
using UnityEngine;
using TMPro;


// small utility script
// used for animating flux density string
public class AnimatedFluxDensity : MonoBehaviour
{
	TextMeshProUGUI fluxText;
	Timer flux = Timer.NewTimer();
	Timer fluxReset = Timer.NewTimer();

	private void Start()
	{
		fluxText = GetComponent<TMPro.TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		fluxReset.Reset(Utils.RandFloat(0.5f, 1.0f));
		flux.Reset(Utils.RandFloat(120.1f, 120.9f));
		flux.SetScale(0.3f);

		// Unity runs OnEnable before Start, so fluxText can still be null here, which the check in
		// Update guards against.
		Update();
	}

	private void Update()
	{
		if (fluxReset.Fired())
		{
			fluxReset.Reset(Utils.RandFloat(0.5f, 0.6f));
			flux.Reset(Utils.RandFloat(120.1f, 120.9f));
			flux.SetScale(0.5f);
		}

		if (fluxText)
			fluxText.SetText(flux.GetCurrentValue().ToString("n2") + " " + Strings.Instance.GetString("jansky"));
	}
}
