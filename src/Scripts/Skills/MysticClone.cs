using UnityEngine;

namespace Skills
{
	public class MysticClone : Skill
	{
		// clone must be pair of a specific Mystic
		public HeroUnit myParent;

		public MysticClone() : base(HeroType.UNKNOWN, 0)
		{

		}

		public override int GetMaxEnergy(HeroUnit self)
		{
			return 0;
		}

		public override void AfterUpdate(HeroUnit self)
		{
			base.AfterUpdate(self);
			if (Main.gameplayType != GameplayType.Village && myParent != null) // only outside the village
			{
				if (myParent.IsAlive && self.IsDead)
				{
					myParent.CurrentHealth = 0;
				}
				else if (self.IsAlive && myParent.IsDead)
				{
					self.CurrentHealth = 0;
				}
			}
		}

		protected override bool CanUseSkillEnergyCheck(HeroUnit self, int currentEnergy)
		{
			return false;   // has no energy to use (passive)
		}

		public override void OnUse(HeroUnit self, int baseDamage)
		{
			PostSkillUse();
		}

		public override string ProcessTranslation()
		{
			return "You shouldn't be able to see this.";
		}
	}
}
