/*
 * Keeps the player's bottle inventory in one static instance: a count per bottle, per-bottle data
 * loaded from a JSON meta table, the number of unlocked slots, and sets of bottles marked as new.
 * The nested GameSparks struct writes this state from server data (LoadMeta, then LoadBottles,
 * Add, Remove, AddSlots). The outer static methods read it, convert bottles to and from strings
 * and packed meta values, pick materials, and drive the use, buy-slot and sell dialogs, which send
 * their requests through GS_Events. Meta bottles such as skins are integers at or above one
 * billion that pack a meta type and two parameters into blocks of 1000. Every change sets a
 * refresh flag that GUI code reads once through GUIRefreshTrigger. While a slider dialog is open,
 * Update must be called so the chosen amount is captured.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/**
 *  Bottle manager is global tracker of player's inventory.
 */
public class BottleManager
{
    // How big should be separator block for meta bottles.
    public const int META_BLOCK = 1000;
    /// <summary>
    /// Premium price of one slot; BuySlot multiplies it by the number of slots that still have to
    /// be paid for after ITEM_SLOT bottles are used up.
    /// </summary>
    public const int SLOT_COST = 20;

    // Dictionary of bottles with their count
    private Dictionary<Bottle, int> bottles;
    /// <summary>
    /// Static properties per bottle (cost, sell, reward value, rarity, type), filled by
    /// GameSparks.LoadMeta. Every meta bottle shares the single entry under Bottle.META.
    /// </summary>
    private Dictionary<Bottle, BottleData> bottleData;
    /// <summary>
    /// Number of inventory slots the player can fill. It is set by LoadBottles and raised by
    /// AddSlots; Count is compared against it, and RefreshSlots uses it to decide which slots show
    /// as locked.
    /// </summary>
    private int unlockedSlots;
    // doesn't need to be saved
    private bool refreshGui;
    /// <summary>
    /// The two new flags drive a badge outside the bottle windows. GameSparks.Add raises them only
    /// when neither the bottles window nor the collectables transform window is open; LoadNewItems
    /// and LoadNewStones reset them.
    /// </summary>
    private bool newItemFlag;
    private bool newStoneFlag;

    /// <summary>
    /// Bottles gained since the lists were last cleared. Collectable stones go to newStones and
    /// every other bottle goes to newItems. Their counts switch the village icons on and off in
    /// CheckAndSetNewItemVillageIcon.
    /// </summary>
    private HashSet<Bottle> newItems;
    private HashSet<Bottle> newStones;

    /// <summary>
    /// The constructor is private so the static instance below is the only one, and it starts with
    /// empty collections. Until LoadMeta runs, any lookup that indexes bottleData directly throws.
    /// </summary>
    private BottleManager()
    {
        bottles = new Dictionary<Bottle, int>();
        bottleData = new Dictionary<Bottle, BottleData>();
        newItems = new HashSet<Bottle>();
        newStones = new HashSet<Bottle>();
    }

    /// <summary>
    /// Created when the type initializes. Every static member, GameSparks included, reads and
    /// writes this single object.
    /// </summary>
    private static BottleManager instance = new BottleManager();

    public static bool NewItemFlag { get { return instance.newItemFlag; } set { instance.newItemFlag = value; } }
    public static bool NewStoneFlag { get { return instance.newStoneFlag; } set { instance.newStoneFlag = value; } }

    /**
     *  Checks if particular bottle is in stack.
     */
    public static bool BottleInStack(Bottle bottle)
    {
        return instance.bottles.ContainsKey(bottle);
    }

    /**
     *  Checks if summoner has enough slots to add bottle to the stack.
     */
    public static bool CanAddBottle(Bottle bottle)
    {
        // A bottle that is already stacked only raises its count, so it never needs a free slot,
        // whatever UnlockedSlots is.
        if (BottleInStack(bottle))
        {
            return true;
        }

        // Count leaves out collectables and empty stacks. For example, 9 counted stacks with 10
        // unlocked slots gives true, and 10 with 10 gives false.
        return Count < UnlockedSlots;
    }

    /**
     *  Checks if particular potion is meta item.
     */
    public static bool IsMeta(Bottle bottle)
    {
        // ParseMetaData adds one billion to every packed value, so this threshold separates packed
        // meta bottles from ordinary enum values.
        return (int)bottle >= 1000000000;
    }

    /**
     *  Extracts information from single bottle enum. Extracted data can be used for parsing to get specific group of
     *  bottles or their values.
     */
    public static BottleMetaData ExtractMetaData(Bottle bottle)
    {
        BottleMetaData data = new BottleMetaData();

        // Example: type 1, left 5, right 3 is stored as 1001005003. Taking % 1000 gives right 3;
        // dividing by 1000 leaves 1001005, whose % 1000 gives left 5; dividing again leaves 1001,
        // whose % 1000 gives type 1. The final modulo drops the billion offset.
        int val = (int)bottle;

        // Extract the right parameter block.
        int first = val % META_BLOCK;
        val /= META_BLOCK;

        // Extract the left parameter block.
        int second = val % META_BLOCK;
        val /= META_BLOCK;

        // The rest is meta type.
        int third = val % META_BLOCK;

        // MetaType is recovered from a single three-digit block, so only meta types 0 to 999
        // survive a round trip through ParseMetaData.
        data.MetaType = (BottleMetaType)third;
        data.ParamLeft = second;
        data.ParamRight = first;

        return data;
    }

    /**
     *  Parses meta data to particular bottle type.
     */
    public static Bottle ParseMetaData(BottleMetaData metaData)
    {
        // Packs the three fields in the reverse order of ExtractMetaData. Each parameter must stay
        // between 0 and 999, or it spills into the block above and the decoded value changes.
        int val = 0;
        
        // The highest block is meta type.
        val += (int)metaData.MetaType;
        // Each multiplication by META_BLOCK shifts the packed value three decimal places left to
        // make room for the next block.
        val *= META_BLOCK;
        
        // The middle block is leftParams.
        val += metaData.ParamLeft;
        val *= META_BLOCK;
        
        // The lowest block is rightParams.
        val += metaData.ParamRight;
        
        // Finally add meta offset.
        val += 1000000000;

        // The resulting int is cast straight to Bottle; no named enum member needs to exist for
        // it.
        return (Bottle)val;
    }

    /**
     *  Converts object string into enum bottle. At this state, only these operations are supported.
     */
    public static Bottle ParseBottle(object _bottle)
    {
        // Accepts any object by its ToString, so enum values and the JSON strings used by
        // LoadBottles and LoadNewItems both work.
        string cast = _bottle.ToString();
        if (cast.StartsWith("META"))
        {
            // A meta string has the form META:type:hero:number, as written by StringifyMeta. For
            // example, META:SKIN:<hero name>:007 splits into four parts, indexes 0 to 3.
            string[] data = cast.Split(new char[]{ ':' });

            BottleMetaData metaData = new BottleMetaData();
            // ToEnumUnsafe turns the type name into a BottleMetaType. Only SKIN has a parsing rule
            // below; any other type throws.
            metaData.MetaType = SpecialMath.ToEnumUnsafe<BottleMetaType>(data[1]);

            switch (metaData.MetaType)
            {
                case BottleMetaType.SKIN:
                    // The hero type name is stored as its enum integer in ParamLeft, which is the
                    // value DetectMaterial and HeroListWindow compare against.
                    metaData.ParamLeft = (int)SpecialMath.ToEnumUnsafe<HeroType>(data[2]);
                    // The zero-padded number such as 007 becomes 7. StringifyMeta pads it back to
                    // three digits.
                    metaData.ParamRight = SpecialMath.ToInt(data[3]);
                    break;
                default:
                    throw new UnityException("Unknown BottleMetaType. Please specify parsing for Left and Right param.");
            }

            return ParseMetaData(metaData);
        }
        
        // Names without the META prefix are converted directly to the Bottle enum.
        return SpecialMath.ToEnumUnsafe<Bottle>(cast);
    }

    /**
     *  Converts bottle to string.
     */
    public static string StringifyBottle(Bottle bottle)
    {
        // Meta values have no enum name, so they are unpacked and written in the META:... text
        // form. ParseBottle reads that form back.
        if (IsMeta(bottle))
        {
            BottleMetaData metaData = ExtractMetaData(bottle);
            return StringifyMeta(metaData);
        }

        // Ordinary bottles use their enum name, which ParseBottle reads back with ToEnumUnsafe.
        return bottle.ToString();
    }

    public static string StringifyMeta(BottleMetaData metaData)
    {
        switch (metaData.MetaType)
        {
            case BottleMetaType.SKIN:
                // ParamRight is padded to three digits, so a right parameter of 7 is written as
                // 007. The same padding appears in the material paths below.
                return "META:" + metaData.MetaType.ToString() + ":" + ((HeroType)metaData.ParamLeft).ToString() + ":" + metaData.ParamRight.ToString("000");
            default:
                throw new UnityException("Unknown BottleMetaType. Please specify stringify for Left and Right param.");
        }
    }

