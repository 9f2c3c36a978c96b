/*
 * Drives the game's battle code through xUnit. The constructor builds the managers, a 40x40 map
 * and three unit configs. Each test then spawns TestUnits on tiles, advances time with Fight or
 * RunFrames, and asserts health, conditions, positions or what was sent to the server. Fight runs
 * the engine frame, then Update on only the units passed in, then the projectiles, so a unit left
 * out never acts by itself. Main.gameplayType and ScalingManager are static, so Dispose puts back
 * what tests change in them.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// Battles: units attacking and dying, projectiles, status effects, a tower barrage, an attack spell, enemy scaling.
public class BattleTests : GameTest
{
    // A unit as its prefab holds it (a body with a sound player and a 3D animation), without bars: the game's
    // prefab-free Unit constructor (HeroUnit's), then its stats from UnitConfig through SetLevels.
    sealed class TestUnit : Unit
    {
        /// <summary>
        /// Builds the unit in this order: sprite object, sound player, a child "Animation" object
        /// whose 3D animation carries the attack, health bar, side and stats, and last the
        /// UnitManager registration.
        /// </summary>
        public TestUnit(UnitType type, bool friendly) : base(type)
        {
            CreateFromTexture(type.ToString(), "Unit/" + type.ToString().ToLower());
            unitSoundPlayer = gameObject.AddComponent<UnitSoundPlayer>();
            // One empty array is shared by all four sound lists.
            unitSoundPlayer.SfxOnDeath = unitSoundPlayer.SfxOnAttackPerform = unitSoundPlayer.SfxOnAttackHitUnit = unitSoundPlayer.SfxOnRangedHitUnit = new AudioClip[0];
            GameObject body = new GameObject("Animation");
            body.transform.parent = transform;
            UnitsAnimation3D animation = body.AddComponent<UnitsAnimation3D>();
            animation.animator = body.AddComponent<Animator>();
            animation.objectToRotate = body;
            // Links the end of the attack animation to the unit's own PerformAttack.
            animation.OnAttackComplete = PerformAttack;
            unitsAnimation = animation;
            healthBar = new SimpleHealthBar(true, false);
            // isRanged comes from the UnitConfig entry that Config writes, so a type must be
            // configured before it is spawned; the dragon test calls Config first for this reason.
            isRanged = UnitConfig.Get(type).IsRanged;
            IsFriendlySetter = friendly;
            SetLevels(new int[4]);
            // Registered so that UnitManager's queries, such as the closest-enemy and healer
            // checks, can find the unit.
            UnitManager.Instance.Add(this);
        }

        // The attack animation's hit event, which Unity's Animator sends.
        public void AnimationHit()
        {
            ((UnitsAnimation3D)unitsAnimation).AnimationEvent_Hit();
        }
    }

    // What the battle scene and Main's constructor set up, and the unit configs the server's metadata gives.
    public BattleTests()
    {
        // Attack mode for the length of a test; Dispose sets it back to Village because the field
        // is static and shared by every test.
        Main.gameplayType = GameplayType.Attack;
        CheatDetectionManager.Reset();
        ElementManager.Create();
        ElementManager.Add("MiscFolder", new GameObject("MiscFolder"));
        TasksManager.CreateInstance();
        Map.CreateInstance(40, 40);
        AutoUpdater.Create();
        new GameObject("GlobalLock").AddComponent<GlobalLock>().Init();
        new GameObject("GUI").AddComponent<WindowManager>();
        UnitManager.CreateInstance();
        CombatLogic.CreateInstance();
        XffectManager.CreateInstance();
        ProjectileManager.CreateInstance();
        new GameObject("Astar").AddComponent<Astar>();
        UnitConfig.PostProcessData(new[] { 1f });
        // VIKING is melee (40 damage, 100 health, range 1.5), SHIELDMAIDEN is ranged (30, 80, 4)
        // and WITCH is ranged (10, 50, 3); the tests' expected healths are worked from these
        // numbers.
        Config(Unit.UnitType.VIKING, 40, 100, 1.5f, false);
        Config(Unit.UnitType.SHIELDMAIDEN, 30, 80, 4f, true);
        Config(Unit.UnitType.WITCH, 10, 50, 3f, true);
        RunFrames(1);
    }

    public override void Dispose()
    {
        // OnReset ends any scaling a test requested or left active, so the next test's enemies
        // start at their config stats.
        Main.gameplayType = GameplayType.Village;
        ScalingManager.OnReset();
        base.Dispose();
    }

    static void Config(Unit.UnitType type, int damage, int health, float range, bool ranged)
    {
        // One list object is shared by every per-level key, holding four entries of 0.1; numbers
        // are boxed the way the parsed metadata holds them: doubles for fractional keys and ints
        // for whole ones.
        List<object> levels = new List<object> { 0.1, 0.1, 0.1, 0.1 };
        UnitConfig.Set(type, new Dictionary<string, object> {
            { "AttackType", "GROUND" }, { "Upgrades", levels }, { "Slots", 1 }, { "RecruitTimeBase", 10 }, { "RecruitCostBase", 10 },
            { "RecruitCostPerLevel", levels }, { "ResearchTime", levels }, { "ResearchCost", levels },
            { "Damage", damage }, { "Health", health }, { "Movement", 1.0 }, { "AtkSpeed", 1.0 }, { "Range", range }, { "IsRanged", ranged } });
    }

    static TestUnit Spawn(Unit.UnitType type, bool friendly, int x = 10, int y = 10)
    {
        TestUnit unit = new TestUnit(type, friendly);
        // Tiles default to (10,10), where each test's attacker starts.
        unit.DataPosX = x;
        unit.DataPosY = y;
        return unit;
    }

    // The effect objects that the game's prefabs hold, in XffectManager's pool as the battle's preload leaves them.
    static void PoolEffect(XffectManager.XffectType type, int count = 1)
    {
        // Tests that play one effect type several times at once pool that many objects, such as
        // four for the barrage and two for the double chill.
        for (int i = 0; i < count; i++)
        {
            XffectElementScript effect = new GameObject(type.ToString()).AddComponent<XffectElementScript>();
            effect.type = type;
            effect.xffects = new Xft.XffectComponent[0];
            XffectManager.Unregister(effect);
        }
    }

    // Main's battle frames: the units, then the projectiles.
    static void Fight(int frames, float delta, params Unit[] units)
    {
        for (int i = 0; i < frames; i++)
        {
            // Each frame runs the engine frame first, then Update on the listed units only, then
            // projectiles; units left out, like most targets, stay put and never attack.
            EngineLoop.RunFrame(delta);
            foreach (Unit unit in units)
                unit.Update();
            ProjectileManager.Update();
        }
    }

    #region Attacks and death
    [Fact]
    public void MeleeUnitWalksToItsTargetAndHitsIt()
    {
        // The enemy stands four tiles east, beyond the 1.5 range, so the viking must walk before
        // it can attack.
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false, 14, 10);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, true);
        Vector3 start = viking.position;
        viking.Target = enemy;

        // Runs up to 60 frames of 0.1 s and stops as soon as the attack starts.
        for (int i = 0; i < 60 && !viking.IsAttacking; i++)
            Fight(1, 0.1f, viking);
        Assert.True(viking.IsAttacking);
        Assert.NotEqual(start, viking.position);

        // Damage is dealt on the animation's hit event, which nothing in the test loop sends, so
        // it is fired by hand.
        viking.AnimationHit();

        // Accepts 32 to 48 damage: the viking's 40, give or take a fifth.
        Assert.InRange(enemy.CurrentHealth, 100 - 48, 100 - 32);
        // After being hit, the enemy has the viking as its target.
        Assert.Same(viking, enemy.Target);
    }

    // A unit that has walked all its waypoints follows its target when it steps to another tile.
    [Fact]
    public void UnitWithNoWaypointsLeftFollowsItsTargetToAnotherTile()
    {
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false, 20, 10);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, true);
        viking.Target = enemy;
        // Reads the private path field by reflection. The loop runs until a path exists, and the
        // path is then swapped for an empty list, leaving the unit with no waypoints.
        System.Reflection.FieldInfo path = typeof(Unit).GetField("path", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        for (int i = 0; i < 30 && path.GetValue(viking) == null; i++)
            Fight(1, 0.1f, viking);
        path.SetValue(viking, new LinkedList<Vector2>());
        Vector3 before = viking.position;

        // The enemy steps one tile east. Since it is not passed to Fight, it moves only through
        // this assignment.
        enemy.DataPosX = 21;
        Fight(5, 0.1f, viking);

        Assert.NotEqual(before, viking.position);
    }

    // A tower's target: the enemy closest to the tile it asks about, among those in its range.
    [Fact]
    public void ClosestEnemyInRangeIsChosenOverANearerOneOutOfRange()
    {
        // The query passes inside's own position with a range of 1. outside is one tile from
        // (10,10) but far from that position, so the result must be inside.
        TestUnit outside = Spawn(Unit.UnitType.VIKING, false, 11, 10);
        TestUnit inside = Spawn(Unit.UnitType.VIKING, false, 20, 20);
        RunFrames(1);

        Assert.Same(inside, UnitManager.Instance.GetClosestNotFriendlyUnitInRange(10, 10, inside.position, 1f));
    }

    [Fact]
    public void RangedUnitsProjectileHurtsTheTargetWhenItArrives()
    {
        PoolEffect(XffectManager.XffectType.SPEAR_THROW);
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false, 13, 10);
        TestUnit maiden = Spawn(Unit.UnitType.SHIELDMAIDEN, true);
        maiden.Target = enemy;
        for (int i = 0; i < 30 && !maiden.IsAttacking; i++)
            Fight(1, 0.1f, maiden);

        // The spear leaves on the hit event, and health is still full right after because the
        // damage lands only when the projectile arrives.
        maiden.AnimationHit();
        Assert.Equal(100, enemy.CurrentHealth);

        // No units are passed, so these 30 frames of 0.05 s (1.5 s) only move the projectile.
        Fight(30, 0.05f);
        // Accepts 24 to 36 damage: the shieldmaiden's 30, give or take a fifth.
        Assert.InRange(enemy.CurrentHealth, 100 - 36, 100 - 24);
    }

    // A dragon's fireball burns the area where its target stood, even when the target died on the way.
    [Fact]
    public void DragonFireballOnADeadTargetBurnsAroundWhereItDied()
    {
        // The constructor gives DRAGON no config, so it gets one here before Spawn reads IsRanged.
        Config(Unit.UnitType.DRAGON, 40, 100, 4f, true);
        PoolEffect(XffectManager.XffectType.FIREBALL_DRAGON);
        PoolEffect(XffectManager.XffectType.FIRE_EFFECT_DRAGON);
        TestUnit target = Spawn(Unit.UnitType.VIKING, false, 13, 10);
        TestUnit neighbour = Spawn(Unit.UnitType.VIKING, false, 13, 11);
        TestUnit dragon = Spawn(Unit.UnitType.DRAGON, true);

        // The fireball is queued directly with 40 damage rather than through an attack, and its
        // target is then killed at once with a 1000 hit before the fireball lands.
        ProjectileManager.AddProjectile(new Projectile(dragon, new TargetUnit(target), 40, null));
        target.Hit(1000, null, Unit.DAMAGE_SOURCE_FLAG.UNIT);
        Fight(40, 0.05f);

        // neighbour is one tile from the dead target and was never hit directly, so any health it
        // lost came from the fire around the target.
        Assert.True(neighbour.CurrentHealth < 100);
    }

    [Fact]
    public void LethalHitsKillAndTheLastWitchLeavesHerTeamWithoutHealer()
    {
        TestUnit witch = Spawn(Unit.UnitType.WITCH, true);
        TestUnit other = Spawn(Unit.UnitType.WITCH, true);
        UnitManager.Instance.SetAnyHealerToLogic(true);

        // 80 damage against the witch's 50 health: health stops at 0, and the damage recorded as
        // taken is 50, the health she had, not 80.
        witch.Hit(80, null, Unit.DAMAGE_SOURCE_FLAG.UNIT);
        Assert.True(witch.IsDead);
        Assert.Equal(0, witch.CurrentHealth);
        Assert.Equal(50, witch.LastDamageTakenValue);
        // The second witch still lives, so the team keeps a healer.
        Assert.True(UnitManager.Instance.IsAnyHealerExist(true));

        // A 50 spell kills the second witch from full health, and she was the last healer.
        other.HitBySpell(50);
        Assert.True(other.IsDead);
        Assert.False(UnitManager.Instance.IsAnyHealerExist(true));
    }

    [Fact]
    public void InvulnerableUnitTakesNoDamage()
    {
        TestUnit viking = Spawn(Unit.UnitType.VIKING, true);
        viking.IsInvunerable = true;
        // TOWER damage is blocked while the flag is set; once it is cleared, the same 40 comes off
        // in full, leaving 60.
        viking.Hit(40, null, Unit.DAMAGE_SOURCE_FLAG.TOWER);
        Assert.Equal(100, viking.CurrentHealth);

        viking.IsInvunerable = false;
        viking.Hit(40, null, Unit.DAMAGE_SOURCE_FLAG.TOWER);
        Assert.Equal(60, viking.CurrentHealth);
    }
    #endregion

    #region Status effects
    [Fact]
    public void IgniteBurnsEachSecondThenEnds()
    {
        PoolEffect(XffectManager.XffectType.FIRE_EFFECT);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, false);
        // Ignite(3f, 10, null) is checked here as 3 s of 10 damage each second.
        viking.ApplyCondition(new Conditions.Ignite(3f, 10, null));

        // At 1.5 s one tick has landed, leaving 90.
        Fight(3, 0.5f, viking);
        Assert.Equal(90, viking.CurrentHealth);

        // At 4 s in all, three ticks have landed (70) and the condition is gone.
        Fight(5, 0.5f, viking);
        Assert.Equal(70, viking.CurrentHealth);
        Assert.False(viking.IsUnderCondition(ConditionType.IGNITE));
    }

    [Fact]
    public void IgniteAppliedAgainRestartsWithTheStrongerBurn()
    {
        PoolEffect(XffectManager.XffectType.FIRE_EFFECT);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, false);
        viking.ApplyCondition(new Conditions.Ignite(2f, 10, null));
        Fight(2, 0.5f, viking);

        // By 1 s one tick of 10 has landed. The weaker re-application restarts the burn but keeps
        // 10 a tick, so two more ticks give 100 - 10 - 20 = 70.
        viking.ApplyCondition(new Conditions.Ignite(2f, 5, null));
        Fight(10, 0.5f, viking);

        Assert.Equal(100 - 10 - 2 * 10, viking.CurrentHealth);
    }

    [Fact]
    public void WeaknessLowersDamageDealtAndDrainsHealthUntilItEnds()
    {
        PoolEffect(XffectManager.XffectType.UNDEAD_SKILL_EFFECT);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, false);
        viking.ApplyCondition(new Conditions.Weakness(2f, 0.5f, 0.1f));
        // The damage modifier falls to 16..24: half of 40, give or take a fifth.
        Assert.InRange(viking.GetDmgMod(), 16, 24);

        // 8 frames of 0.25 s cover the full 2 s: 20 health is lost, and the modifier returns to
        // the full 32..48.
        Fight(8, 0.25f, viking);

        Assert.Equal(80, viking.CurrentHealth);
        Assert.False(viking.IsUnderCondition(ConditionType.WEAKNESS));
        Assert.InRange(viking.GetDmgMod(), 32, 48);
    }

    [Fact]
    public void ThornsAbsorbPartOfTheDamageButNotTrueDamage()
    {
        PoolEffect(XffectManager.XffectType.MAGNI_SKILL);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, true);
        viking.ApplyCondition(new Conditions.Thorns(5f, 0.4f, 1f, null));
        Fight(1, 0.1f, viking);

        // Of a 50 UNIT hit, only 30 is taken (40% absorbed, leaving 70); TRUE_DAMAGE then goes
        // through whole: 70 - 50 = 20.
        viking.Hit(50, null, Unit.DAMAGE_SOURCE_FLAG.UNIT);
        Assert.Equal(70, viking.CurrentHealth);

        viking.Hit(50, null, Unit.DAMAGE_SOURCE_FLAG.TRUE_DAMAGE);
        Assert.Equal(20, viking.CurrentHealth);
    }

    [Fact]
    public void ChillSlowsTheStrongerOfTwoThenWearsOff()
    {
        // Two ICEBALL_HIT effects are pooled, one for each Chill.
        PoolEffect(XffectManager.XffectType.ICEBALL_HIT, 2);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, false);
        float speed = viking.MovementSpeed;

        viking.ApplyCondition(new Conditions.Chill(1f, 0.5f, 0.5f));
        viking.ApplyCondition(new Conditions.Chill(1f, 0.8f, 0.8f));
        Fight(2, 0.25f, viking);
        // After 0.5 s the speed is half: the 0.5 chill, the stronger slow, wins over 0.8.
        Assert.Equal(speed * 0.5f, viking.MovementSpeed, 4);

        // At 1.25 s both 1 s chills are over and speed is back to full.
        Fight(3, 0.25f, viking);
        Assert.Equal(speed, viking.MovementSpeed, 4);
    }

    [Fact]
    public void StunnedUnitStandsStillUntilTheStunEnds()
    {
        PoolEffect(XffectManager.XffectType.STUN_EFFECT);
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false, 16, 10);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, true);
        viking.Target = enemy;
        viking.ApplyCondition(new Conditions.Stun(1f));
        Vector3 start = viking.position;

        // At 0.9 s the unit is still inside the 1 s stun, so it has not moved although its target
        // is 6 tiles away.
        Fight(9, 0.1f, viking);
        Assert.Equal(start, viking.position);

        // By 1.9 s the stun has ended and the unit has walked.
        Fight(10, 0.1f, viking);
        Assert.NotEqual(start, viking.position);
    }

    // A charge that runs out before reaching its target waits for its cooldown before the next one.
    [Fact]
    public void ChargeThatRunsOutWaitsForItsCooldown()
    {
        // Sides are swapped here: the charging viking is the enemy and its target is the friendly
        // one.
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, true, 16, 10);
        TestUnit viking = Spawn(Unit.UnitType.VIKING, false);
        viking.Target = enemy;
        Conditions.Charge charge = new Conditions.Charge(0.25f, 5f, 0.01f, 100f, 0f);
        viking.ApplyCondition(charge);
        bool charged = false, ended = false, chargedAgain = false;

        for (int i = 0; i < 20; i++)
        {
            Fight(1, 0.1f, viking);
            // A speed multiplier above 1 means the charge is running. Over 20 frames of 0.1 s, the
            // flags record a first charge, its end, and any charge after that end.
            bool charging = charge.GetMovementSpeedMultiplier() > 1;
            chargedAgain |= charging && ended;
            ended |= charged && !charging;
            charged |= charging;
        }

        Assert.True(ended);
        Assert.False(chargedAgain);
    }
    #endregion

    #region Tower barrage, spells and scaling
    [Fact]
    public void TowerBarrageShootsArrowsAtTheUnitForItsDuration()
    {
        PoolEffect(XffectManager.XffectType.ARROW_BARRAGE, 4);
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false, 14, 10);
        GameObject tower = new GameObject("TowerBarrage");
        TowerBarragePickup barrage = tower.AddComponent<TowerBarragePickup>();
        barrage.allTiles = new BuildingTileProperties[0];
        barrage.renderers = new SpriteRenderer[0];
        barrage.spawnPoint = tower.transform;

        // It is followed by 5 s of frames with no units, so the enemy stands still under the
        // arrows.
        barrage.SetUpTowerBarrage(enemy, 10, 0.5f, 2f);
        Fight(50, 0.1f);

        // Three arrows of 10 land. The tower check uses Unity's ==, which counts a destroyed
        // object as null.
        Assert.Equal(100 - 3 * 10, enemy.CurrentHealth);
        Assert.True(tower == null);
    }

    // A spell of SpellHealth's kind cast over a position: its object as the prefab holds it (a 2x2 area, its sound player), shown.
    static GameObject CastSpellHealth(MagicManager.MAGIC_TYPE type, SpellItem.SpellTarget target, Vector3 position, MagicLevelConfig level)
    {
        GameObject spellObject = new GameObject("Spell" + type);
        // The object is kept inactive while components are added and set, then activated, so the
        // spell's startup finds its type, target and levels already in place.
        spellObject.SetActive(false);
        // z is flattened to 0 for the 2D collider.
        spellObject.transform.position = new Vector3(position.x, position.y, 0f);
        spellObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        MagicSoundPlayer sound = spellObject.AddComponent<MagicSoundPlayer>();
        sound.SfxArrowsHit = sound.SfxHealingHit = new AudioClip[0];
        SpellHealth spell = spellObject.AddComponent<SpellHealth>();
        spell.magicType = type;
        spell.spellTarget = target;
        spell.LoadSpells(new[] { level });
        spellObject.SetActive(true);
        return spellObject;
    }

    [Fact]
    public void BallistaSpellHurtsTheEnemiesInItsAreaEachHalfSecond()
    {
        TestUnit inside = Spawn(Unit.UnitType.VIKING, false, 10, 10);
        TestUnit outside = Spawn(Unit.UnitType.VIKING, false, 20, 10);
        TestUnit friend = Spawn(Unit.UnitType.VIKING, true, 10, 10);
        // An effect of -10 plus a secondaryEffect of -5 gives 15 damage per tick.
        GameObject spellObject = CastSpellHealth(MagicManager.MAGIC_TYPE.BALLISTA, SpellItem.SpellTarget.enemy, inside.position, new MagicLevelConfig { effect = -10, secondaryEffect = -5 });

        // 1.5 s in frames of 0.25 s.
        RunFrames(6, 0.25f);

        // inside takes two ticks of 15. outside, ten tiles away, is untouched, and so is friend on
        // the same tile because the spell targets enemies; the spell object is destroyed by the
        // end.
        Assert.Equal(100 - 2 * 15, inside.CurrentHealth);
        Assert.Equal(100, outside.CurrentHealth);
        Assert.Equal(100, friend.CurrentHealth);
        Assert.True(spellObject == null);
    }

    // The healing spell heals the friends in its area by its level's amount each half second.
    [Fact]
    public void HealingSpellHealsTheFriendsInItsAreaByItsLevelsAmount()
    {
        TestUnit friend = Spawn(Unit.UnitType.VIKING, true);
        // TRUE_DAMAGE leaves 50 of 100 health.
        friend.Hit(50, null, Unit.DAMAGE_SOURCE_FLAG.TRUE_DAMAGE);
        CastSpellHealth(MagicManager.MAGIC_TYPE.HEALING, SpellItem.SpellTarget.friendly, friend.position, new MagicLevelConfig { effect = 10, secondaryEffect = 0 });

        // After 0.5 s one heal of 10 has landed, giving 60.
        RunFrames(2, 0.25f);

        Assert.Equal(60, friend.CurrentHealth);
    }

    [Fact]
    public void MightScalingGrowsEnemiesOnlyAndEndsWithTheNextScene()
    {
        // Scaling takes effect at the next OnReset, called here at once. 150 works as a
        // percentage: enemies get 150 health and 60 damage instead of 100 and 40.
        ScalingManager.RequestScalingOnNextReset(150);
        ScalingManager.OnReset();
        TestUnit enemy = Spawn(Unit.UnitType.VIKING, false);
        TestUnit friend = Spawn(Unit.UnitType.VIKING, true);

        Assert.Equal(150, enemy.MaxHealth);
        Assert.Equal(60, enemy.Damage);
        Assert.Equal(100, friend.MaxHealth);
        Assert.Equal(40, friend.Damage);

        // A second reset with no new request ends the scaling.
        ScalingManager.OnReset();
        Assert.Equal(100, Spawn(Unit.UnitType.VIKING, false).MaxHealth);
    }
    #endregion

    #region Battle end
    // The summary window (as its prefab holds it) sends the battle's result through GS_Events once the player is logged in.
    SummaryWindow FinishAttack(string answer)
    {
        new GameObject("GlobalController").AddComponent<GlobalController>();
        RunFrames(3, 1f);
        GameObject window = new GameObject("SummaryWindow");
        // The window is inactive when it is registered under its window-type key and given its
        // SummaryWindow.
        window.SetActive(false);
        ElementManager.Add("WindowType." + WindowType.SUMMARY, window);
        SummaryWindow summary = window.AddComponent<SummaryWindow>();
        // Canned server reply for the FINISH_COMBAT event; each test passes its own JSON.
        GameSparksServer.SetAnswer("FINISH_COMBAT", answer);
        LockItem shield = GlobalLock.Create();
        shield.minimalTime = 0f;

        // Per the assertions below: "P2" becomes TargetID, "RANDOM" becomes AttackType, false
        // becomes a Victory of 0, 0.75 becomes Percent, {3,4} becomes Heroes and {4} becomes DH.
        // The 0.5 and 0.25 are not checked.
        GS_Events.RequestEvent(GS_Events.FinishCombat, "P2", 0.5f, 0.25f, "RANDOM", false, 0.75f, new[] { 3, 4 }, shield, new List<int> { 4 });
        RunFrames(4, 1f);
        return summary;
    }

    [Fact]
    public void LostAttackSendsItsResultAndTheRewardsComeBack()
    {
        SummaryWindow summary = FinishAttack("{\"DATA\":{\"Success\":{\"XP\":120,\"Primary\":500,\"Secondary\":300,\"Trophies\":12}}}");

        // Exactly one FINISH_COMBAT request must have been sent.
        GSData sent = GameSparksServer.Requests.Single(r => r.GetString("eventKey") == "FINISH_COMBAT");
        Assert.Equal("P2", sent.GetString("TargetID"));
        Assert.Equal("RANDOM", sent.GetString("AttackType"));
        Assert.Equal(0, sent.GetInt("Victory"));
        Assert.Equal(0.75, sent.GetDouble("Percent").Value, 4);
        // The hero lists arrive as strings.
        Assert.Equal(new[] { "3", "4" }, sent.GetStringList("Heroes"));
        Assert.Equal(new[] { "4" }, sent.GetStringList("DH"));
        // The reply's XP, Primary and Trophies end up on the window; Secondary is not checked.
        Assert.Equal(120, summary.xp);
        Assert.Equal(500, summary.primary);
        Assert.Equal(12, summary.trophies);
    }

    [Fact]
    public void BannedPlayerIsSentOutOfTheGameAtTheBattlesEnd()
    {
        SummaryWindow summary = FinishAttack("{\"DATA\":{\"Success\":{\"IsBanned\":true,\"XP\":120}}}");

        // IsBanned in the reply asks the engine loop to quit, and the reply's 120 XP is not put on
        // the window.
        Assert.True(EngineLoop.QuitRequested);
        Assert.Equal(0, summary.xp);
    }

    // A defense wave's hero without a talent draws one at random; a stored legacy talent is remapped to a current one.
    [Fact]
    public void DrawnAndRemappedTalentsAreNeverDisabled()
    {
        HeroManager.CreateInstance();
        // The talents' levels as the server's metadata gives them, one value for each key that a talent reads.
        var levels = new[] { "BonusXP", "BonusDamage", "BonusHealth", "HealthPercent", "SlowResist", "BonusSpeed", "BonusAtkSpeed", "BonusEnergy", "SpeedSlow", "AreaDamage", "ProcChance" }
            .ToDictionary(key => key, key => (object)new object[] { 1 });
        // Every TalentType gets the same levels dictionary, so any type drawn has data for each
        // key.
        foreach (TalentType type in System.Enum.GetValues(typeof(TalentType)))
            TalentConfig.Set(type, levels);
        // None of 200 random draws, and none of the legacy values passed through Create, may give
        // DISABLED.
        for (int i = 0; i < 200; i++)
            Assert.NotEqual(TalentType.DISABLED, Talent.CreateRandom().Type);
        foreach (int legacy in System.Enum.GetValues(typeof(LegacyTalentType)))
            Assert.NotEqual(TalentType.DISABLED, Talent.Create(legacy).Type);
    }
    #endregion
}
