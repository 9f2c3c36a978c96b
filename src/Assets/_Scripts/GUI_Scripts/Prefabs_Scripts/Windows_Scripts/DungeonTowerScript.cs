/*
 * A tower with a one-second base cooldown scaled by fireCDModif, for example 1.0 * 0.5 = 0.5.
 * Shoot spawns one projectile at a target that is not destroyed, adding the
 * CheckIfHeHeroAndPutDmgBonus value for the target type to Damage and HDamage and truncating the
 * sum to int.
 */
using System;
using UnityEngine;

public class DungeonTower : TowerBuilding
{
	const float FIRE_CD = 1.0f;
	public float fireCDModif = 1.0f;
	
	public DungeonTower() : base(3, 3, -1, -1)
	{ }
	
	public DungeonTower(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level)
	{ }
	
	protected override void Initialize()
	{
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.DUNGEON_TOWER);

		// Primes fireTimer with the cooldown before base setup runs.
		fireTimer = GetFireCD();
		
		base.Initialize();
	}
	
	protected override float GetFireCD() { return FIRE_CD * fireCDModif; }
	
	protected override void Shoot()
	{
        if (target != null)
        {
            TargetUnit targetUnit = new TargetUnit(target);

            if (!targetUnit.IsDestroyed)
            {
                BuildingSoundsPlayer sound = this.GetBuildingPrefab.GetComponent<BuildingSoundsPlayer>();
                sound.TypedKey = "tower";
                sound.PlayOnAttackPerform();

                ProjectileManager.AddProjectile(new Projectile(
                    ProjectileSpawnPoint, 
                    sound, 
                    targetUnit,
					(int)(this.Damage + this.HDamage + CheckIfHeHeroAndPutDmgBonus(target.Type))));
            }
			}
			
		// loaded is cleared on every call, whether or not a projectile was spawned.
		loaded = false;
    }
}
