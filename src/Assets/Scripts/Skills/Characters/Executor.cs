/*
 * Damages the target unit, or else a live target building, with damage that grows with the
 * target's missing health. Units below a health fraction set by the caster's first attribute are
 * executed outright. Buildings take the same formula through GetDamageVersusBuildings but cannot
 * be executed.
 */
using UnityEngine;

namespace Skills
{
    public class Executor : Skill
    {
        float MinDamage;
        float Scaling;

        public Executor(int level = 0) : base(HeroType.EXECUTOR, level)
        {
            MinDamage = SpecialMath.ToFloat(SkillConst["MinDamage"]);
            Scaling = ExtractScaling("Scaling");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            float scaling = Scaling;
            float minDamageMult = scaling * MinDamage;
            // percentOfTheScaling below runs from minDamageMult*100 at full health to Scaling*100
            // at zero health. With Scaling 2 and MinDamage 0.25, minDamageMult is 0.5 and
            // maxDamageMult is 1.5, so 40 percent missing health gives 40*1.5+50 = 110.
            float maxDamageMult = scaling - minDamageMult;

            if (self.Target != null && self.Target.IsAlive)
            {
                SpawnSpecialEffect("FxPrefabs/xExecutorSkill",  XffectManager.XffectType.EXECUTOR_SKILL, self);

                int missingHealthPercent = Mathf.Clamp(Mathf.RoundToInt(100.0f - self.Target.PercentHealth * 100.0f), 0, 100);
                float percentOfTheScaling = missingHealthPercent * maxDamageMult + minDamageMult * 100;
                int damage = Mathf.CeilToInt(percentOfTheScaling * baseDamage);

                Unit.DAMAGE_SOURCE_FLAG flag = Unit.DAMAGE_SOURCE_FLAG.HERO;
                string combatText = null;

                float executeByPercent = self.GetCurrentAttributeValue(AttributeType.Attribute1);
                if (executeByPercent > 0)
                {
                    float percent = (float)self.Target.CurrentHealth / (float)self.Target.MaxHealth;
                    // Attribute 0.2 against a target at 15 percent health executes it with
                    // int.MaxValue true damage and the execution combat text.
                    if (executeByPercent > percent)
                    {
                        damage = int.MaxValue;
                        flag |= Unit.DAMAGE_SOURCE_FLAG.TRUE_DAMAGE;
                        combatText = "<fct_execution>";
                    }
                }

                // The attacker passed here is the caster's Master, not the caster.
                self.Target.Hit(damage, self.Master, flag);

                self.Target.SpawnDamageCombatText(self.Target.LastDamageTakenValue, combatText);

                OnUnitAffectedBySkill(self, self.Target);
            }
            else if (self.TargetBuilding != null && self.CanAttackBuildings && !self.TargetBuilding.IsDestroyed)
            {
                SpawnSpecialEffect("FxPrefabs/xExecutorSkill", XffectManager.XffectType.EXECUTOR_SKILL, self);

                int missingHealthPercent = Mathf.Clamp(Mathf.RoundToInt(100.0f - self.TargetBuilding.PercentHealth * 100.0f), 0, 100);
                float percentOfTheScaling = missingHealthPercent * maxDamageMult + minDamageMult * 100;
                int damage = Mathf.CeilToInt(percentOfTheScaling * baseDamage);
                self.TargetBuilding.CurrentHealth -= Skill.GetDamageVersusBuildings(damage);
            }

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            // The description works on Scaling*100 and its MinDamage share of that.
            float scaling = Scaling * 100;
            float minDamageMult = scaling * MinDamage;

            return RawTranslation
                .Replace("{1}", Display100(scaling))
                .Replace("{0}", Display100(minDamageMult));
        }
    }
}
