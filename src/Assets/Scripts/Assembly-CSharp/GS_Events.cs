/*
 * Sends the game's server requests and turns their responses into client state, and also holds the
 * login flows. Each event method reads its arguments by index from the first entry of the shared
 * parameters list through GetParam, builds a request, stores its response handler in
 * instance.lastCallback and sends it. EventCheck can later replay that stored handler with a
 * response the server returns under "CB", so the handler has to be stored before the request is
 * sent. Follow-up work goes through RequestEvent, which lets one response start the next step. The
 * shared flags requesting and requestTimer are reset by login responses, and events that send
 * nothing clear requesting and call DequeueEvent themselves.
 */
using System;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GS_Events
{
  /// <summary>
  /// Connects with a Google+ code without linking it to the current player, and tags the request
  /// with a PUBLISHER segment. An empty or null code only logs a message and sends nothing.
  /// </summary>
  public static void GooglePlusAuthentication(string code, string redirectUrl)
  {
    if (!string.IsNullOrEmpty(code))
    {
                    GSRequestData segments = new GSRequestData();
                    segments.AddString("PUBLISHER", "PUBLISHER_" + segment);
                    new GooglePlusConnectRequest().SetSegments(segments).SetCode(code).SetDoNotLinkToCurrentPlayer(true).SetRedirectUri(redirectUrl).Send((connectResponse) =>
                    {
                        // The response clears the shared in-flight flag and timer whether it
                        // succeeds or fails.
                        requesting = false;
                        requestTimer = 0;
                        if (!connectResponse.HasErrors)
                        {
                            Log.Msg("G+ Login success");
                            GlobalController.Instance.UserID = connectResponse.BaseData.GetString("userId");
                            instance.reconnecting = false;
                            // Marks that the session began through Google+. The device login in
                            // Login clears this flag again.
                            GooglePlusController.loggedInOnStart = true;

                            SendLogOutMessage();
                            // The sync shield is hidden only outside loading and once
                            // ElementManager exists, so a login during startup leaves the UI
                            // alone.
                            if (!Main.Loading && ElementManager.IsCreated)
                            {
                                Element sync = ElementManager.GetIfContains("SyncEventShield");
                                if (sync != null)
                                {
                                    sync.GetComponent<ServerSyncScript>().Hide();
                                }
                            }
                        }
                        else
                        {
                            Log.Msg("Login error: " + connectResponse.Errors.JSON);
                            // Passes the raw response data to the reconnect logic so a failed
                            // login can be retried.
                            instance.TimeoutReconnect(connectResponse.JSONData);
                        }
                    });
            }
            else
    {
        Log.Msg("No GP Access Code");
    }
  }

    /// <summary>
    /// Checks HasKey first, so a missing key and a key stored as an empty string both count as
    /// absent.
    /// </summary>
    bool IsNotNullOrEmpty(string key)
    {
        if (PlayerPrefs.HasKey(key) && !string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            return true;
        }
        return false;
    }

  /// <summary>
  /// Picks one login path in this order: a stored Google+ ID unless that login was cancelled, then
  /// a stored Facebook ID unless cancelled, then device authentication. For example, with both IDs
  /// stored and Google+ cancelled, InitFB runs.
  /// </summary>
  public static void Login()
  {
        if (instance.IsNotNullOrEmpty("GPID") && !GooglePlusController.isLogInCancelled)
        {
            GooglePlusController.Instance.LogInCurrent(false);
        }
        else if (instance.IsNotNullOrEmpty("FBID") && !instance.isLogInCancelled)
        {
            instance.InitFB();
        }
        else
        {
            GSRequestData segments = new GSRequestData();
            segments.AddString("PUBLISHER", "PUBLISHER_" + segment);
            new DeviceAuthenticationRequest().SetSegments(segments).Send((response) =>
            {

                requesting = false;
                requestTimer = 0;
                if (!response.HasErrors)
                {
                    // A successful device login clears both cancel flags, so a later Login call
                    // tries the social paths again.
                    instance.isLogInCancelled = false;
                    GooglePlusController.isLogInCancelled = false;
                    GooglePlusController.loggedInOnStart = false;

                    Log.Msg("DeviceID Login success");
                    GlobalController.Instance.UserID = response.UserId;
                }
                else
                {
                    Log.Msg("Login error: " + response.Errors.JSON);
                }
            });
        }
  }

  public static void EventCheck()
  {
    // Asks the server about an earlier request, identified by the ID passed as the first
    // parameter.
    var request = new LogEventRequest_Manual("EVENT_CHECK");
    string prevRequestID = GetParam<string>(0);
    request.SetString("ID", prevRequestID);
    request.Send((response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        // eventCheck is cleared only when the response has no errors.
        instance.eventCheck = false;
        if (result.success != null)
        {
          if (result.success.ContainsKey("CB"))
          {
            var responce = new LogEventResponse(result.success.GetObject("CB"));
            // Wraps the payload stored under "CB" as a normal event response and runs the handler
            // of the last sent event with it, as if that event's own response had just come in.
            instance.lastCallback(responce);
          }
          else if (result.success.ContainsKey("Sync"))
          {
            // A "Sync" answer queues another check for the same ID and sets the timer to 3.
            RequestEventCheck(prevRequestID);
            requestTimer = 3;
          }
        }
      }
    });
  }
  
  public static void NewGameExtra()
  {
    // The lock is taken here and travels as a parameter to NewGameExtraSet, which releases it. It
    // is also released if GAME_INIT fails.
    LockItem li = GlobalLock.Create();
    li.text = "chwila...";
    li.minimalTime = 0;
    
    LogEventRequest_GAME_INIT request = new LogEventRequest_GAME_INIT();
    request.SetLang(PlayerPrefs.GetString("Language", "EN"));
    string heroName = GetParam<string>(0);
    var extraParams = new Dictionary<string, object>();
    // The extra dictionary is read only when the first parameter entry holds more than two items.
    // Otherwise an empty dictionary is passed on.
    if (parameters.First.Value.Count > 2)
    {
      extraParams = GetParam<Dictionary<string, object>>(1);
    }
    
    instance.lastCallback = (response) =>
    {
      if (OnReceive(response).noErrors)
      {
        // Passes the arguments in the order NewGameExtraSet reads them: lock at 0, hero name at 1,
        // extras at 2. The name therefore becomes the event suffix, for example "NG_" plus the
        // name.
        RequestEvent(NewGameExtraSet, li, heroName, extraParams);
      }
      else
      {
        li.Release();
        DialogWindow.AddMessage("Error:", "Failed at GAME_INIT");
      }
    };
    request.Send(instance.lastCallback);
  }
  
  static void NewGameExtraSet()
  {
    LockItem li = GetParam<LockItem>(0);
    string type = GetParam<string>(1);
    
    // The event name is built from the string at index 1, so each value produces its own server
    // event.
    LogEventRequest_Manual request = new LogEventRequest_Manual("NG_" + type);
    var extraParams = GetParam<Dictionary<string, object>>(2);
    
    // Only int, float, bool and string values are copied into the request. A value of any other
    // boxed type, such as a double or long, matches no branch and is left out.
    foreach (var obj in extraParams)
    {
      if (obj.Value is int)
      {
        request.SetInt(obj.Key, (int)obj.Value);
      }
      else if (obj.Value is float)
      {
        request.SetFloat(obj.Key, (float)obj.Value);
      }
      else if (obj.Value is bool)
      {
        request.SetBool(obj.Key, (bool)obj.Value);
      }
      else if (obj.Value is string)
      {
        request.SetString(obj.Key, (string)obj.Value);
      }
    }
    
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        string log = result.success.GetString("Text");
        // Only the exact text "AllOk" counts as success. Any other text is shown to the player as
        // the server's message.
        if (log == "AllOk")
        {
          Main.OnAccountChange();
          Main.gameplayType = GameplayType.Village;
          li.Release();
          
          // BeforeLoadLevel runs before the scene switch, and loading the game is queued
          // afterwards with argument 0.
          BeforeLoadLevel();
          SceneManager.LoadScene("VillageBuilder");
          RequestEvent(LoadGame, 0);
        }
        else
        {
          li.Release();
          DialogWindow.AddMessage("Server Response:", log);
        }
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void CreateHero()
  {
    // The parameters are bottle, lock, refresh delegate, primary skip flag and secondary skip
    // flag, in that order.
    Bottle heroStones = GetParam<Bottle>(0);
    LockItem li = GetParam<LockItem>(1);
    SimpleDelegate refreshDelegate = GetParam<SimpleDelegate>(2);
    LogEventRequest_Manual request = new LogEventRequest_Manual("CREATE_HERO");
    request.SetString("BOTTLE", heroStones.ToString());
    request.SetInt("SKIP_PRIMARY", GetParam<int>(3));
    request.SetInt("SKIP_SECONDARY", GetParam<int>(4));
    
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        // Drops the first two characters of the bottle's name and parses the rest as a HeroType
        // for analytics.
        HeroType heroType = SpecialMath.ToEnum<HeroType>(heroStones.ToString().Substring(2));
        AnalyticsManager.LogHeroRecruit(heroType.ToString());
        GameData.SetMight(result.success.GetInt("Might").Value);
        // Queues a hero reload first, then placement of the new hero, passing the lock and
        // delegate on so the placement step handles them.
        RequestEvent(HeroesLoad, false);
        int id = result.success.GetInt("NewHeroID").Value;
        RequestEvent(PutNewHeroOnAnyFreePlatform, id, li, refreshDelegate);
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK26);

        // When the server also grants an avatar, it is added to the owned list and made current,
        // and the village layer is updated if it exists.
        if (result.success.ContainsKey("AVKEY"))
        {
          string avatar = result.success.GetString("AVKEY");
          GameData.AvatarArray.Add(avatar);
          GameData.CurrentAvatar = avatar;
          var village = ElementManager.GetIfContains<VillageConditionalScript>("ConditionalLayer.Village");
          if (village != null)
          {
            village.SetAvatar(GameData.CurrentAvatar);
          }
        }
      }
    };
    request.Send(instance.lastCallback);
  }
  
  public static void UpgradeHeroRarity()
  {
    int heroId = GetParam<int>(0);
    LockItem li = GetParam<LockItem>(1);
    SimpleDelegate sd = GetParam<SimpleDelegate>(2);
    
    LogEventRequest_Manual request = new LogEventRequest_Manual("UPGRADE_HERO_RARITY");
    request.SetInt("HeroID", heroId);
    request.SetInt("SKIP_PRIMARY", GetParam<int>(3));
    request.SetInt("SKIP_SECONDARY", GetParam<int>(4));
    
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        GameData.SetMight(result.success.GetInt("Might").Value);
        RequestEvent(HeroesLoad, false);
        // The lock and delegate are not handled here. They go to UpgradeHeroRarityPostEvent, which
        // is queued after the hero reload.
        RequestEvent(UpgradeHeroRarityPostEvent, li, sd);
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK111);
      }
    };
    request.Send(instance.lastCallback);
  }
  
  public static void DestroyHero()
  {
    MarkEventAsLegacy();
  }

  public static void DestroyHeroBottle()
  {
    MarkEventAsLegacy();
  }

  #region Legacy Action Not Allowed
  /// <summary>
  /// Answers a removed action locally: shows an error, releases every LockItem found among the
  /// current event's parameters, then clears requesting and moves the queue on, because no server
  /// response will do that.
  /// </summary>
  static void MarkEventAsLegacy()
  {
    DialogWindow.AddMessage("<error>Error", "<error>Legacy Action Not Allowed");
    foreach (object o in parameters.First.Value)
    {
      if (o is LockItem)
      {
        (o as LockItem).Release();
      }
    }

    requesting = false;
    DequeueEvent();
  }
  #endregion
  
  /// <summary>
  /// Sends no request, so it must clear requesting and dequeue itself, just like
  /// GenericFakeEventFunction.
  /// </summary>
  static void UpgradeHeroRarityPostEvent()
  {
    GetParam<LockItem>(0).Release();
    GetParam<SimpleDelegate>(1).Invoke();
    requesting = false;
    DequeueEvent();
  }

  /// <summary>
  /// Runs a caller-supplied delegate as if it were a queued event, so local work can be ordered
  /// between server events.
  /// </summary>
  public static void GenericFakeEventFunction()
  {
    GetParam<SimpleDelegate>(0).Invoke();
    requesting = false;
    DequeueEvent();
  }

  public static void GameInitialize()
  {
    // Sends GAME_INIT with the saved language, defaulting to "EN", and on success logs the start
    // and queues LoadGame with 0.
    LogEventRequest_GAME_INIT request = new LogEventRequest_GAME_INIT();
    request.SetLang(PlayerPrefs.GetString("Language", "EN"));
    instance.lastCallback = (response) =>
    {
      if (OnReceive(response).noErrors)
      {
        AnalyticsManager.LogGameStart();
        AnalyticsManager.LogWorkersMetric(GameData.WorkerLimit);
        RequestEvent(LoadGame, 0);
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void DailyReward()
  {
    // The flag decides whether heroes are reloaded after the reward, which is needed when the
    // reward may include a hero.
    bool hero = GetParam<bool>(0);
    LogEventRequest_DAILY_REWARD request = new LogEventRequest_DAILY_REWARD();
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        if (result.success != null)
        {
          TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK24);
          GameData.SetMight(result.success.GetInt("Might").Value);
          if (hero)
          {
            RequestEvent(HeroesLoad, true);
          }
          // Forwards the reward values the server returns under RD, P and T to analytics.
          AnalyticsManager.LogDailyReward(result.success.GetInt("RD").Value, result.success.GetInt("P").Value, result.success.GetInt("T").Value);
        }
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void WorkerBuy()
  {
    LogEventRequest_WORKER_BUY request = new LogEventRequest_WORKER_BUY();
    instance.lastCallback = (response) =>
    {
      // Analytics and task progress run after OnReceive without checking noErrors. The logged cost
      // uses WorkerLimit - 1, so a WorkerLimit of 3 logs "Builder_3" with GetWorkerCost(2).
      OnReceive(response);
      AnalyticsManager.LogBuyItem("Builder_" + GameData.WorkerLimit, GameData.GetWorkerCost(GameData.WorkerLimit - 1));
      TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK32);
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroSlotBuy()
  {
    LogEventRequest_BUY_HERO_SLOT request = new LogEventRequest_BUY_HERO_SLOT();
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors)
      {
        // The price sent to analytics is the fixed value 50.
        AnalyticsManager.LogBuyItem("Hero Slot", 50);
        if (Main.gameplayType == GameplayType.Village)
        {
          HeroShop.RefreshMarker();
        }
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroSetPlatformID()
  {
    int heroId = GetParam<int>(0);
    int platformId = GetParam<int>(1);
    LogEventRequest_HERO_SET_PLATFORM_ID request = new LogEventRequest_HERO_SET_PLATFORM_ID();
    request.Set_HERO_ID(heroId);
    request.Set_PLATFORM_ID(platformId);
    instance.lastCallback = (response) =>
    {
      OnReceive(response);
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroSetStoreXP()
  {
    int heroId = GetParam<int>(0);
    bool active = GetParam<bool>(1);
    LogEventRequest_HERO_SET_STOREXP request = new LogEventRequest_HERO_SET_STOREXP();
    request.Set_HERO_ID(heroId);
    // The bool is sent as 1 or 0.
    request.Set_STORE_XP(active ? 1 : 0);
    instance.lastCallback = (response) =>
    {
      OnReceive(response);
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroTalentRoll()
  {
    int heroId = GetParam<int>(0);
    bool useBottle = GetParam<bool>(1);
    LockItem li = GetParam<LockItem>(2);
    SimpleDelegate onSuccess = GetParam<SimpleDelegate>(3);
    
    LogEventRequest_HERO_TALENT_ROLL request = new LogEventRequest_HERO_TALENT_ROLL();
    request.Set_HERO_ID(heroId);
    request.Set_USE_BOTTLE(useBottle ? 1 : 0);
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK57);
        int talentType = result.success.GetInt("TalentType").Value;
        GameData.SetMight(result.success.GetInt("Might").Value);
        // The rolled talent is stored as a pending reroll on the hero. HeroTalentSelect later
        // applies it or keeps the old talent, then clears it.
        HeroManager.DictionaryOfHeroes[heroId].RerollTalentType = talentType;
        if (useBottle)
        {
          // One talent switcher bottle is removed locally only when the roll used a bottle.
          BottleManager.RemoveBottle(Bottle.TALENT_SWITCHER);
        }
        AnalyticsManager.LogDrawNewTalent(HeroManager.DictionaryOfHeroes[heroId], (TalentType) talentType);
        li.Release();
        onSuccess();
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroTalentSelect()
  {
    int heroId = GetParam<int>(0);
    int newone = GetParam<int>(1);
    LockItem li = GetParam<LockItem>(2);
    SimpleDelegate onSuccess = GetParam<SimpleDelegate>(3);
    LogEventRequest_Manual request = new LogEventRequest_Manual("HERO_TALENT_SELECT");
    
    request.SetInt("HERO_ID", heroId);
    request.SetInt("NEWONE", newone);
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        int talentType = result.success.GetInt("TalentType").Value;
        HeroManager.DictionaryOfHeroes[heroId].RefreshTalent(talentType);
        // -1 marks that no rerolled talent is pending.
        HeroManager.DictionaryOfHeroes[heroId].RerollTalentType = -1;
        // A newone value of 0 means the old talent was kept. Any other value means the new one was
        // chosen.
        if (newone == 0)
        {
          AnalyticsManager.LogKeepOldTalent(HeroManager.DictionaryOfHeroes[heroId]);
        }
        else
        {
          AnalyticsManager.LogKeepNewTalent(HeroManager.DictionaryOfHeroes[heroId]);
        }
        li.Release();
        onSuccess();
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroTalentUpgrade()
  {
    int heroId = GetParam<int>(0);
    int isCertain = GetParam<int>(1);
    LockItem li = GetParam<LockItem>(2);
    SimpleDelegate onSuccess = GetParam<SimpleDelegate>(3);
    LogEventRequest_HERO_TALENT_UPGRADE request = new LogEventRequest_HERO_TALENT_UPGRADE();
    request.Set_HERO_ID(heroId);
    request.Set_IS_CERTAIN(isCertain);
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        // The server's level is one higher than the value UpgradeTalent takes. For example, a
        // returned Level of 3 calls UpgradeTalent(2).
        int level = result.success.GetInt("Level").Value - 1;
        Hero hero = HeroManager.DictionaryOfHeroes[heroId];
        hero.UpgradeTalent(level);
        GameData.SetMight(result.success.GetInt("Might").Value);
        li.Release();
        AnalyticsManager.LogUpgradeTalent(hero);
        onSuccess();
      }
    };
    request.Send(instance.lastCallback);
  }


  public static void HeroConsumeSkillExp()
  {
    LogEventRequest_HERO_CONSUME_SKILL_EXP request = new LogEventRequest_HERO_CONSUME_SKILL_EXP();
    // Parameters 0 to 6 fill ID, S, M, L, XL, the hero list and H_I in that order, so callers must
    // queue them in that order.
    request.Set_ID(GetParam<int>(0));
    request.Set_S(GetParam<int>(1));
    request.Set_M(GetParam<int>(2));
    request.Set_L(GetParam<int>(3));
    request.Set_XL(GetParam<int>(4));
    request.Set_HEROES(GetParam<List<int>>(5));
    request.Set_H_I(GetParam<GSData>(6));
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        GameData.SetMight(result.success.GetInt("Might").Value);
      }
    };
    request.Send(instance.lastCallback);
  }
  

  public static void HeroConsumeHeroExp()
  {
    LogEventRequest_HERO_CONSUME_HERO_EXP request = new LogEventRequest_HERO_CONSUME_HERO_EXP();
    request.Set_ID(GetParam<int>(0));
    request.Set_S(GetParam<int>(1));
    request.Set_M(GetParam<int>(2));
    request.Set_L(GetParam<int>(3));
    request.Set_XL(GetParam<int>(4));
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        GameData.SetMight(result.success.GetInt("Might").Value);
        int storeXP = result.success.GetInt("StoreXP").Value;
        
        // Refreshes the local experience pool from the server's StoreXP value and reloads
        // mercenary info from the same response.
        GameData.LoadExperiencePool(storeXP);
        MercenaryManager.ReloadMercenaryInfo(result.success.GetObject("MercenaryInfo").BaseData, true);
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroDeath()
  {
    int heroId = GetParam<int>(0);
    string player = null;
    // A player string is read only when the first parameter entry holds more than two items.
    // Otherwise no PLAYER field is sent.
    if (parameters.First.Value.Count > 2)
    {
      player = GetParam<string>(1);
    }

    // During a dungeon battle the dead hero is removed from the stored selection before the server
    // is told. Only the first matching entry is removed.
    if (Main.gameplayType == GameplayType.Battle && Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
    {
      for (int i = 0; i < DungeonHelper.StoredSelectedHeroes.Count(); i++)
      {
        if (SpecialMath.ToInt(DungeonHelper.StoredSelectedHeroes.ElementAt(i)) == heroId)
        {
          // The stored selection is an enumerable, so it is copied to a list, changed and assigned
          // back.
          List<object> list = DungeonHelper.StoredSelectedHeroes.ToList();
          list.RemoveAt(i);
          DungeonHelper.StoredSelectedHeroes = list;
          break;
        }
      }
    }
    
    LogEventRequest_HERO_DEATH request = new LogEventRequest_HERO_DEATH();
    request.Set_ID(heroId);
    if (player != null)
    {
      request.Set_PLAYER(player);
    }
    instance.lastCallback = (response) =>
    {
      OnReceive(response);
    };
    request.Send(instance.lastCallback);
  }

  public static void HeroResurrect()
  {
    int heroId = GetParam<int>(0);
    LogEventRequest_HERO_RESURRECT request = new LogEventRequest_HERO_RESURRECT();
    request.Set_ID(heroId);
    instance.lastCallback = (response) =>
    {
      OnReceive(response);
    };
    request.Send(instance.lastCallback);
  }

  public static void BuyHeroForRunes()
  {
    int amount = GetParam<int>(0);
    string rollType = GetParam<string>(1);
    // storageMode is not sent to the server. It only decides whether the result window is told
    // that a hero was won.
    int storageMode = GetParam<int>(2);
    LogEventRequest_BUY_HERO_FOR_RUNES request = new LogEventRequest_BUY_HERO_FOR_RUNES();
    request.Set_AMMOUNT(amount);
    request.Set_ROLL(rollType);
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        // The roll type string decides which tasks and which analytics are used. The logged cost
        // is amount times 300 for trophies and amount times 100 otherwise, so an amount of 2 logs
        // 600 or 200.
        bool isTrophy = rollType == HeroForRunesWindow.ROLL_TYPE.TROPHIES.ToString();
        if (isTrophy)
        {
          TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK27);
          AnalyticsManager.LogLotteryTrophies(amount, amount * 300);
        }
        else
        {
          TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK117, amount);
          TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK118, amount);
          AnalyticsManager.LogLotteryRunes(amount, amount * 100);
        }
        
        bool containsHero = false;
        // Rewards is read from the raw response as a list of dictionaries, each with a bottle
        // under "B" and a count under "NR".
        var rewards = (IEnumerable<object>) ((IDictionary<string, object>) result.success.BaseData)["Rewards"];
        List<Bottle> outputBottles = new List<Bottle>();
        List<int> outputAmmount = new List<int>();
        for (int i = 0; i < rewards.Count(); i++)
        {
          IDictionary<string,object> type = (IDictionary<string, object>) rewards.ElementAt(i);
          // Enum.Parse accepts the bottle's name or its number as text, and the result is cast to
          // int and back to Bottle.
          Bottle bottle = (Bottle)(int) Enum.Parse(typeof(Bottle), type["B"].ToString());
          int ammount = SpecialMath.ToInt(type["NR"]);
          outputBottles.Add(bottle);
          outputAmmount.Add(ammount);
          // Once a hero bottle has been found, later rewards are not checked, so the flag stays
          // true.
          if (!containsHero)
          {
            containsHero = BottleManager.GetBottleType(bottle) == BottleType.HERO;
          }
          BottleManager.GameSparks.Add(bottle, ammount);
        }
        var heroes = (IEnumerable<object>) ((IDictionary<string, object>) result.success.BaseData)["Heroes"];
        for (int i = 0; i < heroes.Count(); i++)
        {
          IDictionary<string,object> type = (IDictionary<string, object>) heroes.ElementAt(i);
          HeroType heroType = SpecialMath.ToEnum<HeroType>(type["H"]);
          int heroId = SpecialMath.ToInt(type["ID"]);
          TalentType talentType = SpecialMath.ToEnum<TalentType>(type["T"]);
          // Each hero the server returns is created locally at level 1 with its talent and added
          // to the dictionary, the available list and the order list. The order is sorted once
          // after all heroes are added.
          Hero hero = new Hero(heroId, heroType, 1, 0, Talent.Create(talentType), 0, 0, true, null);
          HeroManager.DictionaryOfHeroes.Add(heroId, hero);
          HeroManager.AvailableHeroes.Add(heroId);
          HeroManager.OrderOfHeroes.Add(heroId);
          // Heroes are added to the same output lists as bottles with a count of 1, so analytics
          // and the window show them with the rewards.
          outputBottles.Add(BottleManager.ParseBottle(heroType));
          outputAmmount.Add(1);
          AnalyticsManager.LogHeroRecruit(heroType.ToString());
        }

        for (int i = 0; i < outputBottles.Count; i++)
        {
          if (isTrophy)
          {
            AnalyticsManager.LogLotteryTrophiesItems(outputBottles[i], outputAmmount[i]);
          }
          else
          {
            AnalyticsManager.LogLotteryRunesItems(outputBottles[i], outputAmmount[i]);
          }
        }
        HeroManager.SortOrderOfHeroes();

        GameData.SetMight(result.success.GetInt("Might").Value);
        HeroForRunesWindow el = ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES);
        el.LoadBoughtBottles(outputBottles, outputAmmount, containsHero && storageMode == 0);
      }
    };
    request.Send(instance.lastCallback);
  }

  public static void BuildingMove()
  {
    // In Editor we must check if object to move is allready ON server (have ID)
    // Under normal circumstances we are sure, becouse - it must be done to be visiable in Game :)
    
    Building building = GetParam<Building>(0);
    // -1 means the building has no server ID yet. Such a move is not sent, and requesting is
    // cleared without calling DequeueEvent.
    if (building.GS_BuildingID != -1)
    {
      LogEventRequest_BUILDING_MOVE request = new LogEventRequest_BUILDING_MOVE();
      request.Set_ID(building.GS_BuildingID);
      // Positions are truncated to whole numbers by the cast, so an x of 4.7 is sent as 4.
      request.Set_X((long) building.SavedPosition.x);
      request.Set_Y((long) building.SavedPosition.y);
      instance.lastCallback = (response) =>
      {
        OnReceive(response);
      };
      request.Send(instance.lastCallback);
    }
    else
    {
      requesting = false;
    }
  }

  public static void BuildingMoveConnectable()
  {
    List<Building> list = GetParam<List<Building>>(0);
    List<GSData> posList = new List<GSData>();
    // Every position is collected first. A building without a server ID clears requesting, and the
    // check after the loop then skips the whole batch.
    for (int i = 0; i < list.Count; i++)
    {
      IDictionary<string, object> pos = new Dictionary<string, object>();
      pos.Add("ID", list[i].GS_BuildingID);
      // The positions are cast to int here, while the single move casts them to long.
      pos.Add("PosX", (int) list[i].SavedPosition.x);
      pos.Add("PosY", (int) list[i].SavedPosition.y);
      posList.Add(new GSData(pos));
      if (list[i].GS_BuildingID == -1)
        requesting = false;
    }
    
    if (requesting == false)
      return;
      
    LogEventRequest_BUILDING_MOVE_CONNECTABLE request = new LogEventRequest_BUILDING_MOVE_CONNECTABLE();
    request.Set_POSITIONS(posList);
    instance.lastCallback = (response) =>
    {
      OnReceive(response);
    };
    request.Send(instance.lastCallback);
  }

  public static void BuildingBuy()
  {
    Building building = GetParam<Building>(0);
    bool premium = GetParam<bool>(1);

    LogEventRequest_BUILDING_BUY request = new LogEventRequest_BUILDING_BUY();
    request.Set_TYPE(building.Type.ToString());
    request.Set_X((long) building.SavedPosition.x);
    request.Set_Y((long) building.SavedPosition.y);
    request.Set_PREMIUM(premium ? 1 : 0);
    instance.lastCallback = (response) =>
    {
      OnReceiveStruct result = OnReceive(response);
      if (result.noErrors && result.success != null)
      {
        // The server ID stored here is what BuildingMove and BuildingMoveConnectable later check
        // against -1.
        building.GS_BuildingID = result.success.GetInt("ID").Value;
        int totalTime = result.success.GetInt("TotalTime").Value;
        // A TotalTime of 0 means the building completes at once. Otherwise its progress bar starts
        // at 0 and runs to TotalTime.
        if (totalTime == 0)
        {
          building.ForceComplete();
        }
        else
        {
          building.SetBarTime(0, totalTime);
        }
        Map.AnalyticsLogMapPercent();
      }
    };
    request.Send(instance.lastCallback);
  }
}
