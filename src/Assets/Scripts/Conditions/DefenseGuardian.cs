/*
 * An undispellable shield that fully blocks one incoming hit per stack for as long as defender
 * spells are active.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Jarl Tier 2B
    public class DefenseGuardian : Condition
    {
        public DefenseGuardian(int stacks) :
            base(ConditionType.DEFENSE_GUARDIAN, 0, stacks, stacks)
        {
            CannotBeDispelled = true;
            IsPositive = true;
        }

        public override bool Expired
        {
            get { return !MagicManager.defendersSpellsActive; }
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            // A unit with no unitsAnimation gets no block, because the floating text needs its bar
            // offset. Once stacks reach zero the condition stays on but lets all damage through.
            if (Stacks > 0 && affected.unitsAnimation != null)
            {
                Stacks--;
                SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.Block"), affected.position, affected.unitsAnimation.BarOffsetY, 2.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                return 0;
            }
            return damage;
        }

        public override void MergeWith(Condition similarCondition)
        {
            //No merge
        }
    }
}
