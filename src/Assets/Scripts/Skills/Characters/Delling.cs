/*
 * Implements a hero skill that spawns illusion copies of the caster near its current target. OnUse
 * first hits the lowest-health existing illusions so that the existing ones plus the new batch fit
 * the configured count, then calls SpawnIllusion once for each illusion per cast. SpawnIllusion is
 * public and static and takes its stats as arguments, and its isChildOfIllusion flag selects
 * different creation and condition values. HasFreeSpawnTile checks the same diagonal ring that
 * SpawnIllusion samples from before any random search begins.
 */
using UnityEngine;
using System.Linq;

namespace Skills
{
    /// <summary>
    /// Delling summons illusions near his target. The weakest existing illusions are removed to stay within the illusion limit.
    /// </summary>
    public class Delling : Skill
    {
        int IllusionCount;
        int IllusionPerCast;
        float IllusionHP;
        float IllusionDMG;
        float Explosion;

        public Delling(int level = 0) : base(HeroType.DELLING, level)
        {
            IllusionCount = SpecialMath.ToInt(SkillConst["IllusionCount"], 0);
            IllusionPerCast = SpecialMath.ToInt(SkillConst["IllusionPerCast"], 0);
            IllusionHP = ExtractScaling("IllusionHP");
            IllusionDMG = ExtractScaling("IllusionDMG");
            Explosion = ExtractScaling("Explosion");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            // Sorting by ascending current health puts the weakest illusions first, so they are
            // the ones cleared.
            var allIllusions = self.GetCopyOfChildrenArray(Unit.SPAWN_SOURCE.DELLING).OrderBy(u => u.CurrentHealth).ToList();
            for (int i = 0; i < allIllusions.Count; i++)
            {
                // This keeps hitting while existing plus new illusions, minus those already
                // cleared, exceed the limit. For example, with 3 existing, 2 per cast and a limit
                // of 4, index 0 gives 5 > 4 and is hit, and index 1 gives 4 > 4, which breaks.
                if (((allIllusions.Count + IllusionPerCast) - i) > IllusionCount)
                {
                    // The damage equals the illusion's full current health, with no attacker and
                    // no damage flags.
                    allIllusions[i].Hit(allIllusions[i].CurrentHealth, null, Unit.DAMAGE_SOURCE_FLAG.NONE);
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < IllusionPerCast; i++)
            {
                // The values are scaled from the caster and the cast. For example, 0.3 IllusionHP
                // with 1000 max health gives 300 HP, and 0.5 Explosion with 150 base damage gives
                // 75.
                SpawnIllusion(self, Mathf.CeilToInt(IllusionHP * self.MaxHealth), IllusionDMG, Mathf.CeilToInt(baseDamage * Explosion), false);
            }
            PostSkillUse();
        }

        public static void SpawnIllusion(HeroUnit summoner, int healthPoints, float percentDamage, int explosionDamage, bool isChildOfIllusion)
        {
            int spawnPositionX = summoner.DataPosX;
            int spawnPositionY = summoner.DataPosY;

            // The illusion spawns around the target when there is one, and otherwise around the
            // summoner.
            if (summoner.Target != null)
            {
                spawnPositionX = summoner.Target.DataPosX;
                spawnPositionY = summoner.Target.DataPosY;
            }

            // The random search below only ends when it finds a valid tile, so this check stops it
            // from looping forever when none exists.
            if (!HasFreeSpawnTile(spawnPositionX, spawnPositionY))
            {
                return;
            }

            int randX;
            int randY;
            do
            {
                // Random.Range with int arguments returns 1 or 2, and the sign is random, so each
                // axis is offset by ±1 or ±2. The tile is therefore never on the centre's row or
                // column.
                randX = spawnPositionX + Random.Range(1, 3) * (Random.value >= 0.5f ? 1 : -1);
                randY = spawnPositionY + Random.Range(1, 3) * (Random.value >= 0.5f ? 1 : -1);
            }
            while (!Map.IsInBorders(randX, randY) || !Map.IsWalkable(randX, randY));

            IllusionUnit clone = IllusionUnit.Create(summoner, randX, randY, isChildOfIllusion ? 4 : 2);
            clone.SpawnSource = Unit.SPAWN_SOURCE.DELLING;
            clone.MaxHealth = healthPoints;
            clone.CurrentHealth = clone.MaxHealth;
            clone.myHome = summoner.myHome;
            clone.UnitHealBehavior = Unit.UNIT_HEAL_BEHAVIOR.MODE_BLOCK_HEAL;
            // Only a first-generation illusion carries the summoner's Attribute1 value; an
            // illusion spawned with isChildOfIllusion passes 0.
            clone.ApplyCondition(new Conditions.Illusion(summoner, percentDamage, explosionDamage, isChildOfIllusion ? 0 : summoner.GetCurrentAttributeValue(AttributeType.Attribute1)));
            clone.ApplyCondition(new Conditions.Stun(0.5f));

            (clone.unitsAnimation as UnitsAnimation).spriteRenderer.sharedMaterial = (summoner.unitsAnimation as UnitsAnimation).spriteRenderer.sharedMaterial;
            summoner.AddChild(clone);
            UnitManager.Instance.Add(clone);

            SpawnSpecialEffectUnclearStatic("FxPrefabs/DellingMinionSpawn", XffectManager.XffectType.DELLING_MINION_SPAWN, summoner, clone, -5.0f, 0.0f);
        }

        private static bool HasFreeSpawnTile(int x, int y)
        {
            for (int dx = -2; dx <= 2; dx++)
            {
                for (int dy = -2; dy <= 2; dy++)
                {
                    // Requiring dx and dy both to be non-zero limits the scan to the same offsets
                    // the spawn loop can produce.
                    if (dx != 0 && dy != 0 && Map.IsInBorders(x + dx, y + dy) && Map.IsWalkable(x + dx, y + dy))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override string ProcessTranslation()
        {
            // Each numbered placeholder is replaced with one skill value. The HP, damage and
            // explosion values go through Display100.
            return RawTranslation
                .Replace("{0}", Display100(IllusionHP))
                .Replace("{1}", Display100(IllusionDMG))
                .Replace("{2}", IllusionCount.ToString())
                .Replace("{3}", Display100(Explosion))
                .Replace("{4}", IllusionPerCast.ToString());
        }
    }
}
