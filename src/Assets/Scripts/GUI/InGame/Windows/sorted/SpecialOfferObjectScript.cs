/*
 * Displays one special offer that is set as the binding source, with its discount, title,
 * remaining uses, price or cooldown, expiry countdown and reward slots. RefreshBindings rebuilds
 * all of this and collects the skin materials of the reward slots. Update refreshes the timer
 * labels on each new second and passes the collected materials to the offers shop window every
 * frame. Both cooldown and expiry disable and desaturate the buy button, tracked by the CoolDowned
 * and Expired flags.
 */
using System;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using StoryboardSystem;
using UnityEngine;

public class SpecialOfferObjectScript : GUIBinder
{
	public string UniqueTxtStyle = "<orangeClipY>";

	private List<Material> skinsMat;

	public GUIItemsContainer listRewards;

	public TextBoxWidthScript lbPrice;

	public TextBoxWidthScript lbTitle;

	public TextBoxWidthScript lbDiscount;

    public TextBox lbCount;

	public TextBox lbExpires;

	public ButtonScript btBuy;

	public StoryboardDefinition UniqueAnim;

	private string ExpiresText;

	private string CooldownText;

	private bool Expired;

	private bool CoolDowned;
	
	public SpecialOffersManager.SpecialOffer Offer
	{
		get
		{
			return (SpecialOffersManager.SpecialOffer)BindingSource;
		}
	}

	public void Awake()
	{
		btBuy.OnClickMethod = btBuy_OnClick;
	}

	public override void RefreshBindings()
	{
		ExpiresText = "{0}";
		CooldownText = "{0}";
		// The comparison ignores case, so "Unique" also shows the translated unique text in
		// UniqueTxtStyle and plays UniqueAnim.
		bool isUnique = Offer.Discount.ToLower() == "unique";
		lbDiscount.SetText(isUnique ? (UniqueTxtStyle + Translate.Simple("SpecialOffers.UniqueTxt")) : Offer.Discount);
		lbTitle.SetText("<clipY>" + Offer.Title.GetText());
        // Shows the uses left; for example, MaxUsedCount 5 and UsedCount 2 give "x3". A
        // MaxUsedCount of 0 hides the label.
        lbCount.SetTextWithRender("<clipY>x" + (Offer.MaxUsedCount - Offer.UsedCount));
		lbCount.gameObject.SetActive(Offer.MaxUsedCount != 0);
		// Setting this to true makes RefreshCooldown take its enable branch when no cooldown is
		// running, so every rebind sets the price text and the normal material.
		CoolDowned = true;
		RefreshCooldown();
		if (Offer.ExpiresDate.HasValue)
		{
			lbExpires.gameObject.SetActive(true);
			RefreshOfferTimer();
		}
		else
        {
			lbExpires.gameObject.SetActive(false);
        }
		// The lock stops event-driven refreshes while the children are destroyed and recreated. A
		// single explicit Refresh runs after unlocking.
		listRewards.LockRefreshFromEvents = true;
		listRewards.gameObject.DestroyAllChildren();
		BinderUtil.CreateElements<SpecialOfferRewardSlot>(listRewards.gameObject, ResourceManager.Load("GUI/Prefabs/SpecialOfferBottleSlot"), SpecialOfferRewardSlot.GetRewards(Offer.Rewards, en_ClipTypes.Vertical));
		listRewards.LockRefreshFromEvents = false;
		listRewards.Refresh();
        SpecialMath.SetChildMaterials(listRewards.transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y), ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y));
		skinsMat = new List<Material>();
		foreach (Transform item in listRewards.ItemsSource)
		{
			SpecialOfferRewardSlot component = item.GetComponent<SpecialOfferRewardSlot>();
			// Only slots with metaData get the Y-clipped skin material, and only those materials
			// are updated in Update.
			if (component.metaData != null)
			{
				component.SetSkinMaterial(AutoClip.Y);
				skinsMat.Add(component.metaMaterial);
			}
		}
		if (isUnique)
		{
			UniqueAnim.Play(lbDiscount);
		}
		else
        {
			UniqueAnim.Stop();
        }
	}

	public void Update()
	{
		if (CoreScript.NewSecondStarted)
		{
			// Once Expired is set, the countdown stops refreshing. Nothing in this class clears
			// the flag.
			if (Offer.ExpiresDate.HasValue && !Expired)
			{
				RefreshOfferTimer();
			}
		}
		if (CoreScript.NewSecondStarted)
		{
			RefreshCooldown();
		}
		SpecialOffersShopWindow specialOffersShopWindow = ElementManager.Get<SpecialOffersShopWindow>("WindowType." + WindowType.OFFERS_SHOP);
		foreach (Material item in skinsMat)
		{
			specialOffersShopWindow.UpdateShaderProperties(item);
		}
	}
	
	private void RefreshCooldown()
	{
		if (Offer.HasCooldown)
		{
			// Offer.Time is truncated to int and formatted into the "{0}" template.
			lbPrice.SetText("<clipY>" + string.Format(CooldownText, SpecialMath.FormatNoZeros((int)Offer.Time)));
			btBuy.Disable(Color.white);
            SpecialMath.SetChildAndParentMaterials(btBuy.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
			CoolDowned = true;
		}
		else if (CoolDowned)
		{
			btBuy.Enable();
            SpecialMath.SetChildAndParentMaterials(btBuy.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
			CoolDowned = false;
			// Replaces the "<symbols>" tag with "<symbolsy>" in the price text.
			lbPrice.SetText("<clipY>" + Offer.Price.ToGameString().Replace("<symbols>", "<symbolsy>"));
		}
	}

	private void RefreshOfferTimer()
	{
		TimeSpan timeSpan = Offer.ExpiresDate.Value - DateTime.UtcNow;
		// A remaining time of zero or less shows the expired text and disables the button.
		if (timeSpan.TotalMilliseconds > 0.0)
		{
			lbExpires.SetTextWithRender("<clipY>" + string.Format(ExpiresText, SpecialMath.FormatNoZeros((int)timeSpan.TotalSeconds)));
		}
		else
		{
			lbExpires.SetTextWithRender("<clipY>" + Translate.Simple("SpecialOffers.OfferExpired"));
			btBuy.Disable(Color.white);
            SpecialMath.SetChildAndParentMaterials(btBuy.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
			Expired = true;
		}
	}

	private void btBuy_OnClick()
	{
		Offer.Buy();
	}
}
