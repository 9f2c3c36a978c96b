/*
 * Permanent damage buff from a barrack, scaled by the barrack's level, that cannot be dispelled.
 */
using UnityEngine;


	
	namespace Conditions
	{
		public class BarrackBuff : Condition
		{
			public	BarrackBuff(int barrackLevel) : base( ConditionType.BARRACK_BUFF, 0f, 1, 1 )
			{
				barrackBuff = UnitConfig.GetBarrackMultiplier( barrackLevel );
				CannotBeDispelled = true;
				IsPositive = true;
			}
			
			/// <summary>
			/// Never expires, whatever TimeLeft reaches.
			/// </summary>
			public	override	bool Expired { get { return false; } }
			
			public	override	float GetDamageDealtMultiplier() { return barrackBuff; }
			
			private	float	barrackBuff;
		}
	}
