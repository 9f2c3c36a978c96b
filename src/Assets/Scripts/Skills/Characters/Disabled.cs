/*
 * Stands in for a hero with no usable skill. It never passes the energy check, earns no energy
 * from hits or damage taken, and reports level -1 whatever level it was built with. Using it only
 * runs PostSkillUse, and its text depends on whether the hero has a skill to level.
 */
namespace Skills
{
    /// <summary>
    /// Disabled skill.
    /// </summary>
    public class Disabled : Skill
    {
        /// <summary>
        /// When true, GetMaxEnergy returns 0 instead of the base maximum.
        /// </summary>
        private bool hideEnergyBar;

        public Disabled(int level = 0, bool hideEnergyBar = false, HeroType heroType = HeroType.UNKNOWN) : base(heroType, level)
        {
            this.hideEnergyBar = hideEnergyBar;
        }

        /// <summary>
        /// Fixed at -1, so the level passed to the constructor has no effect on what callers read
        /// here.
        /// </summary>
        public override int Level { get { return -1; } }

        public override string ProcessTranslation()
        {
            return Translate.Simple("Skill.DisabledDescription", false);
        }

        public override string ProcessTranslation(Hero self)
        {
            // Any result other than -1 means the hero has a skill to level, so the how-to-level
            // text replaces the plain disabled description.
            if (self.FindMaxSkillLevel() != -1)
            {
                return Translate.Simple("Skill.HowToLevelDescription", false);
            }
            else
            {
                return ProcessTranslation();
            }
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            PostSkillUse();
        }

        protected override bool CanUseSkillEnergyCheck(HeroUnit self, int currentEnergy)
        {
            return false;
        }

        public override int EnergyOnBasicHit(HeroUnit self, Unit target)
        {
            return 0;
        }

        public override int EnergyOnBasicHit(HeroUnit self, Building target)
        {
            return 0;
        }

        public override int EnergyOnDamageTaken(HeroUnit self, Unit attacker)
        {
            return 0;
        }

        /// <summary>
        /// Display no energy bar when it is set to be hidden.
        /// </summary>
        public override int GetMaxEnergy(HeroUnit self)
        {
            return hideEnergyBar ? 0 : base.GetMaxEnergy(self);
        }
    }
}
