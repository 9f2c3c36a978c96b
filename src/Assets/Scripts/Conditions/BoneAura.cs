/*
 * A permanent, undispellable aura that on every Update gives a one-second BoneAuraEffect to each
 * hero on its bearer's team. The effect reduces only damage flagged as tower damage. Because the
 * aura refreshes the effect every Update, heroes keep the reduction while the aura lasts and lose
 * it about a second after it stops.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Conditions
{
    //Skill: Borvan Tier 1
    public class BoneAura : Condition
    {
        private float towerDamageReduction;

        public BoneAura(float towerDamageReduction) : base(ConditionType.BONE_AURA, 0.0f, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;

            this.towerDamageReduction = towerDamageReduction;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);

            List<Unit> playersTeam = affected.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;
            // The team list holds the bearer's own side, so a hero bearer receives the effect as
            // well.
            foreach (Unit unit in playersTeam)
            {
                if (unit is HeroUnit)
                    unit.ApplyCondition(new BoneAuraEffect(towerDamageReduction, 1f));
            }
        }
    }

    public class BoneAuraEffect : Condition
    {
        private float towerDamageReduction;

        public BoneAuraEffect(float towerDamageReduction, float duration)
            : base(ConditionType.BONE_AURA_EFFECT, duration, 1)
        {
            IsPositive = true;
            CannotBeDispelled = false;

            this.towerDamageReduction = towerDamageReduction;
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            // Other damage passes through unchanged. Example: a 30% reduction turns a 25-damage
            // tower hit into 17.5, rounded up to 18.
            if (SpecialMath.ContainsFlag(damageSourceFlag, Unit.DAMAGE_SOURCE_FLAG.TOWER))
            {
                return Mathf.CeilToInt(damage* (1 - towerDamageReduction));
            }
            return damage;
        }
    }
}
