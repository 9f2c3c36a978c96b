/*
 * Tyr's skill is never triggered by energy. Each basic hit that can gain energy adds a stack up to
 * MaxStacks, which is shown as the energy percent and raises the damage multiplier. Full stacks
 * bring the full damage reduction and a one-time stun, immortality and effect. Below full,
 * attribute 0 scales the reduction.
 */
using System;
using UnityEngine;

namespace Skills
{
	public class Tyr : Skill
	{
		public const float HEALING_PULSE_COOLDOWN = 15f;

		private int MaxStacks;
        private float DmgPerHit;
        private float Reduction;

		private int currStacks = 0;
		private bool superTyr = false;

        public Tyr(int level = 0) : base(HeroType.TYR, level)
        {
            MaxStacks = SkillConst["MaxStacks"].ToInt();
            DmgPerHit = ExtractScaling("DmgPerHit");
            Reduction = ExtractScaling("Reduction");
        }

        protected override bool CanUseSkillEnergyCheck(HeroUnit self, int currentEnergy)
        {
            return false;
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 0;
        }

		public override void OnUse(HeroUnit self, int baseDamage)
		{
			PostSkillUse();
		}

        public override void OnBasicDamageApply(HeroUnit self, Unit target, int damage)
        {
            if (CannotGainEnergy(self))
            {
                return;
            }

            // For example, with MaxStacks 10, four hits show 0.4 energy.
            currStacks = Mathf.Min(currStacks + 1, MaxStacks);
			self.EnergyPercent = (float)currStacks / (float)MaxStacks;
            if (currStacks >= MaxStacks)
            {
				// The flag makes the stun, immortality and effect fire only once per skill
				// instance.
				if (!superTyr)
				{
					superTyr = true;
					self.ApplyCondition(new Conditions.Stun(1f)); // for extra visual hype
					self.ApplyCondition(new Conditions.Immortality(1f));
					SpawnShurikenFx("FxPrefabs/xTyrEffect", self.transform);
				}
                // Once stacks are full, every basic hit spawns combat text.
                target.SpawnDamageCombatText(damage);
            }
        }

        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{0}", Display100(DmgPerHit)).Replace("{1}", Display100(MaxStacks * DmgPerHit)).Replace("{2}", Display100(Reduction));
        }

        public override float GetDamageMultiplier()
        {
            // For example, 10 stacks at 0.05 per hit give 1.5.
            return 1f + currStacks * DmgPerHit;
        }

        public override int BeforeDamageIsTaken(HeroUnit self, Unit damageOwner, int damage)
        {
			// support for the reduction talent
			if (currStacks >= MaxStacks)
			{
				// For example, Reduction 0.3 turns 100 into 70. Below full stacks with talent 0.5,
				// ceil(100 × 0.85) gives 85, and talent 0 leaves the damage unchanged.
				return Mathf.CeilToInt(damage * (1 - Reduction));
			}
			else
			{
				float talentReduction = self.GetCurrentAttributeValue(0);
				return Mathf.CeilToInt(damage * (1 - Reduction * talentReduction));
			}
        }

        public override bool RequestAlternativePower()
        {
            return true;
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 1)
			{
				// Attribute 1 gets the healing pulse cooldown.
				return new object[] { param1, param2, HEALING_PULSE_COOLDOWN };
			}
            return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
        }
    }
}
