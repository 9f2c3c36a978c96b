/*
 * Enables resurrection when the hero spawns and exposes the level's HealthPercent as a fraction;
 * because it is read with GetFloat, descriptions show it multiplied by 100.
 */
using UnityEngine;
namespace Talents
{
    public class Resurrect : Talent
    {
        private float HealthPercent;

        public Resurrect(int level) : base(TalentType.RESURRECTION, level)
        {
            HealthPercent = GetFloat("HealthPercent");
        }

        public override void OnSpawn(HeroUnit self)
        {
            self.AllowResurrection();
        }

        public float GetRessurectHealthMultiplier()
        {
            return HealthPercent;
        }
    }
}
