/*
 * Stores the secondary resource in a 3x3 building and reports its level to the secondary-storage
 * achievement on load, build and upgrade.
 */
using UnityEngine;

public class SecondaryResourceStorage : ResourceStorage {
	public SecondaryResourceStorage () : base(3, 3, -1, -1) { }
	
	public SecondaryResourceStorage (int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void Initialize ()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE);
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
		// SetProgressIfBigger is used here, as in the primary storage, and it is passed this
		// storage's current level.
		AchievementManager.Find(AchievementStructures.AchievementCondition.SECONDARY_STORAGE_LEVEL).SetProgressIfBigger(buildingLevel);
	}
}
