/*
 * Provides one row in QuickUpgradeWindow for a building whose progress bar is running. The row
 * shows a preview, level, name, remaining time and progress. Its three buttons first scroll to and
 * select the building, then open the info window, trigger the premium finish, or close the window.
 * Initialize must run first; Update refreshes every frame and tells the parent window once the bar
 * is hidden.
 */
using UnityEngine;

public class QuickFinishEntryScript : MonoBehaviour {
	public CatlikeCoding.TextBox.TextBox levelLabel;
	public CatlikeCoding.TextBox.TextBox infoLabel;
	public TextBoxWidthScript nameLabel;
	public ButtonScript infoButton;
	public ButtonScript finishButton;
	public ButtonScript showButton;
	public ProgressBarShaderScript progressScript;
	public GameObject placeholderFrame;

	private Building building;
	private QuickUpgradeWindow parentWindow;

	/// <summary>
	/// Wires the buttons, builds a half-scale preview offset by the prefab's shopOffset, and
	/// applies the CLIP_Y material to the row. Labels get the matching clipY tag and the bar
	/// foreground gets CLIP_XY.
	/// </summary>
	public void Initialize(Building building, QuickUpgradeWindow parentWindow) {
		this.parentWindow = parentWindow;
		nameLabel.style = "clipy";
		this.building = building;
		infoButton.OnClickMethod = OnClickInfo;
		finishButton.OnClickMethod = OnClickFinish;
		showButton.OnClickMethod = OnClickShow;

		BuildingPrefab prefab = new BuildingPrefab(building.Type, building.UpgradeLevel, placeholderFrame.transform, true);
		prefab.GetTransform().localPosition = (Vector3)prefab.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset + new Vector3(0, -0.4f, -0.07f);
		prefab.GetTransform().localScale = new Vector3(0.5f, 0.5f, 1);

		SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		levelLabel.SetText("<clipY>"+building.UpgradeLevel.ToString());
		levelLabel.RenderText();
		nameLabel.SetText("<clipY>"+building.TranslatedName);

		progressScript.foreground.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_XY);

		// Runs Update once immediately, so the first frame already shows the time and progress.
		Update();
	}

	private void Update() {
		// Update does nothing while the row has no building, that is, before Initialize.
		if (building==null) {
			return;
		}
		infoLabel.SetText("<clipY>"+building.GetFormatedBuildingTime());
		infoLabel.RenderText();
		progressScript.Percent = building.GetBarPercent();
		if (!building.IsBarVisible) {
			// Called on every frame in which the bar is hidden, so the parent can get repeated
			// calls.
			parentWindow.NotifyAboutFinish(this);
		}
	}

	/// <summary>
	/// Position drives the camera scroll, while SavedPosition drives the selection.
	/// </summary>
	private void OnClickInfo() {
		DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
		Map.SelectBuilding((int)building.SavedPosition.x, (int)building.SavedPosition.y);
		WindowManager.OpenWindow(WindowType.INFO);
	}

	private void OnClickFinish() {
		DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
		Map.SelectBuilding((int)building.SavedPosition.x, (int)building.SavedPosition.y);
		// UsePremiumButtonScript.Click runs after the selection made just above.
		UsePremiumButtonScript.Click();
	}

	private void OnClickShow() {
		DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
		Map.SelectBuilding((int)building.SavedPosition.x, (int)building.SavedPosition.y);
		WindowManager.CloseWindow(false, true);
	}

	/// <summary>
	/// Write-only; enables or disables all three buttons together.
	/// </summary>
	public bool SetClickAllowed {
		set {
			infoButton.SetClickAllowed = value;
			finishButton.SetClickAllowed = value;
			showButton.SetClickAllowed = value;
		}
	}
}
