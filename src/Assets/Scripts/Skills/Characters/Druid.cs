/*
 * Puts a Vivify condition on every HeroUnit on the caster's side, with the side picked by the
 * caster's friendliness. Each condition gets the duration, the leech value and the caster's first
 * attribute value as read at cast time.
 */
using System.Collections.Generic;

namespace Skills
{
    public class Druid : Skill
    {
        /// <summary>
        /// Public constant appended to the description parameters of attribute index 1.
        /// </summary>
        public const float RESTORATION_TICK = 5;

        public float Duration;
        float Leech;

        public Druid(int level = 0) : base(HeroType.DRUID, level)
        {
            // Duration is read straight from SkillConst rather than through ExtractScaling, and
            // the description prints it with ToString rather than Display100.
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            Leech = ExtractScaling("Leech");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            List<Unit> teamList;
            if (self.IsFriendly)
            {
                teamList = UnitManager.Instance.GetTeamFriendly;
            }
            else
            {
                teamList = UnitManager.Instance.GetTeamNotFriendly;
            }

            foreach (Unit unit in teamList)
            {
                // Non-hero units in the team list are skipped.
                if (unit is HeroUnit)
                {
                    unit.ApplyCondition(new Conditions.Vivify(Duration, Leech, self.GetCurrentAttributeValue(AttributeType.Attribute1)));

                    OnUnitAffectedBySkill(self, unit);
                }
            }
            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
            .Replace("{0}", Duration.ToString())
            .Replace("{1}", Display100(Leech));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 1)
            {
                return new object[] { param1, RESTORATION_TICK };
            }
            else
            {
                return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
            }
        }
    }
}
