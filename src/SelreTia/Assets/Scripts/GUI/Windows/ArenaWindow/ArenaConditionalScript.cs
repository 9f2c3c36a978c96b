/*
 * Runs the arena fight. It registers itself as the static Instance, fills hero platforms for both
 * sides from queues of hero ids, and counts down four seconds before combat. It then refills empty
 * or dead platforms and decides the winner. OnGUIScriptStart must run first because it creates the
 * queues and lists and preloads the spawn effect; OnLoad then performs the initial spawn and
 * enables Update. An id of -1 in a queue marks a missing hero and is never assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArenaConditionalScript : AbstractConditionalScript
{
	public GameObject enemyNick;
	public SpriteRenderer avatarIcon;
	public SpriteRenderer avatarFrame;

	private TextBoxWidthScript timeLeft;
	private float timerStart = 4.00f;
	private bool isLoaded = false;

	public static ArenaConditionalScript Instance;
	public static bool IsInstnaceSet {
		get{
			return Instance != null;
		}
	}

	[HideInInspector]
	public Queue<int> enemyHeroes = default(Queue<int>);
	[HideInInspector]
	public Queue<int> playerHeroes = default(Queue<int>);
	public Dictionary<int, Hero> enemyHeroesDictionary = default(Dictionary<int, Hero>);
	public List<HeroPlatform> playerPlatforms = default(List<HeroPlatform>);
	public List<HeroPlatform> enemyPlatforms = default(List<HeroPlatform>);

	public Sprite[] numbers;
	public SpriteRenderer playerCounter;
	public SpriteRenderer enemyCounter;
	public EasingComponent playerEasingComponent;
	public EasingComponent enemyEasingComponent;

	private int prevPlayerHeroes = 0;
	private int prevEnemyHeroes = 0;

	public bool FriendlyActivated {get;private set;}
	public bool Started { get; private set; }

	public override void OnGUIScriptStart() {
		Instance = this;
		timeLeft = ElementManager.Get<TextBoxWidthScript>("Arena.TimeLeft");
		playerPlatforms = new List<HeroPlatform>();
		enemyPlatforms = new List<HeroPlatform>();
		enemyHeroes = new Queue<int>();
		playerHeroes = new Queue<int>();
		ResourceManager.Load("FX/ArenaSpawn");

		GameObject _fx = Object.Instantiate(Resources.Load<GameObject>("FX/arena_fx")) as GameObject;
		_fx.transform.position = new Vector3(0,0,0);
	}

	public void OnLoad() {
		SpawnPlayerHeroes(true);
		SpawnEnemyHeroes(true);

		isLoaded = true;
		SoundManager.PlaySound(SoundName.ARENA_START);
		// Initial boom!
		GameObject boom = Object.Instantiate(Resources.Load<GameObject>("FX/ArenaStart")) as GameObject;
		Object.Destroy(boom,10);
		boom.transform.position = new Vector3(0,0,-10);
	}

	void Update(){
		if (!isLoaded) {
			return;
		}
		// The countdown stops once combat has started or the battle has ended.
		if (!Started && false == UnitManager.Instance.endedOnce && false == UnitManager.Instance.finishBattle) {
			RefreshTimeLeft();
		}
	}

	void OnArenaStart() {
		SpawnPlayerHeroes();
		SpawnEnemyHeroes();
		foreach (HeroPlatform item in BarracksManager.HeroPlatforms) {
			item.FindTarget();
		}
		CheckFinishConditions();
	}

	void RefreshTimeLeft () {
		timerStart -= Time.deltaTime;
		if (timerStart <= 0) {
			timerStart = 0;
			Started = true;
			OnArenaStart();
			timeLeft.gameObject.SetActive(false);
		} else {
			// The label shows whole seconds rounded up, so 2.3 seconds left displays 3. It is
			// rewritten only when a new second starts.
			float sec = Mathf.Ceil( timerStart % 60 );
			if (CoreScript.NewSecondStarted) {
				timeLeft.SetText (sec.ToString() );
			}
		}
	}

	/// <summary>
	/// Counts the queued ids other than -1, plus the platforms holding a living hero. The total
	/// indexes numbers directly, so it must stay below that array's length. The easing effect plays
	/// only after the initial spawn, and only when the count changed.
	/// </summary>
	int RefreshCounter(bool isInit, SpriteRenderer counter, Queue<int> heroes, List<HeroPlatform> platforms, EasingComponent eComponent, int prevCount) {
		int number = 0;
		foreach (int idx in heroes) {
			if(idx != -1){
				number ++;
			}
		}

		foreach (HeroPlatform item in platforms) {
			if(item.HeroId != -1 && !item.GetUnitsList[0].IsDead){
				number ++;
			}	
		}
		counter.sprite = numbers[number];
		if (isInit == false && prevCount != number) {
			eComponent.ResetAndPlay();
		}
		return number;
	}

	void SpawnHeroes(bool initSpawn, Queue<int> heroes, List<HeroPlatform> platforms) {
		foreach (HeroPlatform item in platforms) {
			if (heroes.Count == 0) {
				break;
			}
			// Only empty platforms, or platforms whose first unit is dead, take a new hero.
			if(item.HeroId == -1 || item.GetUnitsList[0].IsDead){
				// On the initial spawn, a -1 at the head is consumed together with the platform,
				// leaving that platform empty; later spawns skip -1 entries instead. For example,
				// a queue of [-1, 7] with two empty platforms gives hero 7 to the second platform
				// at start, but to the first platform afterwards.
				if (initSpawn) {
					if (heroes.Peek() == -1) {
						heroes.Dequeue();
						continue;
					}
				} else {
					while (heroes.Count > 0 && heroes.Peek() == -1) {
						heroes.Dequeue();
					}
					if (heroes.Count == 0) {
						break;
					}
				}
				item.AssignHero(heroes.Dequeue());
				((HeroUnit)item.GetUnitsList[0]).ApplyCondition (new Conditions.DampenedHealing ());
				if (false == initSpawn) {
					// Add fx
					SpawnFX (item);
				}
			}	
		}
	}

	void SpawnFX (HeroPlatform platform)
	{
		GameObject _fx = Object.Instantiate(ResourceManager.GetResource("FX/ArenaSpawn")) as GameObject;
		Vector3 _pos = platform.GetBuildingPrefab.prefabGameObject.transform.position;
		_fx.transform.position = new Vector3(_pos.x, _pos.y, -1.5f);
		Object.Destroy(_fx, 5);
		((HeroUnit)(platform.GetUnitsList[0])).SpawnFX = HeroUnit.SpawnFxState.SPAWN;
	}

	public void SpawnPlayerHeroes(bool initSpawn = false) {
		FriendlyActivated = true;
		prevPlayerHeroes = RefreshCounter (initSpawn, playerCounter, playerHeroes, playerPlatforms, playerEasingComponent, prevPlayerHeroes);
		SpawnHeroes (initSpawn, playerHeroes, playerPlatforms);
	}

	public void SpawnEnemyHeroes(bool initSpawn = false) {
		FriendlyActivated = false;
        // Enemy ids are resolved by swapping HeroManager's dictionary for enemyHeroesDictionary.
        // The original is restored afterwards so later lookups see the player's heroes again.
        Dictionary<int, Hero> heroesBeforeArena = HeroManager.DictionaryOfHeroes;
        HeroManager.ReplaceHeroesDictionary(enemyHeroesDictionary);
		prevEnemyHeroes = RefreshCounter (initSpawn, enemyCounter, enemyHeroes, enemyPlatforms, enemyEasingComponent, prevEnemyHeroes);
		SpawnHeroes (initSpawn, enemyHeroes, enemyPlatforms);
        HeroManager.ReplaceHeroesDictionary(heroesBeforeArena);
	}

	/// <summary>
	/// A non-empty queue counts as alive even if it holds only -1 entries.
	/// </summary>
	bool CheckForAliveUnits (List<HeroPlatform> platforms, Queue<int> heroes) {
		if (heroes.Count == 0) {
			foreach (HeroPlatform item in platforms) {
				if(item.HeroId != -1 && !item.GetUnitsList[0].IsDead){
					return true;
				}	
			}
			return false;
		} else {
			return true;
		}
	}

	public void CheckFinishConditions (bool checkFriendly = true, bool checkEnemy = true) {
		if (UnitManager.Instance.finishBattle) {
			return;
		}

		// The player side is checked first, so if both sides are empty the battle ends as a loss.
		if (checkFriendly && !CheckForAliveUnits(playerPlatforms, playerHeroes)) {
	        UnitManager.Instance.EndCombat(false);
		} else if (checkEnemy && !CheckForAliveUnits(enemyPlatforms, enemyHeroes)) {
			// TASK103 progresses when its first parameter is at least the number of player heroes
			// that died, as listed in the summary window.
			if (TasksManager.ContainsTask(TasksManager.TaskID.TASK103) &&
			    int.Parse(TasksManager.GetTaskByID(TasksManager.TaskID.TASK103).parameters[0]) >= ElementManager.Get<SummaryWindow>("WindowType."+WindowType.SUMMARY).playerDeadHeroes.Count) {
				TasksManager.IncreaseProgress(TasksManager.TaskID.TASK103);
			}
	        UnitManager.Instance.EndCombat(true);
		}
	}

	public void SetAvatar( string avatarKey ) {
		// The update waits until all windows are ready because the chat window supplies the
		// miniature data. When flipAxisX is true the rotation stays at 0; otherwise the icon turns
		// 180 degrees around Y.
		WindowManager.ExecuteWhenAllWindowsAreReady(delegate {
			ChatWindow.MiniatureData data = ElementManager.Get<ChatWindow>( "WindowType." + WindowType.CHAT ).GetMiniatureByKey(avatarKey);
			avatarFrame.sprite = ReferenceDictionary.GetSprite( data.frameKey );
			avatarIcon.sprite = CommonReferences.FindMiniature( data.miniatureKey );
			avatarIcon.transform.localRotation = Quaternion.Euler(0.0f, data.flipAxisX ? 0.0f : 180.0f, 0.0f);
		});
	}
}
