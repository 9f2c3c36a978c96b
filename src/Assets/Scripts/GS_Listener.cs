/*
 * Receives GameSparks push messages and applies server-sent game events to the client's static
 * state and windows. The private constructor subscribes to the SDK's message event, and that
 * handler only enqueues. Update drains the queue, skips message ids it has already seen, and asks
 * GS_Events to pull messages when a script message of type NOTIFY arrives. ManageBatch orders a
 * batch of entries by Date and dispatches each Body by its Type: mail, chat, friends, guild and
 * uber state, invasions, rewards and notices that end the session. Those notices set
 * gotLogOutMessage, put up a blocking lock, disable the back button and show a dialog whose
 * confirmation quits.
 */
#define AGLDEBUG_ENABLED

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Api;
using SmartLocalization;

public class GS_Listener {
	/// <summary>
	/// Holds the lock created by SetShield(true); SetShield(false) releases whichever lock was
	/// stored last.
	/// </summary>
	private LockItem li;
	/// <summary>
	/// The GameSparks event handler fills this queue and ManageQueue empties it; both access it
	/// only while holding a lock on the queue itself.
	/// </summary>
	private Queue<IDictionary<string, object> > _queue = new Queue<IDictionary<string, object> >();

	/************

	//ZARZĄDZANIE INSTANCJĄ

	************/

	public static bool gotLogOutMessage = false;
	/// <summary>
	/// Both Update and the session-ending cases in ManageBatch go through this single listener, so
	/// it must exist before either of them runs.
	/// </summary>
	static GS_Listener instance = null;

	private GS_Listener(){
		// Each constructed listener subscribes separately; keeping to one listener stops every
		// message from being queued twice.
		GameSparks.GameSparksApi.GameSparksMessageReceived += new System.EventHandler<GameSparks.GameSparksMessageReceivedEventArgs> (EventHandler);
	}

	public static void CreatePermanentInstance(){

		//Jeżeli to pierwsze wywołanie metody, stwórz instancję
		if (instance == null){
			// Repeated calls do nothing: only the first one builds the listener and subscribes it.
			instance = new GS_Listener();
		}
	}

	/************

	//PĘTLA AKTUALIZACJI

	************/

	public static void Update(){
		// instance is still null until CreatePermanentInstance has run, so this call needs that
		// one first.
		instance.ManageQueue();
	}


	/************

	//INNE

	************/

	private void EventHandler (object sender, GameSparks.GameSparksMessageReceivedEventArgs e) {
		// The lock stops an enqueue from interleaving with ManageQueue's drain if the SDK raises
		// the event on a thread other than the one calling Update.
		lock (_queue) {
			_queue.Enqueue(e.Message);
		}
	}

	/// <summary>
	/// Static, and this class only ever adds to it, so an id handled once is skipped for the rest
	/// of the process.
	/// </summary>
	private static HashSet<string> alreadyManagedMessages = new HashSet<string>();

	private void ManageQueue(){
		// The lock is held for the whole drain, including the switch and any RequestEvent call, so
		// new messages wait until the queue is empty.
		lock (_queue) {
			while (_queue.Count > 0) {
				bool shouldBeRequested = false;

				//Pobierz pierwszy element
				IDictionary<string, object> message = _queue.Dequeue ();

				//Sprawdź, czy wiadomość się już pojawiła
				String messageId = message ["messageId"].ToString();
				// The id is recorded before the message is handled, so a duplicate is dropped
				// whatever happens during handling.
				if (alreadyManagedMessages.Contains(messageId)) {
					//Pomiń wiadomość
					continue;
				}
				alreadyManagedMessages.Add(messageId);

				//Na podstawie typu, wykonaj odpowiednią akcję
				switch (message ["@class"].ToString()) {
				default:
					// Any @class other than .ScriptMessage ends up here and is only logged.
					Log.Error ("Recieved unknown message : " + message.ToString());
					break;

				case ".ScriptMessage":
					GSData body = (GSData)message ["data"];
					string messageType = body.GetString ("Type");

					switch (messageType) {
					case "NOTIFY":
						// Only NOTIFY leads to a pull, and other script types are consumed with no
						// effect; several NOTIFY messages in one drain each call RequestEvent.
						shouldBeRequested = true;
						break;
					}

					break;
				}

				//Jeżeli wiadomość tego wymaga, zaplanuj jej pobranie
				if (shouldBeRequested) {
					GS_Events.RequestEvent (GS_Events.PullMessages);
				}

			}
		}
	}


