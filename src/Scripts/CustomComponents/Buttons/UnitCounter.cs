/*
 * Drives a battle button that shows either a unit type or one hero as an avatar miniature, writes
 * the shared selection state in UnitManager when clicked, and restyles itself every frame. One of
 * the four Initialize methods must run first: each builds the miniature, binds the unit type or
 * hero, and for live buttons sets the click handler. Update then reads UnitManager each frame to
 * choose the disabled, selected, dead or enabled look and the spawn count. Once a hero shows up in
 * spawnedHeroes, the button adds health and energy bars and swaps its click handler from picking
 * the hero for spawning to activating the spawned unit. Summary buttons skip these updates and
 * stay disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitCounter : ButtonScript
{
	private GameObject glowForHero;
	public GameObject GetGlowForHero
	{
		get { return glowForHero; }
	}

	private Unit.UnitType uType;
	private Hero hero;
	/// <summary>
	/// Gives -1 for unit-type buttons, because CommonInit clears the hero.
	/// </summary>
	public int HeroID {get { return hero != null ? hero.Id : -1; }}

	public Material spriteMaterial;
	public Material fontMaterial;

	/// <summary>
	/// Update restyles the button only while this is true; the summary initializers leave it false.
	/// </summary>
	private bool allowUpdates = false;
	private bool isHero = false;
	/// <summary>
	/// Stays true until the hero appears in spawnedHeroes, so the bars and the second click handler
	/// are built just once.
	/// </summary>
	private bool searchForHero = false;
	private HeroUnit heroUnit;

	private SimpleHealthBar healthBar;
	private SimpleHealthBar energyBar;

	/// <summary>
	/// Set once the hero has spawned; from then on Update no longer derives the count from
	/// availableHeroesToSpawn.
	/// </summary>
	private bool secondButtonMode = false;
	/// <summary>
	/// Set when the spawned hero is seen dead; if it later comes back alive, Update enables the
	/// button in white again each frame.
	/// </summary>
	private bool resurrected = false;

	private bool isSummary = false;

	private bool isAlive = true;

	/// <summary>
	/// Starts at -1 so the first count Update computes always reaches the miniature.
	/// </summary>
	private int prevNum = -1;

	private bool isDesatured = false;

	public AvatarMiniatureScript miniatureScript;
	public SpriteRenderer activeHeroMarker;

	/// <summary>
	/// While false, ComplexEnable leaves the base button disabled.
	/// </summary>
	private bool isClickAllowed = true;

	public void InitializeAsButton(Unit.UnitType uType, bool clipx)
	{
		CommonInit(uType, clipx);

		allowUpdates = true;

		// The selection is cleared and all heroes are deactivated before this unit type is
		// selected, so no hero stays selected or active at the same time.
		OnClickMethod = delegate()
		{
			UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
			UnitManager.Instance.heroSelected = null;
			AttackConditionalScript.Instance.DisableAllHeroesActivation(true);

			UnitManager.Instance.unitSelected = this.uType;
			UnitManager.Instance.heroSelected = null;
			ElementManager.Get<AttackConditionalScript>("ConditionalLayer.Attack").UnselectSpell();
		};

		activeHeroMarker.enabled = false;
		miniatureScript.SetUnitCount(UnitManager.Instance.NumberOfAvailableUnitsToSpawn(uType));
		miniatureScript.icon.sharedMaterial = GameData.GetUnitSkin(uType, true, (clipx) ? AutoClip.X : AutoClip.DISABLED);
	}

	public void InitializeAsButtonHero(Hero hero, bool clipx)
	{
		uType = Unit.UnitType.HERO;
		isHero = true;

		CommonInitHero(hero, clipx);

		allowUpdates = true;

		searchForHero = true;

		OnClickMethod = delegate()
		{
			// The click does nothing unless UnitManager still lets this hero be selected.
			if (UnitManager.Instance.CanBeSelected(hero))
			{
				UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
				UnitManager.Instance.heroSelected = null;
				AttackConditionalScript.Instance.DisableAllHeroesActivation(true);

				UnitManager.Instance.unitSelected = Unit.UnitType.HERO;
				UnitManager.Instance.heroSelected = hero;
				ElementManager.Get<AttackConditionalScript>("ConditionalLayer.Attack").UnselectSpell();
			}
		};

		// Level badges are not shown in Village or Edit gameplay.
		if (isHero && Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.Edit)
			miniatureScript.SetLevel(hero.Level);

		activeHeroMarker.enabled = false;
		miniatureScript.SetMaterialSkin(hero.SkinMetaData, (clipx) ? AutoClip.X : AutoClip.DISABLED);

		if (hero.IsMercenary)
			miniatureScript.SetAsMercenary();
	}

	public void InitializeForSummary(Unit.UnitType uType, int dead, bool isFriendly)
	{
		isSummary = true;

		CommonInit(uType, true);

		// The count shown is the dead parameter; with updates off and the button disabled, Update
		// never overwrites it.
		miniatureScript.SetUnitCount(dead);

		allowUpdates = false;
		ComplexDisable(Color.white);

		miniatureScript.icon.sharedMaterial = GameData.GetUnitSkin(uType, true, AutoClip.X);
	}

	public void InitializeForSummaryHero(Hero hero, int dead, bool isFriendly)
	{
		isSummary = true;

		CommonInitHero(hero, true);

		allowUpdates = false;
		ComplexDisable(Color.white);

		if (Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.Edit)
			miniatureScript.SetLevel(hero.Level);

		miniatureScript.SetMaterialSkin(hero.SkinMetaData, AutoClip.X);
	}

	private void Update()
	{
		// Live buttons hide themselves when the battle finishes; summary buttons stay visible.
		if (!isSummary && UnitManager.Instance.finishBattle)
		{
			gameObject.SetActive(false);
			return;
		}

		// For unit-type buttons isAlive never turns false, so this default is always replaced
		// before it is displayed; only hero branches keep it, and they never display it.
		int unitCount = 2;

		if (allowUpdates)
		{
			if (isHero)
			{
				if (isAlive)
				{
					miniatureScript.SetDead(false);
					miniatureScript.SetSelected(UnitManager.Instance.unitSelected == Unit.UnitType.HERO &&
						UnitManager.Instance.heroSelected == hero, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), true);
				}
				else
				{
					if (!Portal.IsOpen)
						miniatureScript.SetDead(true);

					miniatureScript.SetSelected(false, null, true);
				}
			}
			else
			{
				if (UnitManager.Instance.NumberOfAvailableUnitsToSpawn(uType) > 0)
				{
					miniatureScript.SetDead(false);
					miniatureScript.SetSelected(UnitManager.Instance.unitSelected == uType, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), true);
				}
				else
				{
					if (!Portal.IsOpen)
					{
						// With nothing left to spawn and the portal closed, the avatar shows dead
						// only if no friendly unit of this type is still alive on the field.
						bool allDead = true;
						foreach (Unit unit in UnitManager.Instance.GetTeamFriendly)
						{
							if (unit.Type == uType && unit.IsAlive)
							{
								allDead = false;
								break;
							}
						}

						miniatureScript.SetDead(allDead);
					}
					miniatureScript.SetSelected(false, null, true);
				}
			}

			if (isAlive)
			{
				if (isHero)
				{
					if (!secondButtonMode)
						unitCount = UnitManager.availableHeroesToSpawn.Contains(hero) ? 1 : 0;
				}
				else
					unitCount = UnitManager.Instance.NumberOfAvailableUnitsToSpawn(uType);

				// Looks are chosen in priority order: nothing to spawn gives grey, this unit type
				// selected gives yellow, a selected hero greys out other heroes that are neither
				// spawned nor selectable, and anything else gives white.
				if (unitCount <= 0)
				{
					ComplexDisable(Color.gray);
					unitCount = 0;
				}
				else if (UnitManager.Instance.unitSelected == uType && UnitManager.Instance.unitSelected != Unit.UnitType.HERO)
				{
					ComplexDisable(Color.yellow);
					AttackConditionalScript.Instance.DisableAllHeroesActivation(true);
				}
				else if (UnitManager.Instance.heroSelected != null && hero != null)
				{
					if (!UnitManager.Instance.spawnedHeroes.ContainsKey(hero.Id) && !UnitManager.Instance.CanBeSelected(hero))
					{
						ComplexDisable(Color.gray);
						// The desaturation material is applied only once; ComplexEnable restores
						// the clip material and clears the flag.
						if (!isDesatured)
						{
							isDesatured = true;
							SpecialMath.SetChildAndParentMaterials(this.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
						}
					}
					else
						ComplexEnable(Color.white);
				}
				else if ((!isHero) || (isHero && UnitManager.Instance.CanBeSelected(hero)))
					ComplexEnable(Color.white);
			}

			if (isHero)
			{
				if (searchForHero)
				{
					if (UnitManager.Instance.spawnedHeroes.ContainsKey(hero.Id))
					{
						searchForHero = false;
						heroUnit = UnitManager.Instance.spawnedHeroes[hero.Id];

						// Bar values come from the spawned HeroUnit; afterwards health is updated
						// by value and energy by percent.
						healthBar = new SimpleHealthBar(gameObject.transform, 0.95f, false);
						healthBar.LocalZ = -0.025f;
						healthBar.MaxValue = heroUnit.MaxHealth;
						healthBar.CurrentValue = heroUnit.CurrentHealth;

						healthBar.NormalizeSorting();
						healthBar.Show();

						energyBar = new SimpleHealthBar(gameObject.transform, 0.75f, true);
						energyBar.LocalZ = -0.025f;
						energyBar.MaxValue = heroUnit.MaxEnergy;
						energyBar.CurrentValue = heroUnit.CurrentEnergy;

						energyBar.NormalizeSorting();
						energyBar.Show();

						if (heroUnit.Hero.Skill.RequestAlternativePower())
						{
							energyBar.PbScript.Foreground.GetComponent<SpriteRenderer>().sprite = CommonReferences.FindSprite("ALT_BAR");
						}

						secondButtonMode = true;

						ComplexEnable(Color.cyan);

						// Replaces the spawn-selection handler: clicking an inactive spawned hero
						// makes it active and pulses its order-target marker from scale 1 to 1.5
						// and back, 0.3 each way; clicking the active hero deactivates all heroes.
						OnClickMethod = delegate()
						{
							if (heroUnit != null && heroUnit.IsAlive)
							{
								if (UnitManager.Instance.heroActive != heroUnit)
								{
									AttackConditionalScript.Instance.DisableAllHeroesActivation(false);
									UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
									activeHeroMarker.enabled = true;

									foreach (KeyValuePair<HeroUnit, GameObject> keyValuePair in AttackConditionalScript.Instance.HeroOrderMachine.OrderTargetPrefab)
									{
										if (keyValuePair.Key == heroUnit)
										{
											ulong v = EasingManager.Add(SpecialMath.EasingQuadOut, keyValuePair.Value, EasingManager.EasingTargetVector3.SCALE, Vector3.one, new Vector3(1.5f, 1.5f, 1f), 0.3f);
											EasingManager.AddAfter(v, SpecialMath.EasingQuadOut, keyValuePair.Value, EasingManager.EasingTargetVector3.SCALE, new Vector3(1.5f, 1.5f, 1f), Vector3.one, 0.3f);
											break;
										}
									}

									UnitManager.Instance.heroActive = heroUnit;
									if (AttackConditionalScript.Instance.selectedSpellButton != null)
										AttackConditionalScript.Instance.UnselectSpell();
								}
								else
									AttackConditionalScript.Instance.DisableAllHeroesActivation(true);

								// The glow is created only once, parented to the hero unit and
								// placed 1 unit further along z than the unit.
								if (glowForHero == null)
								{
									glowForHero = (GameObject)Instantiate(Resources.Load("Map/MapHelpers/prefab/GlowActiveHero"), heroUnit.position, Quaternion.Euler(Vector2.zero));
									Vector3 position = new Vector3(heroUnit.position.x, heroUnit.position.y, heroUnit.position.z + 1f);
									glowForHero.transform.parent = heroUnit.transform;
									glowForHero.transform.position = position;
								}
							}
						};
					}
				}
				else
				{
					if (heroUnit != null && heroUnit.IsAlive)
					{
						if (resurrected)
							ComplexEnable(Color.white);

						healthBar.CurrentValue = heroUnit.CurrentHealth;
						energyBar.PbScript.Percent = heroUnit.EnergyPercent;
					}
					else
					{
						// Runs on the first frame the hero is seen dead; a hero that cannot
						// resurrect gets an empty health bar and isAlive false for good, which
						// keeps the dead look in the branches above.
						if (isAlive)
						{
							resurrected = true;
							ComplexDisable(Color.red);
							AttackConditionalScript.Instance.DisableAllHeroesActivation(true);

							activeHeroMarker.enabled = false;

							if (!heroUnit.CanResurrect)
							{
								healthBar.CurrentValue = 0;
								isAlive = false;
							}
						}
					}
				}
			}
		else
			{
				// Only unit-type buttons show a count, and the miniature is touched only when the
				// count changes.
				if (prevNum != unitCount)
				{
					miniatureScript.SetUnitCount(unitCount);
					prevNum = unitCount;
				}
			}
		}
	}

	private bool shallBeDisabled = false;

	/// <summary>
	/// Clears shallBeDisabled so IsClickAllowed may re-enable the button later; undoing the
	/// desaturation uses hero, which is non-null whenever isDesatured is set.
	/// </summary>
	private void ComplexEnable(Color col)
	{
		shallBeDisabled = false;

		if(isClickAllowed)
			Enable(col);
		
		if(isDesatured)
		{
			isDesatured = false;
            SpecialMath.SetChildAndParentMaterials(this.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
			miniatureScript.SetMaterialSkin(hero.SkinMetaData, AutoClip.X);
		}
	}

	/// <summary>
	/// Marks the disable as state-driven so that turning clicks back on through IsClickAllowed does
	/// not re-enable the button.
	/// </summary>
	private void ComplexDisable(Color col)
	{
		shallBeDisabled = true;

		Disable(col);
	}

	public bool IsClickAllowed 
	{
		set
		{
			// Re-enables only a button that no ComplexDisable holds down; turning clicks off also
			// drops any pressed state before disabling.
			if(value && isDisabled && !shallBeDisabled)
			{
				isDisabled = false;
				UpdateScale(false);
			}
			else if(!value && !isDisabled)
			{
				isDown = false;
				UpdateScale(false);
				this.isDisabled = true;
			}

			isClickAllowed = value;
		}
	}

	private void CommonInit(Unit.UnitType uType, bool clipx)
	{
		this.uType = uType;

		hero = null;

		PrepareMiniature(clipx);
		miniatureScript.SetAvatar(uType);
	}

	private void CommonInitHero(Hero hero, bool clipx)
	{
		this.hero = hero;

		PrepareMiniature(clipx);
		miniatureScript.SetAvatar(hero.HeroType, hero.Rarity, hero.Stars);
	}

	private void PrepareMiniature(bool clipx)
	{
		// The miniature becomes a child just in front of the button on z and starts disabled in
		// white until Update restyles it.
		GameObject miniature = Instantiate(Resources.Load("GUI/Prefabs/AvatarMiniature")) as GameObject;
		miniatureScript = miniature.GetComponent<AvatarMiniatureScript>();

		miniature.transform.parent = this.transform;
		miniature.transform.localPosition = new Vector3(0f, 0f, 0.005f);

		if(clipx)
			miniatureScript.SetMaterials(spriteMaterial, "clipX");

		miniatureScript.Disable(Color.white);

		miniatureScript.dontDestroyLevel = true;
	}

	public void SetShaderProperty(float left, float right)
	{
		// Passes the left and right clip bounds to the miniature's shaders.
		miniatureScript.SetShaderProperties(left, right);
	}

	public void HideName()
	{
		miniatureScript.HideNames();
	}
}
