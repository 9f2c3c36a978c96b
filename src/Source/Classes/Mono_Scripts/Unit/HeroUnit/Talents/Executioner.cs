/*
 * Boosts damage against units whose PercentHealth is strictly below ReqHealth, truncated toward
 * zero; 40 damage with a DamageBonus of 0.25 becomes 50. Building targets use the unchanged base
 * overload.
 */
namespace Talents
{
    public class Executioner : Talent
    {
        private float ReqHealth;
        private float DamageBonus;
        public Executioner(int level) : base(TalentType.EXECUTIONER, level)
        {
            ReqHealth = GetFloat("ReqHealth");
            DamageBonus = GetFloat("DamageBonus");
        }

        public override int BeforeDamageIsDealt(HeroUnit self, Unit target, int damage)
        {
            if (target.PercentHealth < ReqHealth)
            {
                return (int)(damage * (1f + DamageBonus));
            }
            return damage;
        }
    }
}
