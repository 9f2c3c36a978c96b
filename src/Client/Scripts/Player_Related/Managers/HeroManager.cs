/*
 * Keeps the player's hero roster, keyed by hero id, in one static instance, alongside static
 * lookup tables for attribute scaling, experience, skill level locks and the guild war party.
 * CreateInstance must run before any accessor that reads the instance, since those read it
 * directly. Platform selection moves ids between the selected list and the available list. Queries
 * filter the roster by class, type or rarity, or list summonable types against bottle stacks.
 * Hiring only sends a request event and leaves the roster unchanged here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class HeroManager
{
    /// <summary>
    /// Set by CreateInstance and cleared by Destroy; the static accessors below dereference it, so
    /// calling them while it is null throws.
    /// </summary>
    public static HeroManager instance;

    private Dictionary<int, Hero> dictionaryOfHeroes;
    private List<int> heroesSelectedOnPlatforms;
    private List<int> heroesViableForExp;
    private int experienceToBeEarned;
    private List<int> heroesCapacityLevelsCost;
    /// <summary>
    /// Raw values per hero type, indexed by attribute; they are read through
    /// GetAttributeScalingPerLevel, which divides them by 200.
    /// </summary>
    public static Dictionary<HeroType, float[]> AttributeScaling;
    public static int[] xpTable;
    // the guild war's party, in the party selector's ten slots (empty until the player picks its heroes)
    public static int?[] HeroPartyUber = new int?[10];
    /// <summary>
    /// Four rows filled by LoadSkillLevelLockCache: 0 COMMON, 1 RARE, 2 EPIC, 3 LEGEND; each row
    /// stays null until loaded.
    /// </summary>
    public static int[][] SkillLevelLock = new int[4][];
    public static Dictionary<int, Hero> DictionaryOfHeroes
    {
        get
        {
            return instance.dictionaryOfHeroes;
        }
    }

    int ammount = 1;
    public static int Ammount
    {
        get { return instance.ammount; }
    }

    public static List<int> HeroesViableForExp
    {
        get {
            return instance.heroesViableForExp;
        }
    }
    
    /// <summary>
    /// The fixed seed 2000 gives every new instance the same sequence unless the Rand setter
    /// replaces it.
    /// </summary>
    System.Random rand = new System.Random(2000);
    public static System.Random Rand
    {
        get { return instance.rand; }
        set { instance.rand = value; }
    }

    public static bool ShouldSkipHero(HeroType hero)
    {
        return hero == HeroType.UNKNOWN || hero == HeroType.NIDHOGG;
    }

    public static float GetAttributeScalingPerLevel(HeroType heroType, int index)
    {
        // LOKI always scales at zero; every other type falls through to the unprotected lookup.
        if (heroType == HeroType.LOKI)
            return 0.0f;

        return GetAttributeScalingPerLevelNotProtectedFromLoki(heroType, index);
    }
    public static float GetAttributeScalingPerLevelNotProtectedFromLoki(HeroType heroType, int index)
    {
        // An unknown type, or an index at or past the array length, yields 0 instead of throwing;
        // a stored 50 yields 50 / 200 = 0.25.
        if (AttributeScaling.ContainsKey(heroType) && AttributeScaling[heroType].Length > index)
            return AttributeScaling[heroType][index] / 200;
        return 0.0f;
    }

    public static bool FindHeroOnPlatforms(int id)
    {
        bool valueToReturn = false;

        foreach (var hero in GetHeroesSelectedOnPlatforms)
        {
            if(hero == id)
            {
                valueToReturn = true;
                break;
            }
        }

        return valueToReturn;
    }

    public static List<int> OrderOfHeroes
    {
        get
        {
            return instance.orderOfHeroes;
        }
        set
        {
            instance.orderOfHeroes = value;
        }
    }
    List<int> orderOfHeroes;
    public static List<int> GetHeroesSelectedOnPlatforms
    {
        get
        {
            return instance.heroesSelectedOnPlatforms;
        }
    }
    List<int> availableHeroes;
    public static List<int> AvailableHeroes
    {
        get
        {
            return instance.availableHeroes;
        }
        set
        {
            instance.availableHeroes = value;
        }
    }

    Dictionary<int, float> heroScaleDictionary = new Dictionary<int, float>();
    public static Dictionary<int, float> HeroScaleDictionary
    {
        get
        {
            return instance.heroScaleDictionary;
        }
    }

    Dictionary<int, List<Condition>> conditionOnSpawn = new Dictionary<int, List<Condition>>();
    public static Dictionary<int, List<Condition>> ConditionOnSpawn
    {
        get
        {
            return instance.conditionOnSpawn;
        }
    }


    /// <summary>
    /// Each of the four rarity keys must exist and hold a sequence whose elements' text parses as
    /// an int; the row length matches the sequence count.
    /// </summary>
    public static void LoadSkillLevelLockCache(IDictionary<string, object> rawCache)
    {
        IEnumerable<object> arrObj = rawCache["COMMON"] as IEnumerable<object>;
        SkillLevelLock[0] = new int[arrObj.Count()];
        for (int i = 0; i < arrObj.Count(); i++)
        {
            SkillLevelLock[0][i] = Int32.Parse(arrObj.ElementAt(i).ToString());
        }

        arrObj = rawCache["RARE"] as IEnumerable<object>;
        SkillLevelLock[1] = new int[arrObj.Count()];
        for (int i = 0; i < arrObj.Count(); i++)
        {
            SkillLevelLock[1][i] = Int32.Parse(arrObj.ElementAt(i).ToString());
        }

        arrObj = rawCache["EPIC"] as IEnumerable<object>;
        SkillLevelLock[2] = new int[arrObj.Count()];
        for (int i = 0; i < arrObj.Count(); i++)
        {
            SkillLevelLock[2][i] = Int32.Parse(arrObj.ElementAt(i).ToString());
        }

        arrObj = rawCache["LEGEND"] as IEnumerable<object>;
        SkillLevelLock[3] = new int[arrObj.Count()];
        for (int i = 0; i < arrObj.Count(); i++)
        {
            SkillLevelLock[3][i] = Int32.Parse(arrObj.ElementAt(i).ToString());
        }
    }

    /// <summary>
    /// Private, so only CreateInstance builds one; experienceToBeEarned starts at zero and nothing
    /// shown changes it.
    /// </summary>
    private HeroManager()
    {
        experienceToBeEarned = 0;
        dictionaryOfHeroes = new Dictionary<int, Hero>();
        heroesSelectedOnPlatforms = new List<int>();
        heroesViableForExp = new List<int>();
        availableHeroes = new List<int>();

        orderOfHeroes = new List<int>();
    }

    /// <summary>
    /// Replacing the instance discards the old roster, selections, scale and spawn-condition maps,
    /// and reseeds the random generator.
    /// </summary>
    public static void CreateInstance()
    {
        if (instance != null)
        {
            Destroy();
        }
        instance = new HeroManager();
    }

    public static void Destroy()
    {
        instance = null;
    }

    public static void Update()
    {
        // Advances every owned hero's respawn timer; the caller decides how often this runs.
        foreach (var thePair in instance.dictionaryOfHeroes)
        {
            thePair.Value.UpdateHeroRespawnTime();
        }
    }

    public static void HireHeroForRunes(int ammount, HeroForRunesWindow.ROLL_TYPE rollType)
    {
        // The tutorial always sends "TUTORIAL" with mode 0 and ignores rollType; otherwise premium
        // rolls use the premium lottery mode and any other roll type uses the trophies mode.
        if (Tutorial.isTutorial)
        {
            GS_Events.RequestEvent(GS_Events.BuyHeroForRunes, ammount, "TUTORIAL", 0);
        }
        else
        {
            GS_Events.RequestEvent(GS_Events.BuyHeroForRunes, ammount, rollType.ToString(), rollType == HeroForRunesWindow.ROLL_TYPE.PREMIUM ? GameData.PremiumLotteryMode : GameData.TrophiesLotteryMode);
        }
    }

    public static void AddToHeroesSelectedOnPlatforms(int heroId)
    {
        // The duplicate guard keeps each id selected once; selecting also takes the id out of the
        // available heroes.
        if (!instance.heroesSelectedOnPlatforms.Contains(heroId))
        {
            instance.heroesSelectedOnPlatforms.Add(heroId);
            instance.availableHeroes.Remove(heroId);
        }
    }
    public static void RemoveFromHeroesSelectedOnPlatforms(int heroId)
    {
        // There is no guard here, so each call appends the id to the available heroes, even when
        // it was not selected.
        instance.heroesSelectedOnPlatforms.Remove(heroId);
        instance.availableHeroes.Add(heroId);
    }

    /// <summary>
    /// Returns true when the id itself is selected, or when any selected hero shares its HeroType,
    /// so a second copy of an already placed type counts as selected. The id and every selected id
    /// are expected in the roster, because the looked-up heroes are dereferenced.
    /// </summary>
    public static bool CheckIfHeroOrTypeIsSelected(int heroId)
    {
        if (instance.heroesSelectedOnPlatforms.Count == 0)
            return false;
        else if (instance.heroesSelectedOnPlatforms.Contains(heroId))
            return true;

        Hero hero, selectedHero;
        instance.dictionaryOfHeroes.TryGetValue(heroId, out selectedHero);

        foreach (int heroSelected_id in instance.heroesSelectedOnPlatforms)
        {
            instance.dictionaryOfHeroes.TryGetValue(heroSelected_id, out hero);
            if (hero.HeroType == selectedHero.HeroType)
                return true;
        }
        return false;
    }

    public static void AddToHeroesViableForExp(int heroID)
    {
        // The id -10000 is never recorded; there is no duplicate check, so an id added twice
        // appears twice.
        if(heroID != -10000)
        instance.heroesViableForExp.Add(heroID);
    }

    public static int RawExperienceToBeEarned
    {
        get
        {
            return instance.experienceToBeEarned;
        }
    }


    public static void ReplacePlatformHeroesWithSortedList(List<int> newList)
    {
        // Stores the caller's list itself, so later changes the caller makes to it show here.
        instance.heroesSelectedOnPlatforms = newList;
    }

    public static void SortOrderOfHeroes()
    {
        // Sorts ascending by SortingValue; every id in the order must exist in the roster, or the
        // lookup throws.
        OrderOfHeroes = OrderOfHeroes.OrderBy(heroID => DictionaryOfHeroes[heroID].SortingValue).ToList();
    }

    /// <summary>
    /// Unlike most members, these filters are instance methods; they return the matching heroes in
    /// dictionary enumeration order, or an empty array when none match.
    /// </summary>
    public Hero[] ByClass(int t_n_Class)
    {
        var e_Class = t_n_Class.ToEnum<Class>();
        return dictionaryOfHeroes.Values.Where(q => q.Class == e_Class).ToArray();
    }

    public Hero[] ByType(int t_n_Type)
    {
        var e_Type = t_n_Type.ToEnum<HeroType>();
        var t_Select = dictionaryOfHeroes.Values.Where(q => q.HeroType == e_Type).ToArray();

		return t_Select;
    }

    public Hero[] ByRarity(int t_n_Rarity)
    {
        var e_Rarity = t_n_Rarity.ToEnum<Rarity>();
        return dictionaryOfHeroes.Values.Where(q => q.Rarity == e_Rarity).ToArray();
    }

    public static void ReplaceHeroesDictionary(Dictionary<int, Hero> newDictionary)
    {
        instance.dictionaryOfHeroes = newDictionary;
    }

    /// <summary>
    /// Skips the hero held as the current invader and returns null when no other hero of that type
    /// is owned.
    /// </summary>
    public static Hero FindFirstHeroOfType(HeroType heroType)
    {
        foreach (KeyValuePair<int, Hero> hero in DictionaryOfHeroes)
        {
            if (hero.Value.HeroType == heroType && hero.Value != InvadersManager.Instance.InvaderHero)
                return hero.Value;
        }

        return null;
    }

    /// <summary>
    /// Starts from every HeroType, then removes UNKNOWN, NIDHOGG and every type already owned. The
    /// invader's type does not count as owned. It then drops any type whose "C_" bottle stack is
    /// below the stones its creation needs.
    /// </summary>
    public static List<HeroType> ListSummonableHeroes()
    {
        List<HeroType> heroesList = new List<HeroType>((HeroType[])Enum.GetValues(typeof(HeroType)));
        heroesList.Remove(HeroType.UNKNOWN);
        heroesList.Remove(HeroType.NIDHOGG);

        foreach (KeyValuePair<int, Hero> hero in DictionaryOfHeroes)
        {
            if(hero.Value == InvadersManager.Instance.InvaderHero)
            { }
            else
                heroesList.Remove(hero.Value.HeroType);
        }

        // Iterates backward so RemoveAt does not shift entries that have not been visited yet.
        for (int i = heroesList.Count - 1; i >= 0 ; i--)
        {
            Bottle hero = ("C_" + heroesList[i].ToString()).ToEnum<Bottle>();
            Hero.RarityUpgradeData.GroupSubCreation hotswap = Hero.RarityUpgradeAllData.FindCreationData(hero);
            if (BottleManager.GetBottleStack(hero) < hotswap.Stones)
            {
                heroesList.RemoveAt(i);
            }
        }

        return heroesList;
    }

    /// <summary>
    /// Stops at the first hero, other than the invader, whose CanGainRarity returns true; an empty
    /// roster gives false.
    /// </summary>
    public static bool AnyHeroesToUpgade()
    {
        bool valueToReturn = false;
        foreach (KeyValuePair<int, Hero> hero in DictionaryOfHeroes)
        {
            Hero h = hero.Value;
            if (h == InvadersManager.Instance.InvaderHero)
            {
                
            }
            else
                if (h.CanGainRarity())
            {
                valueToReturn = true;
                break;
            }
        }

        return valueToReturn;
    }
}
