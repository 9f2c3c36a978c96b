/// <summary>
/// Delays, in frames, for the first call of an AutoUpdateByDelegate.
/// </summary>
public static class LP_ASYNCHRONOUS_UPDATE
{
	public const int NORMAL = 1;
}
