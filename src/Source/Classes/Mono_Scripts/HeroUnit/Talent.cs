/*
 * Base for all hero talents. The constructor clamps the level and loads the type's per-level
 * config table, and subclasses read their values through GetFloat, GetInt or GetString. The hero
 * queries the virtual stat getters and hook methods, whose defaults are neutral. Static factories
 * turn a saved integer or a TalentType into the matching subclass, and GetFinalDescription fills
 * numbered placeholders in the translated text from the same table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class Talent
{
    public TalentType Type { get; private set; }

    private int level;
    public int Level { get { return level; } }

    /// <summary>
    /// Keys read as floats; GetVisualisedValue multiplies these by 100, so how a key is displayed
    /// depends on whether GetFloat was called for it first.
    /// </summary>
    protected List<string> knownFloats;
    protected IDictionary<string, object> talentData;
    protected Talent(TalentType type, int level)
    {
        Type = type;
        // Out-of-range levels are pinned, so 9 becomes 6 and -1 becomes 0.
        this.level = Mathf.Clamp(level, 0, 6);

        knownFloats = new List<string>();
        // DISABLED has no table, so any value read, the base GetKeys or ToString on such a talent
        // would dereference null.
        if (type != TalentType.DISABLED)
            talentData = TalentConfig.Get(type);
        else
            talentData = null;
    }

    private object GetCurrent(string key)
    {
        // Each config entry is a per-level sequence; Level 0 reads its first element.
        return ((IEnumerable<object>)talentData[key]).ElementAt(Level);
    }
    protected object GetNext(string key)
    {
        // Reads one level ahead, for previews of the next upgrade.
        return ((IEnumerable<object>)talentData[key]).ElementAt(Level + 1);
    }

    public float GetFloat(string key)
    {
        if (knownFloats.Contains(key) == false)
            knownFloats.Add(key);
        return SpecialMath.ToFloat(GetCurrent(key));
    }
    public int GetInt(string key)
    {
        // Not registered in knownFloats, so integer values display unscaled.
        return SpecialMath.ToInt(GetCurrent(key), 0);
    }
    public string GetString(string key)
    {
        return GetCurrent(key).ToString();
    }

    public string GetVisualisedValue(string key)
    {
        // A float of 0.25 shows as "25"; other values show as their ToString text.
        if (knownFloats.Contains(key))
            return (SpecialMath.ToFloat(GetCurrent(key)) * 100).ToString();
        else
            return GetCurrent(key).ToString();
    }
    public string GetNextVisualisedValue(string key)
    {
        if (knownFloats.Contains(key))
            return (SpecialMath.ToFloat(GetNext(key)) * 100).ToString();
        else
            return GetNext(key).ToString();
    }

    /// <summary>
    /// Gets all keys used by caller talent. You may modify talent description with them.
    /// </summary>
    public virtual IEnumerable<string> GetKeys()
    {
        // Key order sets which placeholder each value fills in GetFinalDescription.
        return talentData.Keys.AsEnumerable();
    }

    public T AsType<T>() where T : Talent
    {
        // A direct cast, so asking for the wrong subclass throws InvalidCastException.
        return (T)this;
    }

    protected bool Roll(string probabilityKey)
    {
        return Roll(GetFloat(probabilityKey));
    }

    protected bool Roll(float chance)
    {
        // Succeeds when the chance is at least the value drawn from HeroManager.Rand, so larger
        // chances pass more often.
        return chance >= SafeRandom();
    }

    protected double SafeRandom()
    {
        return HeroManager.Rand.NextDouble();
    }

    //BEGIN Talent stats

    public virtual float GetHealthMultiplier()
    {
        // Neutral defaults: multipliers return 1, and slow resist and bonus energy return 0, so a
        // subclass overrides only the stat it changes.
        return 1;
    }
    public virtual float GetDamageMultiplier()
    {
        return 1f;
    }
    public virtual float GetMovementSpeedMultiplier()
    {
        return 1f;
    }
    public virtual float GetAttackSpeedMultiplier()
    {
        return 1;
    }
    public virtual float GetExperienceMultiplier()
    {
        return 1f;
    }
    public virtual float GetSlowResist()
    {
        return 0f;
    }
    public virtual int GetBonusEnergyPerHit()
    {
        return 0;
    }

    //END Talent stats
    //BEGIN Hero actions

    public virtual void OnDeath(HeroUnit self)
    {
    }
    public virtual void OnSpawn(HeroUnit self)
    {
    }
    public virtual int BeforeDamageIsTaken(HeroUnit self, Unit dmgOwner, int damage)
    {
        // Damage hooks return the amount unchanged by default; a talent alters damage only by
        // overriding one to return a different value.
        return damage;
    }
    public virtual int BeforeDamageIsDealt(HeroUnit self, Unit target, int damage)
    {
        return damage;
    }
    public virtual int BeforeDamageIsDealt(HeroUnit self, Building target, int damage)
    {
        return damage;
    }
    public virtual int BeforeDamagedBySpell(HeroUnit self, int damage)
    {
        return damage;
    }
    public virtual void OnBasicDamageApply(HeroUnit self, Unit target, int damage)
    {
    }
    public virtual void BeforeSkillIsUsed(HeroUnit self)
    {
    }
    public virtual void AfterUpdate(HeroUnit self)
    {
    }
    public virtual void OnSetHome(HeroUnit self)
    {
    }
    public virtual void OnMoveInHome(HeroUnit self)
    {
    }
    public virtual void OnTalentUpgrade(HeroUnit self)
    {
    }
    public virtual void BeforeTalentRefresh(HeroUnit self)
    {
    }
    public virtual void AfterTalentRefresh(HeroUnit self)
    {
    }
    public virtual void OnSkillEffectApplied(HeroUnit self, Unit target)
    {
    }

    //END Hero actions

    public static Talent Create(int type, int level = 0)
    {
        // A saved value that matches any LegacyTalentType is remapped. System.Random, seeded with
        // that value, picks a position from 1 through SUPPRESSING_BLOW's numeric value in the
        // sorted TalentType values, so the same legacy value gets the same pick on each load.
        foreach (int legacyType in System.Enum.GetValues(typeof(LegacyTalentType)))
        {
            if (type == legacyType)
            {
                // W ostatnim abstrakcyjnym Updacie postanowiono wprowadzić niemal losową zmianę wszystkich 
                // zapisanych talentów poprzez użycie starego jako ziarna. Tylko liczba talentów pozostaje
                // bez zmian.

                var availableTypes = (TalentType[])System.Enum.GetValues(typeof(TalentType));
                var i = new System.Random(type).Next(1, (int)TalentType.SUPPRESSING_BLOW + 1);
                type = (int)availableTypes[i];
                break;
            }
        }

        return Create((TalentType)type, level);
    }

    public static Talent Create(TalentType type, int level = 0)
    {
        switch (type)
        {
            // Default shares the DISABLED branch, so any TalentType without its own case, such as
            // ENERGY, SHIELD or DODGE, builds a Disabled talent.
            default:
            case TalentType.DISABLED:
                return new Talents.Disabled(level);
            case TalentType.SCHOLAR:
                return new Talents.Scholar(level);
            case TalentType.FIGHTER:
                return new Talents.Fighter(level);
            case TalentType.TOUGHIE:
                return new Talents.Toughie(level);
            case TalentType.RESURRECTION:
                return new Talents.Resurrect(level);
            case TalentType.SPRINT:
                return new Talents.Sprint(level);
            case TalentType.SPEED:
                return new Talents.Speed(level);
            case TalentType.ADRENALINE:
                return new Talents.Adrenaline(level);
            case TalentType.HYPERACTIVITY:
                return new Talents.Hyperactivity(level);
            case TalentType.TRAUMA:
                return new Talents.Trauma(level);
            case TalentType.WIDE_STRIKE:
                return new Talents.WideStrike(level);
            case TalentType.SUPPRESSING_BLOW:
                return new Talents.SuppressingBlow(level);
        }
    }
    public static Talent CreateRandom(int level = 0)
    {
        return Create(GetRandomTalentType(), level);
    }

    public static TalentType GetRandomTalentType()
    {
        TalentType[] availableTypes = (TalentType[])System.Enum.GetValues(typeof(TalentType));
        // Uses the same position range as the legacy remap, but drawn from HeroManager.Rand
        // instead of a seeded generator.
        var i = HeroManager.Rand.Next(1, (int)TalentType.SUPPRESSING_BLOW + 1);
        return availableTypes[i];
    }

    public virtual string GetTranslatedName()
    {
        // Looks up a key such as "Talent.Name.FIGHTER" built from the enum name.
        return Translate.Simple("Talent.Name." + Type.ToString(), false);
    }
    public virtual string GetTranslatedDescription(string optionalStyle = "main")
    {
        return Translate.Simple("Talent.Description." + Type.ToString(), false);
    }
    public string GetFinalDescription(string optionalStyle = "main")
    {
        // Calls the virtual description first, so the loop leaves alone any placeholder an
        // override already filled.
        var desc = GetTranslatedDescription(optionalStyle);
        var _i = 0;
        foreach (var key in GetKeys())
        {
            // The key at position i fills {i}; a first key read by GetFloat as 0.2 turns {0} into
            // <main>20</main>.
            desc = desc.Replace("{" + _i + "}", "<"+optionalStyle+">" + GetVisualisedValue(key) + "</"+optionalStyle+">");
            _i++;
        }

        return desc;
    }

    public override string ToString()
    {
        return talentData.ToString();
    }

    public bool IsRecommendedFor(HeroType heroType)
    {
        // A linear scan comparing each recommended entry with the numeric value of Type; returns
        // false if the list is empty.
        HeroConfig config = HeroConfig.Get(heroType);
        for (int i = 0; i < config.recommendedTalents.Length; i++)
        {
            if (config.recommendedTalents[i] == ((int)Type))
                return true;
        }
        return false;
    }
}
