/*
 * Shop button for one premium subscription item. ManualActivation shows days times value and the
 * image, then Refresh sets the cost label and click handler. While any subscription runs, meaning
 * SubscriptionLeft is above zero, the button is desaturated and disabled and a click shows an info
 * popup; the item with the matching duration shows days left and total. Otherwise a click confirms
 * and starts IAPManager.PurchaseSubscription, and Update calls Refresh once a subscription becomes
 * active.
 */
using UnityEngine;

public class BuyPremiumSubscriptionButton : BuyStuffButton
{
	public SpriteRenderer premiumImage;
	public TextBoxWidthScript premiumLabel;
	public TextBoxWidthScript costLabel;
	public Sprite[] sprites;

	/// <summary>
	/// Set when Refresh enters the active-subscription state and never cleared here, so Update
	/// stops refreshing after that.
	/// </summary>
	bool disabled;

	private PremiumSubscriptionShopItem subscriptionShopItem;

	public override void ManualActivation(ShopItem shopItem)
	{
		this.subscriptionShopItem = (PremiumSubscriptionShopItem)shopItem;

		premiumLabel.SetText("<clipX>" + SpecialMath.FormatNumber(subscriptionShopItem.days) + "x" + SpecialMath.FormatNumber(subscriptionShopItem.value));

		premiumImage.sprite = sprites[shopItem.id];

		Refresh();
	}

	public void Refresh()
	{
		string cost = subscriptionShopItem.priceString;
		costLabel.SetText("<clipX>"+cost);
		ForceRightMaterials();
		if(GameData.SubscriptionLeft > 0)
		{
			// Only the item whose days equal the running duration shows the ribbon; the others
			// keep their price.
			if(GameData.SubscriptionDuration == subscriptionShopItem.days)
				costLabel.SetText("<clipX>"+Translate.WithParams("Shop.ActiveSubscription.Ribbon", new object[]{GameData.SubscriptionLeft, GameData.SubscriptionDuration}));
			onPressResize = 1f;
			Disable();
			disabled = true;
			SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
			OnClickMethod = delegate
			{
				DialogWindow.AddMessage(Translate.Simple("Shop.ActiveSubscription.PopUp.Title"), Translate.Simple("Shop.ActiveSubscription.PopUp.Body"));
			};
		}
		else
		{
			OnClickMethod = delegate 
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.BuyPremiumSubscriptionTitle"),
				                        Translate.WithParams("Dialog.BuyPremiumSubscriptionBody", new object[]{subscriptionShopItem.value.ToString(), subscriptionShopItem.days.ToString()}), 
				                        delegate {
					WindowManager.CloseWindow(false, true);
					if(Application.isEditor)
					{
						// In the editor a BuySubscription event is also requested; its callback
						// stores the duration and days - 1 as remaining, e.g. 30 days gives 29
						// left.
						GS_Events.RequestEvent(GS_Events.BuySubscription, new object[]{subscriptionShopItem.days, new SimpleDelegate(delegate { 
							DialogWindow.AddMessage(Translate.Simple("Dialog.PremiumSubscriptionBoughtTitle"), Translate.WithParams("Dialog.PremiumSubscriptionBoughtBody", new object[]{subscriptionShopItem.value, subscriptionShopItem.days}));
							GameData.SubscriptionDuration = subscriptionShopItem.days;
                            GameData.SubscriptionLeft = subscriptionShopItem.days - 1;
						}) });
					}
					IAPManager.Instance.PurchaseSubscription(subscriptionShopItem.days);
				},true);
			};


		}
	}


	void Update()
	{
		// Polls each frame until a subscription appears, then Refresh switches to the disabled
		// state once.
		if(!disabled && GameData.SubscriptionLeft > 0)
			Refresh();
	}

}
