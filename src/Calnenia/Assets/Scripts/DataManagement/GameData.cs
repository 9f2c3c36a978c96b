/*
 * Holds the player's session state in one lazily created instance and exposes it through static
 * accessors, so CreateInstance must run before nearly any member is used. Only Player, Enemy,
 * IsInstanceNull and OverrideMaxMight check for a missing instance; the rest throw
 * NullReferenceException without one. Each frame, Update counts down the crafting timers and ticks
 * the magic manager, which exists only after CreateInstance(true). The Spend and Use methods check
 * the balance first and return false without changing anything when it is short. The exchange
 * methods turn a shortfall of resources or time into a premium price, always rounding up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

/// <summary>
/// The player's state: resources, premium, heroes, guild, might, crafting, workers and the rest the server loads.
/// One instance lives for the whole session (CreateInstance); the magic manager is rebuilt with every scene.
/// </summary>
public class GameData
{
	// exchange rates: what one premium buys
	private const float RESOURCES_PER_PREMIUM = 100f;
	/// <summary>
	/// Used by TimeExchange: skipping 90 seconds costs CeilToInt(1.5) = 2 premium.
	/// </summary>
	private const float SECONDS_PER_PREMIUM = 60f;
	/// <summary>
	/// Used by HeroResurrectExchange, so a hero resurrection buys twice as many seconds per premium
	/// as TimeExchange does.
	/// </summary>
	private const float RESURRECT_SECONDS_PER_PREMIUM = 120f;
	/// <summary>
	/// GetWorkerCost multiplies a worker index by this value: with a limit of 3, the next worker
	/// costs 3 * 250 = 750.
	/// </summary>
	private const int WORKER_COST_STEP = 250;

	/// <summary>
	/// Stays null until the first CreateInstance call and is never reset afterwards.
	/// </summary>
	private static GameData instance;

	/// <summary>
	/// Update lowers TimeLeft by the frame's delta until it reaches 0, which keeps the value from
	/// going below zero.
	/// </summary>
	public class CraftingRecipe
	{
		public int RecipeUID;
		public float TimeLeft;
		public int RecipeCNT;
	}

	/// <summary>
	/// Player and enemy are created together with the instance, so they persist across scenes just
	/// as the instance does.
	/// </summary>
	private PlayerInfo player = new PlayerInfo();
	private PlayerInfo enemy = new PlayerInfo();
	/// <summary>
	/// Null until CreateInstance(true) has run; both Update and the Magic property use it without a
	/// null check.
	/// </summary>
	private MagicManager magic;

	private int premium;
	private int trophies;
	private int experiencePool;
	private bool payer;
	private int subscriptionLeft;
	private int subscriptionDuration;
	private int premiumLotteryMode;
	private int trophiesLotteryMode;

	private int might;
	private int maxMight;
	private Dictionary<string, int> modeUnlocks = new Dictionary<string, int>();

	private int workerLimit = 1;
	private int availableWorkers = 1;
	private int buildingSigns;

	private int heroSlots;
	private int heroSlotsMax;
	private int dailyHeroToAdd;
	/// <summary>
	/// The array length is fixed by ValhallaWindowScript.VALHALLA_HEROES, and every slot holds null
	/// until SetValhallaHero stores an ID there.
	/// </summary>
	private int?[] valhallaHeroesIDs = new int?[ValhallaWindowScript.VALHALLA_HEROES];

	private int guildPrimary;
	private int guildSecondary;
	private string guildID;
	private string guildName;
	private GUILD_RANK guildRank = GUILD_RANK.NONE;
	private int guildApplications;
	private bool guildReward;
	private Dictionary<string, bool> guildCompletedMaps = new Dictionary<string, bool>();
	private Dictionary<DungeonHelper.MapName, int> uberEntryCost = new Dictionary<DungeonHelper.MapName, int>();

	private List<CraftingRecipe> craftingArray = new List<CraftingRecipe>();
	private int maxCrafters;
	/// <summary>
	/// Starts as false rather than null.
	/// </summary>
	private bool? isCrafterDailyCollected = false;

	private int dailyReward;
	private int dailyLeft;
	/// <summary>
	/// Starts as true, so CollectDailyReward does nothing until DailyTaken is set to false.
	/// </summary>
	private bool dailyTaken = true;

	private Dictionary<Unit.UnitType, string> activeUnitSkins = new Dictionary<Unit.UnitType, string>();
	private Dictionary<Unit.UnitType, string> enemyUnitSkins = new Dictionary<Unit.UnitType, string>();
	private Dictionary<string, bool> boughtUnitSkins = new Dictionary<string, bool>();
	private List<string> avatarArray = new List<string>();
	private string currentAvatar;
	private bool freeNickChange;

	private Dictionary<DungeonHelper.MapName, BossWindow.BossButton> bossData = new Dictionary<DungeonHelper.MapName, BossWindow.BossButton>();
	private int bossResurrected;
	private int ultraBossCounter;
	private Dictionary<int, int> defenseStars = new Dictionary<int, int>();
	private int unlockedDefenseLevels;
	private int wildHuntProgress;
	private int currentArenaSeason;
	private long currentArenaSeasonEnd;

	private Dictionary<string, FarmResourcesConfig> plantValues = new Dictionary<string, FarmResourcesConfig>();
	private Dictionary<string, int> resourcesPlantingUnlocks = new Dictionary<string, int>();

	private IDictionary<string, object> misc = new Dictionary<string, object>();
	private long created;
	private bool canShowToolTip = true;
	private bool usingSeedForUnits;

	/// <summary>
	/// Registers a BossButton for each MapName whose name starts with "BOSS". SetBossChances and
	/// SetBossCleared index this map directly, so they work only for those maps.
	/// </summary>
	private GameData()
	{
		foreach (DungeonHelper.MapName map in Enum.GetValues(typeof(DungeonHelper.MapName)))
		{
			if (map.ToString().StartsWith("BOSS"))
				bossData.Add(map, new BossWindow.BossButton());
		}
	}

	/// <summary>
	/// Creates the player's data once; recreateMagic rebuilds the magic manager for the scene being started.
	/// </summary>
	public static void CreateInstance(bool recreateMagic)
	{
		// Later calls keep the existing instance, together with all the state loaded into it.
		if (instance == null)
			instance = new GameData();

		// Passing true discards the previous magic manager's state and replaces it with a fresh
		// manager.
		if (recreateMagic)
			instance.magic = new MagicManager();
	}

	public static bool IsInstanceNull()
	{
		return instance == null;
	}

	/// <summary>
	/// Has to be called every frame, after CreateInstance(true), because it uses the magic manager
	/// without a null check.
	/// </summary>
	public static void Update()
	{
		foreach (CraftingRecipe recipe in instance.craftingArray)
		{
			// Recipes that are already finished are skipped; the Max clamp stops a large frame
			// delta from driving TimeLeft below 0.
			if (recipe.TimeLeft > 0)
				recipe.TimeLeft = Mathf.Max(0f, recipe.TimeLeft - CoreScript.DynamicDelta);
		}

		// the spell upgrade's timer and the defense spells' clock
		instance.magic.Update();
	}

	#region Players
	/// <summary>
	/// These two properties return null instead of throwing when there is no instance yet.
	/// </summary>
	public static PlayerInfo Player { get { return instance == null ? null : instance.player; } }
	public static PlayerInfo Enemy { get { return instance == null ? null : instance.enemy; } }

	// the owner of the village on screen: the player at home and in defence, the enemy elsewhere
	public static PlayerInfo VillageOwner
	{
		get
		{
			// The player owns the village in Village, Edit and Defence gameplay; every other
			// gameplay type reports the enemy.
			if (Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit || Main.gameplayType == GameplayType.Defence)
				return instance.player;
			return instance.enemy;
		}
	}

	public static MagicManager Magic { get { return instance.magic; } }

	public static void LoadPlayerPrimary(int value) { instance.player.LoadPrimary(value); }
	public static void LoadPlayerSecondary(int value) { instance.player.LoadSecondary(value); }
	public static void SetPlayerPrimaryLimit(int value) { instance.player.SetPrimaryLimit(value); }
	public static void SetPlayerSecondaryLimit(int value) { instance.player.SetSecondaryLimit(value); }

	public static void LoadEnemyPrimary(int value) { instance.enemy.LoadPrimary(value); }
	public static void LoadEnemySecondary(int value) { instance.enemy.LoadSecondary(value); }
	public static void SetEnemyPrimaryLimit(int value) { instance.enemy.SetPrimaryLimit(value); }
	public static void SetEnemySecondaryLimit(int value) { instance.enemy.SetSecondaryLimit(value); }
	public static void SetEnemyPrimaryGenerators(int value) { instance.enemy.SetPrimaryGenerators(value); }
	public static void SetEnemySecondaryGenerators(int value) { instance.enemy.SetSecondaryGenerators(value); }
	#endregion

	#region Resources
	public static void AddPrimary(int value) { instance.player.AddPrimary(value); }
	public static void AddSecondary(int value) { instance.player.AddSecondary(value); }

	/// <summary>
	/// A value equal to the balance is allowed and leaves 0; a larger value returns false and
	/// changes nothing.
	/// </summary>
	public static bool SpendPrimary(int value)
	{
		if (value > instance.player.Primary)
			return false;
		instance.player.SpendPrimary(value);
		return true;
	}

	public static bool SpendSecondary(int value)
	{
		if (value > instance.player.Secondary)
			return false;
		instance.player.SpendSecondary(value);
		return true;
	}

	public static int Premium { get { return instance.premium; } }

	public static void LoadPremium(int value) { instance.premium = value; }
	public static void AddPremium(int value) { instance.premium += value; }

	/// <summary>
	/// With 50 premium, spending 50 leaves 0 and spending 51 returns false with the balance
	/// unchanged.
	/// </summary>
	public static bool SpendPremium(int value)
	{
		if (value > instance.premium)
			return false;
		instance.premium -= value;
		return true;
	}

	// brings the sale labels of the premium packs up to date
	public static void RefreshPremium()
	{
		BuyPremiumButton.UpdateSales();
	}

	public static int Trophies { get { return instance.trophies; } }

	public static void SetTrophies(int value) { instance.trophies = value; }
	public static void AddTrophies(int value) { instance.trophies += value; }

	public static bool UseTrophies(int value)
	{
		if (value > instance.trophies)
			return false;
		instance.trophies -= value;
		return true;
	}

	public static int ExperiencePool { get { return instance.experiencePool; } }

	public static void LoadExperiencePool(int value) { instance.experiencePool = value; }
	public static void AddToExperiencePool(int value) { instance.experiencePool += value; }

	// premium asked for resources the player lacks
	public static int CurrencyExchange(int resources)
	{
		// 250 missing resources cost CeilToInt(2.5) = 3 premium; zero or a negative shortfall
		// costs nothing.
		return resources <= 0 ? 0 : Mathf.CeilToInt(resources / RESOURCES_PER_PREMIUM);
	}

	// premium asked for skipping the given seconds
	public static int TimeExchange(float seconds)
	{
		// Non-positive times are free; otherwise any part of a minute counts as a whole one, so 1
		// second costs 1 premium.
		return seconds <= 0f ? 0 : Mathf.CeilToInt(seconds / SECONDS_PER_PREMIUM);
	}

	public static int HeroResurrectExchange(float seconds)
	{
		return seconds <= 0f ? 0 : Mathf.CeilToInt(seconds / RESURRECT_SECONDS_PER_PREMIUM);
	}

	// sales of the premium packs, as the store last told them
	public static bool sale2750;
	public static bool sale7500;
	public static bool sale16500;

	public static bool Payer { get { return instance.payer; } set { instance.payer = value; } }
	public static int SubscriptionLeft { get { return instance.subscriptionLeft; } set { instance.subscriptionLeft = value; } }
	public static int SubscriptionDuration { get { return instance.subscriptionDuration; } set { instance.subscriptionDuration = value; } }
	public static int PremiumLotteryMode { get { return instance.premiumLotteryMode; } set { instance.premiumLotteryMode = value; } }
	public static int TrophiesLotteryMode { get { return instance.trophiesLotteryMode; } set { instance.trophiesLotteryMode = value; } }
	#endregion

	#region Might
	public static int Might { get { return instance.might; } }
	public static int MaxMight { get { return instance.maxMight; } }

	public static MightPanelScript MightPanel
	{
		get { return ElementManager.IsLoaded("MightPanel") ? ElementManager.Get<MightPanelScript>("MightPanel") : null; }
	}

	/// <summary>
	/// When maxMight is omitted, the maximum only grows: with a max of 800 and might of 900, the
	/// max becomes 900, and with might of 500 it stays 800. The panel is updated only when it is
	/// loaded.
	/// </summary>
	public static void SetMight(int might, int? maxMight = null)
	{
		instance.might = might;
		instance.maxMight = maxMight ?? Mathf.Max(instance.maxMight, might);

		MightPanelScript panel = MightPanel;
		if (panel != null)
			panel.SetMight(instance.might, instance.maxMight);
	}

	/// <summary>
	/// Checks for a missing instance and does not refresh the might panel, so the shown maximum
	/// stays stale until the next SetMight.
	/// </summary>
	public static void OverrideMaxMight(int maxMight)
	{
		if (instance != null)
			instance.maxMight = maxMight;
	}

	public static Dictionary<string, int> ModeUnlocks { get { return instance.modeUnlocks; } }
	#endregion

	#region Workers
	public static int WorkerLimit { get { return instance.workerLimit; } set { instance.workerLimit = value; } }
	public static int AvailableWorkers { get { return instance.availableWorkers; } set { instance.availableWorkers = value; } }
	public static bool IsWorkerAvailable { get { return instance.availableWorkers > 0; } }

	/// <summary>
	/// Returns false when no worker is free; otherwise it takes one worker.
	/// </summary>
	public static bool UseWorker()
	{
		if (instance.availableWorkers <= 0)
			return false;
		instance.availableWorkers--;
		return true;
	}

	public static void ReturnWorker()
	{
		// Clamped to the limit: with a limit of 2 and 2 workers already available, the count stays
		// at 2.
		instance.availableWorkers = Mathf.Min(instance.availableWorkers + 1, instance.workerLimit);
	}

	/// <summary>
	/// A newly added worker is free right away, so both counts go up together.
	/// </summary>
	public static void IncreaseWorkerLimit()
	{
		instance.workerLimit++;
		instance.availableWorkers++;
	}

	// the cost of the worker at the given index, -1 for the next one to buy
	public static int GetWorkerCost(int index = -1)
	{
		// An index of -1 is replaced by the current limit, which is the index of the next worker
		// to buy.
		if (index < 0)
			index = instance.workerLimit;
		return index * WORKER_COST_STEP;
	}

	public static int BuildingSigns { get { return instance.buildingSigns; } set { instance.buildingSigns = value; } }

	public static void RefreshQuickUpgradeButton()
	{
		// Looks for the button in the loaded scene and does nothing when there isn't one.
		QuickUpgradeButtonScript button = UnityEngine.Object.FindObjectOfType<QuickUpgradeButtonScript>();
		if (button != null)
			button.Refresh();
	}
	#endregion

	#region Heroes
	public static int HeroSlots { get { return instance.heroSlots; } set { instance.heroSlots = value; } }
	public static int HeroSlotsMax { get { return instance.heroSlotsMax; } set { instance.heroSlotsMax = value; } }
	public static bool CanAddSlot { get { return instance.heroSlots < instance.heroSlotsMax; } }

	public static void AddHeroSlot()
	{
		instance.heroSlots++;
	}

	// a hero won from the daily rewards is counted until the heroes are reloaded with it
	public static void RemoveDailyHeroToAdd()
	{
		// Clamped at 0, so extra calls cannot make the count negative.
		instance.dailyHeroToAdd = Mathf.Max(0, instance.dailyHeroToAdd - 1);
	}

	public static int?[] ValhallaHeroesIDs { get { return instance.valhallaHeroesIDs; } }

	public static void SetValhallaHero(int slot, int? heroID)
	{
		// Throws IndexOutOfRangeException when slot is outside the array.
		instance.valhallaHeroesIDs[slot] = heroID;
	}
	#endregion

	#region Guild
	public static string GuildID { get { return instance.guildID; } set { instance.guildID = value; } }
	public static string GuildName { get { return instance.guildName; } set { instance.guildName = value; } }
	public static GUILD_RANK GuildRank { get { return instance.guildRank; } set { instance.guildRank = value; } }
	public static int GuildApplications { get { return instance.guildApplications; } set { instance.guildApplications = value; } }
	public static bool GuildReward { get { return instance.guildReward; } set { instance.guildReward = value; } }
	public static Dictionary<string, bool> GuildCompletedMaps { get { return instance.guildCompletedMaps; } }
	public static Dictionary<DungeonHelper.MapName, int> UberEntryCost { get { return instance.uberEntryCost; } }

	public static int GetGuildPrimary() { return instance.guildPrimary; }
	public static int GetGuildSecondary() { return instance.guildSecondary; }
	public static void SetGuildPrimary(int value) { instance.guildPrimary = value; }
	public static void SetGuildSecondary(int value) { instance.guildSecondary = value; }
	#endregion

	#region Crafting
	public static List<CraftingRecipe> CraftingArray { get { return instance.craftingArray; } }
	public static int MaxCrafters { get { return instance.maxCrafters; } set { instance.maxCrafters = value; } }
	public static bool? IsCrafterDailyCollected { get { return instance.isCrafterDailyCollected; } set { instance.isCrafterDailyCollected = value; } }
	#endregion

	#region Daily rewards
	public static int DailyReward { get { return instance.dailyReward; } set { instance.dailyReward = value; } }
	public static int DailyLeft { get { return instance.dailyLeft; } set { instance.dailyLeft = value; } }
	public static bool DailyTaken { get { return instance.dailyTaken; } set { instance.dailyTaken = value; } }

	/// <summary>
	/// Gives the rewards of the current day, moves on to the next day and, on the first call, tells the server.
	/// </summary>
	public static void CollectDailyReward(bool firstCall)
	{
		// Returns at once while the reward is marked as taken, which makes repeated calls
		// harmless.
		if (instance.dailyTaken)
			return;

		RewardItemConfig[] days = DailyRewardsConfig.Load().rewards;
		bool hero = false;
		// The current day's index must be below the number of configured days; otherwise the array
		// access throws.
		foreach (DailyRewardConfig reward in days[instance.dailyReward].rewardList)
		{
			switch (reward.rewardType)
			{
				case DAILY_REWARDS.PREMIUM:
					AddPremium(reward.ValueToInt());
					break;
				case DAILY_REWARDS.TROPHIES:
					AddTrophies(reward.ValueToInt());
					break;
				// A hero is not given here; it is only counted in dailyHeroToAdd, and
				// RemoveDailyHeroToAdd takes it off the count later.
				case DAILY_REWARDS.HERO:
					hero = true;
					instance.dailyHeroToAdd++;
					break;
				case DAILY_REWARDS.BOTTLE:
					BottleManager.GameSparks.Add(reward.ValueToEnum<Bottle>());
					break;
			}
		}

		// Wraps around the configured days: with 7 days, day index 6 moves on to 0. Once dailyLeft
		// reaches 0 or less, further calls do nothing.
		instance.dailyReward = (instance.dailyReward + 1) % days.Length;
		instance.dailyLeft--;
		instance.dailyTaken = instance.dailyLeft <= 0;

		// Only the first call reports to the server, and the event says whether a hero was among
		// the rewards.
		if (firstCall)
			GS_Events.RequestEvent(GS_Events.DailyReward, hero);
	}
	#endregion

	#region Unit skins and avatars
	public static Dictionary<Unit.UnitType, string> ActiveUnitSkins { get { return instance.activeUnitSkins; } }
	public static Dictionary<string, bool> BoughtUnitSkins { get { return instance.boughtUnitSkins; } }

	// the enemy's active skins, sent as "UnitSkins": { UNIT_TYPE: skin id }
	public static void LoadEnemyUnitSkins(GSData data)
	{
		// Cleared first, so an enemy whose data has no "UnitSkins" ends up with no skins and gets
		// default materials.
		instance.enemyUnitSkins.Clear();
		GSData skins = data.GetObject("UnitSkins");
		if (skins == null)
			return;

		foreach (KeyValuePair<string, object> skin in skins.BaseData)
			instance.enemyUnitSkins[SpecialMath.ToEnum<Unit.UnitType>(skin.Key)] = skin.Value.ToString();
	}

	/// <summary>
	/// The material of a unit type in its owner's active skin, the default one when no skin is set.
	/// </summary>
	public static Material GetUnitSkin(Unit.UnitType unitType, bool isFriendly = true, AutoClip autoClip = AutoClip.DISABLED)
	{
		Dictionary<Unit.UnitType, string> skins = isFriendly ? instance.activeUnitSkins : instance.enemyUnitSkins;
		Material skin = null;
		string skinID;
		// A missing entry, or a skin ID of "000", skips loading and falls through to the default
		// materials.
		if (skins.TryGetValue(unitType, out skinID) && skinID != "000")
			skin = Resources.Load<Material>("Material/UnitColorScheme/" + unitType.ToString().ToUpper() + skinID);

		if (skin == null)
		{
			// Without a skin, the clip mode picks a shared default material from
			// ReferenceDictionary.
			switch (autoClip)
			{
				case AutoClip.X:
					return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
				case AutoClip.Y:
					return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
				default:
					return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			}
		}

		// Without clipping, the loaded material is returned as it is and not copied.
		if (autoClip != AutoClip.X && autoClip != AutoClip.Y)
			return skin;

		// With clipping, each call creates a new material from the clip shader material and copies
		// the skin's three colors and its input range and gamma into it.
		Material clipped = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(autoClip == AutoClip.X ? "Material/SpriteImproveX" : "Material/SpriteImproveY"));
		clipped.SetColor("_ColorR", skin.GetColor("_ColorR"));
		clipped.SetColor("_ColorG", skin.GetColor("_ColorG"));
		clipped.SetColor("_ColorB", skin.GetColor("_ColorB"));
		clipped.SetFloat("_MinInput", skin.GetFloat("_MinInput"));
		clipped.SetFloat("_MaxInput", skin.GetFloat("_MaxInput"));
		clipped.SetFloat("_Gamma", skin.GetFloat("_Gamma"));
		return clipped;
	}

	public static List<string> AvatarArray { get { return instance.avatarArray; } }
	public static string CurrentAvatar { get { return instance.currentAvatar; } set { instance.currentAvatar = value; } }
	public static bool FreeNickChange { get { return instance.freeNickChange; } set { instance.freeNickChange = value; } }
	#endregion

	#region Bosses, dungeons and defense
	public static Dictionary<DungeonHelper.MapName, BossWindow.BossButton> BossData { get { return instance.bossData; } }
	public static int BossResurrected { get { return instance.bossResurrected; } set { instance.bossResurrected = value; } }
	public static int UltraBossCounter { get { return instance.ultraBossCounter; } set { instance.ultraBossCounter = value; } }

	public static void SetBossChances(DungeonHelper.MapName boss, int chances)
	{
		// The indexer throws KeyNotFoundException for maps that the constructor did not register.
		BossWindow.BossButton data = instance.bossData[boss];
		data.chances = chances;
		// The stored value is kept even when no button is bound; the button is updated only if it
		// exists.
		if (data.button != null)
			data.button.SetChances(chances);
	}

	public static void SetBossCleared(DungeonHelper.MapName boss, bool cleared)
	{
		BossWindow.BossButton data = instance.bossData[boss];
		data.cleared = cleared;
		if (data.button != null)
			data.button.SetKilled(cleared);
	}

	public static int GetBossStars(DungeonHelper.MapName boss)
	{
		// Looks up the boss's score by its enum name, the same lookup GetDungeonStars(MapName)
		// performs.
		return DungeonHelper.GetDungeonScore(boss.ToString());
	}

	public static int GetDungeonStars(DungeonHelper.MapName dungeon)
	{
		return DungeonHelper.GetDungeonScore(dungeon.ToString());
	}

	// level counts the rooms of all worlds from 1, eight rooms a world
	public static int GetDungeonStars(int level)
	{
		// Level 10 gives (9/8+1)=2 and (9%8+1)=2, so "Dungeon2R2"; level 8 gives "Dungeon1R8".
		return DungeonHelper.GetDungeonScore("Dungeon" + ((level - 1) / 8 + 1) + "R" + ((level - 1) % 8 + 1));
	}

	public static int GetDefenseStars(int level)
	{
		int stars;
		// Levels that have no recorded entry count as 0 stars.
		return instance.defenseStars.TryGetValue(level, out stars) ? stars : 0;
	}

	public static Dictionary<int, int> DefenseStars { get { return instance.defenseStars; } }

	public static int UnlockedDefenseLevels { get { return instance.unlockedDefenseLevels; } set { instance.unlockedDefenseLevels = value; } }

	public static int WildHuntProgress { get { return instance.wildHuntProgress; } set { instance.wildHuntProgress = value; } }
	public static bool firstHunt;

	public static void WildHuntIncrease() { WildHuntProgress++; }
	public static void WildHuntZero() { WildHuntProgress = 0; }

	public static int CurrentArenaSeason { get { return instance.currentArenaSeason; } set { instance.currentArenaSeason = value; } }
	public static long CurrentArenaSeasonEnd { get { return instance.currentArenaSeasonEnd; } set { instance.currentArenaSeasonEnd = value; } }
	#endregion

	#region Farms
	public static Dictionary<string, FarmResourcesConfig> PlantValues { get { return instance.plantValues; } }
	public static Dictionary<string, int> ResourcesPlantingUnlocks { get { return instance.resourcesPlantingUnlocks; } }

	// growth time of a crop, shortened by the guild's generator upgrade
	public static double GetPlantGrowthTime(string resource)
	{
		// Throws KeyNotFoundException for a resource with no plant values; a guild modifier of
		// 1.25 turns a growth time of 100 into 80.
		return instance.plantValues[resource].growthTime / instance.player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
	}
	#endregion

	#region Misc
	public static IDictionary<string, object> miscData { get { return instance.misc; } }

	// account creation, in milliseconds since 1970
	public static long Created { get { return instance.created; } set { instance.created = value; } }

	public static long VillageLifetime
	{
		get
		{
			// An unset (0) or negative creation time gives a lifetime of 0.
			if (Created <= 0)
				return 0;
			// The current UTC time in milliseconds since 1970, minus the creation time in the same
			// unit.
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds - Created;
		}
	}

	public static bool CanShowToolTip { get { return instance.canShowToolTip; } set { instance.canShowToolTip = value; } }
	public static bool UsingSeedForUnits { get { return instance.usingSeedForUnits; } set { instance.usingSeedForUnits = value; } }

	public static void RefreshTasksButton()
	{
		// Finds the tasks button in the loaded scene and refreshes it if it exists.
		CustomAssets.CustomComponents.Buttons.TasksButtonScript button = UnityEngine.Object.FindObjectOfType<CustomAssets.CustomComponents.Buttons.TasksButtonScript>();
		if (button != null)
			button.Refresh();
	}
	#endregion
}
