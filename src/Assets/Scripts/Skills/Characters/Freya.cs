/*
 * Implements a hero skill that fires a projectile at the caster's living target and applies
 * Torment to whatever the projectile hits. When the caster's Attribute1 value is positive, the hit
 * also spreads a scaled Torment to other units within a fixed tile radius around the original
 * target. GetCustomAttributeParams exposes that radius to the first attribute's parameters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Freya : Skill
    {
        public const float AOE_TILES_RADIUS = 5f;

        float Duration;
        float Debuff;

        public Freya(int level = 0) : base(HeroType.FREYA, level)
        {
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            Debuff = ExtractScaling("Debuff");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            if (self.Target != null && self.Target.IsAlive)
            {
                // The target is captured when the skill is cast, so the splash centre and the
                // exclusion check use it even if the caster retargets before impact.
                var target = self.Target;
                ProjectileManager.AddProjectile(new Projectile(self, new TargetUnit(self.Target), 0, null, true, true, (aTarget) =>
                {
                    if (aTarget.IsUnit)
                    {
                        aTarget.ApplyCondition(new Conditions.Torment(Duration, Debuff));
                        float attributeValue = self.GetCurrentAttributeValue(AttributeType.Attribute1);
                        // The splash only happens for a positive attribute value, and its strength
                        // is multiplied by that value. For example, a Debuff of 0.2 with an
                        // attribute of 2 gives 0.4.
                        if (attributeValue > 0)
                        {
                            float totalDebuff = Debuff * attributeValue;

                            // The side flag passed here is the negation of the caster's
                            // IsFriendly.
                            List<Unit> units = Skill.GetUnitsInRadius(target.position, !self.IsFriendly, Skill.RadiusInTiles(AOE_TILES_RADIUS));
                            foreach (Unit unit in units)
                            {
                                // The main target is skipped because it already received the base
                                // Torment above.
                                if (unit == target)
                                {
                                    continue;
                                }
                                unit.ApplyCondition(new Conditions.Torment(Duration, totalDebuff));
                                // Only splashed units are reported through OnUnitAffectedBySkill;
                                // the directly hit target is not.
                                OnUnitAffectedBySkill(self, unit);
                            }
                        }
                    }
                }, HeroType.FREYA));
            }

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{1}", Duration.ToString())
                .Replace("{0}", Display100(Debuff));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 0)
            {
                // Only attribute index 0 gets AOE_TILES_RADIUS appended as a third parameter.
                return new object[] { param1, param2, AOE_TILES_RADIUS };
            }
            else
            {
                return new object[] { param1, param2 };
            }
        }
    }
}
