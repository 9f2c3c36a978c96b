/*
 * Client side of the guild actions, each sent as a GameSparks log-event request: leaving, editing,
 * joining, kicking, promoting, demoting, handing over leadership, reading and donating to
 * upgrades, claiming the reward, and loading guild info, members and applications. Each method
 * reads its inputs by position with GetParam, builds the matching request, stores a response
 * handler in instance.lastCallback and sends the request with that handler. Handlers pass the
 * response through OnReceive and act only when noErrors is set. A null success payload means a
 * plain success, while keys such as NoGuild, NoPrivileges or LeftGuild choose the outcome. Results
 * go into GameData and the guild windows, and in most handlers a NoGuild answer clears
 * GameData.GuildID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public partial class GS_Events
{
	/// <summary>
	/// Leaves the current guild. Parameter 0 is an int that is passed to
	/// RefreshAfterRemovingInfluence once the server answers.
	/// </summary>
	public static void GuildLeave()
	{

		// Without a local guild no request is sent, and DequeueEvent is called so the event queue
		// can move on.
		if (GameData.GuildID != null)
		{
			LogEventRequest_GUILD_LEAVE request = new LogEventRequest_GUILD_LEAVE();
			int wp = (GetParam<int>(0));
		
			instance.lastCallback = (response) =>
			{
				OnReceiveStruct rec = OnReceive(response);
				if (rec.noErrors)
				{
					// A NoGuild key means the server already had the player outside any guild. The
					// dialog is only informational, and the local state is cleared below either
					// way.
					if (rec.success != null)
					{
						if (rec.success.ContainsKey("NoGuild"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
						}
					}

					// All of these steps run on every error-free answer, so the client ends up
					// guildless and back on the guild-join ranking whichever branch was taken.
					GameData.GuildID = null;
					GameData.GuildName = null;
					RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN);
					// The last loaded chat channel is invalidated so the chat window does not keep
					// showing the old guild channel.
					ElementManager.Get<ChatWindow>("WindowType."+WindowType.CHAT).InvalidateLastLoadedChannel();

					// Analytics is only logged for a plain success (null payload), not when the
					// server reported NoGuild.
					if(rec.success==null){
						AnalyticsManager.LogGuildLeave();
					}

					InvadersManager.RemoveInvader();
					// rec.success may be null here, and the captured wp value from parameter 0 is
					// passed along with it.
					RefreshAfterRemovingInfluence(rec.success, wp, false);
				}

			};
			request.Send(instance.lastCallback);
		}
		else
		{
			DequeueEvent();
		}

	}

	/// <summary>
	/// Edits the guild. Parameter 0 is an isPremium flag and parameter 1 is the message. Parameters
	/// 2 to 4 (name, might, rec) are read only when isPremium is true, so callers must supply all
	/// five only in that case.
	/// </summary>
	public static void GuildEdit()
	{

		if (GameData.GuildID != null)
		{
			bool isPremium = GetParam<bool> (0);
			string message = GetParam<string> (1);
		
			LogEventRequest_GUILD_EDIT request = new LogEventRequest_GUILD_EDIT();

			// The message is set on every edit. Name, might and rec are added only for a premium
			// edit.
			request.Set_MSG(message);

			if(isPremium){
				string name = GetParam<string> (2);
				int might = GetParam<int> (3);
				int rec = GetParam<int> (4);

				request.Set_NAME (name);
				request.Set_MIGHT (might);
				request.Set_REC (rec);
			}

			instance.lastCallback = (response) =>
			{
				OnReceiveStruct rect = OnReceive(response);
				if (rect.noErrors)
				{
					if(rect.success != null) {
						// The premium cost of 1500 is deducted locally only when the server
						// confirms NameChanged. AlreadyExists and NoPrivileges leave premium
						// untouched.
						if(rect.success.ContainsKey("NameChanged")) {
							GameData.SpendPremium(1500);
							ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
						} else if(rect.success.ContainsKey("AlreadyExists")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildExistsTitle"),Translate.Multiline("Dialog.GuildExistsBody","\n"));
						} else if(rect.success.ContainsKey("NoPrivileges")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"),Translate.Multiline("Dialog.GuildNoPrivilage1","\n"));
							ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
						}
					}
				}
			};
			request.Send(instance.lastCallback);
		}
		else
		{
			DequeueEvent();
		}
		
	}
	
	/// <summary>
	/// Loads every guild upgrade level, the donated totals, the player's own donations and both
	/// guild banks into GameData and the upgrades window.
	/// </summary>
	public static void GuildGetUpgrades() {
	
		LogEventRequest_GUILD_GET_UPGRADES request = new LogEventRequest_GUILD_GET_UPGRADES();
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if(rect.success!=null) {
					// Generator modifiers are read before the new levels are loaded so they can be
					// compared afterwards.
					float guildGeneratorP = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
					float guildGeneratorS = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
					if(!rect.success.ContainsKey("NoGuild")){
						// Upgrades is a list of dictionaries, each holding Name (parsed to the
						// enum), Level (int) and Donated (long). A missing key or an unparsable
						// number throws inside the handler.
						IEnumerable data = (IEnumerable)((IDictionary)rect.success.BaseData)["Upgrades"];
						GuildUpgradesWindow guw = ElementManager.Get<GuildUpgradesWindow>("WindowType."+WindowType.GUILD_UPGRADES);

						foreach (IDictionary dict in data)
						{
							GuildUpgradeConfig.GUILD_UPGRADE type = dict["Name"].ToString().ToEnum<GuildUpgradeConfig.GUILD_UPGRADE>();
							int lvl = int.Parse(dict["Level"].ToString());
							long donated = long.Parse(dict["Donated"].ToString());

							GameData.Player.LoadGuildUpgradesLevels(type,lvl);
							guw.SetDonatedValue(type,donated);
						}

						// GetInt(...).Value is a nullable read, so MyDonations, BankP and BankS
						// must be in every non-NoGuild answer.
						GuildUpgradesWindow.MyDonations = rect.success.GetInt("MyDonations").Value;

						GameData.SetGuildPrimary(rect.success.GetInt("BankP").Value);
						GameData.SetGuildSecondary(rect.success.GetInt("BankS").Value);
						guw.Refresh();
					}else{
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"),Translate.Simple("Dialog.NotInGuildBody"));
						GameData.GuildID = null;
						ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).BeforeWindowIsShown();
					}

					// Example: if loading raised GUILD_PRIMARY_GENERATOR's modifier, the before
					// and after values differ and GeneratorExistResources is queued with -1.
					// Without a change, no extra request is made.
					if(guildGeneratorP != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR) || guildGeneratorS != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR)){
						RequestEvent(GeneratorExistResources, -1);
					}

				}
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Donates to a guild upgrade. Parameters are 0 the upgrade type, 1 the amount, 2 usePlayerRes
	/// (sent as T), 3 the player's donation total before this call, and 4 a LockItem that is
	/// released when a success payload arrives.
	/// </summary>
	public static void GuildUpgradeDonate() {

		GuildUpgradeConfig.GUILD_UPGRADE upgType = GetParam<GuildUpgradeConfig.GUILD_UPGRADE> (0);
	
		LogEventRequest_GUILD_UPGRADE_DONATE request = new LogEventRequest_GUILD_UPGRADE_DONATE();

		request.Set_TYPE (upgType.ToString());
		
		int value = GetParam<int> (1);
		request.Set_VAL (value);

		// The upgrade level is captured before sending, so analytics reports the level the
		// donation was made at, not the level reloaded from the answer.
		int upgLevelTMP = GameData.Player.GetGuildUpgradesLevels(upgType);

		int usePlayerRes = GetParam<int> (2);
		int myDonationSnapshot = GetParam<int> (3);
		LockItem li = GetParam<LockItem>(4);
		request.Set_T (usePlayerRes);
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if(rect.success!=null) {
					li.Release();
					float guildGeneratorP = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
					float guildGeneratorS = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
					if(!rect.success.ContainsKey("NoGuild")){
					
						GuildUpgradesWindow guw = ElementManager.Get<GuildUpgradesWindow>("WindowType."+WindowType.GUILD_UPGRADES);
						if(rect.success.ContainsKey("NoPrivileges")) {
							// On NoPrivileges the server sends the player's current rank, which
							// replaces the local GameData.GuildRank. The upgrade list below is
							// still parsed.
							GameData.GuildRank = rect.success.GetString("NoPrivileges").ToEnum<GUILD_RANK>();
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"),Translate.Multiline("Dialog.GuildNoPrivilage3","\n"));
						}

						if(rect.success.ContainsKey("NoGuildResource")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.NoGuildResourceTitle"),Translate.Multiline("Dialog.NoGuildResourceBody","\n"));
						}



						// This uses the same parsing as GuildGetUpgrades, but here guw.Refresh
						// runs before the reward, return and task handling below.
						IEnumerable data = (IEnumerable)((IDictionary)rect.success.BaseData)["Upgrades"];
						
						foreach (IDictionary dict in data)
						{
							GuildUpgradeConfig.GUILD_UPGRADE type = dict["Name"].ToString().ToEnum<GuildUpgradeConfig.GUILD_UPGRADE>();
							int lvl = int.Parse(dict["Level"].ToString());
							long donated = long.Parse(dict["Donated"].ToString());
							
							GameData.Player.LoadGuildUpgradesLevels(type,lvl);
							guw.SetDonatedValue(type,donated);
						}

						GameData.SetGuildPrimary(rect.success.GetInt("BankP").Value);
						GameData.SetGuildSecondary(rect.success.GetInt("BankS").Value);
						guw.Refresh();

						if(rect.success.ContainsKey("MaxLevel")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.MaxLevelTitle"),Translate.Simple("Dialog.MaxLevelBody"));
						}

						if(rect.success.ContainsKey("GuildRes")) {
							// GuildRes replaces the local guild trophy count. The trophies element
							// is force-refreshed only if it is currently registered, because
							// GetIfContains can return null.
							GuildWindow.GuildTrophies = rect.success.GetInt("GuildRes").Value;
							GuildTrophiesScript GTS = ElementManager.GetIfContains<GuildTrophiesScript>("GuildTrophies");
							if(GTS != null) {
								GTS.ForceRefresh(60f);
							}
						}

						if(rect.success.ContainsKey("Silver")) {
							int silverDust = rect.success.GetInt("Silver").Value;
							// Silver dust is added only for a positive amount, so zero or negative
							// values are ignored.
							if(silverDust>0){
								BottleManager.GameSparks.Add(Bottle.SILVER_DUST, silverDust);
							}
						}
						
						if(rect.success.ContainsKey("Rest")) {
							// Rest is the part of the offered amount that was not used. The
							// upgrade's cost type decides whether it is primary or secondary.
							int rest = rect.success.GetInt("Rest").Value;
							Building.COST_TYPE ct = GuildUpgradeConfig.Load(upgType).costType;
							if(rest != 0) {
								string prefix = string.Empty;
								if(ct == Building.COST_TYPE.PRIMARY_RESOURCE) {
									// The rest is credited back to the player only when
									// usePlayerRes is 0. With any other value nothing is added
									// locally, though the symbol prefix is still chosen for the
									// dialog.
									if(usePlayerRes == 0) {
										GameData.AddPrimary(rest);
									}
									prefix = "<symbols>P</>";
								} else {
									if(usePlayerRes == 0) {
										GameData.AddSecondary(rest);
									}
									prefix = "<symbols>S</>";
								}
								// When MaxLevel is present, its own dialog has already been queued
								// above, so the return message is skipped.
								if(!rect.success.ContainsKey("MaxLevel")) {
									DialogWindow.AddMessage(Translate.Simple("Dialog.GuildReturnTitle"),Translate.VarMultiline("Dialog.GuildReturnBody",rest.ToString()+prefix));
								}
							}
							// Example: value 1000 and rest 250 give donated 750. A rest equal to
							// value gives 0, and no task or analytics progress is recorded.
							int donated = value-rest;
							if(donated>0 && usePlayerRes == 0) {
								TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK17,donated);
								TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK67,donated);
								TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK89,donated);
								TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK90,donated);

								// TASK46 gets an extra argument, 0 for primary-resource upgrades
								// and 1 otherwise. The analytics call likewise puts donated in the
								// primary or the secondary slot.
								TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK46,donated,ct == Building.COST_TYPE.PRIMARY_RESOURCE?0:1);
								AnalyticsManager.LogGuildDonateUpgrade(upgType,upgLevelTMP,ct == Building.COST_TYPE.PRIMARY_RESOURCE?donated:0,ct == Building.COST_TYPE.SECONDARY_RESOURCE?donated:0);


								// Progress is the floored quotient of the player's total donations
								// after this call and GuildWindow.DonationToGP. Example: a
								// snapshot of 400, donated 750 and DonationToGP 500 give 1150 /
								// 500 = 2.3, so p = 2. A p of 0 records nothing.
								int p = (int)((float)(myDonationSnapshot+donated)/(float)GuildWindow.DonationToGP);
								if(p>0) {
									TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK19,p);
								}
							}
						}
					}else{
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"),Translate.Simple("Dialog.NotInGuildBody"));
						GameData.GuildID = null;
						ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).BeforeWindowIsShown();
					}
					
					// As in GuildGetUpgrades, a change in either generator modifier caused by the
					// reloaded levels triggers a GeneratorExistResources request.
					if(guildGeneratorP != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR) || guildGeneratorS != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR)){
						RequestEvent(GeneratorExistResources, -1);
					}

				}
			}
		};
		request.Send(instance.lastCallback);
	}

	/// <summary>
	/// Joins the guild whose id is parameter 0. The request is only sent while GameData.GuildID is
	/// null. Otherwise the event is just dequeued.
	/// </summary>
	public static void GuildJoin()
	{

		if (GameData.GuildID == null)
		{
			string guildID = GetParam<string> (0);
		
			LogEventRequest_GUILD_JOIN request = new LogEventRequest_GUILD_JOIN();

			request.Set_ID (guildID);
			instance.lastCallback = (response) =>
			{
				OnReceiveStruct rect = OnReceive(response);
				if (rect.noErrors)
				{
					if (rect.success != null)
					{
					// GuildCompletedMaps marks a successful join. Only this branch stores the
					// guild id, and the other keys are refusals or an application.
					if (rect.success.ContainsKey("GuildCompletedMaps"))						{
							// The map is cleared first so maps of a previous guild do not survive.
							// Each entry is then rebuilt from the payload with SpecialMath.ToBool.
							GameData.GuildCompletedMaps.Clear();
							GSData mapOperations = rect.success.GetObject("GuildCompletedMaps");
							if(mapOperations!=null){
								foreach (KeyValuePair<string,object> diff in (IDictionary<string,object>)mapOperations.BaseData){
									if(GameData.GuildCompletedMaps.ContainsKey(diff.Key)){
										GameData.GuildCompletedMaps[diff.Key] = SpecialMath.ToBool(diff.Value);
									}else{
										GameData.GuildCompletedMaps.Add(diff.Key,SpecialMath.ToBool(diff.Value));
									}
								}
							}
							// GuildID is assigned after the maps are rebuilt, and before the guild
							// window is reopened and the guild chat history is reloaded.
							GameData.GuildID = guildID;
							// The window is switched only when the player is already in the
							// ranking or guild window, so other screens are not interrupted.
							if (WindowManager.CurrentWindow == WindowType.RANKING
								|| WindowManager.CurrentWindow == WindowType.GUILD)
							{
								WindowManager.OpenWindow(WindowType.GUILD);
							}
							RankingWindow.RefreshIfOpened(RankingWindow.RankingType.GUILD_FULL);
							ChatManager.ReloadChatHistory("GUILD");
							AnalyticsManager.LogGuildAccept();
							TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK20,1);
						}
						else if (rect.success.ContainsKey("Full"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildFullTitle"),Translate.Simple("Dialog.GuildFullBody"));
							if (WindowManager.CurrentWindow == WindowType.RANKING
								|| WindowManager.CurrentWindow == WindowType.GUILD)
							{
								RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN);
							}
							RankingWindow.RefreshIfOpened(RankingWindow.RankingType.GUILD_FULL);
						}
						else if (rect.success.ContainsKey("NotExists"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.NoGuildTitle"),Translate.Simple("Dialog.NoGuildBody"));
							if (WindowManager.CurrentWindow == WindowType.RANKING
								|| WindowManager.CurrentWindow == WindowType.GUILD)
							{
								RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN);
							}
							RankingWindow.RefreshIfOpened(RankingWindow.RankingType.GUILD_FULL);
						}
						else if (rect.success.ContainsKey("Application"))
						{

							// Application means a request to join was recorded rather than an
							// immediate join. GuildID stays null and no window changes.
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildAppliactionTitle"),Translate.Simple("Dialog.GuildAppliactionBody"));
							AnalyticsManager.LogGuildApply();
						}
						else if (rect.success.ContainsKey("Might"))
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildReqTitle"),Translate.Simple("Dialog.GuildReqBody"));
							if (WindowManager.CurrentWindow == WindowType.RANKING
								|| WindowManager.CurrentWindow == WindowType.GUILD)
							{
								RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN);
							}
							RankingWindow.RefreshIfOpened(RankingWindow.RankingType.GUILD_FULL);
						}
						else if (rect.success.ContainsKey("InGuild"))
						{
							// InGuild means the server already has the player in a guild. The
							// delegate given to AddMessage stores the returned guild id and
							// refreshes the windows, so GuildID is only set when that dialog runs
							// it.
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildTraitorTitle"),Translate.Simple("Dialog.GuildTraitorBody"),delegate {

								GameData.GuildID = ((IDictionary)rect.success.BaseData)["InGuild"].ToString();
								if (WindowManager.CurrentWindow == WindowType.RANKING
									|| WindowManager.CurrentWindow == WindowType.GUILD)
								{
									ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
								}
								RankingWindow.RefreshIfOpened(RankingWindow.RankingType.GUILD_FULL);
								
							});
						}
					}
				}
			};
			request.Send(instance.lastCallback);
		}
		else
		{
			DequeueEvent();
		}
	}
	/// <summary>
	/// Kicks the player whose id is parameter 0. A null payload is the plain success that is logged
	/// to analytics, and NoPrivileges shows a refusal.
	/// </summary>
	public static void GuildKick()
	{
		string pID = GetParam<string> (0);
	
		LogEventRequest_GUILD_KICK request = new LogEventRequest_GUILD_KICK();

		request.Set_ID (pID);
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if (rect.success != null)
				{
					if (rect.success.ContainsKey("NoPrivileges")) {
						DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"),Translate.Multiline("Dialog.GuildNoPrivilage2","\n"));
					}
				}else{
					AnalyticsManager.LogGuildRemove();
				}
				// The guild view is reloaded for every error-free answer, whether the kick
				// succeeded or was refused.
				ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
			}
		};
		request.Send(instance.lastCallback);
	}
	/// <summary>
	/// Hands leadership to player parameter 0. LeftGuild means the target is no longer a member,
	/// and a null payload is a completed transfer.
	/// </summary>
	public static void GuildGiveLeader()
	{
		string pID = GetParam<string> (0);
	
		LogEventRequest_GUILD_GIVE_LEADER request = new LogEventRequest_GUILD_GIVE_LEADER();

		request.Set_ID (pID);
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if (rect.success != null)
				{
					if (rect.success.ContainsKey("LeftGuild")) {
						DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPlayerTitle"),Translate.Multiline("Dialog.GuildNoPlayerBody","\n"));
					}
				}else{
					AnalyticsManager.LogGuildTransfer();
				}
				ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
			}
		};
		request.Send(instance.lastCallback);
	}
	
	/// <summary>
	/// Promotes player parameter 0. The returned payload is parsed as full guild info before the
	/// outcome keys are checked.
	/// </summary>
	public static void GuildPromote()
	{
		string pID = GetParam<string> (0);
	
		LogEventRequest_GUILD_PROMOTE request = new LogEventRequest_GUILD_PROMOTE();

		request.Set_ID (pID);
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if(rect.success!=null) {
					GuildWindow gw = ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD);
					if(!rect.success.ContainsKey("NoGuild")){
						gw.ParseGuildInfo(rect.success.JSON.toJsonDict());
						// LeftGuild reloads the guild view. OfficersLimit only informs. Neither
						// branch touches the edited player's rank.
						if (rect.success.ContainsKey("LeftGuild")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPlayerTitle"),Translate.Multiline("Dialog.GuildNoPlayerBody","\n"));
							gw.ShowMyGuild();
						} else if (rect.success.ContainsKey("OfficersLimit")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildOfficerLimitTitle"),Translate.Simple("Dialog.GuildOfficerLimitBody"));
						}

						// The new rank is applied, and analytics is logged, only when the server
						// returns a Rank key.
						if(rect.success.ContainsKey("Rank")) {
							gw.editPlayer.SetRank(((IDictionary)rect.success.BaseData)["Rank"].ToString().ToEnum<GUILD_RANK>());
							AnalyticsManager.LogGuildPromote();
						}
					}else{
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"),Translate.Simple("Dialog.NotInGuildBody"));
						GameData.GuildID = null;
						gw.BeforeWindowIsShown();
					}
				}
			}
		};
		request.Send(instance.lastCallback);
	}
	
	/// <summary>
	/// Demotes player parameter 0. Any answer without LeftGuild or NoGuild is treated as a demotion
	/// to MEMBER, with no rank read from the payload.
	/// </summary>
	public static void GuildDemote()
	{
		string pID = GetParam<string> (0);
	
		LogEventRequest_GUILD_DEMOTE request = new LogEventRequest_GUILD_DEMOTE();

		request.Set_ID (pID);
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors)
			{
				if(rect.success!=null) {
					GuildWindow gw = ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD);
					if(!rect.success.ContainsKey("NoGuild")){
						gw.ParseGuildInfo(rect.success.JSON.toJsonDict());
						if (rect.success.ContainsKey("LeftGuild")) {
							DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPlayerTitle"),Translate.Multiline("Dialog.GuildNoPlayerBody","\n"));
							gw.ShowMyGuild();
						} else {
							gw.editPlayer.SetRank(GUILD_RANK.MEMBER);
							AnalyticsManager.LogGuildDemote();
						}
					}else{
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"),Translate.Simple("Dialog.NotInGuildBody"));
						GameData.GuildID = null;
						gw.BeforeWindowIsShown();
					}
				}
			}
		};
		request.Send(instance.lastCallback);
	}
	
	/// <summary>
	/// Claims the guild reward. Parameter 0 is the marker that is refreshed and parameter 1 is the
	/// world position where the floating reward number appears.
	/// </summary>
	public static void GuildReward()
	{
		GuildMarkerScript gms = GetParam<GuildMarkerScript> (0);
		Vector3 effectPosition = GetParam<Vector3> (1);
		LogEventRequest_Manual request = new LogEventRequest_Manual("GUILD_REWARD");

		instance.lastCallback = (response) =>
		{
			// sync is reset before OnReceive and before any error check, so the marker is released
			// even when the request fails.
			gms.sync = false;
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors) {
				if(rect.success!=null) {
					GuildWindow gw = ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD);
					if(!rect.success.ContainsKey("NoGuild")){
						gw.guildInfo.EnableReward(false);
						// T holds the trophies granted. They are added to GameData and shown as a
						// floating number at the captured position.
						int trophies = rect.success.GetInt("T").Value;
						GameData.AddTrophies(trophies);
						SpecialMath.SpawnFloatingDailyReward(trophies,"<symbols>C</>",effectPosition);
						gms.Refresh();
					}else{
						// A NoGuild answer clears the local guild without a dialog and reruns the
						// window's pre-show setup.
						GameData.GuildID = null;
						gw.BeforeWindowIsShown();
					}

				}
			}
		};
		request.Send(instance.lastCallback);
	}
	
	/// <summary>
	/// Loads guild info into the GuildWindow passed as parameter 0, not into a window looked up by
	/// type.
	/// </summary>
	public static void GuildInfo()
	{
		GuildWindow origin = GetParam<GuildWindow>(0);
		
		LogEventRequest_GUILD_INFO request = new LogEventRequest_GUILD_INFO();
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors) {
				if(rect.success!=null) {
					if(!rect.success.ContainsKey("NoGuild")){
						origin.ParseGuildInfo(rect.success.JSON.toJsonDict());
					}else{
						GameData.GuildID = null;
						origin.BeforeWindowIsShown();
					}
				}
			}
		};
		request.Send(instance.lastCallback);
	}
	
	/// <summary>
	/// Loads guild info with the member list into the GuildWindow passed as parameter 0. UPG is
	/// sent as 1 or 0 from Player.IsUpgradesCleared.
	/// </summary>
	public static void GuildMembers()
	{
		GuildWindow origin = GetParam<GuildWindow>(0);
		
		LogEventRequest_GUILD_MEMBERS request = new LogEventRequest_GUILD_MEMBERS();

		request.Set_UPG(GameData.Player.IsUpgradesCleared?1:0);
		
		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors) {
				if(rect.success!=null) {
					// Parsing members can change guild upgrade levels, so the generator modifiers
					// are compared around it as in the upgrade calls.
					float guildGeneratorP = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
					float guildGeneratorS = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
					if(!rect.success.ContainsKey("NoGuild")){
						origin.ParseGuildInfoWithMembers(rect.success.JSON.toJsonDict());
					}else{
						GameData.GuildID = null;
						origin.BeforeWindowIsShown();
					}

					if(guildGeneratorP != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR) || guildGeneratorS != GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR)){
						RequestEvent(GeneratorExistResources, -1);
					}
				}
			}
		};
		request.Send(instance.lastCallback);
	}
	
	public static void GuildGetApplications()
	{
		
		LogEventRequest_GUILD_GET_APP request = new LogEventRequest_GUILD_GET_APP();

		instance.lastCallback = (response) =>
		{
			OnReceiveStruct rect = OnReceive(response);
			if (rect.noErrors) {
				if(rect.success!=null) {
					// NoPrivileges is checked before NoGuild. A refused officer is sent back to
					// the guild window, and a guildless player is returned there after GuildID is
					// cleared.
					if (rect.success.ContainsKey("NoPrivileges")) {
						DialogWindow.AddMessage(Translate.Simple("Dialog.GuildNoPrivilageTitle"),Translate.Multiline("Dialog.GuildNoPrivilage3","\n"));
						WindowManager.OpenWindow(WindowType.GUILD,true);
						ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD).ShowMyGuild();
					}else if(!rect.success.ContainsKey("NoGuild")){
						// On success the applications are parsed into the application window,
						// which is looked up by the enum's ToString key, with false passed as the
						// second argument.
						ElementManager.Get<GuildApplicationWindow>("WindowType."+WindowType.GUILD_APP.ToString()).ParseGuildApplications(rect.success.JSON.toJsonDict(),false);
					}else{
						GameData.GuildID = null;
						WindowManager.OpenWindow(WindowType.GUILD,true);
					}
				}
			}
		};
		
		request.Send(instance.lastCallback);
	}
	
}
