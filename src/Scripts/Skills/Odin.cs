/*
 * Odin's skill finds the hottest point within attack range and derives a direction toward it from
 * an offset unit center. It shortens that direction by an attribute and picks an animation
 * direction from how the caster's tile relates to the hit tile. The caster is then stunned and an
 * OdinValkyrieManager, placed at the offset center, receives all these values to deal the damage.
 */
using System;
using UnityEngine;

namespace Skills
{
	public class Odin : Skill
    {
        private float Damage;
        private float Siege;

        public Odin(int level = 0) : base(HeroType.ODIN, level)
        {
            Damage = ExtractScaling("Damage");
            Siege = ExtractScaling("Siege");
        }

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            Vector2 highestHeatPoint = CalculateHighestHeatPoint(self.CenterPosition, self.AttackRange, 500f, !self.IsFriendly, self.CanAttackBuildings);

            Vector3 unitCenter = (Vector3)self.CenterPosition + new Vector3(0.2f, 3.5f, 0.05f); // offset because of iso
            Vector2 spawnOrigin = (highestHeatPoint - (Vector2)unitCenter).normalized;

			// Attribute 0 shortens the unit direction. For example, 0.25 gives length 0.75, and 1
			// gives a zero vector.
			spawnOrigin *= (1f - self.GetCurrentAttributeValue(0));

            Vector2 tileHit = Isometric.ScreenToMap(highestHeatPoint);
			AUnitsAnimation.Direction animDir = AUnitsAnimation.Direction.Front;
			float yMultiply = 1f;

			// Encodes the relation as a bitmask: 1 or 2 when x is greater or smaller, 4 or 8 for
			// y. For example, x 5 against 3 and y 5 against 7 give 1 + 8 = 9, which is Front. The
			// same tile gives 0, which keeps the defaults, Front and 1.
			int ansa = 0;
			if (self.DataPosX > tileHit.x)
				ansa += 1;
			else if (self.DataPosX < tileHit.x)
				ansa += 2;
			if (self.DataPosY > tileHit.y)
				ansa += 4;
			else if (self.DataPosY < tileHit.y)
				ansa += 8;
			switch (ansa)
			{
				case 1: animDir = AUnitsAnimation.Direction.FrontLeft; yMultiply = 1f; break;	// hitting from S
				case 2: animDir = AUnitsAnimation.Direction.TopRight; yMultiply = 1f; break;	// hitting from N
				case 4: animDir = AUnitsAnimation.Direction.TopLeft; yMultiply = 1f; break;		// hitting from W
				// Diagonal cases scale y by √2/2, about 0.707.
				case 5: animDir = AUnitsAnimation.Direction.Left; yMultiply = (float)(Mathf.Sqrt(2)/2); break;		// hitting from SW
				case 6: animDir = AUnitsAnimation.Direction.Top; yMultiply = (float)(Mathf.Sqrt(2)/2); break;		// hitting from NW
				case 8: animDir = AUnitsAnimation.Direction.FrontRight; yMultiply = 1f; break;	// hitting from E
				case 9: animDir = AUnitsAnimation.Direction.Front; yMultiply = (float)(Mathf.Sqrt(2) / 2); break;	// hitting from SE
				case 10: animDir = AUnitsAnimation.Direction.Right; yMultiply = (float)(Mathf.Sqrt(2) / 2); break;	// hitting from NE
			}

			// The caster stands stunned for 3 seconds while the cast plays.
			self.ApplyCondition(new Conditions.Stun(3f));

			Transform t = null;
			// ESR units parent effects to their EffectSafeRoot rather than to their own transform.
			if (self is ESRUnit)
			{
				t = (self as ESRUnit).EffectSafeRoot.transform;
			}
			else if (self != null)
			{
				t = self.gameObject.transform;
			}

			if (t != null)
			{
				GameObject fx = (GameObject)GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/OdinSkillCast"));
				fx.transform.parent = t;
				fx.transform.localPosition = new Vector3(0, 0, -5f);

				GameObject pop = (GameObject)GameObject.Instantiate(ResourceManager.GetResource("OdinValkyrieManager"));
				pop.transform.position = unitCenter;
				// Buildings take Damage × (1 + Siege). For example, Damage 0.5 and Siege 1 give
				// 1.0 times base for sieges against 0.5 for units.
				pop.GetComponent<OdinValkyrieManager>().Activate(animDir, yMultiply, spawnOrigin, self.CanAttackBuildings, 
					self.IsFriendly, Multiply(Damage, baseDamage), Multiply(Damage * (1f + Siege), baseDamage), self);
			}
			PostSkillUse();
        }

        public override string ProcessTranslation()
        {
            // The displayed total multiplies Damage by 2, the number of spawn vectors and 10.
            return RawTranslation.Replace("{0}", Display100(Damage * 2f * OdinValkyrieManager.SPAWN_VECTORS.Length * 10f)).Replace("{1}", Display100(Siege));
        }
    }
}
