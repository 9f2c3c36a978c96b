/*
 * Raises the hero's damage multiplier by the level's BonusDamage, so 0.15 gives 1.15.
 */
namespace Talents
{
    public class Fighter : Talent
    {
        private float BonusDamage;

        public Fighter(int level) : base(TalentType.FIGHTER, level)
        {
            BonusDamage = GetFloat("BonusDamage");
        }

        public override float GetDamageMultiplier()
        {
            return 1 + BonusDamage;
        }
    }
}
