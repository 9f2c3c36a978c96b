/*
 * Shop button for one shield pack, priced either in primary resource or in premium currency.
 * ManualActivation fills the labels and icon from the shop item and installs a click handler that
 * takes the primary or the premium purchase path. SetStackInfo, called from outside, locks
 * primary-priced shields while the shield display element is active.
 */
using UnityEngine;

public class BuyShieldButton : BuyStuffButton {

	private string shieldName;
	public TextBoxWidthScript timeLabel;
	public TextBoxWidthScript nameLabel;
	public TextBoxWidthScript costLabel;

	private int premiumCost;
	private int primaryCost;

	private int packID;

	public SpriteRenderer shieldIcon;
	public Sprite[] sprites;
	private bool isLocked;

	public void ManualActivation(ShopItem shopItem, int packID) {

		ForceRightMaterials();

		ShieldShopItem parsedItem = (ShieldShopItem)shopItem;

		this.packID = packID;

		shieldName = Translate.Simple(parsedItem.itemName);

		timeLabel.SetText("<clipX>" + parsedItem.time.ToString() + "h");
		nameLabel.SetText("<clipX>" + shieldName);
		// A primary price above 0 takes precedence; the premium price is shown only when there is
		// no primary price.
		costLabel.SetText(parsedItem.primaryPrice > 0 ? SpecialIcons.GetPrimaryX(parsedItem.primaryPrice) : SpecialIcons.GetPremiumX(parsedItem.premiumPrice));

		premiumCost = parsedItem.premiumPrice;
		primaryCost = parsedItem.primaryPrice;

		// The item id indexes the sprites array, so ids must stay within its length.
		shieldIcon.sprite = sprites[shopItem.id];

		OnClickMethod = delegate {
			if(primaryCost > 0) {
				if(!isLocked) {
					// Shared by the confirm delegate and success: the confirm branch sets it
					// before success spends it.
					int usePrimary = 0;

					SimpleDelegate success = delegate {
						WindowManager.CloseWindow();

						GS_Events.RequestEvent(GS_Events.BuyShield, this.packID, GameData.Premium, shieldName);

						GameData.SpendPrimary(usePrimary);
					};

					DialogWindow.AddMessage(
						Translate.Simple("Dialog.BuyShieldTitle0"),
						Translate.VarMultiline("Dialog.BuyShieldBody0", SpecialIcons.GetPrimary(primaryCost)),
						delegate {
							// Not enough primary: the difference is priced in premium, e.g. a cost
							// of 500 with 300 owned gives usePrimary 200 and the premium price of
							// 200. The dialog then runs success on acceptance, or reopens the
							// shield shop otherwise.
							if(primaryCost > GameData.VillageOwner.Primary) {
								int usablePrimary = GameData.VillageOwner.Primary;
								usePrimary = primaryCost - usablePrimary;

								int premiumNeeded = GameData.CurrencyExchange(usePrimary);

								DialogWindow.UsePremiumToBuyDialog(premiumNeeded, usablePrimary, primaryCost - usablePrimary, true, success, delegate {
									WindowManager.OpenShopAtShields();
								});
							} else {
								usePrimary = primaryCost;

								success.Invoke();
							}
						}, true
					);
				} else {
					DialogWindow.AddMessage(
						Translate.Simple("Dialog.BuyShieldTitle0"),
						Translate.Simple("Shield.Active")
					);
				}
			} else {
				if(premiumCost > GameData.Premium) {
					int missingPremium = premiumCost - GameData.Premium;

					DialogWindow.AddMessage(
						Translate.Simple("Dialog.NoPremiumTitle"),
						Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.ToString()),
						delegate {
							// Setting LastAction makes the shop return to the shields after the
							// premium shop.
							DialogWindow.LastAction = WindowManager.OpenShopAtShields;
							WindowManager.OpenShopAtPremium();
						}, true
					);
				} else {
					DialogWindow.AddMessage(
						Translate.Simple("Dialog.BuyShieldTitle0"),
						Translate.VarMultiline("Dialog.BuyShieldBody0", SpecialIcons.GetPremium(premiumCost)),
						delegate {
							WindowManager.CloseWindow();

							GS_Events.RequestEvent(GS_Events.BuyShield, this.packID, GameData.Premium, shieldName);
						}, true
					);
				}
			}
		};
	}

	public void SetStackInfo() {
		// Only primary-priced shields are locked or unlocked; premium-priced ones are left as they
		// are.
		if(primaryCost > 0) {
			if(ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay").gameObject.activeSelf) {
				isLocked = true; 

				Disable(Color.white);

				SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
			} else {
				isLocked = false;

				Enable();

				SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
			}
		}
	}
}
