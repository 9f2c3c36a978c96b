/*
 * Sorcerer's skill strikes the hottest point within attack range. It damages up to Targets enemies
 * within Radius and cuts each surviving hero's energy by a fraction, optionally adding energy
 * pain. Target slots left over by the unit list go to buildings in the same radius, if the caster
 * can attack them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Sorcerer : Skill
    {
		/// <summary>
		/// Used both for the condition and for the attribute text.
		/// </summary>
		public const float ENERGY_PAIN_DURATION = 4.0f;

        private float Radius;
        private float Damage;
        private int Targets;
        private float EnergyReduction;

        public Sorcerer(int level = 0) : base(HeroType.SORCERER, level)
        {
            Radius = SkillConst["Radius"].ToFloat();
            Damage = ExtractScaling("Damage");
            Targets = (int)ExtractScaling("Targets");
            EnergyReduction = ExtractScaling("EnergyReduction");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            Vector2 position = Skill.CalculateHighestHeatPoint(self.CenterPosition, self.AttackRange, Radius, !self.IsFriendly, self.CanAttackBuildings);
            XffectElementScript xffect = XffectManager.GetXffect("FxPrefabs/xSorcererSkill", XffectManager.XffectType.SORCERER_SKILL, null);
            xffect.transform.localPosition = new Vector3(position.x, position.y, -5);

            // The list is capped at Targets units.
            List<Unit> list = Skill.GetUnitsInRadius(position, !self.IsFriendly, Radius, Targets);
            int damage = Multiply(Damage, baseDamage);
            foreach (Unit u in list)
            {
                // Dead units in the list get no hit but still count in list.Count below.
                if (u.IsAlive)
                {
                    u.Hit(damage, self.Master, Unit.DAMAGE_SOURCE_FLAG.SKILL | Unit.DAMAGE_SOURCE_FLAG.AOE);
                    // Shows the value actually taken, not the raw damage.
                    u.SpawnDamageCombatText(u.LastDamageTakenValue);

                    // Only heroes that survive the hit lose energy.
                    if (u.Type == Unit.UnitType.HERO && u.IsAlive)
                    {
                        HeroUnit heroUnit = (HeroUnit)u;
                        // For example, energy 80 with a reduction of 0.25 becomes 80 − 20 = 60;
                        // the cast truncates any fraction.
                        heroUnit.SetEnergy((int)(heroUnit.GetEnergy() - (EnergyReduction * heroUnit.GetEnergy())));

						float talentPain = self.GetCurrentAttributeValue(0);
						if (talentPain > 0f)
						{
							heroUnit.ApplyCondition(new Conditions.EnergyPain(talentPain, Sorcerer.ENERGY_PAIN_DURATION));
						}
                    }

                    OnUnitAffectedBySkill(self, u);
                }
            }

            // For example, Targets 5 with 3 listed units leaves up to 2 buildings.
            int newTargetMaxCount = Targets - list.Count;
            if (newTargetMaxCount > 0)
            {
                if (self.CanAttackBuildings)
                {
                    List<Building> list2 = Map.ListBuildingsInRadius(position, Radius);
                    int damageVersusBuildings = Skill.GetDamageVersusBuildings(damage);
                    for (int i = 0; i < Mathf.Min(list2.Count, newTargetMaxCount); i++)
                    {
                        if (!list2[i].IsDestroyed)
                        {
                            // Building health is reduced directly, with damage converted by
                            // GetDamageVersusBuildings.
                            list2[i].CurrentHealth -= damageVersusBuildings;
                        }
                    }
                }
            }
            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{3}", Display100(EnergyReduction)).Replace("{1}", Display(Targets)).Replace("{0}", Display100(Damage));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
			if (attributeIndex == 0)
			{
				return new object[] { param1, param2, Sorcerer.ENERGY_PAIN_DURATION };
			}
			return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
		}
	}
}
