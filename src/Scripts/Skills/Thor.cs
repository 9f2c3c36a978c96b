/*
 * Thor's skill gives a Thunderstorm condition to every living, non-ghost hero from the church on
 * the caster's team. Normal use passes a power of 1; emergency use passes its multiplier into the
 * same code, where it raises both damage and reduction.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Skills
{
    public class Thor : Skill
    {
        private float Duration;
        private float Damage;
        private float Reduction;

        public Thor(int level = 0) : base(HeroType.THOR, level)
        {
            Duration = SkillConst["Duration"].ToFloat();
            Damage = ExtractScaling("Damage");
            Reduction = ExtractScaling("Reduction");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
			CommonSkillCode(self, baseDamage, 1);
        }

		public override bool OnEmergencyUse(HeroUnit self, int baseDamage, float emergencyMultipier)
		{
			CommonSkillCode(self, baseDamage, emergencyMultipier);
			return true;
		}

		private void CommonSkillCode(HeroUnit self, int baseDamage, float powerMultiplier)
		{
			List<Unit> list = self.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;

			// can get carried away here if we change Skill execution frames
			int turnCount = Mathf.CeilToInt(Duration / 1f);

			// talent damage bonus only applies in defence mode
			if (Main.gameplayType == GameplayType.Defence)
			{
				// Attribute 1 raises the base damage first. For example, 0.5 turns 100 into 150.
				float talentDamage = self.GetCurrentAttributeValue(1);
				if (talentDamage > 0)
				{
					baseDamage = Mathf.CeilToInt(baseDamage * (1f + talentDamage));
				}
			}

			// For example, Damage 0.6, power 1, 3 turns and base 100 give ceil(20) = 20 per turn.
			int damagePerTurn = Mathf.CeilToInt(Damage * powerMultiplier / turnCount * baseDamage);
			foreach (Unit u in list)
			{
				if (u.IsAlive && u is HeroUnit && !u.IsGhost && u.SpawnSource == Unit.SPAWN_SOURCE.CHURCH)
				{
					// For example, Reduction 0.3 at power 2 gives 1 − 0.6 = 0.4.
					u.ApplyCondition(new Conditions.Thunderstorm(turnCount, damagePerTurn, 1f - Reduction * powerMultiplier, self));
					OnUnitAffectedBySkill(self, u);
				}
			}

			PostSkillUse();
		}

		public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{2}", Display100(Damage)).Replace("{1}", Display100(Reduction)).Replace("{0}", Duration.ToString());
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
			if (attributeIndex == 0)
			{
				// Attribute 0 gets the fixed values 20 and 60.
				return new object[] { param1, param2, 20f, 60f };
			}
			return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
		}
    }
}
