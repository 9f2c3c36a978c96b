/*
 * When the hero dies in a SingleMatch or Defence game, spawns an explosion effect and hits up to
 * 100 random opposing units within 350 pixels, converted to Unity units.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Talents
{
    public class Explosion : Talent
    {
        private float Damage;
        public Explosion(int level) : base(TalentType.EXPLOSION, level)
        {
            Damage = GetFloat("Damage");
        }

        public override void OnDeath(HeroUnit self)
        {
            List<Unit> target = new List<Unit>();

            float RangeSize = SpecialMath.PixelsSizeToUnity(350);

            // In other modes the list stays empty, so no effect spawns and nothing is hit.
            if (Main.gameplayType == GameplayType.SingleMatch || Main.gameplayType == GameplayType.Defence)
            {
                target = UnitManager.Instance.GetSomeRandomUnitInRange(100, new Vector2(self.x, self.y), RangeSize, !self.IsFriendly, Unit.UnitType.UNKNOWN);
            }

            if (target.Count != 0)
            {
                Object.Instantiate(Resources.Load<GameObject>("Prefabs/MasterExploder"), self.position, Quaternion.identity);

                foreach (Unit unit in target)
                {
                    // Each unit takes Damage scaled by the hero's damage modifier, rounded to the
                    // nearest integer, with no unit credited as the source.
                    int damage = Mathf.RoundToInt(Damage * self.GetDmgMod());
                    unit.Hit(damage, null, Unit.DAMAGE_SOURCE_FLAG.EXPLOSIVE_ATTACK | Unit.DAMAGE_SOURCE_FLAG.DROP_TO_NORMAL);
                }
            }
        }
    }
}