    /**
     *  Inserts color scheme into material based on meta data. If meta data is null, default scheme will be selected.
     */
    public static Material DetectMaterial(BottleMetaData metaData, AutoClip autoClip = AutoClip.DISABLED)
    {
        // Loads the scheme material named after the hero type plus the three-digit skin number,
        // for example UnitColorScheme/<hero name>007.
        Material ret = null;
        if (metaData != null)
        {
            string path = "Material/UnitColorScheme/" + ((HeroType)metaData.ParamLeft).ToString() + metaData.ParamRight.ToString("000");
            ret = Resources.Load<Material>(path);
        }

        // Covers both a null metaData and a missing resource. A shared default material from
        // ReferenceDictionary is returned, matching the clip axis, and it is not a new copy.
        if (ret == null)
        {
            switch (autoClip)
            {
                default:
                case AutoClip.DISABLED:
                    return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                case AutoClip.X:
                    return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
                case AutoClip.Y:
                    return ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            }
        }

        // Without clipping, the loaded scheme material is returned as it is, which means the
        // Resources asset and not a copy.
        if (autoClip == AutoClip.DISABLED)
        {
            return ret;
        }
        
        // With clipping, the chosen SpriteImprove shader material is cloned, and the scheme's six
        // colour-mapping properties are copied onto the clone. Each call creates a new Material
        // that the caller owns.
        Material clip = Resources.Load<Material>(autoClip == AutoClip.X ? "Material/SpriteImproveX" : "Material/SpriteImproveY");
        Material instance = Object.Instantiate<Material>(clip);
        instance.SetColor("_ColorR", ret.GetColor("_ColorR"));
        instance.SetColor("_ColorG", ret.GetColor("_ColorG"));
        instance.SetColor("_ColorB", ret.GetColor("_ColorB"));
        instance.SetFloat("_MinInput", ret.GetFloat("_MinInput"));
        instance.SetFloat("_MaxInput", ret.GetFloat("_MaxInput"));
        instance.SetFloat("_Gamma", ret.GetFloat("_Gamma"));

        return instance;
    }

    /**
     *  Inserts color scheme into material based on meta data. If material doesn't exist, default color scheme will be
     *  used. The same as detect method, but when material is already created.
     */
    public static void InsertMetaDataIntoMaterial(Material target, BottleMetaData metaData)
    {
        // Same lookup as DetectMaterial, but the values are written into an existing material
        // instead of returning a new one.
        Material ret = null;
        if (metaData != null)
        {
            string path = "Material/UnitColorScheme/" + ((HeroType)metaData.ParamLeft).ToString() + metaData.ParamRight.ToString("000");
            ret = Resources.Load<Material>(path);
        }
        
        // Copies the scheme's three channel colours and its input range and gamma onto the target.
        if (ret != null)
        {
            target.SetColor("_ColorR", ret.GetColor("_ColorR"));
            target.SetColor("_ColorG", ret.GetColor("_ColorG"));
            target.SetColor("_ColorB", ret.GetColor("_ColorB"));
            target.SetFloat("_MinInput", ret.GetFloat("_MinInput"));
            target.SetFloat("_MaxInput", ret.GetFloat("_MaxInput"));
            target.SetFloat("_Gamma", ret.GetFloat("_Gamma"));
        }
        else
        {
            // No scheme found: pure red, green and blue channel colours, a 0 to 1 input range and
            // gamma 1, which this method uses as the default scheme.
            target.SetColor("_ColorR", new Color(1f, 0f, 0f));
            target.SetColor("_ColorG", new Color(0f, 1f, 0f));
            target.SetColor("_ColorB", new Color(0f, 0f, 1f));
            target.SetFloat("_MinInput", 0f);
            target.SetFloat("_MaxInput", 1f);
            target.SetFloat("_Gamma", 1f);
        }
    }

    /**
     *  Counts how many slots do we need to buy to add another bottles.
     */
    public static int CountMissingSlots(IEnumerable<Bottle> bottles)
    {
        // Starts from the slots currently free. This can already be negative if Count exceeds
        // UnlockedSlots.
        int free = UnlockedSlots - Count;

        foreach (Bottle bottle in bottles)
        {
            // Each bottle that is not yet stacked and is not a collectable would need its own
            // slot. A bottle listed twice is counted twice.
            if (!BottleInStack(bottle) && GetBottleType(bottle) != BottleType.COLLECTABLE)
            {
                --free;
            }
        }

        // Returns the shortfall as a positive number. Example: 10 unlocked, Count 9, three new
        // bottles gives free = 1 - 3 = -2, so 2. Zero or a negative result means the bottles fit.
        return -free;
    }

    /**
     *  Count potions in bottle stack.
     */
    public static int Count
    {
        get
        {
            // Counts distinct stacks, not items. Collectables are left out, so they never take a
            // slot, and entries whose count is zero or less are also left out.
            int count = 0;
            foreach (KeyValuePair<Bottle, int> bottle in instance.bottles)
            {
                if (bottle.Value > 0 && GetBottleType(bottle.Key) != BottleType.COLLECTABLE)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /**
     *  How much slots are unlocked for bottles?
     */
    public static int UnlockedSlots
    {
        get
        {
            return instance.unlockedSlots;
        }
    }

    public static void BuySlot(SimpleDelegate action, int howMany = 1, WindowType windowToReopen = WindowType.NONE, SimpleDelegate actionOnCancel = null)
    {
        // itemsToUse is the number of ITEM_SLOT bottles spent instead of premium. The two text
        // keys pick the dialog wording for the paid, mixed and free cases.
        int itemsToUse = 0;
        string dialogBodyText = "Dialog.BottleBuyBody";
        string dialogTitleText = "Dialog.BottleBuyTitle";

        if (BottleInStack(Bottle.ITEM_SLOT))
        {
            // Example: asking for 3 slots while holding 1 ITEM_SLOT gives itemsToUse 1, the mixed
            // body, and 2 slots left to pay, costing 40. Holding 5 gives itemsToUse 3, the free
            // texts, and 0 slots left to pay.
            itemsToUse = Mathf.Min(GetBottleStack(Bottle.ITEM_SLOT), howMany);

            if(itemsToUse < howMany)
                dialogBodyText = "Dialog.BottleBuyBody2";
            else
            {
                dialogBodyText = "Dialog.BottleBuyBody3";
                dialogTitleText = "Dialog.BottleBuyTitle2";
            }

            // From here on, howMany is only the number of slots still to be paid for with premium.
            howMany -= itemsToUse;
        }
        
        // This can be 0 when item slots cover the whole request. The confirmation dialog is shown
        // anyway, and the spend of 0 goes through SpendPremium.
        int premiumCost = howMany * SLOT_COST;

        // Ask player, if he really want to buy another slot.
        DialogWindow.AddMessage(Translate.Simple(dialogTitleText), Translate.WithParamsMultiline(dialogBodyText, premiumCost + "<symbols>$</>", itemsToUse).Replace("{count}", (howMany + itemsToUse).ToString()), delegate()
        {
            // Premium is checked again when the player confirms, not when the dialog opens.
            int canPay = GameData.Premium;
            if (canPay < premiumCost)
            {
                int missing = premiumCost - canPay;
                DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", missing.ToString()), delegate()
                {
                    // LastAction runs after the premium shop is closed. It reopens the requested
                    // window and calls BuySlot again with the reduced howMany and without
                    // windowToReopen or actionOnCancel.
                    DialogWindow.LastAction = delegate()
                    {
                        if (windowToReopen != WindowType.NONE) 
                        {
                            WindowManager.OpenWindow(windowToReopen);
                        }

                        // When player buys premium, try to buy the slot again.
                        BuySlot(action, howMany);
                    };

                    WindowManager.OpenShopAtPremium();
                }, true, actionOnCancel);
                return;
            }

            // When SpendPremium returns false even though the check above passed, the player gets
            // the hacked-premium dialog and no slots are added.
            if (GameData.SpendPremium(premiumCost))
            {
                // Item slots are applied locally with AddSlots, and the bottles are then consumed
                // on the server under a lock screen.
                if (itemsToUse > 0)
                {
                    BottleManager.GameSparks.AddSlots(itemsToUse);
                    UseBottle(Bottle.ITEM_SLOT, itemsToUse, true, CreateLockItem());
                }

                // Paid slots are requested from the server, and the action is passed to that
                // request. When nothing is left to pay, the action runs at once.
                if (howMany > 0)
                    GS_Events.RequestEvent(GS_Events.BottleBuySlot, howMany, action);
                else if (action != null)
                    action();
            }
            else
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"), null);
            }
        }, true, actionOnCancel);
    }

    /**
     *  Removes bottle from stack.
     */
    public static void RemoveBottle(Bottle bottle)
    {
        // Takes one item from the stack and drops the entry when it reaches zero. The indexer
        // throws KeyNotFoundException if the bottle is not stacked, so callers must check first.
        instance.bottles[bottle] -= 1;
        if (instance.bottles[bottle] <= 0)
        {
            instance.bottles.Remove(bottle);
        }

        instance.refreshGui = true;
        AnalyticsManager.LogBottleUse(bottle.ToString());
    }

    /// <summary>
    /// Tries to find a bottle of a given type that's stack is bigger than or equal to the minimum stack.
    /// </summary>
    /// <returns>The first bottle of a given type. If there isn't one, then return Bottle.NONE.</returns>
    /// <param name="bottleType">The bottle type we are looking for.</param>
    /// <param name="minStack">Minimum stack that the bottle has to have.</param>
    public static Bottle FindFirstBottleOfType(BottleType bottleType, int minStack)
    {
        // Dictionary enumeration order decides which match counts as first. The type comes from
        // the FindBottleType switch, not from the loaded bottleData.
        foreach (KeyValuePair<Bottle, int> bottle in instance.bottles)
        {
            if (bottle.Value >= minStack && FindBottleType((Bottle)bottle.Key) == bottleType)
            {
                return bottle.Key;
            }
        }

        return Bottle.NONE;
    }

    /// <summary>
    /// Uses the bottle. If count is bigger than 1, uses multiple bottles.
    /// </summary>
    /// <param name="bottle">Bottle to use.</param>
    /// <param name="count">Number of bottles to use.</param>
    /// <param name="removeOnServer">If set to <c>true</c> the item is removed on the server, otherwise only locally.</param>
    public static void UseBottle(Bottle bottle, int count, bool removeOnServer = true, LockItem li = null, SimpleDelegate action = null)
    {

        // Bottle.NONE is ignored. Otherwise removeOnServer chooses between a server request and a
        // purely local decrement.
        if (bottle != Bottle.NONE)
        {
            if(removeOnServer)
            {
                // The DEV_DELETE item first removes every other player's invader from this
                // village, then consumes itself.
                if (bottle == Bottle.DEV_DELETE)
                {
                    // Collects ids of heroes flagged as invaders, leaving out InvadersManager's
                    // own InvaderHero.
                    List<int> myInvaders = new List<int>();

                    foreach (KeyValuePair<int, Hero> pair in HeroManager.DictionaryOfHeroes)
                    {
                        if (pair.Value != InvadersManager.Instance.InvaderHero && pair.Value.Invader)
                            myInvaders.Add(pair.Value.Id);
                    }

                    // The influences window is opened first because its InfluencesWindow element
                    // maps invader hero ids to player ids. The work is deferred through a generic
                    // event so it runs after the window exists.
                    if (myInvaders.Count > 0)
                    {
                        WindowManager.OpenWindow(WindowType.INFLUENCES);

                        GS_Events.RequestEvent(GS_Events.GenericFakeEventFunction, (SimpleDelegate)delegate()
                        {
                            li.Release();

                            InfluencesWindow infWin = ElementManager.Get<InfluencesWindow>("WindowType." + WindowType.INFLUENCES);

                            int index = 1;

                            foreach (int invaderHeroId in myInvaders)
                            {
                                // Each invader with a known player id gets its own removal request
                                // and its own lock item, labelled with a progress text.
                                string playerID = infWin.FindPlayerIDByInvaderHeroID(invaderHeroId);

                                if (playerID != null)
                                {
                                    LockItem removeInvaderLock = GlobalLock.Create();
                                    // The label is the invader's position in the list, for example
                                    // 2/3. index advances even when no player id is found, so
                                    // numbers can be skipped.
                                    removeInvaderLock.text = index + "/" + myInvaders.Count;
                                    removeInvaderLock.minimalTime = 0;
                                   
                                    GS_Events.RequestEvent(GS_Events.InfluenceRemove, playerID, removeInvaderLock, true);
                                }

                                index++;
                            }

                            // A fresh lock item is created for the final BottleUse request, sent
                            // after all removal requests have been queued.
                            li = GlobalLock.Create();
                            li.text = Translate.Simple("OneMoment");
                            li.minimalTime = 0.0f;

                            GS_Events.RequestEvent(GS_Events.BottleUse, bottle, count, li, null, action);
                        });
                    }
                    else
                    {
                        // With no invaders to remove, the bottle is consumed straight away.
                        GS_Events.RequestEvent(GS_Events.BottleUse, bottle, count, li, null, action);
                    }
                    return;
                }
                else
                {
                    GS_Events.RequestEvent(GS_Events.BottleUse, bottle, count, li, null, action);
                    // The local task progress for small shields is increased by the count used,
                    // right after the server request is sent.
                    if (bottle == Bottle.SHIELD_S)
                    {
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK77, count);
                    }
                }
            }
            else
            {
                // The local path removes the count one item at a time through RemoveBottle, so
                // each removal logs analytics and sets the refresh flag.
                for (int i = 0; i < count; i++)
                {
                    RemoveBottle(bottle);
                }
                AnalyticsManager.LogUseItem(bottle, count);
            }
        }
    }

