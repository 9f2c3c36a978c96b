/*
 * Cuts every incoming hit by DamageReduction, truncating toward zero, so 7 damage at 0.25 becomes
 * 5.
 */
namespace Talents
{
    public class DragonSkin : Talent
    {
        private float DamageReduction;

        public DragonSkin(int level) : base(TalentType.DRAGON_SKIN, level)
        {
            DamageReduction = GetFloat("DamageReduction");
        }

        public override int BeforeDamageIsTaken(HeroUnit self, Unit dmgOwner, int damage)
        {
            damage = (int)(damage * (1f - DamageReduction));
            return damage;
        }
    }
}
