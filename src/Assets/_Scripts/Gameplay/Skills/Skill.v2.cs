/*
 * Defines the base for every hero skill. Construction reads the hero's config for targeting flags,
 * type, priority and energy block time, and Create maps a HeroType to its concrete subclass.
 * OnHeroSpawn records the hero in two static registries and fixes its energy multiplier.
 * CanUseSkill gates use, OnUse applies the effect and ends with PostSkillUse to start an energy
 * block, and AfterUpdate counts that block down while the EnergyOn methods return 0. The remaining
 * members handle effect spawning, level-scaled values, description formatting and area targeting,
 * and ResetData clears the shared registries.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Skill
{
    #region Constants
    /// <summary>
    /// Energy cap returned by GetMaxEnergy unless overridden; using the skill needs energy strictly
    /// above it.
    /// </summary>
    public const int MAX_ENERGY = 200;
    /// <summary>
    /// Base energy per basic hit on a unit or a building, before the talent bonus and
    /// EnergyGainMultiplier are applied.
    /// </summary>
    public const int ENERGY_PER_UNIT = 15;
    public const int ENERGY_PER_BUILDING = 15;
    /// <summary>
    /// Energy gained when hit by a hero or by no attacker; other attackers give their
    /// RequiredSpaceInBarracks instead.
    /// </summary>
    public const int BASIC_ENERGY_ON_DAMAGE_TAKEN = 5;
    #endregion
    #region Private
    /// <summary>
    /// Maps each SkillType to the highest-priority hero type that has spawned with it; OnHeroSpawn
    /// fills it.
    /// </summary>
    protected static Dictionary<SkillType, SkillEntry> SkillDatabase = new Dictionary<SkillType, SkillEntry>();

    /// <summary>
    /// Used to propagate data.
    /// </summary>
    private static Dictionary<HeroType, List<HeroUnit>> HeroesByType = new Dictionary<HeroType, List<HeroUnit>>();

    /// <summary>
    /// Fixed at construction; ExtractScaling reads this field directly, while the array lookups use
    /// the virtual Level.
    /// </summary>
    private int level;
    /// <summary>
    /// Tracked effect that SpawnSpecialEffect stops before it spawns a new one.
    /// </summary>
    protected XffectElementScript specialEffect;
    private GameObject shurikenFX;
    /// <summary>
    /// Seconds left during which every EnergyOn method returns 0; PostSkillUse sets it from the
    /// EnergyBlock config value and AfterUpdate counts it down.
    /// </summary>
    protected float energyBlockTime;
    private float maxEnergyBlockTime;
    /// <summary>
    /// These defaults survive only for UNKNOWN heroes; for other heroes the config overrides them.
    /// </summary>
    protected bool CanTargetNothing = false;
    protected bool CanTargetUnits = true;
    protected bool CanTargetBuildings = true;
    #endregion

    public virtual int Level
    {
        get
        {
            return level;
        }
    }

    protected IDictionary<string, object> SkillConst { get; private set; }
    protected IDictionary<string, object> SkillScaling { get; private set; }
    public HeroType HeroType { get; private set; }
    public SkillType SkillType { get; private set; }
    public int Priority { get; private set; }

    /// <summary>
    /// For UNKNOWN the config is skipped: SkillConst and SkillScaling are null, so ExtractScaling
    /// would throw, and maxEnergyBlockTime stays 0.
    /// </summary>
    public Skill(HeroType heroType, int level)
    {
        this.level = level;
        HeroType = heroType;
        if (heroType != HeroType.UNKNOWN)
        {
            HeroConfig config = HeroConfig.Get(heroType);

            SkillConst = config.skillConst;
            SkillScaling = config.skillScaling;
            CanTargetUnits = SpecialMath.ToBool(SkillConst["CanTargetUnits"]);
            CanTargetBuildings = SpecialMath.ToBool(SkillConst["CanTargetBuildings"]);
            CanTargetNothing = SpecialMath.ToBool(SkillConst["CanTargetNothing"]);
            SkillType = SpecialMath.ToEnum<SkillType>(SkillConst["Type"]);
            Priority = SpecialMath.ToInt(SkillConst["Priority"], 0);
            maxEnergyBlockTime = SpecialMath.ToFloat(SkillConst["EnergyBlock"]);
        }
        else
        {
            SkillConst = null;
            SkillScaling = null;
            SkillType = SkillType.DISABLED;
            Priority = 0;
        }
    }

    public float EnergyBlockTime
    {
        get
        {
            return energyBlockTime;
        }
    }

    /// <summary>
    /// Stays 0 until OnHeroSpawn sets it, so any energy computed before spawn rounds to 0.
    /// </summary>
    public float EnergyGainMultiplier { get; private set; }

    #region Events
    /// <summary>
    /// Without this call the hero is missing from HeroesByType, so CannotGainEnergy returns true
    /// and every EnergyOn method returns 0.
    /// </summary>
    public void OnHeroSpawn(HeroUnit self)
    {
        if (SkillDatabase.ContainsKey(SkillType))
        {
            // ModifyIfBetter replaces only on a strictly higher priority, so a tie keeps the hero
            // type that was registered first.
            SkillDatabase[SkillType].ModifyIfBetter(HeroType, Priority);
        }
        else
        {
            SkillDatabase.Add(SkillType, new SkillEntry(HeroType, Priority));
        }
        // Keyed by the unit's HeroType; CannotGainEnergy walks this list in the order heroes were
        // added.
        if (HeroesByType.ContainsKey(self.HeroType))
        {
            HeroesByType[self.HeroType].Add(self);
        }
        else
        {
            HeroesByType.Add(self.HeroType, new List<HeroUnit>() { self });
        }
        // Only the hero matching InvadersManager.Instance.InvaderHero gets a rarity bonus.
        // Example: a RARE invader with no talent bonus gains ceil(15 * 1.35) = 21 per hit.
        if (InvadersManager.Instance.InvaderHero == self.Hero)
        {
            switch (self.Hero.Rarity)
            {
                default:
                    EnergyGainMultiplier = 1.0f;
                    break;
                case Rarity.COMMON:
                    EnergyGainMultiplier = 1.25f;
                    break;
                case Rarity.RARE:
                    EnergyGainMultiplier = 1.35f;
                    break;
                case Rarity.EPIC:
                    EnergyGainMultiplier = 1.5f;
                    break;
                case Rarity.LEGEND:
                    EnergyGainMultiplier = 1.75f;
                    break;
            }
        }
        else
        {
            EnergyGainMultiplier = 1.0f;
        }
        // The subclass hook runs after registration, so EnergyGainMultiplier is already set.
        OnSpawn(self);
    }
    /// <summary>
    /// The hooks below do nothing by default, and subclasses override only the ones they need.
    /// </summary>
    public virtual void OnSetHome(HeroUnit self)
    {
        // Nothing to do.
    }
    protected virtual void OnSpawn(HeroUnit self)
    {
        // Nothing to do.
    }
    public virtual void OnSetOnPlatform(HeroUnit self)
    {
        // Nothing to do.
    }
    public virtual void OnUnsetOnPlatform()
    {
        // Nothing to do.
    }
    public virtual void OnPlatformMove(HeroUnit self)
    {
        // Nothing to do.
    }
    public virtual void OnIsGhostChange(bool value)
    {
        // Nothing to do.
    }
    public virtual void OnRespawnFX()
    {
        // Nothing to do.
    }
    public virtual void OnCreateSpawnEffect()
    {
        // Nothing to do.
    }
    public virtual void OnArenaRepositionMinion(AUnitsAnimation.Direction direction, int dataPosX, int dataPosY)
    {
        // Nothing to do.
    }
    public virtual bool OnEmergencyUse(HeroUnit self, int baseDamage, float emergencyMultipier)
    {
        return false; // normal
    }
    /// <summary>
    /// The default echoes the two string parameters unchanged as the argument array.
    /// </summary>
    public virtual object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
    {
        return new object[] { param1, param2 };
    }
    #endregion

    /// <summary>
    /// The shown subclasses end OnUse with PostSkillUse; without that call energyBlockTime is not
    /// set, so energy gain does not pause after that use.
    /// </summary>
    public abstract void OnUse(HeroUnit self, int baseDamage);

    protected void PostSkillUse()
    {
        energyBlockTime = maxEnergyBlockTime;
    }

    /// <summary>
    /// Energy is checked first, and the target check runs only when energy passes.
    /// </summary>
    public bool CanUseSkill(HeroUnit self, int currentEnergy)
    {
        return CanUseSkillEnergyCheck(self, currentEnergy)
            && CanUseSkillTargetCheck(self);
    }
    protected virtual bool CanUseSkillEnergyCheck(HeroUnit self, int currentEnergy)
    {
        // Strictly greater: with the default cap of 200, 200 energy fails and 201 passes.
        return currentEnergy > GetMaxEnergy(self);
    }
    public virtual bool CanUseSkillTargetCheck(HeroUnit self)
    {
        // A set unit target decides the result by IsAlive even when a building target also exists.
        // The building is consulted only when there is no unit target or units are not targetable,
        // and with neither, CanTargetNothing decides.
        if (CanTargetUnits && self.Target != null)
            return self.Target.IsAlive;
        else if (CanTargetBuildings && self.TargetBuilding != null)
            return !self.TargetBuilding.IsDestroyed;
        else
            return CanTargetNothing;
    }

    public virtual int GetMaxEnergy(HeroUnit self)
    {
        return MAX_ENERGY;
    }
    /// <summary>
    /// Example: talent bonus 3 and multiplier 1.25 give ceil(18 * 1.25) = ceil(22.5) = 23.
    /// </summary>
    public virtual int EnergyOnBasicHit(HeroUnit self, Unit target)
    {
        if (energyBlockTime > 0 || self.IsSuppressed() || CannotGainEnergy(self))
        {
            return 0;
        }
        return Mathf.CeilToInt((ENERGY_PER_UNIT + self.Hero.Talent.GetBonusEnergyPerHit()) * EnergyGainMultiplier);
    }
    public virtual int EnergyOnBasicHit(HeroUnit self, Building target)
    {
        if (energyBlockTime > 0 || self.IsSuppressed() || CannotGainEnergy(self))
        {
            return 0;
        }
        return Mathf.CeilToInt((ENERGY_PER_BUILDING + self.Hero.Talent.GetBonusEnergyPerHit()) * EnergyGainMultiplier);
    }
    public virtual int EnergyOnDamageTaken(HeroUnit self, Unit attacker)
    {
        if (energyBlockTime > 0 || self.IsSuppressed() || CannotGainEnergy(self))
        {
            return 0;
        }
        // A null attacker counts like a hero. Otherwise, a barracks space of 4 with multiplier 1.5
        // yields 6.
        if (attacker == null || attacker is HeroUnit)
        {
            return Mathf.CeilToInt(BASIC_ENERGY_ON_DAMAGE_TAKEN * EnergyGainMultiplier);
        }
        return Mathf.CeilToInt(attacker.RequiredSpaceInBarracks * EnergyGainMultiplier);
    }
    /// <summary>
    /// Only the first listed hero of this type that is a NORMAL spawn, alive and on the same side
    /// may gain energy, and every other hero gets true, including a later NORMAL hero of the same
    /// type. The result is also true when no entry qualifies or the type was never registered.
    /// </summary>
    protected bool CannotGainEnergy(HeroUnit self)
    {
        if (HeroesByType.ContainsKey(self.HeroType))
        {
            List<HeroUnit> heroes = HeroesByType[self.HeroType];
            int length = heroes.Count;
            for (int i = 0; i < length; i++)
            {
                if (heroes[i] != null && heroes[i].SpawnSource == SpawnSource.NORMAL && heroes[i].IsAlive && heroes[i].IsFriendly == self.IsFriendly)
                {
                    return heroes[i] != self;
                }
            }
        }
        return true;
    }
    public virtual int ConsumeEnergy(HeroUnit self, int currentEnergy)
    {
        return 0;
    }
    /// <summary>
    /// The damage hooks default to passing the amount through unchanged.
    /// </summary>
    public virtual int BeforeDamageIsTaken(HeroUnit self, Unit damageOwner, int damage)
    {
        return damage;
    }
    public virtual bool RequestAlternativePower()
    {
        return false;
    }
    public virtual int BeforeDamagedBySpell(HeroUnit self, int damage)
    {
        return damage;
    }
    /// <summary>
    /// The value can end slightly below zero on the last frame, and the &gt; 0 checks treat that as
    /// unblocked.
    /// </summary>
    public virtual void AfterUpdate(HeroUnit self)
    {
        if (energyBlockTime > 0)
            energyBlockTime -= Time.deltaTime;
    }
    public virtual float GetDamageMultiplier()
    {
        return 1;
    }

    /// <summary>
    /// Looks up "Hero.&lt;HeroType&gt;.Description", whose {n} placeholders subclasses fill in
    /// ProcessTranslation.
    /// </summary>
    protected string RawTranslation
    {
        get
        {
            return Translate.Simple("Hero." + HeroType.ToString() + ".Description");
        }
    }

    /// <summary>
    /// The default ignores the hero and uses the parameterless form.
    /// </summary>
    public virtual string ProcessTranslation(Hero self)
    {
        return this.ProcessTranslation();
    }

    public string GetTranslatedName()
    {
        return Translate.Simple("Hero." + HeroType.ToString() + ".SkillName");
    }

    public abstract string ProcessTranslation();

    public virtual float GetMovementSpeedMultiplier()
    {
        return 1;
    }
    public virtual float GetAttackSpeedMultiplier()
    {
        return 1;
    }

    #region Fx spawn
    /// <summary>
    /// Stops the previously tracked effect with a 0.5 second smooth stop before spawning, so the
    /// new effect replaces the old tracked one.
    /// </summary>
    protected void SpawnSpecialEffect(string filePath, XffectManager.XffectType type, HeroUnit self, Unit target = null, float zet = -5f, float yOffset = 0f)
    {
        ClearSpecialEffect();
        SpawnSpecialEffectUnclear(filePath, type, self, target, zet, yOffset);
    }
    /// <summary>
    /// Attaches to target, or to self when target is null; ESRUnit hosts use their EffectSafeRoot,
    /// and the effect sits at local (0, yOffset, zet). It overwrites specialEffect without stopping
    /// the old effect, and nothing spawns when both units are null.
    /// </summary>
    protected void SpawnSpecialEffectUnclear(string filePath, XffectManager.XffectType type, HeroUnit self, Unit target = null, float zet = -5f, float yOffset = 0f)
    {
        Transform t;
        Unit u;
        if (target == null)
        {
            u = (Unit)self;
        }
        else
        {
            u = target;
        }
        if (u is ESRUnit)
        {
            t = (u as ESRUnit).EffectSafeRoot.transform;
        }
        else if (u != null)
        {
            t = u.gameObject.transform;
        }
        else return;
        specialEffect = XffectManager.GetXffect(filePath, type, t);
        u.AssignXffect(specialEffect);
        specialEffect.transform.localPosition = new Vector3(0, yOffset, zet);
    }
    /// <summary>
    /// Uses the same placement as the instance variant but returns the effect, or null when there
    /// is no host unit, and leaves specialEffect untouched.
    /// </summary>
    protected static XffectElementScript SpawnSpecialEffectUnclearStatic(string filePath, XffectManager.XffectType type, HeroUnit self, Unit target = null, float zet = -5f, float yOffset = 0f)
    {
        XffectElementScript ret = null;
        Transform t;
        Unit u;
        if (target == null)
        {
            u = (Unit)self;
        }
        else
        {
            u = target;
        }
        if (u is ESRUnit)
        {
            t = (u as ESRUnit).EffectSafeRoot.transform;
        }
        else if (u != null)
        {
            t = u.gameObject.transform;
        }
        else return null;
        ret = XffectManager.GetXffect(filePath, type, t);
        u.AssignXffect(ret);
        ret.transform.localPosition = new Vector3(0, yOffset, zet);
        return ret;
    }
    /// <summary>
    /// The reference is cleared even when no XffectComponent is found.
    /// </summary>
    protected void ClearSpecialEffect()
    {
        Xft.XffectComponent xf = null;
        if (specialEffect != null)
        {
            if ((xf = specialEffect.GetComponent<Xft.XffectComponent>()) != null)
            {
                xf.StopSmoothly(0.5f);
            }
        }
        specialEffect = null;
    }

    /// <summary>
    /// Destroys any previous instance first, then parents the new one and places it at the parent's
    /// origin.
    /// </summary>
    protected void SpawnShurikenFx(string path, Transform parent)
    {
        ClearShurikenFx();
        shurikenFX = GameObject.Instantiate(ResourceManager.Load(path)) as GameObject;
        shurikenFX.transform.parent = parent;
        shurikenFX.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }
    protected void ClearShurikenFx()
    {
        if (shurikenFX != null)
        {
            GameObject.Destroy(shurikenFX);
            shurikenFX = null;
        }
    }
    #endregion

    #region Calculations
    /// <summary>
    /// Indexes by Level, so the array needs at least Level + 1 entries.
    /// </summary>
    protected int Multiply(float[] modifiers, int value)
    {
        return Mathf.RoundToInt(modifiers[Level] * value);
    }
    /// <summary>
    /// Example: modifier 0.6 and value 100 give 60. Mathf.RoundToInt sends exact halves to the even
    /// number, so 2.5 becomes 2.
    /// </summary>
    protected int Multiply(float modifier, int value)
    {
        return Mathf.RoundToInt(modifier * value);
    }
    #endregion

    #region Display
    /// <summary>
    /// Wraps the value in RequestedDescriptionTokenStyleOpen and
    /// RequestedDescriptionTokenStyleClose, which stay empty unless a caller sets them.
    /// </summary>
    protected string Display(int value)
    {
        return RequestedDescriptionTokenStyleOpen + value + RequestedDescriptionTokenStyleClose;
    }
    protected string Display(float value)
    {
        return RequestedDescriptionTokenStyleOpen + value + RequestedDescriptionTokenStyleClose;
    }
    protected string Display(int[] modifiers)
    {
        return RequestedDescriptionTokenStyleOpen + modifiers[Level].ToString() + RequestedDescriptionTokenStyleClose;
    }
    protected string Display(float[] modifiers)
    {
        return RequestedDescriptionTokenStyleOpen + modifiers[Level].ToString() + RequestedDescriptionTokenStyleClose;
    }
    /// <summary>
    /// Shows a fraction as a percent with at most two decimals: 0.25 gives 25 and 0.12345 gives
    /// 12.35.
    /// </summary>
    protected string Display100(float[] modifiers)
    {
        return RequestedDescriptionTokenStyleOpen + (modifiers[Level] * 100.0f).ToString("0.##") + RequestedDescriptionTokenStyleClose;
    }
    protected string Display100(float percentValue)
    {
        return RequestedDescriptionTokenStyleOpen + (percentValue * 100.0f).ToString("0.##") + RequestedDescriptionTokenStyleClose;
    }

    #endregion

    public string RequestedDescriptionTokenStyleOpen = string.Empty;
    public string RequestedDescriptionTokenStyleClose = string.Empty;

    #region Factory
    /// <summary>
    /// Types without a case throw UnityException; NIDHOGG gets a Disabled skill built with UNKNOWN,
    /// which skips config loading.
    /// </summary>
    public static Skill Create(HeroType heroType, int level = 0)
    {
        switch (heroType)
        {
            default:
                {
                    throw new UnityException(heroType.ToString() + " have undefined talent.");
                }
            case HeroType.DOMINATOR:
                {
                    return new Skills.Dominator(level);
                }
            case HeroType.SORCERER:
                {
                    return new Skills.Sorcerer(level);
                }
            case HeroType.FIREARCHER:
                {
                    return new Skills.FireArcher(level);
                }
            case HeroType.BIGGY:
                {
                    return new Skills.Biggy(level);
                }
            case HeroType.DARKANGEL:
                {
                    return new Skills.DarkAngel(level);
                }
            case HeroType.FORSETI:
                {
                    return new Skills.Forseti(level);
                }
            case HeroType.KVASIR:
                {
                    return new Skills.Kvasir(level);
                }
            case HeroType.MAGNI:
                {
                    return new Skills.Magni(level);
                }
            case HeroType.DRUID:
                {
                    return new Skills.Druid(level);
                }
            case HeroType.FROSTARCHER:
                {
                    return new Skills.FrostArcher(level);
                }
            case HeroType.EXECUTOR:
                {
                    return new Skills.Executor(level);
                }
            case HeroType.MYSTIC:
                {
                    return new Skills.Mystic(level);
                }
            case HeroType.BRUNHILD:
                {
                    return new Skills.Brunhild(level);
                }
            case HeroType.UNDEAD:
                {
                    return new Skills.Undead(level);
                }
            case HeroType.FREYA:
                {
                    return new Skills.Freya(level);
                }
            case HeroType.HEL:
                {
                    return new Skills.Hel(level);
                }
            case HeroType.URD:
                {
                    return new Skills.Urd(level);
                }
            case HeroType.IGNIS:
                {
                    return new Skills.Ignis(level);
                }
            case HeroType.RAGNAR:
                {
                    return new Skills.Ragnar(level);
                }
            case HeroType.LOKI:
                {
                    return new Skills.Loki(level);
                }
            case HeroType.THOR:
                {
                    return new Skills.Thor(level);
                }
            case HeroType.TYR:
                {
                    return new Skills.Tyr(level);
                }
            case HeroType.DELLING:
                {
                    return new Skills.Delling(level);
                }
            case HeroType.ODIN:
                {
                    return new Skills.Odin(level);
                }
            case HeroType.NIDHOGG:
                {
                    return new Skills.Disabled(0, false, HeroType.UNKNOWN);
                }
        }
    }
    #endregion

    /// <summary>
    /// Routes the ratio to the opponent's or the player's HUD fatigue according to the hero's side.
    /// </summary>
    public void AddFatigue(HeroUnit self, float ratio)
    {
        if (!self.IsFriendly)
            GameplayState.Instance.Hud.AddOpponentFatigue(ratio);
        else
            GameplayState.Instance.Hud.AddPlayerFatigue(ratio);
    }

    #region Outdated methods
    public static List<Unit> GetUnitsInRadius(Vector2 center, bool isFriendly, float radius, int targetLimit = int.MaxValue)
    {
        return UnitManager.Instance.GetSomeRandomUnitInRange(targetLimit, center, radius, isFriendly, Unit.UnitType.UNKNOWN);
    }
    /// <summary>
    /// Treats one tile as 128 pixels and halves the converted size; for example, 3 tiles converts
    /// 384 pixels and returns half of the result.
    /// </summary>
    public static float RadiusInTiles(float tiles)
    {
        return (SpecialMath.PixelsSizeToUnity(128.0f * tiles)) / 2.0f;
    }
    /// <summary>
    /// NextDouble draws from [0, 1), so a chance of 1 or more always succeeds and a negative chance
    /// never does.
    /// </summary>
    protected bool Roll(float chance)
    {
        return chance >= SafeRandom();
    }
    protected double SafeRandom()
    {
        return HeroManager.Rand.NextDouble();
    }

    /// <summary>
    /// Halves and rounds up: 7 gives 4, and 1 gives 1.
    /// </summary>
    public static int GetDamageVersusBuildings(int damage)
    {
        return Mathf.CeilToInt(damage * 0.5f);
    }

    public virtual void OnBasicDamageApply(HeroUnit self, Unit target, int damage)
    {

    }

    /// <summary>
    /// Skipped when either unit is null or dead, so the talent is never called for dead units
    /// through this path.
    /// </summary>
    public static void OnUnitAffectedBySkill(HeroUnit skillOwner, Unit unit)
    {
        if (skillOwner == null || skillOwner.IsDead || unit == null || unit.IsDead)
            return;
        skillOwner.Hero.Talent.OnSkillEffectApplied(skillOwner, unit);
    }

    /// <summary>
    /// Searches for the map cell with the most accumulated heat from units on the given side, plus
    /// buildings when applyToBuildings is set. The search covers range + radius / 2 around
    /// searchCenter.
    /// </summary>
    public static Vector2 CalculateHighestHeatPoint(Vector2 searchCenter, float range, float radius, bool isFriendly, bool applyToBuildings)
    {
        float fullRange = range + radius / 2.0f;
        float[,] heatMap = new float[Map.MapWidth, Map.MapHeight];
        foreach (var e in GetUnitsInRadius(searchCenter, isFriendly, fullRange, int.MaxValue))
        {
            ExpandHeat(ref heatMap, e.DataPosX, e.DataPosY);
        }
        if (applyToBuildings)
        {
            foreach (var e in Map.ListBuildingsInRadius(searchCenter, fullRange, true))
            {
                ExpandHeat(ref heatMap, (int)e.SavedPosition.x, (int)e.SavedPosition.y);
            }
        }

        // The strict > keeps the first maximum in scan order, x outer then y. Example: units at
        // (5,5) and (6,5) both score 1.75 there, so (5,5) wins.
        float max = 0;
        Vector2 finalResult = searchCenter;
        for (int i = 0; i < Map.MapWidth; i++)
        {
            for (int j = 0; j < Map.MapHeight; j++)
            {
                if (heatMap[i, j] > max)
                {
                    max = heatMap[i, j];
                    finalResult.x = i;
                    finalResult.y = j;
                }
            }
        }
        // With no heat, searchCenter comes back unconverted; otherwise the winning cell is
        // converted by Isometric.MapToScreen.
        if (max == 0.0f)
        {
            return finalResult;
        }

        return Isometric.MapToScreen(finalResult);
    }
    /// <summary>
    /// Adds a diamond of Manhattan radius 2: 1.0 at the center, 0.75 at distance 1 and 0.55 at
    /// distance 2, 8.4 in total when fully inside the map.
    /// </summary>
    static void ExpandHeat(ref float[,] heatmap, int x, int y)
    {
        TryApplyHeat(ref heatmap, x, y - 2, 0.55f);
        TryApplyHeat(ref heatmap, x - 1, y - 1, 0.55f);
        TryApplyHeat(ref heatmap, x + 0, y - 1, 0.75f);
        TryApplyHeat(ref heatmap, x + 1, y - 1, 0.55f);
        TryApplyHeat(ref heatmap, x - 2, y + 0, 0.55f);
        TryApplyHeat(ref heatmap, x - 1, y + 0, 0.75f);
        TryApplyHeat(ref heatmap, x + 0, y + 0, 1.0f);
        TryApplyHeat(ref heatmap, x + 1, y + 0, 0.75f);
        TryApplyHeat(ref heatmap, x + 2, y + 0, 0.55f);
        TryApplyHeat(ref heatmap, x - 1, y + 1, 0.55f);
        TryApplyHeat(ref heatmap, x + 0, y + 1, 0.75f);
        TryApplyHeat(ref heatmap, x + 1, y + 1, 0.55f);
        TryApplyHeat(ref heatmap, x + 0, y + 2, 0.55f);
    }
    /// <summary>
    /// Cells outside Map.IsInBorders are dropped, so units near an edge contribute less heat.
    /// </summary>
    static void TryApplyHeat(ref float[,] heatmap, int x, int y, float heat)
    {
        if (Map.IsInBorders(x, y))
            heatmap[x, y] += heat;
    }
    #endregion

    /// <summary>
    /// Only OnHeroSpawn adds to HeroesByType and only this method clears it, so dead heroes stay
    /// listed until it runs.
    /// </summary>
    public static void ResetData()
    {
        SkillDatabase.Clear();
        HeroesByType.Clear();
    }

    #region Overflow
    /// <summary>
    /// Example: Base 0.2, Gain 0.05 and Every 3 at level 7 give 0.2 + floor(7 / 3) * 0.05 = 0.3.
    /// </summary>
    protected float ExtractScaling(string key)
    {
        IDictionary<string, object> json = (IDictionary<string, object>)SkillScaling[key];
        float Base = SpecialMath.ToFloat(json["Base"]);
        float Gain = SpecialMath.ToFloat(json["Gain"]);
        float Every = SpecialMath.ToFloat(json["Every"]);
        return Base + Mathf.FloorToInt(level / Every) * Gain;
    }
    #endregion

    #region SkillsByType
    /// <summary>
    /// Registry value pairing a hero type with its priority for one SkillType.
    /// </summary>
    public class SkillEntry
    {
        public SkillEntry(HeroType heroType, int priority)
        {
            HeroType = heroType;
            Priority = priority;
        }
        public HeroType HeroType { get; private set; }
        public int Priority { get; private set; }

        public void ModifyIfBetter(HeroType heroType, int priority)
        {
            if (Priority < priority)
            {
                HeroType = heroType;
                Priority = priority;
            }
        }
    }
    #endregion
}
