/*
 * Raises the hero's health multiplier by the level's BonusHealth, so 0.2 gives 1.2.
 */
namespace Talents
{
    public class Toughie : Talent
    {
        private float BonusHealth;

        public Toughie(int level) : base(TalentType.TOUGHIE, level)
        {
            BonusHealth = GetFloat("BonusHealth");
        }

        public override float GetHealthMultiplier()
        {
            return 1 + BonusHealth;
        }
    }
}
