/// <summary>
/// One level of a spell, as the cache's "Levels" list holds it.
/// </summary>
public class MagicLevelConfig
{
	public int cost;
	public int upgradeCost;
	public int upgradeTime;
	public int effect;
	public int secondaryEffect;
	public int defenseEffect;
	public int secondaryDefenseEffect;
	// magic shop level that unlocks this level
	public int unlockLevel;

	public MagicLevelConfig() { }
}
