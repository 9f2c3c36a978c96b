/*
 * Runs the attack-screen HUD for one battle. It sets up labels and buttons for the combat type,
 * then builds the unit, hero and spell buttons. It runs a preparation countdown followed by a
 * battle countdown. It tracks how much of the enemy's stored and generated resources has been
 * taken, and turns building destruction into a percent, a 0–3 tier and a trophy preview.
 * OnGUIScriptStart must run first, because it sets Instance and looks up the labels; OnLoad then
 * snapshots storages, generators and building health and sets isAllLoaded, which lets the timer
 * run. The damage callbacks change the shared arrays and dictionaries and raise refreshLabelsFlag,
 * and Update redraws the totals and bars from that flag once per frame.
 */
using CatlikeCoding.TextBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackConditionalScript : AbstractConditionalScript
{

    /// <summary>
    /// Assigned in OnGUIScriptStart; the static helpers below read the HUD through it and return
    /// null or do nothing until then.
    /// </summary>
    public static AttackConditionalScript Instance;
    public GameObject trophiesBar;
    public GameObject primaryBar;
    public GameObject secondaryBar;
    public GameObject xpBar;
    public GameObject enemyNick;
    public GameObject timerBG;
    /// <summary>
    /// Battle length in seconds. UpdateDestructionCounter also subtracts the remaining timerAttack
    /// from it to get the seconds already spent in battle.
    /// </summary>
    public const float DEFAULT_ATTACK_TIME = 180;
    private float spellDistance = 0.1f;
    /// <summary>
    /// Battle countdown in seconds. RefreshTimeLeft only decrements it once timerBeginAttack has
    /// reached zero; uber mode raises it to 300 and AddTimeInBattle extends it.
    /// </summary>
    private float timerAttack = DEFAULT_ATTACK_TIME;
    /// <summary>
    /// Preparation countdown in seconds. When RefreshTimeLeft counts it down to zero it calls
    /// ShowFlames; OnLoad zeroes it for modes that skip preparation.
    /// </summary>
    private float timerBeginAttack = 31f;
    private TextBoxWidthScript timeLeft;
    private TextBoxWidthScript primaryResourceBar;
    private TextBoxWidthScript secondaryResourceBar;
    private TextBoxWidthScript percentLabel;
    private TextBoxWidthScript trophiesLabel;
    private TextBoxWidthScript trophiesTotalLabel;
    private TextBoxWidthScript xpLabel;
    private TextBoxWidthScript xpTotalLabel;
    /// <summary>
    /// The six storage arrays share one index, the position in Map.PrimaryStoragesList or
    /// Map.SecondaryStoragesList, which is also the buildingID that DamageStorageBuilding receives.
    /// Health is a fraction starting at 1, and the current value drops in proportion to lost
    /// health.
    /// </summary>
    private int[] initialPrimaryStoragesValue;
    private float[] primaryStorageHealth;
    private float[] currentPrimaryStoragesValue;
    private int[] initialSecondaryStoragesValue;
    private float[] secondaryStorageHealth;
    private float[] currentSecondaryStoragesValue;
    /// <summary>
    /// Sum of the initial storage values at load. GetAmountOfStolenPrimary measures loot as the
    /// drop from this baseline.
    /// </summary>
    private int initialTotalPrimary;
    private int initialTotalSecondary;
    private List<SpellButtonScript> spells;
    private AttackSpellManager attackSpellManager;
    private float spellItemWidth;
    private float spellItemHeight;
    public SpellButtonScript selectedSpellButton;
    private DestructionCounterScript destructionCounter;
    /// <summary>
    /// Building health captured in OnLoad; it is the denominator of percent in
    /// UpdateDestructionCounter.
    /// </summary>
    private int initialBuildingsHealth;
    /// <summary>
    /// Destruction tier 0–3, set by UpdateDestructionCounter at the 50%, 75% and 100% thresholds.
    /// </summary>
    private int destructionCount = 0;
    /// <summary>
    /// The generator pool starts as the enemy's total generator resources; damage lowers the
    /// current value while the OnStart copy stays fixed for per-generator shares.
    /// </summary>
    private float enemyPrimaryGeneratorsResourcesOnStart = 0;
    private float enemyPrimaryGeneratorsResources = 0;
    private float enemySecondaryGeneratorsResources = 0;
    private float enemySecondaryGeneratorsResourcesOnStart = 0;
    private int howManyPrimaryGenerators = 0;
    private int howManySecondaryGenerators = 0;
    /// <summary>
    /// Holds the negative of what has been taken from generators, because each damage step
    /// subtracts the positive health difference. Adding it to the storage sum therefore raises the
    /// stolen amount.
    /// </summary>
    private float stolenPrimaryFromGenerators = 0;
    private float stolenSecondaryFromGenerators = 0;
    /// <summary>
    /// Keyed by generator id and filled lazily on first damage: each generator's resource share and
    /// its last known health fraction.
    /// </summary>
    private Dictionary<int, float> ResourcesGeneratorIn;
    private Dictionary<int, float> GeneratorsHealth;
    /// <summary>
    /// Accumulated every frame in Update, before the speech-bubble early return, so it keeps
    /// counting while a bubble is shown.
    /// </summary>
    private float battleTime;
    private ButtonScript nextButton;
    /// <summary>
    /// Fraction of initial building health destroyed, 0 at the start and 1 when all is gone.
    /// </summary>
    private float percent = 0;
    public ButtonScript invaderButton;
    public TextBox attackAnother;
    private UnitSpawnerReferenceScript usReference;
    private ScrollingManagerX scrollManagerX;
    private TextBoxWidthScript wildHuntBonus;
    /// <summary>
    /// Set at the end of OnLoad; until then Update never advances either countdown.
    /// </summary>
    private bool isAllLoaded = false;
    public MagicShopDefendersSpellsTooltip defendersMagic;
    private HeroOrder heroOrderMachine;
    public SpriteRenderer avatarIcon;
    public SpriteRenderer avatarFrame;
    private int trophiesToWin = 0;
    private int xpToWin = 0;

    /// <summary>
    /// The attacker amounts feed the resource bars in RefreshLabels and are set from outside
    /// through the properties below. Max values are copied to the bars in OnLoad.
    /// </summary>
    private int primaryAttacker;
    private int secondaryAttacker;
    private int primaryAttackerMax;
    private int secondaryAttackerMax;
    private int primaryAttackerTotal;
    private int secondaryAttackerTotal;
    /// <summary>
    /// Dirty flag raised by loading and damage; RefreshLabels redraws only when it is set and then
    /// clears it.
    /// </summary>
    private bool refreshLabelsFlag = false;
    /// <summary>
    /// Highest tier whose effect has played. Effects play only when a higher tier is first reached,
    /// so jumping from 0 straight to 100% plays the effect once.
    /// </summary>
    private int destructionEfect = 0;
    /// <summary>
    /// Remaining building health, reduced by each destructed amount passed to
    /// UpdateDestructionCounter.
    /// </summary>
    private int currBuildingsHealth = 0;
    /// <summary>
    /// Hero counters created in OnLoad, kept so DisableAllHeroesActivation can clear their glow and
    /// marker.
    /// </summary>
    private List<UnitCounter> unitCounterForHeroes = new List<UnitCounter>();
    /// <summary>
    /// Tutorial pointer created in OnLoad for TASK69. It is destroyed when no units remain or at
    /// 100% destruction.
    /// </summary>
    private GameObject finger;
    /// <summary>
    /// Energy-bonus suffix appended to the percent label. It is kept between calls to
    /// UpdateDestructionCounter and only overwritten when a tier of 50% or more is reached.
    /// </summary>
    private string energy = string.Empty;

    /// <summary>
    /// True once OnGUIScriptStart has assigned Instance.
    /// </summary>
    public static bool IsInstnaceSet
    {
        get
        {
            return null != Instance;
        }
    }

    public AttackSpellManager GetAttackSpellManager
    {
        get
        {
            return attackSpellManager;
        }
    }

    public int PrimaryAttacker
    {
        get
        {
            return primaryAttacker;
        }
        set
        {
            primaryAttacker = value;
        }
    }
    public int SecondaryAttacker
    {
        get
        {
            return secondaryAttacker;
        }
        set
        {
            secondaryAttacker = value;
        }
    }
    public int PrimaryAttackerMax
    {
        get
        {
            return primaryAttackerMax;
        }
        set
        {
            primaryAttackerMax = value;
        }
    }
    public int SecondaryAttackerMax
    {
        get
        {
            return secondaryAttackerMax;
        }
        set
        {
            secondaryAttackerMax = value;
        }
    }
    public int PrimaryAttackerTotal
    {
        get
        {
            return primaryAttackerTotal;
        }
        set
        {
            primaryAttackerTotal = value;
        }
    }
    public int SecondaryAttackerTotal
    {
        get
        {
            return secondaryAttackerTotal;
        }
        set
        {
            secondaryAttackerTotal = value;
        }
    }

    public int GetDestructionCount()
    {
        return destructionCount;
    }

    public float Percent
    {
        get
        {
            return percent;
        }
    }

    /// <summary>
    /// Reads through Instance, so it needs OnGUIScriptStart to have run; the list fills during
    /// OnLoad.
    /// </summary>
    public static List<UnitCounter> GetUnitCounterForHeroes
    {
        get
        {
            return Instance.unitCounterForHeroes;
        }
    }

    public int InitialTotalPrimary
    {
        get
        {
            return initialTotalPrimary;
        }
    }

    public int InitialTotalSecondary
    {
        get
        {
            return initialTotalSecondary;
        }
    }

    public float BattleTime
    {
        get
        {
            return battleTime;
        }
        set
        {
            battleTime = value;
        }
    }

    /// <summary>
    /// Remaining battle seconds; this stays at its start value while the preparation countdown is
    /// still running.
    /// </summary>
    public float GetTimerAttack
    {
        get
        {
            return timerAttack;
        }
    }

    public float TimerBeginAttack
    {
        get
        {
            return timerBeginAttack;
        }
        set
        {
            timerBeginAttack = value;
        }
    }

    public HeroOrder HeroOrderMachine
    {
        get
        {
            return heroOrderMachine;
        }
        set
        {
            heroOrderMachine = value;
        }
    }

    /// <summary>
    /// Needs the trophy labels from OnGUIScriptStart. The setter shows the total and resets the
    /// preview to the tier-0 value: in RANDOM, 30 gives RoundToInt(30 × -0.666) =
    /// RoundToInt(-19.98) = -20, and in other types it gives 0.
    /// </summary>
    public int TrophiesToWin
    {
        get
        {
            return trophiesToWin;
        }
        set
        {
            trophiesToWin = value;
            trophiesTotalLabel.SetText(Translate.Simple("Attack.ToWin") + ": " + SpecialMath.FormatNumber(trophiesToWin));
            trophiesLabel.SetText(SpecialMath.FormatNumber(Main.selectedType == Main.COMBAT_TYPE.RANDOM ? Mathf.RoundToInt(trophiesToWin * -0.666f) : 0));
        }
    }
    /// <summary>
    /// Setting the target also resets the shown XP to 0.
    /// </summary>
    public int XPToWin
    {
        get
        {
            return xpToWin;
        }
        set
        {
            xpToWin = value;
            xpTotalLabel.SetText(Translate.Simple("Attack.ToWin") + ": " + SpecialMath.FormatNumber(value));
            xpLabel.SetText("0");
        }
    }

    /// <summary>
    /// Write-only: updates the trophy label without changing trophiesToWin.
    /// </summary>
    public int Trophies
    {
        set
        {
            trophiesLabel.SetText(SpecialMath.FormatNumber(value));
        }
    }
    public int XP
    {
        set
        {
            xpLabel.SetText(SpecialMath.FormatNumber(value));
        }
    }

    /// <summary>
    /// Looks up every label the HUD writes to and sets Instance. It then shows, hides or rewires
    /// elements according to Main.selectedType, tutorial state and dungeon boss/uber flags.
    /// </summary>
    public override void OnGUIScriptStart()
    {
        heroOrderMachine = GetComponent<HeroOrder>();
        spells = new List<SpellButtonScript>();
        attackSpellManager = ElementManager.Get<AttackSpellManager>("ConditionalLayer.Attack");
        Instance = this;
        primaryResourceBar = ElementManager.Get<TextBoxWidthScript>("Attack.PrimaryResourceTotalLabel");
        secondaryResourceBar = ElementManager.Get<TextBoxWidthScript>("Attack.SecondaryResourceTotalLabel");
        trophiesLabel = ElementManager.Get<TextBoxWidthScript>("Attack.TrophiesRewardLabel");
        trophiesTotalLabel = ElementManager.Get<TextBoxWidthScript>("Attack.TrophiesRewardTotalLabel");
        xpLabel = ElementManager.Get<TextBoxWidthScript>("Attack.XPLabel");
        xpTotalLabel = ElementManager.Get<TextBoxWidthScript>("Attack.XPTotalLabel");
        timeLeft = ElementManager.Get<TextBoxWidthScript>("Attack.TimeLeft");
        wildHuntBonus = ElementManager.Get<TextBoxWidthScript>("Attack.Bonus");
        percentLabel = ElementManager.Get<TextBoxWidthScript>("Attack.Percent");
        destructionCounter = ElementManager.Get<DestructionCounterScript>("DestructionCounter");

        // Starts the counter dimmed at tier 0, matching the below-50% branch of
        // UpdateDestructionCounter.
        destructionCounter.horn.sprite = destructionCounter.horn1;
        destructionCounter.horn.color = new Color(1f, 1f, 1f, 0.25f);
        percentLabel.SetText("0%");

        nextButton = ElementManager.Get<ButtonScript>("Attack.Next");
        if (Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
        {
            destructionCounter.gameObject.SetActive(false);
        }
        // In RANDOM the counter is hidden only until ShowFlames turns it back on. Next asks the
        // server for another random target and shows the sync shield while it waits.
        if (Main.selectedType == Main.COMBAT_TYPE.RANDOM)
        {
            destructionCounter.gameObject.SetActive(false);
            nextButton.OnClickMethod = () =>
                {
                    AnalyticsManager.LogBattleNext();
                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                    GS_Events.RequestEvent(GS_Events.GetRandomUID);
                };
            attackAnother.SetTextWithRender(Translate.Simple("Attack.Another"));
        }
        else
        {
            // Every other combat type has no Next button.
            nextButton.gameObject.SetActive(false);
        }
        if (Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT)
        {
            wildHuntBonus.SetText(Translate.Simple("WildHunt.Level") + ": " + (GameData.WildHuntProgress + 1));
        }
        else
        {
            wildHuntBonus.gameObject.SetActive(false);
        }
        // Trophies are shown for Wild Hunt and random fights; XP only in dungeon boss mode.
        trophiesBar.SetActive(Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT || Main.selectedType == Main.COMBAT_TYPE.RANDOM);
        xpBar.SetActive(Main.selectedType == Main.COMBAT_TYPE.DUNGEON && DungeonHelper.IsBossMode);
        if (Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
        {
            primaryBar.SetActive(false);
            secondaryBar.SetActive(false);
        }
        // In dungeons and the tutorial the enemy nick is hidden and UnitManager's same-target
        // search distance is set to 0.
        if (Main.selectedType == Main.COMBAT_TYPE.DUNGEON || Tutorial.isTutorial)
        {
            enemyNick.SetActive(false);
            UnitManager.Instance.maxDistanceForSearchSameTarhetBuilding = 0;
        }

        SpeedButtonScript speedButtonScript = ElementManager.Get<SpeedButtonScript>("SpeedButton");
        // The speed button stays disabled and desaturated during preparation; ShowFlames
        // re-enables it and restores the default material.
        speedButtonScript.Disable(Color.white);
        SpecialMath.SetChildAndParentMaterials(speedButtonScript.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        if (Tutorial.isTutorial)
        {
            primaryResourceBar.transform.parent.gameObject.SetActive(false);
            secondaryResourceBar.transform.parent.gameObject.SetActive(false);
            speedButtonScript.gameObject.SetActive(false);
            timerBG.gameObject.SetActive(false);
        }
        // Boss mode hides the XP total and moves the top container under the top-right anchor at a
        // fixed offset.
        if (DungeonHelper.IsBossMode)
        {
            xpTotalLabel.gameObject.transform.parent.gameObject.SetActive(false);
            Transform topContainerTransform = ElementManager.Get("Attack.TopContainer").GetGameObject.transform;
            topContainerTransform.parent = ElementManager.Get("Attack.TopRight").GetGameObject.transform;
            topContainerTransform.localPosition = new Vector3(-1.9f, -0.3f, 0);
        }
        // Uber mode lengthens the battle to 300 seconds. This happens before OnLoad, so the timer
        // never runs with the default value.
        if (DungeonHelper.IsUberMode)
        {
            timerAttack = 300;
            GS_Events.UberPostEnter();
        }
    }

    private bool shownOnce = false;
    /// <summary>
    /// Starts the fight phase once per HUD, guarded by shownOnce. It runs the defenders' magic,
    /// hides the invader button, restores the speed button and logs the start. Then, for the first
    /// Wild Hunt stage or the first dungeon only, it picks a limit key and sends UseLimit; every
    /// other case returns before the request.
    /// </summary>
    public void ShowFlames()
    {
        if (shownOnce) return;

        GameData.Magic.RunDefendersMagic(gameObject);

        invaderButton.gameObject.SetActive(false);

        shownOnce = true;
        // Outside boss mode and dungeons, Next disappears and the destruction counter becomes
        // visible for the fight.
        if (!DungeonHelper.IsBossMode && Main.selectedType != Main.COMBAT_TYPE.DUNGEON)
        {
            nextButton.gameObject.SetActive(false);
            destructionCounter.gameObject.SetActive(true);
        }
        SpeedButtonScript speedButtonScript = ElementManager.Get<SpeedButtonScript>("SpeedButton");
        speedButtonScript.Enable();
        SpecialMath.SetChildAndParentMaterials(speedButtonScript.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));

        AnalyticsManager.LogBattleStart();
        string limitKey;
        switch (Main.selectedType)
        {
            // Combat types without an entry limit stop here, after the battle-start log.
            default:
                return;
            case Main.COMBAT_TYPE.WILD_HUNT:
                // Only the first Wild Hunt stage (progress 0) spends an entry; later stages
                // return.
                if (GameData.WildHuntProgress != 0) return;
                if (Main.gameplaySubType == GameplaySubType.Hardcore)
                {
                    limitKey = "WILD_HUNT_HC";
                    // The hardcore entry count comes from miscData, defaulting to 0. From the
                    // second entry on, credits = 100 × (count − 1) are logged, e.g. count 3 logs
                    // 200.
                    int count = SpecialMath.ToInt(GameData.miscData["WH_HC_CNT"], 0);
                    if (count > 1)
                    {
                        int credits = 100 * (count - 1);
                        AnalyticsManager.LogWildHuntHCBuyEntry(credits);
                    }
                }
                else
                {
                    limitKey = "WILD_HUNT";
                }
                break;
            case Main.COMBAT_TYPE.DUNGEON:
                // Dungeon entries are charged only on the first dungeon; modes that are neither
                // boss (non-ultra) nor dungeon return without a request.
                if (!DungeonHelper.IsFirstDungeon) return;
                if (DungeonHelper.IsBossMode && !DungeonHelper.IsUltraBossMode)
                {
                    limitKey = "BOSS";
                }
                else if (DungeonHelper.IsDungeon)
                {
                    // The key drops the first seven characters of the map name and keeps the text
                    // before the first 'R', e.g. "ABCDEFG12R3" gives "HERO_DUNGEON_12". The name
                    // must be at least seven characters long or Substring throws.
                    limitKey = "HERO_DUNGEON_" + DungeonHelper.LastKnownMapName.Substring(7).Split('R')[0];
                }
                else
                {
                    return;
                }
                break;
        }

        GS_Events.RequestEvent(GS_Events.UseLimit, limitKey);
    }

    /// <summary>
    /// Builds the bottom-left row of unit and hero counters and the spell column. It snapshots
    /// building health, storages and generators, configures horizontal scrolling, and decides
    /// whether preparation is skipped. It ends by setting isAllLoaded, which lets Update start the
    /// countdown.
    /// </summary>
    public void OnLoad()
    {
        //units
        UnitManager.Instance.CopyListForSpawn();
        usReference = ElementManager.Get<UnitSpawnerReferenceScript>("Attack.BottomLeft");
        var srcPrefab = Resources.Load<GameObject>("GUI/Prefabs/SpellButton");
        var unitCounter = Resources.Load<GameObject>("GUI/Prefabs/UnitCounter");
        // scaleXY is applied to the unit counters and scaleXY2 to the spell buttons.
        var scaleXY = new Vector3(0.75f, 0.75f, 1f);
        var scaleXY2 = new Vector3(0.35f, 0.35f, 1f);
        var colliderSizeUCounter = ((BoxCollider2D)unitCounter.GetComponent<Collider2D>()).size;
        // The first counter's centre sits half a scaled width plus 0.15 from the left edge, and
        // each further counter adds one full scaled width. With a collider 2 wide this gives x =
        // 0.9, 2.4, 3.9 and so on.
        float nextX = colliderSizeUCounter.x / 2 * scaleXY.x + 0.15f;
        float nextY = colliderSizeUCounter.y / 2 * scaleXY.y + 0.3f;

        int numberOfUnits = 0;
        // The invader button shows only in random fights with an invader id; clicking it scrolls
        // the camera to the saved tile of building 0.
        invaderButton.gameObject.SetActive(Main.selectedType == Main.COMBAT_TYPE.RANDOM && InvadersManager.Instance.InvaderID != null);
        invaderButton.OnClickMethod = () =>
        {
            Building data = BarracksManager.GetOtherBuildingByID(0);
            DraggableCamera.ScrollCameraToTile((int)data.SavedPosition.x, (int)data.SavedPosition.y);
        };

        IEnumerable<Hero> sortedHeroes = null;
        // unitsBeforeHeroes is true only in uber mode and decides whether unit-type counters come
        // before or after the hero counters.
        UnitManager.Instance.unitsBeforeHeroes = DungeonHelper.IsUberMode;
        // With an uber party, heroes follow the party order, null slots and ids with no available
        // hero are skipped, and the remaining heroes keep their original order. For example, party
        // [5, null, 2] with available [2, 7, 5] gives [5, 2, 7].
        if (DungeonHelper.IsUberMode && HeroManager.HeroPartyUber != null)
        {
            List<Hero> sortedOrder = new List<Hero>();
            List<Hero> availableHeroes = new List<Hero>(UnitManager.availableHeroesToSpawn);
            foreach (var heroId in HeroManager.HeroPartyUber)
            {
                if (heroId == null)
                {
                    continue;
                }

                foreach (Hero h in availableHeroes)
                {
                    if (h.Id == (int)heroId)
                    {
                        sortedOrder.Add(h);
                        // The break right after Remove stops the enumeration of the list just
                        // modified; going on would make the next MoveNext throw
                        // InvalidOperationException.
                        availableHeroes.Remove(h);
                        break;
                    }
                }
            }
            foreach (Hero h in availableHeroes)
            {
                sortedOrder.Add(h);
            }

            sortedHeroes = sortedOrder;
        }
        else
        {
            // Outside uber mode, heroes are ordered by SortingValue; OrderBy keeps equal values in
            // their original order.
            sortedHeroes = UnitManager.availableHeroesToSpawn.OrderBy(h => h.SortingValue);
        }
        // The order is written back so UnitManager and the counters below use the same sequence.
        UnitManager.availableHeroesToSpawn = sortedHeroes.ToList();

        if (UnitManager.Instance.unitsBeforeHeroes)
        {
            // First create units to spawn
            foreach (var uType in Enum.GetValues(typeof(Unit.UnitType)))
            {
                // Counters are made only for types with units left to spawn. HERO is excluded
                // because each hero gets its own counter in the loop below.
                if (UnitManager.Instance.NumberOfAvailableUnitsToSpawn((Unit.UnitType)uType) > 0 && (Unit.UnitType)uType != Unit.UnitType.HERO)
                {
                    var initialClone = (GameObject)Instantiate(unitCounter);
                    UnitCounter prefab = initialClone.GetComponent<UnitCounter>();
                    initialClone.transform.parent = usReference.Container.transform;
                    initialClone.transform.localPosition = new Vector3(nextX, nextY, -0.01f);
                    nextX += colliderSizeUCounter.x * scaleXY.x;
                    prefab.InitializeAsButton((Unit.UnitType)uType, false);
                    numberOfUnits++;
                    initialClone.transform.localScale = scaleXY;
                }
            }
        }

        foreach (Hero hero in UnitManager.availableHeroesToSpawn)
        {
            var initialClone = (GameObject)Instantiate(unitCounter);
            UnitCounter prefab = initialClone.GetComponent<UnitCounter>();
            // Only hero counters are recorded, for DisableAllHeroesActivation.
            unitCounterForHeroes.Add(prefab);
            initialClone.transform.parent = usReference.Container.transform;
            initialClone.transform.localPosition = new Vector3(nextX, nextY, -0.01f);
            nextX += colliderSizeUCounter.x * scaleXY.x;
            prefab.InitializeAsButtonHero(hero, false);
            numberOfUnits++;
            initialClone.transform.localScale = scaleXY;
        }

        if (!UnitManager.Instance.unitsBeforeHeroes)
        {
            // Create units to spawn after heroes
            foreach (var uType in Enum.GetValues(typeof(Unit.UnitType)))
            {
                if (UnitManager.Instance.NumberOfAvailableUnitsToSpawn((Unit.UnitType)uType) > 0 && (Unit.UnitType)uType != Unit.UnitType.HERO)
                {
                    var initialClone = (GameObject)Instantiate(unitCounter);
                    UnitCounter prefab = initialClone.GetComponent<UnitCounter>();
                    initialClone.transform.parent = usReference.Container.transform;
                    initialClone.transform.localPosition = new Vector3(nextX, nextY, -0.01f);
                    nextX += colliderSizeUCounter.x * scaleXY.x;
                    prefab.InitializeAsButton((Unit.UnitType)uType, false);
                    numberOfUnits++;
                    initialClone.transform.localScale = scaleXY;
                }
            }
        }
        // select next unit
        UnitManager.Instance.SelectNextUnit();

        // If the row ends inside the GUI camera width, nothing needs scrolling and the scroll
        // manager is disabled further down.
        bool unitNotClipping = false;
        if (CameraElement.GUICamera.GetWidth > nextX)
            unitNotClipping = true;

        // set clip width
        usReference.ShaderClippingArea.transform.localScale = new Vector3((Element.GUICamera.GetWidth+ 0.05f) * 100, usReference.ShaderClippingArea.transform.localScale.y, usReference.ShaderClippingArea.transform.localScale.z);
        // The clipping area is recentred at x 0; the line above stretches it to the camera width
        // plus 0.05.
        usReference.ShaderClippingArea.transform.position = new Vector3(0, usReference.ShaderClippingArea.transform.position.y, usReference.ShaderClippingArea.transform.position.z);


        // Captured before the battle starts, so destruction percent is measured against the full
        // health at load.
        initialBuildingsHealth = Map.CountBuildingHealth();

        // Each loader raises refreshLabelsFlag, so the first Update draws the totals.
        LoadStorages();
        PrepareGenerators();
        LoadSpells(srcPrefab, scaleXY2);

        //unit scroll
        scrollManagerX = new ScrollingManagerX(usReference.ShaderClippingArea, usReference.gameObject);
        scrollManagerX.DontScaleShaderValue = true;
        scrollManagerX.SetSoftLimitWidth = 0.5f;
        // Scrollable width is all counters plus a 0.3 margin; anything beyond the shader area
        // becomes a negative left limit. Six counters 2 wide give 6 × 2 × 0.75 + 0.3 = 9.3, so an
        // area 8 wide gets a limit of -1.3.
        float scrollingWidth = colliderSizeUCounter.x * numberOfUnits * scaleXY.x + 0.3f;
        if (scrollingWidth > scrollManagerX.GetShaderAreaWidth)
        {
            scrollManagerX.SetSoftScrollLimitLeft = -(scrollingWidth - scrollManagerX.GetShaderAreaWidth);
        }
        else
        {
            scrollManagerX.SetSoftScrollLimitLeft = 0f;
        }
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X);

        //refresh progress bars
        foreach (var bar in usReference.Container.GetComponentsInChildren<ProgressBarShaderScript>())
        {
            bar.Refresh();
        }

        // With the right limit at 0 and the scroll moved to it, the row starts in its unscrolled
        // position.
        scrollManagerX.SetSoftScrollLimitRight = 0f;
        scrollManagerX.SetScrollToSoftLimitRight();
        isAllLoaded = true;

        // Later Wild Hunt stages, uber and ultra-boss modes and Try-Again runs skip preparation,
        // so the battle countdown decrements from the first timed frame.
        if ((Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT && GameData.WildHuntProgress > 0) || (DungeonHelper.IsUberMode || DungeonHelper.IsUltraBossMode || WildHuntTryAgainButtonScript.WasClickedThisRun))
        {
            timerBeginAttack = 0;
        }
        if (unitNotClipping)
        {
            scrollManagerX.Disable();
        }

        // set max values of the resource bars
        primaryBar.GetComponent<ResourceBarScript>().MaxValue = PrimaryAttackerMax;
        secondaryBar.GetComponent<ResourceBarScript>().MaxValue = SecondaryAttackerMax;

        // Remaining health starts equal to initialBuildingsHealth, so percent starts at 0.
        currBuildingsHealth = Map.CountBuildingHealth();

        //setup quest: = 0
        if (Main.selectedType == Main.COMBAT_TYPE.WILD_HUNT)
        {
            TasksManager.ZeroProgressLocalyIfContains(TasksManager.TaskID.TASK44);
            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK44, GameData.WildHuntProgress + 1);

            if (Main.gameplaySubType == GameplaySubType.Hardcore)
            {
                TasksManager.ZeroProgressLocalyIfContains(TasksManager.TaskID.TASK99);
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK99, GameData.WildHuntProgress + 1);
            }
        }

        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK69)
        {
            // The pointer is placed at a fixed world position.
            finger = (GameObject)Instantiate(Resources.Load<GameObject>("GUI/Prefabs/TutorialFinger"));
            finger.transform.position = new Vector3(18.13f, -3.4f, -9f);
            finger.SetActive(true);
        }

        defendersMagic.ManualStart();
    }

    /// <summary>
    /// Does nothing before OnGUIScriptStart or before OnLoad has created the scroll manager.
    /// </summary>
    public static void DisableScrollManager()
    {
        if (Instance != null && Instance.scrollManagerX != null)
            Instance.scrollManagerX.Disable();
    }

    /// <summary>
    /// Returns null until both OnGUIScriptStart and OnLoad have run.
    /// </summary>
    public static ScrollingManagerX GetScrollManager()
    {
        if (Instance == null)
            return null;

        return Instance.scrollManagerX;
    }

    // loading storages
    void LoadStorages()
    {
        // Snapshots each storage's stored amount as both its initial and current value, at full
        // health. Totals are added onto initialTotalPrimary and initialTotalSecondary.
        List<ResourceStorage> primaryStorageList = Map.PrimaryStoragesList;
        initialPrimaryStoragesValue = new int[primaryStorageList.Count];
        primaryStorageHealth = new float[primaryStorageList.Count];
        currentPrimaryStoragesValue = new float[primaryStorageList.Count];

        for (int i = 0; i < initialPrimaryStoragesValue.Length; i++)
        {
            currentPrimaryStoragesValue[i] = initialPrimaryStoragesValue[i] = primaryStorageList[i].StoredResource;
            primaryStorageHealth[i] = 1;
            initialTotalPrimary += initialPrimaryStoragesValue[i];
        }

        List<ResourceStorage> secondaryStorage = Map.SecondaryStoragesList;
        initialSecondaryStoragesValue = new int[secondaryStorage.Count];
        secondaryStorageHealth = new float[secondaryStorage.Count];
        currentSecondaryStoragesValue = new float[secondaryStorage.Count];

        for (int i = 0; i < initialSecondaryStoragesValue.Length; i++)
        {
            currentSecondaryStoragesValue[i] = initialSecondaryStoragesValue[i] = secondaryStorage[i].StoredResource;
            secondaryStorageHealth[i] = 1;
            initialTotalSecondary += initialSecondaryStoragesValue[i];
        }
        refreshLabelsFlag = true;
    }

    /// <summary>
    /// Generators are tracked as one pooled total per resource taken from GameData.Enemy;
    /// DamageGeneratorBuilding splits the starting total evenly across the generator count found
    /// here.
    /// </summary>
    void PrepareGenerators()
    {
        enemyPrimaryGeneratorsResources = GameData.Enemy.PrimaryGenerators;
        enemyPrimaryGeneratorsResourcesOnStart = enemyPrimaryGeneratorsResources;
        enemySecondaryGeneratorsResources = GameData.Enemy.SecondaryGenerators;
        enemySecondaryGeneratorsResourcesOnStart = enemySecondaryGeneratorsResources;
        howManyPrimaryGenerators = Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR);
        howManySecondaryGenerators = Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR);
        stolenPrimaryFromGenerators = 0f;
        stolenSecondaryFromGenerators = 0f;
        ResourcesGeneratorIn = new Dictionary<int, float>();
        GeneratorsHealth = new Dictionary<int, float>();
        refreshLabelsFlag = true;
    }

    /// <summary>
    /// Creates one button per entry in attackSpellManager.spellsGO, with icon, level and magic type
    /// taken from that entry's SpellItem. The id starts as the spellsGO index before
    /// RefreshSpellsPositions renumbers it.
    /// </summary>
    void LoadSpells(GameObject srcPrefab, Vector3 changeScale)
    {
        Element container = ElementManager.Get("Attack.SpellContainer");
        // Row height is the prefab collider height times the button scale and the container scale.
        Vector2 size = ((BoxCollider2D)srcPrefab.GetComponent<Collider2D>()).size * changeScale.y * container.Scale.y;
        spellItemHeight = size.y;

        for (int i = 0; i < attackSpellManager.spellsGO.Count; i++)
        {
            SpellButtonScript button = ((GameObject)Instantiate(srcPrefab)).GetComponent<SpellButtonScript>();
            MagicManager.MAGIC_TYPE type = attackSpellManager.spellsGO[i].GetComponent<SpellItem>().magicType;
            button.icon.sprite = ReferenceDictionary.GetSpellSprite(type);
            button.transform.parent = container.GetTransform;
            button.transform.localScale = changeScale;
            button.id = i;
            button.SetLevelLabel(attackSpellManager.spellsGO[i].GetComponent<SpellItem>().currentLevel);
            button.magicType = type;
            spells.Add(button);
        }
        RefreshSpellsPositions();
    }

    /// <summary>
    /// Stacks the buttons downward in magicType order, starting at 0 and stepping by height plus
    /// spellDistance, e.g. 0, -0.6, -1.2 for a height of 0.5. It then sets each id to its list
    /// index, so after a removal the later buttons' ids drop by one.
    /// </summary>
    void RefreshSpellsPositions()
    {
        float spellY = 0;
        foreach (SpellButtonScript sb in spells.OrderBy(s => s.magicType))
        {
            sb.transform.localPosition = new Vector3(0, spellY, 0);
            spellY -= spellItemHeight + spellDistance;
        }

        for (int i = 0; i < spells.Count; i++)
            spells[i].id = i;
    }

    /// <summary>
    /// Clears any previous selection first, so only one spell is active in the manager at a time.
    /// </summary>
    public void SelectSpell(SpellButtonScript spell)
    {
        UnselectSpell();
        selectedSpellButton = spell;
        attackSpellManager.ActiveSpell(spell.id);
    }

    /// <summary>
    /// Does nothing when no button is selected.
    /// </summary>
    public void UnselectSpell()
    {
        if (selectedSpellButton != null)
        {
            selectedSpellButton.SetSelect(false);
            attackSpellManager.UnselectActiveSpell();
            selectedSpellButton = null;
        }
    }

    /// <summary>
    /// Works on selectedSpellButton, so a spell must be selected; the remaining buttons are
    /// restacked and renumbered.
    /// </summary>
    public void RemoveSpellFromList()
    {
        spells.Remove(selectedSpellButton);
        Destroy(selectedSpellButton.gameObject);
        RefreshSpellsPositions();
    }


    /// <summary>
    /// Per-frame driver. After battleTime, everything is skipped while a speech bubble is up; while
    /// the logout window is shown, only the finger check and label refresh run.
    /// </summary>
    private void Update()
    {
        battleTime += Time.deltaTime;

        if (SpeechBubble.IsVisible) return;

        if (!GS_Events.GetIsWindowLogOutShow)
        {
            if (scrollManagerX != null)
            {
                if (scrollManagerX.IsScrollChanged)
                {
                    // The counter row follows the scroll offset, and the progress bars are
                    // refreshed after each move.
                    usReference.Container.transform.localPosition = new Vector3(scrollManagerX.Scroll, 0, 0);
                    foreach (var bar in usReference.Container.GetComponentsInChildren<ProgressBarShaderScript>())
                    {
                        bar.Refresh();
                    }
                }
                // Passes the scroll manager's click permission to every counter in the row.
                if (scrollManagerX.IsClickBanChanged)
                {
                    foreach (var uc in usReference.Container.GetComponentsInChildren<UnitCounter>())
                    {
                        if (uc != null)
                        {
                            uc.IsClickAllowed = scrollManagerX.IsClickAllowed;
                        }
                    }
                }
            }

            if (timerAttack > 0f && isAllLoaded)
            {
                // The countdown stops once the battle has ended, except in dungeons, where it
                // keeps running until a unit has entered the portal.
                if (!UnitManager.Instance.endedOnce || (DungeonHelper.IsDungeon && !UnitManager.Instance.AnyUnitEnteredPortal))
                {
                    if (!UnitManager.Instance.finishBattle && timeLeft != null)
                    {
                        RefreshTimeLeft();
                    }
                }
            }
        }

        // Once no units remain, the tutorial pointer goes away; for TASK69 below 4× speed, an
        // arrow then points at the speed button.
        if (finger != null && UnitManager.Instance.GetMaxUnit() == 0)
        {
            Destroy(finger);
            if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK69 && Time.timeScale < 4)
            {
                ArrowManager.ShowArrow(ElementManager.Get<SpeedButtonScript>("SpeedButton").gameObject, ArrowManager.ParentType.NONE, 1.2f, -0.2f, -135, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
            }
        }

        // Called every frame but does no work unless a change raised refreshLabelsFlag.
        RefreshLabels();
    }

    /// <summary>
    /// buildingID indexes the storage arrays built in LoadStorages. Value is lost in proportion to
    /// the health drop: with an initial 1000, health 1 to 0.6 removes 400 (600 left), and 0.6 to
    /// 0.2 removes another 400 (200 left). A health rise gives a negative difference and adds value
    /// back; the result never goes below 0.
    /// </summary>
    public void DamageStorageBuilding(bool isPrimary, float healthPercent, int buildingID)
    {
        if (isPrimary)
        {
            float healthDifference = (primaryStorageHealth[buildingID] - healthPercent) * initialPrimaryStoragesValue[buildingID];
            primaryStorageHealth[buildingID] = healthPercent;
            currentPrimaryStoragesValue[buildingID] -= healthDifference;
            if (currentPrimaryStoragesValue[buildingID] < 0f)
            {
                currentPrimaryStoragesValue[buildingID] = 0f;
            }
        }
        else
        {
            float healthDifference = (secondaryStorageHealth[buildingID] - healthPercent) * initialSecondaryStoragesValue[buildingID];
            secondaryStorageHealth[buildingID] = healthPercent;
            currentSecondaryStoragesValue[buildingID] -= healthDifference;
            if (currentSecondaryStoragesValue[buildingID] < 0f)
            {
                currentSecondaryStoragesValue[buildingID] = 0f;
            }
        }
        refreshLabelsFlag = true;
    }

    /// <summary>
    /// Registers a generator on its first hit with health 1 and an even share of its resource's
    /// starting pool. With 900 across 3 generators the share is 300, so health 1 to 0.5 takes 150
    /// off the enemy pool and moves stolenPrimaryFromGenerators from 0 to -150.
    /// </summary>
    public void DamageGeneratorBuilding(bool isPrimary, float healthPercent, int id)
    {
        if (!GeneratorsHealth.ContainsKey(id))
        {
            //if we havent found them before, we should add them to dictionaries
            GeneratorsHealth.Add(id, 1f);
            if (isPrimary)
            {
                ResourcesGeneratorIn.Add(id, enemyPrimaryGeneratorsResourcesOnStart / howManyPrimaryGenerators);
            }
            else
            {
                ResourcesGeneratorIn.Add(id, enemySecondaryGeneratorsResourcesOnStart / howManySecondaryGenerators);
            }
        }

        float healthDifference = 0;
        healthDifference = (GeneratorsHealth[id] - healthPercent) * ResourcesGeneratorIn[id];
        GeneratorsHealth[id] = healthPercent;
        if (isPrimary)
        {
            enemyPrimaryGeneratorsResources -= healthDifference;
            stolenPrimaryFromGenerators -= healthDifference;
        }
        else
        {
            enemySecondaryGeneratorsResources -= healthDifference;
            stolenSecondaryFromGenerators -= healthDifference;
        }

        refreshLabelsFlag = true;
    }

    /// <summary>
    /// Totals show the attacker's remaining share of loot, or "0" in friendly battles. Each bar
    /// shows stolen loot plus both attacker amounts, capped at the max, e.g. 188 + 500 + 400
    /// against a max of 1000 shows 1000; friendly battles show only the attacker amount.
    /// </summary>
    void RefreshLabels()
    {
        if (refreshLabelsFlag)
        {
            secondaryResourceBar.SetText(Translate.Simple("Attack.Total") + ": " + (Main.FriendlyBattle ? "0" : SpecialMath.FormatNumber(GetLeftSecondary())));
            primaryResourceBar.SetText(Translate.Simple("Attack.Total") + ": " + (Main.FriendlyBattle ? "0" : SpecialMath.FormatNumber(GetLeftPrimary())));

            // refreshing progress bar
            int primaryAttackerQueue = GetAmountOfStolenPrimary() + PrimaryAttacker + PrimaryAttackerTotal;
            if (primaryAttackerQueue > PrimaryAttackerMax)
            {
                primaryAttackerQueue = PrimaryAttackerMax;
            }
            int secondaryAttackerQueue = GetAmountOfStolenSecondary() + SecondaryAttacker + SecondaryAttackerTotal;
            if (secondaryAttackerQueue > SecondaryAttackerMax)
            {
                secondaryAttackerQueue = SecondaryAttackerMax;
            }
            primaryBar.GetComponent<ResourceBarScript>().CurrentValue = Main.FriendlyBattle ? primaryAttacker : primaryAttackerQueue;
            secondaryBar.GetComponent<ResourceBarScript>().CurrentValue = Main.FriendlyBattle ? secondaryAttacker : secondaryAttackerQueue;

            refreshLabelsFlag = false;
        }
    }

    /// <summary>
    /// Runs the preparation countdown, calling ShowFlames on the frame it reaches zero, then the
    /// battle countdown. The label is rewritten only on frames where CoreScript.NewSecondStarted,
    /// as mm:ss, so 75.4 seconds shows "01:15". In the tutorial the label is cleared once and no
    /// timer advances.
    /// </summary>
    void RefreshTimeLeft()
    {
        if (!Tutorial.isTutorial)
        {
            float minutesLeft;
            float secondsLeft;

            if (timerBeginAttack > 0)
            {
                timerBeginAttack -= Time.deltaTime;

                if (timerBeginAttack <= 0)
                {
                    timerBeginAttack = 0f;
                    ShowFlames();
                }

                minutesLeft = Mathf.Floor(timerBeginAttack / 60);
                secondsLeft = Mathf.Floor(timerBeginAttack % 60);
            }
            else
            {
                timerAttack -= Time.deltaTime;

                if (timerAttack <= 0)
                {
                    // Clamped at 0; Update stops calling this once timerAttack is no longer
                    // positive.
                    timerAttack = 0f;
                }

                minutesLeft = Mathf.Floor(timerAttack / 60);
                secondsLeft = Mathf.Floor(timerAttack % 60);
            }

            if (CoreScript.NewSecondStarted)
            {
                timeLeft.SetText(minutesLeft.ToString("00") + ":" + secondsLeft.ToString("00"));
            }
        }
        else if (timeLeft.Text != string.Empty)
        {
            timeLeft.SetText(string.Empty);
        }
    }

    /// <summary>
    /// Returns the fraction of enemy resources the attacker can take. Outside dungeons it is a base
    /// rate times the player's guild modifier for that resource, e.g. mod 1.2 in RANDOM gives 0.3;
    /// cost types other than the two resources get mod 0. An unlisted combat type throws, which
    /// reaches RefreshLabels through the loot getters.
    /// </summary>
    float GetWinPercent(Building.COST_TYPE type)
    {
        float mod = 0f;
        //guild mod bonus start
        switch (type)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                mod = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY);
                break;
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                mod = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY);
                break;
            default:
                break;
        }

        //guild mod bonus end
        switch (Main.selectedType)
        {
            default:
                throw new UnityException("Unknown combat type.");
            case Main.COMBAT_TYPE.WILD_HUNT:
                return 0.25f * mod;
            case Main.COMBAT_TYPE.RANDOM:
                return 0.25f * mod;
            case Main.COMBAT_TYPE.RANKING:
                return 0.05f * mod;
            case Main.COMBAT_TYPE.DEV_SELF:
                return 0f;
            case Main.COMBAT_TYPE.DUNGEON:
                return DungeonHelper.GetRewardMultiplier(type);
        }
    }

    /// <summary>
    /// Remaining loot is the generator pool plus all current storage values, floored at 0, times
    /// the win percent and rounded down: 500 + 1500 at 0.25 gives 500.
    /// </summary>
    private int GetLeftPrimary()
    {
        // preset some value
        float primary = enemyPrimaryGeneratorsResources;

        foreach (float value in currentPrimaryStoragesValue)
        {
            primary += value;
        }
        if (primary < 0)
        {
            primary = 0;
        }
        return Mathf.FloorToInt(primary * GetWinPercent(Building.COST_TYPE.PRIMARY_RESOURCE));

    }

    private int GetLeftSecondary()
    {
        // preset some value
        float secondary = enemySecondaryGeneratorsResources;

        foreach (float value in currentSecondaryStoragesValue)
        {
            secondary += value;
        }

        if (secondary < 0)
        {
            secondary = 0;
        }
        return Mathf.FloorToInt(secondary * GetWinPercent(Building.COST_TYPE.SECONDARY_RESOURCE));
    }

    /// <summary>
    /// Loot taken is the initial storage total minus current storage, plus generator losses, since
    /// the negative generator sum is subtracted. With 2000 initial, 1400 left and -150 from
    /// generators: (2000 − 1250) × 0.25 = 187.5, rounded up to 188. Dungeons add
    /// DungeonHelper.StoredPrimary.
    /// </summary>
    public int GetAmountOfStolenPrimary()
    {
        // preset some value
        float primary = stolenPrimaryFromGenerators;
        foreach (float value in currentPrimaryStoragesValue)
        {
            primary += value;
        }
        return Mathf.CeilToInt((initialTotalPrimary - primary) * GetWinPercent(Building.COST_TYPE.PRIMARY_RESOURCE))
            + (Main.selectedType == Main.COMBAT_TYPE.DUNGEON ? DungeonHelper.StoredPrimary : 0);
    }

    public int GetAmountOfStolenSecondary()
    {
        // preset some value
        float secondary = stolenSecondaryFromGenerators;
        foreach (float value in currentSecondaryStoragesValue)
        {
            secondary += value;
        }
        return Mathf.CeilToInt((initialTotalSecondary - secondary) * GetWinPercent(Building.COST_TYPE.SECONDARY_RESOURCE))
            + (Main.selectedType == Main.COMBAT_TYPE.DUNGEON ? DungeonHelper.StoredSecondary : 0);
    }

    /// <summary>
    /// Share of all reachable loot already taken, e.g. 188 / (188 + 500) ≈ 0.27. The float cast
    /// avoids integer division, and 0/0 yields NaN, which is returned as 0.
    /// </summary>
    public float GetStolenPrimaryPercent()
    {
        int stolen = GetAmountOfStolenPrimary();
        int left = GetLeftPrimary();
        float result = stolen / (float)(stolen + left);
        return float.IsNaN(result) ? 0 : result;
    }

    public float GetStolenSecondaryPercent()
    {
        int stolen = GetAmountOfStolenSecondary();
        int left = GetLeftSecondary();
        float result = stolen / (float)(stolen + left);
        return float.IsNaN(result) ? 0 : result;
    }

    /// <summary>
    /// Converts destructed health into percent, tier, effects and trophy preview. In random fights
    /// with entries left, the percent label also gets an energy suffix.
    /// </summary>
    public void UpdateDestructionCounter(int destructed)
    {
        // Daily entries are clamped between 0 and what the entry limit still allows; the bonus
        // suffix appears only in RANDOM when this is above 0.
        int count = SpecialMath.ToInt(GameData.miscData["DAILY_EN"], 0);
        int max = LimitManager.GetMaxEntries() - LimitManager.GetEntries();
        count = Mathf.Clamp(count, 0, max);
        bool randomAndHasEntriesLeft = Main.selectedType == Main.COMBAT_TYPE.RANDOM && count > 0;

        currBuildingsHealth -= destructed;

        float tmpPercent = percent;
        // Both values are ints cast to float: 10000 initial with 4800 left gives 0.52. Percent is
        // exactly 1 only when remaining health reaches 0.
        percent = 1 - (float)currBuildingsHealth / (float)initialBuildingsHealth;

        // The task progresses once, on the update that crosses 50%, if battle seconds so far are
        // within the task's first parameter parsed as an int.
        if (tmpPercent < .5f && percent >= .5f &&
            TasksManager.ContainsTask(TasksManager.TaskID.TASK104) && Main.selectedType == Main.COMBAT_TYPE.RANDOM &&
            (DEFAULT_ATTACK_TIME - timerAttack) <= int.Parse(TasksManager.GetTaskByID(TasksManager.TaskID.TASK104).parameters[0]))
        {
            TasksManager.IncreaseProgress(TasksManager.TaskID.TASK104);
        }

        if (percent == 1)
        {
            if (randomAndHasEntriesLeft)
            {
                // The suffix shows up to 3 energy at 100%, up to 2 at 75% and 1 at 50%, never more
                // than the clamped count.
                energy = " (+" + Mathf.Min(3, count) + "<symbols>+</>)";
            }

            if (destructionEfect <= 2)
            {
                destructionCounter.effect.Play();
                destructionEfect = 3;
            }
            destructionCounter.horn.sprite = destructionCounter.horn3;
            destructionCounter.horn.color = Color.white;
            destructionCount = 3;
            // The trophy preview scales with tier: the full target at 100%, 0.666 of it at 75% and
            // 0.333 at 50%, so a target of 30 shows 30, 20 and 10.
            trophiesLabel.SetText(SpecialMath.FormatNumber(trophiesToWin));

            if (finger != null) Destroy(finger);
        }
        else
        {
            if (percent >= .75f)
            {
                if (randomAndHasEntriesLeft)
                {
                    energy = " (+" + Mathf.Min(2, count) + "<symbols>+</>)";
                }

                if (destructionEfect <= 1)
                {
                    destructionCounter.effect.Play();
                    destructionEfect = 2;
                }
                destructionCounter.horn.sprite = destructionCounter.horn2;
                destructionCounter.horn.color = Color.white;
                destructionCount = 2;
                trophiesLabel.SetText(SpecialMath.FormatNumber(Mathf.RoundToInt(.666f * trophiesToWin)));
            }
            else
            {
                if (percent >= .5f)
                {
                    if (randomAndHasEntriesLeft)
                    {
                        energy = " (+1<symbols>+</>)";
                    }

                    if (destructionEfect == 0)
                    {
                        destructionCounter.effect.Play();
                        destructionEfect = 1;
                    }
                    destructionCounter.horn.sprite = destructionCounter.horn1;
                    destructionCounter.horn.color = Color.white;
                    destructionCount = 1;
                    trophiesLabel.SetText(SpecialMath.FormatNumber(Mathf.RoundToInt(.333f * trophiesToWin)));
                }
                else
                {
                    destructionCounter.horn.sprite = destructionCounter.horn1;
                    destructionCounter.horn.color = new Color(1f, 1f, 1f, 0.25f);
                    destructionCount = 0;
                    // Below 50% the preview returns to the tier-0 value used in the TrophiesToWin
                    // setter.
                    trophiesLabel.SetText(SpecialMath.FormatNumber(Main.selectedType == Main.COMBAT_TYPE.RANDOM ? Mathf.RoundToInt(trophiesToWin * -0.666f) : 0));
                }
            }
        }

        // "##0%" multiplies by 100 and drops decimals, so 0.52 shows "52%".
        percentLabel.SetText(randomAndHasEntriesLeft ? (percent.ToString("##0%") + energy) : percent.ToString("##0%"));
    }

    /// <summary>
    /// Acts only when a hero is active: it clears it, optionally selects the next unit, and removes
    /// the glow and active marker from every recorded hero counter.
    /// </summary>
    public void DisableAllHeroesActivation(bool selectNextUnit = true)
    {
        if (Instance != null)
            {
            if (UnitManager.Instance.heroActive != null)
                {
                UnitManager.Instance.heroActive = null;
                if (selectNextUnit) UnitManager.Instance.SelectNextUnit();
                foreach (UnitCounter hero in AttackConditionalScript.GetUnitCounterForHeroes)
                    {
                    if (hero.GetGlowForHero != null)
                        {
                        Destroy(hero.GetGlowForHero);
                        }
                    hero.activeHeroMarker.enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Deferred until all windows are ready, because the avatar data comes from the chat window. A
    /// flipAxisX value of true leaves the icon unrotated, and false turns it 180° about Y.
    /// </summary>
    public void SetAvatar(string avatarKey)
    {
        WindowManager.ExecuteWhenAllWindowsAreReady(() =>
        {
            var md = ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT).GetMiniatureByKey(avatarKey);
            avatarFrame.sprite = ReferenceDictionary.GetSprite(md.frameKey);
            avatarIcon.sprite = CommonReferences.FindMiniature(md.miniatureKey);
            avatarIcon.transform.localRotation = Quaternion.Euler(0, md.flipAxisX ? 0 : 180, 0);
        });
    }

    /// <summary>
    /// Extends the battle countdown; a negative value shortens it. This also changes the
    /// elapsed-time figure checked for TASK104.
    /// </summary>
    public void AddTimeInBattle(int timeToAdd)
    {
        timerAttack += timeToAdd;
    }
}
