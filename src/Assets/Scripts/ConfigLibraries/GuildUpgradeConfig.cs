/*
 * Holds, for each guild upgrade kind, a list of value and cost levels and the currency they are
 * paid in. Load works as a lazy registry: the first call for a kind stores an empty config, and
 * every later call returns that same object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class GuildUpgradeConfig {
	
	public enum GUILD_UPGRADE {
		GUILD_SIZE,
		GUILD_EXP,
		GUILD_PRIMARY,
		GUILD_SECONDARY,
		GUILD_BANK_P,
		GUILD_BANK_S,
		GUILD_DEFENSE,
		GUILD_REWARD,
		GUILD_PRIMARY_GENERATOR,
		GUILD_SECONDARY_GENERATOR
	}


	public struct GuildUpgrade {
		public float value;
		public long cost;
	}

	public List<GuildUpgrade> upgrades;

	public Building.COST_TYPE costType;
	
	public GuildUpgradeConfig()
	{
		// upgrades starts empty rather than null, so a fresh registry entry can be appended to or
		// counted straight away.
		upgrades = new List<GuildUpgrade>();
	}


	private static Dictionary<GUILD_UPGRADE, GuildUpgradeConfig> configs = new Dictionary<GUILD_UPGRADE, GuildUpgradeConfig>();
	
	/// <summary>
	/// The returned object is shared, so anything added to it is seen by every later Load of the
	/// same kind.
	/// </summary>
	public static GuildUpgradeConfig Load(GUILD_UPGRADE upgradeType){
		//Jeżeli żądaneg poziomu nie ma w słowniku, dodaj go
		if(!configs.ContainsKey(upgradeType)){
			configs.Add(upgradeType, new GuildUpgradeConfig());
		}
		
		return configs[upgradeType];
	}
}
