/*
 * Simulates one battlefield unit: its map cell and screen position, health and healing buffer,
 * timed conditions, path requests, walking along waypoints, and melee or projectile attacks
 * against units and buildings. Update (or the lighter ReducedUpdate) advances jump animation,
 * timers and conditions, then calls FindNewPath to request a route when none exists, and
 * DoMovementAndDamage to walk or to attack through AttackObject. Routes arrive asynchronously:
 * FindPathToTarget and MoveInHome queue the unit with Astar, and SetUnitPath later installs the
 * path and the unit or building target. Damage enters through Hit, where the attacker's and
 * victim's conditions reshape flags and amount, the victim may switch to its attacker, and the
 * result lands on Master's health. HideRoot needs the static root object that Reset creates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using GameSparks.Core;

public abstract partial class Unit : BetterObjectForUnit {

    /// <summary>
    /// Kind of unit; Create builds a subclass for eight of these and throws for UNKNOWN and HERO,
    /// and many branches below cast this to HeroUnit whenever Type is HERO.
    /// </summary>
    public enum UnitType {
        UNKNOWN,
        VIKING,
        SHIELDMAIDEN,
        THIEF,
        DESTROYER,
        WITCH,
        DRAGON,
        VALKYRIE,
        BERSERKER,
        HERO
    }

    /// <summary>
    /// How the unit moves and fights; FLYING skips the wall-jump and walkability checks in
    /// DoMovementAndDamage, ignores building terrain slow and gets lower depth, and the value is
    /// also part of every Astar path key.
    /// </summary>
    public enum ATTACK_TYPE {
        GROUND,
        RANGE,
        FLYING,
        ATTACKDEF,
        STEAL,
        WITCH
    }

    /// <summary>
    /// Bit flags combined with | to describe a damage source; the later names are aliases sharing
    /// bits (AOE, SPLASH and EXPLOSIVE_ATTACK are all AREA_OF_EFFECT, DOT is DEBUFF), so a test for
    /// one alias also matches the others. SINGLE_TARGET and MAGICAL have their own bits.
    /// </summary>
    [FlagsAttribute]
    public enum DAMAGE_SOURCE_FLAG
    {
        NONE = 0,
        UNIT = 1 << 0,
        HERO = 1 << 1,
        TOWER = 1 << 2,
        REFLECT = 1 << 3,
        AREA_OF_EFFECT = 1 << 4,
        SPELL = 1 << 5,
        PROJECTILE = 1 << 6,
        DEBUFF = 1 << 7,
        TRUE_DAMAGE = 1 << 8,
        BOSS = 1 << 9,
        SKILL = 1 << 10,
        CONCENTRATED_ATTACK = 1 << 11,
        DROP_TO_NORMAL = 1 << 12,
        AOE = AREA_OF_EFFECT,
        EXPLOSIVE_ATTACK = AREA_OF_EFFECT,
        REFLECTED_ATTACK = REFLECT,
        RANGED_ATTACK = PROJECTILE,
        SINGLE_TARGET = 1 << 13,
        MAGICAL = 1 << 14,
        ABILITY = SKILL,
        SPLASH = AREA_OF_EFFECT,
        BUILDING = TOWER,
        DOT = DEBUFF,
        ARMOR_IGNORED = TRUE_DAMAGE
    }

    /// <summary>
    /// UpdateFacingDirection assigns this to directionalSlow for the Left, Top, Front and Right
    /// directions, where both grid coordinates change in one step; steps along a single axis keep
    /// 1.
    /// </summary>
    public const float DIRECTIONAL_SPEED = 0.707106769f;                    // Speed on 45 degree.

    /// <summary>
    /// Set by subclasses; selects the UnitConfig row for stats and triggers every HERO special
    /// case, so it must be set before IsFriendlySetter runs because canJump reads Type.
    /// </summary>
    protected UnitType type;
    public UnitType Type { get { return type; } }

    protected UNIT_HEAL_BEHAVIOR unitHealBehavior;
    public UNIT_HEAL_BEHAVIOR UnitHealBehavior { get { return unitHealBehavior; } set { unitHealBehavior = value; } }

    protected UNIT_EXCEPTION_BEHAVIOR unitExceptionBehavior;
    public UNIT_EXCEPTION_BEHAVIOR UnitExceptionBehavior { get { return unitExceptionBehavior; } set { unitExceptionBehavior = value; } }

    protected ATTACK_TYPE attackType;
    public ATTACK_TYPE AttackType { get { return attackType; } set { attackType = value; } }

    /// <summary>
    /// Shared scene parent for all units, replaced each time Reset runs; HideRoot deactivates it.
    /// </summary>
    protected static GameObject root;
    protected static Dictionary<string, GameObject> folders;

    // Status variables
    protected Vector2 unityPosition;
    /// <summary>
    /// Integer map cell, derived from unityPosition by the position setter and Push; pathfinding,
    /// facing and range caching all work on these cells while unityPosition holds the finer screen
    /// point.
    /// </summary>
    protected int dataPosX, dataPosY;
    /// <summary>
    /// Cell where AttackObject last ran its range test against a building; while the unit stays in
    /// this cell the test is skipped and canAttack keeps its value. ResetLastDataPosFinder sets
    /// both to -1 to force a recheck.
    /// </summary>
    protected int dataPosXLastCheckRangeForTargetBuilding;
    protected int dataPosYLastCheckRangeForTargetBuilding;
    /// <summary>
    /// Latched true by AttackObject once the target is within attackRange; only
    /// ResetLastDataPosFinder clears it, so a unit that was in range keeps attacking until its path
    /// or targets are reset.
    /// </summary>
    protected bool canAttack;
    public bool IsJumping { get { return jumping; } }

    public bool DisablePathFinding { get; set; }

    protected bool reloadPath;
    /// <summary>
    /// When true, FindNewPath keeps queuing searches instead of heading home even though the home
    /// has no live target.
    /// </summary>
    protected bool friendlyHealerJob;
    protected bool isCalledToAttackWall;

    protected bool jumping;
    /// <summary>
    /// Recomputed by IsFriendlySetter; when true, DoMovementAndDamage starts a jump as soon as the
    /// next waypoint is an intact wall.
    /// </summary>
    public bool canJump;
    public bool CanJump { get { return canJump; } }

    /// <summary>
    /// Copied from the AstarPath result; while true, DoMovementAndDamage does not trim the path
    /// when a unit target moves to another cell.
    /// </summary>
    private bool pathWithJump;
    private bool isSeedForUnitRandomSet;
    private Random unitRandom = new Random();
    /// <summary>
    /// Set by EnterPortal; while true SetPath and ResetPath leave TargetBuilding untouched, the
    /// TargetBuilding setter gives the portal a range of 0, and Hit never turns the unit toward an
    /// attacker.
    /// </summary>
    public bool unitGoToPortal;

    /// <summary>
    /// Seconds until this unit may call witches again; Update counts it down,
    /// CheckIfCanCallForHealer waits for it to reach zero, CallForHealer sets it to 2 and
    /// EnterPortal to 180.
    /// </summary>
    private float timeToCallAnotherHeal;
    protected bool canResurrect;
    public bool CanResurrect { get { return canResurrect; } }

    public GameObject deadUnit;
    /// <summary>
    /// Forces the melee branch of CommonAttackCode even when isRanged is set, so damage is applied
    /// directly instead of by projectile.
    /// </summary>
    public bool alwaysMeleeAttack;
    /// <summary>
    /// Makes the death handling in Hit (healer check, death sound, OnDeath of conditions) run only
    /// the first time Master's health reaches zero.
    /// </summary>
    private bool diedOnce;

    /// <summary>
    /// Worked example with Master.MaxHealth 1000: the buffer regains 70 per second, a witch heal of
    /// 50 (dmg -50) lowers it by 200, and it never drops below 50.
    /// </summary>
    const float HEALING_BUFFER_REGENERATION = 0.07f;       // 7% of full HP / healing power stat
    const float HEALING_BUFFER_DEGENERATION = 4f;          // Multiplied by healing power value
    const float MINIMAL_HEALING_POWER = 0.05f;             // 5%

    // Generic unit values
    protected bool isRanged;
    public bool IsRanged { get { return isRanged; } }

    /// <summary>
    /// Effects parented to this unit, collected by AssignXffect; OnDestroy unregisters the ones
    /// still attached.
    /// </summary>
    protected List<XffectElementScript> myEffects;

    /// <summary>
    /// Ice object attached by AddIce; IsFrozen only checks whether this reference is set.
    /// </summary>
    private GameObject ice;

    // Pathfinding
    protected bool stealth;
    public virtual bool Stealth { get { return stealth; } set { stealth = value; } }

    /// <summary>
    /// Route in map cells: the next waypoint is path.Last and the far end is path.First, so walking
    /// removes from the end; null means no route, which lets FindNewPath request one.
    /// </summary>
    protected LinkedList<Vector2> path;
    /// <summary>
    /// Set by SetPath and on reaching a waypoint; tells DoMovementAndDamage to take path.Last as
    /// the next cell and run the wall and walkability checks for it.
    /// </summary>
    protected bool needNewWaypoint;
    protected float movementSpeed;
    /// <summary>
    /// Speed factor set by UpdateFacingDirection, 1 for single-axis steps and DIRECTIONAL_SPEED for
    /// diagonal ones.
    /// </summary>
    protected float directionalSlow;
    protected bool isWalking;
    protected bool isAttacking;

    // Barrack
    public BuildingHoldingUnits myHome;
    /// <summary>
    /// Countdown in seconds; FindNewPath sends the unit home only once it is at or below zero.
    /// SetHome and a SetPath after MoveInHome seed 3 to 19 seconds, ResetWaitInBarracks seeds 0.25.
    /// </summary>
    public float waitInBarracks;
    /// <summary>
    /// Set when a unit is sent after a specific enemy; while true Hit does not retarget it, and
    /// ResetPath clears it.
    /// </summary>
    public bool forceAttack;
    /// <summary>
    /// While true ReducedUpdate does not count waitInBarracks down; FindNewPath then looks for
    /// enemies within 3 before returning home and clears it.
    /// </summary>
    public bool forceMoveToHome;
    protected int requiredSpaceInBarracks;
    private Vector2 targetBuildingPosition;

    /// <summary>
    /// Cell the current path was requested from; Astar.RemovePath is keyed by this cell together
    /// with attack type and side, so it must not change while the path is live.
    /// </summary>
    protected Vector2 pathStart;
    /// <summary>
    /// True from queuing with Astar until SetPath runs; blocks FindNewPath from queuing again and
    /// blocks Hit from retargeting the unit.
    /// </summary>
    private bool pathSearching;
    /// <summary>
    /// Set by MoveInHome outside Arena; the next SetPath then draws a random 3 to 19 second wait
    /// near the barracks instead of the 0.25 second reset.
    /// </summary>
    private bool waitInCamp;
    protected int[] currentLevels;

    public bool IsSeedForUnitRandomSet { get { return isSeedForUnitRandomSet; } set { isSeedForUnitRandomSet = value; } }
    public Random UnitRandom { get{ return unitRandom; } set { unitRandom = value; } }

    public float TimeToCallAnotherHeal { get { return timeToCallAnotherHeal; } set { timeToCallAnotherHeal = value; } }
    public float TimeToStopMassAttackWall { get { return timeToStopMassAttackWall; } set { timeToStopMassAttackWall = value; } }
    float timeToStopMassAttackWall = 0.2f;

    public float TimeToResetUnitOnBuilding { get { return timeToResetUnitOnBuilding; } set { timeToResetUnitOnBuilding = value; } }
    /// <summary>
    /// While a unit target standing on a building stays alive, Update counts this down and resets
    /// all targets when it goes negative, then restarts at 2.5 seconds.
    /// </summary>
    float timeToResetUnitOnBuilding = 1f;

    public bool IsCalledToAttackWall { get { return isCalledToAttackWall; } set { isCalledToAttackWall = value; } }



    /// <summary>
    /// Throws if Reset has not created root yet.
    /// </summary>
    public static void HideRoot() {
        root.SetActive(false);
    }

    public Vector2 CenterPosition { get { return new Vector2(x, y); } }

    // Position unit
    public override float x {
        // The x and y setters only change the screen vector, not dataPosX/Y, depth or the
        // transform; DoMovementAndDamage assigns position afterwards to bring those in line.
        get { return unityPosition.x; }
        set { unityPosition.x = value; }
    }

    public override float y {
        get { return unityPosition.y; }
        set { unityPosition.y = value; }
    }

    public Color ColorRenderer {
        get { return spriteRenderer.color; }
        set { spriteRenderer.color = value; }
    }

    /// <summary>
    /// Moves by a screen offset and then snaps to a cell: the new cell is clamped into the map, so
    /// (-2, 5) becomes (0, 5), and position is set to that cell's screen point, dropping any
    /// sub-cell offset.
    /// </summary>
    public void Push(float x, float y) {
        unityPosition += new Vector2(x, y);

        Vector2 myMap = Isometric.ScreenToMap(unityPosition.x, unityPosition.y);
        dataPosX = (int)myMap.x;
        dataPosY = (int)myMap.y;
        if (dataPosX < 0) dataPosX = 0;
        else if (dataPosX >= Map.MapWidth) dataPosX = Map.MapWidth - 1;

        if (dataPosY < 0) dataPosY = 0;
        else if (dataPosY >= Map.MapHeight) dataPosY = Map.MapHeight - 1;

        position = Isometric.MapToScreen(dataPosX, dataPosY);
    }

    /// <summary>
    /// Setting a cell teleports the unit to that cell's screen point and refreshes depth;
    /// unityPosition keeps only x and y while base.position also gets the depth as z.
    /// </summary>
    public int DataPosX {
        get {
            return dataPosX;
        }
        set {
            dataPosX = value;
            Vector3 newPosition = Isometric.MapToScreen(dataPosX, dataPosY);
            unityPosition = newPosition;
            newPosition.z = UpdateDepth();
            base.position = newPosition;
        }
    }

    public int DataPosY {
        get {
            return dataPosY;
        }
        set {
            dataPosY = value;
            Vector3 newPosition = Isometric.MapToScreen(dataPosX, dataPosY);
            unityPosition = newPosition;
            newPosition.z = UpdateDepth();
            base.position = newPosition;
        }
    }

    public bool IsAttacking { get { return isAttacking; } }

    protected float movementSpeedMultiplier = 1f;
    /// <summary>
    /// Clamped to 0..Z_MOD_JUMP_OR_FLY, i.e. 0 to 10, so a request of 12 stores 10 and a negative
    /// one stores 0.
    /// </summary>
    public float MovementSpeedMultiplier { get { return movementSpeedMultiplier; } set { movementSpeedMultiplier = Mathf.Clamp(value, 0f, Z_MOD_JUMP_OR_FLY); } }
    public bool IsPathSearching { get { return pathSearching; } }
    public bool WaitInCamp { get { return waitInCamp; } }
    public int RequiredSpaceInBarracks { get { return requiredSpaceInBarracks; } }
    public int[] CurrentLevels { get { return currentLevels; } }

    public AUnitsAnimation unitsAnimation { get; protected set; }
    Unit target;
    /// <summary>
    /// A change of target reruns UseHealerStats, which for a witch switches between healing and
    /// attack range and speed.
    /// </summary>
    public Unit Target {
        get { return target; }
        set {
            Unit oldTarget = target;
            target = value;
            if (value != oldTarget) UseHealerStats();
        }
    }
    Unit targetCheck;
    Building targetBuilding;
    public Building TargetBuilding {
        get { return targetBuilding; }
        set {
            Building oldTargetBuilding = targetBuilding;
            // Heroes pass the value through CheckTargetBuildingForOrders, so under MODE_ORDER they
            // keep the ordered building unless a wall is offered.
            if (Type == UnitType.HERO) targetBuilding = CheckTargetBuildingForOrders(value);
            else targetBuilding = value;
            // While heading for the portal the range is 0 for the portal itself and the configured
            // range for any other building; heroes take their hero's AttackRange instead of
            // UnitConfig.
            if (unitGoToPortal) {
                if (targetBuilding != null) {
                    if (Type != UnitType.HERO) {
                        UnitConfig uConfig = UnitConfig.Get(Type);
                        if (TargetBuilding.Type != Building.BUILDING_TYPE.EDITOR_PORTAL) {
                            attackRange = uConfig.GetFinalRange(CurrentLevels);
                        }
                        else {
                            attackRange = 0;
                        }
                    }
                    else {
                        HeroUnit hero = (HeroUnit)this;
                        if (TargetBuilding.Type != Building.BUILDING_TYPE.EDITOR_PORTAL) {
                            hero.attackRange = hero.Hero.AttackRange;
                        }
                        else {
                            hero.attackRange = 0;
                        }
                    }
                }
            }
            if (oldTargetBuilding != value) UseHealerStats();
        }
    }

    Building targetBuildingCheck;
    /// <summary>
    /// Enemy unit that stands on a building; non-null makes SetPath ask for a random-building path,
    /// and Update periodically resets targets while it lives.
    /// </summary>
    Unit targetOnBuildong;
    public Unit TargetOnBuilding { get { return targetOnBuildong; } set { targetOnBuildong = value; UseHealerStats(); } }

    public Building nextTargetBuilding;
    protected Vector2 targetLastPosition;
    protected Vector2 cwpScreenView;
    protected Vector2 cwp;

    public bool IsInvunerable { get { return isInvunerable; } set { isInvunerable = value; } }
    bool isInvunerable;

    /// <summary>
    /// Returns dmg scaled by DamageMultiplier and rounded, e.g. dmg 40 with multiplier 1.5 gives
    /// 60; the setter floors negatives at 0, while baseDmg writes dmg unchecked.
    /// </summary>
    public int Damage {
        get {
            return Mathf.RoundToInt(dmg * DamageMultiplier);
        }
        set {
            if(value < 0) {
                value = 0;
            }
            dmg = value;
        }
    }

    public int baseDmg {
        get {
            return dmg;
        }
        set {
            dmg = value;
        }
    }

    float damageMultiplier = 1f;
    /// <summary>
    /// Clamped to 0..10 like MovementSpeedMultiplier; GetDmgMod works from dmg directly and does
    /// not read this multiplier.
    /// </summary>
    public float DamageMultiplier { get { return damageMultiplier; } set { damageMultiplier = Mathf.Clamp(value, 0f, Z_MOD_JUMP_OR_FLY); } }

    /// <summary>
    /// Negative values are stored as 0.
    /// </summary>
    public float AttackRange {
        get { return attackRange; }
        set {
            if (value < 0)
                value = 0;
            attackRange = value;
        }
    }

    public bool IsGuildUnit { get; set; }
    /// <summary>
    /// Returns this so Create can finish construction in one expression.
    /// </summary>
    public Unit SetGuildUnit(bool isGuildUnit) {
        IsGuildUnit = isGuildUnit;
        return this;
    }

    private bool buildingSpeedModifcation;
    public bool BuildingSpeedModifcation { get { return buildingSpeedModifcation; } }
    protected bool isFriendly;
    public bool IsFriendly { get { return isFriendly; } }
    protected bool IsFriendlySetter {
        set {
            isFriendly = value;

            // Building speed modification is on for friendly units in PVE and for non-friendly
            // units in Defence, off in every other case; UpdateTerrainSpeedModificator only slows
            // units that have it.
            if ((Main.gameplayType == GameplayType.PVE && isFriendly) || (Main.gameplayType == GameplayType.Defence && !isFriendly)){
                buildingSpeedModifcation = true;
            }
            else {
                buildingSpeedModifcation = false;
            }

            // Thieves can always jump walls; other units can in PVE when not friendly and in every
            // other mode when friendly.
            canJump = Type == UnitType.THIEF || ((Main.gameplayType == GameplayType.PVE) ? !IsFriendly : IsFriendly);

            CanAttackBuildings = CheckIfCanAttackBuildings(IsFriendly);
        }
    }
    /// <summary>
    /// Arena gives false; otherwise Benchmark gives true, PVE gives isFriendly and other modes give
    /// its negation. E.g. Defence with isFriendly false yields true.
    /// </summary>
    public static bool CheckIfCanAttackBuildings(bool isFriendly) {
        return (((Main.gameplayType == GameplayType.PVE) ? isFriendly : !isFriendly) || Main.gameplayType == GameplayType.Benchmark) && Main.gameplayType != GameplayType.Arena;
    }

    public bool CanAttackBuildings { get; private set; }

    /// <summary>
    /// At most one condition per type; ApplyCondition merges a duplicate into the existing entry
    /// and Update removes expired ones.
    /// </summary>
    protected Dictionary<ConditionType, Condition> conditions;

    /// <summary>
    /// Owner of the health that Hit, Heal and the healing buffer change, so damage to this unit
    /// lands on Master; CurrentHealth shows the bar below full health only when Master is this
    /// unit.
    /// </summary>
    private Unit master;
    public Unit Master { get { return master; } set { master = value; } }

    /// <summary>
    /// CHURCH and PLAYER share NATURAL's value; Heal works only for NATURAL and MYSTIC.
    /// </summary>
    public enum SPAWN_SOURCE {
        NATURAL,
        HEL,
        DELLING,
        MYSTIC,
        CHURCH = NATURAL,
        PLAYER = NATURAL
    }

    public SPAWN_SOURCE SpawnSource;

    /// <summary>
    /// The getter refreshes terrainSpeedModificator as a side effect, then returns base speed ×
    /// multiplier × product of condition multipliers ÷ terrain factor, e.g. 2 × 1 × 0.5 ÷ 1.25 =
    /// 0.8.
    /// </summary>
    public virtual float MovementSpeed {
        get {
            UpdateTerrainSpeedModificator();

            float mult = 1f;
            conditions.ForEach(c =>
            {
                mult *= c.Value.GetMovementSpeedMultiplier();
            });

            return movementSpeed * movementSpeedMultiplier * mult / terrainSpeedModificator;
        }
        set {
            movementSpeed = value;
        }
    }
    public float MovementSpeedSlow { get { return movementSpeedSlow; } }

    protected SimpleHealthBar healthBar;

    public int LastDamageTakenValue { get; protected set; }
    /// <summary>
    /// Clamps to 0..MaxHealth and records the drop in LastDamageTakenValue, negative for heals:
    /// from 100 a requested -20 stores 0 and records 100.
    /// </summary>
    public virtual int CurrentHealth {
        get { return healthBar.CurrentValue; }
        set {
            if (value > MaxHealth)
                value = MaxHealth;
            if (value < 0)
                value = 0;

            int diff = healthBar.CurrentValue;
            healthBar.CurrentValue = value;
            LastDamageTakenValue = diff - healthBar.CurrentValue;

            // Below full health the bar shows only when Master is this unit; in every other case a
            // non-hero hides it, while a hero's bar is left as it is.
            if (healthBar.CurrentValue < MaxHealth && Master == this)
                healthBar.Show();
            else if(type != UnitType.HERO)
                healthBar.Hide();

        }
    }

    /// <summary>
    /// Setting the maximum also refills healingBuffer to it.
    /// </summary>
    public int MaxHealth {
        get { return healthBar.MaxValue; }
        set {
            healthBar.MaxValue = value;
            healingBuffer = value;
        }
    }

    /// <summary>
    /// Truncates toward zero: 0.333 of 100 gives 33.
    /// </summary>
    public float PercentHealth {
        get { return healthBar.GetPercent; }
        set {
            CurrentHealth = (int)(value * MaxHealth);
        }
    }

    public bool IsDead {
        get {
            return healthBar.CurrentValue == 0;
        }
    }

    public bool IsAlive {
        get {
            return healthBar.CurrentValue > 0;
        }
    }

    public bool IsFrozen {
        get { return ice != null; }
    }

    public bool IsHealthBarDestroyed {
        get { return healthBar == null || healthBar.IsDestroyed; }
    }

    /// <summary>
    /// Creates a fresh Units object under the MiscFolder element and empties folders; must run
    /// before HideRoot.
    /// </summary>
    public static void Reset() {
        root = new GameObject("Units");
        root.transform.parent = ElementManager.Get("MiscFolder").GetTransform;

        folders = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Recomputes the cell from the screen point minus finalPositionOffset, truncating without the
    /// clamping that Push applies, and writes the depth into z of the base position.
    /// </summary>
    public override Vector3 position {
        get { return unityPosition; }
        set {
            unityPosition = value;
            Vector2 newMap = Isometric.ScreenToMap(unityPosition - finalPositionOffset);

            dataPosX = (int)newMap.x;
            dataPosY = (int)newMap.y;

            Vector3 newPosition = unityPosition;
            newPosition.z = UpdateDepth();

            base.position = newPosition;
        }
    }

    public void OnActiveUnitSkinChanged() {
        // Heroes keep their skin; other units reload it from GameData for their type and side.
        if (type != UnitType.HERO) unitsAnimation.UnitSkin = GameData.GetUnitSkin(type, isFriendly); 
    }


    /// <summary>
    /// CallForHealer puts witches into MODE_HEALING, EnterPortal sets MODE_BLOCK_HEAL, Hit by a
    /// same-side witch sets MODE_NEED_HEAL, and CheckIfCanCallForHealer turns MODE_BREAK_HEALING
    /// back into NONE.
    /// </summary>
    public enum UNIT_HEAL_BEHAVIOR {
        NONE,
        MODE_NEED_HEAL,         //  My boby has just been attack and API is looking for a witch.
        MODE_HEALING,           //  I have target, I have a witch, witch is going to me.
        MODE_BREAK_HEALING,     //  If my target is dead my healBehavior is BREAK HEALING so I am looking for next.
        MODE_BLOCK_HEAL,        //  You can apply this behavior to any unit when you dont wont to heal him, or his modewitch is busy.
        MODE_HEALER_REST        //  Witch when there is no one to heal, stay in mode heal rest.
    }

    public enum UNIT_EXCEPTION_BEHAVIOR {
        NONE,
        MODE_CANT_APPROACHES_TO_TARGET //You can add this behavior to any unit, only meele unit will go to special mode and will cant approach to target closer than 1.5 (non overlapping unit dot circle).
    }

    /// <summary>
    /// Value returned by GetTargetType for each unit type.
    /// </summary>
    public enum TARGET_TYPE {
        CLOSEST,
        FRIENDLY,
        STORAGE,
        DEFENSE
    }

    /// <summary>
    /// Matches child names case-insensitively and moves every unit_shadow child to local z 9300,
    /// keeping its x and y.
    /// </summary>
    protected void UpdateShadowPosition() {
        foreach (Transform child in transform) {
            if (child.gameObject.name.ToLower() == "unit_shadow") {
                child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, 9300);
            }
        }
    }

    // Conditions
    public virtual void ApplyCondition(Condition condition) {
        // A second condition of a type already present is merged into the existing one rather than
        // replacing it, so its expiry logic stays with the first instance.
        if (conditions.ContainsKey(condition.ConditionType))
            conditions[condition.ConditionType].MergeWith(condition);
        else
            conditions.Add(condition.ConditionType, condition);
    }

    public bool IsUnderCondition(ConditionType conditionType) {
        return conditions.ContainsKey(conditionType);
    }

    /// <summary>
    /// Throws if no condition of that type exists or if it is not a T; check IsUnderCondition
    /// first.
    /// </summary>
    public T GetCondition<T>(ConditionType conditionType) where T : Condition {
        return (T)conditions[conditionType];
    }

    /// <summary>
    /// A SUPPRESSION entry can be present yet inactive; only its IsSuppressing result counts.
    /// </summary>
    public bool IsSuppressed() {
        if (conditions.ContainsKey(ConditionType.SUPPRESSION)) {
            return (conditions[ConditionType.SUPPRESSION] as Conditions.Suppression).IsSuppressing();
        }
        return false;
    }

    /// <summary>
    /// Every condition gets OnExpire before the dictionary is emptied, so their effects are undone.
    /// </summary>
    public void ClearConditions() {
        foreach (var kvp in conditions) {
            kvp.Value.OnExpire(this);
        }
        conditions.Clear();
    }

    /// <summary>
    /// Updates each dispellable condition once, then removes those whose IsPositive equals
    /// positive; keys are collected first and removed in a second loop because a Dictionary cannot
    /// be changed while it is enumerated.
    /// </summary>
    public void ClearConditionsFiltered(bool positive) {
        List<ConditionType> toRemove = new List<ConditionType>();
        foreach (var kvp in conditions) {
			if (kvp.Value.CannotBeDispelled)
				continue;
			kvp.Value.Update(this);
			if (kvp.Value.IsPositive == positive) {
				toRemove.Add(kvp.Key);
			}
        }
        foreach (ConditionType key in toRemove) {
            conditions[key].OnExpire(this);
            conditions.Remove(key);
        }
    }

    /// <summary>
    /// Does nothing when the condition is absent; otherwise OnExpire runs before removal.
    /// </summary>
    public void RemoveCondition(ConditionType conditionType) {
        if (conditions.ContainsKey(conditionType)) {
            conditions[conditionType].OnExpire(this);
            conditions.Remove(conditionType);
        }
    }
    // End conditions

    public void SetLevels(int[] lvls) {
        // unitCreated stays false while base stats load so the first health assignments spawn no
        // combat text; attack cooldown is the inverse of attack speed (speed 2 gives 0.5 s), and
        // health and damage are then scaled by ScalingManager for the unit's side with health
        // refilled.
        unitCreated = false;
        currentLevels = lvls;
        UnitConfig uConfig = UnitConfig.Get(type);
        MovementSpeed = uConfig.GetFinalMovement(currentLevels);
        dmg = uConfig.GetFinalDamage(currentLevels);
        requiredSpaceInBarracks = uConfig.Slots;
        attackRange = uConfig.GetFinalRange(currentLevels);
        MaxHealth = uConfig.GetFinalHealth(currentLevels);
        CurrentHealth = MaxHealth;
        attackCooldown = 1f / uConfig.GetFinalAtkSpeed(currentLevels);

        unitsAnimation.SetAttackDelay(attackCooldown);
        unitCreated = true;

        MaxHealth = ScalingManager.GetScaledUnitLife(MaxHealth, isFriendly);
        CurrentHealth = MaxHealth;
        dmg = ScalingManager.GetScaledUnitDamage(dmg, isFriendly);
    }

    protected bool IsDiagonal(int wpX, int wpY) {
        // True only when the current cell and the waypoint belong to the same intact building and
        // the step changes both x and y; DoMovementAndDamage drops such a path.
        if (Map.IsBuilding(DataPosX, DataPosY) && Map.IsBuilding(wpX, wpY) && !Map.IsBuildingDestro(wpX, wpY) && Map.CompareBuilding(dataPosX, dataPosY, wpX, wpY) && dataPosX != wpX && dataPosY != wpY) {
            return true;
        }

        return false;
    }


    protected void FindPathToTarget() {
        // With DisablePathFinding set no search is queued, so the unit keeps its current path or
        // stays idle.
        if (DisablePathFinding)
		{
			return;
        }

        pathSearching = true;

        // Astar answers through SetUnitPath; until then pathSearching blocks further requests.
        Astar.AddToQueue(this);
    }

    public void SetUnitPath(AstarPath astarPath) {
        SetPath(astarPath);
    }
    /// <summary>
    /// A null result only clears pathSearching and leaves the old path and targets. Otherwise the
    /// start cell is recorded for later RemovePath calls, targets are taken from the result and a
    /// new waypoint is requested.
    /// </summary>
    private void SetPath(AstarPath astarPath) {
        pathSearching = false;

        if (astarPath != null) {
            bool isRandomBuilding = false;
            if (TargetOnBuilding != null) isRandomBuilding = true;

            pathStart = new Vector2(dataPosX, dataPosY);

            path = astarPath.GetPath(attackType, isFriendly, isRandomBuilding);

            Target = astarPath.unitTarget;

            // While heading for the portal the result's building target is ignored so the portal
            // stays the goal.
            if (!unitGoToPortal) TargetBuilding = astarPath.buildingTarget;

            pathWithJump = astarPath.PathWithJump;


            needNewWaypoint = true;

            // Remembered so DoMovementAndDamage can notice when the target unit moves to another
            // cell.
            if (Target != null && !Target.IsDead) targetLastPosition = new Vector2(Target.dataPosX, Target.dataPosY);

            if (TargetBuilding != null) {
                // Building targets are range-tested against this cached screen point of the
                // building's position.
                targetBuildingPosition = Isometric.MapToScreen(TargetBuilding.Position.x, TargetBuilding.Position.y);

            }

            // After MoveInHome the unit waits a random 3 to 19 seconds near the barracks; any
            // other path gets the short 0.25 second reset.
            if (!waitInCamp) ResetWaitInBarracks();
            else {
                waitInBarracks = RandomWaitTimeNearBarracks();
                waitInCamp = false;
            }
        }
    }

    public virtual void FindNewPath() {
        // isAttacking is cleared on every call, and Update calls this before DoMovementAndDamage,
        // so attacking must be re-established each tick by AttackObject.
        isAttacking = false;
        // Find new path only there is no path
        if (!pathSearching && path == null) {

            // path is null, target is null -> go home
            if (myHome != null) {
                // Units without a home, healers, and units whose home has a live target just queue
                // a search; the rest of this branch handles an idle home.
                if ((myHome.Target == null || myHome.Target.IsDead)) {
                    // Not instant go to home
                    if (!friendlyHealerJob) {
                        Target = null;
                        if (forceMoveToHome) {
                            // look around
                            Unit newTarget = null;
                            // Looks within 3 for the closest friendly unit in PVE and the closest
                            // non-friendly unit in other modes; Arena and Benchmark find none.
                            if (Main.gameplayType != GameplayType.Arena) {
                                if (Main.gameplayType == GameplayType.PVE) {
                                    newTarget = UnitManager.Instance.GetClosestFriendlyUnitInRange(DataPosX, DataPosY, position, 3F);
                                }
                                else if (Main.gameplayType == GameplayType.Benchmark) { } else {
                                    newTarget = UnitManager.Instance.GetClosestNotFriendlyUnitInRange(DataPosX, DataPosY, position, 3F);
                                }
                            }

                            // If the home's target is null the whole garrison is sent after the
                            // found unit; if it is a dead unit only this unit goes.
                            if (newTarget != null) {
                                // going after an enemy
                                if (myHome.Target == null) {
                                    // No target - all will attack

                                    foreach (Unit u in myHome.GetUnitsList) {
                                        u.ResetPath();
                                        u.Target = newTarget;
                                        u.TargetBuilding = null;
                                        u.FindPathToTarget();
                                        u.forceAttack = true;
                                    }
                                }
                                else {
                                    ResetPath();
                                    Target = newTarget;
                                    TargetBuilding = null;
                                    FindPathToTarget();
                                    forceAttack = true;
                                }
                            }
                            else {
                                // Returning home
                                ResetPath();
                                Target = null;
                                ResetWaitInBarracks();
                                forceMoveToHome = false;
                            }
                        }

                        // After a reset to 0.25 s this stays false until the countdown runs out,
                        // so the trip home starts a few ticks later.
                        if (waitInBarracks <= 0F) {
                            MoveInHome();
                        }

                    }
                    else {
                        FindPathToTarget();
                    }
                }
                else {
                    FindPathToTarget();
                }
            }
            else {
                FindPathToTarget();
            }
        }

    }

    /// <summary>
    /// Queues the same Astar request as FindPathToTarget but ignores DisablePathFinding, and marks
    /// waitInCamp outside Arena so SetPath then starts a random wait.
    /// </summary>
    public virtual void MoveInHome() {
        if (myHome == null) return;

        pathSearching = true;


        waitInCamp = Main.gameplayType != GameplayType.Arena;

        Astar.AddToQueue(this);

    }

    public void EnterPortal(Portal portal) {
        // Order matters: unitGoToPortal is set before TargetBuilding so the setter applies the
        // portal range of 0, and ResetPath then keeps the portal as the building target.
        UnitHealBehavior = Unit.UNIT_HEAL_BEHAVIOR.MODE_BLOCK_HEAL;
		TimeToCallAnotherHeal = 180f;
        attackRange = 0;
        unitGoToPortal = true;
        TargetBuilding = portal;
        ResetPath();
        FindPathToTarget();
    }

    // !!!!!!!!!!!!!!!!!!!!!!!!!!!!   DODO HELPERS  !!!!!!!!!!!!!!!!!!!!!!!!!!!!!
    private float RandomWaitTimeNearBarracks() {
        // Whole seconds from 3 to 19, since the upper bound of Next is exclusive; a new
        // System.Random is made each call rather than using unitRandom.
        float result = 0;
        result = new System.Random().Next(3, 20);
        return result;
    }

    public void ResetPath() {
        // Dead or jumping units are left untouched, so ResetPath cannot interrupt a jump.
        if (IsDead) return;
        if (!jumping) {
            // Frees the Astar record for the current path, keyed by pathStart, before the path and
            // targets are cleared and the animation goes idle.
            Astar.RemovePath(pathStart, AttackType, isFriendly);
            path = null;
            ResetLastDataPosFinder();
            forceAttack = false;

            pathWithJump = false;
            Target = null;
            if (!unitGoToPortal) TargetBuilding = null;
            TargetOnBuilding = null;
            ResetWaitInBarracks();
            unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Idle;
            jumping = false;

        }
    }
    // !!!!!!!!!!!!!!!!!!!!!!!!!!!!    DODO     !!!!!!!!!!!!!!!!!!!!!!!!!!!!
    public void ReducedUpdate() {
        // Lighter tick without jump animation, conditions or healer calls; a unit with no target
        // keeps walking only when it has both a home and a path, otherwise its path is reset.
        RegenerateHealingBuffer();
        unitsAnimation.Animate();

        attackTimer -= Time.deltaTime;
        if (!forceMoveToHome) waitInBarracks -= Time.deltaTime;
        if (Target != null || TargetBuilding != null) {
            FindNewPath();
            DoMovementAndDamage();
        }
        else if (myHome != null && path != null) {
            DoMovementAndDamage();
        }
        else ResetPath();

    }



    // !!!!!!!!!!!!!!!!!!!!!!!!!!!!    UPDATE     !!!!!!!!!!!!!!!!!!!!!!!!!!!!
    private void RegenerateHealingBuffer() {
        // Healing buffer regeneration
        if (healingBuffer != Master.MaxHealth) {
            // Refills toward Master.MaxHealth at 7% of it per second and is capped there.
            healingBuffer += Time.deltaTime * HEALING_BUFFER_REGENERATION * Master.MaxHealth;
            if (healingBuffer > Master.MaxHealth)
                healingBuffer = Master.MaxHealth;
        }
    }

    /// <summary>
    /// Order matters: jump offset, healer call, timers, conditions, then movement; an active STUN
    /// or FREEZE pauses the animation and ends the tick before any movement or attack.
    /// </summary>
    public virtual void Update() {
        RegenerateHealingBuffer();

        if (IsJumping) {
            // While jumping the sprite rises toward JUMP_OFFSET_MAX at five times that offset per
            // second, reaching it in about 0.2 s; only the change in offset is added to the
            // animation object, and after landing it comes down the same way.
            if (jumpOffset != JUMP_OFFSET_MAX) {
                Vector2 oldJumpOffset = new Vector2(jumpOffset.x, jumpOffset.y);
                jumpOffset += JUMP_OFFSET_MAX * Time.deltaTime * 5f;
                if (jumpOffset.x > JUMP_OFFSET_MAX.x) jumpOffset.x = JUMP_OFFSET_MAX.x;
                if (jumpOffset.y > JUMP_OFFSET_MAX.y) jumpOffset.y = JUMP_OFFSET_MAX.y;

                oldJumpOffset = jumpOffset - oldJumpOffset;

                unitsAnimation.gameObject.transform.position = new Vector3(unitsAnimation.gameObject.transform.position.x + oldJumpOffset.x,
                                                                           unitsAnimation.gameObject.transform.position.y + oldJumpOffset.y,
                                                                           unitsAnimation.gameObject.transform.position.z) ;
            }

        }
        else if (jumpOffset != Vector2.zero) {
            Vector2 oldJumpOffset = new Vector2(jumpOffset.x, jumpOffset.y);
            jumpOffset -= JUMP_OFFSET_MAX * Time.deltaTime * 5f;
            if (jumpOffset.x < 0) jumpOffset.x = 0;
            if (jumpOffset.y < 0) jumpOffset.y = 0;

            oldJumpOffset = jumpOffset - oldJumpOffset;

            unitsAnimation.gameObject.transform.position = new Vector3(unitsAnimation.gameObject.transform.position.x + oldJumpOffset.x,
                                                                           unitsAnimation.gameObject.transform.position.y + oldJumpOffset.y,
                                                                           unitsAnimation.gameObject.transform.position.z);


        }

        // Calls for a witch only while damaged and not in the air.
        if (CurrentHealth < MaxHealth && !IsJumping) CheckIfCanCallForHealer();

        // Unlike ReducedUpdate, this countdown runs even while forceMoveToHome is set.
        waitInBarracks -= Time.deltaTime;
        attackTimer -= Time.deltaTime;
        TimeToCallAnotherHeal -= Time.deltaTime;

        if (conditions.Count > 0) {
            // Iterates a copy of the keys so conditions can be removed during the loop; the
            // ContainsKey check skips any key removed meanwhile.
            List<ConditionType> keys = new List<ConditionType>(conditions.Keys);
            foreach (ConditionType key in keys) {
                if (conditions.ContainsKey(key)) {
                    Condition condition = conditions[key];

                    condition.Update(this);
                    if (condition.Expired) {
                        condition.OnExpire(this);
                        conditions.Remove(key);
                    }
                }
            }

            // Checked after expiry, so a stun or freeze that ended this tick no longer pauses the
            // unit.
            foreach (var kvp in conditions) {
                if (kvp.Key == ConditionType.STUN || kvp.Key == ConditionType.FREEZE) {
                    unitsAnimation.PauseAnimation();
                    return;
                }
            }
        }

        unitsAnimation.UnpauseAnimation();

        unitsAnimation.Animate();

        if (!unitsAnimation.CanSwapAnimation) return;

        FindNewPath();
        // Reset to 1 every tick before moving, so a slow set elsewhere lasts only until the next
        // Update.
        movementSpeedSlow = 1f;
        DoMovementAndDamage();

        // Outside Benchmark, a unit target standing on a building is dropped when it dies and
        // re-evaluated every 2.5 s while alive.
        if (Main.gameplayType != GameplayType.Benchmark && TargetOnBuilding != null) {
            if (TargetOnBuilding.IsDead) {
                ResetAllTargets();
            }
            else {
                TimeToResetUnitOnBuilding -= Time.deltaTime;
                if (TimeToResetUnitOnBuilding < 0) {
                    TimeToResetUnitOnBuilding = 2.5f;
                    ResetAllTargets();
                }
            }
        }
    }

    protected void ResetAllTargets() {
        // Clears path and targets, then queues a fresh search from the current cell.
        ResetPath();
        FindPathToTarget();
    }

    /// <summary>
    /// For a hero in MODE_ORDER with an ordered building, sends units near that building after it
    /// through UnitManager and returns true so callers skip their usual reset.
    /// </summary>
    bool CheckOrder() {
        if (Type == UnitType.HERO) {
            HeroUnit hero = ((HeroUnit)this);

            if (hero.targetBuildingOrder != null && hero.heroSpecialBehavior == HeroUnit.HERO_SPECIAL_BEHAVIOR.MODE_ORDER) {
                UnitManager.Instance.HeroOrderTargetUnitsNearBuilding(hero.targetBuildingOrder, hero);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Works only on a live path: first handles the target (attack, dead target, moved target,
    /// destroyed building), then ends finished paths, then picks the next waypoint and finally
    /// steps toward it.
    /// </summary>
    protected virtual void DoMovementAndDamage() {
        if (path != null) {
            #region Attaclk Target
            if (Target != null) {
                if (!jumping) {
                    if (Target.IsDead) {
                        // A dead unit target makes the unit reset and search again, after its home
                        // picks a new target, unless a hero order took over.
                        if (!CheckOrder()) {
                            ResetPath();

                            if (myHome != null) myHome.FindTarget();
                            FindNewPath();
                        }
                        return;
                    }

                    // True from AttackObject means the unit entered the portal or its target
                    // jumped away, so nothing else may run this tick.
                    if (AttackObject(Target.x, Target.y, false)) return;

                    Vector2 targetNewPosition = new Vector2(Target.dataPosX, Target.dataPosY);
                    //  If movet target aconders, reset path 
                    if (targetLastPosition != targetNewPosition && !pathWithJump) {
						// When the target unit changed cell, the path's far end is dropped and the
						// new far node is passed to Astar.RemoveSingle instead of searching again
						// at once.
						if (path.Count > 0) path.RemoveFirst();

						if (path.Count > 0) Astar.RemoveSingle(path.First.Value, AttackType, isFriendly);
                        targetLastPosition = targetNewPosition;
                    }
                }
            }
            else if (TargetBuilding != null && !jumping) {
                // A standing building is range-tested at its cached screen point every tick.
                if (!TargetBuilding.IsDestroyed) {
                    AttackObject(targetBuildingPosition.x, targetBuildingPosition.y, true);
                }
                else {
                    // If the building reached while heading to the portal is destroyed,
                    // EnterPortal restarts with the first portal found on the map.
                    if (unitGoToPortal) {
                        EnterPortal((Portal)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.EDITOR_PORTAL));
                    }
                    else {
                        // A destroyed wall resets and re-paths every unit of this unit's side,
                        // friendly or not.
                        if (TargetBuilding.Type == Building.BUILDING_TYPE.WALL) {

                            //mass start and stoped attack walls
                            List<Unit> unitList;

                            if (IsFriendly)
                                unitList = UnitManager.Instance.GetTeamFriendly;
                            else
                                unitList = UnitManager.Instance.GetTeamNotFriendly;

                            foreach (Unit u in unitList) {
                                u.TimeToStopMassAttackWall = 0.2f;
                                u.isCalledToAttackWall = false;
                                u.ResetPath();
                                u.FindNewPath();
                            }
                        }
                        else {
                            // For other buildings the team is chosen by game mode (friendly team
                            // unless Defence), and only units aimed at this building, queued for
                            // it through nextTargetBuilding, or aimed at any wall are reset; this
                            // unit then searches too.
                            List<Unit> unitList = new List<Unit>();

                            if (Main.gameplayType != GameplayType.Defence)
                                unitList = UnitManager.Instance.GetTeamFriendly;
                            else
                                unitList = UnitManager.Instance.GetTeamNotFriendly;

                            foreach (Unit u in unitList) {
                                bool red = false;
                                if (u.nextTargetBuilding == TargetBuilding) {
                                    u.nextTargetBuilding = null;
                                    red = true;
                                }

                                if (u.TargetBuilding != null) {
                                    if (u.TargetBuilding.Type == Building.BUILDING_TYPE.WALL || u.TargetBuilding == TargetBuilding)
                                        red = true;
                                }

                                if (red) {
                                    u.ResetPath();
                                    u.FindNewPath();
                                }
                            }

                            ResetPath();
                            FindNewPath();
                        }
                    }
                    return;
                }
            }
			#endregion

			// When not attacking, an empty path, or a home that has picked a target while this
			// unit has none, ends the walk: the path is freed, the animation idles, the range
			// latch resets, and a jump that was under way is closed with position reassigned to
			// recompute cell and depth.
			if (!isAttacking) {
				if (path.Count == 0 || (!jumping && Target == null && myHome != null && myHome.Target != null)) {
					path = null;
					pathWithJump = false;
					Astar.RemovePath(pathStart, AttackType, isFriendly);
					unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Idle;
					ResetLastDataPosFinder();
					if (jumping) {
						jumping = false;
						position = position;
					}
					return;
				}
			}

            // Check whether we need a new waypoint
            if (needNewWaypoint && path.Count > 0) {
                // The next cell is path.Last; its screen point includes finalPositionOffset so it
                // matches what the position setter subtracts.
                needNewWaypoint = false;
                // We need a new waypoint
                cwp = path.Last.Value;

                cwpScreenView = Isometric.MapToScreen(cwp) + finalPositionOffset;

                if (!jumping) {
                    // An intact wall cell ahead makes a jump-capable non-flyer start jumping
                    // instead of stopping.
                    if (attackType != ATTACK_TYPE.FLYING && canJump && Map.GetBuildingTypeOnPosition((int)cwp.x, (int)cwp.y) == Building.BUILDING_TYPE.WALL
                           && Map.IsBuilding((int)cwp.x, (int)cwp.y) && !Map.IsBuildingDestro((int)cwp.x, (int)cwp.y)) {
                        jumping = true;
                        isAttacking = false;
                        ResetWaitInBarracks();
                    }
                    else if (attackType != ATTACK_TYPE.FLYING) {
                        // Parsed as unwalkable next cell OR (diagonal step inside a building AND
                        // current cell walkable); either case drops the path and idles the unit so
                        // a new path is requested.
                        if ((!Map.IsWalkable((int)cwp.x, (int)cwp.y) || IsDiagonal((int)cwp.x, (int)cwp.y) && Map.IsWalkable(DataPosX, DataPosY))) {
                            Astar.RemovePath(pathStart, AttackType, isFriendly);
                            path = null;
                            ResetWaitInBarracks();
                            unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Idle;
                            return;
                        }
                    }
                }


                isWalking = true;
                unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Move;

                UpdateFacingDirection(cwp);
            }
        }

        // Step length is frame time × speed × directional and slow factors, ×4 while jumping,
        // split across the axes in proportion to the remaining distance: remaining (3, 1) puts 75%
        // on x and 25% on y.
        if (isWalking && !isAttacking) {
            float mod = Time.deltaTime * MovementSpeed * directionalSlow * movementSpeedSlow * (IsJumping ? Unit.JUMP_SPEED : 1f);

            float deltaX = Mathf.Abs(cwpScreenView.x - x);
            float deltaY = Mathf.Abs(cwpScreenView.y - y);
            float deltaRes = deltaX + deltaY;
            deltaX = deltaX / deltaRes;
            deltaY = deltaY / deltaRes;

            // Each axis stops exactly at the waypoint coordinate, so the unit never overshoots and
            // the equality test below can succeed.
            if (cwpScreenView.x < x) {  // Up
                x -= mod * deltaX;
                if (cwpScreenView.x > x)
                    x = cwpScreenView.x;
            }
            else if (cwpScreenView.x > x) { // Down
                x += mod * deltaX;
                if (cwpScreenView.x < x)
                    x = cwpScreenView.x;
            }

            if (cwpScreenView.y < y) { // Left
                y -= mod * deltaY;
                if (cwpScreenView.y > y)
                    y = cwpScreenView.y;
            }
            else if (cwpScreenView.y > y) { // Right
                y += mod * deltaY;
                if (cwpScreenView.y < y)
                    y = cwpScreenView.y;
            }

            // Reassigning position recomputes the cell and the depth from the new screen point.
            position = unityPosition;

            // On reaching the waypoint the cell is removed from the end of the path and a new
            // waypoint is requested next tick.
            if (cwpScreenView == unityPosition) {
                needNewWaypoint = true;
                isWalking = false;

                if (path != null && path.Count > 0)
                    path.RemoveLast();
            }
        }


        // Reapplied every tick so the animation time scale follows changes in the terrain factor.
        SetMovementSpeedMultiplier(movementSpeedMultiplier);
    }

    public void ResetWaitInBarracks() {
        waitInBarracks = .25f;
        waitInCamp = false;
    }

    /// <summary>
    /// Base dmg × condition multipliers × random 0.8–1.2 × hero skill multiplier, rounded up, then
    /// each condition may rewrite it; e.g. 50 × 1.1 × 0.9 = 49.5 gives 50.
    /// </summary>
    public int GetDmgMod() {
        float damageDealtMultiplier = 1f;
        conditions.ForEach(c => { damageDealtMultiplier *= c.Value.GetDamageDealtMultiplier(); });
        var variance = UnityEngine.Random.Range(0.8f, 1.2f);
        var dmgMod = Mathf.CeilToInt(dmg * damageDealtMultiplier * variance * ((this is HeroUnit) ? (this as HeroUnit).Hero.Skill.GetDamageMultiplier() : 1));

        conditions.ForEach(c => { dmgMod = c.Value.BeforeDamageIsDealt(dmgMod, this); });
        return dmgMod;
    }

    private bool AttackObject(float findTargetX, float findTargetY, bool isBulding) {
        bool checkBuildingCollision = false;

        // With a building target and no unit target: if no path is left and the unit already
        // stands in the building, it attacks without a range test; if the path's far node lies in
        // that building, the range test aims at that node's screen point instead.
        if (Target == null && TargetBuilding != null) {
            if (path.Count == 0) {
                if (Map.CompareBuilding(DataPosX, DataPosY, (int)TargetBuilding.SavedPosition.x, (int)TargetBuilding.SavedPosition.y))
                    checkBuildingCollision = true;
            }
            else {
                if (Map.CompareBuilding((int)path.First.Value.x, (int)path.First.Value.y, (int)TargetBuilding.SavedPosition.x, (int)TargetBuilding.SavedPosition.y)) {
                    Vector2 buildingDataPosition = Isometric.MapToScreen(path.First.Value.x, path.First.Value.y);
                    findTargetX = buildingDataPosition.x; findTargetY = buildingDataPosition.y;
                }
            }
        }


        // The range test reruns for unit targets, after the unit changes cell, or while heading to
        // the portal; a success latches canAttack.
        if (!isBulding || DataPosX != dataPosXLastCheckRangeForTargetBuilding || DataPosY != dataPosYLastCheckRangeForTargetBuilding || unitGoToPortal) {
            dataPosXLastCheckRangeForTargetBuilding = DataPosX;
            dataPosYLastCheckRangeForTargetBuilding = DataPosY;
            if (SpecialMath.CircleCollision(x, y, findTargetX, findTargetY, attackRange)) {
                canAttack = true;
            }
        }

        // checkBuildingCollsion - while is refreshing path  and final path is empty, target is not on path.next position
        if (checkBuildingCollision || canAttack) {
            // Attacking sets the attack animation and faces the target; isAttacking stops the
            // walking step in DoMovementAndDamage.
            isAttacking = true;
            // Snapshots of both targets; CommonAttackCode deals no damage if either changed
            // between starting and finishing the attack.
            targetCheck = target;
            targetBuildingCheck = targetBuilding;
            unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Attack;

            // Reaching the portal counts as entering it: a portal effect is spawned, the unit is
            // removed from UnitManager and deactivated, and its attack callback is cleared.
            if (TargetBuilding != null && TargetBuilding.Type == Building.BUILDING_TYPE.EDITOR_PORTAL) {
                UnitManager.Instance.AnyUnitEnteredPortal = true;
                XffectElementScript xffect = XffectManager.GetXffect("Prefabs/PortalEnter", XffectManager.XffectType.PORTAL_ENTER);
                xffect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
                UnitManager.Instance.Remove(this);

                gameObject.SetActive(false);
                unitsAnimation.OnAttackComplete = null;
                return true;
            }
            else {
                if (Target != null) {
                    UpdateFacingDirection(new Vector2(Target.dataPosX, Target.dataPosY));
                }
                else {
                    UpdateFacingDirection(TargetBuilding.SavedPosition);
                }
            }
        }
        else if (Target != null) {
            // A unit target that is mid-jump and out of range makes this unit re-plan and skip the
            // rest of the tick.
            if (Target.IsJumping) {
                ResetPath();
                FindNewPath();
                return true;
            }
        }

		return false;
    }

    protected virtual void BeginAttack() {
        unitSoundPlayer.PlayOnAttackPerform();
    }

    /// <summary>
    /// Rolls damage, deals it, then recomputes the cooldown so conditions gained since the last
    /// attack affect the next one.
    /// </summary>
    protected virtual void PerformAttack() {
        CommonAttackCode(GetDmgMod());
        RefreshAttackSpeed();
    }

    /// <summary>
    /// Cooldown = 1 ÷ (configured attack speed × condition multipliers); speed 1.25 with a 0.8
    /// multiplier gives 1 s. Terrain is refreshed first as a side effect.
    /// </summary>
    protected virtual void RefreshAttackSpeed()
    {
        UpdateTerrainSpeedModificator();

        UnitConfig uConfig = UnitConfig.Get(Type);

        float mult = 1f;
        conditions.ForEach(c => { mult *= c.Value.GetAttackSpeedMultiplier(); });
        attackCooldown = 1f / (uConfig.GetFinalAtkSpeed(currentLevels) * mult);
        unitsAnimation.SetAttackDelay(attackCooldown);
    }

    protected virtual void BeforeSpawningBasicProjectile() {
    }

    /// <summary>
    /// Melee units always count as in range; ranged ones use an elliptical test with half a unit of
    /// slack beyond attackRange.
    /// </summary>
    private bool IsInRange(Vector2 position) {
        return !isRanged || SpecialMath.EllipticalCollision(unityPosition, position, attackRange + 0.5F);
    }

    /// <summary>
    /// Runs this unit's AfterDamageIsDealt hooks for a projectile hit, passing the unit or building
    /// body according to the target kind.
    /// </summary>
    public void OnProjectileHit(ATarget target) {
        if (target != null) {
            if (target.IsUnit) {
                conditions.ForEach(c => { c.Value.AfterDamageIsDealt(this, target.GetBody<Unit>()); });
            }
            else if (target.IsBuilding) {
                conditions.ForEach(c => { c.Value.AfterDamageIsDealt(this, target.GetBody<Building>()); });
            }
        }
    }

    protected virtual void CommonAttackCode(int dmgMod) {
        // Dead units and attacks whose target changed since AttackObject deal nothing.
        if (IsDead) return;

        if (targetCheck != target || targetBuildingCheck != targetBuilding) return;

        // Ranged units fire a projectile carrying dmgMod at the unit target, or at the building
        // when there is none; a destroyed target gets no projectile.
        if (isRanged && !alwaysMeleeAttack) {
            ATarget atarget;
            if (Target == null) {
                atarget = new TargetBuilding(TargetBuilding);
            }
            else {
                atarget = new TargetUnit(Target);
            }

            if (!atarget.IsDestroyed) {
				BeforeSpawningBasicProjectile();
				ProjectileManager.AddProjectile(new Projectile(this, atarget, dmgMod, unitSoundPlayer));
			}

        }
        else {
            unitSoundPlayer.PlayOnAttackPerform();
            if (Target != null) {
                // Hero talent and skill hooks see the damage before it is applied.
                if (this is HeroUnit) {
                    HeroUnit heroOwner = this as HeroUnit;
                    heroOwner.Hero.Talent.OnBasicDamageApply(heroOwner, Target, dmgMod);
                    heroOwner.Hero.Skill.OnBasicDamageApply(heroOwner, Target, dmgMod);
                }

                var flags = (this is HeroUnit) ? Unit.DAMAGE_SOURCE_FLAG.HERO : Unit.DAMAGE_SOURCE_FLAG.UNIT;

                // Damage is attributed to Master, so the victim's retaliation and condition hooks
                // see the master unit as attacker.
                Target.Hit(dmgMod, Master, flags);
                             
                // On a kill: friendly berserkers killing a hero add TASK8 progress; if the dead
                // unit was the home's target the home picks another, otherwise the unit resets
                // unless a hero order applies.
                if (Target.IsDead) {
                    if (
                        (this.type == Unit.UnitType.BERSERKER) &&
                        (Target.type == Unit.UnitType.HERO) && this.IsFriendly
                    ) {
                        TasksManager.IncreaseProgressIfContains(
                                TasksManager.TaskID.TASK8,
                            1);
                    }

                    if (myHome != null && Target == myHome.Target) {
                        myHome.FindTarget();
                    }
                    else {
                        if (!CheckOrder()) {
                            ResetAllTargets();
                        }
                    }
                }
                else {
                    unitSoundPlayer.PlayOnAttackHitUnit();
                }
                conditions.ForEach(c => { c.Value.AfterDamageIsDealt(this, Target); });
            }
            else if (TargetBuilding != null) {

                // Thieves get a thievery multiplier only against resource generators and storages,
                // adding TASK3 progress by the final amount when friendly; destroyers get a siege
                // multiplier against any building.
                if (Type == UnitType.THIEF) {
                    if (TargetBuilding.Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ||
                        TargetBuilding.Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE ||
                        TargetBuilding.Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR ||
                        TargetBuilding.Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE
                    ) {
                        dmgMod = UnitConfig.Get(UnitType.THIEF).ApplyThieveryMultiplier(dmgMod, currentLevels);

                        if (IsFriendly) {
                            TasksManager.IncreaseProgressIfContains(
                                TasksManager.TaskID.TASK3,
                                dmgMod
                            );
                        }
                    }
                }
                else if (Type != UnitType.HERO) {
                    switch (type) {
                        case UnitType.DESTROYER:
                            dmgMod = UnitConfig.Get(UnitType.DESTROYER).ApplySiegeMultiplier(dmgMod, currentLevels);
                            break;
                    }
                }



				// Records whether the building still stood before this blow, so TASK4 counts only
				// the blow that destroys a basic tower.
				bool shouldComplete = TargetBuilding.CurrentHealth > 0;

				TargetBuilding.CurrentHealth -= dmgMod;

                if (TargetBuilding.IsDestroyed) {
					if (
						(type == UnitType.DESTROYER) &&
						(TargetBuilding.Type == Building.BUILDING_TYPE.BASIC_TOWER) &&
						shouldComplete &&
						IsFriendly
					) 
					{
						TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK4, 1);
          }
                    ResetAllTargets();                 
                }
                unitSoundPlayer.PlayOnAttackHitBuilding();
                conditions.ForEach(c => { c.Value.AfterDamageIsDealt(this, TargetBuilding); });
            }
        }
    }

    /// <summary>
    /// Without an animation the spawn point falls back to the unit's centre.
    /// </summary>
    public Vector2 GetAttackSpawnPosition() {
        if (unitsAnimation == null) {
            return CenterPosition;
        }

        return unitsAnimation.GetAttackSpawnPosition(CenterPosition);
    }

    public bool IsGhost {
        get { return unitsAnimation.IsGhost; }
        set { 
            unitsAnimation.IsGhost = value;

            // Heroes forward the ghost state to their skill.
            if (this is HeroUnit) {
                (this as HeroUnit).Hero.Skill.OnIsGhostChange(value);
            }
        }
    }

    public virtual void HitBySpell(int dmg) {
        // Has no owner, so no attacker conditions, retargeting or witch handling apply.
        Hit(dmg, null, Unit.DAMAGE_SOURCE_FLAG.SPELL );
    }

    /// <summary>
    /// Hook called by Hit on the attacker; the base version returns the amount unchanged.
    /// </summary>
    public virtual int ProcessDamageDealtToUnit(int inputDamage, Unit targetUnit, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {
        return inputDamage;
    }


    /// <summary>
    /// Order: portal check, defender freeze chill, attacker flag changes, victim damage hooks,
    /// attacker adjustment, witch or retarget reaction, then the health change and one-time death
    /// handling.
    /// </summary>
    public virtual void Hit(int dmg, Unit dmgOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag) {

        // Once any unit has entered the portal, all damage and healing is ignored.
        if (UnitManager.Instance.AnyUnitEnteredPortal) {
            return;
        }

        // With the defenders' freeze magic active, positive unit, hero or tower damage chills
        // non-friendly units in Defence and friendly ones in PVE or Benchmark for 2 s.
        if(MagicManager.defendersSpellsActive && GameData.Magic.ContainsDefendersMagic(MagicManager.MAGIC_TYPE.FREEZE) && dmg > 0) {
            if (Main.gameplayType == GameplayType.Defence && !IsFriendly) {
                if (
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.UNIT) || 
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.HERO) || 
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.TOWER)
                ) {
                    ApplyCondition(new Conditions.Chill(2f, GameData.Magic.GetDefenderSpeedFreeze(), GameData.Magic.GetDefenderAttackSpeedFreeze())); 
                }
            }
            else if ((Main.gameplayType == GameplayType.PVE || Main.gameplayType == GameplayType.Benchmark) && IsFriendly) {
                if (
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.UNIT) ||
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.HERO) ||
                    SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.TOWER)
                ) {
                    ApplyCondition(new Conditions.Chill(2f, GameData.Magic.GetDefenderSpeedFreeze(), GameData.Magic.GetDefenderAttackSpeedFreeze()));
                }
            }   
        }

        // The attacker's conditions may rewrite the flags, and a BossUnit attacker adds BOSS.
        if (dmgOwner != null) {
            foreach (var kvp in dmgOwner.conditions) {
                kvp.Value.ModifyDamageDealtFlag(ref damageSourceFlag);
            }
            if (dmgOwner is BossUnit) damageSourceFlag |= DAMAGE_SOURCE_FLAG.BOSS;
        }


        // Healing (negative dmg) and TRUE_DAMAGE skip the victim's BeforeDamageIsTaken hooks.
        if (dmg > 0 && !SpecialMath.ContainsFlag(damageSourceFlag, DAMAGE_SOURCE_FLAG.TRUE_DAMAGE)) {
            conditions.ForEach(c => { dmg = c.Value.BeforeDamageIsTaken(dmg, this, dmgOwner, damageSourceFlag); });
        }

        // Forces the attacker to redo its range test on its next AttackObject call.
        if (dmgOwner != null)
            dmgOwner.ResetLastDataPosFinder();

		if (dmgOwner != null) {
			dmg = dmgOwner.ProcessDamageDealtToUnit(dmg, this, damageSourceFlag);
		}

        // A same-side witch on a full-health unit makes that unit reset its targets; on a damaged
        // one it sets MODE_NEED_HEAL and spawns the witch effect.
        if (dmgOwner != null && dmgOwner.IsFriendly == IsFriendly && dmgOwner.Type == UnitType.WITCH) {
            if (CurrentHealth == MaxHealth) {
                ResetAllTargets();
            }
            else {
                UnitHealBehavior = UNIT_HEAL_BEHAVIOR.MODE_NEED_HEAL;
                XffectElementScript xffect = XffectManager.GetXffect("FxPrefabs/xWitchSkill_Effect", XffectManager.XffectType.WITCH_SKILL_EFFECT);
                xffect.transform.position = new Vector3(unityPosition.x, unityPosition.y, -5f);
            }
        }
        else if (dmgOwner != null) {
            // An idle unit always considers retargeting; a busy one only when not searching, not
            // forced, and either not attacking or hitting a non-tower building as a non-thief.
            bool checkTarget = (Target == null && TargetBuilding == null);

            if (!checkTarget) {
                checkTarget = ((!isAttacking || (Target == null && Type != UnitType.THIEF && TargetBuilding.Type != Building.BUILDING_TYPE.BASIC_TOWER))
                            && !IsPathSearching && !forceAttack);
                // Fix - attack melee units to near ranged who hits him
                if (checkTarget && dmgOwner.isRanged) {

                    // Against a ranged attacker, switching happens only if the attacker is closer
                    // in squared cell distance than the current target; a unit target on an
                    // unwalkable cell keeps the earlier decision.
                    if (Target != null) {
                        if (Map.IsWalkable(Target.DataPosX, Target.DataPosY)) {
                            float distanceX = SpecialMath.DistanceSquared(new Vector2(DataPosX, DataPosY), new Vector2(Target.DataPosX, Target.DataPosY));
                            float distanceY = SpecialMath.DistanceSquared(new Vector2(DataPosX, DataPosY), new Vector2(dmgOwner.DataPosX, dmgOwner.DataPosY));
                            checkTarget = distanceX > distanceY;
                        }
                    }
                    else if (TargetBuilding != null) {
                        float distanceX = SpecialMath.DistanceSquared(new Vector2(DataPosX, DataPosY), TargetBuilding.SavedPosition);
                        float distanceY = SpecialMath.DistanceSquared(new Vector2(DataPosX, DataPosY), new Vector2(dmgOwner.DataPosX, dmgOwner.DataPosY));
                        checkTarget = distanceX > distanceY;
                    }
                }
            }

            if (checkTarget) {
                bool changeTarget = false;

                // Heroes outside MODE_ORDER switch when ranged or when the attacker stands on a
                // walkable, empty or destroyed building cell; other units switch to enemy
                // attackers unless they are being healed.
                if(!unitGoToPortal) {
                    if (Type == UnitType.HERO) {
                        HeroUnit hero = (HeroUnit)this;
                        if (hero.heroSpecialBehavior != HeroUnit.HERO_SPECIAL_BEHAVIOR.MODE_ORDER)
                            if (isRanged || Map.GetBuilding(dmgOwner.DataPosX, dmgOwner.DataPosY) == null || Map.IsWalkable(dmgOwner.DataPosX, dmgOwner.DataPosY) || Map.IsBuildingDestro(dmgOwner.DataPosX, dmgOwner.DataPosY))
                                changeTarget = true;
                    }
                    else if (dmgOwner.IsFriendly != IsFriendly && UnitHealBehavior != UNIT_HEAL_BEHAVIOR.MODE_HEALING) {
                        changeTarget = true;
                    }
                }

                if (changeTarget) {
                    // A unit with no home, or whose home already has a target, chases alone; an
                    // idle home sends its whole garrison after the attacker.
                    if (myHome == null || myHome.Target != null) {
                        ResetPath();
                        Target = dmgOwner;
                        TargetBuilding = null;
                        FindPathToTarget();
                        forceAttack = true;
                    }
                    //atack the same as a home
                    else if (myHome.Target == null) {

                        foreach (Unit u in myHome.GetUnitsList) {
                            u.ResetPath();
                            u.Target = dmgOwner;
                            u.TargetBuilding = null;
                            u.FindPathToTarget();
                            u.forceAttack = true;
                        }

                        forceAttack = true;
                    }
                }
            }
        }

        #region Damage
        // Negative dmg is healing and passes even for invulnerable units.
        var isHealing = dmg < 0;

		// TASK13 progress is added for every hit that reaches an invulnerable unit, healing
		// included.
		if (isInvunerable) {
			TasksManager.IncreaseProgressIfContains(
				TasksManager.TaskID.TASK13,
				1
			);
		}

		if (!isInvunerable || isHealing) {
            // Witch heals scale by healingBuffer ÷ Master.MaxHealth: max 1000, buffer 500 and dmg
            // -100 give ceil(-50) = -50, so health rises 50 and the buffer falls by 400 to 100,
            // with a floor of 50.
            if (isHealing && dmgOwner != null && dmgOwner.Type == UnitType.WITCH) {
                int healingAmount = Mathf.CeilToInt(((float)dmg) * healingBuffer / Master.MaxHealth);
                Master.CurrentHealth -= healingAmount;
                Master.SpawnHealingCombatText(-healingAmount);

                healingBuffer += HEALING_BUFFER_DEGENERATION * (float)dmg;
                if (healingBuffer < MINIMAL_HEALING_POWER * Master.MaxHealth)      // Minimal healing
                    healingBuffer = MINIMAL_HEALING_POWER * Master.MaxHealth;

                if (IsFriendly) {
					TasksManager.IncreaseProgressIfContains(
						TasksManager.TaskID.TASK5,
						1
					);
				}
            }
            else {
                // Other damage and heals apply in full; CurrentHealth clamps the result to
                // 0..MaxHealth.
                Master.CurrentHealth -= dmg;

                if (isHealing) {
                    Master.SpawnHealingCombatText(-dmg);
                }
            }
        }
        #endregion
        // A hero that can resurrect skips this block and leaves diedOnce false, so a later death
        // is still handled.
        if (Master.CurrentHealth == 0 && !diedOnce) {
            if (!(Master is HeroUnit) || !(Master as HeroUnit).CanResurrect) {
                diedOnce = true;

                UnitManager.Instance.CheckIfTeamGotHealer(Master.isFriendly);

                if (Master.unitSoundPlayer != null)
                    Master.unitSoundPlayer.PlayOnDeath();

                foreach (var kvp in conditions) {
                    kvp.Value.OnDeath(this);
                }
            }
        }
    }

    public void DevForbidResurrect() {
        canResurrect = false;
    }

    public void Heal(int life, float textScale = 1f, bool applyMultipliers = true) {
        // Only NATURAL (which CHURCH and PLAYER share) and MYSTIC sources heal; the amount is
        // scaled by healing-taken multipliers and rounded up, and the text shows the gain after
        // clamping, e.g. 50 at 980 of 1000 shows 20.
        if (SpawnSource == SPAWN_SOURCE.NATURAL || SpawnSource == SPAWN_SOURCE.MYSTIC) {
            float mult = 1f;
            if (applyMultipliers) {
                conditions.ForEach(c => { mult *= c.Value.GetHealingTakenMultiplier(); });
            }
            life = Mathf.CeilToInt(life * mult);

            int health = Master.CurrentHealth;
            Master.CurrentHealth += life;
            Master.SpawnHealingCombatText(Master.CurrentHealth - health, textScale);
        }
    }

    public float UpdateDepth() {
        float z_modifier = 0;
        // Live units that jump or fly get their depth lowered by Z_MOD_JUMP_OR_FLY.
        if (healthBar != null && IsAlive) {
            if (jumping || attackType == ATTACK_TYPE.FLYING) z_modifier = Z_MOD_JUMP_OR_FLY;
        }

        return UnityPositionToDepth(unityPosition, z_modifier);
    }

    public static float UnityPositionToDepth(Vector2 unityPosition, float z_modifier = 0f) {
        // With s = x + (MapHeight − y) in precise map coordinates, depth is ((s + 2) ÷ 2 × s +
        // (MapHeight − y)) × 0.1 + 200 − modifier; x 3 and MapHeight − y of 5 give s 8 and 204.5.
        Vector3 MapPos_Offset = Isometric.ScreenToMapPrecise(unityPosition.x, unityPosition.y);
        float x = MapPos_Offset.x;
        float y = (Map.MapHeight - MapPos_Offset.y);
        float slope_xy = x + y;
        return ((((slope_xy + 2) / 2) * slope_xy) + y) * 0.1f - z_modifier + 200f;
    }

    /// <summary>
    /// Encodes the step as bits: 1 when x decreases, 2 when it increases, 4 when y decreases, 8
    /// when it increases; both decreasing gives 5, Left with the diagonal factor. A zero step
    /// matches no case and leaves direction and directionalSlow as they were.
    /// </summary>
    protected void UpdateFacingDirection(Vector2 cwp) {
        int x = (int)cwp.x;
        int y = (int)cwp.y;
        int direction = 0;

        if (dataPosX > x) direction += 1;
        else if (dataPosX < x) direction += 2;

        if (dataPosY > y) direction += 4;
        else if (dataPosY < y) direction += 8;

        switch (direction) {
            case 1:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
                directionalSlow = 1f;
                break;
            case 2:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
                directionalSlow = 1F;
                break;
            case 4:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.TopLeft;
                directionalSlow = 1f;
                break;
            case 5:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.Left;
                directionalSlow = DIRECTIONAL_SPEED;
                break;
            case 6:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.Top;
                directionalSlow = DIRECTIONAL_SPEED;
                break;
            case 8:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
                directionalSlow = 1f;
                break;
            case 9:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.Front;
                directionalSlow = DIRECTIONAL_SPEED;
                break;
            case 10:
                unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.Right;
                directionalSlow = DIRECTIONAL_SPEED;
                break;
        }
    }

    public virtual void SetHome(BuildingHoldingUnits newHome) {
        // Draws a new 3 to 19 second barracks wait; non-heroes take the level of a Barracks home,
        // or 1 for any other home or none, and refresh their stats.
        myHome = newHome;
        waitInBarracks = RandomWaitTimeNearBarracks();

        if (Type != UnitType.HERO) {
            if (myHome != null && myHome is Barracks) {
                MyBarrackLevel = myHome.UpgradeLevel;
            }
            else {
                MyBarrackLevel = 1;
            }

            RefreshStats();
        }
    }

    public void SetBarrackLevel(int barrackLevel) {
        if (Type == UnitType.HERO) return;
        MyBarrackLevel = barrackLevel;

        RefreshStats();
    }

    public int GetBarracksLevel() {
        return MyBarrackLevel;
    }

    public void CopyBarrackLevel(Unit source) {
        // Heroes and a null source are ignored.
        if (Type == UnitType.HERO || source == null) return;

        MyBarrackLevel = source.MyBarrackLevel;

        RefreshStats();
    }

    protected int MyBarrackLevel = 1;

    /// <summary>
    /// Replaces the BarrackBuff with one for the current level and recomputes max health with
    /// HealthNerf and scaling, keeping the health fraction: 50 of 100 with a new max of 120 gives
    /// 60.
    /// </summary>
    protected virtual void RefreshStats() {
        RemoveCondition(ConditionType.BARRACK_BUFF);
        ApplyCondition(new Conditions.BarrackBuff(MyBarrackLevel));

        float beforeHp = (float)CurrentHealth / (float)MaxHealth;
        UnitConfig uConfig = UnitConfig.Get(Type);
        int hp = Mathf.CeilToInt(uConfig.GetFinalHealth(currentLevels, MyBarrackLevel) * HealthNerf);
        MaxHealth = ScalingManager.GetScaledUnitLife(hp, isFriendly);
        CurrentHealth = Mathf.CeilToInt(beforeHp * MaxHealth);
    }

    public float HealthNerf = 1f;

    public virtual void OnDestroy() {
        // Frees the unit's Astar path record and unregisters only the effects still parented to
        // it.
        Astar.RemovePath(pathStart, AttackType, isFriendly);

        if (myEffects != null) {
            foreach (XffectElementScript xffect in myEffects) {
                if (xffect.transform.parent == transform) {
                    XffectManager.Unregister(xffect);
                }
            }
            myEffects.Clear();
        }

        unitsAnimation = null;
    }

    protected float terrainSpeedModificator = 1f;

    private float prevSpeed = -1f;
    /// <summary>
    /// Stores the clamped multiplier, but the animation time scale takes the argument divided by
    /// the terrain factor, and is pushed only when that value changed since the last call.
    /// </summary>
    public virtual void SetMovementSpeedMultiplier(float speedIndex) {
        MovementSpeedMultiplier = speedIndex;

        speedIndex /= terrainSpeedModificator;
        if (prevSpeed == speedIndex) {
            return;
        }

        prevSpeed = speedIndex;

        if (unitsAnimation != null) {
            unitsAnimation.TimeScale = speedIndex;
        }
    }

    /// <summary>
    /// Only a non-flying unit with building speed modification on a building cell is slowed; the
    /// largest slow resistance from config or conditions lerps the factor toward 1, so factor 2
    /// with resistance 0.25 gives 1.75.
    /// </summary>
    protected void UpdateTerrainSpeedModificator() {
        terrainSpeedModificator = 1f;
        if (Map.IsBuilding(dataPosX, dataPosY) && buildingSpeedModifcation && AttackType != ATTACK_TYPE.FLYING) {
            terrainSpeedModificator = Map.GetBuildingMovementValue(dataPosX, dataPosY);
            float slowResistance = GetSlowResist();
            foreach (var kvp in conditions) {
                slowResistance = Mathf.Max(slowResistance, kvp.Value.GetSlowResistance());
            }
            terrainSpeedModificator = Mathf.Lerp(terrainSpeedModificator, 1f, slowResistance);
        }
    }

    public virtual void AddIce(GameObject _ice) {
        // The ice becomes a child just in front of the unit, so it moves with it.
        ice = _ice;
        ice.transform.parent = transform;
        ice.transform.localPosition = new Vector3(0, 0, -.0001f);
    }

    public virtual void RemoveIce() {
        if ((bool)ice)
            GameObject.Destroy(ice);
    }

    /// <summary>
    /// Requires a same-side healer to exist, heals not blocked and the cooldown expired;
    /// MODE_BREAK_HEALING is cleared to NONE before calling.
    /// </summary>
    protected virtual void CheckIfCanCallForHealer() {
        if (UnitManager.Instance.IsAnyHealerExist(IsFriendly) && UnitHealBehavior != UNIT_HEAL_BEHAVIOR.MODE_BLOCK_HEAL && TimeToCallAnotherHeal <= 0) {
            if(UnitHealBehavior == Unit.UNIT_HEAL_BEHAVIOR.MODE_BREAK_HEALING) {
                UnitHealBehavior = Unit.UNIT_HEAL_BEHAVIOR.NONE;
            }
            CallForHealer();
        }
    }

    protected void CallForHealer() {
        // Restarts the 2 second cooldown, then sends each returned witch that is alive, on the
        // ground, not this unit, and either not healing or allowed to switch, after this unit.
        TimeToCallAnotherHeal = 2f;
        List<Unit> units = new List<Unit>();
        units = UnitManager.Instance.GetSomeRandomUnitInRange(160, position, 6f, IsFriendly, UnitType.WITCH);
        foreach (Unit healer in units) {
            if (healer != this && !healer.IsDead && !healer.IsJumping) {
                if (healer.UnitHealBehavior != UNIT_HEAL_BEHAVIOR.MODE_HEALING || CheckIfHealerCanChangeTarget(healer)) {
                    healer.ResetPath();
                    healer.Target = this;
                    healer.UnitHealBehavior = UNIT_HEAL_BEHAVIOR.MODE_HEALING;
                    healer.FindPathToTarget();
                    
                }
            }
        }
    }
    /// <summary>
    /// No current target: switch. Non-hero to non-hero or hero to non-hero: keep. Non-hero to hero:
    /// switch. Hero to hero: switch only if the caller's level plus rarity bonus is higher, e.g. a
    /// level 8 LEGEND (28) beats a level 10 RARE (15).
    /// </summary>
    private bool CheckIfHealerCanChangeTarget(Unit healer) {
        bool result = false;
        if (healer.Target != null) {
            if (healer.Target.Type != UnitType.HERO && Type != UnitType.HERO)
                return false;
            if (healer.Target.Type != UnitType.HERO && Type == UnitType.HERO)
                return true;
            if (healer.Target.Type == UnitType.HERO && Type == UnitType.HERO) {
                HeroUnit hTarget = (HeroUnit)healer.Target;
                HeroUnit hSource = (HeroUnit)this;
                int coefficent1 = hTarget.Hero.Level + ExtraPointsForHeroPriorityHealing(hTarget.Hero.Rarity);
                int coefficent2 = hSource.Hero.Level + ExtraPointsForHeroPriorityHealing(hSource.Hero.Rarity);
                if (coefficent1 < coefficent2) {
                    result = true;
                }
            }
        }
        else {
            return true;
        }
        return result;
    }
    private int ExtraPointsForHeroPriorityHealing(Rarity hClass) {
        // Rarities without a case give 0.
        int result = 0;
        switch (hClass) {
            case Rarity.COMMON:
                result = 0;
                break;
            case Rarity.RARE:
                result = 5;
                break;
            case Rarity.EPIC:
                result = 10;
                break;
            case Rarity.LEGEND:
                result = 20;
                break;
        }
        return result;
    }

    protected bool useHealerStats;
    /// <summary>
    /// Only witches not heading to the portal change; a same-side target selects healing range and
    /// speed from UnitConfig, any other target or none selects attack range and speed.
    /// </summary>
    public void UseHealerStats() {
        if (Type != UnitType.WITCH) return;
        if (unitGoToPortal) return;
        useHealerStats = false;
        if (Target != null && Target.IsFriendly == IsFriendly) {
            useHealerStats = true;
        }
        if (!unitGoToPortal) {
            UnitConfig uConfig = UnitConfig.Get(Type);

            if (useHealerStats) {
                attackRange = uConfig.GetFinalHealingRange(currentLevels);
                attackCooldown = 1f / uConfig.GetFinalHealingSpeed(currentLevels);
                if (unitsAnimation != null) {
                    unitsAnimation.SetAttackDelay(attackCooldown);
                }
            }
            else {
                attackRange = uConfig.GetFinalRange(currentLevels);
                attackCooldown = 1f / uConfig.GetFinalAtkSpeed(currentLevels);
                if (unitsAnimation != null) {
                    unitsAnimation.SetAttackDelay(attackCooldown);
                }
            }

        }
        else {
            attackRange = 0;
        }
    }

    /// <summary>
    /// Without a home any healer counts as in range; otherwise the home decides.
    /// </summary>
    protected bool CheckHealer(Unit healer) {
        bool isInRange = false;
        if (myHome != null) {
            isInRange = myHome.FindTargetInRangeForHealer(this, healer);
        }
        else isInRange = true;

        return isInRange;
    }
    //*********************************COMBAT TEXT FOR HEAL BEGIN*********************************
    public float GetRealBarOffsetY() {
        // Scales the animation's bar offset by the object's y scale; 0 without an animation.
        if (unitsAnimation == null) {
            return 0F;
        }

        return unitsAnimation.BarOffsetY * this.gameObject.transform.localScale.y;
    }

    public void SpawnHealingCombatText(int healing, float scale = 1f) {
        // Suppressed until SetLevels marks the unit created.
        if (unitCreated) SpecialMath.SpawnFloatingCombatText(healing, unityPosition, GetRealBarOffsetY(), null, scale);
    }

    public void SpawnDamageCombatText(int damage, string customTag = null) {
        // Only heroes show damage text, and the amount is shown negated.
        if (unitCreated && this is HeroUnit) {
            SpecialMath.SpawnFloatingCombatText(- damage, unityPosition, GetRealBarOffsetY(), customTag);
        }
    }
    //*********************************COMBAT TEXT FOR HEAL END*********************************

    private Building CheckTargetBuildingForOrders(Building newTarget) {
        // Called only for heroes; in MODE_ORDER the ordered building wins over anything but a
        // wall.
        HeroUnit hero = (HeroUnit)this;
        if (hero.heroSpecialBehavior == HeroUnit.HERO_SPECIAL_BEHAVIOR.MODE_ORDER) {
            if (newTarget != null && newTarget.Type == Building.BUILDING_TYPE.WALL) {
                return newTarget;
            }

            return hero.targetBuildingOrder;
        }
        else {
            return newTarget;
        }
    }

    /// <summary>
    /// Any type without a case, HERO and UNKNOWN included, throws a UnityException; gs_id -1 keeps
    /// the default id.
    /// </summary>
    public static Unit Create(UnitType uType, int posX, int posY, int[] levels, bool isFriendly, int gs_id = -1, bool isGuildUnit = false)
    {
        Unit unit;
        switch (uType)
        {
            case UnitType.VIKING:
                unit = new Viking(posX, posY, isFriendly, levels);
                break;
            case UnitType.SHIELDMAIDEN:
                unit = new Shieldmaiden(posX, posY, isFriendly, levels);
                break;
            case UnitType.THIEF:
                unit = new Thief(posX, posY, isFriendly, levels);
                break;
            case UnitType.DESTROYER:
                unit = new Destroyer(posX, posY, isFriendly, levels);
                break;
            case UnitType.DRAGON:
                unit = new Dragon(posX, posY, isFriendly, levels);
                break;
            case UnitType.WITCH:
                unit = new Witch(posX, posY, isFriendly, levels);
                break;
            case UnitType.BERSERKER:
                unit = new Berserker(posX, posY, isFriendly, levels);
                break;
            case UnitType.VALKYRIE:
                unit = new Valkyrie(posX, posY, isFriendly, levels);
                break;
            default:
                throw new UnityException("Add to switch");
        }

        if(gs_id != -1)
        {
            unit.GS_UnitID = gs_id;
        }
        return unit.SetGuildUnit(isGuildUnit);
    }

    public virtual void AssignXffect(XffectElementScript xffect) {
        // Unmanaged effects are ignored; entries no longer parented to this unit are pruned from
        // the end backwards so removal does not shift unchecked indices.
        if (!xffect.useManager) {
            return;
        }

        if (myEffects == null) {
            myEffects = new List<XffectElementScript>();
        }

        // Clear detached xffects
        for (int i = myEffects.Count - 1; i >= 0; i--) {
            if (myEffects[i].transform.parent != transform) {
                myEffects.RemoveAt(i);
            }
        }

        myEffects.Add(xffect);
    }

    /// <summary>
    /// Serves both as the depth lift for jumping or flying and as the upper clamp of the speed and
    /// damage multipliers; JUMP_SPEED multiplies walking speed while jumping.
    /// </summary>
    public const float Z_MOD_JUMP_OR_FLY = 10f;
    protected const float JUMP_SPEED = 4f;

    protected virtual float GetSlowResist() {
        return UnitConfig.Get(Type).GetFinalSlowResist(currentLevels);
    }

    /// <summary>
    /// Types without a case, HERO included, target the closest object.
    /// </summary>
    public static TARGET_TYPE GetTargetType(UnitType unitType) {

        switch (unitType) {
            case UnitType.BERSERKER:
                return TARGET_TYPE.CLOSEST;
            case UnitType.DESTROYER:
                return TARGET_TYPE.DEFENSE;
            case UnitType.DRAGON:
                return TARGET_TYPE.CLOSEST;
            case UnitType.SHIELDMAIDEN:
                return TARGET_TYPE.CLOSEST;
            case UnitType.THIEF:
                return TARGET_TYPE.STORAGE;
            case UnitType.VALKYRIE:
                return TARGET_TYPE.CLOSEST;
            case UnitType.VIKING:
                return TARGET_TYPE.CLOSEST;
            case UnitType.WITCH:
                return TARGET_TYPE.FRIENDLY;
            default:
                return TARGET_TYPE.CLOSEST;
        }
    }

    public virtual List<Building> SpecialBuildingListTarget() {
        return CombatLogic.returnListEnemyBuilding();
    }

    public virtual bool IsAnyPrimaryTargetBuilding() {
        return false;
    }

    /// <summary>
    /// -1 never matches a real cell, so AttackObject redoes its range test next time, with
    /// canAttack cleared.
    /// </summary>
    private void ResetLastDataPosFinder() {
        dataPosXLastCheckRangeForTargetBuilding = -1;
        dataPosYLastCheckRangeForTargetBuilding = -1;
        canAttack = false;
    }

    protected float movementSpeedSlow = 1f;

    /// <summary>
    /// Scales witch heals on this unit relative to Master.MaxHealth; set to MaxHealth whenever
    /// MaxHealth is assigned.
    /// </summary>
    float healingBuffer;
    /// <summary>
    /// False during SetLevels' base stat load; gates both combat text methods.
    /// </summary>
    protected bool unitCreated;

    /// <summary>
    /// Left at -1 unless Create receives a gs_id.
    /// </summary>
    public int GS_UnitID = -1;
    public bool spawnGhostOnDeath = true;
}
