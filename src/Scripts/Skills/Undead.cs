/*
 * Undead's skill applies Weakness to every enemy within 2 units of the caster's position, using
 * the skill's duration, its debuff and attribute 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Undead : Skill
    {
        private float Duration;
        private float Debuff;

        public Undead(int level = 0) : base(HeroType.UNDEAD, level)
        {
            Duration = SkillConst["Duration"].ToFloat();
            Debuff = ExtractScaling("Debuff");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
		{
            List<Unit> list = Skill.GetUnitsInRadius(self.position, !self.IsFriendly, 2f);
			foreach (Unit u in list)
			{
				// Attribute 0 is read again for each unit and passed with the debuff.
				u.ApplyCondition(new Conditions.Weakness(Duration, Debuff, self.GetCurrentAttributeValue(0)));
				Skill.OnUnitAffectedBySkill(self, u);
			}
            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{1}", Duration.ToString()).Replace("{0}", Display100(Debuff));
        }
    }
}
