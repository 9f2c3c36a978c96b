using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game modes and their server round trips: wild hunt, the attack on another player and the village view, arena,
// bosses and dungeons, uber mode (guild war) and the guild's maps, defense.
public class ModesTests : ModesTest
{
	// After a gameplay change the village scene is loaded again (a delayed call that the core's AutoUpdater runs);
	// there Main's constructor makes a new GS_Events and asks for the new gameplay's game: that request is returned.
	// Its answer (the battle itself) is another job's: unless the test gives one (and the scene's objects it needs), the server refuses it.
	static GSData LoadNextScene(string loadEventKey, System.Action createSceneObjects = null)
	{
		// With no scene objects to handle it, the battle's answer is made to fail so the test
		// stops at the request.
		if (createSceneObjects == null)
			GameSparksServer.SetError(loadEventKey, "{\"error\":\"refused\"}");
		// One 1 s frame lets the delayed call come due, the AutoUpdater runs it, and a further
		// frame lets the scene load finish before its name is checked.
		RunFrames(1, 1f);
		AutoUpdater.Update();
		RunFrames(1, 1f);
		Assert.Equal("VillageBuilder", SceneManager.GetActiveScene().name);
		// The scene's objects must exist before GS_Events is made and the game is asked for,
		// because the answer is handled at once.
		createSceneObjects?.Invoke();
		GS_Events.CreateInstance();
		SaveData.RequestLoadGameEvent();
		RunFrames(2, 1f);
		// Null when the request was never sent.
		return Sent(loadEventKey);
	}

