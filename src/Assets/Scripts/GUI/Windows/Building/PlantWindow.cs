/*
 * Drives the farm window for the building selected on the map. It shows that farm's crop, cost,
 * production and growth time, lets the player pick a resource category, sow or replant it, stop
 * farming, and step through all farms. OnWindowManagerStart runs once to wire button handlers and
 * capture layout. BeforeWindowIsShown rebuilds the view from Map's selected building each time the
 * window opens or the player switches farms, and Update refreshes the countdown once per second.
 * The fields selectedFarm, selectedResource and selectedCat are shared by every handler, so each
 * handler assumes BeforeWindowIsShown has already set them.
 */
using UnityEngine;

public class PlantWindow : GenericWindow {

	public ButtonScript PreviousFarm;
	public ButtonScript NextFarm;
	
	public TextBoxWidthScript nameLabel;
	public CatlikeCoding.TextBox.TextBox levelLabel;
	public CatlikeCoding.TextBox.TextBox descriptionLabel;
	public CatlikeCoding.TextBox.TextBox statNameLabel;
	public CatlikeCoding.TextBox.TextBox statValueLabel;
	public CatlikeCoding.TextBox.TextBox plantSeedsLabel;
	public CatlikeCoding.TextBox.TextBox useWorkerLabel;

	public CatlikeCoding.TextBox.TextBox knowledgeLVLLabel;
	public CatlikeCoding.TextBox.TextBox trophiesLVLLabel;
	public CatlikeCoding.TextBox.TextBox siverDustLVLLabel;
	public CatlikeCoding.TextBox.TextBox goldDustLVLLabel;
	
	public CatlikeCoding.TextBox.TextBox resourceLabel;
	public CatlikeCoding.TextBox.TextBox stopFarmingLabel;
	public CatlikeCoding.TextBox.TextBox replantTimer;
	public CatlikeCoding.TextBox.TextBox replantLabel;

	//buttons categories
	public ButtonScript plantGold;
	public ButtonScript plantFood;
	public ButtonScript plantKnowledge;
	public ButtonScript plantTrophies;
	public ButtonScript plantSilverDust;
	public ButtonScript plantEvoDust;
	public ButtonScript plantSeeds;
	//chains
	public ButtonScript knowledgeChainsButton;
	public ButtonScript trophiesChainsButton;
	public ButtonScript silverDustChainsButton;
	public ButtonScript goldDustChainsButton;
	//others
	public ButtonScript stopFarmingButton;
	public ButtonScript replantButton;
	
	public GameObject buildingPlaceholder;
	/// <summary>
	/// Preview of the selected farm building. It is destroyed and rebuilt on every
	/// BeforeWindowIsShown so that it matches the current farm's type and upgrade level.
	/// </summary>
	private BuildingPrefab currentIcon;
	/// <summary>
	/// World position of the placeholder, captured before the placeholder is destroyed. Every
	/// preview icon is placed relative to this point.
	/// </summary>
	private Vector3 iconPosition;
	
	public GameObject replant;

	/// <summary>
	/// Whether the replant button is currently showing. Update uses it so that IsHarvestReady(true)
	/// is called only once when the timer reaches zero.
	/// </summary>
	private bool harvestReady = false;
	/// <summary>
	/// Set each new second or on open, and consumed by Update to redraw the timer once per set.
	/// </summary>
	private bool refresh = false;
	
	private Farm selectedFarm;
	/// <summary>
	/// Resource the player is viewing or about to plant. It can differ from
	/// selectedFarm.GatheredResource while the player browses categories.
	/// </summary>
	Farm.resourceType selectedResource;
	
	private Building.BUILDING_TYPE btype;
	private BuildingConfig bc;
	/// <summary>
	/// Category button that currently carries the glow. It stays disabled so it cannot be clicked
	/// again.
	/// </summary>
	private ButtonScript selectedCat;
	/// <summary>
	/// Index of the shown farm in Farm.AllFarms, used by the navigation buttons to wrap around the
	/// list.
	/// </summary>
	private int currentSelectedFarmITR;

