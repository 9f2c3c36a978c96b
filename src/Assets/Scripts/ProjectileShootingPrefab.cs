/*
 * Exposes the transform where this prefab's projectiles spawn.
 */
using UnityEngine;

public class ProjectileShootingPrefab : MonoBehaviour {
	public Transform projectileSpawnPoint;
}
