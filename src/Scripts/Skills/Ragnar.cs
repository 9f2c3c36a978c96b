/*
 * Ragnar's skill makes its living target bleed, with doubled stacks when the caster is a Loki
 * hero. If attribute 0 is positive, every other enemy within a fixed tile radius of the target
 * also bleeds, with scaled damage. With no living target, only PostSkillUse runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Ragnar : Skill
    {
        /// <summary>
        /// Given in tiles and converted through RadiusInTiles before the unit search.
        /// </summary>
        public const float AOE_TILES_RADIUS = 5.0f;

        private float Duration;
        private float Damage;
        private int Stacks;

        public Ragnar(int level = 0) : base(HeroType.RAGNAR, level)
        {
            Duration = SkillConst["Duration"].ToFloat();
            Damage = ExtractScaling("Damage");
            Stacks = (int)ExtractScaling("Stacks");
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 100;
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            if (self.Target != null && self.Target.IsAlive)
            {
				// This applies when Loki runs the skill in its stead, since Loki passes its own
				// unit as self.
				if (self.HeroType == HeroType.LOKI)
				{
                    self.Target.ApplyCondition(new Conditions.Bleeding(Multiply(Damage, baseDamage), Stacks * 2, Duration, self));
                }
				else
				{
                    self.Target.ApplyCondition(new Conditions.Bleeding(Multiply(Damage, baseDamage), Stacks, Duration, self));
                }
				
                OnUnitAffectedBySkill(self, self.Target);

                float aoeDamageModifier = self.GetCurrentAttributeValue(0);
                if (aoeDamageModifier > 0f)
                {
                    // The spread uses Damage scaled by the attribute. For example, 0.4 × 0.5 gives
                    // 0.2, and the bleed keeps the normal Stacks even for Loki.
                    int aoeDamage = Multiply(Damage * aoeDamageModifier, baseDamage);
                    List<Unit> unitsClose = GetUnitsInRadius(self.Target.position, !self.IsFriendly, RadiusInTiles(AOE_TILES_RADIUS));
                    foreach (Unit u in unitsClose)
                    {
                        // The main target already has its bleed, so it is skipped.
                        if (u == self.Target) continue;
                        u.ApplyCondition(new Conditions.Bleeding(aoeDamage, Stacks, Duration, self));
                        OnUnitAffectedBySkill(self, u);
                    }
                }

                SpawnSpecialEffect("FxPrefabs/xRagnarSkill", XffectManager.XffectType.RAGNAR_SKILL, self, self.Target, -5f, 0f);
            }

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{0}", Display100(Damage)).Replace("{1}", Duration.ToString()).Replace("{2}", Display(Stacks));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 0)
            {
                return new object[] { param1, param2, AOE_TILES_RADIUS };
            }
            // Attributes other than 0 return only the two params, without calling the base.
            return new object[] { param1, param2 };
        }
    }
}
