using System.Linq;
using System.Text.RegularExpressions;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// What the game modes' tests share: the scenes' objects and the server's round trips.
public abstract class ModesTest : GameTest
{
	// What the loading scene and the village set up: the GlobalController that logs in and runs GS_Events' queue,
	// the managers, the global lock and server-sync shield (as their prefabs hold them), the dialog and window managers.
	protected ModesTest()
	{
		Main.gameplayType = GameplayType.Village;
		GameData.CreateInstance(true);
		ResourceManager.CreateInstance();
		ElementManager.Create();
		AutoUpdater.Create();
		DelayDelegate.Create();
		Map.CreateInstance(40, 40);
		TasksManager.CreateInstance();
		HeroManager.CreateInstance();
		InvadersManager.CreateInstance();
		CombatLogic.CreateInstance();
		GS_Listener.CreatePermanentInstance();
		GlobalLock globalLock = new GameObject("GlobalLock").AddComponent<GlobalLock>();
		globalLock.label = Child<CatlikeCoding.TextBox.TextBox>(globalLock.gameObject);
		globalLock.shield = Child<SpriteRenderer>(globalLock.gameObject);
		globalLock.snake = new GameObject("Snake");
		globalLock.Init();
		dialog = CreateDialogWindow();
		// Set back to false in Dispose so that other areas' tests see WindowManager's usual
		// behaviour.
		WindowManager.DevHaltCreate = true;
		new GameObject("Windows").AddComponent<WindowManager>();
		GameObject sync = new GameObject("SyncEventShield");
		ServerSyncScript shield = sync.AddComponent<ServerSyncScript>();
		shield.progressInfo = Child<CatlikeCoding.TextBox.TextBox>(sync);
		shield.tipTextBox = Child<CatlikeCoding.TextBox.TextBox>(sync);
		shield.progressFull = new GameObject("ProgressFull");
		shield.progressEmpty = Child<SpriteRenderer>(sync);
		shield.imgTipIcon = Child<SpriteRenderer>(sync);
		shield.tipIcons = new Sprite[6];
		ElementManager.Add("SyncEventShield", sync);
		new GameObject("GlobalController").AddComponent<GlobalController>();
		// Three frames let the GlobalController log in before any test starts.
		RunFrames(3, 1f);
		// Dropped so that Sent in a test only sees what that test caused, not the login's
		// requests.
		GameSparksServer.Requests.Clear();
	}

	// The statics that other areas' tests would meet: the gameplay, the game loaded (Main's constructor, which needs
	// prefabs, clears it for each scene), the special offers and the last one bought.
	public override void Dispose()
	{
		Main.gameplayType = GameplayType.Village;
		// Set through reflection; with no Main built by the tests, nothing else clears it between
		// tests.
		typeof(Main).GetProperty("GameLoadCompleted").SetValue(null, false);
		WindowManager.DevHaltCreate = false;
		SpecialOffersManager.RemoveAllOffers();
		SpecialOffersManager.lastBoughtOffer = null;
		base.Dispose();
	}

	/// <summary>
	/// Built once in the constructor; NextMessage and Accept act on this same window.
	/// </summary>
	readonly DialogWindow dialog;

	protected static string GameLoadAnswer()
	{
		return System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "GameSparksAnswers", "GAME_LOAD.json"));
	}

	// Shows the next message, as the window does on its update, and gives its title.
	protected string NextMessage()
	{
		dialog.AutoUpdate();
		// Null when no message is showing, so a test can assert that nothing was asked.
		return DialogWindow.ShowingMessage ? dialog.title.TextBox.GetCurrentText() : null;
	}

	protected void Accept()
	{
		// Only the first accept button is pressed.
		dialog.accept[0].OnClickMethod();
	}

	protected static TextBoxWidthScript Label(GameObject parent)
	{
		TextBoxWidthScript label = Child<TextBoxWidthScript>(parent);
		label.TextBox = Child<CatlikeCoding.TextBox.TextBox>(label.gameObject);
		return label;
	}
}

