/*
 * Spawns ten valkyrie instances in a four-row triangle, rotated to face the flight direction. Rows
 * appear 0.5 seconds apart. The manager's Update moves all of them by one shared per-frame offset.
 * Each valkyrie periodically fires a projectile at the first unit found in radius, or at a
 * building if allowed. The root object, with every valkyrie parented under it, is destroyed after
 * 30 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class OdinValkyrieManager : MonoBehaviour
{
    /// <summary>
    /// Ten offsets grouped by row as 1, 2, 3 and 4 entries; Activate reads them in order, using
    /// 1+2+3+4 = 10.
    /// </summary>
    public static readonly Vector2[] SPAWN_VECTORS = new Vector2[]{
        new Vector2(0, 0),
        new Vector2(-0.75f, 0),
        new Vector2(0.75f, 0),
        new Vector2(-1.5f, 0),
        new Vector2(0, 0),
        new Vector2(1.5f, 0),
        new Vector2(-2.25f, 0),
        new Vector2(-0.75f, 0),
        new Vector2(0.75f, 0),
        new Vector2(2.25f, 0),
    };

    private float directionalSlow;
    private Vector2 direction;
    private bool isActivated;
    private UnitsAnimation test;
    private List<PseudoValkyrie> pseudoValkyries;
    public float flightSpeed;

    public void Activate(AUnitsAnimation.Direction directionalAnimation, float directionalSlow, Vector2 direction, bool canAttackBuildings, bool isFriendly, int damage, int siegeDamage, HeroUnit skillOwner)
    {
        this.directionalSlow = directionalSlow;
        this.direction = direction;
        isActivated = true;
        pseudoValkyries = new List<PseudoValkyrie>();
        float delay = 0.5f;
        int svi = 0;
        // Adding π/2 turns each row, laid along x, perpendicular to the flight. Example: direction
        // (1,0) gives cos 0 and sin 1, so offset (-0.75,0) becomes (0,-0.75).
        float angle = Mathf.Atan2(direction.y, direction.x) + Mathf.PI / 2;
        float cosA = Mathf.Cos(angle);
        float sinA = Mathf.Sin(angle);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < i + 1; j++)
            {
                Vector2 baseV = SPAWN_VECTORS[svi];
                svi++;
                Vector2 rotX = new Vector2(cosA * baseV.x - sinA * baseV.y, sinA * baseV.x + cosA * baseV.y);
                // Row i appears at 0.5 + i*0.5 seconds: 0.5, 1.0, 1.5, 2.0.
                PseudoValkyrie pv = new PseudoValkyrie(transform, directionalAnimation, delay + i * 0.5f, rotX, isFriendly, canAttackBuildings, damage, siegeDamage, skillOwner);
                pseudoValkyries.Add(pv);
            }
        }
        Destroy(gameObject, 30);
    }

    public void Update()
    {
        if (isActivated)
        {
            // Computed once per frame so that the whole formation moves together.
            Vector3 changeVector = direction * directionalSlow * flightSpeed * Time.deltaTime;
            foreach (var pv in pseudoValkyries)
            {
                pv.Update(changeVector);
            }
        }
    }

    public class PseudoValkyrie
    {
        public const float ATTACK_SPEED = 0.5f;
        private const float ATTACK_RADIUS = 6;
        private GameObject gameObject;
        private UnitsAnimation unitsAnimation;
        private float delay;
        private float attackDelay;
        private bool isFriendly, canAttackBuildings;
        private int damage, siegeDamage;
        private HeroUnit skillOwner;
        private UnitSoundPlayer unitSoundPlayer;

        /// <summary>
        /// Instantiates the prefab under the manager's transform; the animated child stays hidden
        /// until the spawn delay runs out.
        /// </summary>
        public PseudoValkyrie(Transform parent, AUnitsAnimation.Direction dir, float delay, Vector2 spawnPoint, bool isFriendly, bool canAttackBuildings, int damage, int siegeDamage, HeroUnit skillOwner)
        {
            this.delay = delay;
            this.isFriendly = isFriendly;
            this.damage = damage;
            this.siegeDamage = siegeDamage;
            this.canAttackBuildings = canAttackBuildings;
            this.skillOwner = skillOwner;
            gameObject = Instantiate(ResourceManager.Load("Unit/odin_valkyrie")) as GameObject;
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = spawnPoint;
            unitSoundPlayer = gameObject.GetComponent<UnitSoundPlayer>();
            unitSoundPlayer.TypedKey = "UNIT_" + Unit.UnitType.VALKYRIE;
            unitsAnimation = gameObject.transform.GetChild(0).GetComponent<UnitsAnimation>();
            unitsAnimation.LocalStart();
            unitsAnimation.CurrentAnimationState = AUnitsAnimation.State.Move;
            unitsAnimation.CurrentAnimationDirection = dir;
            unitsAnimation.gameObject.SetActive(false);
        }

        public void Update(Vector3 changeVector)
        {
            // While waiting, this only counts down, showing the child on reaching zero; movement
            // and attacks begin on a later frame.
            if (delay >= 0)
            {
                delay -= Time.deltaTime;
                if (delay <= 0)
                {
                    unitsAnimation.gameObject.SetActive(true);
                }
                return;
            }
            unitsAnimation.Animate();
            // The parent of the animated child is this valkyrie's prefab root, so the whole
            // instance moves.
            unitsAnimation.transform.parent.localPosition += changeVector;

            // attackDelay starts at 0, so the first attack check runs on the first active frame.
            attackDelay -= Time.deltaTime;
            if (attackDelay <= 0)
            {
                attackDelay = ATTACK_SPEED;
                var units = Skill.GetUnitsInRadius(gameObject.transform.position, !isFriendly, ATTACK_RADIUS);
                ATarget target = null;
                int targetDamage = damage;
                // Units take precedence and the first in the list is chosen. Buildings are tried
                // only when no unit is found and canAttackBuildings is set, and they switch the
                // damage to the siege value.
                if (units.Count > 0)
                {
                    target = new TargetUnit(units[0]);
                }
                else if(canAttackBuildings)
                {
                    var buildings = Map.ListBuildingsInRadius(gameObject.transform.position, ATTACK_RADIUS);
                    targetDamage = Skill.GetDamageVersusBuildings(siegeDamage);
                    if (buildings.Count > 0)
                    {
                        target = new TargetBuilding(buildings[0]);
                    }
                }

                if (target != null)
                {
                    unitSoundPlayer.PlayOnAttackPerform();
                    ProjectileManager.AddProjectile(new Projectile(gameObject.transform.position, target.GetCenterPosition, false, "FxPrefabs/OdinSkillValkyrieAttack", XffectManager.XffectType.ODIN_VALKYRIE_ATTACK, 1, 10, () =>
                        {
                            // The target is checked again on impact because it may be destroyed
                            // while the projectile is in flight; the damage shown is the measured
                            // health drop.
                            if (target != null && !target.IsDestroyed)
                            {
                                int prev = target.GetCurrentHealth();
                                target.Hit(targetDamage, skillOwner, Unit.DAMAGE_SOURCE_FLAG.RANGED_ATTACK | Unit.DAMAGE_SOURCE_FLAG.CONCENTRATED_ATTACK | Unit.DAMAGE_SOURCE_FLAG.SKILL);
                                if (target.IsUnit)
                                {
                                    target.GetBody<Unit>().SpawnDamageCombatText(prev - target.GetCurrentHealth());
                                    Skill.OnUnitAffectedBySkill(skillOwner, target.GetBody<Unit>());
                                    unitSoundPlayer.PlayOnRangedHitUnit();
                                }
                                else
                                {
                                    unitSoundPlayer.PlayOnRangedHitBuilding();
                                }
                            }
                        }));
                }
                else
                {
                    // With no target, the 0.5 second wait is halved to 0.25 so the next search
                    // comes sooner.
                    attackDelay /= 2;
                }
            }
        }
    }
}
