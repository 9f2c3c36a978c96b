/*
 * Keeps the live projectiles in a linked list and updates them each frame under a single
 * "Projectiles" object. The instance is created with CreateInstance and replaced by a later call.
 * Every other static method uses it without a null check, so CreateInstance must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class ProjectileManager{

	private GameObject projectilesParent;

	private static ProjectileManager instance;

    private LinkedList<Projectile> projectiles;

    private ProjectileManager()
    {
		projectilesParent = new GameObject("Projectiles");
		projectilesParent.transform.parent = ElementManager.Get("MiscFolder").GetTransform;
        projectiles = new LinkedList<Projectile>();
    }

    public static void CreateInstance()
    {
        if (instance != null)
        {
            Destroy();
        }
        instance = new ProjectileManager();
    }

    public static void Destroy()
    {
        instance = null;
    }

    public static void Update()
    {
        if (SpeechBubble.IsVisible || UnitManager.Instance.finishBattle)
            return;
        // Next is read before Update and Remove so that unlinking the current node does not break
        // the walk. A projectile appended while the last node is being processed is first updated
        // on the next frame.
        LinkedListNode<Projectile> current = instance.projectiles.First;
        LinkedListNode<Projectile> next;
        while (current != null)
        {
            next = current.Next;

            current.Value.Update();
            if (!current.Value.IsActive)
            {
                current.Value.UnregisterXffect();
                current.Value.Destroy();
                instance.projectiles.Remove(current);
            }
            current = next;
        }
    }

    public static void AddProjectile(Projectile projectile)
    {
		// Reparents the projectile and moves it to its spawn point, keeping its z so its draw
		// depth is unchanged.
		projectile.GetTransform.parent = instance.projectilesParent.transform;
        projectile.GetTransform.position = new Vector3(projectile.SpawnPosition.x, projectile.SpawnPosition.y, projectile.GetTransform.position.z);
        instance.projectiles.AddLast(projectile);
    }

    public static void CreateChainFrostProjectile(int chainTimes, Unit source, int damage, float range, Vector3 spawnPosition, float extraBounceChance, List<Unit> excludeList = null, List<int> excludeBuildings = null)
    {
        // Picks living enemy units in range, minus excludeList, sorted by descending squared
        // distance, so the farthest unit is targeted first.
        List<Unit> units = UnitManager.Instance.GetSomeRandomUnitInRange(int.MaxValue, spawnPosition, range, !source.IsFriendly);
        units = units.Where(
            u => u.IsAlive
            &&(excludeList == null || !excludeList.Contains(u))).OrderBy(u => -SpecialMath.DistanceSquared(u.position, spawnPosition)).ToList();
        if (units.Count > 0)
        {
            Unit firstUnit = units[0];
            AddProjectile(new ChainFrostProjectile(source, new TargetUnit(firstUnit), damage, source.unitSoundPlayer, spawnPosition, chainTimes, range, extraBounceChance, excludeList, excludeBuildings)
                );
            // With probability extraBounceChance, and only when a second candidate exists, a
            // forked chain hits the next farthest unit for a third of the damage rounded up (10
            // becomes 4). The fork gets copies of the exclude lists so the two chains do not share
            // them.
            if (UnityEngine.Random.value < extraBounceChance && units.Count > 1)
                AddProjectile(new ChainFrostProjectile(source, new TargetUnit(units[1]), Mathf.CeilToInt(damage / 3.0f), source.unitSoundPlayer, spawnPosition, chainTimes, range, extraBounceChance, excludeList == null ? null : new List<Unit>(excludeList), excludeBuildings == null ? null : new List<int>(excludeBuildings))
                    );

        }
        else if (source.CanAttackBuildings && Main.gameplayType != GameplayType.Arena)
        { 
            List<Building> buildings = Map.ListBuildingsInRadius(spawnPosition, range, true);
            buildings = buildings.Where(
                b => b.CurrentHealth>0 
                && (excludeBuildings == null || !excludeBuildings.Contains(b.GetHashCode())))
                .OrderBy(b => -SpecialMath.DistanceSquared(b.BuildingVector(), spawnPosition)).ToList();
            if (buildings.Count > 0)
            {
                Building firstBuilding = buildings[0];
                AddProjectile(new ChainFrostProjectile(source, new TargetBuilding(firstBuilding), damage, source.unitSoundPlayer, spawnPosition, chainTimes, range, extraBounceChance, excludeList, excludeBuildings)
                    );
                if (UnityEngine.Random.value < extraBounceChance && buildings.Count > 1)
                    AddProjectile(new ChainFrostProjectile(source, new TargetBuilding(buildings[1]),    Mathf.CeilToInt(damage / 3.0f), source.unitSoundPlayer, spawnPosition, chainTimes, range, extraBounceChance, excludeList == null ? null : new List<Unit>(excludeList), excludeBuildings == null ? null : new List<int>(excludeBuildings))
                        );
            }
        }
    }

    /// <summary>
    /// Unregisters and destroys every projectile, leaving an empty list that can still be used.
    /// </summary>
    public static void ClearProjectiles()
    {
        LinkedListNode<Projectile> current = instance.projectiles.First;
        LinkedListNode<Projectile> next;
        while (current != null)
        {
            next = current.Next;
            current.Value.UnregisterXffect();
            current.Value.Destroy();
            instance.projectiles.Remove(current);
            current = next;
        }
    }
}
