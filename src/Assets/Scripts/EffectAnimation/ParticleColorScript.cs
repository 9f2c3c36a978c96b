/*
 * Tints a list of particle systems and materials with one color, and maps both bottle rarities and
 * hero rarities to the same four colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleColorScript : MonoBehaviour {

	public List<ParticleSystem> particles;
	public Material[] materials;

	public void SetColor(Color color)
	{
		foreach(ParticleSystem ps in particles)
			ps.startColor = color;
		
		foreach(Material mat in materials)
			mat.SetColor("_TintColor", color);
	}
	
	/// <summary>
	/// Unknown rarities fall back to the COMMON color; LEGEND alone is partly transparent, at alpha
	/// 0.75.
	/// </summary>
	public static Color GetRarityColor(BottleRarity rarity)
	{
		switch(rarity)
		{
			default:
			case BottleRarity.COMMON:
				return new Color(0.3f, 0.5f, 0.97f, 1f);
			case BottleRarity.RARE:
				return new Color(0.81f, 0.35f, 1f, 1f);
			case BottleRarity.EPIC:
				return new Color(1f, 0.317f, 0.317f, 1f);
			case BottleRarity.LEGEND:
				return new Color(1f, 0.737f, 0.29f, 0.75f);
		}
	}

	/// <summary>
	/// Gives the same colors as the BottleRarity overload, keyed by hero Rarity.
	/// </summary>
	public static Color GetRarityColor(Rarity rarity)
	{
		switch(rarity)
		{
			default:
			case Rarity.COMMON:
				return new Color(0.3f, 0.5f, 0.97f, 1f);
			case Rarity.RARE:
				return new Color(0.81f, 0.35f, 1f, 1f);
			case Rarity.EPIC:
				return new Color(1f, 0.317f, 0.317f, 1f);
			case Rarity.LEGEND:
				return new Color(1f, 0.737f, 0.29f, 0.75f);
		}
	}
}
