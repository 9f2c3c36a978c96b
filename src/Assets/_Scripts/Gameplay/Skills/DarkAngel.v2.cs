/*
 * DarkAngel's skill heals the most injured allies near the hero. It collects every same-side unit
 * within the tile radius and sorts them by PercentHealth ascending. It then heals the first
 * Targets entries that are damaged and not ghosts, by an amount scaled from baseDamage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Skills
{
    public class DarkAngel : Skill
    {
        private float Radius;
        private int Targets;
        private float Healing;

        public DarkAngel(int level = 0)
            : base(HeroType.DARKANGEL, level)
        {
            Radius = ExtractScaling("Radius");
            Targets = (int)ExtractScaling("Targets");
            Healing = ExtractScaling("Healing");
        }
        public override void OnUse(HeroUnit self, int baseDamage)
        {
            List<Unit> targets = GetUnitsInRadius(self.position, self.IsFriendly, RadiusInTiles(Radius), int.MaxValue);
            targets = targets.OrderBy(u => u.PercentHealth).ToList();

            // Example: Healing 0.5 and attribute 0.2 give 0.6; with baseDamage 100, Multiply
            // yields a heal of 60.
            float fixedHealing = Healing * (1 + self.GetCurrentAttributeValue(0));

            SpawnSpecialEffect("FxPrefabs/DarkAngelSkill", XffectManager.XffectType.DARK_ANGEL_SKILL, self, null, 5.0f);
            // The index counts skipped entries too, so a ghost among the first Targets slots uses
            // up a slot without being healed.
            for (int i = 0; i < Mathf.Min(targets.Count, Targets); ++i)
            {
                if (targets[i].MaxHealth != targets[i].CurrentHealth && !targets[i].IsGhost)
                {
                    // The Unclear variant is used so that each heal effect does not stop the area
                    // effect spawned above.
                    SpawnSpecialEffectUnclear("FxPrefabs/xDarkAngelHeal", XffectManager.XffectType.DARK_ANGEL_HEAL, self, targets[i]);
                    targets[i].Heal(Multiply(fixedHealing, baseDamage));
                    OnUnitAffectedBySkill(self, targets[i]);
                }
            }
            PostSkillUse();
        }
        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{2}", Display(Radius))
                                 .Replace("{1}", Display(Targets))
                                 .Replace("{0}", Display100(Healing));
        }
    }
}
