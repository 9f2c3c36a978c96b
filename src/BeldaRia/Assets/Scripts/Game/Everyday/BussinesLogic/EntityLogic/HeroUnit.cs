/*
 * Builds and runs one hero on the battlefield from a Hero data object. The constructor loads the
 * hero's texture and prefab and adds a rarity aura. It then sets up either a boss status bar or
 * floating health, energy and level bars, scales stats, and applies hero-type passive conditions
 * that depend on the game mode. Each frame Update refreshes the skin and runs the spawn and fade
 * sequence, then resurrection and order-mode cleanup, before base Update and the Talent and Skill
 * after-update hooks. Energy builds up in PerformAttack and Hit and is spent when the skill can
 * fire. OnDestroy kills the tracked child units and unloads the hero texture once no other hero of
 * that type still needs it.
 */
using System;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using LinkedConditions;
using UnityEngine;

public class HeroUnit : Unit {
  /// <summary>
  /// Used twice: as the wait before a dead hero comes back in Update, and as the length of the FADE
  /// phase, over which sprite alpha ramps from 0 to 1.
  /// </summary>
  private const float RESURRECT_TIME = 0.5f;
  /// <summary>
  /// Length of the SPAWN phase, during which the GameObject is inactive and an Immortality
  /// condition of the same duration is applied.
  /// </summary>
  public const float SPAWN_TIME = 1.5f;

  /// <summary>
  /// MODE_ORDER is cleared back to NONE by Update once targetBuildingOrder is destroyed.
  /// </summary>
  public enum HERO_SPECIAL_BEHAVIOR {
    NONE = 0,
    MODE_ORDER
  }

  public HERO_SPECIAL_BEHAVIOR heroSpecialBehavior;
  private Hero hero;
  private HeroType heroType;
  public Building targetBuildingOrder;
  /// <summary>
  /// Skill energy counter kept in step with energyBar.CurrentValue. SetEnergy clamps it to 0..max
  /// energy, while PerformAttack and Hit add to it directly.
  /// </summary>
  private int energy;
  protected SimpleHealthBar energyBar;
  protected HeroLevelLabel heroLevelLabel;
  /// <summary>
  /// Counts up while the hero is dead and may resurrect. A value of exactly 0 marks the first such
  /// frame, when the object is hidden.
  /// </summary>
  private float resurrectTimer;
  private float spawnFxTimer;
  /// <summary>
  /// Units spawned by this hero. OnDestroy sets it to null, after which AddChild kills any new
  /// child instead of storing it.
  /// </summary>
  private List <Unit> children = new List <Unit>();
  /// <summary>
  /// The constructor overwrites this initial value depending on the game mode.
  /// </summary>
  public bool unloadTextureOnDeath = true;
  public bool CanGainEnergyOnDamageTaken = true;

