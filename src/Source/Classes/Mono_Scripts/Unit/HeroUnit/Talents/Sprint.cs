/*
 * Reports the level's SlowResist value as the hero's slow resistance instead of the default 0.
 */
namespace Talents
{
    public class Sprint : Talent
    {
        private float SlowResist;

        public Sprint(int level) : base(TalentType.SPRINT, level)
        {
            SlowResist = GetFloat("SlowResist");
        }

        public override float GetSlowResist()
        {
            return SlowResist;
        }
    }
}
