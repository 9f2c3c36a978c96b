namespace AchievementStructures
{
	/// <summary>
	/// One level of an achievement: the progress it asks for and the reward it gives.
	/// </summary>
	public class AchievementLevel
	{
		public int conditionValue;
		public int rewardValue;
	}
}