    /**
     *  Notes if need to refresh the GUI for bottles elements. Informs the GUI about change in count or used bottle.
     */
    public static bool GUIRefreshTrigger
    {
        get
        {
            // Reading clears the flag, so only the first reader after a change sees true.
            // RefreshSlots also clears it after redrawing.
            bool temp = instance.refreshGui;
            instance.refreshGui = false;
            return temp;
        }
    }

    /**
     *  Find out how many bottles of particular kind there are.
     */
    public static int GetBottleStack(Bottle bottle)
    {
        // Missing bottles report 0, and LoadBottles never stores zero counts, so callers do not
        // need a separate BottleInStack check.
        if (instance.bottles.ContainsKey(bottle))
        {
            return instance.bottles[bottle];
        }
        else
        {
            return 0;
        }
    }

    public static Bottle GetHeroBottleByType(HeroType heroType)
    {
        // Scans every enum value and takes the first collectable, in the order Enum.GetValues
        // returns, whose name contains the hero type name. Returns NONE if there is none.
        Bottle[] values = (Bottle[])System.Enum.GetValues(typeof(Bottle));
        
        foreach (Bottle val in values)
        {
            BottleData data = GetBottleData(val);
            
            // The type comes from the loaded bottleData, so this finds nothing until LoadMeta has
            // run.
            if (data.type == BottleType.COLLECTABLE)
            {
                if(val.ToString().Contains(heroType.ToString()))
                    return val;
            }
        }
        
        return Bottle.NONE;
    }



    /**
     *  Refreshes bottle slots.
     */
    public static void RefreshSlots(BottleButtonScript[] slots)
    {
        // slots must be at least as long as the number of stacks shown, or the indexing below
        // throws. Every entry past the filled ones is overwritten, so the whole array is redrawn.
        int slotIndex = 0;

        // First, find all meta type bottles.
        foreach(KeyValuePair<Bottle, int> pair in instance.bottles)
        {
            // Meta bottles are placed first, in dictionary order, whatever their type.
            if (IsMeta(pair.Key))
            {
                slots[slotIndex++].SetBottle(pair.Key, pair.Value);
            }
        }
        
        // Second, find all bottles and add them to stack, but previously sort them.
        Bottle[] values = (Bottle[])System.Enum.GetValues(typeof(Bottle));


        // Sorts by type, then rarity, using the key type*100 + rarity. OrderBy is stable, so ties
        // keep enum order.
        foreach (Bottle bottle in values.OrderBy(b =>
        {
            var bottleData = GetBottleData(b);
            // Secondary resource bottles get +20 on the key. Example: a primary and a secondary
            // bottle with the same rarity r key as type*100+r and type*100+r+20, so the secondary
            // one comes later.
            if (bottleData.type == BottleType.RESOURCE &&
                b.ToString().StartsWith("SECONDARY"))
                return (int)bottleData.type * 100 + (int)bottleData.rarity + 20;
            
            return (int)bottleData.type * 100 + (int)bottleData.rarity;
        }))
        {
            // Only stacked, non-collectable bottles take slots. This matches the filter in Count,
            // except that Count also skips entries whose count is zero or less.
            if (instance.bottles.ContainsKey(bottle) && GetBottleType(bottle) != BottleType.COLLECTABLE)
            {
                slots[slotIndex].SetBottle(bottle, instance.bottles[bottle]);
                slotIndex++;
            }
        }

        // Fill rest of the slots with empty bottles and locked bottles.
        for (;slotIndex < instance.unlockedSlots; slotIndex++)
        {
            // Slots past the filled ones, up to unlockedSlots, show as empty. The rest of the
            // array shows as locked, so with 10 unlocked slots and a 20-slot array, slots 10 to 19
            // are locked.
            slots[slotIndex].SetBottle(Bottle.NONE, 0);
        }
        
        for (; slotIndex < slots.Length; slotIndex++)
        {
            slots[slotIndex].SetBottle(Bottle.LOCKED, 0);
        }

        // Clears the flag without going through GUIRefreshTrigger, because the slots have just
        // been redrawn.
        instance.refreshGui = false;
    }

    /**
     *  Gets value for specific bottle. 
     */
    public static int GetBottleValue(Bottle bottle)
    {
        // All meta bottles share the Bottle.META data entry. The direct indexer throws for any
        // bottle that LoadMeta did not add.
        if (IsMeta(bottle))
        {
            bottle = Bottle.META;
        }
        
        // value is the Reward from the meta JSON, or 1 when the JSON has none.
        return instance.bottleData[bottle].value;
    }

    /**
     *  Gets cost of particular bottle.
     */
    public static int GetBottleCost(Bottle bottle)
    {
        if (IsMeta(bottle))
        {
            bottle = Bottle.META;
        }

        return instance.bottleData[bottle].cost;
    }

    /**
     *  Gets sell price of particular bottle.
     */
    public static int GetBottleSell(Bottle bottle)
    {
        if (IsMeta(bottle))
        {
            bottle = Bottle.META;
        }
        
        return instance.bottleData[bottle].sell;
    }

    /**
     *  Gets rarity of particular bottle.
     */
    public static BottleRarity GetBottleRarity(Bottle bottle)
    {
        if (IsMeta(bottle))
        {
            bottle = Bottle.META;
        }
        
        return instance.bottleData[bottle].rarity;
    }

    public static BottleType GetBottleType(Bottle bottle)
    {
        if (IsMeta(bottle))
        {
            return BottleType.META;
        }

        // Unlike the getters above, a bottle missing from the loaded data gives NONE instead of
        // throwing.
        if (instance.bottleData.ContainsKey(bottle))
        {
            return instance.bottleData[bottle].type;
        }

        return BottleType.NONE;
    }

    /// <summary>
    /// Used where every enum value is scanned, for example when sorting slots. A missing entry
    /// returns a marker with -1 numbers and NONE type instead of throwing.
    /// </summary>
    private static BottleData GetBottleData(Bottle bottle)
    {
        if (IsMeta(bottle))
            bottle = Bottle.META;

        if (instance.bottleData.ContainsKey(bottle))
        {
            return instance.bottleData[bottle];
        }

        return new BottleData()
        {
            cost = -1,
            type = BottleType.NONE,
            rarity = BottleRarity.DEFAULT,
            value = -1,
            sell  = -1
        };
    }

