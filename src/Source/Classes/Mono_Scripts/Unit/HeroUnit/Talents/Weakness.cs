/*
 * Drains energy from hero targets on hit without changing the damage dealt.
 */
namespace Talents
{
    public class Weakness : Talent
    {
        private int EnergyReduction;
        public Weakness(int level) : base(TalentType.WEAKNESS, level)
        {
            EnergyReduction = GetInt("EnergyReduction");
        }

        public override int BeforeDamageIsDealt(HeroUnit self, Unit target, int damage)
        {
            if (target.Type == Unit.UnitType.HERO)
            {
                var targetHero = (HeroUnit)target;
                // Not clamped here: a current energy of 10 with a reduction of 15 passes -5 to
                // SetEnergy.
                int nextEnergy = targetHero.CurrentEnergy - EnergyReduction;
                targetHero.SetEnergy(nextEnergy);
            }
            return damage;
        }
    }
}
