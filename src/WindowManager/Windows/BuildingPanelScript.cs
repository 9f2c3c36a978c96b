/*
 * Row of four shortcut buttons for the army camp, training hall, magic and mercenary windows. Show
 * highlights the button that matches the open or given window, or hides the row. CheckBuildings
 * then enables each other button only when its building exists and is finished. Clicking a button
 * selects that building on the map, scrolls the camera to it and swaps the open window.
 */
using UnityEngine;

public class BuildingPanelScript : MonoBehaviour
{
	public ButtonScript armyCampButton,trainingHallButton,magicButton,mercenaryButton;
	
	/// <summary>
	/// Found lazily by CheckBuildings; a null result is searched for again on the next call.
	/// </summary>
	private	Building acBuilding,thBuilding,mBuilding;
	private ButtonScript selected;

	private void Start()
	{
		armyCampButton.OnClickMethod=()=>SelectBuilding(WindowType.HIRE,acBuilding);
		trainingHallButton.OnClickMethod=()=>SelectBuilding(WindowType.TRAINING_DETAILS,thBuilding);
		magicButton.OnClickMethod=()=>SelectBuilding(WindowType.MAGIC,mBuilding);
		// The mercenary button uses the training camp building, the same one as the training hall
		// button.
		mercenaryButton.OnClickMethod=()=>SelectBuilding(WindowType.MERCENARY_DETAILS,thBuilding);
	}

	private void SelectBuilding(WindowType wType,Building b)
	{
		// The building's saved position, truncated to ints, is used as the tile.
		Map.SelectBuilding((int)b.SavedPosition.x,(int)b.SavedPosition.y);
		DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x,(int)b.SavedPosition.y,false);
		WindowManager.CloseWindow();
		WindowManager.OpenWindow(wType);
		MapController.ForceUserSelectedNewBuilding();
	}

	public void Show(WindowType wType=WindowType.BLANK)
	{
		WindowType topWindow=WindowManager.CurrentWindow;
		if(wType!=WindowType.BLANK)
		{
			topWindow=wType;
		}
		switch(topWindow)
		{
		case WindowType.HIRE:
			SelectButton(armyCampButton);
			break;
		case WindowType.UNITINFO:
			// Unit info opened from the training hall keeps that button lit; otherwise the army
			// camp button is lit.
			SelectButton((WindowManager.TopStackType==WindowType.TRAINING_DETAILS) ? trainingHallButton : armyCampButton);
			break;
		case WindowType.MERCENARY_RECRUIT:
		case WindowType.MERCENARY_DETAILS:
			SelectButton(mercenaryButton);
			break;
		case WindowType.MAGIC:
		case WindowType.MAGIC_DETAILS:
			SelectButton(magicButton);
			break;
		case WindowType.TRAINING_DETAILS:
			SelectButton(trainingHallButton);
			break;

		default:
			gameObject.SetActive(false);
			break;
		}

		// Runs after SelectButton, so the new selection is skipped and the previously selected
		// button is restored to its normal state.
		CheckBuildings();
	}

	private void SelectButton(ButtonScript button)
	{
		if(selected!=button)
		{
			// The selected button is shown disabled with a glow and the default material, so it is
			// not desaturated like the unavailable buttons.
			button.Disable(Color.white);
			GlowScript.CreateGlow(button.gameObject,GlowScript.GLOW_TYPE.BUILDING_ICON);
			button.GetComponent<Renderer>().sharedMaterial=ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			selected=button;
		}
		gameObject.SetActive(true);
	}

	private void CheckBuildingButton(Building building,ButtonScript button)
	{
		if(selected!=button)
		{
			GlowScript.DeleteGlow(button.gameObject);
			// A building still under construction counts as unavailable, and its button gets the
			// desaturation material.
			if(building!=null && !building.IsUnderConstruction)
			{
				button.Enable();
				button.GetComponent<Renderer>().sharedMaterial=ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			}
			else
			{
				button.Disable(Color.white);
				button.GetComponent<Renderer>().sharedMaterial=ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
			}
		}
	}

	public void CheckBuildings()
	{
		if(acBuilding==null)
		{
			acBuilding=Map.FindFirstBuildingByType(Building.BUILDING_TYPE.BARRACKS);
		}
		if(mBuilding==null)
		{
			mBuilding=Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAGIC_SHOP);
		}
		if(thBuilding==null)
		{
			thBuilding=Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
		}

		CheckBuildingButton(acBuilding,armyCampButton);
		CheckBuildingButton(mBuilding,magicButton);
		CheckBuildingButton(thBuilding,mercenaryButton);
		CheckBuildingButton(thBuilding,trainingHallButton);
	}
}
