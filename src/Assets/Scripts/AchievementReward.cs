namespace AchievementStructures
{
	/// <summary>
	/// What an achievement gives; the server's "RewardKey" names it. Collecting adds premium.
	/// </summary>
	public enum AchievementReward
	{
		PREMIUM
	}
}
