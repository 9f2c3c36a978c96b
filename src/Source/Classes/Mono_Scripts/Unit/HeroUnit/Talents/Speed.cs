/*
 * Raises the hero's movement speed multiplier by the level's BonusSpeed, so 0.1 gives 1.1.
 */
namespace Talents
{
    public class Speed : Talent
    {
        private float BonusSpeed;

        public Speed(int level) : base(TalentType.SPEED, level)
        {
            BonusSpeed = GetFloat("BonusSpeed");
        }

        public override float GetMovementSpeedMultiplier()
        {
            return 1 + BonusSpeed;
        }
    }
}
