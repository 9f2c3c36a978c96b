/*
 * Shows a bottle's name on a banner whose sprite matches its rarity, then restarts the banner's
 * easing. Collectable bottles take the hero's current or default rarity. Other bottles use the
 * bottle's own rarity, which adds a DEFAULT banner.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class BottleSlotShopScript : MonoBehaviour {

    public TextBox nameTxt;
    public SpriteRenderer nameBG;
    public EasingComponent easingComponent;

    public void SetName(Bottle bottle)
    { 
        // Stays null when the rarity matches no case below, and the banner then gets no sprite.
        Sprite sprite = null;
        if (BottleManager.FindBottleType(bottle) == BottleType.COLLECTABLE)
        {
            // The hero rarity switch has no DEFAULT case, unlike the bottle rarity switch below.
            switch (Hero.FindCurrentOrDefaultRarity(bottle))
            {
                case Rarity.COMMON:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
                    break;
                case Rarity.EPIC:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
                    break;
                case Rarity.RARE:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
                    break;
                case Rarity.LEGEND:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
                    break;
            }
        }
        else
        {
            switch (BottleManager.GetBottleRarity(bottle))
            {
                case BottleRarity.COMMON:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
                    break;
                case BottleRarity.EPIC:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
                    break;
                case BottleRarity.RARE:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
                    break;
                case BottleRarity.LEGEND:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
                    break;
                case BottleRarity.DEFAULT:
                    sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER);
                    break;
            }
        }
        nameTxt.SetTextWithRender("<near>" + BottleManager.GetBottleName(bottle));
        nameBG.sprite = sprite;
        // The banner is collapsed to zero width and height before the easing restarts and the
        // banner is activated.
        nameBG.transform.localScale = new Vector3(0f, 0f,1f);
        easingComponent.ResetAndPlay();
        nameBG.gameObject.SetActive(true);
    }
}
