/*
 * Slows opposing units hit by the hero's skill effects by applying a Traumatized condition for
 * DURATION.
 */
using UnityEngine;
namespace Talents
{
    public class Trauma : Talent
    {
        private const float DURATION = 3.0f;
        private float SpeedSlow;

        public Trauma(int level) : base(TalentType.TRAUMA, level)
        {
            SpeedSlow = GetFloat("SpeedSlow");
        }

        public override void OnSkillEffectApplied(HeroUnit self, Unit target)
        {
            // Targets on the hero's own side are ignored.
            if (target.IsFriendly != self.IsFriendly)
            {
                // The condition gets the remaining speed fraction, so a SpeedSlow of 0.3 passes
                // 0.7.
                target.ApplyCondition(new Conditions.Traumatized(1f - SpeedSlow, DURATION));
            }
        }
        public override string GetTranslatedDescription(string optionalStyle = "main")
        {
            return base.GetTranslatedDescription(optionalStyle).Replace("{1}", "" + DURATION);
        }
    }
}
