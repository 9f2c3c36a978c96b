/*
 * Sends named game events to the GameSparks backend and applies the replies to local game state,
 * covering tasks, invasions and influences, ads, collectables, chat, crafting and developer
 * helpers. Each public method reads its inputs by position with GetParam and builds a
 * LogEventRequest_Manual with the event name and fields. It stores a response delegate in the
 * shared instance.lastCallback and sends the request with that delegate, so each call replaces the
 * previous stored callback. Most callbacks pass the response through OnReceive and act only when
 * noErrors is set, which includes releasing any LockItem the caller passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Core;

public partial class GS_Events
{
	#region TASKS

	/// <summary>
	/// Expects a TasksManager.TaskID at parameter 0 and sends it as the string field ID. On success
	/// the reply carries a LuckyTasks list and the refreshed task data, which the callback applies
	/// in turn.
	/// </summary>
	public static void TaskDailyComplete ()
	{
		TasksManager.TaskID taskId = GetParam<TasksManager.TaskID> (0);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("TASK_DAILY_COMPLETE");
		request.SetString ("ID", taskId.ToString ());
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				// Each LuckyTasks entry is converted to a TaskID and given int.MaxValue progress,
				// the largest amount an int can carry, in a single call.
				IEnumerable<object> receivedLuckyTasksData = (IEnumerable<object>)onReceive.success.BaseData ["LuckyTasks"];
				int luckyCount = receivedLuckyTasksData.Count ();
				for (int i = 0; i < luckyCount; i++) {
					TasksManager.IncreaseProgressLocalyIfContains (receivedLuckyTasksData.ElementAt (i).ToEnum<TasksManager.TaskID> (), int.MaxValue);
				}
				// The completed daily task is cleared before LoadTasks, so the state read from the
				// reply is what stays in place afterwards.
				TasksManager.ClearDailyTask (taskId);

				LoadTasks (onReceive);

				// Completing any of the listed daily tasks also adds one step of progress to
				// TASK116, TASK135 and TASK136. Any other task ID adds nothing here.
				switch (taskId) {
				case TasksManager.TaskID.TASK89:
				case TasksManager.TaskID.TASK90:
				case TasksManager.TaskID.TASK91:
				case TasksManager.TaskID.TASK92:
				case TasksManager.TaskID.TASK93:
				case TasksManager.TaskID.TASK94:
				case TasksManager.TaskID.TASK95:
				case TasksManager.TaskID.TASK96:
				case TasksManager.TaskID.TASK97:
				case TasksManager.TaskID.TASK64:
				case TasksManager.TaskID.TASK65:
				case TasksManager.TaskID.TASK66:
				case TasksManager.TaskID.TASK67:
				case TasksManager.TaskID.TASK130:
				case TasksManager.TaskID.TASK131:
				case TasksManager.TaskID.TASK132:
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK116, 1);
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK135, 1);
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK136, 1);
					break;
				}

				// Lucky effects are shown only when the server reported lucky tasks and the tasks
				// window is found. GetIfContains may give null, and the null check covers that
				// case.
				if (luckyCount > 0) {
					TasksWindowScript note = ElementManager.GetIfContains<TasksWindowScript> ("WindowType." + WindowType.TASKS);
					if (note != null) {
						for (int i = 0; i < luckyCount; i++) {
							note.ShowLuckyFx (receivedLuckyTasksData.ElementAt (i).ToEnum<TasksManager.TaskID> ());
						}
					}
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Expects a slot number at parameter 0 and a LockItem at 1. On success, the single Task object
	/// in the reply is loaded over local task data, and then the tasks window and tasks button are
	/// refreshed.
	/// </summary>
	public static void TaskSkip ()
	{
		int slotID = GetParam<int> (0);
		LockItem li = GetParam<LockItem> (1);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("TASK_SKIP");
		request.SetInt ("ID", slotID);
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();

				TasksManager.LoadTask (onReceive.success.GetObject ("Task").CastToDictionary ());

				ElementManager.Get<TasksWindowScript> ("WindowType." + WindowType.TASKS).Refresh ();
				GameData.RefreshTasksButton ();
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Expects a slot number and a LockItem. On success, the slot is turned into a cooldown locally
	/// instead of being reloaded from the server.
	/// </summary>
	public static void TaskAbandon ()
	{
		int slotID = GetParam<int> (0);
		LockItem li = GetParam<LockItem> (1);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("TASK_ABANDON");
		request.SetInt ("ID", slotID);
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();

				TasksManager.Task task = TasksManager.GetTask (slotID);
				// Analytics is logged before ClearTask and before taskID is set to NONE, so the
				// log still sees the abandoned task's original ID.
				AnalyticsManager.LogTaskAbandon (task);
				TasksManager.ClearTask (task.slotID);
				task.status = TasksManager.TaskState.TIMER;
				// T becomes both the remaining and the maximum time. A missing or unparsable value
				// falls back to 0 through ToInt(0).
				task.Time = task.MaxTime = onReceive.success.GetInt ("T").ToInt (0);
				task.taskID = TasksManager.TaskID.NONE;

				ElementManager.Get<TasksWindowScript> ("WindowType." + WindowType.TASKS).Refresh ();
				GameData.RefreshTasksButton ();

				// With a zero cooldown there is no timer to wait for, so a new task is rolled at
				// once.
				if (task.MaxTime == 0) {
					TasksManager.TaskRoll ();
				}

				// LockDaily changes only when the reply contains the key. Otherwise the current
				// local value is kept.
				if (onReceive.success.ContainsKey ("LockDaily")) {
					TasksManager.LockDaily = onReceive.success.GetBoolean ("LockDaily").Value;
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Expects a slot number, a LockItem and, at parameter 2, a premium amount captured by the
	/// caller. The reply carries the server premium and a Tasks list.
	/// </summary>
	public static void TaskSkipCD ()
	{
		int slotID = GetParam<int> (0);
		LockItem li = GetParam<LockItem> (1);
		int localPremium = GetParam<int> (2);
		LogEventRequest_Manual request = new LogEventRequest_Manual ("TASK_CD_SKIP");
		request.SetInt ("ID", slotID);
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			// LockTimerEvents is reset as soon as any reply arrives, before the error check, so it
			// is cleared on failure too.
			TasksManager.LockTimerEvents = false;
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();
				int receivedPremium = (int)onReceive.success.GetInt ("Premium");
				// delta is how far the local premium has moved away from the caller's captured
				// value, and it is subtracted from the server figure. For example, captured 100,
				// current 90 and server 95 gives delta 10, and 85 is loaded.
				int delta = localPremium - GameData.Premium;
				GameData.LoadPremium (receivedPremium - delta);

				// Every entry in Tasks is a dictionary handed to LoadTask, so any number of slots
				// can be updated by one reply.
				IEnumerable<object> receivedTasks = (IEnumerable<object>)onReceive.success.BaseData ["Tasks"];
				for (int i = 0; i < receivedTasks.Count (); i++) {
					TasksManager.LoadTask ((IDictionary<string, object>)receivedTasks.ElementAt (i));
				}
				ElementManager.Get<TasksWindowScript> ("WindowType." + WindowType.TASKS).Refresh ();
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Sends two GSData objects, from parameters 0 and 1, as JSON. The reply goes only through
	/// OnReceive, and no further local state is changed.
	/// </summary>
	public static void TaskSync ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("TASK_SYNC");
		request.SetJSON ("TASKS", (GetParam<GSData> (0)));
		request.SetJSON ("TASKS_DAILY", (GetParam<GSData> (1)));
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceive (response);
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region INVADERS

	/// <summary>
	/// Expects a hero ID, a target string sent as PID, and a LockItem. The lock is released and the
	/// occupation is logged on every reply, before and regardless of OnReceive's result.
	/// </summary>
	public static void Invade ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("INVADE");

		int heroID = GetParam<int> (0);
		request.SetInt ("HID", heroID);
		request.SetString ("PID", GetParam<string> (1));

		LockItem li = GetParam<LockItem> (2);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			li.Release ();
			OnReceive (response);

			AnalyticsManager.LogOccupationStarted (HeroManager.DictionaryOfHeroes [heroID]);
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Sends the integer from parameter 0 as REVEAL. On success, the ad window's sync flag is
	/// cleared and the ad manager is reloaded.
	/// </summary>
	public static void AdCollect ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("AD_COLLECT");
		request.SetInt ("REVEAL", GetParam<int> (0));

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				ElementManager.Get<AdWindow> ("WindowType." + WindowType.AD.ToString ()).sync = false;

				// CD is read as milliseconds and passed on in seconds. For example, 90000 becomes
				// 90f, and a missing CD passes null.
				AdManager.Load ((onReceive.success != null && onReceive.success.BaseData.ContainsKey ("CD") ? onReceive.success.GetLong ("CD") / 1000f : (float?)null), null);

				TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK23, 1);
			}
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region INFLUENCES

	/// <summary>
	/// Hands the whole success payload to the influences window, which is looked up by its
	/// window-type key.
	/// </summary>
	public static void GetInfluences ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("GET_INFLUENCES");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				InfluencesWindow note = ElementManager.Get<InfluencesWindow> ("WindowType." + WindowType.INFLUENCES.ToString ());
				note.SetInfluencesFromData (onReceive.success);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Lighter refresh than GetInfluences: only the invaded WP values and the window's sync state
	/// are updated.
	/// </summary>
	public static void GetInfluencesSimple ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("GET_INFLUENCES_SIMPLE");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				InfluencesWindow note = ElementManager.Get<InfluencesWindow> ("WindowType." + WindowType.INFLUENCES.ToString ());
				note.RefreshInvadedWP (onReceive.success);
				note.RefreshSync ();
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Expects a player ID, a LockItem that may be null, and a flag that controls the reward
	/// dialogs.
	/// </summary>
	public static void InfluenceRemove ()
	{
		string playerId = GetParam<string> (0);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_REMOVE");
		request.SetString ("ID", playerId);
		// The experience pool is captured when the request is built, so the callback can work out
		// how much WP the removal added.
		int lastWP = GameData.ExperiencePool;

		LockItem li = GetParam<LockItem> (1);
		bool showDialog = GetParam<bool> (2);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				if (li != null) {
					li.Release ();
				}

				RefreshAfterRemovingInfluence (onReceive.success, lastWP, showDialog);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Same flow as InfluenceRemove, but the influence is identified by a hero ID sent as an int.
	/// </summary>
	public static void InfluenceGuildRemove ()
	{
		int heroID = GetParam<int> (0);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_GUILD_REMOVE");
		request.SetInt ("ID", heroID);
		int lastWP = GameData.ExperiencePool;

		LockItem li = GetParam<LockItem> (1);
		bool showDialog = GetParam<bool> (2);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				if (li != null) {
					li.Release ();
				}
				RefreshAfterRemovingInfluence (onReceive.success, lastWP, showDialog);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Returns without touching any state when the reply has no RemovedHeroes. Otherwise it unwraps
	/// WP and Might and passes them to the overload below.
	/// </summary>
	public static void RefreshAfterRemovingInfluence (GSData success, int lastWP, bool showDialog)
	{
		if (!success.ContainsKey ("RemovedHeroes"))
			return;
		RefreshAfterRemovingInfluence ((IEnumerable<object>)success.BaseData ["RemovedHeroes"],
			success.GetInt ("WP").Value,
			success.GetInt ("Might").Value,
			lastWP,
			showDialog);
	}

	/// <summary>
	/// deltaWp is the gain since the request was built. For example, lastWP 500 and newWP 650 add
	/// 150 to TASK22, and that same 150 is logged once for each removed hero.
	/// </summary>
	public static void RefreshAfterRemovingInfluence (IEnumerable<object> removedHeroes, int newWP, int might, int lastWP, bool showDialog)
	{

		int deltaWp = newWP - lastWP;
		TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK22, deltaWp);

		GameData.LoadExperiencePool (newWP);

		InfluencesWindow note = ElementManager.Get<InfluencesWindow> ("WindowType." + WindowType.INFLUENCES);
		note.RefreshTotalWPValue ();

		// Each entry describes one hero returned from an influence, with counted experience CXP,
		// new XP, level Lvl and hero ID.
		for (int i = 0; i < removedHeroes.Count (); i++) {
			IDictionary<string, object> heroData = (IDictionary<string, object>)removedHeroes.ElementAt (i);

			int countedExp = heroData ["CXP"].ToInt (0);
			int receivedExp = heroData ["XP"].ToInt (0);
			int level = heroData ["Lvl"].ToInt (0);
			int heroId = heroData ["ID"].ToInt (0);

			// An entry without PID is a guild influence. One with PID came from a player, so it
			// also lowers TASK21 progress by one and removes that player's influence data.
			if (!heroData.ContainsKey ("PID")) {
				InvadersManager.Instance.RemoveGuildInfluenceData (heroId);
			} else {
				TasksManager.DecreaseProgressLocalyIfContains (TasksManager.TaskID.TASK21, 1, 0, null, false);
				InvadersManager.Instance.RemoveInfluenceData (heroData ["PID"].ToString ());
			}
			AnalyticsManager.LogOccupationRemoved (deltaWp, HeroManager.DictionaryOfHeroes [heroId]);

			// The hero takes the level and XP sent by the server, leaves the influences window,
			// and is no longer marked as an invader.
			HeroManager.DictionaryOfHeroes [heroId].SetHeroLevelAndExperience (level, receivedExp);
			note.RemoveInfluence (heroId);
			HeroManager.DictionaryOfHeroes [heroId].Invader = false;

			// With showDialog set, one dialog is queued per removed hero. The bonus is shown as a
			// percentage, so a factor of 0.25 reads "25%".
			if (showDialog) {
				if (!heroData.ContainsKey ("PID")) {
					DialogWindow.AddMessage (Translate.Simple ("InfluenceGuild.XPTitle")
						, Translate.WithParams ("InfluenceGuild.XPBody", SpecialIcons.GetExperience (countedExp), (InvadersManager.Instance.GetBonusExp () * 100f) + "%"));
				} else {
					DialogWindow.AddMessage (Translate.Simple ("Influence.XPTitle")
						, Translate.WithParams ("Influence.XPBody", SpecialIcons.GetExperience (countedExp), (InvadersManager.Instance.GetBonusExp () * 100f) + "%"));
				}
			}
		}

		// Heroes are re-sorted once after all removals, and then might is set from the reply.
		HeroManager.SortOrderOfHeroes ();

		GameData.SetMight (might);
	}

	/// <summary>
	/// Expects only a LockItem, which may be null. On success, the current invader is removed
	/// locally.
	/// </summary>
	public static void InfluenceReject ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_REJECT");

		LockItem li = GetParam<LockItem> (0);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				if (li != null) {
					li.Release ();
				}
				InvadersManager.RemoveInvader ();
			}
		};

		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// The village count at parameter 0 is used only for analytics. WP gain is computed from the
	/// pool captured when the request is built, in the same way as the removals.
	/// </summary>
	public static void InfluenceCollect ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_COLLECT");

		int lastWP = GameData.ExperiencePool;

		int villageCount = GetParam<int> (0);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				int newWP = (int)onReceive.success.GetInt ("WP");
				int deltaWp = newWP - lastWP;

				TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK22, deltaWp);

				AnalyticsManager.LogOccupationTribiutes (villageCount, deltaWp);

				GameData.LoadExperiencePool (newWP);

				InfluencesWindow note = ElementManager.Get<InfluencesWindow> ("WindowType." + WindowType.INFLUENCES);
				// The window's sync flag is cleared and all WP values are zeroed before the
				// reply's income data is applied on top.
				note.serverSync = false;
				note.SetAllWPToZero ();

				note.RefreshIncomes (onReceive.success);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// The cost at parameter 0 is used only for analytics. This method changes no local state.
	/// </summary>
	public static void InfluenceBuySlot ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_BUY_SLOT");
		int cost = GetParam<int> (0);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				AnalyticsManager.LogBuyItem ("Occupation Slot", cost, 0, 0, 0, 0, 1);
			}
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region CALLBOSS

	/// <summary>
	/// Sends the ID from parameter 0. Any local effect depends only on OnReceive.
	/// </summary>
	public static void BossResurrect ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("BOSS_RESURRECT");
		request.SetString ("ID", GetParam<string> (0));

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceive (response);
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region CRAFTMASTER

	/// <summary>
	/// Tells the server to clear its new-item markers. The reply is only passed to OnReceive.
	/// </summary>
	public static void ClearNewItems ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("CLEAR_NEW_ITEMS");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceive (response);
		};
		request.Send (instance.lastCallback);
	}

	public static void ClearNewStones ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("CLEAR_NEW_STONES");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceive (response);
		};
		request.Send (instance.lastCallback);
	}
	#endregion

	/// <summary>
	/// Developer event with no fields. The reply is only passed to OnReceive.
	/// </summary>
	public static void DevOffers ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("DEV_OFFERS");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceive (response);
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Developer event. On success, every local crafting recipe has its remaining time set to zero.
	/// </summary>
	public static void DevCraftingFinish ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("DEV_CRAFTING_FINISH");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				foreach (GameData.CraftingRecipe recipe in GameData.CraftingArray) {
					recipe.TimeLeft = 0;
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Developer event. On success, the crafter's daily collection is marked as not collected.
	/// </summary>
	public static void DevCraftingDaily ()
	{
		LogEventRequest_Manual request = new LogEventRequest_Manual ("DEV_CRAFTING_DAILY");

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				ElementManager.Get<CrafterNPCAnimation> ("CrafterNPC").SetDailyCollected (false);
			}
		};
		request.Send (instance.lastCallback);
	}

	#region Collectables

	/// <summary>
	/// Parameters by position: 0 collectable name, 1 count, 2 value sent as P, 3 premium, 4
	/// trophies, 5 primary, 6 LockItem, 7 alternative type, 8 selected hero ID, 9 stone ratio, 10
	/// optional completion delegate. Premium, trophies and primary feed analytics only.
	/// </summary>
	public static void CollectablesChangeTransform ()
	{
		string collectableToUse = GetParam<string> (0);
		int count = GetParam<int> (1);
		int premium = GetParam<int> (3);
		int trophies = GetParam<int> (4);
		int primary = GetParam<int> (5);
		int altType = GetParam<int> (7);
		string selectedId = GetParam<string> (8);
		int stoneRatio = GetParam<int> (9);

		SimpleDelegate sd = GetParam<SimpleDelegate> (10);
		LockItem li = GetParam<LockItem> (6);

		// Rarity is looked up before the request is sent by parsing the collectable name as a
		// HeroType, and the callback uses it later.
		Rarity rarity = HeroConfig.Get (collectableToUse.ToEnum<HeroType> ()).rarity;

		LogEventRequest_Manual request = new LogEventRequest_Manual ("COLLECTABLES_CHANGE_TRANSFORM");
		request.SetString ("C", collectableToUse);
		request.SetInt ("P", GetParam<int> (2));
		request.SetInt("NR", count);
		request.SetInt("ALT", altType);
		request.SetString ("selectedHero", selectedId);
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();

				// A rarity-specific task gains count progress, and TASK126 gains it for every
				// rarity.
				switch (rarity) {
				case Rarity.COMMON:
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK122, count);
					break;
				case Rarity.RARE:
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK123, count);
					break;
				case Rarity.EPIC:
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK124, count);
					break;
				case Rarity.LEGEND:
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK125, count);
					break;
				}
				TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK126, count);

				// Type 0 removes count bottles of "C_" plus the name. Type 1 removes count times
				// stoneRatio, so 3 with ratio 5 removes 15. Any other type removes nothing
				// locally.
				switch (altType) {
				case 0:
					BottleManager.GameSparks.Remove (("C_" + collectableToUse).ToEnum<Bottle> (), count);
					break;
				case 1:
					BottleManager.GameSparks.Remove (("C_" + collectableToUse).ToEnum<Bottle> (), count * stoneRatio);
					break;
				}

				GSData rewards = (GSData)onReceive.success.BaseData ["Rewards"];

				List<Bottle> bottles = new List<Bottle> ();

				List<int> rewardCounts = new List<int> ();

				// Each Rewards key is parsed as a bottle and its value as a count. The two lists
				// stay index-aligned for the dialog and the window.
				foreach (KeyValuePair<string, object> kvp in rewards.BaseData) {
					bottles.Add (BottleManager.ParseBottle (kvp.Key.ToString ()));
					rewardCounts.Add (kvp.Value.ToInt (0));
				}

				// The rewards dialog is created from a Resources prefab and placed at z -22 before
				// it is shown.
				ChestRewardsDialog handler = ((GameObject)GameObject.Instantiate (Resources.Load<GameObject> ("GUI/Prefabs/ChestRewardsDialog"))).GetComponent<ChestRewardsDialog> ();
				handler.gameObject.transform.position = new Vector3 (0, 0, -22);
				handler.Show (bottles, rewardCounts, BottleRarity.COMMON);

				// Display reward on the window
				ElementManager.Get<TransformCollectablesScript> ("WindowType." + WindowType.TRANSFORM_COLLECTABLES).DisplayReward (bottles, rewardCounts);

				AnalyticsManager.LogTransformCollectables ("CHANGE", rarity, primary, trophies, premium);

				if (sd != null) {
					sd ();
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region CHAT

	/// <summary>
	/// Sends the last-seen time for each private channel as JSON and the guild channel time
	/// separately. ChatManager applies whatever the probe returns.
	/// </summary>
	public static void ProbeChatHistory () {
		LogEventRequest_Manual request = new LogEventRequest_Manual ("PROBE_CHAT_HISTORY");
		GSData time = new GSData(ChatManager.GetPrivateChannelTimeDictionary());
		request.SetJSON ("TIME_JSON", time);
		request.SetLong ("TIME_GUILD", ChatManager.GetChannelTime("GUILD"));
		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				ChatManager.ApplyProbeData(onReceive.success);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// The channel "GUILD" maps to GUILD_CHAT with no CHANNELID. Any other string is treated as a
	/// private channel ID. The caller's delegate at parameter 2 receives the raw response, but only
	/// on success.
	/// </summary>
	public static void SendChatMessage () {
		string channel = GetParam<string> (0);
		string message = GetParam<string> (1);

		GenericDelegate<GameSparks.Api.Responses.LogEventResponse> chatManagerCallback = GetParam<GenericDelegate<GameSparks.Api.Responses.LogEventResponse>> (2);

		LogEventRequest_Manual request;
		if (channel == "GUILD") {
			request = new LogEventRequest_Manual ("GUILD_CHAT");
		} else {
			request = new LogEventRequest_Manual ("PRIVATE_CHAT");
			request.SetString ("CHANNELID", channel);
		}

		request.SetString("MSG", message);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				chatManagerCallback (response);
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Same channel routing as SendChatMessage, but it pulls history and sends no message.
	/// </summary>
	public static void ReloadChatHistory () {

		string channel = GetParam<string> (0);

		GenericDelegate<GameSparks.Api.Responses.LogEventResponse> chatManagerCallback = GetParam<GenericDelegate<GameSparks.Api.Responses.LogEventResponse>> (1);

		LogEventRequest_Manual request;
		if (channel == "GUILD") {
			request = new LogEventRequest_Manual ("GUILD_CHAT_PULL");
		} else {
			request = new LogEventRequest_Manual ("PRIVATE_CHAT_PULL");
			request.SetString ("CHANNELID", channel);
		}

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				chatManagerCallback (response);
			}
		};
		request.Send (instance.lastCallback);
	}

	#endregion

	#region INFLUENCE CHALLENGE

	/// <summary>
	/// A successful reply can still carry an ErrorCode. When present, the dialog title and body
	/// keys are built from that code.
	/// </summary>
	public static void InvaderRequest () {
		LogEventRequest_Manual request = new LogEventRequest_Manual ("INVADER_REQUEST");

		LockItem li = GetParam<LockItem> (0);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();

				string errorCode = onReceive.success.GetString ("ErrorCode");
				if (!string.IsNullOrEmpty (errorCode)) {
					DialogWindow.AddTranslatedMessage ("InvaderRequest.Error." + errorCode + ".Title"
						, "InvaderRequest.Error." + errorCode + ".Body");
				} else {
					// The guild channel is selected before the chat window opens, so the window
					// shows guild chat. TASK137 gains one step.
					ChatManager.SelectChannel ("GUILD", null);
					WindowManager.OpenWindow (WindowType.CHAT);
					TasksManager.IncreaseProgressLocalyIfContains (TasksManager.TaskID.TASK137, 1);
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	/// <summary>
	/// Expects a hero ID and a LockItem. Error dialogs use a shared title key and a body key that
	/// depends on the code.
	/// </summary>
	public static void InfluenceGuild () {
		int heroID = GetParam<int> (0);

		LockItem li = GetParam<LockItem> (1);

		LogEventRequest_Manual request = new LogEventRequest_Manual ("INFLUENCE_GUILD");

		request.SetInt ("ID", heroID);

		instance.lastCallback = delegate (GameSparks.Api.Responses.LogEventResponse response) {
			OnReceiveStruct onReceive = OnReceive (response);
			if (onReceive.noErrors) {
				li.Release ();

				string errorCode = onReceive.success.GetString ("ErrorCode");
				if (!string.IsNullOrEmpty (errorCode)) {
					DialogWindow.AddTranslatedMessage ("InvaderGive.Error.Any.Title"
						, "InvaderGive.Error." + errorCode + ".Body");
				} else {
					Hero hero = HeroManager.DictionaryOfHeroes [heroID];
					hero.Invader = true;
					// A hero standing on a platform is unassigned from the first platform found
					// holding it. The loop stops there, and the hero is then dropped from the
					// platform selections.
					if (hero.IsOnPlatform) {
						foreach (KeyValuePair<int, Building> lastBuilding in Map.FindAllBuildingsByType (Building.BUILDING_TYPE.HERO_PLATFORM)) {
							HeroPlatform platform = lastBuilding.Value as HeroPlatform;
							if (platform.HeroId == heroID) {
								platform.AssignHero (-1);
								break;
							}
						}
						HeroManager.RemoveFromHeroesSelectedOnPlatforms (heroID);
					}

					// Guild influence data is loaded with the reply's Time. The influences window
					// is reopened only when it is already the current window.
					InvadersManager.Instance.LoadGuildInfluenceData (heroID, onReceive.success.GetInt ("Time").Value);

					if (WindowManager.CurrentWindow == WindowType.INFLUENCES) {
						WindowManager.OpenWindow (WindowType.INFLUENCES, false);
					}
				}
			}
		};
		request.Send (instance.lastCallback);
	}

	#endregion
}
