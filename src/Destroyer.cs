/*
 * Models the Destroyer unit. It takes one fifth of normal damage from tower-flagged hits. In
 * player-versus-environment levels, while it can attack buildings, it tries to disable moats on
 * its own tile and the eight around it every half second. For building targets it prefers the
 * types in PRIORITY_BUILDINGS and falls back to the whole enemy building list. The constructor
 * also registers a linked-condition factory tied to the mystic hero.
 */
using System.Collections.Generic;

public class Destroyer : Unit
{
    public const float DAMAGE_TAKEN_FROM_TOWERS = 0.2f;
    public const float SIEGE_MULTIPLIER = 2.25f;

    public Destroyer(int dataPosX, int dataPosY, bool friendly, int[] levels): base(Unit.UnitType.DESTROYER, levels, dataPosX, dataPosY, friendly)
    {
        // The factory takes a parameter array and reads it in a fixed order: the first item is
        // cast to HeroUnit, and the next two are unboxed as ints. Callers must pass them in that
        // order and with those types, or the unboxing throws.
        LinkedConditions.LinkedCondition.LinkingViaUnit(this, HeroType.MYSTIC, 0, delegate(object[] parameters) {
            return new LinkedConditions.AbilityDestroyerBuff(parameters[0] as HeroUnit, (int)parameters[1], (int)parameters[2]);
        });
    }

    public override void Hit(int dmg, Unit dmgOwner, DAMAGE_SOURCE_FLAG damageSourceFlag)
    {
        // Only damage carrying the TOWER flag is reduced, and the result is floored. For example,
        // 37 × 0.2 = 7.4 becomes 7, and any tower hit under 5 becomes 0.
        if (SpecialMath.ContainsFlag(damageSourceFlag, DAMAGE_SOURCE_FLAG.TOWER))
            dmg = UnityEngine.Mathf.FloorToInt(dmg * DAMAGE_TAKEN_FROM_TOWERS);

        base.Hit(dmg, dmgOwner, damageSourceFlag);
    }

    private static readonly List<Building.BUILDING_TYPE> PRIORITY_BUILDINGS = new List<Building.BUILDING_TYPE>
    {
        Building.BUILDING_TYPE.BASIC_TOWER,
    };

    /// <summary>
    /// Seconds left until the next moat scan. Starting at 0 makes the first scan run on the first
    /// eligible frame.
    /// </summary>
    private float checkForMoatsTimer = 0f;
    public override void Update()
    {
        if (Main.gameplayType == LEVEL_TYPE.LEVEL_PVE && CanAttackBuildings)
        {
            checkForMoatsTimer -= UnityEngine.Time.deltaTime;
            if (checkForMoatsTimer <= 0f)
            {
                // Resetting the timer here throttles the nine-tile scan to once every 0.5 seconds,
                // not once per frame.
                checkForMoatsTimer = 0.5f;
                TryDisableMoat(dataPosX - 1, dataPosY - 1);
                TryDisableMoat(dataPosX    , dataPosY - 1);
                TryDisableMoat(dataPosX + 1, dataPosY - 1);
                TryDisableMoat(dataPosX - 1, dataPosY    );
                TryDisableMoat(dataPosX    , dataPosY    );
                TryDisableMoat(dataPosX + 1, dataPosY    );
                TryDisableMoat(dataPosX - 1, dataPosY + 1);
                TryDisableMoat(dataPosX    , dataPosY + 1);
                TryDisableMoat(dataPosX + 1, dataPosY + 1);
            }
        }

        base.Update();
    }

    void TryDisableMoat(int posX, int posY)
    {
        // The border check keeps the neighbour offsets of a unit standing on the map edge from
        // reaching Map.GetBuilding with out-of-range coordinates.
        if (Map.IsInBorders(posX, posY))
        {
            Building building = Map.GetBuilding(posX, posY);
            // The type is checked before the cast, so only a building reporting MOAT is treated as
            // a Moat.
            if (building != null && building.Type == Building.BUILDING_TYPE.MOAT)
            {
                (building as Moat).TryDisable();
            }
        }
    }

	public override List<Building> SpecialBuildingListTarget()
    {
        List<Building> result = new List<Building>();
        foreach (Building bItem in CombatLogic.returnListEnemyBuilding())
        {
            if (PRIORITY_BUILDINGS.Contains(bItem.Type))
            {
                result.Add(bItem);
            }
        }

        // When no enemy building has a priority type, the full enemy list is returned instead of
        // an empty one. That list can still be empty if no enemy buildings exist.
        return result.Count > 0 ? result : CombatLogic.returnListEnemyBuilding();
    }

    public override bool IsAnyPrimaryTargetBuilding()
    {
        // Uses the same PRIORITY_BUILDINGS list as the filter above, so it reports true exactly
        // when that filter would find something.
        return CombatLogic.FindTypeBuildingInEnemyBuildingList(PRIORITY_BUILDINGS);
    }
}
