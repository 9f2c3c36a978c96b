/*
 * A barracks building that owns a squad of UNITS_PER_BARRACK units of one type. Setting a unit
 * type kills and drops the current squad, then creates new units with globally increasing IDs,
 * registers each with UnitManager and keeps them in myUnits. Initialize derives the walkable
 * relative tiles once before base setup, and each level sets range from the upgrade config.
 * Destroy unregisters from BarracksManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Barracks : BuildingHoldingUnits
{
	public const int UNITS_PER_BARRACK = 5;

	private Unit.UnitType? unitType;

	public Barracks() : base(4, 4, -1, -2) { }

	public Barracks (int x, int y, int level, Unit.UnitType? unitType = null)
		: base(x, y, 4, 4, -1, -2, level)
	{
		// Supplying a unit type in Input gameplay outside dungeon combat resets the battle timer
		// to 0.
		if (unitType.HasValue && Main.gameplayType == GameplayType.Input && Main.selectedType != Main.COMBAT_TYPE.DUNGEON)
		{
			AttackConditionalScript.Instance.BattleTime = 0;
		}

		SetUnitType(unitType);
	}


    private static int UNIT_ID_ITERATOR = 0;

    /// <summary>
    /// Post-increment: the first call returns 0, the next 1, until ResetUnitIterator starts over.
    /// </summary>
    public static int GetNextUnitID { get { return UNIT_ID_ITERATOR++; } }

    public static void ResetUnitIterator()
    {
        UNIT_ID_ITERATOR = 0;
    }

	public Unit.UnitType? UnitType {	get { return unitType; } }
	public void SetUnitType(Unit.UnitType? unitType) 
	{ 
		// Ukaze z bytí, pokud existuji nejake jednotky
		this.unitType = unitType;
		// Old units are marked dead through zero health before the list is cleared.
		foreach(Unit unit in myUnits)
		{
			unit.CurrentHealth = 0;
		}

		myUnits.Clear();

		// Vygeneruje se jednotka
		if(unitType != null)
		{
			int[] unitLevels = GameData.VillageOwner.GetUnitLevels(unitType.Value);
			// Spawn particles are skipped in Input and Benchmark gameplay.
			bool spawnMagicParticlesThrowPortal = Main.gameplayType != GameplayType.Input && Main.gameplayType != GameplayType.Benchmark;

			for (int i = 0; i < UNITS_PER_BARRACK; i++)
			{	
				Vector2 randomPosition = GetPositionOfRandomWalkableTile();
				Unit unitTemp = Unit.Create(unitType.Value, (int)randomPosition.x, (int)randomPosition.y, unitLevels, spawnMagicParticlesThrowPortal, GetNextUnitID);
				unitTemp.SetHome(this);
				UnitManager.Instance.Add(unitTemp);
				myUnits.Add(unitTemp);
			}
		}
	}

	protected override void Initialize()
	{
		buildingConfig = BuildingConfig.Load(BUILDING_TYPE.BARRACKS);

		// Nalezeni chodicich policek
		bool[] walkable = WalkableManager.GetWalkableArray(this.Type);
		if (this.relativeTiles == null)
		{
			this.relativeTiles = new List<Point>();

			int end_x = this.OffsetX + this.SizeX;
			int end_y = this.OffsetY + this.SizeY;

			// walkable is read in x-major order, so i equals (x - OffsetX) * SizeY + (y -
			// OffsetY).
			int i = 0;
			for (int x = this.OffsetX; x < end_x; ++x)
			{
				for (int y = this.OffsetY; y < end_y; ++y)
				{
					if (walkable[i])
					{
						this.relativeTiles.Add (new Point (x, y));
					}
					i++;
				}
			}
		}

		base.Initialize();
	}
	
	protected override void SetPropertiesToLevel()
	{
		base.SetPropertiesToLevel();

		// Upgrades is indexed from 0 while buildingLevel starts at 1.
		range = SpecialMath.PixelsSizeToUnity(((BarracksUpgradeConfig)buildingConfig.Upgrades[buildingLevel-1]).range);
		ScaleOval();
	}

	public override void Destroy() { BarracksManager.RemoveBarrack(this); base.Destroy(); }

	public override List<UnitData> GetUnitData()
	{
		List<UnitData> unitData = new List<UnitData>();
		foreach(Unit unit in myUnits) 
		{
            if (unit.IsAlive)
            {
			UnitData data = new UnitData();
			data.type = unit.Type;
            data.UnitID = unit.GS_UnitID;
			unitData.Add(data);
            }
		}
		return unitData;	
	}

}
