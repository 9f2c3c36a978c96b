/*
 * Fires one projectile at each of the nearest live enemy units within Range, plus buildings if the
 * caster can attack them, up to the Projectiles count. Each projectile that lands rolls against
 * the caster's first attribute. A successful roll freezes a unit with a Freeze condition, or puts
 * ice on a tower for FreezeDuration seconds.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Skills
{
    public class Forseti : Skill
    {
        /// <summary>
        /// Also appended to the description parameters of attribute index 0.
        /// </summary>
        const float FreezeDuration = 2;

        public static float? AutoApplyMoatResistance = null;

        float Damage;
        float Range;
        int Projectiles;

        public Forseti(int level = 0) : base(HeroType.FORSETI, level)
        {
            Damage = ExtractScaling("Damage");
            Range = ExtractScaling("Range");
            Projectiles = (int)ExtractScaling("Projectiles");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            float radius = Skill.RadiusInTiles(Range);

            List<Unit> units = Skill.GetUnitsInRadius((Vector2)self.position, !self.IsFriendly, radius);
            // Dead units are dropped before sorting, so they never take a projectile slot.
            units = units.Where(u => u.IsAlive).ToList();
            List<Building> buildings;

            if (self.CanAttackBuildings)
            {
                buildings = Map.ListBuildingsInRadius((Vector2)self.position, radius);
            }
            else
            {
                buildings = new List<Building>();
            }

            // Units and buildings are wrapped as targets so they can be sorted by distance
            // together and share the projectile limit.
            List<ATarget> targets = new List<ATarget>();
            targets.AddRange(units.Select(u => new TargetUnit(u)));
            targets.AddRange(buildings.Select(b => new TargetBuilding(b)));
            // Closest first, by squared distance to the caster: with five targets and Projectiles
            // 3, only the three nearest are shot.
            targets = targets.OrderBy(t => SpecialMath.DistanceSquared((Vector2)self.position, t.GetCenterPosition)).ToList();

            int damage = Multiply(Damage, baseDamage);
            // Building projectiles carry this converted damage; unit projectiles carry the full
            // damage.
            int BuildingDamage = GetDamageVersusBuildings(damage);
            for (int i = 0; i < Mathf.Min(targets.Count, Projectiles); i++)
            {
                if (targets[i].IsBuilding)
                {
                    ProjectileManager.AddProjectile(new Projectile(self, targets[i], BuildingDamage, self.unitSoundPlayer, true, true, (atarget) =>
                    {
                        if (self != null && atarget != null && !atarget.IsDestroyed)
                        {
                            // The chance is read at impact, so attribute 0.25 gives a 25 percent
                            // freeze chance per hit.
                            if (Random.value < self.GetCurrentAttributeValue(AttributeType.Attribute1))
                            {
                                // Only TowerBuilding targets get ice; other buildings just take
                                // the damage.
                                TowerBuilding tower = atarget.GetBody<Building>() as TowerBuilding;
                                if (tower != null)
                                {
                                    GameObject ice_obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/IceTower")) as GameObject;
                                    tower.AddIce(ice_obj);
                                    // A delayed callback removes the ice from the same tower after
                                    // FreezeDuration.
                                    DelayDelegate.Add(FreezeDuration, () =>
                                    {
                                        tower.RemoveIce();
                                    });
                                }
                            }
                        }
                    }, HeroType.FORSETI));
                }
                else
                {
                    ProjectileManager.AddProjectile(new Projectile(self, targets[i], damage, self.unitSoundPlayer, true, true, (atarget) =>
                    {
                        if (self != null && atarget != null && !atarget.IsDestroyed)
                        {
                            if (Random.value < self.GetCurrentAttributeValue(AttributeType.Attribute1))
                            {
                                atarget.GetBody<Unit>().ApplyCondition(new Conditions.Freeze(FreezeDuration));
                            }
                        }
                    }, HeroType.FORSETI));
                }
            }

            PostSkillUse();
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 0)
            {
                return new object[] { param1, param2, FreezeDuration };
            }
            else
            {
                return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
            }
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{1}", Display(Projectiles))
                .Replace("{0}", Display100(Damage))
                .Replace("{2}", Display(Range));
        }
    }
}