	public static void ManageBatch(IEnumerable<object> batchData){

		//Sortuj rosnąco po wartości

		foreach (IDictionary<string, object> element in batchData.OrderBy(o => SpecialMath.ToLong(((IDictionary<string, object>)o)["Date"]))) {
			// Entries are handled oldest first by their Date converted to long, so a later update
			// such as UBERCLEAR overrides an earlier UBERSELECT in the same batch. Each entry
			// needs a Body dictionary with a Type string, and a Type with no matching case is
			// ignored.
			IDictionary<string, object> body = (IDictionary<string , object>) element ["Body"];

			switch (body ["Type"].ToString ()) {

			case "MAIL":
				IDictionary<string, object> el = (IDictionary<string , object>) body ["Content"];

				//Zachowaj dane o wiadomości do późniejszego wykorzystania
				MailManager.AddMail(el, SpecialMath.ToLong(body["Time"]), true);

				break;


			//BODY:{"Type":"GUILD_CHAT","Content":"{\"Chat\":\"...\",\"Date\":... ,\"Name\":\"...\"}"}
			case "GUILD_CHAT":
			{
				// Guild chat is dropped while the GUILD channel is not valid; its Content arrives
				// as a JSON string and is parsed only when it will be used.
				if(ChatManager.IsChannelValid("GUILD"))
				{
					var content = MiniJsonExtensions.toJsonDict(body["Content"].ToString());

					ChatManager.RecieveChatMessage(content, "GUILD");
				}
				break;
			}


			//BODY:{"Type":"PRIVATE_CHAT","Content":"{\"TO\":\"...\",\"Date\":...,\"Chat\":\"...\",\"Channel\":\"PRIVATE#...\",\"Name\":\"...\",\"Lvl\":...}"}
			case "PRIVATE_CHAT":
			{
				// Private chat has no channel check; the target channel name comes from the
				// Channel field of the parsed content.
				var content = MiniJsonExtensions.toJsonDict(body["Content"].ToString());

				ChatManager.RecieveChatMessage(content, content["Channel"].ToString());
				break;
			}


			// Only a logout sent from a different device ID ends this session; one from this
			// device is just logged.
			case "LOGOUT":
				
				//Jeżeli transmiter nie jest mną, wyloguj w przeglądarce
				if(StaticDefinition.GetDeviceID() != body["DID"].ToString())
				{
					Log.Msg("Zostal wylogowany");
					
					DialogWindow.ClearAllMessages();
					
					//Ustaw flagę
					gotLogOutMessage = true;
					
					// This goes through the static instance, so CreatePermanentInstance must have
					// run before a batch with this type is handled.
					instance.SetShield(true);
					
					//Disable overriding
					CoreScript.disableBackButton = true;

					DialogWindow.AddMessage (
						Translate.Simple("Dialog.ConflictTitle"),
						Translate.Simple("Dialog.Conflict"),
						CoreScript.Quit);
				}
				
				else
				{
					Log.Msg("NIE zostal wylogowany");
				}

				break;


			// Runs the same shutdown sequence as a logout from another device, but the dialog body
			// is the server's own Message text instead of a translated string.
			case "NEWVERSION":

				DialogWindow.ClearAllMessages();
				
				//Ustaw flagę
				gotLogOutMessage = true;
				
				instance.SetShield(true);

				//Disable overriding
				CoreScript.disableBackButton = true;

				DialogWindow.AddMessage (
					Translate.Simple("Dialog.MaintenanceTitle"),
					body["Message"].ToString(),
					CoreScript.Quit);


				break;



			// Message has three outcomes: exactly "EXIT" quits at once with no dialog, text
			// starting with "BAN" shows the ban dialog, and any other text runs the shutdown
			// sequence with that text as the body.
			case "WCCS":

			{
				//Jeżeli to zwykła wiadomość tekstowa
				if(body["Message"].ToString().Equals("EXIT")){
					
					CoreScript.Quit();
					
				}
				
				else
				{

					var text = body["Message"].ToString();

					//Sprawdź, czy outcome nie jest banem
					if(text.StartsWith("BAN")){
						
						// split[1] is the text between the first and the second @; for "BAN@-1",
						// endTime becomes -1.
						var split = text.Split(new String[]{"@"}, StringSplitOptions.None);
						long endTime = SpecialMath.ToLong(split[1]);

						ShowBan(endTime);

					}else{

						DialogWindow.ClearAllMessages();
						
						//Ustaw flagę
						gotLogOutMessage = true;
						
						instance.SetShield(true);

						//Disable overriding
						CoreScript.disableBackButton = true;

						DialogWindow.AddMessage (
							Translate.Simple("Dialog.MaintenanceTitle"),
							text,
							CoreScript.Quit);

					}
				}

			}

				break;


			// Records who entered and when, then waits to update the summary until WindowManager
			// reports all windows ready. body is captured by the delegate, so ID is read only when
			// the delegate runs.
			case "UBERENTER":
			{
				GuildWindow.ActiveUberPlayer = body["Nick"].ToString();
				GuildWindow.LastUberEnter = SpecialMath.ToFloat(body["Time"]);

				//Jeżeli okno wyników jest aktywne, dodaj pusty rekord dotyczący aktualnego gracza
				WindowManager.ExecuteWhenAllWindowsAreReady(delegate {
					UberModeSummaryWindow window = ElementManager.GetIfContains<UberModeSummaryWindow>("WindowType." + WindowType.UBER_MODE_SUMMARY_WINDOW);
					if(window != null){
						window.AddEmptyStat(body["ID"].ToString(), GuildWindow.ActiveUberPlayer);
					}
				});

				break;
			}

			case "UBERFINISH":
			{
				GuildWindow.ActiveUberPlayer = null;
				GuildWindow.LastUberEnter = 0;
				GuildWindow.UberState = SpecialMath.ToFloat(body["UberState"]);

				GuildWindow.UberCycle = SpecialMath.TryToIntCheckNaN(body, "Cycle", 0);

				//Jeżeli uber został zakończony, zapisz jego ukończenie
				if(GuildWindow.UberState >= 100f || GuildWindow.UberCycle > 0){
					// A map is marked complete only when the fight has finished (UberState 100 or
					// more, or a Cycle above 0, with 0 as the fallback) and ActiveUber is known.
					// Its entry is set to true whether or not it already existed.
					if(GuildWindow.ActiveUber != null){
						if(GameData.GuildCompletedMaps.ContainsKey(GuildWindow.ActiveUber)){
							GameData.GuildCompletedMaps[GuildWindow.ActiveUber] = true;
						}else{
							GameData.GuildCompletedMaps.Add(GuildWindow.ActiveUber, true);
						}
					}

				}

				//Jeżeli wyniki walki zostały przywrócone, uzupełnij je
				if(body.ContainsKey("UberStats")){
					// The stats are replaced as a whole, not merged, and UberStatsChanged is
					// raised together with them.
					GuildWindow.UberStats = (IDictionary<string, object>)body["UberStats"];
					GuildWindow.UberStatsChanged = true;
				}

				//Jeżeli tura dobiegła końca, odśwież okno (jeżeli jest otwarte)
				if(body.ContainsKey("End")){
					GuildWindow.UberStatsChanged = true;
					if(WindowManager.CurrentWindow == WindowType.UBER_MODE_SELECTWINDOW ||
					   WindowManager.CurrentWindow == WindowType.UBER_MODE_ENTER_WINDOW ||
					   WindowManager.CurrentWindow == WindowType.UBER_MODE_SUMMARY_WINDOW){
						// This runs only while one of the three uber windows is showing: the
						// history is cleared first, and then the summary opens, even if it is
						// already the current window.
						WindowManager.ClearHistory();
						WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW);
					}
				}

				break;
			}

			case "UBERSELECT":
			{
				GuildWindow.ActiveUber = body["Active"].ToString();
				// The server value is divided by 1000, so 90500 becomes 90.5.
				GuildWindow.UberStart = (SpecialMath.ToLong(body["UberStart"])/ 1000f);

				// Stats are reset for the newly selected map, and players on the select or summary
				// window are moved to the enter window.
				GuildWindow.ResetUberStats();

				if(WindowManager.CurrentWindow == WindowType.UBER_MODE_SELECTWINDOW ||
				   WindowManager.CurrentWindow == WindowType.UBER_MODE_SUMMARY_WINDOW){
					WindowManager.OpenWindow(WindowType.UBER_MODE_ENTER_WINDOW);
				}

				// The first GUILDHALL building is cast to GuildCamp; if there is no such building,
				// the tooltip refresh is skipped.
				GuildCamp guildCamp = (GuildCamp) Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL);
				if(guildCamp != null) guildCamp.RefreshToolTip();

				break;
			}

			// Clears all uber state and sends players on the enter or summary window back to the
			// select window.
			case "UBERCLEAR":
			{
				GuildWindow.ActiveUber = null;
				GuildWindow.ActiveUberPlayer = null;
				GuildWindow.LastUberEnter = 0;
				GuildWindow.UberState = 0;

				GuildWindow.UberCycle = 0;

				if(WindowManager.CurrentWindow == WindowType.UBER_MODE_ENTER_WINDOW ||
					WindowManager.CurrentWindow == WindowType.UBER_MODE_SUMMARY_WINDOW){
					WindowManager.OpenWindow(WindowType.UBER_MODE_SELECTWINDOW);
				}

				break;
			}

			case "UBERAUTO":
			{

				var map = SpecialMath.ToEnum<DungeonHelper.MapName>(body["Map"]);
				// Auto is on only when Active is 1; any other value, including the fallback 0,
				// means off.
				var active = SpecialMath.ToInt(body["Active"], 0) == 1;
				var time = SpecialMath.ToInt(body["Time"], 0);

				UberModeSelectWindow window = ElementManager.Get<UberModeSelectWindow>("WindowType." + WindowType.UBER_MODE_SELECTWINDOW);
				if(window != null) window.SetGuildWarAuto(active, time, map);

				break;	
			}

			case "DEV_UBER_END":
			{
				GuildWindow.UberStart = 0;
				break;
			}

			case "FRIEND_ACCEPT":
			{
				// Each friend case leaves the ID in exactly one place: an accepted ID becomes a
				// friend with both request lists cleared, a removed ID is dropped everywhere, and
				// a received ID becomes an incoming request only.
				string FID = body["ID"].ToString();
				FriendManager.AddFriend(FID);
				FriendManager.RemoveRequestSend(FID);
				FriendManager.RemoveRequestRecv(FID);
				break;
			}

			case "FRIEND_REMOVE":
			{
				string FID = body["ID"].ToString();
				FriendManager.RemoveFriend(FID);
				FriendManager.RemoveRequestSend(FID);
				FriendManager.RemoveRequestRecv(FID);
				break;
			}

			case "FRIEND_RECV":
			{
				string FID = body["ID"].ToString();
				FriendManager.RemoveFriend(FID);
				FriendManager.RemoveRequestSend(FID);
				FriendManager.AddRequestRecv(FID);
				break;
			}

			case "GUILD_RANK":
			{
				GameData.GuildRank = SpecialMath.ToEnum<GUILD_RANK>(body["Rank"]);
				break;
			}

			case "GUILD_SET":
			{
				// A null ID means the player is no longer in a guild.
				string id = body["ID"] == null ? null : body["ID"].ToString();
				GameData.GuildID = id;

				if(body.ContainsKey("Name")){
					GameData.GuildName = body["Name"].ToString();
					// A Name means the player has joined a guild and starts at MEMBER; if ID is
					// null, the check below still overrides this with NONE.
					GameData.GuildRank = GUILD_RANK.MEMBER;
				}

				if(GameData.GuildID == null){
					GameData.GuildRank = GUILD_RANK.NONE;
					GameData.GuildName = null;
					
					// Players on a guild screen get a notice and are sent to the GUILD window.
					if(WindowManager.CurrentWindow == WindowType.GUILD || WindowManager.CurrentWindow == WindowType.GUILD_APP || WindowManager.CurrentWindow == WindowType.GUILD_UPGRADES){
						DialogWindow.ClearAllMessages();
						DialogWindow.AddMessage(Translate.Simple("Dialog.NotInGuildTitle"), Translate.Simple("Dialog.NotInGuildBody"));
						WindowManager.OpenWindow(WindowType.GUILD);
					}
				}

				//KOdy ukończonych map ruin gildii
				if(body.ContainsKey("GuildCompletedMaps")){
					// The completed maps are replaced as a whole: the dictionary is cleared first
					// and then refilled from the server's dictionary, with each value converted to
					// bool.
					GameData.GuildCompletedMaps.Clear();
					var guildMaps = (IDictionary<string, object>)body["GuildCompletedMaps"];
					if(guildMaps != null){
						foreach(var guildMap in guildMaps){
							if(GameData.GuildCompletedMaps.ContainsKey(guildMap.Key)){
								GameData.GuildCompletedMaps[guildMap.Key] = SpecialMath.ToBool(guildMap.Value);
							}else{
								GameData.GuildCompletedMaps.Add(guildMap.Key, SpecialMath.ToBool(guildMap.Value));
							}
						}
					}
				}

				UberModeSelectWindow window = ElementManager.Get<UberModeSelectWindow>("WindowType." + WindowType.UBER_MODE_SELECTWINDOW);
				if(window != null){

					// Auto settings apply only when AutoMap, AutoActive and AutoTime are all
					// present; otherwise auto is switched off with time 0 and map UBER01.
					if(body.ContainsKey("AutoMap") && body.ContainsKey("AutoActive") && body.ContainsKey("AutoTime")){
						window.SetGuildWarAuto(SpecialMath.ToInt(body["AutoActive"], 0) == 1, SpecialMath.ToInt(body["AutoTime"], 0), SpecialMath.ToEnum<DungeonHelper.MapName>(body["AutoMap"]));
					}else{
						window.SetGuildWarAuto(false, 0, DungeonHelper.MapName.UBER01);
					}

				}

				// Invasion state exists only in the village. Any guild change there drops the
				// current invader, and if heroes were removed it refreshes WP and Might while
				// passing the current experience pool unchanged.
				if (Main.gameplayType == GameplayType.Village) {
					//Opuszczony gracz -> bez najazdu
					InvadersManager.RemoveInvader();

					//Odśwież siłę i doświadczenie
					if(body.ContainsKey("RemovedHeroes")){
						//Odśwież siłę i doświadczenie, ale bez czyszczenia najazdu
						GS_Events.RefreshAfterRemovingInfluence((IEnumerable<object>)body["RemovedHeroes"], SpecialMath.ToInt(body["WP"], 0), SpecialMath.ToInt(body["Might"], 0), GameData.ExperiencePool, false);
					}
				}


				break;
			}

			case "CALLBACK_RUNES":
			{
				int amount = SpecialMath.ToInt(body["Amount"], 0);
				// The amount falls back to 0; the same amount is credited, shown in the dialog and
				// logged to analytics as an advert.
				GameData.AddPremium(amount);

				DialogWindow.AddMessage(Translate.Simple("CallbackRewardTitle"), Translate.WithParams("CallbackRewardBody", SpecialIcons.GetPremium(amount)));

				AnalyticsManager.LogAdvert(amount, false, false);
				break;
			}

			//Wiadomość od serwera z nagrodą za reklamę
			case "CALLBACK_ADS":
			{
				Log.Msg("Got callback");

				// The ad shield is hidden first; then the reward under Success.R is loaded and
				// collection is tried.
				AdManager.ShowShield(false);

				//Otrzymaj nagrodę
				AdManager.Load(null, (IDictionary<string, object>)((IDictionary<string, object>)body["Success"])["R"]);
				AdManager.TryCollectReward();
				break;
			}


			case "SALES":
			{
				BuyPremiumButton.ParseSalesData((IDictionary<string, object>)body["Message"]);
				break;
			}


			case "INFLUENCE_REJECT":
			{

				if (Main.gameplayType == GameplayType.Village) {
					//Odrzuć najazd

					//Usuń dane
					InvadersManager.Instance.RemoveInfluenceData(body["PID"].ToString());

					//Zmień stan pokonanego bohatera
					int heroID = SpecialMath.ToInt(body["H"], 0);
					// H must be a key in DictionaryOfHeroes; that hero stops being an invader,
					// leaves the influences list and counts one less toward TASK21.
					HeroManager.DictionaryOfHeroes[heroID].Invader = false;

					//Usuń go z listy w oknie
					ElementManager.Get<InfluencesWindow>("WindowType." + WindowType.INFLUENCES).RemoveInfluence(heroID);

					TasksManager.DecreaseProgressLocalyIfContains(TasksManager.TaskID.TASK21, 1);

					//Dodaj doświadczenie
					int exp = SpecialMath.ToInt(body["I"], 0);
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK22, exp);

					//Odśwież nagrodę
					HeroManager.DictionaryOfHeroes[heroID].SetHeroLevelAndExperience(SpecialMath.ToInt(body["Lvl"], 0), SpecialMath.ToInt(body["XP"], 0));
					// Level and XP come from the server, and the hero order is sorted again after
					// the change.
					HeroManager.SortOrderOfHeroes();
					GameData.SetMight(SpecialMath.ToInt(body["Might"], 0));
					GameData.AddToExperiencePool(exp);


				}
				break;

			}

