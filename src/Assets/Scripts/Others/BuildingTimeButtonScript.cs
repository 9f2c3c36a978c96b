using CatlikeCoding.TextBox;
using System;
using UnityEngine;


public class BuildingTimeButtonScript : MonoBehaviour {
    // the label that displays the time
    public TextBoxWidthScript buildingTime;
    // the label that displays the level
    public TextBoxWidthScript buildingLevel;
    // the label that displays the use button name
	public TextBoxWidthScript useLabel;
    // the label that displays the building name
    public TextBox buildingName;

    // the building that this label belongs to 
    Building building;
	Bottle bottle;
    BuildingPrefab buildingIcon;

	public ButtonScript useButton;

	public float Width {
		get {
			// width of the component
			return 1.53f;
		}
	}

    // init
    void Start()
    {
		useLabel.SetText(Translate.Simple("Shop.Use"));
    }

	public void SetBottle(Bottle bottle)
	{
		this.bottle = bottle;
	}

    // set building, refreshing the labels
    public void SetBuilding(Building building)
    {
        this.building = building;

        string nameTMP = Translate.Simple(BuildingConfig.Load(building.Type).name);
        buildingName.SetText("<near>" + nameTMP);
        buildingName.RenderText();

        buildingIcon = new BuildingPrefab(building.Type, building.UpgradeLevel, this.transform, true);
        buildingIcon.GetTransform().position += (Vector3)((BuildingPrefabProperties) buildingIcon.GetTransform().GetComponent("BuildingPrefabProperties")).shopOffset + new Vector3(0.0f, -0.4f, -1.5f);
        buildingIcon.GetTransform().localScale = new Vector3(0.28f, 0.28f, 1.0f);

        if (building.Type == Building.BUILDING_TYPE.FARM)
        {
            Farm farm = building as Farm;

            buildingIcon.prefabGameObject.GetComponent<FlowerController>().StartFarming(farm.GatheredResource, farm.TimeLeft, farm.GS_BuildingID);
        }

		// set the building label to the building´s level
		buildingLevel.SetText(building.UpgradeLevel);
		
		if(building is Farm)
		{
			buildingTime.SetText(SpecialMath.Format((int) ((Farm)building).TimeLeft));
		}
		else
		{
			buildingTime.SetText(building.GetFormatedBuildingTime());
		}
        // create the on click handler for the use button
        useButton.OnClickMethod = () => {

			if(bottle == Bottle.BUILDING_TIME)
			{
				DialogWindow.AddMessage(
					Translate.Simple("BuildingTimeDialog.ConfirmTitle"), 
					Translate.Var("BuildingTimeDialog.ConfirmBody", nameTMP), 
					() => {

						LockItem lockItem = GlobalLock.Create();
						lockItem.text = Translate.Simple("OneMoment");
						lockItem.shieldColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
						lockItem.minimalTime = 0.0f;
	
						GS_Events.RequestEvent(GS_Events.BottleUse, bottle, 1, lockItem, building);

					});
			}
			else
			{
				string timeToEnd;
				string timeAfterUse;
				int lastValue;

				ulong msgID = DialogWindow.AddMessage(
					nameTMP,
					string.Empty,
					() => {
						
						LockItem lockItem = GlobalLock.Create();
						lockItem.text = Translate.Simple("OneMoment");
						lockItem.shieldColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
						lockItem.minimalTime = 0.0f;
						
						GS_Events.RequestEvent(GS_Events.BottleUse, bottle, DialogWindow.GetLastKnownSliderValue, lockItem, this.building);
						
					},
					true,
					null,
					new DialogSliderConfig(){
						minValue = 1, 
						initialValue = 1,
						maxValue = Mathf.Min(BottleManager.GetBottleStack(bottle), Mathf.CeilToInt(((building is Farm) ? (building as Farm).TimeLeft : building.TimeToFinish) / BottleManager.GetBottleValue(bottle)))
					}
				);
				
				
				// calculate needed times and time after use (this.timeAfterUse) - there are buildings and farms
				if(building is Farm)
				{
					timeToEnd = SpecialMath.Format(Mathf.Max(0, (int)((building as Farm).TimeLeft)));
					timeAfterUse = SpecialMath.Format(Mathf.Max(0, (int)((building as Farm).TimeLeft) - BottleManager.GetBottleValue(bottle)));
					lastValue = 1;
				}
				else
				{
					timeToEnd = SpecialMath.Format(Mathf.Max(0, (int)this.building.TimeToFinish));
					timeAfterUse = SpecialMath.Format(Mathf.Max(0, (int)(this.building.TimeToFinish - BottleManager.GetBottleValue(bottle))));
					lastValue = 1;
				}

				// register a new time updater
				AutoUpdateByDelegate.Create(() => {
				
						// still showing
						if(DialogWindow.IsCurrent(msgID))
						{
							// only updatting the text array if the time display has changed 
							// !!! this is important because every modify on a text will result into a new gameobject and needs to be reptioned !!!
							if(CoreScript.NewSecondStarted)
							{
								timeToEnd = SpecialMath.Format(Mathf.Max(0, (building is Farm) ? (int)((building as Farm).TimeLeft) : (int)building.TimeToFinish));
							}

							// only update if time changed 
							if(CoreScript.NewSecondStarted || DialogWindow.GetLastKnownSliderValue != lastValue)
							{
								timeAfterUse = SpecialMath.Format(Mathf.Max(0, ((building is Farm) ? (int)((building as Farm).TimeLeft) : (int)building.TimeToFinish) - (DialogWindow.GetLastKnownSliderValue * BottleManager.GetBottleValue(bottle))));
							}

							// do the real update
							DialogWindow.ModifyCurrentBody( Translate.WithParamsMultiline(
								"BuildingTimeDialog.Confirm.Body",
								timeToEnd, 
								timeAfterUse, 
								DialogWindow.GetLastKnownSliderValue.ToString(),
								SpecialMath.FormatNoZeros(DialogWindow.GetLastKnownSliderValue * BottleManager.GetBottleValue(bottle)))
							);

							// repeat 
							return true;
						}
						
						// stop repeating		
						return false;
					}, 1);
			}

        };
    }

    // update the building time label to display the correct building time
    void Update()
    {
        // only update if its in seconds - no need to refresh this every frame 
        if (building is Farm)
        {
            buildingTime.SetText(SpecialMath.Format((int) ((Farm)building).TimeLeft));
        }
        else if (building.IsBarVisible)
        {
            if(CoreScript.NewSecondStarted)
            {
                buildingTime.SetText(building.GetFormatedBuildingTime());
            }
        }
        else if(!useButton.IsDisabled)
        {
            useButton.Disable(Color.white);
            SpecialMath.SetChildAndParentMaterials(useButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            buildingLevel.SetText(building.UpgradeLevel);
            buildingTime.SetText(Translate.Simple("BuildingTimeBottle.Finished"));
        }
    }
}
