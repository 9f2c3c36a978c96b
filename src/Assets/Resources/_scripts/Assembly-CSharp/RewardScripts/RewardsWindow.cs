/*
 * Shows a list of rank-based or points-based rewards for the arena or a cyclic event. The caller
 * sets currType, which picks the title, the cache source and the timer. After the window is shown,
 * RefreshRewards reads the list from CacheManager. SetRewards then builds one RewardEntryScript
 * row per item and puts them in the stack panel. For points-based rewards it scrolls toward the
 * last completed row, then refreshes the panel again after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RewardsWindow : GenericWindow
{
  [HideInInspector]
  public RewardsWindow.EVENT_TYPE currType;
  public GUIStackPanel rewardsEntriesStackPanel;
  public GUIScrollBehaviour scrollBehaviour;
  private List<RewardEntryScript> rewardsEntries;

  public override void OnWindowManagerStart()
  {
    rewardsEntries = new List<RewardEntryScript>();
  }

  public override void BeforeWindowIsShown()
  {
    switch (currType)
    {
      case RewardsWindow.EVENT_TYPE.ARENA:
        Title = Translate.Simple("RewardsWindow.Arena.Title");
        break;
      case RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS:
      case RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS_PROGRESS:
        Title = Translate.Simple("Ranking.Event." + RankingWindow.SelectedMiscType.ToString());
        break;
    }
    ElementManager.Get<EventTimerScript>("EventTimer").Show();
  }

  public override void AfterWindowIsShown()
  {
    RefreshRewards();
    base.AfterWindowIsShown();
  }

  public void RefreshRewards()
  {
    switch (currType)
    {
      case RewardsWindow.EVENT_TYPE.ARENA:
        IEnumerable<object> objects = (IEnumerable<object>) CacheManager.ReadMisc(MiscCache.ARENA_REWARDS)["Season"];
        // The seasons repeat cyclically. For example, season 7 with 3 stored seasons uses index 1.
        int index = GameData.CurrentArenaSeason % objects.Count();
        SetRewards(objects.ElementAt(index) as IEnumerable<object>);
        break;
      case RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS:
        SetRewards(CacheManager.ReadMisc(MiscCache.CYCLIC_EVENTS_REWARDS)[CyclicEventManager.FindEvent(RankingWindow.SelectedMiscType)._id] as IEnumerable<object>);
        break;
      case RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS_PROGRESS:
        SetRewards(CacheManager.ReadMisc(MiscCache.CYCLIC_EVENTS_PROGRESS_REWARDS)[CyclicEventManager.FindEvent(RankingWindow.SelectedMiscType)._id] as IEnumerable<object>, true);
        break;
    }
    ElementManager.Get<EventTimerScript>("EventTimer").SetTimer(currType);
  }

  /// <summary>
  /// Each item must be a dictionary. In rank mode it has "End", and in progress mode it has "Req",
  /// and in both it has "Rewards".
  /// </summary>
  private void SetRewards(IEnumerable<object> rewards, bool progressRewards = false)
  {
    List<GameObject> gameObjectList = new List<GameObject>();
    GameObject entryPrefab = Resources.Load<GameObject>("GUI/Prefabs/RewardEntry");
    GameObject bottleSlotPrefab = Resources.Load<GameObject>("GUI/Prefabs/BindableBottleSlot");
    int count = rewards.Count();
    float? completedHeight = null;
    for (int index = 0; index < count; ++index)
    {
      GameObject entryObject = Instantiate(entryPrefab);
      RewardEntryScript entry = entryObject.GetComponent<RewardEntryScript>();
      if (progressRewards)
      {
        entry.BindProgressRewards(rewards.ElementAt(index) as IDictionary<string, object>, bottleSlotPrefab, index);
        if (entry.completedIcon.activeInHierarchy)
        {
          // This adds up the height plus spacing of every completed row. Two rows 3.0 high with
          // 0.2 spacing give 6.4.
          completedHeight = completedHeight.GetValueOrDefault() + entry.autoPanel.panelSize.y + scrollBehaviour.Target.SpaceBetweenElements.y;
        }
      }
      else
      {
        // Ranks start at 1, and each later entry starts one past the previous "End". Ends of 3 and
        // 10 give "#1 - #3" and "#4 - #10".
        int prevPosLimit = 1;
        if (index > 0)
          prevPosLimit = 1 + SpecialMath.ToInt((rewards.ElementAt(index - 1) as IDictionary<string, object>)["End"]);
        entry.BindRewards(rewards.ElementAt(index) as IDictionary<string, object>, bottleSlotPrefab, prevPosLimit);
      }
      rewardsEntries.Add(entry);
      gameObjectList.Add(entryObject);
    }
    rewardsEntriesStackPanel.LockRefreshFromEvents = true;
    rewardsEntriesStackPanel.ItemsSource.ReplaceWith(gameObjectList);
    if (completedHeight.HasValue)
    {
      // This puts the end of the completed rows at the middle of the view, clamped to the scroll
      // limits. With Top 0, a total of 6.4 and a view 10 high, 6.4 - 5 gives a scroll of 1.4.
      scrollBehaviour.SetScrollY(Mathf.Clamp(scrollBehaviour.ScrollManager.SoftScrollLimit.Top + completedHeight.Value - scrollBehaviour.WorkingArea.height / 2f, scrollBehaviour.ScrollManager.SoftScrollLimit.Top, scrollBehaviour.ScrollManager.SoftScrollLimit.Bottom));
    }
    // The panel is refreshed once more after 0.6 seconds, because automatic refresh from events
    // was just turned off.
    this.StartCoroutine("Refresherer");
  }

  public IEnumerator Refresherer()
  {
    yield return new WaitForSeconds(0.6f);
    rewardsEntriesStackPanel.Refresh();
  }

  public override void OnWindowClose()
  {
    scrollBehaviour.ClearManualScroll();
  }

  public enum EVENT_TYPE
  {
    ARENA,
    CYCLIC_EVENTS,
    CYCLIC_EVENTS_PROGRESS,
  }
}
