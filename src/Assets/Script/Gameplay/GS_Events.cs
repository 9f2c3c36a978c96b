#region USING_DIRECTIVES
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Device = StaticDefinition;
#endregion

public partial class GS_Events {

    // Another version's Segment and OnReceiveStruct: the build uses those of Scripts/Processes/GS_Events.cs.
#if false
    /// 
    /// Segment that the game is in that can impact GS_Events
    /// 
    public enum Segment {
        LORLEZA,
        XYR
    };

    #region GS_Event_Send_Definition

    /// 
    /// A struct that signifies that defines what information is received
    /// from the servers.
    /// 
    /// No Errors, Success Dictionary, Failure Dictionary
    /// 
    private class OnReceiveStruct {
        public bool noErrors;
        public GameSparks.Core.GSData success;
        public GameSparks.Core.GSData failure;

        public OnReceiveStruct() {
            noErrors = false;
            success = null;
            failure = null;
        }
    }

    #endregion
#endif

    #region InvaderGive
    public static void InvaderGive() {
        string messageGuid = GetParam<string>(0);
        int heroID = GetParam<int>(1);
        LockItem li = GetParam<LockItem>(2);

        GameSparks.Api.Requests.LogEventRequest_Manual e = new GameSparks.Api.Requests.LogEventRequest_Manual("INVADER_GIVE");
        e.SetString("MessageID", messageGuid);
        e.SetInt("HeroID", heroID);

        instance.lastCallback = response => {
            var onResp = OnReceive(response);
            if (onResp.noErrors) {
                string errorCode = onResp.success.GetString("ErrorCode");
                if (!String.IsNullOrEmpty(errorCode)) {
                    if (errorCode == "InfluenceLimitReached") {
                        // Am I getting fudged by paid influence slots?
                        if (InvadersManager.Instance.InfluenceLimit - 1 < CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS).Count) {
                            string free25Extra = Translate.Simple("InvaderGive.Error.InfluenceLimitReached.Extra");
                            DialogWindow.AddMessage(
                                Translate.Simple("InvaderGive.Error.Any.Title"),
                                Translate.Simple("InvaderGive.Error." + errorCode + ".Body") + " " + free25Extra,
                                delegate () {
                                    WindowManager.OpenWindow(WindowType.INFLUENCES);
                                    GS_Events.RequestEvent(new SimpleDelegate(GenericFakeEventFunction), new object[] {
                                        new SimpleDelegate(() => {
                                            if (WindowManager.CurrentWindow == WindowType.INFLUENCES) {
                                                ElementManager.Get<InfluencesWindow>("WindowType."+ WindowType.INFLUENCES).ClickOnEmptySlot();
                                            }
                                        }) });
                                    });
                        } else {
                            DialogWindow.AddMessage(Translate.Simple("InvaderGive.Error.Any.Title"), Translate.Simple("InvaderGive.Error." + errorCode + ".Body"), delegate () {
                                WindowManager.OpenWindow(WindowType.INFLUENCES);
                            });
                        }
                    } else {
                        DialogWindow.AddTranslatedMessage("InvaderGive.Error.Any.Title", "InvaderGive.Error." + errorCode + ".Body");
                    }
                } else {
                    Hero hero = HeroManager.DictionaryOfHeroes[heroID];
                    hero.Invader = true;
                    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK21, 1, 0);
                    if (hero.IsOnPlatform) { // Check if hero is on platform
                        foreach (KeyValuePair<int, Building> item in Map.FindAllBuildingsByType(Building.BUILDING_TYPE.HERO_PLATFORM)) { // Loop through all platforms
                            HeroPlatform platform = item.Value as HeroPlatform;
                            if (platform.HeroId == heroID) { // Check if it is the correct platform
                                platform.AssignHero(-1);
                                break;
                            }
                        }
                        HeroManager.RemoveFromHeroesSelectedOnPlatforms(heroID);
                    }

                    InvadersManager.Instance.LoadInfluenceData(
                        onResp.success.GetString("PID"),
                        (int)onResp.success.GetInt("Time"),
                        (int)onResp.success.GetInt("Defenses")
                    );
                }
                li.Release();
            }
        };

        e.Send(instance.lastCallback);
    }
    #endregion

  #region UseUltraStone
  public static void UseUltraStone() {
    GameSparks.Api.Requests.LogEventRequest_Manual e = new GameSparks.Api.Requests.LogEventRequest_Manual("USE_ULTRA_STONE");
    LockItem li = GetParam<LockItem>(0);
    SimpleDelegate sim = GetParam<SimpleDelegate>(1);
    int heroID = GetParam<int>(2);

    e.SetInt("HERO_ID", heroID);

    instance.lastCallback = response => {
      OnReceiveStruct onResp = OnReceive(response);
      if(onResp.noErrors) {
        li.Release();
        sim.Invoke();
      }
    };
    e.Send(instance.lastCallback);
  }
  #endregion

  #region ChangeLang
  public static void ChangeLang() {
    GameSparks.Api.Requests.LogEventRequest_Manual e = new GameSparks.Api.Requests.LogEventRequest_Manual("CHANGE_LANG");
    e.SetString("LANG", GetParam<string>(0));
    instance.lastCallback = response => OnReceive(response);
    e.Send(instance.lastCallback);
  }
  #endregion

  #region EventAchievedClear
  public static void EventAchievedClear() {
    GameSparks.Api.Requests.LogEventRequest_Manual e = new GameSparks.Api.Requests.LogEventRequest_Manual("EVENT_ACHIEVED_CLEAR");
    instance.lastCallback = response => OnReceive(response);
    e.Send(instance.lastCallback);
  }
  #endregion

  #region Attribution
  public static void SetAttribution() {
    var e = new GameSparks.Api.Requests.LogEventRequest_Manual("SET_ATTRIBUTION");
    e.SetString("ADGROUP", GetParam<string>(0));
    e.SetString("CREATIVE", GetParam<string>(1));
    e.SetString("CAMPAIGN", GetParam<string>(2));
    e.SetString("NETWORK", GetParam<string>(3));
    instance.lastCallback = response => OnReceive(response);
    e.Send(instance.lastCallback);
  }
  #endregion

  #region ChangeGameplayType
  /// 
  /// Request to change the gameplay and the state of the game
  /// 
  public static void ChangeGameplayType() {
    GameplayType gType = SpecialMath.ToEnum<GameplayType>(GetParam<object>(0));
    GameplaySubType gST = GameplaySubType.Normal;
    if (Main.gameplayType == GameplayType.Village && gType == GameplayType.Village) {
      Main.CurrView = ViewType.Normal;
    }

    switch (gType) {
      default:
        break;
      /// 
      /// Attack gameplay type
      /// 
      case GameplayType.Attack:
        #region OnSuccess
        Main.openOnStart = WindowType.NONE;
        string playerID = GetParam<string>(1);
        Main.COMBAT_TYPE selectedType = SpecialMath.ToEnum<Main.COMBAT_TYPE>(GetParam<object>(2));
        // If it is ranking combat type, and rankingAsRandom is true, force random.
        if (DevOptions.rankingAsRandom && selectedType == Main.COMBAT_TYPE.RANKING) {
          selectedType = Main.COMBAT_TYPE.RANDOM;
        }
        if (selectedType == Main.COMBAT_TYPE.DUNGEON) {
            if (DungeonHelper.IsBossMode) {//major hack not great
                Main.openOnStart = WindowType.BOSS;
            }
          Main.selectedType = selectedType;
          Main.DungeonID = playerID;
          DungeonHelper.LastKnownMapName = Main.DungeonID;
          Main.DungeonType = GetParam<string>(3);
          DungeonHelper.bossPremiumEnter = GetParam<bool>(4);
          GetParam<SimpleDelegate>(5)();
        } else {
          ShieldDisplayScript sds = ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay");

          if(sds != null && sds.IsShielded() && !Tutorial.isTutorial) {
            #region Warn about removing shield
            if (parameters.First.Value.Count > 4) {
              gST = GetParam<GameplaySubType>(3);
            }
            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();

            DialogWindow.AddMessage(Translate.Simple("ShieldLose"), Translate.Simple("ShieldLoseInfo"), delegate() {
              ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
              AnalyticsManager.LogShieldDeactivate("StartBattle");
              Main.PlayerID = playerID;
              Main.selectedType = selectedType;
              Main.gameplayType = gType;
              Main.gameplaySubType = gST;
              ApplyDelayedReload();
            });

            DequeueEvent();
            return;
            #endregion Warn about removing shield
          } else {
            Main.PlayerID = playerID;
            Main.selectedType = selectedType;
            if (parameters.First.Value.Count > 4) {
              gST = GetParam<GameplaySubType>(3);
            }
            if (Tutorial.allowAttack) {
              Tutorial.allowAttack = false;
              Tutorial.isTutorial = false;
            }
          }
        }
        #endregion
        break;
      /// 
      /// View gameplay type
      /// 
      case GameplayType.View:
        #region OnSuccess
        Main.PlayerID = GetParam<string>(1);
        #endregion
        break;
      /// 
      /// Defense gameplay type
      /// 
      case GameplayType.Defence:
        #region OnSuccess
        GetParam<SimpleDelegate>(1)();
        #endregion
        break;
      /// 
      /// Arena gameplay type
      /// 
      case GameplayType.Arena:
        #region OnSuccess
        Main.PlayerID = GetParam<string>(1);
        #endregion
        break;
     }
    Main.gameplayType = gType;
    Main.gameplaySubType = gST;
    ApplyDelayedReload();
    DequeueEvent();
  }

  public static void PutNewHeroOnAnyFreePlatform() {
    int heroID = GetParam<int>(0);
    SimpleDelegate del = GetParam<SimpleDelegate>(2);

    if( HeroManager.DictionaryOfHeroes.ContainsKey(heroID) &&
        HeroManager.CheckIfHeroOrTypeIsSelected(heroID) == false) {
      foreach (KeyValuePair<int, Building> item in Map.FindAllBuildingsByType(Building.BUILDING_TYPE.HERO_PLATFORM)) {
        HeroPlatform platform = (HeroPlatform)item.Value;
        if (platform.HeroId == -1) {
          platform.AssignHero(heroID);
          HeroManager.AddToHeroesSelectedOnPlatforms(heroID);
          RequestEvent(new SimpleDelegate(HeroSetPlatformID), new object[] { heroID, platform.GS_BuildingID });
          break;
        }
      }
    }
    GetParam<LockItem>(1).Release();
    del();
    DequeueEvent();
  }

  private static void ApplyDelayedReload() {
    ServerSyncScript sssScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");

    if (sssScript != null) {
      sssScript.SetText(String.Empty);
      sssScript.gameObject.SetActive(true);
    }

    DelayDelegate.Add(0.05f, () => {
      BeforeLoadLevel();
      SceneManager.LoadScene("VillageBuilder");
    });
  }
    #endregion

    #region SendLogoutMessage
    /// 
    /// Notifies the backend that this device logged out.
    /// 
    public static void SendLogOutMessage() {
        var e = new GameSparks.Api.Requests.LogEventRequest_Manual("SEND_LOGOUT");
        e.SetString("DID", Device.GetDeviceID());
        e.Send(response => {
            if (response.HasErrors == false) {
                Log.Msg("Sent logout message");
            } else {
                Log.Error(response.Errors.JSON);
            }
        });
    }
  #endregion

  #region PingGS
  public static void PingGS() {
    var e = new GameSparks.Api.Requests.LogEventRequest_Manual("PING");
    Stopwatch sw = Stopwatch.StartNew();
    instance.lastCallback = response => {
      OnReceiveStruct onResp = OnReceive(response);
      if (onResp.noErrors) {
        Log.Msg("Pong with ms : " + sw.ElapsedMilliseconds);
      } else {
        Log.Error("Pong with error ms : " + sw.ElapsedMilliseconds);
      }
      sw.Stop();
    };
    e.Send(instance.lastCallback);
  }
