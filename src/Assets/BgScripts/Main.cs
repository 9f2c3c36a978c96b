/*
 * Drives one scene's lifetime through a single object plus shared static state. Constructing it
 * resets static flags and creates every manager in a fixed order, then asks for the saved game to
 * load. OnGameLoadCompleted runs once loading is done: it spawns village NPCs, picks a color
 * scheme, creates effect instances and builds the evolution XP table. Update ticks each subsystem
 * once per frame, and OnResume handles coming back from the background. Static fields such as
 * gameplayType, selectedType and openOnStart are read by the constructor and by
 * OnGameLoadCompleted, so a scene's values must be set before it is constructed.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using JalleRia.Console;


public class Main
{
    /// <summary>
    /// Obstacle counts per type and level. The type 2 level 2 count also pads the death-effect
    /// count in Defence, and TotalObstacles sums all three (20 + 20 + 10 = 50).
    /// </summary>
    const int obstacle_type1_lvl1_number = 20;
    const int obstacle_type2_lvl1_number = 20;
    const int obstacle_type2_lvl2_number = 10;
    /// <summary>
    /// Kind of combat for a Combat scene. WILD_HUNT is pinned to 0 and the rest follow as 1 to 4.
    /// </summary>
    public enum COMBAT_TYPE
    {
        WILD_HUNT = 0,
        RANDOM,
        RANKING,
        DEV_SELF,
        DUNGEON,
    };

	public static GameplayType gameplayType = GameplayType.Village;
    public static GameplaySubType gameplaySubType;
    public static string PlayerID; 		// this equal to the GSId of the Possesor of this reality
    public static string PatternID;   	//	id reality type 
	public static int ReplayID = -1;  	// SQL-Style id of this reality

    public static bool Loading = true;

    public static string DungeonID; // same as above, but for dungeons
    public static string DungeonType;

    /// <summary>
    /// False from construction until OnGameLoadCompleted runs, and IsWorldVisible requires it to be
    /// true.
    /// </summary>
    public static bool GameLoadCompleted { get; private set; }

    /// <summary>
    /// Default hero key, which OnAccountChange puts back.
    /// </summary>
    public static string CHOOSEN_ONE = "SHIELDMAIDEN";
    public static COMBAT_TYPE selectedType = COMBAT_TYPE.RANDOM;

    /// <summary>
    /// For fake opponents
    /// </summary>
    public static bool IsFake = false;
    public static bool FriendlyBattle = false;

    public static bool AbandonWildHunt = false;
    
    /// <summary>
    /// Window to open once the village has loaded. OnGameLoadCompleted opens it after all windows
    /// are ready and then sets it back to NONE, so it fires a single time.
    /// </summary>
    public static WindowType openOnStart = WindowType.NONE;

    /// <summary>
    /// Setting a view first turns off both the Normal and WorldMap cameras with their extras, then
    /// stores the value, refreshes arrow visibility and fully turns on the new view's camera. The
    /// view is remembered in lastView only in the village.
    /// </summary>
    public static ViewType CurrView
    {
		get { return currView; }
		set
		{
			EnableViewCamera( false, true, ViewType.Normal );
			EnableViewCamera( false, true, ViewType.WorldMap );
			currView = value;
			ArrowManager.CheckArrowViewVisibility();
			EnableCurrViewCamera( true, true );
			if( gameplayType == GameplayType.Village )
				lastView = currView;
		}
    }
	/// <summary>
	/// fullEnable also toggles the village conditional layer when the view is Normal; WorldMap
	/// ignores it.
	/// </summary>
	public static void EnableCurrViewCamera( bool enable, bool fullEnable = false )
	{
		EnableViewCamera( enable, fullEnable, CurrView );
	}


	/// <summary>
	/// Stays set across scenes because it is static. The constructor restores it for a new village
	/// scene unless the current view is WorldMap, in which case Normal is used. Scenes other than
	/// the village always start in Normal. Example: leaving the village while in WorldMap and
	/// coming back gives Normal.
	/// </summary>
	private static ViewType lastView;
	private static ViewType currView;


    // ---------------------------------------------
	private static void EnableViewCamera( bool enable, bool fullEnable, ViewType view )
	{
		// Views other than Normal and WorldMap have no camera to switch, so they fall through to a
		// no-op.
		switch ( view )
		{
			case ViewType.Normal:
				CameraElement.MainCameraComponent.enabled = enable;
				if ( fullEnable )
				{
					// The layer may be absent from the scene, hence the null check before toggling
					// it.
					Element layer = ElementManager.GetIfContains("ConditionalLayer.Village" );
					if( layer != null )
						layer.GetGameObject.SetActive( enable );
				}
				break;
			case ViewType.WorldMap:
				WorldMapScript.Active = enable;
				break;
			default: break;
            }
    }

    /// <summary>
    /// Call it when game account was changed
    /// </summary>
    public static void OnAccountChange()
    {
        // Puts per-account state back to start values so nothing from the previous account
        // remains: hero choice, guild donation value, chat, mail, the local save, might tier,
        // achievements GUI and offers.
        CHOOSEN_ONE = "SHIELDMAIDEN";
        GuildWindow.DonationToGP = 100000;

        GUIIconManager.isChatVisible = false;
	    MailManager.DevHardReset();
		SaveData.WipeLocalSave();
		// Crafting and guild data are cleared only when GameData exists.
		if ( !GameData.IsInstanceNull() )
		{
			GameData.CraftingArray.Clear();
			GameData.GuildID = null;
		}
        GameData.OverrideMaxMight( 0 );

        ChatManager.OnPlayerIDChange();
        ChatManager.HardReset();

        MightPanelScript.ResetLastTier();

        AchievementManager.RefreshGUI();
        SpecialOffersManager.ResetOffers();
    }

    static public void StoreWindowHistory()
    {
    }

    #region Init and OnResume
    // init game objects, gpdata, default resources

    private static void InitializeFX()
    {
        // In dungeon combat, creates one portal-enter effect per unit, capped at 25. For example,
        // GetMaxUnit 30 gives 25 effects and 12 gives 12.
        if (gameplayType == GameplayType.Combat)
        {
            #region PORTAL_ENTERs
            int unitCount = UnitManager.Instance.GetMaxUnit();

            if (UnitManager.Instance.GetMaxUnit() > 25)
            {
                unitCount = 25;
            }

            if (selectedType == COMBAT_TYPE.DUNGEON)
            {
                for (int i = 0; i < unitCount; i++)
                {
                    XffectManager.CreateUnregistered("Prefabs/PortalEnter", XffectManager.XffectType.PORTAL_ENTER);
                }
            }
            #endregion
        }

        // Death effects are made in every mode except View, Village and Edit. The count is max
        // units plus both teams, plus 10 in Defence, capped at 20. For example, 8 + 5 + 6 = 19 in
        // Defence becomes 29 and is cut to 20.
        if (gameplayType != GameplayType.View && gameplayType != GameplayType.Village && gameplayType != GameplayType.Edit)
        {
            #region UNIT_DEADs
            int unitCount2 = UnitManager.Instance.GetMaxUnit() + UnitManager.Instance.GetTeamFriendly.Count + UnitManager.Instance.GetTeamNotFriendly.Count;

            if (gameplayType == GameplayType.Defence)
            {
                unitCount2 += obstacle_type2_lvl2_number;
            }

            if (unitCount2 > 20)
            {
                unitCount2 = 20;
            }

            for (int i = 0; i < unitCount2; i++)
            {
                XffectManager.CreateUnregistered("FxPrefabs/xUnitDead", XffectManager.XffectType.UNIT_DEAD);
            }
            #endregion
        }
    }

    /// <summary>
    /// This one gets launched from the MainUpdateHolder_Awake_Ext_Delegate;
    /// Separated from full main logic to prevent crush the entire game
    /// </summary>
    public static void OnGameLoadCompleted()
    {
        // Window setup is queued until every window is ready rather than run now.
        WindowManager.ExecuteWhenAllWindowsAreReady(WindowManager.OnGameLoadCompleted);

        // Stays Default unless a combat case or Valhalla defence below picks another scheme. The
        // scheme is applied near the end of this method.
        VillageColorScheme scheme = VillageColorScheme.Default;

        // Set before the rest of the setup, so code called from here already sees loading as done.
        GameLoadCompleted = true;

        // logic for loading complete
        if (gameplayType == GameplayType.Village)
        {
            // load npcs
            MonoBehaviour.Instantiate(ResourceManager.LoadStatic("Prefabs/QuestGiver"));
            MonoBehaviour.Instantiate(ResourceManager.LoadStatic("Prefabs/MarketingOracle"));
            MonoBehaviour.Instantiate(ResourceManager.LoadStatic("Prefabs/CrafterNPC"));
            MonoBehaviour.Instantiate(ResourceManager.LoadStatic("Prefabs/VendorNPC"));

            // The nick falls back to Unknown when none is set. It names this client in the remote
            // debug console together with the device name.
            string playerName = GameData.Player.IsNickSet ? GameData.Player.Nick : "Unknown";

            DebugConsole_Remote.RegisterToLORLEZAServer("[WC] " + playerName + " (" + SystemInfo.deviceName + ")");

            GUIIconManager.OnGameLoadCompleted();
            WildHuntTryAgainButtonScript.WasClickedThisRun = false;

            // show prem offer for new player
            if (GlobalController.FirstStart)
            {
                // Stores milliseconds counted from DateTime's zero tick in local time. FirstStart
                // is then cleared so this branch runs once, and the offer check is told about both
                // village entry and first start.
                SessionInfo.GameStartedDate = System.TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds;
                GlobalController.FirstStart = false;
                SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.VillageEnter,
                                             SpecialOffersManager.en_PopupStartupPlace.GameStarted);
            }
            else
            {
                SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.VillageEnter);
            }
            AnalyticsManager.LogGameLoad();

            WorldMapScript.LoadStars();
        }

        if (gameplayType == GameplayType.Village && openOnStart != WindowType.NONE)
        {
            WindowManager.ExecuteWhenAllWindowsAreReady(() =>
            {
                WindowManager.OpenWindow(openOnStart, true);
                openOnStart = WindowType.NONE;
            });
        }


        // logic for Wild Hunt on Load Complete
        if (gameplayType == GameplayType.Combat)
        {
            Map.SpawnBordersColor(1f, 0f, 0f, 1f);
            Map.ShowSpawnBorderInCombat(true, false);
            // Checked in order: Hardcore Wild Hunt wins over dungeon, and dungeon wins over boss
            // mode. Other combat keeps Default.
            if (selectedType == COMBAT_TYPE.WILD_HUNT && gameplaySubType == GameplaySubType.Hardcore)
            {
                scheme = VillageColorScheme.WildHuntHC;
            }
            else if (DungeonHelper.IsDungeon)
            {
                scheme = VillageColorScheme.Dungeon;
            }
            else if (DungeonHelper.IsBossMode)
            {
                scheme = VillageColorScheme.Boss;
            }
        }
        else if (gameplayType == GameplayType.Defence && DefenseManager.IsValhallaMode)
        {
            scheme = VillageColorScheme.Valhalla;
        }

        InitializeFX();

        #region xpTable
        /*	uber level to next lvl xp
                evolve data to set an evolve level and last xp to next evo
                */

        Hero.EvoXPTable.Clear();

        IEnumerable<object> lvls = CacheManager.ReadMisc<IEnumerable<object>>(MiscCache.EVO_LEVELS);

        // Each row covers levels From to To inclusive, all with the same XP need. For example,
        // From 5, To 7, Require 1200 adds levels 5, 6 and 7, each mapped to 1200. The foreach
        // casts every row to a string-keyed dictionary, so a row of another type throws. The table
        // is cleared above before it is rebuilt.
        foreach (IDictionary<string, object> item in lvls)
        {
            int from = SpecialMath.ToInt( item["From"], 0 );
            int to = SpecialMath.ToInt( item["To"], 0 );
            int require = SpecialMath.ToInt( item["Require"], 0 );

            for (int index = from; index <= to; index++)
                Hero.EvoXPTable.Add(index, require);
        }

        #endregion

        // AWARD FOR LOGIN

        TasksManager.CheckSocialTask();

        // Attribution goes to the server once; the flag stops later loads from sending it again
        // while it stays set.
        if (!GlobalController.attributionGSSync)
        {
            GS_Events.RequestEvent(GS_Events.SetAttribution,
                GlobalController.Adgroup, GlobalController.Creative, GlobalController.Campaign, GlobalController.Network);
            GlobalController.attributionGSSync = true;
        }

        #region SCHEMES
        // The moat color is set on the material asset loaded from Resources, so every renderer
        // sharing that material changes. Default only sets the moat color. Other schemes also swap
        // building materials and, when the scheme has one, the background material.
        if (scheme == VillageColorScheme.Default)
        {
            Resources.Load<Material>("Material/SpriteLiquid").SetColor("_Color", ResourceManager.LoadStatic("Material/VillageColorScheme/ColorSchemeConfig").GetComponent<ColorSchemeConfig>().defaultMoatColor);
        }
        else
        {
            ColorSchemeConfig.SchemeConfig rndScheme = ResourceManager.LoadStatic("Material/VillageColorScheme/ColorSchemeConfig").GetComponent<ColorSchemeConfig>().GetConfig(scheme);
            Resources.Load<Material>("Material/SpriteLiquid").SetColor("_Color", rndScheme.moatColor);
            BuildingPrefab.SetMaterial(rndScheme);
            if (rndScheme.backgroundMaterial != null)
            {
                ElementManager.Get<BackgroundSwapper>("Background").meshRenderer.sharedMaterial = rndScheme.backgroundMaterial;
            }
        }
        #endregion

        GameData.Magic.DisplayDefendersSpells();
    }

    /// <summary>
    /// Ticks each subsystem once per frame in this fixed order. Moving a call changes which others
    /// have already run this frame when it reads their state.
    /// </summary>
    public void Update()
    {
        AnalyticsManager.Update();
        InputManager.Instance.Update();
        AdManager.Update();
        DraggableCamera.Update();

        GameData.Update();
        BarracksManager.Update();
        UnitManager.Instance.Update();

        Map.Update();

        TowerManager.Update();
        ProjectileManager.Update();
        UpdatableBuilding.UpdateAll();

        AttendanceManager.Update();

        DefenseManager.Update();
        HeroManager.Update();

        QuestManager.Update();
        TrainingManager.Update();
        GeneratorMarkerScript.CommonUpdate();
        TasksManager.Update();

        SpecialOffersManager.Update();

        GS_Listener.Update();

        MailManager.Update();
        BottleManager.Update();
        BonusEventManager.Update();
        CyclicEventManager.Update();
        MercenaryManager.Update();
        InvadersManager.Update();
        UnitsAnimationLOD.Update();
        WindowManager.Update();

        CheatDetectionManager.Update();
    }

    int TotalObstacles
    {
        get
        {
            int type1Lvl1 = obstacle_type1_lvl1_number;
            int type2Lvl1 = obstacle_type2_lvl1_number;
            int type2Lvl2 = obstacle_type2_lvl2_number;

            return type1Lvl1 + type2Lvl1 + type2Lvl2;
        }
    }

    // init all poolings and setable globals
    public Main()
	{
		// set correct camera view
		CurrView = CurrView == ViewType.WorldMap ? ViewType.Normal :
		( gameplayType == GameplayType.Village ? lastView : ViewType.Normal );

		// Scene-level state is reset before any manager is created, so nothing from the previous
		// scene carries into the new one.
		CheatDetectionManager.Reset();
		Skills.Forseti.AutoApplyMoatResistance = null;
        ScalingManager.OnReset();
        Barracks.ResetUnitIterator();
        ObjectPool.OnSceneChange();
        ArrowManager.requestedArrowPosition = new Vector3(0f, 0f, 0f);

        // Stays false until OnGameLoadCompleted, which keeps IsWorldVisible false throughout
        // loading.
        GameLoadCompleted = false;

        UberModeSelectWindow.ResetDelayedData();
        AttendanceManager.Reset();

        AnalyticsManager.LogScreen();
        
        //unload all assets
        Resources.UnloadUnusedAssets();
        // Game speed goes back to normal in case the previous scene changed it.
        Time.timeScale = 1f;

        IsFake = false;
        FriendlyBattle = false;

        Translate.InitTimeTranslation();
        AdManager.CreateOnce();

        ResourceManager.CreateInstance();
        QuestManager.CreateInstance();
        TasksManager.CreateInstance();
        SpecialOffersManager.CreateInstance();

        Building.DisplayFloatingText = false;
        UpgradeButtonScript.returnToQuickUpgrade = false;

        TutorialManager.CreatePermanentInstance();
        EasingManager.Create();
        DelayDelegate.Create();
        ChatManager.CreatePermanentInstance();
        GS_Listener.CreatePermanentInstance();

        DungeonHelper.Unload();

        LockManager.CreateLocks();

        // Loading is raised before the cache and GameData instances are created.
        Loading = true;
		CacheManager.CreateInstance();

        AchievementManager.CreateInstance();
        GS_Events.CreateInstance();

        GameData.CreateInstance( true );

        InputManager.CreateIfNullAndReset();
		#region Holy Staff of order
		// Resets and instance creation in this region run in a fixed order. Map is created as a 40
		// by 40 grid before the tower, hero, projectile, walkable, barracks, unit and combat
		// managers.
		UpdatableBuilding.Reset ();
		UnitsAnimationLOD.Prepare ();
		Unit.Reset ();
		BuildingPrefab.Reset();
        Skill.ResetData();
        ResourceGenerator.Reset();
		Map.CreateInstance(40,40);
        DraggableCamera.Reset();
        TowerManager.CreateInstance();
        HeroManager.CreateInstance();

        ProjectileManager.CreateInstance();

        #region Instance initialization
        WalkableManager.CreateInstance();
        BarracksManager.CreateInstance();
        UnitManager.CreateInstance();
		CombatLogic.CreateInstance();
		#endregion

        XffectManager.CreateInstance();
        #endregion
        LORLEZAExternalPluginsWrapper.Init();
        FacebookControlCore.CreateInstance();
        PushController.Instance.Init();

        TrainingManager.CreateInstance();

        SoundManager.Instance.CheckMusic();
        ItemManager.Reset();    

		ArenaSettings.CreateInstance();

        // The saved game is requested only after every manager above exists.
        SaveData.RequestLoadGameEvent();

        GameData.RefreshPremium();

        Map.RefreshPrimaryStorages();
        Map.RefreshSecondaryStorages();
        Map.RefreshAllSigns();

        AchievementController.CreateInstance();

        DefenseManager.CreateInstance();
        InvadersManager.CreateInstance();

        Portal.IsOpen = false;
        GameData.BuildingSigns = 0;

        EventInfoWindow.ZeroScores();

        if ( Farm.AllFarms != null )
            Farm.AllFarms.Clear();

		// Wild Hunt progress is zeroed for every scene except a Wild Hunt combat, so it survives
		// only while that hunt is running.
		if( gameplayType != GameplayType.Combat 
			|| selectedType != COMBAT_TYPE.WILD_HUNT )
			GameData.WildHuntZero();

		// Edit time is logged in milliseconds once the player is outside Edit mode; for example,
		// 12.5 s logs 12500. The timer is then reset so the same time is not sent twice.
		if ( EditConditionalScript.TimeSpendInEditMode > 0f && gameplayType != GameplayType.Edit )
		{
			AnalyticsManager.LogTimeSpendInEditor( (long)( EditConditionalScript.TimeSpendInEditMode * 1000f ) );
			EditConditionalScript.TimeSpendInEditMode = 0f;
		}

		if( gameplayType == GameplayType.Village )
		{ // refresh speech bubbles, and be always ready to update then
			SpeechBubble.AllowUpdate = true;
			MercenaryManager.ResetInstance();
		}
		else
		{ // vithdraw our bubbles to not clutter the other effects
			SpeechBubble.AllowUpdate = false;
		}

		MagicalScript.Reload();
		AbandonWildHunt = false;
		
		// Spawn borders are off in Arena and Defence and on in all other modes.
		Building.UseSpawnBorders = gameplayType != GameplayType.Arena && gameplayType != GameplayType.Defence;
    }

    public void OnResume()
    {
        // Resuming restarts the logout timer and pulls messages.
        GS_Events.ResetTimeToLogOut();
        GS_Events.RequestEvent(GS_Events.PullMessages);

        // When IAPManager.isPurchased is false and DynamicDelta is above 50, the server is asked
        // to switch to Village. The sync shield is shown with empty text unless the logout window
        // is already up.
        if (!IAPManager.isPurchased && CoreScript.DynamicDelta > 50f)
        {
            if (!GS_Events.GetIsWindowLogOutShow)
            {
                ServerSyncScript syncShield = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
                if (syncShield != null)
                {
                    syncShield.SetText(string.Empty);
                    syncShield.Show();
                }
            }
            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
        }

        // Dungeon combat also gets the map's dungeon resume step.
        if (gameplayType == GameplayType.Combat && selectedType == COMBAT_TYPE.DUNGEON)
        {
            Map.OnDungeonResume();
        }
    }
    #endregion

    public static bool IsWorldVisible
    {
        get
        {
            // Every condition must hold. The MightPanel null check comes before ScreenLock, so
            // short-circuiting avoids reading a missing panel.
            return GameLoadCompleted
                && WindowManager.IsLoadingFinished
                && !LoadingController.IsLoadingSceneVisible
                && WindowManager.CurrentWindow == WindowType.NONE
                && !ChestRewardsDialog.ChestRewardDialogIsOpen
                && !SpeechBubble.IsVisible
                && GameData.MightPanel != null
                && !GameData.MightPanel.ScreenLock
                && CurrView == ViewType.Normal;
        }
    }
}
