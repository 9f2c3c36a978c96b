/*
 * Sets up a shop button that sells knowledge or trophies for premium currency. ManualActivation
 * fills the amount, symbol and icon according to the item type, picking the icon by packID wrapped
 * around the type's sprite array. It then sets a click handler. When premium is short, the handler
 * reports the shortfall. Otherwise it asks for confirmation, and the confirm callback creates a
 * global lock and requests a BuyCustomResource event with the item and the lock.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class CustomResourceButton : BuyStuffButton
{
    public SpriteRenderer icon;
    public TextBoxWidthScript valueLabel;
    public TextBoxWidthScript costLabel;
    public TextBox symbol;
    public Sprite[] knowledgeSprites;
    public Sprite[] trophiesSprites;

    public void ManualActivation(CustomResourceShopItem shopItem, int packID)
    {
        ForceRightMaterials();

        string formattedGain = null;

        switch (shopItem.type)
        {
            // For an unknown type the labels show placeholders, the icon is left unchanged and
            // formattedGain stays null.
            default:
                valueLabel.SetText("???");
                symbol.SetTextWithRender("?");
                break;

            case "KNOWLEDGE":
                valueLabel.SetText("<clipX>" + SpecialMath.FormatNumber(shopItem.value));
                symbol.SetTextWithRender("<symbolsx>K</>");

                formattedGain = SpecialIcons.GetKnowledge(shopItem.value);

                // Wraps the pack index, so packID 5 with 3 sprites uses index 2.
                icon.sprite = knowledgeSprites[packID % knowledgeSprites.Length];
                break;

            case "TROPHIES":
                valueLabel.SetText("<clipX>" + SpecialMath.FormatNumber(shopItem.value));
                symbol.SetTextWithRender("<symbolsx>C</>");

                formattedGain = SpecialIcons.GetTrophies(shopItem.value);

                icon.sprite = trophiesSprites[packID % trophiesSprites.Length];
                break;
        }


        costLabel.SetText(SpecialIcons.GetPremiumX(shopItem.cost));

        OnClickMethod = () =>
        {
            // The shortfall is cost minus balance; for example, a cost of 120 with 100 premium
            // shows 20.
            if (shopItem.cost > GameData.Premium)
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", (shopItem.cost - GameData.Premium).ToString()), null, true);
                return;
            }

            DialogWindow.AddMessage(Translate.Simple("Dialog.BuyCustomResource.Title"),
                            Translate.WithParams("Dialog.BuyCustomResource.Body", formattedGain, SpecialIcons.GetPremium(shopItem.cost)),
                            () =>
                            {
                                // The lock is passed along with the request; minimalTime 0 sets no
                                // minimum display time.
                                LockItem lockItem = GlobalLock.Create();
                                lockItem.text = Translate.Simple("OneMoment");
                                lockItem.shieldColor = new Color(0f, 0f, 0f, .75f);
                                lockItem.minimalTime = 0f;

                                GS_Events.RequestEvent(GS_Events.BuyCustomResource, shopItem, lockItem);
                            }, true);

        };

    }
}
