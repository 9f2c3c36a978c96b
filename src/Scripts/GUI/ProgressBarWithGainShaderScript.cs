using UnityEngine;

/// <summary>
/// A shader progress bar that also shows a gain: a second filled part, drawn behind the first, up to where the value will go.
/// </summary>
public class ProgressBarWithGainShaderScript : ProgressBarShaderScript {

	public const string GAIN_PERCENT_PROPERTY = "_GainPercent";

	private float gainPercent;

	public float GainPercent {
		get {
			return gainPercent;
		}
		set {
			gainPercent = value;
			SetProperty(foreground != null ? foreground : gameObject, GAIN_PERCENT_PROPERTY, Mathf.Clamp01(gainPercent));
		}
	}
}
