/*
 * Places a firestorm prefab at the hottest enemy point within attack range. FireStormScript
 * receives the tick count, the tick interval, the slowdown, a per-tick damage callback, and a
 * delegate that recomputes the hottest point from the storm's current position. Each tick damages
 * enemy units, and buildings if allowed, around wherever the storm is at that moment.
 */
using UnityEngine;

namespace Skills
{
    public class Ignis : Skill
    {
        float Duration;
        float Radius;
        float Tick;
        float Damage;

        public Ignis(int level = 0) : base(HeroType.IGNIS, level)
        {
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            Radius = SpecialMath.ToFloat(SkillConst["Radius"]);
            Tick = SpecialMath.ToFloat(SkillConst["Tick"]);
            Damage = ExtractScaling("Damage");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            float radiusInUnits = Skill.RadiusInTiles(Radius);
            // Passes float.MaxValue where FireArcher passes its blast radius.
            Vector2 castCenter = Skill.CalculateHighestHeatPoint(self.CenterPosition, self.AttackRange, float.MaxValue, !self.IsFriendly, self.CanAttackBuildings);

            GameObject firestorm = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/FireStorm")) as GameObject;
            firestorm.transform.localPosition = new Vector3(castCenter.x, castCenter.y, -5);

            GenericDelegateReturn<Vector2> recalculationDelegate = new GenericDelegateReturn<Vector2>(() =>
            {
                return Skill.CalculateHighestHeatPoint(firestorm.transform.localPosition, self.AttackRange, float.MaxValue, !self.IsFriendly, self.CanAttackBuildings);
            });

            // The storm's slowdown is half of the first attribute.
            float slowdownAttribute = 0.5f * self.GetCurrentAttributeValue(AttributeType.Attribute1);

            // Duration 5 with Tick 2 gives 3 ticks, and the total damage is split across them.
            int ticks = Mathf.CeilToInt(Duration / Tick);

            if (Main.gameplayType == GameplayType.Defence && Main.selectedType != Main.COMBAT_TYPE.DUNGEON)
            {
                float attackBonus = self.GetCurrentAttributeValue(AttributeType.Attribute2);
                if (attackBonus > 0)
                {
                    // Defence bonus outside dungeons: base 100 with an Attribute2 of 0.2 becomes
                    // 120 before the tick callback uses it.
                    baseDamage = Mathf.CeilToInt(baseDamage * (1 + attackBonus));
                }
            }

            firestorm.GetComponent<FireStormScript>().Initialize(ticks, Tick, slowdownAttribute, () =>
            {
                // The hit area follows the storm's current localPosition rather than castCenter.
                System.Collections.Generic.List<Unit> units = Skill.GetUnitsInRadius(firestorm.transform.localPosition, !self.IsFriendly, radiusInUnits);
                // Per-tick share, rounded up: a Multiply result of 300 over 3 ticks deals 100 each
                // tick.
                int damage = Mathf.CeilToInt((float)Multiply(Damage, baseDamage) / ticks);
                foreach (Unit unit in units)
                {
                    unit.Hit(damage, self.Master, Unit.DAMAGE_SOURCE_FLAG.HERO | Unit.DAMAGE_SOURCE_FLAG.AOE);
                    unit.SpawnDamageCombatText(unit.LastDamageTakenValue);
                    OnUnitAffectedBySkill(self, unit);
                }

                if (self.CanAttackBuildings)
                {
                    System.Collections.Generic.List<Building> list = Map.ListBuildingsInRadius(firestorm.transform.localPosition, radiusInUnits);
                    int buildingDamage = Skill.GetDamageVersusBuildings(damage);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (!list[i].IsDestroyed)
                        {
                            list[i].CurrentHealth -= buildingDamage;
                        }
                    }
                }
            }, recalculationDelegate);

            PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            return RawTranslation
                .Replace("{2}", Radius.ToString())
                .Replace("{1}", Duration.ToString())
                .Replace("{0}", Display100(Damage));
        }
    }
}
