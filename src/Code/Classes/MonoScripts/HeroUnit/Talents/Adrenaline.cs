/*
 * Raises the hero's attack speed multiplier by the level's BonusAtkSpeed value, so 0.1 gives 1.1.
 */
namespace Talents
{
    public class Adrenaline : Talent
    {
        private float BonusAtkSpeed;
        public Adrenaline(int level) : base(TalentType.ADRENALINE, level)
        {
            BonusAtkSpeed = GetFloat("BonusAtkSpeed");
        }

        public override float GetAttackSpeedMultiplier()
        {
            return 1f + BonusAtkSpeed;
        }
    }
}