    public override void OnWindowManagerStart()
    {
        // Each lock badge shows the might tier derived from that resource's planting unlock
        // threshold.
        knowledgeLVLLabel.SetTextWithRender(MightPanelScript.GetMightTier(GameData.ResourcesPlantingUnlocks["KNOWLEDGE"]).ToString());
        trophiesLVLLabel.SetTextWithRender(MightPanelScript.GetMightTier(GameData.ResourcesPlantingUnlocks["TROPHIES"]).ToString());
        siverDustLVLLabel.SetTextWithRender(MightPanelScript.GetMightTier(GameData.ResourcesPlantingUnlocks["SILVER_DUST"]).ToString());
        goldDustLVLLabel.SetTextWithRender(MightPanelScript.GetMightTier(GameData.ResourcesPlantingUnlocks["GOLD_DUST"]).ToString());
        
        replantButton.gameObject.SetActive (false);
		replantTimer.gameObject.SetActive (false);
		
		// Position is read before Destroy, so the placeholder only serves as a layout marker.
		iconPosition = buildingPlaceholder.transform.position;
		Destroy (buildingPlaceholder);
		plantSeedsLabel.SetTextWithRender (Translate.Simple( "FARM.NewCrop"));
		stopFarmingLabel.SetTextWithRender (Translate.Multiline("FARM.StopFarming", "\n"));
		useWorkerLabel.SetTextWithRender( Translate.Simple( "FARM.UseWorker"));

		string statNames = "<flatBrown>" + Translate.Simple("PlantWindow.COST");
		statNames += "\n" + Translate.Simple("PlantWindow.PRODUCTION");
		statNames += "\n" + Translate.Simple("PlantWindow.TIME") + "</>";
		statNameLabel.SetTextWithRender (statNames);
		
		btype = Building.BUILDING_TYPE.FARM;
		bc = BuildingConfig.Load (btype);
		
		//CATEGORIES BUTTONS
		plantGold.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.PRIMARY;
			SetPlantResourceButton(plantGold);
		};
		plantFood.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.SECONDARY;
			SetPlantResourceButton(plantFood);
		};
		plantKnowledge.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.KNOWLEDGE;
			SetPlantResourceButton(plantKnowledge);
		};
		plantTrophies.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.TROPHIES;
			SetPlantResourceButton(plantTrophies);
		};
		plantSilverDust.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.SILVER_DUST;
			SetPlantResourceButton(plantSilverDust);
		};
		plantEvoDust.OnClickMethod = delegate {
			selectedResource = Farm.resourceType.EVO_DUST;
			SetPlantResourceButton(plantEvoDust);
		};
		//SOW OR REPLANT BUTTONS
		plantSeeds.OnClickMethod = delegate {
			// If the cost is above zero, the player confirms first. If it is zero or less, the
			// crop is planted at once. noRes is the shortfall, so a value of 0 or below means
			// there is enough.
			int cost = GameData.PlantValues[selectedResource.ToString()].cost;
			if (cost > 0) { 
				int noRes = checkIfHasResourcesToPlant(cost);
				if(noRes <= 0) { 
					DialogWindow.AddMessage (Translate.Simple("FARM.PlantingTitle"), Translate.Simple("FARM.PlantingBody") + GameData.PlantValues[selectedResource.ToString()].cost + SpecialIcons.FarmSymbolHarvestIcon(selectedResource), delegate {
						plantCrops (selectedResource, true);
					}, true);
				} else {
					DialogWindow.AddMessage (Translate.Simple("FARM.NewCrop"), Translate.WithParamsMultiline("FARM.NotEnoughResource", noRes, SpecialIcons.FarmSymbolHarvestIcon(selectedResource)));
				}
			} else { //plant free crops
				plantCrops (selectedResource, true);
			}
		};
		replantButton.OnClickMethod = delegate {
            // Replanting is blocked while the matching storage is full. Only primary and secondary
            // storage are checked, so other crops always pass.
            if (checkIfStoragesAreFull())
            {
                SpecialMath.SpawnFloatingCombatText(Translate.Simple("STORAGE.Full"), gameObject.transform.position, 0, 1, gameObject.transform.position.z - 0.5f, 1.25f, 0.45f, 2.5f);
                return;
            }  
            // Replants the crop the farm already grows, without forcing, unlike sowing from
            // plantSeeds.
            plantCrops (selectedFarm.GatheredResource, false);
        };
		stopFarmingButton.OnClickMethod = delegate {
			selectedFarm.stopFarmingOnThisFarm(WindowType.PLANT_RESOURCES);
		};
		//LOCKS
		knowledgeChainsButton.OnClickMethod = delegate {
			// Shows how much more might is needed. For example, an unlock of 500 with MaxMight 320
			// reports 180.
			DialogWindow.AddMessage(Translate.Simple ("FARM.Locked"), Translate.WithParams("FARM.TooLowMight", (GameData.ResourcesPlantingUnlocks["KNOWLEDGE"] - GameData.MaxMight) )); 
		};
		trophiesChainsButton.OnClickMethod = delegate {
			DialogWindow.AddMessage(Translate.Simple ("FARM.Locked"), Translate.WithParams("FARM.TooLowMight", (GameData.ResourcesPlantingUnlocks["TROPHIES"] - GameData.MaxMight) )); 
		};
		silverDustChainsButton.OnClickMethod = delegate {
			DialogWindow.AddMessage(Translate.Simple ("FARM.Locked"), Translate.WithParams("FARM.TooLowMight", (GameData.ResourcesPlantingUnlocks["SILVER_DUST"] - GameData.MaxMight) ) ); 
		};
		goldDustChainsButton.OnClickMethod = delegate {
			DialogWindow.AddMessage(Translate.Simple ("FARM.Locked"), Translate.WithParams("FARM.TooLowMight", (GameData.ResourcesPlantingUnlocks["GOLD_DUST"] - GameData.MaxMight) ) ); 
		};
		
		//NAVIGATION BUTTONS
		PreviousFarm.OnClickMethod = delegate {
			// Moves one step through Farm.AllFarms and wraps from the last index to 0. The window
			// is then rebuilt for the newly selected farm.
			currentSelectedFarmITR++;
			if(currentSelectedFarmITR > Farm.AllFarms.Count -1) {
				currentSelectedFarmITR = 0;
			}
			
			Map.SelectBuilding((Building) Farm.AllFarms[currentSelectedFarmITR], false);
			BeforeWindowIsShown();
		};
		NextFarm.OnClickMethod = delegate {
			// Steps the other way and wraps from 0 to the last index.
			currentSelectedFarmITR--;
			if(currentSelectedFarmITR < 0) {
				currentSelectedFarmITR = Farm.AllFarms.Count -1;
			}
			
			Map.SelectBuilding((Building) Farm.AllFarms[currentSelectedFarmITR], false);
			BeforeWindowIsShown();
		};
	}
	
	public override void BeforeWindowIsShown ()
	{

		Title = Translate.Simple ("Building.FARM");
        // This must run before the farm fields are read, so the navigation index matches a farm
        // picked directly on the map.
        SetFarmITR();  //set which farm from list is chosen
        refresh = true;
		if (currentIcon != null) 
		{
			currentIcon.Destroy();
		}
		currentIcon = new BuildingPrefab(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel,transform, true);
		currentIcon.GetTransform().position = iconPosition + (Vector3)currentIcon.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;	
		currentIcon.GetTransform().localScale = new Vector3(0.75f,0.75f,0.75f);
		levelLabel.SetTextWithRender (Map.GetSelectedBuildingInfo().CurrentUpgradeLevel.ToString());

		//set glow on the category that's already chosen
		if(selectedCat != null) {
			// Clears the previous category's glow and re-enables it before selectedCat is replaced
			// below.
			GlowScript.DeleteGlow(selectedCat.gameObject);
			selectedCat.enabled = true;
		}
		
		selectedFarm = (Farm) Map.GetSelectedBuildingInfo().GetBuilding;
		selectedResource = selectedFarm.GatheredResource;
		
		// Sowing is allowed only when nothing is planted, or when the current crop has no
		// PlantValues entry.
		newCropsButtonEnable ( selectedFarm.GatheredResource == Farm.resourceType.NOTHING || !GameData.PlantValues.ContainsKey(selectedFarm.GatheredResource.ToString()) );
		if(selectedResource != Farm.resourceType.NOTHING || selectedFarm.TimeLeft > 0) {
			IsHarvestReady(false);
		}
		// NOTHING shares the gold button, so an empty farm opens on the primary category.
		switch(selectedResource) {
			case Farm.resourceType.NOTHING: 
			case Farm.resourceType.PRIMARY: 
				selectedCat = plantGold;
				break;
			case Farm.resourceType.SECONDARY : 
				selectedCat = plantFood; 
				break;
			case Farm.resourceType.KNOWLEDGE : 
				selectedCat = plantKnowledge; 
				break;
			case Farm.resourceType.TROPHIES : 
				selectedCat = plantTrophies; 
				break;
			case Farm.resourceType.SILVER_DUST : 
				selectedCat = plantSilverDust; 
				break;
			case Farm.resourceType.EVO_DUST : 
				selectedCat = plantEvoDust; 
				break;
		}
		SetGlowOnCategory(selectedCat); //set glow on the category basing on the current resource
		
		// The description key is built before NOTHING is remapped, so an empty farm gets its own
		// NOTHING text. The stats below then show PRIMARY.
		descriptionLabel.SetTextWithRender (Translate.Simple(bc.name + "." + selectedResource.ToString()));
		if(selectedResource == Farm.resourceType.NOTHING) {
			selectedResource = Farm.resourceType.PRIMARY;
		}
		
		nameLabel.SetText(Translate.Simple(BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type).name));
		
		SetStatValues();
		// Runs after selectedCat is set, so saturateAndEnable leaves the glowing category's
		// enabled state alone.
		CheckLocks();
		RefreshFlowersInCurrentIcon();
		// The replant button appears only when a crop exists and its timer has run out.
		IsHarvestReady (selectedFarm.TimeLeft <= 0 && !(selectedFarm.GatheredResource == Farm.resourceType.NOTHING));
	}
	
