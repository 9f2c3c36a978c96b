/*
 * Item shop window that counts down to the next stock refresh, fills its slot buttons from server
 * results and turns a slot click into the matching purchase dialog. AutoUpdate decreases the timer
 * each frame in unscaled time. At zero the slots are cleared and new stock is requested, at once
 * if the window is active, otherwise when it is next shown. Each stock or buy request passes
 * ParseEventResult as the callback; it restarts the timer with the server's time left and refills
 * the slots in order. Rerolls cost a fixed premium amount and request stock with the reroll flag
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

public class ItemShopWindow : GenericWindow, IAutoUpdatable
{
    private const int REROLL_COST = 50;

    public ItemShopButton[] itemShopButtons;
    public TextBox timerLabel;
    public ButtonScript rerollButton;
    /// <summary>
    /// Seconds left until the stock expires. It is set only from server results and counted down in
    /// AutoUpdate.
    /// </summary>
    private float timer;
    /// <summary>
    /// True from expiry or a pending request until the next server result. While true, the timer
    /// shows dashes and reroll stays disabled.
    /// </summary>
    private bool timerExpired;

    public override void OnGameLoadCompleted()
    {
        for (int i = 0; i < itemShopButtons.Length; i++)
        {
            // Each slot gets its array index as ID, which OnClickButton uses to find it again.
            itemShopButtons[i].ManualStart(i, OnClickButton);
        }
        rerollButton.OnClickMethod = OnClickReroll;

        AutoUpdater.Register(this);
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("ItemShop.Title");

        // Stock that expired while the window was hidden is fetched only now; false marks a normal
        // fetch, where the reroll request passes true.
        if (timerExpired)
        {
            ClearAndLock();
            GS_Events.RequestEvent(GS_Events.ItemShopGet, false, new ItemShopEventResult(ParseEventResult));
        }
        else
        {
            RefreshText();
        }
    }

    public delegate void ItemShopOnClick(int id);

    private void OnClickReroll()
    {
        DialogWindow.AddMessage(Translate.Simple("ItemShop.RerollStock.Title"),
            Translate.WithParams("ItemShop.RerollStock.Body", SpecialIcons.GetPremium(REROLL_COST)), () =>
            {
                // Premium is checked again at confirm time. If it is short, the premium purchase
                // dialog's callback reopens this window and starts the reroll again.
                if (REROLL_COST > GameData.Premium)
                {
                    DialogWindow.UsePremiumBuyDialog(REROLL_COST, () =>
                    {
                        WindowManager.OpenWindow(WindowType.ITEM_SHOP, true);
                        OnClickReroll();
                    });
                }
                else
                {
                    // Slots are cleared and premium spent before the request, so the old stock
                    // cannot be clicked while new stock is pending.
                    ClearAndLock();
                    GameData.SpendPremium(REROLL_COST);
                    GS_Events.RequestEvent(GS_Events.ItemShopGet, true, new ItemShopEventResult(ParseEventResult));
                }
            }, true);
    }

    /// <summary>
    /// The offer is copied out first, and these copies are what SendBuyEvent sends.
    /// </summary>
    private void OnClickButton(int id)
    {
        var bottle = this.itemShopButtons[id].ItemType;
        var itemCount = this.itemShopButtons[id].ItemCount;
        var price = this.itemShopButtons[id].Price;
        var currency = this.itemShopButtons[id].Currency;
        // Checks run in order: an empty slot does nothing, a sold-out slot shows a notice, an
        // affordable offer buys directly, then a shortfall is handled per currency.
        if (bottle == global::Bottle.NONE)
        {
            return;
        }
        else if (!this.itemShopButtons[id].Available)
        {
            DialogWindow.AddTranslatedMessage("ItemShop.OutOfStock.Title", "ItemShop.OutOfStock.Body", null, false);
        }
        else if (this.itemShopButtons[id].CanAfford())
        {
            DialogWindow.AddMessage(Translate.Simple("ItemShop.BuyItem.Title"),
                Translate.WithParams("ItemShop.BuyItem.Body", ("<flatBrown>" + BottleManager.GetBottleName(this.itemShopButtons[id].ItemType) + "</>"), this.itemShopButtons[id].ItemCount, this.itemShopButtons[id].PriceString),
                () =>
                {
                    this.SendBuyEvent(bottle, itemCount, price, currency, false, id);
                },
                true
            );
        }
        else if (this.itemShopButtons[id].Currency == "PRIMARY" || this.itemShopButtons[id].Currency == "SECONDARY")
        {
            DialogWindow.AddMessage(Translate.Simple("ItemShop.BuyItem.Title"),
                Translate.WithParams("ItemShop.BuyItem.Body", ("<flatBrown>" + BottleManager.GetBottleName(this.itemShopButtons[id].ItemType) + "</>"), this.itemShopButtons[id].ItemCount, this.itemShopButtons[id].PriceString),
                () =>
                {
                    var currPrimary = this.itemShopButtons[id].Currency == "PRIMARY";
                    var currentCurrency = currPrimary ? GameData.Player.Primary : GameData.Player.Secondary;
                    var difference = this.itemShopButtons[id].Price - currentCurrency;
                    DialogWindow.UsePremiumToBuyDialog(
                        GameData.CurrencyExchange(this.itemShopButtons[id].Price),
                        currentCurrency,
                        difference,
                        currPrimary,
                        () =>
                        {
                            // true marks the purchase as using currency exchange.
                            this.SendBuyEvent(bottle, itemCount, price, currency, true, id);
                        },
                        () =>
                        {
                            // The second callback reopens the shop and runs this click handling
                            // again from the start.
                            WindowManager.OpenWindow(WindowType.ITEM_SHOP, true);
                            this.OnClickButton(id);
                        }
                    );
                },
                true
            );
        }
        else if (this.itemShopButtons[id].Currency == "PREMIUM")
        {
            DialogWindow.AddMessage(Translate.Simple("ItemShop.BuyItem.Title"),
                Translate.WithParams("ItemShop.BuyItem.Body", ("<flatBrown>" + BottleManager.GetBottleName(this.itemShopButtons[id].ItemType) + "</>"), this.itemShopButtons[id].ItemCount, this.itemShopButtons[id].PriceString),
                () =>
                {
                    DialogWindow.UsePremiumBuyDialog(this.itemShopButtons[id].Price, () =>
                    {
                        WindowManager.OpenWindow(WindowType.ITEM_SHOP, true);
                        this.OnClickButton(id);
                    });
                },
                true
            );
        }
        else
        {
            // Trophies, knowledge and unknown currencies get only a not-enough notice with the
            // currency symbol; an unknown currency throws in GetCurrencySymbol.
            DialogWindow.AddMessage(Translate.Simple("ItemShop.NotEnough.Title"),
                Translate.WithParams("ItemShop.NotEnough.Body", this.itemShopButtons[id].GetCurrencySymbol()), null, false);
        }
    }

    /// <summary>
    /// The buy request carries a global lock with minimalTime set to 0 and ParseEventResult, so its
    /// reply refills the stock. The postAction plays the end effect only if the slot still has
    /// infinite stock when it runs.
    /// </summary>
    private void SendBuyEvent(global::Bottle ItemType, int ItemCount, int Price, string Currency, bool currExchange, int id)
    {
        var postAction = new SimpleDelegate(() =>
        {
            if (this.itemShopButtons[id].InfiniteStock)
            {
                var fx = (Instantiate(ResourceManager.Load("FxPrefabs/ItemShopEffectEnd")) as GameObject);
                fx.transform.position = this.itemShopButtons[id].transform.position + new Vector3(0, 0, -0.05f);
            }
        });
        var lockingLock = GlobalLock.Create();
        lockingLock.minimalTime = 0;
        GS_Events.RequestEvent(GS_Events.ItemShopBuy, ItemType, ItemCount, Price, Currency, currExchange, lockingLock, new ItemShopEventResult(ParseEventResult), postAction);

        // Only the paid currency gets a value for analytics, and the rest stay null; an unknown
        // currency logs all nulls.
        int? primary = null;
        int? secondary = null;
        int? premium = null;
        int? trophies = null;
        int? knowledge = null;
        switch (Currency)
        {
            case "PRIMARY":
                primary = Price;
                break;
            case "SECONDARY":
                secondary = Price;
                break;
            case "PREMIUM":
                premium = Price;
                break;
            case "TROPHIES":
                trophies = Price;
                break;
            case "KNOWLEDGE":
                knowledge = Price;
                break;
        }
        AnalyticsManager.LogItemShopBuy(ItemType.ToString(), ItemCount, this.itemShopButtons[id].InfiniteStock,
            primary, secondary, premium, trophies, knowledge);
    }

    #region IAutoUpdatable implementation
    /// <summary>
    /// Once expired, nothing runs until ParseEventResult clears the flag.
    /// </summary>
    public void AutoUpdate()
    {
        if (timerExpired) return;

        // The timer can drop just below zero for one frame; the next call clamps it to 0 and marks
        // expiry.
        if (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;
        }
        else
        {
            timer = 0;
            timerExpired = true;
            rerollButton.Disable();
        }
        // A hidden window only counts down; its fetch waits for BeforeWindowIsShown.
        if (gameObject.activeInHierarchy)
        {
            if (timerExpired)
            {
                ClearAndLock();
                GS_Events.RequestEvent(GS_Events.ItemShopGet, false, new ItemShopEventResult(ParseEventResult));
            }
            else
            {
                RefreshText();
            }
        }
    }
    #endregion

    /// <summary>
    /// Empties every slot and forces the expired state, so reroll and timer stay inactive until
    /// ParseEventResult runs.
    /// </summary>
    private void ClearAndLock()
    {
        for (int i = 0; i < this.itemShopButtons.Length; i++)
        {
            this.itemShopButtons[i].HideBottle();
        }
        timer = 0;
        timerExpired = true;
        rerollButton.Disable();
        RefreshText();
    }

    private void RefreshText()
    {
        if (timerExpired)
        {
            timerLabel.SetText("---");
        }
        else
        {
            // Example: a timer of 59.6 is rounded to 60 before SpecialMath.Format turns it into
            // text.
            timerLabel.SetText(SpecialMath.Format(Mathf.RoundToInt(timer)));
        }
        timerLabel.RenderText();
    }

    #region GSEvent callback
    public delegate void ItemShopEventResult(List<object> jsonArray, float timeLeft);

    /// <summary>
    /// Entries fill slots from index 0. Slots past the end of the list keep their previous
    /// contents, which are empty after ClearAndLock.
    /// </summary>
    private void ParseEventResult(List<object> jsonArray, float timeLeft)
    {
        rerollButton.Enable();
        timerExpired = false;
        timer = timeLeft;

        int i = 0;
        foreach (var item in jsonArray)
        {
            var element = item as IDictionary<string, object>;
            // Each entry needs ItemType, Currency, Count, Cost and Available keys; InfiniteStock
            // may be absent and then defaults to false.
            var bottle = SpecialMath.ToEnum<global::Bottle>(element["ItemType"]);
            string currency = element["Currency"] as string;
            int count = SpecialMath.ToInt(element["Count"], 0);
            int cost = SpecialMath.ToInt(element["Cost"], 0);
            bool available = SpecialMath.ToBool(element["Available"]);
            bool infiniteStock = SpecialMath.ToBoolExists(element, "InfiniteStock", false);

            this.itemShopButtons[i].SetBottle(bottle, count, currency, cost, available, infiniteStock);
            i++;

            // Entries beyond the number of slots are ignored.
            if (i >= itemShopButtons.Length) break;
        }
    }
    #endregion
}
