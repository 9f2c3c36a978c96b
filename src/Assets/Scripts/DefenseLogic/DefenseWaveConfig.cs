/*
 * Plain data for one wave entry: a unit type, its levels and a count. A subclass adds the hero,
 * boss and Valhalla settings that are read when spawning heroes.
 */
using UnityEngine;

public class WaveHeroUnitConfig : WaveUnitConfig
{
	public HeroType heroType;
	public int skillLevel;
	public int talentLevel;

	public int level;

	//Bosses
	public bool isBoss;
	public int bossHealth;
	public int bossDPS;

	//Valhalla
	public Rarity? rarity;
	public int stars;
	public TalentType? talent;

	public WaveHeroUnitConfig () : base ()
	{
	}
}

public class WaveUnitConfig
{
	//units settings
	public Unit.UnitType unitType;
	public int[] levels;
	public int quantity;
	
	public WaveUnitConfig()
	{
	}
}
