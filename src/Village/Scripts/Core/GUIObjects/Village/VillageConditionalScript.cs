/*
 * Drives the village's bottom button bar and the on-map accept and cancel controls for the
 * selected building. OnGUIScriptStart gathers the bar buttons into an ordered list, attaches their
 * click handlers, and creates the world-space accept and cancel buttons. Each frame, Update turns
 * every bar button off, turns back on the ones that fit the selected building's type and state,
 * then lays the active ones out centred in list order. Accept compares a placement's cost with the
 * owner's balance and either saves the placement or opens a premium-currency dialog whose retry
 * callback calls Accept again. After loading, OnGameLoadCompleted starts the tutorials and moves
 * the event tutorial through progress values 1 to 3, using an arrow it parents under the event
 * button.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class VillageConditionalScript : AbstractConditionalScript
{

	/// <summary>
	/// Sorter component fetched by name that holds every bar button; both OnGUIScriptStart and
	/// Update reach the buttons through it.
	/// </summary>
	private BottomButtonSorterScript thescript;
	
	/// <summary>
	/// Filled in the order of the SortElement calls. That order is the left-to-right layout order
	/// in Update, and entry 0 is the button measured for basicButtonWidth.
	/// </summary>
	private List<BBSButton> bbsButtons;
	
	private TextBox selectedInfoLabel;
	/// <summary>
	/// Level seen when the label was last built; a different current level makes Update rebuild the
	/// label after an upgrade.
	/// </summary>
	private int lastLevelOfSelectedBuilding;
	
	/// <summary>
	/// True after "select line" is pressed, so the bar offers "select all" next. It is reset when
	/// the selection is dropped.
	/// </summary>
	private bool selectAllWallSwitch;
	
	/// <summary>
	/// Set when an upgrade cancel is confirmed. It keeps the upgrade button hidden for the next
	/// Update only, which clears it at the end.
	/// </summary>
	private bool forceHideUpgrade;

	// the width if there was no scale modification
	private float basicButtonWidth;

	/// <summary>
	/// Created in OnGUIScriptStart and placed beside a building that is still being placed, not yet
	/// built.
	/// </summary>
	private Element acceptButton;
	private Element cancelButton;
	
	/// <summary>
	/// Requested visibility. Update first applies the value from the previous frame, then resets it
	/// and works it out again, so these buttons follow the selection one frame late.
	/// </summary>
	private bool acceptIsActive;
	private bool cancelIsActive;

	/// <summary>
	/// Both parts are turned off at the start of each Update and turned on only while an unbuilt
	/// building is selected.
	/// </summary>
	private Element priceTagName;
	private Element priceTagPrice;

	/// <summary>
	/// Set from outside this class; OnGUIScriptStart only assigns the click handler of
	/// avatarSelection.
	/// </summary>
	public ButtonScript avatarSelection;
	public SpriteRenderer avatarFrame;
	public SpriteRenderer avatarIcon;

	/// <summary>
	/// Holds the GlobalEventTimer component and is the first parent of the event tutorial arrow.
	/// </summary>
	public Transform eventButton;
	/// <summary>
	/// Holder object made by CreateEventTutorialArrow and destroyed by HideEventTutorial; it is
	/// null until first created.
	/// </summary>
	private GameObject eventTutorialArrow;


	/// <summary>
	/// Runs once before any Update. Update reads the list, the width, the label and the elements
	/// set here, so they must exist before it runs.
	/// </summary>
	public override void OnGUIScriptStart()
	{		
		BBSButton.OnSceneLoad();
		
		thescript = ElementManager.Get<BottomButtonSorterScript>("BottomButtonSorter");
		
		bbsButtons = new List<BBSButton>();

		// The order of these calls decides where each button sits on the bar, because Update
		// places active buttons in list order.
		SortElement(thescript.infoButton, delegate() {
			WindowManager.OpenWindow(WindowType.INFO, true);
		});
		
		SortElement(thescript.rotateWallButton, delegate() {			
			Map.RotateConnectedBuildings();
		});
		
		// The dialog text depends on whether an obstacle removal or an upgrade is being cancelled.
		// The confirm callback runs later, so it checks the selection again.
		SortElement(thescript.cancelButton, delegate() {
			
			string modifier = string.Empty;
			if (Map.GetSelectedBuildingInfo().IsEnvironmentObstacle)
				modifier = Translate.Simple("Dialog.CancelInfo");
			else
				modifier = Translate.Simple("Dialog.50PercentInfo");
					
			DialogWindow.AddMessage(Translate.Simple("Dialog.Cancel"), modifier, delegate() {
				// The building may have finished, or been unselected, while the dialog was open.
				// In that case the "too late" message is shown and nothing is cancelled.
				if (Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().IsBarVisible)
				{
					// magic shop
					if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BARRACKS ||
                        TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BASIC_TOWER ||
                        TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAGIC_SHOP)
					{
						// show arrow on shop button
						ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
					}
					
					// Obstacles and buildings under construction are logged at their current
					// level. A running upgrade is logged at the target level, so a level 3
					// building upgrading is logged as 4.
					if (Map.GetSelectedBuildingInfo().IsEnvironmentObstacle || Map.GetSelectedBuildingInfo().IsUnderConstruction)
					{
						AnalyticsManager.LogBuildingCancel(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
					}
					else
					{
						AnalyticsManager.LogBuildingCancel(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel + 1);
					}
					Map.GetSelectedBuildingInfo().CancelUpgrade();
					
					// Keeps the upgrade button from showing again in the next Update, before the
					// cancel has shown up in the selection state.
					forceHideUpgrade = true;
				}
				else
				{
					DialogWindow.AddMessage(Translate.Simple("Dialog.TooLate"), Translate.Simple("Dialog.Timeout"));
				}
			});
		});
		
		// Buttons sorted without a delegate are only prepared and added; their click behaviour is
		// left as it is.
		SortElement(thescript.upgradeButton);
		
		SortElement(thescript.usePremiumButton);
		
		// These SetActive calls only last for the rest of this frame. Update turns every button
		// off again and chooses which selection button to show from selectAllWallSwitch.
		SortElement(thescript.selectWallButton, delegate() {
			Map.SelectConnectedBuildingsLine();
			if (Map.GetSelectedBuildingInfo().Count > 1) {
				thescript.infoButton.SetActive(false);
			}
			
			thescript.selectAllWallButton.SetActive(true);
			thescript.selectWallButton.SetActive(false);
			selectAllWallSwitch = true;
		});
		
		SortElement(thescript.selectAllWallButton, delegate() {
			Map.SelectConnectedBuildingsAll();
			if (Map.GetSelectedBuildingInfo().Count > 1) {
				thescript.infoButton.SetActive(false);
			}
			
			thescript.selectWallButton.SetActive(true);
			thescript.selectAllWallButton.SetActive(false);
			selectAllWallSwitch = false;
		});
		
		SortElement(thescript.getResourceButton, delegate() {
			Map.GetSelectedBuildingInfo().AsResourceGeneratorMoveResourceToVault();
		});
		
		SortElement(thescript.getAllResourceButton);
		
		SortElement(thescript.hireButton, delegate() {
			WindowManager.OpenWindow(WindowType.HIRE, true);
		});

		// Opens the recruit window when the mercenary has expired and the details window
		// otherwise.
		SortElement(thescript.mercenaryButton, delegate () {
			if (MercenaryManager.MercenaryExpired)
			{
				WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT, true);
			}
			else
			{
				WindowManager.OpenWindow(WindowType.MERCENARY_DETAILS, true);
			}
		});

		SortElement(thescript.trainingButton, delegate() {
			// The flag is set on the window before it opens so that it starts in its default
			// state.
			ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS).changeToDefault = true;
			WindowManager.OpenWindow(WindowType.TRAINING_DETAILS, true);
		});
		
		SortElement(thescript.magicButton, delegate() {
			WindowManager.OpenWindow(WindowType.MAGIC, true);
		});
		
		SortElement(thescript.heroCalcButton, delegate() {			
			WindowManager.OpenWindow(WindowType.HERO_CALC, true);
		});
		
		SortElement(thescript.heroShopButton, delegate() {			
			WindowManager.OpenWindow(WindowType.HERO_LIST, true);
		});
		
		SortElement(thescript.heroPlatformButton, delegate() {
			HeroWindow.OpenAsSelectedPlatform(true);
		});
		
		SortElement(thescript.destroyButton, delegate() {
			// Logged before DestroySelectedBuilding so the type and level are read from the
			// building that is about to be removed.
			AnalyticsManager.LogBuildingRemove(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
			Map.DestroySelectedBuilding();
		});
		
		SortElement(thescript.sellDecorationButton, delegate() {
			// Selling a decoration needs confirmation; the building is destroyed only in the
			// confirm callback.
			DialogWindow.AddMessage(Translate.Simple("Dialog.SellDecoTitle"), Translate.Simple("Dialog.50PercentInfo"), delegate() {
				Map.DestroySelectedBuilding();
			});
		});
		
		SortElement(thescript.villageEditButton);
		
		SortElement(thescript.influencesButton, delegate() {
			WindowManager.OpenWindow(WindowType.INFLUENCES, true);
		});
		
		SortElement(thescript.bottlesButton, delegate() {
			WindowManager.OpenWindow(WindowType.BOTTLES, true);
		});
		
		SortElement(thescript.enterUberModeButton);
		
		SortElement(thescript.guildButton, delegate() {
			WindowManager.OpenWindow(WindowType.GUILD, true);
		});
		
		SortElement(thescript.heroResurrectButton);
		
		SortElement(thescript.heroResurrectAllButton);
		
		SortElement(thescript.stopFarmingButton, delegate() {
			// The selected building is cast to Farm; this button is only shown for farms, in
			// Update's FARM branch.
			Farm selectedFarm = Map.GetSelectedBuildingInfo().GetBuilding as Farm; 			
			selectedFarm.stopFarmingOnThisFarm(WindowType.NONE);		
		});
		
		SortElement(thescript.plantResourcesButton, delegate() {
			WindowManager.OpenWindow(WindowType.PLANT_RESOURCES, true);
		});
		
		SortElement(thescript.harvestResourcesButton, delegate() {
			// Harvests every farm, not just the selected one.
			Farm.HarvestFromAllFarms(null, true);			
		});
				
		// the width if there was no scale modification
		basicButtonWidth = bbsButtons[0].GetComponent<BoxCollider2D>().size.x 
							* transform.localScale.x * thescript.gameObject.transform.localScale.x + 0.15f;
		
		selectedInfoLabel = ElementManager.Get<TextBox>("SelectedInfoLabel");
		
		var worldGUI = ElementManager.Get("WorldGUI");
		
		// Loaded from a prefab and parented to WorldGUI so it can be placed in world space next to
		// the building.
		acceptButton = new Element("GUI/Prefabs/BuildAccept");
		acceptButton.Name = "Build Accept";
		acceptButton.SetParent = worldGUI;
		acceptButton.GetButtonScript.OnClickMethod = new SimpleDelegate(Accept);
		
		cancelButton = new Element("GUI/Prefabs/BuildCancel");
		// Unlike the accept button, the cancel button is also registered by name so other code can
		// look it up.
		ElementManager.Add("Cancel Button (For New Buildings)", cancelButton);
		cancelButton.Name = "Build Cancel";
		cancelButton.SetParent = worldGUI;
		// Cancels a wall or moat line under construction when the connection builder is active,
		// and otherwise drops the selection. In both cases it hides the spawn fields and shows the
		// shop arrow again if the selected task's building still does not exist.
		cancelButton.GetButtonScript.OnClickMethod = delegate() {
			
			if (Map.IsConnectionBuilderActive)
			{  
				Map.CancelConnectionBuilding();
			}
			else
			{
				Map.UnselectBuilding();
			}
			
			Map.ShowSpawnFields(false, false);
			
			// show arrow on shop button if this is a task case and the conditions are met
			if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && (BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0) ||
				// unlock tower
                TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && TowerManager.Towers.Count == 0 ||
				// unlock magic shop
				TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && GameData.Magic.MagicShop == null)
			{
				// show arrow on shop button
				ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			}
		};
		
		// The two price tag parts start off while their container is turned on; Update turns the
		// parts on only while a placement is pending.
		priceTagName = ElementManager.Get("ShopPriceTag.Name");
		priceTagName.IsEnabled = false;
		
		priceTagPrice = ElementManager.Get("ShopPriceTag.Price");
		priceTagPrice.IsEnabled = false;
		
		ElementManager.Get("ShopPriceTag").IsEnabled = true;
		
		// Clicking the avatar opens only the avatar-select part of the chat window.
		avatarSelection.OnClickMethod = delegate()
		{
            ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT).OpenOnlyAvatarSelect();
		};
		
	}
	
	/// <summary>
	/// Prepares the button and adds it to the end of the layout list; its click handler is not
	/// changed.
	/// </summary>
	private void SortElement(BBSButton bbsButton)
	{
		bbsButton.Prepare();
		bbsButtons.Add(bbsButton);		
	}
	
	/// <summary>
	/// Same as the other overload, but it also sets the click handler before adding the button.
	/// </summary>
	private void SortElement(BBSButton bbsButton, SimpleDelegate simpleDelegate)
	{
		bbsButton.Prepare();
		bbsButton.OnClickMethod = simpleDelegate;
		bbsButtons.Add(bbsButton);
	}
	
	/// <summary>
	/// Pays for the building being placed. It picks the balance that matches the cost type,
	/// compares it with the total cost, and either saves the position or opens a dialog to make up
	/// the shortfall with premium currency.
	/// </summary>
	private void Accept()
	{               
        int resourceTMP = 0;
        bool resourceIsPremium = false;
        Building.COST_TYPE costType = Map.GetSelectedBuildingInfo().CostType;
        // A farm at level 1 is always paid for with the primary resource, whatever CostType says.
        if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.FARM && Map.GetSelectedBuildingInfo().CurrentUpgradeLevel == 1)
        {
            costType = Building.COST_TYPE.PRIMARY_RESOURCE;
            resourceTMP = GameData.VillageOwner.Primary;
        }
        else
        {
            // Only the PREMIUM case sets resourceIsPremium. A cost type with no case here leaves
            // the balance at 0, so any positive cost counts as too expensive.
            switch (costType)
            {
                case Building.COST_TYPE.PRIMARY_RESOURCE:
                    resourceTMP = GameData.VillageOwner.Primary;
                    break;
                case Building.COST_TYPE.SECONDARY_RESOURCE:
                    resourceTMP = GameData.VillageOwner.Secondary;
                    break;
                case Building.COST_TYPE.PREMIUM:
                    resourceTMP = GameData.Premium;
                    resourceIsPremium = true;
                    break;
            }
        }
		
		
		// total cost
		int usedResourceForBuilding = 0;
		
		// With the connection builder active, the cost of the whole connected line is used instead
		// of the cost of one building.
		if (Map.IsConnectionBuilderActive)
			usedResourceForBuilding = Map.TotalConnectedBuildingCost;
		else
			usedResourceForBuilding = Map.GetSelectedBuildingInfo().TotalBuyCost;	
			
		
		
		// check if the building cost exceeds the available resource
		if (usedResourceForBuilding > resourceTMP)
		{			
			// if so, check if the building can be built (max limit reached?)
			if (Map.GetSelectedBuildingInfo().CanBeBuild && Map.GetSelectedBuildingInfo().CanUseWorker((Map.GetSelectedBuildingInfo().CurrentUpgradeLevel)))
			{
			    if(resourceIsPremium)
			    {
			        // The cost is in premium currency itself, so the dialog offers to buy more
			        // premium.
			        DialogWindow.UsePremiumBuyDialog(usedResourceForBuilding, null);
			    }
			    else
			    {
                    // Only the missing amount is exchanged. For example, a cost of 500 with 320
                    // owned leaves a shortfall of 180, which CurrencyExchange turns into a premium
                    // price. The dialog gets that price, the owned amount, the shortfall, and
                    // whether the cost is primary.
                    int premiumCost = GameData.CurrencyExchange(usedResourceForBuilding - resourceTMP);
			        DialogWindow.UsePremiumToBuyDialog(premiumCost, resourceTMP, usedResourceForBuilding - resourceTMP,
		                              (costType == Building.COST_TYPE.PRIMARY_RESOURCE), delegate() {
                        // number of connected buildings
                        int connectionCounter = 1;
                        // Walls and moats count as many pieces as ConnectorCount returns; every
                        // other building counts as one.
                        if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.WALL ||
                            Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MOAT)
                        {
                            connectionCounter = Map.ConnectorCount();
                        }

                        // The owned amount goes into the primary or the secondary analytics slot;
                        // an amount of 0 is logged as null.
                        if (costType == Building.COST_TYPE.PRIMARY_RESOURCE)
                            AnalyticsManager.LogBuildingBuy(Map.GetSelectedBuildingInfo().Type, 1, connectionCounter,
                                                                        premiumCost, (resourceTMP == 0) ? (int?) null : resourceTMP, null);
                        else
                            AnalyticsManager.LogBuildingBuy(Map.GetSelectedBuildingInfo().Type, 1, connectionCounter,
                                                                        premiumCost, null, (resourceTMP == 0) ? (int?) null : resourceTMP);

                        // unlock heros
                        if (Map.GetSelectedBuildingInfo() != null)
                        {
                            // Shows the shop arrow while the selected task's target building still
                            // does not exist and the building just placed is of a different type.
                            if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BARRACKS &&
                                (BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0) ||
                                // unlock tower
                                TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BASIC_TOWER && TowerManager.Towers.Count == 0 ||
                                // unlock magic shop
                                TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.MAGIC_SHOP && GameData.Magic.MagicShop == null)
                            {
                                // show arrow on shop button
                                ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                            }
                        }

                        // The premium path saves with true and the normal path below saves with
                        // false.
                        Map.SaveNewBuildingPosition(true);
                    }, delegate() {
                        // The second callback runs Accept again from the start, repeating the
                        // balance check with whatever the balances are at that time.
                        Accept();
                    });
                }
			}
		}
		else
		{
            // unlock heros
            if (Map.GetSelectedBuildingInfo() != null)
            {
                if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BARRACKS &&
                    (BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0) ||
                    // unlock tower
                    TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BASIC_TOWER && TowerManager.Towers.Count == 0 ||
                    // unlock magic shop
                    TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.MAGIC_SHOP && GameData.Magic.MagicShop == null)
                {
                    // show arrow on shop button
                    ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE,
                                           -1.25f, 0.7f, 45f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                }
            }

			// The balance covers the cost, so the position is saved directly.
			Map.SaveNewBuildingPosition(false);
            // Premium purchases are logged as a buy. Otherwise a build is logged, with the cost in
            // the primary or the secondary slot to match costType.
            if (resourceIsPremium)
            {
                AnalyticsManager.LogBuildingBuy(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel,
                                               1, usedResourceForBuilding, null, null);
            } else if (costType == Building.COST_TYPE.PRIMARY_RESOURCE)
            {
                AnalyticsManager.LogBuildingBuild(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel,
                                               1, usedResourceForBuilding, null);
            }
		    else
            {
                AnalyticsManager.LogBuildingBuild(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel,
                                               1, null, usedResourceForBuilding);
            }
		}
	}
	
	/// <summary>
	/// Rebuilds the bar from scratch each frame: everything is turned off, the buttons that fit the
	/// current selection are turned back on, and the layout pass at the end places and commits each
	/// button.
	/// </summary>
	public void Update()
	{		
		foreach(var a in bbsButtons) {
			a.SetActive(false);
		}
				
		// Applies the visibility requested during the previous frame. The flags are then cleared
		// and may be set again below.
		if (acceptButton.IsEnabled != acceptIsActive) {
			acceptButton.IsEnabled = acceptIsActive;
		}
		if (cancelButton.IsEnabled != cancelIsActive) {
			cancelButton.IsEnabled = cancelIsActive;
		}
		
		acceptIsActive = false;
		cancelIsActive = false;
		
		priceTagName.IsEnabled = false;
		priceTagPrice.IsEnabled = false;
		
		
		// A selection that was just dropped returns the wall buttons to "select line" for the next
		// wall picked.
		if (Map.JustUnselected)
			selectAllWallSwitch = false;
			
			
		thescript.hideWhenNoSelection.SetActive(Map.IsBuildingSelected());
		
		if (Map.IsBuildingSelected())
		{	
				
			// The label is rebuilt only for a new selection, the start of building mode, or a
			// level change, so text is not rendered every frame.
			if (MapController.UserSelectedNewBuilding || Map.StartBuildingMode || lastLevelOfSelectedBuilding != Map.GetSelectedBuildingInfo().CurrentUpgradeLevel)
			{
				var buildingName = Translate.Simple(BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type).name);
				// In right-to-left mode the level comes first, "(Level 3) Name" instead of "Name
				// (Level 3)".
				if (GlobalController.ModeRightToLeft)
				{
					selectedInfoLabel.SetText("("+ Translate.Simple("Level") +" "+ Map.GetSelectedBuildingInfo().CurrentUpgradeLevel +") " + buildingName);
				}
				else
				{
					selectedInfoLabel.SetText(buildingName +" ("+ Translate.Simple("Level") +" "+ Map.GetSelectedBuildingInfo().CurrentUpgradeLevel +")");
				}
				selectedInfoLabel.RenderText();
				lastLevelOfSelectedBuilding = Map.GetSelectedBuildingInfo().CurrentUpgradeLevel;
					
				// Turns building mode off so StartBuildingMode does not cause a rebuild on every
				// later frame.
				Map.TurnOffStartBuildingMode();
			}
		   	
			// The bar's cancel button is shown whenever IsBarVisible is true, whether the building
			// is built or not.
			thescript.cancelButton.SetActive(Map.GetSelectedBuildingInfo().IsBarVisible);
			
			// A built building gets the bar; an unbuilt one takes the placement branch with
			// accept, cancel and the price tag.
			if (Map.GetSelectedBuildingInfo().IsBuilt)
			{				
				selectedInfoLabel.gameObject.SetActive(true);
			
		
				// While IsBarVisible is true the premium button is shown. It gets a task arrow
				// only for the four task and building-type pairs below, and only when no window is
				// open.
				if (Map.GetSelectedBuildingInfo().IsBarVisible)
				{
					// show arrow on use premium button if
                    // test building cancel
                    // unlock shop
                    // unlock hero portal
                    if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BARRACKS ||
                        TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BASIC_TOWER ||
                        TasksManager.LastSelectedTask == TasksManager.TaskID.TASK79 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAIN_BUILDING ||
                        TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAGIC_SHOP)
					{
						if (WindowManager.CurrentWindow == WindowType.NONE)
							ArrowManager.ShowArrow(thescript.usePremiumButton.gameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.7f, 0, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
					}
					else
					{
						// For any other pairing the arrow is removed from the premium button.
						ArrowManager.HideArrow(false, thescript.usePremiumButton.gameObject);
					}
					thescript.usePremiumButton.SetActive(true);
				}
				
				if (!Map.GetSelectedBuildingInfo().IsEnvironmentObstacle && !Map.GetSelectedBuildingInfo().IsDecoration) {
					
					// Info only applies to a single building; selecting several wall pieces hides
					// it.
					if (Map.GetSelectedBuildingInfo().Count == 1) {
						thescript.infoButton.SetActive(true);
					}	
					
					// The upgrade button stays hidden while IsBarVisible is true and during the
					// frame right after an upgrade cancel.
					if (Map.GetSelectedBuildingInfo().CanBeUpgraded && !Map.GetSelectedBuildingInfo().IsBarVisible && !forceHideUpgrade) {

						// While the main building is gated by these task conditions, upgrade is
						// offered only with TASK79 selected and no window open, together with an
						// arrow. Otherwise it stays hidden.
						if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAIN_BUILDING && (BarracksManager.GetOtherBuildingByID(0).UpgradeLevel < 2) &&
						    (TasksManager.GetTask(1).status == TasksManager.TaskState.LOCKED ||
                             TasksManager.ContainsTask(TasksManager.TaskID.TASK79))) {
							// wait for the task to end
							if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK79 && WindowManager.CurrentWindow == WindowType.NONE) {									
								ArrowManager.ShowArrow(thescript.upgradeButton.gameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.7f, 0, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
								thescript.upgradeButton.SetActive(true);
							}
						}
						else
						{
							thescript.upgradeButton.SetActive(true);
						}
						
					}				
				}
				
				// Below, each building type turns on its own buttons; the main building gets edit,
				// bottles and influences.
				if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAIN_BUILDING)
				{
					thescript.villageEditButton.SetActive(true);
					
					if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK77 || 
					    TasksManager.LastSelectedTask == TasksManager.TaskID.TASK78)
					{
						if (WindowManager.CurrentWindow == WindowType.NONE)
							ArrowManager.ShowArrow(thescript.bottlesButton.gameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.7f, 0, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
					}
					
					thescript.bottlesButton.SetActive(true);
					thescript.influencesButton.SetActive(true);
				}
				else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.WALL || Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MOAT)
				{
					// The selection buttons are hidden while dragging. selectAllWallSwitch picks
					// which of the two is shown, and rotate needs at least two pieces.
					if (!Map.GetSelectedBuildingInfo().IsDrag) {

						if (selectAllWallSwitch)
							thescript.selectAllWallButton.SetActive(true);
						else
							thescript.selectWallButton.SetActive(true);

					}
						
					if (Map.GetSelectedBuildingInfo().Count > 1)
						thescript.rotateWallButton.SetActive(true);	
				}
				else if (!Map.GetSelectedBuildingInfo().IsUnderConstruction) {
					// Both generator types share the collect buttons and differ only in which
					// resource sprite is shown; the collect-all button reorders its resources each
					// frame.
					if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR)
					{
						thescript.goldSpriteObject.SetActive(true);
						thescript.foodSpriteObject.SetActive(false);
						thescript.getResourceButton.SetActive(true);
						thescript.getAllResourceButton.SetActive(true);
						((GetAllResourcesButtonScript) thescript.getAllResourceButton).RefreshResourcesOrder();
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR)
					{
						thescript.goldSpriteObject.SetActive(false);
						thescript.foodSpriteObject.SetActive(true);
						thescript.getResourceButton.SetActive(true);
						thescript.getAllResourceButton.SetActive(true);
						((GetAllResourcesButtonScript) thescript.getAllResourceButton).RefreshResourcesOrder();
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BARRACKS)
					{
						thescript.hireButton.SetActive(true);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAGIC_SHOP)
					{
						thescript.magicButton.SetActive(true);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.TRAINING_CAMP)
					{
						thescript.trainingButton.SetActive(true);
                        thescript.mercenaryButton.SetActive(true);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.HERO_SHOP)
					{
	                    thescript.heroShopButton.SetActive(true);
	                    thescript.heroCalcButton.SetActive(true);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.HERO_PLATFORM)	
					{
						thescript.heroPlatformButton.SetActive(true);
						
						// show 'ressurect hero' button when a killed hero is on this platform
						int heroID = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
						bool respawnStartToggle = false;
						if(heroID != -1)
						{
							Hero hero = HeroManager.DictionaryOfHeroes[heroID];
							respawnStartToggle = hero.IsRespawning;
						}
						thescript.heroResurrectButton.SetActive(respawnStartToggle);
						
						// only show 'ressurect all heros' when at least two heroes are dead
						int heroRespawningCount = 0;
						foreach (HeroPlatform singlePlatform in BarracksManager.HeroPlatforms)
						{
							if(singlePlatform.HeroId != -1)
							{
								Hero hero = HeroManager.DictionaryOfHeroes[singlePlatform.HeroId];
								if(hero.IsRespawning)
								{
									heroRespawningCount++;
								}
							}
						}
						thescript.heroResurrectAllButton.SetActive(heroRespawningCount > 1);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.GUILDHALL)
					{
						thescript.guildButton.SetActive(true);
						// Uber mode is offered only when GameData.GuildID is not null.
						thescript.enterUberModeButton.SetActive(GameData.GuildID != null);
					}
					else if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.FARM)
					{						
						thescript.plantResourcesButton.SetActive(true);
						
						// Returns a farm index, or -1 when nothing is planted. The index picks the
						// farm in Farm.AllFarms whose resource decides the harvest icon.
						int farmID = Farm.CheckIfAnythingIsPlanted();						
						if(farmID != -1){  		// there is something to harvest					
							thescript.harvestResourcesButton.SetActive(true);							
							thescript.harvestIcon.SetTextWithRender(SpecialIcons.FarmSymbolHarvestIcon(Farm.AllFarms[farmID].GatheredResource));
						}
						
						Farm selectedFarm = (Farm)Map.GetSelectedBuildingInfo().GetBuilding;
						
						// Stop farming is offered only while the selected farm is gathering
						// something.
						thescript.stopFarmingButton.SetActive(selectedFarm.GatheredResource != Farm.resourceType.NOTHING);
					}
					
					// Sell and destroy stay hidden while IsBarVisible is true.
					if (Map.GetSelectedBuildingInfo().IsDecoration && !Map.GetSelectedBuildingInfo().IsBarVisible)
						thescript.sellDecorationButton.SetActive(true);	
						
					if (Map.GetSelectedBuildingInfo().IsEnvironmentObstacle && !Map.GetSelectedBuildingInfo().IsBarVisible)
						thescript.destroyButton.SetActive(true);	
				}
	
			}
			else
			{
				// Unbuilt placement: the label is hidden and accept and cancel are requested,
				// taking effect on the next frame.
				selectedInfoLabel.gameObject.SetActive(false);

				acceptIsActive = true;
				cancelIsActive = true;
				
				var pos = Isometric.MapToScreen(Map.GetSelectedBuildingInfo().Position);
				// Accept sits 3 units to the right and cancel 3 to the left of the building's
				// screen point, 1 unit up, at z -5.
				acceptButton.Position = new Vector3(pos.x + 3, pos.y + 1, -5);
				cancelButton.Position = new Vector3(pos.x - 3, pos.y + 1, -5);
				
				var buildingName = Translate.Simple(BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type).name);
				
				int connectionCounter = 1;
				// For walls and moats the name gets a count suffix, for example "[x6]" for six
				// pieces.
				if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.WALL ||
				    Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MOAT)
				{
					 connectionCounter = Map.ConnectorCount();
					
					 buildingName += "</> [x"+ connectionCounter +"]";
				}
				
				priceTagName.SetTextBoxValue = "<priceTagName>" + buildingName;
				
				// Total is the price per piece times the piece count, for example 50 × 6 = 300.
				int cost = Map.GetSelectedBuildingInfo().TotalBuyCost * connectionCounter;
				
				var costString = SpecialMath.FormatNumber(cost);			
									
				// The price is tagged good or bad by comparing it with the balance it will be paid
				// from, and then the matching currency symbol tag is added.
				if (Map.GetSelectedBuildingInfo().CostType == Building.COST_TYPE.PRIMARY_RESOURCE)
				{
					if (cost > GameData.VillageOwner.Primary)
						costString = "<priceBad>" + costString + "</>";
					else
						costString = "<priceGood>" + costString + "</>";
					
					costString += "<symbols>P</>";					
				}
				else if (Map.GetSelectedBuildingInfo().CostType == Building.COST_TYPE.SECONDARY_RESOURCE)
				{
					if (cost > GameData.VillageOwner.Secondary)
						costString = "<priceBad>" + costString + "</>";
					else
						costString = "<priceGood>" + costString + "</>";
					
					costString += "<symbols>S</>";
				}
				else if (Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.FARM)
				{
					if (cost > GameData.Premium)
						costString = "<priceBad>" + costString + "</>";
					else
						costString = "<priceGood>" + costString + "</>";
					
					costString += "<symbols>$</>";
				} 
				else  // farms
                {
                    // they are always built with primary resources
                    if (cost > GameData.VillageOwner.Primary)
                        costString = "<priceBad>" + costString + "</>";
                    else
                        costString = "<priceGood>" + costString + "</>";

                    costString += "<symbols>P</>";
                }
				
				
				priceTagPrice.SetTextBoxValue = costString;
				
				priceTagName.IsEnabled = true;
				priceTagPrice.IsEnabled = true;
			}
		}
		
		// forceHideUpgrade was already used in this frame, so it is cleared here.
		forceHideUpgrade = false;
			
		
		int posX = 0;		
		// When more than 4 buttons are active, each slot shrinks to 80% of the base width.
		var width = (BBSButton.ActiveBBSCount > 4) ? (basicButtonWidth * 0.8f) : (basicButtonWidth);
		foreach(BBSButton a in bbsButtons)
		{
			if (a.IsActive)				
			{
				// Centres the active buttons around 0. With 3 active and slot width w, the
				// positions are -w, 0 and +w; with 5 active the slots are 0.8w wide, running from
				// -1.6w to +1.6w.
				a.X = ((posX - BBSButton.ActiveBBSCount / 2.0f + 0.5f) * width);
				posX += 1;
			}
			
			// Commit is called on every button, active or not, so hidden ones also apply their
			// state.
			a.Commit();
		}
	}
	
	#region OnGameLoadCompleted
	
	/// <summary>
	/// Creates the tutorial while the END tutorial progress is still 0. It also marks the game as
	/// loaded before OnReturnToGame runs, and shows the event tutorial only after main tutorial
	/// step 14. Otherwise the event timer is hidden.
	/// </summary>
	public override void OnGameLoadCompleted()
	{		
		if (TutorialManager.GetProgress(TutorialType.END) == 0)
		{
			// Create Tutorial
			Tutorial.Create();					
		}

        LORLEZAHelperDeepLinking.isGameLoaded = true;
        LORLEZAHelperDeepLinking.OnReturnToGame();
		
		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) >= 14)
		{
			InvadersManager.Instance.ShowInfluenceHeroArrivedInfo();
			
			ShowEventTutorial();
		}
		else
		{
			eventButton.gameObject.GetComponent<GlobalEventTimer>().Show(false);
		}
	}

	/// <summary>
	/// Builds a holder under eventButton, 3 units to the right, turned -90° around z and scaled 2.
	/// The arrow prefab goes inside it at the origin with sorting order 0. Each call makes a new
	/// holder and overwrites the field.
	/// </summary>
	private void CreateEventTutorialArrow()
	{
		eventTutorialArrow = new GameObject("TutorialArrow");
		eventTutorialArrow.transform.parent = eventButton;
		eventTutorialArrow.transform.localPosition = new Vector3(3f, 0f, 0f);
		
		GameObject arrow = Instantiate(Resources.Load<GameObject>("Prefabs/TutorialArrow")) as GameObject;
		arrow.GetComponentInChildren<SpriteRenderer>().sortingOrder = 0;
		arrow.transform.parent = eventTutorialArrow.transform;
		arrow.transform.localPosition = StaticDefinition.Vector3Zero;
		
		eventTutorialArrow.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		eventTutorialArrow.transform.localScale = new Vector3(2f, 2f, 1f);
	}
	
	public void HideEventTutorial()
	{
		// Destroying the holder also removes the arrow child placed under it.
		Destroy(eventTutorialArrow);
	}
	
	/// <summary>
	/// Does nothing when there is no starter event. The event timer is shown only once EVENT
	/// progress is above 0.
	/// </summary>
	public void ShowEventTutorial()
	{
		if (CyclicEventManager.FindEvent(RankingWindow.MiscType.STARTER) == null)
		{
			return;
		}
		eventButton.gameObject.GetComponent<GlobalEventTimer>().Show(TutorialManager.GetProgress(TutorialType.EVENT) > 0);		
		
		// Progress 1 schedules EventTutorial through AutoUpdateByDelegate instead of running it
		// right away.
		if(TutorialManager.GetProgress(TutorialType.EVENT) == 1)
		{
			// to show the event tutorial with delay
			AutoUpdateByDelegate.Create(EventTutorial, 1);
		}
		else if(TutorialManager.GetProgress(TutorialType.EVENT) == 2)
		{
			// With the event info window open at progress 2, the tutorial moves to 3 and the arrow
			// is moved onto the ranking panel's button. This branch expects eventTutorialArrow to
			// exist already, made by EventTutorial or by the else branch on an earlier call.
			if (WindowManager.CurrentWindow == WindowType.EVENT_INFO)
			{
				TutorialManager.SetProgress(TutorialType.EVENT, 3, true);
				
				RankingPanelScript rankingPanel = ElementManager.Get<RankingPanelScript>("RankingPanel");
				
				eventTutorialArrow.transform.parent = rankingPanel.leftAltButton.gameObject.transform;
				eventTutorialArrow.transform.localPosition = new Vector3(0f, 0.15f, 0f);
				eventTutorialArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
				eventTutorialArrow.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
				
				SpeechBubble.AllowSkip();
				SpeechBubble.ShowHelper();
				SpeechBubble.AddBubble(Translate.Simple("EventTutorial.Part3"));
				SpeechBubble.AddBubble(Translate.Simple("EventTutorial.Part4"));
				SpeechBubble.AddBubble(Translate.Simple("EventTutorial.Part5"));
				SpeechBubble.HideHelper();
				
			}
			else if (eventTutorialArrow == null)
			{
				CreateEventTutorialArrow();
			}
			
		}
	}
	
	/// <summary>
	/// Runs the first event tutorial step only while the world is visible: it sets progress to 2,
	/// creates the arrow and queues the first two bubbles. It returns false when the step ran and
	/// true when it was skipped.
	/// </summary>
	private bool EventTutorial()
	{
		if(Main.IsWorldVisible)
		{
			TutorialManager.SetProgress(TutorialType.EVENT, 2, true);
			
			CreateEventTutorialArrow();
			
			SpeechBubble.AllowSkip();
			SpeechBubble.ShowHelper();
			SpeechBubble.AddBubble(Translate.Simple("EventTutorial.Part1"));
			SpeechBubble.AddBubble(Translate.Simple("EventTutorial.Part2"));
			SpeechBubble.HideHelper();
			
			return false;
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Progress 1 and 2 count as active; 0 (not started) and 3 or more do not.
	/// </summary>
	public bool IsEventTutorialActive()
	{
		return (TutorialManager.GetProgress(TutorialType.EVENT) == 1 ||
			    TutorialManager.GetProgress(TutorialType.EVENT) == 2);
	}	

	public void ShowTutorialArrowOnAccept()
	{
		// Puts the tutorial arrow on the accept button; the button only shows while a placement is
		// pending.
		ArrowManager.ShowArrow(acceptButton.GetGameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.25f, 0f, 2f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
	}
	
	
	#endregion
		
	/// <summary>
	/// Waits until all windows are ready, because the miniature data comes from the chat window.
	/// The icon gets a y rotation of 0 when flipAxisX is true and 180 when it is false.
	/// </summary>
	public void SetAvatar(string avatarKey)
	{
		WindowManager.ExecuteWhenAllWindowsAreReady(delegate(){
            ChatWindow.MiniatureData data = ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT).GetMiniatureByKey(avatarKey);
			avatarFrame.sprite = ReferenceDictionary.GetSprite(data.frameKey);
			avatarIcon.sprite = CommonReferences.FindMiniature(data.miniatureKey);
			avatarIcon.transform.localRotation = Quaternion.Euler(0, data.flipAxisX ? 0 : 180, 0);
		});
	}
}
