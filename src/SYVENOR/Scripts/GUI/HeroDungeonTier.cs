/*
 * Sets up one hero dungeon tier button for a world. UpdateWorldLock greys the tier out beyond the
 * unlocked worlds, locks it until the Dungeon{worldID}R8 dungeon is completed, or shows the entry
 * cost. It then totals the world's stars and returns whether the tier is playable.
 */
using UnityEngine;

using CatlikeCoding.TextBox;

public class HeroDungeonTier : MonoBehaviour
{
	public const int UNLOCKED_WORLDS = 3;

	public TextBoxWidthScript label;
	public TextBoxWidthScript entryCounterTxt;
	public ButtonScript buttonScript;

	public GameObject chain;
	public GameObject entryCounter;
	public GameObject lockIcon;
	
	public SpriteRenderer icon;
	public TextBox stars;
	
	public bool UpdateWorldLock(int worldID)
	{
		bool enabled = false;

        entryCounter.SetActive(false);
		
		// Worlds above 3 lose their button and the whole tier is desaturated.
		if (worldID > UNLOCKED_WORLDS)
		{
			buttonScript.DestroyScriptAndCollider();

			label.SetText("<clipX>" + Translate.Simple("HeroDungeonWindow.Tier.Disabled"));
			SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));


            lockIcon.SetActive(false);
		}
		else if (worldID != 0 && DungeonHelper.WasDungeonCompleted("Dungeon" + worldID + "R8") == false)
		{
			buttonScript.DestroyScriptAndCollider();

            lockIcon.SetActive(true);

			icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);

			chain.SetActive(false);
		}
		else
		{
            // The cost key is one-based: world 0 reads HERO_DUNGEON_1.
            entryCounterTxt.SetText("<clipX>" + (LimitManager.entryCost["HERO_DUNGEON_" + (worldID + 1)]));

            entryCounter.SetActive(true);

			chain.SetActive(false);

            lockIcon.SetActive(false);
			
			enabled = true;
		}
		
		// Each world spans eight dungeon ids; world 1 sums the stars of dungeons 9 to 16 and shows
		// them out of 24.
		int first = worldID * 8 + 1;
		int last = first + 8;
		
		int starsText = 0;
		
		for (int i = first; i < last; i++)
		{
			starsText += GameData.GetDungeonStars(i);
		}
		
		stars.SetTextWithRender("<clipX>" + starsText + "/24</><symbolsx>&</>");
		
		return enabled;
	}
}
