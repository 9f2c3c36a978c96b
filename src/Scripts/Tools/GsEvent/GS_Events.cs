/*
 * Sends GameSparks log-event requests and turns each response's GSData into game state and UI
 * updates: hero platforms, heroes, spells, resources, rewards, shields and guild data. Each public
 * request method reads its inputs with GetParam by index and builds a request. It then stores a
 * lambda in instance.lastCallback and sends the request with that same lambda. Each callback first
 * runs the response through OnReceive and touches nothing unless noErrors is set. Some callbacks
 * also require success to be non-null. The private loaders (LoadMagic, RebuyDefSpells,
 * LoadGuildUpgrades) are called from the load callbacks and write into shared static holders such
 * as GameData, Main and ElementManager.
 */
#define AGLDEBUG_ENABLED

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GS_Events
{
    #region RequestMethods

    /// <summary>
    /// Loads a Valhalla level, whose index is taken from parameter 0 and sent as LEVEL. On success
    /// it rebuilds the hero platforms, loads guild points, upgrades, heroes, magic shop level and
    /// spells, and then closes the loading state.
    /// </summary>
    public static void ValhallaLoad()
    {
        LogEventRequest_Manual req = new LogEventRequest_Manual("VALHALLA_LOAD");
        req.SetInt("LEVEL", GetParam<int>(0));

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors)
            {
                // Seven platforms with fixed coordinates; the array order is the building ID order
                // assigned below.
                HeroPlatform[] HPS = {
                                         new HeroPlatform(20, 19, 20), //Central
				                         new HeroPlatform(17, 19, 17), //West
				                         new HeroPlatform(20, 22, 17), //South
				                         new HeroPlatform(20, 16, 17), //North
				                         new HeroPlatform(23, 19, 17), //East
				                         new HeroPlatform(17, 16, 15), //N-W
				                         new HeroPlatform(23, 22, 15), //S-E
			                         };

                // GS_BuildingID equals the array index, so Central gets 0, West 1, South 2, North
                // 3, East 4, N-W 5 and S-E 6. Reordering the array changes the IDs.
                for (int i = 0; i < HPS.Length; ++i)
                {
                    HPS[i].LoadBuilding();
                    HPS[i].GS_BuildingID = i;
                }

                LoadGuildPoints(mess.success);
                // true selects the "GuildUpgrades" key and writes into GameData.Player.
                LoadGuildUpgrades(mess.success, true);
                LoadHeroesTextures(mess.success.BaseData);
                // The server time argument is passed as 0 here, unlike HeroesLoad, which passes
                // the response's ServerTime.
                LoadHeroes(mess.success.BaseData, 0L, false, true, false);

                // The shop level must be set before LoadMagic. In Defence gameplay, LoadMagic
                // compares each spell's first unlock level against magicShopLevel, so swapping
                // these two lines would filter the spells with the old level.
                GameData.Magic.magicShopLevel = (int)mess.success.GetInt("MagicShopLvl");
                LoadMagic(mess.success);

                DefenseConditionalScript.Instance.OnLoad();

                // Main.Loading is cleared only after load completion and hiding the sync shield,
                // and only on a successful response. On an error the flag keeps its previous
                // value.
                Main.OnGameLoadCompleted();
                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();

                Main.Loading = false;
                AnalyticsManager.LogBattleStart();
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Same sequence as ValhallaLoad without a LEVEL parameter and without the magic shop level or
    /// spell loading.
    /// </summary>
    public static void ValhallaTutorialLoad()
    {
        LogEventRequest_Manual req = new LogEventRequest_Manual("VALHALLA_TUTORIAL_LOAD");

        instance.lastCallback = (response) =>
        {
            var mess = OnReceive(response);

            if (mess.noErrors)
            {
                HeroPlatform[] HPS = {
                                         new HeroPlatform(20, 19, 20), //Central
				                         new HeroPlatform(17, 19, 17), //West
				                         new HeroPlatform(20, 22, 17), //South
				                         new HeroPlatform(20, 16, 17), //North
				                         new HeroPlatform(23, 19, 17), //East
				                         new HeroPlatform(17, 16, 15), //N-W
				                         new HeroPlatform(23, 22, 15), //S-E
			                         };

                for (int i = 0; i < HPS.Length; ++i)
                {
                    HPS[i].LoadBuilding();
                    HPS[i].GS_BuildingID = i;
                }

                GS_Events.LoadGuildPoints(mess.success);
                GS_Events.LoadGuildUpgrades(mess.success, true);
                GS_Events.LoadHeroesTextures(mess.success.BaseData);
                GS_Events.LoadHeroes(mess.success.BaseData, 0L, false, true, false);
                DefenseConditionalScript.Instance.OnLoad();

                Main.OnGameLoadCompleted();
                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();

                Main.Loading = false;
                AnalyticsManager.LogBattleStart();
            }
        };
        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Reloads heroes using the server time from the response. Parameter 0 decides whether the
    /// pending daily hero entry is removed afterwards.
    /// </summary>
    public static void HeroesLoad()
    {
        LogEventRequest_HEROES_LOAD req = new LogEventRequest_HEROES_LOAD();
        // Read before the callback is created, so the lambda captures the value as it was when the
        // request was built.
        var dailyRemove = GetParam<bool>(0);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors)
            {
                // ServerTime must be in the response, because .Value on an empty nullable throws.
                long serverTime = mess.success.GetLong("ServerTime").Value;
                LoadHeroesTextures(mess.success.BaseData);
                LoadHeroes(mess.success.BaseData, serverTime, false, true, false);

                if (InvadersManager.Instance.InvaderHero != null)
                {
                    // The invader hero, when present, is added under the fixed key -10000, after
                    // the server heroes have been loaded.
                    HeroManager.DictionaryOfHeroes.Add(-10000, InvadersManager.Instance.InvaderHero);
                }

                if (dailyRemove)
                {
                    GameData.RemoveDailyHeroToAdd();
                }
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Reports a finished defense wave with map ID (parameter 0), level (1) and the array of hero
    /// IDs (2). It then shows the XP and bottle rewards the server grants.
    /// </summary>
    public static void DefenseWaveFinish()
    {
        int mapID = GetParam<int>(0);
        int lvl = GetParam<int>(1);
        int[] ids = GetParam<int[]>(2);

        LogEventRequest_DEFENSE_WAVE_FINISH req = new LogEventRequest_DEFENSE_WAVE_FINISH();
        req.Set_ID(mapID);
        req.Set_LVL(lvl);
        req.Set_HEROES(ids.ToList());
        instance.lastCallback = (response) => {
            OnReceiveStruct mess = OnReceive(response);
            
            if (mess.noErrors && mess.success != null) {
                AnalyticsManager.LogValhallaWaveComplete();
                int? xp = mess.success.GetInt("XP");
                Dictionary<Bottle, int> bottlesToGive = new Dictionary<Bottle, int>();
                // "Bottles" is a map from bottle name to count. An entry with value 3 adds that
                // parsed Bottle with count 3. A value that SpecialMath.ToInt cannot read falls
                // back to 0.
                GSData bottleData = (GSData)mess.success.BaseData["Bottles"];
                foreach (KeyValuePair<string, object> _val in bottleData.BaseData)
                {
                    Bottle bottle = BottleManager.ParseBottle(_val.Key.ToString());
                    bottlesToGive.Add(bottle, (int)SpecialMath.ToInt(_val.Value, 0));
                }
                // xp is passed on as a nullable, so a response without "XP" reaches DisplayRewards
                // as null rather than failing here.
                DefenseManager.DisplayRewards(bottlesToGive, xp);
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Runs one blitz battle of a possible chain. The parameters are map ID, lock item, hero IDs,
    /// last-in-chain flag, free-promo flag, and text stored on the lock item. Each response queues
    /// its rewards on the shared BlitzDialog. Only the last one in the chain shows the dialog and
    /// releases the lock.
    /// </summary>
    public static void DefenseBlitz()
    {
        int mapID = GetParam<int>(0);
        LockItem li = GetParam<LockItem>(1);
        List<int> ids = GetParam<List<int>>(2);
        bool lastInChain = GetParam<bool>(3);
        bool promoFirstFree = GetParam<bool>(4);
        li.text = GetParam<string>(5);

        LogEventRequest_Manual req = new LogEventRequest_Manual("DEFENSE_BLITZ");
        // The map ID is sent as a float field named MapID.
        req.SetFloat("MapID", mapID);
        req.SetList("HEROES", ids);
        // The promo flag travels as 1 or 0.
        req.SetInt("PROMO", promoFirstFree ? 1 : 0);
        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors && mess.success != null)
            {
                BlitzDialog dialog = ElementManager.Get<BlitzDialog>("BlitzDialog");
                dialog.AdvanceIterator();
                var xp = mess.success.GetInt("XP");
                // The cast from the nullable throws if the response has no "XP".
                dialog.QueueXP((int)xp);

                Dictionary<Bottle, int> bottlesToGive = new Dictionary<Bottle, int>();
                // Unlike DefenseWaveFinish, "Bottles" here is a list with one name per bottle, so
                // repeats are counted. The list ["A","B","A"] becomes A:2, B:1.
                foreach (var _val in (IEnumerable<object>)mess.success.BaseData["Bottles"])
                {
                    Bottle bottle = BottleManager.ParseBottle(_val.ToString());
                    if (bottlesToGive.ContainsKey(bottle))
                    {
                        bottlesToGive[bottle]++;
                    }
                    else
                    {
                        bottlesToGive.Add(bottle, 1);
                    }
                }

                foreach (var b in bottlesToGive)
                {
                    dialog.QueueItem(b.Key, b.Value);
                    // Each counted bottle is both queued for display and added to
                    // BottleManager.GameSparks immediately, even before the chain ends.
                    BottleManager.GameSparks.Add(b.Key, b.Value);
                }

                // Limits, premium, queue execution, showing and unlocking happen only for the last
                // request. Earlier responses only advance the iterator and queue XP and items.
                if (lastInChain)
                {
                    long serverTime = mess.success.GetLong("ServerTime").Value;
                    LimitManager.Load(mess.success.GetObject("Limits"), serverTime);

                    GameData.LoadPremium((int)mess.success.GetInt("Premium"));
                    dialog.ExecuteQueue();
                    dialog.Show();
                    li.Release();
                }
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Loads another player's village for viewing, with the owner ID taken from parameter 0. It
    /// fills enemy resources, limits, skins, village, heroes and an optional mercenary, then
    /// finishes loading.
    /// </summary>
    public static void VillageView()
    {
        string ownerID = GetParam<string>(0);

        LogEventRequest_VILLAGE_VIEW req = new LogEventRequest_VILLAGE_VIEW();
        req.Set_ID(ownerID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors)
            {
                // Main.IsFake changes only when the key is present; otherwise the previous value
                // stays.
                if (mess.success.ContainsKey("IsFake"))
                {
                    Main.IsFake = (bool)mess.success.GetBoolean("IsFake");
                }

                InvadersManager.Instance.InvaderID = mess.success.GetString("InvID");
                // The nick is set only when an invader ID came back. A missing "InvN" is replaced
                // by an anonymous name derived from the ID. When InvID is null, InvaderNick keeps
                // its previous value.
                if (InvadersManager.Instance.InvaderID != null)
                    InvadersManager.Instance.InvaderNick = mess.success.GetString("InvN") == null ? SpecialMath.GenerateAnonymousName(InvadersManager.Instance.InvaderID) : mess.success.GetString("InvN");

                GameData.LoadEnemyUnitSkins(mess.success);

                GameData.LoadEnemyPrimary((int)mess.success.GetInt("Primary"));
                GameData.LoadEnemySecondary((int)mess.success.GetInt("Secondary"));

                GameData.SetEnemyPrimaryLimit((int)mess.success.GetInt("MaxPrimary"));
                GameData.SetEnemySecondaryLimit((int)mess.success.GetInt("MaxSecondary"));

                LoadVillage(mess.success.BaseData, 0);

                long serverTime = mess.success.GetLong("ServerTime").Value;

                LoadHeroesTextures(mess.success.BaseData);

                // The mercenary is loaded only when the key exists and is non-null. In that case
                // "MercenaryInfo" is read and converted too.
                if (mess.success.ContainsKey("Mercenary") && mess.success.GetObject("Mercenary") != null)
                {
                    MercenaryManager.LoadEnemyMercenary(mess.success.GetObject("Mercenary").CastToDictionary(), serverTime, mess.success.GetObject("MercenaryInfo").CastToDictionary());
                }

                // A fake village gets server time 0 for its heroes. Any other village uses the
                // response's ServerTime.
                LoadHeroes(mess.success.BaseData, Main.IsFake ? 0 : serverTime, false, true);

                ElementManager.Get<TextBoxWidthScript>("View.UserName").SetText(GameData.VillageOwner.Nick);

                Main.OnGameLoadCompleted();
                // The avatar is set only when the response carries "AvKey".
                if (mess.success.ContainsKey("AvKey"))
                    ElementManager.Get("ConditionalLayer.View").GetComponent<ViewConditionalScript>().SetAvatar(mess.success.GetString("AvKey"));
                
                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
                Main.Loading = false;
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Collects from all resource generators at once. The server returns the primary and secondary
    /// totals plus the list of generator IDs affected.
    /// </summary>
    public static void CollectAllResources()
    {
        LogEventRequest_COLLECT_ALL_RESOURCES req = new LogEventRequest_COLLECT_ALL_RESOURCES();

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors && mess.success != null)
            {
                int prim = (int)mess.success.GetInt("PRIMARY");
                int sec = (int)mess.success.GetInt("SECONDARY");

                // The amounts are added locally, logged together and counted towards both
                // achievement totals before any generator is touched.
                GameData.AddPrimary(prim);
                GameData.AddSecondary(sec);

                AnalyticsManager.LogBuildingCollect("Gold_Food", prim, sec);

                AchievementManager.Find(AchievementStructures.AchievementCondition.PRIMARY_TOTAL).AddProgress(prim);
                AchievementManager.Find(AchievementStructures.AchievementCondition.SECONDARY_TOTAL).AddProgress(sec);

                // "USED_ID" holds building IDs in a form whose string parses as an int. Each one
                // must resolve to a ResourceGenerator, or the cast fails.
                IEnumerable<object> cantCollectID = (IEnumerable<object>)mess.success.BaseData["USED_ID"];
                for (int i = 0; i < cantCollectID.Count(); ++i)                
                {
                    ResourceGenerator rg = (ResourceGenerator)Map.FindBuildingByID(int.Parse(cantCollectID.ElementAt(i).ToString()));
                    // Every listed generator runs Collect with true. Generators not in the list
                    // are left unchanged.
                    rg.Collect(true);
                }
                
                // Both collect sounds are played on every successful response, whatever the
                // amounts.
                SoundManager.PlaySound(SoundName.PRIMARY_COLLECT);
                SoundManager.PlaySound(SoundName.SECONDARY_COLLECT);
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Collects one generator. The parameters are its building ID, the generator object and whether
    /// the full-storage speech may be shown.
    /// </summary>
    public static void CollectResourcesID()
    {
        int generatorID = GetParam<int>(0);
        ResourceGenerator resGen = GetParam<ResourceGenerator>(1);
        bool showSpeech = GetParam<bool>(2);

        LogEventRequest_COLLECT_RESOURCES_ID req = new LogEventRequest_COLLECT_RESOURCES_ID();
        req.Set_ID(generatorID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors && mess.success != null)
            {
                int amount = (int)mess.success.GetInt("ADD");
                // Only the exact name of PRIMARY_RESOURCE_GENERATOR counts as primary; any other
                // TYPE is treated as secondary.
                bool primary = mess.success.GetString("TYPE") == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR.ToString();

                if (primary)
                {
                    GameData.AddPrimary(amount);
                    AnalyticsManager.LogBuildingCollect("Gold", amount, null);
                    AchievementManager.Find(AchievementStructures.AchievementCondition.PRIMARY_TOTAL).AddProgress(amount);
                }                    
                else
                {
                    GameData.AddSecondary(amount);
                    AnalyticsManager.LogBuildingCollect("Food", null, amount);
                    AchievementManager.Find(AchievementStructures.AchievementCondition.SECONDARY_TOTAL).AddProgress(amount);
                }

                // A positive amount triggers the generator's collect animation. Zero or less can
                // only lead to the storage hint, and only when showSpeech is set.
                if (amount > 0)
                {
                    ResourceGenerator generator = (ResourceGenerator)Map.FindBuildingByID(generatorID);
                    generator.Collect();
                }
                else if(showSpeech)
                {
                    // The stock is compared after the add above. With an amount of 0, the stock is
                    // unchanged, so the hint shows only when it already equals its limit.
                    if (primary ? GameData.Player.Primary == GameData.Player.PrimaryLimit : GameData.Player.Secondary == GameData.Player.SecondaryLimit)
                    {
                        // Focuses the lowest storage of the matching resource. The first bubble's
                        // delegate selects that building and scrolls the camera to its tile.
                        Building toFocus = Map.FindLowestBuildingByType(primary ? Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE : Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE);
                        if (toFocus == null) Log.Error("GS_Event, CollectResourceID, building to focus is null. Impossible!");
                        else
                        {
                            SpeechBubble.AllowSkip();
                            SpeechBubble.ShowHelper();
                            SpeechBubble.AddBubble(Translate.Simple("Speech.Storage1"), false,
                                delegate()
                                {
                                    Map.SelectBuildingViaCode(toFocus);
                                    DraggableCamera.ScrollCameraToTile((int)toFocus.Position.x, (int)toFocus.Position.y);
                                });

                            // At max upgrade the text is "Speech.Storage2" followed by
                            // "Speech.Storage2A" for primary or "Speech.Storage2B" for secondary.
                            // Otherwise it is "Speech.Storage3".
                            if (toFocus.UpgradeLevel == toFocus.GetMaxUpgradeLevel())
                                SpeechBubble.AddBubble(Translate.Simple("Speech.Storage2") + " " + Translate.Simple("Speech.Storage2" + (primary ? "A" : "B")));
                            else SpeechBubble.AddBubble(Translate.Simple("Speech.Storage3"));
                            SpeechBubble.HideHelper();
                        }
                    }
                }

                // The generator's request lock is cleared only inside the success branch.
                resGen.lockRequest = false;
            }
        };
        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Syncs the server's stored resource amount into generators. The ID is taken from parameter 0,
    /// and -1 means all generators listed in the response.
    /// </summary>
    public static void GeneratorExistResources()
    {
        int generatorID = GetParam<int>(0);

        LogEventRequest_GENERATOR_EXIST_RESOURCES req = new LogEventRequest_GENERATOR_EXIST_RESOURCES();
        req.Set_ID(generatorID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors && mess.success != null)
            {
                if (generatorID != -1)
                {
                    ResourceGenerator resGen = (ResourceGenerator)Map.FindBuildingByID(generatorID);
                    // Single mode only sets the buffer; RefreshResourceGain is called only in the
                    // list branch below.
                    resGen.SetIternalResourceBuffer = (float)mess.success.GetFloat("RESOURCES");
                }
                else
                {
                    // "USED_ID" and "RESOURCES" are parallel lists matched by index. For [4, 9]
                    // with [120.5, 0], generator 4 gets 120.5 and generator 9 gets 0.
                    IEnumerable<object> generatorsIds = (IEnumerable<object>)mess.success.BaseData["USED_ID"];
                    IEnumerable<object> realResources = (IEnumerable<object>)mess.success.BaseData["RESOURCES"];

                    for (int i = 0; i < generatorsIds.Count(); ++i)
                    {
                        ResourceGenerator resGen = (ResourceGenerator)Map.FindBuildingByID(int.Parse(generatorsIds.ElementAt(i).ToString()));
                        resGen.SetIternalResourceBuffer = float.Parse(realResources.ElementAt(i).ToString());
                        resGen.RefreshResourceGain();
                    }
                }
            }
        };

        req.Send(instance.lastCallback);
    }

    /// <summary>
    /// Sends the achievement destroy event with the type from parameter 0. The callback passes the
    /// response through OnReceive and changes no game state here.
    /// </summary>
    public static void AchiDestroy()
    {
        string type = GetParam<string>(0);

        LogEventRequest_ACHI_DESTROY req = new LogEventRequest_ACHI_DESTROY();
        req.Set_Type(type);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);
        };

        req.Send(instance.lastCallback);
    }

    #region loadersMethods

    /// <summary>
    /// Loads spell levels, then decides which spells count as purchased offense and defense spells
    /// from the gameplay mode. In non-defence, non-dungeon play it can also prompt to rebuy defense
    /// spells and register the defenders' spells.
    /// </summary>
    private static void LoadMagic(GSData item)
    {
        GSData magicPurched = item.GetObject("SpellsLevels");
        foreach (var _val in magicPurched.BaseData)
        {
            // Spell names are parsed case-insensitively; a name matching no MAGIC_TYPE makes
            // Enum.Parse throw. A stored level of 0 is loaded as 1.
            MagicManager.MAGIC_TYPE type = (MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), _val.Key, true);
            int level = int.Parse(_val.Value.ToString());
            if (level == 0) level = 1;
            GameData.Magic.Load(type, level);
        }

        // The UI spell manager comes from the Attack layer in Attack play and from the Defense
        // layer in Defence play; in any other mode it is null and spells are not pushed to the UI.
        var attackConditional = Main.gameplayType == GameplayType.Attack ? ElementManager.Get<AttackSpellManager>("ConditionalLayer.Attack") : Main.gameplayType == GameplayType.Defence ? ElementManager.Get<AttackSpellManager>("ConditionalLayer.Defense") : null;

        IEnumerable<object> offenseMagics = null, defenseMagic = null, defenseTimers = null;
        // In Defence play, every type except UNKNOWN whose first level unlocks at or below
        // magicShopLevel is offered. With shop level 2, a spell unlocking at 3 is skipped.
        if (Main.gameplayType == GameplayType.Defence)
        {
            List<object> temp = new List<object>();
            foreach (MagicManager.MAGIC_TYPE m in Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
            {
                if (m == MagicManager.MAGIC_TYPE.UNKNOWN) continue;
                MagicConfig cfg = MagicConfig.Load(m);
                if (cfg.levels[0].unlockLevel <= GameData.Magic.magicShopLevel) temp.Add(m);
            }
            offenseMagics = temp.ToArray();
        }
        else if (DungeonHelper.IsDungeon)
        {
            List<object> temp = new List<object>();
            temp.Add(MagicManager.MAGIC_TYPE.HEALING);
            temp.Add(MagicManager.MAGIC_TYPE.RAGE);
            temp.Add(MagicManager.MAGIC_TYPE.GUARDIAN);
            temp.Add(MagicManager.MAGIC_TYPE.FREEZE);
            offenseMagics = temp.ToArray();
        }
        else
        {
            offenseMagics = (IEnumerable<object>)item.BaseData["SpellsList"];
            if (item.ContainsKey("DefenseSpellsList"))
            {
                defenseMagic = (IEnumerable<object>)item.BaseData["DefenseSpellsList"];
                // The timers list is read only together with the defense list, and the code
                // expects it whenever "DefenseSpellsList" is present.
                defenseTimers = (IEnumerable<object>)item.BaseData["DefenseSpellsTimers"];
            }

            if (item.ContainsKey("DefenseToRebuy"))
            {
                IEnumerable<object> rebuys = (IEnumerable<object>)item.BaseData["DefenseToRebuy"];
                int c = rebuys.Count();
                if (c > 0)
                {
                    string spellsNames = string.Empty;
                    for (int i = 0; i < c; ++i)
                    {
                        // Builds a comma-separated list without spaces. ["RAGE","FREEZE"] becomes
                        // "<cyan>T1</cyan>,<cyan>T2</cyan>", where T1 and T2 are the "Magic.RAGE"
                        // and "Magic.FREEZE" translations. There is no comma after the last item.
                        spellsNames += "<cyan>" + Translate.Simple("Magic." + rebuys.ElementAt(i)) + "</cyan>";
                        if (i != c - 1) spellsNames += ",";
                    }

                    RebuyDefSpells(spellsNames, item.GetInt("DefenseToRebuyCost").Value, rebuys);
                }
            }

            if (item.ContainsKey("DefendersSpells"))
            {
                IEnumerable<object> defendersSpells = (IEnumerable<object>)item.BaseData["DefendersSpells"];
                foreach (object _spell in defendersSpells)
                {
                    var spell = (IDictionary<string, object>)_spell;
                    // Each defender entry is a dictionary whose "Type" is converted to MAGIC_TYPE
                    // and whose "Lvl" is converted to int with default 0.
                    GameData.Magic.AddDefenseMagic(((MagicManager.MAGIC_TYPE)SpecialMath.ToEnum<MagicManager.MAGIC_TYPE>(spell["Type"])), (int)spell["Lvl"].ToInt(0));
                }
            }
        }

        foreach (object o in offenseMagics)
        {
            string _type = o.ToString();
            MagicManager.MAGIC_TYPE type = (MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), _type, true);
            GameData.Magic.LoadPurchased(type, MagicManager.MAGIC_CATEGORY.OFFENSE);

            if (attackConditional != null) attackConditional.LoadSpell(type, -1);
        }

        if (defenseMagic != null)
        {
            foreach (object o in defenseMagic)
            {
                string _type = o.ToString();
                MagicManager.MAGIC_TYPE type = (MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), _type, true);
                GameData.Magic.LoadPurchased(type, MagicManager.MAGIC_CATEGORY.DEFENSE);
            }

            // Timers are loaded one by one in list order after all defense spells.
            foreach (object _db in defenseTimers)
            {
                double db = SpecialMath.ToDouble(_db);
                GameData.Magic.LoadDefenseTimers(db);
            }
        }
    }

    /// <summary>
    /// Offers to rebuy expired defense spells for a secondary-resource price. It reports the choice
    /// through RequestEvent(SpellsDefenseRebuy, n): 2 for the premium path, 1 for the secondary
    /// path and 0 from the last AddMessage delegate.
    /// </summary>
    private static void RebuyDefSpells(string spellsNames, int value, IEnumerable<object> spells)
    {
        DialogWindow.AddMessage(Translate.Simple("DefenseSpellsRebuyDialog.Title"), Translate.WithParams("DefenseSpellsRebuyDialog.Body", spellsNames, SpecialIcons.GetSecondary(value)),
        delegate ()
        {
            // The check uses VillageOwner's secondary. With value 500 and curr 300, the 200
            // shortfall is converted with CurrencyExchange and shown in the premium dialog.
            int curr = GameData.VillageOwner.Secondary;
            if (value > curr)
            {
                int prem = GameData.CurrencyExchange(value - curr);

                DialogWindow.UsePremiumToBuyDialog(prem, curr, value - curr, false,
                delegate ()
                {
                    // On the premium path, nothing is spent locally here. The event is sent first,
                    // and then the spells are marked purchased.
                    RequestEvent(SpellsDefenseRebuy, 2);
                    foreach (object _spell in spells)
                    {
                        GameData.Magic.LoadPurchased((MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), _spell.ToString(), true), MagicManager.MAGIC_CATEGORY.DEFENSE);
                    }
                },
                delegate ()
                {
                    // The second premium-dialog delegate reopens this same rebuy dialog with
                    // unchanged arguments.
                    RebuyDefSpells(spellsNames, value, spells);
                });
            }
            else
            {
                // Enough secondary: the price is deducted locally before the event is sent and the
                // spells are marked purchased.
                GameData.SpendSecondary(value);
                RequestEvent(SpellsDefenseRebuy, 1);

                foreach (object _spell in spells)
                {
                    GameData.Magic.LoadPurchased((MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), _spell.ToString(), true), MagicManager.MAGIC_CATEGORY.DEFENSE);
                }
            }
        }, true,
        delegate ()
        {
            // This path marks no spell as purchased.
            RequestEvent(SpellsDefenseRebuy, 0);
        });
    }

    private static void LoadUnitsLevels(IDictionary<string, object> unitsLevels, PlayerInfo playerInfo)
    {
        // Forwards directly; all parsing happens in PlayerInfo.LoadUnitsLevels.
        playerInfo.LoadUnitsLevels(unitsLevels);
    }

    /// <summary>
    /// Reads guild upgrade levels. player true reads "GuildUpgrades" into GameData.Player; false
    /// reads "EnemyGuildUpgrades" into GameData.Enemy. A missing or null key loads nothing.
    /// </summary>
    private static void LoadGuildUpgrades(GSData item, bool player)
    {
        string key = player ? "GuildUpgrades" : "EnemyGuildUpgrades";
        if (item.ContainsKey(key) && item.BaseData[key] != null)
        {
            IEnumerable<object> guildUnits = (IEnumerable<object>)item.BaseData[key];
            foreach (IDictionary<string, object> _val in guildUnits)
            {
                // Each entry is a dictionary whose "Name" is converted to GUILD_UPGRADE and whose
                // "Level" is parsed from its string form.
                GuildUpgradeConfig.GUILD_UPGRADE upgradeType = (GuildUpgradeConfig.GUILD_UPGRADE)_val["Name"].ToEnum<GuildUpgradeConfig.GUILD_UPGRADE>();
                int level = int.Parse(_val["Level"].ToString());

                if (player)
                {
                    GameData.Player.LoadGuildUpgradesLevels(upgradeType, level);
                }
                else
                {
                    GameData.Enemy.LoadGuildUpgradesLevels(upgradeType, level);
                }
            }
        }
    }
    #endregion

    #endregion

    #region ShopMethod

    /// <summary>
    /// Buys a shield pack. The parameters are the pack ID, the premium the client showed when the
    /// request was built, and the shield name used in texts and analytics.
    /// </summary>
    public static void BuyShield()
    {
        int packID = GetParam<int>(0);
        int localPremium = GetParam<int>(1);
        string shieldName = GetParam<string>(2);

        LogEventRequest_BUY_SHIELD req = new LogEventRequest_BUY_SHIELD();
        req.Set_PackID(packID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct mess = OnReceive(response);

            if (mess.noErrors && mess.success != null)
            {
                AnalyticsManager.LogShieldActivate("Shop: " + shieldName);
                int prem = (int)mess.success.GetInt("Premium");
                long time = (long)mess.success.GetLong("Shield");

                // _t is the premium the client spent or gained locally since the request was
                // built, and it is kept on top of the server value. With localPremium 100, current
                // premium 80 and server premium 90, _t is 20 and 70 is loaded.
                int _t = localPremium - GameData.Premium;

                GameData.LoadPremium(prem - _t);

                ShieldDisplayScript sds = ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay");
                // The shield timer is updated only if a ShieldDisplay element exists.
                if (sds != null)
                    sds.SetShieldTime(time);

                DialogWindow.AddMessage(Translate.Simple("Dialog.BuyShieldTitle"), Translate.VarMultiline("Dialog.BuyShieldBody", shieldName));

                // The pack ID indexes the "Shields" shop config, so it must be a valid index
                // there.
                ShieldShopItem item = (ShieldShopItem)ShopConfig.Get("Shields").ShopItems[packID];

                AnalyticsManager.LogBuyItem("Shield_" + item.time, item.premiumPrice, item.primaryPrice,
                    0, 0, 0, null);
            }
        };

        req.Send(instance.lastCallback);
    }

    #endregion

    #region GuildMethods

    /// <summary>
    /// Creates a guild, but only when the player has no GuildID. The parameters are the name, a
    /// premium flag (sent as 1 or 0) and the premium and primary amounts to deduct locally on
    /// success.
    /// </summary>
    public static void GuildCreate()
    {
        if (GameData.GuildID == null)
        {
            string name = GetParam<string>(0);
            bool premium = GetParam<bool>(1);
            int premiumToSpend = GetParam<int>(2);
            int primaryToSpend = GetParam<int>(3);

            LogEventRequest_GUILD_CREATE req = new LogEventRequest_GUILD_CREATE();
            req.Set_NAME(name);
            req.Set_PREMIUM(premium ? 1 : 0);
            instance.lastCallback = (response) =>
            {
                OnReceiveStruct mess = OnReceive(response);

                if (mess.noErrors && mess.success != null)
                {
                    // "AlreadyInGuild" wins over every other key. GuildID is set only when the
                    // dialog's delegate runs, and the guild window reopens only if GUILD or
                    // RANKING is current.
                    if (mess.success.ContainsKey("AlreadyInGuild"))
                    {
                        ElementManager.Get<GuildNameInput>("GuildNameInput").Hide();
                        DialogWindow.AddMessage(Translate.Simple("Dialog.GuildTraitorTitle"), Translate.Simple("Dialog.GuildTraitorBody"),
                        delegate ()
                        {
                            GameData.GuildID = mess.success.BaseData["AlreadyInGuild"].ToString();
                            if (WindowManager.CurrentWindow == WindowType.GUILD || WindowManager.CurrentWindow == WindowType.RANKING)
                                WindowManager.OpenWindow(WindowType.GUILD);
                        });
                    }
                    else
                    {
                        // Success is signalled by "GuildID". Costs are deducted locally only then,
                        // after the server confirmed.
                        if (mess.success.ContainsKey("GuildID"))
                        {
                            GameData.GuildID = mess.success.GetString("GuildID");
                            WindowManager.OpenWindow(WindowType.GUILD);

                            ElementManager.Get<GuildNameInput>("GuildNameInput").Hide();
                            GameData.SpendPrimary(primaryToSpend);
                            GameData.SpendPremium(premiumToSpend);

                            ChatManager.ReloadChatHistory("GUILD", null);
                            
                            AnalyticsManager.LogGuildCreate(primaryToSpend, premiumToSpend);
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK20);
                        }

                        // "AlreadyExists" is checked independently of "GuildID", outside that
                        // branch.
                        if (mess.success.ContainsKey("AlreadyExists"))
                        {
                            DialogWindow.AddMessage(Translate.Simple("Dialog.GuildExistsTitle"), Translate.Multiline("Dialog.GuildExistsBody"));
                        }
                    }
                }
            };
            req.Send(instance.lastCallback);
        }
        else
        {
            // With a GuildID already set, no request is sent and DequeueEvent is called instead.
            DequeueEvent();
        }
    }

    #endregion
}