  /// <summary>
  /// Sets isConstructorDone to false until the very end. Bosses uncap the skill level before any
  /// skill value is read, and the hero is told that this unit owns it.
  /// </summary>
  protected HeroUnit(int dataPosX, int dataPosY, bool friendly, Hero heroArg) : base(Unit.UnitType.HERO) {
          isConstructorDone = false;
    hero = heroArg;
    if(this is BossUnit)
      heroArg.UncapSkillLevel();
    heroArg.owner = this;
    heroType = hero.HeroType;

    MovementSpeed = hero.BaseSpeed;
    dmg = hero.Dmg;
    attackRange = hero.AttackRange;
    attackType = hero.AttackType;
    // Any range string other than exactly "Melee" makes the unit ranged.
    isRanged = !HeroConfig.Get(heroType).rangeString.Equals("Melee");

    // The texture path is the lowercased hero type under "Unit/". OnDestroy builds the same string
    // to unregister and unload it.
    ResourceManager.RegisterHeroTexture("Unit/" + heroType.ToString().ToLower());
    ResourceManager.LoadStatic("Unit/" + heroType.ToString().ToLower());
    CreateFromPrefab("Hero." + heroType.ToString(), "Unit/" + heroType.ToString().ToLower());

    unitSoundPlayer = gameObject.GetComponent <UnitSoundPlayer>();
    unitSoundPlayer.TypedKey = "HERO_" + heroType.ToString();

    // Only direct children are searched for the "AuraPos" marker. The first match anchors the aura
    // and is then destroyed, and the loop stops there.
    foreach(Transform child in gameObject.transform) {
      if(child.gameObject.name == "AuraPos") {
        GameObject aura = null;

        // Maps rarity to aura colour. Rarities not listed leave aura null, so no aura is made, but
        // the marker child is still destroyed.
        switch(hero.Rarity) {
        case Rarity.COMMON:
          aura = Resources.Load <GameObject>("FX/Aura/Aura_blue");
          break;

        case Rarity.RARE:
          aura = Resources.Load <GameObject>("FX/Aura/Aura_purple");
          break;

        case Rarity.EPIC:
          aura = Resources.Load <GameObject>("FX/Aura/Aura_red");
          break;

        case Rarity.LEGEND:
          aura = Resources.Load <GameObject>("FX/Aura/Aura_gold");
          break;
        } //swqitch

        if(aura != null) {
          this.aura = UnityEngine.Object.Instantiate(aura) as GameObject;
          this.aura.transform.parent        = gameObject.transform;
          this.aura.transform.position      = child.position;
          // Keeps the marker's x and y but sets the aura's local z to 25.
          this.aura.transform.localPosition = new Vector3(this.aura.transform.localPosition.x,
                                                          this.aura.transform.localPosition.y,
                                                          25f);
        } //if

        UnityEngine.Object.Destroy(child.gameObject);
        break;
      } //if
    } //foreach

    // Wires the animation callbacks, so damage and energy gain happen when the attack animation
    // completes, not when the attack starts.
    unitsAnimation = animationGameObject.GetComponent <AUnitsAnimation>();
    unitsAnimation.LocalStart();
    unitsAnimation.OnAttackComplete = PerformAttack;
    unitsAnimation.OnAttackBegin    = BeginAttack;

    IsFriendlySetter = friendly;

    var FOLDER_NAME = "Unit.Hero";

    // Heroes share one scene group named "Unit.Heros" under root. The first hero created makes it
    // and later ones reuse it.
    if(!folders.ContainsKey(FOLDER_NAME)) {
      GameObject folder = new GameObject(FOLDER_NAME + "s");
      folder.transform.parent = root.transform;
      folders.Add(FOLDER_NAME, folder);
    } //if

    transform.parent = folders[FOLDER_NAME].transform;
    position         = new Vector2(0f, 0f);

    var isBoss = this is BossUnit;

    // Bosses get a prefab status bar instead of floating bars and have no level label, which is
    // why later code checks heroLevelLabel for null.
    if(isBoss) {
      var statusBarReferences = UnityEngine.Object.Instantiate(Resources.Load <GameObject>("GUI/Prefabs/BossStatusBar"))
                                  .GetComponent <StatusBarReferences>();
      healthBar      = new SimpleHealthBar(statusBarReferences.healthBar.gameObject);
      energyBar      = new SimpleHealthBar(statusBarReferences.energyBar.gameObject);
      heroLevelLabel = null; //normal boss mode doesn't have a level label
      (this as BossUnit).healthValueTextbox = statusBarReferences.healthValueText;
      statusBarReferences.healthValueText.SetText(String.Empty);
      statusBarReferences.healthValueText.RenderText();
      statusBarReferences.gameObject.transform.parent        = transform;
      statusBarReferences.gameObject.transform.localPosition = new Vector3(0, unitsAnimation.BarOffsetY, -2);

      // Ultra boss mode shows the extra objects and sets the health text to the "Immortal" string
      // and the strength text to 0%. It also moves the bar onto the "Attack.TopLeft" GUI element
      // at a fixed offset and fourfold scale.
      if(DungeonHelper.IsUltraBossMode) {
        (this as BossUnit).damageValueTextbox = statusBarReferences.damageValueText;

        foreach (var item in statusBarReferences.ultraBossExclusiveObjects)
          item.SetActive(true);

        statusBarReferences.healthValueText.SetTextWithRender(Translate.Simple("UltraBoss.Immortal"));
        statusBarReferences.damageValueText.SetTextWithRender(Translate.WithParams(
                                                                "UltraBoss.Strength",
                                                                new object[] {
                                                                  "0%"
                                                                }
                                                                )
                                                              );

        //position
        statusBarReferences.transform.parent = ElementManager
                                               .Get("Attack.TopLeft").GetGameObject.transform;

        statusBarReferences.transform.localPosition = new Vector3(5.65f, -2, 0);
        statusBarReferences.transform.localScale    = new Vector3(4, 4, 1f);
      } //if
      else {
        foreach (var item in statusBarReferences.ultraBossExclusiveObjects)
          item.SetActive(false);
      } //else
    } //if
    else {
      // A friendly hero in Valhalla defence mode draws both bars at z -8 instead of -2.
      var isOnContinent = Main.gameplayType == GameplayType.Defence && DefenseManager.IsValhallaMode &&
                          IsFriendly;

      healthBar = new SimpleHealthBar(transform, unitsAnimation.BarOffsetY, false, !IsFriendly,
                                      isOnContinent ? -8 : -2);

      // The energy bar sits 0.11 units below the health bar.
      energyBar      = new SimpleHealthBar(transform, unitsAnimation.BarOffsetY - 0.11f, true, false,
                                           isOnContinent ? -8 : -2);
      heroLevelLabel = UnityEngine.Object.Instantiate(Resources.Load <GameObject>("GUI/Prefabs/HeroLevel"))
                       .GetComponent <HeroLevelLabel>();
      heroLevelLabel.Text = hero.Level.ToString();
      heroLevelLabel.CreateStars(hero.Stars);
      heroLevelLabel.gameObject.transform.parent = transform;

      //on dungeon and view:
      if(Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.View &&
         Main.gameplayType != GameplayType.Edit) {
        heroLevelLabel.gameObject.transform.localPosition = new Vector3(-0.87f, unitsAnimation.BarOffsetY,
                                                                        -0.1f);
      } //if
      else {
        heroLevelLabel.gameObject.transform.localPosition = new Vector3(0, unitsAnimation.BarOffsetY, -0.1f);
      } //else
    } //else

    // Both bars are shown first and then hidden in non-combat views. With alternative power the
    // energy bar gets the "ALT_BAR" sprite and stops auto-updating its percent, so EnergyPercent
    // must drive it. With zero max energy the bar is hidden, and a MysticClone takes over the
    // energy bar's sprite and position for its health bar.
    energyBar.MaxValue = hero.Skill.GetMaxEnergy(this);
    energyBar.CurrentValue = 0;
    energyBar.Show();
    // Unscaled value from the hero data. It is replaced by the scaled value further down.
    MaxHealth = hero.HP;
    CurrentHealth = MaxHealth;
    healthBar.Show();
    if(Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.View ||
       Main.gameplayType == GameplayType.Edit) {
      healthBar.Hide();
      energyBar.Hide();
    } //if
    else if(hero.Skill.RequestAlternativePower()) {
      energyBar.PbScript.Foreground.GetComponent <SpriteRenderer>().sprite =
        CommonReferences.FindSprite("ALT_BAR");
      energyBar.disableAutomaticPercentUpdate = true;
      EnergyPercent = 0f;
    } //else if
    else if(hero.Skill.GetMaxEnergy(this) == 0) {
      energyBar.Hide();
      if((hero.Skill is Skills.MysticClone) && healthBar != null) {
        healthBar.PbScript.Foreground.GetComponent <SpriteRenderer>().sprite =
          energyBar.PbScript.Foreground.GetComponent <SpriteRenderer>().sprite;
        healthBar.LocalPosition = energyBar.LocalPosition;
      } //if
    } //else if

    this.dataPosX = dataPosX;
    this.dataPosY = dataPosY;
    DataPosX      = dataPosX;
    DataPosY      = dataPosY;

    directionalSlow = 1f;
    path            = null;

    ResetWaitInBarracks();
    // Cooldown is the inverse of attack speed, so 2 attacks per second gives 0.5 s.
    // RefreshAttackSpeed later recomputes it with condition multipliers.
    attackCooldown = 1f / hero.AttackSpeed;
    unitsAnimation.SetAttackDelay(attackCooldown);
    unitCreated = true;

    UpdateShadowPosition();

    // Bosses skip the talent's spawn hook.
    if(!(this is BossUnit))
      hero.Talent.OnSpawn(this);

    if(Main.gameplayType == GameplayType.Pve && isFriendly)
      unitSoundPlayer.PlayOnSpawn();

    if(HeroType == HeroType.UNDEAD)
      alwaysMeleeAttack = true;

    // Forces the skin material to be applied on the first SkinUpdate.
    hero.requestUnitSkinRefresh = true;
    SkinUpdate();

    // True only in uber dungeon mode or defence, which overrides the field initializer.
    unloadTextureOnDeath = DungeonHelper.IsUberMode || Main.gameplayType == GameplayType.Defence;

    // Scaling runs on the values set above, and current health is reset to the scaled maximum so
    // the hero starts full.
    MaxHealth     = ScalingManager.GetScaledHeroLife(MaxHealth, isFriendly);
    CurrentHealth = MaxHealth;
    Damage        = ScalingManager.GetScaledHeroDamage(Damage, isFriendly);

    // Per-type passive conditions, skipped in Village and Edit. Attribute values come from
    // GetCurrentAttributeValue (scaling times attribute level), and most effects apply only when
    // that value is positive and a specific mode is active.
    if(Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.Edit) {
      switch(heroType) {
      case HeroType.MYSTIC: {
        // When attribute 0 is positive, links a buff for eight troop types. Each factory gets a
        // parameter array whose element 0 is the hero and elements 1 and 2 are integers.
        if(GetCurrentAttributeValue(0) > 0f) {
          LinkedCondition.LinkingViaHero(this, UnitType.VIKING, 0, parameters =>
                                         new AbilityVikingBuff(parameters[0] as HeroUnit,
                                                               (int)parameters[1], (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.SHIELDMAIDEN, 0, parameters =>
                                         new AbilityShieldmaidenBuff(parameters[0] as HeroUnit,
                                                                     (int)parameters[1], (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.WITCH, 0, parameters =>
                                         new AbilityWitchBuff(parameters[0] as HeroUnit, (int)parameters[1],
                                                              (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.BERSERKER, 0, parameters =>
                                         new AbilityBerserkerBuff(parameters[0] as HeroUnit,
                                                                  (int)parameters[1], (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.VALKYRIE, 0, parameters =>
                                         new AbilityValkyrieBuff(parameters[0] as HeroUnit, (int)parameters[1],
                                                                 (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.DESTROYER, 0, parameters =>
                                         new AbilityDestroyerBuff(parameters[0] as HeroUnit,
                                                                  (int)parameters[1], (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.DRAGON, 0, parameters =>
                                         new AbilityDragonBuff(parameters[0] as HeroUnit, (int)parameters[1],
                                                               (int)parameters[2]));

          LinkedCondition.LinkingViaHero(this, UnitType.THIEF, 0, parameters =>
                                         new AbilityThiefBuff(parameters[0] as HeroUnit, (int)parameters[1],
                                                              (int)parameters[2]));
        } //if

        // This damage reduction applies only in PvE outside dungeons.
        if(Main.gameplayType == GameplayType.Pve && Main.selectedType != Main.COMBAT_TYPE.DUNGEON) {
          var mysticDMGR = GetCurrentAttributeValue(1);

          if(mysticDMGR > 0)
            ApplyCondition(new Conditions.MysticDamageReduction(mysticDMGR));
        } //if

        break;
      }

      case HeroType.LOKI: {
        // Loki reads attributes through the scaling variant that is not protected from Loki.
        var lokiBuffValue = GetCurrentAttributeValueNotProtectedFromLoki(0);

        if(lokiBuffValue > 0f)
          ApplyCondition(new Conditions.UnjustAura(lokiBuffValue));

        if(Main.gameplayType == GameplayType.Arena) {
          var crtDamageValue = GetCurrentAttributeValueNotProtectedFromLoki(1);

          if(crtDamageValue > 0f)
            ApplyCondition(new Conditions.CriticalDamageDealer(crtDamageValue));
        } //if

        break;
      }

      case HeroType.URD:
      case HeroType.THOR: {
        // URD and THOR share this branch. EmergencyMode gets the value plus 1, so an attribute
        // value of 0.3 becomes 1.3.
        var emergencyDMGR = GetCurrentAttributeValue(0);

        if(emergencyDMGR > 0)
          ApplyCondition(new Conditions.EmergencyMode(emergencyDMGR + 1));

        break;
      }

      case HeroType.DOMINATOR: {
        var evasionValue = GetCurrentAttributeValue(0);

        if(evasionValue > 0)
          ApplyCondition(new Conditions.Evasion(evasionValue));

        break;
      }

      case HeroType.BRUNHILD: {
        var masochismValue = GetCurrentAttributeValue(0);

        if(masochismValue > 0f)
          ApplyCondition(new Conditions.Masochism(masochismValue));

        if(Main.gameplayType == GameplayType.Arena) {
          var rollingPinValue = GetCurrentAttributeValue(1);

          if(rollingPinValue > 0f)
            ApplyCondition(new Conditions.RollingPinOfDoom(rollingPinValue));
        } //if

        break;
      }

      case HeroType.FORSETI: {
        if(DungeonHelper.IsDungeon) {
          var moatResistValue = GetCurrentAttributeValue(1);

          if(moatResistValue > 0) {
            // Stores the value in a static on the Forseti skill, then applies MoatResistance to
            // every unit in the hero's own team list and again to the hero itself.
            Skills.Forseti.AutoApplyMoatResistance = moatResistValue;

            foreach (Unit unit in isFriendly
                     ? UnitManager.Instance.GetTeamFriendly
                     : UnitManager.Instance.GetTeamNotFriendly)
              unit.ApplyCondition(new Conditions.MoatResistance(moatResistValue));

            ApplyCondition(new Conditions.MoatResistance(moatResistValue));
          } //if
        } //if

        break;
      }

      case HeroType.UNDEAD: {
        if(DungeonHelper.IsUberMode) {
          var boneAuraValue = GetCurrentAttributeValue(1);
          if(boneAuraValue > 0f)
            ApplyCondition(new Conditions.BoneAura(boneAuraValue));
        } //if

        break;
      }

      case HeroType.EXECUTOR: {
        if(DungeonHelper.IsUberMode) {
          var indomitableAuraValue = GetCurrentAttributeValue(1);

          if(indomitableAuraValue > 0)
            ApplyCondition(new Conditions.IndomitableAura(indomitableAuraValue));
        } //if

        break;
      }

      case HeroType.FREYA: {
        if(DungeonHelper.IsDungeon) {
          var lashingAuraValue = GetCurrentAttributeValue(1);

          if(lashingAuraValue > 0)
            ApplyCondition(new Conditions.Lashing(lashingAuraValue));
        } //if

        break;
      }

      case HeroType.TYR: {
        if(Main.gameplayType == GameplayType.Defence) {
          var healingPulseValue = GetCurrentAttributeValue(1);

          if(healingPulseValue > 0)
            ApplyCondition(new Conditions.HealingPulse(healingPulseValue, 15));
        } //if

        break;
      }

      case HeroType.BIGGY: {
        if(DungeonHelper.IsBossMode) {
          var dmgReductionValue = GetCurrentAttributeValue(1);

          if(dmgReductionValue > 0f)
            ApplyCondition(new Conditions.ReductionAttribute(dmgReductionValue));
        } //if

        break;
      }

      case HeroType.KVASIR: {
        if(DungeonHelper.IsBossMode) {
          var dmgAuraValue = GetCurrentAttributeValue(1);

          if(dmgAuraValue > 0f)
            ApplyCondition(new Conditions.DamageAttribute(1f + dmgAuraValue));
        } //if

        break;
      }

      case HeroType.RAGNAR: {
        if(DungeonHelper.IsBossMode) {
          var dmgAuraValue = GetCurrentAttributeValue(1);

          if(dmgAuraValue > 0f)
            ApplyCondition(new Conditions.DamageAttribute(1f + dmgAuraValue));
        } //if

        break;
      }

      case HeroType.ODIN: {
        if(DungeonHelper.IsUberMode) {
          var siegeAuraValue = GetCurrentAttributeValue(1);

          if(siegeAuraValue > 0)
            ApplyCondition(new Conditions.SiegeAura(siegeAuraValue));
        } //if

        break;
      }

      case HeroType.DELLING: {
        if(DungeonHelper.IsUberMode) {
          var slayingAuraValue = GetCurrentAttributeValue(1);

          if(slayingAuraValue > 0)
            ApplyCondition(new Conditions.SlayingAura(slayingAuraValue));
        } //if

        break;
      }

      case HeroType.FIREARCHER: {
        if(Main.gameplayType == GameplayType.Pve && Main.selectedType != Main.COMBAT_TYPE.DUNGEON) {
          var perSecond = GetCurrentAttributeValue(1);

          if(perSecond > 0f)
            ApplyCondition(new Conditions.EnergyAttribute(perSecond));
        } //if

        break;
      }

      case HeroType.FROSTARCHER: {
        if(DungeonHelper.IsDungeon) {
          var perSecond = GetCurrentAttributeValue(1);

          if(perSecond > 0f)
            ApplyCondition(new Conditions.EnergyAttribute(perSecond));
        } //if

        break;
      }

      case HeroType.SORCERER: {
        if(Main.gameplayType == GameplayType.Arena) {
          var perSecond = GetCurrentAttributeValue(1);

          if(perSecond > 0f)
            SetEnergy(Mathf.CeilToInt(hero.Skill.GetMaxEnergy(this) * perSecond));
        } //if

        break;
      }

      case HeroType.DARKANGEL: {
        if(Main.gameplayType == GameplayType.Arena) {
          var perSecond = GetCurrentAttributeValue(1);

          if(perSecond > 0f)
            ApplyCondition(new Conditions.EnergyAttribute(perSecond));
        } //if

        break;
      }

      case HeroType.HEL: {
        if(Main.gameplayType == GameplayType.Defence) {
          var dmgReductionValue = GetCurrentAttributeValue(1);

          if(dmgReductionValue > 0f)
            ApplyCondition(new Conditions.ReductionAttribute(dmgReductionValue));
        } //if

        break;
      }

      case HeroType.DRUID:
        if(DungeonHelper.IsDungeon) {
          var restorationAuraValue = GetCurrentAttributeValue(1);

          if(restorationAuraValue > 0f)
            ApplyCondition(new Conditions.RestorationAura(restorationAuraValue));
        }

        break;

      default:
        break;
      } //switch
    } //if

    // Set only after every step above has finished.
    isConstructorDone = true;
  } //HeroUnit

  public Hero Hero
  {
    get                    { return hero; }
  }

  public HeroType HeroType
  {
    get                    { return heroType; }
  }

  /// <summary>
  /// Reads from the bar. The setter writes both bar and counter without the clamp that SetEnergy
  /// applies.
  /// </summary>
  public int CurrentEnergy
  {
    get { return energyBar.CurrentValue; } set
    {
      energyBar.CurrentValue = value;
      energy                 = value;
    }
  }

  public int MaxEnergy
  {
    get { return energyBar.MaxValue; }
  }

  /// <summary>
  /// Goes straight to the bar's progress script. This is the path used when automatic percent
  /// updates are disabled for alternative power.
  /// </summary>
  public float EnergyPercent
  {
    get                       { return energyBar.PbScript.Percent; }
    set                       { energyBar.PbScript.Percent = value; }
  }

  /// <summary>
  /// SPAWN deactivates the object, starts the 1.5 s timer and makes the hero immortal for that
  /// time. FADE reactivates it, plays the spawn sound, starts the 0.5 s timer and applies alpha 0
  /// at once. NONE zeroes the timer. Any value other than SPAWN leaves the object active.
  /// </summary>
  public SpawnFxState SpawnFX
  {
    get               { return spawnFxState; }
    set {
      spawnFxState = value;
      gameObject.SetActive(spawnFxState != SpawnFxState.SPAWN);

      if(spawnFxState == SpawnFxState.SPAWN) {
        spawnFxTimer = SPAWN_TIME;
        ApplyCondition(new Conditions.Immortality(spawnFxTimer));
      } //if
      else if(spawnFxState == SpawnFxState.FADE) {
        unitSoundPlayer.PlayOnSpawn();
        spawnFxTimer = RESURRECT_TIME;
        UpdateSpawnFade();
      } //if
      else if(spawnFxState == SpawnFxState.NONE) {
        spawnFxTimer = 0f;
      } //if
    }
  }

  /// <summary>
  /// The getter multiplies the base speed by the talent, skill and every condition multiplier. For
  /// example base 2 × talent 1.1 × skill 1 × slow 0.5 gives 1.1. The setter stores only the base
  /// value.
  /// </summary>
  public override float MovementSpeed
  {
    get {
      var mult = 1.0f;
      conditions.ForEach(c => mult *= c.Value.GetMovementSpeedMultiplier());
      return base.MovementSpeed * Hero.Talent.GetMovementSpeedMultiplier()
             * Hero.Skill.GetMovementSpeedMultiplier() * mult;
    }
    set
    {
      base.MovementSpeed = value;
    }
  }

  /// <summary>
  /// Expects a level label, which boss units do not create.
  /// </summary>
  public void RefreshHeroLabel() {
    heroLevelLabel.Text = hero.Level.ToString();
    heroLevelLabel.CreateStars(hero.Stars);
  }

  /// <summary>
  /// Wraps the protected constructor and then calls the skill's spawn hook, so the skill sees a
  /// fully built unit.
  /// </summary>
  public static HeroUnit Create(int dataPosX, int dataPosY, bool friendly, Hero heroArg) {
    var heroUnit = new HeroUnit(dataPosX, dataPosY, friendly, heroArg);
    heroUnit.hero.Skill.OnHeroSpawn(heroUnit);
    return heroUnit;
  }

  /// <summary>
  /// Acts only in Village, View and Edit. It shows the owner's nick above the bars and moves the
  /// level label left by half the rendered name width plus 0.4, so a 2-unit-wide name puts it at x
  /// = -1.4.
  /// </summary>
  public void SetInvader(string nick) {
    if(Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.View ||
       Main.gameplayType == GameplayType.Edit) {
      GameObject go = UnityEngine.Object.Instantiate(Resources.Load("GUI/Prefabs/HeroOwner")) as GameObject;
      TextBox ownerTextBox = go.GetComponentInChildren <TextBox>();
      ownerTextBox.transform.parent = transform;
      ownerTextBox.SetText(nick);
      ownerTextBox.RenderText();

      // Uses the width of the text's "main" renderer after rendering, so the text must be set and
      // rendered first.
      float len = SpecialMath.FindTextBoxRenderer(ownerTextBox, "main").bounds.size.x;

      if(heroLevelLabel != null) {
        heroLevelLabel.gameObject.transform.localPosition = new Vector3(-len / 2f - 0.4f,
                                                                        unitsAnimation.BarOffsetY, -0.1f);
        Vector3 pos = heroLevelLabel.transform.position;
        heroLevelLabel.gameObject.transform.position = new Vector3(pos.x, pos.y, -0.1f);
      } //if

      ownerTextBox.transform.localPosition
        = new Vector3(0, unitsAnimation.BarOffsetY + 0.07f, -0.1f);

      Vector3 pos2 = ownerTextBox.transform.position;

      // The owner text takes the world z of the level label's text when a label exists, otherwise
      // it keeps its own z.
      ownerTextBox.transform.position = new Vector3(pos2.x, pos2.y, heroLevelLabel != null
                                                                    ? heroLevelLabel.label.gameObject
                                                                                   .transform.position.z
                                                                    : pos2.z);
    } //if
  } //SetInvader

  /// <summary>
  /// Has no effect in Village.
  /// </summary>
  public void AllowResurrection() {
    if(Main.gameplayType != GameplayType.Village)
      canResurrect = true;
  }

  /// <summary>
  /// Returns the internal counter, not the bar value.
  /// </summary>
  public int GetEnergy() {
    return energy;
  }

  public void SetEnergy(int value) {
    energy                 = Mathf.Clamp(value, 0, hero.Skill.GetMaxEnergy(this));
    energyBar.CurrentValue = energy;
  }

  /// <summary>
  /// Runs when the attack animation completes. Damage from GetDmgMod is first adjusted by the
  /// talent against the current unit target, or failing that the building target. Energy gained is
  /// the skill's per-hit amount times all condition multipliers, rounded up, so 10 × 1.25 = 12.5
  /// gives 13.
  /// </summary>
  protected override void PerformAttack() {
    int dmg = GetDmgMod();

    if(Target != null) {
      var energyMultiplier = 1.0f;
      conditions.ForEach(c => energyMultiplier *= c.Value.GetEnergyGenerationMultiplier());
      dmg = hero.Talent.BeforeDamageIsDealt(this, Target, dmg);
      energy += Mathf.CeilToInt(energyMultiplier * hero.Skill.EnergyOnBasicHit(this,
                                                                               Target));
    } else if(TargetBuilding != null) {
      var energyMultiplier = 1.0f;
      conditions.ForEach(c => energyMultiplier *= c.Value.GetEnergyGenerationMultiplier());
      dmg = hero.Talent.BeforeDamageIsDealt(this, TargetBuilding, dmg);
      energy += Mathf.CeilToInt(
        energyMultiplier * hero.Skill.EnergyOnBasicHit(this,
                                                       TargetBuilding));
    }

    // Damage is dealt before the skill check, so energy from this very hit can trigger the skill.
    CommonAttackCode(dmg);

    // On use, the skill receives the same damage value, and energy is replaced by whatever
    // ConsumeEnergy returns.
    if(hero.Skill.CanUseSkill(this, energy)) {
      hero.Talent.BeforeSkillIsUsed(this);
      hero.Skill.OnUse(this, dmg);
      energy = hero.Skill.ConsumeEnergy(this, energy);
      unitSoundPlayer.PlayOnHeroSkill();
    } //if

    energyBar.CurrentValue = energy;
    // Recomputed after every attack, so condition changes take effect from the next cooldown.
    RefreshAttackSpeed();
  } //attack

  /// <summary>
  /// The talent's pre-skill hook runs even if the skill declines. Only a successful emergency use
  /// zeroes energy, plays the sound and shows the floating text.
  /// </summary>
  public void UseEmergencySkill(float emergencyMultiplier) {
    const string emergencyText = "FloatingCombatText.EmergencyMode";
    int dmg                    = GetDmgMod();
    hero.Talent.BeforeSkillIsUsed(this);

    if(hero.Skill.OnEmergencyUse(this, dmg, emergencyMultiplier)) {
      SetEnergy(0);
      unitSoundPlayer.PlayOnHeroSkill();

      if(unitsAnimation != null) {
        SpecialMath.SpawnFloatingCombatText(Translate.Simple(emergencyText), position,
                                            unitsAnimation.BarOffsetY);
      }
    } //if
  } //UseEmergencySkill

  /// <summary>
  /// With attack speed 1.5 and a combined multiplier of 2, the cooldown is 1/3 s. Terrain speed is
  /// refreshed first.
  /// </summary>
  protected override void RefreshAttackSpeed() {
    UpdateTerrainSpeedModificator();
    var mult = 1.0f;
    conditions.ForEach(c => mult *= c.Value.GetAttackSpeedMultiplier());
    attackCooldown = 1f / (hero.AttackSpeed * mult);
    unitsAnimation.SetAttackDelay(attackCooldown);
  }

  /// <summary>
  /// Ghosts keep the refresh request pending, so the material is applied once the unit stops being
  /// a ghost. The flag is cleared even when the animation is not a UnitsAnimation and nothing is
  /// applied.
  /// </summary>
  private void SkinUpdate() {
    if(IsGhost) {
      hero.requestUnitSkinRefresh = true;
      return;
    }
    if(hero.requestUnitSkinRefresh) {
      if(unitsAnimation is UnitsAnimation)
        (unitsAnimation as UnitsAnimation).spriteRenderer.sharedMaterial = BottleManager.DetectMaterial(hero.SkinMetaData);

      hero.requestUnitSkinRefresh = false;
    } //if
  } //SkinUpdate

  /// <summary>
  /// Order matters. The skin is updated first. While in the SPAWN phase the method returns before
  /// anything else runs, and resurrection can also return early.
  /// </summary>
  public override void Update() {
    SkinUpdate();

    if(UpdateSpawnFX())
      return;

    // In Village the level label is rewritten every frame, so level or star changes appear without
    // a separate refresh call.
    if(Main.gameplayType == GameplayType.Village && heroLevelLabel != null) {
      heroLevelLabel.Text = hero.Level.ToString();
      heroLevelLabel.CreateStars(hero.Stars);
    }

    // When the current target has died, finds this hero's entry among the order target prefabs and
    // refreshes its icon.
    if(AttackConditionalScript.IsInstnaceSet && (Target != null) && Target.IsDead)
      foreach (var pair in AttackConditionalScript.Instance.HeroOrderMachine.OrderTargetPrefab)
        if(pair.Key == this) {
          pair.Value.GetComponentInChildren <HeroIcoForOrderTarget>().RefreshTarget();
          break;
        }

    // On the first dead frame the object is hidden. Time then builds up until RESURRECT_TIME is
    // reached, returning early each frame. Revival clears conditions and sets health to max times
    // the Resurrect talent's multiplier, so 1000 × 0.5 gives 500 after truncation. It then removes
    // the corpse, reactivates, and heads to the portal or repaths, continuing the rest of Update
    // on that frame.
    if(IsDead && CanResurrect) {
      if(resurrectTimer < RESURRECT_TIME) {
        if(resurrectTimer == 0f)
          gameObject.SetActive(false);

        resurrectTimer += Time.deltaTime;
        return;
      } //if
      else {
        ClearConditions();
        CurrentHealth = (int)(MaxHealth
                              * hero.Talent.AsType <Talents.Resurrect>().GetRessurectHealthMultiplier());
        canResurrect = false;
        UnityEngine.Object.Destroy(deadUnit);
        deadUnit = null;
        gameObject.SetActive(true);

        if(unitGoToPortal)
          EnterPortal(Map.FindFirstBuildingByType(Building.BUILDING_TYPE.EDITOR_PORTAL) as Portal);
        else {
          ResetPath();
          FindPathToTarget();
        }
      } //else
    } //if

    // Leaves order mode once the ordered building is destroyed.
    if(targetBuildingOrder != null && targetBuildingOrder.IsDestroyed
       && heroSpecialBehavior == HERO_SPECIAL_BEHAVIOR.MODE_ORDER) {
      heroSpecialBehavior = HERO_SPECIAL_BEHAVIOR.NONE;
      targetBuildingOrder = null;
    } //if

    base.Update();
    hero.Talent.AfterUpdate(this);
    hero.Skill.AfterUpdate(this);
  } //Update

  /// <summary>
  /// Counts down only while a phase is active. When the timer runs out the setter moves SPAWN to
  /// FADE, which restarts the timer at 0.5, and FADE to NONE. Returns true only while still in
  /// SPAWN, and the frame that switches to FADE already returns false.
  /// </summary>
  private bool UpdateSpawnFX() {
    if(SpawnFX != SpawnFxState.NONE && spawnFxTimer > 0f) {
      spawnFxTimer -= Time.deltaTime;

      if(SpawnFX == SpawnFxState.FADE)
        UpdateSpawnFade();

      if(spawnFxTimer <= 0f)
        SpawnFX = SpawnFX == SpawnFxState.SPAWN ? SpawnFxState.FADE : SpawnFxState.NONE;
    } //if

    return SpawnFX == SpawnFxState.SPAWN;
  } //UpdateSpawnFX

  /// <summary>
  /// Alpha is 1 minus the clamped remaining fraction: timer 0.5 gives 0, 0.25 gives 0.5, and 0 or
  /// less gives 1.
  /// </summary>
  private void UpdateSpawnFade() {
    if(unitsAnimation is UnitsAnimation) {
      var animation = unitsAnimation as UnitsAnimation;
      var color     = animation.spriteRenderer.color;
      color.a                        = 1f - Mathf.Clamp(spawnFxTimer / RESURRECT_TIME, 0f, 1f);
      animation.spriteRenderer.color = color;
    } //if
  } //UpdateSpawnFade

  /// <summary>
  /// Talent then skill reduce spell damage before the base applies it. Spell hits grant no energy
  /// here.
  /// </summary>
  public override void HitBySpell(int dmg) {
    dmg = hero.Talent.BeforeDamagedBySpell(this, dmg);
    dmg = hero.Skill.BeforeDamagedBySpell(this, dmg);
    base.HitBySpell(dmg);
  }

  /// <summary>
  /// Negative amounts go straight to the base with no modifiers and no energy gain. True damage
  /// skips the talent and skill reductions but still grants energy when CanGainEnergyOnDamageTaken
  /// is set.
  /// </summary>
  public override void Hit(int dmg, Unit dmgOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
    if(dmg < 0) {
      base.Hit(dmg, dmgOwner, damageSourceFlag);
      return;
    }

    if(!damageSourceFlag.ContainsFlag(DAMAGE_SOURCE_FLAG.TRUE_DAMAGE)) {
      dmg = hero.Talent.BeforeDamageIsTaken(this, dmgOwner, dmg);
      dmg = hero.Skill.BeforeDamageIsTaken(this, dmgOwner, dmg);
    } //if

    if(CanGainEnergyOnDamageTaken) {
      var energyMultiplier = 1.0f;
      conditions.ForEach(c => energyMultiplier *= c.Value.GetEnergyGenerationMultiplier());
      // The energy gained is the skill's amount for this attacker times all condition multipliers,
      // rounded up.
      energy += Mathf.CeilToInt(energyMultiplier * hero.Skill.EnergyOnDamageTaken(this,
                                                                                  dmgOwner));

      energyBar.CurrentValue = energy;
    } //if

    base.Hit(dmg, dmgOwner, damageSourceFlag);
  } //Hit

  /// <summary>
  /// After OnDestroy has nulled the list, a new child is killed at once by setting its health to 0.
  /// </summary>
  public void AddChild(Unit child) {
    if(children == null) {
      child.CurrentHealth = 0;
      return;
    } //if

    children.Add(child);
  }

  // Создать копию списка потомков с определённым источником в спавне
  public List <Unit> GetCopyOfChildrenArray(Unit.SPAWN_SOURCE spawnSource) {
    // Walks the list backwards so removing null or dead entries in place skips nothing. As a side
    // effect it prunes children, and the copy comes out in reverse order.
    var tempArray = new List <Unit>();

    if(children != null) {
      for (int i = children.Count - 1; i >= 0; --i) {
        if((children[i] == null) || children[i].IsDead)
          children.RemoveAt(i);
        else if(children[i].SpawnSource == spawnSource)
          tempArray.Add(children[i]);
      } //for
    } //if

    return tempArray;
  }

  /// <summary>
  /// Kills living children before nulling the list, then runs the base and the talent death hook.
  /// In Arena a naturally spawned hero's death triggers a respawn of its team's heroes and a finish
  /// check, and an enemy death also advances a task.
  /// </summary>
  public override void OnDestroy() {
    foreach (Unit childUnit in children) {
      if((childUnit != null) && childUnit.IsAlive)
        childUnit.CurrentHealth = 0;
    } //foreach

    children = null;
    base.OnDestroy();

    hero.Talent.OnDeath(this);

    if(Main.gameplayType == GameplayType.Arena && SpawnSource == Unit.SPAWN_SOURCE.NATURAL) {
      if(IsFriendly)
        ArenaConditionalScript.Instance.SpawnPlayerHeroes();
      else {
        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK101, 1);
        ArenaConditionalScript.Instance.SpawnEnemyHeroes();
      } //else

      ArenaConditionalScript.Instance.CheckFinishConditions();
    } //if

    // выгружается только в случае если все герои этого же типа погибли
    if(unloadTextureOnDeath) {
      bool unload = true;

      //  смотрим список выбранных на платформах героев, если есть - НЕ НАДО выгружать
      foreach (var heroId in HeroManager.GetHeroesSelectedOnPlatforms) {
        // The hero's own id is excluded, so its own platform selection does not keep the texture
        // loaded.
        if(HeroManager.DictionaryOfHeroes[heroId].HeroType == HeroType && heroId != Hero.Id) {
          unload = false;
          break;
        } //if
      } //for

      //  смотрим в UnitManagger есть ли, если есть - НЕ НАДО выгружать
      if(unload)
        foreach (var enemyHero in UnitManager.Instance.GetTeamNotFriendlyHeroes) {
          // Checks only the enemy team's heroes list, ignoring dead ones and this unit.
          if((enemyHero.HeroType == HeroType) && !enemyHero.IsDead && enemyHero != this) {
            unload = false;
            break;
          } //if
        } //for

      if(unload) {
        // Если все герои данного типа погибли, то указываем, что можно выгрузить текстуру из памяти
        string textureFile = "Unit/" + heroType.ToString().ToLower();
        ResourceManager.UnregisterHeroTexture(textureFile);
        ResourceManager.UnloadAny(textureFile);
      } //if
    } //if
  } //OnDestroy

  /// <summary>
  /// Talent and skill hooks run after the base has set the new home.
  /// </summary>
  public override void SetHome(BuildingHoldingUnits newHome) {
    base.SetHome(newHome);
    hero.Talent.OnSetHome(this);
    hero.Skill.OnSetHome(this);
  }

  /// <summary>
  /// Only the talent is notified here, after the base move.
  /// </summary>
  public override void MoveInHome() {
    base.MoveInHome();
    hero.Talent.OnMoveInHome(this);
  }

  /// <summary>
  /// Slow resistance comes entirely from the talent.
  /// </summary>
  protected override float GetSlowResist() {
    return hero.Talent.GetSlowResist();
  }

  /// <summary>
  /// Replaces any existing respawn effect and parents the new one to the hero at local z -1.5.
  /// </summary>
  public void ShowRespawnFX() {
    if(respawnFX != null)
      UnityEngine.Object.Destroy(respawnFX);

    respawnFX = UnityEngine.Object.Instantiate(ResourceManager.GetResource("FxPrefabs/ResurrectionFX")) as GameObject;
    respawnFX.transform.parent        = gameObject.transform;
    respawnFX.transform.localPosition = new Vector3(0f, 0f, -1.5f);
  }

  /// <summary>
  /// Scaling per level times the attribute's level: 0.02 per level at level 10 gives 0.2.
  /// </summary>
  public float GetCurrentAttributeValue(int attributeIndex) {
    return (HeroManager.GetAttributeScalingPerLevel(HeroType, attributeIndex)
            * Hero.Attributes[attributeIndex]);
  }

  public float GetCurrentAttributeValueNotProtectedFromLoki(int attributeIndex) {
    return (HeroManager.GetAttributeScalingPerLevelNotProtectedFromLoki(
              HeroType,
              attributeIndex
              ) * Hero.Attributes[attributeIndex]);
  }

  /// <summary>
  /// NONE means no effect. SPAWN keeps the hero hidden and immortal, and FADE ramps sprite alpha
  /// up.
  /// </summary>
  public enum SpawnFxState {
    NONE = 0,
    SPAWN,
    FADE
  }

  private SpawnFxState spawnFxState;
  private GameObject   respawnFX;
  protected GameObject aura;

  /// <summary>
  /// False while the constructor runs, set true as its last step.
  /// </summary>
  protected bool isConstructorDone;
} //HeroUnit
