/*
 * Sends game-server events through GameSparks and applies their replies to the client, and
 * rebuilds a village from server data. Each request method reads its inputs with GetParam by
 * index, builds a LogEventRequest, stores a reply lambda in instance.lastCallback and sends the
 * request with that same delegate. Each lambda first runs OnReceive and returns early when it
 * reports errors. The guild handlers branch on flag keys in the success data to show dialogs,
 * clear GameData.GuildID or update the application window. LoadVillage passes LoadVillageCoroutine
 * to the async executor; the coroutine parses unit levels, nick, map and barracks data and creates
 * each building, yielding whenever TickManager.IsNextUpdate is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public partial class GS_Events {

	// Core

	public static void GuildAcceptApplication() {
		// Parameter 0 is the applicant id, which is sent to the server and later removed from the
		// window. Parameter 1 is the list entry whose buttons are re-enabled on a Full reply.
		string id = GetParam<string>(0);
		GuildApplicationEntry gae = GetParam<GuildApplicationEntry>(1);

		LogEventRequest_GUILD_ACC_APP request = new LogEventRequest_GUILD_ACC_APP();
		request.Set_ID(id);
		// The lambda is stored on instance.lastCallback before Send, and that same stored delegate
		// is what Send receives.
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			// Returns without any UI change when OnReceive reports errors or the reply has no
			// success payload.
			if (!res.noErrors || res.success == null) {
				return;
			}

			bool needRefresh = false;
			// The application window is looked up once, by the key "WindowType.GUILD_APP", and
			// reused by the InGuild, NoApp, accepted and refresh steps.
			GuildApplicationWindow window = ElementManager.Get<GuildApplicationWindow>("WindowType." + WindowType.GUILD_APP.ToString());

			// Flag keys are tested in this order and only the first match is handled. A reply with
			// none of the flags falls through to the accepted branch.
			if (res.success.ContainsKey("NoPrivileges")) {
				DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"), Translate.Multiline("Dialog.GuildNoPrivilage3", "\n"));
				// Without the right to manage applications, the player is sent back to the guild
				// window showing their own guild.
				WindowManager.OpenWindow(WindowType.GUILD, true);
				ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD).ShowMyGuild();
			} else if (res.success.ContainsKey("Full")) {
				// The guild is at its limit, so the entry stays in the list with its buttons
				// enabled again and the player can retry.
				gae.ActivateButtons(true);
				DialogWindow.AddMessage(Translate.Simple("Dialog.GuildFullTitle"), Translate.Simple("Dialog.GuildFullBody"));
				needRefresh = true;
			} else if (res.success.ContainsKey("InGuild")) {
				window.RemoveApplication(id);
				DialogWindow.AddMessage(Translate.Simple("Dialog.GuildPlayerAlreadyInTitle"), Translate.Simple("Dialog.GuildPlayerAlreadyInBody"));
			} else if (res.success.ContainsKey("NoApp")) {
				window.RemoveApplication(id);
				DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoAppliactionTitle"), Translate.Simple("Dialog.GuildNoAppliactionBody"));
				needRefresh = true;
			} else if (res.success.ContainsKey("NoGuild")) {
				DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
				// Clearing the cached guild id makes the client treat the player as having no
				// guild.
				GameData.GuildID = null;
				WindowManager.OpenWindow(WindowType.GUILD, true);
			} else {
				// Accepted: the entry leaves the list and the header counts are refreshed below.
				window.RemoveApplication(id);
				needRefresh = true;

				AnalyticsManager.LogGuildAccept();
			}

			// The Full, NoApp and accepted branches all reach this point. Each of those replies
			// must carry Members, Limit and Officers, because their values are read with .Value.
			if (needRefresh) {
				window.RefreshTopInfo(res.success.GetInt("Members").Value, res.success.GetInt("Limit").Value, res.success.GetInt("Officers").Value);
			}

		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Follows the same flow as accepting, with fewer outcomes: NoPrivileges, NoGuild, or removal
	/// of the entry from the application window.
	/// </summary>
	public static void GuildDeclineApplication() {
		string id = GetParam<string>(0);

		LogEventRequest_GUILD_DEC_APP request = new LogEventRequest_GUILD_DEC_APP();
		request.Set_ID(id);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors || res.success == null) {
				return;
			}

			if (res.success.ContainsKey("NoPrivileges")) {
				DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"), Translate.Multiline("Dialog.GuildNoPrivilage3", "\n"));
				WindowManager.OpenWindow(WindowType.GUILD, true);
				ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD).ShowMyGuild();
			} else if (res.success.ContainsKey("NoGuild")) {
				DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
				GameData.GuildID = null;
				WindowManager.OpenWindow(WindowType.GUILD, true);
			} else {
				ElementManager.Get<GuildApplicationWindow>("WindowType." + WindowType.GUILD_APP.ToString()).RemoveApplication(id);

			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Stores the guild trophy count in the static GuildWindow.GuildTrophies. No window is
	/// refreshed here.
	/// </summary>
	public static void GetGuildTrophies() {
		LogEventRequest_GET_GUILD_TROPHIES request = new LogEventRequest_GET_GUILD_TROPHIES();
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors || res.success == null) {
				return;
			}

			GuildWindow.GuildTrophies = res.success.GetInt("GuildTrophies").Value;
		};
		request.Send(instance.lastCallback);
	}

	public static void DonateGuildTrophies() {
		// The donated amount is sent to the server and reused on success for task progress and
		// analytics.
		int trophiesToSend = GetParam<int>(0);
		LogEventRequest_GUILD_DONATE_TROPHIES request = new LogEventRequest_GUILD_DONATE_TROPHIES();
		request.Donate_Trophies(trophiesToSend);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors || res.success == null) {
				return;
			}

			if (res.success.ContainsKey("NoGuild")) {
				GameData.GuildID = null;
				DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
				// After leaving the guild, any of the three guild windows is replaced by GUILD,
				// and either of the two uber mode windows is closed. Any other window is left
				// open.
				if (WindowManager.CurrentWindow == WindowType.GUILD || WindowManager.CurrentWindow == WindowType.GUILD_APP || WindowManager.CurrentWindow == WindowType.GUILD_UPGRADES) {
					WindowManager.OpenWindow(WindowType.GUILD, false);
				} else if (WindowManager.CurrentWindow == WindowType.UBER_MODE_SELECTWINDOW || WindowManager.CurrentWindow == WindowType.UBER_MODE_ENTER_WINDOW) {
					WindowManager.CloseWindow(false, true);
				}
			} else {
				// Task progress advances locally by the donated amount. Trophies are set from the
				// server's PlayerTropies value rather than subtracted on the client.
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK50, trophiesToSend);
				GameData.SetTrophies(res.success.GetInt("PlayerTropies").Value);

				AnalyticsManager.LogGuildDonateGuildWar(trophiesToSend);
			}
		};
		request.Send(instance.lastCallback);
	}

	// Load Village
	
	public static void LoadVillage(IDictionary<string, object> item, long serverTime) {
		// Hands the coroutine to the executor. LoadVillage itself returns without waiting for it.
		instance.asyncCoroutineExecutor.RunAllAtOnce(LoadVillageCoroutine(item, serverTime));
	}

	static IEnumerator LoadVillageCoroutine(IDictionary<string, object> item, long serverTime) {
		IDictionary<string, object> unitsLevels;

		// Accepts both the camel-case and the upper snake-case key. MapData and BarracksData are
		// handled the same way below.
		if (item.ContainsKey ("UnitsLevels")) {
			unitsLevels = SpecialMath.CastToDictionary(SpecialMath.OpenDictionary<object>(item, "UnitsLevels"));
		} else {
			unitsLevels = SpecialMath.CastToDictionary (SpecialMath.OpenDictionary<object>(item, "UNITS_LEVELS"));
		}

		// Yields null only when TickManager.IsNextUpdate is true. The same check follows each
		// parsing step and each building.
		if (TickManager.IsNextUpdate) {
			yield return null;
		}

		// UnitsLevels
		LoadUnitsLevels(unitsLevels, GameData.VillageOwner);

		// Nick
		if (item.ContainsKey ("Nick")) {
			GameData.VillageOwner.Nick = SpecialMath.OpenDictionary<string>(item, "Nick");
		} else {
			// Clears the nick when it is absent, so a value from an earlier load is not kept.
			GameData.VillageOwner.Nick = null;
		}

		// Parsing collections
		IDictionary<string, object> mapData;
		if (item.ContainsKey ("MapData")) {
			mapData = SpecialMath.CastToDictionary(SpecialMath.OpenDictionary<object>(item, "MapData"));
		} else {
			mapData = SpecialMath.CastToDictionary (SpecialMath.OpenDictionary<object>(item, "MAP_DATA"));
		}

		if (TickManager.IsNextUpdate) {
			yield return null;
		}

		// Barracks data is optional. When it is null, every barracks is built with no unit type.
		IEnumerable<object> barracksData = null;
		if (item.ContainsKey ("BarracksData")) {
			barracksData = item ["BarracksData"] as IEnumerable<object>;
		} else if (item.ContainsKey ("BARRACKS_DATA")) {
			barracksData = item ["BARRACKS_DATA"] as IEnumerable<object>;
		}

		foreach(var building in mapData) {
			int id = int.Parse(building.Key.Substring(3));
			IDictionary<string, object> buildingItem = SpecialMath.CastToDictionary(building.Value);
			string type = buildingItem["Type"].ToString();
			// Tutorial arrow entries are not buildings. Each one adds its PosX and PosY to the
			// requested arrow position and raises z by 1, so z counts the arrows; the entry is
			// then skipped.
			if (type == "TUTORIAL_ARROW") {
				ArrowManager.requestedArrowPosition = new Vector3(ArrowManager.requestedArrowPosition.x + SpecialMath.ToInt(buildingItem["PosX"]),
					ArrowManager.requestedArrowPosition.y + SpecialMath.ToInt(buildingItem["PosY"]),
					ArrowManager.requestedArrowPosition.z + 1
				);
				continue;
			}

			// The Type string is parsed case-insensitively. A name that matches no BUILDING_TYPE
			// value makes Enum.Parse throw.
			Building.BUILDING_TYPE bType = (Building.BUILDING_TYPE)System.Enum.Parse(typeof(Building.BUILDING_TYPE), buildingItem["Type"].ToString(), true);

			int pX = SpecialMath.ToInt(buildingItem["PosX"]);
			int pY = SpecialMath.ToInt(buildingItem["PosY"]);
			int level = SpecialMath.ToInt(buildingItem["Level"]);
			int upgrading = SpecialMath.ToInt(buildingItem["Upgrading"]);
			long startTime = SpecialMath.ToLong(buildingItem["StartTime"]);
			// Defaults to NOTHING. Only the farm case uses the gathered resource.
			Farm.resourceType gatheredResource = Farm.resourceType.NOTHING;
			if (buildingItem.ContainsKey ("Resources")) {
				gatheredResource = SpecialMath.ToEnum<Farm.resourceType> (buildingItem ["Resources"]);
			}

			Building toCast = null;
			// Set only for storages, barracks, the main building, the training camp and the farm.
			// Only these call SetUpWeb, and only when "Old" is present and true.
			bool usePersonalWeb = false;
			switch (bType) {
			case Building.BUILDING_TYPE.BASIC_TOWER:
				BasicTower tmpBT = new BasicTower (pX, pY, level);
				toCast = tmpBT;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DUNGEON_TOWER:
				DungeonTower tmpDT = new DungeonTower (pX, pY, level);
				toCast = tmpDT;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.WALL:
				Wall tmpW = new Wall (pX, pY, level);
				toCast = tmpW;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.MOAT:
				Moat tmpM = new Moat (pX, pY, level);
				toCast = tmpM;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
				PrimaryResourceStorage tmpPRS = new PrimaryResourceStorage (pX, pY, level);
				toCast = tmpPRS;
				toCast.LoadBuilding ();
				usePersonalWeb = true;
				break;
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
				SecondaryResourceStorage tmpSRS = new SecondaryResourceStorage (pX, pY, level);
				toCast = tmpSRS;
				toCast.LoadBuilding ();
				usePersonalWeb = true;
				break;
			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
				PrimaryResourceGenerator tmpPRG = new PrimaryResourceGenerator (pX, pY, level);
				toCast = tmpPRG;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
				SecondaryResourceGenerator tmpSRG = new SecondaryResourceGenerator (pX, pY, level);
				toCast = tmpSRG;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.BARRACKS:
				// Finds the unit type by scanning barracksData for a BarrackID equal to "ID_" +
				// id. The scan stops at the first match, and a missing or null UnitType leaves the
				// type null.
				Unit.UnitType? unitTypeInBarrack = null;
				usePersonalWeb = true;
				if (barracksData != null) {
					foreach (IDictionary<string, object> bDat in barracksData) {
						if (bDat["BarrackID"].ToString() == "ID_" + id) {
							if (bDat.ContainsKey("UnitType") && bDat["UnitType"] != null) {
								unitTypeInBarrack = SpecialMath.ToEnum<Unit.UnitType>(bDat["UnitType"]);
							}
							break;
						}
					}
				}
				Barracks tmpB = new Barracks(pX, pY, level, unitTypeInBarrack);
				toCast = tmpB;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.MAIN_BUILDING:
				// The main building and the hero platform both pass -1 as their fourth constructor
				// argument.
				MainBuilding tmpMB = new MainBuilding (pX, pY, level, -1);
				toCast = tmpMB;
				toCast.LoadBuilding ();
				usePersonalWeb = true;
				break;
			case Building.BUILDING_TYPE.OBSTACLE_PRIMARY:
				PrimaryObstacle tmpPO = new PrimaryObstacle (pX, pY, level);
				toCast = tmpPO;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.OBSTACLE_SECONDARY:
				SecondaryObstacle tmpSO = new SecondaryObstacle (pX, pY, level);
				toCast = tmpSO;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DECORATION_TYPE1:
				DecorationType1 tmpDT1 = new DecorationType1 (pX, pY, level);
				toCast = tmpDT1;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DECORATION_TYPE2:
				DecorationType2 tmpDT2 = new DecorationType2 (pX, pY, level);
				toCast = tmpDT2;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DECORATION_TYPE3:
				DecorationType3 tmpDT3 = new DecorationType3 (pX, pY, level);
				toCast = tmpDT3;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DECORATION_TYPE4:
				DecorationType4 tmpDT4 = new DecorationType4 (pX, pY, level);
				toCast = tmpDT4;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.DECORATION_ALPHABET:
				DecorationAlphabet tmpDA = new DecorationAlphabet (pX, pY, level);
				toCast = tmpDA;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.MAGIC_SHOP:
				MagicShop tmpMS = new MagicShop (pX, pY, level);
				toCast = tmpMS;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.HERO_PLATFORM:
				HeroPlatform tmpHP = new HeroPlatform (pX, pY, level, -1);
				toCast = tmpHP;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.HERO_SHOP:
				HeroShop tmpHS = new HeroShop (pX, pY, level);
				toCast = tmpHS;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.QUESTHALL:
				QuestHall tmpQH = new QuestHall (pX, pY, level);
				toCast = tmpQH;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.GUILDHALL:
				GuildCamp newGC = new GuildCamp (pX, pY, level);
				toCast = newGC;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.TRAINING_CAMP:
				TrainingCamp tmpTC = new TrainingCamp (pX, pY, level);
				toCast = tmpTC;
				toCast.LoadBuilding ();
				usePersonalWeb = true;
				break;
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN:
				NoSpawn tmpNS = new NoSpawn (pX, pY, level);
				toCast = tmpNS;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK:
				NoSpawnWalk tmpNSW = new NoSpawnWalk (pX, pY, level);
				toCast = tmpNSW;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY:
				NoSpawnWalkFly tmpNSWF = new NoSpawnWalkFly (pX, pY, level);
				toCast = tmpNSWF;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.EDITOR_PORTAL:
				Portal tmpPortal = new Portal (pX, pY, level);
				toCast = tmpPortal;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.EDITOR_JAIL:
				Jail tmpJail = new Jail (pX, pY, level);
				toCast = tmpJail;
				toCast.LoadBuilding ();
				// Rebuilds the jail's contents from JailUnits. Heroic entries read HeroType,
				// level, talent, talent level and skill level; other entries read a Unit.UnitType
				// and a Levels array.
				if (buildingItem.ContainsKey("JailUnits")) {
					IEnumerable<object> jailUnits = (IEnumerable<object>) buildingItem["JailUnits"];
					Jail tmpJ = (Jail)toCast;
					tmpJ.jailedUnits = new List<JailUnit>();

					foreach (object _junit in jailUnits) {
						IDictionary<string, object> junit = SpecialMath.CastToDictionary(_junit);
						if (junit.ContainsKey("IsHeroic") && SpecialMath.ToBool(junit["IsHeroic"])) {
							tmpJ.jailedUnits.Add(new JailUnit() { isHeroic = true, hType = SpecialMath.ToEnum<HeroType>(junit["Type"]), level = SpecialMath.ToInt(junit["Level"]), talentType = SpecialMath.ToEnum<TalentType>(junit["Talent"]), talentLevel = SpecialMath.ToInt(junit["TalentLevel"]), skillLevel = SpecialMath.ToInt(junit["SkillLevel"]) });
						} else {
							tmpJ.jailedUnits.Add(new JailUnit() {isHeroic = false, type = SpecialMath.ToEnum<Unit.UnitType>(junit["Type"]), levels = SpecialMath.ToIntArray(junit["Levels"])});
						}
					}
				}
				break;
			case Building.BUILDING_TYPE.TRAINING_POUCH:
				TrainingPouch tmpTraPou = new TrainingPouch (pX, pY, level);
				toCast = tmpTraPou;
				toCast.LoadBuilding ();
				break;
			case Building.BUILDING_TYPE.FARM:
				usePersonalWeb = true;

				// EndTime defaults to StartTime when absent, and both are divided by 1000. For
				// example, StartTime 5000 with no EndTime gives the farm 5 and 5.
				long endTime = startTime;
				if (buildingItem.ContainsKey("EndTime")) {
					endTime = SpecialMath.ToLong(buildingItem["EndTime"]);
				}

				Farm tmpF = new Farm (pX, pY, level, gatheredResource, startTime / 1000, endTime / 1000, id);
				toCast = tmpF;
				toCast.LoadBuilding();
				break;
			default:
				// Any BUILDING_TYPE without a case throws a UnityException here, which ends the
				// coroutine.
				throw new UnityException("Add building type here!");
			}

			if (buildingItem.ContainsKey("Old") && usePersonalWeb && SpecialMath.ToBool(buildingItem["Old"])) {
				toCast.SetUpWeb();
			}

			// Stores the server-side id on the building.
			toCast.GS_BuildingID = id;
			if (Main.gameplayType == GameplayType.Village) {
				// Upgrading 1 shows an upgrade bar timed by Upgrades[UpgradeLevel]. Upgrading 2
				// shows a build bar timed by Upgrades[0], and 3 a destroy bar timed by
				// Upgrades[UpgradeLevel - 1]. Any other nonzero value keeps a total time of 0.
				if (upgrading != 0) {
					int tmpUpgradeTime = 0;
					switch (upgrading)
					{
					case 1:
						toCast.CreateUpgradeBar();
						tmpUpgradeTime = BuildingConfig.Load(toCast.Type).Upgrades[toCast.UpgradeLevel].time;
						break;
					case 2:
						toCast.CreateBar();
						tmpUpgradeTime = BuildingConfig.Load(toCast.Type).Upgrades[0].time;
						break;
					case 3:
						toCast.CreateDestroyBar ();
						tmpUpgradeTime = BuildingConfig.Load(toCast.Type).Upgrades [toCast.UpgradeLevel - 1].time;
						break;
					}

					// Elapsed time uses ServerTime from item, not the serverTime parameter, and is
					// capped at the total. For example, ServerTime 130000 and startTime 10000 give
					// 120; with a total of 100 the bar gets 100.
					long tmpTime = (SpecialMath.ToLong (item ["ServerTime"]) - startTime) / 1000;
					if (tmpTime > tmpUpgradeTime) {
						tmpTime = tmpUpgradeTime;
					}
					toCast.SetBarTime(tmpTime, tmpUpgradeTime);
				}
				toCast.ConsiderShowingSign(true);
			} else {
				// Outside Village mode, a building under work only shows scaffolding, with no bar
				// or sign.
				if (upgrading != 0) {
					toCast.ShowScaffold();
				}
			}

			if (TickManager.IsNextUpdate) {
				yield return null;
			}

		}

		// Passes true in every mode except Village and Edit.
		Map.RefreshConnectedBuildings (!(Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit));

		if (TickManager.IsNextUpdate) {
			yield return null;
		}

		// Spawn fields are shown in every gameplay mode except Village.
		if (Main.gameplayType != GameplayType.Village) {
			Map.ShowSpawnFields(false, true);
		}
	}

	/// <summary>
	/// Parameters are action and bottle, then an optional post action and an optional count. The
	/// count defaults to 1.
	/// </summary>
	public static void DevBottles() {
		string action = GetParam<string>(0);
		string bottle = GetParam<string>(1);
		SimpleDelegate postAction = null;
		if (parameters.First.Value.Count > 3) {
			postAction = GetParam<SimpleDelegate>(2);
		}
		int cnt = 1;
		if (parameters.First.Value.Count > 4) {
			cnt = GetParam<int>(3);
		}


		LogEventRequest_DEV_BOTTLES request = new LogEventRequest_DEV_BOTTLES();
		request.Set_ACTION(action);
		// ADD_MULTI sends the bottle joined to the count, so "NAME" with a count of 3 becomes
		// "NAME:3". Every other action sends the bottle alone.
		request.Set_BOTTLE(action == "ADD_MULTI" ? (bottle + ":" + cnt) : bottle);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}

			// The local inventory changes only when Msg is "AllOk". postAction still runs whenever
			// OnReceive reported no errors.
			if (res.success.GetString("Msg") == "AllOk") {
				switch (action) {
				case "ADD_MULTI":
					Bottle tmpPB = BottleManager.ParseBottle(bottle);
					BottleManager.GameSparks.Add(tmpPB, cnt);
					// Reopens the current window so it shows the added bottles.
					if (WindowManager.CurrentWindow != WindowType.NONE) {
						WindowManager.OpenWindow(WindowManager.CurrentWindow, false);
					}
					break;
				case "REMOVE":
					// REMOVE takes away exactly one bottle, whatever cnt is.
					BottleManager.GameSparks.Remove(BottleManager.ParseBottle(bottle), 1);
					break;
				case "CLEAR":
					BottleManager.GameSparks.Clear();
					break;
				}
			}

			if (postAction != null) {
				postAction();
			}

		};
		request.Send(instance.lastCallback);
	}

	public static void DevRandomBottles() {
		int count = GetParam<int>(0);

		List<string> randomList = new List<string>();
		// The pool starts as every Bottle enum value. The named special values are removed, then
		// every value whose type is HERO, COLLECTABLE, DEV_ITEM, RANDOM_HERO or META.
		List<Bottle> fullList = new List<Bottle>((Bottle[])Enum.GetValues(typeof(Bottle)));

		fullList.Remove(Bottle.AMBER);
		fullList.Remove(Bottle.LOCKED);
		fullList.Remove(Bottle.NONE);
		fullList.Remove(Bottle.META);

		fullList.Remove(Bottle.KEY1);
		fullList.Remove(Bottle.KEY2);
		fullList.Remove(Bottle.KEY3);

		fullList.Remove(Bottle.HERO_SLOT);


		// Iterates backward so that RemoveAt does not shift the indices still to be visited.
		for (int i = fullList.Count - 1; i >= 0; i--) {
			BottleType bt = BottleManager.GetBottleType(fullList[i]);
			if (bt == BottleType.HERO || bt == BottleType.COLLECTABLE || bt == BottleType.DEV_ITEM || bt == BottleType.RANDOM_HERO || bt == BottleType.META) {
				fullList.RemoveAt(i);
			}
		}
		
		// Draws count picks with replacement; the integer Random.Range excludes its maximum, so
		// each index from 0 to Count-1 can be chosen. A count of zero or less sends an empty list.
		while (count > 0) {
			count--;
			randomList.Add(fullList[UnityEngine.Random.Range(0, fullList.Count)].ToString());
			
		}


		LogEventRequest_Manual request = new LogEventRequest_Manual("DEV_RANDOM_BOTTLES");
		request.SetList("LIST", randomList);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}

			// On success, each name that was sent is added locally once, so duplicates add more
			// than one.
			foreach (string r in randomList) {
				Bottle tmpPB = BottleManager.ParseBottle(r);
				BottleManager.GameSparks.Add(tmpPB, 1);
			}

		};
		request.Send(instance.lastCallback);


	}

	public static void DevNickDelete() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("DEV_NICK_DELETE");
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}
		};
		request.Send(instance.lastCallback);
	}

	public static void AnalyseSpawnData() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("ANALYSE_SPAWNDATA");
		// Parameter 0 is wrapped in GSData and sent as JSON. The reply is only checked for errors.
		request.SetJSON("SPAWNDATA", new GSData(GetParam<Dictionary<string, object>>(0)));
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}
			
		};
		request.Send(instance.lastCallback);
	}

	public static void DevSkinBottles() {
		List<string> fullList = new List<string>();
		Material[] matList = Resources.LoadAll<Material>("Material/UnitColorScheme");

		for(int i = 0; i < matList.Length; i++) {
			// Skips materials whose names end in "000", and one material named directly.
			if(matList[i].name.EndsWith("000") || matList[i].name == "MYSTIC002") { //Skip unnecesary materials
				continue;
			}
			// Splits the material name into its last three characters and the rest, so "ABC001"
			// becomes "META:SKIN:ABC:001".
			fullList.Add("META:SKIN:" + matList[i].name.Substring(0, matList[i].name.Length - 3) + ":" + matList[i].name.Substring(matList[i].name.Length - 3));
		}		

		// Reuses the DEV_RANDOM_BOTTLES event, sending the whole skin list instead of random
		// picks.
		LogEventRequest_Manual request = new LogEventRequest_Manual("DEV_RANDOM_BOTTLES");
		request.SetList("LIST", fullList);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}
			
			foreach (string r in fullList) {
				Bottle tmpPB = BottleManager.ParseBottle(r);
				BottleManager.GameSparks.Add(tmpPB, 1);
			}

		};
		request.Send(instance.lastCallback);
	}

	public static void BottleBuySlot() {
		int howMany = GetParam<int>(0);
		SimpleDelegate action = GetParam<SimpleDelegate>(1);
		// A global lock with the "OneMoment" text is held while the request is pending. The
		// callback releases it after adding the slots and running the action.
		LockItem lockItem = GlobalLock.Create();
		lockItem.text = Translate.Simple("OneMoment");
		lockItem.minimalTime = 0.0f;
		LogEventRequest_BOTTLE_BUY_SLOT request = new LogEventRequest_BOTTLE_BUY_SLOT();
		request.Set_HOW_MANY(howMany);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}

			BottleManager.GameSparks.AddSlots(howMany);

			// Logs a price of 20 per slot, so buying 3 slots logs 60.
			AnalyticsManager.LogBuyItem("Inventory", 20 * howMany, 0, 0, 0, 0, howMany);

			if (action != null) {
				action();
			}
			lockItem.Release();
		};
		request.Send(instance.lastCallback);
	}

	// ## Utile

	public static void PullChances() {
		// Parameter 0 is the category key sent to the server. Parameter 1 is the delegate that
		// receives the reply data.
		string categoryKey = GetParam<string>(0);
		DataProcessDelegate action = GetParam<DataProcessDelegate>(1);
		LogEventRequest_Manual request = new LogEventRequest_Manual("PULL_CHANCES");
		request.SetString("KEY", categoryKey);
		instance.lastCallback = (response) => {
			OnReceiveStruct res = OnReceive(response);
			if (!res.noErrors) {
				return;
			}

			// Passes res.success straight to the caller's delegate; no key is checked first.
			action(res.success);
		};
		request.Send(instance.lastCallback);
	}
}
