/*
 * Sends a click on the uber mode button to one of three windows: selection when no uber is active,
 * summary when it is finished or its time is up, otherwise entry.
 */
using UnityEngine;
using GameSparks.Core;

public class UberModeButtonScript : BBSButton 
{
  public override void Start()
  {
    OnClickMethod = ExecuteClick;
  }

  public static void ExecuteClick()
  {
    if (GuildWindow.ActiveUber == null)
    {
      WindowManager.OpenWindow(WindowType.UBER_MODE_SELECTWINDOW);
    }
    else if (GuildWindow.UberState == 100 || GuildWindow.UberStart <= 0)
    {
      WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW);
    }
    else
    {
      WindowManager.OpenWindow(WindowType.UBER_MODE_ENTER_WINDOW);
    }
  }
}
