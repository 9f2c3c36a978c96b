/*
 * When the hero spawns, sets its energy to the level's InitialEnergy value, replacing it rather
 * than adding.
 */
namespace Talents
{
    public class Energy : Talent
    {
        private int InitialEnergy;

        public Energy(int level) : base(TalentType.ENERGY, level)
        {
            InitialEnergy = GetInt("InitialEnergy");
        }

        public override void OnSpawn(HeroUnit self)
        {
            self.SetEnergy(InitialEnergy);
        }
    }
}
