/*
 * Applies a Judgement condition to allies other than the caster and to enemies within Radius
 * tiles, after the filters in ApplyEffect. Each condition carries the duration, resurrect chance,
 * resurrected health, the caster's first attribute and the caster.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Skills
{
    public class Hel : Skill
    {
        float Duration;
        float Radius;
        float ResurrectedHealth;
        float ResurrectChance;

        public Hel(int level = 0) : base(HeroType.HEL, level)
        {
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            Radius = SpecialMath.ToFloat(SkillConst["Radius"]);
            ResurrectedHealth = ExtractScaling("ResurrectedHealth");
            ResurrectChance = ExtractScaling("ResurrectChance");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            SpawnShurikenFx("FxPrefabs/HelSkill", self.transform);

            float radius = Skill.RadiusInTiles(Radius);
            List<Unit> allies = Skill.GetUnitsInRadius((Vector2)self.position, self.IsFriendly, radius);
            // The caster never judges itself.
            allies.Remove(self);

            List<Unit> enemies = Skill.GetUnitsInRadius((Vector2)self.position, !self.IsFriendly, radius);

            ApplyEffect(allies, self);
            ApplyEffect(enemies, self);

            PostSkillUse();
        }

        private void ApplyEffect(List<Unit> units, HeroUnit self)
        {
            foreach (Unit unit in units)
            {
                // Ghost units are skipped unless the game is Defence in Valhalla mode.
                if (!unit.IsGhost || (Main.gameplayType == GameplayType.Defence && DefenseManager.IsValhallaMode))
                {
                    // Bosses are skipped, and so is any unit whose spawn source is not NATURAL.
                    if (!(unit is BossUnit) && unit.SpawnSource == Unit.SPAWN_SOURCE.NATURAL)
                    {
                        unit.ApplyCondition(new Conditions.Judgement(Duration, ResurrectChance, ResurrectedHealth, self.GetCurrentAttributeValue(AttributeType.Attribute1), self));

                        OnUnitAffectedBySkill(self, unit);
                    }
                }
            }
        }

        public override string ProcessTranslation()
        {
            // Radius is printed as its raw SkillConst value, before RadiusInTiles.
            return RawTranslation
                .Replace("{3}", Display100(ResurrectChance))
                .Replace("{2}", Duration.ToString())
                .Replace("{1}", Radius.ToString())
                .Replace("{0}", Display100(ResurrectedHealth));
        }
    }
}
