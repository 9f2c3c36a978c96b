/*
 * Gives this unit a chance to block incoming damage: 0.25 against melee or 0.15 against
 * projectiles, plus any bonus from a linked buff condition. A blocked hit deals nothing, and
 * reflected or debuff damage skips the block roll entirely.
 */
using System;
using UnityEngine;

public class Shieldmaiden : Unit
{
    #region Static Parameters

    public const float MELEE_BLOCK_CHANCE = 0.25f;
    public const float RANGED_BLOCK_CHANCE = 0.15f;
    #endregion

    #region Constructors

    public Shieldmaiden(int dataPosX, int dataPosY, bool friendly, int[] levels)
            : base(
                    Unit.UnitType.SHIELDMAIDEN,
                    levels,
                    dataPosX, dataPosY, friendly)
    {
        // Links the unit to a MYSTIC hero condition; the factory builds an AbilityShieldmaidenBuff
        // from a HeroUnit and two ints passed in as parameters.
        LinkedConditions.LinkedCondition.LinkingViaUnit(this
               , HeroType.MYSTIC
               , 0
               , (parameters) =>
               {
                   return new LinkedConditions.AbilityShieldmaidenBuff(
                        parameters[0] as HeroUnit,
                        (int)parameters[1],
                        (int)parameters[2]
                    );
               }
        );
    }
    #endregion
    #region General methods


    public override void Hit(int dmg, Unit dmgOwner, DAMAGE_SOURCE_FLAG damageSourceFlag)
    {
        if (SpecialMath.ContainsFlag(damageSourceFlag, DAMAGE_SOURCE_FLAG.REFLECT)
            || SpecialMath.ContainsFlag(damageSourceFlag, DAMAGE_SOURCE_FLAG.DEBUFF)
        )
        {
            base.Hit(dmg, dmgOwner, damageSourceFlag);
            return;
        }

        float blockChance = MELEE_BLOCK_CHANCE;
        if(SpecialMath.ContainsFlag(damageSourceFlag, DAMAGE_SOURCE_FLAG.PROJECTILE))
        {
            blockChance = RANGED_BLOCK_CHANCE;
        }

        if (conditions.ContainsKey(ConditionType.ABILITY_SHIELDMAIDEN_BUFF))
        {
            blockChance += (conditions[ConditionType.ABILITY_SHIELDMAIDEN_BUFF] as LinkedConditions.AbilityShieldmaidenBuff).GetExtraBlockChance();
        }

        // Random.value can return 1, so a chance of 1 or more always blocks. Only positive damage
        // can be blocked, and a unit without animation never blocks. Friendly blocks also show
        // floating text and count toward task progress.
        if (dmg > 0 && UnityEngine.Random.value <= blockChance
            && unitsAnimation != null)
        {
            if (IsFriendly)
            {
                SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.Block"), unityPosition, unitsAnimation.BarOffsetY, 1f, -8f);
                TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK2, 1);
            }
        }
        else
        {
            base.Hit(dmg, dmgOwner, damageSourceFlag);
        }
    }
    #endregion
}
