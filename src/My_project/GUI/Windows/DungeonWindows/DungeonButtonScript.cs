/*
 * Shows a dungeon level's earned stars on three star sprites.
 */
using UnityEngine;

public class DungeonButtonScript : ButtonScript 
{
	public SpriteRenderer level;
	public SpriteRenderer[] stars;

	public void RefreshStars(int level)
	{
		int starState = GameData.GetDungeonStars(level);
		
		// The stars array needs at least three entries. For 2 earned stars the sprites are gold,
		// gold, empty.
		for(int i = 0; i < 3; i++)
		{
			stars[i].sprite = i < starState ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}
	}
}