// What runs beside the modes: invaders (occupations), attendance, special offers and cyclic events.
public class ModesEventsTests : ModesTest
{
	// The server-sync shield shows a new loading tip each time it appears, whatever number of tip icons its prefab holds.
	[Fact]
	public void SyncShieldShowsATipEachTimeItAppearsWithFewTipIcons()
	{
		ServerSyncScript shield = ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>();
		// Fewer icons than the six the constructor gives it, so tips must be shown with a short
		// icon array.
		shield.tipIcons = new Sprite[2];
		System.Threading.Tasks.Task shown = System.Threading.Tasks.Task.Run(() =>
		{
			for (int i = 0; i < 4; i++)
			{
				shield.gameObject.SetActive(false);
				shield.AutoUpdate();
				shield.gameObject.SetActive(true);
				shield.AutoUpdate();
			}
		});

		// The loop runs on another task so that a shield that never finishes shows as a failed
		// wait after 5000 ms instead of a test run that hangs.
		Assert.True(shown.Wait(5000));
	}

	#region Invaders
	// An occupation of another village ends when its time runs out: the server is told, the others go on.
	[Fact]
	public void OccupationWhoseTimeRanOutIsRemoved()
	{
		// P5's 1500 runs out within the frames below, P6's 60000 does not, so only P5 is removed.
		InvadersManager.Instance.LoadInfluenceData("P5", 1500, 2);
		InvadersManager.Instance.LoadInfluenceData("P6", 60000, 2);
		Answer("INFLUENCE_REMOVE", "{}");

		for (int i = 0; i < 2; i++)
		{
			RunFrames(1, 1f);
			InvadersManager.Update();
		}
		RunFrames(4, 1f);

		Assert.Equal("P5", Sent("INFLUENCE_REMOVE").GetString("ID"));
		Assert.False(InvadersManager.Instance.ContainsInfluenceData("P5"));
		Assert.True(InvadersManager.Instance.ContainsInfluenceData("P6"));
	}

	// The occupied player beat one of the occupier's defenses: the server tells, one fewer is left.
	[Fact]
	public void OccupationDefenseUsedByTheOccupiedPlayerIsCounted()
	{
		InvadersManager.Instance.LoadInfluenceData("P5", 60000, 2);

		Push("{'Type':'INFLUENCE_DEFENSE_USE','PID':'P5'}");

		// Loaded with 2 defenses; one use leaves 1.
		Assert.Equal(1, InvadersManager.Instance.GetInfluenceData("P5").defenses);
	}
	#endregion

	#region Attendance
	// The attendance window's collect: the day's reward, as the server gives it, goes to the bottles.
	[Fact]
	public void CollectingTheDaysAttendanceAddsItsRewardAndMovesToTheNextDay()
	{
		BottleManager.GameSparks.LoadBottles(Data("{}").BaseData, 10);
		AttendanceManager.Reset();
		AttendanceManager.Load(Data("{'Day':4,'CollectedToday':false}").BaseData);
		Answer("ATTENDANCE_COLLECT", "{'Reward':{'Item':'SECONDARY_M','Count':3}}");

		// The request carries the day before the collect moves it on, so 4 is sent and 5 is
		// asserted.
		Request(GS_Events.AttendanceCollect, AttendanceManager.DailyDay);
		AttendanceManager.OnClickCollect();

		Assert.NotNull(Sent("ATTENDANCE_COLLECT"));
		Assert.Equal(3, BottleManager.GetBottleStack(Bottle.SECONDARY_M));
		// Day 4 becomes 5 after the collect.
		Assert.Equal(5, AttendanceManager.DailyDay);
		Assert.True(AttendanceManager.CollectedToday);
	}
	#endregion

