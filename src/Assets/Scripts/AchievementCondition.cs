namespace AchievementStructures
{
	/// <summary>
	/// What an achievement counts; the server's "ConditionKey" names one of these.
	/// </summary>
	public enum AchievementCondition
	{
		UNKNOWN,
		PRIMARY_TOTAL,
		SECONDARY_TOTAL,
		PRIMARY_STORAGE_LEVEL,
		SECONDARY_STORAGE_LEVEL,
		MAIN_BUILDING_LEVEL,
		HERO_LEVEL,
		SPELL_UNLOCK,
		DUNGEON_LEVEL,
		GON_LEVEL
	}
}
