/*
 * Obstacle building that loads the OBSTACLE_SECONDARY config with targetFolder 1. When destroyed
 * it shows a food-collect effect and plays the secondary collect sound.
 */
using UnityEngine;

public class SecondaryObstacle : Building 
{
    public SecondaryObstacle() : base()
    {
    }

	public SecondaryObstacle(int x, int y, int level) : base(x, y, level)
	{
	}

	protected override void Initialize()
	{   
        targetFolder = 1;
		buildingConfig = BuildingConfig.Load(BUILDING_TYPE.OBSTACLE_SECONDARY);

		base.Initialize();
	}

	protected override void OnDestroy()
	{
		XffectElementScript fx = XffectManager.GetXffect(
            "FxPrefabs/FoodBunch", 
            XffectManager.XffectType.COLLECT_FOOD
            );

		// The effect goes at the prefab's x and y with a fixed z of -5, read before base.OnDestroy
		// runs.
		fx.gameObject.transform.position = new Vector3(
            buildingPrefab.GetTransform().position.x, 
            buildingPrefab.GetTransform().position.y,
            -5
            );

		base.OnDestroy();

		SoundManager.PlaySound(SoundName.SECONDARY_COLLECT);
	}
}
