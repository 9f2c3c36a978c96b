/*
 * A 3x3 quest hall that loads its own config and otherwise relies on Building.
 */
using UnityEngine;

public class QuestHall : Building
{
	public QuestHall () : base(3,3, -1, -1) { }
	
	public QuestHall (int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void Initialize ()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.QUESTHALL);
		base.Initialize();
	}

	protected override void OnBuild ()
	{
		base.OnBuild();
	}
}
