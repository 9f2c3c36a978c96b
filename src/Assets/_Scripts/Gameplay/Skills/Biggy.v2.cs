/*
 * Biggy's skill applies a Fortify condition to the hero itself, using level-scaled block and
 * reduction and a flat duration, then notifies the talent and starts the energy block.
 */
namespace Skills
{
    public class Biggy : Skill
    {
        private float Duration;
        private float Block;
        private float Reduction;

        public Biggy(int level = 0)
            : base(HeroType.BIGGY, level)
        {
            // Duration is a flat constant, while Block and Reduction scale with level.
            Duration = SpecialMath.ToFloat(SkillConst["Duration"]);
            Block = ExtractScaling("Block");
            Reduction = ExtractScaling("Reduction");
        }
        public override void OnUse(HeroUnit self, int baseDamage)
        {
            // Fortify receives 1 - Reduction, so a 0.3 reduction is passed as 0.7.
            self.ApplyCondition(new Conditions.Fortify(Duration, 1.0f - Reduction, Block, self.GetCurrentAttributeValue(0)));
            OnUnitAffectedBySkill(self, self);
            PostSkillUse();
        }
        public override string ProcessTranslation()
        {
            return RawTranslation.Replace("{2}", Display100(Block))
                                 .Replace("{1}", Duration.ToString())
                                 .Replace("{0}", Display100(Reduction));
        }
    }
}