			case "INFLUENCE_REMOVE":
			{
				if (Main.gameplayType == GameplayType.Village) {
					//Najeźdźca przekazał dane o tym, że ktoś rzucił ochronę

					//Usuń dane najazdu
					InvadersManager.RemoveInvader();
				}


				break;
			}

			case "INFLUENCE_INSERT":
			{
				if (Main.gameplayType == GameplayType.Village) {

					//Pojawił się najazd
					InvadersManager.Instance.InvaderID = body["InvaderID"].ToString();

					InvadersManager.Instance.LoadInfluenceData("Invader_" + InvadersManager.Instance.InvaderID, SpecialMath.ToInt(body["Time"], 0), SpecialMath.ToInt(body["Defenses"], 0));

					InvadersManager.Instance.InvaderNick = body["InvaderName"] == null ? null : body["InvaderName"].ToString();

					//Jeżeli gracz nie ma nicku, wygeneruj nick anonimowy
					if(InvadersManager.Instance.InvaderNick == null){
						// With no InvaderName, the nick is derived from InvaderID.
						InvadersManager.Instance.InvaderNick = SpecialMath.GenerateAnonymousName(InvadersManager.Instance.InvaderID);
					}

					//Wyczyść dane poprzedniego najeźdźcy z bohaterów
					if(HeroManager.DictionaryOfHeroes.ContainsKey(-10000)) HeroManager.DictionaryOfHeroes.Remove(-10000);

					//Wstaw bohatera - ID target bohatera najeźdźcy - 10000
					InvadersManager.Instance.InvaderHero = GS_Events.CreateHero(-10000, (IDictionary<string, object>)body["Hero"], false);
					// The invader's hero always uses key -10000; any old entry was removed just
					// before, because Dictionary.Add throws on an existing key.
					HeroManager.DictionaryOfHeroes.Add(-10000, InvadersManager.Instance.InvaderHero);

					//Przypisz bohatera
					((MainBuilding)BarracksManager.GetOtherBuildingByID(0)).AssignHero(false, InvadersManager.Instance.InvaderNick);


					//Zaktualizuj okno bitew
					if(WindowManager.CurrentWindow == WindowType.INFLUENCES){
						// The influences window is reopened only if it is the current window;
						// other windows are left as they are.
						WindowManager.OpenWindow(WindowType.INFLUENCES);
					}


					//Odblokuj samouczek
					TutorialManager.SetProgress(TutorialType.INFLUENCE_GET, 1, true);


					//Dodaj wiadomość informującą o nadejściu bohatera wroga, zaraz po wprowadzeniu do wioski
					InvadersManager.Instance.ShowInfluenceHeroArrivedInfo();

				}
				break;
			}

