/*
 * Splashes a share of each basic hit onto other units near the target, on the target's side.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Talents
{
    public class WideStrike : Talent
    {
        private const float RADIUS = 1.5f;
        private float AreaDamage;
        public WideStrike(int level) : base(TalentType.WIDE_STRIKE, level)
        {
            AreaDamage = GetFloat("AreaDamage");
        }

        public override void OnBasicDamageApply(HeroUnit self, Unit target, int damage)
        {
            List<Unit> units = Skill.GetUnitsInRadius(target.position, target.IsFriendly, RADIUS, int.MaxValue);
            // Rounds up, so 30 damage at 0.25 gives 8.
            int dmg = Mathf.CeilToInt(damage * AreaDamage);
            foreach (Unit unit in units)
            {
                if (unit == target) continue;
                unit.Hit(dmg, self, Unit.DAMAGE_SOURCE_FLAG.EXPLOSIVE_ATTACK | Unit.DAMAGE_SOURCE_FLAG.DROP_TO_NORMAL);
                // Each splash hit is also passed to the hero's skill as a basic damage
                // application, using the splash amount.
                self.Hero.Skill.OnBasicDamageApply(self, unit, dmg);
            }
        }
    }
}
