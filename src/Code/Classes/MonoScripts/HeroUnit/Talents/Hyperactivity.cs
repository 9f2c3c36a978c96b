/*
 * Grants BonusEnergy extra energy per hit, read as an integer for the talent's level.
 */
namespace Talents
{
    public class Hyperactivity : Talent
    {
        private int BonusEnergy;

        public Hyperactivity(int level) : base(TalentType.HYPERACTIVITY, level)
        {
            BonusEnergy = GetInt("BonusEnergy");
        }

        public override int GetBonusEnergyPerHit()
        {
            return BonusEnergy;
        }
        public override string GetTranslatedDescription(string optionalStyle = "main")
        {
            // Fills {1} before GetFinalDescription runs its key loop, so this value wins; it is
            // shown as BonusEnergy plus 15, so 5 becomes <main>20</>.
            return base.GetTranslatedDescription(optionalStyle).Replace("{1}", "<" + optionalStyle + ">" + (BonusEnergy + 15) + "</>");
        }
    }
}
