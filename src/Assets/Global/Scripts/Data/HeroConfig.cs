/*
 * Per-hero stat and text data kept in a static registry keyed by HeroType, where Set stores or
 * replaces an entry and Get reads it back. RecalculateAbstract builds a HeroicAbstract from the
 * config's range, role and speed strings.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;


public class HeroConfig
{
	public Unit.UnitType unitType;
	public Unit.ATTACK_TYPE attackType;
	public float attackRange;
	public float attackSpeed;
	public float baseSpeed;
   
	public HeroType heroType;

	public Rarity rarity;
	public Class Class;
	public int baseHp;
	public int baseDmg;
	public float hpPerLvl;
	public float dmgPerLvl;
	public int mightPerLvl;
	public int mightPerSkillLevel;

	public IDictionary<string, object> skillConst;
	public IDictionary<string, object> skillScaling;
   
	public float hModifier = 0;
	public float dModifier = 0;

	public int[] recommendedTalents;
   
	public string roleString;
	public string rangeString;
	public string speedString;


	public HeroConfig() { }

	/// <summary>
	/// Static and shared by every caller, holding one config per hero type.
	/// </summary>
	private static Dictionary<HeroType, HeroConfig> configs = new Dictionary<HeroType, HeroConfig>();

	public static HeroConfig Get(HeroType heroType)
	{
		// Get uses the dictionary indexer, so a type that was never Set throws
		// KeyNotFoundException.
		return configs[heroType];
	}

	public static void Set(HeroType heroType, HeroConfig config)
	{
		if (configs.ContainsKey(heroType))
		{
			configs[heroType] = config;
		} else
		{
			configs.Add(heroType, config);
		}
	}
	
	public HeroicAbstract RecalculateAbstract(Rarity? targetRarity, float fixedModifier, int stars) {
		// A given targetRarity overrides the config's own rarity, and either one is passed as its
		// enum name.
		return new HeroicAbstract((targetRarity.HasValue?targetRarity.Value:this.rarity).ToString(), this.rangeString, this.roleString, this.speedString, fixedModifier, stars);
	}
}
