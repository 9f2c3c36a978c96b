using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using StoryboardSystem;
using StoryboardSystem.Common;
using StoryboardSystem.Storyboards.Gfx;
using StoryboardSystem.Storyboards.System;
using StoryboardSystem.Storyboards.Transform;
using Xunit;

public class CoreTests : GameTest
{
	// The start's first scenes: LauncherScript -> "LoadingScene" (its controllers and dialog window) logs in and asks GET_VERSION.
	static DialogWindow StartGame()
	{
		DialogWindow dialog = null;
		System.Action<Scene, LoadSceneMode> roots = (scene, mode) =>
		{
			if (scene.name == "LoadingScene")
			{
				new GameObject("GlobalController").AddComponent<GlobalController>();
				new GameObject("LoadingController").AddComponent<LoadingController>();
				dialog = CreateDialogWindow();
			}
		};
		SceneManager.sceneLoaded += roots;
		try
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			new GameObject("Launcher").AddComponent<LauncherScript>();
			RunFrames(10, 1f);
		}
		finally
		{
			SceneManager.sceneLoaded -= roots;
		}
		return dialog;
	}

	// The start: LauncherScript -> "LoadingScene" logs in, GET_VERSION takes this build (1.48.39, as the options show it)
	// -> "VillageBuilder"; there Main asks for the player's game.
	// (Main's constructor needs prefabs that the project does not hold, such as GUI/ReferenceDictionary:
	// the test makes the two calls of the constructor that load the game.)
	[Fact]
	public void StartLogsInThenLoadsThePlayersGame()
	{
		string answer = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "GameSparksAnswers", "GAME_LOAD.json"));
		answer = Regex.Replace(answer, "\"Primary\":\\s*\\d+", "\"Primary\": 1234");
		answer = Regex.Replace(answer, "\"MaxPrimary\":\\s*\\d+", "\"MaxPrimary\": 6000");
		answer = Regex.Replace(answer, "\"Premium\":\\s*\\d+", "\"Premium\": 77");
		GameSparksServer.SetAnswer("GAME_LOAD", answer);
		StartGame();

		Assert.Equal("1.48.39", VersionInfo.Load().ToServerString());
		Assert.NotNull(Sent("GET_VERSION"));
		Assert.Equal("VillageBuilder", SceneManager.GetActiveScene().name);
		Assert.Equal(LoadingController.LoadingStage.GAME_LOAD, LoadingController.CurrentLoadingStage);
		Assert.False(string.IsNullOrEmpty(GlobalController.Instance.UserID));

		GS_Events.CreateInstance();
		SaveData.RequestLoadGameEvent();
		RunFrames(5);

		GSData request = GameSparksServer.Requests.Single(r => r.GetString("eventKey") == "GAME_LOAD");
		Assert.Equal("EN", request.GetString("LANG"));
		Assert.Equal(1234, GameData.Player.Primary);
		Assert.Equal(6000, GameData.Player.PrimaryLimit);
		Assert.Equal(77, GameData.Premium);
	}

	// GET_VERSION answers a ban, or a newer required version: the game stops in "LoadingScene" with the ban or version dialog.
	[Theory]
	[InlineData("{'Info':{'REQUIRED_CLIENT_VERSION':'1.48.39','WAIT_FOR_MARKET':false,'BAN':-1}}", "Dialog.BanTitle")]
	[InlineData("{'Info':{'REQUIRED_CLIENT_VERSION':'1.49.40','WAIT_FOR_MARKET':false}}", "Dialog.MaintenanceTitle")]
	public void VersionCheckStopsABanOrAnOldVersionWithItsDialog(string answer, string title)
	{
		GameSparksServer.SetAnswer("GET_VERSION", J(answer));
		DialogWindow dialog = StartGame();
		dialog.AutoUpdate();

		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
		Assert.Equal(Translate.Simple(title), dialog.title.TextBox.GetCurrentText());
	}

	// A storyboard saved with its definition (OnBeforeSerialize), loaded back when played, scales its target over the frames.
	[Fact]
	public void SavedStoryboardIsLoadedAndScalesItsTargetOverFrames()
	{
		GameObject target = new GameObject("Target");
		StoryboardDefinition definition = new StoryboardDefinition(typeof(Storyboard_Scale));
		definition.Properties.Set("DurationMS", 300.0);
		definition.Properties.Set("ValueScale", new Vector3(1f, 2f, 3f));
		definition.Properties.Set("StartValue", new Storyboard_StartValue<Vector3> { Const = true, StartValue = Vector3.one });
		definition.OnBeforeSerialize();
		definition.Properties = new PolyPropertiesCollection();

		definition.Play(target);
		RunFrames(3, 0.05f);
		float halfway = target.transform.localScale.y;
		RunFrames(10, 0.05f);

		Assert.InRange(halfway, 1.2f, 2.8f);
		Assert.Equal(new Vector3(2f, 3f, 4f), target.transform.localScale);
		Assert.False(definition.IsRunning);
	}

	// A colour storyboard eases from the renderer's colour along its saved custom curve, which stops halfway to the target.
	[Fact]
	public void ColourStoryboardFollowsItsSavedCurveFromTheRenderersColour()
	{
		GameObject target = new GameObject("Target");
		SpriteRenderer sprite = target.AddComponent<SpriteRenderer>();
		sprite.color = Color.white;
		StoryboardDefinition definition = new StoryboardDefinition(typeof(Storyboard_Color));
		definition.Properties.Set("DurationMS", 400.0);
		definition.Properties.Set("TargetColor", Color.black);
		definition.Properties.Set("Transformation", new Storyboard_ValueTransformation { EasingType = en_EasingTypes.Custom, CustomCurve = AnimationCurve.Linear(0f, 0f, 2f, 0.5f) });
		definition.OnBeforeSerialize();

		definition.Play(target);
		RunFrames(15, 0.05f);

		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), sprite.color);
	}

	// A storyboard made from its type and played unsaved keeps that type; one run in Update, as a Multi is, is pooled by the core once done.
	[Fact]
	public void UnsavedStoryboardKeepsItsTypeAndIsPooledOnceDoneInUpdate()
	{
		StoryboardDefinition definition = new StoryboardDefinition(typeof(Storyboard_Multi));

		definition.Play(new GameObject("Master"));
		Storyboard played = definition.StoryboardInstance;
		RunFrames(3);

		Assert.IsType<Storyboard_Multi>(played);
		Assert.Null(played.Master);
	}

	// A storyboard's GameObject property is saved as a reference of its definition and found again when played.
	[Fact]
	public void SpawnStoryboardFindsItsSavedObjectReference()
	{
		GameObject master = new GameObject("Master");
		GameObject spawned = new GameObject("Spark");
		StoryboardDefinition definition = new StoryboardDefinition(typeof(Storyboard_Spawn));
		definition.Properties.DefaultReferencesHost = definition;
		definition.Properties.Set("Object", spawned);
		definition.OnBeforeSerialize();

		definition.Play(master);
		RunFrames(3);

		Assert.Equal(1, master.transform.childCount);
		Assert.StartsWith("Spark", master.transform.GetChild(0).name);
	}

	// Runs frames as CoreScript does: each one updates the AutoUpdater's managers (EasingManager, DelayDelegate).
	static void RunCoreFrames(int count, float delta)
	{
		for (int i = 0; i < count; i++)
		{
			RunFrames(1, delta);
			AutoUpdater.Update();
		}
	}

	// An easing queue, as the chat's icon uses it: grow, then shrink back, then the call queued after them.
	[Fact]
	public void QueuedEasingsRunInTurnAndCallBackAtTheEnd()
	{
		AutoUpdater.Create();
		EasingManager.Create();
		GameObject icon = new GameObject("Icon");
		int calls = 0;
		ulong grow = EasingManager.Add(SpecialMath.EasingLerp, icon, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 2f * Vector3.one, 0.3f);
		ulong shrink = EasingManager.AddAfter(grow, SpecialMath.EasingQuadOut, icon, EasingManager.EasingTargetVector3.SCALE, 2f * Vector3.one, Vector3.one, 0.3f);
		EasingManager.AddAfter(shrink, icon, () => calls++);

		RunCoreFrames(5, 0.05f);
		Assert.Equal(1f + 0.25f / 0.3f, icon.transform.localScale.x, 3);
		Assert.Equal(0, calls);

		RunCoreFrames(9, 0.05f);
		Assert.Equal(Vector3.one, icon.transform.localScale);
		Assert.Equal(1, calls);
		Assert.False(EasingManager.IsObjectEased(icon));
	}

	// The queued call is dropped when its object is destroyed before its turn.
	[Fact]
	public void QueuedEasingCallIsSkippedWhenItsObjectIsDestroyed()
	{
		AutoUpdater.Create();
		EasingManager.Create();
		GameObject icon = new GameObject("Icon");
		int calls = 0;
		ulong grow = EasingManager.Add(SpecialMath.EasingLerp, icon, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 2f * Vector3.one, 0.2f);
		EasingManager.AddAfter(grow, icon, () => calls++);

		RunCoreFrames(2, 0.05f);
		Object.Destroy(icon);
		RunCoreFrames(8, 0.05f);

		Assert.Equal(0, calls);
		Assert.False(EasingManager.Exists(grow));
	}

	// A queued call that starts an easing of another object, and the easing queued after one whose object is destroyed, both run.
	[Fact]
	public void EasingsQueuedOnOtherObjectsRunWhateverHappensBeforeThem()
	{
		AutoUpdater.Create();
		EasingManager.Create();
		GameObject icon = new GameObject("Icon"), badge = new GameObject("Badge"), doomed = new GameObject("Doomed"), follower = new GameObject("Follower");
		ulong grow = EasingManager.Add(SpecialMath.EasingLerp, icon, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 2f * Vector3.one, 0.1f);
		EasingManager.AddAfter(grow, icon, () => EasingManager.Add(SpecialMath.EasingLerp, badge, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 3f * Vector3.one, 0.1f));
		ulong fade = EasingManager.Add(SpecialMath.EasingLerp, doomed, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 2f * Vector3.one, 0.5f);
		EasingManager.AddAfter(fade, SpecialMath.EasingLerp, follower, EasingManager.EasingTargetVector3.SCALE, Vector3.one, 3f * Vector3.one, 0.1f);

		RunCoreFrames(2, 0.05f);
		Object.Destroy(doomed);
		RunCoreFrames(8, 0.05f);

		Assert.Equal(3f * Vector3.one, badge.transform.localScale);
		Assert.Equal(3f * Vector3.one, follower.transform.localScale);
	}

	// A delayed call runs once its time is up, and a cancelled one never runs.
	[Fact]
	public void DelayedCallRunsAfterItsTimeAndCancelledOneDoesNot()
	{
		AutoUpdater.Create();
		DelayDelegate.Create();
		int runs = 0, cancelledRuns = 0;
		DelayDelegate.Add(0.5f, () => runs++);
		ulong cancelled = DelayDelegate.Add(0.2f, () => cancelledRuns++);
		DelayDelegate.Cancel(cancelled);

		RunCoreFrames(4, 0.1f);
		Assert.Equal(0, runs);
		RunCoreFrames(5, 0.1f);

		Assert.Equal(1, runs);
		Assert.Equal(0, cancelledRuns);
	}

	// The first start picks the device's language, keeps it in PlayerPrefs, and the texts come from its file.
	[Fact]
	public void LanguageIsChosenKeptAndTranslates()
	{
		new GameObject("GlobalController").AddComponent<GlobalController>();
		Translate.InitTimeTranslation();

		Assert.Equal("EN", PlayerPrefs.GetString(GlobalController.LANGUAGE_PREFS));
		Assert.Equal("EN", GlobalController.SelectedLangCode);
		Assert.Equal("Day 3", Translate.WithParams("DailyReward.Day", 3));
		Assert.Equal("1d 2h 3m", 93780.Format());
	}

	// The options' music and sound toggles keep their choice in PlayerPrefs, and the sound manager follows it.
	[Fact]
	public void MusicAndSoundOptionsAreKeptAndFollowed()
	{
		SoundManager sound = SoundManager.Instance;
		sound.CheckMusic();
		AudioSource music = sound.transform.Find("Music").GetComponent<AudioSource>();
		AudioSource effects = sound.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);

		sound.MusicOn = false;
		sound.SoundOn = false;
		SoundManager.PlaySound(SoundName.ACHIEVEMENT_COLLECT);

		Assert.False(music.isPlaying);
		Assert.False(effects.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicOn"));
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));

		sound.SoundOn = true;
		SoundManager.PlaySound(SoundName.ACHIEVEMENT_COLLECT);
		Assert.True(effects.isPlaying);
	}

	// An error logged through Log is kept, counted for the bug report button, and the report the player sends holds it.
	[Fact]
	public void BugReportHoldsTheLoggedErrors()
	{
		string reports = Path.Combine(Application.persistentDataPath, "BugReports");
		if (Directory.Exists(reports))
			Directory.Delete(reports, true);
		uint errorsBefore = LogOld.GetCriticalCount();

		Log.Msg("Village loaded");
		Log.Error("Building 7 lost its worker");
		LogReporter.SendLog("[Player] 1 Error(s)", "the worker vanished");

		Assert.Equal(errorsBefore + 1, LogOld.GetCriticalCount());
		Assert.Contains(LogCore.LogStack, e => e.Message == "Building 7 lost its worker" && e.Type == LogType.Error);
		string report = File.ReadAllText(Directory.GetFiles(reports).Single());
		Assert.Contains("the worker vanished", report);
		Assert.Contains("Building 7 lost its worker", report);
	}

	// The server's metadata answer is saved into the cache, from which the spell's config is read.
	[Fact]
	public void MetadataAnswerFillsTheCacheThatConfigsAreReadFrom()
	{
		GameSparksServer.SetAnswer("GET_METADATA", "{\"DATA\":{\"Success\":{\"Metadata\":[{\"BALLISTA\":{\"Levels\":["
			+ "{\"Cost\":10,\"UpgradeCost\":0,\"UpgradeTime\":0,\"Effect\":100,\"Unlock\":1},"
			+ "{\"Cost\":15,\"UpgradeCost\":500,\"UpgradeTime\":3600,\"Effect\":150,\"Unlock\":3}]}}]}}}");
		new GameObject("GlobalController").AddComponent<GlobalController>();
		ElementManager.Create();
		ElementManager.Add("SyncEventShield", new GameObject("SyncEventShield").AddComponent<ServerSyncScript>().gameObject);
		CacheManager.CreateInstance();

		GS_Events.RequestEvent(GS_Events.GetMetaData, new List<string> { "BALLISTA" }, "Loading", true, false);
		RunFrames(10);
		CacheManager.DeserializeCache(MagicManager.MAGIC_TYPE.BALLISTA);

		GSData request = GameSparksServer.Requests.Single(r => r.GetString("eventKey") == "GET_METADATA");
		Assert.Equal(new List<string> { "BALLISTA" }, request.GetStringList("KEYS"));
		MagicLevelConfig level2 = MagicConfig.Load(MagicManager.MAGIC_TYPE.BALLISTA).levels[1];
		Assert.Equal(500, level2.upgradeCost);
		Assert.Equal(3600, level2.upgradeTime);
		Assert.Equal(3, level2.unlockLevel);
		Assert.Contains("UpgradeTime", CacheManager.LoadConfigCache("BALLISTA"));
	}

	// A misc config that the server sends again is read anew from the cache.
	[Fact]
	public void MiscConfigSavedAgainIsReadAnew()
	{
		CacheManager.CreateInstance();
		foreach (int cost in new[] { 5, 9 })
		{
			CacheManager.PreSave();
			CacheManager.SaveConfigCache(J("{'EVO_COST':{'T1':" + cost + "}}").toJsonDict(), true);
			CacheManager.PostSave();
			Assert.Equal(cost.ToString(), CacheManager.ReadMisc(MiscCache.EVO_COST)["T1"].ToString());
		}
	}

	// The options' notifications dialog: a toggle turned off keeps its notification from being queued, turned on again lets it be.
	[Fact]
	public void NotificationTogglesAreKeptAndCanQueuePushFollows()
	{
		new GameObject("GlobalController").AddComponent<GlobalController>();
		GameObject go = new GameObject("NotificationsDialog");
		NotificationsDialogScript dialog = go.AddComponent<NotificationsDialogScript>();
		dialog.closeButton = Child<ButtonScript>(go);
		dialog.titleLabel = Child<CatlikeCoding.TextBox.TextBox>(go);
		GUIStackPanel list = Child<GUIStackPanel>(go);
		dialog.scrollBehav = list.gameObject.AddComponent<GUIScrollBehaviour>();
		dialog.firstNotificationObject = new GameObject("Notification");
		dialog.firstNotificationObject.transform.parent = list.transform;
		ToggleButtonScript toggle = Child<ToggleButtonScript>(dialog.firstNotificationObject);
		toggle.gameObject.AddComponent<SpriteRenderer>();
		toggle.gameObject.AddComponent<BoxCollider2D>();
		toggle.toggleOffSprite = Resources.Load<Sprite>("GUI/ToggleOff");
		Child<TextBoxWidthScript>(dialog.firstNotificationObject).TextBox = Child<CatlikeCoding.TextBox.TextBox>(dialog.firstNotificationObject);
		dialog.Initialize();
		go.SetActive(true);
		ToggleButtonScript building = list.transform.Find(NotificationsDialogScript.KEY_BUILDING).GetComponentInChildren<ToggleButtonScript>();
		ToggleButtonScript storage = list.transform.Find(NotificationsDialogScript.KEY_STORAGE).GetComponentInChildren<ToggleButtonScript>();

		building.OnClickMethod();
		storage.OnClickMethod();
		Assert.False(NotificationsDialogScript.CanQueuePush(NotificationsDialogScript.KEY_BUILDING));
		Assert.False(NotificationsDialogScript.CanQueuePush(NotificationsDialogScript.KEY_STORAGE));

		building.OnClickMethod();
		Assert.True(NotificationsDialogScript.CanQueuePush(NotificationsDialogScript.KEY_BUILDING));
		Assert.False(NotificationsDialogScript.CanQueuePush(NotificationsDialogScript.KEY_STORAGE));
	}
}
