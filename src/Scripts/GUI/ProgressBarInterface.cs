using UnityEngine;

/// <summary>
/// A progress bar that SimpleHealthBar drives: its filled part in percent (0..1) and the object that shows it.
/// </summary>
public interface ProgressBarInterface {
	float Percent { get; set; }
	GameObject Foreground { get; }
}
