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
        int index = GameData.CurrentArenaSeason % objects.Count<object>();
        SetRewards(objects.ElementAt<object>(index) as IEnumerable<object>);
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

  private void SetRewards(IEnumerable<object> rewards, bool progressRewards = false)
  {
    List<GameObject> gameObjectList = new List<GameObject>();
    GameObject original1 = Resources.Load<GameObject>("GUI/Prefabs/RewardEntry");
    GameObject original2 = Resources.Load<GameObject>("GUI/Prefabs/BindableBottleSlot");
    int count = rewards.Count<object>();
    float? nullable1 = new float?();
    for (int index = 0; index < count; ++index)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original1);
      RewardEntryScript component = gameObject.GetComponent<RewardEntryScript>();
      if (progressRewards)
      {
        component.BindProgressRewards(rewards.ElementAt<object>(index) as IDictionary<string, object>, original2, index);
        if (component.completedIcon.activeInHierarchy)
        {
          nullable1 = new float?(nullable1.GetValueOrDefault() + component.autoPanel.panelSize.y + scrollBehaviour.Target.SpaceBetweenElements.y);
        }
      }
      else
      {
        int prevPosLimit = 1;
        if (index > 0)
          prevPosLimit = 1 + SpecialMath.ToInt((rewards.ElementAt<object>(index - 1) as IDictionary<string, object>)["End"]);
        component.BindRewards(rewards.ElementAt<object>(index) as IDictionary<string, object>, original2, prevPosLimit);
      }
      rewardsEntries.Add(component);
      gameObjectList.Add(gameObject);
    }
    rewardsEntriesStackPanel.LockRefreshFromEvents = true;
    rewardsEntriesStackPanel.ItemsSource.ReplaceWith((IEnumerable<GameObject>) gameObjectList);
    if (nullable1.HasValue)
    {
      float? nullable2 = new float?(scrollBehaviour.ScrollManager.SoftScrollLimit.Top + nullable1.Value - scrollBehaviour.WorkingArea.height / 2f);
      float? nullable3 = nullable2.HasValue ? new float?(Mathf.Clamp(nullable2.GetValueOrDefault(), scrollBehaviour.ScrollManager.SoftScrollLimit.Top, scrollBehaviour.ScrollManager.SoftScrollLimit.Bottom)) : new float?();
      scrollBehaviour.SetScrollY(nullable3.Value);
    }
    this.StartCoroutine("Refresherer");
  }

  public IEnumerator Refresherer()
  {
    yield return (object) new WaitForSeconds(0.6f);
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
