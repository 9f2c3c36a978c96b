/*
 * Plays a thief that starts hidden when it can attack buildings, loses stealth on attacking or
 * being hit, and prefers resource buildings as targets. Stealth shows as a half-transparent
 * sprite, and target choice falls back to every enemy building when none of the resource types is
 * present.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Thief : Unit
{
    #region Stored Parameters
    public SpriteRenderer m_spriteRenderer;
    #endregion

    #region Default Parameters
    public const float THIEVERY_MULTIPLIER = 5f;
    #endregion

    public Thief(int dataPosX, int dataPosY, bool friendly, int[] levels)
        : base(
        Unit.UnitType.THIEF,
        levels,
        dataPosX, dataPosY, friendly)
    {
        // This must be fetched before Stealth is set below, because the setter writes to this
        // renderer's colour.
        m_spriteRenderer = animationGameObject.GetComponent<SpriteRenderer>();
        if(CanAttackBuildings)
        {
            Stealth = true;
        }

        LinkedConditions.LinkedCondition.LinkingViaUnit(this
               , HeroType.MYSTIC
               , 0
               , (parameters) =>
               {
                   return new LinkedConditions.AbilityThiefBuff(
                        parameters[0] as HeroUnit,
                        (int)parameters[1],
                        (int)parameters[2]
                    );
               }
        );
    }

    //Build sorting order of building we want to target.
    static readonly List<Building.BUILDING_TYPE> PRIORITY_BUILDINGS = new List<Building.BUILDING_TYPE>()
    {
        Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR,
        Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE,
        Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR,
        Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE
    };

    #region Properties

    public override bool Stealth
    {
        get
        {
            return stealth;
        }
        set
        {
            // Only a real change repaints; ghosts keep their colour either way.
            if(stealth != value)
            {
                stealth = value;
                if(!IsGhost)
                {
                    if(stealth)
                        m_spriteRenderer.color = new Color(1f, 1f, 1f, 0.5f);
                    else
                        m_spriteRenderer.color = Color.white;
                }
            }
        }
    }
    #endregion

    #region General methods
    protected override void CommonAttackCode(int dmgMod)
    {
        // A dead thief skips the stealth change, but the attack code still runs.
        if(!IsDead)
            Stealth = false;
        base.CommonAttackCode(dmgMod);
    }

    public override void Hit(int dmg, Unit dmgOwner, DAMAGE_SOURCE_FLAG damageSourceFlag)
    {
        // Any hit reveals the thief, whatever its damage source, before base damage handling runs.
        Stealth = false;
        base.Hit(dmg, dmgOwner, damageSourceFlag);
    }

    public override List<Building> SpecialBuildingListTarget()
    {
        List<Building> priorityBuildings = new List<Building>();
        foreach(Building building in CombatLogic.returnListEnemyBuilding())
        {
            // Only membership in PRIORITY_BUILDINGS is checked, so the result keeps the order of
            // the enemy building list, not the order of the priority list.
            if(PRIORITY_BUILDINGS.Contains(building.Type))
            {
                priorityBuildings.Add(building);
            }
        }

        if(priorityBuildings.Count > 0)
            return priorityBuildings;
        return CombatLogic.returnListEnemyBuilding();
    }

    public override bool IsAnyPrimaryTargetBuilding()
    {
        return CombatLogic.FindTypeBuildingInEnemyBuildingList(PRIORITY_BUILDINGS);
    }
    #endregion
}
