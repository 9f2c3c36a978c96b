using UnityEngine;

/// <summary>
/// A progress bar that shows the filled part, 0..1, by scaling its foreground along x (the foreground's pivot is on its left edge).
/// </summary>
public class ProgressBarScript : MonoBehaviour, ProgressBarInterface {

	public GameObject foreground;

	private float percent = 1f;
	private float fullScaleX;
	private bool measured;

	public float Percent {
		get {
			return percent;
		}
		set {
			percent = value;
			if(!measured) {
				fullScaleX = foreground.transform.localScale.x;
				measured = true;
			}
			Vector3 scale = foreground.transform.localScale;
			scale.x = fullScaleX * Mathf.Clamp01(percent);
			foreground.transform.localScale = scale;
		}
	}

	public GameObject Foreground {
		get {
			return foreground;
		}
	}
}
