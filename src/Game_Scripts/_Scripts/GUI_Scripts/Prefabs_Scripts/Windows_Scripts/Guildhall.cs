/*
 * A building whose Initialize loads the GUILDHALL configuration before running the base
 * initialization.
 */
using UnityEngine;

public class Guildhall : Building
{
	public Guildhall():base(3, 3, -1, -1)
	{
	}

	public Guildhall(int x, int y, int level):
		base(x,y,3,3,-1,-1, level)
	{
	}
	
	protected override void Initialize()
	{
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.GUILDHALL);

		base.Initialize();
	}	
}
