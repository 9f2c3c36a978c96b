/*
 * Drives the boss-selection window, which has a scrolling two-column grid of fourteen regular boss
 * buttons and a separate panel for the ultra boss. OnWindowManagerStart wires every button
 * handler, builds the grid and links each entry of GameData.BossData to its button and predecessor
 * boss. SelectBoss then fills the side panel for the chosen boss: attack, premium, resurrect and
 * blitz buttons, plus health. Update repositions buttons as the list scrolls and ticks a countdown
 * to the next UTC day; a day change clears kill flags. Premium spending goes through confirm
 * dialogs, and a shortfall sends the player to the shop with a LastAction that reopens this window
 * and retries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;
using GameSparks;
using SmartLocalization;
using UnityEngine;

public class BossWindow : GenericWindow
{
  /// <summary>
  /// Number of normal attack chances a boss starts with and is reset to on resurrection; also the
  /// denominator shown on the attack label.
  /// </summary>
  public const int ENTER_LIMIT = 2;
  public const int BLITZ_TAX = 1;
  /// <summary>
  /// Vertical gap between grid rows, used both for the total list height and for each row's offset
  /// while scrolling.
  /// </summary>
  private const float SPACE_BETWEEN_ITEMS = 0.2f;
  /// <summary>
  /// Number of boss buttons instantiated; the fixed SetButtonData calls index the list from 0 to
  /// 13, so this must be at least 14.
  /// </summary>
  private const int BOSS_NUMBER = 14;
  private BossWindow.BossType currentBossType;
  public GameObject shaderClippingArea;
  public GameObject NormalBossWindow;
  public GameObject ultraBossWindow;
  public TextBoxWidthScript attackTxt;
  public TextBoxWidthScript attackPremiumTxt;
  public TextBoxWidthScript resurrectCostTxt;
  public TextBoxWidthScript resurrectTxt;
  public TextBoxWidthScript selectedName;
  public TextBoxWidthScript limitCounter;
  public TextBoxWidthScript ultraBossCounterTextBox;
  public TextBoxWidthScript ultraBossName;
  public TextBox selectedDesc;
  public TextBox timer;
  public TextBox ultraBossDesc;
  public ButtonScript attackNormal;
  public ButtonScript attackPremium;
  public ButtonScript resurrectButton;
  public ButtonScript attackUltraBoss;
  public ButtonScript changeBossType;
  public ProgressBarShaderScript bossHealthBar;
  public TextBox bossHealthText;
  public ButtonScript blitz1;
  public TextBoxWidthScript blitz1label;
  /// <summary>
  /// Blitz price for the current selection, set in SelectBoss and read by OnClickBlitz; it exceeds
  /// BlitzDialog.BLITZ_BOSS_COST only when a premium retry surcharge was added.
  /// </summary>
  private int currBlitzCost;
  private BossMapObjectScript currMapObj;
  private List<BossButtonScript> bossButtonsList;
  private ScrollingManagerY scrollManagerY;
  private float anyItemHeight;
  private float totalItemHeight;
  /// <summary>
  /// Day of month seen on the previous timer tick; null until the first tick, so opening the window
  /// never triggers a reset.
  /// </summary>
  private int? prevDay;
  /// <summary>
  /// Static, so the selected boss carries over between window openings and starts at BOSS1.
  /// </summary>
  private static DungeonHelper.MapName selectedBoss = DungeonHelper.MapName.BOSS1;

  public BossWindow.BossType CurrentBossType
  {
    get
    {
      return this.currentBossType;
    }
    private set
    {
      this.currentBossType = value;
    }
  }

    public DungeonHelper.MapName SelectedBoss
    {
        get
        {
            return BossWindow.selectedBoss;
        }
    }

    /// <summary>
    /// Maps a boss's remaining chances to the premium price of one extra entry: 0 costs 5, -1 costs
    /// 10, -2 costs 20, and any other value, positive ones included, costs 50. SelectBoss only
    /// calls it once chances are at or below zero.
    /// </summary>
    public int GetPremiumCost(int enterTry)
    {
        switch (enterTry)
        {
            case 0:
                return 5;
            case -1:
                return 10;
            case -2:
                return 20;
            default:
                return 50;
        }
    }

  /// <summary>
  /// Returns true as soon as one hero on a platform is not respawning. An empty platform list, or
  /// all heroes respawning, returns false and shows the no-heroes dialog, so callers only need to
  /// check the result.
  /// </summary>
  private bool CheckHero()
  {
    bool anyHeroReady = false;
    using (List<int>.Enumerator enumerator = HeroManager.GetHeroesSelectedOnPlatforms.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        if (!HeroManager.DictionaryOfHeroes[enumerator.Current].IsRespawning)
        {
          anyHeroReady = true;
          break;
        }
      }
    }
    if (!anyHeroReady)
      DialogWindow.AddMessage(Translate.Simple("BossInfo.NoHeroesTitle"), Translate.Simple("BossInfo.NoHeroesDesc"), null, false, null, null, null);
    return anyHeroReady;
  }

  public override void OnWindowManagerStart()
  {
    // Ultra boss texts are set once here, since that panel does not depend on the selected boss.
    this.ultraBossName.SetText("Nidhogg");
    this.ultraBossDesc.SetTextWithRender(Translate.Simple("BossInfo.Nidhogg.Desc"));
    // The boss-type toggle stays hidden until BeforeWindowIsShown finds the Nidhogg event running.
    this.changeBossType.gameObject.SetActive(false);
    this.resurrectTxt.SetText(Translate.Simple("BossWindow.Resurrect") + ":");
    this.limitCounter.SetText(LimitManager.entryCost["BOSS"]);
    // The entry-limit check runs before the hero check. When the limit refuses entry, a speech
    // bubble explains why and no dialog about heroes appears.
    this.attackNormal.OnClickMethod = () =>
    {
                if (EntryLimiter.AllowEntry("BOSS", 0))
                {
                    if (this.CheckHero())
                        this.AttackBoss(BossWindow.selectedBoss, false);
                }
                else
                {
                    SpeechBubble.ShowHelper(null, false, 0.5f, null);
                    SpeechBubble.AddBubble(Translate.Simple("Limit.Boss"), false);
                    SpeechBubble.HideHelper(false);
                }
    };
        this.attackPremium.OnClickMethod = () =>
        {
            // Premium price depends on the selected boss's current chances, e.g. chances -1 gives
            // 10; it is captured here so the confirm text and the analytics call use the same
            // value.
            int premiumCost = this.GetPremiumCost(GameData.BossData[BossWindow.selectedBoss].chances);
            if (!this.CheckHero())
                return;
            if (GameData.Premium >= premiumCost)
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.BossEnter"), Translate.Simple("Dialog.ConfirmPurchase") + "\n" + premiumCost + "<symbols>$</>", () =>
                {
                    AnalyticsManager.LogBattleNextChance(premiumCost, BossWindow.selectedBoss.ToString());
                    this.AttackBoss(BossWindow.selectedBoss, true);
                }, true, null, null, null);
            }
            else
                DialogWindow.AddMessage(Translate.Simple("Dialog.NotEnough"), Translate.Simple("Dialog.VisitShop"), () =>
                {
                    // LastAction is run after the shop closes. It reopens this window and
                    // re-invokes this same handler, so the price check happens again with the new
                    // balance.
                    DialogWindow.LastAction = () =>
                    {
                        WindowManager.OpenWindow(WindowType.BOSS, true);
                        this.attackPremium.OnClickMethod();
                    };
                    WindowManager.OpenShopAtPremium();
                }, true, null, null, null);
        };
    this.resurrectButton.OnClickMethod = () =>
    {
      IDictionary<string, object> dictionary = CacheManager.ReadMisc(MiscCache.BOSS_RESURRECT);
      // The cost key is "C" followed by the resurrection count plus one, capped at the table size.
      // With three entries and BossResurrected 0 the key is "C1"; at 5 it is min(5,2)+1 = "C3", so
      // the last tier repeats for every later resurrection.
      int cost = SpecialMath.ToInt(CacheManager.ReadMisc(MiscCache.BOSS_RESURRECT)["C" + (Mathf.Min(GameData.BossResurrected, dictionary.Count - 1) + 1)], 0);
      if (GameData.Premium < cost)
      {
        int remainingPremium = cost - GameData.Premium;
        DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", remainingPremium.ToString()), () =>
        {
          DialogWindow.LastAction = () =>
          {
            WindowManager.OpenWindow(WindowType.BOSS, true);
            this.resurrectButton.OnClickMethod();
          };
          WindowManager.OpenShopAtPremium();
        }, true, null, null, null);
      }
      else
        DialogWindow.AddMessage(Translate.Simple("Dialog.ResurrectBossTitle"), Translate.Var("Dialog.ResurrectBossBody", SpecialIcons.GetPremium(cost)), () =>
        {
          // SpendPremium is checked again after confirmation; a false result shows the
          // hacked-premium dialog instead of resurrecting.
          if (GameData.SpendPremium(cost))
          {
            GameData.BossResurrected = GameData.BossResurrected + 1;
            // -1 is the sentinel for full health, matching the BossButton default; the boss's
            // chances are restored to ENTER_LIMIT as well.
            GameData.BossData[BossWindow.selectedBoss].remainingBossHealth = -1;
            GameData.SetBossCleared(BossWindow.selectedBoss, false);
            GameData.SetBossChances(BossWindow.selectedBoss, BossWindow.ENTER_LIMIT);
            // Re-runs the boss button's click handler so the panel reflects the uncleared state
            // straight away.
            GameData.BossData[BossWindow.selectedBoss].button.OnClickMethod();
            AnalyticsManager.LogRessurect(cost, BossWindow.selectedBoss);
            GS_Events.RequestEvent(GS_Events.BossResurrect, BossWindow.selectedBoss.ToString());
          }
          else
            DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"), null, false, null, null, null);
        }, true, null, null, null);
    };
    this.attackUltraBoss.OnClickMethod = () =>
    {
      // The ultra boss allows three attacks; the counter rises as soon as the entry request is
      // sent, and the label shows 3 minus this counter.
      if (GameData.UltraBossCounter >= 3 || !this.CheckHero())
        return;
      DungeonHelper.RequestEnterDungeonEvent(DungeonHelper.MapName.ULTRA_BOSS1.ToString(), "ULTRA_BOSS", true, false, false, false, true);
      GameData.UltraBossCounter = GameData.UltraBossCounter + 1;
    };
    this.changeBossType.OnClickMethod = () =>
    {
      this.CurrentBossType = this.CurrentBossType != BossWindow.BossType.REGULAR ? BossWindow.BossType.REGULAR : BossWindow.BossType.SPECIAL;
      this.switchBossType(this.CurrentBossType);
    };
    this.scrollManagerY = new ScrollingManagerY(this.shaderClippingArea, this.gameObject);
    GameObject bossButtonPrefab = Resources.Load<GameObject>("GUI/Prefabs/BossButton");
    // Column width is the prefab collider width plus 0.5. Even indexes go half a column left of
    // the clipping area's centre and odd indexes half a column right, giving two columns.
    float columnWidth = ((BoxCollider2D) bossButtonPrefab.GetComponent<Collider2D>()).size.x + 0.5f;
    this.bossButtonsList = new List<BossButtonScript>();
    for (int index = 0; index < BossWindow.BOSS_NUMBER; ++index)
    {
      BossButtonScript bossButton = Instantiate(bossButtonPrefab).GetComponent<BossButtonScript>();
      bossButton.transform.parent = this.NormalBossWindow.transform;
      bossButton.transform.localPosition = StaticDefinition.Vector3Zero;
      bossButton.transform.position = new Vector3(this.scrollManagerY.GetShaderAreaX - columnWidth / 2f + (index % 2 == 0 ? 0.0f : columnWidth), bossButton.transform.position.z, bossButton.transform.position.z);
      this.bossButtonsList.Add(bossButton);
    }
    if (this.bossButtonsList.Count > 0)
    {
      this.anyItemHeight = ((BoxCollider2D) bossButtonPrefab.GetComponent<Collider2D>()).size.y;
      // Rows are buttons / 2 rounded up; for 14 buttons that is 7 rows, so the height is 7 item
      // heights plus 6 gaps of 0.2.
      this.totalItemHeight = this.anyItemHeight * Mathf.CeilToInt(this.bossButtonsList.Count / 2f) + BossWindow.SPACE_BETWEEN_ITEMS * (Mathf.CeilToInt(this.bossButtonsList.Count / 2f) - 1);
    }
    else
    {
      this.anyItemHeight = 0.0f;
      this.totalItemHeight = 0.0f;
    }
    // Short content is stretched to the visible height, which makes the two soft limits below
    // equal, so the list cannot scroll.
    if (this.totalItemHeight < this.scrollManagerY.GetShaderAreaHeight)
      this.totalItemHeight = this.scrollManagerY.GetShaderAreaHeight;
    // The top limit puts the first row's centre half an item below the area's top edge. The bottom
    // limit is the top limit plus (totalItemHeight - area height), which is the scroll range.
    this.scrollManagerY.SetSoftScrollLimitTop = this.scrollManagerY.GetShaderAreaHeight / 2f - this.anyItemHeight / 2f + this.scrollManagerY.GetShaderAreaY;
    this.scrollManagerY.SetSoftScrollLimitBot = -this.scrollManagerY.GetShaderAreaHeight / 2f + this.totalItemHeight - this.anyItemHeight / 2f + this.scrollManagerY.GetShaderAreaY;
    this.scrollManagerY.SetScrollToSoftLimitTop();
    // Each boss is given its predecessor for unlocking. BOSS1 names itself, which IsUnlocked
    // treats as always unlocked; BOSS2 onwards point at the boss before.
    GameData.BossData[DungeonHelper.MapName.BOSS1].SetButtonData(DungeonHelper.MapName.BOSS1, this.bossButtonsList[0]);
    GameData.BossData[DungeonHelper.MapName.BOSS2].SetButtonData(DungeonHelper.MapName.BOSS1, this.bossButtonsList[1]);
    GameData.BossData[DungeonHelper.MapName.BOSS3].SetButtonData(DungeonHelper.MapName.BOSS2, this.bossButtonsList[2]);
    GameData.BossData[DungeonHelper.MapName.BOSS4].SetButtonData(DungeonHelper.MapName.BOSS3, this.bossButtonsList[3]);
    GameData.BossData[DungeonHelper.MapName.BOSS5].SetButtonData(DungeonHelper.MapName.BOSS4, this.bossButtonsList[4]);
    GameData.BossData[DungeonHelper.MapName.BOSS6].SetButtonData(DungeonHelper.MapName.BOSS5, this.bossButtonsList[5]);
    GameData.BossData[DungeonHelper.MapName.BOSS7].SetButtonData(DungeonHelper.MapName.BOSS6, this.bossButtonsList[6]);
    GameData.BossData[DungeonHelper.MapName.BOSS8].SetButtonData(DungeonHelper.MapName.BOSS7, this.bossButtonsList[7]);
    GameData.BossData[DungeonHelper.MapName.BOSS9].SetButtonData(DungeonHelper.MapName.BOSS8, this.bossButtonsList[8]);
    GameData.BossData[DungeonHelper.MapName.BOSS10].SetButtonData(DungeonHelper.MapName.BOSS9, this.bossButtonsList[9]);
    GameData.BossData[DungeonHelper.MapName.BOSS11].SetButtonData(DungeonHelper.MapName.BOSS10, this.bossButtonsList[10]);
    GameData.BossData[DungeonHelper.MapName.BOSS12].SetButtonData(DungeonHelper.MapName.BOSS11, this.bossButtonsList[11]);
    GameData.BossData[DungeonHelper.MapName.BOSS13].SetButtonData(DungeonHelper.MapName.BOSS12, this.bossButtonsList[12]);
    GameData.BossData[DungeonHelper.MapName.BOSS14].SetButtonData(DungeonHelper.MapName.BOSS13, this.bossButtonsList[13]);
    // Every BossData entry gets its icon by the map name, its map key and a frame refresh; this
    // needs SetButtonData above to have set each button first.
    using (Dictionary<DungeonHelper.MapName, BossWindow.BossButton>.Enumerator enumerator = GameData.BossData.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<DungeonHelper.MapName, BossWindow.BossButton> keyValue = enumerator.Current;
        keyValue.Value.button.icon.sprite = CommonReferences.FindSprite(keyValue.Key.ToString());
        keyValue.Value.button.map = keyValue.Key;
        keyValue.Value.button.RefreshFrame();
        keyValue.Value.button.Create();
      }
    }
    this.blitz1.OnClickMethod = () => this.OnClickBlitz();
  }

  /// <summary>
  /// Handles both a shortfall and a purchase. Without enough premium it offers the shop and retries
  /// through LastAction. When the cost includes a premium surcharge, the entry limiter is skipped;
  /// otherwise one entry must be allowed. The energy icon appears only in that second case.
  /// </summary>
  private void OnClickBlitz()
  {
    if (GameData.Premium < this.currBlitzCost)
    {
      int remainingPremium = this.currBlitzCost - GameData.Premium;
      DialogWindow.AddMessage(Translate.Simple("Blitz.DialogTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(remainingPremium)), () =>
      {
        DialogWindow.LastAction = () =>
        {
          WindowManager.OpenWindow(WindowType.BOSS, true);
          this.OnClickBlitz();
        };
        WindowManager.OpenShopAtPremium();
      }, true, null, null, null);
    }
    else if (this.currBlitzCost > BlitzDialog.BLITZ_BOSS_COST || EntryLimiter.AllowEntry("BOSS", 1))
      DialogWindow.AddMessage(Translate.Simple("Blitz.ConfirmTitle"), Translate.WithParams("Blitz.ConfirmBody", this.currBlitzCost > 0 ? SpecialIcons.GetPremium(this.currBlitzCost) : string.Empty, this.currBlitzCost > BlitzDialog.BLITZ_BOSS_COST ? string.Empty : SpecialIcons.GetEnergy(1 + LimitManager.entryCost["BOSS"])), this.OnBlitzConfirmed, true, null, null, null);
    else
    {
      SpeechBubble.ShowHelper(null, false, 0.5f, null);
      SpeechBubble.AddBubble(Translate.Simple("Limit.Boss"), false);
      SpeechBubble.HideHelper(false);
    }
  }

  /// <summary>
  /// Completes a blitz with no battle: marks the selected boss cleared, refreshes the panel, and
  /// reports a dungeon finish for every hero on a platform. The lock is fully transparent with no
  /// spinner and no minimum time, so it only blocks input while the event is processed.
  /// </summary>
  private void OnBlitzConfirmed()
  {
    GameData.BossData[BossWindow.selectedBoss].cleared = true;
    GameData.BossData[BossWindow.selectedBoss].button.SetKilled(true);
    this.SelectBoss(BossWindow.selectedBoss, this.currMapObj);
    LockItem shield = GlobalLock.Create();
    shield.shieldColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    shield.minimalTime = 0.0f;
    shield.showSnake = false;
    List<int> platformHeroes = new List<int>();
    using (Dictionary<int, Hero>.Enumerator enumerator = HeroManager.DictionaryOfHeroes.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<int, Hero> keyValuePair = enumerator.Current;
        if (keyValuePair.Value.IsOnPlatform)
          platformHeroes.Add(keyValuePair.Key);
      }
    }
    // The iterator is cleared before task and limit progress and the finish event are recorded.
    ElementManager.Get<BlitzDialog>("BlitzDialog").ClearIterator();
    if (TasksManager.ContainsTask(TasksManager.TaskID.TASK41) && TasksManager.GetTaskByID(TasksManager.TaskID.TASK41).parameters[0] == BossWindow.selectedBoss.ToString())
      TasksManager.IncreaseProgress(TasksManager.TaskID.TASK41, 1, 0, true, null, true);
    TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK42, 1, 0, null, true);
    // Limit-task progress is counted at one plus the BOSS entry cost, matching the energy shown on
    // the blitz labels.
    LimitManager.IncreaseLimitTasksProgress(1 + LimitManager.entryCost["BOSS"]);
    GS_Events.RequestEvent(GS_Events.FinishDungeon, BossWindow.selectedBoss.ToString(), 0, 0, 3L, platformHeroes, 1f, shield, new Dictionary<string, object>(), new List<int>(), true, true, false, string.Empty);
    GS_Events.RequestEvent(GS_Events.HeroesLoad, false);
    AnalyticsManager.LogBattleBlitz(BossWindow.selectedBoss.ToString(), BlitzDialog.BLITZ_BOSS_COST, 1);
  }

  /// <summary>
  /// A boss that names itself as predecessor is always unlocked; any other needs a score above zero
  /// on its predecessor.
  /// </summary>
  private bool IsUnlocked(DungeonHelper.MapName mapName)
  {
    if (mapName != GameData.BossData[mapName].prevBoss)
      return DungeonHelper.GetDungeonScore(GameData.BossData[mapName].prevBoss.ToString()) > 0;
    return true;
  }

  /// <summary>
  /// Locked bosses are only marked locked and keep their chance and kill display; stars are
  /// refreshed for every boss either way.
  /// </summary>
  public void Refresh()
  {
    using (Dictionary<DungeonHelper.MapName, BossWindow.BossButton>.Enumerator enumerator = GameData.BossData.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<DungeonHelper.MapName, BossWindow.BossButton> keyValue = enumerator.Current;
        if (this.IsUnlocked(keyValue.Key))
        {
          keyValue.Value.button.SetChances(keyValue.Value.chances);
          keyValue.Value.button.SetKilled(keyValue.Value.cleared);
        }
        else
          keyValue.Value.button.SetToLocked(true);
        keyValue.Value.button.SetStars();
      }
    }
  }

  public override void BeforeWindowIsShown()
  {
    // The header shows remaining ultra boss attacks, e.g. counter 1 gives "2/3".
    this.ultraBossCounterTextBox.SetText(Translate.Simple("BOSS.Attack") + (3 - GameData.UltraBossCounter) + "/3");
    // All boss buttons are hidden here; switchBossType shows them again only for the regular view,
    // so they stay hidden behind the ultra boss panel.
    using (List<BossButtonScript>.Enumerator enumerator = this.bossButtonsList.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.gameObject.SetActive(false);
    }
    CyclicEventManager.CyclicData data = CyclicEventManager.FindEvent(RankingWindow.MiscType.FIGHT_NIDHOGG);
    // While the Nidhogg event runs, the window opens on the ultra boss; the toggle back to regular
    // bosses appears only if MaxMight reaches the BOSS unlock value.
    if (data != null && data.IsStarted() && !data.IsEnded())
    {
      this.CurrentBossType = BossWindow.BossType.SPECIAL;
      if (GameData.MaxMight >= GameData.ModeUnlocks["BOSS"])
        this.changeBossType.gameObject.SetActive(true);
    }
    this.switchBossType(this.CurrentBossType);
  }

  public override void OnWindowClose()
  {
    EntryLimiter.Hide();
    // Clearing the cached map object makes the next SelectBoss look it up again and scroll the
    // world map camera to it.
    this.currMapObj = null;
  }

  private void AttackBoss(DungeonHelper.MapName mapName, bool premiumEnter = false)
  {
    DungeonHelper.RequestEnterDungeonEvent(mapName.ToString(), "BOSS", true, true, premiumEnter, false, false);
  }

  /// <summary>
  /// Clears only the cleared flags of every boss, then redraws; chances and remaining health are
  /// left as they are.
  /// </summary>
  private void Unlock()
  {
    using (Dictionary<DungeonHelper.MapName, BossWindow.BossButton>.Enumerator enumerator = GameData.BossData.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.Value.cleared = false;
    }
    this.Refresh();
  }

  private void Update()
  {
    // Each button is placed by row: index / 2 in integer division, times item height plus gap,
    // below the current scroll. Index 5 is row 2 in the right column, so it sits 2 × (height +
    // 0.2) below the scroll value.
    if (this.scrollManagerY.IsScrollChanged)
    {
      for (int index = 0; index < this.bossButtonsList.Count; ++index)
        this.bossButtonsList[index].transform.localPosition = new Vector3(this.bossButtonsList[index].transform.localPosition.x, this.scrollManagerY.Scroll - (index / 2) * (this.anyItemHeight + BossWindow.SPACE_BETWEEN_ITEMS), this.bossButtonsList[index].transform.localPosition.z);
    }
    // Clicks are blocked on all buttons while the scroll manager reports a drag, so a swipe does
    // not select a boss.
    if (this.scrollManagerY.IsClickBanChanged)
    {
      using (List<BossButtonScript>.Enumerator enumerator = this.bossButtonsList.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.SetClickAllowed = this.scrollManagerY.IsClickAllowed;
      }
    }
    this.RefreshTimer();
  }

  private void RefreshTimer()
  {
    // Work is done only on the frame a new second starts.
    if (!CoreScript.NewSecondStarted)
      return;
    DateTime now = DateTime.UtcNow;
    // Time left until the next UTC midnight, shown as HH:MM:SS; e.g. at 22:15:30 it shows
    // 01:44:30.
    TimeSpan timeSpan = DateTime.UtcNow.AddDays(1.0).Date - now;
    int day = now.Day;
    // Only the day of month is compared, so any change between two ticks counts as a new day.
    if (this.prevDay.HasValue && this.prevDay != day)
    {
      this.Unlock();
      // Input stays locked for two seconds after the reset; the delegate then releases it and
      // picks the view. With the event active the ultra counter is reset; otherwise the window
      // goes to regular bosses if unlocked, or opens the attack window if not.
      LockItem li = GlobalLock.Create();
      DelayDelegate.Add(2f, () =>
      {
        li.Release();
        CyclicEventManager.CyclicData data = CyclicEventManager.FindEvent(RankingWindow.MiscType.FIGHT_NIDHOGG);
        if (data != null && data.IsStarted() && !data.IsEnded())
        {
          GameData.UltraBossCounter = 0;
          this.switchBossType(this.CurrentBossType);
          this.ultraBossCounterTextBox.SetText("Attack " + (3 - GameData.UltraBossCounter) + "/3");
        }
        else if (GameData.MaxMight >= GameData.ModeUnlocks["BOSS"])
          this.switchBossType(BossWindow.BossType.REGULAR);
        else
          WindowManager.OpenWindow(WindowType.ATTACK, false);
      });
    }
    this.prevDay = day;
    this.timer.SetText(timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00"));
    this.timer.RenderText();
  }

  public void SelectBoss(DungeonHelper.MapName bossMap, BossMapObjectScript mapObj = null)
  {
    // Runs before selectedBoss changes, so it refreshes the lock state of the boss that was
    // selected until now.
    GameData.BossData[BossWindow.selectedBoss].button.SetToLocked(!this.IsUnlocked(BossWindow.selectedBoss));
    // The map object is looked up only when the selection changes or none is cached. The camera
    // scrolls only when this method had to find the object itself and the world map is available.
    if (this.currMapObj == null || bossMap != this.currMapObj.level)
    {
      if (mapObj == null)
      {
        mapObj = WorldMapScript.GetBossMapObject(bossMap);
        if (mapObj != null && WorldMapScript.IsAvailable)
          ElementManager.Get<WorldMapCameraScript>("WorldMapCamera").ScrollCameraToPosition(mapObj.transform.position, false);
      }
      this.currMapObj = mapObj;
    }
    BossWindow.selectedBoss = bossMap;
    // Panel buttons follow from chances and cleared. Premium attack shows when no chances remain
    // and the boss is not cleared; normal attack when unlocked and not cleared; resurrect when
    // unlocked and cleared.
    bool hasChances = GameData.BossData[bossMap].chances > 0;
    this.attackPremium.gameObject.SetActive(!hasChances && !GameData.BossData[bossMap].cleared);
    this.attackNormal.gameObject.SetActive(this.IsUnlocked(BossWindow.selectedBoss) && !GameData.BossData[bossMap].cleared);
    this.resurrectButton.gameObject.SetActive(this.IsUnlocked(BossWindow.selectedBoss) && GameData.BossData[bossMap].cleared);
    this.blitz1.gameObject.SetActive(false);
    this.currBlitzCost = BlitzDialog.BLITZ_BOSS_COST;
    if (this.IsUnlocked(BossWindow.selectedBoss))
    {
      if (!GameData.BossData[bossMap].cleared)
      {
        this.blitz1.gameObject.SetActive(true);
        // With no chances left the normal attack is greyed out, and the premium price is added to
        // the blitz cost. With chances 0 the blitz costs BLITZ_BOSS_COST + 5 and needs no energy.
        if (!hasChances)
        {
          this.attackNormal.Disable(Color.white);
          this.attackNormal.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
          int premiumCost = this.GetPremiumCost(GameData.BossData[BossWindow.selectedBoss].chances);
          this.currBlitzCost += premiumCost;
          this.attackPremiumTxt.SetText(Translate.Simple("BOSS.Attack") + " " + premiumCost + "<symbols>$</>");
        }
        else
        {
          this.attackNormal.Enable();
          this.attackNormal.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
      }
      else
      {
        IDictionary<string, object> dictionary = CacheManager.ReadMisc(MiscCache.BOSS_RESURRECT);
        this.resurrectCostTxt.SetText(SpecialIcons.GetPremium(SpecialMath.ToInt(dictionary["C" + (Mathf.Min(GameData.BossResurrected, dictionary.Count - 1) + 1)], 0)));
      }
    }
    // Blitz is enabled only for a boss at three stars; otherwise the label tells the player three
    // stars are required.
    if (GameData.GetBossStars(bossMap) == 3)
    {
      this.blitz1label.Text = Translate.WithParams("Blitz.Single", this.currBlitzCost > 0 ? SpecialIcons.GetPremium(this.currBlitzCost) : string.Empty, this.currBlitzCost > BlitzDialog.BLITZ_BOSS_COST ? string.Empty : SpecialIcons.GetEnergy(1 + LimitManager.entryCost["BOSS"]));
      this.blitz1.Enable(Color.white);
    }
    else
    {
      this.blitz1label.Text = Translate.WithParams("Blitz.Disabled", SpecialIcons.GetStar(3));
      this.blitz1.Disable(Color.white);
    }
    this.selectedName.SetText(Translate.Simple(bossMap.ToString() + ".Name"));
    this.selectedDesc.SetText(Translate.Multiline(bossMap.ToString() + ".Desc", "\n"));
    this.selectedDesc.RenderText();
    // Negative chances are shown as 0, e.g. "(0/2)".
    this.attackTxt.SetText(Translate.Simple("BOSS.Attack") + "(" + (GameData.BossData[BossWindow.selectedBoss].chances >= 0 ? GameData.BossData[BossWindow.selectedBoss].chances : 0) + "/" + BossWindow.ENTER_LIMIT + ")");
    IDictionary<string, object> cache = CacheManager.GetCache(bossMap);
    IDictionary<string, object> heroesData = (IDictionary<string, object>) cache["HEROES_DATA"];
    int maxHealth = 0;
    // Maximum health comes from the first hero entry's CustomHealth in the boss cache and stays 0
    // without it.
    if (heroesData.Count > 0)
    {
      IDictionary<string, object> bossData = (IDictionary<string, object>) heroesData.First().Value;
      if (bossData.ContainsKey("CustomHealth"))
        maxHealth = SpecialMath.ToInt(bossData["CustomHealth"], 0);
    }
    // Remaining health replaces the maximum unless it holds the -1 sentinel; a cleared boss shows
    // 0; the result is clamped to between 0 and the maximum.
    int health = maxHealth;
    if (GameData.BossData[bossMap].remainingBossHealth != -1)
      health = GameData.BossData[bossMap].remainingBossHealth;
    if (GameData.BossData[bossMap].cleared)
      health = 0;
    health = Mathf.Clamp(health, 0, maxHealth);
    this.bossHealthText.SetText(SpecialMath.BossHealthNotation(health));
    this.bossHealthText.RenderText();
    this.bossHealthBar.Percent = (float) health / maxHealth;
  }

  private void switchBossType(BossWindow.BossType bossType)
  {
    // The BOSS entry limiter is shown for both views; OnWindowClose hides it.
    EntryLimiter.Show("BOSS", true);
    switch (bossType)
    {
      case BossWindow.BossType.REGULAR:
        this.ultraBossWindow.SetActive(false);
        this.NormalBossWindow.SetActive(true);
        using (List<BossButtonScript>.Enumerator enumerator = this.bossButtonsList.GetEnumerator())
        {
          while (enumerator.MoveNext())
            enumerator.Current.gameObject.SetActive(true);
        }
        this.scrollManagerY.SetScrollToSoftLimitTop();
        this.Title = Translate.Simple("BossWindow.Title");
        // Clicking the selected boss's button reselects it so the panel matches the grid after the
        // view switches.
        GameData.BossData[BossWindow.selectedBoss].button.OnClickMethod();
        // The current clip bounds are pushed to each button and to both clipping materials, so
        // buttons scrolled outside the area are cut off.
        for (int index = 0; index < this.bossButtonsList.Count; ++index)
          this.bossButtonsList[index].SetShaderProperties(this.scrollManagerY.GetTopShaderValue, this.scrollManagerY.GetBotShaderValue);
        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y).SetFloat("_CLIP_TOP", this.scrollManagerY.GetTopShaderValue);
        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y).SetFloat("_CLIP_DOWN", this.scrollManagerY.GetBotShaderValue);
        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y).SetFloat("_CLIP_TOP", this.scrollManagerY.GetTopShaderValue);
        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y).SetFloat("_CLIP_DOWN", this.scrollManagerY.GetBotShaderValue);
        this.Refresh();
        break;
      case BossWindow.BossType.SPECIAL:
        this.NormalBossWindow.SetActive(false);
        this.ultraBossWindow.SetActive(true);
        this.Title = Translate.Simple("UltraBossWindow.Title");
        // The attack button is greyed out once three ultra boss attacks are used.
        if (GameData.UltraBossCounter < 3)
        {
          this.attackUltraBoss.Enable();
          this.attackUltraBoss.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
          break;
        }
        this.attackUltraBoss.Disable(Color.white);
        this.attackUltraBoss.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
        break;
    }
  }

  public enum BossType
  {
    REGULAR,
    SPECIAL,
  }

  /// <summary>
  /// Per-boss state kept in GameData.BossData: predecessor for unlocking, the grid button, kill
  /// flag, remaining chances and remaining health, where -1 means full.
  /// </summary>
  public class BossButton
  {
    public DungeonHelper.MapName prevBoss;
    public BossButtonScript button;
    public bool cleared;
    public int chances;
    public int remainingBossHealth;

    public BossButton()
    {
      this.cleared = false;
      this.chances = BossWindow.ENTER_LIMIT;
      this.remainingBossHealth = -1;
    }

    /// <summary>
    /// Stores the predecessor and button and copies the current chances and kill flag onto the
    /// button straight away.
    /// </summary>
    public void SetButtonData(DungeonHelper.MapName prevBoss, BossButtonScript button)
    {
      this.prevBoss = prevBoss;
      this.button = button;
      button.SetChances(this.chances);
      button.SetKilled(this.cleared);
    }
  }
}
