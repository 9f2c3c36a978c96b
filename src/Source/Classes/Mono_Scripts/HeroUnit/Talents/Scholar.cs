/*
 * Raises experience gain by BonusXP, which is re-read on every call and pre-registered as a float
 * so descriptions show it as a percentage.
 */
namespace Talents
{
    public class Scholar : Talent
    {
        public Scholar(int level) : base(TalentType.SCHOLAR, level)
        {
            knownFloats.Add("BonusXP");
        }

        public override float GetExperienceMultiplier()
        {
            return 1 + GetFloat("BonusXP");
        }
    }
}
