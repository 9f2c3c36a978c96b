/*
 * A frost arrow that, when it hits, spawns the next bounce from its own position with one fewer
 * chain left. It passes along the same lists of struck units and building hashes, and each new
 * projectile adds its own target to them. Damage is reduced against buildings before the base hit
 * applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainFrostProjectile : Projectile
{
    private int chainTimes;
    private float range;
    private List<Unit> excludeList;
    private List<int> excludeBuildings;
    private float extraBounceChance;

    public ChainFrostProjectile(Unit creator, ATarget target, int damage, UnitSoundPlayer unitSoundPlayer,
        Vector3 spawnPosition, int chainTimes, float range, float extraBounceChance, List<Unit> excludeList = null, List<int> excludeBuildings = null)
        : base(creator, target, damage, unitSoundPlayer, false, true, null, HeroType.FROSTARCHER)
    {
        this.chainTimes = chainTimes;
        this.range = range;
        this.spawnPosition = spawnPosition;
        this.extraBounceChance = extraBounceChance;

        this.useParabola = true;
       
        AddTrail("FxPrefabs/xArrowFrost", XffectManager.XffectType.ARROW_FROST);
        baseSpeed = 8;

        this.excludeList = excludeList;
        // Fresh lists are made only when none are passed in, so a chain's bounces share and extend
        // the same instances.
        if (this.excludeList == null)
            this.excludeList = new List<Unit>();
        this.excludeBuildings = excludeBuildings;
        if (this.excludeBuildings == null)
            this.excludeBuildings = new List<int>();
        if (target.IsUnit)
            this.excludeList.Add(target.GetBody<Unit>());
        else
            this.excludeBuildings.Add(target.GetBody<Building>().GetHashCode());
    }

    public override void HitTarget()
    {
        // Example: starting at 3, the hit spawns a bounce at 2, that one spawns at 1, and the last
        // spawns none.
        chainTimes--;
        if (chainTimes > 0)
        {
            // This is spawned before the building reduction below, so the reduced damage never
            // carries into the next bounce.
            ProjectileManager.CreateChainFrostProjectile(chainTimes, creator, damage, range, GameObject.transform.position, extraBounceChance, excludeList, excludeBuildings);
        }
        if (target.IsBuilding)
        {
            damage = Skill.GetDamageVersusBuildings(damage);
        }
        base.HitTarget();
    }
}