			case "INFLUENCE_LOST":
			{
				if (Main.gameplayType == GameplayType.Village) {
					//Przegrałem

					//Przegrany bohater
					int heroID = SpecialMath.ToInt(body["H"], 0);
					
					//Zaktualizuj przegranego bohatera
					HeroManager.DictionaryOfHeroes[heroID].Invader = false;


					//Usuń go z listy w oknie
					ElementManager.Get<InfluencesWindow>("WindowType." + WindowType.INFLUENCES).RemoveInfluence(heroID);
					
					//Aktualizuj zadania
					TasksManager.DecreaseProgressLocalyIfContains(TasksManager.TaskID.TASK21, 1);

					//Odśwież nagrodę
					HeroManager.DictionaryOfHeroes[heroID].SetHeroLevelAndExperience(SpecialMath.ToInt(body["Lvl"], 0), SpecialMath.ToInt(body["XP"], 0));
					// Same hero update as a rejection, but no experience is added and TASK22 is
					// left untouched.
					HeroManager.SortOrderOfHeroes();
					GameData.SetMight(SpecialMath.ToInt(body["Might"], 0));
					
					//Nie dodawaj doświadczenia
				}

				break;
			}

			case "NEW_APP":
				{
					var window = ElementManager.GetIfContains<GuildApplicationWindow>("WindowType." + WindowType.GUILD_APP.ToString());
					//Jeżeli okno istnieje
					if(window != null){
						window.ParseGuildApplications((IDictionary<string, object>)body["Data"], true);
					}
				}
				break;


