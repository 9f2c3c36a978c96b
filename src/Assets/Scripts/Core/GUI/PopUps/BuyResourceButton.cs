/*
 * Shop button that sells a share of the primary or secondary resource storage for premium
 * currency. ManualActivation fixes the pack, its sprites and its click handler once. Update then
 * recomputes every frame how much would fit in storage, its premium price and the labels, and
 * switches the button between enabled and greyed-out. The click handler reads the rawGain, rawCost
 * and parsedGain that Update last wrote. While the confirmation dialog is the current one, its
 * body is rewritten each frame so the offered amount follows storage changes.
 */
using UnityEngine;

public class BuyResourceButton : BuyStuffButton {

	public SpriteRenderer resourceImage;
	public SpriteRenderer resourceIcon;
	public TextBoxWidthScript valueLabel;
	public TextBoxWidthScript costLabel;

	private int packID;
	
	private int rawGain;
	private int rawCost;
	
	private string parsedGain;
	
	private bool isPrimary;
	
	/// <summary>
	/// Fraction of the storage limit this pack fills: the item value divided by 100, so an item
	/// value of 50 gives 0.5 and 100 gives 1, a full refill.
	/// </summary>
	private float value;
	
	private float storageMissingPercent;
	
	/// <summary>
	/// Id of the open confirmation dialog, checked by Update to keep that dialog's body current.
	/// </summary>
	private ulong myMessageID;
	
	private bool buttonDisabled;
	
	public GameObject[] hideWhenDisabled;

    public void ManualActivation(ShopItem shopItem, int packID) {
    	ForceRightMaterials();

		ResourceShopItem parsedItem = (ResourceShopItem)shopItem;
		
		this.packID = packID;
		
		isPrimary = parsedItem.isPrimary;
		
		resourceIcon.sprite = ReferenceDictionary.GetSprite(isPrimary ? ReferenceDictionary.REFERENCE_KEY.ICON_PRIMARY : ReferenceDictionary.REFERENCE_KEY.ICON_SECONDARY);

		value = parsedItem.value / 100f;

		resourceImage.sprite = CommonReferences.FindSprite("shop_" + (isPrimary ? "gold" : "food") + "_" + parsedItem.value);

		OnClickMethod = delegate {
			// Not enough premium: the message shows the shortfall, e.g. a cost of 30 with 12
			// premium owned shows 18.
			if(rawCost > GameData.Premium) {
				DialogWindow.AddMessage(
					Translate.Simple("Dialog.NoPremiumTitle"),
					Translate.VarMultiline("Dialog.NoPremiumBody", (rawCost - GameData.Premium).ToString()),
					null, true
				);
				return;
			}
			
			if(rawGain > 0) {
				myMessageID = DialogWindow.AddMessage(
					Translate.Simple("Dialog.BuyResourceTitle"),
					GetMessageBody(),
					delegate {
						WindowManager.CloseWindow();
						
						// Copied because Update rewrites rawGain every frame; the amount credited
						// when the server event answers is the one confirmed here.
						int backupGain = rawGain;
						
						GS_Events.RequestEvent(GS_Events.BuyResourcePack, this.packID, GameData.Premium, (SimpleDelegate)delegate {
							if(isPrimary) {
								GameData.AddPrimary(backupGain);
								AnalyticsManager.LogBuyItem(Building.COST_TYPE.PRIMARY_RESOURCE.ToString() + "_" + parsedItem.value, rawCost);
							} else {
								GameData.AddSecondary(backupGain);
								AnalyticsManager.LogBuyItem(Building.COST_TYPE.SECONDARY_RESOURCE.ToString() + "_" + parsedItem.value, rawCost);
							}
							
							DialogWindow.AddMessage(
								Translate.Simple("Dialog.BuyCustomResourceResult.Title"),
								Translate.WithParams("Dialog.BuyCustomResourceResult.Body", parsedGain.ToString())
							);
							
							DialogWindow.ClearLastAction();
						});					
					}, true
				);	
			} else {
				DialogWindow.AddMessage(
					Translate.Simple("Dialog.StoragesFullTitle"),
					Translate.Multiline("Dialog.StoragesFullBody")
				);	
			}
		};
    }
    
    private string GetMessageBody() {
		return Translate.Multiline("Dialog.BuyResourceBody").Replace("{0}", parsedGain).Replace("{1}", SpecialMath.FormatNumber(rawCost) + "<symbols>$</>");
    }
	
	private void CalculateResourceGain() {
		int limit = 0;
		int stored = 0;
		
		if(isPrimary) {
			limit = GameData.VillageOwner.PrimaryLimit;
			stored = GameData.VillageOwner.Primary;
		} else {
			limit = GameData.VillageOwner.SecondaryLimit;
			stored = GameData.VillageOwner.Secondary;
		}
		
		// Example: a limit of 1000 with 600 stored gives 0.4 missing.
		storageMissingPercent = 1f - (float)stored / (float)limit;
		
		// A partial pack sells nothing unless its whole share fits: with value 0.5 and 0.4
		// missing, the gain is 0. A full refill (value 1) is capped to what is missing instead: a
		// limit of 1000 with 400 stored gives 1000, cut to 600.
		if(value != 1f && storageMissingPercent < value) {
			rawGain = 0;
		} else {
			rawGain = (int)((float)limit * value);
			if(rawGain + stored > limit) {
				rawGain = limit - stored;
				
				if(rawGain < 0) {
					rawGain = 0;
				}
			}
		}
	}
	
	private void Update() {
		CalculateResourceGain();
		
		// && binds before ||, so the button turns off when a partial pack does not fit or when a
		// full refill meets full storage. The buttonDisabled flag makes each switch run once per
		// change, not every frame.
		if(value != 1f && storageMissingPercent < value || value == 1f && storageMissingPercent == 0f) {
			if(!buttonDisabled) {
				onPressResize = 1f;
				
				Disable();
				
				buttonDisabled = true;
				
				costLabel.SetText("<clipX>---</>");
				
				SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
				
				hideWhenDisabled.ForEach(go => go.SetActive(false));
			}
			
			return;
		}		
		
		if(buttonDisabled) {
			onPressResize = 0.9f;
			
			Enable();
			
			buttonDisabled = false;
			
			SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
			
			hideWhenDisabled.ForEach(go => go.SetActive(true));
		}
		
		// Gain text, price and labels are refreshed only while the button is enabled, so a
		// disabled button keeps its last rawCost and parsedGain.
		parsedGain = "+" + SpecialMath.FormatNumber(rawGain) + (isPrimary ? "<symbols>P</>" : "<symbols>S</>");
		
		rawCost = GameData.CurrencyExchange(rawGain);
		
		if(isPrimary) {
			valueLabel.SetText("<clipX>" + SpecialMath.FormatNumber(rawGain));
		} else {
			valueLabel.SetText("<clipX>" + SpecialMath.FormatNumber(rawGain));
		}
		
		costLabel.SetText(SpecialIcons.GetPremiumX(rawCost));
		
		if(DialogWindow.IsCurrent(myMessageID)) {
			DialogWindow.ModifyCurrentBody(GetMessageBody());
		}
	}
}
