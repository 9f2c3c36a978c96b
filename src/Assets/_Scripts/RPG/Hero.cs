/*
 * Models one hero: its identity, rarity, stars, level, skill and talent, plus the combat stats and
 * upgrade checks derived from them. The constructor takes base numbers from HeroConfig, or from a
 * recalculated abstract when a rarity override, a fixed modifier or stars are given. It then
 * builds the skill and caches a sorting value. HP and Dmg are recomputed on every read from
 * level-based curves, multiplied by guild rank, guild defense, wild hunt, evolution tier, invader
 * and mercenary factors. The static tables (EvoTiers, EvoXPTable, RarityUpgradeAllEntries,
 * RarityUpgradeAllData, MaxPossibleEvoLevel) are shared by all heroes and must be filled before
 * heroes are built or queried; the nested classes parse upgrade and creation costs from JSON and
 * check or spend them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Hero
{
    /// <summary>
    /// Identifier; Copy gives -1, and IsFreeToUse treats INVADER_ID as not free.
    /// </summary>
    private int id;

    private HeroType heroType;
    private Rarity rarity;
    private Unit.ATTACK_TYPE attackType;

    private float attackRange;

    /// <summary>
    /// Unit for this hero; the talent hooks in RefreshTalent and UpgradeTalent run only when it is
    /// set and has health above zero.
    /// </summary>
    public HeroUnit owner;

    /// <summary>
    /// Raw attack speed from config; the AttackSpeed getter scales it by talent and skill
    /// multipliers on each read.
    /// </summary>
    private float baseAttackSpeed;
    /// <summary>
    /// Cap for regular levels; ExperienceToSpecificLevel switches to EvoXPTable from this level,
    /// and GetAttributeCost uses it as its base cost.
    /// </summary>
    public const int BASE_MAX_LEVEL = 100;
    public const int MAX_SKILL_LEVEL = 14;
    /// <summary>
    /// Skill level meaning no skill; it is also the lower bound the constructor clamps skill levels
    /// to.
    /// </summary>
    public const int DISABLED_SKILL_LEVEL = -1;
    /// <summary>
    /// Highest talent level; CanUpgradeTalent and CalcMaxTalentLevel use the literal 6 for the same
    /// limit.
    /// </summary>
    public const int MAX_TALENT_LEVEL = 6;
    public const int INVADER_ID = -10000;

    private float baseSpeed;

    /// <summary>
    /// Counts up by CoreScript.DynamicDelta in UpdateHeroRespawnTime; the hero counts as respawning
    /// while it is below totalRespawnTime.
    /// </summary>
    public float respawnTime;

    public int totalRespawnTime;

    private int baseHp;

    private int baseDmg;

    private float hpPerLvl;

    private float dmgPerLvl;

    private int level;

    private Talent talent;

    public bool storeXP = false;


    /// <summary>
    /// Four attribute levels. Index 0 is paid with silver dust and indices 1 to 3 with silver stone
    /// (see CanGainAttribute). Each is capped at the hero's level and weighted by
    /// HeroicAbstract.AttributeMight when might is computed.
    /// </summary>
    public int[] Attributes = new int[4];

    /// <summary>
    /// Shared evolution ceiling; CanEvolve requires the hero's level to be below it.
    /// </summary>
    public static int MaxPossibleEvoLevel;
    public int RerollTalentType = -1;
    private int experience;
    private bool isFriendly;
    private int skillExperience;
    public bool IsOnPlatform;
    public bool IsBoss = false;
    public int CustomHealth;
    public int CustomDPS;
    private BottleMetaData skinMetaData = null;
    /// <summary>
    /// Skill level as passed to the constructor, before clamping to the rarity/star cap;
    /// UncapSkillLevel rebuilds the skill at this level.
    /// </summary>
    private int uncappedSkill;
    /// <summary>
    /// Negative score from CalculateSortingValue. Only the constructor and
    /// SetHeroLevelAndExperience refresh it, so setting Stars later leaves it stale until one of
    /// those runs.
    /// </summary>
    private float _cachedSortingValue;
    /// <summary>
    /// HP and Dmg multipliers from HeroConfig, applied to the level curve before all other bonuses.
    /// </summary>
    private float hModifier = 1f;
    private float dModifier = 1f;
    
    /// <summary>
    /// Order matters: rarity, MaxLevel and Stars must be set before FindMaxSkillLevel and
    /// CalculateSortingValue, which read them. When attributes is given it must have at least four
    /// entries; only the first four are copied, so the hero never shares the caller's array.
    /// </summary>
    public Hero(int id, HeroType heroType, int level, int experience, Talent talent, int skillLevel, int skillExperience, bool isFriendly, Rarity? overrideRarity = null, float fixedModifier = 0, int maxLevel = BASE_MAX_LEVEL, bool disableSkill = false, int stars = 0, int[] attributes = null)
    {
        if (attributes != null)
        {
            for (int i = 0; i < Attributes.Length; i++)
            {
                Attributes[i] = attributes[i];
            }
        }

        this.id = id;
        this.heroType = heroType;
        this.talent = talent;
        this.level = level;
        this.experience = experience;
        this.skillExperience = skillExperience;
        this.isFriendly = isFriendly;

        HeroConfig conf = HeroConfig.Get(heroType);
        Class = conf.Class;
        attackType = conf.attackType;
        baseSpeed = conf.baseSpeed;
        hModifier = conf.hModifier;
        dModifier = conf.dModifier;
        MaxLevel = maxLevel;
        Stars = stars;

        // Any rarity override, nonzero fixed modifier or nonzero star count switches range, speed,
        // base stats and growth to RecalculateAbstract; otherwise config values are used as they
        // are. Rarity still comes from config unless it is overridden.
        if (overrideRarity.HasValue || fixedModifier != 0 || stars != 0)
        {
            HeroicAbstract custom = conf.RecalculateAbstract(overrideRarity, fixedModifier, stars);

            if (overrideRarity.HasValue)
            {
                rarity = overrideRarity.Value;
            }
            else
            {
                rarity = conf.rarity;
            }

            attackRange = custom.Range;
            AttackSpeed = custom.AttackSpeed;
            baseHp = custom.BaseHealth;
            baseDmg = custom.BaseDamage;
            hpPerLvl = custom.HealthGain;
            dmgPerLvl = custom.DamageGain;
        }
        else
        {
            rarity = conf.rarity;
            attackRange = conf.attackRange;
            AttackSpeed = conf.attackSpeed;
            baseHp = conf.baseHp;
            baseDmg = conf.baseDmg;
            hpPerLvl = conf.hpPerLvl;
            dmgPerLvl = conf.dmgPerLvl;
        }
        // Example: skillLevel 20 with a cap of 9 gives skl 9, while uncappedSkill keeps 20. A
        // value below -1 clamps to -1 and yields a disabled skill. FindMaxSkillLevel reads
        // RarityUpgradeAllEntries, so that table must be assigned before any hero is built.
        int skl = Mathf.Clamp(skillLevel, DISABLED_SKILL_LEVEL, FindMaxSkillLevel());
        uncappedSkill = skillLevel;
        // A clamped -1 disables the skill but keeps the hero type; disableSkill instead builds a
        // disabled skill tagged HeroType.UNKNOWN.
        if (skl == DISABLED_SKILL_LEVEL)
        {
            Skill = new Skills.Disabled(0, true, heroType);
        }
        else if (disableSkill)
        {
            Skill = new Skills.Disabled(0, true, HeroType.UNKNOWN);
        }
        else
        {
            Skill = global::Skill.Create(heroType, skl);
        }

        CalculateSortingValue();
    }

    /// <summary>
    /// Maps a MaxLevel to its evolution tier. HP gains 5% and Dmg 3% per tier, and a MaxLevel with
    /// no entry counts as tier 0.
    /// </summary>
    public static Dictionary<int, int> EvoTiers = new Dictionary<int, int>();
    /// <summary>
    /// Experience required for levels at or above BASE_MAX_LEVEL, keyed by level; a level with no
    /// entry makes ExperienceToSpecificLevel return int.MaxValue.
    /// </summary>
    public static Dictionary<int, int> EvoXPTable = new Dictionary<int, int>();

    public int Id
    {
        get
        {
            return id;
        }
    }

    public string Name
    {
        get
        {
            return "Hero." + this.HeroType.ToString();
        }
    }

    public HeroType HeroType
    {
        get
        {
            return heroType;
        }
    }
    public Rarity Rarity
    {
        get
        {
            return rarity;
        }
    }

    public Unit.ATTACK_TYPE AttackType
    {
        get
        {
            return attackType;
        }
    }

    public float AttackRange
    {
        get
        {
            return attackRange;
        }
    }

    public float AttackSpeed
    {
        get
        {
            // Computed on every read, so talent or skill changes take effect at once; the stored
            // base only changes in the constructor.
            return baseAttackSpeed * talent.GetAttackSpeedMultiplier() * Skill.GetAttackSpeedMultiplier();
        }
        private set
        {
            baseAttackSpeed = value;
        }
    }
    public float BaseSpeed
    {
        get
        {
            return baseSpeed;
        }
    }

    public bool IsRespawning
    {
        get
        {
            return respawnTime < totalRespawnTime;
        }
    }

    public Talent Talent
    {
        get
        {
            return talent;
        }
        set
        {
            talent = value;
        }
    }

    public bool Invader
    {
        get;
        set;
    }
    public bool IsChoosenOne
    {
        get;
        set;
    }

    /// <summary>
    /// Every assignment raises requestUnitSkinRefresh, even when the same value is set again; this
    /// class never clears the flag.
    /// </summary>
    public BottleMetaData SkinMetaData { get { return skinMetaData; } set { skinMetaData = value; requestUnitSkinRefresh = true; } }
    public bool requestUnitSkinRefresh { get; set; }
    public int SkillExperience
    {
        get
        {
            return skillExperience;
        }
    }
    public bool IsMercenary { get; set; }
    /// <summary>
    /// Maps rarity to a SkillLevelLock row (COMMON 0, RARE 1, EPIC 2, LEGEND 3, anything else 0)
    /// and reads the column for the next skill level, capped at MAX_SKILL_LEVEL. Example: a RARE
    /// hero at skill 5 reads SkillLevelLock[1][6]; at skill 14 or above it reads [1][14]. This is
    /// the same lookup SkillExperienceToLevel does for the current level.
    /// </summary>
    public int SkillExperienceToNextLevel
    {
        get
        {
            int level;
            switch (Rarity)
            {
                case Rarity.COMMON:
                    level = 0;
                    break;
                case Rarity.RARE:
                    level = 1;
                    break;
                case Rarity.EPIC:
                    level = 2;
                    break;
                case Rarity.LEGEND:
                    level = 3;
                    break;
                default:
                    level = 0;
                    break;
            }
            if (Skill.Level >= Hero.MAX_SKILL_LEVEL)
            {
                return HeroManager.SkillLevelLock[level][MAX_SKILL_LEVEL];
            }
            else
                return HeroManager.SkillLevelLock[level][Skill.Level + 1];
        }
    }

    public Skill Skill
    {
        get;
        private set;
    }

    /// <summary>
    /// Replaces the skill without running the platform hooks that SetSkillLevelAndExperience calls.
    /// </summary>
    public void OverrideSkill(Skill newSkill)
    {
        Skill = newSkill;
    }

    public int Level
    {
        get
        {
            return level;
        }
    }
    public int Experience
    {
        get
        {
            return experience;
        }
    }

    /// <summary>
    /// XP threshold for the current level, looked up through ExperienceToSpecificLevel.
    /// </summary>
    public int ExperienceNeededToLevel
    {
        get
        {
            return ExperienceToSpecificLevel(level);
        }
    }

    public int HP
    {
        get
        {
            // 20^log10(level) equals level^log10(20), roughly level^1.3. Level 1 gives 1, level 10
            // gives 20 and level 100 gives 400, so with hpPerLvl 50 a level-10 hero adds 1000 to
            // baseHp. Level 0 makes the log negative infinity and the term 0.
            float got = (baseHp + Mathf.Pow(20f, Mathf.Log10(level)) * hpPerLvl) * hModifier;

            // Friendly heroes use the player's guild points, or 0 when the player has no guild;
            // enemy heroes use the enemy's points.
            float guildRankMod = GuildRanksConfig.GetRankHPMultiplier(isFriendly ? (GameData.GuildID == null ? 0 : GameData.Player.GuildPoints) : GameData.Enemy.GuildPoints);

            float guildDefMod = 1f;
            float wildHuntMultiplier = 1f;
            float evoTier = EvoTiers.ContainsKey(MaxLevel) ? EvoTiers[MaxLevel] : 0f;
            float evoMultiplier = 1f + (0.05f * evoTier);

            // Guild defense applies only outside the village mode, and only to the side that owns
            // the village.
            if (Main.gameplayType != GameplayType.Village)
            {
                if (GameData.VillageOwner == GameData.Player && isFriendly)
                {
                    guildDefMod = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_DEFENSE);
                }
                else if(GameData.VillageOwner == GameData.Enemy && !isFriendly)
                {
                    guildDefMod = GameData.Enemy.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_DEFENSE);
                }

                // Enemy heroes in Arena battles scale with wild hunt depth. With HeroHealth 0.1,
                // progress 2 and StartAt 3, startFrom is 5 and the multiplier is 1.5. The values
                // come from the WILD_HUNT section of the mode config, under the current subtype's
                // name.
                if (Main.gameplayType == GameplayType.Battle && Main.selectedType == BattleType.Arena && !isFriendly)
                {
                    IDictionary<string, object> meta = (CacheManager.ReadMisc(MiscCache.MODE_CONFIG)["WILD_HUNT"] as IDictionary<string, object>)[Main.gameplaySubType.ToString()] as IDictionary<string, object>;
                    int startFrom = GameData.WildHuntProgress + SpecialMath.ToInt(meta["StartAt"], 0);
                    
                    wildHuntMultiplier = 1f + (SpecialMath.ToFloat(meta["HeroHealth"]) * startFrom);

                }
            }

            // The hero that is the current invader gets 20% more before the remaining multipliers.
            if (InvadersManager.Instance.InvaderHero == this)
            {
                got = got * 1.2f;
            }

            // Mercenary HP bonuses are skipped in Arena gameplay; the friendly and enemy sides
            // each check their own bonus type and value.
            if (Main.gameplayType != GameplayType.Arena)
            {
                if (isFriendly)
                {
                    if (MercenaryManager.BonusType == MercenaryManager.Bonus.HP)
                    {
                        got *= MercenaryManager.BonusValue;
                    }
                }
                else
                {
                    if (MercenaryManager.EnemyBonusType == MercenaryManager.Bonus.HP)
                    {
                        got *= MercenaryManager.EnemyBonusValue;
                    }
                }
            }
            // Rounded up, so any fractional HP becomes a whole point.
            return Mathf.CeilToInt((got * talent.GetHealthMultiplier() * guildRankMod * guildDefMod * wildHuntMultiplier * evoMultiplier));
        }
    }

    public int Dmg
    {
        get
        {
            // The curve is dmgPerLvl^log10(level/2) times level. With dmgPerLvl 2, level 20 gives
            // 2^1 * 20 = 40 and level 2 gives 1 * 2 = 2. Unlike HP, damage takes no guild defense
            // factor, and it gains 3% per evolution tier instead of 5%.
            float got = (baseDmg + Mathf.Pow(dmgPerLvl, Mathf.Log10((float)level / 2)) * level) * dModifier;
            float guildRankMod = GuildRanksConfig.GetRankDMGMultiplier(isFriendly ? (GameData.GuildID == null ? 0 : GameData.Player.GuildPoints) : GameData.Enemy.GuildPoints);

            if (InvadersManager.Instance.InvaderHero == this)
            {
                got = got * 1.2f;
            }

            float wildHuntMultiplier = 1f;
            float evoTier = EvoTiers.ContainsKey(MaxLevel) ? EvoTiers[MaxLevel] : 0f;
            float evoMultiplier = 1f + (0.03f * evoTier);

            // Same wild hunt lookup as in HP, but it reads the HeroDamage factor.
            if (Main.gameplayType == GameplayType.Battle && Main.selectedType == BattleType.Arena && !isFriendly)
            {
                IDictionary<string, object> meta = (CacheManager.ReadMisc(MiscCache.MODE_CONFIG)["WILD_HUNT"] as IDictionary<string, object>)[Main.gameplaySubType.ToString()] as IDictionary<string, object>;
                int startFrom = GameData.WildHuntProgress + SpecialMath.ToInt(meta["StartAt"], 0);
                wildHuntMultiplier = 1f + (SpecialMath.ToFloat(meta["HeroDamage"]) * startFrom);

            }

            if (Main.gameplayType != GameplayType.Arena)
            {
                if (isFriendly)
                {
                    if (MercenaryManager.BonusType == MercenaryManager.Bonus.DMG)
                    {
                        got *= MercenaryManager.BonusValue;
                    }
                }
                else
                {
                    if (MercenaryManager.EnemyBonusType == MercenaryManager.Bonus.DMG)
                    {
                        got *= MercenaryManager.EnemyBonusValue;
                    }
                }
            }
            

            return Mathf.CeilToInt(got * talent.GetDamageMultiplier() * guildRankMod * wildHuntMultiplier * evoMultiplier);
        }
    }

    public int CalculateMight()
    {
        return CalculateCustomMight(Rarity, Stars, Level, Skill.Level, Talent.Level, Attributes);
    }

    /// <summary>
    /// Sums three parts: level times a per-level rate keyed by rarity and stars (for example
    /// "EPIC_2"), the might entries for skill and talent level, and attribute levels weighted by
    /// AttributeMight. The sum is truncated to int. A skill level of -1 adds nothing; every other
    /// value indexes the tables directly.
    /// </summary>
    public static int CalculateCustomMight(Rarity rarity, int stars, int heroLevel, int skillLevel, int talentLevel, int[] attributes)
    {
        string rarityAndStars = rarity + "_" + stars;
        float attributesMight = 0;
        for(int i = 0; i < attributes.Length; i++)
        {
            attributesMight += attributes[i] * HeroicAbstract.AttributeMight[i];
        }

        int might = (int)(heroLevel * HeroicAbstract.MightPerLevel[rarityAndStars] + (skillLevel >= 0 ? HeroicAbstract.SkillMight[skillLevel] : 0) + HeroicAbstract.TalentMight[talentLevel] + attributesMight);
        return might;
    }

    public string HeroTalentDetailsString
    {
        get
        {
            // Talent levels are zero-based, so level 0 shows as "Level: 1".
            return talent.Type.ToString() + "\nLevel: " + (talent.Level + 1);
        }

    }

    /// <summary>
    /// When the skill is disabled at level -1, it is replaced by a real skill for this hero's type.
    /// If the hero is on a platform and UnitManager finds its unit, both the platform and home
    /// hooks then run. Otherwise the old skill is detached from the platform first, then replaced
    /// using the old skill's HeroType and reattached, with only OnSetOnPlatform running. skexp is
    /// cast to int, so values above int.MaxValue wrap.
    /// </summary>
    public void SetSkillLevelAndExperience(int skl, long skexp)
    {
        if (Skill is Skills.Disabled && Skill.Level == DISABLED_SKILL_LEVEL)
        {
            Skill = global::Skill.Create(HeroType, skl);

            HeroUnit unit = UnitManager.Instance.FindHeroUnit(this);
            if (IsOnPlatform && unit != null)
            {
                Skill.OnSetOnPlatform(unit);
                Skill.OnSetHome(unit);
            }

        }
        else
        {
            if (Skill != null && IsOnPlatform)
            {
                Skill.OnUnsetOnPlatform();
            }
            Skill = global::Skill.Create(Skill.HeroType, skl);
            if (IsOnPlatform)
            {
                Skill.OnSetOnPlatform(UnitManager.Instance.FindHeroUnit(this));
            }
        }

        this.skillExperience = (int)skexp;
    }

    public void SetHeroLevelAndExperience(int hl, int hexp)
    {
        // A level change alters the sorting score, so the cache is rebuilt here; the HERO_LEVEL
        // achievement only moves up.
        this.level = hl;
        this.experience = hexp;
        CalculateSortingValue();

        AchievementManager.Find(AchievementStructures.AchievementCondition.HERO_LEVEL).SetProgressIfBigger(level);
    }

    /// <summary>
    /// The old talent gets BeforeTalentRefresh before the swap, and the new talent, created at the
    /// same level, gets AfterTalentRefresh after it. Both hooks are skipped when there is no owner
    /// or it has no health left.
    /// </summary>
    public void RefreshTalent(int newTalent)
    {
        if (owner != null && owner.CurrentHealth > 0)
        {
            talent.BeforeTalentRefresh(owner);
        }

        talent = Talent.Create(newTalent, Talent.Level);

        if (owner != null && owner.CurrentHealth > 0)
        {
            talent.AfterTalentRefresh(owner);
        }
    }

    /// <summary>
    /// Keeps the talent type and rebuilds it at the given level; OnTalentUpgrade runs only for an
    /// owner with health left.
    /// </summary>
    public void UpgradeTalent(int level)
    {
        talent = Talent.Create(talent.Type, level);

        if (owner != null && owner.CurrentHealth > 0)
        {
            talent.OnTalentUpgrade(owner);
        }
    }
    
    public bool IsFriendly
    {
        get
        {
            return isFriendly;
        }
    }

    public Class Class { get; private set; }

    /// <summary>
    /// Lower values sort first. The cached score is negative and grows in size with rarity, stars,
    /// class factor and level, and platform or mercenary heroes drop by a further 100000 so they
    /// come before the rest.
    /// </summary>
    public float SortingValue
    {
        get
        {
            if (IsOnPlatform || IsMercenary)
            {
                return _cachedSortingValue - 100000f;
            }
            else
            {
                return _cachedSortingValue;
            }
        }
    }

    public int MaxLevel { get; set; }

    public int Stars { get; set; }

    /// <summary>
    /// Restores the skill at the level asked for before the rarity/star cap; no platform hooks run.
    /// </summary>
    public void UncapSkillLevel()
    {
        Skill = global::Skill.Create(heroType, uncappedSkill);
    }

    /// <summary>
    /// The copy gets id -1 and passes the current rarity as an override, so its stats always come
    /// from RecalculateAbstract. removeTalent replaces the talent type with int.MaxValue cast to
    /// TalentType, at the same level, and removeSkill makes a disabled skill. The capped skill
    /// level is copied rather than uncappedSkill, and attributes are copied by value.
    /// </summary>
    public Hero Copy(bool removeSkill = false, bool removeTalent = false)
    {
        return new Hero(-1, HeroType, Level, Experience, global::Talent.Create((TalentType)(removeTalent ? int.MaxValue : (int)Talent.Type), Talent.Level), Skill.Level, skillExperience, isFriendly, Rarity, 0, MaxLevel, removeSkill, Stars, Attributes);
    }

    /// <summary>
    /// Example: a LEGEND hero with 2 stars, class TANK and level 50 scores (1 + 0.02) * 1.3 * -50 =
    /// -66.3. A class not listed leaves its factor at 0, which makes the score 0.
    /// </summary>
    private void CalculateSortingValue()
    {
        float sv = 0;
        switch (Rarity)
        {
            case Rarity.LEGEND:
                sv = 1f;
                break;
            case Rarity.EPIC:
                sv = 0.9f;
                break;
            case Rarity.RARE:
                sv = 0.7f;
                break;
            case Rarity.COMMON:
                sv = 0.5f;
                break;
        }
        sv += Stars / 100f;
        float cf = 0;
        switch (Class)
        {
            case Class.ARCHER:
            case Class.MAGE:
            case Class.WARRIOR:
                cf = 1f;
                break;
            case Class.HEALER:
                cf = 0.8f;
                break;
            case Class.TANK:
                cf = 1.3f;
                break;
        }


        _cachedSortingValue = sv * cf * -level;
    }

    public void UpdateHeroRespawnTime()
    {
        // Only accumulates; nothing in this class resets it.
        respawnTime += CoreScript.DynamicDelta;
    }

    /// <summary>
    /// Same rarity-row lookup as SkillExperienceToNextLevel, for any skill level i: it reads column
    /// i + 1, capped at MAX_SKILL_LEVEL.
    /// </summary>
    public int SkillExperienceToLevel(int i)
    {
        int level;
        switch (Rarity)
        {
            case Rarity.COMMON:
                level = 0;
                break;
            case Rarity.RARE:
                level = 1;
                break;
            case Rarity.EPIC:
                level = 2;
                break;
            case Rarity.LEGEND:
                level = 3;
                break;
            default:
                level = 0;
                break;
        }
        if (i >= Hero.MAX_SKILL_LEVEL)
        {
            return HeroManager.SkillLevelLock[level][MAX_SKILL_LEVEL];
        }
        else
            return HeroManager.SkillLevelLock[level][i + 1];
    }

    /// <summary>
    /// will return exp needed to set hero to level
    /// </summary>
    public int ExperienceToSpecificLevel(int desiredLevel)
    {
        // Below BASE_MAX_LEVEL the XP table is zero-based, so level 10 reads xpTable[9]; at or
        // above it, only EvoXPTable entries apply.
        if (desiredLevel < BASE_MAX_LEVEL)
        {
            return HeroManager.xpTable[desiredLevel - 1];
        }

        if (EvoXPTable.ContainsKey(desiredLevel))
        {
            return EvoXPTable[desiredLevel];
        }
        // int.MaxValue keeps CanGainNextLevel from passing for a level with no entry.
        return int.MaxValue;
    }

    public bool IsFreeToUse()
    {
        // A hero on a quest, carrying the invader id or flagged Invader, is not free.
        return !QuestManager.IsHeroQuesting(Id) && Id != Hero.INVADER_ID && !Invader;
    }

    /// <summary>
    /// returns card banner, one where stars are
    /// </summary>
    public Sprite GetHeroBanner()
    {
        return GetAnyHeroBanner(Rarity);
    }

    public static Sprite GetAnyHeroBanner(Rarity rarity)
    {
        // Any rarity other than EPIC, RARE or LEGEND falls back to the common banner.
        switch (rarity)
        {
            case Rarity.EPIC:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
            case Rarity.RARE:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
            case Rarity.LEGEND:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
            default:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
        }
    }

    /// <summary>
    /// returns small banner
    /// </summary>
    public Sprite GetHeroMiniBanner()
    {
        return GetAnyHeroMiniBanner(Rarity);
    }

    public static Sprite GetAnyHeroMiniBanner(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.EPIC:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_EPIC_BANNER);
            case Rarity.RARE:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_RARE_BANNER);
            case Rarity.LEGEND:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_LEGEND_BANNER);
            default:
                return ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_COMMON_BANNER);
        }
    }
    /// <summary>
    /// can call hero to be evolved
    /// </summary>
    public bool CanEvolve()
    {

        // True only when the hero has reached its current cap and the shared evolution ceiling is
        // still higher.
        return level < MaxPossibleEvoLevel && IsMaxLevel();
    }
    /// <summary>
    /// is max level without evolving
    /// </summary>
    public bool IsMaxLevel()
    {
        return level >= MaxLevel;
    }

    public int FindMaxSkillLevel()
    {
        return FindMaxSkillLevelForHero(this);
    }

    public static int FindMaxSkillLevelForHero(Hero hero)
    {
        return FindMaxSkillLevelForHero(hero.Rarity, hero.Stars);
    }

    /// <summary>
    /// Reads the rarity-star entry, for example "RARE_1", and returns one less than its MaxSkill; a
    /// combination with no entry falls back to MAX_SKILL_LEVEL.
    /// </summary>
    public static int FindMaxSkillLevelForHero(Rarity rarity, int stars)
    {
        string rarityAndStars = rarity + "_" + stars;
        if (RarityUpgradeAllEntries.ContainsKey(rarityAndStars))
        {
            return RarityUpgradeAllEntries[rarityAndStars].MaxSkill - 1;
        }
        else
            return Hero.MAX_SKILL_LEVEL;
    }

    /// <summary>
    /// Returns the hero level the next talent upgrade requires: talent level 2 requires hero level
    /// 45.
    /// </summary>
    public int FindMaxTalentLevel()
    {
        return (Talent.Level + 1) * 15;
    }

    /// <summary>
    /// Talent cap from hero level: one step per 15 levels plus one, giving results from 1 to 7.
    /// Level 44 gives 3 and level 120 gives 7.
    /// </summary>
    public static int CalcMaxTalentLevel(int heroLevel)
    {
        return Mathf.Clamp(heroLevel / 15, 0, 6) + 1;
    }

    public bool CanUpgradeSkill()
    {
        // Subtracts the total value of all four skill XP bottle sizes the player owns from the XP
        // still needed. The result is true when the owned bottles cover the gap and the skill is
        // below its cap.
        if (Skill.Level < FindMaxSkillLevel())
        {
            int skillExpAvailabelToAdd = SkillExperienceToNextLevel - SkillExperience;
            skillExpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.SKILL_XP_XL) * BottleManager.GetBottleValue(Bottle.SKILL_XP_XL));
            skillExpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.SKILL_XP_L) * BottleManager.GetBottleValue(Bottle.SKILL_XP_L));
            skillExpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.SKILL_XP_M) * BottleManager.GetBottleValue(Bottle.SKILL_XP_M));
            skillExpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.SKILL_XP_S) * BottleManager.GetBottleValue(Bottle.SKILL_XP_S));
            return skillExpAvailabelToAdd <= 0;
        }
        else
        {
            return false;
        }
    }

    public bool CanUpgradeTalent()
    {
        if (this.Talent.Level < 6 && this.level >= FindMaxTalentLevel())
        {
            return true;
        }
        else
            return false;
    }

    public bool CanGainNextLevel()
    {
        // Same bottle coverage test as CanUpgradeSkill, using hero XP bottles and the XP threshold
        // of the current level.
        if (Level != MaxLevel)
        {
            int xpAvailabelToAdd = ExperienceNeededToLevel - Experience;
            xpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.HERO_XP_XL) * BottleManager.GetBottleValue(Bottle.HERO_XP_XL));
            xpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.HERO_XP_L) * BottleManager.GetBottleValue(Bottle.HERO_XP_L));
            xpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.HERO_XP_M) * BottleManager.GetBottleValue(Bottle.HERO_XP_M));
            xpAvailabelToAdd -= (BottleManager.GetBottleStack(Bottle.HERO_XP_S) * BottleManager.GetBottleValue(Bottle.HERO_XP_S));
            return xpAvailabelToAdd <= 0;
        }
        else
        {
            return false;
        }
    }

    public bool CanUseEvo()
    {
        if (CanEvolve())
        {
            var evoMisc = CacheManager.ReadMisc(MiscCache.EVO_COST);
            // Evolution cost is keyed by the current cap, for example "From100", and only its
            // Stone count is checked against owned evolution stones.
            string key = "From" + MaxLevel;
            if (evoMisc.ContainsKey(key))
            {
                { 
                    IDictionary<string, object> evoFromMaxLevel = evoMisc[key] as IDictionary<string, object>;
                    int playerStones = BottleManager.GetBottleStack(Bottle.EVO_STONE);
                    int evoStonesNeeded = SpecialMath.ToInt(evoFromMaxLevel["Stone"]);
                    return playerStones >= evoStonesNeeded;
                }
            }
            else
            {
                return false;
            }

        }
        else
        {
            return false;
        }
    }

    public bool CanGainRarity()
    {
        // LEGEND with 3 stars is the top step. Any other combination needs a cost entry keyed
        // "RARITY_stars" and enough of this hero type's C_ bottle.
        if (this.Rarity == Rarity.LEGEND && Stars == 3)
        {
            return false;
        }
        string rarityAndStars = this.Rarity + "_" + Stars;
        if (RarityUpgradeAllEntries.ContainsKey(rarityAndStars))
        {
            RarityUpgradeEntry cost = RarityUpgradeAllEntries[rarityAndStars];
            return cost.Stones <= BottleManager.GetBottleStack( SpecialMath.ToEnum<Bottle>("C_" + this.HeroType));
        }
        else
        {
            return false;
        }

    }

    public bool CanGainAttribute()
    {
        int dust = BottleManager.GetBottleStack(Bottle.SILVER_DUST);
        int stone = BottleManager.GetBottleStack(Bottle.SILVER_STONE);
        // Silver dust pays for attribute 0 and silver stone for attributes 1 to 3. Each is checked
        // against the full stack on its own, so true means at least one attribute is affordable.
        return CanGainSpecificAttribute(0, dust) || CanGainSpecificAttribute(1, stone) || CanGainSpecificAttribute(2, stone) || CanGainSpecificAttribute(3, stone);
    }

    public bool CanGainSpecificAttribute(int attributeIndex, int availableResource)
    {
        // An attribute whose per-level scaling is 0 for this hero type cannot be raised.
        if (HeroManager.GetAttributeScalingPerLevelNotProtectedFromLoki(HeroType, attributeIndex) == 0)
        {
            return false;
        }
        int currentAttributeLevel = Attributes[attributeIndex];
        // An attribute cannot exceed the hero's level.
        if (currentAttributeLevel >= Level)
        {
            return false;
        }
        int cost = GetAttributeCost(currentAttributeLevel);
        return availableResource >= cost;
    }

    public static int GetAttributeCost(int attributeLevel)
    {
        // Cost grows by 10 per level from a base of BASE_MAX_LEVEL: level 0 costs 100 and level 5
        // costs 150.
        return Hero.BASE_MAX_LEVEL + (attributeLevel * 10);
    }

    public static Rarity FindCurrentOrDefaultRarity(Bottle collectableType)
    {
        // Drops the first two characters of the bottle name, the C_ prefix used for hero bottles,
        // to get the hero type. When the player owns no hero of that type, the rarity comes from
        // the bottle's creation group.
        Hero colHe = HeroManager.FindFirstHeroOfType(SpecialMath.ToEnum<HeroType>(collectableType.ToString().Substring(2)));
        if (colHe == null)
        {
            RarityUpgradeData.GroupSubCreation cost = Hero.RarityUpgradeAllData.FindCreationData(collectableType);

            return cost.Rarity;
        }
        else
        {
            return colHe.rarity;
        }
    }

    /// <summary>
    /// Same as the bottle overload, but it builds the C_ bottle name from the type.
    /// </summary>
    public static Rarity FindCurrentOrDefaultRarity(HeroType heroType)
    {
        Hero colHe = HeroManager.FindFirstHeroOfType(heroType);
        if (colHe == null)
        {
            RarityUpgradeData.GroupSubCreation cost = Hero.RarityUpgradeAllData.FindCreationData(SpecialMath.ToEnum<Bottle>("C_" + heroType));

            return cost.Rarity;
        }
        else
        {
            return colHe.rarity;
        }
    }

    /// <summary>
    /// Costs parsed from one JSON object, in which every key read here must be present. It is the
    /// base for rarity upgrade entries and creation groups.
    /// </summary>
    public class HeroCreationSharedData
    {
        public HeroCreationSharedData(Dictionary<string, object> json)
        {
            Stones = SpecialMath.ToInt(json["Stones"]);
            Premium = SpecialMath.ToInt(json["Premium"]);
            Primary = SpecialMath.ToInt(json["Primary"]);
            Secondary = SpecialMath.ToInt(json["Secondary"]);
            Trophies = SpecialMath.ToInt(json["Trophies"]);
            Knowledge = SpecialMath.ToInt(json["Knowledge"]);
        }

        public int Stones { get; private set; }
        public int Premium { get; private set; }
        public int Primary { get; private set; }
        public int Secondary { get; private set; }
        public int Trophies { get; private set; }
        public int Knowledge { get; private set; }

        /// <summary>
        /// Adds a bar only for costs above zero, in the order stones, premium, primary, secondary,
        /// trophies, knowledge. Primary and secondary bars are always marked enough whatever the
        /// player holds; the others compare holdings with cost.
        /// </summary>
        public List<CostBarData> CreateCostBarData(HeroType heroType)
        {
            List<CostBarData> costBarData = new List<CostBarData>();
            if(Stones > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = BottleManager.GetBottleStack(SpecialMath.ToEnum<Bottle>("C_" + heroType)), Cost = Stones, Symbol = "<symbols>@</>"});
            }
            if (Premium > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = GameData.Premium, Cost = Premium, Symbol = "<symbols>$</>"});
            }
            if (Primary > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = GameData.Player.Primary, Cost = Primary, Symbol = "<symbols>P</>" });
            }
            if(Secondary > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = GameData.Player.Secondary, Cost = Secondary, Symbol = "<symbols>S</>" });
            }
            if(Trophies > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = GameData.Trophies, Cost = Trophies, Symbol = "<symbols>C</>" });
            }
            if (Knowledge > 0)
            {
                costBarData.Add(new CostBarData() { PlayerHas = GameData.ExperiencePool, Cost = Knowledge, Symbol = "<symbols>K</>" });
            }

            for (int i = 0; i < costBarData.Count; i++)
            {
                if (costBarData[i].Symbol == "<symbols>P</>"
                    || costBarData[i].Symbol == "<symbols>S</>")
                {
                    costBarData[i].IsEnough = true;
                }
                else
                {
                    costBarData[i].IsEnough = costBarData[i].PlayerHas >= costBarData[i].Cost;
                }
            }


            return costBarData;
        }

        public class CostBarData
        {
            public int PlayerHas;
            public int Cost;
            public bool IsEnough;
            public string Symbol;
        }

        /// <summary>
        /// Shortfall of primary currency, or 0 when the player has enough.
        /// </summary>
        public int NeedToBuyPrimary()
        {
            int buyPrimary = 0;
            if(Primary > GameData.Player.Primary)
            {
                buyPrimary += Primary - GameData.Player.Primary;
            }
            return buyPrimary;
        }

        public int NeedToBuySecondary()
        {
            int buySecondary = 0;
            if (Secondary > GameData.Player.Secondary)
            {
                buySecondary += Secondary - GameData.Player.Secondary;
            }
            return buySecondary;
        }

        /// <summary>
        /// Because primary and secondary bars are always marked enough, only stones, premium,
        /// trophies and knowledge can make this false.
        /// </summary>
        public bool PlayerHasEnough(HeroType heroType)
        {
            var lDS = CreateCostBarData(heroType);
            foreach (var i in lDS)
            {
                if (!i.IsEnough)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Spends every positive cost without checking holdings itself; knowledge is taken by
        /// adding its negative to the experience pool.
        /// </summary>
        public void ConsumeAllCosts(HeroType heroType)
        {
            if (Stones > 0)
            {
                var bottle = SpecialMath.ToEnum<Bottle>("C_" + heroType);
                BottleManager.GameSparks.Remove(bottle, Stones);
            }
            if (Premium > 0)
            {
                GameData.SpendPremium(Premium);
            }
            if (Primary > 0)
            {
                GameData.SpendPrimary(Primary);
            }
            if (Secondary > 0)
            {
                GameData.SpendSecondary(Secondary);
            }
            if (Knowledge > 0)
            {
                GameData.AddToExperiencePool(-Knowledge);
            }
            if (Trophies > 0)
            {
                GameData.UseTrophies(Trophies);
            }
        }
    }

    /// <summary>
    /// Adds MaxSkill, which FindMaxSkillLevelForHero turns into a cap one lower.
    /// </summary>
    public class RarityUpgradeEntry : HeroCreationSharedData
    {
        public RarityUpgradeEntry(Dictionary<string, object> json) : base (json)
        {
            MaxSkill = SpecialMath.ToInt(json["MaxSkill"]);
        }
        public int MaxSkill { get; private set; }
    }

    /// <summary>
    /// Creation groups used to find a default rarity for hero types the player does not own.
    /// </summary>
    public static RarityUpgradeData RarityUpgradeAllData;

    /// <summary>
    /// Upgrade costs keyed by rarity and stars, for example "EPIC_2"; read by the skill cap lookup
    /// and CanGainRarity.
    /// </summary>
    public static Dictionary<string, RarityUpgradeEntry> RarityUpgradeAllEntries;

    public class RarityUpgradeData
    {
        /// <summary>
        /// GroupDefinition maps a group name to the bottles in it, and GroupCreation maps group
        /// names to creation costs, rarity and stars. Both sections must be present in the JSON.
        /// </summary>
        public RarityUpgradeData(Dictionary<string, object> json)
        {
            GroupDefinition = new Dictionary<string, List<Bottle>>();

            var groupSubDefinition = json["GroupDefinition"] as Dictionary<string, object>;
            foreach (var entry in groupSubDefinition)
            {
                List<Bottle> specificGroupStones = new List<Bottle>();
                List<object> group = entry.Value as List<object>;
                foreach (object subGroup in group)
                {
                    specificGroupStones.Add(BottleManager.ParseBottle(subGroup));
                }

                GroupDefinition.Add(entry.Key, specificGroupStones);
            }

            GroupCreation = new Dictionary<string, GroupSubCreation>();
            var gorupSubCreation = json["GroupCreation"] as Dictionary<string, object>;
            foreach (var entry in gorupSubCreation)
            {
                GroupCreation.Add(entry.Key, new GroupSubCreation(entry.Value as Dictionary<string, object>));
            }
        }

        public Dictionary<string, List<Bottle>> GroupDefinition { get; private set; }
        public Dictionary<string, GroupSubCreation> GroupCreation { get; private set; }

        public class GroupSubCreation : HeroCreationSharedData
        {
            public GroupSubCreation(Dictionary<string, object> json) : base(json)
            {
                Rarity = SpecialMath.ToEnum<Rarity>(json["Rarity"]);
                Stars = SpecialMath.ToInt(json["Stars"]);
            }
            public Rarity Rarity { get; private set; }
            public int Stars { get; private set; }
        }

        /// <summary>
        /// Returns the creation data of the first group, in dictionary enumeration order, that
        /// lists the stone. It returns null when no group lists the stone or the group has no
        /// creation entry.
        /// </summary>
        public GroupSubCreation FindCreationData(Bottle heroStone)
        {
            string groupName = null;
            foreach (var entry in GroupDefinition)
            {
                if (entry.Value.Contains(heroStone))
                {
                    groupName = entry.Key;
                    break;
                }
            }

            if(groupName == null)
            {
                return null;
            }

            if (!GroupCreation.ContainsKey(groupName))
            {
                return null;
            }
            else
            {
                return GroupCreation[groupName];
            }

        }

        public int GetGroupSortNumber(HeroType heroType)
        {
            Bottle bottle =  SpecialMath.ToEnum<Bottle>("C_" + heroType.ToString());
            return GetGroupSortNumber(bottle);
        }

        /// <summary>
        /// The sort number is the zero-based position, in enumeration order, of the first group
        /// holding the stone; stones in no group get int.MaxValue, so they sort last.
        /// </summary>
        public int GetGroupSortNumber(Bottle heroStone)
        {
            int sortNumber = 0;
            foreach (var entry in GroupDefinition)
            {
                if (entry.Value.Contains(heroStone))
                {
                    return sortNumber;
                }
                else
                {
                    sortNumber++;
                }
            }
            return int.MaxValue;
        }
    }
}