	#region Special offers and cyclic events
	static long JsTime(System.TimeSpan fromNow)
	{
		// Milliseconds since the Unix epoch, as the server's dates use. For example, one hour from
		// now is the current epoch time plus 3600000.
		return (long)(System.DateTime.UtcNow + fromNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
	}

	static string Offer(string id, string more)
	{
		return "{'Name':'" + id + "','UsedCount':0,'Discount':'50%','Market':'ALL','StartupPlace':'VillageEnter','Price':{'Type1':'Premium','Param1':'20'},"
			+ "'Messages':{'Title':{'EN':'Sale'},'Description':{'EN':'Cheap'}},'Rewards':{'Primary':500}" + more + "}";
	}

	// The offers the server rolls are available while they run: started, not past their end, not past the time
	// they stay after being seen, not cooling down. (OFFER3 is for players past the 24th defense region.)
	[Theory]
	[InlineData(-1, 24, 0, 0, 0, true)]
	[InlineData(-1, -1, 0, 0, 0, false)]
	[InlineData(1, 24, 0, 0, 0, false)]
	[InlineData(-1, 24, -2, 60, 0, false)]
	[InlineData(-1, 24, 0, 0, 600, false)]
	public void RolledOfferIsAvailableOnlyWhileItRuns(int startHours, int endHours, int seenHours, int activeMinutes, int cooldown, bool available)
	{
		SpecialOffersManager.RemoveAllOffers();
		// 30 is past the 24th region that OFFER3 needs, so the region never decides these cases.
		GameData.UnlockedDefenseLevels = 30;
		// A zero seenHours or cooldown leaves that field out. The offer then has no seen time or
		// cooldown, and only its start and end decide.
		string more = ",'DateStart':" + JsTime(System.TimeSpan.FromHours(startHours)) + ",'DateEnd':" + JsTime(System.TimeSpan.FromHours(endHours))
			+ (seenHours != 0 ? ",'LastSeenDate':" + JsTime(System.TimeSpan.FromHours(seenHours)) + ",'ActiveFor':" + activeMinutes : "")
			+ (cooldown != 0 ? ",'Time':" + cooldown : "");
		Answer("SPECIAL_OFFERS_ROLL", "{'Offers':[" + Offer("OFFER3", more) + "]}");

		SpecialOffersManager.TryPullNew();
		RunFrames(4, 1f);

		Assert.NotNull(Sent("SPECIAL_OFFERS_ROLL"));
		Assert.Equal(available, SpecialOffersManager.GetAvailableSpecialOffers(false).Any(o => o.OfferId == "OFFER3"));
	}

	[Fact]
	public void NextOfferRollAsksForOffersNewerThanTheNewestReceived()
	{
		SpecialOffersManager.RemoveAllOffers();
		Answer("SPECIAL_OFFERS_ROLL", "{'Offers':[" + Offer("OFFER5", ",'OfferVersion':7") + "," + Offer("OFFER6", ",'OfferVersion':4") + "]}");
		SpecialOffersManager.TryPullNew();
		RunFrames(4, 1f);

		// This second roll is the one that must carry the newest version received. With 7 and 4
		// received, it asks for 7.
		SpecialOffersManager.TryPullNew();
		RunFrames(4, 1f);

		// The highest of the versions 7 and 4, not the last one received.
		Assert.Equal(7.0, Sent("SPECIAL_OFFERS_ROLL").GetDouble("MAX_OFFER_VERSION"));
	}

	[Fact]
	public void BuyingAnOfferForPremiumLocksItPaysAndGivesItsReward()
	{
		SpecialOffersManager.RemoveAllOffers();
		SpecialOffersManager.ParseOffer(Data(Offer("OFFER3", ",'MaxUsedCount':1")).BaseData);
		GameData.LoadPremium(50);
		GameData.SetPlayerPrimaryLimit(10000);
		GameData.LoadPlayerPrimary(100);
		Answer("SPECIAL_OFFERS_LOCKOFFER", "{}");
		Answer("SPECIAL_OFFERS_BUY", "{}");

		SpecialOffersManager.GetOffer("OFFER3").Buy();
		// Buy asks for confirmation; NextMessage shows it and Accept confirms it.
		NextMessage();
		Accept();
		RunFrames(6, 1f);

		Assert.Equal("OFFER3", Sent("SPECIAL_OFFERS_LOCKOFFER").GetString("OFFERID"));
		Assert.Equal("First", Sent("SPECIAL_OFFERS_BUY").GetString("PRICE"));
		// 50 premium minus the price's Param1 of 20 leaves 30.
		Assert.Equal(30, GameData.Premium);
		// 100 primary plus the reward's 500 gives 600. The 10000 limit keeps the sum from being
		// capped.
		Assert.Equal(600, GameData.Player.Primary);
		// MaxUsedCount 1 is used up by this one purchase.
		Assert.False(SpecialOffersManager.GetOffer("OFFER3").CanBeUsed);
	}

	[Fact]
	public void OfferThePlayerCannotPayForAsksNothing()
	{
		SpecialOffersManager.RemoveAllOffers();
		SpecialOffersManager.ParseOffer(Data(Offer("OFFER3", "")).BaseData);
		GameData.LoadPremium(5);

		SpecialOffersManager.GetOffer("OFFER3").Buy();
		NextMessage();
		Accept();
		RunFrames(4, 1f);

		// 5 premium is short of the 20 asked, so after confirming, the no-premium message follows
		// and nothing is locked or paid.
		Assert.Equal(Translate.Simple("SpecialOffers.NoPremium.Title"), NextMessage());
		Assert.Null(Sent("SPECIAL_OFFERS_LOCKOFFER"));
		Assert.Equal(5, GameData.Premium);
	}

	// The cyclic events come with the game: the one between its start and end is the current event, one past its end
	// still shows its progress until its real end, one not begun is not started. (The load needs the village scene's
	// nick label and the managers Main makes; its very end, Main.OnGameLoadCompleted, needs prefabs.)
	[Fact]
	public void CyclicEventsLoadedWithTheGameRunByTheirTimes()
	{
		string game = GameLoadAnswer();
		// Times are taken from the answer's ServerTime, not the local clock, so the events fall
		// where intended whatever the file holds. An hour is 3600000 ms.
		long now = long.Parse(Regex.Match(game, "\"ServerTime\":\\s*(\\d+)").Groups[1].Value), hour = 3600000;
		string events = "'CyclicEvents': [" + CyclicEvent("e1", "RAID_WIN", now - hour, now + hour) + "," + CyclicEvent("e2", "USE_ENERGY", now - 3 * hour, now - hour)
			+ "," + CyclicEvent("e3", "GAIN_MIGHT", now + hour, now + 2 * hour) + "]";
		// The replaced text must match the answer file exactly. If the file's spacing changes,
		// Replace does nothing and the events are never loaded.
		LoadGame(game.Replace("\"CyclicEvents\": []", J(events)));

		Assert.Equal(RankingWindow.MiscType.RAID_WIN, CyclicEventManager.FindCurrentEvent().Name);
		CyclicEventManager.CyclicData ended = CyclicEventManager.FindEvent(RankingWindow.MiscType.USE_ENERGY);
		// e2 ended an hour ago, but its RealEnd is two hours after End, so one hour is still left.
		Assert.True(ended.IsEnded() && !ended.IsRealEnded());
		Assert.False(CyclicEventManager.FindEvent(RankingWindow.MiscType.GAIN_MIGHT).IsStarted());
	}

	static string CyclicEvent(string id, string name, long start, long end)
	{
		// RealEnd is End plus 7200000 ms, two hours.
		return "{'_id':{'$oid':'" + id + "'},'Name':'" + name + "','Start':" + start + ",'End':" + end + ",'RealEnd':" + (end + 7200000) + "}";
	}

	// The load hands on the tutorial's progress, the achievements' levels and progress, the friends with a request each
	// way, the defense stars, the crafter's daily reward (taken: its indicator stays off) and the bonus events.
	[Fact]
	public void GameLoadHandsOnTutorialAchievementsFriendsDefenseStarsCrafterAndBonusEvents()
	{
		LockManager.CreateLocks();
		AchievementManager.CreateInstance();
		AchievementManager.Load(J("[{'ID':1,'RewardKey':'PREMIUM','ConditionKey':'PRIMARY_TOTAL','Levels':[{'RewardValue':5,'ConditionValue':2},{'RewardValue':9,'ConditionValue':10}]}]").toJsonArray());
		// "ID" appears only in the oid, so each Replace below gives one event b1 or b2, in that
		// order.
		string bonus = "{'_id':{'$oid':'ID'},'Start':1400000000000,'End':1600000000000,'Bonuses':{'StarBoost':3}}";
		LoadGame(GameLoadAnswer().Replace("\"Tutorial\": {}", J("'Tutorial': {'MAIN_TUTORIAL': 14}"))
			.Replace("\"Achievements\": {}", J("'Achievements': {'ID_1': {'Level': 1, 'Progress': 3}}"))
			.Replace("\"Friends\": []", J("'Friends': ['F1']")).Replace("\"FriendRequestsRecv\": {}", J("'FriendRequestsRecv': {'R1': 1}"))
			.Replace("\"FriendRequestsSend\": {}", J("'FriendRequestsSend': {'S1': 1}")).Replace("\"DefenseStars\": {}", J("'DefenseStars': {'1': 3, '2': 2}"))
			.Replace("\"BonusEvents\": []", J("'BonusEvents': [" + bonus.Replace("ID", "b1") + "," + bonus.Replace("ID", "b2") + "]")));

		Assert.Equal(14, TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL));
		Assert.Equal(new[] { 1, 3 }, new[] { AchievementManager.Find(1).CurrentLevel, AchievementManager.Find(1).GetCurrentProgress });
		Assert.True(FriendManager.IsFriend("F1") && FriendManager.IsRequestRecv("R1") && FriendManager.IsRequestSend("S1"));
		// Region 3 is not in DefenseStars, so it reads 0.
		Assert.Equal(new[] { 3, 2, 0 }, new[] { GameData.GetDefenseStars(1), GameData.GetDefenseStars(2), GameData.GetDefenseStars(3) });
		Assert.True(GameData.IsCrafterDailyCollected);
		Assert.Equal(new[] { "b1", "b2" }, BonusEventManager.GetAllData().Select(e => e.EventID));
	}

