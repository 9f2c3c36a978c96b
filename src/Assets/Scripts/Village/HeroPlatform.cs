/*
 * Holds one hero in a 3x3 building, shows a respawn bar above it while that hero is respawning,
 * and plays a spawn effect when a hero is swapped in. AssignHero clears the old hero's platform
 * flag, any pending spawn effect and the old bar, then calls the base AssignHero and rebuilds the
 * bar and the effect flag for the new hero. Update holds the flagged effect back until no window
 * is open. Moving the building moves the bar and the effect and tells the hero's skill. In arena
 * play, FindTarget replaces the base targeting with a closest-opponent search for the first unit.
 */
using UnityEngine;

public class HeroPlatform : BuildingWithHero
{
	private HeroRespawnBar respBar;
	private float respBarOffsetY;
	private GameObject effect;
	private GameObject spawnEffect;
	private bool createSpawnEffect;
	private ulong spawnDelayID;

	public HeroPlatform() : base(3,3, -1, -1) { }

	public HeroPlatform(int x, int y, int level, int heroId = -1) : base(x, y, 3, 3, -1, -1, level, heroId) { }

	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------

	public HeroRespawnBar RespBar
	{
		get { return respBar; }
	}

	public bool IsRespawnBarVisible
	{
		get
		{
			if (respBar == null)
				return false;
			return respBar.IsDestroyed() == false;
		}
	}