    public static string GetBottleName(Bottle bottle)
    {
        // Each type reads its translation from its own key group. Unknown types use Bottle.<name>.
        switch (GetBottleType(bottle))
        {
            case BottleType.ARENA_CHEST:
                return Translate.Simple("Bottle.ARENA_CHEST");
            case BottleType.MAGIC:
                return Translate.Simple("Magic." + bottle.ToString());
            case BottleType.HERO:
                return Translate.Simple("Hero." + bottle.ToString());
            case BottleType.UNIT:
                return Translate.Simple("Unit." + bottle.ToString());
            case BottleType.COLLECTABLE:
                // Strips the C_ prefix so a collectable shares its hero's translation key.
                return Translate.Simple("Bottle.Collectable") + ": " + Translate.Simple("Hero." + bottle.ToString().Replace("C_", string.Empty));
            case BottleType.META:
                // Skins are translated by their full META:SKIN:... string, so every skin number
                // needs its own translation key.
                BottleMetaData metaData = BottleManager.ExtractMetaData(bottle);
                switch (metaData.MetaType)
                {
                    case BottleMetaType.SKIN:
                        return Translate.Simple(BottleManager.StringifyBottle(bottle));
                    default:
                        throw new UnityException("Missing BottleMetaType.");
                }
            default:
                return Translate.Simple("Bottle." + bottle.ToString());
        }
    }

    public static bool GetBottleBlockSell(Bottle bottle)
    {
        if (IsMeta(bottle))
        {
            bottle = Bottle.META;
        }
        
        // blockSell defaults to false when the meta JSON has no BlockSell field.
        return instance.bottleData[bottle].blockSell;
    }

    // variables for this dialog
    private ulong dialogID;
    /// <summary>
    /// State shared between DisplayDialogSlider, Update and the slider's accept delegate. Only one
    /// slider dialog is tracked at a time.
    /// </summary>
    private int dialogCurrentVal;
    private string dialogSymbol;
    private Bottle dialogBottle;
    private BottleType dialogBottleType;
    
    /// <summary>
    /// Opens a slider dialog that starts at initValue, or at max when none is given, with a minimum
    /// of 1. Its ID is saved so that Update can tell while this dialog is on screen.
    /// </summary>
    private static void DisplayDialogSlider(string title, int max, SimpleDelegate onAccept, BottleType bottleType, Bottle bottle, string symbol = "", int? initValue = null)
    {
        instance.dialogSymbol = symbol;
        instance.dialogBottle = bottle;
        instance.dialogBottleType = bottleType;
        // The body text "0" is replaced on every Update with the slider value and, for some types,
        // the reward it gives.
        instance.dialogID = DialogWindow.AddMessage(title, "0", delegate()
        {
           onAccept();
        }, true, null, new DialogSliderConfig(){ maxValue = max, initialValue = initValue ?? max, minValue = 1});
    }
    
    /**
     *  How much reward will be added by using given bottle quantity.
     */ 
    public static int GetRewardValue(Bottle bottle, int stackSize)
    {
        // Raw reward is count times value. Example: 3 bottles of value 100 give 300.
        int reward = stackSize * GetBottleValue(bottle);

        int overflow = 0;

        switch (bottle)
        {
            case Bottle.PRIMARY_S:
            case Bottle.PRIMARY_M:
            case Bottle.PRIMARY_L:
                // Overflow is the part above the resource limit. With 900 held, a limit of 1000
                // and a raw reward of 300, overflow is 200, so the result is 100.
                overflow = GameData.Player.Primary + reward - GameData.Player.PrimaryLimit;
                break;

            case Bottle.SECONDARY_S:
            case Bottle.SECONDARY_M:
            case Bottle.SECONDARY_L:
                overflow = GameData.Player.Secondary + reward - GameData.Player.SecondaryLimit;
                break;

            case Bottle.ENERGY4:
                // The large energy bottle gives at least the maximum entry count per bottle, so
                // the result rises with LimitManager's maximum.
                reward = Mathf.Max(reward, stackSize * LimitManager.GetMaxEntries());
                break;
        }

        // The result can be 0 or negative when the player is already at or above the limit.
        // OnUseBottleWithAction treats that as nothing to give.
        return overflow > 0 ? reward - overflow : reward;
    }

    /**
     *  If called on empty bottle, just displays an informational window. If there is potions in bottle, asks user
     *  if he really want to use it. After that, reward is displayed.
     *  When displays reward, delegate can be added.
     */
    public static void UseBottleWithAction(Bottle bottle, int stackSize = 1, SimpleDelegate action = null)
    {
        // slip is the largest amount the player may choose. A value above 1 brings up the slider,
        // and the default 1 goes straight to OnUseBottleWithAction.
        int? sliderInitValue = null;
        int slip = 1;
        string symbol = string.Empty;
        string title = string.Empty;
        bool setLockItemInSliderDialog = false;

        if (BottleManager.FindBottleType(bottle) == BottleType.DEV_ITEM)
        {
            title = Translate.Simple("Bottle." + bottle.ToString());
        }

        switch (bottle)
        {
            case Bottle.PRIMARY_S:
            case Bottle.PRIMARY_M:
            case Bottle.PRIMARY_L:
                symbol = "<symbols>P</>";

                // Limits the slider to the bottles that still add resources. Example: a value of
                // 100 with 50 room under the limit gives ceil(0.5) = 1, so no slider. A full store
                // gives 0, which leads to the fail dialog.
                slip = Mathf.CeilToInt(((float) GetRewardValue(bottle, stackSize)) / ((float) GetBottleValue(bottle)));

                title = Translate.Simple("Bottle." + bottle.ToString());
                setLockItemInSliderDialog = true;
                break;
            case Bottle.SECONDARY_S:
            case Bottle.SECONDARY_M:
            case Bottle.SECONDARY_L:
                symbol = "<symbols>S</>";

                slip = Mathf.CeilToInt(((float) GetRewardValue(bottle, stackSize)) / ((float) GetBottleValue(bottle)));

                title = Translate.Simple("Bottle." + bottle.ToString());
                setLockItemInSliderDialog = true;
                break;
            case Bottle.SHIELD_S:
            case Bottle.SHIELD_M:
            case Bottle.SHIELD_L:
                // Shields and energy start the slider at 1, not at the maximum.
                sliderInitValue = 1;
                symbol = "H";
                slip = stackSize;

                title = Translate.Simple("Bottle." + bottle.ToString());
                setLockItemInSliderDialog = true;
                break;
            case Bottle.VIKING:
            case Bottle.SHIELDMAIDEN:
            case Bottle.DESTROYER:
            case Bottle.THIEF:
            case Bottle.BERSERKER:
            case Bottle.VALKYRIE:
            case Bottle.DRAGON:
            case Bottle.WITCH:
            {
                slip = stackSize;
                setLockItemInSliderDialog = true;
                title = Translate.Simple("Bottle.Unit") + " " + Translate.Simple("Unit." + bottle.ToString());
            }
                break;
            
            case Bottle.ENERGY1:
            case Bottle.ENERGY2:
            case Bottle.ENERGY3:
            case Bottle.ENERGY4:
                symbol = "<symbols>+</>";
                slip = stackSize;

                title = Translate.Simple("Bottle." + bottle.ToString());
                sliderInitValue = 1;
                setLockItemInSliderDialog = true;
                break;
            case Bottle.CHEST1:
            case Bottle.CHEST2:
            case Bottle.CHEST3:
                // Chests are limited by the KEY0 stack. Example: 5 chests and 2 keys give 2; no
                // keys give 1.
                slip = Mathf.Min(stackSize, Mathf.Max(1, GetBottleStack(Bottle.KEY0)));
                
                title = Translate.Simple("Bottle." + bottle.ToString());
                sliderInitValue = slip;
                setLockItemInSliderDialog = true;

                break;
            case Bottle.BOX_COMMON:
            case Bottle.BOX_RARE:
            case Bottle.BOX_EPIC:
            case Bottle.BOX_LEGEND:
            {
                slip = stackSize;

                title = Translate.Simple("Bottle." + bottle.ToString());
                sliderInitValue = slip;
                setLockItemInSliderDialog = true;
                break;
            }
        }
        
        // Only the direct path below can get a slip of 0 or less, from a resource already at its
        // limit.
        if (slip > 1)
        {
            DisplayDialogSlider(title, slip, delegate
            {
                // Chests spend KEY0 keys locally, one for each chest chosen on the slider, before
                // the chests are used on the server.
                if (bottle == Bottle.CHEST1 ||
                    bottle == Bottle.CHEST2 ||
                    bottle == Bottle.CHEST3)
                    BottleManager.GameSparks.Remove(Bottle.KEY0, instance.dialogCurrentVal);

                // dialogCurrentVal is the value Update last read from the slider, so Update must
                // have run while the dialog was open.
                UseBottle(bottle, instance.dialogCurrentVal, true, setLockItemInSliderDialog ? CreateLockItem() : null);
                
                if (action != null)
                {
                    action();
                }
            }, GetBottleType(bottle), bottle, symbol, sliderInitValue);
        }
        else
        {
            // The reward check and the per-type dialog live in OnUseBottleWithAction.
            OnUseBottleWithAction(GetBottleType(bottle), bottle, slip, symbol, action);
        }
    }

    public static void Update()
    {
        // Runs only while the tracked slider dialog is the current one, so other dialogs are left
        // alone.
        if (DialogWindow.IsCurrent(instance.dialogID))
        {
            // Saves the slider value for the accept delegate in UseBottleWithAction.
            instance.dialogCurrentVal = DialogWindow.GetLastKnownSliderValue;
            string additional = string.Empty;
            // Only types whose reward has a number show it after the amount, for example 3 - 300
            // with the resource symbol.
            if (instance.dialogBottleType == BottleType.RESOURCE || 
                instance.dialogBottleType == BottleType.SHIELD ||
                instance.dialogBottleType == BottleType.ENERGY
                )
            {
                additional = " - " + GetRewardValue(instance.dialogBottle, instance.dialogCurrentVal) + instance.dialogSymbol;
            }
            DialogWindow.ModifyCurrentBody(instance.dialogCurrentVal + additional);
        }
    }

