/*
 * Moves one shot from a spawn point toward a target, steering it every frame, then applies damage,
 * sounds, effects and callbacks when it arrives. There are three kinds of shot: one fired by a
 * unit or hero, whose trail, arc and damage flags depend on the creator's type; one fired by a
 * tower, which has no creator; and a visual-only shot between two points, which reports its end
 * through a callback. Update calls Rotate to recompute the velocity and flight progress, moves the
 * element, and calls HitTarget once the progress reaches 1. HitTarget clears IsActive, and
 * ProjectileManager watches that flag to unregister the trail and destroy the shot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Projectile : Element
{
    /// <summary>
    /// Set true by every constructor and false only in HitTarget; the manager removes the
    /// projectile once this is false.
    /// </summary>
    public bool IsActive { get; private set; }
    protected float baseSpeed;
    protected Unit creator;
    protected BuildingPrefab creatorTower;
    protected Vector2 spawnPosition;
    protected ATarget target;
    protected int damage;
    protected bool useParabola;
    /// <summary>
    /// Trail effect parented to this element's transform; AddTrail replaces it, and
    /// UnregisterXffect releases it.
    /// </summary>
    protected XffectElementScript trail;
    /// <summary>
    /// When null, HitTarget spawns no impact effect; only some creator types set it.
    /// </summary>
    protected string onDestroyEffectPath;
    protected XffectManager.XffectType onDestroyEffectType;
    private ProjectileDelegate onHit;
    private ProjectileDelegate onHitDestroyed;
    private Vector2 speed;
    /// <summary>
    /// Target point used by the last Rotate; HitTargetAOE places the dragon fire effect here.
    /// </summary>
    private Vector2 fxPos;
    /// <summary>
    /// Squared distance travelled divided by squared total distance, so reaching half the way gives
    /// 0.25; a value of 1 or more means arrival.
    /// </summary>
    private float flightprogress;
    /// <summary>
    /// For building targets this keeps the random offset chosen at construction, because Rotate
    /// refreshes it only for live unit targets.
    /// </summary>
    private Vector2 targetPosition;
    private UnitSoundPlayer unitSoundPlayer;
    private BuildingSoundsPlayer buildingSoundsPlayer;
    /// <summary>
    /// Flags passed to every Hit call; HitTargetAOE adds AREA_OF_EFFECT to them for splash hits.
    /// </summary>
    private Unit.DAMAGE_SOURCE_FLAG damageSource;
    private bool isSkill;
    /// <summary>
    /// Set only by the visual-only constructor; HitTarget calls it last.
    /// </summary>
    private SimpleDelegate onArrowLifeEnd;


    //Normalna strzała jednostkowa
    public Projectile(Unit creator, ATarget target, int damage, UnitSoundPlayer unitSoundPlayer, bool loadEffect = true, bool isSkill = false, ProjectileDelegate onHit = null, HeroType? creatorHeroType = null, ProjectileDelegate onHitDestroyed = null):base(true)
    {
        this.unitSoundPlayer = unitSoundPlayer;
        this.isSkill = isSkill;

        this.IsActive = true;
        this.creator = creator;
        this.creatorTower = null;
        this.spawnPosition = creator.GetAttackSpawnPosition();
        this.Position = creator.position;
        this.target = target;
        this.damage = damage;
        this.onHit = onHit;
        this.onHitDestroyed = onHitDestroyed;

        if (useParabola)
            baseSpeed = 8;
        else
            baseSpeed = 5;

        // Building targets get a random offset of up to ±0.64 on x and ±0.48 on y, so repeated
        // shots spread across the building instead of hitting one point.
        targetPosition = target.GetCenterPosition;

        if(target.IsBuilding)
            targetPosition = new Vector2(targetPosition.x + UnityEngine.Random.Range(-0.64f, 0.64f), targetPosition.y + UnityEngine.Random.Range(-0.48f, 0.48f));

        // With loadEffect false, no trail is created and damageSource keeps its default value.
        if (!loadEffect) return;

        // Base flags for unit shots; the DRAGON case adds AREA_OF_EFFECT, and the HERO case
        // replaces them with PROJECTILE | HERO.
        damageSource = Unit.DAMAGE_SOURCE_FLAG.PROJECTILE | Unit.DAMAGE_SOURCE_FLAG.SINGLE_TARGET;

        switch (creator.Type)
        {
            case Unit.UnitType.SHIELDMAIDEN:
                useParabola = true;
                AddTrail("FxPrefabs/xSpearThrow", XffectManager.XffectType.SPEAR_THROW);
                break;
            case Unit.UnitType.DRAGON:
                useParabola = false;
                AddTrail("FxPrefabs/xFireballDragon", XffectManager.XffectType.FIREBALL_DRAGON);
                damageSource |= Unit.DAMAGE_SOURCE_FLAG.AREA_OF_EFFECT;
                break;
            case Unit.UnitType.WITCH:
                useParabola = false;
                AddTrail("FxPrefabs/xWitchSkill_Missille", XffectManager.XffectType.WITCH_MISSILE);
                break;
            case Unit.UnitType.VALKYRIE:
                useParabola = false;
                AddTrail("FxPrefabs/xValkAttack", XffectManager.XffectType.VALKYRIE_ATK);
                onDestroyEffectPath = "FxPrefabs/xValkAttackHit";
                onDestroyEffectType = XffectManager.XffectType.VALKYRIE_ATK_HIT;
                break;

            case Unit.UnitType.HERO:
                damageSource = Unit.DAMAGE_SOURCE_FLAG.PROJECTILE | Unit.DAMAGE_SOURCE_FLAG.HERO;
                // A hero type passed by the caller takes priority; otherwise the creator is cast
                // to HeroUnit to read its own type.
                if (!creatorHeroType.HasValue)
                    creatorHeroType = ((HeroUnit)creator).HeroType;
                switch (creatorHeroType.Value)
                {
                    case HeroType.DARKANGEL:
                        useParabola = false;
                        AddTrail("FxPrefabs/xDarkAngelAttack", XffectManager.XffectType.DARK_ANGEL_ATTACK);
                        break;
                    case HeroType.FORSETI:
                        useParabola = false;
                        AddTrail("FxPrefabs/xIceball", XffectManager.XffectType.ICEBALL);
                        onDestroyEffectPath = "FxPrefabs/xIceBallHit";
                        onDestroyEffectType = XffectManager.XffectType.ICEBALL_HIT;
                        // FORSETI and the archer heroes mark only their skill shots as area
                        // damage; their basic attacks stay single-target.
                        if (isSkill)
                            damageSource |= Unit.DAMAGE_SOURCE_FLAG.AREA_OF_EFFECT;
                        break;
                    case HeroType.SORCERER:
                        useParabola = false;
                        AddTrail("FxPrefabs/xSorcererAttack", XffectManager.XffectType.SORCERER_ATTACK);
                        break; 
                    case HeroType.FIREARCHER:
                    case HeroType.FROSTARCHER:
                        useParabola = true;
                        AddTrail("FxPrefabs/xArrowTrail", XffectManager.XffectType.ARROW);
                        if (isSkill)
                            damageSource |= Unit.DAMAGE_SOURCE_FLAG.AREA_OF_EFFECT;
                        break;
                    case HeroType.HEL:
                        useParabola = false;
                        AddTrail("FxPrefabs/xHelAttack", XffectManager.XffectType.HEL_ATTACK);
                        break;
                    case HeroType.MYSTIC:
                        useParabola = false;
                        AddTrail("FxPrefabs/xMysticAttack", XffectManager.XffectType.MYSTIC_ATTACK);
                        break;
                    case HeroType.FREYA:
                        if (isSkill)
                        {
                            useParabola = false;
                            AddTrail("FxPrefabs/xFreyaSkill", XffectManager.XffectType.FREYA_SKILL);
                        }
                        else
                        {
                            useParabola = false;
                            AddTrail("FxPrefabs/xFreyaAttack", XffectManager.XffectType.FREYA_ATTACK);

                        }
                        break;
                        case HeroType.URD:
                                useParabola = false;
                                AddTrail("FxPrefabs/xUrdAttack", XffectManager.XffectType.URD_ATTACK);
                                onDestroyEffectPath = "FxPrefabs/UrdHit";
                                onDestroyEffectType = XffectManager.XffectType.URD_HIT;
                            break;
                        case HeroType.IGNIS:
                            useParabola = false;
                            AddTrail("FxPrefabs/IgnisAttack", XffectManager.XffectType.IGNIS_ATTACK);
                            break;
                        case HeroType.DELLING:
                            useParabola = false;
                            AddTrail("FxPrefabs/DellingProjectile", XffectManager.XffectType.DELLING_PROJECTILE);
                            break;
                    case HeroType.ODIN:
                            useParabola = false;
                            AddTrail("FxPrefabs/OdinAttack", XffectManager.XffectType.ODIN_PROJECTILE);
                            break;
                    default:
                        useParabola = true;
                        AddTrail("FxPrefabs/xArrowTrail", XffectManager.XffectType.ARROW);
                        Log.Msg("There is no projectile effect for " + ((HeroUnit)creator).HeroType.ToString());
                        break;
                }
                break;
            // Any unit type without its own case falls back to an arcing arrow trail and logs the
            // missing mapping.
            default:
                useParabola = true;
                AddTrail("FxPrefabs/xArrowTrail", XffectManager.XffectType.ARROW);
                Log.Msg("There is no projectile effect for " + creator.Type.ToString());
                break;
        }
    }

    //Z WIEŻY
    public Projectile(Vector3 spawnPosition, BuildingSoundsPlayer buildingSoundsPlayer, ATarget target, int damage):base(true)
    {
        // A tower shot has no creator, so HitTarget skips the creator-based follow-ups and the
        // onHit callbacks, and it plays impact sounds through buildingSoundsPlayer.
        this.IsActive = true;
        this.buildingSoundsPlayer = buildingSoundsPlayer;
        this.unitSoundPlayer = null;
        this.creator = null;
        this.spawnPosition = spawnPosition;
        this.Position = spawnPosition;
        this.target = target;
        this.damage = damage;

        this.useParabola = true;

        AddTrail("FxPrefabs/xArrowTower", XffectManager.XffectType.ARROW);
        baseSpeed = 8;

        // Unlike unit shots, tower shots aim at the exact building or unit centre with no random
        // offset.
        targetPosition = target.GetCenterPosition;

        damageSource = Unit.DAMAGE_SOURCE_FLAG.PROJECTILE | Unit.DAMAGE_SOURCE_FLAG.BUILDING;
    }

    /// <summary>
    /// A visual-only shot has no target and deals no damage; HitTarget only spawns effects and then
    /// calls onArrowLifeEnd.
    /// </summary>
    public Projectile(Vector2 positionFrom, Vector2 positionTo, bool useParabola, string arrowPrefab, XffectManager.XffectType xffectType, float trailScale, float projectileSpeed, SimpleDelegate onArrowLifeEnd)
        :base(true)
    {
        this.IsActive = true;

        this.spawnPosition = positionFrom;
        this.Position = positionFrom;
        this.onArrowLifeEnd = onArrowLifeEnd;
        this.useParabola = useParabola;
        this.baseSpeed = projectileSpeed;

        this.targetPosition = positionTo;

        AddTrail(arrowPrefab, xffectType);
        // The scale must be set after AddTrail, because AddTrail resets the trail's local scale to
        // one.
        trail.transform.localScale = new Vector3(trailScale, trailScale, 1);
    }

    protected void AddTrail(string resourcePath, XffectManager.XffectType type)
    {
        // Destroys any earlier trail so that calling this twice leaves a single effect attached.
        if (trail != null)
            GameObject.Destroy(trail);
    
        // Passing this element's transform parents the effect to the projectile; the zeroed local
        // position and unit scale then keep it centred as the projectile moves.
        trail = XffectManager.GetXffect(resourcePath, type, this.GetTransform);
        trail.transform.localPosition = StaticDefinition.Vector3Zero;
        trail.transform.localScale = StaticDefinition.Vector3One;
    }

    public Vector2 SpawnPosition{
        get{
            return spawnPosition;
        }
    }

    /// <summary>
    /// Rebuilds the velocity from scratch every frame: a vector of length baseSpeed on x, turned by
    /// the aim angle plus any arc adjustment.
    /// </summary>
    private void Rotate()
    {
        speed = new Vector2(baseSpeed, 0);
        // Live unit targets are re-aimed each frame; buildings and destroyed targets keep the last
        // targetPosition.
        if(target != null && !target.IsDestroyed && !target.IsBuilding)
            targetPosition = target.GetCenterPosition;

        fxPos = targetPosition;
        // The angle is always measured from spawnPosition, not from the current position, so the
        // base heading is the straight line from spawn to target.
        float angle = SpecialMath.GetAngleBetweenTwoPoints(spawnPosition, targetPosition);
        float currRange = SpecialMath.Distance(spawnPosition.x, X);
        float currHeight = SpecialMath.Distance(spawnPosition.y, Y);
        float targetDistance = SpecialMath.Distance(targetPosition.x, spawnPosition.x);
        float targetDistance2 = SpecialMath.Distance(targetPosition.y, spawnPosition.y);
        float targetDistance3 = targetDistance * targetDistance + targetDistance2 * targetDistance2;
        // When the spawn point and target coincide, the total distance is zero; progress is forced
        // to 1 so the shot hits on the next check instead of dividing by zero.
        if (targetDistance3 == 0f)
            flightprogress = 1;
        else
            flightprogress = (currRange * currRange + currHeight * currHeight) / targetDistance3;

        // sin(angle + π/2) equals cos(angle), so the arc bends mostly on horizontal shots. For
        // angle 0, it starts about 0.79 rad upward at progress 0, is flat at 0.33, and turns 0.8
        // rad downward at progress 1.
        if (useParabola)
        {
            if (flightprogress <= 0.33f)
            {
                angle += 0.8f * Mathf.Sin(angle + 1.57079637050629f) * (0.33f - flightprogress) * 3f;
            }
            else
            {
                angle -= 0.8f * Mathf.Sin(angle + 1.57079637050629f) * (flightprogress - 0.33f) / 0.67f;
            }
        }

        speed = SpecialMath.RotateVector(speed, angle);

        if (trail != null)
            trail.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Mathf.Rad2Deg * angle));
    }

    /// <summary>
    /// Oblicza pocisk.
    /// </summary>
    public void Update()
    {
        if (IsActive)
        {
            // Rotate runs before the move, so the flightprogress tested below was measured at the
            // position before this frame's step.
            Rotate();
            X += speed.x * Time.deltaTime;
            Y += speed.y * Time.deltaTime;
            if (flightprogress >= 1)
                HitTarget();
        }
    }

    /// <summary>
    /// Clearing IsActive first ensures the manager drops the shot after this frame, even if an
    /// effect or callback below throws.
    /// </summary>
    public virtual void HitTarget()
    {
        IsActive = false;
        Vector2 targetPos = target != null ? target.GetPosition : new Vector2();

        if (target != null && !target.IsDestroyed)
        {
            // Health is read before and after Hit, so skill hits on units can show the damage
            // actually dealt after reductions.
            int beforeLifeRest = target.GetCurrentHealth();
            target.Hit(damage, creator, damageSource);
            if (isSkill && target.IsUnit)
            {
                target.GetBody<Unit>().SpawnDamageCombatText(beforeLifeRest - target.GetCurrentHealth());
            }
            targetPos = target.GetPosition;
            if (this.unitSoundPlayer != null)
            {
                if (target.IsUnit)
                {
                    // A WITCH shot that lands on a unit of its own side plays the heal sound
                    // instead of the hit sound.
                    if (this.creator.Type == Unit.UnitType.WITCH && this.creator.IsFriendly == target.IsFriendly)
                    {
                        this.unitSoundPlayer.PlayOnHealHitUnit();
                    }
                    else
                    {
                        this.unitSoundPlayer.PlayOnRangedHitUnit();
                    }
                }
                else
                {
                    this.unitSoundPlayer.PlayOnRangedHitBuilding();
                }
            }
            else if (this.buildingSoundsPlayer != null)
            {
                // Tower shots play the unit-hit sound whatever the target is.
                this.buildingSoundsPlayer.PlayOnRangedHitUnit();
            }
            // In Defence mode, a shot flagged TOWER that destroys its target advances TASK110 by
            // one.
            if (Main.gameplayType == GameplayType.Defence && damageSource.ContainsFlag(Unit.DAMAGE_SOURCE_FLAG.TOWER) && target.IsDestroyed)
            {
                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK110, 1);
            }
        }
        if (creator != null)
        {
            switch (creator.Type)
            {
                case Unit.UnitType.DRAGON:
                    // Dragon shots also splash nearby enemies through HitTargetAOE, using the
                    // target's position taken above.
                    HitTargetAOE(targetPos, creator.position);
                    break;
                case Unit.UnitType.HERO:
                    if (target.IsUnit)
                    {
                        // For a hero creator, skill shots go to Skill.OnUnitAffectedBySkill, while
                        // basic shots trigger the hero's talent with the full damage value.
                        if (isSkill)
                            Skill.OnUnitAffectedBySkill((HeroUnit)creator, target.GetBody<Unit>());
                        else
                            ((HeroUnit)creator).Hero.Talent.OnBasicDamageApply((HeroUnit)creator, target.GetBody<Unit>(), damage);
                    }
                    break;
            }
                
            creator.OnProjectileHit(target);
        }
        if (onDestroyEffectPath != null)
        {
            XffectElementScript xffect = XffectManager.GetXffect(onDestroyEffectPath, onDestroyEffectType);
            // The impact effect is placed where the projectile is, at depth -5, not at the
            // target's position.
            xffect.transform.position = new Vector3(X, Y, -5f);
        }

        // The callbacks run only while the creator is alive; if this hit destroyed the target,
        // onHitDestroyed runs instead of onHit.
        if (creator != null && creator.IsAlive && target != null)
        {
            if (target.IsDestroyed)
            {
                if (onHitDestroyed != null)
                    onHitDestroyed(target);
            }
            else
            {
                if (onHit != null)
                    onHit(target);
            }
        }

        if (onArrowLifeEnd != null)
        {
            onArrowLifeEnd();
        }
    }

    /// <summary>
    /// Splash damage is 35% of the shot's damage, rounded: 100 becomes 35, and 15 becomes 5.25,
    /// which rounds to 5.
    /// </summary>
    private void HitTargetAOE(Vector2 tPos, Vector2 cPos)
    {
        int finalDamage = Mathf.RoundToInt(damage * 0.35f);
        // The radius is two tiles scaled by the creator's area-of-effect bonus at its current
        // levels.
        float range = Skill.RadiusInTiles(2) * UnitConfig.Get(creator.Type).GetFinalAreaOfEffectBonus(creator.CurrentLevels);
        List<Unit> resultList = new List<Unit>();
        Vector2 screenPos = Isometric.MapToScreen(tPos.x, tPos.y);
        // Buildings lose health by direct subtraction, without going through Hit; they are looked
        // up by the screen position converted from the map position.
        if (creator.CanAttackBuildings)
        {
            List<Building> buildings = Map.ListBuildingsInRadius(screenPos, range, true);
            foreach (Building building in buildings)
                building.CurrentHealth -= finalDamage;
        }
        // Takes up to 1000 units of the opposing side within range around the map position.
        resultList = UnitManager.Instance.GetSomeRandomUnitInRange(1000, tPos, range, !creator.IsFriendly);
        int aoeHits = 0;
        foreach (Unit resultUnit in resultList)
        {
            // The main target is skipped because it already took the full damage in HitTarget.
            if (target.CompareTo(resultUnit))
                continue;
            resultUnit.Hit(finalDamage, creator, damageSource | Unit.DAMAGE_SOURCE_FLAG.AREA_OF_EFFECT);
            aoeHits++;
        }
        // TASK6 advances by one per splash, not per unit hit, and only for friendly creators.
        if (aoeHits > 0 && creator.IsFriendly)
        {
            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK6, 1);
        }
        Vector3 fxPosition = new Vector3(fxPos.x,fxPos.y, -1f);
        XffectManager.GetXffect("FxPrefabs/xFireEffectDragon", XffectManager.XffectType.FIRE_EFFECT_DRAGON, null, fxPosition, Quaternion.Euler(Vector2.zero));
    }

    /// <summary>
    /// Returns false for building types listed by CombatLogic.GetUnDestroBuilding.
    /// </summary>
    private bool CheckIfCanHitBuilding(Building.BUILDING_TYPE targetTypeBuilding)
    {
        return !CombatLogic.GetUnDestroBuilding.Contains(targetTypeBuilding);
    }

    public void UnregisterXffect()
    {
        // ProjectileManager calls this just before Destroy so the trail is released from
        // XffectManager.
        XffectManager.Unregister(trail);
    }

    /// <summary>
    /// Callback type for onHit and onHitDestroyed; it receives the target that was hit.
    /// </summary>
    public delegate void ProjectileDelegate(ATarget myTarget);
}
