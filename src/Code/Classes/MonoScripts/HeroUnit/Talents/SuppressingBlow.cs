/*
 * On each basic hit against a living hero, rolls ProcChance with UnityEngine.Random and, on
 * success, applies a Suppression condition built from the two constants.
 */
namespace Talents
{
    public class SuppressingBlow : Talent
    {
        private const float DURATION = 3.0f;
        private const float SILENCE_COOLDOWN = 3.0f;
        private float ProcChance;
        public SuppressingBlow(int level) : base(TalentType.SUPPRESSING_BLOW, level)
        {
            ProcChance = GetFloat("ProcChance");
        }

        public override void OnBasicDamageApply(HeroUnit self, Unit target, int damage)
        {
            // Non-hero and dead targets are skipped; a ProcChance of 1 or more fires on every
            // qualifying hit.
            if (target.IsAlive && target is HeroUnit)
                if (UnityEngine.Random.value <= ProcChance)
                    target.ApplyCondition(new Conditions.Suppression(DURATION, SILENCE_COOLDOWN));
        }

        public override string GetTranslatedDescription(string optionalStyle = "main")
        {
            // Puts DURATION into {1} as plain text, without style tags.
            return base.GetTranslatedDescription(optionalStyle).Replace("{1}", "" + DURATION);
        }
    }
}
