/*
 * Shoots chain frost arrows at enemy units within attack range plus five, one arrow per unit
 * found. Any arrows left over go to buildings in the same radius. Each projectile carries the
 * damage, chain count, radius and the first attribute's slowdown value.
 */
using UnityEngine;

namespace Skills
{
    public class FrostArcher : Skill
    {
        float Damage;
        int Arrows;
        int Chains;

        public FrostArcher(int level = 0) : base(HeroType.FROSTARCHER, level)
        {
            Damage = ExtractScaling("Damage");
            Arrows = (int)ExtractScaling("Arrows");
            Chains = (int)ExtractScaling("Chains");
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 300; //30 seconds charge
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            float radius = self.AttackRange + 5f;
            int damage = Multiply(Damage, baseDamage);
            int ArrowsAmmo = Arrows;

            // The arrow count is passed as the fourth argument, and ArrowsAmmo then drops by one
            // for each unit returned.
            System.Collections.Generic.List<Unit> units = Skill.GetUnitsInRadius(self.CenterPosition, !self.IsFriendly, radius, ArrowsAmmo);

            float slowdownAttribute = self.GetCurrentAttributeValue(AttributeType.Attribute1);

            foreach (Unit unit in units)
            {
                ProjectileManager.AddProjectile(new ChainFrostProjectile(self, new TargetUnit(unit), damage, self.unitSoundPlayer, self.GetAttackSpawnPosition(), Chains, radius, slowdownAttribute));
                ArrowsAmmo--;
            }

            // When the leftover count is zero or below, buildings are skipped; Arrows 4 against
            // three units leaves 1 for buildings.
            if (self.CanAttackBuildings && ArrowsAmmo > 0 && Main.gameplayType != GameplayType.Arena) // Deactivated in arena to be fair - no auto-targeting should ever happen when the enemy team can interfere, it means literally throwing away skill casts
            {
                System.Collections.Generic.List<Building> list = Map.ListBuildingsInRadius(self.CenterPosition, radius);
                // Destroyed buildings still use up a slot in this bound, so they reduce the arrows
                // fired rather than passing them on to the next building.
                for (int i = 0; i < Mathf.Min(list.Count, ArrowsAmmo); i++)
                {
                    if (!list[i].IsDestroyed)
                    {
                        ProjectileManager.AddProjectile(new ChainFrostProjectile(self, new TargetBuilding(list[i]), damage, self.unitSoundPlayer, self.GetAttackSpawnPosition(), Chains, radius, slowdownAttribute));
                    }
                }
            }

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{2}", Display(Arrows))
                .Replace("{1}", Display(Chains))
                .Replace("{0}", Display100(Damage));
        }
    }
}
