/*
 * Drives the ranking panel's players, guilds and misc buttons plus two optional side buttons.
 * Start wires the three category clicks and their labels. Each click first raises
 * onSelectListOpen, then builds SelectListItem entries through CreateListItem, whose actions open
 * RankingWindow, and shows them in a bottom list placed at the clicked button's x position with
 * onSelectListClose as its close callback. Misc items also carry a live bubble text from
 * CreateUpdateText. Show resets the side buttons and toggles players/guilds, after which
 * ConfigureAltView can re-arm the side buttons for the arena or for the selected cyclic event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingPanelScript : MonoBehaviour
{
    public ButtonScript players;

    public ButtonScript guilds;

    public ButtonScript misc;

    public ButtonScript leftAltButton;

    public ButtonScript rightAltButton;

    public TextBoxWidthScript playersLabel;

    public TextBoxWidthScript guildsLabel;

    public TextBoxWidthScript miscLabel;

    public TextBoxWidthScript leftAltLabel;

    public TextBoxWidthScript rightAltLabel;

    private ButtonScript selectedButton;

    /// <summary>
    /// Set from code rather than the inspector; passed unchanged to every SelectList.CreateBottom
    /// call made here.
    /// </summary>
    [HideInInspector]
    public SimpleDelegate onSelectListClose;

    /// <summary>
    /// Invoked, when assigned, at the start of each category click, before its list is built.
    /// </summary>
    [HideInInspector]
    public SimpleDelegate onSelectListOpen;

    private void Start()
    {
        this.players.OnClickMethod = new SimpleDelegate(this.OnClickPlayers);
        this.guilds.OnClickMethod = new SimpleDelegate(this.OnClickGuilds);
        // Wrapped in a lambda because OnClickMisc takes a parameter; a click on the misc button
        // always uses the normal view (false), so the alternative view is reached only through an
        // external call to OnClickMisc.
        this.misc.OnClickMethod = delegate
        {
            this.OnClickMisc(false);
        };
        this.playersLabel.Text = Translate.Simple("Ranking.Players", false);
        this.guildsLabel.Text = Translate.Simple("Ranking.Guilds", false);
        this.miscLabel.Text = Translate.Simple("Ranking.Event.Title", false);
    }

    private void OnClickPlayers()
    {
        if (this.onSelectListOpen != null)
        {
            this.onSelectListOpen();
        }
        // Both player rankings share the same translated word and differ only in the symbol markup
        // appended to it.
        string arg = Translate.Simple("Ranking.Players", false);
        SelectList.CreateBottom(this.players.transform.position.x, this.onSelectListClose, new SelectListItem[]
        {
            this.CreateListItem(RankingWindow.RankingType.PLAYER_MIGHT, arg + " <symbols>M</>", null, false),
            this.CreateListItem(RankingWindow.RankingType.PLAYER_GUILD_POINTS, arg + " <symbols>G</>", null, false)
        });
    }

    private void OnClickGuilds()
    {
        if (this.onSelectListOpen != null)
        {
            this.onSelectListOpen();
        }
        // The translated text's {0} placeholder is replaced by the expedition number, giving one
        // entry each for UBER01 to UBER04.
        string arg = Translate.Simple("Ranking.Expedition", false);
        SelectList.CreateBottom(this.guilds.transform.position.x, this.onSelectListClose, new SelectListItem[]
        {
            this.CreateListItem(RankingWindow.RankingType.GUILD_FULL, Translate.Simple("Ranking.Guilds", false), null, false),
            this.CreateListItem(RankingWindow.RankingType.UBER01, arg.Replace("{0}", "1"), null, false),
            this.CreateListItem(RankingWindow.RankingType.UBER02, arg.Replace("{0}", "2"), null, false),
            this.CreateListItem(RankingWindow.RankingType.UBER03, arg.Replace("{0}", "3"), null, false),
            this.CreateListItem(RankingWindow.RankingType.UBER04, arg.Replace("{0}", "4"), null, false)
        });
    }

    public void OnClickMisc(bool alternativeView)
    {
        if (this.onSelectListOpen != null)
        {
            this.onSelectListOpen();
        }
        // list starts with the arena entry and receives running events; list2 holds events that
        // have not started, appended afterwards so they sit at the end of the menu.
        List<SelectListItem> list = new List<SelectListItem>();
        list.Add(this.CreateListItem(RankingWindow.RankingType.PLAYER_ARENA, Translate.Simple("Ranking.Event.Arena", false), delegate(ButtonScript buttonScript)
        {
            return this.CreateUpdateText(RewardsWindow.EVENT_TYPE.ARENA, RankingWindow.MiscType.NONE, buttonScript, null);
        }, alternativeView));
        List<SelectListItem> list2 = new List<SelectListItem>();
        // Walks every MiscType except NONE; a type with no event, or whose event has really ended,
        // gets no entry.
        foreach (object obj in Enum.GetValues(typeof(RankingWindow.MiscType)))
        {
            RankingWindow.MiscType miscType = (RankingWindow.MiscType)obj;
            if (miscType != RankingWindow.MiscType.NONE)
            {
                CyclicEventManager.CyclicData evtData = CyclicEventManager.FindEvent(miscType);
                if (evtData != null && !evtData.IsRealEnded())
                {
                    // Per-iteration copy of the type, captured with evtData by the bubble delegate
                    // so each item times its own event.
                    RankingWindow.MiscType cachedMisc = miscType;
                    SelectListItem selectListItem = this.CreateListItem(miscType, Translate.Simple("Ranking.Event." + miscType, false), delegate(ButtonScript buttonScript)
                    {
                        return this.CreateUpdateText(RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS, cachedMisc, buttonScript, evtData);
                    }, alternativeView);
                    if (evtData.IsStarted())
                    {
                        list.Add(selectListItem);
                    }
                    else
                    {
                        // Not-yet-started events stay listed but greyed out; CreateUpdateText
                        // re-enables the button once the event starts.
                        selectListItem.disableButton = true;
                        selectListItem.desaturateButton = true;
                        list2.Add(selectListItem);
                    }
                }
            }
        }
        foreach (SelectListItem item in list2)
        {
            list.Add(item);
        }
        SelectList.CreateBottom(this.misc.transform.position.x, this.onSelectListClose, list.ToArray());
    }

    /// <summary>
    /// IsOpen is sampled once, when the item is built, and fed to two SelectListItem flags; the
    /// click action opens that ranking with the view mode given here.
    /// </summary>
    private SelectListItem CreateListItem(RankingWindow.RankingType rankingType, string translation, SelectList.UpdateBubbleDelegate updateDelegate = null, bool alternativeView = false)
    {
        bool isOpen = RankingWindow.IsOpen(rankingType);
        return new SelectListItem(delegate
        {
            RankingWindow.Open(rankingType, false, alternativeView);
        }, translation, isOpen, isOpen, updateDelegate, false);
    }

    /// <summary>
    /// MiscType overload with the same behaviour, checking and opening the misc ranking instead.
    /// </summary>
    private SelectListItem CreateListItem(RankingWindow.MiscType miscType, string translation, SelectList.UpdateBubbleDelegate updateDelegate = null, bool alternativeView = false)
    {
        bool isOpen = RankingWindow.IsOpen(miscType);
        return new SelectListItem(delegate
        {
            RankingWindow.Open(miscType, false, alternativeView);
        }, translation, isOpen, isOpen, updateDelegate, false);
    }

    /// <summary>
    /// Builds the countdown text for a list item's bubble. An event that has not started shows the
    /// time until its start. A started event whose button is still disabled is re-enabled with the
    /// default material restored, unless that misc ranking is open. Then the end time comes from
    /// EventTimerScript: if it is not valid, the ended text is returned; otherwise the remaining
    /// seconds are formatted.
    /// </summary>
    private string CreateUpdateText(RewardsWindow.EVENT_TYPE eventType, RankingWindow.MiscType miscType, ButtonScript buttonScript, CyclicEventManager.CyclicData evtData)
    {
        if (evtData != null)
        {
            if (!evtData.IsStarted())
            {
                // Start counts milliseconds since the Unix epoch; times 10000 converts to ticks,
                // so Start = 1000 gives a moment one second after 1970-01-01 UTC.
                DateTime dateTime = new DateTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks + evtData.Start * 10000L, DateTimeKind.Utc);
                // Remaining seconds are clamped at 0, so a start time already in the past shows
                // zero rather than a negative value.
                return "<near>" + Translate.WithParamsMultiline("RankingWindow.NextEventInfo", new object[]
                {
                    SpecialMath.Format(Mathf.Max(0, (int)(dateTime - DateTime.UtcNow).TotalSeconds))
                });
            }
            // evtData is null for the arena item, so this re-enable step applies only to cyclic
            // events.
            if (buttonScript.IsDisabled && !RankingWindow.IsOpen(miscType))
            {
                buttonScript.Enable();
                SpecialMath.SetChildAndParentMaterials(buttonScript.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
        }
        bool isValid;
        DateTime? endTime;
        EventTimerScript.GetEndTime(eventType, miscType, out isValid, out endTime);
        if (!isValid)
        {
            return "<near>" + Translate.Multiline("RewardsWindow.EventEnded", "\n");
        }
        // endTime is read only when isValid is true; an end 90 seconds ahead formats 90, one
        // already passed formats 0.
        return SpecialMath.Format(Mathf.Max(0, (int)(endTime.Value - DateTime.UtcNow).TotalSeconds));
    }

    /// <summary>
    /// Side buttons are always hidden and their handlers cleared first, so ConfigureAltView must be
    /// called after Show to bring them back. Hiding the panel leaves the players/guilds state
    /// untouched; showing it in alternative mode hides both, leaving only misc.
    /// </summary>
    public void Show(bool show, bool alternative = false)
    {
        this.leftAltButton.gameObject.SetActive(false);
        this.leftAltButton.OnClickMethod = null;
        this.rightAltButton.gameObject.SetActive(false);
        this.rightAltButton.OnClickMethod = null;
        base.gameObject.SetActive(show);
        if (show)
        {
            if (alternative)
            {
                this.players.gameObject.SetActive(false);
                this.guilds.gameObject.SetActive(false);
            }
            else
            {
                this.players.gameObject.SetActive(true);
                this.guilds.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// For the arena, both side buttons show attack and rewards actions. Otherwise only the listed
    /// misc types get progress-rewards and ranking-rewards buttons; any other type leaves the
    /// buttons hidden as Show left them.
    /// </summary>
    public void ConfigureAltView(bool asArena)
    {
        if (asArena)
        {
            this.leftAltButton.gameObject.SetActive(true);
            this.rightAltButton.gameObject.SetActive(true);
            this.leftAltLabel.SetText(Translate.Simple("ArenaWindow.Attack", false));
            this.rightAltLabel.SetText(Translate.Simple("QuestWindow.Rewards", false));
            this.leftAltButton.OnClickMethod = delegate
            {
                WindowManager.OpenWindow(WindowType.ARENA, true);
            };
            this.rightAltButton.OnClickMethod = delegate
            {
                // currType is set before opening so the rewards window opens on the arena rewards.
                ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS).currType = RewardsWindow.EVENT_TYPE.ARENA;
                WindowManager.OpenWindow(WindowType.REWARDS, true);
            };
        }
        else
        {
            switch (RankingWindow.SelectedMiscType)
            {
                case RankingWindow.MiscType.USE_ENERGY:
                case RankingWindow.MiscType.GAIN_MIGHT:
                case RankingWindow.MiscType.RAID_WIN:
                case RankingWindow.MiscType.USE_TROPHIES:
                case RankingWindow.MiscType.USE_PREMIUM:
                case RankingWindow.MiscType.STARTER:
                case RankingWindow.MiscType.TOTAL:
                case RankingWindow.MiscType.USE_KNOWLEDGE_COINS:
                case RankingWindow.MiscType.FIGHT_NIDHOGG:
                case RankingWindow.MiscType.COLLECT_COLLECTABLES:
                    this.leftAltButton.gameObject.SetActive(true);
                    // The ranking-rewards button is shown only when the event is not
                    // progress-only; its label and handler are still assigned either way.
                    if (!CyclicEventManager.FindEvent(RankingWindow.SelectedMiscType).OnlyProgress)
                    {
                        this.rightAltButton.gameObject.SetActive(true);
                    }
                    this.leftAltLabel.SetText("<near>" + Translate.Multiline("EventInfoWindow.ProgressRewards", "\n"));
                    this.rightAltLabel.SetText("<near>" + Translate.Multiline("EventInfoWindow.RankingRewards", "\n"));
                    this.leftAltButton.OnClickMethod = delegate
                    {
                        // Left button opens the rewards window on the event's progress rewards,
                        // the right one on its ranking rewards.
                        ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS).currType = RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS_PROGRESS;
                        WindowManager.OpenWindow(WindowType.REWARDS, true);
                    };
                    this.rightAltButton.OnClickMethod = delegate
                    {
                        ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS).currType = RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS;
                        WindowManager.OpenWindow(WindowType.REWARDS, true);
                    };
                    break;
            }
        }
    }
}
