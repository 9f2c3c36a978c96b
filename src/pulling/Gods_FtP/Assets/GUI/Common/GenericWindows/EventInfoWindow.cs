/*
 * Explains one ranking event type in a window that holds a panel for each type.
 * OnWindowManagerStart fills every panel's labels with translated text once. BeforeWindowIsShown
 * hides all panels, shows only the one matching RankingWindow.SelectedMiscType, and brings up the
 * event timer, the ranking panel and the event tutorial; OnWindowClose hides the tutorial and
 * ranking panel again. Static fields keep the player's last known event points and Elo, and their
 * property setters also call EventTimerScript.RefreshPoints so the timer display follows each new
 * value.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class EventInfoWindow : GenericWindow
{
    #region CLASS FIELDS

    #region COLLECT_COLLECTABLES fields

    /// <summary>
    /// Each Header group holds a panel root and the text boxes inside it; the root is what
    /// BeforeWindowIsShown toggles.
    /// </summary>
    [Header("COLLECT_COLLECTABLES")]

    public GameObject collect_collectables;

    /// <summary>
    /// The title is a TextBoxWidthScript filled with SetText, while the body TextBoxes are filled
    /// with SetTextWithRender.
    /// </summary>
    public TextBoxWidthScript titleLabel;
    public TextBox infoLabel;

    #endregion

    #region USE_ENERGY fields

    [Header("USE_ENERGY")]

    public GameObject use_energy;

    public TextBoxWidthScript useEnegyTitleLabel;
    public TextBox useEnergyLabel, useEnergyInfoTitle, useEnergyInfoBody;

    #endregion

    #region GAIN_MIGHT fields

    [Header("GAIN_MIGHT")]

    public GameObject gain_might;

    public TextBoxWidthScript gainMightTitleLabel;
    public TextBox gainMightLabel, gainMightInfoTitle, gainMightInfoBody;

    #endregion

    #region RAID_WIN fields

    [Header("RAID_WIN")]

    public GameObject raid_win;

    public TextBox raidWinTitleLabel, raidWinLabel1, raidWinLabel2, raidWinLabel3;

    #endregion

    #region USE_TROPHIES fields

    [Header("USE_TROPHIES")]

    public GameObject use_trophies;

    public TextBoxWidthScript useTrophiesTitleLabel;
    public TextBox useTrophiesLabel, useTrophiesInfoTitle, useTrophiesInfoBody;

    #endregion

    #region USE_RUNES fields

    [Header("USE_RUNES")]

    public GameObject use_runes;

    public TextBoxWidthScript useRunesTitleLabel;
    public TextBox useRunesLabel;

    #endregion

    #region STARTER fields

    [Header("STARTER")]

    public GameObject starter;

    public TextBox starterTitleLabel, starterLabel1, starterLabel2, starterLabel3;
    public TextBox starterInfoTitle1, starterInfoBody1, starterInfoTitle2, starterInfoBody2;

    #endregion

    #region TOTAL fields

    [Header("TOTAL")]

    public GameObject total;

    public TextBoxWidthScript totalTitleLabel;
    public TextBox totalInfoBody;

    #endregion

    #region USE_KNOWLEDGE_COINS fields

    [Header("USE_KNOWLEDGE_COINS")]

    public GameObject use_knowledge_coins;

    public TextBoxWidthScript useKnowledgeCoinsTitleLabel;
    public TextBox useKnowledgeCoinsLabel, useKnowledgeCoinsInfoTitle, useKnowledgeCoinsInfoBody;

    #endregion

    #region FIGHT_NIDHOGG fields

    [Header("FIGHT_NIDHOGG")]

    public GameObject fight_nidhogg;

    public TextBoxWidthScript fightNidhoggTitle;
    public TextBox fightNidhoggBody;

    #endregion
    #endregion

    #region WINDOW METHODS
    /// <summary>
    /// Texts are set once here rather than on every show; later only which panel is active changes.
    /// Multiline keys are given "\n" as separator.
    /// </summary>
    public override void OnWindowManagerStart()
    {
        //Ranking Event common:
        titleLabel.SetText(Translate.Simple("EventInfoWindow.COLLECT_COLLECTABLES.Title"));
        // COLLECT_COLLECTABLES has only a title and one info text, unlike the panels that have a
        // label, an info title and an info body.
        infoLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.COLLECT_COLLECTABLES.Info"));

        //Ranking Event specific:

        useEnegyTitleLabel.SetText(Translate.Simple("EventInfoWindow.USE_ENERGY.Title"));
        useEnergyLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_ENERGY.Label"));
        useEnergyInfoTitle.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_ENERGY.InfoTitle"));
        useEnergyInfoBody.SetTextWithRender(Translate.Multiline("EventInfoWindow.USE_ENERGY.InfoBody", "\n"));

        gainMightTitleLabel.SetText(Translate.Simple("EventInfoWindow.GAIN_MIGHT.Title"));
        gainMightLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.GAIN_MIGHT.Label"));
        gainMightInfoTitle.SetTextWithRender(Translate.Simple("EventInfoWindow.GAIN_MIGHT.InfoTitle"));
        gainMightInfoBody.SetTextWithRender(Translate.Multiline("EventInfoWindow.GAIN_MIGHT.InfoBody", "\n"));

        // RAID_WIN and STARTER titles are plain TextBoxes, so they go through SetTextWithRender as
        // well.
        raidWinTitleLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.RAID_WIN.Title"));
        raidWinLabel1.SetTextWithRender(Translate.Simple("EventInfoWindow.RAID_WIN.Label1"));
        raidWinLabel2.SetTextWithRender(Translate.Simple("EventInfoWindow.RAID_WIN.Label2"));
        raidWinLabel3.SetTextWithRender(Translate.Simple("EventInfoWindow.RAID_WIN.Label3"));

        useTrophiesTitleLabel.SetText(Translate.Simple("EventInfoWindow.USE_TROPHIES.Title"));
        useTrophiesLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_TROPHIES.Label"));
        useTrophiesInfoTitle.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_TROPHIES.InfoTitle"));
        useTrophiesInfoBody.SetTextWithRender(Translate.Multiline("EventInfoWindow.USE_TROPHIES.InfoBody", "\n"));

        starterTitleLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.Title"));
        starterLabel1.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.Label1"));
        starterLabel2.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.Label2"));
        starterLabel3.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.Label3"));
        starterInfoTitle1.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.InfoTitle1"));
        starterInfoBody1.SetTextWithRender(Translate.Multiline("EventInfoWindow.STARTER.InfoBody1", "\n"));
        starterInfoTitle2.SetTextWithRender(Translate.Simple("EventInfoWindow.STARTER.InfoTitle2"));
        starterInfoBody2.SetTextWithRender(Translate.Multiline("EventInfoWindow.STARTER.InfoBody2", "\n"));

        // The USE_PREMIUM translation keys fill the use_runes panel, which is also the one shown
        // for MiscType.USE_PREMIUM.
        useRunesTitleLabel.SetText(Translate.Simple("EventInfoWindow.USE_PREMIUM.Title"));
        useRunesLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_PREMIUM.Label"));

        totalTitleLabel.SetText(Translate.Simple("EventInfoWindow.TOTAL.Title"));
        // The TOTAL body takes the display names of six ranking events as parameters, in this
        // order: raid wins, trophies, might, collectables, energy and knowledge coins.
        totalInfoBody.SetTextWithRender(Translate.WithParamsMultiline("EventInfoWindow.TOTAL.Body",
                                                               Translate.Simple("Ranking.Event.RAID_WIN"),
                                                               Translate.Simple("Ranking.Event.USE_TROPHIES"),
                                                               Translate.Simple("Ranking.Event.GAIN_MIGHT"),
                                                               Translate.Simple("Ranking.Event.COLLECT_COLLECTABLES"),
                                                               Translate.Simple("Ranking.Event.USE_ENERGY"),
                                                               Translate.Simple("Ranking.Event.USE_KNOWLEDGE_COINS")));
        
        useKnowledgeCoinsTitleLabel.SetText(Translate.Simple("EventInfoWindow.USE_KNOWLEDGE_COINS.Title"));
        useKnowledgeCoinsLabel.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_KNOWLEDGE_COINS.Label"));
        useKnowledgeCoinsInfoTitle.SetTextWithRender(Translate.Simple("EventInfoWindow.USE_KNOWLEDGE_COINS.InfoTitle"));
        useKnowledgeCoinsInfoBody.SetTextWithRender(Translate.Multiline("EventInfoWindow.USE_KNOWLEDGE_COINS.InfoBody", "\n"));

        // The FIGHT_NIDHOGG body uses Translate.Simple, unlike the other info bodies, which use
        // Translate.Multiline.
        fightNidhoggTitle.SetText(Translate.Simple("EventInfoWindow.FIGHT_NIDHOGG.TITLE"));
        fightNidhoggBody.SetTextWithRender(Translate.Simple("EventInfoWindow.FIGHT_NIDHOGG.BODY"));
    }

    public override void BeforeWindowIsShown()
    {
        // The starter panel's scroll manager is refreshed on every show, before the panel is
        // hidden and possibly reactivated below.
        starter.GetComponent<SimpleScrollY>().RefreshScrollManager();

        this.Title = Translate.Simple("EventInfoWindow.Title");

        //Deactivate not needed gameobject
        collect_collectables.gameObject.SetActive(false);
        use_energy.gameObject.SetActive(false);
        gain_might.gameObject.SetActive(false);
        raid_win.gameObject.SetActive(false);
        use_trophies.gameObject.SetActive(false);
        use_runes.gameObject.SetActive(false);
        starter.gameObject.SetActive(false);
        total.gameObject.SetActive(false);
        use_knowledge_coins.SetActive(false);
        fight_nidhogg.SetActive(false);

        //Activate need gameObject:
        switch (RankingWindow.SelectedMiscType)
        {
            case RankingWindow.MiscType.COLLECT_COLLECTABLES:
                collect_collectables.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.USE_ENERGY:
                use_energy.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.GAIN_MIGHT:
                gain_might.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.RAID_WIN:
                raid_win.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.USE_TROPHIES:
                use_trophies.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.USE_PREMIUM:
                use_runes.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.STARTER:
                starter.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.TOTAL:
                total.gameObject.SetActive(true);
                break;
            case RankingWindow.MiscType.USE_KNOWLEDGE_COINS:
                use_knowledge_coins.SetActive(true);
                break;
            case RankingWindow.MiscType.FIGHT_NIDHOGG:
                fight_nidhogg.SetActive(true);
                break;
        }

        // The timer is set to the cyclic events type whatever panel is shown.
        EventTimerScript eventTimer = ElementManager.Get<EventTimerScript>("EventTimer");
        eventTimer.SetTimer(RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS);
        eventTimer.Show(true);

        RankingPanelScript rankingPanel = ElementManager.Get<RankingPanelScript>("RankingPanel");
        // Shown with both flags true here and hidden with both false in OnWindowClose; the
        // alternate view is turned off.
        rankingPanel.Show(true, true);
        rankingPanel.ConfigureAltView(false);

        // Paired with HideEventTutorial in OnWindowClose.
        ElementManager.Get<VillageConditionalScript>("ConditionalLayer.Village").ShowEventTutorial();
    }

    public override void OnWindowClose()
    {
        ElementManager.Get<VillageConditionalScript>("ConditionalLayer.Village").HideEventTutorial();
        RankingPanelScript rankingPanel = ElementManager.Get<RankingPanelScript>("RankingPanel");
        rankingPanel.Show(false, false);
    }
    #endregion

#region MODEL METHODS
    /// <summary>
    /// Represent last known maximumu user points. It is needed to show percentage bar in ranking.
    /// </summary>
    public static int lastKnownMaxUserPoints;

    /// <summary>
    /// Backing field of CurrentLastKnownUserPoints; writing it directly, as ZeroScores does, skips
    /// the refresh.
    /// </summary>
    private static int currentLastKnownUserPoints;

    /// <summary>
    /// Every assignment redraws points through EventTimerScript.RefreshPoints, even when the value
    /// is unchanged.
    /// </summary>
    public static int CurrentLastKnownUserPoints
    {
        get { return currentLastKnownUserPoints; }
        set
        {
            currentLastKnownUserPoints = value;
            EventTimerScript.RefreshPoints();
        }
    }

    /// <summary>
    /// Backing field of LastKnownUserElo; ZeroScores clears it without a refresh.
    /// </summary>
    private static int lastKnowUserElo;

    /// <summary>
    /// Same pattern as CurrentLastKnownUserPoints: store the value, then refresh.
    /// </summary>
    public static int LastKnownUserElo
    {
        get { return lastKnowUserElo; }
        set
        {
            lastKnowUserElo = value;
            EventTimerScript.RefreshPoints();
        }
    }

    /// <summary>
    /// Resets all three scores through the fields, so EventTimerScript.RefreshPoints is not called.
    /// </summary>
    public static void ZeroScores()
    {
        lastKnownMaxUserPoints = 0;
        currentLastKnownUserPoints = 0;
        lastKnowUserElo = 0;
    }

#endregion
}
