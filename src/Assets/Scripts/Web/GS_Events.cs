/*
 * Builds and sends server event requests for dungeon results, a guild mode named Uber, purchases,
 * limits and developer commands, then applies each response to local game data and windows. Most
 * methods read their inputs through GetParam by position index, fill a request, store a response
 * handler in instance.lastCallback and send the request with that handler. Handlers pass the
 * response through OnReceive first, and most act only when it reports no errors and a non-null
 * success payload. UberEnter keeps its payload in DungeonHelper.StoredUberData and starts a
 * dungeon entry; UberPostEnter reads and clears that payload, so it depends on UberEnter's handler
 * having stored it.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;
using System;
using System.Text;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public partial class GS_Events {

	/// <summary>
	/// Sends the FINISH_DUNGEON event. Parameters 0 to 11 fill the request and flags, parameter 6
	/// is the lock released once results are shown, and parameter 12 is read only for blitz runs. A
	/// blitz run queues rewards and XP into the BlitzDialog, while a normal run writes them into
	/// the summary window and DungeonHelper.
	/// </summary>
	public static void FinishDungeon() {
		LogEventRequest_FINISH_DUNGEON request = new LogEventRequest_FINISH_DUNGEON();
		request.Set_ID(GetParam<string>(0));
		request.Set_PRIMARY(GetParam<int>(1));
		request.Set_SECONDARY(GetParam<int>(2));
		request.Set_SCORE(GetParam<long>(3));
		request.Set_HEROES(GetParam<List<int>>(4));
		request.Set_PERCENT(GetParam<float>(5));
		LockItem locker = GetParam<LockItem>(6);
		IDictionary<string, object> boss = GetParam<IDictionary<string, object>>(7);
		// BOSS is optional and is set only when parameter 7 is non-null.
		if (boss != null) {
			request.Set_BOSS(new GSData(boss));
		}
		request.Set_DH(GetParam<List<int>>(8));
		bool blitzEvent = GetParam<bool>(9);
		// The flags are sent as integers, with true as 1 and false as 0.
		request.Set_BLITZ(blitzEvent ? 1 : 0);
		bool lastEventInChain = GetParam<bool>(10);
		bool promoEvent = GetParam<bool>(11);
		request.Set_PROMO(promoEvent ? 1 : 0);
		if (blitzEvent) {
			locker.text = GetParam<string>(12);
		}

		// Each method overwrites lastCallback, so the field always holds the handler of the most
		// recently built request.
		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			BlitzDialog echo = null;
			// AdvanceIterator runs for every blitz response, before the error check below.
			if (blitzEvent) {
				echo = ElementManager.Get<BlitzDialog>("BlitzDialog");
				echo.AdvanceIterator();
			}
			if (data.noErrors && data.success != null) {
				// Restore reloads the primary, secondary and premium values from P, S and R, and
				// passes Magic and Hero from inside Restore to the summary window, in that order.
				// Blitz runs skip it.
				if (data.success.ContainsKey("Restore") && !blitzEvent) {
					GameData.Player.LoadPrimary(data.success.GetInt("P").Value);
					GameData.Player.LoadSecondary(data.success.GetInt("S").Value);
					GameData.LoadPremium(data.success.GetInt("R").Value);
					GSData restoreData = (GSData)data.success.BaseData["Restore"];
					int buyHero = restoreData.GetInt("Hero").Value;
					int buyMagic = restoreData.GetInt("Magic").Value;
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).SetBuyValues(buyMagic, buyHero);
				}
				if (data.success.ContainsKey("Stars") && !blitzEvent) {
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).starsToSet = data.success.GetInt("Stars").Value;
				}
				if (data.success.ContainsKey("Completed")) {
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).dungeonCompleted = data.success.GetBoolean("Completed").Value;
				}
				if (data.success.ContainsKey("BR")) {
					IDictionary<string, object> dict = data.success.GetObject("BR").BaseData;
					if (!blitzEvent) {
						// A normal run replaces the reward dictionary, so rewards from an earlier
						// run are dropped. Blitz runs leave it untouched.
						DungeonHelper.dungeonRewards = new Dictionary<Bottle, int>();
					}
					foreach (KeyValuePair<string, object> pair in dict) {
						Bottle bottle = BottleManager.ParseBottle(pair.Key);
						int value = SpecialMath.ToInt(pair.Value);
						if (blitzEvent) {
							echo.QueueItem(bottle, value);
							// For blitz, each reward is queued for display and is also added at
							// once to BottleManager.GameSparks.
							BottleManager.GameSparks.Add(bottle, value);
						}
						else {
							DungeonHelper.dungeonRewards.Add(bottle, value);
						}
					}
				}
				if (data.success.ContainsKey("T") && !blitzEvent) {
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).trophies = data.success.GetInt("T").Value;
				}
				if (blitzEvent) {
					echo.QueueXP(data.success.GetInt("XP").Value);
				}
				else {
					// Normal runs add to StoredXP rather than replacing it, so XP from several
					// responses accumulates.
					DungeonHelper.StoredXP += data.success.GetInt("XP").Value;
				}
					if (blitzEvent) {
						// Only the last blitz event in a chain runs the queue, shows the dialog
						// and releases the lock. Earlier events only queue their items.
						if (lastEventInChain) {
							echo.ExecuteQueue();
							echo.Show();
							locker.Release();
						}
						// Each successful blitz response reloads limits using the server time and
						// sets the premium amount.
						long serverTime = data.success.GetLong("ServerTime").Value;
						LimitManager.Load(data.success.GetObject("Limits"), serverTime);
						GameData.LoadPremium(data.success.GetInt("Premium").Value);
					}
					else {
						// The summary window opens after all of its fields above have been
						// written, and the lock is released after that.
						WindowManager.OpenWindow(WindowType.SUMMARY, true);
						locker.Release();
					}
				}
			};

		request.Send(instance.lastCallback);
	}


	/// <summary>
	/// Sends UBER_FINISH with the name, the DH list, the DATA JSON and the STATE and DMG floats.
	/// Parameter 3 is the lock. On success it applies the same Restore handling as FinishDungeon,
	/// then releases the lock and opens the summary window. The lock is released only inside that
	/// success branch.
	/// </summary>
	public static void UberFinish() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("UBER_FINISH");
		request.SetString("NAME", GetParam<string>(0));
		request.SetList("DH", GetParam<List<int>>(1));
		request.SetJSON("DATA", GetParam<GSData>(2));
		LockItem locker = GetParam<LockItem>(3);
		request.SetFloat("STATE", GetParam<float>(4));
		request.SetFloat("DMG", GetParam<float>(5));
		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				if (data.success.ContainsKey("Restore")) {
					GameData.Player.LoadPrimary(data.success.GetInt("P").Value);
					GameData.Player.LoadSecondary(data.success.GetInt("S").Value);
					GameData.LoadPremium(data.success.GetInt("R").Value);
					GSData restoreData = (GSData)data.success.BaseData["Restore"];
					int buyHero = restoreData.GetInt("Hero").Value;
					int buyMagic = restoreData.GetInt("Magic").Value;
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).SetBuyValues(buyMagic, buyHero);
				}
				locker.Release();
				WindowManager.OpenWindow(WindowType.SUMMARY, true);
			}
		};
		request.Send(instance.lastCallback);
	}


	/// <summary>
	/// Sends UBER_SELECT for the map in parameter 0. An UberUsed or CreateLock key shows its
	/// message and selects nothing. Otherwise the map becomes the active Uber, the enter window
	/// opens and the start value is stored.
	/// </summary>
	public static void UberSelect() {
		string mapName = GetParam<string>(0);
		LockItem li = GetParam<LockItem>(1);
		LogEventRequest_Manual request = new LogEventRequest_Manual("UBER_SELECT");
		request.SetString("NAME", mapName);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				if (data.success.ContainsKey("UberUsed")) {
					DialogWindow.AddTranslatedMessage("Uber.Used.Title", "Uber.Used.Body");
				}
				else if (data.success.ContainsKey("CreateLock")) {
					DialogWindow.AddTranslatedMessage("Uber.CreateLock.Title", "Uber.CreateLock.Body");
				}
				else {
					GuildWindow.ActiveUber = mapName;
					WindowManager.OpenWindow(WindowType.UBER_MODE_ENTER_WINDOW);
					string result;
					// The start value comes from AlreadySelected when that key is present,
					// otherwise from UberStart. Only a new selection is logged to analytics.
					if (data.success.ContainsKey("AlreadySelected")) {
						result = "AlreadySelected";
					}
					else {
						result = "UberStart";
						AnalyticsManager.LogGuildEnterGuildWar(mapName);
					}
					// The server number is divided by 1000f, so 90500 becomes 90.5.
					GuildWindow.UberStart = SpecialMath.ToInt(data.success.BaseData[result]) / 1000f;
					GuildWindow.ResetUberStats();
				}
				// The lock is released for all three outcomes, but only on error-free responses
				// that carry a payload.
				li.Release();
			}
		};
		request.Send(instance.lastCallback);
	}


	/// <summary>
	/// Sends UBER_CLOSE. NoGuild opens the guild window, and NoPrivileges reopens the summary
	/// window if it is the current one. Either key skips the reset below.
	/// </summary>
	public static void UberClose() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("UBER_CLOSE");

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (!data.noErrors) {
				return;
			}
			if (data.success != null) {
				if (data.success.ContainsKey("NoGuild")) {
					WindowManager.OpenWindow(WindowType.GUILD);
					return;
				}
				if (data.success.ContainsKey("NoPrivileges")) {
					if (WindowManager.CurrentWindow == WindowType.UBER_MODE_SUMMARY_WINDOW) {
						WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW);
					}
					return;
				}
			}
			// This reset also runs when the payload is null, because only the error check comes
			// before it. It clears the active map and player and zeroes the last enter, the state
			// and the cycle.
			GuildWindow.ActiveUber = null;
			GuildWindow.ActiveUberPlayer = null;
			GuildWindow.LastUberEnter = 0;
			GuildWindow.UberState = 0;
			GuildWindow.UberCycle = 0;
				// The select window opens only if an Uber enter or summary window is still
				// current, so other screens stay as they are.
				if (WindowManager.CurrentWindow == WindowType.UBER_MODE_ENTER_WINDOW || WindowManager.CurrentWindow == WindowType.UBER_MODE_SUMMARY_WINDOW) {
					WindowManager.OpenWindow(WindowType.UBER_MODE_SELECTWINDOW);
				}
			};
		request.Send(instance.lastCallback);
	}


	/// <summary>
	/// Sends UBER_ENTER. The lock in parameter 0 is released as soon as the response has no errors,
	/// before any of the refusal checks.
	/// </summary>
	public static void UberEnter() {
		LockItem li = GetParam<LockItem>(0);
		LogEventRequest_Manual request = new LogEventRequest_Manual("UBER_ENTER");

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (!data.noErrors) {
				return;
			}
			li.Release();
			if (data.success != null) {
				// The checks run in order and the first matching key stops entry. Played, NoGuild,
				// JoinLock, NoUber and Locked each show their own message, while UberDone and
				// UberClosed return silently.
				if (data.success.ContainsKey("Played")) {
					DialogWindow.AddTranslatedMessage("Uber.EnterError.Title", "Uber.EnterError.Played");
					return;
				}
				if (data.success.ContainsKey("NoGuild")) {
					DialogWindow.AddTranslatedMessage("Uber.EnterError.Title", "Uber.EnterError.NoGuild");
					return;
				}
				if (data.success.ContainsKey("JoinLock")) {
					DialogWindow.AddTranslatedMessage("Uber.EnterError.Title", "Uber.EnterError.JoinLock");
					return;
				}
				if (data.success.ContainsKey("NoUber")) {
					DialogWindow.AddTranslatedMessage("Uber.EnterError.Title", "Uber.EnterError.NoUber");
					return;
				}
				if (data.success.ContainsKey("Locked")) {
					DialogWindow.AddTranslatedMessage("Uber.EnterError.Title", "Uber.EnterError.Locked");
					return;
				}
				if (data.success.ContainsKey("UberDone")) {
					return;
				}
				if (data.success.ContainsKey("UberClosed")) {
					return;
				}
				// PlayerMightScaling does not stop entry. It requests scaling on the next reset
				// with its integer value.
				if (data.success.ContainsKey("PlayerMightScaling")) {
					ScalingManager.RequestScalingOnNextReset(data.success.GetInt("PlayerMightScaling").Value);
				}
			}
			string mapName = data.success.GetString("MapName");
			// Analytics gets the last two characters of the map name, so a name ending in "12"
			// logs "12". Substring throws if the name is shorter than two characters.
			AnalyticsManager.LogGuildAttackGuildWar(mapName.Substring(mapName.Length - 2));
			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();

			// UberPostEnter later reads MapName, MapHash and MapData from this stored payload.
			DungeonHelper.StoredUberData = data.success;
			DungeonHelper.RequestEnterDungeonEvent(mapName, "UBER_MODE", true, false, false, true);
		};
		request.Send(instance.lastCallback);
	}


	/// <summary>
	/// Takes the payload UberEnter stored and clears the field, so a second call without a new
	/// UberEnter finds null. The map then loads, and finishUber applies the saved health state to
	/// it.
	/// </summary>
	public static void UberPostEnter() {
		GSData retrievedEvent = DungeonHelper.StoredUberData;
		DungeonHelper.StoredUberData = null;

		string uberName = retrievedEvent.GetString("MapName");
		uint hash = SpecialMath.ToUInt(retrievedEvent.BaseData["MapHash"]);
		bool startPlay = true;
		GSData mapData = retrievedEvent.GetObject("MapData");
		// finishUber first sums the max health of all buildings except walls and moats, plus every
		// non-friendly unit. Without MapData, that sum also becomes the initial health.
		SimpleDelegate finishUber = () => {
			DungeonHelper.TotalUberHealth = 0;
			HashSet<Building> allBuildings = Map.ListAllBuildings();
			foreach (Building build in allBuildings) {
				if (build.Type != Building.BUILDING_TYPE.WALL && build.Type != Building.BUILDING_TYPE.MOAT) {
					DungeonHelper.TotalUberHealth += build.MaxHealth;
				}
			}
			foreach (Unit unit in UnitManager.Instance.GetTeamNotFriendly) {
				DungeonHelper.TotalUberHealth += unit.MaxHealth;
			}

			if (mapData == null) {
				DungeonHelper.InitialUberHealth = DungeonHelper.TotalUberHealth;
				return;
			}
			// With saved data, the initial health is rebuilt from the current health values
			// assigned below.
			DungeonHelper.InitialUberHealth = 0;

			//Organize the information
			GSData heroes = mapData.GetObject("HERO");
			GSData units = mapData.GetObject("UNIT");
			GSData buildings = mapData.GetObject("MAP");

			// Hit effects are suppressed while health is overwritten, and turned back on once the
			// buildings are done.
			Building.DisableHitFX = true;
			// Set up buildings
			foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)buildings.BaseData) {
				// The characters of the key from index 3 onward parse as the building ID, so key
				// "XYZ42" gives 42.
				int bID = SpecialMath.ToInt(value.Key.Substring(3));
				foreach (Building build in allBuildings) {
					if (build.GS_BuildingID == bID) {
						// The stored value is a fraction of max health, rounded up. For example,
						// 0.375 of 800 is 300, and 0.3001 of 1000 gives 301.
						build.CurrentHealth = Mathf.CeilToInt(SpecialMath.ToFloat(value.Value) * build.MaxHealth);
						if (build.Type != Building.BUILDING_TYPE.WALL) {
							DungeonHelper.InitialUberHealth += build.CurrentHealth;
						}
						// A matched building is removed so the next loop sees only unmatched
						// buildings. The break right after the removal is needed, because
						// modifying the HashSet would invalidate the running foreach.
						allBuildings.Remove(build);
						break;
					}
				}
			}
			// Turn off leftover
			foreach (Building value in allBuildings) {
				// Unmatched buildings drop to zero health, except moats, editor objects and
				// environment obstacles.
				if (value.Type == Building.BUILDING_TYPE.MOAT || value.IsEditorObject || value.IsEnvironmentObstacle) {
					continue;
				}
				value.CurrentHealth = 0;
			}

			Building.DisableHitFX = false;

			// Set up the units
			List<Unit> enemyUnits = new List<Unit>(UnitManager.Instance.GetTeamNotFriendly);
			foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)units.BaseData) {
				int uID = SpecialMath.ToInt(value.Key.Substring(3));
				foreach (Unit unit in enemyUnits) {
					// Heroes are skipped here. The next loop matches them by their home building's
					// ID instead.
					if (unit is HeroUnit || unit.GS_UnitID != uID) {
						continue;
					}

					unit.CurrentHealth = Mathf.CeilToInt(SpecialMath.ToFloat(value.Value) * unit.MaxHealth);
					DungeonHelper.InitialUberHealth += unit.CurrentHealth;
					enemyUnits.Remove(unit);
					break;
				}
			}
			//Set up the heroes
			foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)heroes.BaseData) {
				int hID = SpecialMath.ToInt(value.Key.Substring(3));
				foreach (Unit unit in enemyUnits) {
					if (!(unit is HeroUnit) || unit.myHome.GS_BuildingID != hID) {
						continue;
					}

					// Hero entries are objects holding an HP fraction and an EN energy value,
					// unlike the plain fractions used for units and buildings.
					GSData setting = (GSData)value.Value;
					unit.CurrentHealth = Mathf.CeilToInt(setting.GetFloat("HP").Value * unit.MaxHealth);
					(unit as HeroUnit).CurrentEnergy = setting.GetInt("EN").Value;
					enemyUnits.Remove(unit);
					DungeonHelper.InitialUberHealth += unit.CurrentHealth;
					break;
				}
			}
			// Kill leftover
			foreach (Unit unit in enemyUnits) {
				unit.spawnGhostOnDeath = false;
				unit.CurrentHealth = 0;
			}
		};

		// When the cached hash for this map equals MapHash, the map loads directly and finishUber
		// runs right away. Otherwise metadata for the map is requested, with the payload,
		// startPlay and finishUber passed along.
		if (CacheManager.IsHashEqual(SpecialMath.ToEnum<DungeonHelper.MapName>(uberName), hash)) {
			LoadDungeon(retrievedEvent, uberName, startPlay);
			finishUber();
		}
		else {
			RequestEvent(GetMetaData, new List<string> { uberName }, Translate.Simple("Meta.Dungeons"), true, true, retrievedEvent, startPlay, finishUber);
		}
	}


	/// <summary>
	/// Sends the button index from parameter 0. The response is only passed through OnReceive.
	/// </summary>
	public static void RateGame() {
		int button = GetParam<int>(0);
		LogEventRequest_RATE_GAME request = new LogEventRequest_RATE_GAME();
		request.Set_Button(button);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Sends a hero ID and a tower ID from parameters 0 and 1. The response is only passed through
	/// OnReceive.
	/// </summary>
	public static void HeroSetTowerID() {
		int heroID = GetParam<int>(0);
		int towerID = GetParam<int>(1);
		LogEventRequest_HERO_SET_TOWER_ID request = new LogEventRequest_HERO_SET_TOWER_ID();
		request.Set_HERO_ID(heroID);
		request.Set_TOWER_ID(towerID);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 1 is the premium amount captured before the local deduction. Subtracting the local
	/// spend since then from the server value keeps that deduction in effect. onComplete runs only
	/// on error-free responses that carry a payload.
	/// </summary>
	public static void BuyPremiumPack() {
		int packID = GetParam<int>(0);
		int localPremium = GetParam<int>(1);
		SimpleDelegate onComplete = GetParam<SimpleDelegate>(2);

		LogEventRequest_BUY_PREMIUM_PACK request = new LogEventRequest_BUY_PREMIUM_PACK();
		request.Set_PackID(packID);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				int premiumGoBefore = data.success.GetInt("Premium").Value; // Value after conversion in GS
				int difference = localPremium - GameData.Premium;
				GameData.LoadPremium(premiumGoBefore - difference);
				// E.g. You want to buy 500 pack, local premium is 1k, local premium goes to 500, gs returns 800 as the amount before conversion. You need 100 back, not 800, so 800 - (1000 - 500) = 300, leaving the correct value of 500, because you go (local) 500 -> (local) 1000 -> (local) 800 -> (local) 500.

				onComplete.Invoke();
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// onComplete needs only an error-free response here, and the payload is not checked.
	/// </summary>
	public static void BuySubscription() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("BUY_SUBSCRIPTION");
		request.SetInt("ID", GetParam<int>(0));
		SimpleDelegate onComplete = GetParam<SimpleDelegate>(1);

		instance.lastCallback = response => {
			if (OnReceive(response).noErrors) {
				onComplete.Invoke();
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Uses the same premium reconciliation as BuyPremiumPack, for resource packs.
	/// </summary>
	public static void BuyResourcePack() {
		int packID = GetParam<int>(0);
		int localPremium = GetParam<int>(1);
		SimpleDelegate onComplete = GetParam<SimpleDelegate>(2);

		LogEventRequest_BUY_RESOURCE_PACK request = new LogEventRequest_BUY_RESOURCE_PACK();
		request.Set_PackID(packID);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				int premiumGoBefore = data.success.GetInt("Premium").Value; // Value after conversion in GS
				int difference = localPremium - GameData.Premium;
				GameData.LoadPremium(premiumGoBefore - difference);
				// E.g. You want to buy 500 pack, local premium is 1k, local premium goes to 500, gs returns 800 as the amount before conversion. You need 100 back, not 800, so 800 - (1000 - 500) = 300, leaving the correct value of 500, because you go (local) 500 -> (local) 1000 -> (local) 800 -> (local) 500.

				onComplete.Invoke();
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Premium is overwritten from the server, and Feedback is the new total for the shop item's
	/// resource type.
	/// </summary>
	public static void BuyCustomResource() {
		CustomResourceShopItem shopItem = (CustomResourceShopItem) GetParam<CustomResourceShopItem>(0);
		LockItem li = GetParam<LockItem>(1);
		LogEventRequest_Manual request = new LogEventRequest_Manual("BUY_CUSTOM_RESOURCE");
		request.SetInt("PackID", shopItem.id);

		instance.lastCallback = response => {
			GS_Events.OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				// premiumBefore is read before LoadPremium, so analytics receives the premium that
				// was spent.
				int premiumBefore = GameData.Premium;
				GameData.LoadPremium(data.success.GetInt("Premium").Value);

				int feedback = data.success.GetInt("Feedback").Value;
				string messageParam = null;
				SimpleDelegate execLastAction = null;
				switch (shopItem.type) {
					// Unknown types show "???" and have no follow-up action.
					default: {
							messageParam = "???";
							break;
						}
					case "KNOWLEDGE": {
							// The gain is computed before the pool is overwritten. A Feedback of
							// 1200 against a pool of 1000 shows 200.
							int diff = feedback - GameData.ExperiencePool;
							messageParam = SpecialIcons.GetKnowledge(diff);
							GameData.LoadExperiencePool(feedback);
							// The follow-up closes the current window, runs the stored action and
							// then clears it, so the action runs at most once.
							execLastAction = () => {
								if (DialogWindow.LastActionKnowledge != null) {
									SimpleDelegate toexec = DialogWindow.LastActionKnowledge;
									WindowManager.CloseWindow(false, true);
									toexec.Invoke();
									DialogWindow.LastActionKnowledge = null;
								}
							};
							AnalyticsManager.LogCustomResourceBuy("KNOWLEDGE", premiumBefore - GameData.Premium, null, diff);
							break;
						}
					case "TROPHIES": {
							int diff = feedback - GameData.Trophies;
							messageParam = SpecialIcons.GetTrophies(diff);
							GameData.SetTrophies(feedback);
							execLastAction = () => {
								if (DialogWindow.LastActionTrophies != null) {
									SimpleDelegate toexec = DialogWindow.LastActionTrophies;
									WindowManager.CloseWindow(false, true);
									toexec.Invoke();
									DialogWindow.LastActionTrophies = null;
								}
							};
							AnalyticsManager.LogCustomResourceBuy("TROPHIES", premiumBefore - GameData.Premium, diff, null);
							break;
						}
				}
				// The message, the lock release and the follow-up run together after a half-second
				// delay.
				DelayDelegate.Add(.5f, () => {
					DialogWindow.AddMessage(Translate.Simple("Dialog.BuyCustomResourceResult.Title"), Translate.WithParams("Dialog.BuyCustomResourceResult.Body", messageParam));
					li.Release();
					if (execLastAction != null) {
						execLastAction();
					}
				});
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Sends a resource name and value from parameters 0 and 1. The response is only passed through
	/// OnReceive.
	/// </summary>
	public static void DevSetResource() {
		string res = GetParam<string>(0);
		int value = GetParam<int>(1);

		LogEventRequest_DEV_SET_RESOURCE request = new LogEventRequest_DEV_SET_RESOURCE();
		request.Set_RESOURCE(res);
		request.Set_VALUE(value);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Each USED_ID entry is turned into text and parsed as a building ID. Each of those buildings
	/// is cast to ResourceGenerator and its buffer is set to its capacity.
	/// </summary>
	public static void DevFillAllGenerators() {
		LogEventRequest_DEV_FILL_ALL_GENERATORS request = new LogEventRequest_DEV_FILL_ALL_GENERATORS();

        instance.lastCallback = response => {
            OnReceiveStruct data = OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                IEnumerable<object> temp = ((IEnumerable)data.success.BaseData["USED_ID"]).Cast<object>();
                for (int i = 0; i < temp.Count(); i++)
                {
                    ResourceGenerator buffer = (ResourceGenerator) Map.FindBuildingByID(int.Parse(temp.ElementAt(i).ToString()));
                    buffer.SetIternalResourceBuffer = buffer.GetInternalResourceBufferCapacity;
                }
            }
        };
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// TASK98 and TASK43 each add 1 progress when present. Use adds the entry cost of limitKey, and
	/// the indexer throws if entryCost lacks that key.
	/// </summary>
	public static void UseLimit() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("USE_LIMIT");
		string limitKey = GetParam<string>(0);
		request.SetString("TYPE", limitKey);

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				if (data.success.ContainsKey("TASK98")) {
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK98, 1);
				}
				if (data.success.ContainsKey("TASK43")) {
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK43, 1);
				}
				if (data.success.ContainsKey("Use")) {
					LimitManager.IncreaseLimitTasksProgress(LimitManager.entryCost[limitKey]);
				}
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Reloads limits from the Limits object together with the server time.
	/// </summary>
	public static void ReloadLimit() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("RELOAD_LIMIT");

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				long serverTime = data.success.GetLong("ServerTime").Value;
				LimitManager.Load(data.success.GetObject("Limits"), serverTime);
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Uses an inline handler and leaves instance.lastCallback unchanged. Premium is added and
	/// announced only when the returned amount is above zero.
	/// </summary>
	public static void ReloadAdTime() {
		string mode = GetParam<string>(0);
		LogEventRequest_Manual request = new LogEventRequest_Manual("CHECK_AD").SetString("MODE", mode);
		request.Send(response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				int premiumResult = data.success.GetInt("Premium").Value;
				if (premiumResult > 0) {
					GameData.AddPremium(premiumResult);
					DialogWindow.AddMessage(Translate.Simple("Dialog.PremiumBoughtTitle"), Translate.VarMultiline("Dialog.PremiumGotBody", premiumResult + " <symbols>$</>"));
				}
			}
		});
	}

	/// <summary>
	/// Parameter 0 is sent as P, and the value 1 marks a premium purchase. Analytics logs (50, 0)
	/// for premium and (0, 400) otherwise.
	/// </summary>
	public static void BuyLimit() {
		LogEventRequest_Manual request = new LogEventRequest_Manual("BUY_LIMIT");
		bool usePremium = GetParam<int>(0) == 1;
		request.SetInt("P", GetParam<int>(0));

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors && data.success != null) {
				long serverTime = data.success.GetLong("ServerTime").Value;
				LimitManager.Load(data.success.GetObject("Limits"), serverTime);
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK31, 1);
				AnalyticsManager.LogBuyEnergyPack(usePremium ? 50 : 0, usePremium ? 0 : 400);
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// PARAMS is always sent as an empty dictionary. On success with reloadGame set, the gameplay
	/// type changes to Village.
	/// </summary>
	public static void DevBuildings() {
		int BuildingID = GetParam<int>(0);
		string Command = GetParam<string>(1);
		bool reloadGame = GetParam<bool>(2);
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		LogEventRequest_DEV_BUILDINGS request = new LogEventRequest_DEV_BUILDINGS();
		request.Set_ID(BuildingID);
		request.Set_COMMAND(Command);
		request.Set_PARAMS(new GSData(parameters));

		instance.lastCallback = response => {
			OnReceiveStruct data = OnReceive(response);
			if (data.noErrors) {
				if (reloadGame) {
					RequestEvent(ChangeGameplayType, GameplayType.Village);
				}
			}
		};
		request.Send(instance.lastCallback);
	}
}
