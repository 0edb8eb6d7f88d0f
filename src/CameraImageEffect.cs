/// <summary>
/// One camera post effect of an ImageEffectsSelector: whether it is shown, and the settings the
/// game writes to it. Nothing is drawn; the values are only kept. Each effect uses just the few
/// settings its callers name and leaves the others at 0.
/// </summary>
public class CameraImageEffect
{
	public bool enabled = true;

	public float amount;
	public float strength;
	public float intensity;
	public float intensityMultiplier;
	public float grainSize;

	public float _scanLineJitter;
	public float _colorDrift;
	public float _horizontalShake;

	/// <summary>
	/// The analog glitch settings are read under two spellings (the descent and satlink glitches
	/// use the underscore fields, the transmission the plain names). They are one setting each, so
	/// the plain names only pass through to the fields.
	/// </summary>
	public float scanLineJitter
	{
		get { return _scanLineJitter; }
		set { _scanLineJitter = value; }
	}

	public float colorDrift
	{
		get { return _colorDrift; }
		set { _colorDrift = value; }
	}
}
