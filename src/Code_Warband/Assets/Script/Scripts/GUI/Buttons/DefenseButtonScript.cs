/*
 * One level button of the defense window. A click passes its level to DefenseWindow.SelectDefense.
 * SetLevel changes the number sprite and level, SetLock swaps between the greyed and default
 * materials, and RefreshStars shows up to three gold stars.
 */
using UnityEngine;

public class DefenseButtonScript : ButtonScript
{

	public int level;
	public SpriteRenderer spriteRenderer, numberSprite;

	public SpriteRenderer[] stars;

	public override void Start()
	{
		OnClickMethod = () => ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE).SelectDefense(level);
	}

	public void SetLevel(int lvl)
	{
		numberSprite.sprite = ReferenceDictionary.GetNumberSprite(lvl);
		level = lvl;
	}

	public void SetLock(bool isLocked)
	{
		Material materialToSet = isLocked ? ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION) : ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		gameObject.SetChildAndParentMaterials(materialToSet);
	}

	/// <summary>
	/// Refreshes the stars.
	/// </summary>
	/// <param name="world">World number</param>
	public void RefreshStars(int world)
	{
		// Stars are stored per world * 8 + level. Example: world 2, level 3 reads index 19.
		int ownedStar = GameData.GetDefenseStars(world * 8 + level);
		for (int i = 0; i < 3; i++)
		{
			// Stars below the owned count are gold; the rest show the empty star.
			stars[i].sprite = i < (ownedStar) ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}
	}
}
