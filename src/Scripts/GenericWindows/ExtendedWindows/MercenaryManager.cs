/*
 * Keeps the player's hired hero and the viewed village's hero in one private static instance that
 * the static members read and write. ReloadMercenary and ReloadMercenaryInfo store what the server
 * sends, and Update counts the hire down. Changes are shown through SetOnCamp, which hands a built
 * Hero, or null, to the map's training camp. ResetInstance only raises a flag; Update then places
 * the player's hero once loading has finished, and only in the village.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mercenary hero the player hires for a time, and the one of the village being attacked: its hero,
/// its bonus to the heroes of its side, and its place on the training camp.
/// A mercenary comes as "HeroType", "Rarity", "Stars", "TalentID", "Expires" (server time, ms) and "Bonus" ("Key", "Value");
/// its levels as "HeroLevel", "TalentLevel" and "SkillLevel" (MercenaryInfo).
/// </summary>
public class MercenaryManager
{
    /// <summary>
    /// A mercenary's effect on its side; None is kept when the server sends no Bonus.
    /// </summary>
    public enum Bonus
    {
        None,
        HP,
        DMG,
        DONATE
    }

    private class Mercenary
    {
        public HeroType heroType;
        public Rarity rarity;
        public int stars;
        public int talentID;
        public Bonus bonusType = Bonus.None;
        /// <summary>
        /// 1 is also what BonusValue and EnemyBonusValue return when there is no mercenary.
        /// </summary>
        public float bonusValue = 1f;
    }

    private class Levels
    {
        /// <summary>
        /// Starts at level 1, with talent and skill at 0, until ReloadMercenaryInfo stores the
        /// server's levels.
        /// </summary>
        public int hero = 1;
        public int talent;
        public int skill;
    }

    /// <summary>
    /// The same id is used for every hero built here, both the player's mercenary and the enemy's.
    /// </summary>
    private const int MERCENARY_ID = -2;
    // mercenaries wear their hero's first colour scheme
    private const int MERCENARY_SKIN = 0;

    private static MercenaryManager instance = new MercenaryManager();

    private Mercenary own;
    private Levels ownLevels = new Levels();
    /// <summary>
    /// Seconds left. Update counts it down, and it stays at 0 once reached.
    /// </summary>
    private double timeLeft;
    private Mercenary enemy;
    private bool placeOnCamp;

    public static bool TutorialAllowsMercenarySpawn { get; set; }

    /// <summary>Seconds until the player's mercenary leaves</summary>
    public static double TimeLeft
    {
        get { return instance.timeLeft; }
    }

    public static bool MercenaryExpired
    {
        // A hire whose Expires time has already passed gives a negative time and counts as expired
        // here.
        get { return instance.own == null || instance.timeLeft <= 0d; }
    }

    public static HeroType HeroType
    {
        get { return instance.own == null ? HeroType.UNKNOWN : instance.own.heroType; }
    }

    public static Rarity Rarity
    {
        get { return instance.own == null ? default(Rarity) : instance.own.rarity; }
    }

    public static int HeroLevel
    {
        get { return instance.ownLevels.hero; }
    }

    public static int TalentLevel
    {
        get { return instance.ownLevels.talent; }
    }

    public static int SkillLevel
    {
        get { return instance.ownLevels.skill; }
    }

    public static Bonus BonusType
    {
        // After expiry the bonus reads as None and 1, even though own is still kept.
        get { return MercenaryExpired ? Bonus.None : instance.own.bonusType; }
    }

    public static float BonusValue
    {
        get { return MercenaryExpired ? 1f : instance.own.bonusValue; }
    }

    public static Bonus EnemyBonusType
    {
        get { return instance.enemy == null ? Bonus.None : instance.enemy.bonusType; }
    }

    public static float EnemyBonusValue
    {
        get { return instance.enemy == null ? 1f : instance.enemy.bonusValue; }
    }

    /// <summary>A new village: no enemy's mercenary, and the player's goes back on the camp once the village is loaded</summary>
    public static void ResetInstance()
    {
        instance.enemy = null;
        instance.placeOnCamp = true;
    }

    public static void Update()
    {
        if (instance.timeLeft > 0d)
        {
            // A hire that started already expired never enters this branch, so it never requests
            // MercenaryCheck.
            instance.timeLeft -= CoreScript.DynamicDelta;
            if (instance.timeLeft <= 0d)
            {
                // Setting 0 makes MercenaryExpired true and stops the countdown. The camp is then
                // handed null and the MercenaryCheck event is requested.
                instance.timeLeft = 0d;
                if (Main.gameplayType == GameplayType.Village)
                {
                    SetOnCamp(null, false);
                }
                GS_Events.RequestEvent(GS_Events.MercenaryCheck);
            }
        }
        // Waits for GameLoadCompleted so the camp is looked up on a loaded map. Outside the
        // village the flag is still cleared.
        if (instance.placeOnCamp && Main.GameLoadCompleted)
        {
            instance.placeOnCamp = false;
            if (Main.gameplayType == GameplayType.Village)
            {
                SetOnCamp(FabricateHero(), false);
            }
        }
    }

    /// <summary>The player's mercenary as the server tells (null: none)</summary>
    public static void ReloadMercenary(IDictionary<string, object> data, long serverTime, bool allowAnimation = true)
    {
        instance.own = data == null ? null : Parse(data);
        // Expires and serverTime are in milliseconds: Expires 1,000,090,000 with serverTime
        // 1,000,000,000 gives 90 s. Null data gives no hire and 0.
        instance.timeLeft = data == null ? 0d : (SpecialMath.ToLong(data["Expires"]) - serverTime) / 1000d;
        if (Main.gameplayType == GameplayType.Village)
        {
            SetOnCamp(FabricateHero(), allowAnimation);
        }
    }

    public static void ReloadMercenaryInfo(IDictionary<string, object> info, bool refreshCamp)
    {
        // Replaces all three levels. The camp is rebuilt only when refreshCamp is set and the
        // village is shown.
        instance.ownLevels = ParseLevels(info);
        if (refreshCamp && Main.gameplayType == GameplayType.Village)
        {
            SetOnCamp(FabricateHero(), false);
        }
    }

    /// <summary>The mercenary of the village being viewed or attacked, on its camp</summary>
    public static void LoadEnemyMercenary(IDictionary<string, object> data, long serverTime, IDictionary<string, object> info)
    {
        // An expired hire leaves enemy null and the camp untouched. info is parsed only for a live
        // hire, and data must hold Expires.
        instance.enemy = SpecialMath.ToLong(data["Expires"]) > serverTime ? Parse(data) : null;
        if (instance.enemy != null)
        {
            SetOnCamp(Fabricate(instance.enemy, ParseLevels(info), false), false);
        }
    }

    /// <summary>The player's mercenary defends the village in defense mode</summary>
    public static void LoadMercenaryForDefense()
    {
        // Unlike ReloadMercenary, this does not check gameplayType. With no live hire the camp is
        // handed null.
        SetOnCamp(FabricateHero(), false);
    }

    /// <summary>The player's mercenary as a hero; null when there is none</summary>
    public static Hero FabricateHero()
    {
        // Builds a new Hero on each call from the stored hire and levels, with isFriendly set to
        // true.
        return MercenaryExpired ? null : Fabricate(instance.own, instance.ownLevels, true);
    }

    public static BottleMetaData FabricateSkinMetadata(HeroType heroType)
    {
        BottleMetaData skin = new BottleMetaData();
        skin.MetaType = BottleMetaType.SKIN;
        skin.ParamLeft = (int)heroType;
        skin.ParamRight = MERCENARY_SKIN;
        return skin;
    }

    public static void OnClickInfoButton()
    {
        DialogWindow.AddMessage(Translate.Simple("Mercenary.Info.Title"), Translate.Multiline("Mercenary.Info.Body"));
    }

    /// <summary>Shows a bonus (value: what it adds, 0.2 = +20%) on its button, whose click tells what it does</summary>
    public static void PrepareBonusButton(ButtonScript button, CatlikeCoding.TextBox.TextBox label, Bonus type, float value, bool clipY)
    {
        // 0.2 gives +20%. 0.125 gives 12.5, which Mathf.RoundToInt rounds to the even 12, so +12%.
        string percent = "+" + Mathf.RoundToInt(value * 100f) + "%";
        label.SetTextWithRender((clipY ? "<clipY>" : string.Empty) + percent);
        button.OnClickMethod = () =>
        {
            // The keys come from the enum name, e.g. Mercenary.Bonus.HP.Title, and the percent
            // text is captured for the body.
            DialogWindow.AddMessage(Translate.Simple("Mercenary.Bonus." + type + ".Title"), Translate.Var("Mercenary.Bonus." + type + ".Body", percent));
        };
    }

    private static Mercenary Parse(IDictionary<string, object> data)
    {
        Mercenary mercenary = new Mercenary();
        mercenary.heroType = SpecialMath.ToEnum<HeroType>(data["HeroType"]);
        mercenary.rarity = SpecialMath.ToEnum<Rarity>(data["Rarity"]);
        // Stars is optional and defaults to 0; HeroType, Rarity and TalentID must be present.
        mercenary.stars = SpecialMath.ToIntExists(data, "Stars", 0);
        mercenary.talentID = SpecialMath.ToInt(data["TalentID"]);
        // A missing or null Bonus keeps None and 1.
        if (data.ContainsKey("Bonus") && data["Bonus"] != null)
        {
            IDictionary<string, object> bonus = SpecialMath.CastToDictionary(data["Bonus"]);
            mercenary.bonusType = SpecialMath.ToEnum<Bonus>(bonus["Key"]);
            mercenary.bonusValue = SpecialMath.ToFloat(bonus["Value"]);
        }
        return mercenary;
    }

    private static Levels ParseLevels(IDictionary<string, object> info)
    {
        Levels levels = new Levels();
        // All three level keys must be present.
        levels.hero = SpecialMath.ToInt(info["HeroLevel"]);
        levels.talent = SpecialMath.ToInt(info["TalentLevel"]);
        levels.skill = SpecialMath.ToInt(info["SkillLevel"]);
        return levels;
    }

    private static Hero Fabricate(Mercenary mercenary, Levels levels, bool isFriendly)
    {
        // Mathf.Max passes the hero level in place of Hero.BASE_MAX_LEVEL whenever the hero level
        // is higher.
        Hero hero = new Hero(MERCENARY_ID, mercenary.heroType, levels.hero, 0, Talent.Create(mercenary.talentID, levels.talent), levels.skill, 0,
            isFriendly, mercenary.rarity, 0, Mathf.Max(Hero.BASE_MAX_LEVEL, levels.hero), false, mercenary.stars);
        hero.IsMercenary = true;
        hero.SkinMetaData = FabricateSkinMetadata(mercenary.heroType);
        return hero;
    }

    private static void SetOnCamp(Hero mercenary, bool allowAnimation)
    {
        // With no training camp on the map, nothing is shown and no error is raised.
        TrainingCamp camp = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP) as TrainingCamp;
        if (camp != null)
        {
            camp.AssingMercenary(mercenary, allowAnimation);
        }
    }
}
