/*
 * Shows special offers one at a time from a static queue of offer IDs. Show appends IDs and,
 * unless the offer window is already current, picks the first one and sets needToOpen; AutoUpdate
 * opens the window once no other window is current. Showing the window calls RefreshBindings,
 * which loads the offer and fills its labels, reward slots, expiry timer and animation; Update
 * refreshes the timer once per second. On close, unless KeepOffer is set, ShowNextOffer removes
 * the current ID and arms the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class PopupSpecialOffers : GenericWindow, IAutoUpdatable
{
    #region Variables
    /// <summary>
    /// The ID of the offer to bind; Show or ShowNextOffer sets it before the window opens.
    /// </summary>
    private string offerID;

    public TextBoxWidthScript lbCount;
    public TextBoxWidthScript lbExpires;
    public TextBoxWidthScript lbPrice;
    public TextBoxWidthScript lbIsActiveOnlyInPopup;
    public TextBoxWidthScript lbDiscount;
    public ButtonScript btBuy;
    public GUISlotedPanel listRewards;
    public CatlikeCoding.TextBox.TextBox lbDescirption;

    public UnityEngine.Transform Slots1;
    public UnityEngine.Transform Slots2;
    public UnityEngine.Transform Slots3;
    public UnityEngine.Transform Slots4;
    public UnityEngine.Transform Slots5;

    public StoryboardSystem.StoryboardDefinition UniqueAnim;
    #endregion

    #region Properties
    public SpecialOffersManager.SpecialOffer Offer { get; private set; }
    private string ExpiresText { get; set; }
    private bool Expired { get; set; }
    public bool IsSilentHide { get; private set; }
    /// <summary>
    /// Reset each time the window is shown; if it is true when the window closes, the queue does
    /// not advance.
    /// </summary>
    public bool KeepOffer { get; set; }
    /// <summary>
    /// A deferred open request that AutoUpdate carries out once the screen is free.
    /// </summary>
    private bool needToOpen;
    #endregion

    public string UniqueTxtStyle = "<orange>";

    public override void OnWindowManagerStart()
    {
        // Buys whatever offer is bound at click time, so the button follows each rebinding.
        btBuy.OnClickMethod = delegate()
        {
            Offer.Buy();
        };

        AutoUpdater.Register(this);
    }

    public override void BeforeWindowIsShown()
    {
        KeepOffer = false;
        RefreshBindings();
    }

    public void AutoUpdate()
    {
        // The flag is cleared before opening, so each request opens the window only once, and only
        // when no other window is open.
        if (needToOpen)
        {
            if (WindowManager.CurrentWindow == WindowType.NONE)
            {
                needToOpen = false;
                WindowManager.OpenWindow(WindowType.SPECIAL_OFFER, true);
            }
        }
    }
    public void Update()
    {
        // The timer is checked only on a new second and stops after expiry, because Expired stays
        // true until the next rebinding.
        if (Offer != null && CoreScript.NewSecondStarted)
        {
            if (Offer.ExpiresDate.HasValue)
            {
                if (Expired == false)
                {
                    RefreshOfferTimer();
                }
            }
        }
    }

    private void RefreshOfferTimer()
    {
        // GetValueOrDefault is only reached after HasValue was checked. With 90 seconds left, the
        // seconds are formatted into the "{0}" pattern; at zero or below, the buy button is
        // disabled and desaturated.
        TimeSpan ts = Offer.ExpiresDate.GetValueOrDefault() - DateTime.UtcNow;

        if (ts.TotalMilliseconds > 0)
        {
            lbExpires.SetText(string.Format(ExpiresText, SpecialMath.FormatNoZeros((int)ts.TotalSeconds)));
        }
        else
        {
            lbExpires.SetText(Translate.Simple("SpecialOffers.OfferExpired"));
            btBuy.Disable(UnityEngine.Color.white);
            SpecialMath.SetChildAndParentMaterials(btBuy.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            Expired = true;
        }
    }

    public void RefreshBindings()
    {
        SpecialOffersManager.LogOfferSeen(offerID);

        // The same window is reused for many offers, so expiry state and the button's enabled look
        // are reset before binding.
        Expired = false;
        btBuy.Enable();
        SpecialMath.SetChildAndParentMaterials(btBuy.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        Offer = SpecialOffersManager.GetOffer(offerID);
        // The "unique" discount is matched regardless of case; it replaces the discount text with
        // a styled translation and plays UniqueAnim.
        bool isUnique = Offer.Discount.ToLower() == "unique";
        ExpiresText = "{0}";

        lbIsActiveOnlyInPopup.gameObject.SetActive(Offer.ActiveOnlyInPopup);
        lbIsActiveOnlyInPopup.SetText("<priceBad>" + Translate.Simple("SpecialOffers.IsActiveOnlyInPopup"));

        lbDiscount.SetText(isUnique ? UniqueTxtStyle + Translate.Simple("SpecialOffers.UniqueTxt") : Offer.Discount);
        lbPrice.SetText(Offer.Price.ToGameString());
        Title = Offer.Title.GetText();
        lbDescirption.SetTextWithRender(Offer.Description.GetText());
        // Shows the uses left, for example MaxUsedCount 5 and UsedCount 2 give "x3"; MaxUsedCount
        // 0 hides the label.
        lbCount.SetText("x" + (Offer.MaxUsedCount - Offer.UsedCount));
        lbCount.gameObject.SetActive(!(Offer.MaxUsedCount == 0));

        if (Offer.ExpiresDate.HasValue)
        {
            lbExpires.gameObject.SetActive(true);
            RefreshOfferTimer();
        }
        else
        {
            lbExpires.gameObject.SetActive(false);
        }

        // Refreshes from events are paused while the items are replaced, so the list rebuilds once
        // at the explicit Refresh.
        listRewards.LockRefreshFromEvents = true;

        var rewards = SpecialOfferRewardSlot.GetRewards(Offer.Rewards, en_ClipTypes.None);

        // The slot layout is chosen from the reward count before binding; a count outside 1 to 5
        // throws here.
        ApplySlotsList(rewards.OfType<object>().Count());

        listRewards.ItemsSource.ReplaceWithBinding<GUIBinder>(rewards, "GUI/Prefabs/SpecialOfferBottleSlot", GUIItemsSource.en_DestroyAction.Destroy);
        listRewards.Refresh();

        listRewards.LockRefreshFromEvents = false;

        if (isUnique)
        {
            UniqueAnim.Play(lbDiscount, StoryboardSystem.en_OverridePlayMode.Ignore);
        }
        else
        {
            UniqueAnim.Stop(StoryboardSystem.en_StopTypes.ToStart);
        }
    }

    public void HideOrRefreshBindings()
    {
        // Keeps the window open with fresh data while the offer can still be used and has no
        // cooldown; otherwise the window is closed.
        if (Offer.CanBeUsed && !Offer.HasCooldown)
        {
            RefreshBindings();
        }
        else
        {
            WindowManager.CloseWindow(false, true);
        }
    }

    /// <summary>
    /// Hides all five layouts and then applies the one matching the count, for example 3 rewards
    /// use Slots3; 0 or more than 5 throws NotImplementedException.
    /// </summary>
    private void ApplySlotsList(int t_n_RewardsCount)
    {
        Slots1.gameObject.SetActive(false);
        Slots2.gameObject.SetActive(false);
        Slots3.gameObject.SetActive(false);
        Slots4.gameObject.SetActive(false);
        Slots5.gameObject.SetActive(false);
        switch (t_n_RewardsCount)
        {
            case 1:
                listRewards.ApplySlots(Slots1, false);
                break;
            case 2:
                listRewards.ApplySlots(Slots2, false);
                break;
            case 3:
                listRewards.ApplySlots(Slots3, false);
                break;
            case 4:
                listRewards.ApplySlots(Slots4, false);
                break;
            case 5:
                listRewards.ApplySlots(Slots5, false);
                break;
            default:
                throw new NotImplementedException("Popup slots for " + t_n_RewardsCount + " elements.");
        }
    }

    public override void OnWindowClose()
    {
        if (!KeepOffer)
        {
            ShowNextOffer();
        }
    }

    public void ShowNextOffer()
    {
        KeepOffer = false;

        // Removes every copy of the current ID, including duplicates from repeated Show calls; if
        // nothing remains, no window is queued.
        OffersToShowIDs.RemoveAll(q => q == offerID);

        if (OffersToShowIDs.Count > 0)
        {
            offerID = OffersToShowIDs.First();
            needToOpen = true;
        }
    }

    public static void Show(List<string> t_OffersID)
    {
        // IDs are appended even while the offer window is open; they are picked up through
        // ShowNextOffer when it closes, and stay queued if the window element is not found.
        OffersToShowIDs.AddRange(t_OffersID);

        if (WindowManager.CurrentWindow != WindowType.SPECIAL_OFFER)
        {
            var spo = ElementManager.GetIfContains<PopupSpecialOffers>("WindowType." + WindowType.SPECIAL_OFFER.ToString());
            if (spo != null)
            {
                spo.offerID = OffersToShowIDs.First();
                spo.needToOpen = true;
            }
        }
    }

    /// <summary>
    /// A static queue shared by all instances; the offer on screen stays in it until ShowNextOffer
    /// removes it.
    /// </summary>
    private static List<string> OffersToShowIDs = new List<string>();
}
