/// <summary>
/// Kind of a daily reward, as the daily rewards config names it.
/// </summary>
public enum DAILY_REWARDS
{
	PREMIUM = 0,
	TROPHIES,
	HERO,
	BOTTLE
}
