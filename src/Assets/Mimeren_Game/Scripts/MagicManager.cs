/*
 * Tracks the player's spells: a level per spell type, purchased offense and defense spell lists, a
 * running upgrade, and the defenders' spells used in battle. BuyMagic charges secondary currency
 * or offers a premium exchange, then AddMagic records the spell and refreshes the magic shop's
 * defenders display. StartUpgrade sets a countdown that Update lowers each frame; when it reaches
 * zero only a sync event is raised, and InstantCompleteUpgrade is what raises the level.
 * AddDefenseMagic fills the defenders' table, which RunDefendersMagic turns into components or
 * freeze factors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MagicManager
{
    public enum MAGIC_TYPE
    {
        UNKNOWN,
        BALLISTA,
        HEALING,
        BANNER,
        DISPEL,
        GUARDIAN,
        RAGE,
        FREEZE
    }
    
    public enum MAGIC_CATEGORY
    {
        OFFENSE,
        DEFENSE
    }
    
    private List<MAGIC_TYPE> purchasedMagic;
    private List<MAGIC_TYPE> purchasedDefenseMagic;
    /// <summary>
    /// Kept parallel to purchasedDefenseMagic: AddMagic appends a null timer for each defense spell
    /// and SellMagic removes by index.
    /// </summary>
    private List<double?> magicTimes;

    public float elapsedTime;
    
    public double? defenseSpellBaseDuration;
    
    private Dictionary<MAGIC_TYPE, int> magicLevels;
    /// <summary>
    /// Maps a spell type to a zero-based level index into the config's levels, unlike magicLevels,
    /// which is one-based.
    /// </summary>
    private Dictionary<MAGIC_TYPE, int> defendersMagic;

    /// <summary>
    /// Static, so constructing any MagicManager sets it to true for every instance.
    /// </summary>
    public static bool defendersSpellsActive;
    
    public int availableSlots;
    public int magicShopLevel;
    public bool GUIchanged;
    public bool GUIChangedUpgrade;
    
    private double upgradeTime;
    public double totalUpgradeTime;
    /// <summary>
    /// UNKNOWN means no upgrade is running; CanUpgradeAnySpell relies on this.
    /// </summary>
    private MAGIC_TYPE upgradeType;

    private Building magicShop;
    
    private List<MAGIC_TYPE> usedSpells;
    
    /// <summary>
    /// Stays -1 until RunDefendersMagic meets a FREEZE entry.
    /// </summary>
    private float defenderSpeedFreeze = -1;
    private float defenderAttackSpeedFreeze = -1;

    public List<MAGIC_TYPE> PurchasedDefenseMagic
    {
        get { return purchasedDefenseMagic; }
    }

    public List<double?> MagicTimes
    {
        get { return magicTimes; }
    }

    public Dictionary<MAGIC_TYPE, int> DefendersMagic
    {
        get { return defendersMagic; }
    }

    public Building MagicShop
    {
        get { return magicShop; }
        set
        {
            // Any other building type is ignored and the previous value kept; the casts in
            // AddMagic and SellMagic depend on this holding a magic shop.
            if (value == null || value.Type == Building.BUILDING_TYPE.MAGIC_SHOP)
                magicShop = value;
        }
    }

    public double UpgradeTime
    {
        get { return upgradeTime; }
        set { upgradeTime = value; }
    }

    public MAGIC_TYPE GetUpgradeType
    {
        get { return upgradeType; }
    }

    public MagicManager()
    {
        purchasedMagic = new List<MAGIC_TYPE>();
        purchasedDefenseMagic = new List<MAGIC_TYPE>();
        magicTimes = new List<double?>();
        magicLevels = new Dictionary<MAGIC_TYPE, int>();
        defendersMagic = new Dictionary<MAGIC_TYPE, int>();

        defendersSpellsActive = true;

        // usedSpells is only created in Village or Defence; in other modes it stays null, so
        // RegisterUsedSpell and GetUsedSpells are only usable in these two.
        if (Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Defence)
        {
            if (Main.gameplayType == GameplayType.Village && Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
            {
                // Shares DungeonHelper's list by reference, so spells registered here show up
                // there.
                usedSpells = DungeonHelper.UsedSpells;
            }
            else
            {
                usedSpells = new List<MAGIC_TYPE>();
            }
        }

        // Every type except UNKNOWN starts at level 1; GetMagicLevel therefore throws
        // KeyNotFoundException for UNKNOWN.
        foreach (MAGIC_TYPE type in Enum.GetValues(typeof(MAGIC_TYPE)))
        {
            if (type != MAGIC_TYPE.UNKNOWN)
                magicLevels.Add(type, 1);
        }

        if (Main.gameplayType == GameplayType.Village)
        {
            PushController.onPauseGame += new PushController.OnPauseEventHandler(HandleonPauseGame);
        }
    }

    void HandleonPauseGame()
    {
        // Only schedules when an upgrade is still counting down; the integer Random.Range excludes
        // 3, so the text variant is 1 or 2.
        if (UpgradeTime > 0)
        {
            if (NotificationsDialogScript.CanQueuePush("OptionsWindow.Notifications.MagicUpgradeDone"))
            {
                int id = UnityEngine.Random.Range(1, 3);
                string pushText = Translate.VarMultiline("Push.finished_spell." + id, Translate.Simple("Magic." + GameData.Magic.GetUpgradeType));
                // The cast truncates the remaining seconds, e.g. 12.7 becomes 12.
                PushController.Instance.SceduleLocalNotification(pushText, (int)GameData.Magic.UpgradeTime);
            }
        }
    }

    public void AddMagic(MagicConfig config, MAGIC_CATEGORY category)
    {
        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                purchasedMagic.Add(config.magicType);
                break;
            case MAGIC_CATEGORY.DEFENSE:
                purchasedDefenseMagic.Add(config.magicType);
                // The null timer keeps magicTimes the same length as purchasedDefenseMagic.
                magicTimes.Add(null);
                ((global::MagicShop)MagicShop).defendersMagic.VillageRefresh();
                break;
        }

        GUIchanged = false;
    }

    public void BuyMagic(MagicConfig config, MAGIC_CATEGORY category)
    {
        // Levels are one-based, so a spell at level 3 reads levels[2].cost.
        int cost = config.levels[magicLevels[config.magicType] - 1].cost;

        int resourceTMP = GameData.VillageOwner.Secondary;

        // Example: cost 500 with 300 owned converts the missing 200 through CurrencyExchange; the
        // dialog gets that premium price, the 300 owned and the 200 shortfall.
        if (cost > resourceTMP)
        {
            int realcost = GameData.CurrencyExchange(cost - resourceTMP);
            DialogWindow.UsePremiumToBuyDialog(realcost, resourceTMP, cost - resourceTMP, false, () =>
            {
                AddMagic(config, category);
                AnalyticsManager.LogMagicBuy(config.magicType, realcost, resourceTMP == 0 ? null : (int?)resourceTMP);
                GS_SpellsBuy(config.magicType, true, category);
            }, () =>
            {
                // This callback reopens the magic window and calls BuyMagic again, which reads the
                // player's currency afresh.
                WindowManager.OpenWindow(WindowType.MAGIC);
                BuyMagic(config, category);
            });
        }
        else
        {
            GameData.SpendSecondary(cost);
            AddMagic(config, category);
            AnalyticsManager.LogMagicRecruit(config.magicType, cost);
            GS_SpellsBuy(config.magicType, false, category);
        }
    }

    public bool ContainsMagic(MAGIC_TYPE type, MAGIC_CATEGORY category)
    {
        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                return purchasedMagic.Contains(type);
            case MAGIC_CATEGORY.DEFENSE:
                return purchasedDefenseMagic.Contains(type);
            default:
                return false;
        }
    }

    public void UseMagic(MAGIC_TYPE type)
    {
        // List.Remove drops only the first matching entry, so one use removes one copy of a spell
        // bought several times.
        purchasedMagic.Remove(type);
    }

    public void SellMagic(MagicConfig config, MAGIC_CATEGORY category, int timer)
    {
        // The refund is the full purchase cost at the spell's current level.
        int cost = config.levels[magicLevels[config.magicType] - 1].cost;
        AnalyticsManager.LogMagicDisband(config.magicType, cost);
        GameData.AddSecondary(cost);

        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                purchasedMagic.Remove(config.magicType);
                break;
            case MAGIC_CATEGORY.DEFENSE:
                purchasedDefenseMagic.Remove(config.magicType);
                // timer is an index into magicTimes; an out-of-range value throws
                // ArgumentOutOfRangeException after the currency has already been added.
                magicTimes.RemoveAt(timer);
                ((global::MagicShop)MagicShop).defendersMagic.VillageRefresh();
                break;
        }
        global::MagicShop.CheckTooltip();
    }

    public int GetMagicLevel(MAGIC_TYPE type)
    {
        return magicLevels[type];
    }

    public void StartUpgrade(MagicConfig mc, bool ignoreCost, bool onLoad = false)
    {
        if (!ignoreCost)
        {
            // The cost comes from the current level's entry, e.g. level 2 reads
            // levels[1].upgradeCost.
            GameData.SpendSecondary(mc.levels[GetMagicLevel(mc.magicType) - 1].upgradeCost);
        }
        // Only one upgrade is tracked; starting another overwrites the time and type of the
        // previous one.
        upgradeTime = mc.levels[GetMagicLevel(mc.magicType) - 1].upgradeTime;
        totalUpgradeTime = upgradeTime;
        upgradeType = mc.magicType;
        GUIChangedUpgrade = false;

        // onLoad skips the event when an upgrade is restored from saved data; ignoreCost is
        // reported to the event as the premium flag.
        if (!onLoad)
        {
            GS_SpellsUpgrade(upgradeType, ignoreCost);
        }
    }

    private void UpgradeMagic(MAGIC_TYPE type)
    {
        // Raises the level by one and resets upgradeType to UNKNOWN, marking that no upgrade is
        // running.
        magicLevels[type]++;
        GUIChangedUpgrade = false;
        upgradeType = MAGIC_TYPE.UNKNOWN;
        AchievementCheck();

        SoundManager.PlaySound(SoundName.SPELL_UPGRADE);
        global::MagicShop.CheckTooltip();
    }

    public void LoadPurchased(MAGIC_TYPE type, MAGIC_CATEGORY category)
    {
        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                purchasedMagic.Add(type);
                break;
            case MAGIC_CATEGORY.DEFENSE:
                purchasedDefenseMagic.Add(type);
                break;
        }
    }

    /// <summary>
    /// Timers are appended in call order, so they must be loaded in the same order as the defense
    /// entries from LoadPurchased for the indexes to line up.
    /// </summary>
    public void LoadDefenseTimers(double Timer)
    {
        magicTimes.Add(Timer);
    }

    public void Load(MAGIC_TYPE type, int level)
    {
        // Overwrites the default level 1 set in the constructor.
        magicLevels[type] = level;
    }
    
    public int PurchasedMagicCount(MAGIC_CATEGORY category)
    {
        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                return purchasedMagic.Count;
            case MAGIC_CATEGORY.DEFENSE:
                return purchasedDefenseMagic.Count;
            default:
                return 0;
        }
    }

    public MAGIC_TYPE PurchasedMagicType(int index, MAGIC_CATEGORY category)
    {
        switch (category)
        {
            case MAGIC_CATEGORY.OFFENSE:
                return purchasedMagic[index];
            case MAGIC_CATEGORY.DEFENSE:
                return purchasedDefenseMagic[index];
            default:
                return MAGIC_TYPE.UNKNOWN;
        }
    }

    public void Update()
    {
        if (upgradeTime > 0)
        {
            // Example: 0.5 left with a delta of 0.8 gives -0.3, which is clamped to 0 and raises
            // the sync event; later frames skip this block, so the event fires once per upgrade.
            upgradeTime -= CoreScript.DynamicDelta;

            if (upgradeTime <= 0)
            {
                upgradeTime = 0;
                GS_SpellsUpgradeSync();
            }
        }

        elapsedTime += CoreScript.DynamicDelta;
    }

    public void InstantCompleteUpgrade()
    {
        // Requires a running upgrade: with upgradeType UNKNOWN the level lookup in UpgradeMagic
        // throws KeyNotFoundException.
        upgradeTime = 0;
        UpgradeMagic(upgradeType);
    }
    
    /// <summary>
    /// Counts spell types whose first level unlocks at or below magicShopLevel and whose current
    /// level is at least level; the default 0 counts every unlocked type.
    /// </summary>
    public int GetAvalibleMagic(int level = 0)
    {
        int count = 0;
        foreach (MAGIC_TYPE type in Enum.GetValues(typeof(MAGIC_TYPE)))
        {
            if (type != MAGIC_TYPE.UNKNOWN && MagicConfig.Load(type).levels[0].unlockLevel <= magicShopLevel)
            {
                if (GetMagicLevel(type) >= level)
                {
                    count++;
                }
            }
        }
        return count;
    }
    
    void GS_SpellsBuy(MAGIC_TYPE type, bool premium, MAGIC_CATEGORY category)
    {
        GS_Events.RequestEvent(GS_Events.SpellsBuy, new object[] {type, premium, category});
        global::MagicShop.CheckTooltip();
    }

    void GS_SpellsUpgrade(MAGIC_TYPE type, bool premium)
    {
        GS_Events.RequestEvent(GS_Events.SpellsUpgrade, new object[] {type, premium});
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK16, 1);
        // The level is read before UpgradeMagic raises it, so level 1 here means the first
        // ballista upgrade.
        if (type == MAGIC_TYPE.BALLISTA && GameData.Magic.GetMagicLevel(type) == 1) {
            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK88, 1);
        }
        global::MagicShop.CheckTooltip();
    }

    void GS_SpellsUpgradeSync()
    {
        GS_Events.RequestEvent(GS_Events.SpellsUpgradeSync, new object[0]);
    }
    
    public void RegisterUsedSpell(MAGIC_TYPE mType)
    {
        usedSpells.Add(mType);
    }
    
    public List<MAGIC_TYPE> GetUsedSpells()
    {
        return usedSpells;
    }
    
    public void AchievementCheck()
    {
        // Reports how many unlocked spells have reached level 5.
        AchievementManager.Find(AchievementStructures.AchievementCondition.SPELL_UNLOCK).
            SetProgress(GameData.Magic.GetAvalibleMagic(5));
    }

    public bool CanUpgradeAnySpell()
    {
        // Returns false while any upgrade is running.
        if (GetUpgradeType == MAGIC_TYPE.UNKNOWN)
        {
            System.Array magicTypes = Enum.GetValues(typeof(MAGIC_TYPE));

            foreach (MAGIC_TYPE type in magicTypes)
            {
                if (type == MAGIC_TYPE.UNKNOWN) continue;

                MagicConfig mc = MagicConfig.Load(type);

                // Because levels are one-based, the current level used as an index is the next
                // level's entry: level 2 with three entries checks levels[2], and level 3 counts
                // as maxed.
                if (GetMagicLevel(type) < mc.levels.Length && magicShopLevel >= mc.levels[GetMagicLevel(mc.magicType)].unlockLevel)
                    return true;
            }

        }

        return false;
    }

    public void AddDefenseMagic(MAGIC_TYPE magicType, int level)
    {
        // Stored zero-based: level 3 is stored as 2, and 0 or lower becomes 0. Dictionary.Add
        // throws ArgumentException if the type is already present.
        level--;
        level = Mathf.Max(0, level);

        defendersMagic.Add(magicType, level);
    }

    public int GetDefenderMagicLevel(MAGIC_TYPE magicType)
    {
        // The stored value is used directly as an index into the config levels, with no -1.
        return defendersMagic[magicType];
    }

    public bool ContainsDefendersMagic(MAGIC_TYPE magicType)
    {
        return defendersMagic.ContainsKey(magicType);
    }

    public void RunDefendersMagic(GameObject parent)
    {
        // Each entry becomes a spell component on parent, except FREEZE, which only stores its
        // effects as fractions, e.g. a defenseEffect of 30 gives 0.3.
        foreach (var defender in defendersMagic)
        {
            switch (defender.Key)
            {
                case MAGIC_TYPE.BALLISTA:
                    parent.AddComponent<DefenseSpellBallista>();
                    break;
                case MAGIC_TYPE.HEALING:
                    parent.AddComponent<DefenseSpellHealing>();
                    break;
                case MAGIC_TYPE.BANNER:
                    parent.AddComponent<DefenseSpellBanner>();
                    break;
                case MAGIC_TYPE.RAGE:
                    parent.AddComponent<DefenseSpellRage>();
                    break;
                case MAGIC_TYPE.GUARDIAN:
                    parent.AddComponent<DefenseSpellGuardian>();
                    break;
                case MAGIC_TYPE.DISPEL:
                    parent.AddComponent<DefenseSpellDispel>();
                    break;
                case MAGIC_TYPE.FREEZE:
                    MagicLevelConfig mlc = MagicConfig.Load(MAGIC_TYPE.FREEZE).levels[GameData.Magic.GetDefenderMagicLevel(MAGIC_TYPE.FREEZE)];

                    defenderSpeedFreeze = mlc.defenseEffect / 100f;
                    defenderAttackSpeedFreeze = mlc.secondaryDefenseEffect / 100f;
                    break;
            }
        }
    }

    public float GetDefenderSpeedFreeze()
    {
        return defenderSpeedFreeze;
    }

    public float GetDefenderAttackSpeedFreeze()
    {
        return defenderAttackSpeedFreeze;
    }

    public void DisplayDefendersSpells()
    {
        // In Village the prefab is shown even with no defenders' spells; elsewhere only when some
        // exist, and in both cases only if a magic shop is on the map.
        if ((defendersMagic != null && defendersMagic.Count > 0) || Main.gameplayType == GameplayType.Village)
        {
            GameObject defendersSpellsPrefab = Resources.Load<GameObject>("Prefabs/DefenderSpells");

            Building magicShop = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAGIC_SHOP);

            if (magicShop != null)
            {
                GameObject spells = UnityEngine.Object.Instantiate<GameObject>(defendersSpellsPrefab);
                spells.transform.parent = magicShop.GetBuildingPrefab.GetTransform();
                // The small negative z puts the spells prefab in front of the shop's sprite.
                spells.transform.localPosition = new Vector3(0, 0, -0.1f);

                // Only in Village is the tooltip component stored on the shop, which is what
                // AddMagic and SellMagic refresh through VillageRefresh.
                if (Main.gameplayType == GameplayType.Village)
                {
                    ((global::MagicShop)magicShop).defendersMagic = spells.GetComponent<MagicShopDefendersSpellsTooltip>();
                    global::MagicShop.CheckTooltip();
                }
            }
        }
    }
}