#endregion

#region SetTimersForDefenseSpells
    // New defense spells no longer send start timestamp, they send duration. We initialize them after we get the response
    private static void SetTimersForDefenseSpells(OnReceiveStruct onResp) {
      GameData.Magic.defenseSpellBaseDuration = onResp.success.GetDouble("SpellDuration").Value / 1000;
      for(int i = 0; i < GameData.Magic.MagicTimes.Count; i++) {
        if(GameData.Magic.MagicTimes[i] == null) {
          GameData.Magic.MagicTimes[i] = GameData.Magic.defenseSpellBaseDuration + GameData.Magic.elapsedTime;
          return;
        }
      }
    }
#endregion SetTimersForDefenseSpells

#region GatherResourcesFromFarm
    public static void PlantResources() { 
        // [0] = Resource Type, [1] = FarmUID, [2] = Farm
        Farm.resourceType resource = GetParam<Farm.resourceType>(0);
        string farmUID = ("ID_" + GetParam<int>(1).ToString());
        var e = new GameSparks.Api.Requests.LogEventRequest_Manual("PLANT_RESOURCES");
        Farm farm = GetParam<Farm>(2);

        e.SetString("Resource", resource.ToString());
        e.SetString("FarmUID", farmUID.ToString());

        instance.lastCallback = response => {
            OnReceiveStruct onResp = OnReceive(response);
            if (onResp.noErrors) {
                if(GameData.AvailableWorkers != onResp.success.GetInt("WORKERS") || onResp.success.GetInt("WORKERS") == null) {
                    if(onResp.success.GetInt("WORKERS") != null && GameData.AvailableWorkers < onResp.success.GetInt("WORKERS")) // SefCheck - return a worker
                    {
                        GameData.ReturnWorker();

                    }else if (onResp.success.GetInt("WORKERS") != null && GameData.AvailableWorkers > onResp.success.GetInt("WORKERS")) // SefCheck - use worker
                    {
                        GameData.UseWorker();
                    }
                }

                farm.setTime(((long)onResp.success.GetLong("HARVESTTIME")) / 1000, (long)onResp.success.GetLong("STARTTIME") / 1000);

                int ammount = Mathf.FloorToInt(onResp.success.GetFloat("AMMOUNT").Value);
                Farm.resourceType type = SpecialMath.ToEnum<Farm.resourceType>(onResp.success.GetString("HARVESTED"));

                farm.RecievedRespose(type, ammount);
            }

        };
        e.Send(instance.lastCallback);
    }

    
    public static void SyncFarm() {
        string farmUID = ("ID_" + GetParam<int>(0).ToString());
        var e = new GameSparks.Api.Requests.LogEventRequest_Manual("SYNC_FARM");
        Farm farm = GetParam<Farm>(1);

        e.SetString("FarmUID", farmUID.ToString());
        instance.lastCallback = response => {
            var onResp = OnReceive(response);
            if(onResp.noErrors) {
                long harvestTime = 1;
				long startTime = 0;
                if(onResp.success.ContainsKey("HARVESTTIME")) {
                 harvestTime = ((long)onResp.success.GetLong("HARVESTTIME"));
				}
				if(onResp.success.ContainsKey("STARTTIME")) {
				 startTime = ((long)onResp.success.GetLong("STARTTIME"));
				}
                farm.setTime(harvestTime/1000, startTime/1000);
                Farm.resourceType type = SpecialMath.ToEnum<Farm.resourceType>(onResp.success.GetString("PLANTED"));
                farm.GatheredResource = type;
            }
        };
        e.Send(instance.lastCallback);
    }
    #endregion

#region ApplyUnitSkin
  public static void ApplyUnitSkin() {
    string unitType = GetParam<string>(0);
    string skinId = GetParam<string>(1);
    SimpleDelegate successfulCallback = GetParam<SimpleDelegate>(2);

    GameSparks.Api.Requests.LogEventRequest_Manual e = new GameSparks.Api.Requests.LogEventRequest_Manual("APPLY_UNIT_SKIN");
    e.SetString("UNIT_TYPE", unitType);
    e.SetString("SKIN_ID", skinId);

    instance.lastCallback = response => {
      OnReceiveStruct onResp = OnReceive(response);
      if(onResp.noErrors) {
        successfulCallback();
      }
    };

    e.Send(instance.lastCallback);
  }
#endregion
}
