/*
 * Shop button for one premium pack. ManualActivation fills price, amount and image from a
 * PremiumShopItem and installs a click handler that confirms the purchase and starts it through
 * IAPManager. Buttons for the 2750, 7500 and 16500 packs register in static fields so that
 * ParseSalesData and UpdateSales can later switch them to sale amounts of 3250, 8500 and 18500
 * with a sale label. premiumGain is used by both the confirmation text and the PurchasePremium
 * call, so a sale change alters both.
 */
using UnityEngine;
using System.Collections.Generic;
public class BuyPremiumButton : BuyStuffButton
{
	/// <summary>
	/// Each holds the button most recently activated for that base amount; null until then, and
	/// UpdateSales skips null entries.
	/// </summary>
	private static BuyPremiumButton Button2750;
	private static BuyPremiumButton Button7500;
	private static BuyPremiumButton Button16500;

	public SpriteRenderer premiumImage;
	public TextBoxWidthScript premiumLabel;
	public TextBoxWidthScript costLabel;
	public TextBoxWidthScript saleLabel;
	
	private int premiumGain;
	public Sprite[] sprites;
	private string cost;
	private bool isSale = false;

	private PremiumShopItem premiumShopItem;

	public void RefreshCost()
	{
		cost = premiumShopItem.priceString;
		costLabel.SetText("<clipX>"+cost);
	}

	public override void ManualActivation(ShopItem shopItem)
	{
		saleLabel.gameObject.SetActive(false);
		premiumShopItem = (PremiumShopItem)shopItem;

		RefreshCost();

		premiumLabel.SetText("<clipX>" + SpecialMath.FormatNumber(premiumShopItem.value));
		premiumImage.sprite = sprites[shopItem.id];
		premiumGain = premiumShopItem.value;
		// Matched on premiumShopItem.value, the base amount before any sale change.
		if(premiumGain == 2750)
		{
			Button2750 = this;
		}
		else if(premiumGain == 7500)
		{
			Button7500 = this;
		}
		else if(premiumGain == 16500)
		{
			Button16500 = this;
		}
		if(shopItem.id == 5)
			premiumImage.transform.localPosition = new Vector3(.27f,.1f,-.2f);
		
		OnClickMethod = delegate 
		{
			// Detects int overflow: if the sum wraps to a negative value, the purchase is refused
			// with a message instead.
			if(GameData.Premium + premiumGain < 0)
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.IntMaxValueTitle"), Translate.VarMultiline("Dialog.IntMaxValueBody", "<symbols>$</>"));
			}
			else
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.BuyPremiumTitle"),
				                        Translate.Multiline("Dialog.BuyPremiumBody","\n").Replace("{0}",premiumGain.ToString()).Replace("{1}",cost), 
				                        delegate {
					WindowManager.CloseWindow(false, true);
					// In the editor a BuyPremiumPack event is also requested, with a callback that
					// shows the bought message; PurchasePremium is called in both cases.
					if(Application.isEditor)
					{
						GS_Events.RequestEvent(GS_Events.BuyPremiumPack, new object[]{4, GameData.Premium, new SimpleDelegate(delegate { 
							DialogWindow.AddMessage(Translate.Simple("Dialog.PremiumBoughtTitle"), Translate.VarMultiline("Dialog.PremiumBoughtBody",premiumGain.ToString()),delegate {
								DialogWindow.DoLastAction();
							});

						}) });
					}
					IAPManager.Instance.PurchasePremium(premiumGain, isSale);
				},true);
				
			}
		};
		
		ForceRightMaterials();
	}

	/// <summary>
	/// A flag is true only when its key exists, its value is non-null and its string equals true
	/// ignoring case; a missing key clears the sale.
	/// </summary>
	public static void ParseSalesData(IDictionary<string, object> salesData)
	{
		GameData.sale2750 = CheckSale("AND_SALE3250", salesData);
		GameData.sale7500 = CheckSale("AND_SALE7500", salesData);
		GameData.sale16500 = CheckSale("AND_SALE16500", salesData);
		UpdateSales();
	}
	
	private static bool CheckSale(string key, IDictionary<string, object> salesData)
	{
		return salesData.ContainsKey(key) && salesData[key] != null && salesData[key].ToString().ToLower() == "true";
	}

	/// <summary>
	/// Only buttons already activated are updated; the flags stay stored for later calls.
	/// </summary>
	public static void UpdateSales()
	{
		if(Button2750 != null)
		{
			if(GameData.sale2750) 	  Button2750.ModifySaleStatus(true, 3250);
			else            		  Button2750.ModifySaleStatus(false, 2750);
		}
		if(Button7500 != null)
		{
			if(GameData.sale7500)	  Button7500.ModifySaleStatus(true, 8500);
			else              		  Button7500.ModifySaleStatus(false, 7500);
		}
		if(Button16500 != null)
		{
			if(GameData.sale16500)    Button16500.ModifySaleStatus(true, 18500);
			else                      Button16500.ModifySaleStatus(false, 16500);
		}
	}

	/// <summary>
	/// Changes the amount and label only; the price string stays as RefreshCost set it.
	/// </summary>
	private void ModifySaleStatus(bool isSale, int premiumGain) 
	{
		this.isSale = isSale;
		this.premiumGain = premiumGain;
		premiumLabel.SetText("<clipX>" + SpecialMath.FormatNumber(this.premiumGain));
		saleLabel.gameObject.SetActive(isSale);
		if(isSale) saleLabel.SetText("<yellowx>"+Translate.Simple("Shop.Sale"));
	}
}
