/*
 * Provides one row for a building taken from Map.ShortestBuilding: a 0.6-scale preview, level,
 * name, a translated reason and a time. Every button first scrolls to and selects the building.
 * Then the info window opens, the upgrade window opens with a return flag set, or the window
 * closes. All text is set once in Initialize; the row has no per-frame refresh.
 */
using UnityEngine;

public class QuickUpgradeEntryScript : MonoBehaviour {
	public CatlikeCoding.TextBox.TextBox levelLabel;
	public CatlikeCoding.TextBox.TextBox infoLabel;
	public TextBoxWidthScript nameLabel;
	public ButtonScript infoButton;
	public ButtonScript upgradeButton;
	public ButtonScript showButton;
	public GameObject placeholderFrame;

	private Building building;
	
	public void Initialize(Map.ShortestBuilding sb) {
		nameLabel.style = "clipy";
		building = sb.building;
		infoButton.OnClickMethod = OnClickInfo;
		upgradeButton.OnClickMethod = OnClickUpgrade;
		showButton.OnClickMethod = OnClickShow;

		BuildingPrefab prefab = new BuildingPrefab(sb.building.Type, sb.building.UpgradeLevel, placeholderFrame.transform, true);
		prefab.GetTransform().localPosition = (Vector3)prefab.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset + new Vector3(0, -0.4f, -0.07f);
		prefab.GetTransform().localScale = new Vector3(0.6f, 0.6f, 1);

		SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		levelLabel.SetText("<clipY>"+building.UpgradeLevel.ToString());
		levelLabel.RenderText();
		nameLabel.SetText("<clipY>"+building.TranslatedName);
		// The translation key is "QuickUpgrade." plus the enum name. For TOWN_HALL, {0} becomes
		// the translated main-building name.
		string infoText = Translate.Simple("QuickUpgrade."+sb.info.ToString());

		if (sb.info == Map.ShortestBuildingInfo.TOWN_HALL) {
			infoText = infoText.Replace("{0}", Translate.Simple(BuildingConfig.Load(Building.BUILDING_TYPE.MAIN_BUILDING).name));
		}

			
		// READY uses the clipY style and other reasons use brownClipY. A new line then holds
		// sb.time formatted by SpecialMath.FormatNoZeros.
		infoLabel.SetText((sb.info==Map.ShortestBuildingInfo.READY?"<clipY>":"<brownClipY>")+infoText+"</><clipY>\n"+SpecialMath.FormatNoZeros(sb.time));
		infoLabel.RenderText();
	}

	private void OnClickInfo() {
		DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
		Map.SelectBuilding((int)building.SavedPosition.x, (int)building.SavedPosition.y);
		WindowManager.OpenWindow(WindowType.INFO);
	}

	private void OnClickUpgrade() {
		DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
		Map.SelectBuilding((int)building.SavedPosition.x, (int)building.SavedPosition.y);
		// The flag is set before the upgrade window opens, so that window can read it.
		UpgradeButtonScript.returnToQuickUpgrade = true;
		WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE);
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
			upgradeButton.SetClickAllowed = value;
			showButton.SetClickAllowed = value;
		}
	}
}