			case "REWARDS":
				{
					//Zbierz otrzymane nagrody
					var rewards = RewardsUtil.ParseGS((IDictionary<string, object>)body["Data"], "Rewards");
					// Rewards are read from the Rewards entry inside Data and collected with both
					// extra arguments null.
					RewardsUtil.Collect(rewards, null, null);
				}
				break;

			case "INFLUENCE_DEFENSE_USE":
				{
					string PID = body["PID"].ToString();
					InvadersManager.Instance.InfluenceUseDefense(PID);
				}

				break;
			}
		}

	}

	private void SetShield(bool value){
		if(value){
			// Each true call creates a new lock and overwrites li, so a false call releases only
			// the latest one. The lock has no minimum time, showSnake off, empty text and z 5.5.
			li = GlobalLock.Create();
			li.minimalTime = 0f;
			li.showSnake = false;
			li.text = string.Empty;

			//Zapewnij, aby koliza była po wszystkim
			li.z = 5.5f;
		}else{
			li.Release();
		}
	}

	// The ban dialog, until the given time (-1: for good); accepting it quits the game.
	public static void ShowBan(long endTime)
	{
		// The time is formatted even for -1, where the result is not used.
		string endTimeHuman = SpecialMath.JavascriptTimeToLocalString(endTime, true);

		// -1 selects the permanent text; any other value shows the temporary text with the
		// formatted local end time.
		string info = endTime == -1
			? Translate.Multiline("Dialog.BanBodyPernament")
			: Translate.VarMultiline("Dialog.BanBodyTemp", endTimeHuman);

		DialogWindow.AddMessage (
			Translate.Simple("Dialog.BanTitle"),
			info,
			CoreScript.Quit);
	}
}
