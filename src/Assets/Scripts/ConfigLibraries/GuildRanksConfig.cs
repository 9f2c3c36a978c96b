/*
 * Maps a guild-points total to a rank in the static rank table and turns that rank's hp and dmg
 * percentages into multipliers. config must be assigned before any static method runs.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class GuildRanksConfig {

	public static GuildRanksConfig config = null;

	public struct GuildPointsRank{
		public int gp;
		public float dmg;
		public float hp;
		public int silver;
	}


	public GuildPointsRank[] guildRanks;

	public GuildRanksConfig()
	{

	}

	public static int GetRankID(long gpValue)
	{
		int rankID = -1;

		// Keeps the last rank whose threshold is met and stops at the first one that isn't, so
		// ranks must be in ascending gp order. With thresholds 0, 100 and 500, a total of 250
		// gives 1; a total below the first threshold gives -1.
		for(int i = 0; i < config.guildRanks.Length; i++)
		{
			if(gpValue >= config.guildRanks[i].gp)
			{
				rankID = i;
			}
			else
			{
				break;
			}
		}

		return rankID;
	}

	public static float GetRankHPMultiplier(long gpValue)
	{
		int rankID = GetRankID(gpValue);

		if(rankID == -1) return 1f;

		// A rank with hp 10 gives 1 + 10/100 = 1.1; with no rank the multiplier stays 1.
		return 1f + (config.guildRanks[rankID].hp / 100f);
	}

	public static float GetRankDMGMultiplier(long gpValue)
	{
		int rankID = GetRankID(gpValue);
		
		if(rankID == -1) return 1f;
		
		return 1f + (config.guildRanks[rankID].dmg / 100f);
	}

}