	// Back from a pause of over 50 s in a battle, CoreScript resumes Main: the messages are pulled and the village is loaded again.
	// (The game times the pause with DateTime.Now, and Main's constructor needs prefabs that the project does not hold:
	// the test moves the pause's start a minute back and gives CoreScript the Main that its Start makes.)
	[Fact]
	public void ResumeAfterALongPausePullsMessagesAndReloadsTheVillage()
	{
		// An empty list lets the pull finish with nothing to deliver.
		Answer("PULL_MESSAGES", "[]");
		Main.gameplayType = GameplayType.Attack;
		IAPManager.isPurchased = false;
		CoreScript.wasStartedViaLoadingScene = true;
		CoreScript core = new GameObject("Core").AddComponent<CoreScript>();
		DelayDelegate.Create(); // after CoreScript's Awake, as Main's constructor
		// An uninitialized Main skips the constructor. CoreScript only needs a Main to resume.
		typeof(CoreScript).GetField("main", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(core, RuntimeHelpers.GetUninitializedObject(typeof(Main)));

		EngineLoop.SetPaused(true);
		// Set while paused, after pausing has stored its own start. Unpausing then sees about 60
		// s, which is over the 50 s limit.
		typeof(CoreScript).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(core, System.DateTime.Now.AddMinutes(-1).Ticks);
		EngineLoop.SetPaused(false);
		RunFrames(4, 1f);

		Assert.NotNull(Sent("PULL_MESSAGES"));
		// The resume goes back to the village, so the village's game load is what gets asked for.
		Assert.NotNull(LoadNextScene("GAME_LOAD"));
	}

	#region Wild hunt
	WildHuntWindow CreateWildHuntWindow()
	{
		GameObject go = new GameObject("WildHuntWindow");
		WildHuntWindow window = go.AddComponent<WildHuntWindow>();
		window.normalButton = Child<ButtonScript>(go);
		window.hardcoreButton = Child<ButtonScript>(go);
		window.ExecuteSafeStart();
		return window;
	}

	[Fact]
	public void WildHuntWithEnoughEntriesAsksTheServerAndGoesToTheHunt()
	{
		// Five entries against a cost of 2 for the hunt, so the entry check passes.
		LimitManager.Load(Data("{'Entries':5,'Max':5,'Cost':{'WILD_HUNT':2}}"), 0);
		GameData.miscData["WH_CNT"] = 2;
		// The UID becomes Main.PlayerID, which the next scene sends as ATTACK_PLAYER's ID.
		Answer("WILD_HUNT_BEGIN", "{'UID':'P9'}");

		CreateWildHuntWindow().normalButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal("Normal", Sent("WILD_HUNT_BEGIN").GetString("SubType"));
		Assert.Equal(GameplayType.Attack, Main.gameplayType);
		Assert.Equal(Main.COMBAT_TYPE.WILD_HUNT, Main.selectedType);
		Assert.Equal("P9", Main.PlayerID);
		Assert.Equal("P9", LoadNextScene("ATTACK_PLAYER").GetString("ID"));
	}

	// After the first hardcore hunt of the day, one costs 100 runes (premium) for each before it.
	[Fact]
	public void HardcoreHuntWithTooFewRunesOffersTheShopAndAsksNothing()
	{
		// Three hunts already played cost 3 × 100 = 300 runes, and 150 are held, so the shop is
		// offered instead.
		GameData.miscData["WH_HC_CNT"] = 3;
		GameData.LoadPremium(150);

		CreateWildHuntWindow().hardcoreButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal(Translate.Simple("Dialog.NoPremiumTitle"), NextMessage());
		Assert.Null(Sent("WILD_HUNT_BEGIN"));
		Assert.Equal(GameplayType.Village, Main.gameplayType);
	}

	[Fact]
	public void NextHuntStageSendsTheRetryAndTakesTheServersOpponentAndDifficulty()
	{
		// Diff sets the sub-type; the request's argument is sent as Try.
		Answer("WILD_HUNT_NEXT", "{'UID':'P4','Diff':'Hardcore'}");

		Request(GS_Events.WildHuntNext, 1);

		Assert.Equal(1, Sent("WILD_HUNT_NEXT").GetInt("Try"));
		Assert.Equal("P4", Main.PlayerID);
		Assert.Equal(GameplaySubType.Hardcore, Main.gameplaySubType);
		Assert.False(GameData.firstHunt);
	}

	[Fact]
	public void NextHuntStageWithoutAnOpponentShowsTheErrorAndStays()
	{
		Answer("WILD_HUNT_NEXT", "{}");

		Request(GS_Events.WildHuntNext);

		// Without a retry argument no Try is sent. An answer without a UID is the error case.
		Assert.Null(Sent("WILD_HUNT_NEXT").GetInt("Try"));
		Assert.Equal(Translate.Simple("Dialog.ErrorTitle"), NextMessage());
		Assert.Equal(GameplayType.Village, Main.gameplayType);
	}

	[Fact]
	public void SurrenderingTheHuntReturnsToTheVillageAndLoadsTheGame()
	{
		Main.gameplayType = GameplayType.Attack;
		Main.selectedType = Main.COMBAT_TYPE.WILD_HUNT;

		Request(GS_Events.WildHuntSurrender);

		Assert.NotNull(Sent("WILD_HUNT_SURRENDER"));
		Assert.Equal(GameplayType.Village, Main.gameplayType);
		// The surrender leaves the hunt for the village, so GAME_LOAD follows.
		Assert.NotNull(LoadNextScene("GAME_LOAD"));
	}
	#endregion

	#region Attack on another player and the village view
	[Fact]
	public void AttackCheckedAllOkAttacksThatPlayer()
	{
		Answer("ATTACK_CHECK", "{'Text':'AllOk'}");

		Request(GS_Events.AttackCheck, "P2");

		Assert.Equal("P2", Sent("ATTACK_CHECK").GetString("UID"));
		Assert.Equal(GameplayType.Attack, Main.gameplayType);
		Assert.Equal(Main.COMBAT_TYPE.RANKING, Main.selectedType);
		Assert.Equal("P2", LoadNextScene("ATTACK_PLAYER").GetString("ID"));
	}

	// A refused attack stays in the village; a revenge on the occupier is called off unless he is only shielded or online.
	[Theory]
	[InlineData("Shielded")]
	[InlineData("Online")]
	[InlineData("NotFound")]
	public void AttackRefusedByTheServerShowsWhyAndStaysInTheVillage(string text)
	{
		InvadersManager.Revenge = true;
		Answer("ATTACK_CHECK", "{'Text':'" + text + "'}");

		Request(GS_Events.AttackCheck, "P2");

		Assert.Equal(Translate.Simple("Dialog.AttackErrorTitle"), NextMessage());
		Assert.Equal(GameplayType.Village, Main.gameplayType);
		// Only an occupier who is Online or Shielded keeps the revenge pending.
		Assert.Equal(text == "Online" || text == "Shielded", InvadersManager.Revenge);
	}

	// A village viewed (a ranking's or a friend's) is loaded from the answer as the village's own: its owner's
	// resources (the game's own answer's form) and the hero that occupies it.
	[Fact]
	public void ViewedVillageLoadsTheOwnersResourcesAndInvader()
	{
		string village = GameLoadAnswer();
		// A distinct Primary value shows that the owner's resources came from this answer.
		village = Regex.Replace(village, "\"Primary\":\\s*\\d+", "\"Primary\": 4321");
		// The invader's keys are put before ServerTime, inside the same object, so the JSON stays
		// well formed.
		GameSparksServer.SetAnswer("VILLAGE_VIEW", village.Replace("\"ServerTime\"", "\"InvID\": \"P8\", \"InvN\": \"Olaf\", \"ServerTime\""));
		Request(GS_Events.ChangeGameplayType, GameplayType.View, "P3");
		Assert.Equal(GameplayType.View, Main.gameplayType);

		// The view scene writes the owner's name into this label.
		GSData sent = LoadNextScene("VILLAGE_VIEW", () => ElementManager.Add("View.UserName", Label(new GameObject("View")).gameObject));

		Assert.Equal("P3", sent.GetString("ID"));
		Assert.Equal(4321, GameData.VillageOwner.Primary);
		Assert.Equal("P8", InvadersManager.Instance.InvaderID);
		Assert.Equal("Olaf", InvadersManager.Instance.InvaderNick);
	}
	#endregion

	#region Arena
	ArenaEnemyScript CreateArenaEnemy(string json)
	{
		GameObject go = new GameObject("ArenaEnemy");
		ArenaEnemyScript enemy = go.AddComponent<ArenaEnemyScript>();
		enemy.nick = Label(go);
		enemy.attackLabel = Label(go);
		enemy.attackButton = Child<ButtonScript>(go);
		enemy.wrapPanel = Child<GUIWrapPanel>(go);
		enemy.noHeroes = new GameObject("NoHeroes");
		enemy.Initialize(null, new ArenaPlayerData(Data(json).BaseData));
		return enemy;
	}

	[Fact]
	public void AttackingAnArenaEnemyWithATeamGoesToTheArenaAndLoadsTheFight()
	{
		ArenaSettings.CreateInstance();
		// A hero in the arena team is what lets the attack go through.
		ArenaSettings.AddHeroToArenaTeam(2, 7);

		CreateArenaEnemy("{'ID':'P6','ELO':1200,'POS':3,'NICK':'Sigrid','HEROES':[]}").attackButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal(GameplayType.Arena, Main.gameplayType);
		Assert.Equal("P6", Main.PlayerID);
		Assert.Equal("P6", LoadNextScene("ARENA_LOAD").GetString("ID"));
	}

	[Fact]
	public void AttackingAnArenaEnemyWithoutATeamAsksForOne()
	{
		ArenaSettings.CreateInstance();

		CreateArenaEnemy("{'ID':'P6','ELO':1200,'POS':3,'NICK':'Sigrid','HEROES':[]}").attackButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal(Translate.Simple("ArenaWindow.Dialog.NoTeam.Title"), NextMessage());
		Assert.Equal(GameplayType.Village, Main.gameplayType);
	}

	#endregion

	#region Bosses and dungeons
	// BossWindow's attack: a boss is entered as a dungeon of type BOSS, its second chance paid with premium.
	[Fact]
	public void EnteringABossWithPremiumAsksForTheBossMapWithTheBossLimit()
	{
		DungeonHelper.RequestEnterDungeonEvent(DungeonHelper.MapName.BOSS2.ToString(), "BOSS", true, true, true, false, false);
		RunFrames(4, 1f);

		Assert.True(DungeonHelper.IsBossMode);
		GSData sent = LoadNextScene("ENTER_DUNGEON");
		Assert.Equal("BOSS2", sent.GetString("NAME"));
		Assert.Equal("BOSS", sent.GetString("LIMIT"));
		// BP is 1 only because the second chance is paid with premium.
		Assert.Equal(1, sent.GetInt("BP"));
	}

	[Fact]
	public void EnteringAHeroDungeonWithEnoughEntriesAsksForThatRoom()
	{
		CreateWindowFrame();
		// Four entries cover the room's cost of 3.
		LimitManager.Load(Data("{'Entries':4,'Max':5,'Cost':{'HERO_DUNGEON_2':3}}"), 0);
		DungeonSelectWindow window = new GameObject("DungeonSelectWindow").AddComponent<DungeonSelectWindow>();
		window.SelectedWorld = 2;

		// World 2, room 4 gives the ID Dungeon2R4.
		window.ClickEnterHeroDungeon(4);
		RunFrames(4, 1f);

		Assert.True(DungeonHelper.IsDungeon);
		Assert.Equal("Dungeon2R4", Main.DungeonID);
		GSData sent = LoadNextScene("ENTER_DUNGEON");
		Assert.Equal("Dungeon2R4", sent.GetString("NAME"));
		Assert.Equal("HERO_DUNGEON", sent.GetString("LIMIT"));
		// A hero dungeon sends no BP at all.
		Assert.Null(sent.GetInt("BP"));
	}

	// The player's dungeons come with the game: the score of each room, a room done when its score is above 0.
	[Fact]
	public void LoadedDungeonsTellWhichRoomsAreDoneAndUnloadForgetsThem()
	{
		// Score 3 is above 0, so the room is completed. Score 0 is visited but not completed.
		DungeonHelper.Load(Data("{'Dungeon1R1':3,'Dungeon1R2':0}").BaseData);

		Assert.True(DungeonHelper.WasDungeonCompleted("Dungeon1R1"));
		Assert.True(DungeonHelper.WasDungeonVisited("Dungeon1R2"));
		Assert.False(DungeonHelper.WasDungeonCompleted("Dungeon1R2"));
		Assert.Equal(3, DungeonHelper.GetDungeonScore("Dungeon1R1"));
		DungeonHelper.Unload();
		Assert.False(DungeonHelper.WasDungeonVisited("Dungeon1R1"));
	}

	// A blitz of several rooms (DungeonMapWindow's): each room won at once is sent as finished; the server's answer
	// gives its reward bottles, and the entries and premium left after paying for it.
	[Fact]
	public void BlitzedDungeonRoomSendsTheResultAndAppliesTheRewardAndCost()
	{
		BottleManager.GameSparks.LoadBottles(Data("{}").BaseData, 10);
		LimitManager.Load(Data("{'Entries':5,'Max':5}"), 0);
		GameData.LoadPremium(60);
		ElementManager.Add("BlitzDialog", new GameObject("BlitzDialog").AddComponent<BlitzDialog>().gameObject);
		// The answer's Limits and Premium replace the local ones: entries go from 5 to 2 and
		// premium from 60 to 45. They are not computed locally.
		Answer("FINISH_DUNGEON", "{'BR':{'PRIMARY_S':2},'XP':40,'ServerTime':0,'Limits':{'Entries':2,'Max':5},'Premium':45}");
		LockItem shield = GlobalLock.Create();

		Request(GS_Events.FinishDungeon, "Dungeon1R3", 0, 0, 3L, new System.Collections.Generic.List<int> { 5 }, 1f, shield,
			new System.Collections.Generic.Dictionary<string, object>(), new System.Collections.Generic.List<int>(), true, false, true, "1/2");

		GSData sent = Sent("FINISH_DUNGEON");
		Assert.Equal("Dungeon1R3", sent.GetString("ID"));
		Assert.Equal(1, sent.GetInt("BLITZ"));
		Assert.Equal(3, sent.GetInt("SCORE"));
		Assert.Equal(2, BottleManager.GetBottleStack(Bottle.PRIMARY_S));
		Assert.Equal(2, LimitManager.GetEntries());
		Assert.Equal(45, GameData.Premium);
	}
	#endregion

	#region Uber mode (guild war) and the guild's maps
	[Fact]
	public void EnteringTheGuildWarGoesToTheUberMap()
	{
		Answer("UBER_ENTER", "{'MapName':'UBER02','MapHash':1}");
		LockItem shield = GlobalLock.Create();

		Request(GS_Events.UberEnter, shield);

		Assert.NotNull(Sent("UBER_ENTER"));
		Assert.Equal(GameplayType.Attack, Main.gameplayType);
		Assert.Equal("UBER02", Main.DungeonID);
		Assert.Equal("UBER_MODE", Main.DungeonType);
		Assert.True(DungeonHelper.IsUberMode);
		Assert.Equal("UBER02", DungeonHelper.StoredUberData.GetString("MapName"));
		// The map comes from UBER_ENTER's answer, so the next scene sends no ENTER_DUNGEON.
		Assert.Null(LoadNextScene("ENTER_DUNGEON"));
	}

	// The guild war's window attacks with the player's uber party; with no hero of his in it, it asks for one first.
	[Fact]
	public void GuildWarAttackWithoutAPartyAsksForOneAndAsksNothing()
	{
		GameObject go = new GameObject("UberModeEnterWindow");
		UberModeEnterWindow window = go.AddComponent<UberModeEnterWindow>();
		window.lbRnaking = Child<CatlikeCoding.TextBox.TextBox>(go);
		window.attackButton = Child<ButtonScript>(go);
		window.partyButton = Child<ButtonScript>(go);
		window.rewardsInfoButton = Child<ButtonScript>(go);
		window.ExecuteSafeStart();

		window.attackButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal(Translate.Simple("PartySelector.NothingAvailable.Title"), NextMessage());
		Assert.Null(Sent("UBER_ENTER"));
	}

	[Fact]
	public void GuildWarAlreadyPlayedTodayIsRefused()
	{
		Answer("UBER_ENTER", "{'Played':1}");

		Request(GS_Events.UberEnter, GlobalLock.Create());

		Assert.Equal(Translate.Simple("Uber.EnterError.Title"), NextMessage());
		Assert.Equal(GameplayType.Village, Main.gameplayType);
	}

	// The guild's war on a map is chosen, then ends; a map whose dragon fell (state 100) counts as the guild's completed map.
	[Theory]
	[InlineData(100, true)]
	[InlineData(40, false)]
	public void GuildWarFinishedOnAMapCompletesItForTheGuild(int state, bool completed)
	{
		GameData.GuildCompletedMaps.Clear();
		// The selection must come first, because the finish is applied to the active map.
		Push("{'Type':'UBERSELECT','Active':'UBER01','UberStart':5000}");
		Assert.Equal("UBER01", GuildWindow.ActiveUber);

		Push("{'Type':'UBERFINISH','UberState':" + state + "}");

		// Only state 100 marks the map. State 40 leaves it absent or false.
		Assert.Equal(completed, GameData.GuildCompletedMaps.ContainsKey("UBER01") && GameData.GuildCompletedMaps["UBER01"]);
		Assert.Equal((float)state, GuildWindow.UberState);
	}

	[Fact]
	public void ClosingTheGuildWarClearsTheActiveMap()
	{
		GuildWindow.ActiveUber = "UBER03";
		GuildWindow.UberState = 30f;
		Answer("UBER_CLOSE", "{}");

		Request(GS_Events.UberClose);

		Assert.Null(GuildWindow.ActiveUber);
		// Closing resets the state along with the map.
		Assert.Equal(0f, GuildWindow.UberState);
	}
	#endregion

	#region Defense
	[Fact]
	public void DefenseOfARegionLoadsThatLevel()
	{
		DefenseManager.RunDefenseMode(DefenseManager.DEFENSE_LEVEL.DEFENSE_5);
		RunFrames(4, 1f);

		Assert.Equal(GameplayType.Defence, Main.gameplayType);
		Assert.Equal(DefenseManager.DEFENSE_LEVEL.DEFENSE_5, DefenseManager.CurrentLevel);
		// DEFENSE_5 is sent as LEVEL 5.
		Assert.Equal(5, LoadNextScene("DEFENSE_LOAD").GetInt("LEVEL"));
	}

	// A region's waves come with the server's metadata: each wave's units, a boss hero among them, and the XP and
	// bottles its waves may give.
	[Fact]
	public void DefenseRegionsWavesAreReadFromTheServersMetadata()
	{
		CacheManager.CreateInstance();
		// The save is bracketed by PreSave and PostSave. It must be read back by DeserializeCache
		// before DefenseConfig.Load can see it.
		CacheManager.PreSave();
		CacheManager.SaveConfigCache(J("{'DEFENSE_3':{'WavesRewards':[{'XP':[10,30],'BottlesNumber':1,'Bottles':['PRIMARY_S','SECONDARY_S']},"
			+ "{'XP':[20,50],'BottlesNumber':1,'Bottles':['PRIMARY_S']}],'Waves':[[{'UnitType':'VIKING','Levels':[1,2,0,0],'Quantity':6}],"
			+ "[{'UnitType':'WITCH','Levels':[2,2,2,2],'Quantity':3},{'UnitType':'HERO','HeroType':'DOMINATOR','Level':5,'SkillLevel':2,'TalentLevel':1,"
			+ "'IsBoss':true,'BossHealth':900,'BossDPS':40,'Quantity':1}]]}}").toJsonDict(), true);
		CacheManager.PostSave();

		CacheManager.DeserializeCache(DefenseManager.DEFENSE_LEVEL.DEFENSE_3);

		DefenseConfig config = DefenseConfig.Load(DefenseManager.DEFENSE_LEVEL.DEFENSE_3);
		Assert.Equal(2, config.waves.Length);
		Assert.Equal(6, config.waves[0].Single().quantity);
		Assert.Equal(new[] { 1, 2, 0, 0 }, config.waves[0].Single().levels);
		WaveHeroUnitConfig boss = (WaveHeroUnitConfig)config.waves[1].Single(u => u.unitType == Unit.UnitType.HERO);
		Assert.True(boss.isBoss);
		Assert.Equal(900, boss.bossHealth);
		Assert.Equal(HeroType.DOMINATOR, boss.heroType);
		// The XP ranges are summed over the waves: min 10 + 20 = 30, max 30 + 50 = 80.
		Assert.Equal(30, config.minXP);
		Assert.Equal(80, config.maxXP);
		// PRIMARY_S appears in both waves but only once here.
		Assert.Equal(new[] { Bottle.PRIMARY_S, Bottle.SECONDARY_S }, config.possibleRewards);
	}
	#endregion
}
