/*
 * Shows a modal permissions prompt that pauses game time while open; accepting unpauses, removes
 * the dialog and opens the app's details screen, while cancelling quits.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class AndroidPermissionsDialogWindow : MonoBehaviour {
	public ButtonScript accept;
	public ButtonScript cancel;
	public TextBoxWidthScript title;
	public TextBox body;

	public void Initialize() {
		gameObject.SetActive(true);
		// The old scale is captured by the accept closure, so unpausing restores whatever speed
		// was active before.
		float prevTimeScale = Time.timeScale;
		Time.timeScale = 0;

		title.SetText(Translate.Simple("Permissions.Title"));
		body.SetTextWithRender(Translate.Simple("Permissions.Body"));

		accept.OnClickMethod = delegate() {
			Time.timeScale = prevTimeScale;
			Destroy(gameObject);
			AndroidHelper.OpenApplicationDetails(true);
		};

		cancel.OnClickMethod = delegate() {
			Application.Quit();
		};
	}
}
