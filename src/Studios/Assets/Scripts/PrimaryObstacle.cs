/*
 * Obstacle building that loads the OBSTACLE_PRIMARY config with targetFolder 1. When destroyed it
 * shows a gold-collect coin effect and plays the primary collect sound.
 */
using UnityEngine;

public class PrimaryObstacle : Building 
{
    public PrimaryObstacle() : base()
    {
    }

	public PrimaryObstacle(int x, int y, int level) : base(x, y, level)
	{
	}

	protected override void Initialize()
	{
        targetFolder = 1;
		buildingConfig = BuildingConfig.Load(BUILDING_TYPE.OBSTACLE_PRIMARY);
        
		base.Initialize();
	}

	protected override void OnDestroy()
	{
		XffectElementScript fx = XffectManager.GetXffect(
            "FxPrefabs/CoinBunch", 
            XffectManager.XffectType.COLLECT_GOLD
            );

		// The effect goes at the prefab's x and y with a fixed z of -5, read before base.OnDestroy
		// runs.
		fx.gameObject.transform.position = new Vector3(
            buildingPrefab.GetTransform().position.x, 
            buildingPrefab.GetTransform().position.y,
            -5
            );

		base.OnDestroy();

		SoundManager.PlaySound(SoundName.PRIMARY_COLLECT);
	}
}
