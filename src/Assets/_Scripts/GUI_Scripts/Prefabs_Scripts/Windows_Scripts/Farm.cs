/*
 * A farm building that grows one resource type until a stored end time, and in Village mode shows
 * a harvest bar and a floating marker; all farms are kept in a shared static list. Planting or
 * replanting goes through ChangeResource, which checks storage, cost and workers, charges the
 * player, sends a PlantResources request and pauses per-second updates through WaitForResponse
 * until RecievedRespose credits the amount. HarvestFromAllFarms replants ready farms in list order
 * and then sets FarmLock to 2, which Update counts down once per second. Remaining time is endTime
 * minus the current Unix time in seconds.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class Farm : UpdatableBuilding
{	
	
	/// <summary>
	/// NOTHING is the enum's 0 value, which is what the "!= 0" checks below test against.
	/// </summary>
	public enum resourceType {NOTHING, PRIMARY, SECONDARY, TROPHIES, KNOWLEDGE, SILVER_DUST, EVO_DUST}

	bool finished;
	bool synced;
	HarvestBar harvestBar;
	FarmHarvestMarkerScript farmMarker;

	/// <summary>
	/// Created by the first Initialize and appended to by every farm; its order decides which ready
	/// farm is found or harvested first.
	/// </summary>
	static List<Farm> allFarms;

	resourceType gatheredResource;
	
	long startTime;
	long endTime;
	
	
	
	/// <summary>
	/// False between a plant request and RecievedRespose; while false, Update neither ticks
	/// FarmLock nor refreshes the bar.
	/// </summary>
	bool recievedTimeFromServer = true;
	
	public Farm():base(3, 3, -1, -1)
	{
	}

	public Farm(int x, int y, int level, resourceType gatheredResource, long startTime, long endTime, int early_gsid):
		base(x, y, 3, 3, -1, -1, level)	
	{
		this.startTime = startTime;
		this.endTime = endTime;
		// The ID is set before StartFarming because StartFarming passes GS_BuildingID to the
		// flower controller.
		this.GS_BuildingID = early_gsid;
		this.gatheredResource = gatheredResource;
		this.StartFarming();

		this.refreshMarker();
	}

	public HarvestBar HarvesterBar {
		get {
			return harvestBar;
		}
	}

	public static List<Farm> AllFarms {
		get {
			return allFarms;
		}
	}

	public resourceType GatheredResource {
		get {
			return gatheredResource;
		}
		// Every assignment restarts the flower visuals with the new resource and current TimeLeft.
		set {
			gatheredResource = value;
			StartFarming ();
		}
	}

	public long StartTime {
		get {
			return startTime;
		}
	}

	public long EndTime {
		get {
			return endTime;
		}
	}

	public long TimeLeft {
		get {
			// Example: endTime 1000 with the clock at Unix second 940 gives 60; values of zero or
			// less mean the crop is ready.
			return endTime - (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}

	/// <summary>
	/// Does nothing when the building prefab has no FlowerController.
	/// </summary>
	void StartFarming(){   
		var script = buildingPrefab.GetComponent<FlowerController>();
		if(script!=null)
		{
			script.StartFarming(gatheredResource, TimeLeft, GS_BuildingID);
		}
	}


	protected override void Initialize()
	{ 
		targetFolder = 3;

		if(allFarms == null)
		{
			allFarms = new List<Farm>();
		}

        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.FARM);
		
		base.Initialize();

		// Registration happens after base.Initialize, and the harvest bar is created here before
		// the marker is refreshed.
		AddFarm (this);
		harvestBar = new HarvestBar(this);
		
		refreshMarker();
	}
	
	protected override void OnUpgrade()
	{
	
		base.OnUpgrade();
		PlayLevelUpEffect();
		PlayLevelUpSound();



		StartFarming();

	}
	
	protected override void Update ()
	{
		if (Main.gameplayType == GameplayType.Village)
		{
			// Asks the server once, on the first new-second frame; SyncFarm sets synced so the
			// request is not repeated.
			if (!synced && CoreScript.NewSecondStarted)
			{
				SyncFarm ();
			}

			if (recievedTimeFromServer)
			{
				// Every farm calls this each frame; FarmLock's own flag keeps the countdown to one
				// step per second.
				FarmLock.UpdateFarmLock();

				// Only run once each Second 
				if (CoreScript.NewSecondStarted)
				{
					if (TimeLeft > 0)
					{
						ShowHarvestgBar ();
						refreshMarker();
					} else {
						harvestBar.Hide ();
						refreshMarker();
					}

					// After a resource change the first ready tick refreshes the marker once more
					// and then sets finished.
					if (!finished)
					{
						refreshMarker();
						finished = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Change farms resource
	/// </summary>
	public void ChangeResource(resourceType selectedResource, bool forceChange = false)
	{
		// A full primary or secondary store blocks the change unless forceChange is set;
		// CheckStorage also shows a floating "full" text.
		if(forceChange || CheckStorage(GatheredResource))
		{
            bool isAlone = false;
            SimpleDelegate subtract = null;
            if (selectedResource != resourceType.NOTHING)
            {
                // Choosing the resource already planted charges nothing and skips the worker
                // checks, so it acts as a harvest-and-replant.
                if(selectedResource != GatheredResource){
                    isAlone = true;
                    // PlantValues is keyed by the enum name, so SILVER_DUST looks up
                    // "SILVER_DUST".
                    int cost = GameData.PlantValues[selectedResource.ToString()].cost;

                    switch (selectedResource)
                    {
                        case resourceType.PRIMARY:
                            if (GameData.Player.Primary >= cost)
                            {
                                subtract = delegate { GameData.Player.SpendPrimary(cost); };}
                            break;

                        case resourceType.SECONDARY:
                            if (GameData.Player.Secondary >= cost)
                            {
                                subtract = delegate { GameData.Player.SpendSecondary(cost);};}
                            break;

                        case resourceType.KNOWLEDGE:
                            if (GameData.ExperiencePool >= cost)
                            {
                                subtract = delegate { GameData.AddToExperiencePool(-cost);};}
                            break;

                        case resourceType.TROPHIES:
                            if (GameData.Trophies >= cost)
                            {
                                subtract = delegate { GameData.UseTrophies(cost);};
                            }
                            break;
                        case resourceType.SILVER_DUST:
                            if (BottleManager.GetBottleStack(Bottle.SILVER_DUST) >= cost)
                            {
                                subtract = delegate { BottleManager.UseBottle(Bottle.SILVER_DUST, cost); };}
                            break;
                        case resourceType.EVO_DUST:
                            if (BottleManager.GetBottleStack(Bottle.EVO_DUST) >= cost)
                            {
                                subtract = delegate { BottleManager.UseBottle(Bottle.EVO_DUST, cost); };}
                            break;

                        default:
                            break;
                    }
                }
                
				// subtract stays null when the player cannot afford the new crop, so the change is
				// refused with a message showing the cost.
				if(isAlone && subtract == null){

                    DialogWindow.AddMessage(
                            Translate.Simple("FARM.NewCrop"),
                            Translate.WithParamsMultiline("FARM.NotEnoughResource", GameData.PlantValues[selectedResource.ToString()].cost.ToString(), SpecialIcons.FarmSymbolHarvestIcon(selectedResource))
                        );

					return;
				}

                // Moving from a crop that needs no worker to one that does must take a free worker
                // first.
                if (GameData.PlantValues[gatheredResource.ToString()].useWorker == false && GameData.PlantValues[selectedResource.ToString()].useWorker == true)
                {
                    if (GameData.UseWorker() == false)
                    {
                        // When WorkerLimit equals 10, a different message is shown and no premium
                        // retry is offered.
                        if (GameData.WorkerLimit == 10)
                        {
                            DialogWindow.AddMessage(
                                Translate.Simple("FARM.AllWorkersOnFarmsTitle"),
                                Translate.Multiline("FARM.AllWorkersOnFarmsBody"));
                            return;
                        }

                        DialogWindow.AddMessage(
                            Translate.Simple("Dialog.OutOfWorkersTitle"), 
                            Translate.Multiline("Dialog.OutOfWorkers1"),
                            delegate {
                                // The premium path calls ChangeResource again without forceChange,
                                // so the storage and cost checks run again.
                                UsePremiumButtonScript.Click(() => { ChangeResource(selectedResource);}, true); },
                            true
                        );
                        return;
                    }
                }

                // Moving from a worker crop to one without a worker gives the worker back.
                if (GameData.PlantValues[gatheredResource.ToString()].useWorker == true && GameData.PlantValues[selectedResource.ToString()].useWorker == false)
                {
                    GameData.ReturnWorker();
                }

                // The cost is charged only after the worker step succeeds, so an early return
                // leaves the player's resources untouched.
                if (subtract != null)
                {
                    subtract();
                }


                GS_Events.RequestEvent(GS_Events.PlantResources, selectedResource, GS_BuildingID, this);
                // Pauses Update's per-second handling until RecievedRespose arrives.
                WaitForResponse();

                // Goes through the property setter, which restarts the flower visuals.
                GatheredResource = selectedResource;
                finished = false;

               
            }
        }
	}
	
	public static void AddFarm(Farm farm)
	{
		allFarms.Add(farm);
	}
	
	/// <summary>
	/// Returns the index of the first farm whose time has run out, whose resource has a PlantValues
	/// entry and is not NOTHING, or -1.
	/// </summary>
	public static int CheckIfHarvestIsReady()
	{
		for (int i = 0; i <= allFarms.Count - 1; i++)
		{
			if(allFarms[i].TimeLeft <= 0 && GameData.PlantValues.ContainsKey(allFarms[i].GatheredResource.ToString()) && allFarms[i].GatheredResource != 0)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the index of the first farm with any resource planted, or -1.
	/// </summary>
	public static int CheckIfAnythingIsPlanted()
	{
		for (int i = 0; i <= allFarms.Count - 1; i++) 
		{
			if(allFarms[i].GatheredResource != 0)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Harvests from all farms.
	/// </summary>
	/// <param name="setThisFarmToFront">Farm moved to the front before harvesting starts</param>
	public static void HarvestFromAllFarms(Farm setThisFarmToFront = null, bool forceHarvestFromAll = false)
	{
		// Moving the farm to the front makes it the first one replanted.
		if(setThisFarmToFront != null)
		{
			MoveFarmToFront(setThisFarmToFront);
		}
		if (!FarmLock.IsLocked)
		{
			foreach (var farm in allFarms)
			{
				// A farm is handled when it is ready, when forced, or when it is the farm that was
				// moved to the front; empty farms are skipped.
				if(farm.TimeLeft <= 0 || forceHarvestFromAll || setThisFarmToFront == farm)
				{
					if(farm.GatheredResource != 0)
					{
						// Replanting the same resource sends the PlantResources request; the
						// harvested amount is credited later in RecievedRespose.
						farm.ChangeResource(farm.GatheredResource);
					}
				}
			}
		
            // Blocks another harvest-all until two per-second ticks of UpdateFarmLock have passed.
            FarmLock.SetLock(2);
        }    
	}

    /// <summary>
    /// A shared countdown in whole seconds; any non-zero value blocks HarvestFromAllFarms.
    /// </summary>
    static class FarmLock
    {
        static int lockHarvest = 0;
        static bool wasUpdatedInThisSecond;

        public static bool IsLocked
        {
            get
            {
                return lockHarvest != 0;
            }
        }

        /// <summary>
        /// The flag is set only on a decrement and cleared on frames that do not start a new
        /// second, so the many per-farm calls within one new-second frame decrement at most once.
        /// </summary>
        public static void UpdateFarmLock()
        {
            if (CoreScript.NewSecondStarted)
            {
                if (!wasUpdatedInThisSecond)
                {
                    if (lockHarvest > 0)
                    {
                        lockHarvest--;
                        wasUpdatedInThisSecond = true;
                    }
                }
            }
            else
            {
                wasUpdatedInThisSecond = false;
            }
        }

        public static void SetLock(int lockTime)
        {
            lockHarvest = lockTime;
        }
    }
	
	/// <summary>
	/// Reached only through RecievedRespose; amounts below 1 do nothing at all, including the sound
	/// and the floating reward.
	/// </summary>
	void HarvestResource(resourceType resource = 0, int toAdd = 0, bool force = false)
	{
		if (toAdd >= 1)
		{

			FlowerController script = buildingPrefab.GetComponent<FlowerController>();
			// Reseeds the flower visuals for the next crop.
			script.ChangeRandomSeed();

		



			SoundManager.PlaySound(SoundName.PRIMARY_COLLECT);
			SpecialMath.SpawnFloatingDailyReward(
				toAdd, 
				SpecialIcons.FarmSymbolHarvestIcon(resource),
				farmMarker.transform.position
				);




			if (resource != resourceType.NOTHING)
			{
				switch (resource)
				{
				case resourceType.PRIMARY:
					// Capped at the storage limit: with Primary 900, limit 1000 and toAdd 250,
					// toAdd becomes 100 before the achievement and the store are credited.
					if (GameData.Player.Primary + toAdd > GameData.Player.PrimaryLimit)
					{
						toAdd = GameData.Player.PrimaryLimit - GameData.Player.Primary;
					}

					AchievementManager.Find(AchievementStructures.AchievementCondition.PRIMARY_TOTAL).AddProgress(toAdd);
					GameData.AddPrimary (toAdd);

					break;	
				case resourceType.SECONDARY:
					if (GameData.Player.Secondary + toAdd > GameData.Player.SecondaryLimit)
					{
						toAdd = GameData.Player.SecondaryLimit - GameData.Player.Secondary;
					}

					AchievementManager.Find(AchievementStructures.AchievementCondition.SECONDARY_TOTAL).AddProgress(toAdd);
					GameData.AddSecondary(toAdd);					
					break;
				case resourceType.KNOWLEDGE:					
					GameData.AddToExperiencePool(toAdd);
					break;
				case resourceType.TROPHIES:									
					GameData.AddTrophies(toAdd);					
					break;
				case resourceType.SILVER_DUST:													
					BottleManager.GameSparks.Add(Bottle.SILVER_DUST, toAdd);
					break;
				case resourceType.EVO_DUST:
					BottleManager.GameSparks.Add(Bottle.EVO_DUST, toAdd);
					break;

				default:
					break;
				}
			
			}
		}
	}
	
	/// <summary>
	/// Only in Village mode; it creates the bar if it is missing, then repositions the bar and the
	/// marker at the farm's screen position.
	/// </summary>
	public void ShowHarvestgBar(){
		if(Main.gameplayType == GameplayType.Village)
		{
			if (harvestBar == null) 
			{
				harvestBar = new HarvestBar(this);
			}
		
			harvestBar.ForceUpdate();
			harvestBar.Show();

			Vector2 currentUnityPosition = Isometric.MapToScreen(posX,posY);
			
			OnBuildingMove(currentUnityPosition);
		}
	}
	
	/// <summary>
	/// A start of -1 keeps the current startTime; the end time always changes and the visuals
	/// restart.
	/// </summary>
	public void setTime(long end, long start = -1)
	{
		if(start != -1)
		{
			startTime = start;
		}
		endTime = end;
		StartFarming();
	}

	protected override void OnBuildingMove(Vector2 currentUnityPosition)
	{
        // The bar may already be destroyed, so it is only moved while it still exists.
        if (harvestBar != null && harvestBar.IsDestroyed() == false)
		    harvestBar.SetPosition = new Vector3(currentUnityPosition.x, currentUnityPosition.y + barOffsetY);

		MoveMarker (currentUnityPosition);
	}
	
	/// <summary>
	/// Farms with GS_BuildingID -1 are not synced and stay unsynced, so Update retries every new
	/// second.
	/// </summary>
	public void SyncFarm()
	{
		if(GS_BuildingID != -1)
		{
			GS_Events.RequestEvent(GS_Events.SyncFarm, GS_BuildingID, this);

			synced = true;
			recievedTimeFromServer = true;
		}
	}

	/// <summary>
	/// When opened from a window other than LOADING, that window is closed for the dialog and
	/// reopened after confirmation.
	/// </summary>
	public void stopFarmingOnThisFarm(WindowType windowType = WindowType.LOADING)
	{

        if (windowType != WindowType.LOADING)
        {
            WindowManager.CloseWindow(false, true);
        }
		DialogWindow.AddMessage(
			Translate.Multiline("FARM.StopFarming"), 
			Translate.Simple("Farm.StopFarmingBody"), 
			delegate {
				// The worker is returned before the resource is cleared, because the lookup uses
				// the current GatheredResource.
				if(GameData.PlantValues[GatheredResource.ToString()].useWorker == true)
				{
					GameData.ReturnWorker();
				}
				GatheredResource = resourceType.NOTHING;
				GS_Events.RequestEvent(GS_Events.PlantResources, resourceType.NOTHING, GS_BuildingID, this);
				refreshMarker();
                if (windowType != WindowType.LOADING)
                {
                    WindowManager.OpenWindow(windowType);
                }
			},
			true
		);

	}

	/// <summary>
	/// Creates the marker on first use in Village mode, parents it under WorldGUI and places it
	/// before refreshing.
	/// </summary>
	void refreshMarker() {
		if(Main.gameplayType == GameplayType.Village)
		{
			if(farmMarker == null) 
			{
				farmMarker = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load("GUI/Prefabs/FarmHarvestMarker"), new Vector3(0, 0, -1.1f), Quaternion.Euler(Vector2.zero))).GetComponent<FarmHarvestMarkerScript>(); 
				farmMarker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
				farmMarker.setMyFarm(this);
				MoveMarker(Isometric.MapToScreen(posX,posY));
			}
		
			farmMarker.Refresh();
		}
	}

	void MoveMarker(Vector2 currentUnityPosition) {
		if (farmMarker != null) 
		{
			farmMarker.gameObject.transform.position = new Vector3(currentUnityPosition.x, currentUnityPosition.y + barOffsetY, -1.01f);
		}
	}

	/// <summary>
	/// Called right after a PlantResources request is sent; RecievedRespose sets the flag back.
	/// </summary>
	public void WaitForResponse(){

		recievedTimeFromServer = false;

	}

	/// <summary>
	/// Completes a server round trip: it re-enables updates, marks the farm synced, credits the
	/// harvest and refreshes the bar and marker.
	/// </summary>
	public void RecievedRespose(resourceType resource = resourceType.NOTHING, int toAdd = 0){

		recievedTimeFromServer = true;
		synced = true;
		HarvestResource(resource, toAdd);
		ShowHarvestgBar ();
		refreshMarker ();
		
	}
	
	public override void Select()
	{
		base.Select();
		
		if (Main.gameplayType == GameplayType.Village && IsBuilt)
		{	
			// With the LOADING window current, this farm is moved to the front and harvested even
			// if it is not ready.
			HarvestFromAllFarms(WindowManager.CurrentWindow == WindowType.LOADING ? this : null);
		}
	}

	public override double GetRemainingBuildingTime ()
	{
		return TimeLeft;
	}
	
	/// <summary>
	/// Shifts earlier farms back by one and puts the farm first: [A, B, C] with C becomes [C, A,
	/// B].
	/// </summary>
	static void MoveFarmToFront(Farm farm)
	{
		int index = allFarms.FindIndex(f => farm == f);
		
		for (int i = index; i > 0; i--)
		{
			allFarms[i] = allFarms[i-1];
		}
		
		allFarms[0] = farm; 
	}

	/// <summary>
	/// Only PRIMARY and SECONDARY have limits; it returns false only when that store is exactly at
	/// its limit, and every other resource passes.
	/// </summary>
	bool CheckStorage(resourceType resource)
	{
		switch (resource)
		{
			case resourceType.PRIMARY:
				if(GameData.Player.Primary == GameData.Player.PrimaryLimit)
				{
					SpecialMath.SpawnFloatingCombatText(
						Translate.Simple("STORAGE.Full"),
						farmMarker.transform.position,
						0f,
						1f);
				
				    return false;
				}
			break;

			case resourceType.SECONDARY:
				if(GameData.Player.Secondary == GameData.Player.SecondaryLimit)
				{
					SpecialMath.SpawnFloatingCombatText(
						Translate.Simple("STORAGE.Full"),
						farmMarker.transform.position,
						0f,
						1f);
				
				    return false;
				}
			break;
		}

		return true;
	}
}
