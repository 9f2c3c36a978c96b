/*
 * Shows the guild's active uber run and lets the player attack it or edit the uber hero party.
 * OnWindowManagerStart wires the buttons once. BeforeWindowIsShown fills the title, description
 * and icon from GuildWindow.ActiveUber, taking the icon sprite from the select window's icons
 * array. Update then refreshes the cooldown, progress and remaining time every frame from
 * GuildWindow's static values. Attacking first checks the party and offense spells, asks for
 * confirmation when something is lacking, then sends the enter request; when the mode's time runs
 * out, Update switches to the summary window once per showing.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using UnityEngine;
using CatlikeCoding.TextBox;

public class UberModeEnterWindow : GenericWindow
{
  public ButtonScript attackButton;
  public ButtonScript partyButton;
  public ButtonScript rewardsInfoButton;

  public TextBox timeRemaining;
  public TextBox userName;
  public TextBox uberState;
  public SpriteRenderer icon;
  public TextBox description;
  public TextBox attackText;
  public TextBox modeTimeLeft;
  public TextBox lbRnaking;

  /// <summary>
  /// Guards Update so that the member request and the switch to the summary window happen only
  /// once; BeforeWindowIsShown resets it on each showing.
  /// </summary>
  bool windowChanged = false;

  public override void OnWindowManagerStart()
  {
    lbRnaking.SetText(Translate.Simple("Uber.Ranking"));

    attackButton.OnClickMethod = (() =>
    {
      string message = string.Empty;
      bool empty = false;
      bool knockedOut = false;
      int invalidCounter = 0;

      // Counts party slots that cannot fight: empty, holding a hero id not in DictionaryOfHeroes,
      // or holding a respawning hero. For example, three slots with one null and one respawning
      // give invalidCounter 2, so both warning lines are added below.
      for (int i = 0; i < HeroManager.HeroPartyUber.Length; i++)
      {
        if (HeroManager.HeroPartyUber[i] == null || !HeroManager.DictionaryOfHeroes.ContainsKey((int)HeroManager.HeroPartyUber[i]))
        {
          empty = true;
          invalidCounter++;
        }
        else if (HeroManager.DictionaryOfHeroes[(int)HeroManager.HeroPartyUber[i]].IsRespawning)
        {
          knockedOut = true;
          invalidCounter++;
        }

      }

      //nothingAvailable
      if (invalidCounter == HeroManager.HeroPartyUber.Length)
      {
        // Reached only when every slot is invalid; instead of offering to attack anyway, the
        // dialog's callback opens the party selector.
        DialogWindow.AddMessage(Translate.Simple("PartySelector.NothingAvailable.Title"), Translate.Simple("PartySelector.NothingAvailable.Body"),
          OpenUberPartySelector);
      }
      else
      {
        if (empty) message += Translate.Simple("PartySelector.HeroMissing") + "\n";

        if (knockedOut) message += Translate.Simple("WildHuntNotReadyInfo.NoHero") + "\n";

        // A missing-spell warning is added when fewer offense spells are purchased than there are
        // available slots.
        if (GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.OFFENSE) < GameData.Magic.availableSlots)
          message += Translate.Simple("WildHuntNotReadyInfo.NoSpell") + "\n";

        // Any warning turns into a confirmation dialog whose callback is StartUber; a party with
        // no warnings enters directly.
        if (!message.Equals(string.Empty))
        {
          message += Translate.Simple("WildHuntNotReadyInfo.Question");
          DialogWindow.AddMessage(Translate.Simple("WildHuntNotReadyInfo.Title"), message, StartUber);
        }
        else
        {
          StartUber();
        }
      }
    });

      partyButton.OnClickMethod = OpenUberPartySelector;

      rewardsInfoButton.OnClickMethod = () =>
      {
        UberModeSelectWindow.ShowRewardInfo();
      };
  }

  void OpenUberPartySelector()
  {
    WindowManager.OpenPartySelectorWindow(HeroManager.HeroPartyUber, () =>
    {
      // Callback given to the party selector; it sends HeroPartyUber to the server as the UBER
      // party.
      GS_Events.RequestEvent(GS_Events.SetParty, new object[] {"UBER", HeroManager.HeroPartyUber });
    });
  }

  void StartUber()
  {
    // A lock with zero minimal time is created and passed along with the enter request.
    LockItem lockItem = GlobalLock.Create();
    lockItem.minimalTime = 0f;
    GS_Events.RequestEvent(GS_Events.UberEnter, new object[]{lockItem});
  }

  public override void BeforeWindowIsShown()
  {
    Title = Translate.Simple("Uber." + GuildWindow.ActiveUber + ".Title");
    description.SetText(Translate.Simple("Uber." + GuildWindow.ActiveUber + ".Description"));
    description.RenderText();
    attackText.SetText(Translate.Simple("Uber.Attack"));
    attackText.RenderText();

    windowChanged = false;

    // Maps the active uber id to the matching select window icon, index 0 to 3; any other id keeps
    // the previous sprite.
    switch (GuildWindow.ActiveUber)
    {
      case "UBER01":
        icon.sprite = ElementManager.Get<UberModeSelectWindow>("WindowType."+WindowType.UBER_MODE_SELECTWINDOW).icons[0].GetComponent<SpriteRenderer>().sprite;
        break;
      case "UBER02":
        icon.sprite = ElementManager.Get<UberModeSelectWindow>("WindowType."+WindowType.UBER_MODE_SELECTWINDOW).icons[1].GetComponent<SpriteRenderer>().sprite;
        break;
      case "UBER03":
        icon.sprite = ElementManager.Get<UberModeSelectWindow>("WindowType."+WindowType.UBER_MODE_SELECTWINDOW).icons[2].GetComponent<SpriteRenderer>().sprite;
        break;
      case "UBER04":
        icon.sprite = ElementManager.Get<UberModeSelectWindow>("WindowType."+WindowType.UBER_MODE_SELECTWINDOW).icons[3].GetComponent<SpriteRenderer>().sprite;
        break;
    }

    ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Init(transform, 0.5f);
  }

  void Update()
  {
    // A zero cooldown means the player may enter, and the stored player name is cleared; otherwise
    // the remaining wait is shown rounded up to whole units.
    if (GuildWindow.LastUberEnter == 0)
    {
      GuildWindow.ActiveUberPlayer = null;
      timeRemaining.SetText(Translate.Simple("Uber.CanEnter"));
    }
    else
    timeRemaining.SetText(Translate.Simple("Uber.Wait") + "\n" + SpecialMath.FormatNoZeros(Mathf.CeilToInt(GuildWindow.LastUberEnter)));
    timeRemaining.RenderText();

    userName.SetText("<nickName>" + GuildWindow.ActiveUberPlayer);
    userName.RenderText();

    // Progress is UberState plus 100 times UberCycle, so state 42.5 with cycle 2 shows 242.50.
    uberState.SetText(Translate.Simple("Uber.Percent").Replace("{0}", (GuildWindow.UberState + 100 * GuildWindow.UberCycle).ToString("0.00")));
    uberState.RenderText();

    modeTimeLeft.SetText(Translate.Simple("Uber.ModeTimeLeft") + " " + SpecialMath.Format(Mathf.CeilToInt(GuildWindow.UberStart)));
    modeTimeLeft.RenderText();

    // Once the mode time reaches zero, guild members are requested for the guild window and the
    // summary window opens, and windowChanged stops this from repeating on later frames.
    if (GuildWindow.UberStart <= 0 && !windowChanged)
    {
      windowChanged = true;
      GS_Events.RequestEvent(GS_Events.GuildMembers, new object[] { ElementManager.Get<GuildWindow>("WindowType."+WindowType.GUILD) });
      WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW, false);
    }
  }

  public override void OnWindowClose()
  {
    // Looks up the first guild hall building, casts it to GuildCamp and refreshes its tooltip.
    GuildCamp gc = ((GuildCamp)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL));
    gc.RefreshToolTip();
  }
}
