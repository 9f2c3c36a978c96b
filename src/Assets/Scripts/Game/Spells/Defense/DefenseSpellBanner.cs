/*
 * Defender banner buff: Awake turns the level's defenseEffect from a percent into a fraction, and
 * each buff cycle gives every unit of the helped team a Hardening condition of that strength.
 */
using UnityEngine;

public class DefenseSpellBanner : DefenseSpellBuff {
	void Awake()
	{
		MagicLevelConfig conf = MagicConfig.Load(MagicManager.MAGIC_TYPE.BANNER).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.BANNER)];
		effect = conf.defenseEffect / 100.0f;
	}

	protected override void OnApply(Unit item)
	{
		item.ApplyCondition(new Conditions.Hardening(effect));
	}
}
