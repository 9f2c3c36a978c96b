/*
 * Sends arena, dungeon, uber-auto and defense events to the GameSparks backend and turns the
 * replies into battle state. Each public method reads its arguments by position through GetParam,
 * builds a request, stores its response handler in instance.lastCallback (replacing any earlier
 * handler) and sends the request with that handler. Handlers pass the response through OnReceive
 * first and act only when it reports no errors. The load paths then fill GameData, the map, heroes
 * and units in a fixed order, run the mode script's OnLoad, call Main.OnGameLoadCompleted and
 * finally clear Main.Loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using GameSparks.Core;

public partial class GS_Events
{
	/// <summary>
	/// Loads an arena fight for the ID given as parameter 0 and builds both sides' hero platforms,
	/// hero queues and heroes from the reply.
	/// </summary>
	public static void ArenaLoad()
	{
		string ID = GetParam<string>(0);
		LogEventRequest_Manual request = new LogEventRequest_Manual("ARENA_LOAD");
		request.SetString("ID", ID);
		instance.lastCallback = (response) => {
			
			OnReceiveStruct r = OnReceive(response);
			if (!r.noErrors) return;

			GameData.VillageOwner.Nick = r.success.GetString("Nick");
			ElementManager.Get<TextBoxWidthScript>("Arena.UserName").SetText(GameData.VillageOwner.Nick);

			// Missing guild point values are stored as 0 rather than left unchanged.
			LoadGuildPoints(r.success);

			IEnumerable<object> platformPlayers, platformEnemies;
			platformPlayers = (IEnumerable<object>)r.success.BaseData ["PlayerSpawns"];
			platformEnemies = (IEnumerable<object>)r.success.BaseData ["EnemySpawns"];
			// Only the first three entries of PlayerSpawns and EnemySpawns are read, so each list
			// must hold at least three entries or ElementAt throws.
			for(int i=0; i<3; i++)
			{
				// The player side starts at 11 and moves right by 3 per Pos, while the enemy side
				// mirrors this from 28 and moves left. The second argument steps by 4 per index.
				// Example: Pos 2 at index 1 gives (17, 20) for a player and (22, 20) for an enemy.
				HeroPlatform platform = new HeroPlatform(11 + SpecialMath.ToInt(((IDictionary<string, object>)platformPlayers.ElementAt(i)) ["Pos"]) * 3, 16 + i*4, 1, -1);
				platform.LoadBuilding();
				platform.GS_BuildingID = i;
				ArenaConditionalScript.Instance.playerPlatforms.Add(platform);
				
				platform = new HeroPlatform(28 - SpecialMath.ToInt(((IDictionary<string, object>)platformEnemies.ElementAt(i)) ["Pos"]) * 3, 16 + i*4, 1, -1);
				platform.LoadBuilding();
				// Enemy platforms use IDs 10 to 12 so they never collide with player IDs 0 to 2.
				platform.GS_BuildingID = i+10;
				ArenaConditionalScript.Instance.enemyPlatforms.Add(platform);
			}

			IEnumerable<object> playerHeroes = (IEnumerable<object>)r.success.BaseData ["PlayerHeroes"];
			
			foreach(object o in playerHeroes)
			{
				// Null entries are queued as -1, so each queue keeps one slot per entry, empty
				// ones included.
				int id = o==null ? -1 : SpecialMath.ToInt(o, 0);
				ArenaConditionalScript.Instance.playerHeroes.Enqueue(id);
			}
			
			IEnumerable<object> enemyHeroes = (IEnumerable<object>)r.success.BaseData ["EnemyHeroes"];
			
			foreach(object o in enemyHeroes)
			{
				int id = o==null ? -1 : SpecialMath.ToInt(o, 0);
				ArenaConditionalScript.Instance.enemyHeroes.Enqueue(id);
			}

			LoadHeroesTextures(r.success.BaseData);
			LoadHeroes(r.success.BaseData, 0, true, false, false);
			// The copy is taken between the two LoadHeroes calls, so it holds the heroes present
			// after the first call. Because it is a new Dictionary, entries added by the second
			// call do not show up in it.
			ArenaConditionalScript.Instance.enemyHeroesDictionary = new Dictionary<int, Hero>(HeroManager.DictionaryOfHeroes);
			LoadHeroes(r.success.BaseData, 0, false, false, false);

			UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
			UnitManager.PreparationToCombat();
			ArenaConditionalScript.Instance.OnLoad();

			Main.OnGameLoadCompleted();

			if(r.success.ContainsKey("AvKey"))
			{
				ArenaConditionalScript.Instance.SetAvatar(r.success.GetString("AvKey"));
			}

			// The sync shield is hidden and Loading cleared only at the very end, after every step
			// above has succeeded.
			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
			Main.Loading = false;
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Sends parameter 0 as ID and parameter 1 as POS. The reply is only passed to OnReceive.
	/// </summary>
	public static void ArenaSetPlatform()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual("ARENA_SET_PLATFORM");
		request.SetInt("ID", GetParam<int>(0));
		request.SetInt("POS", GetParam<int>(1));
		instance.lastCallback = (response) => {
			OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	public static void ArenaDefaultTeam()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual("ARENA_DEFAULT_TEAM");
		instance.lastCallback = (response) => {
			OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameters 0 and 1 are int lists sent as P and H.
	/// </summary>
	public static void ArenaSaveSettings()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual("ARENA_SAVE_SETTINGS");
		request.SetList("P", GetParam<List<int>>(0));
		request.SetList("H", GetParam<List<int>>(1));
		instance.lastCallback = (response) => {
			OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Forwards the GSData given as parameter 0 unchanged as the JSON field ID.
	/// </summary>
	public static void ValhallaSetHeroes()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual("VALHALLA_SET_HEROES");
		request.SetJSON("ID", GetParam<GSData>(0));
		instance.lastCallback = (response) => {
			OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameters are map, active flag, time and a LockItem. The flag is sent as 1 or 0 and the map
	/// as its enum name.
	/// </summary>
	public static void UberAuto()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual("UBER_AUTO");
		DungeonHelper.MapName map = GetParam<DungeonHelper.MapName>(0);
		bool active = GetParam<bool>(1);
		int time = GetParam<int>(2);
		request.SetString("MAP", map.ToString());
		request.SetInt("ACTIVE", active ? 1 : 0);
		request.SetInt("TIME", time);
		LockItem li = GetParam<LockItem>(3);
		instance.lastCallback = (response) => {
			OnReceiveStruct r = OnReceive(response);
			if (r.noErrors)
			{
				// An empty success payload means the change was accepted, so the select window is
				// updated with the values that were sent.
				if (r.success == null)
				{
					ElementManager.Get<UberModeSelectWindow>("WindowType."+WindowType.UBER_MODE_SELECTWINDOW).SetGuildWarAuto(active, time, map);
				}
				else
				{
					if (r.success.ContainsKey("NoGuild"))
					{
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
						// The guild ID is cleared locally as well, so the client stops treating
						// the player as a guild member.
						GameData.GuildID = null;
						WindowManager.CloseWindow(false, true);
					}
					else if (r.success.ContainsKey("NoPrivileges"))
					{
						// The payload value under NoPrivileges is parsed as the player's current
						// GUILD_RANK before the window is reopened.
						GameData.GuildRank = SpecialMath.ToEnum<GUILD_RANK>(r.success.GetString("NoPrivileges"));
						DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"), Translate.Multiline("Dialog.GuildNoPrivilage3", "\n"));
						WindowManager.OpenWindow(WindowType.UBER_MODE_SELECTWINDOW, true);
					}
				}
				// The lock is released only for replies without errors, whichever branch ran.
				li.Release();
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 is the dungeon file name, parameter 1 the LIMIT string and parameter 2 the boss
	/// flag.
	/// </summary>
	public static void EnterDungeon()
	{
		string dungeonFile = GetParam<string>(0);
		// Fixed to true, so REQ_UNITS is always sent as 1 and LoadDungeon reads units and heroes
		// from this reply.
		bool reqUnits = true;

		LogEventRequest_ENTER_DUNGEON request = new LogEventRequest_ENTER_DUNGEON();
		request.Set_REQ_UNITS(reqUnits ? 1 : 0);
		request.Set_LIMIT(GetParam<string>(1));
		request.Set_NAME(dungeonFile);
		// BP is set only when LIMIT is exactly "BOSS" and parameter 2 is true.
		if (GetParam<string>(1) == "BOSS" && GetParam<bool>(2))
		{
			request.Set_BP(1);
		}

		instance.lastCallback = (response) => {
			OnReceiveStruct r = OnReceive(response);
			if (!r.noErrors) return;

			if (r.success.ContainsKey("PlayerMightScaling"))
			{
				ScalingManager.RequestScalingNow(r.success.GetInt("PlayerMightScaling").Value);
			}

			uint hash = SpecialMath.ToUInt(r.success.BaseData["Hash"]);
			// If the cached dungeon data matches the server hash, the dungeon loads at once.
			// Otherwise metadata is requested through RequestEvent, with the reply data and
			// reqUnits forwarded to it.
			if (CacheManager.IsHashEqual(SpecialMath.ToEnum<DungeonHelper.MapName>(dungeonFile), hash))
			{
				LoadDungeon(r.success, dungeonFile, reqUnits);
			}
			else
			{
				RequestEvent(GetMetaData, new List<string>(){dungeonFile}, Translate.Simple("Meta.Dungeons"), true, true, r.success, reqUnits);
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Builds an attack on a dungeon. Enemy resources, village layout and dungeon heroes come from
	/// the local dungeon JSON, while timing, attacker counts, levels, units and magic come from the
	/// server reply.
	/// </summary>
	static void LoadDungeon(GSData success, string dungeonFile, bool reqUnits)
	{
		// The JSON must contain PRIMARY, SECONDARY, MAX_PRIMARY, MAX_SECONDARY and HEROES_DATA,
		// plus UberData when in uber mode.
		IDictionary<string, object> d = DungeonHelper.GetDungeonJson(dungeonFile);
		long serverTime = success.GetLong("ServerTime").Value;

		GameData.LoadEnemyPrimary(SpecialMath.ToInt(d ["PRIMARY"]));
		GameData.LoadEnemySecondary(SpecialMath.ToInt(d ["SECONDARY"]));
		GameData.SetEnemyPrimaryLimit(SpecialMath.ToInt(d ["MAX_PRIMARY"]));
		GameData.SetEnemySecondaryLimit(SpecialMath.ToInt(d ["MAX_SECONDARY"]));
		GameData.SetEnemyPrimaryGenerators(0);
		GameData.SetEnemySecondaryGenerators(0);
		LoadGuildPoints(success);
		LoadGuildUpgrades(success, true);

		LoadVillage(d, 0);

		// BossHP is kept in savedBossHP only across the dungeon hero load below and is set back to
		// null right after it.
		if(success.ContainsKey("BossHP"))
		{
			DungeonHelper.savedBossHP = success.GetObject("BossHP");
		}

		if(success.ContainsKey("BXP"))
		{
			AttackConditionalScript.Instance.XPToWin = (int)success.GetInt("BXP");
		}

		RegisterHeroesTextures((IDictionary<string, object>)d ["HEROES_DATA"]);
		LoadHeroesSub((IDictionary<string, object>)d ["HEROES_DATA"], 0, true, true);

		DungeonHelper.savedBossHP = null;

		AttackConditionalScript.Instance.PrimaryAttacker = (int)success.GetInt("PrimaryAttacker");
		AttackConditionalScript.Instance.SecondaryAttacker = (int)success.GetInt("SecondaryAttacker");
		AttackConditionalScript.Instance.PrimaryAttackerMax = (int)success.GetInt("PrimaryAttackerMax");
		AttackConditionalScript.Instance.SecondaryAttackerMax = (int)success.GetInt("SecondaryAttackerMax");
		
		GSData playerUnitsLevels  = success.GetObject("PlayerUnitsLevels");
		
		LoadUnitsLevels(playerUnitsLevels.BaseData, GameData.Player);
		
		IEnumerable<object> availableUnits, selectedHeroes;

		// When reqUnits is true, the reply's lists are stored in DungeonHelper. When it is false,
		// the lists stored by an earlier call are reused, so such a call must come first. In boss
		// mode the stored unit list is empty.
		if(reqUnits)
		{
			if(DungeonHelper.IsBossMode)
			{
				availableUnits = DungeonHelper.StoredUnits = new List<object>();
			}
			else
			{
				availableUnits = DungeonHelper.StoredUnits = (IEnumerable<object>)success.BaseData ["PlayerBarracksData"];
			}
			selectedHeroes = DungeonHelper.StoredSelectedHeroes = (IEnumerable<object>)success.BaseData ["PlayerSelectedHeroesData"];
		}
		else
		{
			availableUnits = DungeonHelper.StoredUnits;
			selectedHeroes = DungeonHelper.StoredSelectedHeroes;
		}
		
		// Each selected hero is placed on a platform and gets one hero counter.
		foreach(int hid in selectedHeroes.Select(t=>SpecialMath.ToInt(t)))
		{
			HeroManager.AddToHeroesSelectedOnPlatforms(hid);
			UnitManager.Instance.AddAvailableUnitCounter(Unit.UnitType.HERO, hid);
		}
		
		LoadHeroesTextures(success.BaseData);
		LoadHeroes (success.BaseData, serverTime, false, false, false);
		
		// Entries without a UnitType, or with a null one, are skipped.
		foreach(IDictionary<string, object> dict in availableUnits)
		{
			if(dict.ContainsKey("UnitType") && dict ["UnitType"] != null)
			{
				Unit.UnitType unitType = SpecialMath.ToEnum<Unit.UnitType>(dict ["UnitType"]);
				int barrackLevel = SpecialMath.ToInt(dict ["BarrackLevel"]);
				// Each barracks entry gives five units. Example: one entry of a type at
				// BarrackLevel 3 adds five counters with fresh IDs from Barracks.GetNextUnitID and
				// appends five 3s to that type's level list, creating the list on first use.
				for(int i=0; i<5; ++i)
				{
					UnitManager.Instance.AddAvailableUnitCounter(unitType, Barracks.GetNextUnitID);
					if(UnitManager.Instance.spawnUnitBarrackLevels.ContainsKey(unitType))
					{
						UnitManager.Instance.spawnUnitBarrackLevels[unitType].Add(barrackLevel);
					}
					else
					{
						UnitManager.Instance.spawnUnitBarrackLevels.Add(unitType, new List<int>{barrackLevel});
					}
				}
			}
		}

		LoadMagic(success);

		UnitManager.PreparationToCombat();
		AttackConditionalScript.Instance.OnLoad();
		UnitManager.Instance.SelectNextUnit();

		ElementManager.Get<TextBoxWidthScript>("Attack.UserName").SetText(dungeonFile);

		// Uber mode multiplies stats by factors from UberData and rounds up. Example: MaxHealth
		// 101 times 1.1 becomes 112. Current health is reset to the new maximum.
		if (DungeonHelper.IsUberMode)
		{
			IDictionary<string, object> uberData = (IDictionary<string, object>)d["UberData"];
			float buildingHealth = SpecialMath.ToFloat(uberData["BuildingHealth"]);
			float towerDamage = SpecialMath.ToFloat(uberData["TowerDamage"]);
			float heroHealth = SpecialMath.ToFloat(uberData["HeroHealth"]);
			float heroDamage = SpecialMath.ToFloat(uberData["HeroDamage"]);
			float troopHealth = SpecialMath.ToFloat(uberData["UnitHealth"]);
			float troopDamage = SpecialMath.ToFloat(uberData["UnitDamage"]);

			foreach (KeyValuePair<int, Building> build in Map.FindAllBuildings())
			{
				// Editor objects and environment obstacles keep their stats.
				if (build.Value.IsEditorObject || build.Value.IsEnvironmentObstacle)
					continue;

				build.Value.MaxHealth = Mathf.CeilToInt(build.Value.MaxHealth * buildingHealth);
				build.Value.CurrentHealth = build.Value.MaxHealth;
				// Only BASIC_TOWER and DUNGEON_TOWER buildings are cast to TowerBuilding, and only
				// they get the damage scale.
				if(build.Value.Type == Building.BUILDING_TYPE.BASIC_TOWER || build.Value.Type == Building.BUILDING_TYPE.DUNGEON_TOWER)
				{
					TowerBuilding tower = (TowerBuilding)build.Value;
					tower.Damage = Mathf.CeilToInt(tower.Damage * towerDamage);
				}
			}
			// Heroes use the hero factors and every other non-friendly unit uses the unit factors.
			foreach(Unit unit in UnitManager.Instance.GetTeamNotFriendly)
			{
				if(unit is HeroUnit)
				{
					unit.MaxHealth = Mathf.CeilToInt(unit.MaxHealth * heroHealth);
					unit.CurrentHealth = unit.MaxHealth;
					unit.Damage = Mathf.CeilToInt(unit.Damage * heroDamage);
				}
				else
				{
					unit.MaxHealth = Mathf.CeilToInt(unit.MaxHealth * troopHealth);
					unit.CurrentHealth = unit.MaxHealth;
					unit.Damage = Mathf.CeilToInt(unit.Damage * troopDamage);
				}
			}
		}
		Main.OnGameLoadCompleted();

		DungeonHelper.OnDungeonLoaded();

		Main.Loading = false;
	}

	/// <summary>
	/// Copies GuildPoints and EnemyGuildPoints into the player and enemy data, using 0 when a value
	/// is absent.
	/// </summary>
	static void LoadGuildPoints(GSData data)
	{
		long? pp = data.GetLong("GuildPoints");
		long? ep = data.GetLong("EnemyGuildPoints");
		if(!pp.HasValue)
			GameData.Player.GuildPoints = 0;
		else
			GameData.Player.GuildPoints = pp.Value;

		if(!ep.HasValue)
			GameData.Enemy.GuildPoints = 0;
		else
			GameData.Enemy.GuildPoints = ep.Value;
	}

	/// <summary>
	/// Builds the tutorial attack entirely from the local TUTORIAL_MAP JSON, with no server reply.
	/// It sets Main.IsFake and starts the attack tutorial.
	/// </summary>
	static void LoadAttackTutorial()
	{
		IDictionary<string, object> d = DungeonHelper.GetDungeonJson("TUTORIAL_MAP");

		GameData.LoadEnemyPrimary(SpecialMath.ToInt(d["PRIMARY"]));
		GameData.LoadEnemySecondary(SpecialMath.ToInt(d["SECONDARY"]));
		GameData.SetEnemyPrimaryLimit(SpecialMath.ToInt(d["MAX_PRIMARY"]));
		GameData.SetEnemySecondaryLimit(SpecialMath.ToInt(d["MAX_SECONDARY"]));
		GameData.SetEnemyPrimaryGenerators(0);
		GameData.SetEnemySecondaryGenerators(0);

		LoadVillage(d, 0);

		Main.IsFake = true;
		LoadHeroesTextures(d);
		IDictionary<string, object> heroesData = d["HEROES_DATA"]as IDictionary<string, object>;

		// !!! Hardcoded korekta skinu !!!
		foreach (var key in heroesData.Keys)
		{
			// Only the first FORSETI hero found gets the Skin entry. Add throws if that dictionary
			// already has a Skin key.
			if((heroesData[key] as IDictionary<string, object>)["HeroType"].ToString() == "FORSETI")
			{
				(heroesData[key]as IDictionary<string, object>).Add("Skin", "META:SKIN:FORSETI:002");
				break;
			}
		}

		LoadHeroesSub(heroesData, 0, true, true);

		IDictionary<string, object> arenaAttackInfo = MiniJsonExtensions.toJsonDict(d["CustomData"].ToString());
		IEnumerable<object> heroes = (IEnumerable<object>)arenaAttackInfo["Heroes"];
		Dictionary<string,object> heroesDict = new Dictionary<string, object>();
		// Hero IDs count up from 1 and are stored as keys ID_1, ID_2 and so on.
		int heroId = 1;
		foreach(IDictionary<string, object> heroJson in heroes)
		{
			HeroManager.AddToHeroesSelectedOnPlatforms(heroId);
			if(heroJson.ContainsKey("Scale"))
				HeroManager.HeroScaleDictionary.Add(heroId, SpecialMath.ToFloat(heroJson["Scale"]));
			UnitManager.Instance.AddAvailableUnitCounter(Unit.UnitType.HERO, heroId);
			heroesDict.Add("ID_"+heroId, heroJson);
			HeroManager.ConditionOnSpawn.Add(heroId, new List<Condition>());
			if(heroJson.ContainsKey("Immortal") && SpecialMath.ToBool(heroJson["Immortal"]))
				HeroManager.ConditionOnSpawn[heroId].Add(new Conditions.Immortality());
			// Every tutorial hero spawns with Bravery 1.4, and heroes marked Immortal also get
			// Immortality.
			HeroManager.ConditionOnSpawn[heroId].Add(new Conditions.Bravery(1.4f));
			heroId++;
		}
		RegisterHeroesTextures(heroesDict);
		LoadHeroesSub(heroesDict, 0, false, false);

		UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;

		LoadUnitsLevels(arenaAttackInfo["UnitLevels"]as IDictionary<string, object>, GameData.Player);

		IDictionary<string, object> troops = arenaAttackInfo["UnitList"]as IDictionary<string, object>;
		int barracks = 0;
		// Each unit type gets its own block of IDs, barracks * 10000 + i. Example: the third unit
		// of the second type gets ID 10002.
		foreach(var pair in troops)
		{
			Unit.UnitType unitType = SpecialMath.ToEnum<Unit.UnitType>(pair.Key);
			for(int i = 0; i < SpecialMath.ToInt(pair.Value); i++)
			{
				UnitManager.Instance.AddAvailableUnitCounter(unitType, barracks*10000+i);
			}
			barracks++;
		}

		UnitManager.PreparationToCombat(true);
		AttackConditionalScript.Instance.OnLoad();
		UnitManager.Instance.SelectNextUnit();

		ElementManager.Get<TextBoxWidthScript>("Attack.UserName").SetText(GameData.VillageOwner.Nick);
		Main.OnGameLoadCompleted();
		
		ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
		Main.Loading = false;
		
		Tutorial.isAttack = true;
		Tutorial.Create();
		Map.ShowSpawnFields(false, false);
		AnalyticsManager.LogTutorialStep( AnalyticsManager.Action.FirstFight, "Start" );
	}

	/// <summary>
	/// Applies an attack reply directly, with no request built here. If OnReceive reports errors,
	/// nothing is changed.
	/// </summary>
	static void LoadAttack(LogEventResponse response)
	{
		OnReceiveStruct r = OnReceive(response);
		
		if (r.noErrors)
		{
			LoadGuildPoints(r.success);

			LoadGuildUpgrades (r.success, true);
			// Guild upgrades are loaded twice, once with true and once with false. The dungeon and
			// defense paths call only the true form.
			LoadGuildUpgrades (r.success, false);

			InvadersManager.Instance.InvaderID = r.success.GetString("InvID");
			
			if(InvadersManager.Instance.InvaderID != null)
			{
				// If InvN is absent, a name generated from the invader ID is used instead. The
				// nick is set only when an invader ID exists.
				InvadersManager.Instance.InvaderNick = r.success.GetString("InvN") != null ? r.success.GetString("InvN") : SpecialMath.GenerateAnonymousName(InvadersManager.Instance.InvaderID);
			}

			GameData.LoadEnemyUnitSkins(r.success);
			// These GetInt(...).Value reads assume each key is present. A missing key makes .Value
			// throw.
			GameData.LoadEnemyPrimary(r.success.GetInt("Primary").Value);
			GameData.LoadEnemySecondary(r.success.GetInt("Secondary").Value);
			GameData.SetEnemyPrimaryLimit(r.success.GetInt("MaxPrimary").Value);
			GameData.SetEnemySecondaryLimit(r.success.GetInt("MaxSecondary").Value);
			GameData.SetEnemyPrimaryGenerators(r.success.GetInt("PrimaryGenerators").Value);
			GameData.SetEnemySecondaryGenerators(r.success.GetInt("SecondaryGenerators").Value);

			long serverTime = r.success.GetLong("ServerTime").Value;

			AttackConditionalScript.Instance.PrimaryAttacker = (int)r.success.GetInt("PrimaryAttacker");
			AttackConditionalScript.Instance.SecondaryAttacker = (int)r.success.GetInt("SecondaryAttacker");
			AttackConditionalScript.Instance.PrimaryAttackerMax = (int)r.success.GetInt("PrimaryAttackerMax");
			AttackConditionalScript.Instance.SecondaryAttackerMax = (int)r.success.GetInt("SecondaryAttackerMax");
			AttackConditionalScript.Instance.PrimaryAttackerTotal = (int)r.success.GetInt("PrimaryAttackerTotal");
			AttackConditionalScript.Instance.SecondaryAttackerTotal = (int)r.success.GetInt("SecondaryAttackerTotal");

			// IsFake must be set before the first LoadHeroes below, because for fake attacks that
			// call gets 0 instead of the server time.
			if(r.success.ContainsKey("IsFake"))
				Main.IsFake = (bool)r.success.GetBoolean("IsFake");

			if(r.success.ContainsKey("Friend"))
				Main.FriendlyBattle = true;

			if(r.success.ContainsKey("TrophiesWin"))
			{
				int level = (int)r.success.GetInt("TrophiesWin");
				AttackConditionalScript.Instance.TrophiesToWin = level;
			}

			LoadVillage (r.success.BaseData, serverTime);
			LoadHeroesTextures(r.success.BaseData);

			if(r.success.ContainsKey("Mercenary") && r.success.GetObject("Mercenary") != null)
			{
				MercenaryManager.LoadEnemyMercenary(SpecialMath.CastToDictionary(r.success.GetObject("Mercenary")),
					serverTime, SpecialMath.CastToDictionary(r.success.GetObject("MercenaryInfo")));
			}

			LoadHeroes (r.success.BaseData, Main.IsFake ? 0 : serverTime, true, true, false);
			
			GSData playerUnitsLevels = r.success.GetObject("PlayerUnitsLevels");
			LoadUnitsLevels(playerUnitsLevels.BaseData, GameData.Player);
			
			IEnumerable<object> availableUnits, selectedHeroes;
			availableUnits = (IEnumerable<object>)r.success.BaseData ["PlayerBarracksData"];
			selectedHeroes = (IEnumerable<object>)r.success.BaseData ["PlayerSelectedHeroesData"];
			// Count() and ElementAt re-enumerate the list on each pass.
			for(int i=0; i<selectedHeroes.Count(); i++)
			{
				int hid = SpecialMath.ToInt(selectedHeroes.ElementAt(i), 0);
				HeroManager.AddToHeroesSelectedOnPlatforms(hid);
				UnitManager.Instance.AddAvailableUnitCounter(Unit.UnitType.HERO, hid);
			}
			LoadHeroes (r.success.BaseData, serverTime, false, false, false);
			UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
			
			// Barracks entries expand to five units each, the same as in LoadDungeon.
			foreach(IDictionary<string, object> dict in availableUnits)
			{
				if(dict.ContainsKey("UnitType") && dict ["UnitType"] != null)
				{
					Unit.UnitType unitType = SpecialMath.ToEnum<Unit.UnitType>(dict ["UnitType"]);
					int barrackLevel = SpecialMath.ToInt(dict ["BarrackLevel"]);
					for(int i=0; i<5; ++i)
					{
						UnitManager.Instance.AddAvailableUnitCounter(unitType, Barracks.GetNextUnitID);
						if(UnitManager.Instance.spawnUnitBarrackLevels.ContainsKey(unitType))
						{
							UnitManager.Instance.spawnUnitBarrackLevels[unitType].Add(barrackLevel);
						}
						else
						{
							UnitManager.Instance.spawnUnitBarrackLevels.Add(unitType, new List<int>{barrackLevel});
						}
					}
				}
			}

			LoadMagic(r.success);
			
			UnitManager.PreparationToCombat();
			AttackConditionalScript.Instance.OnLoad();
			UnitManager.Instance.SelectNextUnit();

			ElementManager.Get<TextBoxWidthScript>("Attack.UserName").SetText(GameData.VillageOwner.Nick);
			Main.OnGameLoadCompleted();

			if(r.success.ContainsKey("AvKey"))
			{
				AttackConditionalScript.Instance.SetAvatar(r.success.GetString("AvKey"));
			}

			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
			Main.Loading = false;
		}
	}

	/// <summary>
	/// Loads the player's defense for the level given as parameter 0. Resources and limits go to
	/// the player side here, not the enemy side.
	/// </summary>
	public static void DefenseLoad()
	{
		LogEventRequest_DEFENSE_LOAD request = new LogEventRequest_DEFENSE_LOAD();
		request.Set_LEVEL(GetParam<int>(0));
		instance.lastCallback = (response) => {

			OnReceiveStruct r = OnReceive(response);
			if (!r.noErrors) return;

			GameData.LoadPlayerPrimary(r.success.GetInt("Primary").Value);
			GameData.LoadPlayerSecondary(r.success.GetInt("Secondary").Value);
			GameData.SetPlayerPrimaryLimit(r.success.GetInt("MaxPrimary").Value);
			GameData.SetPlayerSecondaryLimit(r.success.GetInt("MaxSecondary").Value);

			long serverTime = r.success.GetLong("ServerTime").Value;

			LoadGuildPoints(r.success);
			LoadGuildUpgrades(r.success, true);
			LoadVillage (r.success.BaseData, serverTime);
			LoadHeroesTextures(r.success.BaseData);
			LoadHeroes (r.success.BaseData, 0, false, true, false);
			// The defense mercenary is loaded after the heroes and before magic.
			MercenaryManager.LoadMercenaryForDefense();

			LoadMagic(r.success);

			DefenseConditionalScript.Instance.OnLoad();
			Main.OnGameLoadCompleted();

			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
			Main.Loading = false;

			// The battle start is logged only after loading has finished and Loading is cleared.
			AnalyticsManager.LogBattleStart();
		};
		request.Send(instance.lastCallback);
	}

}
