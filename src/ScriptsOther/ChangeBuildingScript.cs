/*
 * Drives the previous and next buttons that cycle the selection through buildings of one type and
 * then through a list of bonus building types, scrolling the camera to each and opening its
 * window. Initialize sets the type, the window and the bonus list, and Start attaches the click
 * delegates. A click walks regular buildings when BarracksManager reports a selected id, and bonus
 * entries when it returns -1. RefreshText rebuilds the label and shows the arrows only when more
 * than one finished building exists.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class ChangeBuildingScript : MonoBehaviour {
	public ButtonScript[] previousBuilding;
	public ButtonScript[] nextBuilding;
 
	public TextBoxWidthScript labelTextBox;
    public bool setTextAsWindowTitle;

	Building.BUILDING_TYPE bType;
	
	WindowType windowToReopen;
	
	CommonData commonData;

	/// <summary>
	/// A reference type, so scripts initialized from one another share a single bonusIterator and
	/// move through the bonuses together.
	/// </summary>
	class CommonData {
		public BonusRotationPair[] bonusRotation = null;
		public int bonusIterator = 0;
		
		public BonusRotationPair CurrentBonus { get { return bonusRotation[bonusIterator]; } }
	}

	public void Initialize(Building.BUILDING_TYPE bType, WindowType windowToReopen, params BonusRotationPair[] bonusRotation) {
		this.bType = bType;
		this.windowToReopen = windowToReopen;

		commonData = new CommonData {
			bonusRotation = bonusRotation,
			bonusIterator = 0
		};
	}
	
	/// <summary>
	/// Copies the reference to commonData, so the source script must already be initialized, and
	/// later changes to bonusIterator through either script show in both.
	/// </summary>
	public void Initialize(ChangeBuildingScript scriptWithTheSameRotation) {
		bType = scriptWithTheSameRotation.bType;
		windowToReopen = scriptWithTheSameRotation.windowToReopen;
		commonData = scriptWithTheSameRotation.commonData;
	}
	
	/// <summary>
	/// Title mode takes priority; with it off and no labelTextBox, the value is dropped.
	/// </summary>
	private string Text {
        set {
            if (setTextAsWindowTitle) {
                GenericWindowPrefabProperties.Instance.title.SetText(value);
                GenericWindowPrefabProperties.Instance.title.RenderText();
            } else if (labelTextBox != null) {
                labelTextBox.Text = value;
            }
        }
	}

	public void RefreshText() {
		int count = 0;
		int displayableCount = 0;

		HashSet<Building> buildingsOfThisType = Map.ListAllBuildingsByType(bType);

		foreach(Building building in buildingsOfThisType) {
			if(!building.IsUnderConstruction) {
				count++;
			}
		}
		
		// Adds finished buildings of every bonus type; for example, one finished building of this
		// type plus one bonus building gives 2, which shows the arrows.
		foreach(BonusRotationPair bonusPair in commonData.bonusRotation) {
			HashSet<Building> allBldWithType = Map.ListAllBuildingsByType(bonusPair.BuildingType);
			foreach(Building bld in allBldWithType) {
				if(!bld.IsUnderConstruction) {
					displayableCount++;
				}
			}
		}

		displayableCount += count;

		// With nothing selected, the numeral is count + bonusIterator + 1, so 3 finished buildings
		// and bonusIterator 0 give "IV".
		int id = BarracksManager.SelectedBuildingToID();
		if(id == -1) Text = Translate.Simple(BuildingConfig.Load(bType).name) + " " + SpecialMath.ToRoman(count + commonData.bonusIterator + 1);
		else Text = Translate.Simple(BuildingConfig.Load(bType).name) + " " + SpecialMath.ToRoman(id + 1);

		if(displayableCount > 1) {
			foreach(ButtonScript btn in nextBuilding) btn.gameObject.SetActive(true);
			foreach(ButtonScript btn in previousBuilding) btn.gameObject.SetActive(true);
		} else {
			foreach(ButtonScript btn in nextBuilding) btn.gameObject.SetActive(false);
			foreach(ButtonScript btn in previousBuilding) btn.gameObject.SetActive(false);
		}
	}

	void Start () {
		SimpleDelegate prev = delegate {
			int AmountOf4stores = BarracksManager.GetBuildingCount(bType);
			
			int id = BarracksManager.SelectedBuildingToID();
			if(id == -1) {
				// wartosc -1 mowi sama za siebie, nic nie jest zaznaczoone, to czas na iteracje po specyfikacjach 
				
				commonData.bonusIterator--;
				
				// Going below the first bonus resets the cursor to the last bonus and jumps to the
				// last regular index, without skipping buildings under construction.
				if(commonData.bonusIterator < 0) {
					commonData.bonusIterator = commonData.bonusRotation.Length - 1;
					ShowBasicRotation(AmountOf4stores-1);
				} else {
					ShowBonusRotation(false);
				}
			} else { //w przecwinym wypadku musimy sprawdzic czy nie nadszedl czas na sprawdzenie bonusow
				
				// Steps back past buildings under construction and stops at a finished one or
				// where the lookup returns null.
				do id--; while (BarracksManager.GetBuildingByArrayID(id, bType) != null && BarracksManager.GetBuildingByArrayID(id, bType).IsUnderConstruction);
				
				if(id < 0)
				{
					// With no bonuses, wraps to the highest index and walks down past buildings
					// under construction.
					if(commonData.bonusRotation.Length == 0) { //no more bonus, no problem
						id = AmountOf4stores-1;
						while(BarracksManager.GetBuildingByArrayID(id, bType) != null && BarracksManager.GetBuildingByArrayID(id, bType).IsUnderConstruction) id--;
						ShowBasicRotation(id);
					} else { //so, we can rotate by bonus
						commonData.bonusIterator = commonData.bonusRotation.Length - 1;
						ShowBonusRotation(false);
					}
				} else {
					ShowBasicRotation(id);
				}
			}
		};
		SimpleDelegate next = delegate {
			int AmountOf4stores = BarracksManager.GetBuildingCount(bType);
			int id = BarracksManager.SelectedBuildingToID();
			if(id == -1) {
				// wartosc -1 mowi sama za siebie, nic nie jest zaznaczoone, to czas na iteracje po specyfikacjach 
				
				commonData.bonusIterator++;
				
				// Going past the last bonus resets the cursor to 0 and returns to regular index 0.
				if(commonData.bonusIterator >= commonData.bonusRotation.Length) {
					commonData.bonusIterator = 0; //ustawiamy na pierwszy mozliwy bonus
					ShowBasicRotation(0);
				} else {
					ShowBonusRotation(true);
				}
			} else { //w przecwinym wypadku musimy sprawdzic czy nie nadszedl czas na sprawdzenie bonusow
				
				// Steps forward past buildings under construction and stops at a finished one or
				// where the lookup returns null.
				do id++; while (BarracksManager.GetBuildingByArrayID(id, bType) != null && BarracksManager.GetBuildingByArrayID(id, bType).IsUnderConstruction);
				
				if(id >= AmountOf4stores) 
				{
					if(commonData.bonusRotation.Length == 0) { //no more bonus, no problem
						id = 0;
						while(BarracksManager.GetBuildingByArrayID(id, bType) != null && BarracksManager.GetBuildingByArrayID(id, bType).IsUnderConstruction) id++;
						ShowBasicRotation(id);
					} else { //so, we can rotate by bonus
						commonData.bonusIterator = 0;
						ShowBonusRotation(true);
					}
				} else {
					ShowBasicRotation(id);
				}
			}
		};
		
		// All buttons in an array share one delegate, so any of them moves the same cursor.
		foreach(ButtonScript btn in previousBuilding) btn.OnClickMethod = prev;
		foreach(ButtonScript btn in nextBuilding) btn.OnClickMethod = next;
	}

	void ShowBasicRotation(int theID) {
		// The returned position is cast to whole tile coordinates for the camera.
		Vector3 buildingPosition = BarracksManager.SelectBuildingByID(bType, theID);
		DraggableCamera.ScrollCameraToTile((int) buildingPosition.x, (int) buildingPosition.y);
		WindowManager.OpenWindow(windowToReopen);
	}
	
	void ShowBonusRotation(bool plus) {
		Building building = Map.FindFirstBuildingByType(commonData.CurrentBonus.BuildingType);
		// With no building of the current bonus type on the map, falls back to the regular
		// rotation: the first index when moving forward, the last when moving back.
		if(building == null) {
			if(plus) {
				ShowBasicRotation(0);
			} else {
				ShowBasicRotation(BarracksManager.GetBuildingCount(bType) - 1);
			}
		} else {
			// Selection uses SavedPosition while the camera scrolls to Position.
			Map.SelectBuilding((int) building.SavedPosition.x, (int) building.SavedPosition.y);
			Vector3 buildingPosition = building.Position;
			DraggableCamera.ScrollCameraToTile((int)buildingPosition.x, (int) buildingPosition.y);
			WindowManager.OpenWindow(commonData.CurrentBonus.WindowType);
		}
	}
}
