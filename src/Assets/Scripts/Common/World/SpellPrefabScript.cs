/*
 * Shows a spell icon in a fitted host.
 */
using UnityEngine;

public class SpellPrefabScript : HostPrefabScript
{
    public SpriteRenderer imgIcon;

    public void SetSpell(MagicManager.MAGIC_TYPE t_SpellType)
    {
        Sprite sprite = ReferenceDictionary.GetSpellSprite(t_SpellType);
        imgIcon.sprite = sprite;
        // The sprite is set first, so the fit is measured on the new icon.
        RefreshPrefab(gameObject);
    }
}