    public static LockItem CreateLockItem()
    {
        // Lock item shown while a server request runs, with the wait text and a dark overlay at 75
        // percent opacity.
        LockItem li = GlobalLock.Create();
        li.text = Translate.Simple("OneMoment");
        li.shieldColor = new Color(0, 0, 0, 0.75f);
        li.minimalTime = 0f;
        
        return li;
    }

    private static void OnUseBottleWithAction(BottleType bottleType, Bottle bottle, int bottleCount = 1, string symbol = "", SimpleDelegate action = null)
    {
        // For bottles that are not resources the reward is count times value, and the value is at
        // least 1 unless the meta JSON sets Reward to 0 or less.
        int givenResources = GetRewardValue(bottle, bottleCount);
        // Any bottle type is refused when its reward works out to 0 or less, not only resource
        // bottles.
        bool noReward = givenResources <= 0;
        
        // can't use if you don't have the resource to receive
        if (noReward)
        {
            DialogWindow.AddMessage
            (
                Translate.Simple("Dialog.BottleResourceOpenFailTitle"), 
                Translate.Multiline("Dialog.BottleResourceOpenFailBody", "\n"),
                null,
                false,
                null,
                null,
                bottle
            );
        }
        else
        {
            // Each type either confirms and calls UseBottle, or sends the player to a window where
            // the item is applied.
            switch (bottleType)
            {
                case BottleType.DEV_ITEM:
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Multiline("Bottle." + bottle.ToString() + ".Warning", "\n"), delegate()
                    {
                        UseBottle(bottle, 1, true, CreateLockItem());
                    }, true, null, null, bottle);
                    break;
                case BottleType.ARENA_CHEST:
                    UseBottle(bottle, 1, true, CreateLockItem());
                    break;
                case BottleType.META:
                {
                    // Skins, like the XP, talent and evolution items below, need a hero shop
                    // building on the map before a hero can be chosen.
                    if(Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                    {
                        BottleMetaData bmd = BottleManager.ExtractMetaData(bottle);
                        HeroListWindow.OpenAsSelector
                        (
                            (hero, button) => 
                            {
                                // Only heroes whose type matches the skin's left parameter can be
                                // chosen.
                                return (int) hero.HeroType == bmd.ParamLeft;
                            }, 
                            (hero) =>
                            {
                                // Applying the skin a hero already wears only shows a notice and
                                // sends no request.
                                if (hero.SkinMetaData != null && hero.SkinMetaData.IsEqual(bmd))
                                {
                                    DialogWindow.AddTranslatedMessage("SkinEqual.Title", "SkinEqual.Body");
                                    return;
                                }
                                else
                                {
                                    // Only the skin request gets a lock item without the waiting
                                    // snake.
                                    LockItem li = GlobalLock.Create();
                                    li.minimalTime = 0f;
                                    li.showSnake = false;
                                    GS_Events.RequestEvent(GS_Events.ApplySkin, hero.Id, bmd, li);
                                }
                            }
                        );
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                    }
                } break;
                case BottleType.RESOURCE:
                    string additional = "+";
                    additional += givenResources;
                    additional += symbol;

                    DialogWindow.AddMessage (Translate.Simple ("Bottle." + bottle.ToString ()), Translate.Simple ("Bottle.Use") + "\n" + additional, delegate() 
                    {
                        UseBottle (bottle, bottleCount, true, CreateLockItem ());
                    }, true, null, null, bottle);

                    break;
                // Shield reward is shown in hours.
                case BottleType.SHIELD:
                    DialogWindow.AddMessage (Translate.Simple ("Bottle." + bottle.ToString ()), Translate.Simple ("Bottle.Use") + "\n" + givenResources + " " + Translate.Simple("Symbol.Hour"), delegate() 
                    {
                        UseBottle (bottle, bottleCount, true, CreateLockItem ());
                    }, true, null, null, bottle);

                    break;
                case BottleType.SKILL_XP:
                    
                    // The XP bottle is not used here. The chosen hero's window opens on its XP
                    // view, where the item is applied.
                    if (Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                    {
                        HeroListWindow.OpenAsSelector(HeroListWindow.Filter_SkillXP, (hero) => 
                        {
                            HeroWindow.Open(hero.Id, HeroWindow.View.SKILL_XP);
                        });
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                    }
                    break;
                case BottleType.HERO_XP:
                    
                    if (Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                    {
                        HeroListWindow.OpenAsSelector(HeroListWindow.Filter_HeroXP, (hero) => 
                        {
                            HeroWindow.Open(hero.Id, HeroWindow.View.HERO_XP);
                        });
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                    }
                    break;
                case BottleType.TALENT_SWITCHER:
                    if (Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                    {
                        HeroListWindow.OpenAsSelector(HeroListWindow.Filter_None, (hero) =>
                        {
                            HeroWindow.Open(hero.Id, HeroWindow.View.TALENT);
                        });
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                    }
                    break;
                case BottleType.MAGIC:
                    // The first use only opens the magic window. Only a use while that window is
                    // open asks for confirmation, and that is the only confirmation that passes
                    // action on.
                    if (WindowManager.CurrentWindow != WindowType.MAGIC)
                    {
                        WindowManager.OpenWindow(WindowType.MAGIC);
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Bottle.Spell") + " " + Translate.Simple("Magic." + bottle.ToString()), Translate.Simple("Bottle.Use"), delegate()
                        {
                            UseBottle(bottle, bottleCount, true, CreateLockItem(), action);
                        }, true, null, null, bottle);
                    }
                    break;
                    
                case BottleType.UNIT:
                    DialogWindow.AddMessage(Translate.Simple("Bottle.Unit") + " " + Translate.Simple("Unit." + bottle.ToString()), Translate.Simple("Bottle.Use"), delegate()
                    {
                        UseBottle(bottle, bottleCount, true, CreateLockItem());
                    }, true, null, null, bottle);
                    break;
                case BottleType.BUILDING_TIME:
                {
                    BuildingTimeBottleDialog buildingTimeBottleDialog = ElementManager.Get<BuildingTimeBottleDialog>("BuildingTimeBottleDialog");
                    buildingTimeBottleDialog.Show(bottle);
                    break;
                }
                case BottleType.HERO:
                    DialogWindow.AddMessage(Translate.Simple("Bottle.Hero") + " " + Translate.Simple("Hero." + bottle.ToString()), Translate.Simple("Bottle.Use"), delegate() {
                        UseHeroBottle(bottle);
                    }, true, null, null, bottle);
                    break;
                case BottleType.COLLECTABLE:
                    // Substring(2) removes the C_ prefix to get the hero type name.
                    HeroWindow.Open(SpecialMath.ToEnum<HeroType>(bottle.ToString().Substring(2)), HeroWindow.View.MAIN, true);
                break;
                case BottleType.CHEST:
                {
                    // Chests are opened with KEY0; the chest's own matching key is not used here.
                    Bottle reqKey = Bottle.KEY0;
                    if(BottleManager.BottleInStack(reqKey))
                    {
                        // Compares the slot count plus this bottle's reward value against unlocked
                        // slots. If it is higher, BuySlot is offered for the difference, and this
                        // method runs again once the purchase finishes.
                        int exceedCount = BottleManager.Count + givenResources;
                        if(exceedCount > BottleManager.UnlockedSlots)
                        {
                            BottleManager.BuySlot(delegate {OnUseBottleWithAction(bottleType, bottle, bottleCount, symbol, action);}, 
                                exceedCount - BottleManager.UnlockedSlots, WindowType.BOTTLES);
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Multiline("Bottle.ChestInfo", "\n") + "\n" + Translate.Simple("Bottle."+reqKey.ToString()), delegate()
                            {
                               // The keys are removed only locally, and the chests are consumed on
                               // the server.
                               UseBottle(reqKey, bottleCount, false);
                               UseBottle(bottle, bottleCount, true, CreateLockItem());
                           }, true, null, null, bottle);
                        }
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Multiline("Bottle.NeedKey", "\n") + "\n" + Translate.Simple("Bottle."+reqKey.ToString()), null, false, null, null, reqKey);
                    }
                    break;
                    
                }
                case BottleType.KEY:
                    // Numbered keys name their chest through GetRelatedChest. KEY0 has its own
                    // text.
                    if (bottle != Bottle.KEY0)
                    {
                        DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Simple("Bottle.KeyInfo") + "\n" + Translate.Simple("Bottle."+GetRelatedChest(bottle).ToString()), null, false, null, null, bottle);
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Bottle.KEY0"), Translate.Simple("Dialog.KEY0Body"), null, false, null, null, bottle);
                    }
                    break;
                case BottleType.ENERGY:
                    int entries = GetBottleValue(bottle);
                    // Same minimum as GetRewardValue, so the number of entries shown matches what
                    // the large bottle gives.
                    if (bottle == Bottle.ENERGY4)
                    {
                        entries = Mathf.Max(entries, LimitManager.GetMaxEntries());
                    }
                    
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.WithParams("Bottle.EnergyInfo", entries), delegate()
                    {
                        UseBottle(bottle, bottleCount, true, CreateLockItem());
                    }, true, null, null, bottle);
                    break;
                    
                case BottleType.BOX:
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Simple("Bottle.BoxInfo"), delegate()
                    {
                        UseBottle(bottle, bottleCount, true, CreateLockItem());
                    }, true, null, null, bottle);
                    break;

