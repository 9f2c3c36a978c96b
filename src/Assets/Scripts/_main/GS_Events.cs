/*
 * Sends named server events for rankings, nick changes, mercenaries, ad rewards, hero upgrades,
 * the item shop, the arena, the wild hunt and attacks, then applies each reply to local game data
 * and windows. Each public method reads its inputs by position through GetParam, fills a
 * LogEventRequest with named fields, and stores a reply lambda in instance.lastCallback before
 * sending the request with that same lambda. Every call overwrites lastCallback. Each lambda first
 * passes the reply through OnReceive and acts only when noErrors holds, usually also checking that
 * success is not null. Some callbacks release a caller's LockItem, and some chain a further
 * RequestEvent.
 */
using GameSparks.Core;
using System.Collections.Generic;
using GSData = GameSparks.Core.GSData;
using GSRequestData = GameSparks.Core.GSRequestData;
using System.Collections;
using System;
using UnityEngine;

public partial class GS_Events
{
    /** API **/
    public static void PullRanking()
    {
        // Parameter indexes 0 to 5 are a positional contract with whoever queued this event, so
        // reordering them here breaks callers silently.
        string rankingType = GetParam<string>(0);
        int skip = GetParam<int>(1);
        string search = GetParam<string>(2);
        bool canJoin = GetParam<bool>(3);
        string miscType = GetParam<string>(4);
        RankingWindow.ServerResponseDelegate responseParser = GetParam<RankingWindow.ServerResponseDelegate>(5);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("PULL_RANKING");
        request.SetString("TYPE", rankingType);
        request.SetInt("SKIP", skip);
        request.SetString("SEARCH", search);
        // The server gets booleans as integers: true becomes 1 and false becomes 0.
        request.SetInt("CAN_JOIN", canJoin ? 1 : 0);
        request.SetString("MISC_TYPE", miscType);

        // The lambda is stored in the shared instance.lastCallback before Send, so a later request
        // replaces this reference.
        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // Indexing BaseData directly assumes the reply always carries a Ranking entry that
                // can be cast to an enumerable.
                IEnumerable<object> rankingList = (IEnumerable<object>)data.success.BaseData["Ranking"];
                long serverTime = data.success.GetLong("ServerTime").Value;
                // Only the presence of the Last key matters here; its value is never read.
                bool last = data.success.ContainsKey("Last");
                // MyPage stays nullable and goes to the parser unchanged when the server omits it.
                int? myPage = data.success.GetInt("MyPage");

                responseParser(rankingList, serverTime, last, myPage);

                // MaxScore alone gates both reads, so CurrScore is assumed to be present whenever
                // MaxScore is. Flooring turns a value such as 1234.9 into 1234.
                if (data.success.ContainsKey("MaxScore"))
                {
                    EventInfoWindow.lastKnownMaxUserPoints = Mathf.FloorToInt(data.success.GetFloat("MaxScore").Value);
                    EventInfoWindow.CurrentLastKnownUserPoints = Mathf.FloorToInt(data.success.GetFloat("CurrScore").Value);
                }

                // The guild id is touched only for the two guild ranking types, and there a
                // missing MyGuild key clears it to null.
                if (rankingType == RankingWindow.RankingType.GUILD_FULL.ToString() || rankingType == RankingWindow.RankingType.GUILD_JOIN.ToString())
                {
                    if (data.success.ContainsKey("MyGuild"))
                    {
                        GameData.GuildID = data.success.GetString("MyGuild");
                    }
                    else
                    {
                        GameData.GuildID = null;
                    }
                }
            }
        };


        request.Send(instance.lastCallback);
    }

    public static void SetNick()
    {
        string newNick = GetParam<string>(0);
        int cost = GetParam<int>(1);

        GameSparks.Api.Requests.LogEventRequest_SET_NICK request = new GameSparks.Api.Requests.LogEventRequest_SET_NICK();
        request.Set_Nick(newNick);
        // GEN is 1 only for a free change, so cost 0 sends GEN 1 and cost 50 sends GEN 0.
        request.Set_GEN(cost == 0 ? 1 : 0);

        LockItem li = GetParam<LockItem>(2);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // The lock is released before the outcome is examined, so all three branches below
                // run with it already freed.
                li.Release();

                // A rejected nick refunds the premium cost and reopens the name input through the
                // dialog's confirm action.
                if (data.success.GetString("Text") == "NotAllowed")
                {
                    GameData.AddPremium(cost);
                    DialogWindow.AddMessage(Translate.Simple("NickChange.UsedTitle"), Translate.Simple("NickChange.UsedBody"), () =>
                    {
                        NameInput input = ElementManager.GetIfContains<NameInput>("NameInput");
                        if (input != null)
                        {
                            input.Show();
                        }
                    });
                }
                else if (data.success.ContainsKey("Generated"))
                {
                    if (Tutorial.isTutorial)
                    {
                        AnalyticsManager.LogTutorialStep(AnalyticsManager.Action.SetNick, "Duplicated");
                    }

                    GameData.AddPremium(cost);

                    string newGeneratedNick = data.success.GetString("Generated");
                    DialogWindow.AddMessage(Translate.Simple("NickChange.UsedTitle"), Translate.WithParams("NickUsed.Popup", newNick, newGeneratedNick), () =>
                    {
                        NameInput input = ElementManager.GetIfContains<NameInput>("NameInput");
                        if (input != null)
                        {
                            input.Show();
                            input.SetGeneratedNick(newGeneratedNick);
                        }
                    });
                }
                else
                {
                    // In the accepted path the nick is set locally from the value that was sent,
                    // not from anything in the reply.
                    GameData.VillageOwner.Nick = newNick;

                    // Only a zero-cost change uses up the free nick change, so a paid change keeps
                    // any remaining free change.
                    if (cost == 0)
                    {
                        GameData.FreeNickChange = false;
                    }

                    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK133);

                    if (Tutorial.isTutorial)
                    {
                        AnalyticsManager.LogTutorialStep(AnalyticsManager.Action.SetNick, "Accepted");
                    }
                    else
                    {
                        AnalyticsManager.LogChangeNick();
                    }

                    // Accepting a nick resets the INVALID_NICK tutorial progress to 0.
                    TutorialManager.SetProgress(TutorialType.INVALID_NICK, 0);
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void CheckMightRank()
    {
        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("CHECK_MIGHT_RANK");

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // The sync flag is cleared on every successful reply, whether or not a reward came
                // with it.
                GameData.MightPanel.serverSync = false;

                // GotReward is read with .Value, so the reply must contain it. Rank change and
                // limits are applied only when it is true.
                if (data.success.GetBoolean("GotReward").Value)
                {
                    ElementManager.Get<MightPanelScript>("MightPanel").MightCheckResponse(data.success.GetInt("RankFrom").Value, data.success.GetInt("RankTo").Value);
                    LimitManager.Load(data.success.GetObject("Limits"), data.success.GetLong("ServerTime").Value);
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void SetParty()
    {
        string partyType = GetParam<string>(0);
        int?[] values = GetParam<int?[]>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("SET_PARTY");
        request.SetString("PARTY_TYPE", partyType);

        List<int> formatedValues = new List<int>();

        // Each null slot becomes -666 so that positions are kept. For example, {3, null, 7} is
        // sent as [3, -666, 7].
        foreach (int? val in values)
        {
            formatedValues.Add(val.HasValue ? val.Value : -666);
        }

        request.SetList("PARTY_VALUE", formatedValues);

        instance.lastCallback = (response) =>
        {
            // OnReceive runs only for its own handling, and its result is discarded.
            GS_Events.OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }

    public static void MercenaryPull()
    {
        ArrayProcessDelegate del = GetParam<ArrayProcessDelegate>(0);
        bool isPaid = GetParam<bool>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("MERCENARY_PULL");
        request.SetInt("IsPaid", isPaid ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // Premium is reloaded only when the reply includes it. Offers are handed to the
                // delegate either way.
                if (data.success.ContainsKey("Premium"))
                {
                    GameData.LoadPremium(data.success.GetInt("Premium").Value);
                }

                del(data.success.GetObjectList("Offers"));
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void MercenaryKick()
    {
        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("MERCENARY_KICK");

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }

    public static void MercenaryCheck()
    {
        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("MERCENARY_CHECK");

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }

    public static void MercenaryRecruit()
    {
        LockItem li = GetParam<LockItem>(0);
        int offerID = GetParam<int>(1);
        SimpleDelegate okDel = GetParam<SimpleDelegate>(2);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("MERCENARY_RECRUIT");
        request.SetInt("OfferID", offerID);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                bool offerExpired = data.success.GetBoolean("OfferExpired").Value;
                if (offerExpired)
                {
                    // For an expired offer, the recruit window is reopened only when it is the
                    // current window, and then a failure dialog is shown.
                    if (WindowManager.CurrentWindow == WindowType.MERCENARY_RECRUIT)
                    {
                        WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT, false);
                    }

                    DialogWindow.AddTranslatedMessage("MercenaryRecruit.Failure.Title", "MercenaryRecruit.Failure.Body");
                }
                else
                {
                    // okDel runs before the mercenary data is reloaded from the reply's Mercenary
                    // entry and ServerTime.
                    okDel();

                    MercenaryManager.ReloadMercenary(SpecialMath.CastToDictionary(data.success.BaseData["Mercenary"]), data.success.GetLong("ServerTime").Value);

                    // After a successful recruit, the details window is opened only if the recruit
                    // window was still showing.
                    if (WindowManager.CurrentWindow == WindowType.MERCENARY_RECRUIT)
                    {
                        WindowManager.OpenWindow(WindowType.MERCENARY_DETAILS, false);
                    }

                    DialogWindow.AddTranslatedMessage("MercenaryRecruit.Success.Title", "MercenaryRecruit.Success.Body");
                }

                // The lock is released after either branch, but only when the reply passed the
                // noErrors and success checks.
                li.Release();
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void GetAdReward()
    {
        string rtype = GetParam<string>(0);
        LockItem li = GetParam<LockItem>(1);
        bool skip = GetParam<bool>(2);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("GET_AD_REWARD");
        request.SetString("RTYPE", rtype);
        request.SetInt("SKIP", skip ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // Unlike the other handlers, this one accepts a null LockItem.
                if (li != null)
                {
                    li.Release();
                }

                AdManager.ShowShield(false);
                // A null float? is passed as the first argument. The reward data comes from the R
                // object in the reply.
                AdManager.Load(default(float?), data.success.GetObject("R").BaseData);
                AdManager.TryCollectReward();
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK115);
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void AvatarChange()
    {
        ChatWindow.MiniatureData data = GetParam<ChatWindow.MiniatureData>(0);
        SimpleDelegate dlgt = GetParam<SimpleDelegate>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("AVATAR_CHANGE");
        // A null key is sent as the literal string "null", so the field is never left empty.
        request.SetString("AVKEY", data.uniqueKey ?? "null");

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct r = GS_Events.OnReceive(response);
            // Only noErrors is checked because this handler reads nothing from success.
            if (r.noErrors)
            {
                dlgt();
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void EvoHero()
    {
        int heroID = GetParam<int>(0);
        SimpleDelegate del = GetParam<SimpleDelegate>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("EVO_HERO");
        request.SetInt("HERO_ID", heroID);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct r = GS_Events.OnReceive(response);

            if (r.noErrors)
            {
                // The stone, gold and knowledge costs come from the server reply, and the local
                // balances are reduced by those amounts.
                int s = r.success.GetInt("Stone").Value, g = r.success.GetInt("Gold").Value, k = r.success.GetInt("Knowledge").Value, trophy = 0;
                // Trophies are spent only when the reply lists them; otherwise trophy stays 0 for
                // the analytics call.
                if (r.success.ContainsKey("Trophies"))
                {
                    trophy = r.success.GetInt("Trophies").Value;
                    GameData.UseTrophies(trophy);
                }

                BottleManager.GameSparks.Remove(Bottle.EVO_STONE, s);
                GameData.SpendPrimary(g);
                // Knowledge is deducted by adding its negative to the experience pool.
                GameData.AddToExperiencePool(-k);

                Hero h = HeroManager.DictionaryOfHeroes[heroID];
                // The hero's new level cap is set from NewMax before analytics and the caller's
                // delegate run.
                h.MaxLevel = r.success.GetInt("NewMax").Value;
                AnalyticsManager.LogHeroEvolve(h, g, k, s, trophy);

                del();
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void AttributeUpgrade()
    {
        int heroID = GetParam<int>(0);
        int index = GetParam<int>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ATTRIBUTE_UPGRADE");
        request.SetInt("HERO_ID", heroID);
        request.SetInt("INDEX", index);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct r = GS_Events.OnReceive(response);

            if (r.noErrors)
            {
                // Might is replaced with the server's total rather than adjusted locally.
                GameData.SetMight(r.success.GetInt("Might").Value);
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void TranslateChat()
    {
        string uid = GetParam<string>(0);
        ChatMessageScript.SetTranslationDelegate del = GetParam<ChatMessageScript.SetTranslationDelegate>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("TRANSLATE_CHAT");
        request.SetString("UID", uid);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct out_dat = GS_Events.OnReceive(response);

            if (out_dat.noErrors)
            {
                // The delegate receives the translated text and the server's error flag; GotError
                // must be present for .Value.
                del.Invoke(out_dat.success.GetString("Result"), out_dat.success.GetBoolean("GotError").Value);
            }
        };

        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Shuffles the stock in place and then reports it with the seconds left until expiry. The seed
    /// is the expiry time, so the same stock window always gives the same order. The (int) cast
    /// keeps the low 32 bits in the default unchecked context. With 0 or 1 items the loop does not
    /// run.
    /// </summary>
    static void ItemShopReload_NotEvent(ItemShopWindow.ItemShopEventResult itemShopEventResult, List<object> items, long expireDate, long serverTime)
    {
        // The timestamps are in milliseconds. For example, expireDate minus serverTime of 90500
        // gives 90.5 seconds.
        float time = (float) (expireDate - serverTime) / 1000.0f;
        int n = items.Count;
        System.Random rnd = new System.Random((int)expireDate);

        while (n > 1)
        {
            n--;
            // After n is decremented, Next(n) returns a value from 0 to n-1, so position is always
            // below n and the item at n always swaps with an earlier one.
            int position = rnd.Next(n);
            object value = items[position];
            items[position] = items[n];
            items[n] = value;
        }

        itemShopEventResult(items, time);
    }

    public static void ItemShopGet()
    {
        bool isReroll = GetParam<bool>(0);
        ItemShopWindow.ItemShopEventResult itemShopEventResult = GetParam<ItemShopWindow.ItemShopEventResult>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ITEM_SHOP_GET");
        request.SetInt("REROLL", isReroll ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);

            if (data.noErrors && data.success != null)
            {
                // The list from the reply is mutated by the shuffle before it reaches the
                // callback.
                List<object> items = data.success.GetObjectList("Stock");
                long expireDate = data.success.GetLong("ExpireDate").Value;
                long serverTime = data.success.GetLong("ServerTime").Value;
                ItemShopReload_NotEvent(itemShopEventResult, items, expireDate, serverTime);
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void ItemShopBuy()
    {
        Bottle itemType = GetParam<Bottle>(0);
        int itemCount = GetParam<int>(1);
        int price = GetParam<int>(2);
        string currency = GetParam<string>(3);
        bool currEx = GetParam<bool>(4);
        LockItem li = GetParam<LockItem>(5);
        ItemShopWindow.ItemShopEventResult itemShopEventResult = GetParam<ItemShopWindow.ItemShopEventResult>(6);
        SimpleDelegate onPopupOk = GetParam<SimpleDelegate>(7);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ITEM_SHOP_BUY");
        request.SetString("ItemType", itemType.ToString());
        request.SetInt("ItemCount", itemCount);
        request.SetInt("Price", price);
        request.SetString("Currency", currency);
        request.SetInt("CurrExchange", currEx ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);
            if (data.noErrors && data.success != null)
            {
                // An item the server no longer stocks only shows the expired dialog, and neither
                // currencies nor the shop are reloaded.
                if (data.success.GetBoolean("ItemNotFound").Value)
                {
                    DialogWindow.AddTranslatedMessage("ItemShop.PurchaseExpired.Title", "ItemShop.PurchaseExpired.Body");
                }
                else
                {
                    // Each currency is reloaded only when its key appears, so a missing key leaves
                    // that local balance untouched.
                    GSData currencyReloaded = data.success.GetObject("ReloadCurrency");

                    if (currencyReloaded.ContainsKey("PRIMARY"))
                    {
                        GameData.LoadPlayerPrimary(currencyReloaded.GetInt("PRIMARY").Value);
                    }

                    if (currencyReloaded.ContainsKey("SECONDARY"))
                    {
                        GameData.LoadPlayerSecondary(currencyReloaded.GetInt("SECONDARY").Value);
                    }

                    if (currencyReloaded.ContainsKey("PREMIUM"))
                    {
                        GameData.LoadPremium(currencyReloaded.GetInt("PREMIUM").Value);
                    }

                    if (currencyReloaded.ContainsKey("KNOWLEDGE"))
                    {
                        GameData.LoadExperiencePool(currencyReloaded.GetInt("KNOWLEDGE").Value);
                    }

                    if (currencyReloaded.ContainsKey("TROPHIES"))
                    {
                        GameData.SetTrophies(currencyReloaded.GetInt("TROPHIES").Value);
                    }

                    // Stock and expiry come from ReloadShop, while ServerTime comes from the
                    // top-level reply.
                    GameSparks.Core.GSData shopReload = data.success.GetObject("ReloadShop");
                    List<object> items = shopReload.GetObjectList("Stock");
                    long expireDate = shopReload.GetLong("ExpireDate").Value;
                    long serverTime = data.success.GetLong("ServerTime").Value;
                    ItemShopReload_NotEvent(itemShopEventResult, items, expireDate, serverTime);

                    // The bought items are added locally using the count the client requested.
                    BottleManager.GameSparks.Add(itemType, itemCount);

                    DialogWindow.AddMessage(Translate.Simple("ItemShop.PurchaseOk.Title"), Translate.WithParams("ItemShop.PurchaseOk.Body", "<flatBrown>" + BottleManager.GetBottleName(itemType) + "</>", itemCount), onPopupOk, false, null, null, itemType);
                }

                // The lock is released after either branch, once the reply has passed the checks.
                li.Release();
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void PullMessages()
    {
        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("PULL_MESSAGES");

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct out_res = GS_Events.OnReceive(response);
            if (out_res.noErrors)
            {
                // The DATA object is read from the raw response's ScriptData instead of the parsed
                // success data.
                GSData datos = ((GameSparks.Core.GSTypedResponse)response).ScriptData.GetObject("DATA");

                // The batch is handed to the listener only when Success exists and is not null.
                if (datos.BaseData.ContainsKey("Success") && datos.BaseData["Success"] != null)
                {
                    GS_Listener.ManageBatch((IEnumerable<object>)datos.BaseData["Success"]);
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void TutorialSetProgress()
    {
        TutorialType key = GetParam<TutorialType>(0);
        int value = GetParam<int>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("TUTORIAL_SET_PROGRESS");

        request.SetString("KEY", key.ToString());
        request.SetInt("VALUE", value);

        instance.lastCallback = (response) =>
        {
            // The parsed reply is not used further.
            GS_Events.OnReceiveStruct out_res = GS_Events.OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }

    public static void ArenaFinish()
    {
        string PID = GetParam<string>(0);
        bool victory = GetParam<bool>(1);
        LockItem li = GetParam<LockItem>(2);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ARENA_FINISH");

        request.SetString("EnemyPlayerID", PID);
        request.SetInt("DidAttackerWin", victory ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct out_dat = GS_Events.OnReceive(response);
            if (out_dat.noErrors && out_dat.success != null)
            {
                li.Release();

                int prevELO = out_dat.success.GetInt("PrevAttackerRating").Value;
                int newELO = out_dat.success.GetInt("NewAttackerRating").Value;
                // For example, a previous rating of 1500 and a new rating of 1480 give an
                // eloChange of -20.
                int eloChange = newELO - prevELO;

                SummaryWindow summary = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
                summary.ranking = out_dat.success.GetInt("NewAttackerPos").Value;
                // The change is the previous position minus the new one. For example, position 40
                // followed by position 35 gives +5.
                summary.rankingChange = out_dat.success.GetInt("PrevAttackerPos").Value - summary.ranking;
                // The displayed rating is clamped at 0, but eloChange is computed from the
                // unclamped values.
                summary.elo = Mathf.Max(0, newELO);
                summary.eloChange = eloChange;

                // When T is absent, the summary keeps whatever trophies value it already held.
                if (out_dat.success.ContainsKey("T"))
                {
                    summary.trophies = out_dat.success.GetInt("T").Value;
                }

                WindowManager.OpenWindow(WindowType.SUMMARY, true);
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void ArenaMatchmaking()
    {
        bool premiumReset = GetParam<bool>(0);
        LockItem li = GetParam<LockItem>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ARENA_MATCHMAKING");
        // R is added only for a premium reset; otherwise the field is left out entirely.
        if (premiumReset) request.SetInt("R", 1);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);

            if (data.noErrors && data.success != null)
            {
                IEnumerable<object> enemies = (IEnumerable<object>)data.success.BaseData["Enemies"];

                List<ArenaPlayerData> list = new List<ArenaPlayerData>();
                // Each raw enemy entry is wrapped in an ArenaPlayerData, keeping the server's
                // order.
                foreach (object enemyData in enemies)
                {
                    list.Add(new ArenaPlayerData(enemyData));
                }

                int myELO = data.success.GetInt("MyELO").Value;
                int myPOS = data.success.GetInt("MyPOS").Value;

                // The window is looked up by the key "WindowType." followed by the enum name.
                ElementManager.Get<ArenaWindow>("WindowType." + WindowType.ARENA).LoadData(myPOS, myELO, list);

                if (premiumReset)
                {
                    AnalyticsManager.LogArenaReset();
                }

                // The lock is released only after the arena window has loaded the new data.
                li.Release();
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void ArenaPreview()
    {
        string pid = GetParam<string>(0);
        int playerPos = GetParam<int>(1);

        GameSparks.Api.Requests.LogEventRequest_Manual request = new GameSparks.Api.Requests.LogEventRequest_Manual("ARENA_PREVIEW");
        request.SetString("PID", pid);

        instance.lastCallback = (response) =>
        {
            GS_Events.OnReceiveStruct data = GS_Events.OnReceive(response);

            if (data.noErrors && data.success != null)
            {
                // The caller's ranked position is applied to the preview object because the reply
                // does not supply it.
                RankingWindow.OpenArenaPreview(new ArenaPlayerData(data.success.BaseData["Preview"])
                {
                    rankedPosition = playerPos
                });
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void WildHuntNext()
    {
        GameSparks.Api.Requests.LogEventRequest_WILD_HUNT_NEXT ev = new GameSparks.Api.Requests.LogEventRequest_WILD_HUNT_NEXT();
        // Try is set only when the front entry of parameters holds more than one item.
        if (parameters.First.Value.Count > 1)
        {
            ev.Set_Try(GetParam<int>(0));
        }

        // firstHunt is set to false here and to true in WildHuntBegin before either request is
        // sent.
        GameData.firstHunt = false;

        instance.lastCallback = (receivedResponse) =>
        {
            GS_Events.OnReceiveStruct parsedResp = GS_Events.OnReceive(receivedResponse);
            if (parsedResp.noErrors)
            {
                string uid = parsedResp.success.GetString("UID");
                // A null UID shows the generic error dialog and does not start any attack.
                if (uid != null)
                {
                    if (parsedResp.success.ContainsKey("P"))
                    {
                        AnalyticsManager.LogBattleNextChance(parsedResp.success.GetInt("P").Value, null);
                    }

                    GameplaySubType subType = GameplaySubType.Normal;
                    // If Diff is missing or empty, the subtype stays Normal; otherwise it is
                    // parsed into the enum.
                    string subTypeStr = parsedResp.success.GetString("Diff");
                    if (!string.IsNullOrEmpty(subTypeStr))
                    {
                        subType = SpecialMath.ToEnum<GameplaySubType>(subTypeStr);
                    }

                    // Queues a gameplay change that attacks the returned UID as a wild hunt with
                    // the chosen subtype.
                    RequestEvent(new SimpleDelegate(ChangeGameplayType), GameplayType.Attack, uid, Main.COMBAT_TYPE.WILD_HUNT, subType);
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Multiline("Dialog.Error1"));
                }
            }
        };

        ev.Send(instance.lastCallback);
    }

    public static void WildHuntBegin()
    {
        GameplaySubType subType = GetParam<GameplaySubType>(0);

        GameSparks.Api.Requests.LogEventRequest_Manual ev = new GameSparks.Api.Requests.LogEventRequest_Manual("WILD_HUNT_BEGIN");
        ev.SetString("SubType", subType.ToString());

        GameData.firstHunt = true;

        instance.lastCallback = (receivedResponse) =>
        {
            GS_Events.OnReceiveStruct parsedResp = GS_Events.OnReceive(receivedResponse);
            if (parsedResp.noErrors)
            {
                string uid = parsedResp.success.GetString("UID");
                if (uid != null)
                {
                    // The subtype sent in the request is passed on unchanged, and the reply's
                    // subtype is not read.
                    RequestEvent(new SimpleDelegate(ChangeGameplayType), GameplayType.Attack, uid, Main.COMBAT_TYPE.WILD_HUNT, subType);
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Multiline("Dialog.Error1"));
                }
            }
        };

        ev.Send(instance.lastCallback);
    }

    public static void WildHuntSurrender()
    {
        GameSparks.Api.Requests.LogEventRequest_WILD_HUNT_SURRENDER ev = new GameSparks.Api.Requests.LogEventRequest_WILD_HUNT_SURRENDER();

        instance.lastCallback = (receivedResponse) =>
        {
            GS_Events.OnReceiveStruct parsedResp = GS_Events.OnReceive(receivedResponse);

            if (parsedResp.noErrors)
            {
                // On success, queues a return to the village and passes the enum's string name.
                RequestEvent(new SimpleDelegate(ChangeGameplayType), GameplayType.Village.ToString());
            }
        };

        ev.Send(instance.lastCallback);
    }

    public static void GetRandomUID()
    {
        GameSparks.Api.Requests.LogEventRequest_GET_RANDOM_UID request = new GameSparks.Api.Requests.LogEventRequest_GET_RANDOM_UID();
        instance.lastCallback = (receivedResponse) =>
        {
            // Response action
            GS_Events.OnReceiveStruct generalResponse = GS_Events.OnReceive(receivedResponse);

            // Comprobaciones básicas
            if (generalResponse.noErrors)
            {
                string uid = generalResponse.success.GetString("UID");
                if (uid != null)
                {
                    // Random attacks queue the gameplay change without a subtype argument.
                    RequestEvent(new SimpleDelegate(ChangeGameplayType), GameplayType.Attack, uid, Main.COMBAT_TYPE.RANDOM);
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Multiline("Dialog.Error1"));
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    public static void AttackPlayer()
    {
        string pid = GetParam<string>(0);
        // The TUTORIAL id sends no request; the tutorial attack is loaded locally and DequeueEvent
        // is called right away.
        if (pid == "TUTORIAL")
        {
            LoadAttackTutorial();
            DequeueEvent();
        }
        else
        {
            GameSparks.Api.Requests.LogEventRequest_ATTACK_PLAYER request = new GameSparks.Api.Requests.LogEventRequest_ATTACK_PLAYER();
            request.Set_ID(pid);

            instance.lastCallback = (response) =>
            {
                // The raw response goes straight to LoadAttack without passing through OnReceive
                // here.
                LoadAttack(response);
            };

            request.Send(instance.lastCallback);
        }
    }
}
