/*
 * Magni's skill puts a thorns condition on itself. In dungeons, an attribute sets a damage-taken
 * multiplier at spawn. That multiplier scales every incoming hit and is divided back out of the
 * thorns amplification.
 */
using System;
using UnityEngine;

namespace Skills
{
	public class Magni : Skill
	{
		private float Duration;
		private float Ampify;
		private float Absorb;

		private float damageTakenMultiplier = 1f;

		public Magni(int level = 0) : base(HeroType.MAGNI, level)
		{
			Duration = SkillConst["Duration"].ToFloat();
			Ampify = ExtractScaling("Ampify");
			Absorb = ExtractScaling("Absorb");
		}

		protected override void OnSpawn(HeroUnit self)
		{
			if (DungeonHelper.IsDungeon)
			{
				// For example, attribute 1 at 0.2 gives 0.8, so a hit of 100 becomes 80. Outside
				// dungeons the multiplier stays 1.
				damageTakenMultiplier = 1f - self.GetCurrentAttributeValue(1);
			}
		}

		public override int BeforeDamageIsTaken(HeroUnit self, Unit damageOwner, int damage)
		{
			return Mathf.CeilToInt(damage * damageTakenMultiplier); // apply damage reduction increase
		}

		public override void OnUse(HeroUnit self, int baseDamage)
		{			
			// Dividing by the multiplier offsets the reduction. At 0.8, the amplification becomes
			// Ampify × 1.25.
			self.ApplyCondition(new Conditions.Thorns(Duration, Absorb, Ampify * (1f / damageTakenMultiplier), self));
			OnUnitAffectedBySkill(self, self);
			PostSkillUse();
		}

		public override string ProcessTranslation()
		{
			return RawTranslation.Replace("{1}", Display100(Absorb)).Replace("{0}", Duration.ToString()).Replace("{2}", Display100(Ampify));
		}
	}
}
