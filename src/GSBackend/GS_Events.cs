/*
 * Sends client actions to a GameSparks backend as named log-event requests and applies the
 * server's answer to local game state. Each public event method reads its arguments by position
 * with GetParam, puts them on a request, stores a response handler in the shared
 * instance.lastCallback and then sends the request. Most handlers pass the response through
 * OnReceive and change local data only when it reports no errors. The private helpers turn server
 * hero dictionaries into Hero objects and rebuild the HeroManager collections. They also register
 * hero textures and attach an invader hero.
 */
using UnityEngine;
using SP = SpecialMath;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class GS_Events
{
	// ----------------------------------------------------------------
	// ------------------------- BOTTLE_USE ---------------------------
	// ----------------------------------------------------------------
	//  - paramteres: Bottle bottle, int count, LockItem li, Building building, SimpleDelegate action
	public static void BottleUse() 
	{
		// Arguments come from the current parameter list by index: 0 is the bottle, 1 the number
		// of bottles used.
		Bottle bottle = GetParam<Bottle>(0);			
		int count = GetParam<int>(1);		

		// extra data
		Building buildingTMP = null;		
		LockItem li = null;			
		SimpleDelegate action = null;				
		// Set only for MAGIC bottles. The MAGIC branch of the handler reads it with .Value, so it
		// relies on this being filled for the same bottle type.
		MagicManager.MAGIC_CATEGORY? magicCategory = null;		 // category data		

		var requestBottleUse = new LogEventRequest_Manual("BOTTLE_USE");
		// The optional lock item at index 2 is read only when the list holds more than three
		// entries. The callback at index 4 is read only when it holds more than five. NR is sent
		// only when more than one bottle is used.
		requestBottleUse.SetString("BOTTLE", BottleManager.StringifyBottle(bottle));
		
		// LockItem		
		if(parameters.First.Value.Count > 3 && GetParam<LockItem>(2) != null)
			li = GetParam<LockItem>(2);
        
        // Building TIME        
		BottleType bType = BottleManager.GetBottleType(bottle);
		// The building at index 3 is read only for building-time bottles. The server receives its
		// GS_BuildingID.
		if(bType == BottleType.BUILDING_TIME)
        {
			if (GetParam<Building>(3) != null)
			{
				buildingTMP = GetParam<Building>(3);
				requestBottleUse.SetInt("B_ID", buildingTMP.GS_BuildingID);
			}
		}

		// categories
		if(bType == BottleType.MAGIC)
		{
			// The category is the one selected in the magic window, so that window must be
			// obtainable here. It is sent by its enum name.
			magicCategory = ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC).selectedCategory;
			requestBottleUse.SetString("CATEGORY", magicCategory.ToString());
		}

		// callback
		if(parameters.First.Value.Count > 5)
			action = GetParam<SimpleDelegate>(4);

		// other
		if(count > 1)
			requestBottleUse.SetInt("NR", count);
		        
        // The handler captures bottle, count, bType, the lock item, the building, the callback and
        // the category. Branches may overwrite count before the shared removal and analytics code
        // at the end uses it.
        instance.lastCallback = (LogEventResponse response) => {
			// OnReceive turns the raw response into a struct, and nothing below runs unless it
			// reports no errors.
			OnReceiveStruct r = OnReceive(response);
			if(r.noErrors) 
			{
				// Cleared by branches that show an informational message instead of applying the
				// item. The final block then removes no bottles, runs no callback and logs no
				// analytics.
				bool display_dialog = true;
                // Per-bottle value times count; for example, 3 bottles worth 500 each give 1500.
                // Only the RESOURCE branch uses it.
                int bValue = count * BottleManager.GetBottleValue(bottle);
				
				// release lock item if available
				if(li != null)
					li.Release();
                
				switch(bType) {
					case BottleType.DEV_ITEM:			// bottle stats - OnSuccess action 
						// Developer items refresh the account, show the sync shield and request a
						// switch back to Village gameplay.
						Main.OnAccountChange();
						ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();	
						GS_Events.RequestEvent(ChangeGameplayType, GameplayType.Village);
						break;
					case BottleType.ARENA_CHEST:		// ARENA CHEST
						// Rewards is a list of bottle ids. Each entry becomes its own dialog row
						// with count 1, so a repeated id appears twice rather than as count 2.
						var rArenaChest = r.success.BaseData["Rewards"] as IEnumerable<object>;
						var bottlesArenaChest = new List<Bottle>();
						var bottleCountArenaChest = new List<int>();
					
						for (int i = 0; i < rArenaChest.Count(); i++)
						{
							var rewardIDJustBottle = rArenaChest.ElementAt(i).ToString();
							bottlesArenaChest.Add(BottleManager.ParseBottle(rewardIDJustBottle));
							bottleCountArenaChest.Add(1);
						}						

                        // open reward window
                        ChestRewardsDialog arenaChestWorld = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/ChestRewardsDialog"))).GetComponent<ChestRewardsDialog>();
                        // The dialog is created from a Resources prefab, placed at z = -22 and
                        // given the rarity of the opened bottle.
                        arenaChestWorld.gameObject.transform.position = new Vector3(0, 0, -22);
                        arenaChestWorld.Show(bottlesArenaChest, bottleCountArenaChest, BottleManager.GetBottleRarity(bottle));
						break;
					case BottleType.RESOURCE:			// resource bottles - add resources
						// Only the small, medium and large primary and secondary bottles change
						// resources here. Any other RESOURCE bottle adds nothing, although it is
						// still removed below.
						if(bottle == Bottle.PRIMARY_S || bottle == Bottle.PRIMARY_M || bottle == Bottle.PRIMARY_L)
							GameData.AddPrimary(bValue);

						if(bottle == Bottle.SECONDARY_S || bottle == Bottle.SECONDARY_M || bottle == Bottle.SECONDARY_L)
							GameData.AddSecondary(bValue);

						break;
					case BottleType.SHIELD:			// shield bottle - set shield time
                        // The shield display is updated only when the server returns a Shield
                        // value above zero and a ShieldDisplay element is present.
                        if (r.success.ContainsKey("Shield")) {
							AnalyticsManager.LogShieldActivate("ShieldBottle: " + bottle.ToString());
							long shieldTime = r.success.GetLong("Shield").Value;
							if (shieldTime > 0)
							{
								ShieldDisplayScript sds = ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay");			
								if (sds != null)
									sds.SetShieldTime(shieldTime);
							}
						}
						break;			
					case BottleType.MAGIC:			// magic bottles - add magic spell		
                        // The server flags are checked in the order NoSlot, NoShop, SpellBought,
                        // and the first one found shows its message and keeps the bottle. With
                        // none of them, the spell is added to the selected category. The spell
                        // type comes from converting the bottle to MAGIC_TYPE by enum name.
                        if (r.success.ContainsKey("NoSlot")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.NoSpellSlotTitle"), Translate.Simple("Dialog.NoSpellSlotBody"));
							display_dialog = false;
                        }
						else if (r.success.ContainsKey("NoShop"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.NoShopTitle"), Translate.Simple("Dialog.NoShopBody"));
							display_dialog = false;
						}
                        else if (r.success.ContainsKey("SpellBought"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.SpellBoughtTitle"), Translate.Simple("Dialog.SpellBoughtBody"));
							display_dialog = false;
						}
                        else {
                            GameData.Magic.AddMagic(MagicConfig.Load((MagicManager.MAGIC_TYPE)SpecialMath.ToEnum<MagicManager.MAGIC_TYPE>(bottle)), magicCategory.Value);

                            // set timer for spell if it's a defense spell (with timer)
                            if (r.success.ContainsKey("SpellDuration")) {
                                // Spells that come back with a duration also get their timers set
                                // from the same response.
                                SetTimersForDefenseSpells(r);
                            }
                        }
						break;
					case BottleType.HERO:				// hero				
						// Hero bottles trigger a fresh load of the hero list.
						RequestEvent(HeroesLoad, false);
						break;
					case BottleType.BUILDING_TIME:		// building time	
						ElementManager.Get<BuildingTimeBottleDialog>("BuildingTimeBottleDialog").Hide(false);

                        // check if upgraded
                        if (r.success.ContainsKey("Upgraded")) {                            
                            // When the server answers Upgraded, only the fail message is shown and
                            // the bottle is kept.
                            DialogWindow.AddMessage(Translate.Simple("Dialog.UpgradeFailTitle"), Translate.Simple("Dialog.UpgradeFailBody"));
							display_dialog = false;
                        }
                        else {
                            // Server times are in milliseconds and are truncated to whole seconds;
                            // for example, 90500 ms becomes 90.
                            int time = (int)(r.success.GetLong("Time").Value / 1000f);

                            // Farms take the remaining and start times. Other buildings take the
                            // remaining and total times for their progress bar.
                            if (buildingTMP is Farm)
                            {
                                int starttime = (int)(r.success.GetLong("StartTime").Value / 1000f);
                                (buildingTMP as Farm).setTime(time, starttime);
                            }
                            else
                            {
                                // A Count in the response replaces count. That value then drives
                                // the task progress, the removal loop and the analytics below.
                                int totaltime = (int)(r.success.GetLong("TotalTime").Value / 1000f);

                                // minion coffee
                                if (r.success.ContainsKey("Count"))
                                    count = r.success.GetInt("Count").Value;

                                // increase task progress - construct buildings
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK128, count);

                                // buildingTMP is set only when a building was passed at index 3.
                                buildingTMP.SetBarTime(time, totaltime);
                            }

                            DialogWindow.AddMessage(Translate.Simple("Dialog.UpgradeSuccessTitle"), Translate.Simple("Dialog.UpgradeSuccessBody"));
                        }
						break;		
					case BottleType.CHEST:
						// Each reward is either "BOTTLE:amount" or a bare bottle id. For example,
						// "X:5" gives bottle X with count 5, and a bare id gives count 1.
						var rChest = r.success.BaseData["Rewards"] as IEnumerable<object>;
						var bottlesChest = new List<Bottle>();
						var bottleCountChest = new List<int>();
					
						for (int i = 0; i < rChest.Count(); i++)
						{
							var chestReward = rChest.ElementAt(i).ToString();
							if (chestReward.Contains(":"))
							{
								var splitted = chestReward.Split(':');
								
								// Only the first two parts of the split are used.
								int value = SP.ToInt(splitted[1]);					

								bottleCountChest.Add(value);
								bottlesChest.Add(BottleManager.ParseBottle(splitted[0]));
							}
							else
							{
								bottleCountChest.Add(1);
								bottlesChest.Add(BottleManager.ParseBottle(chestReward));
							}
						}						

						// open reward window
						ChestRewardsDialog chest = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/ChestRewardsDialog"))).GetComponent<ChestRewardsDialog>();
						chest.gameObject.transform.position = new Vector3(0, 0, -22);
						chest.Show(bottlesChest, bottleCountChest, BottleManager.GetBottleRarity(bottle));

						// Chest-opening task progress grows by the number of bottles used.
						TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK30, count);
						break;
					case BottleType.BOX:
						// [{"Count":3,"Bottle":"PARTY_ENERGY"}]

						var rList = r.success.BaseData["Rewards"] as IEnumerable<object>;

						var bottleList = new List<Bottle>();
						var bList = new List<int>();
						// Each box reward is a dictionary with Bottle and Count keys, matching the
						// sample payload above.
						foreach (IDictionary<string, object> rr in rList)
						{
							bottleList.Add(BottleManager.ParseBottle(rr["Bottle"]));
							bList.Add(SpecialMath.ToInt(rr["Count"]));
						}

						ChestRewardsDialog box = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/ChestRewardsDialog"))).GetComponent<ChestRewardsDialog>();
						box.gameObject.transform.position = new Vector3(0, 0, -22);
						box.Show(bottleList, bList, BottleManager.GetBottleRarity(bottle));
						break;
                    case BottleType.COLLECTABLE:
                        // Using a collectable advances its task by one. If the hero list has room,
                        // the bottle named without its "C_" prefix is then used once with a new
                        // lock item.
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK26, 1);

                        if (!BottleManager.CheckIfHeroCountIsFull()) {
                            BottleManager.UseBottle(SpecialMath.ToEnum<Bottle>(bottle.ToString().Replace("C_", string.Empty)), 1, true, BottleManager.CreateLockItem());
                        }
                        break;
					case BottleType.ENERGY:
						// Energy bottles reload all limits from the returned Limits object,
						// measured against the server time.
						long serverTime = r.success.GetLong("ServerTime").Value;
						LimitManager.Load(r.success.GetObject("Limits"), serverTime);						
						break;
					case BottleType.RANDOM_HERO:
						// The random-hero prefab is shown at z = -22 with the hero returned in
						// NewHero.
						var prefab = Resources.Load<GameObject>(@"GUI/Prefabs/RandomHero");
						RandomHeroScript rh = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<RandomHeroScript>();
						rh.gameObject.transform.position = new Vector3(0, 0, -22);							

						var isHeroListFull = BottleManager.CheckIfHeroCountIsFull();

						Bottle newHero = BottleManager.ParseBottle(r.success.GetString("NewHero"));							
						rh.Activate(newHero, isHeroListFull);

						// The new hero bottle is added to the inventory in every case. It is used
						// straight away only when the hero list is not full.
						BottleManager.GameSparks.Add(newHero);

						if(!isHeroListFull)
							BottleManager.UseBottle(newHero, 1, true, BottleManager.CreateLockItem());
						break;
					case BottleType.HERO_SLOT:
						// With count set to zero, the removal loop below removes nothing and
						// analytics logs zero.
						count = 0;
						break;
				}
				
				if(display_dialog)
				{
					// Removes one bottle per iteration, count times in total.
					for (int i = 0; i < count; i++)
						BottleManager.RemoveBottle(bottle);					

					// call user function if available
					if(action != null)
						action();

					// analytics
					if (bType == BottleType.RANDOM_HERO)
                    {
						// NewHero is parsed again here because the branch's local variable is out
						// of scope.
						Bottle newHeroBottle = BottleManager.ParseBottle(r.success.GetString("NewHero"));
						AnalyticsManager.LogUseItem_RANDOM_HERO(bottle, newHeroBottle, count);
					}
					else
						AnalyticsManager.LogUseItem(bottle, count);
				}
			}
		};

		requestBottleUse.Send(instance.lastCallback);		 
	}	

	// ----------------------------------------------------------------
	// -------------------------  REMOVE_WEB --------------------------
	// ----------------------------------------------------------------
	//  - paramteres: int buildingID
	public static void RemoveWeb() 
	{		
		// The building number is prefixed; for example, 12 is sent as "ID_12". The success handler
		// does nothing beyond OnReceive.
		string buildingID = ("ID_" + GetParam<int>(0).ToString());
		
		var requestRemoveWeb = new LogEventRequest_Manual("REMOVE_WEB");
		requestRemoveWeb.SetString("BuildingID", buildingID);				

		instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{
			}
		};
		
		requestRemoveWeb.Send(instance.lastCallback);		 
	}


	// ----------------------------------------------------------------
	// -------------------------- ADD_BOTTLE --------------------------
	// ----------------------------------------------------------------
	//  - paramteres: ItemCraftingWondow.Recipe recipe,  SimpleDelegate sdel, int recipe_cnt
	public static void AddBottle() 
	{		
		// Arguments: recipe at index 0, completion callback at 1, number of items to craft at 2.
		var craftingRecipe = GetParam<ItemCraftingWindow.Recipe>(0);
		SimpleDelegate sdel = GetParam<SimpleDelegate>(1);			
		int recipeCNT = GetParam<int>(2);
		
		var requestCrafting = new LogEventRequest_Manual("ADD_BOTTLE");		
		requestCrafting.SetInt("UID", craftingRecipe.UID);
        requestCrafting.SetInt("CNT", recipeCNT);
		
		instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{				
                // increase task progress
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK25, recipeCNT);
				
				// spend resources
				GameData.SpendPremium(craftingRecipe.PremiumCost * recipeCNT);
				GameData.SpendPrimary(craftingRecipe.PrimaryCost * recipeCNT);
				GameData.SpendSecondary(craftingRecipe.SecondaryCost * recipeCNT);
				GameData.UseTrophies(craftingRecipe.TrophiesCost * recipeCNT);
				GameData.AddToExperiencePool(-craftingRecipe.KnowledgeCost * recipeCNT);

				// spend bottles
				foreach (var constBottle in craftingRecipe.BottleCost)
				{
					// Each ingredient bottle is removed in its per-item amount times the item
					// count.
					BottleManager.GameSparks.Remove(constBottle.Key, (constBottle.Value * recipeCNT));
                }						
				
				// save craft array
				GameData.CraftingArray.Add(new GameData.CraftingRecipe(){RecipeUID = craftingRecipe.UID, TimeLeft = (craftingRecipe.Time * recipeCNT), RecipeCNT = recipeCNT});				
				
				// unlock lock item
				ItemCraftingWindow.locked = false;					
				
                // Before this, a crafting entry is queued with TimeLeft = recipe time × count and
                // the crafting window's static lock is cleared. The callback runs only if the
                // crafting window is still current.
                if (WindowManager.CurrentWindow == WindowType.ITEM_CRAFTING) {	
                    sdel();
				}

                AnalyticsManager.LogCreateItem(craftingRecipe, recipeCNT);
			}
		};
		
		requestCrafting.Send(instance.lastCallback);		 
	}

	// ----------------------------------------------------------------
	// ------------------------- BOTTLE_SELL --------------------------
	// ----------------------------------------------------------------
	//  - paramteres: Bottle bottle, int count, LockItem li
	public static void BottleSell() 
	{		
		// Arguments: bottle, count and lock item. The lock item is released without a null check
		// on success, so callers are expected to pass one.
		Bottle bottle = GetParam<Bottle>(0);			
        int count = GetParam<int>(1);		
		LockItem li = GetParam<LockItem>(2);

		var request = new LogEventRequest_Manual("BOTTLE_SELL");
		request.SetString("BOTTLE", BottleManager.StringifyBottle(bottle));
        request.SetInt("NR", count);		
        
        instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{				
				// release lock item					
				li.Release();

                // Removes count bottles. The experience pool then gains count × sell value; for
                // example, 4 × 25 = 100.
                for (int c = 1; c <= count; c++) {
				    BottleManager.RemoveBottle(bottle);									
				}

                GameData.AddToExperiencePool(count * BottleManager.GetBottleSell(bottle));                
			}
		};
		
		request.Send(instance.lastCallback);		 
	}

	// ----------------------------------------------------------------
	// ------------------------- APPLY_SKIN ---------------------------
	// ----------------------------------------------------------------
	//  - paramteres: int heroID, BottleMetaData md, LockItem li
	public static void ApplySkin() 
	{	
		// Arguments: hero id, skin metadata (sent in string form) and a lock item that is released
		// only after a successful response.
		int heroID = GetParam<int>(0);			
        BottleMetaData metaData = GetParam<BottleMetaData>(1);		
        LockItem li = GetParam<LockItem>(2);		

		var request = new LogEventRequest_Manual("APPLY_SKIN");		
		request.SetString("BOTTLE", BottleManager.StringifyMeta(metaData));
		request.SetInt("HERO_ID", heroID);
        
        instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{				
				// release lock item					
                li.Release();
			}
		};
		
		request.Send(instance.lastCallback);		 
	}

	// ----------------------------------------------------------------
	// --------------------------- CHECK_BOTTLING ---------------------
	// ----------------------------------------------------------------
	//  - paramteres: SimpleDelegate sdel, bool use_premium, int spent
	public static void CheckBottling() 
	{		
		// The callback is at index 0; the premium flag, the premium already spent and the
		// crafting-array index are at 1, 2 and 3.
		var sdel = GetParam<SimpleDelegate>(0);			
		
		var requestCrafting = new LogEventRequest_Manual("CHECK_BOTTLING");
        bool usePremium = GetParam<bool>(1);	
		int spent = GetParam<int>(2);			
        int craftingIndex = GetParam<int>(3);		

		// The premium flag is sent to the server as 1 or 0.
		requestCrafting.SetInt("PREMIUM", usePremium ? 1 : 0);
        requestCrafting.SetInt("C_INDEX", craftingIndex);
		
		instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{				
                // The item count is read before the entry is removed below, so craftingIndex must
                // still point at the same entry when the response arrives.
                int item_count = GameData.CraftingArray[craftingIndex].RecipeCNT;

                // increase task progress
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK25, (item_count));
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK64, (item_count));
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK91, (item_count));
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK92, (item_count));

                // The recipe is found by the UID stored in the queued entry, and its CreateItem
                // decides the extra task and the bottles added.
                var recipe = ItemCraftingWindow.FindRecipe(GameData.CraftingArray[craftingIndex].RecipeUID);
                if (recipe.CreateItem == Bottle.SILVER_STONE)
                {
                    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK138, (item_count));
                }				

				BottleManager.GameSparks.Add(recipe.CreateItem, item_count);
								
				// remove from crafting array
				GameData.CraftingArray.RemoveAt(craftingIndex);

                // analytics                
                if (usePremium)
                {
					// diff is the premium spent locally minus the server's PremiumSpend. For
					// example, 50 − 30 gives 20, which is added back. A diff of zero or less is
					// passed to SpendPremium.
					int craftingPremiumCost = r.success.GetInt("PremiumSpend").Value;
					AnalyticsManager.LogFinishItem(recipe.CreateItem, item_count, craftingPremiumCost);

					int diff = spent - craftingPremiumCost;
					if (diff > 0)
						GameData.AddPremium(diff);
					else
						GameData.SpendPremium(diff);
				}                

                // The callback runs before the crafting window refresh.
                sdel();				

				// refresh window
                if (WindowManager.CurrentWindow == WindowType.ITEM_CRAFTING) {	
				    WindowManager.GetCurrent<ItemCraftingWindow>().FullRefresh();
				}
			}
		};
		
		requestCrafting.Send(instance.lastCallback);		 
	}
	
    // ----------------------------------------------------------------
    // ---------------------- CRAFTER_BUY --------------------------
    // ----------------------------------------------------------------
    //  - paramteres: SimpleDelegate sdel
    public static void CrafterBuy() 
    {		
		// The only argument is the callback, which runs on success.
		var sdel = GetParam<SimpleDelegate>(0);		
		
		var request = new LogEventRequest_Manual("CRAFTER_BUY");
        
        instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{				
                sdel();
			}
		};
		
		request.Send(instance.lastCallback);		 
	}

    // ----------------------------------------------------------------
    // ----------------------- SETUP_SET ------------------------------
    // ----------------------------------------------------------------	
	//  - paramteres: int setupID, object setup
	public static void SetupSet() 
    {		
        // lock input
        LockItem li = GlobalLock.Create();
        // A global input lock with the "OneMoment" text is shown while the setup saves and
        // released only after a successful response.
        li.text = Translate.Simple("OneMoment");

        int setupID = GetParam<int>(0);
		object setup = GetParam<object>(1);
		
		// Uses the typed SETUP_SET request, carrying the setup id and the setup object passed at
		// index 1.
		var request = new LogEventRequest_SETUP_SET();
        request.Set_SETUP_ID(setupID);
		request.Set_SETUP(setup);		

        instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{
                // release input
                li.Release();				
			}
		};
		
		request.Send(instance.lastCallback);		 
	}

	// ----------------------------------------------------------------
	// ------------------------- SETUP_GET --------------------------
	// ----------------------------------------------------------------
	//  - paramteres: int setupID, EditConditionalScript ecScript
	public static void SetupGet() 
	{		
		// Arguments: setup id, and the script that receives the loaded data.
		int setupID = GetParam<int>(0);		
        EditConditionalScript ecScript = GetParam<EditConditionalScript>(1);		      
		
		var requestGet = new LogEventRequest_SETUP_GET();
		requestGet.Set_SETUP_ID(setupID);

		instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);		
			if(r.noErrors) 
			{
				// CONDITIONAL		
                if (r.success.BaseData["Setup"] == null)
                    ecScript.LoadSetup(null, setupID);                    
				else {
					// A null Setup reaches LoadSetup as null. Otherwise, the inner GSData
					// dictionary is passed with the same setup id.
					var data = (r.success.BaseData["Setup"] as GameSparks.Core.GSData).BaseData;								                
                    ecScript.LoadSetup(data, setupID);                    
                }
			}
		};
		
		requestGet.Send(instance.lastCallback);		 
	}

	/// <summary>
	/// For every hero entry not on platform -1, registers the texture path "Unit/" plus the
	/// lower-cased HeroType; for example, "Abc" gives "Unit/abc".
	/// </summary>
	private static void RegisterHeroesTextures(IDictionary<string, object> heroesData)
    {
        // for each hero
		foreach (var key in heroesData.Keys)
		{
			var data = SpecialMath.CastToDictionary(heroesData[key]);

			// skip remote heroes
			if (data.ContainsKey("PlatformID") && SpecialMath.ToInt(data["PlatformID"]) == -1)                
				continue;

			ResourceManager.RegisterHeroTexture("Unit/" + data["HeroType"].ToString().ToLower());
		}
    }

    /// <summary>
    /// Registers textures for own and enemy heroes from whichever keys are present, then syncs all
    /// registered hero textures once.
    /// </summary>
    private static void LoadHeroesTextures(IDictionary<string, object> item)
    {
        if (item.ContainsKey("HeroesData"))
        {
            RegisterHeroesTextures(SpecialMath.CastToDictionary(item["HeroesData"]));
        }

        if (item.ContainsKey("EnemyHeroesData"))
        {
            RegisterHeroesTextures(SpecialMath.CastToDictionary(item["EnemyHeroesData"]));
        }        
        
        ResourceManager.SyncHeroesTextures();
    }

    /// <summary>
    /// Picks HeroesData or EnemyHeroesData by the enemy flag and rebuilds the hero collections from
    /// it. The invader hero is attached afterwards, so it is not wiped by the clear inside
    /// LoadHeroesSub.
    /// </summary>
    private static void LoadHeroes(IDictionary<string, object> item, long serverTime = 0, bool enemy = false, bool setOnPlatform = true, bool replaySpawnHeroes = false)
    {            
        GameSparks.Core.GSData heroesData = null;

        if(!enemy)
		    heroesData = (GameSparks.Core.GSData)item["HeroesData"];
        else
            heroesData = (GameSparks.Core.GSData)item["EnemyHeroesData"];

        LoadHeroesSub(heroesData.BaseData, serverTime, enemy, setOnPlatform);

        // load inv hero
        if (setOnPlatform && item.ContainsKey("InvH") && item["InvH"] != null) {
            LoadInvaderHero(((GameSparks.Core.GSData)item["InvH"]).BaseData, enemy);
        }

		// mark
		if(Main.gameplayType == GameplayType.Village && !enemy)
			HeroShop.RefreshMarker();
	}

	/// <summary>
	/// Level, SkillLevel, TalentType and TalentLevel are read directly. Experience and
	/// SkillExperience default to 0, MaxLevel to 100 and Stars to 0. Rarity stays null when missing
	/// or null.
	/// </summary>
	public static Hero CreateHero(int id, IDictionary<string , object> heroItem, bool enemy)
	{
		HeroType heroType = (HeroType)Enum.Parse(typeof(HeroType), heroItem["HeroType"].ToString());    
		int level = SP.ToInt(heroItem["Level"]);
		int xp = SP.ToIntExists(heroItem, "Experience", 0);
		int skillLevel = SP.ToInt(heroItem["SkillLevel"]);
		int skillXP = SP.ToIntExists(heroItem, "SkillExperience", 0);
		int talentType = SP.ToInt(heroItem["TalentType"]);
		int talentLevel = SP.ToInt(heroItem["TalentLevel"]);
		Rarity? rarity = null;
		if (heroItem.ContainsKey("Rarity") && heroItem["Rarity"] != null)
			rarity = SP.ToEnum<Rarity>(heroItem["Rarity"]);


		
		// hero max level level
		int heroMaxLevel = 100;
		if (heroItem.ContainsKey("MaxLevel"))
			heroMaxLevel = SP.ToInt(heroItem["MaxLevel"]);

		// hero stars
		int heroStars = 0;
		if (heroItem.ContainsKey("Stars"))
			heroStars = SP.ToInt(heroItem["Stars"]);

        // is choosen one?
        bool IsChoosenOne = false;
        if (heroItem.ContainsKey("IsChoosenOne"))
        {
            // For own heroes, the chosen hero's type name is also stored globally in
            // Main.CHOOSEN_ONE; enemy data leaves it untouched.
            IsChoosenOne = SP.ToBool(heroItem["IsChoosenOne"]);

            if (!enemy)
            {
                Main.CHOOSEN_ONE = heroType.ToString();
            }
        }

		// Stays null when the hero has no Attributes.
		int[] gemArray = null;
		if (heroItem.ContainsKey("Attributes")) {
			gemArray = SP.ToIntArray(heroItem["Attributes"]);
		}

		// Skill and talent levels are passed one lower than the server values; for example,
		// SkillLevel 1 becomes 0. The hero is marked as owned when it is not an enemy. Invader and
		// Skin are optional keys, with Skin parsed into bottle metadata.
		return new Hero(
			id,
			heroType,
			level,
			xp,
			Talent.Create(talentType, talentLevel - 1),
			skillLevel - 1,
			skillXP,
			!enemy,
			rarity,
			0,
			heroMaxLevel, false, heroStars, gemArray
		) {
            IsChoosenOne = IsChoosenOne,
			Invader = heroItem.ContainsKey("Invader") && SpecialMath.ToBool(heroItem["Invader"]),
            SkinMetaData = heroItem.ContainsKey("Skin") ? BottleManager.ExtractMetaData(BottleManager.ParseBottle(heroItem["Skin"])) : null
        };
	}

    /// <summary>
    /// The invader is built with the fixed id -10000 and added to the hero dictionary under that
    /// id. It is then assigned, with the invader's nickname, to the main building with id 0.
    /// </summary>
    private static void LoadInvaderHero(IDictionary<string , object> heroItem, bool enemy) {
        if (heroItem != null)
        {
            InvadersManager.Instance.InvaderHero = GS_Events.CreateHero(-10000, heroItem, enemy);            
            HeroManager.DictionaryOfHeroes.Add(-10000, InvadersManager.Instance.InvaderHero);
            (BarracksManager.GetOtherBuildingByID(0) as MainBuilding).AssignHero(false, InvadersManager.Instance.InvaderNick);
        }
    }

    /// <summary>
    /// First calls OnUnsetOnPlatform on every hero currently on a platform, then empties all three
    /// hero collections before refilling them from heroesData.
    /// </summary>
    private static void LoadHeroesSub(IDictionary<string, object> heroesData, long serverTime, bool enemy = false, bool setOnPlatform = true)
    {
		// clear server platforms
		foreach (var heroPair in HeroManager.DictionaryOfHeroes) {
			if(heroPair.Value.IsOnPlatform)				
				heroPair.Value.Skill.OnUnsetOnPlatform();
		} 

        // destroy all
        HeroManager.DictionaryOfHeroes.Clear();
		HeroManager.AvailableHeroes.Clear();
		HeroManager.OrderOfHeroes.Clear();

		// The uber filter applies only to own heroes while uber mode is on.
		bool uberFilter = (!enemy && DungeonHelper.IsUberMode);

        // for each hero
		foreach (var key in heroesData.Keys)
		{
			// The first three characters of the key are dropped and the rest is parsed as the hero
			// id. A non-numeric remainder makes int.Parse throw.
			int intKey = int.Parse(key.Substring(3));
			// In uber mode, a hero whose id is not in HeroPartyUber is removed from every
			// collection and despawned instead of being created.
			if (uberFilter) {
				bool uberHero = true;
				for (int i = 0; i < HeroManager.HeroPartyUber.Length; i++) {
					if (HeroManager.HeroPartyUber[i].HasValue && HeroManager.HeroPartyUber[i].Value == intKey) {
						uberHero = false;
						break;
					}
				}
				if (uberHero) {
					HeroManager.RemoveFromHeroesSelectedOnPlatforms(intKey);
					HeroManager.AvailableHeroes.Remove(intKey);
					HeroManager.DictionaryOfHeroes.Remove(intKey);
					HeroManager.OrderOfHeroes.Remove(intKey);
					// despawn hero
					UnitManager.Instance.DespawnHero();
					continue;
				}
			}
			var item = SpecialMath.CastToDictionary(heroesData[key]);
            Hero h = CreateHero(intKey, item, enemy);			

			// get platform id			
			int platformID = SP.ToIntExists(item, "PlatformID", -1);			

			// hidden hero
			if (item.ContainsKey("RerollTalentType")) {
				h.RerollTalentType = SP.ToInt(item["RerollTalentType"], 0);
			}

			// get respawn time
			float respawnTime = (int)((SP.ToLongExists(item, "RespawnTime", 0) - serverTime) / 1000f);			
			int totalRespawnTime = SP.ToIntExists(item, "TotalRespawnTime", 0);			
			h.respawnTime = totalRespawnTime - respawnTime;
			h.totalRespawnTime = totalRespawnTime;
			h.storeXP = SP.ToBoolExists(item, "StoreXP", false);
			// A platform id of -1, also the default when the key is missing, means the hero is not
			// on a platform.
			h.IsOnPlatform = !(platformID == -1);
			
            // is BOSS?
            if (item.ContainsKey("IsBoss"))
            {
                // Custom health and DPS of -1 mean none. They are only taken from the data for
                // heroes flagged as bosses.
                h.IsBoss = SP.ToBool(item["IsBoss"]);
                if (h.IsBoss)
                {
                    // if has custom health
                    if (item.ContainsKey("CustomHealth"))
                    {
                        h.CustomHealth = SpecialMath.ToInt(item["CustomHealth"]);
                    }
                    else
                        h.CustomHealth = -1;

                    // if has custom DPS
                    if (item.ContainsKey("CustomDPS"))
                    {
                        h.CustomDPS = SpecialMath.ToInt(item["CustomDPS"]);
                    }
                    else
                        h.CustomDPS = -1;
                }
                else
                {
                    h.CustomHealth = -1;
                    h.CustomDPS = -1;
                }
            }
            else
            {
                h.IsBoss = false; 
                h.CustomHealth = -1;
                h.CustomDPS = -1;
            }

			// save
			if (h.respawnTime >= h.totalRespawnTime || Main.gameplayType == GameplayType.Village || serverTime == 0)
			{
				// A hero is kept only if its respawn has elapsed, the game is in Village mode or
				// no server time was given. Any other hero is left out of all collections.
				HeroManager.DictionaryOfHeroes.Add(intKey, h);
				HeroManager.AvailableHeroes.Add(intKey);
				HeroManager.OrderOfHeroes.Add(intKey);				

				// if hero is assigned to platform				
                if (platformID != -1 && setOnPlatform)
                {
					// Assigns the hero to the platform with the matching GS_BuildingID. Own heroes
					// are also recorded as selected, and in Defence mode as eligible for
					// experience.
					foreach (var hp in BarracksManager.HeroPlatforms) {
						if(hp.GS_BuildingID == platformID) {

							hp.AssignHero(intKey);

							if(!enemy)
							{
								HeroManager.AddToHeroesSelectedOnPlatforms(intKey);

								if (Main.gameplayType == GameplayType.Defence)
									HeroManager.AddToHeroesViableForExp(intKey);
							}
						}
					}					
				}
			}
		}

		// Sorting runs once, after all heroes are added.
		HeroManager.SortOrderOfHeroes();
	}

	// ----------------------------------------------------------------
	// ------------------------ CRAFTER_REWARD ------------------------
	// ----------------------------------------------------------------
	//  - paramteres: SimpleDelegate onResponse, Vector3 effectPosition
	public static void CrafterReward() 
	{		
		// Arguments: callback at index 0, and the world position for the floating reward text at
		// index 1.
		var onResponse = GetParam<SimpleDelegate>(0);
		var effectPosition = GetParam<Vector3>(1);
	
		var request = new LogEventRequest_Manual("CRAFTER_REWARD");
        
        instance.lastCallback = (LogEventResponse response) => {            
            OnReceiveStruct r = OnReceive(response);
            if (r.noErrors)
            {
                // The server's Add amount goes into the experience pool and is shown as floating
                // text at the given position.
                int k = r.success.GetInt("Add").Value;
                GameData.AddToExperiencePool(k);
                // float hud display 
                SpecialMath.SpawnFloatingDailyReward(k, "<symbols>K</>", effectPosition);

                // update window
                if (WindowManager.CurrentWindow == WindowType.ITEM_CRAFTING)
                {
                    // Only the crafting window's buttons are refreshed, and only when it is the
                    // current window.
                    WindowManager.GetCurrent<ItemCraftingWindow>().RefreshButtons();
                }

                // run callback
                onResponse();
            }
		};
		
		request.Send(instance.lastCallback);		 
	}
	
	
	// ----------------------------------------------------------------
	// -------------------------- COLLECT_ACHI ------------------------
	// ----------------------------------------------------------------	
	public static void CollectAchi() 
	{				
		// The achievement id is sent with the typed COLLECT_ACHI request. The response is passed
		// to OnReceive and nothing else.
		int achi_id = GetParam<int>(0);
		
		var requestGet = new LogEventRequest_COLLECT_ACHI();
		requestGet.Set_ID(achi_id);	
		
		instance.lastCallback = (LogEventResponse response) => {
			OnReceiveStruct r = OnReceive(response);
		};
		
		requestGet.Send(instance.lastCallback);		 
	}
}
