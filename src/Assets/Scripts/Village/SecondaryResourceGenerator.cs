/*
 * Generates the secondary resource in a 3x3 building and sets its food collect effect.
 * UnloadResource returns the part of an amount that does not fit into the owner's free secondary
 * capacity.
 */
using UnityEngine;

public class SecondaryResourceGenerator : ResourceGenerator 
{
	public SecondaryResourceGenerator() : base(3, 3, -1, -1) { }

	public SecondaryResourceGenerator(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }
	
	protected override void Initialize ()
	{
		generatedResource = COST_TYPE.SECONDARY_RESOURCE;
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR);
		base.Initialize ();
		collectFxName = "FxPrefabs/FoodBunch";
		collectFxType = XffectManager.XffectType.COLLECT_FOOD;
	}
	
	protected override int UnloadResource (int amount)
	{
		// Example: with a limit of 500, 480 held and an amount of 50, the space is 20 and 30 does
		// not fit; when the amount fits, 0 is returned.
		int space = GameData.VillageOwner.SecondaryLimit - GameData.VillageOwner.Secondary;
		int notFit = 0;
		if(space < amount)
		{
			notFit = amount - space;
		}
		return notFit;
	}
}
