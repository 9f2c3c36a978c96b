/*
 * Hits the current unit or building target, and heals the caster when there is no target or the
 * target ends up dead or destroyed. In Defence games outside dungeons it also splashes extra hits
 * around the target, scaled by the caster's second attribute. The main hit and every splash hit go
 * through HitTarget, which shares one procAnimation flag, so the hit effect spawns once after all
 * hits if any of them set it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Skills
{
    public class Dominator : Skill
    {
        /// <summary>
        /// Splash radius, passed unconverted to GetUnitsInRadius. It is also appended to the
        /// description parameters of attribute index 1.
        /// </summary>
        const float ATTR_RADIUS = 5;

        float Damage;
        float Heal;

        public Dominator(int level = 0) : base(HeroType.DOMINATOR, level)
        {
            Damage = ExtractScaling("Damage");
            Heal = ExtractScaling("Heal");
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 100; //10 seconds charge
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            bool procAnimation = false;
            HitTarget(self.Target, self.TargetBuilding, ref procAnimation, self, baseDamage);

            float attrValue = 0;
            // Splash exists only in Defence games that are not dungeons; elsewhere attrValue stays
            // 0 and the splash block is skipped.
            if (Main.gameplayType == GameplayType.Defence && Main.selectedType != Main.COMBAT_TYPE.DUNGEON)
            {
                attrValue = self.GetCurrentAttributeValueNotProtectedFromLoki(AttributeType.Attribute2);
            }

            if (attrValue > 0)
            {
                Vector2 centerPosition = self.CenterPosition;
                // Splash centres on the target unit, else on the building if the caster can attack
                // buildings, else on the caster.
                if (self.Target != null)
                {
                    centerPosition = self.Target.CenterPosition;
                }
                else if (self.TargetBuilding != null && self.CanAttackBuildings)
                {
                    centerPosition = self.TargetBuilding.BuildingVector();
                }

                // This value becomes HitTarget's base, so Damage is applied on top of it: base 100
                // with attribute 0.3 gives 30 here, then Multiply(Damage, 30) for each splashed
                // unit.
                int damage = Mathf.CeilToInt(baseDamage * attrValue);

                List<Unit> units = Skill.GetUnitsInRadius(centerPosition, !self.IsFriendly, ATTR_RADIUS);
                foreach (Unit unit in units)
                {
                    // The main target was already hit above.
                    if (unit == self.Target)
                    {
                        continue;
                    }
                    HitTarget(unit, null, ref procAnimation, self, damage);
                }
            }

            if (procAnimation)
            {
                SpawnSpecialEffect("FxPrefabs/xDominatorHit", XffectManager.XffectType.DOMINATOR_HIT, self, null, -5f, 0.65f);
            }

            PostSkillUse();
        }

        private void HitTarget(Unit targetUnit, Building targetBuilding, ref bool procAnimation, HeroUnit self, int baseDamage)
        {
            if (targetUnit != null)
            {
                procAnimation = true;
                if (targetUnit.IsAlive)
                {
                    int damage = Multiply(Damage, baseDamage);
                    targetUnit.Hit(damage, self, Unit.DAMAGE_SOURCE_FLAG.HERO);
                    targetUnit.SpawnDamageCombatText(targetUnit.LastDamageTakenValue);
                    OnUnitAffectedBySkill(self, targetUnit);
                }
            }
            else if (targetBuilding != null && self.CanAttackBuildings)
            {
                procAnimation = true;
                if (!targetBuilding.IsDestroyed)
                {
                    targetBuilding.CurrentHealth -= GetDamageVersusBuildings(Multiply(Damage, baseDamage));
                }
            }

            // Heals when called with no target at all, or when the target is dead or destroyed
            // after the hit. This also runs for each splash unit that dies, so one use can heal
            // several times.
            if (targetUnit == null && targetBuilding == null || (targetUnit != null && targetUnit.IsDead || targetBuilding != null && targetBuilding.IsDestroyed))
            {
                procAnimation = true;
                self.Heal(Multiply(Heal, self.MaxHealth));
            }
        }

        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{1}", Display100(Heal)).Replace("{0}", Display100(Damage));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 1)
            {
                return new object[] { param1, param2, ATTR_RADIUS };
            }
            else
            {
                return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
            }
        }
    }
}
