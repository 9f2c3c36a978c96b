/*
 * Defender dispel: a negative buff, so it targets the opposing team, and it fires every second.
 * Each unit gets a DefenseDispel condition whose strength is the level's defenseEffect as a
 * fraction, for example 50 → 0.5.
 */
using UnityEngine;

public class DefenseSpellDispel : DefenseSpellBuff {
	private void Awake()
	{
		isPositive = false;
		spellDelay = 1.0f;
		MagicLevelConfig conf = MagicConfig.Load(MagicManager.MAGIC_TYPE.DISPEL).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.DISPEL)];
		effect = conf.defenseEffect / 100.0f;
	}

	protected override void OnApply(Unit item)
	{
		item.ApplyCondition(new Conditions.DefenseDispel(effect));
	}
}
