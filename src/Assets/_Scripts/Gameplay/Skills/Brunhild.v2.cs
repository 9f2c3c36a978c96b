/*
 * Brunhild's skill stuns up to Targets opposing units within 2.0 units of the hero for a
 * level-scaled duration, notifying the talent once for each unit.
 */
using System.Collections.Generic;

namespace Skills
{
    public class Brunhild : Skill
    {
        private float Duration;
        private int Targets;

        public Brunhild(int level = 0)
            : base(HeroType.BRUNHILD, level)
        {
            Duration = ExtractScaling("Duration");
            // The cast truncates, so a scaled value of 2.9 gives 2 targets.
            Targets = (int)ExtractScaling("Targets");
        }
        public override void OnUse(HeroUnit self, int baseDamage)
        {
            SpawnSpecialEffect("FxPrefabs/xBrunhildaSkill", XffectManager.XffectType.BRUNHILD_SKILL, self, null, 5.0f);
            // !self.IsFriendly selects the opposing side; the 2.0 radius is passed raw, not
            // through RadiusInTiles.
            List<Unit> targets = GetUnitsInRadius(self.position, !self.IsFriendly, 2.0f, Targets);
            foreach (Unit u in targets)
            {
                u.ApplyCondition(new Conditions.Stun(Duration));
                OnUnitAffectedBySkill(self, u);
            }
            PostSkillUse();
        }
        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{0}", Display(Duration))
                                 .Replace("{1}", Display(Targets));
        }
    }
}
