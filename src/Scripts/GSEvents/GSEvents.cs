/*
 * Sends the game's building, obstacle, decoration, spell, metadata and attack-check events to the
 * GameSparks backend and applies the replies to local state. Each handler reads its arguments by
 * position with GetParam and builds a typed or manually named log-event request. It stores a
 * response lambda in instance.lastCallback and sends the request with it. Callbacks pass the
 * response through OnReceive and, on success, update building IDs and timers, premium, might,
 * trophies, resource limits, task progress, bottles and experience. Handlers that need a
 * building's server ID clear the shared requesting flag and return when that ID is -1.
 * Instant-finish handlers queue the matching sync handler through RequestEvent when the reply
 * contains "Sync".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Linq;
using Debug = UnityEngine.Debug;

public partial class GS_Events
{
    /// <summary>
    /// Buys a group of connectable buildings in one request. Parameter 0 is the building list and
    /// parameter 1 the premium flag. Each building's saved position becomes an X/Y GSData entry in
    /// list order. The reply's ID is the first of a consecutive block, handed out in that same
    /// order.
    /// </summary>
    public static void BuildingBuyConnectable()
    {
        List<Building> buildings = GetParam<List<Building>>(0);
        bool premium = GetParam<bool>(1);

        List<GSData> positions = new List<GSData>();

        // Positions follow list order, the same order in which the callback hands out IDs.
        for (int i = 0; i < buildings.Count; i++)
        {            
            IDictionary<string, object> dataD = new Dictionary<string, object>();
            // Casting to int truncates toward zero, so a saved x of 4.9 is sent as 4 and -0.5 as
            // 0.
            dataD.Add("X", (int)buildings[i].SavedPosition.x);
            dataD.Add("Y", (int)buildings[i].SavedPosition.y);
            positions.Add(new GSData(dataD));
        }

        LogEventRequest_BUILDING_BUY_CONNECTABLE request = new LogEventRequest_BUILDING_BUY_CONNECTABLE();

        // The type comes from the first element only; an empty list throws
        // ArgumentOutOfRangeException here.
        request.Set_TYPE(buildings[0].Type.ToString());
        // Booleans go to the server as 1 or 0, and every PREMIUM value in this file uses that
        // encoding.
        request.Set_PREMIUM(premium ? 1 : 0);
        request.Set_POSITIONS(positions);

        // The lambda captures the buildings list, so the same Building objects that were sent
        // receive their IDs when the reply arrives.
        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                // IDs are consecutive from the returned value: with ID 40 and three buildings,
                // they get 40, 41 and 42 in list order.
                int id = receiveObject.success.GetInt("ID").Value;
                foreach(Building b in buildings)
                {
                    b.GS_BuildingID = id++;
                    // TASK29 progress goes to slot 0 for walls and slot 1 for every other type,
                    // one step per building.
                    if (b.Type == Building.BUILDING_TYPE.WALL)
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK29, 1, 0);
                    else
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK29, 1, 1);
                }
                // Called once, after every building in the list has its ID.
                Map.AnalyticsLogMapPercent();
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Starts an upgrade. Parameter 0 is the building and parameter 1 the premium flag. The reply's
    /// TotalTime decides whether the building completes at once or gets a running bar.
    /// </summary>
    public static void BuildingUpgrade()
    {
        Building b = GetParam<Building>(0);
        // A building without a server ID (-1) cannot be named in the request, so the handler
        // clears requesting and returns without sending anything or setting lastCallback.
        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        // Read only after the ID check, so an early return never touches parameter 1.
        bool premium = GetParam<bool>(1);

        LogEventRequest_BUILDING_UPGRADE request = new LogEventRequest_BUILDING_UPGRADE();

        request.Set_ID(b.GS_BuildingID);
        request.Set_PREMIUM(premium ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                int time = receiveObject.success.GetInt("TotalTime").Value;
                // TotalTime 0 completes the building locally right away; any other value starts
                // the bar at 0 elapsed out of that total.
                if (time == 0)
                    b.ForceComplete();
                else
                    b.SetBarTime(0, time);
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Upgrades a group of connectable buildings in one request by sending all their IDs as a list;
    /// the reply only goes through OnReceive.
    /// </summary>
    public static void BuildingUpgradeConnectable()
    {
        List<Building> buildings = GetParam<List<Building>>(0);

        List<int> ids = new List<int>();
        for(int i=0; i<buildings.Count; i++)
        {
            ids.Add(buildings[i].GS_BuildingID);
            // The loop does not stop at the first -1; it collects every ID and leaves the decision
            // to the check below.
            if (ids[i] == -1)
                requesting = false;
        }
        // This also returns when requesting was already false on entry, not only when an ID was
        // -1.
        if (!requesting) return;

        bool premium = GetParam<bool>(1);

        LogEventRequest_BUILDING_UPGRADE_CONNECTABLE request = new LogEventRequest_BUILDING_UPGRADE_CONNECTABLE();

        request.Set_ID(ids);
        request.Set_PREMIUM(premium ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Cancels a running upgrade by building ID; nothing local changes here beyond what OnReceive
    /// does with the reply.
    /// </summary>
    public static void BuildingUpgradeCancel()
    {
        Building b = GetParam<Building>(0);

        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        LogEventRequest_BUILDING_UPGRADE_CANCEL request = new LogEventRequest_BUILDING_UPGRADE_CANCEL();

        request.Set_ID(b.GS_BuildingID);

        instance.lastCallback = (response) =>
        {
            OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Starts removing an obstacle by building ID and, on success, sets its progress bar from the
    /// server's elapsed and total times.
    /// </summary>
    public static void ObstacleRemove()
    {
        Building b = GetParam<Building>(0);
        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        LogEventRequest_OBSTACLE_REMOVE request = new LogEventRequest_OBSTACLE_REMOVE();

        request.Set_ID(b.GS_BuildingID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                // BuildingTime is divided by 1000 to get the elapsed value passed to SetBarTime,
                // while TotalTime is passed as sent.
                float timePassed = receiveObject.success.GetInt("BuildingTime").Value / 1000;
                int timeTotal = receiveObject.success.GetInt("TotalTime").Value;

                b.SetBarTime(timePassed, timeTotal);
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Finishes construction or an upgrade instantly. Parameter 0 is the building, parameter 1 a
    /// local premium amount used to reconcile the balance below, and parameter 2 selects the
    /// construction branch (true) or the upgrade branch (false). The request carries only the ID.
    /// </summary>
    public static void BuildingInstant()
    {
        Building b = GetParam<Building>(0);
        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        int localPremium = GetParam<int>(1);
        bool isUC = GetParam<bool>(2);

        LogEventRequest_BUILDING_INSTANT request = new LogEventRequest_BUILDING_INSTANT();

        request.Set_ID(b.GS_BuildingID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                // A "Sync" key makes the handler queue BuildingTimeSync with the same building.
                // None of the premium, might, task or limit updates below are applied from this
                // reply.
                if (receiveObject.success.ContainsKey("Sync"))
                {
                    RequestEvent(BuildingTimeSync, b);
                }
                else
                {
                    // Construction branch. TASK53 advances when the building type matches the type
                    // named in the task's first parameter. The type-specific tasks below each
                    // advance by one for barracks, basic towers, magic shops, training camps and
                    // guildhalls.
                    if (isUC)
                    {
                        if (TasksManager.ContainsTask(TasksManager.TaskID.TASK53))
                        {
                            TasksManager.AbstractTask t = TasksManager.GetTaskByID(TasksManager.TaskID.TASK53);
                            if(b.Type == SpecialMath.ToEnum<Building.BUILDING_TYPE>(t.parameters[0]))
                                TasksManager.IncreaseProgress(TasksManager.TaskID.TASK53, 1, 0);
                        }

                        if (b.Type == Building.BUILDING_TYPE.BARRACKS)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK71, 1, 0);
                            // InsertUnit, when present and non-null, is parsed as a unit type and
                            // set on the barracks. The as-cast requires a BARRACKS building to be
                            // a Barracks instance.
                            if (receiveObject.success.ContainsKey("InsertUnit") && receiveObject.success.GetString("InsertUnit") != null)
                            {
                                (b as Barracks).SetUnitType(SpecialMath.ToEnum<Unit.UnitType>(receiveObject.success.GetString("InsertUnit")));
                            }
                        }
                        else if (b.Type == Building.BUILDING_TYPE.BASIC_TOWER)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK76, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.MAGIC_SHOP)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK80, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.TRAINING_CAMP)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK81, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.GUILDHALL)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK85, 1, 0);
                        }
                    }
                    else
                    {
                        // Upgrade branch: TASK54 is matched against its first parameter in the
                        // same way as TASK53 above.
                        if (TasksManager.ContainsTask(TasksManager.TaskID.TASK54))
                        {
                            TasksManager.AbstractTask t = TasksManager.GetTaskByID(TasksManager.TaskID.TASK54);
                            if (b.Type == SpecialMath.ToEnum<Building.BUILDING_TYPE>(t.parameters[0]))
                                TasksManager.IncreaseProgress(TasksManager.TaskID.TASK54, 1, 0);
                        }

                        if (b.Type == Building.BUILDING_TYPE.MAIN_BUILDING)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK79, 1, 0);
                            // TASK84 advances only when the main building's UpgradeLevel is
                            // exactly 3 here. BuildingTimeSync's completion path uses level 2 for
                            // this task, and its training camp and magic shop checks are likewise
                            // one lower.
                            if (b.UpgradeLevel == 3)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK84, 1);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.TRAINING_CAMP)
                        {
                            if (b.UpgradeLevel == 2)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK86, 1);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.MAGIC_SHOP)
                        {
                            if (b.UpgradeLevel == 2)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK87, 1);
                        }
                    }

                    // localmultiplier is the gap between the localPremium argument and the stored
                    // balance. Example: localPremium 100, GameData.Premium 90 and server Premium
                    // 95 give a gap of 10 and a loaded balance of 85, so the local change of 10
                    // stays applied on top of the server value.
                    int premium = receiveObject.success.GetInt("Premium").Value;
                    int localmultiplier = localPremium - GameData.Premium;
                    GameData.LoadPremium(premium - localmultiplier);

                    // Premium and Might are read without a ContainsKey check, so the success
                    // payload has to contain both.
                    int might = receiveObject.success.GetInt("Might").Value;
                    GameData.SetMight(might);

                    if (receiveObject.success.ContainsKey("Trophies"))
                        GameData.SetTrophies(receiveObject.success.GetInt("Trophies").Value);


                    // A new storage limit refreshes the hero shop marker only while in the village
                    // view.
                    if (receiveObject.success.ContainsKey("MAX_PRIMARY_RESOURCE"))
                    {
                        GameData.SetPlayerPrimaryLimit(receiveObject.success.GetInt("MAX_PRIMARY_RESOURCE").Value);

                        if (Main.gameplayType == GameplayType.Village)
                            HeroShop.RefreshMarker();
                    }
                    if (receiveObject.success.ContainsKey("MAX_SECONDARY_RESOURCE"))
                    {
                        GameData.SetPlayerSecondaryLimit(receiveObject.success.GetInt("MAX_SECONDARY_RESOURCE").Value);
                        if (Main.gameplayType == GameplayType.Village)
                            HeroShop.RefreshMarker();
                    }
                    
                    // Both ContainsKey and a non-null BaseData value are required, so a key that
                    // is present with a null value adds nothing.
                    if (receiveObject.success.ContainsKey("AddStone") && receiveObject.success.BaseData["AddStone"] != null)
                    {
                        BottleManager.GameSparks.Add(receiveObject.success.GetString("AddStone"));
                    }
                    if (receiveObject.success.ContainsKey("Silver") && receiveObject.success.BaseData["Silver"] != null)
                    {
                        // The Silver count is added under Bottle.SILVER_DUST.
                        BottleManager.GameSparks.Add(Bottle.SILVER_DUST, receiveObject.success.GetInt("Silver").Value);
                    }

                    // Runs last, after currency and limits are updated. The as-cast requires
                    // HERO_PLATFORM buildings to be HeroPlatform instances.
                    if (b.Type == Building.BUILDING_TYPE.HERO_PLATFORM)
                        TryToPutHeroOnThisPlatform(b as HeroPlatform);
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    /// <summary>
    /// Fills an empty hero platform with the strongest available hero. Candidates are heroes that
    /// are not on a platform, free to use and not already selected. The highest CalculateMight
    /// wins, and the strict comparison keeps the first hero seen on a tie: with mights 50, 80 and
    /// 80, the first 80 is chosen.
    /// </summary>
    static void TryToPutHeroOnThisPlatform(HeroPlatform heroPlatform)
    {
        // HeroId -1 marks an empty platform; an occupied platform is left unchanged.
        if (heroPlatform.HeroId == -1)
        {
            Hero hero = null;
            int might = -1;
            foreach (KeyValuePair<int, Hero> h in HeroManager.DictionaryOfHeroes)
            {
                if (!h.Value.IsOnPlatform && h.Value.IsFreeToUse())
                {
                    // Might is computed for every free, unplaced hero, before the selection check.
                    int m = h.Value.CalculateMight();
                    if (!HeroManager.CheckIfHeroOrTypeIsSelected(h.Value.Id))
                    {
                        // The null test admits the first candidate whatever its might compared
                        // with the -1 starting value.
                        if (hero == null || m > might)
                        {
                            hero = h.Value;
                            might = m;
                        }
                    }
                }
            }

            if (hero != null)
            {
                // The local assignment and the selected-heroes record happen before
                // HeroSetPlatformID is requested, so a later call already sees this hero as taken.
                heroPlatform.AssignHero(hero.Id, true);

                HeroManager.AddToHeroesSelectedOnPlatforms(hero.Id);

                RequestEvent(HeroSetPlatformID, hero.Id, heroPlatform.GS_BuildingID);
            }
        }
    }


    /// <summary>
    /// Sells a decoration by building ID; the callback only passes the reply through OnReceive.
    /// </summary>
    public static void DecorationSell()
    {
        Building b = GetParam<Building>(0);
        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        LogEventRequest_DECORATION_SELL request = new LogEventRequest_DECORATION_SELL();

        request.Set_ID(b.GS_BuildingID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }

    #region Sync Events
    /// <summary>
    /// Asks the server for a building's current timer, and BuildingInstant queues it on a Sync
    /// reply. Without BuildingTime in the reply, the work has finished: task progress, completion,
    /// hero placement, limits, trophies, bottles and might are applied. With BuildingTime, only the
    /// progress bar is updated.
    /// </summary>
    public static void BuildingTimeSync()
    {
        Building b = GetParam<Building>(0);
        if (b.GS_BuildingID == -1)
        {
            requesting = false;
            return;
        }

        LogEventRequest_BUILDING_TIME_SYNC request = new LogEventRequest_BUILDING_TIME_SYNC();

        request.Set_ID(b.GS_BuildingID);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                if (!receiveObject.success.ContainsKey("BuildingTime"))
                {
                    // IsUnderConstruction and UpgradeLevel are read before ForceComplete is called
                    // further down.
                    if (b.IsUnderConstruction)
                    {
                        if (TasksManager.ContainsTask(TasksManager.TaskID.TASK53))
                        {
                            TasksManager.AbstractTask t = TasksManager.GetTaskByID(TasksManager.TaskID.TASK53);
                            if (b.Type == SpecialMath.ToEnum<Building.BUILDING_TYPE>(t.parameters[0]))
                                TasksManager.IncreaseProgress(TasksManager.TaskID.TASK53, 1, 0);
                        }

                        if (b.Type == Building.BUILDING_TYPE.BARRACKS)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK71, 1, 0);
                            if (receiveObject.success.ContainsKey("InsertUnit") && receiveObject.success.GetString("InsertUnit") != null)
                            {
                                (b as Barracks).SetUnitType(SpecialMath.ToEnum<Unit.UnitType>(receiveObject.success.GetString("InsertUnit")));
                            }
                        }
                        else if (b.Type == Building.BUILDING_TYPE.BASIC_TOWER)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK76, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.MAGIC_SHOP)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK80, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.TRAINING_CAMP)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK81, 1, 0);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.GUILDHALL)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK85, 1, 0);
                        }
                    }
                    else
                    {
                        if (TasksManager.ContainsTask(TasksManager.TaskID.TASK54))
                        {
                            TasksManager.AbstractTask t = TasksManager.GetTaskByID(TasksManager.TaskID.TASK54);
                            if (b.Type == SpecialMath.ToEnum<Building.BUILDING_TYPE>(t.parameters[0]))
                                TasksManager.IncreaseProgress(TasksManager.TaskID.TASK54, 1, 0);
                        }

                        if (b.Type == Building.BUILDING_TYPE.MAIN_BUILDING)
                        {
                            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK79, 1, 0);
                            if (b.UpgradeLevel == 2)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK84, 1);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.TRAINING_CAMP)
                        {
                            if (b.UpgradeLevel == 1)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK86, 1);
                        }
                        else if (b.Type == Building.BUILDING_TYPE.MAGIC_SHOP)
                        {
                            if (b.UpgradeLevel == 1)
                                TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK87, 1);
                        }
                    }

                    // Runs after the task checks and before hero placement, so
                    // TryToPutHeroOnThisPlatform is called on a building that ForceComplete has
                    // already processed.
                    b.ForceComplete();

                    if (b.Type == Building.BUILDING_TYPE.HERO_PLATFORM)
                        TryToPutHeroOnThisPlatform(b as HeroPlatform);
                    
                    if (receiveObject.success.ContainsKey("MAX_PRIMARY_RESOURCE"))
                    {
                        GameData.SetPlayerPrimaryLimit(receiveObject.success.GetInt("MAX_PRIMARY_RESOURCE").Value);

                        if (Main.gameplayType == GameplayType.Village)
                            HeroShop.RefreshMarker();
                    }
                    if (receiveObject.success.ContainsKey("MAX_SECONDARY_RESOURCE"))
                    {
                        GameData.SetPlayerSecondaryLimit(receiveObject.success.GetInt("MAX_SECONDARY_RESOURCE").Value);
                        if (Main.gameplayType == GameplayType.Village)
                            HeroShop.RefreshMarker();
                    }

                    if (receiveObject.success.ContainsKey("Trophies"))
                        GameData.SetTrophies(receiveObject.success.GetInt("Trophies").Value);

                    if (receiveObject.success.ContainsKey("AddStone") && receiveObject.success.BaseData["AddStone"] != null)
                    {
                        BottleManager.GameSparks.Add(receiveObject.success.GetString("AddStone"));
                    }
                    if (receiveObject.success.ContainsKey("Silver") && receiveObject.success.BaseData["Silver"] != null)
                    {
                        BottleManager.GameSparks.Add(Bottle.SILVER_DUST, receiveObject.success.GetInt("Silver").Value);
                    }
                    // Might is applied last here, whereas BuildingInstant sets it before the
                    // limits and bottles. It is read without a ContainsKey check.
                    int might = receiveObject.success.GetInt("Might").Value;
                    GameData.SetMight(might);
                }
                else
                {
                    // BuildingTime is read as a long, divided by 1000 and cast to int; for
                    // example, 125400 becomes 125.
                    int time = (int)(receiveObject.success.GetLong("BuildingTime").Value / 1000);
                    int timeTotal = receiveObject.success.GetInt("TotalTime").Value;

                    b.SetBarTime(time, timeTotal);
                }
            }
        };

        request.Send(instance.lastCallback);
    }

    #endregion

    #region Magic
    /// <summary>
    /// Buys a spell through the manually named SPELLS_BUY event. Parameter 0 is the spell type,
    /// parameter 1 the premium flag and parameter 2 the category.
    /// </summary>
    public static void SpellsBuy()
    {
        LogEventRequest_Manual request = new LogEventRequest_Manual("SPELLS_BUY");

        request.SetString("TYPE", GetParam<MagicManager.MAGIC_TYPE>(0).ToString());
        request.SetInt("PREMIUM", GetParam<bool>(1) ? 1 : 0);
        request.SetString("CATEGORY", GetParam<MagicManager.MAGIC_CATEGORY>(2).ToString());

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            // Only replies that carry SpellDuration set defense spell timers; other successful
            // purchases change nothing here.
            if (receiveObject.noErrors && receiveObject.success.ContainsKey("SpellDuration"))
            {
                SetTimersForDefenseSpells(receiveObject);
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Sells a spell by type and category through the manual SPELLS_SELL event. Here parameter 1 is
    /// the category, not a premium flag as in SpellsBuy.
    /// </summary>
    public static void SpellsSell()
    {
        LogEventRequest_Manual request = new LogEventRequest_Manual("SPELLS_SELL");

        request.SetString("TYPE", GetParam<MagicManager.MAGIC_TYPE>(0).ToString());
        request.SetString("CATEGORY", GetParam<MagicManager.MAGIC_CATEGORY>(1).ToString());

        instance.lastCallback = (response) =>
        {
            OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Starts a spell upgrade by type with a premium flag and, on success, logs it for analytics.
    /// </summary>
    public static void SpellsUpgrade()
    {
        LogEventRequest_SPELLS_UPGRADE request = new LogEventRequest_SPELLS_UPGRADE();

        MagicManager.MAGIC_TYPE mType = GetParam<MagicManager.MAGIC_TYPE>(0);
        request.Set_TYPE(mType.ToString());
        request.Set_PREMIUM(GetParam<bool>(1) ? 1 : 0);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors)
            {
                // Logs the current magic level plus one, together with the Cost and P values from
                // the reply.
                AnalyticsManager.LogSpellUpgrade(mType, GameData.Magic.GetMagicLevel(mType) + 1, receiveObject.success.GetInt("Cost").Value, receiveObject.success.GetInt("P").Value);
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Requests the running spell upgrade's state; the request carries no fields. If TimeLeft is
    /// present, the timer values are refreshed. If it is absent, the upgrade is completed locally.
    /// </summary>
    public static void SpellsUpgradeSync()
    {
        LogEventRequest_SPELLS_UPGRADE_SYNC request = new LogEventRequest_SPELLS_UPGRADE_SYNC();

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors)
            {
                if (receiveObject.success.ContainsKey("TimeLeft"))
                {
                    // TimeLeft is divided by 1000 as a double, while TotalTime is stored
                    // unconverted.
                    GameData.Magic.UpgradeTime = receiveObject.success.GetDouble("TimeLeft").Value / 1000;
                    GameData.Magic.totalUpgradeTime = receiveObject.success.GetInt("TotalTime").Value;
                }
                else
                {
                    // Checked before InstantCompleteUpgrade, so the ballista's level is read as it
                    // was before this call completes the upgrade. SpellsUpgradeInstant checks
                    // level 2 for the same task.
                    if(GameData.Magic.GetUpgradeType == MagicManager.MAGIC_TYPE.BALLISTA && GameData.Magic.GetMagicLevel(GameData.Magic.GetUpgradeType) == 1)
                    {
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK88, 1);
                    }
                    GameData.Magic.InstantCompleteUpgrade();
                    GameData.SetMight(receiveObject.success.GetInt("Might").Value);
                    // TASK16 advances on every completion handled here, whatever the spell type.
                    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK16, 1);
                    if (receiveObject.success.ContainsKey("AddStone") && receiveObject.success.BaseData["AddStone"] != null)
                    {
                        BottleManager.GameSparks.Add(receiveObject.success.GetString("AddStone"));
                    }
                    if (receiveObject.success.ContainsKey("K") && receiveObject.success.BaseData["K"] != null)
                    {
                        // K, when present and non-null, is added to the experience pool.
                        GameData.AddToExperiencePool(receiveObject.success.GetInt("K").Value);
                    }
                }
            }
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Reports a spell use by type; the reply only goes through OnReceive.
    /// </summary>
    public static void SpellsUse()
    {
        LogEventRequest_SPELLS_USE request = new LogEventRequest_SPELLS_USE();

        string mType = GetParam<MagicManager.MAGIC_TYPE>(0).ToString();
        request.Set_TYPE(mType);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);
        };

        request.Send(instance.lastCallback);
    }
    /// <summary>
    /// Finishes the spell upgrade instantly. Parameter 0 is the local premium amount used for
    /// reconciliation and parameter 1 the spell type. The request itself carries no fields.
    /// </summary>
    public static void SpellsUpgradeInstant()
    {
        int localPremium = GetParam<int>(0);
        var type = GetParam<MagicManager.MAGIC_TYPE>(1);

        LogEventRequest_SPELLS_UPGRADE_INSTANT request = new LogEventRequest_SPELLS_UPGRADE_INSTANT();

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                if (receiveObject.success.ContainsKey("Sync"))
                {
                    // Sync hands off to SpellsUpgradeSync; no premium, might, task or analytics
                    // update happens in this reply.
                    RequestEvent(SpellsUpgradeSync);
                }
                else
                {
                    int premium = receiveObject.success.GetInt("Premium").Value;
                    // Uses the same reconciliation as BuildingInstant: local 50, stored 45 and
                    // server 40 give a gap of 5 and a loaded balance of 35.
                    int localmultiplier = localPremium - GameData.Premium;
                    GameData.LoadPremium(premium - localmultiplier);

                    GameData.SetMight(receiveObject.success.GetInt("Might").Value);

                    // Logs the level as read now, with no plus one as in SpellsUpgrade.
                    AnalyticsManager.LogSpellUpgradeFinish(type, GameData.Magic.GetMagicLevel(type), receiveObject.success.GetInt("P").Value);

                    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK16, 1);
                    if (type == MagicManager.MAGIC_TYPE.BALLISTA && GameData.Magic.GetMagicLevel(type) == 2)
                    {
                        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK88, 1);
                    }
                    if (receiveObject.success.ContainsKey("AddStone") && receiveObject.success.BaseData["AddStone"] != null)
                    {
                        BottleManager.GameSparks.Add(receiveObject.success.GetString("AddStone"));
                    }
                    if (receiveObject.success.ContainsKey("K") && receiveObject.success.BaseData["K"] != null)
                    {
                        GameData.AddToExperiencePool(receiveObject.success.GetInt("K").Value);
                    }
                }
            }
        };

        request.Send(instance.lastCallback);
    }
    #endregion

    /// <summary>
    /// Downloads configuration metadata for a list of keys, saves it to the cache and can then load
    /// a dungeon. Parameters 0 to 3 are the keys, the loading text, the flag to update local hashes
    /// and the flag to load a dungeon. Dungeon loads also pass the dungeon data at 4, a flag for
    /// LoadDungeon at 5 and an optional SimpleDelegate as the last parameter.
    /// </summary>
    public static void GetMetaData()
    {
        List<string> stuffToPass = GetParam<List<string>>(0);

        string text = GetParam<string>(1);
        LoadingController.LoadingText = text;

        bool updateLocalCache = GetParam<bool>(2);

        bool loadDungeon = GetParam<bool>(3);
        GSData dungeonLoadSuccess = null;
        bool reqUnits = false;
        SimpleDelegate postLoadDelegate = null;
        if (loadDungeon)
        {
            dungeonLoadSuccess = GetParam<GSData>(4);
            reqUnits = GetParam<bool>(5);

            // The delegate is taken from the last element of the current event's parameter list
            // rather than by index, and is kept only if it is a SimpleDelegate.
            object last = parameters.First.Value.Last();
            if (last is SimpleDelegate)
                postLoadDelegate = last as SimpleDelegate;
        }

        // The sync shield's progress grows by the number of requested keys and shows the same text
        // as the loading screen.
        ElementManager.Get<ServerSyncScript>("SyncEventShield").IncreaseProgress(stuffToPass.Count, text);

        LogEventRequest_GET_METADATA request = new LogEventRequest_GET_METADATA();

        request.Set_KEYS(stuffToPass);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                // The casts require Metadata to be a sequence of string-keyed dictionaries and
                // throw otherwise.
                var metadataArray = (IEnumerable<object>)receiveObject.success.BaseData["Metadata"];
           
                // PreSave and PostSave wrap every SaveConfigCache call of this reply.
                CacheManager.PreSave();
                bool anyLocalChange = false;
                foreach (var metadata in metadataArray)
                {
                    IDictionary<string, object> content = (IDictionary<string, object>)metadata;
                    CacheManager.SaveConfigCache(content, true);

                    if (updateLocalCache)
                    {
                        // Hashes are updated per entry, but SaveLocalHashes is called once after
                        // the loop, and only when updateLocalCache was set and at least one entry
                        // came back. An empty Metadata array saves no hashes.
                        CacheManager.UpdateLocalHashes(content);
                        anyLocalChange = true;
                    }
                }
                if(anyLocalChange)
                    CacheManager.SaveLocalHashes();

                CacheManager.PostSave();

                if (loadDungeon)
                {
                    // The dungeon ID is the first requested key, so when loadDungeon is true the
                    // dungeon's key must come first in stuffToPass.
                    string dungeonID = stuffToPass.First();
                    LoadDungeon(dungeonLoadSuccess, dungeonID, reqUnits);
                    // The delegate runs only after LoadDungeon returns, and only on a successful
                    // reply.
                    if(postLoadDelegate != null)
                        postLoadDelegate();
                }
            }
        };

        // This is the only send in this file given a second argument, a 60-second timeout.
        request.Send(instance.lastCallback, 60);
    }

    /// <summary>
    /// Asks whether the player with the given uid can be attacked. An optional second parameter is
    /// the window that started the check, which gets the target marked as shielded or online.
    /// </summary>
    public static void AttackCheck()
    {
        string uid = GetParam<string>(0);

        RankingWindow rWin = null;
        InfluencesWindow ie = null;
        // Only a three-element parameter list carries a window. Its exact runtime type is
        // compared, so a subclass of RankingWindow or InfluencesWindow matches neither branch.
        if (parameters.First.Value.Count == 3)
        {
            if (GetParam<GenericWindow>(1).GetType() == typeof(RankingWindow))
                rWin = GetParam<RankingWindow>(1);
            else if (GetParam<GenericWindow>(1).GetType() == typeof(InfluencesWindow))
                ie = GetParam<InfluencesWindow>(1);
        }

        LogEventRequest_ATTACK_CHECK request = new LogEventRequest_ATTACK_CHECK();

        request.Set_UID(uid);

        instance.lastCallback = (response) =>
        {
            OnReceiveStruct receiveObject = OnReceive(response);

            if (receiveObject.noErrors && receiveObject.success != null)
            {
                // Any Text other than the four named cases falls to default, which shares the
                // NotFound handling: hide the sync shield, show error 1 and clear Revenge.
                switch (receiveObject.success.GetString("Text"))
                {
                    default:
                    case "NotFound":
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
                        DialogWindow.AddMessage(Translate.Simple("Dialog.AttackErrorTitle"), Translate.Multiline("Dialog.AttackError1", "\n"));
                        InvadersManager.Revenge = false;
                        break;
                    case "AllOk":
                        // AllOk leaves the sync shield shown and queues ChangeGameplayType into
                        // attack mode against uid as a ranking combat.
                        RequestEvent(ChangeGameplayType, GameplayType.Attack, uid, Main.COMBAT_TYPE.RANKING);                      
                        break;
                    case "Shielded":
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
                        DialogWindow.AddMessage(Translate.Simple("Dialog.AttackErrorTitle"), Translate.Multiline("Dialog.AttackError2", "\n"));
                        // Windows are updated only if one was passed. Here Revenge is cleared only
                        // on the influences path, whereas NotFound and Influence clear it
                        // unconditionally.
                        if (rWin != null)
                            rWin.MarkShield(uid);
                        if (ie != null)
                        {
                            InvadersManager.Revenge = false;
                            ie.SetShieldToInvader(true);
                        }
                        break;
                    case "Online":
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
                        DialogWindow.AddMessage(Translate.Simple("Dialog.AttackErrorTitle"), Translate.Multiline("Dialog.AttackError3", "\n"));
                        // Mirrors the Shielded case, using error 3 and the online markers.
                        if (rWin != null)
                            rWin.MarkOnline(uid);
                        if (ie != null)
                        {
                            InvadersManager.Revenge = false;
                            ie.SetOnlineToInvader(true);
                        }
                        break;
                    case "Influence":
                        // Clears Revenge, hides the shield and shows error 5, with no window
                        // update.
                        InvadersManager.Revenge = false;
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
                        DialogWindow.AddMessage(Translate.Simple("Dialog.AttackErrorTitle"), Translate.Multiline("Dialog.AttackError5", "\n"));
                        break;
                }
            }
        };

        request.Send(instance.lastCallback);
    }
}
