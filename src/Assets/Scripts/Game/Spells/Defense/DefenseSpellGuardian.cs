/*
 * Defender guardian buff: every 5 s each unit of the helped team gets a DefenseGuardian condition.
 */
using UnityEngine;

public class DefenseSpellGuardian : DefenseSpellBuff
{
	void Awake()
	{
		MagicLevelConfig conf = MagicConfig.Load(MagicManager.MAGIC_TYPE.GUARDIAN).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.GUARDIAN)];
		// Kept as the raw config number, not divided by 100, because OnApply passes it on as an
		// integer.
		effect = conf.defenseEffect ;
	}

	protected override void OnApply(Unit item)
	{
		item.ApplyCondition(new Conditions.DefenseGuardian((int)effect));
	}
}
