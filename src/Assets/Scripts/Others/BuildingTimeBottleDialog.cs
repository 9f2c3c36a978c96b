using GameSparks.Api.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingTimeBottleDialog : MonoBehaviour {

	private const float SPACE_BETWEEN = 0.25f;

    // scene
    public GUIWrapPanel buttonsWrapper;
    public ButtonScript closeButton; 

    public ButtonScript switchButton;
    public CatlikeCoding.TextBox.TextBox switchLabel;

    // labels 
    public TextBoxWidthScript title;
    public TextBoxWidthScript info;

    // the list with the labels
    List<BuildingTimeButtonScript> buildings;
    Bottle bottle;

    bool showFarms = false;

    // the label prefab handle
    GameObject srcPrefab;
    
    // create results list
    public void Activate()
    {
        title.SetText(Translate.Simple("BuildingTimeBottleDialog.Title"));		

        // create label list
        buildings = new List<BuildingTimeButtonScript>();
        // load label prefab
		srcPrefab = Resources.Load<GameObject>("GUI/Prefabs/BuildingTimeButton");

        // init button
        closeButton.OnClickMethod = () => { Hide(false); };

        // hide the dialog
        Hide(true);
		// put at right position
		gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 2.5f);

		switchButton.OnClickMethod = () => {
			showFarms = showFarms ? false : true;
			Show(bottle);
		};
    }
    // removes all labels
    void ClearButtons()
    {
        // delete all labels from scene
        foreach (var button in buildings)
        {
            Destroy(button.gameObject);
        }
        // clear the list
        buildings.Clear();
    }

    // reads construction dictionary and creates a new button 
    // for each building under construction
    public void RefreshLabels(HashSet<Building> buildingsUC)
    {
        ClearButtons();
       
        // scene buttons are created from top to bottom (first is most up, last ist most down)
        // we want to create the first building from:
        float start = -(buildingsUC.Count) / 2;

        // since we are using ints the buildings are off by 0.5 if there is a EVEN number of buildings
        if(buildingsUC.Count % 2 == 0)
        {
            start += 0.5f;
        }

        // create buttons ordered by remaining time
		foreach (var building in buildingsUC.OrderBy(b => b.GetRemainingBuildingTime()))
        {
			// create button
			var buttonObj = ((GameObject) GameObject.Instantiate(srcPrefab)).GetComponent<BuildingTimeButtonScript>();
            buttonObj.SetBottle(bottle);
            buttonObj.SetBuilding(building);

			buttonObj.transform.parent = buttonsWrapper.transform;
            // resize the label and replace them


			buttonObj.transform.localScale = buildingsUC.Count > 5 ? new Vector3(0.9f,0.9f, 0.9f): new Vector3(1.25f,1.25f,1.25f);
			buttonObj.transform.localPosition = Vector3.zero;
			
			// iterate y-value
            start += 1.0f;
            // add to the list
            buildings.Add(buttonObj);
        }

        buttonsWrapper.Refresh();
    }
    // show the dialog
    public void Show(Bottle bottle)
    {
		var buildingsUC = new HashSet<Building>();

		switchButton.gameObject.SetActive(false);
		var bUC = Map.ListBuildingsUnderConstruction();
		var fGC = Map.ListFarmsGrowingCrops();

		if(bUC.Count > 0 && fGC.Count > 0)
		{
			switchButton.gameObject.SetActive(true);

			buildingsUC = showFarms ? fGC : bUC;
		}
		else if(bUC.Count > 0)
		{
			buildingsUC = bUC;
			showFarms = false;
		}
		else if(fGC.Count > 0)
		{
			buildingsUC = fGC;
			showFarms = true;
		}

		switchLabel.SetTextWithRender(Translate.Simple(showFarms ? "BuildingTimeBottleDialog.Building" : "BuildingTimeBottleDialog.Farming"));

		if (buildingsUC.Count > 0)
		{
            // make window not scrollable
            ElementManager.Get<BottleWindow>("WindowType." + WindowType.BOTTLES).EnableScroll(false);

			this.bottle = bottle;

			gameObject.SetActive(true);

			RefreshLabels(buildingsUC);

            // set information about the effect of the speed up
            if (bottle == Bottle.BUILDING_TIME)
                info.SetText(Translate.Var("BuildingTimeBottleDiaLogOld.Info", "" + BottleManager.GetBottleValue(bottle)));
            else
                info.SetText(Translate.Var("BuildingTimeBottleDiaLogOld.Info2", SpecialMath.FormatNoZeros(BottleManager.GetBottleValue(bottle))));
		}
		else
		{		
			DialogWindow.AddMessage(
					Translate.Simple("Dialog.NoBuildingsTitle"),
					Translate.Simple("Dialog.NoBuildingsBody"),
					null,
					false,
					null,
					null,
					bottle
					);
		}
    }
	// hide the dialog
	public void Hide(bool initialHide)
	{
        if(!initialHide)
        {
            var winB = ElementManager.GetIfContains<BottleWindow>("WindowType." + WindowType.BOTTLES);

            if (winB != null)
            {
                winB.EnableScroll(true);
            }
        }
        

        gameObject.SetActive(false);
		ClearButtons();       
	}
}
