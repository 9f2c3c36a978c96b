/*
 * A timed defensive buff that either blocks a hit outright and reflects part of it back, or
 * otherwise scales the damage taken. A block needs positive damage, a successful roll against
 * blockChance, and a unitsAnimation on the bearer. If the roll succeeds but the unit has no
 * unitsAnimation, the hit falls through to the normal reduction. The visual effect is spawned on
 * activation and cleared on expiry.
 */
using System;
using UnityEngine;

namespace Conditions
{
    //Skill: hagar 2A 
    public class Fortify : Condition
    {
        private float damageTakenMultiplier;
        private float blockChance;
        private float reflectAttribute;

        public Fortify(float duration, float damageTakenMultiplier, float blockChance, float reflectAttribute) : 
            base(ConditionType.FORTIFY, duration, 1) 
        {
            this.damageTakenMultiplier = damageTakenMultiplier;
            this.blockChance = blockChance;
            this.reflectAttribute = reflectAttribute;

            IsPositive = true;
        }

        public override void OnActivate(Unit affected)
        {
            SpawnEffect("FxPrefabs/xBiggySkill", XffectManager.XffectType.BIGGY_SKILL, affected, 0f);
        }

        public override void OnExpire(Unit affected)
        {
            ClearEffect();
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            if (damage > 0 && UnityEngine.Random.value <= blockChance)
            {
                if(affected.unitsAnimation != null)
                {
                    if (affected.IsFriendly == true)
                    {
                        SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.Block"), affected.position, affected.unitsAnimation.BarOffsetY, 1.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                    }
                    // Reflection is based on the blocked damage: 50 damage with a reflectAttribute
                    // of 0.3 sends back 15.
                    int reflectDamage = Mathf.CeilToInt(reflectAttribute * damage);
                    if (reflectDamage > 0 && damageOwner != null && damageOwner.IsAlive)
                    {
                        // Reflected damage carries no owner and only the REFLECT flag.
                        damageOwner.Hit(reflectDamage, null, Unit.DAMAGE_SOURCE_FLAG.REFLECT);
                        if (affected.IsFriendly == true)
                        {
                            damageOwner.SpawnDamageCombatText(damageOwner.LastDamageTakenValue);
                        }
                    }
                    return 0;
                }
            }
            // Unblocked hits are scaled and rounded up: 50 damage at 0.8 gives 40.
            return Mathf.CeilToInt(damage * damageTakenMultiplier);
        }
    }
}
