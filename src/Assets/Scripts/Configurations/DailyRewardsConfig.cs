/*
 * Declares the XML-mapped daily reward data: a root holding reward items, each holding a list of
 * typed rewards with loosely typed values. Load hands every caller one cached, lazily created
 * instance.
 */
using System;
using System.Xml.Serialization;

public class DailyRewardConfig : IEquatable<DailyRewardConfig>
{
	public DAILY_REWARDS rewardType;
	public object value;
	
	public int ValueToInt() {
		return SpecialMath.ToInt(value, 0);
	}
	
	public T ValueToEnum<T>()
	{
		return SpecialMath.ToEnum<T>(value);
	}
	
	/// <summary>
	/// Two rewards match when their types are equal and their values print the same text, so a
	/// boxed 5 and the string "5" compare equal.
	/// </summary>
	public bool Equals(DailyRewardConfig drc)
	{
		if(drc == null)
			return false;
		return drc.rewardType == this.rewardType && drc.value.ToString() == this.value.ToString();
	}
}


[XmlType("RewardItem")]
public class RewardItemConfig
{
	[XmlArray("RewardsList"), XmlArrayItem(Type = typeof(DailyRewardConfig))]
	public DailyRewardConfig[] rewardList;
}

[XmlRoot("DailyRewardsConfig")]
public class DailyRewardsConfig
{
	public const int TOTAL_DAILY_REWARDS = 32;

	[XmlArray("Rewards"), XmlArrayItem(Type = typeof(RewardItemConfig))]
	public RewardItemConfig[] rewards;

	#region Loading implementation
	private static DailyRewardsConfig config = null;
	
	public static DailyRewardsConfig Load() {
		if(config == null) {
			config = new DailyRewardsConfig();
		}
		return config;
	}
	#endregion	
}
