/*
 * Keeps a single manager for the game's GUI windows: it shows one window at a time inside a shared
 * frame and records a back-navigation history of the windows it replaced. Awake picks prefabs for
 * the current gameplay type. Some are built over several frames by a time-sliced coroutine, and
 * others are built the first time they are opened. OpenWindow closes the current window, which
 * pushes it onto the history stack, then shows and animates the new one. CloseWindow and
 * OpenPreviousWindow use the same stack, and a stored close callback runs the teardown at most
 * once, either at once or when the close easing ends. Nearly every static member reads the private
 * singleton, so Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using JalleRia.Console;

public class WindowManager : MonoBehaviour
{
	/// <summary>
	/// Durations passed to EasingManager for the two open stages and the single close stage.
	/// </summary>
	private const float DURATION_IN = 0.1f;
	private const float DURATION_OUT = 0.2f;
	private const float DURATION_CLOSE = 0.15f;

    /// <summary>
    /// Window now shown. NONE when nothing is open, and CloseWindow sets it back to NONE before any
    /// teardown runs.
    /// </summary>
    private WindowType              currentWindow;
    /// <summary>
    /// Back-navigation history; the top is the window most recently replaced by OpenWindow with
    /// pushToHistory set.
    /// </summary>
    private Stack<WindowType>       closedWindowStack;
    /// <summary>
    /// Copy of the history taken by SnapshotStack; null when no snapshot is pending.
    /// </summary>
    private Stack<WindowType>       stackSnapshot;
	/// <summary>
	/// Starts as an empty delegate so the close-easing callback can invoke it without a null check.
	/// </summary>
	private event SimpleDelegate    onCloseAnimationFinish = () => { };

    /// <summary>
    /// Window types whose prefab is not built yet, mapped to the prefab name; each entry is removed
    /// the first time it is built.
    /// </summary>
    private Dictionary<WindowType, string> loadOnDemand;
    /// <summary>
    /// Set by OnGameLoadCompleted so windows built later can still receive the game-load step.
    /// </summary>
    private bool gameLoadIsCompleted = false;
    /// <summary>
    /// Easing id returned for the frame's last open or close stage; IsAnimating is true while that
    /// easing still exists.
    /// </summary>
    private ulong animationID;
    /// <summary>
    /// Set to 2 by OpenWindow and lowered by one per Update call, so RequestsMaterialUpdate stays
    /// true for two calls.
    /// </summary>
    private static int RequestMaterialUpdateIterator = 0;
    /// <summary>
    /// Pending teardown of the last closed window; FinishCloseAnimaton runs it and clears it so it
    /// never runs twice.
    /// </summary>
    private SimpleDelegate closeAnimation = null;
    /// <summary>
    /// Becomes true only at the end of InitialCoroutine.
    /// </summary>
    private bool isCoroutineFinished = false;
    /// <summary>
    /// When true before Awake, no prefabs are built and the coroutine never starts, so
    /// IsLoadingFinished stays false and queued ready callbacks never fire.
    /// </summary>
    public static bool DevHaltCreate = false;

	/// <summary>
	/// Static wrapper over the instance event; subscribing needs the instance to exist. Subscribers
	/// fire when a non-replacing close finishes its easing.
	/// </summary>
	public static event SimpleDelegate OnCloseAnimationFinish {
		add { instance.onCloseAnimationFinish += value; }
		remove { instance.onCloseAnimationFinish -= value; }
	}

	/// <summary>
	/// Assigned in Awake; the static API reads it without null checks except in Exists and
	/// IsAnimating.
	/// </summary>
	private static WindowManager instance = null;
	/// <summary>
	/// Callbacks queued by ExecuteWhenAllWindowsAreReady; fired once by InitialCoroutine and then
	/// cleared.
	/// </summary>
	private event SimpleDelegate OnLoadingCoroutineEnd;

	#region Properties
	public static WindowType CurrentWindow { get { return instance.currentWindow; } }
	public static bool Exists { get { return instance != null; } }
    /// <summary>
    /// False when no manager exists, even if an easing id was stored earlier.
    /// </summary>
    public static bool IsAnimating { get { return instance != null && EasingManager.Exists(instance.animationID); } }
    /// <summary>
    /// True for the first two Update calls after a window opens.
    /// </summary>
    public static bool RequestsMaterialUpdate { get { return RequestMaterialUpdateIterator > 0; } }
    /// <summary>
    /// Reads the x scale of the shared frame, which the open and close easings animate; it is 1
    /// when no frame exists.
    /// </summary>
    public static float GetAnimatedScale { get { return GenericWindowPrefabProperties.Instance == null ? 1f : GenericWindowPrefabProperties.Instance.gameObject.transform.localScale.x; } }
	#endregion Properties

	#region Public methods
	/// <summary>
	/// Windows are registered with ElementManager under "WindowType." plus the enum name, for
	/// example "WindowType.SHOP". Other lookups in this class follow the same rule.
	/// </summary>
	public static T GetCurrent<T>() where T : Component
	{
		return ElementManager.Get<T>("WindowType." + CurrentWindow.ToString());
	}
	#endregion Public methods

	#region Private methods
	/// <summary>
	/// Instantiates a window prefab inactive, parented under the manager at zero local position,
	/// and activates its managed elements. The prefab must carry both ManagedElement and
	/// GenericWindow components. ExecuteSafeStart is left to the caller.
	/// </summary>
	private GenericWindow PrepareWindow(string file)
	{
        GameObject genericInstance = Instantiate(ResourceManager.GetResource("GUI/Prefabs/" + file)) as GameObject;
		genericInstance.SetActive(false);
		genericInstance.transform.parent = transform;
		genericInstance.transform.localPosition = StaticDefinition.Vector3Zero;
		genericInstance.GetComponent<ManagedElement>().ManualActivation();
		GUIScript.RecursiveActivation(genericInstance.transform);
		return genericInstance.GetComponent<GenericWindow>();
	}

	/// <summary>
	/// Same as PrepareWindow for non-window prefabs, but a missing ManagedElement is tolerated and
	/// nothing is returned.
	/// </summary>
	private void PrepareOtherPrefab(string file)
	{
        GameObject go = Instantiate(ResourceManager.LoadStatic("GUI/Prefabs/" + file)) as GameObject;
		ManagedElement me = go.GetComponent<ManagedElement>();
		go.SetActive(false);
		go.transform.parent = transform;
		go.transform.localPosition = StaticDefinition.Vector3Zero;
		if (me != null)
		{
			me.ManualActivation();
		}
		GUIScript.RecursiveActivation(go.transform);
	}
	#endregion Private methods

	#region Unity methods

	/// <summary>
	/// Everything before the DevHaltCreate check always runs, so the singleton, the empty history
	/// and NONE as the current window exist even when creation is halted.
	/// </summary>
	private void Awake()
	{
		DebugCore.RegisterPage(new DebugConsolePage());
		closedWindowStack = new Stack<WindowType>();
		instance = this;
		currentWindow = WindowType.NONE;
        if (DevHaltCreate)
            return;

		List<string> prepareOtherList = new List<string>();
		List<string> prepareWindowList = new List<string>();
        loadOnDemand = new Dictionary<WindowType, string>();

		// The shared frame that every window is shown inside; it is prepared in every gameplay
		// type.
		prepareOtherList.Add("GenericWindow");

        AddToLoadOnDemand(WindowType.MAGIC, "MagicWindow");
        AddToLoadOnDemand(WindowType.CAPTCHA, "CaptchaWindow");
        // Dictionary.Add throws on a repeated key, so each WindowType may be registered here only
        // once.
        if (Main.gameplayType == GameplayType.Village)
        {
            AddToLoadOnDemand(WindowType.ATTACK, "AttackWindow");
            AddToLoadOnDemand(WindowType.DEFENSE, "DefenseWindow");
            AddToLoadOnDemand(WindowType.DEFENSE_SELECT, "DefenseSelect");
            AddToLoadOnDemand(WindowType.DUNGEON, "DungeonWindow");
            AddToLoadOnDemand(WindowType.DUNGEON_SELECT, "DungeonSelectWindow");
            AddToLoadOnDemand(WindowType.WILD_HUNT, "WildHuntWindow");
            AddToLoadOnDemand(WindowType.DEFENSE_WORLDS, "DefenseWorldsWindow");
			AddToLoadOnDemand(WindowType.BOSS, "BossWindow");
			prepareOtherList.Add("EventTimer");
            AddToLoadOnDemand(WindowType.MAP_DEFENSE, "DefenseMapWindow");
            AddToLoadOnDemand(WindowType.MAP_DUNGEON, "DungeonMapWindow");
            AddToLoadOnDemand(WindowType.HERO_FOR_RUNES, "HeroForRunesWindow");
            AddToLoadOnDemand(WindowType.OFFERS_SHOP, "SpecialOfferShopWindow");
            AddToLoadOnDemand(WindowType.SPECIAL_OFFER, "SpecialOfferPopup");
			AddToLoadOnDemand(WindowType.HERO_LIST, "HeroListWindow");
			prepareWindowList.Add("HeroWindow");
			AddToLoadOnDemand(WindowType.ITEM_CRAFTING, "ItemCraftingWindow");
			AddToLoadOnDemand(WindowType.HERO_CALC, "HeroCalcWindow");
            AddToLoadOnDemand(WindowType.MERCENARY_RECRUIT, "MercenaryRecruitWindow");
            AddToLoadOnDemand(WindowType.MERCENARY_DETAILS, "MercenaryDetailsWindow");
			AddToLoadOnDemand(WindowType.CHOOSE_HERO, "ChooseHeroWindow");
			prepareOtherList.Add("GuildTopPanel");
			AddToLoadOnDemand(WindowType.GUILD_APP, "GuildApplicationsWindow");
			AddToLoadOnDemand(WindowType.GUILD_UPGRADES, "GuildUpgradesWindow");
            AddToLoadOnDemand(WindowType.UBER_MODE_SELECTWINDOW, "UberModeSelectWindow");
            AddToLoadOnDemand(WindowType.UBER_MODE_ENTER_WINDOW, "UberModeEnterWindow");
            AddToLoadOnDemand(WindowType.UBER_MODE_SUMMARY_WINDOW, "UberModeSummaryWindow");
			prepareOtherList.Add("RankingPanel");
			AddToLoadOnDemand(WindowType.RANKING, "RankingWindow");
			prepareOtherList.Add("BottlePanel");
			AddToLoadOnDemand(WindowType.PARTY_SELECTOR, "PartySelectorWindow");
			AddToLoadOnDemand(WindowType.HIRE, "HireWindow");
			AddToLoadOnDemand(WindowType.INFO, "InfoWindow");
			AddToLoadOnDemand(WindowType.MAGIC_DETAILS, "MagicDetailsWindow");
			AddToLoadOnDemand(WindowType.DAILY, "DailyRewardsWindow");
            AddToLoadOnDemand(WindowType.ATTENDANCE, "AttendanceRewardsWindow");
            prepareOtherList.Add("DailyPanel");
			AddToLoadOnDemand(WindowType.OPTIONS, "OptionsWindow");
			prepareWindowList.Add("ShopWindow");
			AddToLoadOnDemand(WindowType.ACHIEVEMENT, "AchievementWindow");
			AddToLoadOnDemand(WindowType.UNITINFO, "UnitInfoWindow");
			AddToLoadOnDemand(WindowType.BOTTLES, "BottleWindow");
			AddToLoadOnDemand(WindowType.MAILBOX, "MailboxWindow");
			prepareWindowList.Add("GuildWindow");
			AddToLoadOnDemand(WindowType.TRAINING_DETAILS, "TrainingDetailsWindow");
            AddToLoadOnDemand(WindowType.BUILDING_UPGRADE, "BuildingUpgradeWindow");
            AddToLoadOnDemand(WindowType.PROMOCODES, "PromoCodesWindow");
            AddToLoadOnDemand(WindowType.LEGAL_INFO, "LegalInfoWindow");
            prepareOtherList.Add("OptionsPanel");
            AddToLoadOnDemand(WindowType.QUICKUPGRADE, "QuickUpgradeWindow");
			AddToLoadOnDemand(WindowType.QUESTS, "QuestWindow");
			AddToLoadOnDemand(WindowType.QUEST_DETAILS, "QuestDetailsWindow");
			AddToLoadOnDemand(WindowType.QUEST_STATUS, "QuestStatusWindow");
			AddToLoadOnDemand(WindowType.AD, "AdWindow");
			AddToLoadOnDemand(WindowType.INFLUENCES, "InfluencesWindow");
            AddToLoadOnDemand(WindowType.TASKS, "TasksWindow");
            AddToLoadOnDemand(WindowType.ARENA, "ArenaWindow");
            AddToLoadOnDemand(WindowType.ARENA_TEAM_SELECTOR, "ArenaTeamSelectorWindow");
            AddToLoadOnDemand(WindowType.REWARDS, "RewardsWindow");
            prepareOtherList.Add("BlitzDialog");
            AddToLoadOnDemand(WindowType.ITEM_SHOP, "ItemShopWindow");
            AddToLoadOnDemand(WindowType.VALHALLA, "ValhallaWindow");
            AddToLoadOnDemand(WindowType.TRANSFORM_COLLECTABLES, "TransformCollectablesWindow");
            AddToLoadOnDemand(WindowType.EVENT_INFO, "EventInfoWindow");
			AddToLoadOnDemand(WindowType.TASK_DESCRIPTION, "TaskDescriptionWindow");
            AddToLoadOnDemand(WindowType.PLANT_RESOURCES, "PlantWindow");
		}
        // Arena and combat modes register no on-demand windows; their windows are built eagerly
        // instead.
        if(Main.gameplayType == GameplayType.Arena) {
            prepareWindowList.Add("ArenaWindow");
            prepareWindowList.Add("SummaryWindow");
        }
		if (Main.gameplayType == GameplayType.Attack || Main.gameplayType == GameplayType.Defence) {
            prepareWindowList.Add("SummaryWindow");
        }
        // Chat and friend list windows are built eagerly in every gameplay type.
        prepareWindowList.Add("ChatWindow");

        prepareWindowList.Add("FriendlistWindow");
        // Building continues across frames; windows registered here are usable only after
        // IsLoadingFinished becomes true.
        StartCoroutine(InitialCoroutine(prepareOtherList, prepareWindowList));
	}
    /// <summary>
    /// Records a prefab to build the first time its window type is opened.
    /// </summary>
    private void AddToLoadOnDemand(WindowType windowType, string prefabName) {
        loadOnDemand.Add(windowType, prefabName);
    }

    /// <summary>
    /// Does nothing if the type is not registered or was already built. Otherwise it builds and
    /// starts the window, and also runs the game-load step when OnGameLoadCompleted has already
    /// passed over the existing windows.
    /// </summary>
    public static void ExecuteLoadOnDemand(WindowType windowType) { 
        if (instance.loadOnDemand.ContainsKey(windowType)) {
            string prefabName = instance.loadOnDemand[windowType];
            instance.loadOnDemand.Remove(windowType);
            GenericWindow instanceOfPrefab = instance.PrepareWindow(prefabName);
            instanceOfPrefab.ExecuteSafeStart();
            if (instance.gameLoadIsCompleted) {
                instanceOfPrefab.ExecuteSafeGameLoad();
            }
        }
    }

	/// <summary>
	/// Builds every non-window prefab, then every listed window, then starts each window. So
	/// ExecuteSafeStart runs only after all eagerly listed windows exist.
	/// </summary>
	private IEnumerator InitialCoroutine(List<string> prepareOtherList, List<string> prepareWindowList)
	{
        // A transparent, textless lock is held for the whole build and released only at the end.
        LockItem gwShield = GlobalLock.Create();
        gwShield.minimalTime = 0f;
        gwShield.shieldColor = new Color(0f, 0f, 0f, 0f);
        gwShield.text = string.Empty;
        gwShield.showSnake = false;

        // Each phase yields a frame once more than 30 ms have passed since the last yield. For
        // example, with three 20 ms prefabs, the time passes 30 ms after the second one (40 ms),
        // so the loop yields, resets, and builds the third in the next frame.
        yield return new WaitForEndOfFrame();
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		foreach (string s in prepareOtherList)
		{
			PrepareOtherPrefab(s);
			if (stopwatch.ElapsedMilliseconds > 30)
			{
				yield return null;
				stopwatch.Reset();
				stopwatch.Start();
			}
		}
		List<GenericWindow> windowsToStart = new List<GenericWindow>();
		foreach (string s in prepareWindowList)
		{
			windowsToStart.Add(PrepareWindow(s));
			if (stopwatch.ElapsedMilliseconds > 30)
			{
				yield return null;
				stopwatch.Reset();
				stopwatch.Start();
			}
		}
		foreach (GenericWindow gw in windowsToStart)
		{
			gw.ExecuteSafeStart();
			if (stopwatch.ElapsedMilliseconds > 30)
			{
				yield return null;
				stopwatch.Reset();
				stopwatch.Start();
			}
		}
		stopwatch.Stop();
		// The flag is set before the queued callbacks run, so a callback that queues another one
		// runs it at once.
		isCoroutineFinished = true;
		if (OnLoadingCoroutineEnd != null)
		{
			OnLoadingCoroutineEnd();
			OnLoadingCoroutineEnd = null;
		}
        // Input stays locked until the callbacks have run.
        gwShield.Release();
	}

	public static bool IsLoadingFinished {get { return instance.isCoroutineFinished; } }

	/// <summary>
	/// Executes the when all windows are ready.
	/// </summary>
	public static void ExecuteWhenAllWindowsAreReady(SimpleDelegate sdel)
	{
		// Runs the callback at once if loading is done; otherwise it waits for the end of
		// InitialCoroutine.
		if (instance.isCoroutineFinished)
		{
			sdel();
		}
		else
		{
			instance.OnLoadingCoroutineEnd += sdel;
		}
	}
	#endregion Unity methods

	/// <summary>
	/// Does nothing when no window is open.
	/// </summary>
	public static void RefreshBuildingsPanel()
	{
		if (instance.currentWindow != WindowType.NONE)
		{
			Element e = ElementManager.Get("WindowType." + instance.currentWindow.ToString());
			GenericWindow gw = e.GetComponent<GenericWindow>();
			gw.RefreshBuildingPanel();
		}
	}

	/// <summary>
	/// Opens the party selector and pushes the current window to history, then passes the array and
	/// callbacks in. Nothing is passed when OpenWindow refuses and returns null.
	/// </summary>
	public static Element OpenPartySelectorWindow(System.Nullable<int>[] arrayToModify, SimpleDelegate onAccept = null, string windowTitle = null)
	{
		Element windowElement = OpenWindow(WindowType.PARTY_SELECTOR, true);
		if (windowElement != null)
		{
			Main.EnableCurrViewCamera(false,false);
			CameraElement.GUICameraComponent.clearFlags = CameraClearFlags.Depth;
			windowElement.GetComponent<PartySelectorWindow>().BeforeWindowIsShown(arrayToModify, onAccept, windowTitle);
		}
		return windowElement;
	}

	/// <summary>
	/// Returns null without changes while the summary window is shown. Otherwise it returns the new
	/// window's element.
	/// </summary>
	public static Element OpenWindow(WindowType newWindow, bool pushToHistory = true)
	{
		if (CurrentWindow == WindowType.SUMMARY) return null;

        // A lazily registered window must exist before its element is looked up below.
        ExecuteLoadOnDemand(newWindow);
        RequestMaterialUpdateIterator = 2;
        // Must be read before CloseWindow, which resets currentWindow to NONE. The open animation
        // plays only when nothing was open and history is in use.
        bool lastWindowIsNone = (instance.currentWindow == WindowType.NONE) && pushToHistory;
        // Pushes the old window to history when requested and returns its GameObject, or null if
        // nothing was open.
        GameObject tmp = CloseWindow(true, pushToHistory);
        // Runs a teardown still pending from an earlier animated close, for example when a window
        // is opened during another window's close easing.
        FinishCloseAnimaton();
        instance.currentWindow = newWindow;
        ElementManager.Get("GenericWindow").IsEnabled = true;
		Element windowElement = ElementManager.Get("WindowType." + instance.currentWindow.ToString());
		GenericWindow window = windowElement.GetComponent<GenericWindow>();

        // Finishes any easings left on the replaced window so none keeps running on it after the
        // switch.
        if (tmp != null)
            EasingManager.BatchProcessing(EasingManager.FinishAndRemove, EasingManager.ListEasingIDAffectingObject(tmp));

        // Finishes old easings and resets scale to 1 so the new window starts from full size.
        CancelEasing(GenericWindowPrefabProperties.Instance.gameObject);
		CancelEasing(window.gameObject);
        Element topGuildHeader = ElementManager.GetIfContains("GuildTopPanel");
        if (topGuildHeader != null)
			CancelEasing(topGuildHeader.GetGameObject);
        Element optionsheader = ElementManager.GetIfContains("OptionsPanel");
        if (optionsheader != null)
			CancelEasing(optionsheader.GetGameObject);
        Element topRankingHeader = ElementManager.GetIfContains("RankingPanel");
        if (topRankingHeader != null)
			CancelEasing(topRankingHeader.GetGameObject);

        window.ShowBuildingPanel();

		// Opening the summary window leaves the scene camera state as the close teardown set it.
		if (CurrentWindow != WindowType.SUMMARY) {
            Main.EnableCurrViewCamera(false, false);
            CameraElement.GUICameraComponent.clearFlags = CameraClearFlags.Depth;
        }

		GenericWindowPrefabProperties.Instance.SetAlt(false);
		window.BeforeWindowIsShown();
		windowElement.IsEnabled = true;
        window.AfterWindowIsShown();

		// When switching from one window to another, scales stay at 1 and no pop animation plays.
		if (lastWindowIsNone)
		{
            // Only the frame's easing id is stored, so IsAnimating follows the frame.
            instance.animationID = ApplyEasingOpen(GenericWindowPrefabProperties.Instance.gameObject);
            ApplyEasingOpen(window.gameObject);
			if (topGuildHeader != null && topGuildHeader.IsEnabled) { ApplyEasingOpen(topGuildHeader.GetGameObject); }
			if (optionsheader != null && optionsheader.IsEnabled) { ApplyEasingOpen(optionsheader.GetGameObject); }
			if (topRankingHeader != null && topRankingHeader.IsEnabled) { ApplyEasingOpen(topRankingHeader.GetGameObject); }
        }
        SoundManager.PlaySound(SoundName.WINDOW_OPEN,false);
        window.WhenWindowOpeningIsSafe();
        return windowElement;
    }
	/// <summary>
	/// Completes every easing on the object at once and forces its scale back to 1.
	/// </summary>
	static public void CancelEasing(GameObject go) {
        ulong[] oldEasings = EasingManager.ListEasingIDAffectingObject(go);
        EasingManager.BatchProcessing(EasingManager.FinishAndRemove,oldEasings);
        go.transform.localScale = StaticDefinition.Vector3One;
      }
    /// <summary>
    /// Two-stage pop: linear scale from 0.9 to 1.1 over DURATION_IN, then quad-out from 1.1 to 1
    /// over DURATION_OUT, for 0.3 total. Returns the id of the second stage. z stays at 1
    /// throughout.
    /// </summary>
    static public ulong ApplyEasingOpen(GameObject go) {
        Vector3 overdrive = new Vector3(1.1f, 1.1f, 1f);
        ulong easingID = EasingManager.Add(SpecialMath.EasingLerp, go, EasingManager.EasingTargetVector3.SCALE, new Vector3(0.9f, 0.9f, 1f), overdrive, DURATION_IN);
        return EasingManager.AddAfter(easingID, SpecialMath.EasingQuadOut, go, EasingManager.EasingTargetVector3.SCALE, overdrive, StaticDefinition.Vector3One , DURATION_OUT);
    }
   
    /// <summary>
    /// Shrinks from 1 to 0.8 over DURATION_CLOSE with quad-in easing and returns that easing's id.
    /// </summary>
    static public ulong ApplyEasingClose(GameObject go) {
       return EasingManager.Add(SpecialMath.EasingQuadIn, go, EasingManager.EasingTargetVector3.SCALE, StaticDefinition.Vector3One, new Vector3(0.8f, 0.8f, 1f), DURATION_CLOSE);
    }

    /// <summary>
    /// Runs and clears the pending teardown; a no-op if none is pending.
    /// </summary>
    static private void FinishCloseAnimaton() {
        if (instance.closeAnimation != null) {
            instance.closeAnimation();
            instance.closeAnimation = null;
        }
    }

    /// <summary>
    /// Invokes the current window's close handlers; nothing happens when no window is registered
    /// for the current type.
    /// </summary>
    public static void BeforeWindowClose() {
        GenericWindow window;
        window = ElementManager.GetIfContains<GenericWindow>("WindowType." + instance.currentWindow.ToString());
        if (window != null) {
            window.OnCloseButtonClick();
            window.DefaultCloseAction();
        }
    }

    /// <summary>
    /// Returns null if nothing is open. When called by OpenWindow, the teardown runs at once and
    /// keeps the shared frame enabled. Otherwise history is cleared and the teardown waits for the
    /// shrink animation. Either way currentWindow is NONE on return.
    /// </summary>
    public static GameObject CloseWindow(bool closedByNewWindow = false, bool pushToHistory = true) 
	{
        if (instance.currentWindow == WindowType.NONE) return null;
        if (closedByNewWindow)
        {
            if (pushToHistory)
            {
                // A window is pushed only when it differs from the top, so reopening the same
                // window twice adds one entry.
                if (instance.closedWindowStack.Count == 0 || instance.closedWindowStack.Peek() != instance.currentWindow)
                {
                    instance.closedWindowStack.Push(instance.currentWindow);
                }
            }
        }
        else
        {
			// A plain close ends back-navigation, so the whole history is dropped.
			instance.closedWindowStack.Clear();
            SoundManager.PlaySound(SoundName.WINDOW_CLOSE, false);
            RankingWindow.ResetAlt();
        }
        Element gen = ElementManager.Get("GenericWindow");
		Element win = ElementManager.Get("WindowType." + instance.currentWindow.ToString());
        // A previous close still animating is torn down before this one starts.
        FinishCloseAnimaton();

		CancelEasing(GenericWindowPrefabProperties.Instance.gameObject);
		CancelEasing(win.GetGameObject);
		Element topGuildHeader = ElementManager.GetIfContains("GuildTopPanel");
		if (topGuildHeader != null) { CancelEasing(topGuildHeader.GetGameObject); }
		Element optionsheader = ElementManager.GetIfContains("OptionsPanel");
		if (optionsheader != null) { CancelEasing(optionsheader.GetGameObject); }
		Element topRankingHeader = ElementManager.GetIfContains("RankingPanel");
		if (topRankingHeader != null) { CancelEasing(topRankingHeader.GetGameObject); }

        instance.currentWindow = WindowType.NONE;
        // The teardown leaves the shared frame enabled only when a new window replaces this one.
        // It hides the window, re-enables the scene camera and skybox clearing, and notifies the
        // window.
        instance.closeAnimation = () => {
            gen.IsEnabled = closedByNewWindow;
            win.IsEnabled = false;
            Main.EnableCurrViewCamera(true, false);
            CameraElement.GUICameraComponent.clearFlags = CameraClearFlags.Skybox;
            win.GetComponent<GenericWindow>().OnWindowClose();
        };

        if (closedByNewWindow) {
            FinishCloseAnimaton();
        } else {
            instance.animationID = ApplyEasingClose(GenericWindowPrefabProperties.Instance.gameObject);
            ulong myID = ApplyEasingClose(win.GetGameObject);
            // When the window's shrink easing ends, close subscribers fire and then the teardown
            // runs. An OpenWindow call made earlier will already have run and cleared it.
            EasingManager.AddAfter(myID, win.GetGameObject, () => {
                instance.onCloseAnimationFinish();
                FinishCloseAnimaton();
            });
			if (topGuildHeader != null && topGuildHeader.IsEnabled) { ApplyEasingClose(topGuildHeader.GetGameObject); }
			if (optionsheader != null && optionsheader.IsEnabled) { ApplyEasingClose(optionsheader.GetGameObject); }
			if (topRankingHeader != null && topRankingHeader.IsEnabled) { ApplyEasingClose(topRankingHeader.GetGameObject); }
        }
        // OpenWindow uses this object to finish its remaining easings.
        return win.GetGameObject;
	}
    /// <summary>
    /// Opena shop at Premium menu
    /// </summary>
    public static void OpenShopAtPremium()
    {
		OpenShopAtPremium(true);
    }

	/// <summary>
	/// Opens the shop, then moves it to the premium category.
	/// </summary>
	public static void OpenShopAtPremium(bool t_bl_PushToHistory)
	{
		Element shop = OpenWindow(WindowType.SHOP, t_bl_PushToHistory);
		shop.GetComponent<ShopWindow>().OpenCategory(ShopWindow.Category.PREMIUM, true, 0);
	}

	/// <summary>
	/// Same as OpenShopAtPremium but with index 7 for the category call.
	/// </summary>
	public static void OpenShopAtTrophiesAndKnowledge(bool addToHistory = true)	{

		Element shop = OpenWindow(WindowType.SHOP, addToHistory);
		shop.GetComponent<ShopWindow>().OpenCategory(ShopWindow.Category.PREMIUM, true, 7);
	}

	public static void OpenShopAtShields()
	{
		Element shop = OpenWindow(WindowType.SHOP);
		shop.GetComponent<ShopWindow>().OpenCategory(ShopWindow.Category.SHIELD, true, 0);
	}

	/// <summary>
	/// The flag is set first so windows built later by ExecuteLoadOnDemand also get the game-load
	/// step.
	/// </summary>
	public static void OnGameLoadCompleted()
	{
        instance.gameLoadIsCompleted = true;
		// Only direct children of the manager are checked, which is where PrepareWindow parents
		// every window.
		foreach (Transform t in instance.gameObject.transform)
		{
			GenericWindow gw = t.GetComponent<GenericWindow>();
			if (gw != null)
			{
                gw.ExecuteSafeGameLoad();
			}
		}
        AttendanceManager.OnGameLoadCompleted();
	}

    /// <summary>
    /// Decides whether back should navigate rather than close. NONE, SUMMARY and PARTY_SELECTOR
    /// never navigate back. An open shop category or the guild player editor always do. A window
    /// with its own back handling does when it asks to. All other cases depend on whether history
    /// is non-empty.
    /// </summary>
    public static bool CanOpenPreviousWindow() {
        switch (instance.currentWindow) {
            case WindowType.NONE:
                return false;
            case WindowType.SHOP:
                ShopWindow swin;
                if ((swin = ElementManager.Get<ShopWindow>("WindowType." + WindowType.SHOP)).IsCategoryOpen()) {
                    return true;
                }
                break;
                
            case WindowType.SUMMARY:
                return false;
            case WindowType.GUILD:
                GuildWindow gwin;
                if ((gwin = ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD)).CurrentView == GuildWindow.GUILD_VIEW.EDIT_PLAYER) {
                    return true;
                }
                break;
            case WindowType.PARTY_SELECTOR:
                return false;
            default:
                GenericWindow win = ElementManager.Get<GenericWindow>("WindowType." + instance.currentWindow.ToString());
                if (win.ImplementsCustomBackButton()) {
                    return win.ShouldUseCustomBackButton() || instance.closedWindowStack.Count > 0;
                }
                break;
        }
        return instance.closedWindowStack.Count > 0;
    }

	/// <summary>
	/// Returns false only when no skin animation is shown and no window is open. A live skin
	/// animation is destroyed first and consumes the tap. The window's own handler goes next, then
	/// back-navigation, and finally a plain close.
	/// </summary>
	public static bool OnTapBackButton()
	{
        if (SkinChangeAnimation.lastInstance != null) {
            Destroy(SkinChangeAnimation.lastInstance.gameObject);
            return true;
        }
        if (CurrentWindow == WindowType.NONE) { return false; }
        GenericWindow gw = GetCurrent<GenericWindow>();
        if (gw.OnAndroidBackButtonClick()) return true;

        if (CanOpenPreviousWindow()) {
            OpenPreviousWindow();
            return true;
        }
        CloseWindow();
        return true;
	}
    /// <summary>
    /// Enumerating a stack yields top first, and building a stack from that reverses it, so the
    /// double copy keeps the order. For example, A (bottom) and B (top) enumerate as B, A; the
    /// first copy has A on top, and the second has B on top again.
    /// </summary>
    public static void SnapshotStack() {
        instance.stackSnapshot = new Stack<WindowType>(new Stack<WindowType>(instance.closedWindowStack));
    }
    /// <summary>
    /// Swaps the live history for the snapshot and drops the snapshot, so a second call does
    /// nothing.
    /// </summary>
    public static void RestoreSnapshot() {
        if (instance.stackSnapshot != null) {
            instance.closedWindowStack = instance.stackSnapshot;
            instance.stackSnapshot = null;
        }
    }
    public static void ClearSnapshot() {
        instance.stackSnapshot = null;
    }
	/// <summary>
	/// Takes one back step. A window's custom back action or internal state can consume it.
	/// Otherwise it pops the history and reopens that window without pushing or animating. With
	/// empty history it closes. The TRAINING_DETAILS, HERO, HERO_LIST and BOTTLES cases call Peek,
	/// which throws on an empty stack, so they need at least one history entry.
	/// </summary>
	public static void OpenPreviousWindow()
	{
		GenericWindow gw = ElementManager.Get<GenericWindow>("WindowType." + instance.currentWindow.ToString());
		if (gw.ImplementsCustomBackButton() && gw.ShouldUseCustomBackButton())
		{
			gw.OnUseCustomBackButton();
			return;
		}
		switch (instance.currentWindow)
		{
		case WindowType.SHOP :
			// Closing an open shop category uses up the back step.
			if (ElementManager.Get<ShopWindow>("WindowType." + WindowType.SHOP).CloseCurrentCategory())
				return;
            // When the only history entry is the chat, back shows the chat's avatar selection
            // instead of leaving the shop.
            if (instance.closedWindowStack.Count == 1 && instance.closedWindowStack.Peek() == WindowType.CHAT) {
                ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT).OpenOnlyAvatarSelect();
                return;
            }
			break;
		case WindowType.SUMMARY :
			return;
		case WindowType.GUILD :
			GuildWindow win;
			// From the player editor, the guild window reopens without a history push and restores
			// its last scroll position.
			if ((win = ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD)).CurrentView == GuildWindow.GUILD_VIEW.EDIT_PLAYER) {
                OpenWindow(WindowType.GUILD,false);
				win.SetLastScroll();
				return;
			}
			break;
		case WindowType.TRAINING_DETAILS :
			// Before returning to unit info, the map selects and scrolls to the barrack last
			// selected in that window.
			if (instance.closedWindowStack.Peek() == WindowType.UNITINFO)
			{
				Building oldBarracks = ElementManager.Get<UnitInfoWindow>("WindowType." + WindowType.UNITINFO).lastSelectedBarrack;
				Map.SelectBuilding((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
			}
			break;
		case WindowType.HERO :
			if (instance.closedWindowStack.Peek() == WindowType.HERO_FOR_RUNES)
			{
				HeroForRunesWindow window = ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES);
				window.reloadLastSet = true;
			}
			break;
		case WindowType.HERO_LIST:
			if (instance.closedWindowStack.Peek() == WindowType.BOTTLES)
			{
				Building oldBarracks = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING);
				Map.SelectBuilding((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
			}
			break;
		case WindowType.BOTTLES:
			if (instance.closedWindowStack.Peek() == WindowType.HERO_LIST)
			{
				Building oldBarracks = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.HERO_SHOP);
				Map.SelectBuilding((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)oldBarracks.SavedPosition.x, (int)oldBarracks.SavedPosition.y);
			}
			if (instance.closedWindowStack.Peek() == WindowType.HERO_FOR_RUNES)
			{
				HeroForRunesWindow window = ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES);
				window.reloadLastSet = true;
			}
			break;
		case WindowType.QUEST_STATUS:

			QuestStatusWindow statusWindow = ElementManager.Get<QuestStatusWindow>("WindowType." + WindowType.QUEST_STATUS);
			if(statusWindow.infoWindow.activeSelf)
			{
				statusWindow.infoCloseButton.OnClickMethod.Invoke();
				return;
			}
			else if(statusWindow.rewardWindow.activeSelf)
			{
				statusWindow.rewardCloseButton.OnClickMethod.Invoke();
				return;
			}
			break;

        case WindowType.ARENA_TEAM_SELECTOR:
            ArenaTeamSelectorWindow teamSelectorWindow = ElementManager.Get<ArenaTeamSelectorWindow>("WindowType." + WindowType.ARENA_TEAM_SELECTOR.ToString());
            if (!teamSelectorWindow.BackDefault) {
                teamSelectorWindow.OnBackButton();
                return;
            }
            break;
		}

		// The popped entry is removed before OpenWindow runs, and pushToHistory is false, so the
		// current window is not added back.
		if (instance.closedWindowStack.Count > 0)
		{
			WindowType oldWindowType = instance.closedWindowStack.Pop();
			switch(oldWindowType)
			{
			// If the task shown in the description is done, back goes to the task list instead and
			// the next history entry is dropped too.
			case WindowType.TASK_DESCRIPTION:
				TaskDetailsScript scriptInstance = ElementManager.Get<TaskDetailsScript>("WindowType." + WindowType.TASK_DESCRIPTION);
				TasksManager.AbstractTask originTask = TasksManager.GetTaskByID(scriptInstance.Task.taskID);
				if(originTask.status == TasksManager.TaskState.DONE)
				{
					oldWindowType = WindowType.TASKS;
					PopPrevious();
				}
				break;        
			}
			OpenWindow(oldWindowType, false);
		}
		else
		{
			// With no history left, back performs a full animated close, which also clears
			// history.
			CloseWindow();
		}
	}

	/// <summary>
	/// Each call counts the material-update request down toward zero and never below it.
	/// </summary>
	public static void Update()
	{
		if (RequestMaterialUpdateIterator > 0)
		{
			RequestMaterialUpdateIterator--;
		}
	}

	/// <summary>
	/// Drops the top history entry; safe to call on empty history.
	/// </summary>
	public static void PopPrevious()
	{
		if(instance.closedWindowStack.Count > 0)
			instance.closedWindowStack.Pop();
	}

	public static void ClearHistory()
	{
		instance.closedWindowStack.Clear();
	}

    /// <summary>
    /// Most recent history entry, or NONE when the history is empty.
    /// </summary>
    public static WindowType TopStackType {
        get {
            if (instance.closedWindowStack.Count > 0) {
                return instance.closedWindowStack.Peek();
            }
            return WindowType.NONE;
        }
    }
    /// <summary>
    /// Debug console page listed as "WinMgr"; the same text goes to both the local and remote
    /// views.
    /// </summary>
    public class DebugConsolePage : DebugConsolePageBase {
        GUIContent lbName = new GUIContent("WinMgr");
        

        Vector2 lbScrollPos;

        public override GUIContent GetName() {
            return lbName;
        }
        /// <summary>
        /// Sizes the content to the label's text and scrolls it inside the given rectangle, keeping
        /// the scroll position between draws.
        /// </summary>
        public override void DrawLocal(Rect t_Rc) {
            GUIContent logContent = new GUIContent(GetText());
            Rect contentRect = new Rect(Vector2.zero, GUI.skin.label.CalcSize(logContent));
            lbScrollPos = GUI.BeginScrollView(t_Rc, lbScrollPos, contentRect, false, false);
            GUI.Label(contentRect, logContent);
            GUI.EndScrollView();
        }
        public override string DrawRemote() {
            return GetText();
        }
        string GetText() {
            StringBuilder builder = new StringBuilder();
            int length = builder.Length;
            if (length > 14999) {
                builder.Remove(14999, length - 14999);
            }
            return builder.ToString();
        }
    }
}
