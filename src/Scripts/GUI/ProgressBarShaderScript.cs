using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// A progress bar whose foreground is cut by its shader: the filled part, 0..1, is handed to the foreground's material through a property block.
/// </summary>
public class ProgressBarShaderScript : MonoBehaviour, ProgressBarInterface {

	public const string PERCENT_X_PROPERTY = "_PercentX";
	public const string PERCENT_Y_PROPERTY = "_PercentY";

	/// <summary>
	/// The object whose material shows the filled part.
	/// </summary>
	public GameObject foreground;

	/// <summary>
	/// Optional text on the bar.
	/// </summary>
	public TextBox textBox;

	/// <summary>
	/// Is the bar touched through the GUI camera (else through the main camera)?
	/// </summary>
	public bool useGUICamera;

	/// <summary>
	/// Does the bar fill from left to right (else from bottom to top)?
	/// </summary>
	public bool useLR = true;

	private float percent;

	public virtual float Percent {
		get {
			return percent;
		}
		set {
			percent = value;
			Refresh();
		}
	}

	public GameObject Foreground {
		get {
			return foreground;
		}
	}

	public string Text {
		get {
			return textBox.GetCurrentText();
		}
		set {
			textBox.SetTextWithRender(value);
		}
	}

	/// <summary>
	/// Hands the filled part to the foreground's shader again.
	/// </summary>
	public void Refresh() {
		SetProperty(foreground != null ? foreground : gameObject, useLR ? PERCENT_X_PROPERTY : PERCENT_Y_PROPERTY, Mathf.Clamp01(percent));
	}

	/// <summary>
	/// Clips the whole bar to a vertically scrolled area.
	/// </summary>
	public void SetVerticalShaderProperties(float top, float bottom) {
		foreach(Renderer rend in GetComponentsInChildren<Renderer>(true)) {
			SetProperty(rend, "_CLIP_TOP", top);
			SetProperty(rend, "_CLIP_DOWN", bottom);
		}
	}

	protected static void SetProperty(GameObject target, string property, float value) {
		Renderer rend = target.GetComponent<Renderer>();
		if(rend != null) {
			SetProperty(rend, property, value);
		}
	}

	private static void SetProperty(Renderer rend, string property, float value) {
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		rend.GetPropertyBlock(block);
		block.SetFloat(property, value);
		rend.SetPropertyBlock(block);
	}

	private void Update() {
		ChildUpdate();
	}

	/// <summary>
	/// Called every frame, for bars that do more than show a value.
	/// </summary>
	protected virtual void ChildUpdate() {
	}
}
