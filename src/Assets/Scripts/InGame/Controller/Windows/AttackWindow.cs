/*
 * Drives the attack hub window, whose buttons lead to player attack, wild hunt, defense, hero
 * dungeon, arena and boss modes. OnWindowManagerStart wires every button once and then sets
 * winManagerStarted, which OnMaxMightChanged waits for before it touches any lock state. Each time
 * the window is shown, BeforeWindowIsShown picks between the regular and the event boss button,
 * fills the entry-cost labels, hides info buttons for modes whose intro has not been seen, and
 * refreshes the locks through CheckLocks. Access to a mode is gated by GameData.MaxMight against
 * the GameData.ModeUnlocks thresholds and by TutorialManager progress, where 0 means the intro has
 * not been shown yet.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

public class AttackWindow : GenericWindow
{
	public ButtonScript attackPlayer;
	public ButtonScript wildHunt;
	public ButtonScript heroDungeon;
	public ButtonScript enterBossSlayerMode;
	public ButtonScript defense;
	public ButtonScript arena;
	public ButtonScript ultraBoss;
	public CatlikeCoding.TextBox.TextBox wildHuntLimitLabel;
	public CatlikeCoding.TextBox.TextBox heroDungeonLimitLabel;
	public CatlikeCoding.TextBox.TextBox enterBossSlayerModeLimitLabel;
	public CatlikeCoding.TextBox.TextBox defenseLimitLabel;
	public CatlikeCoding.TextBox.TextBox attackLimitLabel;
	public CatlikeCoding.TextBox.TextBox ultraBossLabel;
	public ButtonScript wildHuntInfo;
	public ButtonScript defenseInfo;
	public ButtonScript heroDungeonInfo;
	public ButtonScript attackInfo;
	public ButtonScript bossInfo;
	public ButtonScript arenaInfo;
	public GameObject wildHuntLock;
	public GameObject defenseLock;
	public GameObject dungeonLock;
	public GameObject bossLock;
	public GameObject arenaLock;
	public GameObject wildHuntCounterLabel;
	public GameObject defenseCounterLabel;
	public GameObject dungeonCounterLabel;
	public GameObject bossCounterLabel;
	public TextBoxWidthScript attackLabel;
	public TextBoxWidthScript wildHuntLabel;
	public TextBoxWidthScript defenseLabel;
	public TextBoxWidthScript dungeonLabel;
	public TextBoxWidthScript bossLabel;
	public TextBoxWidthScript arenaLabel;
	public SpriteRenderer defenseIcon;
	public SpriteRenderer dungeonIcon;
	public SpriteRenderer arenaIcon;
	public SpriteRenderer wildHuntIcon;
	public SpriteRenderer bossIcon;
	public GameObject arenaMightIcon;
	public GameObject defenseMightIcon;
	public GameObject dungeonMightIcon;
	public GameObject wildHuntMightIcon;
	public GameObject bossMightIcon;
	public CatlikeCoding.TextBox.TextBox arenaMightLevel;
	public CatlikeCoding.TextBox.TextBox defenseMightLevel;
	public CatlikeCoding.TextBox.TextBox dungeonMightLevel;
	public CatlikeCoding.TextBox.TextBox wildHuntMightLevel;
	public CatlikeCoding.TextBox.TextBox bossMightLevel;

	/// <summary>
	/// Set at the end of OnWindowManagerStart. Until then OnMaxMightChanged does nothing, so might
	/// updates that arrive before setup never reach the lock widgets.
	/// </summary>
	private bool winManagerStarted = false;

	/// <summary>
	/// Unchain effects spawned by the delayed callback in CheckLocks. They stay on screen until the
	/// next BeforeWindowIsShown destroys them and clears the list.
	/// </summary>
	private List<GameObject> removeThis = new List<GameObject>();

	public override void OnWindowManagerStart ()
	{
		ultraBossLabel.SetTextWithRender ("<premiumAnimation2>" + Translate.Simple ("Ranking.Event.FIGHT_NIDHOGG"));
		// Info buttons replay a mode's intro bubbles with no follow-up action.
		this.wildHuntInfo.OnClickMethod = delegate() {
			this.ShowWildHuntInfo (null);
		};
		this.defenseInfo.OnClickMethod = delegate() {
			this.ShowDefenseInfo (null);
		};
		this.heroDungeonInfo.OnClickMethod = delegate() {
			this.ShowHeroDungeonInfo (null);
		};
		this.attackInfo.OnClickMethod = delegate() {
			this.ShowAttackInfo (null);
		};
		this.bossInfo.OnClickMethod = delegate() {
			this.ShowBossInfo (null);
		};
		this.arenaInfo.OnClickMethod = delegate() {
			this.ShowArenaInfo (null);
		};
		// While ATTACK progress is 0 and no tutorial is running, the first tap shows the intro
		// instead. Its final bubble reveals the info button, sets progress to 1 and calls this
		// same handler again, which then takes the attack branch. Example: progress 0 -> intro ->
		// progress 1 -> Attack and the server request.
		attackPlayer.OnClickMethod = delegate() {
			if (UnitManager.Instance.CheckIfCanStartAttack()) {
				if(TutorialManager.GetProgress(TutorialType.ATTACK)==0 && !Tutorial.isTutorial) {
					ShowAttackInfo(delegate() {
						attackInfo.gameObject.SetActive(true);
						TutorialManager.SetProgress(TutorialType.ATTACK,1);
						attackPlayer.OnClickMethod();
					});
				}else{
					// Combat IDs are reset first. Then the sync shield is shown while the
					// random-UID event is requested.
					Attack ();
					ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
					GS_Events.RequestEvent(GS_Events.GetRandomUID);
				}
			}else{
				ShowNoUnitsInfo();
			}
		};
		// This follows the same intro-then-retry pattern as attack. The might lock is checked
		// before the unit check, so a locked mode shows the lock bubble even when no units are
		// available.
		wildHunt.OnClickMethod = delegate() {
			if(LockedMessage("WILD_HUNT")) return;
			if (UnitManager.Instance.CheckIfCanStartAttack()) {
				if(TutorialManager.GetProgress(TutorialType.WILD_HUNT)==0){
					ShowWildHuntInfo(delegate() {
						wildHuntInfo.gameObject.SetActive(true);
						TutorialManager.SetProgress(TutorialType.WILD_HUNT,1);
						wildHunt.OnClickMethod();
					});
				}else{
					WindowManager.OpenWindow(WindowType.WILD_HUNT);
				}
			}else{
				ShowNoUnitsInfo();
			}
		};
		// DEFENSE progress -1 is a separate lock state. It shows its own bubble and returns before
		// the might check, while progress 0 runs the intro and then calls this handler again.
		defense.OnClickMethod = delegate() {
			if(TutorialManager.GetProgress(TutorialType.DEFENSE)==-1){
				SpeechBubble.ShowHelper(null);
				SpeechBubble.AddBubble(Translate.Simple("AttackWindow.DefenseLockInfo"));
				SpeechBubble.HideHelper();
				return;
			}else if(LockedMessage("DEFENSE")) return;
			if(TutorialManager.GetProgress(TutorialType.DEFENSE)==0){
				ShowDefenseInfo(delegate() {
					defenseInfo.gameObject.SetActive(true);
					TutorialManager.SetProgress(TutorialType.DEFENSE,1);
					defense.OnClickMethod();
				});
			}else{
				WindowManager.OpenWindow(WindowType.DEFENSE_SELECT);
			}
		};
		heroDungeon.OnClickMethod = delegate() {
			if(LockedMessage("DUNGEON")) return;
			if(TutorialManager.GetProgress(TutorialType.HERO_DUNGEON)==0){
				ShowHeroDungeonInfo(delegate() {
					heroDungeonInfo.gameObject.SetActive(true);
					TutorialManager.SetProgress(TutorialType.HERO_DUNGEON,1);
					heroDungeon.OnClickMethod();
				});
			}else{
				WindowManager.OpenWindow(WindowType.DUNGEON);
			}
		};
		arena.OnClickMethod = delegate() {
			if(LockedMessage("ARENA")) return;
			if(TutorialManager.GetProgress(TutorialType.ARENA)==0){
				ShowArenaInfo(delegate() {
					arenaInfo.gameObject.SetActive(true);
					TutorialManager.SetProgress(TutorialType.ARENA,1);
					arena.OnClickMethod();
				});
			}else{
				WindowManager.OpenWindow(WindowType.ARENA);
			}
		};
		enterBossSlayerMode.OnClickMethod = delegate() {
			if(LockedMessage("BOSS")) return;
			if(TutorialManager.GetProgress(TutorialType.BOSS)==0){
				ShowBossInfo(delegate() {
					bossInfo.gameObject.SetActive(true);
					TutorialManager.SetProgress(TutorialType.BOSS,1);
					enterBossSlayerMode.OnClickMethod();
				});
			}else{
				WindowManager.OpenWindow(WindowType.BOSS);
			}
		};
		// The event boss button skips the lock and intro checks and opens the same BOSS window
		// directly.
		ultraBoss.OnClickMethod = delegate() {
			WindowManager.OpenWindow(WindowType.BOSS);
		};
		this.winManagerStarted = true;
	}

	/// <summary>
	/// Shown when UnitManager refuses to start an attack, for both player attack and wild hunt.
	/// </summary>
	void ShowNoUnitsInfo()
	{
		DialogWindow.AddMessage (Translate.Simple ("NoUnits.Title"), Translate.Simple ("NoUnits.Body"), null);
	}

	/// <summary>
	/// Recomputes every mode's lock, label, might tier and grey tint from GameData and
	/// TutorialManager, so repeated calls just redraw the current state.
	/// </summary>
	public void OnMaxMightChanged(){
		if (this.winManagerStarted) {
			attackLabel.SetText(Translate.Simple("Name.Attack"));
			// Arena passes no counter label, so no energy label is toggled for it.
			CheckLocks(arenaLock,null,"ARENA",arenaLabel,Translate.Simple("ArenaWindow.Title"),TutorialType.UNCHAIN_ARENA,arenaMightIcon,arenaMightLevel,arenaIcon);
			CheckLocks(wildHuntLock,wildHuntCounterLabel,"WILD_HUNT",wildHuntLabel,Translate.Simple("Name.WildHunt"),TutorialType.UNCHAIN_WILDHUNT,wildHuntMightIcon,wildHuntMightLevel,wildHuntIcon);
			CheckLocks(defenseLock,defenseCounterLabel,"DEFENSE",defenseLabel,Translate.Simple("Name.Defense"),TutorialType.UNCHAIN_DEFENSE,defenseMightIcon,defenseMightLevel,defenseIcon);
			CheckLocks(dungeonLock,dungeonCounterLabel,"DUNGEON",dungeonLabel,Translate.Simple("Name.Dungeon"),TutorialType.UNCHAIN_DUNGEON,dungeonMightIcon,dungeonMightLevel,dungeonIcon);
			CheckLocks(bossLock,bossCounterLabel,"BOSS",bossLabel,Translate.Simple("Name.Boss"),TutorialType.UNCHAIN_BOSS,bossMightIcon,bossMightLevel,bossIcon);

			// This runs after CheckLocks so it overrides the defense widgets. With DEFENSE
			// progress -1 the lock and label stay visible, but the might tier icon and the counter
			// are hidden, because this lock does not come from the might threshold.
			if(TutorialManager.GetProgress(TutorialType.DEFENSE)==-1){
				defenseLock.SetActive(true);
				defenseLabel.gameObject.SetActive(true);
				defenseMightIcon.SetActive(false);
				defenseCounterLabel.SetActive(false);
				defenseLabel.SetText(Translate.Simple("Name.Defense"));
			}
		}
	}

	/// <summary>
	/// A mode is locked when MaxMight is below its threshold, and defense is also locked while
	/// DEFENSE progress is -1. A locked mode shows the lock, the required might tier and a 0.4 grey
	/// icon. An unlocked mode gets a white icon and a hidden tier. If its unchain tutorial is still
	/// 0, the lock is kept for half a second and then replaced by an unchain effect. Otherwise the
	/// lock is hidden at once.
	/// </summary>
	private void CheckLocks(GameObject locks, GameObject energyLabel, string modeKey, TextBoxWidthScript label, string unlockedKey, TutorialType chainTutorial, GameObject mightIcon, CatlikeCoding.TextBox.TextBox mightLevel, SpriteRenderer icon){
		int bound = GameData.ModeUnlocks[modeKey];
		bool isLocked = GameData.MaxMight<bound||(chainTutorial==TutorialType.UNCHAIN_DEFENSE&&TutorialManager.GetProgress(TutorialType.DEFENSE)==-1);
		// energyLabel is null for arena. When present, it is visible only while the mode is
		// unlocked.
		if(energyLabel!=null) energyLabel.SetActive(!isLocked);
		label.SetText(unlockedKey);
		if(isLocked){
			locks.SetActive(true);
			mightIcon.SetActive(true);
			mightLevel.SetTextWithRender(MightPanelScript.GetMightTier(bound).ToString());
			icon.color = new Color(0.4f,0.4f,0.4f,1);
		}else{
			icon.color = Color.white;
			mightIcon.SetActive(false);
			if(TutorialManager.GetProgress(chainTutorial)==0){
				locks.SetActive(true);
				// The callback checks again that the lock still exists and that the attack window
				// is still current. If either check fails, progress stays 0 and the unchain
				// animation plays again on the next refresh.
				DelayDelegate.Add(0.5f,delegate(){
					if(locks!=null && WindowManager.CurrentWindow==WindowType.ATTACK){
						locks.SetActive(false);
						GameObject unchainFx = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/unchain")) as GameObject;
						unchainFx.transform.position = locks.transform.position;
						unchainFx.transform.parent = locks.transform.parent;
						// The effect is tracked so that BeforeWindowIsShown destroys it later.
						// Progress is set to 1 so the animation plays once per mode.
						removeThis.Add(unchainFx);
						TutorialManager.SetProgress(chainTutorial,1);
						SoundManager.PlaySound(SoundName.MODE_UNLOCKED);
					}
				});
			}else{
				locks.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns true and shows a bubble with the formatted threshold when MaxMight is below it.
	/// Equal might counts as unlocked. Example: with a threshold of 5000, MaxMight 4999 gives the
	/// bubble and true, while 5000 gives false and no UI.
	/// </summary>
	private bool LockedMessage(string modeKey){
		int bound = GameData.ModeUnlocks[modeKey];
		if(GameData.MaxMight >= bound) return false;

		SpeechBubble.ShowHelper(null);
		SpeechBubble.AddBubble(Translate.Var("ModeLocked",SpecialMath.FormatNumber(bound)));
		SpeechBubble.HideHelper();

		return true;
	}

	/// <summary>
	/// Bubbles are queued in order, and action is passed only with the last one. This ties the
	/// callers' retry to the end of the sequence.
	/// </summary>
	private void ShowDefenseInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("DefenseInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("DefenseInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("DefenseInfo3"));
		SpeechBubble.AddBubble (Translate.Simple ("DefenseInfo4"));
		SpeechBubble.AddBubble (Translate.Simple ("DefenseInfo5"), false, action);
		SpeechBubble.HideHelper ();
	}

	private void ShowWildHuntInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("WildHuntInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("WildHuntInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("WildHuntInfo3"));
		SpeechBubble.AddBubble (Translate.Simple ("WildHuntInfo4"));
		SpeechBubble.AddBubble (Translate.Simple ("WildHuntInfo5"), false, action);
		SpeechBubble.HideHelper ();
	}

	private void ShowHeroDungeonInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("HeroDungeonInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("HeroDungeonInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("HeroDungeonInfo3"));
		SpeechBubble.AddBubble (Translate.Simple ("HeroDungeonInfo4"), false, action);
		SpeechBubble.HideHelper ();
	}

	private void ShowAttackInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("AttackInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("AttackInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("AttackInfo3"));
		SpeechBubble.AddBubble (Translate.Simple ("AttackInfo4"), false, action);
		SpeechBubble.HideHelper ();
	}

	private void ShowBossInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("BossInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("BossInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("BossInfo3"));
		SpeechBubble.AddBubble (Translate.Simple ("BossInfo4"), false, action);
		SpeechBubble.HideHelper ();
	}

	/// <summary>
	/// The arena intro has three bubbles. The hero dungeon, attack and boss intros have four, and
	/// the defense and wild hunt intros have five.
	/// </summary>
	private void ShowArenaInfo(SimpleDelegate action=null)
	{
		SpeechBubble.AllowSkip ();
		SpeechBubble.ShowHelper (null);
		SpeechBubble.AddBubble (Translate.Simple ("ArenaInfo1"));
		SpeechBubble.AddBubble (Translate.Simple ("ArenaInfo2"));
		SpeechBubble.AddBubble (Translate.Simple ("ArenaInfo3"), false, action);
		SpeechBubble.HideHelper ();
	}

	public override void BeforeWindowIsShown ()
	{
		// The event boss button replaces the regular one only while the FIGHT_NIDHOGG cyclic event
		// exists, has started and has not ended.
		CyclicEventManager.CyclicData cyclicData = CyclicEventManager.FindEvent (RankingWindow.MiscType.FIGHT_NIDHOGG);
		if (cyclicData != null && cyclicData.IsStarted() && !cyclicData.IsEnded()) {
			this.ultraBoss.gameObject.SetActive (true);
			this.enterBossSlayerMode.gameObject.SetActive (false);
		}else{
			this.ultraBoss.gameObject.SetActive (false);
			this.enterBossSlayerMode.gameObject.SetActive (true);
		}
		// Attack shows the DAILY_EN value, with 0 as the fallback given to ToInt. The other cost
		// labels append "+", except boss, which shows the plain cost.
		attackLimitLabel.SetTextWithRender (SpecialMath.ToInt (GameData.miscData ["DAILY_EN"], 0).ToString ());
		defenseLimitLabel.SetTextWithRender ((LimitManager.entryCost["DEFENSE_W1"])+"+");
		wildHuntLimitLabel.SetTextWithRender (LimitManager.entryCost["WILD_HUNT"]+"+");
		heroDungeonLimitLabel.SetTextWithRender (LimitManager.entryCost["HERO_DUNGEON_1"]+"+");
		enterBossSlayerModeLimitLabel.SetTextWithRender (LimitManager.entryCost["BOSS"]+"");
		Title = Translate.Simple ("Attack");
		EntryLimiter.Show(null,true);

		if (TutorialManager.GetProgress (TutorialType.WILD_HUNT) == 0) {
			wildHuntInfo.gameObject.SetActive (false);
		}
		// Defense uses <= 0 so that its info button is also hidden in the -1 lock state. The other
		// modes hide theirs only at 0.
		if (TutorialManager.GetProgress (TutorialType.DEFENSE) <= 0) {
			defenseInfo.gameObject.SetActive (false);
		}
		if (TutorialManager.GetProgress (TutorialType.HERO_DUNGEON) == 0) {
			heroDungeonInfo.gameObject.SetActive (false);
		}
		if (TutorialManager.GetProgress (TutorialType.ATTACK) == 0) {
			attackInfo.gameObject.SetActive (false);
		}
		if (TutorialManager.GetProgress (TutorialType.BOSS) == 0) {
			bossInfo.gameObject.SetActive (false);
		}
		if (TutorialManager.GetProgress (TutorialType.ARENA) == 0) {
			arenaInfo.gameObject.SetActive (false);
		}

		// Locks are recomputed on every showing. This works because winManagerStarted was already
		// set during setup.
		OnMaxMightChanged ();

		// For these two tasks, guide arrows point at the attack or defense button inside this
		// window.
		if(TasksManager.LastSelectedTask==TasksManager.TaskID.TASK69){
			ArrowManager.ShowArrow(this.attackPlayer.gameObject,ArrowManager.ParentType.WINDOW,1.5f,-0.2f,-90,2,-0.5f,ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		}

		if(TasksManager.LastSelectedTask==TasksManager.TaskID.TASK75){
			ArrowManager.ShowArrow(this.defense.gameObject,ArrowManager.ParentType.WINDOW,1.5f,-0.2f,-90,2,-0.5f,ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		}

		// Unchain effects from the previous showing are destroyed here. The list is then cleared
		// so that destroyed objects are not touched again.
		foreach(GameObject go in removeThis){
			GameObject.Destroy(go);
		}
		removeThis.Clear();
	}

	public override void OnWindowClose ()
	{
		// When one of the same two tasks is selected, the guide arrow moves to the main attack
		// button outside this window.
		EntryLimiter.Hide ();
		if(TasksManager.LastSelectedTask==TasksManager.TaskID.TASK69 || TasksManager.LastSelectedTask==TasksManager.TaskID.TASK75){
			ArrowManager.ShowArrow(ElementManager.Get("AttackButton").GetGameObject,ArrowManager.ParentType.NONE,0.94f,0.05f,-45,1.25f,-0.5f,ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		}
	}

	/// <summary>
	/// This method is public and static, so it needs no window instance. Here it runs before each
	/// player attack request.
	/// </summary>
	public static void Attack(){
		CombatLogic.ResetAllID ();
	}
}
