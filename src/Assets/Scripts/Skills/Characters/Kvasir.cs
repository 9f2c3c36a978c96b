/*
 * Puts a Bladestorm condition on the caster, passing a tick count, the damage per tick, a debuff
 * factor, the tick interval, the caster and a multiplier taken from the first attribute.
 */
using UnityEngine;

namespace Skills
{
    public class Kvasir : Skill
    {
        float Duration;
        float TickEvery;
        float Damage;
        float Debuff;

        public Kvasir(int level = 0) : base(HeroType.KVASIR, level)
        {
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            TickEvery = SpecialMath.ToFloat(SkillConst["TickEvery"]);
            Damage = ExtractScaling("Damage");
            Debuff = ExtractScaling("Debuff");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            int ticks = Mathf.CeilToInt(Duration / TickEvery);
            // Duration 4 with TickEvery 0.5 gives 8 ticks, and Damage 2 on base 100 gives 25 per
            // tick.
            int damage = Mathf.CeilToInt(Damage * baseDamage / ticks);
            // Debuff 0.3 passes 0.7, and any Debuff above 1 is clamped to 0. An Attribute1 of 0.2
            // passes 1.2.
            self.ApplyCondition(new Conditions.Bladestorm(ticks, damage, Mathf.Clamp01(1 - Debuff), TickEvery, self, 1 + self.GetCurrentAttributeValue(AttributeType.Attribute1)));

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{0}", Display100(Damage))
                .Replace("{1}", Duration.ToString())
                .Replace("{2}", Display100(Debuff));
        }
    }
}
