/*
 * Turns user actions on friends, chest rewards, quests, mail, special offers and tasks into named
 * server events, then applies each reply to local game state. Every public method follows the same
 * pattern. It reads its inputs with GetParam by index, builds a LogEventRequest_Manual with an
 * event key and attributes, and stores a reply handler in instance.lastCallback. It then sends the
 * request with that same handler. Each handler passes the raw reply to OnReceive and acts on the
 * noErrors, success and failure fields. Cancelling, instantly finishing and collecting a quest
 * first wait in a coroutine until the active quest stops reporting itself invalid.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public partial class GS_Events
{
    /// <summary>
    /// Accepts a friend request from the player whose ID is parameter 0. A reply with no payload,
    /// or with a "Friend" key, makes that player a friend locally and clears the pending sent and
    /// received requests for them.
    /// </summary>
    public static void FriendReqAcc()
    {
        // The ID is captured by the reply lambda, so the handler uses the value read here even if
        // parameters change before the reply arrives.
        var ID = GetParam<string>(0);

        var request = new LogEventRequest_Manual("FRIEND_REQ_ACC");
        request.SetString("ID", ID);
        // Each method in this class overwrites instance.lastCallback and passes the same delegate
        // to Send, so the field always holds the handler of the most recently started request.
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // A null success payload counts as a plain acceptance. The local update runs
                // before the limit checks, so a reply carrying both "Friend" and "FLimit" adds the
                // friend and still shows the limit message.
                if (ors.success == null || ors.success.ContainsKey("Friend"))
                {
                    FriendManager.AddFriend(ID);
                    FriendManager.RemoveRequestSend(ID);
                    FriendManager.RemoveRequestRecv(ID);
                }
                // "FLimit" is tested before "NoRequest", so a reply with both keys shows only the
                // friend-limit dialog.
                if (ors.success != null && ors.success.ContainsKey("FLimit"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.FLimit");
                else if (ors.success != null && ors.success.ContainsKey("NoRequest"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.NoRequest");
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Sends a friend request to the ID in parameter 0. Parameter 1 is a LockItem, and it is
    /// released only inside the no-errors branch.
    /// </summary>
    public static void FriendReqSend()
    {
        var ID = GetParam<string>(0);
        var li = GetParam<LockItem>(1);

        var request = new LogEventRequest_Manual("FRIEND_REQ_SEND");
        request.SetString("ID", ID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                li.Release();
                // A null payload records a pending sent request. Otherwise only the first key
                // found, in the order Limit, AlreadyFriend, RequestExists, FLimit, Friend, is
                // acted on. A "Friend" key applies the same three local updates as an accepted
                // request.
                if (ors.success == null)
                {
                    FriendManager.AddRequestSend(ID);
                }
                else if (ors.success.ContainsKey("Limit"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.Limit");
                else if (ors.success.ContainsKey("AlreadyFriend"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.AlreadyFriend");
                else if (ors.success.ContainsKey("RequestExists"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.RequestExists");
                else if (ors.success.ContainsKey("FLimit"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.FLimit");
                else if (ors.success.ContainsKey("Friend"))
                {
                    FriendManager.AddFriend(ID);
                    FriendManager.RemoveRequestSend(ID);
                    FriendManager.RemoveRequestRecv(ID);
                }
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Declines a request from the ID in parameter 0. A null payload removes that ID from the
    /// friend list and from both request lists, and a "NoRequest" key shows a dialog instead.
    /// </summary>
    public static void FriendReqDec()
    {
        var ID = GetParam<string>(0);

        var request = new LogEventRequest_Manual("FRIEND_REQ_DEC");
        request.SetString("ID", ID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                if (ors.success == null)
                {
                    FriendManager.RemoveFriend(ID);
                    FriendManager.RemoveRequestSend(ID);
                    FriendManager.RemoveRequestRecv(ID);
                }
                else if (ors.success.ContainsKey("NoRequest"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.NoRequest");
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Cancels a request involving the ID in parameter 0, clearing all local entries for that ID on
    /// a null payload. The "NoRequest" and "Time" keys each map to their own dialog, with
    /// "NoRequest" checked first.
    /// </summary>
    public static void FriendReqCan()
    {
        var ID = GetParam<string>(0);

        var request = new LogEventRequest_Manual("FRIEND_REQ_CAN");
        request.SetString("ID", ID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                if (ors.success == null)
                {
                    FriendManager.RemoveFriend(ID);
                    FriendManager.RemoveRequestSend(ID);
                    FriendManager.RemoveRequestRecv(ID);
                }
                else if (ors.success.ContainsKey("NoRequest"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.NoRequest");
                else if (ors.success.ContainsKey("Time"))
                    DialogWindow.AddTranslatedMessage("Friendlist.Title", "Friendlist.Time");
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Loads friend data. Parameter 0 is a delegate that receives the "Data" object list. The reply
    /// must carry a non-null payload with "GlobalCount" and "SuggestedGlobal", because their
    /// nullable values are read with .Value, which throws if a key is absent.
    /// </summary>
    public static void FriendsData()
    {
        var processor = GetParam<ArrayProcessDelegate>(0);

        var request = new LogEventRequest_Manual("FRIENDS_DATA");
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                processor(ors.success.GetObjectList("Data"));
                // The chat channel count and selected channel are set after the processor runs, so
                // the processor still sees the previous chat values.
                ChatManager.GlobalChannelCount = ors.success.GetInt("GlobalCount").Value;
                ChatManager.SelectedGlobalChannel = ors.success.GetInt("SuggestedGlobal").Value;
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Same request shape as FriendsData, but only the "Data" list is passed to the delegate from
    /// parameter 0, and chat settings are left unchanged.
    /// </summary>
    public static void FriendsStatus()
    {
        var processor = GetParam<ArrayProcessDelegate>(0);

        var request = new LogEventRequest_Manual("FRIENDS_STATUS");
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
                processor(ors.success.GetObjectList("Data"));
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Removes the friend whose ID is parameter 0. Local lists change only when the reply has no
    /// errors and no payload; any payload leaves them untouched.
    /// </summary>
    public static void FriendRemove()
    {
        var ID = GetParam<string>(0);

        var request = new LogEventRequest_Manual("FRIEND_REMOVE");
        request.SetString("ID", ID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors && ors.success == null)
            {
                FriendManager.RemoveFriend(ID);
                FriendManager.RemoveRequestSend(ID);
                FriendManager.RemoveRequestRecv(ID);
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Collects the chest reward. It logs the "NR" value, sets the chest button timer from "CD",
    /// builds the reward list and opens a rewards dialog from a prefab loaded from Resources.
    /// </summary>
    public static void ChestRewardCollect()
    {
        var request = new LogEventRequest_Manual("CHEST_REWARD_COLLECT");
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // analytics
                AnalyticsManager.LogCollectChestReward(ors.success.GetInt("NR").Value);

                // timer
                ElementManager.Get<ChestRewardScript>("ChestRewardButton").SetTimer(ors.success.GetLong("CD").Value);

                // rewards
                var rewards = ors.success.BaseData["Rewards"] as IEnumerable<object>;
                // rewardList and rewardNumbers are filled in step, so index i in each describes
                // the same reward entry.
                var rewardList = new List<Bottle>();
                var rewardNumbers = new List<int>();
                // Each "Rewards" element is a dictionary whose "B" value is parsed into a Bottle
                // and whose "NR" value becomes the count. For example, two entries with NR 3 and 1
                // give both lists two items, with counts [3, 1].
                for (int i = 0; i < rewards.Count(); i++)
                {
                    var r = rewards.ElementAt(i) as IDictionary<string, object>;
                    rewardList.Add(BottleManager.ParseBottle(r["B"]));
                    rewardNumbers.Add(SpecialMath.ToInt(r["NR"]));
                }

                // show
                var dialog = (GameObject.Instantiate(Resources.Load("GUI/Prefabs/ChestRewardsDialog")) as GameObject).GetComponent<ChestRewardsDialog>();
                dialog.gameObject.transform.position = new Vector3(0, 0, -22f);
                // The dialog receives both index-aligned lists and a fixed BottleRarity.LEGEND
                // argument.
                dialog.Show(rewardList, rewardNumbers, BottleRarity.LEGEND);
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Roll available pack</summary>
    public static void QuestRoll()
    {
        // The bool in parameter 0 becomes the integer "P" attribute sent to the server, and it
        // also selects the paid branch in the reply handler.
        int paid = GetParam<bool>(0) ? 1 : 0; // 1 - paid reset, 0 - daily generate

        var request = new LogEventRequest_Manual("QUEST_ROLL");
        request.SetInt("P", paid);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            // ResetSync is cleared before the error check, so it returns to false whether or not
            // the roll succeeded.
            QuestManager.ResetSync = false;
            if (ors.noErrors)
            {
                // The board is reloaded from "Quests" with "Time" divided by 1000f. For example, a
                // Time of 90000 is passed as 90.
                var baseData = ors.success.BaseData;
                // On a paid reset, QRoll rises by one but never past 2. Starting from 0, three
                // paid resets give 1, 2 and then stay at 2.
                if (paid == 1)
                {
                    AnalyticsManager.LogQuestReset();
                    if (QuestManager.QRoll < 2)
                        QuestManager.QRoll++;
                }

                // update pack until time
                QuestManager.LoadQuestOnBoard(SpecialMath.ToLong(baseData["Time"]) / 1000f, (baseData["Quests"] as GSData).BaseData);

                // The details window is closed back to the previous one only when it is the
                // current window.
                if (WindowManager.CurrentWindow == WindowType.QUEST_DETAILS)
                    WindowManager.OpenPreviousWindow();
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>Change quest into different one</summary>
    public static void QuestChange()
    {
        // Swaps one board quest for another. Parameter 0 is the quest ID, sent as "ID" and reused
        // when storing the new quest data. Parameter 1 is a LockItem released on success.
        var request = new LogEventRequest_Manual("QUEST_CHANGE");
        var questID = GetParam<int>(0);
        request.SetInt("ID", questID);
        var li = GetParam<LockItem>(1);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                li.Release();
                var baseData = ors.success.BaseData;
                var questData = (baseData["Quest"] as GSData).BaseData;
                // load
                QuestManager.SetQuest(questID, questData, true);

                // QSRoll counts changes up to a cap of 2, so further successful changes leave it
                // at 2.
                if (QuestManager.QSRoll < 2)
                    QuestManager.QSRoll++;

                // The details window is opened after the new quest data is stored, so it shows the
                // replacement quest.
                WindowManager.OpenWindow(WindowType.QUEST_DETAILS, false);
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Sends the integer from parameter 0 as "ACC". The result of OnReceive is not used, so the
    /// reply has no effect beyond what OnReceive itself does.
    /// </summary>
    public static void PolicyAndTermsAccept()
    {
        var request = new LogEventRequest_Manual("POLICY_AND_TERMS_ACCEPT");
        request.SetInt("ACC", GetParam<int>(0));
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Deletes one mail, identified on the server by its type name, date and sender. A null sender
    /// is sent as an empty string, so "SENDER_ID" is always present.
    /// </summary>
    public static void MailDelete()
    {
        var mail = GetParam<MailManager.Mail>(0);

        var request = new LogEventRequest_Manual("MAIL_DELETE");
        request.SetString("MAIL_TYPE", mail.Type.ToString());
        request.SetLong("MAIL_DATE", mail.Date);
        request.SetString("SENDER_ID", mail.SenderID == null ? string.Empty : mail.SenderID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Marks mail as read up to the date in parameter 0. The reply is only passed through
    /// OnReceive.
    /// </summary>
    public static void MailRead()
    {
        long newestMailDate = GetParam<long>(0);

        var request = new LogEventRequest_Manual("MAIL_READ");
        request.SetLong("NEWEST_DATE", newestMailDate);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Deletes all mail up to the date in parameter 0, sent as "NEWEST_DATE". Local mail state is
    /// not changed here.
    /// </summary>
    public static void MailDeleteAll()
    {
        long newestMailDate = GetParam<long>(0);

        var request = new LogEventRequest_Manual("MAIL_DELETE_ALL");
        request.SetLong("NEWEST_DATE", newestMailDate);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Claims the reward from a mail, using the same type, date and sender attributes as
    /// MailDelete.
    /// </summary>
    public static void MailConsume()
    {
        var mail = GetParam<MailManager.Mail>(0);

        var request = new LogEventRequest_Manual("MAIL_CONSUME");
        request.SetString("MAIL_TYPE", mail.Type.ToString());
        request.SetLong("MAIL_DATE", mail.Date);
        request.SetString("SENDER_ID", mail.SenderID == null ? string.Empty : mail.SenderID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);

            // remove from client if it was already consumed (no reward left)
            if (ors.failure != null)
                MailManager.RemoveMail(mail, false);
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Hero will go do this quest</summary>
    public static void QuestTake()
    {
        // Parameter 0 is the hero ID (sent as "H"), parameter 1 the board quest whose id is sent
        // as "Q", and parameter 2 the ActiveQuest that receives the server-assigned ID.
        var heroID = GetParam<int>(0);

        var paramQuest = GetParam<QuestManager.QuestOnBoard>(1);
        var request = new LogEventRequest_Manual("QUEST_TAKE");
        request.SetInt("H", heroID);
        request.SetString("Q", paramQuest.id);

        // active quest
        var aq = GetParam<QuestManager.ActiveQuest>(2);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // AQ id
                aq.SetQuestID(ors.success.GetString("ID"));

                // analytics
                AnalyticsManager.LogQuestStart(paramQuest.name.ToString(), HeroManager.DictionaryOfHeroes[heroID]);
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>Cancels a hero quest</summary>
    public static void QuestCancel()
    {
        // The cancel request is deferred through WaitForQuestValidity on the shared coroutine
        // executor and sent only once the active quest reports valid.
        instance.asyncCoroutineExecutor.StartCoroutine(WaitForQuestValidity(GetParam<QuestManager.ActiveQuest>(0), QuestCancel_Valid));
    }
    static void QuestCancel_Valid()
    {
        // Parameter 0 is read again here, when the coroutine resumes, rather than being carried
        // over from QuestCancel.
        var activeQuest = GetParam<QuestManager.ActiveQuest>(0);

        var request = new LogEventRequest_Manual("QUEST_CANCEL");
        request.SetString("Q", activeQuest.QuestID);
        instance.lastCallback = response =>
        {
            // On success the cancel is logged and the hero is returned. No rewards, premium or
            // might are applied.
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // analytics
                AnalyticsManager.LogQuestCancel(activeQuest.QuestName.ToString(), HeroManager.DictionaryOfHeroes[activeQuest.HeroID]);

                // hero returns
                activeQuest.ReturnHero();
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>Completes a hero quest immedately using premium</summary>
    public static void QuestInstant()
    {
        // Defers the instant finish in the same way as QuestCancel, waiting on the quest in
        // parameter 0 before calling QuestInstant_Valid.
        instance.asyncCoroutineExecutor.StartCoroutine(WaitForQuestValidity(GetParam<QuestManager.ActiveQuest>(0), QuestInstant_Valid));
    }
    static void QuestInstant_Valid()
    {
        var activeQuest = GetParam<QuestManager.ActiveQuest>(0);
        // Parameter 1 is the premium amount the caller held locally, used below to reconcile the
        // server total.
        var localPremium = GetParam<int>(1);

        var request = new LogEventRequest_Manual("QUEST_INSTANT");
        request.SetString("Q", activeQuest.QuestID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // "Cost" is used only for analytics. The premium balance comes from the
                // reconciliation below.
                int paid = ors.success.GetInt("Cost").Value;
                // analytics
                AnalyticsManager.LogQuestFinish(activeQuest.QuestName.ToString(), HeroManager.DictionaryOfHeroes[activeQuest.HeroID], paid);

                // hero returns
                activeQuest.ReturnHero();

                // reward
                activeQuest.GrantExperienceToHero();
                var premium = ors.success.GetInt("Premium").Value;
                // dif is the local premium change since parameter 1 was captured, and it is
                // removed from the server total. For example, local 100, current 90 (dif 10) and
                // server 80 load 70.
                var dif = localPremium - GameData.Premium;
                GameData.LoadPremium(premium - dif);
                var might = ors.success.GetInt("Might").Value;
                GameData.SetMight(might);
                GameData.AddTrophies(activeQuest.RewardTrophies);

                // Quest metadata supplies the bottle rewards. Each entry adds its Enum to the
                // bottle store Value times, so an entry with Value 3 adds three bottles.
                var qmd = QuestManager.GetQuestMetadata(activeQuest.QuestName);
                // increase bottle count
                foreach (var bottle in qmd.RewardBottles)
                {
                    for (int i = 0; i < bottle.Value; i++)
                        BottleManager.GameSparks.Add(bottle.Enum);
                }

                // Both finishing paths advance TASK1 and TASK28 by one, using the same arguments
                // as QuestCollect_Valid.
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK1, 1, 0, null, true);
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK28, 1, 0, null, true);
            }
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>Completes a hero quest normally and rewards player and returns hero</summary>
    public static void QuestCollect()
    {
        instance.asyncCoroutineExecutor.StartCoroutine(WaitForQuestValidity(GetParam<QuestManager.ActiveQuest>(0), QuestCollect_Valid));
    }
    /// <summary>
    /// Normal completion, run after WaitForQuestValidity succeeds. It differs from the instant path
    /// in that premium is added from the quest metadata's RewardPremiumValue rather than loaded
    /// from the server, and no cost is logged.
    /// </summary>
    static void QuestCollect_Valid()
    {
        var activeQuest = GetParam<QuestManager.ActiveQuest>(0);

        var request = new LogEventRequest_Manual("QUEST_COLLECT");
        request.SetString("Q", activeQuest.QuestID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // analytics
                AnalyticsManager.LogQuestCollect(activeQuest.QuestName.ToString(), HeroManager.DictionaryOfHeroes[activeQuest.HeroID]);

                // hero returns
                activeQuest.ReturnHero();

                // reward
                activeQuest.GrantExperienceToHero();
                var qmd = QuestManager.GetQuestMetadata(activeQuest.QuestName);
                GameData.AddPremium(qmd.RewardPremiumValue);
                var might = ors.success.GetInt("Might").Value;
                // Might is set to the absolute value from the reply, not added, while trophies are
                // added from activeQuest.RewardTrophies.
                GameData.SetMight(might);
                GameData.AddTrophies(activeQuest.RewardTrophies);
                // increase bottle count
                foreach (var bottle in qmd.RewardBottles)
                {
                    for (int i = 0; i < bottle.Value; i++)
                        BottleManager.GameSparks.Add(bottle.Enum);
                }

                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK1, 1, 0, null, true);
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK28, 1, 0, null, true);
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Polls activeQuest.IsInvalid once per frame. If the quest is already valid, the callback runs
    /// during StartCoroutine before any yield. If it never becomes valid, the callback never runs.
    /// </summary>
    static IEnumerator WaitForQuestValidity(QuestManager.ActiveQuest activeQuest, SimpleDelegate executeWhenValid)
    {
        while (activeQuest.IsInvalid())
            yield return null;
        executeWhenValid();
    }

    /// <summary>Generate available offers</summary>
    public static void SpecialOffersRoll()
    {
        // Rolls special offers. The double in parameter 0 is sent as "MAX_OFFER_VERSION", and each
        // dictionary in "Offers" is handed to SpecialOffersManager.ParseOffer.
        var request = new LogEventRequest_Manual("SPECIAL_OFFERS_ROLL");
        double maxOfferVersion = GetParam<double>(0);
        request.SetDouble("MAX_OFFER_VERSION", maxOfferVersion);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                var offers = ors.success.BaseData["Offers"] as IEnumerable<object>;
                foreach (var o in offers)
                    SpecialOffersManager.ParseOffer((IDictionary<string, object>)o);

                // update button with seen mark
                var but = ElementManager.GetIfContains<OffersButton>("OffersButton");
                // The offers button is looked up with GetIfContains and refreshed only if found,
                // so a missing button is skipped.
                if (but)
                    but.Refresh();
            }
            // LockTimerEvents is cleared outside the noErrors branch, so it is reset even when the
            // roll fails.
            SpecialOffersManager.LockTimerEvents = false;
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Log seen dates for offers</summary>
    public static void SpecialOffersLogSeenDate()
    {
        var request = new LogEventRequest_Manual("SPECIAL_OFFERS_LOGSEENDATE");
        // Every element of the ID sequence from parameter 0 is converted with ToString into a list
        // sent as "IDS".
        IEnumerable<string> IDs = GetParam<IEnumerable<string>>(0);
        request.SetList("IDS", IDs.Select(w => w.ToString()).ToList());
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // update button
                var but = ElementManager.GetIfContains<OffersButton>("OffersButton");
                if (but)
                    but.Refresh();
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Log failed pay to remove offer</summary>
    public static void SpecialOffersFailedPay()
    {
        // Reports a failed payment for the offer ID in parameter 0. On success it refreshes the
        // offers button if one exists.
        var request = new LogEventRequest_Manual("SPECIAL_OFFERS_FAILEDPAY");
        string ID = GetParam<string>(0);
        request.SetString("ID", ID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // update button
                var but = ElementManager.GetIfContains<OffersButton>("OffersButton");
                if (but)
                    but.Refresh();
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Lock offer</summary>
    public static void SpecialOffersLockOffer()
    {
        // Locks an offer at a price order. Parameter 0 is the offer, parameter 1 the price order
        // sent by its enum name, and parameter 2 a LockItem.
        var request = new LogEventRequest_Manual("SPECIAL_OFFERS_LOCKOFFER");
        SpecialOffersManager.SpecialOffer offer = GetParam<SpecialOffersManager.SpecialOffer>(0);
        SpecialOffersManager.SpecialOffer.en_PriceOrder priceOrder = GetParam<SpecialOffersManager.SpecialOffer.en_PriceOrder>(1);
        var li = GetParam<LockItem>(2);
        request.SetString("OFFERID", offer.OfferId.ToString());
        request.SetString("PRICE", priceOrder.ToString());
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            // On success the resources are marked locked and the LockItem is not released in this
            // handler. On errors it is released and an apology dialog is shown.
            if (ors.noErrors)
            {
                SpecialOffersManager.ResourcesLocked(offer, priceOrder);
            }
            else
            {
                li.Release();
                // show sorry window
                DialogWindow.AddTranslatedMessage("SpecialOffersFailedLockTitle", "SpecialOffersFailedLockDescription");
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>Buy offer</summary>
    public static void SpecialOffersBuy()
    {
        // Buys the offer at the price order from parameters 0 and 1. On success only the price
        // order is passed to PaymentComplete, and on errors an apology dialog is shown.
        var request = new LogEventRequest_Manual("SPECIAL_OFFERS_BUY");
        SpecialOffersManager.SpecialOffer offer = GetParam<SpecialOffersManager.SpecialOffer>(0);
        SpecialOffersManager.SpecialOffer.en_PriceOrder priceOrder = GetParam<SpecialOffersManager.SpecialOffer.en_PriceOrder>(1);
        request.SetString("OFFERID", offer.OfferId.ToString());
        request.SetString("PRICE", priceOrder.ToString());
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                SpecialOffersManager.PaymentComplete(priceOrder);
            }
            else
            {
                // show sorry window
                DialogWindow.AddTranslatedMessage("SpecialOffersFailedBuyTitle", "SpecialOffersFailedBuyDescription");
            }
        };
        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Requests new tasks and passes the reply to LoadTasks when it has no errors.
    /// </summary>
    public static void TaskRoll()
    {
        var request = new LogEventRequest_Manual("TASK_ROLL");
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
                LoadTasks(ors);
        };
        request.Send(instance.lastCallback);
    }
    /// <summary>Load what to do when player clicks on task</summary>
    static void LoadTasks(OnReceiveStruct ors)
    {
        // The "Tasks" and "Daily" keys are each optional. Each present key is loaded entry by
        // entry, active tasks first, and a missing key skips that section.
        IEnumerable<object> data = null;

        // active
        if ((ors.success.BaseData as IDictionary<string, object>).ContainsKey("Tasks"))
        {
            data = ors.success.BaseData["Tasks"] as IEnumerable<object>;
            // Count() and ElementAt(i) are re-evaluated on the enumerable each iteration. Each
            // element is expected to be a dictionary.
            for (int i = 0; i < data.Count(); i++)
            {
                var dt = data.ElementAt(i) as IDictionary<string, object>;
                TasksManager.LoadTask(dt);
            }
        }

        // daily
        if ((ors.success.BaseData as IDictionary<string, object>).ContainsKey("Daily"))
        {
            data = ors.success.BaseData["Daily"] as IEnumerable<object>;
            for (int i = 0; i < data.Count(); i++)
            {
                var dt = data.ElementAt(i) as IDictionary<string, object>;
                TasksManager.LoadDailyTask(dt);
            }
        }

        // The tasks window and tasks button are refreshed only in Village gameplay.
        if (Main.gameplayType == GameplayType.Village)
        {
            // refresh window and rooms
            ElementManager.Get<TasksWindowScript>("WindowType." + WindowType.TASKS).Refresh();
            GameData.RefreshTasksButton();
        }
    }

    /// <summary>
    /// Completes the task in the slot from parameter 0. On success the slot is reset to a timer
    /// state with no task, three task counters are advanced, and the window and button are
    /// refreshed.
    /// </summary>
    public static void TaskComplete()
    {
        var taskSlotID = GetParam<int>(0);
        var request = new LogEventRequest_Manual("TASK_COMPLETE");
        request.SetInt("ID", taskSlotID);
        instance.lastCallback = response =>
        {
            var ors = OnReceive(response);
            if (ors.noErrors)
            {
                // show new task
                var ts = TasksManager.GetTask(taskSlotID);
                {
                    // prepare task reset
                    TasksManager.ClearTask(ts.slotID);
                    ts.status = TasksManager.TaskState.TIMER;
                    // Time and MaxTime are both set to "T". For example, a T of 3600 gives Time
                    // 3600 and MaxTime 3600.
                    ts.Time = ts.MaxTime = SpecialMath.ToInt(ors.success.GetInt("T"));
                    ts.taskID = TasksManager.TaskID.NONE;
                }

                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK66, 1, 0, null, true);
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK93, 1, 0, null, true);
                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK94, 1, 0, null, true);

                ElementManager.Get<TasksWindowScript>("WindowType." + WindowType.TASKS).Refresh();
                GameData.RefreshTasksButton();

                // A zero timer means there is nothing to wait for, so a new task roll is requested
                // right away.
                if (ts.MaxTime == 0)
                    TasksManager.TaskRoll();

                // lock daily?
                if (ors.success.ContainsKey("LockDaily"))
                    TasksManager.LockDaily = ors.success.GetBoolean("LockDaily").Value;
            }
        };
        request.Send(instance.lastCallback);
    }
}
