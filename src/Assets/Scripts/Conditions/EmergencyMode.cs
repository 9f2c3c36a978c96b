/*
 * Watches the bearer's team for any living hero, with a health bar still in place, whose health
 * falls to 20% or less. When one is found, the bearer uses its emergency skill and then waits 60
 * seconds before watching again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Conditions
{
    //Skill: Ornulf1B
    public class EmergencyMode : Condition
    {
        public const float TOTAL_COOLDOWN = 60f;
        public const float TRIGGER_HEALTH = 0.20f;

        private float skillBuff;
        private float cooldown;

        public EmergencyMode(float skillBuff) : base(ConditionType.EMERGENCY_MODE, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = true;

            // A cooldown of zero lets the first Update scan at once.
            cooldown = 0f;
            this.skillBuff = skillBuff;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            cooldown -= Time.deltaTime;
            if (cooldown <= 0)
            {
                List<Unit> team = affected.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;

                foreach (Unit unit in team)
                {
                    if (unit.IsAlive && unit is HeroUnit)
                    {
                        // The test is inclusive, so a hero at exactly 0.20 health triggers it.
                        if (!unit.IsHealthBarDestroyed && unit.PercentHealth <= TRIGGER_HEALTH)
                        {
                            cooldown = TOTAL_COOLDOWN;
                            // The bearer uses the skill, not the hero in danger, so the bearer
                            // must be a HeroUnit or this cast throws.
                            HeroUnit hu = (HeroUnit)affected;
                            hu.UseEmergencySkill(skillBuff);
                            // Returning here skips the 0.5-second reset below, so the 60-second
                            // cooldown stays in place.
                            return;
                        }
                    }
                }
                // When no hero is in danger, the next scan comes 0.5 seconds later, so the team is
                // checked twice a second rather than every frame.
                cooldown = 0.5f;
            }
        }
    }
}
