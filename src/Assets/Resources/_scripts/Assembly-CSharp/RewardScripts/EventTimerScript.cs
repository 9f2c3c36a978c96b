using System;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// The panel above the ranking and rewards windows that counts down to the end of the shown event (the arena season or a cyclic event) and shows the player's points in it.
/// </summary>
public class EventTimerScript : MonoBehaviour
{
  public TextBox timeLabel;
  public TextBox pointsLabel;

  private static EventTimerScript instance;

  private RewardsWindow.EVENT_TYPE eventType;

  private void Awake()
  {
    instance = this;
  }

  /// <summary>
  /// Tells whether the event is running and when it ends (UTC).
  /// </summary>
  public static void GetEndTime(RewardsWindow.EVENT_TYPE eventType, RankingWindow.MiscType miscType, out bool isValid, out DateTime? endTime)
  {
    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    isValid = false;
    endTime = null;

    if (eventType == RewardsWindow.EVENT_TYPE.ARENA)
    {
      if (GameData.CurrentArenaSeasonEnd > 0)
      {
        endTime = epoch.AddMilliseconds(GameData.CurrentArenaSeasonEnd);
        isValid = endTime.Value > DateTime.UtcNow;
      }
      return;
    }

    CyclicEventManager.CyclicData data = CyclicEventManager.FindEvent(miscType);
    if (data == null)
    {
      return;
    }

    // The progress rewards stay until the real end, the ranking only until the end
    if (eventType == RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS_PROGRESS)
    {
      endTime = epoch.AddMilliseconds(data.RealEnd);
      isValid = data.IsStarted() && !data.IsRealEnded();
    }
    else
    {
      endTime = epoch.AddMilliseconds(data.End);
      isValid = data.IsStarted() && !data.IsEnded();
    }
  }

  public static void RefreshPoints()
  {
    if (instance == null)
    {
      return;
    }

    int points = instance.eventType == RewardsWindow.EVENT_TYPE.ARENA ? EventInfoWindow.LastKnownUserElo : EventInfoWindow.CurrentLastKnownUserPoints;
    instance.pointsLabel.SetTextWithRender(SpecialMath.FormatNumber(points));
  }

  public void SetTimer(RewardsWindow.EVENT_TYPE eventType)
  {
    this.eventType = eventType;
    RefreshTime();
    RefreshPoints();
  }

  public void Show(bool show = true)
  {
    gameObject.SetActive(show);
  }

  private void Update()
  {
    if (CoreScript.NewSecondStarted)
    {
      RefreshTime();
    }
  }

  private void RefreshTime()
  {
    bool isValid;
    DateTime? endTime;
    GetEndTime(eventType, RankingWindow.SelectedMiscType, out isValid, out endTime);

    if (isValid)
    {
      timeLabel.SetTextWithRender(SpecialMath.Format(Mathf.Max(0, (int)(endTime.Value - DateTime.UtcNow).TotalSeconds)));
    }
    else
    {
      timeLabel.SetTextWithRender(Translate.Multiline("RewardsWindow.EventEnded"));
    }
  }
}
