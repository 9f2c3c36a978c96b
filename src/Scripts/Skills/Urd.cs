/*
 * Urd's skill heals every living, damaged unit on the caster's team by a fraction of that unit's
 * max health and gives each a Prophecy buff. Non-ghost heroes also get Regeneration carrying the
 * same amount. Normal use has power 1, and emergency use passes its multiplier.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Urd : Skill
    {
        private float BuffDuration;
        private float HotDuration;
        private float Healing;
        private float Buff;

        public Urd(int level = 0) : base(HeroType.URD, level)
        {
            BuffDuration = SkillConst["BuffDuration"].ToFloat();
            HotDuration = SkillConst["HotDuration"].ToFloat();
            Healing = ExtractScaling("Healing");
            Buff = ExtractScaling("Buff");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
			CommonSkillCode(self, 1);
        }

		public override bool OnEmergencyUse(HeroUnit self, int baseDamage, float emergencyMultipier)
		{
			CommonSkillCode(self, emergencyMultipier);
			return true;
		}

		private void CommonSkillCode(HeroUnit self, float powerMultiplier)
		{
			List<Unit> list = (self.IsFriendly) ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;

			if (Main.gameplayType == GameplayType.Defence)
			{
				float talentPower = self.GetCurrentAttributeValue(1);
				if (talentPower > 0)
				{
					// In Defence only, attribute 1 multiplies the power. For example, talent 0.5
					// with emergency 2 gives 3.
					powerMultiplier *= 1f + talentPower;
				}
			}

			foreach (Unit u in list)
			{
				// Units at full health are skipped entirely, so they get no buff either.
				if (u.IsAlive && u.CurrentHealth != u.MaxHealth)
				{
					// Scales by the unit's own max health, not the caster's damage.
					int amount = Multiply(Healing * powerMultiplier, u.MaxHealth);
					u.Heal(amount, 1f, true);
					u.ApplyCondition(new Conditions.Prophecy(1f + Buff, BuffDuration));
					if (u is HeroUnit && !u.IsGhost)
					{
						// For example, an amount of 300 with HotDuration 4 passes 75.
						u.ApplyCondition(new Conditions.Regeneration(HotDuration, Mathf.RoundToInt((float)amount / HotDuration), self));
					}
					Skill.OnUnitAffectedBySkill(self, u);
				}
			}
			PostSkillUse();
		}

		public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{3}", HotDuration.ToString()).Replace("{2}", BuffDuration.ToString()).Replace("{1}", Display100(Buff)).Replace("{0}", Display100(Healing));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
			if (attributeIndex == 0)
			{
				return new object[] { param1, param2, 20f, 60f };
			}
			return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
		}
    }
}
