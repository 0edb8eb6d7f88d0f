/*
 * Switches which of two markers is active as lroc2 moves along its path, recolours both paths to
 * match and broadcasts each change. activeLrocIndex is 0 while lroc2 is active and 1 while lroc3
 * is.
 */
using UnityEngine;

public class LROCSManager : MonoBehaviour {

	public LROCManager lroc2;
	public LROCManager lroc3;

	public Color activePathColor;
	public Color inactivePathColor;

	public WireframeCircle pathLroc2;
	public WireframeCircle pathLroc3;

	public TelemetryCanvasFlicker telemetryCanvasFlicker;

    int activeLrocIndex = 0;

	void Start() {
		lroc2.Activate();
		lroc3.Deactivate();
	}

	public bool Lroc02Active() {
		return lroc2.IsActive();
	}

	public void Update() {

        // Switches to lroc3 when lroc2 passes z -8 moving toward +z, and back only below -6.5
        // moving toward -z. The index check makes each switch broadcast once.
        if(lroc2.GetPosition().z > -8f && lroc2.GetDeltaZ() > 0) {
			if(activeLrocIndex == 0) {
				pathLroc2.color = inactivePathColor;
				pathLroc3.color = activePathColor;
				lroc2.Deactivate();
				lroc3.Activate();
                activeLrocIndex = 1;

				EventManager.Instance.BroadcastEvent("OnTransmissionChangedToLROC03");
			}
        }
        else if(lroc2.GetPosition().z < -6.5f && lroc2.GetDeltaZ() < 0 && activeLrocIndex == 1) {
            pathLroc2.color = activePathColor;
            pathLroc3.color = inactivePathColor;
            lroc2.Activate();
            lroc3.Deactivate();
            activeLrocIndex = 0;

			EventManager.Instance.BroadcastEvent("OnTransmissionChangedToLROC02");
        }

		// Every frame, both paths keep their switched colour but take their alpha from the
		// telemetry flicker.
		Color lroc2Color = pathLroc2.color;
		lroc2Color.a = telemetryCanvasFlicker.GetAlpha();

		Color lroc3Color = pathLroc3.color;
		lroc3Color.a = telemetryCanvasFlicker.GetAlpha();

		pathLroc2.color = lroc2Color;
		pathLroc3.color = lroc3Color;
	
	}
}
