/*
 * Defender healing buff: every 5 s each unit of the helped team is healed, with the first heal 5 s
 * after Awake.
 */
using UnityEngine;

public class DefenseSpellHealing : DefenseSpellBuff {
	void Awake()
	{
		timer = spellDelay;
		MagicLevelConfig conf = MagicConfig.Load(MagicManager.MAGIC_TYPE.HEALING).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.HEALING)];
		effect = conf.defenseEffect / 100.0f;
		secondaryEffect = conf.secondaryDefenseEffect;
	}

	protected override void OnApply(Unit item)
	{
		// Percent of max health plus a flat amount, rounded up: MaxHealth 300, effect 0.05 and
		// secondary 10 heal ceil(15 + 10) = 25. A result of zero or less skips the heal.
		int healingPoints = Mathf.CeilToInt((item.MaxHealth) * effect + secondaryEffect);
		if (healingPoints > 0) {
			item.Heal(healingPoints, 2.0f, true);
		}
	}
}
