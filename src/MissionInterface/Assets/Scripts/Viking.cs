/*
 * A Viking unit that starts with a Charge condition built from CHARGE_COOLDOWN and STUN_DURATION,
 * and links a Mystic hero ability buff to itself.
 */
using UnityEngine;

public class Viking : Unit
{
	public const float STUN_DURATION = 1.0f;
	public const float CHARGE_COOLDOWN = 5.0f;

    public Viking(int dataPosX, int dataPosY, bool friendly, int[] levels) : base(UnitType.VIKING, levels, dataPosX, dataPosY, friendly)
	{
		ApplyCondition(new Conditions.Charge(1.0f, CHARGE_COOLDOWN, 2f, 6.5f, STUN_DURATION));
        LinkedConditions.LinkedCondition.LinkingViaUnit(this, HeroType.MYSTIC, 0, (parameters) => { return new LinkedConditions.AbilityVikingBuff(parameters[0] as HeroUnit, (int)parameters[1], (int)parameters[2]); } );
    }
}