/*/////////////////////////////////////// MY FUNCTIONS  ////////////////////////////////////////////////////////*/
	private void RefreshFlowersInCurrentIcon() {
		// Restarts the flower visuals on the preview with the farm's crop, remaining time and
		// building id.
		currentIcon.GetThePrefabItself.GetComponent<FlowerController>().StartFarming
            (selectedFarm.GatheredResource, selectedFarm.TimeLeft, Map.GetSelectedBuildingInfo().GS_BuildingID);
	}

	private void CheckLocks() {
		checkIfLockShouldBeRemoved (plantKnowledge, knowledgeChainsButton, "KNOWLEDGE");  //knowledgeChainsButton
		checkIfLockShouldBeRemoved (plantTrophies, trophiesChainsButton, "TROPHIES");
		checkIfLockShouldBeRemoved (plantSilverDust, silverDustChainsButton, "SILVER_DUST");
		// The evo-dust button is gated by the gold-dust chain and threshold.
		checkIfLockShouldBeRemoved (plantEvoDust, goldDustChainsButton, "GOLD_DUST");
	}
	
	private void checkIfLockShouldBeRemoved(ButtonScript resToPlant, ButtonScript chain, string resource) {
		// Unlocks when MaxMight reaches the threshold, hiding the chain. Otherwise the button is
		// greyed with the desaturation material and disabled.
		if(GameData.MaxMight >= GameData.ResourcesPlantingUnlocks [resource]) {  //remove lock
			chain.gameObject.SetActive(false);
			saturateAndEnable( resToPlant );
		} else { //button not enabled and saturated
			saturateAndEnable( resToPlant, false );
		}
	}
	
	private void saturateAndEnable(ButtonScript buttonToSaturate, bool enable = true) {
		if(buttonToSaturate != null) {
			if(enable) {  
				buttonToSaturate.GetComponent<SpriteRenderer>().material = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			} else {
				buttonToSaturate.GetComponent<SpriteRenderer>().material = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
			}
			// Only the material changes for the selected category. Its enabled flag is managed by
			// SetPlantResourceButton.
			if(selectedCat != buttonToSaturate) { //category can't be disabled (it has glow already)
				buttonToSaturate.enabled = enable;
			}
		}
	}
	
	private void SetGlowOnCategory(ButtonScript categoryButton) {
		if(selectedCat != null) {  
			GlowScript.DeleteGlow(selectedCat.gameObject);
		}
		GlowScript.CreateGlow(categoryButton.gameObject, GlowScript.GLOW_TYPE.SQUARE );	
	}

	private void SetStatValues() {
		// The second line of the results is the production per harvest. For example, production
		// 10, level value 5 and guild mod 110 give round(10*5*110/100) = 55.
		resourceLabel.SetTextWithRender(Translate.Simple("FARM."+selectedResource.ToString()));
		string results = string.Empty;
		if(selectedResource != Farm.resourceType.NOTHING) {
			results = GameData.PlantValues[selectedResource.ToString()].cost + SpecialIcons.FarmSymbolHarvestIcon(selectedResource);
			//plant price per hour
			int value = GameData.PlantValues[selectedResource.ToString()].production;
			// Upgrade levels start at 1, so level 1 reads Upgrades[0].
			int lvl = ((FarmUpgradeConfig) BuildingConfig.Load(Building.BUILDING_TYPE.FARM).Upgrades[selectedFarm.UpgradeLevel -1]).getResourceByFarmLevel(selectedResource);
		    float primaryGuildMod = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
            float secondaryGuildMod = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
            results += "\n" + SpecialMath.FormatNumber(Mathf.RoundToInt((value * lvl * primaryGuildMod / 100.0f))) + SpecialIcons.FarmSymbolHarvestIcon(selectedResource);
			// Growth time is divided by the secondary guild mod. For example, 3600 / 1.2 rounds to
			// 3000.
			results += "\n" + SpecialMath.FormatNoZeros(Mathf.RoundToInt((GameData.PlantValues[selectedResource.ToString()].growthTime / secondaryGuildMod)));
			if(GameData.PlantValues[selectedResource.ToString()].useWorker) {
				useWorkerLabel.gameObject.SetActive(true);
			} else {
				useWorkerLabel.gameObject.SetActive(false);
			}
		}
		statValueLabel.SetTextWithRender (results);
	}

    private void SetFarmITR()
    {
        // Searches only when the stored index no longer points at the selected building. If the
        // building is not in the list, the loop leaves the index equal to Count.
        if (Map.GetSelectedBuildingInfo().GetBuilding != Farm.AllFarms[currentSelectedFarmITR])
        {
            currentSelectedFarmITR = 0;
            foreach (Farm farm in Farm.AllFarms)
            {
                if (Map.GetSelectedBuildingInfo().GetBuilding == farm)
                {
                    break;
                }
                currentSelectedFarmITR++;
            }
        }
    }

	
	void Update() {
		if(CoreScript.NewSecondStarted) {
			refresh = true;
		}	

		if(refresh) {			
			// The timer text shows the crop name and the remaining time, clamped to 0 so a
			// negative value is never shown.
			replantTimer.SetTextWithRender( 
                Translate.Simple("FARM."+selectedFarm.GatheredResource.ToString())+
                "\n" + 
                SpecialMath.Format(selectedFarm.TimeLeft > 0 ? (int) selectedFarm.TimeLeft : 0));

			// Switches to the replant state once, on the first refresh after the timer expires.
			if(selectedFarm.TimeLeft <= 0 && !harvestReady && selectedFarm.GatheredResource != Farm.resourceType.NOTHING ) {
                IsHarvestReady(true);

            }
			refresh = false;
		}
	}

	private void SetPlantResourceButton(ButtonScript resourceButton) {
		// The previous category becomes clickable again and the new one is disabled while it
		// glows.
		selectedCat.enabled = true;
		resourceButton.enabled = false;
		SetGlowOnCategory(resourceButton);
		selectedCat = resourceButton;

		descriptionLabel.SetTextWithRender (Translate.Simple(bc.name + "." + selectedResource.ToString()));
		SetStatValues();
		// Sowing is offered only for a resource that differs from the one already growing.
		newCropsButtonEnable(selectedResource != selectedFarm.GatheredResource);
	}

	private void IsHarvestReady (bool replantReady) {
		// An empty farm hides the whole replant area and the stop button. Otherwise the replant
		// button and the timer are shown alternately.
		if(selectedFarm.GatheredResource == Farm.resourceType.NOTHING) {
			replant.SetActive(false);
			stopFarmingButton.gameObject.SetActive(false);
		} else {
			stopFarmingButton.gameObject.SetActive(true);
			replant.SetActive(true);
			replantButton.gameObject.SetActive(replantReady);
			replantTimer.gameObject.SetActive(!replantReady);
			if(replantReady) {
				replantLabel.SetTextWithRender (Translate.Simple("FARM.Replant") + " " + SpecialIcons.FarmSymbolHarvestIcon(selectedFarm.GatheredResource));
			}
			harvestReady = replantReady;
		}
	}

	private void newCropsButtonEnable(bool enabled) {
		if(enabled) {
			plantSeeds.Enable();
		} else {
			plantSeeds.Disable();
		}
	}

	private void plantCrops(Farm.resourceType selectedRes, bool force = false) {
		// ChangeResource may leave the crop unchanged. The replant and sow state is reset only if
		// the farm now grows selectedRes, while the flowers refresh either way.
		selectedFarm.ChangeResource(selectedRes, force);
		if(selectedFarm.GatheredResource == selectedRes) {
			IsHarvestReady(false);
			newCropsButtonEnable(false);
		}
		RefreshFlowersInCurrentIcon();
	}
	
    private bool checkIfStoragesAreFull() {
        switch (selectedFarm.GatheredResource) {
            case Farm.resourceType.PRIMARY:
                if (GameData.Player.Primary >= GameData.Player.PrimaryLimit) {
                    return true;
                }
                break;
            case Farm.resourceType.SECONDARY:
                if (GameData.Player.Secondary >= GameData.Player.SecondaryLimit) {
                    return true;
                }
                break;
            default: break;
        }
        return false;
    }
	
	/// <summary>
	/// Returns how much of the resource is missing. For example, cost 50 with ExperiencePool 30
	/// returns 20. It returns 0 when replanting the same crop or for resources not listed here.
	/// </summary>
	private int checkIfHasResourcesToPlant(int cost) {
		if(selectedFarm.GatheredResource != selectedResource) {
			switch(selectedResource) {
				case Farm.resourceType.KNOWLEDGE:
					return cost - GameData.ExperiencePool;
				case Farm.resourceType.TROPHIES:
					return cost - GameData.Trophies;
				case Farm.resourceType.SILVER_DUST:
					return cost - BottleManager.GetBottleStack(Bottle.SILVER_DUST);
				case Farm.resourceType.EVO_DUST:
					return cost - BottleManager.GetBottleStack(Bottle.EVO_DUST);
            }
		}
		return 0;   
	}
}
