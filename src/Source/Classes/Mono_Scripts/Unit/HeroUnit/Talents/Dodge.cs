/*
 * Cuts a single large hit by DamageReduction when it reaches ReqHealth of the hero's maximum
 * health.
 */
namespace Talents
{
    public class Dodge : Talent
    {
        private float ReqHealth;
        private float DamageReduction;

        public Dodge(int level) : base(TalentType.DODGE, level)
        {
            ReqHealth = GetFloat("ReqHealth");
            DamageReduction = GetFloat("DamageReduction");
        }

        public override int BeforeDamageIsTaken(HeroUnit self, Unit dmgOwner, int damage)
        {
            // With 1000 max health and a ReqHealth of 0.1, hits of 100 or more qualify; 200 damage
            // at 0.25 becomes 150.
            if (self.MaxHealth * ReqHealth <= damage)
            {
                return (int)(damage * (1f - DamageReduction));
            }
            return damage;
        }
    }
}
