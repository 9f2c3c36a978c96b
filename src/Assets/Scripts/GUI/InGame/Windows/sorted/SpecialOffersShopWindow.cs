/*
 * Lists the currently active special offers that are not popup-only in a scrolling container, and
 * shows a notice when there are none. Whenever the bindings are refreshed, the cached button array
 * is cleared so that Update collects the new offer buttons. Update then keeps those buttons in
 * step with the scroll's click ban.
 */
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;
using UnityEngine;

public class SpecialOffersShopWindow : GenericWindow
{
	public GUIItemsContainer OffersList;

    public TextBox noOffersInfo;

	private IEnumerable<SpecialOffersManager.SpecialOffer> Offers
	{
		get;
		set;
	}

	private GUIScrollBehaviour Scroll
	{
		get;
		set;
	}

	private ButtonScript[] Buttons
	{
		get;
		set;
	}

    public override void BeforeWindowIsShown()
	{
		RefreshBindings();
		Title = Translate.Simple("SpecialOffersShopWindow.Title");
	}

    public override void OnWindowManagerStart()
	{
		Scroll = OffersList.GetComponent<GUIScrollBehaviour>();
        noOffersInfo.SetTextWithRender(Translate.Simple("SpecialOffersShopWindow.NoOffers"));
	}
	
	public void RefreshBindings()
	{
		// This is a deferred query, so Count() and ReplaceWith each enumerate it again.
		Offers = from q in SpecialOffersManager.GetAvailableSpecialOffers(true)
			where q.IsActive && !q.ActiveOnlyInPopup
			select q;
		OffersList.ItemsSource.ReplaceWith(Offers, "GUI/Prefabs/SpecialOfferObject");
		// Clearing the cache makes the next Update collect the buttons created for the new items.
		Buttons = null;
		noOffersInfo.gameObject.SetActive(Offers.Count() == 0);
	}
	
	public void Update()
	{
		if (Buttons == null)
		{
			Buttons = OffersList.GetComponentsInChildren<ButtonScript>(true).Where((ButtonScript q) => q.isActiveAndEnabled).ToArray();
		}
		if (Scroll.ScrollManager.IsClickBanChanged)
		{
			var array = Buttons;
			foreach (ButtonScript buttonScript in array)
			{
				// Buttons are switched off while scrolling bans clicks, and UpdateScale(false) is
				// called on any button held down.
				buttonScript.enabled = Scroll.ScrollManager.IsClickAllowed;
				if (buttonScript.IsDown)
				{
					buttonScript.UpdateScale(false);
				}
			}
		}
	}
	
	public void UpdateShaderProperties(Material mat)
	{
		Scroll.ScrollManager.UpdateShaderProperties(mat);
	}
	
	public static bool IsShowing()
	{
		// Checks that the window is registered before reading Instance, then requires its
		// GameObject to be active.
		return ElementManager.Contains("WindowType.OFFERS_SHOP") && Instance.gameObject.activeSelf;
	}

	public static SpecialOffersShopWindow Instance
	{
		get
		{
			return ElementManager.Get<SpecialOffersShopWindow>("WindowType.OFFERS_SHOP");
		}
	}
}