	// After the load the conditional layer's own hook runs: edit mode's sends the village's setup (SETUP_SET).
	[Fact]
	public void GameLoadRunsTheConditionalLayersHookWhichInEditModeSendsTheSetup()
	{
		Main.gameplayType = GameplayType.Edit;
		EditConditionalScript edit = new GameObject("Edit").AddComponent<EditConditionalScript>();
		edit.rangeToggle = Child<ToggleButtonScript>(edit.gameObject);
		GUIScript gui = new GameObject("GUI").AddComponent<GUIScript>();
		// the layer GUIScript's Awake keeps, built from a prefab that the project does not hold
		typeof(GUIScript).GetField("currentScript", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(gui, edit);

		LoadGame(GameLoadAnswer());

		Assert.Equal(SetupReferenceScript.activeSetup, Sent("SETUP_SET").GetInt("SETUP_ID"));
	}

	// A saved setup that lists a building no longer in the village is loaded without it: the setup is sent and the screen freed.
	[Fact]
	public void LoadingASetupWithAnUnknownBuildingEndsAndFreesTheScreen()
	{
		System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		Main.gameplayType = GameplayType.Edit;
		EditConditionalScript edit = new GameObject("Edit").AddComponent<EditConditionalScript>();
		edit.rangeToggle = Child<ToggleButtonScript>(edit.gameObject);
		edit.setups = new SetupReferenceScript[0];
		edit.ebpScript = new GameObject("EditBottomPanel").AddComponent<EditBottomPanelScript>();
		edit.ebpScript.stashContainer = new GameObject("Stash");
		// the stash as the panel's Start leaves it, empty
		typeof(EditBottomPanelScript).GetField("renderedStash", field).SetValue(edit.ebpScript, new System.Collections.Generic.Dictionary<Building.BUILDING_TYPE, EditBottomPanelScript.StashStructure>());
		GUIScript gui = new GameObject("GUI").AddComponent<GUIScript>();
		typeof(GUIScript).GetField("currentScript", field).SetValue(gui, edit);
		LoadGame(GameLoadAnswer());
		// The load's own hook sends SETUP_SET in edit mode, so those requests are dropped. That
		// leaves the SETUP_SET asserted below as the one LoadSetup sends.
		GameSparksServer.Requests.Clear();

		// ID_999 is not a building of the loaded village.
		edit.LoadSetup(Data("{'ID_999':{'x':5,'y':5,'Type':'BARRACKS'}}"), 1);
		RunFrames(10, 1f);

		Assert.NotNull(Sent("SETUP_SET"));
		var locks = (System.Collections.Generic.Queue<LockItem>)typeof(GlobalLock).GetField("allLocks", field).GetValue(Object.FindObjectOfType<GlobalLock>());
		// The setup's lock is found by its label.
		LockItem setupLock = locks.Single(l => l.text == Translate.Simple("Label.LoadingSetup", false));
		// The lock must be released even though a building was missing.
		Assert.False((bool)typeof(LockItem).GetField("locked", field).GetValue(setupLock));
	}

	// After the stand-in's own game load a farm of its village plants knowledge (PLANT_RESOURCES) and, grown, is
	// harvested (and replanted) by a tap on it; the server's answer to the harvest gives the amount.
	[Fact]
	public void FarmFromTheGameLoadPlantsAndIsHarvestedWhenGrown()
	{
		CacheManager.CreateInstance();
		CheatDetectionManager.Reset();
		VillageTests.Config(Building.BUILDING_TYPE.FARM, J("{'Time':0,'Cost':100,'Health':50,'ResourceGen':1,'TROPHIES':1,'KNOWLEDGE':1,'SILVER_DUST':1,'EVO_DUST':1}"));
		// the farm's flowers, its harvest bar and marker and the harvest's coin effect as their prefabs hold them
		FlowerController flowers = ResourceManager.LoadStatic(BuildingConfig.Load(Building.BUILDING_TYPE.FARM).prefabName).AddComponent<FlowerController>();
		flowers.containerPrimary = flowers.containerSecondary = flowers.containerTrophies = flowers.containerSilver = flowers.containerDivine = flowers.containerKnowledge = new GameObject("Flowers").transform;
		new GameObject("Flower").transform.parent = flowers.containerKnowledge;
		Prefab("GUI/Prefabs/HarvestBar").AddComponent<ProgressBarShaderScript>();
		GameObject marker = Prefab("GUI/Prefabs/FarmHarvestMarker");
		marker.AddComponent<FarmHarvestMarkerScript>().button = Child<ButtonScript>(marker);
		CoinScript coin = Prefab("FxPrefabs/coin_gain").AddComponent<CoinScript>();
		coin.symbol = coin.value = coin.gameObject.AddComponent<CatlikeCoding.TextBox.TextBox>();
		Prefab("FxPrefabs/coin_gain_m").AddComponent<TextBoxReference>().textbox = coin.symbol;
		ElementManager.Add("WorldGUI", new GameObject("WorldGUI"));
		ElementManager.Add("MiscFolder", new GameObject("Misc"));
		BuildingPrefab.Reset();
		WalkableManager.CreateInstance();
		UpdatableBuilding.Reset();
		LoadGame(GameLoadAnswer().Replace("\"MapData\": {}", J("'MapData': {'ID_3': {'Type': 'FARM', 'PosX': 5, 'PosY': 5, 'Level': 1, 'Upgrading': 0, 'StartTime': 0}}")));
		// The farm placed at 5,5 is looked up by the tile 6,6.
		Farm farm = (Farm)Map.GetBuilding(6, 6);
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		Answer("PLANT_RESOURCES", "{'STARTTIME':" + now + ",'HARVESTTIME':" + (now + 1000) + ",'AMMOUNT':0,'HARVESTED':'NOTHING'}");

		farm.ChangeResource(Farm.resourceType.KNOWLEDGE, true);
		RunFrames(4, 1f);
		Assert.Equal(Farm.resourceType.KNOWLEDGE, farm.GatheredResource);
		// HARVESTTIME is now plus 1000 ms, and EndTime is in seconds: now/1000 + 1.
		Assert.Equal(now / 1000 + 1, farm.EndTime);
		// The harvest time is wall-clock time, so the test waits up to 3000 ms of real time for it
		// instead of running frames.
		Assert.True(System.Threading.SpinWait.SpinUntil(() => Farm.CheckIfHarvestIsReady() == 0, 3000));
		// Set before the tap, so the harvest's request gets this answer: 7 gathered and a replant
		// ending 61 s from now.
		Answer("PLANT_RESOURCES", "{'STARTTIME':" + now + ",'HARVESTTIME':" + (now + 61000) + ",'AMMOUNT':7,'HARVESTED':'KNOWLEDGE'}");
		Map.SelectBuilding(6, 6);
		RunFrames(4, 1f);

		// One request for the first planting and one for the replant at harvest, both for the same
		// farm.
		Assert.Equal(new[] { "KNOWLEDGE ID_3", "KNOWLEDGE ID_3" }, GameSparksServer.Requests.Where(r => r.GetString("eventKey") == "PLANT_RESOURCES").Select(r => r.GetString("Resource") + " " + r.GetString("FarmUID")));
		Assert.Equal(7, GameData.ExperiencePool);
		// The replant's HARVESTTIME, 61 s ahead, leaves time on the farm.
		Assert.True(farm.TimeLeft > 0);
	}

	// The game's load as the village scene runs it, with its nick label and the managers that Main makes.
	static void LoadGame(string answer)
	{
		GameSparksServer.SetAnswer("GAME_LOAD", answer);
		// The load writes the player's nick into this label, so it must exist before the load.
		ElementManager.Add("Village.PlayerNick", Child<CatlikeCoding.TextBox.TextBox>(new GameObject("Village")).gameObject);
		ItemManager.Reset();
		QuestManager.CreateInstance();
		AttendanceManager.Reset();
		TutorialManager.CreatePermanentInstance();

		Request(GS_Events.LoadGame, 0);
		// Five frames let the queued load be sent, answered and handed to the managers.
		RunFrames(5, 1f);
	}
	#endregion
}
