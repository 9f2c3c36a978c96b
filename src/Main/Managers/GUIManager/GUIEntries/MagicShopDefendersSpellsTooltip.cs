/*
 * Fills a tooltip's sprite slots with defensive spell icons and then re-lays out the wrap panel.
 * In the village it shows up to three purchased defense spells and hides the unused slots.
 * Elsewhere it shows every entry of GameData.Magic.DefendersMagic. Start runs this automatically
 * unless manualStart is set, in which case the owner must call ManualStart.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

public class MagicShopDefendersSpellsTooltip : MonoBehaviour
{
    public GUIWrapPanel wrapPanel;
    public SpriteRenderer[] spells;

    public bool manualStart;

	void Start ()
    {
        if (manualStart)
        {
            return;
        }

        OnStart();
	}

    public void ManualStart()
    {
        OnStart();
    }

    void OnStart()
    {
        if (Main.gameplayType == GameplayType.Village)
        {
            VillageRefresh();
        }
        else
        {
            int index = 0;
            // One slot is filled per dictionary entry, in enumeration order. The spells array must
            // be at least as long as the dictionary, and slots past the count are left as they
            // were.
            foreach (KeyValuePair<MagicManager.MAGIC_TYPE, int> each in GameData.Magic.DefendersMagic)
            {
                spells[index].sprite = ReferenceDictionary.GetSpellSprite(each.Key);
                spells[index].gameObject.SetActive(true);
                ++index;
            }
            wrapPanel.Refresh();
        }
    }

    public void VillageRefresh()
    {
        // There are exactly three slots. For example, with two purchased spells, slots 0 and 1 are
        // shown and slot 2 is hidden.
        for (int i = 0; i < 3; ++i)
        {
            if (GameData.Magic.PurchasedDefenseMagic.Count > i)
            {
                spells[i].sprite = ReferenceDictionary.GetSpellSprite(GameData.Magic.PurchasedDefenseMagic[i]);
                spells[i].gameObject.SetActive(true);
            }
            else
            {
                spells[i].gameObject.SetActive(false);
            }
        }

        wrapPanel.Refresh();
    }

    public void Desaturate()
    {
        foreach (SpriteRenderer sprite in spells)
        {
            // The desaturation material is applied to each slot, including hidden ones, and to
            // their children.
            SpecialMath.SetChildAndParentMaterials(sprite.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        }
    }
}
