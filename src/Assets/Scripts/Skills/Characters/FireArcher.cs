/*
 * Fires a fire arrow at the point of highest enemy heat near the caster and resolves everything
 * when it lands. The caster stays stunned while the arrow flies. On impact, units in the blast
 * take area damage plus an Ignite burn when the first attribute is positive, and buildings take
 * building damage if the caster can attack them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class FireArcher : Skill
    {
        const float BurningDuration = 3.0f;

        float Radius;
        float Damage;

        public FireArcher(int level = 0) : base(HeroType.FIREARCHER, level)
        {
            Radius = ExtractScaling("Radius");
            Damage = ExtractScaling("Damage");
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 300; //30 seconds charge
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            float radiusInUnits = Skill.RadiusInTiles(Radius);
            // The search reaches two units past attack range; the blast radius comes from Radius
            // through RadiusInTiles.
            Vector2 castCenter = Skill.CalculateHighestHeatPoint(self.CenterPosition, self.AttackRange + 2f, radiusInUnits, !self.IsFriendly, self.CanAttackBuildings);

            // This unending stun is lifted only by the projectile callback below, which removes it
            // if the caster is still alive.
            self.ApplyCondition(new Conditions.Stun(float.MaxValue));

            // Read at cast time, not when the arrow lands.
            float burningDamageMult = self.GetCurrentAttributeValue(AttributeType.Attribute1);

            ProjectileManager.AddProjectile(new Projectile(self.GetAttackSpawnPosition(), castCenter, true, "FxPrefabs/xArrowFire", XffectManager.XffectType.ARROW_FIRE, 1.0f, 12.0f, () =>
            {
                if (self != null && self.IsAlive)
                {
                    self.RemoveCondition(ConditionType.STUN);
                }

                GameObject ims_obj = GameObject.Instantiate(ResourceManager.Load("FxPrefabs/FireArcherExplosion")) as GameObject;
                ims_obj.transform.position = new Vector3(castCenter.x, castCenter.y, -0.05f);

                List<Unit> units = Skill.GetUnitsInRadius(castCenter, !self.IsFriendly, radiusInUnits);
                int damage = Mathf.CeilToInt(baseDamage * Damage);
                // Burn value passed to each Ignite over BurningDuration. Base 100 with Damage 1.5
                // gives damage 150, and attribute 0.3 then gives ceil(150*0.3/3) = 15. With
                // attribute 0 this is 0, so no Ignite is applied.
                int burningDamage = Mathf.CeilToInt(damage * burningDamageMult / BurningDuration);

                foreach (Unit unit in units)
                {
                    unit.Hit(damage, self.Master, Unit.DAMAGE_SOURCE_FLAG.HERO | Unit.DAMAGE_SOURCE_FLAG.AOE);
                    unit.SpawnDamageCombatText(unit.LastDamageTakenValue);
                    OnUnitAffectedBySkill(self, unit);
                    if (burningDamage > 0)
                    {
                        unit.ApplyCondition(new Conditions.Ignite(BurningDuration, burningDamage, self));
                    }
                }

                if (self.CanAttackBuildings)
                {
                    // Buildings take only the impact damage, with no burn.
                    List<Building> buildingsList = Map.ListBuildingsInRadius(castCenter, radiusInUnits, true);
                    int buildingDamage = Skill.GetDamageVersusBuildings(damage);
                    for (int i = 0; i < buildingsList.Count; i++)
                    {
                        if (!buildingsList[i].IsDestroyed)
                        {
                            buildingsList[i].CurrentHealth -= buildingDamage;
                        }
                    }
                }
            }));

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{0}", Display100(Damage))
                .Replace("{1}", Display(Radius));
        }
    }
}
