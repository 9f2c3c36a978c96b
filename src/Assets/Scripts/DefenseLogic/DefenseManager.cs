/*
 * Runs a defense match as a sequence of timed enemy waves read from a DefenseConfig for the static
 * defense_level. CreateInstance builds a single static instance and spawns wave 0 at once, and the
 * static Update then drives UpdateDefenseMode each frame. A wave ends on timeout or when no
 * non-friendly unit is alive. GetWaveRewards then raises a server event and pauses play until
 * DisplayRewards clears serverSync and its reward object is gone; after that, setWave advances to
 * the next wave. SetWave splits a wave's units into groups, each spawned from a different map
 * edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefenseManager
{
	/// <summary>
	/// Values 1 to 48 are classic levels; the two values above VALHALLA_VALUE make IsValhallaMode
	/// true.
	/// </summary>
	public enum DEFENSE_LEVEL {
		DEFENSE_1 = 1,
		DEFENSE_2 = 2,
		DEFENSE_3 = 3,
		DEFENSE_4 = 4,
		DEFENSE_5 = 5,
		DEFENSE_6 = 6,
		DEFENSE_7 = 7,
		DEFENSE_8 = 8,
		DEFENSE_9 = 9,
		DEFENSE_10 = 10,
		DEFENSE_11 = 11,
		DEFENSE_12 = 12,
		DEFENSE_13 = 13,
		DEFENSE_14 = 14,
		DEFENSE_15 = 15,
		DEFENSE_16 = 16,
		DEFENSE_17 = 17,
		DEFENSE_18 = 18,
		DEFENSE_19 = 19,
		DEFENSE_20 = 20,
		DEFENSE_21 = 21,
		DEFENSE_22 = 22,
		DEFENSE_23 = 23,
		DEFENSE_24 = 24,
		DEFENSE_25 = 25,
		DEFENSE_26 = 26,
		DEFENSE_27 = 27,
		DEFENSE_28 = 28,
		DEFENSE_29 = 29,
		DEFENSE_30 = 30,
		DEFENSE_31 = 31,
		DEFENSE_32 = 32,
		DEFENSE_33 = 33,
		DEFENSE_34 = 34,
		DEFENSE_35 = 35,
		DEFENSE_36 = 36,
		DEFENSE_37 = 37,
		DEFENSE_38 = 38,
		DEFENSE_39 = 39,
		DEFENSE_40 = 40,
		DEFENSE_41 = 41,
		DEFENSE_42 = 42,
		DEFENSE_43 = 43,
		DEFENSE_44 = 44,
		DEFENSE_45 = 45,
		DEFENSE_46 = 46,
		DEFENSE_47 = 47,
		DEFENSE_48 = 48,
		DEFENSE_10001 = 10001,
		DEFENSE_10100 = 10100
	}

	/// <summary>
	/// Any level numbered VALHALLA_VALUE + 1 or higher, such as 10001 or 10100, counts as Valhalla.
	/// </summary>
	public const int VALHALLA_VALUE = 10000;

	/// <summary>
	/// Number of spawn groups per wave; each group takes a distinct entry of SIDES, so neither
	/// count may exceed its four sides.
	/// </summary>
	const int GROUPS_IN_WAVE = 3;
	const int VALHALLA_GROUPS_IN_WAVE = 4;

	/// <summary>
	/// Serves both as the margin kept from map corners when choosing a spawn point and as the
	/// spread of each unit around that point, in map cells.
	/// </summary>
	const int SPREAD_FACTOR = 5;

	/// <summary>
	/// Seconds a wave lasts before it ends by timeout.
	/// </summary>
	const float TIME_PER_WAVE = 180f;
	/// <summary>
	/// Gap in world units between the bottle slots laid out by DisplayRewards.
	/// </summary>
	const float SPACE_BETWEEN = 0.3f;

    /// <summary>
    /// Zero-based index into dc.waves; it equals dc.waves.Length once the last wave is finished.
    /// </summary>
    private int currentWave;
	/// <summary>
	/// Incremented once per finished wave, and clamped by the RealWave setter to dc.waves.Length -
	/// 1.
	/// </summary>
	private int realWave; //max value that can be achived in this defense

	/// <summary>
	/// Seconds left in the current wave; it is set to 0 once no wave remains, which makes IsWin
	/// true.
	/// </summary>
	private float waveTimer;

	private DefenseConfig dc;

	private readonly int[] SIDES = new int[] {0, 1, 2, 3};

    /// <summary>
    /// Set once combat has been ended, so EndCombat is not called again from UpdateDefenseMode.
    /// </summary>
    private bool endScreen;

	/// <summary>
	/// True from a wave's reward request until DisplayRewards runs; UpdateDefenseMode and ForceQuit
	/// do nothing while it is set.
	/// </summary>
	private bool serverSync;

	/// <summary>
	/// Tells the next unpaused UpdateDefenseMode to advance currentWave and start that wave.
	/// </summary>
	private bool setWave;

	private SpawnNotificationManager spawnNotificationManager;

	private GameObject rewardAnimation;

	/// <summary>
	/// xpReward and bottlesReward sum every reward shown by DisplayRewards since CreateInstance.
	/// </summary>
	int xpReward;
	Dictionary<Bottle, int> bottlesReward;

	/// <summary>
	/// Static, so the level set through RunDefenseMode outlives Destroy and is read by the next
	/// CreateInstance.
	/// </summary>
	static DEFENSE_LEVEL defense_level = DEFENSE_LEVEL.DEFENSE_1;
	public static int XPReward { get {return instance.xpReward;} }
	public static Dictionary<Bottle, int> BottlesReward { get {return instance.bottlesReward;} }

	static DefenseManager instance;

	public static bool IsValhallaMode { 
		get {
			return (int) CurrentLevel >= DefenseManager.VALHALLA_VALUE + 1;
		}
	}

	public static bool IsClassicDefenseMode { 
		get {
			return !IsValhallaMode;
		}
	}

	static int GroupsInWave { 
		get {
			return IsValhallaMode ? VALHALLA_GROUPS_IN_WAVE : GROUPS_IN_WAVE;
		}
	}

	/// <summary>
	/// Shows the sync shield and requests a switch to defence gameplay. defense_level changes only
	/// when the passed delegate is invoked, so CurrentLevel keeps its old value until then.
	/// </summary>
	public static void RunDefenseMode(DEFENSE_LEVEL level)
	{
		var shield = ElementManager.Get("SyncEventShield");
		ServerSyncScript ss = shield.GetComponent<ServerSyncScript>();
		ss.Show();
		
		SimpleDelegate deleg_setLevel = () => {
			defense_level = level;
		};
		
		GS_Events.RequestEvent(GS_Events.ChangeGameplayType, new object[] { GameplayType.Defence, deleg_setLevel });
	}
	
	
	/// <summary>
	/// Drops any existing instance, but builds a new one only when Main.gameplayType is Defence;
	/// otherwise instance stays null and Update does nothing. Rewards and the wave index start at
	/// zero, and the first wave spawns immediately.
	/// </summary>
	public static void CreateInstance()
	{
		if(instance != null)
			Destroy();
		
		if(Main.gameplayType == GameplayType.Defence)
		{
			instance = new DefenseManager();	
			instance.dc = DefenseConfig.Load(defense_level);
			instance.currentWave = 0;
			instance.xpReward = 0;
			instance.bottlesReward = new Dictionary<Bottle, int>();
			
			instance.spawnNotificationManager = new SpawnNotificationManager();
			
			instance.StartWave();

			if(IsValhallaMode)
				CombatLogic.LockTargetingHeroPlatforms();
		}
	}

	/// <summary>
	/// These copies let SetWave and SetUnitsToGroup lower quantity without changing the loaded
	/// dc.waves; levels stays the same array as in the source.
	/// </summary>
	WaveUnitConfig CloneUnitConfig(WaveUnitConfig wuc)
	{
		return new WaveUnitConfig()
		{
			quantity = wuc.quantity,
			levels = wuc.levels,
			unitType = wuc.unitType
		};
	}

	/// <summary>
	/// Keeps every hero field, so the copy can be cast back to WaveHeroUnitConfig when spawning.
	/// </summary>
	WaveHeroUnitConfig CloneHeroUnitConfig(WaveHeroUnitConfig whuc)
	{
		return new WaveHeroUnitConfig()
		{
			quantity = whuc.quantity,
			level = whuc.level,
			unitType = whuc.unitType,
			talentLevel = whuc.talentLevel,
			skillLevel = whuc.skillLevel,
			heroType = whuc.heroType,
			isBoss = whuc.isBoss,
			bossHealth = whuc.bossHealth,
			bossDPS = whuc.bossDPS,
			rarity = whuc.rarity,
			stars = whuc.stars,
			talent = whuc.talent
		};
	}

	/// <summary>
	/// Moves units from the pool into group by random draws until limit units are taken. Each draw
	/// picks a config, takes between 1 and the smaller of its quantity and the units still needed,
	/// adds a clone with that quantity, and removes the source once it is exhausted. Example: limit
	/// 5 with a picked quantity of 8 caps the draw at 5; taking 3 leaves 5 in the source and caps
	/// the next draw at 2.
	/// </summary>
	void SetUnitsToGroup(List<WaveUnitConfig> group, List<WaveUnitConfig> waveUnitConfigCopy, int limit)
	{
		int currentSpawned = 0, spawnQuantity, random;
		
		while(currentSpawned < limit)
		{
			random = UnityEngine.Random.Range(0, waveUnitConfigCopy.Count);
			
			spawnQuantity = waveUnitConfigCopy[random].quantity;
			
			if(spawnQuantity > limit - currentSpawned)
				spawnQuantity = limit - currentSpawned;
			
			spawnQuantity = UnityEngine.Random.Range(1, spawnQuantity + 1);
			
			currentSpawned += spawnQuantity;
		
			WaveUnitConfig temp = null;
			if(waveUnitConfigCopy[random].unitType == Unit.UnitType.HERO) 
				temp = CloneHeroUnitConfig((WaveHeroUnitConfig)waveUnitConfigCopy[random]);
			else
				temp = CloneUnitConfig(waveUnitConfigCopy[random]);

			temp.quantity = spawnQuantity;
			
			group.Add(temp);
			
			// Lowers the pooled copy, so later groups draw only what is left.
			waveUnitConfigCopy[random].quantity -= spawnQuantity;
			
			if(waveUnitConfigCopy[random].quantity <= 0)
				waveUnitConfigCopy.RemoveAt(random);
		}
	}

	/// <summary>
	/// Ends the wait started by GetWaveRewards and builds the reward display under a new
	/// rewardAnimation object; UpdateDefenseMode stays paused while that object exists. Each bottle
	/// stack is shown and added into bottlesReward, and xp, when given, is added into xpReward.
	/// </summary>
	public static void DisplayRewards(Dictionary<Bottle, int> bottleStacks, int? xp = null)
	{
		instance.serverSync = false;

		instance.rewardAnimation = new GameObject();
		instance.rewardAnimation.transform.position = new Vector3(0f, 0f, -12f);
		AnimatedRewardScript ars = instance.rewardAnimation.AddComponent<AnimatedRewardScript>();

		float bottleX;

		if(bottleStacks != null && bottleStacks.Count > 0)
		{
			// Centers the slots around x = 0 using integer division. Three stacks give -1, 0, 1;
			// four give -2 + 0.5, so -1.5 to 1.5. Each step is scaled by the slot width plus
			// SPACE_BETWEEN.
			bottleX = -bottleStacks.Count / 2;
			if(bottleStacks.Count % 2 == 0)
				bottleX += 0.5f;
			
			GameObject go;
			GameObject prefab1 = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
			BottleButtonScript bsc;
			foreach(KeyValuePair<Bottle, int> item in bottleStacks)
			{
				go = (GameObject) GameObject.Instantiate(prefab1);
				bsc = go.GetComponent<BottleButtonReferenceScript>().childScript;
				bsc.parentSlot = go;
				go.transform.parent = instance.rewardAnimation.transform;
				// Resets the position under the parent before x is set in world space, so y and z
				// come from the parent.
				go.transform.localPosition = StaticDefinition.Vector3Zero;
				go.transform.position = new Vector3(bottleX * (bsc.Width + SPACE_BETWEEN), go.transform.position.y, go.transform.position.z);
				bottleX++;
				
				bsc.SetBottle(item.Key, item.Value);
				bsc.Disable(Color.white);

				if(instance.bottlesReward.ContainsKey(item.Key))
					instance.bottlesReward[item.Key] += item.Value;
				else
					instance.bottlesReward.Add(item.Key, item.Value);
				
				AnalyticsManager.LogDefenceWin(item.Key, item.Value);
			}
		}

		if(xp != null)
		{
			instance.xpReward += xp.Value;

			GameObject prefab2 = Resources.Load<GameObject>("GUI/Prefabs/SomeText");
			GameObject go2 = (GameObject) GameObject.Instantiate(prefab2);
			go2.transform.parent = instance.rewardAnimation.transform;
			go2.transform.localPosition = new Vector3(0.1f, -1.7f, 0);
			go2.GetComponentInChildren<TextBoxWidthScript>().SetText(SpecialMath.FormatNumber(xp.Value) + "<symbols>E</>");
		}

		ars.Run(6f);
	}

	/// <summary>
	/// Pauses the wave loop and flags the next wave, then reports the finished wave, the level and
	/// the heroes eligible for experience through DefenseWaveFinish. RealWave++ goes through the
	/// clamping setter.
	/// </summary>
	void GetWaveRewards()
	{
		serverSync = true;
		setWave = true;
        RealWave++;
        GS_Events.RequestEvent(GS_Events.DefenseWaveFinish, new object[] { CurrentWave, CurrentLevel, HeroManager.HeroesViableForExp.ToArray() });
	}

    /// <summary>
    /// Spawns dc.waves[currentWave]. Hero and non-hero configs are cloned into separate pools, each
    /// pool is split evenly over GroupsInWave groups, and each group spawns at a random point on a
    /// different map edge.
    /// </summary>
    void SetWave()
    {
        List<int> sides = new List<int>(SIDES);

        List<WaveUnitConfig>[] groups = new List<WaveUnitConfig>[GroupsInWave];
        List<WaveUnitConfig> waveUnitConfigCopy = new List<WaveUnitConfig>();
        List<WaveUnitConfig> waveHeroUnitConfigCopy = new List<WaveUnitConfig>();

        int allUnitSum = 0;
        int heroSum = 0;
        foreach(WaveUnitConfig myApp in dc.waves[currentWave])
        {
            if(myApp.unitType == Unit.UnitType.HERO)
            {
                waveHeroUnitConfigCopy.Add(CloneHeroUnitConfig((WaveHeroUnitConfig)myApp));
                heroSum += myApp.quantity;
            }
            else
            {
                waveUnitConfigCopy.Add(CloneUnitConfig(myApp));
                allUnitSum += myApp.quantity;
            }
        }

        // Integer division leaves a remainder in the pools; for example, 10 units over 3 groups
        // gives 3 each and leaves 1 unit.
        int unitPerGroup = allUnitSum / groups.Length;
        int heroesPerGroup = heroSum / groups.Length;
         
        for(int i = 0; i < groups.Length; ++i)
        {
            groups[i] = new List<WaveUnitConfig>();
            SetUnitsToGroup(groups[i], waveUnitConfigCopy, unitPerGroup);
            SetUnitsToGroup(groups[i], waveHeroUnitConfigCopy, heroesPerGroup);
        }

        // Leftover configs go one per group by index, so the remainder lands in the first groups.
        for(int i = 0; i < waveUnitConfigCopy.Count; ++i)
            groups[i].Add(waveUnitConfigCopy[i]);

        for(int i = 0; i < waveHeroUnitConfigCopy.Count; ++i) 
            groups[i].Add(waveHeroUnitConfigCopy[i]);

        //Spawnowanie
        foreach(List<WaveUnitConfig> group in groups)
        {
            // Removing the chosen side keeps every group on a different edge.
            int rand = UnityEngine.Random.Range(0, sides.Count);
            int side = sides[rand];
            sides.RemoveAt(rand);
            
            Vector2 positionSpawn = Vector2.zero;
            switch (side)
            {
                // Sides 0 to 3 are the x = 0, y = 0, x = MapWidth - 1 and y = MapHeight - 1 edges.
                // The point along the edge stays SPREAD_FACTOR cells from both ends, and the int
                // Range excludes its upper bound.
                default:
                case 0: positionSpawn = new Vector2(0f, (float) UnityEngine.Random.Range(SPREAD_FACTOR, Map.MapHeight - 1 - SPREAD_FACTOR)); break;
                case 1: positionSpawn = new Vector2((float) UnityEngine.Random.Range(SPREAD_FACTOR, Map.MapWidth - 1 - SPREAD_FACTOR), 0f); break;
                case 2: positionSpawn = new Vector2((float) (Map.MapWidth - 1), (float) UnityEngine.Random.Range(SPREAD_FACTOR, Map.MapHeight - 1 - SPREAD_FACTOR)); break;
                case 3: positionSpawn = new Vector2((float) UnityEngine.Random.Range(SPREAD_FACTOR, Map.MapWidth - 1 - SPREAD_FACTOR), (float) (Map.MapHeight - 1)); break;
            }
            
            spawnNotificationManager.NotifyAboutPoint(Isometric.MapToScreen(positionSpawn));
            
            foreach(WaveUnitConfig wuc in group)
            {
                for(int i = 0; i < wuc.quantity; i++)
                {
                    Vector2 position = positionSpawn;
                    // Units on the x = 0 or x = MapWidth - 1 edges spread along y, and the others
                    // spread along x, by up to SPREAD_FACTOR either way; the float position is
                    // truncated when the unit is built.
                    if(position.x == 0f || position.x == Map.MapWidth - 1)
                        position.y = UnityEngine.Random.Range(position.y - SPREAD_FACTOR, position.y + SPREAD_FACTOR);
                    else
                        position.x = UnityEngine.Random.Range(position.x - SPREAD_FACTOR, position.x + SPREAD_FACTOR);
                    
                    switch(wuc.unitType)
                    {
                        case Unit.UnitType.VIKING:
                            UnitManager.Instance.Add(new Viking((int) position.x, (int) position.y, false, wuc.levels));
                        break; 

                        case Unit.UnitType.SHIELDMAIDEN:
                            UnitManager.Instance.Add(new Shieldmaiden((int) position.x, (int) position.y, false, wuc.levels));
                        break;

                        case Unit.UnitType.THIEF:
                            UnitManager.Instance.Add(new Thief((int) position.x, (int) position.y, false, wuc.levels));
                        break;
                            
                        case Unit.UnitType.DESTROYER:
                            UnitManager.Instance.Add(new Destroyer((int) position.x, (int) position.y, false, wuc.levels));
                        break;
                            
                        case Unit.UnitType.DRAGON:
                            UnitManager.Instance.Add(new Dragon((int) position.x, (int) position.y, false, wuc.levels, 1f, 0));
                        break;
                            
                        case Unit.UnitType.WITCH:
                            UnitManager.Instance.Add(new Witch((int) position.x, (int) position.y, false, wuc.levels));
                        break;
                            
                        case Unit.UnitType.BERSERKER:
                            UnitManager.Instance.Add(new Berserker((int) position.x, (int) position.y, false, wuc.levels));
                        break;
                            
                        case Unit.UnitType.VALKYRIE:
                            UnitManager.Instance.Add(new Valkyrie((int) position.x, (int) position.y, false, wuc.levels));
                        break;
                        
                        case Unit.UnitType.HERO:
                            WaveHeroUnitConfig whuc = (WaveHeroUnitConfig)wuc;
                            // The config's skillLevel is passed one lower; a config without a
                            // talent gets a random talent at talentLevel.
                            Hero hero = new Hero(-666, whuc.heroType, whuc.level, experience: 0, 
									talent: whuc.talent != null ? Talent.Create(whuc.talent.Value, whuc.talentLevel) : Talent.CreateRandom(whuc.talentLevel),
									skillLevel: whuc.skillLevel - 1, skillExperience: 0,
                                               isFriendly: false,
									overrideRarity: whuc.rarity, stars: whuc.stars);


							Unit heroUnit = null;
							
							// Bosses take custom health and DPS from the config and are built
							// through BossUnit instead of HeroUnit.
							if(whuc.isBoss)
							{
								hero.IsBoss = true;
								hero.CustomHealth = whuc.bossHealth;
								hero.CustomDPS = whuc.bossDPS;
								
								heroUnit = BossUnit.Create((int) position.x, (int) position.y, false, hero, -1);
							}
							else
								heroUnit = HeroUnit.Create((int) position.x, (int) position.y, false, hero);
							
							UnitManager.Instance.Add(heroUnit);
						break;

                        // Any unit type not handled above stops spawning with an exception.
                        default: throw new UnityException("Add to switch");
                    }
                }
            }
        }
        
        // Marks every non-friendly unit present as a ghost and scales its speed by a random 0.6 to
        // 1.2, including units from earlier waves that are still alive.
        if(IsValhallaMode)
        {
            foreach(Unit unit in UnitManager.Instance.GetTeamNotFriendly)
            {
                unit.IsGhost = true;
                unit.MovementSpeed *= UnityEngine.Random.Range(0.6f, 1.2f);
            }
        }
    }

    /// <summary>
    /// Clears setWave. If currentWave is below dc.waves.Length, it spawns that wave with a fresh
    /// TIME_PER_WAVE timer and a 1-based label. If currentWave equals dc.waves.Length, it sets the
    /// timer to 0 so IsWin becomes true.
    /// </summary>
    void StartWave()
    {
        setWave = false;

		if(currentWave <= dc.waves.Length)
		{
			if(currentWave == dc.waves.Length)
				waveTimer = 0f;
			else
			{
				ElementManager.Get<DefenseWaveLabelScript>("Defense.WaveLabel"). ChangeText((int)DefenseManager.CurrentLevel, instance.currentWave + 1);
				waveTimer = TIME_PER_WAVE;
				SetWave();
			}
		}
    }

	/// <summary>
	/// Stays idle while a reward is pending or shown, then advances a flagged wave. It counts the
	/// timer down and ends the wave on timeout or when no enemy is alive, then checks once for a
	/// win or a loss.
	/// </summary>
	void UpdateDefenseMode()
    {
		if(serverSync || instance.rewardAnimation != null)
			return;

		if(setWave)
		{
			instance.currentWave++;

			instance.StartWave();
		}

		if(!Main.Loading)
		{
			if(waveTimer > 0f && !UnitManager.Instance.finishBattle)
            {
                waveTimer -= Time.deltaTime;
                // Returning here skips the win check for this frame, so the finished wave's
                // rewards are requested before IsWin can end combat.
                if(waveTimer <= 0f || !UnitManager.Instance.IsAnyNotFriendlyUnitAlive())
                {
                    GetWaveRewards();
                    return;
                }
			}

			spawnNotificationManager.Update();

			if(!endScreen)
			{
				if(IsWin)
				{
					endScreen = true;
					
					//TASK107 - Defend Home Island
					if(TasksManager.ContainsTask(TasksManager.TaskID.TASK107))
					{
						if(!Map.FindBuildingByID(0).IsDestroyed)
							TasksManager.IncreaseProgress(TasksManager.TaskID.TASK107, 1);
					}

					UnitManager.Instance.EndCombat(true);
				} 
                else if(!UnitManager.Instance.IsAnyNotFriendlyBuildingExist() || IsValhallaMode)
				{
					if(!UnitManager.Instance.IsAnyFriendlyUnitAlive())
					{
						endScreen = true;
						UnitManager.Instance.EndCombat(false);
					}
				}
            }
		}
    }

	/// <summary>
	/// &amp;&amp; binds before ||. This is true when the last wave is running with no enemy alive,
	/// or whenever waveTimer is 0 or below, as it is after the last wave.
	/// </summary>
	bool IsWin {
        get {return currentWave == dc.waves.Length - 1 && !UnitManager.Instance.IsAnyNotFriendlyUnitAlive() || waveTimer <= 0f;}
    }

	/// <summary>
	/// Ends combat at once with the current IsWin result, unless a reward request is still pending.
	/// </summary>
	public static void ForceQuit()
	{
		if(instance.serverSync)
			return;

		instance.endScreen = true;
		UnitManager.Instance.EndCombat(instance.IsWin);
	}

	public static float WaveTimer { get { return instance.waveTimer; } }

	public static void Update()
    {
        if(instance != null)
            instance.UpdateDefenseMode();
    }

    public static void Destroy()
    {
        instance = null;
    }

    public static DEFENSE_LEVEL CurrentLevel   { get {return defense_level; }}
    public static int          CurrentWave   { get {return instance.currentWave;}}
	/// <summary>
	/// The setter caps realWave at the last wave index; with 10 waves, for example, it never
	/// exceeds 9.
	/// </summary>
	public static int          RealWave		 { get {return instance.realWave;} set { instance.realWave = Mathf.Min(value, instance.dc.waves.Length - 1);}}
}
