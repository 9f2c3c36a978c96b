/*
 * Fills a hero reward slot with the hero's avatar on a common rarity frame, and optionally changes
 * its material and text style.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class DungeonDetailsRewardSlot : HeroCreatingButtonScript {

	public TextBox countLabel;

	public void Set(HeroType heroType, int count)
	{
		SetAvatar(heroType);
		ChangeRarityFrame(Rarity.COMMON);

		// The "xN" label appears only for counts above one, so a count of 3 shows "x3" and a count
		// of 1 shows no label.
		if(count > 1)
		{
			countLabel.gameObject.SetActive(true);
			countLabel.SetText("x" + count);
			countLabel.RenderText();
		} else
		{
			countLabel.gameObject.SetActive(false);
		}

	}

	public void SetMaterial(Material spriteMaterial, string style)
	{
		// A null material or style leaves the current one unchanged. A style is applied both to
		// the slot and to its name text.
		if (spriteMaterial != null)
		{
			SpecialMath.SetChildMaterials(transform, spriteMaterial);
		}

		if (style != null)
		{
			this.style = style;
			nameTxt.style = style;
		}

	}
}
