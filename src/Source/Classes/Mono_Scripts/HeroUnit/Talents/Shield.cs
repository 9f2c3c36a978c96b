/*
 * Reflects part of each incoming hit back to its source and lets the hero take only the rest.
 */
using UnityEngine;

namespace Talents
{
    public class Shield : Talent
    {
        private float DamageReflect;

        public Shield(int level) : base(TalentType.SHIELD, level)
        {
            DamageReflect = GetFloat("DamageReflect");
        }

        public override int BeforeDamageIsTaken(HeroUnit self, Unit dmgOwner, int damage)
        {
            // Rounds down, so 15 damage at 0.2 reflects 3 and the hero takes 12; the cut applies
            // even when there is no owner to hit.
            var reflectedDmg = Mathf.FloorToInt(damage * DamageReflect);
            if (dmgOwner != null)
                dmgOwner.Hit(reflectedDmg, null, Unit.DAMAGE_SOURCE_FLAG.REFLECTED_ATTACK | Unit.DAMAGE_SOURCE_FLAG.DROP_TO_NORMAL);
            return damage - reflectedDmg;
        }
    }
}
