/*
 * Describes one spell: its levels, indexed from the current level that GameData.Magic reports for
 * the spell (level 1 is levels[0]), and the magic window's texts built from them. The attack and
 * defense categories read different pairs of effects, and the secondary value is shown after a
 * slash only when it is not zero. Load keeps one instance per spell type, made on the first
 * request and returned on later ones.
 */
using System.Collections.Generic;

public class MagicConfig
{
	public MagicManager.MAGIC_TYPE magicType;
	public string shopIcon;
	public MagicLevelConfig[] levels;

	public MagicConfig() { }

	private MagicLevelConfig CurrentLevel
	{
		get { return levels[GameData.Magic.GetMagicLevel(magicType) - 1]; }
	}

	// time of the upgrade to the next level, null at the last level
	public string GetUpgradeDuration()
	{
		int level = GameData.Magic.GetMagicLevel(magicType);
		if (level >= levels.Length)
			return null;
		// The time sits on the current level's own entry: at level 2 of 5 this reads
		// levels[1].upgradeTime.
		return SpecialMath.Format(levels[level - 1].upgradeTime);
	}

	public string GetStatName(MagicManager.MAGIC_CATEGORY category)
	{
		// The defense category reads its own key, with ".Defense" after the spell type's name.
		return Translate.Simple("MagicWindow.NamesLabel." + magicType + (category == MagicManager.MAGIC_CATEGORY.DEFENSE ? ".Defense" : string.Empty));
	}

	public string GetStatValue(MagicManager.MAGIC_CATEGORY category)
	{
		return FormatStat(CurrentLevel, category);
	}

	// what the next level adds, in the given text style; empty at the last level
	public string GetNextStatDiff(string style, MagicManager.MAGIC_CATEGORY category)
	{
		int level = GameData.Magic.GetMagicLevel(magicType);
		if (level >= levels.Length)
			return string.Empty;

		MagicLevelConfig current = levels[level - 1];
		MagicLevelConfig next = levels[level];
		bool defense = category == MagicManager.MAGIC_CATEGORY.DEFENSE;
		// Each gain is the next entry minus the current one: effect 10 at this level and 15 at the
		// next gives +5.
		int effectGain = defense ? next.defenseEffect - current.defenseEffect : next.effect - current.effect;
		int secondaryGain = defense ? next.secondaryDefenseEffect - current.secondaryDefenseEffect : next.secondaryEffect - current.secondaryEffect;

		// Example: gains 5 and 0 give style + "(+5)</>", while gains 5 and 2 give style +
		// "(+5/+2)</>".
		return style + "(+" + effectGain + (secondaryGain != 0 ? "/+" + secondaryGain : string.Empty) + ")</>";
	}

	private static string FormatStat(MagicLevelConfig level, MagicManager.MAGIC_CATEGORY category)
	{
		bool defense = category == MagicManager.MAGIC_CATEGORY.DEFENSE;
		int effect = defense ? level.defenseEffect : level.effect;
		int secondary = defense ? level.secondaryDefenseEffect : level.secondaryEffect;

		return effect + (secondary != 0 ? "/" + secondary : string.Empty);
	}

	#region Loading implementation

	private static Dictionary<MagicManager.MAGIC_TYPE, MagicConfig> configs = new Dictionary<MagicManager.MAGIC_TYPE, MagicConfig>();

	public static MagicConfig Load(MagicManager.MAGIC_TYPE type)
	{
		if (!configs.ContainsKey(type))
		{
			configs.Add(type, new MagicConfig());
		}
		return configs[type];
	}

	#endregion
}
