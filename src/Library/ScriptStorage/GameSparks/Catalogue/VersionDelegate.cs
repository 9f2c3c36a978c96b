public partial class GS_Events
{
	/// <summary>
	/// Answer of GetVersion: the client version the server requires, whether to wait for the market, and the ban.
	/// </summary>
	public delegate void VersionDelegate(string requiredClientVersion, bool waitForMarket, bool banned, long banTime);
}
