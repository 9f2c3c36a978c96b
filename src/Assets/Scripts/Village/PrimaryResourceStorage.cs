/*
 * Stores the primary resource in a 3x3 building and reports its level to the primary-storage
 * achievement on load, build and upgrade.
 */
using UnityEngine;

public class PrimaryResourceStorage : ResourceStorage
{
	public PrimaryResourceStorage () : base(3, 3, -1, -1) { }
	
	public PrimaryResourceStorage (int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void Initialize ()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE);
		base.Initialize ();
	}

	public override void LoadBuilding ()
	{
		base.LoadBuilding();
		AchievementCheck();
	}
	
	protected override void OnBuild ()
	{
		base.OnBuild();
		AchievementCheck();
	}
	
	protected override void OnUpgrade()
	{
		base.OnUpgrade();
		AchievementCheck();
	}
	
	private void AchievementCheck ()
	{
		
		// SetProgressIfBigger is used here, where the main building uses SetProgress, and it is
		// passed this storage's current level.
		AchievementManager.Find(AchievementStructures.AchievementCondition.PRIMARY_STORAGE_LEVEL).SetProgressIfBigger(buildingLevel);
	}
}
