/*
 * Keeps a static catalog of special offers built from server data. It also runs each offer's
 * cooldown timer and a periodic pull for new offers, decides which offers may be shown or bought,
 * and drives the purchase flow. Data arrives one dictionary per offer through ParseOffer into
 * m_Offers, and offers with a positive Time also go into m_OffersTimers, which Update counts down;
 * Update also calls TryPullNew once NextPullTime has passed. A purchase moves from Buy to Pay
 * (local price check, then the lock-offer server event), then to ResourcesLocked (store purchase
 * or PayResources), then to SKUComplete or PaymentComplete, which spend local resources and
 * collect the rewards. These stages share the static lastBoughtOffer and PayLockItem, so one
 * purchase is tracked at a time, and the later stages rely on Pay having set lastBoughtOffer
 * first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Manages special offers.
/// </summary>
public class SpecialOffersManager
{
    #region Enums.

    /// <summary>
    /// Popup startup places.
    /// </summary>
    public enum en_PopupStartupPlace
    {
        /// <summary>
        /// Offers are matched to a place by TryShow(params en_PopupStartupPlace[]), so an offer
        /// with None appears there only when a caller passes None itself.
        /// </summary>
        None = 0,

        /// <summary>
        /// <para>When user clicks attack button.</para>
        /// <example>Map screen, attack likes.</example>
        /// </summary>
        AttackButtonClicked = 1,

        /// <summary>
        /// <para>When user enters his village.</para>
        /// </summary>
        VillageEnter = 2,

        /// <summary>
        /// <para>After construction of builing ends</para>
        /// <example>After constructed castle</example>
        /// </summary>
        BuildingComplete = 3,

        /// <summary>
        /// <para>User has used all premium and has 0 left.</para>
        /// </summary>
        SpendPremium = 4,

        /// <summary>
        /// <para>Bottles window has been shown.</para>
        /// </summary>
        BottlesWindowShown = 5,

        /// <summary>
        /// <para>Application has started.</para>
        /// </summary>
        GameStarted = 6,

        /// <summary>
        /// Spell has been used.
        /// </summary>
        SpellUsed = 7,

        /// <summary>
        /// Shows only when is upgrade town hall.
        /// </summary>
        UpgradeTownHallBuilding = 8,
    }

    #endregion

    /// <summary>
    /// Compile-time constant, separate from the runtime DisableOffers property, which is the flag
    /// that TryShow actually checks.
    /// </summary>
    public const bool DisableSpecialOffers = false;

    /// <summary>
    /// Offer container.
    /// </summary>
    public class SpecialOffer
    {
        /// <summary>
        /// Tells which part of a two-part OR price the player picked; single-part and AND prices
        /// are handled as First.
        /// </summary>
        public enum en_PriceOrder
        {
            First = 0,
            Second = 1,
        }

        /// <summary>
        /// Key for every lookup in this class (GetOffer, IsAvailable, CheckCondition,
        /// LogOfferSeen); ParseOffer fills it from the server "Name" field and uses it to find
        /// existing entries.
        /// </summary>
        public string OfferId;

        /// <summary>
        /// For a single-part or AND price, one confirmation dialog shows the whole price and
        /// confirming calls Pay with First. For an OR price, a choice dialog shows both parts as
        /// symbol items, and a confirmation for the chosen part follows. CanBeUsed is checked again
        /// inside the callbacks because the offer can expire while a dialog is open.
        /// </summary>
        public void Buy()
        {
            if (CanBeUsed)
            {
                // Type2 None means there is nothing to choose, and AND needs both parts, so both
                // cases skip the choice dialog.
                if (Price.Type2 == Price.en_PriceType.None || Price.Relation == Price.en_PriceRelation.AND)
                {
                    DialogWindow.AddMessage(Translate.Simple("SpecialOffers.BuyTitle"), string.Format(Translate.Simple("SpecialOffers.BuyDescription"), Price.ToGameString()), () =>
                        {
                            if (!CanBeUsed)
                            {
                                ExpiredDialog();
                                return;
                            }
                            // First is correct in both cases here: single-part prices only use
                            // Type1, and AND ignores the order in AllowePay, ResourcesLocked and
                            // SpendLastOfferResources.
                            Pay(this, en_PriceOrder.First);
                        }, true);
                    return;
                }

                // A new GameObject is built for each part, and the dialog returns one of them, so
                // the pick is found by reference equality with gofirst.
                GameObject gofirst = Price.CreateSymbolItem(Price.Type1, Price.Param1);
                GameObject gosecond = Price.CreateSymbolItem(Price.Type2, Price.Param2);
                ChooseBetweenElementsDialog.Show(gofirst, gosecond, Translate.Simple("SpecialOffersPrice.ChooseDialog.Description"), (t_Result) =>
                    {
                        // A null result means the choice dialog was closed without picking, so
                        // nothing is bought.
                        if (t_Result == null)
                            return;
                        if (!CanBeUsed)
                        {
                            ExpiredDialog();
                            return;
                        }
                        // Only the picked part is shown in the confirmation; e.g. picking the
                        // second part of "Premium 100 OR SKU" shows the store price string for
                        // that SKU.
                        string result = t_Result == gofirst ? Price.GetPriceString(Price.Type1, Price.Param1) : Price.GetPriceString(Price.Type2, Price.Param2);
                        DialogWindow.AddMessage(Translate.Simple("SpecialOffers.BuyTitle"), string.Format(Translate.Simple("SpecialOffers.BuyDescription"), result), () =>
                            {
                                // Maps the picked object back to the price order that Pay,
                                // AllowePay and ResourcesLocked use to choose Type1/Param1 or
                                // Type2/Param2.
                                Pay(this, t_Result == gofirst ? en_PriceOrder.First : en_PriceOrder.Second);
                            }, true);
                    });
            }
            else
            {
                // Reached when the offer is disabled, expired, used up or not yet started at the
                // moment Buy is called.
                ExpiredDialog();
            }
        }

        private void ExpiredDialog()
        {
            DialogWindow.AddMessage(Translate.Simple("SpecialOffers.OfferExpiredTitle"), Translate.Simple("SpecialOffers.OfferExpiredDescription"));
        }

        /// <summary>
        /// Rewards for offer.
        /// </summary>
        public RewardsUtil.Rewards Rewards { get; set; }

        /// <summary>
        /// Offer title.
        /// </summary>
        public MultiLangFromCode.LangData Title { get; set; }

        /// <summary>
        /// Offer description.
        /// </summary>
        public MultiLangFromCode.LangData Description { get; set; }

        /// <summary>
        /// Return cooldown time.
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// Is cooldown still running.
        /// </summary>
        public bool HasCooldown
        {
            // True until Update has counted Time down to 0; IsAvailable uses the same Time <= 0
            // test when cooldown is not allowed.
            get
            {
                return Time > 0;
            }
        }

        /// <summary>
        /// Offer cooldown.
        /// </summary>
        public int Cooldown { get; set; }

        /// <summary>
        /// After this time offert will disappeared and cannot be bought.
        /// </summary>
        public DateTime? ExpiresDate
        {
            // Combines the server end date with a per-player window that starts when the offer is
            // first seen. With ActiveFor set and a seen date, the earlier of DateEnd and
            // LastSeenDate plus ActiveFor minutes wins; otherwise DateEnd alone is used. Example:
            // seen at 10:00 with ActiveFor 90 and DateEnd 11:00 gives 11:00, while DateEnd 12:00
            // gives 11:30.
            get
            {
                if (ActiveFor != 0 && LastSeenDate.HasValue && DateEnd.HasValue && DateEnd.Value < LastSeenDate.Value.AddMinutes(ActiveFor))
                {
                    return DateEnd.Value;
                }
                else if (ActiveFor != 0 && LastSeenDate.HasValue)
                {
                    // No DateEnd, or a later one, leaves the seen date plus ActiveFor minutes as
                    // the only limit.
                    return LastSeenDate.Value.AddMinutes(ActiveFor);//Extends date by ActiveFor.
                }
                else if (DateEnd.HasValue)
                {
                    return DateEnd.Value;
                }
                // No end date and no started window (never seen, or ActiveFor 0), so IsExpired
                // stays false for this offer.
                return null;
            }
        }

        /// <summary>
        /// Offer end date.
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// Last offer seen date.
        /// </summary>
        public DateTime? LastSeenDate { get; set; }

        /// <summary>
        /// Is this offer the right one for the current market?
        /// </summary>
        public bool IsMarketOk
        {
            get
            {
                // ALL matches any market; otherwise the offer's market must equal
                // IAPManager.CurrentMarket.
                return Market == IAPManager.en_Markets.ALL || Market == IAPManager.CurrentMarket;
            }
        }

        /// <summary>
        /// For how long is this offer valid (minutes)
        /// </summary>
        public int ActiveFor;

        /// <summary>
        /// ParseOffer sets this only when the "ActiveOnlyInPopup" key is present; otherwise it
        /// keeps its earlier value, which is false for a new offer.
        /// </summary>
        public bool ActiveOnlyInPopup;

        /// <summary>
        /// Can be offert used, for example same resource exists.
        /// </summary>
        public bool CanBeUsed
        {
            get
            {
                // All four must hold: not disabled, not expired, usage below the cap, and start
                // time already passed. MaxUsedCount 0 means no cap, so UsedCount 5 still passes;
                // MaxUsedCount 1 with UsedCount 1 fails.
                return !Disabled && !IsExpired &&
                   (MaxUsedCount == 0 || MaxUsedCount > UsedCount)
                   && DateStart < DateTime.UtcNow;
            }
        }

        /// <summary>
        /// MinValue by default, so an offer without a server "DateStart" passes the start check in
        /// CanBeUsed right away.
        /// </summary>
        public DateTime DateStart = DateTime.MinValue;

        public bool IsExpired
        {
            get
            {
                // Compared with DateTime.UtcNow; a null ExpiresDate never counts as expired.
                return ExpiresDate.HasValue && DateTime.UtcNow > ExpiresDate.Value;
            }
        }

        public bool IsActive
        {
            get
            {
                // An offer counts as active once it has a seen date. TryShow by startup place
                // skips active offers, so each offer pops up from a startup place only until it is
                // first seen.
                return LastSeenDate != null;
            }
        }

        /// <summary>
        /// Number of the times this offer has been used.
        /// </summary>
        public int UsedCount { get; set; }

        /// <summary>
        /// Is this offer flaged as disabled by server side.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Maximum usage.
        /// </summary>
        public int MaxUsedCount { get; set; }

        /// <summary>
        /// Offer price.
        /// </summary>
        public Price Price { get; set; }

        /// <summary>
        /// Parsed from the server "Market" field; IsMarketOk compares it with the current store
        /// market.
        /// </summary>
        public IAPManager.en_Markets Market { get; set; }

        /// <summary>
        /// Filter key for TryShow(params en_PopupStartupPlace[]), which collects unseen offers
        /// whose place is among the arguments.
        /// </summary>
        public en_PopupStartupPlace StartupPlace { get; set; }

        /// <summary>
        /// Kept as the raw server value turned into a string by ToString; no number is parsed from
        /// it here.
        /// </summary>
        public string Discount{get;set;}
    }

    /// <summary>
    /// Contains price type.
    /// </summary>
    public class Price
    {
        /// <summary>
        /// Matters only when Type2 is set. ParseGS reads Relation only in that case, so a
        /// single-part price keeps the default OR.
        /// </summary>
        public enum en_PriceRelation
        {
            OR = 0,      //Alternative.
            AND = 1    //Need both.
        }

        /// <summary>
        /// Kind of price.
        /// </summary>
        public enum en_PriceType
        {
            /// <summary>
            /// None
            /// </summary>
            None = 0,

            /// <summary>
            /// GoogleSKU or AppleSKU
            /// </summary>
            SKU,

            /// <summary>
            /// Primary
            /// </summary>
            Primary,

            /// <summary>
            /// Secondary
            /// </summary>
            Secondary,

            /// <summary>
            /// Premium
            /// </summary>
            Premium,

            /// <summary>
            /// Battle Score
            /// </summary>
            Trophies,

            /// <summary>
            /// Experience
            /// </summary>
            Knowledge
        }

        /// <summary>
        /// Determines relation between prices.
        /// </summary>
        public en_PriceRelation Relation { get; set; }

        /// <summary>
        /// Builds the full display price: the first part, then the translated connector and the
        /// second part when Type2 is set. E.g. Premium 100 AND Primary 500 gives the premium
        /// string, " And ", then the primary string.
        /// </summary>
        public string ToGameString()
        {
            string str = GetPriceString(Type1, Param1);
            if (Type2 != en_PriceType.None)
            {
                switch (Relation)
                {
                    case en_PriceRelation.OR:
                        str += " " + Translate.Simple("Or") + " ";
                        break;
                    case en_PriceRelation.AND:
                        str += " " + Translate.Simple("And") + " ";
                        break;
                    default:
                        str += " _Brak tłumaczenia_ ";
                        break;
                }
                str += GetPriceString(Type2, Param2);
            }
            return str;
        }

        /// <summary>
        /// An SKU asks IAPManager for the store's price text, and currency types format the param
        /// as an int through SpecialIcons. None and unlisted types return the param text unchanged.
        /// </summary>
        public static string GetPriceString(en_PriceType t_Type, string t_lp_Param)
        {
            switch (t_Type)
            {
                case en_PriceType.SKU:
                    return IAPManager.Instance.GetPrice(t_lp_Param);
                case en_PriceType.Knowledge:
                    return SpecialIcons.GetKnowledge(SpecialMath.ToInt(t_lp_Param)); ;
                case en_PriceType.Premium:
                    return SpecialIcons.GetPremium(SpecialMath.ToInt(t_lp_Param));
                case en_PriceType.Primary:
                    return SpecialIcons.GetPrimary(SpecialMath.ToInt(t_lp_Param));
                case en_PriceType.Secondary:
                    return SpecialIcons.GetSecondary(SpecialMath.ToInt(t_lp_Param));
                case en_PriceType.Trophies:
                    return SpecialIcons.GetTrophies(SpecialMath.ToInt(t_lp_Param));
            }
            return t_lp_Param;
        }

        /// <summary>
        /// Type1 and Param1 are required keys. Type2 counts as absent when its key is missing or
        /// its string is empty, and it then becomes None.
        /// </summary>
        public static Price ParseGS(IDictionary<string, object> t_Data)
        {
            Price price = new Price()
            {
                Type1 = SpecialMath.ToEnum<en_PriceType>(t_Data["Type1"]),
                Type2 = t_Data.ContainsKey("Type2") && !string.IsNullOrEmpty((string)t_Data["Type2"]) ? SpecialMath.ToEnum<en_PriceType>(t_Data["Type2"]) : en_PriceType.None,
                Param1 = t_Data["Param1"].ToString()
            };
            // Param2 and Relation are read only for two-part prices, so the server may leave them
            // out of single-part prices.
            if (price.Type2 != en_PriceType.None)
            {
                price.Param2 = t_Data["Param2"].ToString();
                price.Relation = SpecialMath.ToEnum<en_PriceRelation>(t_Data["Relation"]);
            }
            return price;
        }

        /// <summary>
        /// Determines is pay price is allowed.
        /// </summary>
        /// <param name="t_PriceOrder">First or second price for Or rule.</param>
        /// <returns></returns>
        public bool AllowePay(SpecialOffer.en_PriceOrder t_PriceOrder)
        {
            // A single-part price checks Type1 and ignores the order. AND needs both parts to
            // pass, and OR checks only the part the player picked.
            if (Type2 == en_PriceType.None)
            {
                return this.AllowPay(Type1, Param1);
            }
            else if (Relation == en_PriceRelation.AND)//Both must be satisfied.
            {
                return this.AllowPay(Type1, Param1) && this.AllowPay(Type2, Param2);
            }
            else if (Relation == en_PriceRelation.OR)//One of two.
            {
                switch (t_PriceOrder)
                {
                    case SpecialOffer.en_PriceOrder.First:
                        return AllowPay(Type1, Param1);
                    case SpecialOffer.en_PriceOrder.Second:
                        return AllowPay(Type2, Param2);
                    default:
                        // Only First and Second are valid orders for an OR price.
                        throw new ArgumentOutOfRangeException("t_PriceOrder");
                }
            }
            else
            {
                // Reached only for a relation value that is neither OR nor AND; it falls back to
                // the first part.
                return AllowPay(Type1, Param1);
            }
        }

        /// <summary>
        /// Determines is pay is allowed. For SKU always returns true.
        /// </summary>
        /// <param name="t_Type"></param>
        /// <param name="t_lp_Param"></param>
        /// <returns></returns>
        public bool AllowPay(en_PriceType t_Type, string t_lp_Param)
        {
            // Store-priced parts pass without a local balance check, because the store purchase in
            // ResourcesLocked collects that payment.
            if (t_Type == en_PriceType.SKU)
                return true;

            // The param must be numeric; float.Parse throws FormatException for other text.
            float value = float.Parse(t_lp_Param);
            switch (t_Type)
            {
                case en_PriceType.Knowledge:
                    // Each check uses strict greater-than: with 100 premium and a price of 100 the
                    // check fails, and with 101 it passes.
                    return GameData.ExperiencePool > value;
                case en_PriceType.Premium:
                    return GameData.Premium > value;
                case en_PriceType.Primary:
                    return GameData.Player.Primary > value;
                case en_PriceType.Secondary:
                    return GameData.Player.Secondary > value;
                case en_PriceType.Trophies:
                    return GameData.Trophies > value;
            }
            // None and any unlisted type cannot be paid, so a price part left as None fails here.
            return false;
        }

        public en_PriceType Type1 { get; set; }

        public en_PriceType Type2 { get; set; }

        public string Param1 { get; set; }

        public string Param2 { get; set; }

        /// <summary>
        /// Instantiates a new copy of the slot prefab on each call, and the caller owns it; Buy
        /// passes two of these to the choice dialog. An SKU shows the store price in the symbol
        /// text and hides the value background. Currency types show the formatted amount in the
        /// value text and a symbol glyph in the symbol text, and t_lp_Style is wrapped as an
        /// opening "&lt;style&gt;" tag in front of the text.
        /// </summary>
        public static GameObject CreateSymbolItem(en_PriceType t_PriceType, string t_lp_Param, string t_lp_Style = "")
        {
            GameObject go = ResourceManager.Load("GUI/Prefabs/AnySymbolSlot") as GameObject;
            GameObject result = GameObject.Instantiate(go) as GameObject;
            AnySymbolSlotScript scpt = result.GetComponent<AnySymbolSlotScript>();
            if (t_PriceType == en_PriceType.SKU)
            {
                scpt.symbolTB.SetText("<" + t_lp_Style + ">" + IAPManager.Instance.GetPrice(t_lp_Param));
                scpt.goValueBG.SetActive(false);
            }
            else
            {
                scpt.valueTB.SetText("<" + t_lp_Style + ">" + SpecialMath.FormatNumber(SpecialMath.ToInt(t_lp_Param)));
                // Types without a case here, such as None, leave the symbol text as the prefab had
                // it.
                switch (t_PriceType)
                {
                    case en_PriceType.Knowledge:
                        scpt.symbolTB.SetText("<symbols>K</>");
                        break;
                    case en_PriceType.Premium:
                        scpt.symbolTB.SetText("<symbols>$</>");
                        break;
                    case en_PriceType.Primary:
                        scpt.symbolTB.SetText("<symbols>P</>");
                        break;
                    case en_PriceType.Secondary:
                        scpt.symbolTB.SetText("<symbols>S</>");
                        break;
                    case en_PriceType.Trophies:
                        scpt.symbolTB.SetText("<symbols>C</>");
                        break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Private, so instances are created through CreateInstance. Each new instance becomes
    /// m_Instance and schedules the first pull: immediately when ResetOffers set pullOnInit,
    /// otherwise PullDelay minutes later. The flag is then cleared, so only the next instance pulls
    /// at once.
    /// </summary>
    private SpecialOffersManager()
    {
        m_Instance = this;

        // Example: an instance created at 12:00 without the flag sets NextPullTime to 12:15, and
        // Update pulls on the first new second after that.
        NextPullTime = pullOnInit ? DateTime.UtcNow : DateTime.UtcNow.AddMinutes(PullDelay);
        pullOnInit = false;
    }

    /// <summary>
    /// When set, the next instance pulls offers immediately.
    /// </summary>
    private static bool pullOnInit;

    /// <summary>
    /// Last offer contains greates version so to get new one with higher version.
    /// </summary>
    static double m_MaxOfferVersion = -1;

    /// <summary>
    /// Static list of every parsed offer; it outlives instances and is cleared only by
    /// RemoveAllOffers or ResetOffers.
    /// </summary>
    static List<SpecialOffer> m_Offers = new List<SpecialOffer>();
    /// <summary>
    /// Offers whose cooldown Update counts down; ParseOffer puts an offer here when its Time is
    /// positive, and Collect adds it after a purchase.
    /// </summary>
    static List<SpecialOffer> m_OffersTimers = new List<SpecialOffer>();

    /// <summary>
    /// Contains last offer displayed date.
    /// </summary>
    public static DateTime LastOfferShowDate
    {
        get
        {
            // Latest seen date over all offers, with unseen offers counting as MinValue; an empty
            // list gives MinValue, which never blocks TryShow.
            return m_Offers == null || m_Offers.Count == 0 ? DateTime.MinValue : m_Offers.Max(q => q.LastSeenDate.HasValue ? q.LastSeenDate.Value : DateTime.MinValue);
        }
    }

    private static SpecialOffersManager m_Instance { get; set; }

    /// <summary>
    /// With 0 minutes, the gap test in TryShow blocks only when LastOfferShowDate lies after the
    /// current UTC time, because only then is the difference below zero.
    /// </summary>
    public const double MinutesBetweenShowOffers = 0;

    /// <summary>
    /// Moved forward by the constructor, ResetOffers and TryPullNew; Update compares it with UtcNow
    /// once per new second.
    /// </summary>
    public static DateTime NextPullTime { get; private set; }

    /// <summary>
    /// When true, offers are never shown.
    /// </summary>
    public static bool DisableOffers { get; set; }

    /// <summary>
    /// In Village gameplay each call creates a new instance, which schedules the next pull again;
    /// in other gameplay types only the first call creates one.
    /// </summary>
    public static void CreateInstance()
    {
        if (Main.gameplayType == GameplayType.Village || m_Instance == null)
        {
            new SpecialOffersManager();
        }
    }

    /// <summary>
    /// Used by the constructor and TryPullNew to space out scheduled pulls.
    /// </summary>
    public const double PullDelay = 15; // Each pull delay in minutes.

    /// <summary>
    /// Updates timers and pull new offerts.
    /// </summary>
    public static void Update()
    {
        // Nothing runs before the game load completes, so cooldowns do not count down during
        // loading.
        if (!Main.GameLoadCompleted)
            return;

        foreach (SpecialOffer offer in m_OffersTimers)
        {
            // Clamped at 0, so Time never goes negative and HasCooldown and IsAvailable see the
            // cooldown as over.
            offer.Time = Math.Max(offer.Time - CoreScript.DynamicDelta, 0);
        }

        // The pull checks run once per new second, not every frame.
        if (CoreScript.NewSecondStarted)
        {
            foreach (SpecialOffer offer in m_OffersTimers)
            {
                // While LockTimerEvents is true (TryPullNew sets it), this per-timer branch skips
                // pulling.
                if (!LockTimerEvents) //Pull event has been disabled by lock.
                {
                    if (offer.Time > 0 && offer.Time <= 0)
                    {
                        TryPullNew();
                    }
                }
            }

            // After each pull, TryPullNew pushes NextPullTime PullDelay minutes ahead, so this
            // path requests offers at most once per PullDelay.
            if (NextPullTime < DateTime.UtcNow)
            {
                TryPullNew();
            }
        }
    }

    /// <summary>
    /// Runs every stored offer through IsAvailable and returns a new list each call. With
    /// t_bl_AllowCooldown true, offers still counting down are included; the market, usage, date
    /// and CheckCondition tests still apply.
    /// </summary>
    public static List<SpecialOffer> GetAvailableSpecialOffers(bool t_bl_AllowCooldown)
    {
        List<SpecialOffer> list = new List<SpecialOffer>();
        foreach (SpecialOffer offer in m_Offers)
        {
            SpecialOffer t;
            if (IsAvailable(offer.OfferId, t_bl_AllowCooldown, out t))
            {
                list.Add(t);
            }
        }
        return list;
    }

    /// <summary>
    /// !!!ONLY FOR DEBUG PURPOSES.
    /// </summary>
    public static void ResetOffers()
    {
        // Clears both lists, makes the next created instance pull immediately, and sets
        // NextPullTime to now, so Update pulls on the next new second.
        RemoveAllOffers();
        pullOnInit = true;
        NextPullTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Gets new offers from server.
    /// </summary>
    public static void TryPullNew()
    {
        // NextPullTime moves first, so Update does not send a new request every second while this
        // one is pending.
        NextPullTime = DateTime.UtcNow.AddMinutes(PullDelay);

        LockTimerEvents = true;

        // Sends the highest OfferVersion seen so far, which starts at -1 and is raised by
        // ParseOffer.
        GS_Events.RequestEvent(GS_Events.SpecialOffersRoll, new object[] { m_MaxOfferVersion });
    }

    /// <summary>
    /// When disableds pulling offers will be disabled.
    /// </summary>
    public static bool LockTimerEvents = false;//Contains true when should not retrieve new offers.

    /// <summary>
    /// Parse gs offer offer.
    /// </summary>
    /// <param name="t_Data"></param>
    public static void ParseOffer(IDictionary<string, object> t_Data)
    {
        // "Name" is required and must be a string; it is the offer's id.
        string id = (string)t_Data["Name"];
        // Existing offers are updated in place, so references held elsewhere, such as
        // lastBoughtOffer or an open window, see the new values.
        SpecialOffer offer = m_Offers.FirstOrDefault(q => q.OfferId == id);

        if (offer == null)
        {
            m_Offers.Add(offer = new SpecialOffer() { OfferId = id });
        }
        else
        {
            // The offer leaves the timer list before parsing and comes back at the end only if its
            // Time is still positive.
            m_OffersTimers.Remove(offer);
        }

        // A missing "Cooldown" resets it to 0, so Collect then starts no cooldown.
        offer.Cooldown = t_Data.ContainsKey("Cooldown") ? SpecialMath.ToInt(t_Data["Cooldown"]) : 0;
        // Time is overwritten only when the key is present; otherwise the earlier value stays (0
        // for a new offer).
        if (t_Data.ContainsKey("Time"))
            offer.Time = SpecialMath.ToDouble(t_Data["Time"]);
        // "UsedCount", "Discount", "Price", "Market", "StartupPlace" and "Messages" are read
        // without a key check, so each must be present.
        offer.UsedCount = SpecialMath.ToInt(t_Data["UsedCount"]);
        // A missing "MaxUsedCount" gives 0, which CanBeUsed treats as no usage cap.
        offer.MaxUsedCount = t_Data.ContainsKey("MaxUsedCount") ? SpecialMath.ToInt(t_Data["MaxUsedCount"]) : 0;
        offer.Discount = t_Data["Discount"].ToString();

        offer.Price = Price.ParseGS(SpecialMath.CastToDictionary(t_Data["Price"]));

        offer.Market = SpecialMath.ToEnum<IAPManager.en_Markets>(t_Data["Market"]);

        offer.Disabled = t_Data.ContainsKey("Disabled") ? SpecialMath.ToBool(t_Data["Disabled"]) : false;

        offer.StartupPlace = SpecialMath.ToEnum<en_PopupStartupPlace>(t_Data["StartupPlace"]);

        // DateEnd, ActiveFor, ActiveOnlyInPopup and DateStart are set only when their keys are
        // present; absent keys leave earlier values as they were.
        if (t_Data.ContainsKey("DateEnd"))
        {
            offer.DateEnd = SpecialMath.JavascriptTimeToDateTime(SpecialMath.ToLong(t_Data["DateEnd"]));
        }

        if (t_Data.ContainsKey("ActiveFor"))
        {
            offer.ActiveFor = SpecialMath.ToInt(t_Data["ActiveFor"]);
        }

        if (t_Data.ContainsKey("ActiveOnlyInPopup"))
        {
            offer.ActiveOnlyInPopup = SpecialMath.ToBool(t_Data["ActiveOnlyInPopup"]);
        }

        // A present but null "LastSeenDate" leaves the earlier local seen date in place, so this
        // method never clears it.
        if (t_Data.ContainsKey("LastSeenDate"))
        {
            if (t_Data["LastSeenDate"] != null)
                offer.LastSeenDate = SpecialMath.JavascriptTimeToDateTime(SpecialMath.ToLong(t_Data["LastSeenDate"]));
        }

        if (t_Data.ContainsKey("DateStart"))
        {
            offer.DateStart = SpecialMath.JavascriptTimeToDateTime(SpecialMath.ToLong(t_Data["DateStart"]));
        }

        // Offers still counting down are handed to Update through the timer list.
        if (offer.Time > 0)
            m_OffersTimers.Add(offer);

        // "Messages" must hold "Title" and "Description" dictionaries, which MultiLangFromCode
        // parses into the localized texts.
        var messages = SpecialMath.CastToDictionary(t_Data["Messages"]);
        var title = SpecialMath.CastToDictionary(messages["Title"]);
        var desc = SpecialMath.CastToDictionary(messages["Description"]);

        offer.Title = MultiLangFromCode.Parse(title);
        offer.Description = MultiLangFromCode.Parse(desc);

        offer.Rewards = RewardsUtil.ParseGS(t_Data,"Rewards");

        // A missing version counts as -1. The maximum only grows: parsing versions 3, 7 and 5
        // leaves 7.
        double version = t_Data.ContainsKey("OfferVersion") ? SpecialMath.ToDouble(t_Data["OfferVersion"]) : -1;
        if (m_MaxOfferVersion < version)
        {
            m_MaxOfferVersion = version;
        }
    }

    /// <summary>
    /// Collects offert rewards.
    /// </summary>
    /// <param name="t_Offert"></param>
    public static void Collect(SpecialOffer t_Offert)
    {
        // Rewards are granted through RewardsUtil.Collect. Its callback then raises UsedCount,
        // starts the cooldown at Cooldown and adds the offer to the timer list. Example: Cooldown
        // 3600 and MaxUsedCount 2 give UsedCount 1 and Time 3600 after the first purchase, and
        // IsAvailable without cooldown is false until Update brings Time to 0.
        RewardsUtil.Collect(t_Offert.Rewards, null, () =>
            {
                t_Offert.UsedCount++;
                t_Offert.Time = t_Offert.Cooldown;
                m_OffersTimers.Add(t_Offert);
            }, true);
    }

    /// <summary>
    /// Determines is special offer is available and can be bought.
    /// </summary>
    /// <param name="t_OfferID"></param>
    /// <param name="t_bl_AllowCooldown"></param>
    /// <returns></returns>
    private static bool IsAvailable(string t_OfferID, bool t_bl_AllowCooldown)
    {
        SpecialOffer temp = null;//Contains special offer with valid market.
        return IsAvailable(t_OfferID, t_bl_AllowCooldown, out temp);
    }

    /// <summary>
    /// Determines is special offer is available and can be bought.
    /// </summary>
    /// <param name="t_OfferID"></param>
    /// <param name="t_bl_AllowCooldown"></param>
    /// <param name="t_Offer"></param>
    /// <returns></returns>
    private static bool IsAvailable(string t_OfferID, bool t_bl_AllowCooldown, out SpecialOffer t_Offer)
    {
        // Looks up the first stored offer with this id; an unknown id gives null and the offer is
        // unavailable.
        t_Offer = GetOffer(t_OfferID);

        if (t_Offer == null)
            return false;

        // Without t_bl_AllowCooldown the cooldown must have run out; CanBeUsed must hold in every
        // case.
        bool isValid = t_Offer != null && ((t_bl_AllowCooldown || t_Offer.Time <= 0) && t_Offer.CanBeUsed);
        // CheckCondition returns false for any id it does not list, so only the offers in its
        // cases can pass here.
        if (!isValid)
            return false;

        //Aditional bussines condition based on game data.
        return CheckCondition(t_OfferID);
    }

    /// <summary>
    /// Controlls purchase.
    /// </summary>
    /// <param name="t_Offer"></param>
    /// <param name="t_PriceOrder"></param>
    public static void Pay(SpecialOffer t_Offer, SpecialOffer.en_PriceOrder t_PriceOrder)
    {
        // Set before the price check, so the later purchase stages (ResourcesLocked, SKUComplete,
        // PaymentComplete, LogFailedPay) work on this offer.
        lastBoughtOffer = t_Offer;
        bool isPriceOk = t_Offer.Price.AllowePay(t_PriceOrder);
        if (!isPriceOk)
        {
            // The failure dialog depends on which part could not be paid, so the price shape is
            // examined again here.
            if (t_Offer.Price.Type2 == Price.en_PriceType.None)
            {
                ShowNoPayDialog(t_Offer, t_PriceOrder, t_Offer.Price.Type1, t_Offer.Price.Param1);
            }
            else if (t_Offer.Price.Relation == Price.en_PriceRelation.OR)//One of accepted.
            {
                switch (t_PriceOrder)
                {
                    case SpecialOffer.en_PriceOrder.First:
                        ShowNoPayDialog(t_Offer, t_PriceOrder, t_Offer.Price.Type1, t_Offer.Price.Param1);
                        break;
                    case SpecialOffer.en_PriceOrder.Second:
                        ShowNoPayDialog(t_Offer, t_PriceOrder, t_Offer.Price.Type2, t_Offer.Price.Param2);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("t_PriceOrder");
                }
            }
            else//Both accepted.
            {
                //For and relation, check resource first, if ok, then check second resource.
                bool p1 = t_Offer.Price.AllowPay(t_Offer.Price.Type1, t_Offer.Price.Param1);
                bool p2 = t_Offer.Price.AllowPay(t_Offer.Price.Type2, t_Offer.Price.Param2);
                // Both parts failing shows the general no-resources dialog. One part failing goes
                // to ShowNoPayDialog for that part, which offers the premium shop when the missing
                // part is Premium. A store part always passes AllowPay, so in an AND price with an
                // SKU only the other part can fail.
                if (!p1 && !p2)
                {
                    DialogWindow.AddMessage(Translate.Simple("SpecialOffers.NoResources.Title"), Translate.Simple("SpecialOffers.NoResources.Description"));
                }
                else if (!p1)
                {
                    ShowNoPayDialog(t_Offer, t_PriceOrder, t_Offer.Price.Type1, t_Offer.Price.Param1);
                }
                else if (!p2)
                {
                    ShowNoPayDialog(t_Offer, t_PriceOrder, t_Offer.Price.Type2, t_Offer.Price.Param2);
                }

            }
            return;
        }
        // The global lock goes to the server event along with the offer and the order;
        // PaymentComplete or LogFailedPay release it.
        PayLockItem = GlobalLock.Create();
        PayLockItem.minimalTime = 0f;
        GS_Events.RequestEvent(GS_Events.SpecialOffersLockOffer, new object[] { t_Offer, t_PriceOrder, PayLockItem });
    }

    /// <summary>
    /// Pay operation after global lock.
    /// </summary>
    /// <param name="t_Offer"></param>
    /// <param name="t_PriceOrder"></param>
    public static void PayResources(SpecialOffer t_Offer, SpecialOffer.en_PriceOrder t_PriceOrder)
    {
        // Asks the server to carry out the purchase with the given order; PaymentComplete then
        // spends the resources locally and collects the rewards.
        GS_Events.RequestEvent(GS_Events.SpecialOffersBuy, new object[] { t_Offer, t_PriceOrder });
    }

    /// <summary>
    /// Handles resources payment.
    /// </summary>
    /// <param name="t_Offer"></param>
    /// <param name="t_PriceOrder"></param>
    public static void ResourcesLocked(SpecialOffer t_Offer, SpecialOffer.en_PriceOrder t_PriceOrder)
    {
        // Two-part AND prices containing an SKU start the store purchase for that part, with Type1
        // checked first, and SKUComplete later pays the other part through PayResources. AND
        // prices without an SKU go straight to PayResources. All other prices use the chosen part.
        if (t_Offer.Price.Relation == Price.en_PriceRelation.AND && t_Offer.Price.Type2 != Price.en_PriceType.None)
        {
            if (t_Offer.Price.Type1 == Price.en_PriceType.SKU || t_Offer.Price.Type2 == Price.en_PriceType.SKU)
            {
                if (t_Offer.Price.Type1 == Price.en_PriceType.SKU)
                {
                    IAPManager.Instance.PurchaseSpecialOffer(t_Offer, t_Offer.Price.Param1);
                }
                else if (t_Offer.Price.Type2 == Price.en_PriceType.SKU)
                {
                    IAPManager.Instance.PurchaseSpecialOffer(t_Offer, t_Offer.Price.Param2);
                }
            }
            else
            {
                PayResources(t_Offer, t_PriceOrder);
            }
        }
        else
        {
            // A single-part price or order First uses part one; only an OR price with order Second
            // uses part two. E.g. OR "Premium 100 / SKU" with Second selects the SKU and starts a
            // store purchase.
            Price.en_PriceType type = (t_Offer.Price.Type2 == Price.en_PriceType.None || t_PriceOrder == SpecialOffer.en_PriceOrder.First) ? t_Offer.Price.Type1 : t_Offer.Price.Type2;
            string lp_param = (t_Offer.Price.Type2 == Price.en_PriceType.None || t_PriceOrder == SpecialOffer.en_PriceOrder.First) ? t_Offer.Price.Param1 : t_Offer.Price.Param2;
            if (type == Price.en_PriceType.SKU)
            {
                // Set again here so SKUComplete and LogFailedPay refer to this offer when the
                // store result arrives.
                lastBoughtOffer = t_Offer;
                IAPManager.Instance.PurchaseSpecialOffer(t_Offer, lp_param);
            }
            else
            {
                PayResources(t_Offer, t_PriceOrder);
            }
        }
    }

    private static void ShowNoPayDialog(SpecialOffer t_Offer, SpecialOffer.en_PriceOrder t_PriceOrder, Price.en_PriceType t_PriceType, string t_lp_Param)
    {
        // The param must be numeric for float.Parse, even when the dialog shown is the general
        // one.
        float value = float.Parse(t_lp_Param);
        if (t_PriceType == Price.en_PriceType.Premium)
        {
            string title = Translate.Simple("SpecialOffers.NoPremium.Title");
            string desc = Translate.Simple("SpecialOffers.NoPremium.Description");
            // Shows the shortfall: a price of 150 with 100 premium in hand shows (int)(150 - 100)
            // = 50.
            DialogWindow.AddMessage(title, string.Format(desc, SpecialIcons.GetPremium((int) (value - GameData.Premium))), () =>
                {
                    PopupSpecialOffers wnd_special = ElementManager.Get<PopupSpecialOffers>("WindowType." + WindowType.SPECIAL_OFFER);
                    // Read before the shop opens, because opening the shop changes the current
                    // window.
                    bool isspecialwindow = WindowManager.CurrentWindow == WindowType.SPECIAL_OFFER;
                    wnd_special.KeepOffer = true;

                    // After the shop, this action reopens the window the player came from and
                    // calls Buy again for the same offer.
                    DialogWindow.LastAction = () =>
                        {
                            WindowManager.OpenWindow(isspecialwindow ? WindowType.SPECIAL_OFFER : WindowType.SHOP, true);
                            t_Offer.Buy();
                        };
                    WindowManager.OpenShopAtPremium();

                }, true);
        }
        else
        {
            DialogWindow.AddMessage(Translate.Simple("SpecialOffers.NoResources.Title"), Translate.Simple("SpecialOffers.NoResources.Description"));
        }
    }

    /// <summary>
    /// Spend last offer resources.
    /// </summary>
    private static void SpendLastOfferResources(SpecialOffer.en_PriceOrder t_PriceOrder)
    {
        // Two-part AND prices spend both parts, and OR prices spend the chosen part. A single-part
        // price keeps Relation OR from ParseGS, so it spends Type1 for order First. Store parts
        // reach SpendResources but match no case.
        if (lastBoughtOffer.Price.Relation == Price.en_PriceRelation.AND && lastBoughtOffer.Price.Type2 != Price.en_PriceType.None)
        {
            SpendResources(lastBoughtOffer.Price.Type1, lastBoughtOffer.Price.Param1);
            SpendResources(lastBoughtOffer.Price.Type2, lastBoughtOffer.Price.Param2);
        }
        else if (lastBoughtOffer.Price.Relation == Price.en_PriceRelation.OR)//One of accepted.
        {
            if (t_PriceOrder == SpecialOffer.en_PriceOrder.First)
            {
                SpendResources(lastBoughtOffer.Price.Type1, lastBoughtOffer.Price.Param1);
            }
            else
            {
                SpendResources(lastBoughtOffer.Price.Type2, lastBoughtOffer.Price.Param2);
            }
        }
    }

    /// <summary>
    /// Spends resources.
    /// </summary>
    /// <param name="t_PriceType"></param>
    /// <param name="t_lp_Param"></param>
    private static void SpendResources(Price.en_PriceType t_PriceType, string t_lp_Param)
    {
        // SKU and None have no case, so store-paid and empty parts spend nothing locally.
        switch (t_PriceType)
        {
            case Price.en_PriceType.Knowledge:
                GameData.LoadExperiencePool(SpecialMath.ToInt(t_lp_Param));
                break;
            case Price.en_PriceType.Premium:
                GameData.SpendPremium(SpecialMath.ToInt(t_lp_Param));
                break;
            case Price.en_PriceType.Primary:
                GameData.SpendPrimary(SpecialMath.ToInt(t_lp_Param));
                break;
            case Price.en_PriceType.Secondary:
                GameData.SpendSecondary(SpecialMath.ToInt(t_lp_Param));
                break;
            case Price.en_PriceType.Trophies:
                // Trophies are set to the current count minus the price, e.g. 500 - 120 = 380.
                GameData.SetTrophies(GameData.Trophies - SpecialMath.ToInt(t_lp_Param));
                break;
        }
    }

    /// <summary>
    /// Lock for pay.
    /// </summary>
    private static LockItem PayLockItem;

    /// <summary>
    /// Unlocks last lock.
    /// </summary>
    public static void LogFailedPay()
    {
        // Releases the pay lock and reports the failed purchase of the last offer to the server;
        // lastBoughtOffer and PayLockItem keep their values.
        if (PayLockItem != null)
            PayLockItem.Release();
        if (lastBoughtOffer != null)
            GS_Events.RequestEvent(GS_Events.SpecialOffersFailedPay, new object[] { lastBoughtOffer.OfferId });
    }

    /// <summary>
    /// Public and static, shared by every stage of the purchase flow, and overwritten by each new
    /// Pay call.
    /// </summary>
    public static SpecialOffer lastBoughtOffer = null;


    /// <summary>
    /// Runs after a store purchase for lastBoughtOffer. If Type1 is the SKU and a second part
    /// exists, the second part is paid through PayResources with Second. If Type1 is the SKU alone,
    /// the purchase finishes here. If Type1 is not the SKU, PayResources runs with First.
    /// </summary>
    public static void SKUComplete()
    {
        if (lastBoughtOffer.Price.Type1 == Price.en_PriceType.SKU)
        {
            if (lastBoughtOffer.Price.Type2 != Price.en_PriceType.None)
                PayResources(lastBoughtOffer, SpecialOffer.en_PriceOrder.Second);
            else
                PaymentComplete(SpecialOffer.en_PriceOrder.First);
        }
        else
        {
            PayResources(lastBoughtOffer, SpecialOffer.en_PriceOrder.First);
        }
    }


    /// <summary>
    /// Payment complete after after global lock.
    /// </summary>
    /// <param name="t_PriceOrder"></param>
    public static void PaymentComplete(SpecialOffer.en_PriceOrder t_PriceOrder)
    {
        // The lock is released first, so the game is unlocked even if a later step throws.
        if (PayLockItem != null)
            PayLockItem.Release();

        // Resources are spent before the rewards are collected. The usage count and cooldown
        // change only once RewardsUtil.Collect runs its callback.
        SpendLastOfferResources(t_PriceOrder);
        CollectLastOffer();

        AnalyticsManager.LogBuySpecialOffer(lastBoughtOffer.OfferId.ToString());
        if (lastBoughtOffer.Rewards.RewardWorkers > 0)
        {
            // The builder analytics item name uses the current WorkerLimit.
            AnalyticsManager.LogBuyItem("Builder_" + GameData.WorkerLimit, 0, 0, 0, 0, 0);
        }

        DialogWindow.AddMessage(Translate.Simple("SpecialOffers.SuccessfulPurchaseTitle"), Translate.Simple("SpecialOffers.SuccessfulPurchaseDescription"), () =>
            {
                // Refreshes whichever offer UI is open, so a used-up or now unavailable offer
                // updates or hides.
                if (WindowManager.CurrentWindow == WindowType.SPECIAL_OFFER)
                {
                    PopupSpecialOffers wnd_offer = ElementManager.Get<PopupSpecialOffers>("WindowType." + WindowType.SPECIAL_OFFER);
                    wnd_offer.HideOrRefreshBindings();
                }
                else if (SpecialOffersShopWindow.IsShowing())
                {
                    SpecialOffersShopWindow.Instance.RefreshBindings();
                }

                if (IAPManager.isPurchased)
                {
                    IAPManager.isPurchased = false;
                }
            }, false);
    }

    /// <summary>
    /// Returns specific offer.
    /// </summary>
    /// <param name="t_OfferId"></param>
    /// <returns></returns>
    public static SpecialOffer GetOffer(string t_OfferId)
    {
        // Returns the first offer with this id, or null when none matches.
        return m_Offers.FirstOrDefault(q => q.OfferId == t_OfferId);
    }

    /// <summary>
    /// Collects rewards for last bouhgt offer.
    /// </summary>
    public static void CollectLastOffer()
    {
        // Collects only when a purchase has set lastBoughtOffer; otherwise it logs an error and
        // grants nothing.
        if (lastBoughtOffer != null)
        {
            Collect(lastBoughtOffer);
        }
        else
        {
            Debug.LogError("Last offer not found!");
        }
    }

    /// <summary>
    /// Logs seen date.
    /// </summary>
    /// <param name="t_lp_OfferId"></param>
    public static void LogOfferSeen(string t_lp_OfferId)
    {
        // The id must be in m_Offers. It is reported to the server as a one-item list.
        GS_Events.RequestEvent(GS_Events.SpecialOffersLogSeenDate, new object[] { new string[] { t_lp_OfferId }.ToList() });
        //Local version.
        var offer = GetOffer(t_lp_OfferId);
        // The local seen date is set only once, so the ActiveFor window in ExpiresDate starts at
        // the first sighting and later views do not extend it.
        if (!offer.LastSeenDate.HasValue)
        {
            offer.LastSeenDate = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Immediately removes offer.
    /// </summary>
    /// <param name="t_Offer"></param>
    public static void RemoveOffer(SpecialOffer t_Offer)
    {
        // The offer is removed from both lists, so Update stops counting its cooldown.
        m_Offers.Remove(t_Offer);
        m_OffersTimers.Remove(t_Offer);
    }

    /// <summary>
    /// Removes all offers.
    /// </summary>
    public static void RemoveAllOffers()
    {
        m_Offers.Clear();
        m_OffersTimers.Clear();
    }

    /// <summary>
    /// Check offer condition to show.
    /// </summary>
    /// <param name="offerID"></param>
    /// <returns></returns>
    public static bool CheckCondition(string offerID)
    {
        // Each listed id adds a game-state gate on top of CanBeUsed; most also require the game
        // load to be complete. Ids without a case return false and so are never available through
        // IsAvailable.
        switch (offerID)
        {
            case "OFFER5":
                return Main.GameLoadCompleted && (MightPanelScript.LastKnownMightTier >= 15);
            case "OFFER6":
                return Main.GameLoadCompleted && GameData.VillageLifetime > 1209600000L;
            case "OFFER3":
                return GameData.UnlockedDefenseLevels > 24;
            case "OFFER7":
                return Main.GameLoadCompleted && (MightPanelScript.LastKnownMightTier >= 10);
        }

        return false;
    }

    private static void Show(List<string> t_Offers)
    {
        PopupSpecialOffers.Show(t_Offers);
    }

    /// <summary>
    /// Tries to show offer if is available and market and startup place is correct.
    /// </summary>
    /// <param name="t_OffersID"></param>
    /// <returns></returns>
    private static bool TryShow(params string[] t_OffersID)
    {
        // Gates run in order: the runtime DisableOffers flag, the tutorial, then the minimum gap
        // since the last offer was seen.
        if (DisableOffers)
            return false;
        if (Tutorial.isTutorial || DateTime.UtcNow - LastOfferShowDate < TimeSpan.FromMinutes(MinutesBetweenShowOffers))
            return false;

        List<string> showIds = new List<string>();
        // Each id is checked with cooldown not allowed; all ids that pass are shown together in
        // one popup.
        foreach (var id in t_OffersID)
        {
            SpecialOffer temp;
            if (IsAvailable(id, false, out temp))
            {
                showIds.Add(id);
            }
        }

        if (showIds.Count > 0)
        {
            Show(showIds);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows not yet seen offers bound to given startup places.
    /// </summary>
    /// <returns></returns>
    public static bool TryShow(params en_PopupStartupPlace[] t_StartupPlace)
    {
        // Picks unseen offers whose startup place is among the arguments, e.g.
        // TryShow(VillageEnter, GameStarted) takes offers bound to either place.
        var popupIds = (from q in m_Offers
                        where !q.IsActive && t_StartupPlace.Contains(q.StartupPlace)
                        select q.OfferId).ToArray();
        return TryShow(popupIds);
    }

    public static bool IsBought(string t_lp_OfferId)
    {
        // The id must be in m_Offers. The offer counts as bought once its UsedCount is above 0,
        // which Collect raises.
        return m_Offers.FirstOrDefault(q => q.OfferId == t_lp_OfferId).UsedCount > 0;
    }

    /// <summary>
    /// Offer wat already seen.
    /// </summary>
    /// <param name="t_lp_OfferId"></param>
    /// <returns></returns>
    public static bool Seen(string t_lp_OfferId)
    {
        // The id must be in m_Offers. The offer counts as seen once it has a seen date, whether
        // LogOfferSeen set it locally or ParseOffer read it from the server.
        return m_Offers.FirstOrDefault(q => q.OfferId == t_lp_OfferId).LastSeenDate.HasValue;
    }

    public static bool IsExpired(string t_lp_OfferId)
    {
        // Applies the offer's IsExpired test for the given id, which must be in m_Offers.
        return m_Offers.FirstOrDefault(q => q.OfferId == t_lp_OfferId).IsExpired;
    }
}
