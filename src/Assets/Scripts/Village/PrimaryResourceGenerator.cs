/*
 * Generates the primary resource in a 3x3 building and sets its gold collect effect.
 * UnloadResource returns the part of an amount that does not fit into the owner's free primary
 * capacity.
 */
using UnityEngine;

public class PrimaryResourceGenerator : ResourceGenerator
{
	public PrimaryResourceGenerator () : base(3, 3, -1, -1) { }
	
	public PrimaryResourceGenerator (int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void Initialize ()
	{
		generatedResource = COST_TYPE.PRIMARY_RESOURCE;
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR);
		base.Initialize ();
		collectFxName = "FxPrefabs/CoinBunch";
		collectFxType = XffectManager.XffectType.COLLECT_GOLD;
	}

	protected override int UnloadResource (int amount)
	{
		// Example: with a limit of 1000, 900 held and an amount of 250, the space is 100 and 150
		// does not fit; when the amount fits, 0 is returned.
		int space = GameData.VillageOwner.PrimaryLimit - GameData.VillageOwner.Primary;
		int notFit = 0;
		if(space < amount)
		{
			notFit = amount - space;
		}
		return notFit;
	}
}
