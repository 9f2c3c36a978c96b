using UnityEngine;
using System.Collections.Generic;

public class DefenseConfig {
	
	// configi kolejnych fal nad regionem
	public List<WaveUnitConfig>[] waves;
	// minimalne xp do zdobycia za obronê regionu
	public int minXP;
	// maksymalne xp do zdobycia za obronê regionu
	public int maxXP;
	// pula butelek dla tego regionu
	public List<Bottle> possibleRewards;
	
	#region Loading implementation
	
	private static Dictionary<DefenseManager.DEFENSE_LEVEL, DefenseConfig> configs = new Dictionary<DefenseManager.DEFENSE_LEVEL, DefenseConfig>();
	
	public static DefenseConfig Load(DefenseManager.DEFENSE_LEVEL level) {
		if(!configs.ContainsKey(level)) {
			configs.Add(level, new DefenseConfig());
		}
		return configs[level];
	}
	
	#endregion
}