	protected override void Initialize()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.HERO_PLATFORM);
		base.Initialize();
		// The respawn bar is drawn 0.6 units higher than barOffsetY.
		respBarOffsetY = barOffsetY + 0.6f;
		PlayHeroPlatformFx();
	}

	public override void Destroy()
	{
		BarracksManager.RemoveHeroPlatform(this);
		base.Destroy();
	}

	protected override void SetPropertiesToLevel()
	{
		base.SetPropertiesToLevel();
		// Upgrades is indexed by level minus one, so level 1 reads element 0; the range is
		// converted from pixels to Unity units before the oval is scaled.
		range = SpecialMath.PixelsSizeToUnity(((HeroPlatformUpgradeConfig)buildingConfig.Upgrades[buildingLevel - 1]).range);
		ScaleOval();
	}

	protected override void OnBuildingMove(Vector2 currentUnityPosition)
	{
		base.OnBuildingMove(currentUnityPosition);
		// The bar is only moved while it exists and has not been destroyed.
		if (respBar != null && respBar.IsDestroyed() == false)
		{
			respBar.SetPosition = new Vector3(currentUnityPosition.x,
				currentUnityPosition.y + respBarOffsetY,
				-8);
		}
		RefreshEffectPosition();

		// The skill is only told when the first unit is a HeroUnit.
		if (myUnits.Count > 0 && myUnits[0] is HeroUnit)
		{
			var hero = myUnits[0] as HeroUnit;
			hero.Hero.Skill.OnPlatformMove(hero);
		}
	}

	public override void AssignHero(int id)
	{
		AssignHero(id, false);
	}

	public void AssignHero(int id, bool forceSpawnEffect)
	{
		// The previous id is kept so that the code below can tell whether the hero actually
		// changed.
		int originalHeroId = HeroId;
		// Cancels a spawn effect left from an earlier assignment, both the visual and its delayed
		// position update, so it cannot fire on the new hero.
		GameObject.Destroy(spawnEffect);
		createSpawnEffect = false;
		DelayDelegate.Cancel(spawnDelayID);
		if (HeroManager.DictionaryOfHeroes.ContainsKey(HeroId))
		{
			var oldHero = HeroManager.DictionaryOfHeroes[HeroId];
			oldHero.IsOnPlatform = false;
			oldHero.Skill.OnUnsetOnPlatform();
		}

		base.AssignHero(id);
		// The old bar is always discarded and is only rebuilt below for a respawning hero in
		// village play.
		if (respBar != null)
			respBar.Destroy();
		respBar = null;
		if (id != -1 &&
			Main.gameplayType == GameplayType.Village)
		{
			var newHero = HeroManager.DictionaryOfHeroes[id];
			if (newHero.IsRespawning)
			{
				ShowRespawnBar(newHero.totalRespawnTime);
				SetRespawnTime(newHero.respawnTime, newHero.totalRespawnTime);
			}
			// The && is evaluated before the ||, so the effect is flagged when a window is open
			// and the hero changed, or whenever forceSpawnEffect is true.
			if (WindowManager.CurrentWindow != WindowType.NONE && originalHeroId != id || forceSpawnEffect )
				createSpawnEffect = true;
		}
		// Because of the ContainsKey check, an id of -1 skips this block; otherwise myUnits[0] is
		// handed to the skill.
		if (HeroManager.DictionaryOfHeroes.ContainsKey(id))
		{
			var hero = HeroManager.DictionaryOfHeroes[id];
			hero.IsOnPlatform = true;
			hero.Skill.OnSetOnPlatform(myUnits[0] as HeroUnit);
		}
		PlayHeroPlatformFx();
	}

	public override void Update()
	{
		base.Update();
		// The effect is deferred here until every window is closed, then played once.
		if (createSpawnEffect && WindowManager.CurrentWindow == WindowType.NONE)
			CreateSpawnEffect();
	}

	/// <summary>
	/// The effect is parented to the building and destroyed after 5 s. The unit is marked SPAWN,
	/// which makes arena FindTarget skip it. After 1.5 s the delayed call copies SavedPosition into
	/// the unit's data position, and spawnDelayID lets AssignHero cancel that call.
	/// </summary>
	private void CreateSpawnEffect()
	{
		var resFX = ResourceManager.GetResource ("FX/ArenaSpawn");
		GameObject fx = (GameObject)GameObject.Instantiate(resFX);
		Vector3 pos = GetBuildingPrefab.prefabGameObject.transform.position;
		fx.transform.position = new Vector3 (pos.x, pos.y, -1.5f);
		fx.transform.parent = GetBuildingPrefab.prefabGameObject.transform;
		GameObject.Destroy (fx, 5.0f);

		HeroUnit heroTmp = (HeroUnit)GetUnitsList [0];
		heroTmp.SpawnFX = HeroUnit.SpawnFxState.SPAWN;
		spawnDelayID = DelayDelegate.Add(1.5f, delegate
		{
			heroTmp.DataPosX = (int)SavedPosition.x;
			heroTmp.DataPosY = (int)SavedPosition.y;
		});
		SoundManager.PlaySound(SoundName.HERO_PLATFORM_SPAWN);
		createSpawnEffect = false;
		heroTmp.Hero.Skill.OnCreateSpawnEffect();
	}

	/// <summary>
	/// Zeroes the hero's total respawn time and completes any bar. It then shows the respawn FX
	/// directly and raises the resurrect event for the current HeroId.
	/// </summary>
	public void PremiumResurrect()
	{
		Hero hero = HeroManager.DictionaryOfHeroes[HeroId];
		hero.totalRespawnTime = 0;
		ForceRespawnComplete();
		((HeroUnit)GetUnitsList[0]).ShowRespawnFX();
		((HeroUnit)GetUnitsList [0]).Hero.Skill.OnRespawnFX();
		GS_Events.RequestEvent(GS_Events.HeroResurrect, HeroId);
	}

	/// <summary>
	/// Does nothing while a bar is already visible. The new bar is placed by calling OnBuildingMove
	/// with the current screen position. Units stay ghosts until its completion delegate clears the
	/// flag and shows the respawn FX.
	/// </summary>
	public void ShowRespawnBar(int timeInSeconds)
	{
		if (IsRespawnBarVisible == false)
		{ // HERO RESPAWNING BAR
			respBar = new HeroRespawnBar(timeInSeconds);
			respBar.OnCompleteMethod = delegate
			{
				myUnits.ForEach(delegate(Unit u)
				{
					u.IsGhost = false;
				});
				((HeroUnit)GetUnitsList[0]).ShowRespawnFX();
			};
			Vector2 pos = Isometric.MapToScreen(posX, posY);
			OnBuildingMove(pos);
			
			foreach (Unit unit in myUnits)
			{
				unit.IsGhost = true;
			}
		}
	}

	/// <summary>
	/// Has no effect when there is no bar.
	/// </summary>
	public void SetRespawnTime(float currentTime, int maxTime)
	{
		if (respBar != null)
		{
			respBar.SetTime(currentTime, maxTime);
		}
	}

	public void ForceRespawnComplete()
	{
		if (respBar != null)
			respBar.ForceComplete();
	}

	public void PlayHeroPlatformFx()
	{
	}

	/// <summary>
	/// The effect is put at the building's origin, found as the first sorted child's world position
	/// minus its local position, with z lowered by 50.
	/// </summary>
	private void RefreshEffectPosition()
	{
		if (effect == null)
			return;

		Transform mainObj = buildingPrefab.GetAnySortedChild(0).transform;
		effect.transform.position = new Vector3(mainObj.position.x - mainObj.localPosition.x,
		                                        mainObj.position.y - mainObj.localPosition.y,
		                                        mainObj.position.z - 50);
	}

	protected override void HealthZero()
	{
		if (effect != null)
			GameObject.Destroy(effect);
		base.HealthZero();
	}

	public override void FindTarget(bool checkTimer = false)
	{
		if (Main.gameplayType != GameplayType.Arena)
		{
			base.FindTarget(checkTimer);
		}
		else
		{
			// When checkTimer is set, searches are skipped while searchTime is below 0.5.
			if(checkTimer && searchTime < 0.5f)
				return;
			
			// Retargets only while the first unit is idle, the arena has started and the unit is
			// not mid-spawn.
			if(myUnits.Count > 0 &&
			   myUnits[0].IsAttacking == false &&
			   ArenaConditionalScript.IsInstnaceSet &&
			   ArenaConditionalScript.Instance.Started && 
				((HeroUnit)myUnits[0]).SpawnFX != HeroUnit.SpawnFxState.SPAWN )
			{
				Unit newTarget = null;
				if(myUnits[0].IsFriendly)
				{
					newTarget = UnitManager.Instance.GetClosestNotFriendlyUnit(myUnits[0].DataPosX, myUnits[0].DataPosY);
				}
				else
				{
					newTarget = UnitManager.Instance.GetClosestFriendlyUnit(myUnits[0].DataPosX, myUnits[0].DataPosY);
				}

				// The path is reset only when the target actually changes, so repeated searches
				// that find the same unit keep the current path.
				if(target != newTarget)
				{
					myUnits[0].ResetPath();
					target = newTarget;
				}
			}
		}
	}
}