                case BottleType.HERO_SLOT:
                {
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Simple("Bottle.Use"), delegate()
                    {
                        // The slot limit is checked when the player confirms, so a full hero
                        // roster gives a notice and nothing is consumed.
                        if (GameData.HeroSlots < GameData.HeroSlotsMax)
                        {
                            for (int i = 0; i < bottleCount; i++)
                            {
                                BottleManager.RemoveBottle (bottle);
                            }
                            UseBottle (bottle, bottleCount, true);
                            GameData.AddHeroSlot();
                            
                            if (action != null)
                            {
                                action();
                            }
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("Dialog.MaxHeroSlotTitle"), Translate.Simple("Dialog.MaxHeroSlotBody"));
                        }
                    }, true, null, null, bottle);
                    break;
                }

                case BottleType.ITEM_SLOT:
                {
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Simple("Bottle.Use"), delegate()
                    {
                        // The extra slot is added locally before the server is asked to consume
                        // the bottle.
                        BottleManager.GameSparks.AddSlots(1);
                        UseBottle(bottle, bottleCount, true, CreateLockItem());
                    }, true, null, null, bottle);
                    break;
                }
                case BottleType.EVO_ITEMS:
                {
                    // Each evolution item has its own route. The ultra stone is the only one
                    // consumed from here, and the others open hero or crafting windows.
                    if (bottle == Bottle.ULTRA_STONE)
                    {
                        HeroListWindow.OpenAsSelector(HeroListWindow.Filter_UltraStone, (hero) =>
                        {
                            DialogWindow.AddMessage(Translate.Simple("UltraStone.Use.Title"), Translate.Simple("UltraStone.Use.Body"), delegate()
                            {
                                LockItem li = GlobalLock.Create();
                                li.minimalTime = 0f;

                                SimpleDelegate onSuccess = () =>
                                {
                                    // These steps run only after the server reports success. The
                                    // stone is removed locally, the hero's level cap is raised,
                                    // and an animation is played.
                                    BottleManager.GameSparks.Remove(Bottle.ULTRA_STONE, 1);

                                    hero.MaxLevel = 200;

                                    GameObject skinAnimation = Object.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/SkinChangeAnimation")) as GameObject;
                                    // The prefab is placed at z -22.
                                    skinAnimation.transform.localPosition = new Vector3(0f, 0f, -22f);
                                    skinAnimation.GetComponent<SkinChangeAnimation>().RunAsUltraStone(hero.HeroType, hero.SkinMetaData);
                                };
                                GS_Events.RequestEvent(GS_Events.UseUltraStone, li, onSuccess, hero.Id);
                                
                            }, true);
                            
                        });
                    }
                    else if(bottle == Bottle.SILVER_STONE)
                    {
                        if(Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                        {
                            HeroListWindow.OpenAsSelector(HeroListWindow.Filter_SilverStone, (hero) =>
                            {
                                HeroWindow.Open(hero.Id, HeroWindow.View.ATTRIBUTES);
                            });
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                        }
                    }
                    else if(bottle == Bottle.SILVER_DUST)
                    {
                        if(Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                        {
                            HeroListWindow.OpenAsSelector(HeroListWindow.Filter_SilverDust, (hero) =>
                            {
                                HeroWindow.Open(hero.Id, HeroWindow.View.ATTRIBUTES);
                            });
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                        }
                    }
                    else if(bottle == Bottle.EVO_DUST)
                    {
                        ItemCraftingWindow.OpenAtCategory(ItemCraftingWindow.RecipeCategory.EVO);
                    }
                    else if(bottle == Bottle.EVO_STONE)
                    {
                        if(Map.GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE.HERO_SHOP) > 0)
                        {
                            HeroListWindow.OpenAsSelector(HeroListWindow.Filter_Evo, (hero) =>
                            {
                                HeroWindow.Open(hero.Id, HeroWindow.View.EVO_STONES);
                            });
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("NoHeroShopTitle"), Translate.Multiline("NoHeroShop", "\n"), null, false, null, null, bottle);
                        }
                    }
                break;
                }
                case BottleType.RANDOM_HERO:
                {
                    // Uses the same slot check as chests, then opens the buy dialog for the
                    // difference, and reruns this method once the slots are bought.
                    int exceedCount = BottleManager.Count + 1; // we need a spot for the new hero
                    if(exceedCount > BottleManager.UnlockedSlots)
                    {
                        BottleManager.BuySlot(delegate {OnUseBottleWithAction(bottleType, bottle, bottleCount, symbol, action);}, 
                            exceedCount - BottleManager.UnlockedSlots, WindowType.BOTTLES);
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), 
                            Translate.Var("Bottle.UseRandomHero", Translate.Simple("Bottle." + bottle.ToString())), delegate()
                        {
                            UseBottle(bottle, bottleCount, true, CreateLockItem());
                        }, true, null, null, bottle);
                    }

                    break;
                    
                }
                case BottleType.OTHER:
                    // Bottles with no type of their own confirm with their reward number and are
                    // consumed without a lock item.
                    DialogWindow.AddMessage(Translate.Simple("Bottle." + bottle.ToString()), Translate.Simple("Bottle.Use") + "\n" + givenResources, delegate() 
                    {
                        UseBottle (bottle, bottleCount, true);
                    }, true, null, null, bottle);
                    break;

            }
        }
    }
    
    private static Bottle GetRelatedKey(Bottle bottle)
    {
        // Maps each chest to its numbered key. Any other bottle gets KEY1.
        switch (bottle)
        {
            case Bottle.CHEST1:
                return Bottle.KEY1;
            case Bottle.CHEST2:
                return Bottle.KEY2;
            case Bottle.CHEST3:
                return Bottle.KEY3;
            default:
                return Bottle.KEY1;
                
        }
    }
    
    private static Bottle GetRelatedChest(Bottle bottle)
    {
        // Maps each numbered key to its chest. Any other bottle, KEY0 included, gets CHEST1.
        switch (bottle)
        {
            case Bottle.KEY1:
                return Bottle.CHEST1;
            case Bottle.KEY2:
                return Bottle.CHEST2;
            case Bottle.KEY3:
                return Bottle.CHEST3;
            default:
                return Bottle.CHEST1;
                
        }
    }

    public static bool CheckIfHeroCountIsFull()
    {
        // Free hero slots are slots minus heroes, without counting the invader hero. Example: 5
        // slots with 6 heroes, one of them the invader, gives 0, so the roster is full.
        return (GameData.HeroSlots - (HeroManager.DictionaryOfHeroes.Count - (InvadersManager.Instance.InvaderHero == null ? 0 : 1))) <= 0;
    }


    
    public static bool CheckIfCanBuySlots()
    {
        // True while more hero slots can still be added, below GameData's maximum.
        return GameData.HeroSlots < GameData.HeroSlotsMax;
    }

    private static void UseHeroBottle(Bottle bottle)
    {
        // Hero bottles are used one at a time.
        UseBottle(bottle, 1, true, CreateLockItem());
    }

    public static BottleType FindBottleType(Bottle bottle)
    {
        // Fixed classification from the enum alone, usable before LoadMeta. LoadMeta copies it
        // into bottleData.type.
        if (BottleManager.IsMeta(bottle))
        {
            return BottleType.META;
        }

        switch (bottle)
        {
            // Any bottle not listed below falls back to OTHER, which OnUseBottleWithAction
            // confirms as a generic item.
            default:
                return BottleType.OTHER;
            case Bottle.NONE:
                return BottleType.NONE;
            case Bottle.ARENA_CHEST_S1:
                return BottleType.ARENA_CHEST;
            case Bottle.PRIMARY_S:
            case Bottle.PRIMARY_M:
            case Bottle.PRIMARY_L:
                return BottleType.RESOURCE;
            case Bottle.SECONDARY_S:
            case Bottle.SECONDARY_M:
            case Bottle.SECONDARY_L:
                return BottleType.RESOURCE;
            case Bottle.HERO_XP_S:
            case Bottle.HERO_XP_M:
            case Bottle.HERO_XP_L:
            case Bottle.HERO_XP_XL:
                return BottleType.HERO_XP;
            case Bottle.SKILL_XP_S:
            case Bottle.SKILL_XP_M:
            case Bottle.SKILL_XP_L:
            case Bottle.SKILL_XP_XL:
                return BottleType.SKILL_XP;
            case Bottle.SHIELD_S:
            case Bottle.SHIELD_M:
            case Bottle.SHIELD_L:
                return BottleType.SHIELD;
            case Bottle.BALLISTA:
            case Bottle.HEALING:
            case Bottle.DISPEL:
            case Bottle.GUARDIAN:
            case Bottle.FREEZE:
            case Bottle.RAGE:
            case Bottle.BANNER:
                return BottleType.MAGIC;
            case Bottle.VIKING:
            case Bottle.SHIELDMAIDEN:
            case Bottle.DESTROYER:
            case Bottle.THIEF:
            case Bottle.BERSERKER:
            case Bottle.VALKYRIE:
            case Bottle.DRAGON:
            case Bottle.WITCH:
                return BottleType.UNIT;
            case Bottle.BUILDING_TIME:
            case Bottle.BUILDING_TIME_S:
            case Bottle.BUILDING_TIME_M:
            case Bottle.BUILDING_TIME_L:
                return BottleType.BUILDING_TIME;
            case Bottle.TALENT_SWITCHER:
                return BottleType.TALENT_SWITCHER;
            case Bottle.DOMINATOR:
            case Bottle.SORCERER:
            case Bottle.FIREARCHER:
            case Bottle.BIGGY:
            case Bottle.DARKANGEL:
            case Bottle.FORSETI:
            case Bottle.KVASIR:
            case Bottle.MAGNI:
            case Bottle.DRUID:
            case Bottle.FROSTARCHER:
            case Bottle.EXECUTOR:
            case Bottle.MYSTIC:
            case Bottle.BRUNHILD:
            case Bottle.UNDEAD:
            case Bottle.FREYA:
            case Bottle.HEL:
            case Bottle.URD:
            case Bottle.IGNIS:
            case Bottle.RAGNAR:
            case Bottle.LOKI:
            case Bottle.THOR:
            case Bottle.TYR:
            case Bottle.DELLING:
            case Bottle.ODIN:
                return BottleType.HERO;
            case Bottle.KEY1:
            case Bottle.KEY2:
            case Bottle.KEY3:
            case Bottle.KEY0:
                return BottleType.KEY;
            case Bottle.ENERGY1:
            case Bottle.ENERGY2:
            case Bottle.ENERGY3:
            case Bottle.ENERGY4:
                return BottleType.ENERGY;
            case Bottle.CHEST1:
            case Bottle.CHEST2:
            case Bottle.CHEST3:
                return BottleType.CHEST;
            case Bottle.HERO_SLOT:
                return BottleType.HERO_SLOT;
            case Bottle.ITEM_SLOT:
                return BottleType.ITEM_SLOT;
            case Bottle.C_KVASIR:
            case Bottle.C_DOMINATOR:
            case Bottle.C_SORCERER:
            case Bottle.C_FIREARCHER:
            case Bottle.C_BIGGY:
            case Bottle.C_DARKANGEL:
            case Bottle.C_FORSETI:
            case Bottle.C_MAGNI:
            case Bottle.C_DRUID:
            case Bottle.C_FROSTARCHER:
            case Bottle.C_EXECUTOR:
            case Bottle.C_MYSTIC:
            case Bottle.C_BRUNHILD:
            case Bottle.C_UNDEAD:
            case Bottle.C_FREYA:
            case Bottle.C_HEL:
            case Bottle.C_URD:
            case Bottle.C_IGNIS:
            case Bottle.C_RAGNAR:
            case Bottle.C_LOKI:
            case Bottle.C_THOR:
            case Bottle.C_TYR:
            case Bottle.C_DELLING:
            case Bottle.C_ODIN:
                return BottleType.COLLECTABLE;
            case Bottle.EVO_DUST:
            case Bottle.EVO_STONE:
            case Bottle.SILVER_DUST:
            case Bottle.SILVER_STONE:
            case Bottle.ULTRA_STONE:
                return BottleType.EVO_ITEMS;
            case Bottle.HERO_COMMON:
            case Bottle.HERO_RARE:
            case Bottle.HERO_EPIC:
            case Bottle.HERO_LEGEND:
                return BottleType.RANDOM_HERO;
            case Bottle.BOX_COMMON:
            case Bottle.BOX_RARE:
            case Bottle.BOX_EPIC:
            case Bottle.BOX_LEGEND:
                return BottleType.BOX;
            case Bottle.DEV_DELETE:
                return BottleType.DEV_ITEM;
        }
    }

    public static void SellBottle(Bottle t_Bottle, int t_n_Count) {

        // The sale goes to the server under a lock screen. This method does not change the local
        // stack.
        LockItem li = CreateLockItem();

        GS_Events.RequestEvent(GS_Events.BottleSell, t_Bottle, t_n_Count, li);
    }

    /*
     * Returns short description to show when you're hovering above a bottle in BottleButtonScript.cs.
     */
    public static string GetBottleShortDescription(Bottle bottle)
    {
        // Short tooltip text. Types without a defined text return null, and so do unknown
        // evolution items, so callers must handle null.
        BottleType bottleType = FindBottleType(bottle);

        switch (bottleType)
        {
            case BottleType.HERO_XP:
                return "+" + SpecialIcons.GetExperience(GetBottleValue(bottle));
            case BottleType.SKILL_XP:
                return "+" + SpecialIcons.GetSkill(GetBottleValue(bottle));
            case BottleType.ENERGY:
                int value = GetBottleValue(bottle);
                if (bottle == Bottle.ENERGY4)
                {
                    value = Mathf.Max(value, LimitManager.GetMaxEntries());
                }
                return "+" + SpecialIcons.GetEnergy(value);
            case BottleType.RESOURCE:
                // Resource bottles are split by name prefix into primary and secondary icons.
                if (bottle.ToString().StartsWith("PRIMARY"))
                    return "+" + SpecialIcons.GetPrimary(GetBottleValue(bottle));
                else
                    return "+" + SpecialIcons.GetSecondary(GetBottleValue(bottle));
            case BottleType.BUILDING_TIME:
                return Translate.Simple("TooltipInfo.BuildingTime");
            case BottleType.TALENT_SWITCHER:
                return Translate.Simple("TooltipInfo.TalentSwitch");
            case BottleType.COLLECTABLE:
                return Translate.Simple("TooltipInfo.HeroStones");
            case BottleType.BOX:
                return Translate.Simple("TooltipInfo.Boxes");
            case BottleType.ARENA_CHEST:
                return Translate.Simple("TooltipInfo.Bucket");
            case BottleType.EVO_ITEMS:
                if(bottle == Bottle.SILVER_DUST || bottle == Bottle.SILVER_STONE)
                {
                    return Translate.Simple("TooltipInfo.AttributeUpgrade");
                }
                else if(bottle == Bottle.EVO_DUST)
                {
                    return Translate.Simple("TooltipInfo.EvoDust");
                }
                else if(bottle == Bottle.EVO_STONE)
                {
                    return Translate.Simple("TooltipInfo.EvoStone");
                }
                else if(bottle == Bottle.ULTRA_STONE)
                {
                    return Translate.Simple("TooltipInfo.UltraStone");
                }                
                return null;
            default:
                return null;
        }
    }

    public static string GetBottleDescription(Bottle bottle, BottleType bottleType)
    {
        // Holds a single empty parameter by default, so description keys without placeholders
        // still get one argument.
        string[] stringParams = { "" };
        string desKeyAppendix = "";

        switch (bottleType)
        {
            case BottleType.COLLECTABLE:
                var creationData = Hero.RarityUpgradeAllData.FindCreationData(bottle);
                stringParams[0] = creationData.Stones.ToString();
                break;
            case BottleType.HERO_XP:
                stringParams[0] = SpecialIcons.GetExperience(GetBottleValue(bottle));
                break;
            case BottleType.SKILL_XP:
                stringParams[0] = SpecialIcons.GetSkill(GetBottleValue(bottle));
                break;
            case BottleType.ENERGY:
                int value = GetBottleValue(bottle);
                if (bottle == Bottle.ENERGY4)
                {
                    value = Mathf.Max(value, LimitManager.GetMaxEntries());
                }
                stringParams[0] = SpecialIcons.GetEnergy(value);
                break;
            case BottleType.RESOURCE:
                if (bottle.ToString().StartsWith("PRIMARY"))
                    stringParams[0] = SpecialIcons.GetPrimary(GetBottleValue(bottle));
                else
                    stringParams[0] = SpecialIcons.GetSecondary(GetBottleValue(bottle));
                break;
            case BottleType.BUILDING_TIME:
                // The plain building-time bottle shows its value as a percent, and the sized ones
                // as a formatted amount.
                if (bottle == Bottle.BUILDING_TIME)
                {
                    stringParams[0] = GetBottleValue(bottle) + "%";
                } 
                else
                {
                    stringParams[0] = SpecialMath.FormatNoZeros(GetBottleValue(bottle));
                } 
                break;
            case BottleType.SHIELD:
                stringParams[0] = GetBottleValue(bottle) + "h";
                break;
            case BottleType.EVO_ITEMS:
                // Evolution items use a key per bottle, for example
                // DescribeBottle.EVO_ITEMS.EVO_DUST. The ultra stone keeps the single empty
                // parameter.
                desKeyAppendix = "." + bottle.ToString();
                if (bottle == Bottle.ULTRA_STONE)
                {

                }
                else if(bottle == Bottle.EVO_DUST)
                {
                    // The dust descriptions get the amount 100 plus the names of the dust and the
                    // stone it relates to.
                    stringParams = new string[] { 100.ToString(), GetBottleName(Bottle.EVO_DUST), GetBottleName(Bottle.EVO_STONE) };
                }
                else if(bottle == Bottle.SILVER_DUST)
                {
                    stringParams = new string[] { 100.ToString(), GetBottleName(Bottle.SILVER_DUST), GetBottleName(Bottle.SILVER_STONE) };
                }
                break;
            case BottleType.META:
                BottleMetaData metaData = BottleManager.ExtractMetaData(bottle);
                // Meta bottles add the meta type to the key. Skins pass the translated hero name.
                desKeyAppendix = "." + metaData.MetaType;
                switch (metaData.MetaType)
                {
                    case BottleMetaType.SKIN:
                        stringParams[0] = Translate.Simple("Hero." + ((HeroType) metaData.ParamLeft).ToString());
                        break;
                }
                break;
        }

        // The key is built from the type enum name, for example DescribeBottle.SHIELD, plus any
        // suffix chosen above.
        return Translate.WithParams("DescribeBottle." + bottleType + desKeyAppendix, stringParams);
    }

    #region Gamesparks implementation

    /// <summary>
    /// Holds only static methods that apply server data and server results to the shared instance.
    /// </summary>
    public struct GameSparks
    {
        public static void Add(string bottle)
        {
            Add(BottleManager.ParseBottle(bottle));
        }
        
        public static void Add(Bottle bottle, int number = 1)
        {
            // NONE and LOCKED are display markers and never enter the stack.
            if (bottle != Bottle.NONE &&
                bottle != Bottle.LOCKED)
            {
                if (BottleManager.instance.bottles.ContainsKey(bottle))
                {
                    BottleManager.instance.bottles[bottle] += number;
                }
                else
                {
                    BottleManager.instance.bottles.Add(bottle, number);
                }

                BottleManager.instance.refreshGui = true;
                AnalyticsManager.LogBottleGain(bottle.ToString());
            }

            // The type is found for the bottle whether or not it was stacked, and it decides
            // whether the hero shop marker is refreshed and which new list receives the bottle.
            BottleType type = BottleManager.FindBottleType(bottle);

            if (Main.gameplayType == GameplayType.Village &&
                type == BottleType.COLLECTABLE)
            {
                HeroShop.RefreshMarker();
            }

            if (type == BottleType.COLLECTABLE)
            {
                // The badge flag is not raised while a bottle window is open, but the bottle is
                // still added to the new set below.
                if (WindowManager.CurrentWindow != WindowType.BOTTLES && 
                    WindowManager.CurrentWindow != WindowType.TRANSFORM_COLLECTABLES)
                {
                    BottleManager.NewStoneFlag = true;
                }

                if(!BottleManager.instance.newStones.Contains(bottle))
                    BottleManager.instance.newStones.Add(bottle);
            }
            else
            {
                if (WindowManager.CurrentWindow != WindowType.BOTTLES && 
                    WindowManager.CurrentWindow != WindowType.TRANSFORM_COLLECTABLES)
                {
                    BottleManager.NewItemFlag = true;
                }

                if(!BottleManager.instance.newItems.Contains(bottle))
                    BottleManager.instance.newItems.Add(bottle);
            }

            BottleManager.CheckAndSetNewItemVillageIcon();
        }
        
        public static void Remove(Bottle bottle, int count = 1)
        {
            // Removing a bottle that is not stacked changes nothing. A positive count also logs a
            // warning.
            if (!BottleManager.instance.bottles.ContainsKey(bottle))
            {
                if (count > 0)
                {
                    Debug.LogWarning("Suspicious activity. Attempt to client-side remove bottle that doesn't exist.");
                }
                return;
            }

            // Counts can drop below zero here, and the entry is then removed, so a missing key and
            // a zero count behave alike.
            BottleManager.instance.bottles[bottle] -= count;
            if (BottleManager.instance.bottles[bottle] <= 0)
            {
                BottleManager.instance.bottles.Remove(bottle);
            }

            BottleManager.instance.refreshGui = true;
            if (Main.gameplayType == GameplayType.Village &&
                BottleManager.FindBottleType(bottle) == BottleType.COLLECTABLE)
            {
                HeroShop.RefreshMarker();
            }
        }
        
        public static void Clear()
        {
            // Clears the stacks only. Unlocked slots, loaded data and the new sets stay.
            BottleManager.instance.bottles.Clear();
            BottleManager.instance.refreshGui = true;

            if (Main.gameplayType == GameplayType.Village)
            {
                HeroShop.RefreshMarker();
            }
        }
        
        public static void LoadMeta(IDictionary<string, object> json)
        {
            // Rebuilds the data from scratch. Only enum names that appear as keys in the JSON get
            // an entry.
            BottleManager.instance.bottleData.Clear();

            Bottle[] values = (Bottle[])System.Enum.GetValues(typeof(Bottle));
            foreach (Bottle val in values)
            {
                string bottleStr = val.ToString();

                // Each entry is an object with optional Cost, Sell, BlockSell, Reward and Rarity
                // fields.
                if (json.ContainsKey(bottleStr))
                {
                    BottleData data = new BottleData();
                    // The type is always taken from FindBottleType, never from the JSON.
                    data.type = FindBottleType(val);
                    if (((IDictionary<string, object>)json[bottleStr]).ContainsKey("Cost"))
                    {
                        data.cost = SpecialMath.ToInt(((IDictionary<string, object>)json[bottleStr])["Cost"]);
                    }
                    if (((IDictionary<string, object>)json[bottleStr]).ContainsKey("Sell"))
                    {
                        data.sell = SpecialMath.ToInt(((IDictionary<string, object>)json[bottleStr])["Sell"]);
                    }
                    else
                    {
                        // A missing Sell field means a price of 1, while a missing Cost leaves 0
                        // and a missing Reward keeps the default value 1.
                        data.sell = 1;
                    }
                    
                    if (((IDictionary<string, object>)json[bottleStr]).ContainsKey("BlockSell"))
                    {
                        data.blockSell = SpecialMath.ToBool(((IDictionary<string, object>)json[bottleStr])["BlockSell"]);
                    }
                    else
                    {
                        data.blockSell = false;
                    }
                    if (((IDictionary<string, object>)json[bottleStr]).ContainsKey("Reward"))
                    {
                        data.value = SpecialMath.ToInt(((IDictionary<string, object>)json[bottleStr])["Reward"]);
                    }
                    // An explicit Rarity wins. Heroes and collectables without one take their
                    // hero's configured rarity.
                    if (((IDictionary<string, object>)json[bottleStr]).ContainsKey("Rarity"))
                    {
                        data.rarity = SpecialMath.ToEnum<BottleRarity>(((IDictionary<string, object>)json[bottleStr])["Rarity"]);
                    }
                    else if (data.type == BottleType.HERO || data.type == BottleType.COLLECTABLE)
                    {
                        string convertedBottleStr = val.ToString();
                        if (data.type == BottleType.COLLECTABLE)
                        {
                            // Collectable names start with C_, which is removed to get the hero
                            // type name for HeroConfig.
                            convertedBottleStr = convertedBottleStr.Substring(2);
                        }

                        // Hero rarities map one-to-one to bottle rarities. Any other rarity leaves
                        // DEFAULT.
                        switch (HeroConfig.Get(SpecialMath.ToEnum<HeroType>(convertedBottleStr)).rarity)
                        {
                            case Rarity.COMMON:
                                data.rarity = BottleRarity.COMMON;
                                break;
                            case Rarity.RARE:
                                data.rarity = BottleRarity.RARE;
                                break;
                            case Rarity.EPIC:
                                data.rarity = BottleRarity.EPIC;
                                break;
                            case Rarity.LEGEND:
                                data.rarity = BottleRarity.LEGEND;
                                break;
                        }
                    }
                    
                    BottleManager.instance.bottleData.Add(val, data);
                }
            }

            // AMBER is always added with default data after the loop. Add throws if the JSON
            // already created an AMBER entry.
            BottleManager.instance.bottleData.Add(Bottle.AMBER, new BottleData());
        }

        public static void LoadBottles(IDictionary<string, object> json, int limit)
        {
            // Sets the slot limit and replaces every stack with the server snapshot.
            BottleManager.instance.unlockedSlots = limit;
            BottleManager.instance.bottles.Clear();

            foreach (KeyValuePair<string, object> pair in json)
            {
                int count = SpecialMath.ToInt(pair.Value);
                // Entries whose count is zero or less are skipped, so a stored stack always holds
                // at least one item after loading.
                if (count > 0)
                {
                    // Keys are parsed with ParseBottle, so META:... keys become packed meta
                    // values.
                    BottleManager.instance.bottles.Add(BottleManager.ParseBottle(pair.Key), count);
                }
            }

            BottleManager.instance.refreshGui = true;

            if (Main.gameplayType == GameplayType.Village)
            {
                HeroShop.RefreshMarker();
            }
        }
        
        public static void AddSlots(int howMany)
        {
            // No upper limit is checked here. The refresh flag makes the GUI redraw the new slots.
            BottleManager.instance.unlockedSlots += howMany;
            BottleManager.instance.refreshGui = true;
        }
    }

    #endregion

    #region NewItemsAndStones
    /// <summary>
    /// Clears the local new set, tells the server, and hides the village icon if no new stones
    /// remain.
    /// </summary>
    public static void ClearNewItemList()
    {
        instance.newItems.Clear();
        GS_Events.RequestEvent(GS_Events.ClearNewItems);
        CheckAndSetNewItemVillageIcon();
    }

    /// <summary>
    /// Same as ClearNewItemList, but for the set of collectable stones.
    /// </summary>
    public static void ClearNewStonesList()
    {
        instance.newStones.Clear();
        GS_Events.RequestEvent(GS_Events.ClearNewStones);
        CheckAndSetNewItemVillageIcon();
    }

    public static bool ContainsNewItem(Bottle bottle)
    {
        return instance.newItems.Contains(bottle);
    }

    public static bool ContainsNewStone(Bottle bottle)
    {
        return instance.newStones.Contains(bottle);
    }

    public static int NewItemsCount()
    {
        return instance.newItems.Count;
    }

    public static int NewStonesCount()
    {
        return instance.newStones.Count;
    }

    /// <summary>
    /// Replaces the new set from a server list of bottle strings and resets the badge flag, so a
    /// fresh load shows no new-item badge until Add raises it.
    /// </summary>
    public static void LoadNewItems(List<object> list)
    {
        instance.newItems.Clear();
        // Duplicate strings in the list end up as one entry in the set.
        instance.newItemFlag = false;
        foreach(object bottle in list)
        {
            instance.newItems.Add(ParseBottle(bottle));
        }
    }

    public static void LoadNewStones(List<object> list)
    {
        instance.newStones.Clear();
        instance.newStoneFlag = false;
        foreach(object bottle in list)
        {
            instance.newStones.Add(ParseBottle(bottle));
        }
    }

    /// <summary>
    /// Data for one bottle type, built by LoadMeta and read through the getters above.
    /// </summary>
    private class BottleData
    {
        public int cost;
        public int sell;
        public bool blockSell;
        /// <summary>
        /// The reward value defaults to 1, so bottles without a Reward field still give a positive
        /// reward in GetRewardValue.
        /// </summary>
        public int value = 1;
        public BottleRarity rarity = BottleRarity.DEFAULT;
        public BottleType type = BottleType.NONE;
    }
    /// <summary>
    /// Shows the combined village icon while either new set has entries, and the stones icon only
    /// while there are new stones. Elements that are not present are skipped.
    /// </summary>
    public static void CheckAndSetNewItemVillageIcon()
    {
        Element el = ElementManager.GetIfContains("NewStonesAndItems");

        if (el != null)
            el.GetGameObject.SetActive(NewStonesCount() > 0 || NewItemsCount() > 0);

        Element el2 = ElementManager.GetIfContains("NewStones");

        if (el2 != null)
            el2.GetGameObject.SetActive(NewStonesCount() > 0);
    }

    #endregion
}
