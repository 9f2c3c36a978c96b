/*
 * Turns reward data from a server response into a Rewards object, grants those rewards to the
 * local game state, and builds GUI slots that display them. ParseGS fills a Rewards object from
 * either short or long keys. Collect then checks bottle slot capacity before granting anything. If
 * slots are missing and over-count is not allowed, it starts a slot purchase and re-enters itself
 * from the purchase callback. Otherwise it runs the caller's server action and then adds each
 * positive amount through GameData and BottleManager. CreateItems and CreateAnySymbolItem turn the
 * same Rewards into instantiated prefabs, one per non-zero reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

public class RewardsUtil
{
    /// <summary>
    /// Plain holder for one reward bundle; amounts of zero or less mean the reward is absent and
    /// are skipped everywhere below.
    /// </summary>
    public class Rewards
    {
        /// <summary>
        /// Starts as an empty array rather than null, so Collect and CreateItems can enumerate it
        /// when no bottles were parsed.
        /// </summary>
        public EnumWithValue<Bottle>[] RewardBottle = new EnumWithValue<Bottle>[0];

        public int RewardPremium { get; set; }
        public int RewardTrophies { get; set; }
        public int RewardPrimary { get; set; }
        public int RewardSecondary { get; set; }
        public int RewardKnowledge { get; set; }
        public int RewardWorkers { get; set; }
        public int RewardCrafters { get; set; }

        /// <summary>
        /// Maps the five currency amounts to metric ids 1 to 5 and includes only positive values,
        /// so Primary 10 with Premium 2 gives {1:10, 3:2}. Workers, crafters and bottles are never
        /// included.
        /// </summary>
        public Dictionary<int, int> GetCustomMetrics()
        {
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            if (RewardPrimary > 0)
            {
                dictionary.Add(1, RewardPrimary);
            }
            if (RewardSecondary > 0)
            {
                dictionary.Add(2, RewardSecondary);
            }
            if (RewardPremium > 0)
            {
                dictionary.Add(3, RewardPremium);
            }
            if (RewardTrophies > 0)
            {
                dictionary.Add(4, RewardTrophies);
            }
            if (RewardKnowledge > 0)
            {
                dictionary.Add(5, RewardKnowledge);
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Returns false when collection was deferred to a slot purchase and true once everything was
    /// granted; callers must not treat false as a failure that loses the rewards.
    /// </summary>
    public static bool Collect(Rewards t_Rewards, WindowType? t_WindowToReopen,
        Action t_ServerAction, bool t_bl_AllowBottleOverCount = false, SimpleDelegate onCancel = null)
    {
        // An empty bottle list skips the slot query and counts as zero missing slots.
        int freeSlots = t_Rewards.RewardBottle.Length <= 0 ? 0 
            : BottleManager.CountMissingSlots(t_Rewards.RewardBottle.Select(b => b.Enum));
        if ((t_bl_AllowBottleOverCount == false) && (freeSlots > 0))
        {
            // A null window to reopen falls back to whatever window is open now, so the purchase
            // flow can return there.
            t_WindowToReopen = t_WindowToReopen.HasValue ? t_WindowToReopen.Value : WindowManager.CurrentWindow;
            BottleManager.BuySlot(() => {
                // The callback calls Collect again with the over-count flag left at its default of
                // false, so capacity is checked a second time after the purchase rather than
                // assumed.
                Collect(t_Rewards, t_WindowToReopen.Value, t_ServerAction, onCancel: onCancel);
            }, freeSlots, t_WindowToReopen.Value, onCancel);
            return false;
        }

        // The server action runs before any local grant and only on the path that actually grants,
        // never when a purchase was started instead.
        if (t_ServerAction != null)
        {
            t_ServerAction();
        }

        if (t_Rewards.RewardPremium > 0)
        {
            GameData.AddPremium(t_Rewards.RewardPremium);
        }
        if (t_Rewards.RewardKnowledge > 0)
        {
            GameData.AddToExperiencePool(t_Rewards.RewardKnowledge);
        }
        if (t_Rewards.RewardPrimary > 0)
        {
            GameData.AddPrimary(t_Rewards.RewardPrimary);
        }
        if (t_Rewards.RewardSecondary > 0)
        {
            GameData.AddSecondary(t_Rewards.RewardSecondary);
        }
        if (t_Rewards.RewardTrophies > 0)
        {
            GameData.AddTrophies(t_Rewards.RewardTrophies);
        }
        if (t_Rewards.RewardWorkers > 0)
        {
            // The worker limit is raised one step per call, so 3 workers means three calls.
            for (var i = 1; i <= t_Rewards.RewardWorkers; i++)
            {
                GameData.IncreaseWorkerLimit();
            }
        }
        if (t_Rewards.RewardCrafters > 0)
        {
            GameData.MaxCrafters += t_Rewards.RewardCrafters;
            // The open crafting window is refreshed so the raised crafter count shows without
            // reopening it.
            if (WindowManager.CurrentWindow == WindowType.ITEM_CRAFTING)
            {
                WindowManager.GetCurrent<ItemCraftingWindow>().RefreshCrafterList(false);
            }
        }
        if (t_Rewards.RewardBottle != null)
        {
            foreach (var bottle in t_Rewards.RewardBottle)
            {
                BottleManager.GameSparks.Add(bottle.Enum, bottle.Value);
            }
        }

        return true;
    }

    /// <summary>
    /// Reads the dictionary under the given root key. A missing key gives an all-zero Rewards, and
    /// a value that cannot be cast to a dictionary gives a fresh empty one. For each field the
    /// short key wins over the long one, so {"P":5,"Premium":9} sets RewardPremium to 5.
    /// </summary>
    public static Rewards ParseGS(IDictionary<string, object> data, string t_lp_RootKey)
    {
        Rewards l_o_Rewards = new Rewards();

        if (data.ContainsKey(t_lp_RootKey))
        {
            var l_d_RawData = SpecialMath.CastToDictionary(data[t_lp_RootKey]);
            if (l_d_RawData == null)
            {
                return new Rewards();
            }

            if (l_d_RawData.ContainsKey("P"))
            {
                l_o_Rewards.RewardPremium = SpecialMath.ToInt(l_d_RawData["P"]);
            }
            else if (l_d_RawData.ContainsKey("Premium"))
            {
                l_o_Rewards.RewardPremium = SpecialMath.ToInt(l_d_RawData["Premium"]);
            }

            if (l_d_RawData.ContainsKey("P2"))
            {
                l_o_Rewards.RewardPrimary = SpecialMath.ToInt(l_d_RawData["P2"]);
            }
            else if (l_d_RawData.ContainsKey("Primary"))
            {
                l_o_Rewards.RewardPrimary = SpecialMath.ToInt(l_d_RawData["Primary"]);
            }

            if (l_d_RawData.ContainsKey("S"))
            {
                l_o_Rewards.RewardSecondary = SpecialMath.ToInt(l_d_RawData["S"]);
            }
            else if (l_d_RawData.ContainsKey("Secondary"))
            {
                l_o_Rewards.RewardSecondary = SpecialMath.ToInt(l_d_RawData["Secondary"]);
            }

            if (l_d_RawData.ContainsKey("K"))
            {
                l_o_Rewards.RewardKnowledge = SpecialMath.ToInt(l_d_RawData["K"]);
            }
            else if (l_d_RawData.ContainsKey("Knowledge"))
            {
                l_o_Rewards.RewardKnowledge = SpecialMath.ToInt(l_d_RawData["Knowledge"]);
            }

            if (l_d_RawData.ContainsKey("T"))
            {
                l_o_Rewards.RewardTrophies = SpecialMath.ToInt(l_d_RawData["T"]);
            }
            else if (l_d_RawData.ContainsKey("Trophies"))
            {
                l_o_Rewards.RewardTrophies = SpecialMath.ToInt(l_d_RawData["Trophies"]);
            }

            if (l_d_RawData.ContainsKey("W"))
            {
                l_o_Rewards.RewardWorkers = SpecialMath.ToInt(l_d_RawData["W"]);
            }
            else if (l_d_RawData.ContainsKey("Workers"))
            {
                l_o_Rewards.RewardWorkers = SpecialMath.ToInt(l_d_RawData["Workers"]);
            }

            if (l_d_RawData.ContainsKey("C"))
            {
                l_o_Rewards.RewardCrafters = SpecialMath.ToInt(l_d_RawData["C"]);
            }
            else if (l_d_RawData.ContainsKey("Crafters"))
            {
                l_o_Rewards.RewardCrafters = SpecialMath.ToInt(l_d_RawData["Crafters"]);
            }

            if (l_d_RawData.ContainsKey("I"))
            {
                // The short bottle form is a list of entries that are read through the "N" and
                // "NR" fields. The long form below is a dictionary of bottle name to count.
                var bottlesList = (System.Collections.Generic.IEnumerable<object>)l_d_RawData["I"];
                l_o_Rewards.RewardBottle = SpecialMath.ToEnumWithValueArray<Bottle>(bottlesList, "N", "NR");
            }
            else if (l_d_RawData.ContainsKey("Bottles"))
            {
                var bottles = SpecialMath.CastToDictionary(l_d_RawData["Bottles"]);
                var bottlesList = new List<EnumWithValue<Bottle>>();
                foreach (var bottle in bottles)
                {
                    // Each key goes through BottleManager.ParseBottle and each value is converted
                    // with SpecialMath.ToInt, giving one EnumWithValue per dictionary entry.
                    bottlesList.Add(new EnumWithValue<Bottle>(BottleManager.ParseBottle(bottle.Key), SpecialMath.ToInt(bottle.Value)));
                }
                l_o_Rewards.RewardBottle = bottlesList.ToArray();
            }
        }

        return l_o_Rewards;
    }

    [Obsolete("Użyć metody z SpecialOfferRewardSlot")]
    public static List<GameObject> CreateItems(Rewards t_Rewards, string t_lp_Style = "")
    {
        List<GameObject> l_lst_Out = new List<GameObject>();

        if (t_Rewards.RewardPremium > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>$</>", t_Rewards.RewardPremium, t_lp_Style));
        }

        if (t_Rewards.RewardKnowledge > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>K</>", t_Rewards.RewardKnowledge, t_lp_Style));
        }

        if (t_Rewards.RewardPrimary > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>P</>", t_Rewards.RewardPrimary, t_lp_Style));
        }

        if (t_Rewards.RewardSecondary > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>S</>", t_Rewards.RewardSecondary, t_lp_Style));
        }

        if (t_Rewards.RewardTrophies > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>C</>", t_Rewards.RewardTrophies, t_lp_Style));
        }

        if (t_Rewards.RewardWorkers > 0)
        {
            l_lst_Out.Add(CreateAnySymbolItem("<symbolsy>W</>", t_Rewards.RewardWorkers, t_lp_Style));
        }

        // Any positive crafter amount throws before bottle slots are built, so only rewards
        // without crafters can be displayed here.
        if (t_Rewards.RewardCrafters > 0)
        {
            throw new Exception("Dziad na czionkę !!!!");
        }

        // The prefab is loaded once and then instantiated for each bottle.
        GameObject l_o_BottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");

        foreach (var bottle in t_Rewards.RewardBottle)
        {
            GameObject l_o_Slot = (GameObject)GameObject.Instantiate(l_o_BottleSlot);

            BottleButtonScript l_o_BottleButtonScript = l_o_Slot.GetComponent<BottleButtonReferenceScript>().childScript;
            // The button gets the style wrapped in angle brackets while the bottle name gets the
            // bare style string.
            l_o_BottleButtonScript.style = "<" + t_lp_Style + ">";
            l_o_BottleButtonScript.bottleName.style = t_lp_Style;
            // Initialize runs before parentSlot and SetBottle are assigned. The slot is then
            // disabled with Color.white.
            l_o_BottleButtonScript.Initialize();
            l_o_BottleButtonScript.parentSlot = l_o_Slot;
            l_o_BottleButtonScript.SetBottle(bottle.Enum, bottle.Value);
            l_o_BottleButtonScript.Disable(Color.white);

            l_lst_Out.Add(l_o_Slot);
        }

        return l_lst_Out;
    }

    [Obsolete("Użyć metody z SpecialOfferRewardSlot")]
    public static GameObject CreateAnySymbolItem(string t_lp_ItemType, int t_n_Count, string t_lp_Style = "")
    {
        GameObject l_o_Button_AnySymbol =
            ResourceManager.Load("GUI/Prefabs/AnySymbolSlot");
        GameObject l_o_Slot = (GameObject)GameObject.Instantiate(l_o_Button_AnySymbol);
        AnySymbolSlotScript l_o_AnySymbolItem = l_o_Slot.GetComponent<AnySymbolSlotScript>();
        l_o_AnySymbolItem.valueTB.SetText("<" + t_lp_Style + ">" + SpecialMath.FormatNumber(t_n_Count));
        l_o_AnySymbolItem.symbolTB.SetText(t_lp_ItemType);
        return l_o_Slot;
    }
}
