/*
 * Building that, when its health reaches zero, releases the units described in jailedUnits at its
 * own tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class Jail : Building {

    public List<JailUnit> jailedUnits = null;

    public Jail() : base(3, 3, -1, -1) {
    }

    public Jail(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) {
    }

    protected override void Initialize() {
        targetFolder = 1;
        buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.EDITOR_JAIL);
        base.Initialize();
    }

    /// <summary>
    /// Base handling runs first, and a null list releases nothing. Heroic entries become heroes
    /// with talent and skill levels passed one lower than stored, and the others become plain
    /// units. Each one is added to the unit manager and pushed by a random amount between -1 and 1
    /// on each axis.
    /// </summary>
    protected override void HealthZero() {
        base.HealthZero();
        if(jailedUnits != null)
        {
            Unit unit = null;
            foreach (JailUnit ju in jailedUnits)
            {
                if (ju.isHeroic)
                {
                    unit = HeroUnit.Create(posX, posY, true, new Hero(-1, ju.hType, ju.level, 0, Talent.Create(ju.talentType, ju.talentLevel - 1), ju.skillLevel - 1, 0, true));
                }
                else
                {
                    unit = Unit.Create(ju.type, posX, posY, ju.levels, true);
                }

                UnitManager.Instance.Add(unit);
                unit.Push((Random.Range(-1.0f,1.0f)), (Random.Range(-1.0f, 1.0f)));
            }
        }
    }
}
