using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

/// <summary>
/// Window that displays rankings of players or other stuff.
/// </summary>
public class RankingWindow : GenericWindow
{
    /// <summary>
    /// Defines number of loaded players.
    /// </summary>
    private const int ENTRIES_PER_PAGE = 10;

    /// <summary>
    /// Defines that we are looking for person with top score if we set <code>skipValue</code> to this value.
    /// </summary>
    private const int EVENT_KEY_MY_PAGE = -1;

    /// <summary>
    /// Defines that we are looking for person at last page if we set <code>skipValue</code> to this value.
    /// </summary>
    private const int EVENT_KEY_LAST_PAGE = -2;

    /// <summary>
    /// Defines player can use alternative ranking window view.
    /// </summary>
    private static bool alternativeView;

    /// <summary>
    /// Type of ranking request. Defines also prefab to load and script to use behind entry.
    /// </summary>
    public enum RankingType
    {
        PLAYER_MIGHT,
        PLAYER_GUILD_POINTS,
        PLAYER_ARENA,
        GUILD_FULL,
        GUILD_JOIN,
        UBER01,
        UBER02,
        UBER03,
        UBER04,
        MISC
    }

    /// <summary>
    /// Indicates misc that is about to use.
    /// </summary>
    public enum MiscType
    {
        NONE,
        COLLECT_COLLECTABLES,
        USE_ENERGY,
        GAIN_MIGHT,
        RAID_WIN,
        USE_TROPHIES,
        USE_PREMIUM,
        STARTER,
        TOTAL,
        USE_KNOWLEDGE_COINS,
        FIGHT_NIDHOGG,
    }

    /// <summary>
    /// Type of ranking. Encapsulates loaded prefab name and behaviour of server request.
    /// </summary>
    private static RankingWindow.RankingType selectedRankingType = RankingType.PLAYER_MIGHT;

    /// <summary>
    /// Currently selected 'misc event'.
    /// </summary>
    private static RankingWindow.MiscType selectedMiscType;

    /// <summary>
    /// Selected misc event.
    /// </summary>
    public static RankingWindow.MiscType SelectedMiscType
    {
        get { return selectedMiscType; }
    }

    /// <summary>
    /// Function that parses server response from single <code>RankingEntry</code>.
    /// </summary>
    /// <param name="targetObjectID">Number of target object in cached array.</param>
    /// <param name="serverTime">Server time in Unix form.</param>
    /// <param name="singleRankingEntryJson">Single <code>RankingEntry</code> requested from server.</param>
    /// <returns>True if entry was able to be sucessfully parsed and asigned, false otherwise.</returns>
    private delegate bool RankingEntryParserFunction(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson);

    /// <summary>
    /// Delegate that is used as a callback function for server response.
    /// </summary>
    /// <param name="rankingData">Collection of parsed <code>RankingEntry</code>, unparsable ones replaced with <code>null</code>.</param>
    /// <param name="serverTime">Server time in Unix form.</param>
    /// <param name="isLast">True if this was last page.</param>
    /// <param name="myPage">Number of page to set as current. If <code>null</code> ignored.</param>
    public delegate void ServerResponseDelegate(IEnumerable<object> rankingData, long serverTime, bool isLast, int? myPage);

    /// <summary>
    /// Centralized delegate for parsing ranking entry.
    /// </summary>
    private RankingEntryParserFunction rankingEntryParserFunction;

    /// <summary>
    /// To compare if we change types of request.
    /// </summary>
    private string currentSourcePrefab;

    /// <summary>
    /// Instance of arena enemy object used for previews.
    /// </summary>
    private ArenaEnemyScript arenaPreviewObject;

    /// <summary>
    /// Cached collection of ranking entries. Prefab depends on <code>selectedRankingType</code> enum value.
    /// Array index is a sequence in which they appear in menus.
    /// </summary>
    private RootRankingEntry[] cachedEntries = new RootRankingEntry[ENTRIES_PER_PAGE];

    /// <summary>
    /// Currently displayed lock due to server request.
    /// </summary>
    private LockItem currentLock;

    /// <summary>
    /// Number of current page of ranking selected by player.
    /// </summary>
    private int rankingPage;

    /// <summary>
    /// Page number of last known selection, used when player exits from player view from ranking.
    /// </summary>
    private static int? lastOpenPage;

    /// <summary>
    /// Indicates initial position of <code>arrowsBox</code>.
    /// </summary>
    private Vector3 arrowsInitialPosition;

    /// <summary>
    /// GUI behaviour. We need to halt it's components if we want external window to be displayed.
    /// </summary>
    private GUIScrollBehaviour guiScrollBehaviour;

    /// <summary>
    /// Used to remember position in GUI scroll area.
    /// </summary>
    private Vector2? scrollSnapshot = null;

    /// <summary>
    /// Indicates if we want to redirect (this can be done normally only by Callbacks, it's a special case).
    /// </summary>
    private static bool redirectToEventInfo;

    /// <summary>
    /// Object that controls mode of search in guild rankings.
    /// </summary>
    public ToggleButtonScript canJoinToggle;

    /// <summary>
    /// Arrow pointing to first page.
    /// </summary>
    public ButtonScript arrowFirstPage;

    /// <summary>
    /// Arrow pointing to previous page.
    /// </summary>
    public ButtonScript arrowPreviousPage;

    /// <summary>
    /// Arrow pointing to next page.
    /// </summary>
    public ButtonScript arrowNextPage;

    /// <summary>
    /// Arrow pointing to last page.
    /// </summary>
    public ButtonScript arrowLastPage;

    /// <summary>
    /// Button to create new guild.
    /// </summary>
    public ButtonScript guildCreateButton;

    /// <summary>
    /// Button to preview specific page.
    /// </summary>
    public ButtonScript searchButton;

    /// <summary>
    /// Button to display event info.
    /// </summary>
    public ButtonScript infoButton;

    /// <summary>
    /// Object displaying current page.
    /// </summary>
    public TextBoxWidthScript pageLabel;

    /// <summary>
    /// Text on label for guild search mode.
    /// </summary>
    public TextBoxWidthScript canJoinLabel;

    /// <summary>
    /// Label of search button.
    /// </summary>
    public TextBoxWidthScript searchLabel;

    /// <summary>
    /// Label of guild create button.
    /// </summary>
    public TextBoxWidthScript guildCreateLabel;

    /// <summary>
    /// Input field of page search.
    /// </summary>
    public InputFieldScript searchInput;

    /// <summary>
    /// Object displaying toggle for guild search mode.
    /// </summary>
    public GameObject canJoinObject;

    /// <summary>
    /// Object that is touch shield.
    /// </summary>
    public GameObject touchShieldObject;

    /// <summary>
    /// Search box that can be hided in some parts of the game.
    /// </summary>
    public GameObject searchBox;

    /// <summary>
    /// Box of arrows and page number that can be hided in some parts of the game.
    /// </summary>
    public GameObject arrowsBox;

    /// <summary>
    /// Object that displays scrollable content.
    /// </summary>
    public GUIStackPanel guiStackPanel;

    /// <summary>
    /// Indicates if current Hero have Guildhall detectded.
    /// </summary>
    public static bool IsGuildHallDetected { get; private set; }

    /// <summary>
    /// Method called on initialization.
    /// </summary>
    public override void OnWindowManagerStart()
    {
        arrowFirstPage.OnClickMethod = OnClickArrowFirst;
        arrowPreviousPage.OnClickMethod = OnClickArrowPrevious;
        arrowNextPage.OnClickMethod = OnClickArrowNext;
        arrowLastPage.OnClickMethod = OnClickArrowLast;
        guildCreateButton.OnClickMethod = OnClickGuildCreate;
        searchButton.OnClickMethod = OnClickSearch;
        canJoinToggle.ManualCreate();
        canJoinToggle.OnToggleOffMethod = OnClickCanJoin;
        canJoinToggle.OnToggleOnMethod = OnClickCanJoin;

        arrowsInitialPosition = arrowsBox.transform.localPosition;

        // Save reference, we need it to halt scrollable behaviour if external window is displayed
        guiScrollBehaviour = guiStackPanel.GetComponent<GUIScrollBehaviour>();
    }

    /// <summary>
    /// Configure each window type if needed before it's actually shown.
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        redirectToEventInfo = false;
        bool isGuild, needBuildingCheck = false;
        bool infoButtonActive = false;
        string sourcePrefab;
        bool rankingPanelScriptRequestedEntries = false;

        // We need to initialize RankingPanel before everything
        // Mainly because it clears previously collected IDs
        RankingPanelScript rankingPanelScript = ElementManager.Get<RankingPanelScript>("RankingPanel");
        rankingPanelScript.onSelectListClose = RestoreScroll;
        rankingPanelScript.onSelectListOpen = HaltScroll;
        switch (selectedRankingType)
        {
            default:
                if (selectedRankingType != RankingType.PLAYER_MIGHT)
                {
                    Log.Warning("Unknown \"RankingType\". Please define configuration in this switch. Defaulting ranking window to \"PLAYER_MIGHT\" to avoid crash.");
                }
                Title = Translate.Simple("Ranking.Title") + " <symbols>M</>";
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = false;
                canJoinToggle.SetToggleOff();
                sourcePrefab = "GUI/Prefabs/RankingEntry";
                rankingEntryParserFunction = PlayerMightEntryParser;
                break;
            case RankingType.PLAYER_GUILD_POINTS:
                Title = Translate.Simple("Ranking.Title") + " <symbols>G</>";
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = false;
                canJoinToggle.SetToggleOff();
                sourcePrefab = "GUI/Prefabs/RankingEntry";
                rankingEntryParserFunction = PlayerGuildPointsEntryParser;
                break;
            case RankingType.PLAYER_ARENA:
                Title = Translate.Simple("Ranking.Title") + " <symbols>Q</>";
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = false;
                canJoinToggle.SetToggleOff();
                sourcePrefab = "GUI/Prefabs/ArenaRankingEntry";
                rankingEntryParserFunction = PlayerArenaEntryParser;
                infoButtonActive = true;
                ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS).currType = RewardsWindow.EVENT_TYPE.ARENA;
                infoButton.OnClickMethod = () =>
                {
                    WindowManager.OpenWindow(WindowType.REWARDS);
                };
                EventTimerScript eventTimer = ElementManager.Get<EventTimerScript>("EventTimer");
                eventTimer.Show(true);
                eventTimer.SetTimer(RewardsWindow.EVENT_TYPE.ARENA);
                if (alternativeView)
                {
                    rankingPanelScript.ConfigureAltView(true);
                }
                break;
            case RankingType.GUILD_FULL:
                Title = Translate.Simple("GuildWindow.Title");
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = true;
                canJoinToggle.SetToggleOff();
                sourcePrefab = "GUI/Prefabs/GuildRankingEntry";
                rankingEntryParserFunction = GuildEntryParser;
                break;
            case RankingType.GUILD_JOIN:
                Title = Translate.Simple("GuildWindow.Title");
                rankingPanelScript.Show(false, alternativeView);
                isGuild = true;
                needBuildingCheck = true;
                canJoinToggle.SetToggleOn();
                sourcePrefab = "GUI/Prefabs/GuildRankingEntry";
                rankingEntryParserFunction = GuildEntryParser;
                break;
            case RankingType.UBER01:
            case RankingType.UBER02:
            case RankingType.UBER03:
            case RankingType.UBER04:
                Title = Translate.Simple("Uber." + selectedRankingType + ".Title");
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = false;
                canJoinToggle.SetToggleOff();
                sourcePrefab = "GUI/Prefabs/RankingEntryUber";
                rankingEntryParserFunction = UberEntryParser;
                rankingPanelScriptRequestedEntries = true;
                break;
            case RankingType.MISC:
                Title = Translate.Simple("Ranking.Event." + selectedMiscType);
                rankingPanelScript.Show(true, alternativeView);
                isGuild = false;
                needBuildingCheck = false;
                sourcePrefab = "GUI/Prefabs/RankingEntry";
                canJoinToggle.SetToggleOff();
                rankingEntryParserFunction = MiscEntryParser;
                infoButtonActive = true;
                infoButton.OnClickMethod = () =>
                {
                    WindowManager.OpenWindow(WindowType.EVENT_INFO);
                };

                EventTimerScript eventTimerMisc = ElementManager.Get<EventTimerScript>("EventTimer");
                eventTimerMisc.Show(true);
                eventTimerMisc.SetTimer(RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS);

                if (alternativeView)
                {
                    rankingPanelScript.ConfigureAltView(false);
                }
                redirectToEventInfo = CyclicEventManager.FindEvent(selectedMiscType).OnlyProgress;
                break;
        }

        infoButton.gameObject.SetActive(infoButtonActive);
        if (rankingPanelScriptRequestedEntries)
        {
            searchBox.SetActive(false);
            arrowsBox.transform.localPosition = new Vector3(0f, arrowsInitialPosition.y, arrowsInitialPosition.z);
        }
        else
        {
            searchBox.SetActive(true);
            arrowsBox.transform.localPosition = arrowsInitialPosition;
        }
        guildCreateButton.gameObject.SetActive(isGuild);
        canJoinObject.SetActive(needBuildingCheck);

        searchLabel.Text = Translate.Simple("Label.Search");
        canJoinLabel.Text = Translate.Simple("Ranking.Guilds.CanJoin");
        guildCreateLabel.Text = "<near>" + Translate.Simple("GuildWindow.CreateNew");

        if (currentSourcePrefab != sourcePrefab)
        {
            currentSourcePrefab = sourcePrefab;
            GameObject newCachedType = ResourceManager.Load(currentSourcePrefab);
            guiStackPanel.LockRefreshFromEvents = true;
            for (int i = 0; i < cachedEntries.Length; i++)
            {
                if (cachedEntries[i] != null)
                {
                    Destroy(cachedEntries[i].gameObject);
                }

                GameObject instantiatedEntry = (GameObject)Instantiate(newCachedType);
                instantiatedEntry.transform.parent = guiStackPanel.transform;
                instantiatedEntry.transform.localPosition = Vector3.zero;
                instantiatedEntry.SetActive(false);
                RootRankingEntry entryComponent = instantiatedEntry.GetComponent<RootRankingEntry>();
                entryComponent.parent = this;

                cachedEntries[i] = entryComponent;
            }
            // Make sure we are properly aiming size of single entry
            guiStackPanel.ElementSize.ElementSize.y = newCachedType.GetComponent<SizeScript>().Height;

            guiStackPanel.LockRefreshFromEvents = false;
            guiStackPanel.Refresh();
        }
        else
        {
            for (int i = 0; i < cachedEntries.Length; i++)
            {
                cachedEntries[i].gameObject.SetActive(false);
            }
        }
        searchInput.Text = string.Empty;

        // Maintain page number if applicable
        if (lastOpenPage.HasValue)
        {
            SetRankingPage(lastOpenPage.Value);
            RequestEvent(lastOpenPage.Value * ENTRIES_PER_PAGE);
            lastOpenPage = null;
        }
        else
        {
            rankingPage = 0;
            pageLabel.SetText("...");
            RequestEvent(EVENT_KEY_MY_PAGE);
        }

        UpdateGuildHallStatus();

        this.scrollSnapshot = null;
        RestoreScroll();
    }

    /// <summary>
    /// Called before window is going to be closed by <code>WindowManager</code>.
    /// </summary>
    public override void OnWindowClose()
    {
        ElementManager.Get<RankingPanelScript>("RankingPanel").Show(false);
        ElementManager.Get<EventTimerScript>("EventTimer").Show(false);
    }

    /// <summary>
    /// Turns off alternative view after re-login or new device login encountered.
    /// </summary>
    public static void ResetAlt()
    {
        alternativeView = false;
    }

    /// <summary>
    /// Fired when GameLoadCompleted is called.
    /// </summary>
    public override void OnGameLoadCompleted()
    {
        UpdateGuildHallStatus();
    }

    /// <summary>
    /// On click go to first page.
    /// </summary>
    private void OnClickArrowFirst()
    {
        SetRankingPage(0);
        RequestEvent(0);
    }

    /// <summary>
    /// On click go to previous page.
    /// </summary>
    private void OnClickArrowPrevious()
    {
        if (rankingPage > 0)
        {
            SetRankingPage(rankingPage - 1);
        }
        RequestEvent(rankingPage * ENTRIES_PER_PAGE);
    }

    /// <summary>
    /// On click go to next page.
    /// </summary>
    private void OnClickArrowNext()
    {
        SetRankingPage(rankingPage + 1);
        RequestEvent(rankingPage * ENTRIES_PER_PAGE);
    }

    /// <summary>
    /// On click go to last page.
    /// </summary>
    private void OnClickArrowLast()
    {
        RequestEvent(EVENT_KEY_LAST_PAGE);
    }

    /// <summary>
    /// Event run on click create guild button.
    /// </summary>
    private void OnClickGuildCreate()
    {
        HaltScroll();
        ElementManager.Get<GuildNameInput>("GuildNameInput").Show(RestoreScroll);
    }

    /// <summary>
    /// Callback for search button. Request again with selected preset.
    /// </summary>
    private void OnClickSearch()
    {
        SetRankingPage(0);
        RequestEvent(0);
    }

     
    /// <summary>
    /// Event for switching guilds search modes.
    /// </summary>

    private void OnClickCanJoin() 
    {
        SetRankingPage(0);
        RequestEvent(0);
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>PLAYER_MIGHT</code> ranking mode. 
    /// </summary>
    private bool PlayerMightEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        if (!singleRankingEntryJson.ContainsKey("_id") || !singleRankingEntryJson.ContainsKey("PLAYER_DATA"))
        {
            return false;
        }

        IDictionary<string, object> playerDataObjectJson = (IDictionary<string, object>)singleRankingEntryJson["PLAYER_DATA"];
        if (!playerDataObjectJson.ContainsKey("MIGHT")) {
            return false;
        }

        RankingEntry entryComponent = cachedEntries[targetObjectID] as RankingEntry;
        string userIDInternal = singleRankingEntryJson["_id"].ToString();

        string internalName = null;
        if (playerDataObjectJson.ContainsKey("NICK") && playerDataObjectJson["NICK"] != null)
        {
            internalName = playerDataObjectJson["NICK"].ToString();
        }

        int internalEntryMight = SpecialMath.ToInt(playerDataObjectJson["MIGHT"]);

        if (playerDataObjectJson.ContainsKey("SHIELD"))
        {
            long shieldExpirationTime = SpecialMath.ToLong(playerDataObjectJson["SHIELD"]);
            if (shieldExpirationTime - serverTime > 0)
            {
                entryComponent.IsShielded = true;
            }
            else
            {
                entryComponent.IsShielded = false;
            }
        }
        else
        {
            entryComponent.IsShielded = false;
        }

        // We need a way to check if player is online (otherwise player could easily attack new hero indefinately).
        if (singleRankingEntryJson.ContainsKey("ONLINE"))
        {
            entryComponent.IsOnline = SpecialMath.ToBool(singleRankingEntryJson["ONLINE"]);
        }
        else
        {
            entryComponent.IsOnline = false;
        }

        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }
        entryComponent.placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber(entryPlace);

        entryComponent.mightLabel.Text = SpecialIcons.GetMightY(internalEntryMight);

        // Use prepared gameObject
        entryComponent.gameObject.SetActive(true);
        entryComponent.Init(userIDInternal);

        if (internalName != null && internalName.Length > 0)
        {
            entryComponent.PlayerName = internalName;
        }
        else
        {
            entryComponent.PlayerName = SpecialMath.GenerateAnonymousName(userIDInternal);
        }

        entryComponent.friendButton.lastKnownChange = 0;
        entryComponent.friendButton.SetMatterialsAndIcon();

        return true;
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>PLAYER_GUILD_POINTS</code> ranking mode. 
    /// </summary>
    private bool PlayerGuildPointsEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        if (!singleRankingEntryJson.ContainsKey("_id") || !singleRankingEntryJson.ContainsKey("PLAYER_DATA"))
        {
            return false;
        }

        IDictionary<string, object> playerDataObjectJson = (IDictionary<string, object>)singleRankingEntryJson["PLAYER_DATA"];
        if (!playerDataObjectJson.ContainsKey("GUILD_POINTS"))
        {
            return false;
        }

        RankingEntry entryComponent = cachedEntries[targetObjectID] as RankingEntry;
        string userIDInternal = singleRankingEntryJson["_id"].ToString();

        string internalName = null;
        if (playerDataObjectJson.ContainsKey("NICK") && playerDataObjectJson["NICK"] != null)
        {
            internalName = playerDataObjectJson["NICK"].ToString();
        }


        int internalEntryGuildPoints = SpecialMath.TryToIntCheckNaN(playerDataObjectJson, "GUILD_POINTS");

        if (playerDataObjectJson.ContainsKey("SHIELD"))
        {
            long shieldExpirationTime = SpecialMath.ToLong(playerDataObjectJson["SHIELD"]);
            if (shieldExpirationTime - serverTime > 0)
            {
                entryComponent.IsShielded = true;
            }
            else
            {
                entryComponent.IsShielded = false;
            }
        }
        else
        {
            entryComponent.IsShielded = false;
        }

        // We need a way to check if player is online (otherwise player could easily attack new hero indefinately).
        if (singleRankingEntryJson.ContainsKey("ONLINE"))
        {
            entryComponent.IsOnline = SpecialMath.ToBool(singleRankingEntryJson["ONLINE"]);
        }
        else
        {
            entryComponent.IsOnline = false;
        }

        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }
        entryComponent.placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber(entryPlace);

        entryComponent.mightLabel.Text = SpecialIcons.GetGuildPointsY(internalEntryGuildPoints);

        // Use prepared gameObject
        entryComponent.gameObject.SetActive(true);
        entryComponent.Init(userIDInternal);

        if (internalName != null && internalName.Length > 0)
        {
            entryComponent.PlayerName = internalName;
        }
        else
        {
            entryComponent.PlayerName = SpecialMath.GenerateAnonymousName(userIDInternal);
        }

        entryComponent.friendButton.lastKnownChange = 0;
        entryComponent.friendButton.SetMatterialsAndIcon();

        return true;
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>PLAYER_ARENA</code> ranking mode. 
    /// </summary>
    private bool PlayerArenaEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        if (!singleRankingEntryJson.ContainsKey("_id") || !singleRankingEntryJson.ContainsKey("PLAYER_DATA"))
        {
            return false;
        }

        int entryElo = SpecialMath.ToInt(singleRankingEntryJson["ELO_RATING"]);
        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }

        IDictionary<string, object> playerData = (IDictionary<string, object>)singleRankingEntryJson["PLAYER_DATA"];
        string userIDInternal = singleRankingEntryJson["_id"].ToString();
        string internalName = null;
        if (playerData.ContainsKey("NICK") && playerData["NICK"] != null)
        {
            internalName = playerData["NICK"].ToString();
        }

        ArenaRankingEntry entryComponent = cachedEntries[targetObjectID] as ArenaRankingEntry;

        // We need a way to check if player is online (otherwise player could easily attack new hero indefinately).
        if (singleRankingEntryJson.ContainsKey("ONLINE"))
        {
            entryComponent.IsOnline = SpecialMath.ToBool(singleRankingEntryJson["ONLINE"]);
        }
        else
        {
            entryComponent.IsOnline = false;
        }

        entryComponent.place = entryPlace;
        entryComponent.placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber(entryComponent.place);
        entryComponent.eloLabel.Text = SpecialIcons.GetEloY(entryElo);

        // Use prepared gameObject
        entryComponent.gameObject.SetActive(true);
        entryComponent.Init(userIDInternal);

        if (internalName != null && internalName.Length > 0)
        {
            entryComponent.PlayerName = internalName;
        }
        else
        {
            entryComponent.PlayerName = SpecialMath.GenerateAnonymousName(userIDInternal);
        }

        entryComponent.friendButton.lastKnownChange = 0;
        entryComponent.friendButton.SetMatterialsAndIcon();

        if (userIDInternal == GlobalController.Instance.UserID) {
            EventInfoWindow.LastKnownUserElo = entryElo;
        }

        return true;
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>MISC</code> ranking mode. 
    /// </summary>
    private bool MiscEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        if (!singleRankingEntryJson.ContainsKey("_id") || !singleRankingEntryJson.ContainsKey("PLAYER_DATA"))
        {
            return false;
        }

        int entryPoints = Mathf.FloorToInt(SpecialMath.ToFloat(singleRankingEntryJson["SCORE"]));

        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }

        IDictionary<string, object> playerData = (IDictionary<string, object>)singleRankingEntryJson["PLAYER_DATA"];
        string userIDInternal = singleRankingEntryJson["_id"].ToString();
        string internalName = null;
        if (playerData.ContainsKey("NICK") && playerData["NICK"] != null)
        {
            internalName = playerData["NICK"].ToString();
        }

        RankingEntry entryComponent = cachedEntries[targetObjectID] as RankingEntry;

        // We need a way to check if player is online (otherwise player could easily attack new hero indefinately).
        if (singleRankingEntryJson.ContainsKey("ONLINE"))
        {
            entryComponent.IsOnline = SpecialMath.ToBool(singleRankingEntryJson["ONLINE"]);
        }
        else
        {
            entryComponent.IsOnline = false;
        }

        entryComponent.placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber(entryPlace);
        entryComponent.mightLabel.Text = "<clipY>" + SpecialMath.FormatNumber(entryPoints) + " " + Translate.Simple("EventPoints");

        // Use prepared gameObject
        entryComponent.gameObject.SetActive(true);
        entryComponent.Init(userIDInternal);

        if (internalName != null && internalName.Length > 0)
        {
            entryComponent.PlayerName = internalName;
        }
        else
        {
            entryComponent.PlayerName = SpecialMath.GenerateAnonymousName(userIDInternal);
        }

        entryComponent.friendButton.lastKnownChange = 0;
        entryComponent.friendButton.SetMatterialsAndIcon();

        return true;
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>GUILD_FULL</code> and <code>GUILD_JOIN</code> ranking modes. 
    /// </summary>
    private bool GuildEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        GuildRankingEntry entryComponent = cachedEntries[targetObjectID] as GuildRankingEntry;
        IDictionary<string, object> guildID = (IDictionary<string, object>)singleRankingEntryJson["_id"];

        entryComponent.guildID = guildID["$oid"].ToString();
        entryComponent.guildName.Text = "<clipY>" + singleRankingEntryJson["Name"].ToString();
        entryComponent.points.Text = SpecialIcons.GetGuildPointsY(SpecialMath.ToInt(singleRankingEntryJson["Points"]));

        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }
        entryComponent.place.Text = "<clipY>#" + SpecialMath.FormatNumber(entryPlace);

        entryComponent.members.Text = "<clipY>" + singleRankingEntryJson["Members"].ToString() + "/" + singleRankingEntryJson["Limit"].ToString();

        int recruitType = int.Parse(singleRankingEntryJson["Recrutation"].ToString());
        string recruitTypeText = string.Empty;
        switch (recruitType)
        {
            case 0:
                recruitTypeText = Translate.Simple("GuildWindow.Edit.Recruitment.Open");
                break;
            case 1:
                recruitTypeText = Translate.Simple("GuildWindow.Edit.Recruitment.Request");
                break;
        }

        entryComponent.gpLabel.Text = "<brownClipY>" + Translate.Simple("Guild.Points");
        entryComponent.membersLabel.Text = "<brownClipY>" + Translate.Simple("Guild.Members");
        entryComponent.recruitLabel.Text = "<brownClipY>" + Translate.Simple("GuildWindow.Edit.Recruitment");
        entryComponent.mightLabel.Text = "<brownClipY>" + Translate.Simple("Hero.Might") + ": ";
        entryComponent.mightTotal.Text = SpecialIcons.GetMightY(SpecialMath.ToInt(singleRankingEntryJson["Might"]));
        entryComponent.recrutationType.Text = "<clipY>" + recruitTypeText;
        entryComponent.mightReq.Text = SpecialIcons.GetMightY(SpecialMath.ToInt(singleRankingEntryJson["Req"]));



        bool hasNoApp = !SpecialMath.ToBool(singleRankingEntryJson["Applications"]) || recruitType == 0;
        entryComponent.ActivateButton(hasNoApp && GameData.GuildID == null && SpecialMath.ToInt(singleRankingEntryJson["Req"]) <= GameData.Might && SpecialMath.ToInt(singleRankingEntryJson["Members"]) < SpecialMath.ToInt(singleRankingEntryJson["Limit"]));

        // Final work
        entryComponent.gameObject.SetActive(true);
        entryComponent.SetGlow();

        return true;
    }

    /// <summary>
    /// Parser for ranking entry. Used in <code>UBER01</code>, <code>UBER02</code>, <code>UBER03</code> and <code>UBER04</code> ranking modes. 
    /// </summary>
    private bool UberEntryParser(int targetObjectID, long serverTime, IDictionary<string, object> singleRankingEntryJson)
    {
        RankingEntryUber entryComponent = cachedEntries[targetObjectID] as RankingEntryUber;

        int entryPlace;
        if (singleRankingEntryJson.ContainsKey("Place"))
        {
            entryPlace = SpecialMath.ToInt(singleRankingEntryJson["Place"]) + 1;
        }
        else
        {
            entryPlace = (ENTRIES_PER_PAGE * rankingPage) + targetObjectID + 1;
        }

        entryComponent.placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber(entryPlace);
        object nameLabel = singleRankingEntryJson["Name"];
        entryComponent.nameLabel.Text = nameLabel == null ? "<errorY>" + Translate.Simple("GuildDeleted") : "<clipY>" + nameLabel;
        entryComponent.scoreLabel.Text = "<clipY>" + SpecialMath.ToFloat(singleRankingEntryJson["Score"]).ToString("0.00") + "%";

        entryComponent.gameObject.SetActive(true);
        entryComponent.Init((singleRankingEntryJson["GuildID"] as IDictionary<string, object>)["$oid"].ToString(),
            singleRankingEntryJson["Data"] as IDictionary<string, object>,
            Translate.Simple("Uber." + selectedRankingType + ".Title"));

        return true;
    }

    /// <summary>
    /// Request server for specified type.
    /// </summary>
    /// <param name="skipValue">Defines how much entries should be skipped from index.</param>
    private void RequestEvent(int skipValue)
    {
        if (currentLock != null)
        {
            currentLock.Release();
            currentLock = null;
        }
        currentLock = GlobalLock.Create();
        currentLock.text = '\n' + Translate.Simple("Loading");
        currentLock.textColor = Color.cyan;
        currentLock.characterSize = 0.12f;
        currentLock.minimalTime = 0f;
        currentLock.shieldColor = new Color(0f, 0f, 0f, 0.35f);
        // Request asynchroniusly
        GS_Events.RequestEvent(GS_Events.PullRanking, selectedRankingType.ToString(), skipValue, searchInput.Text, canJoinToggle.IsToggled, selectedMiscType.ToString(), new ServerResponseDelegate(OnServerResponse));
    }

    /// <summary>
    /// Callback from server request.
    /// </summary>
    /// <param name="rankingData">Collection of parsed <code>RankingEntry</code>, unparsable ones replaced with <code>null</code>.</param>
    /// <param name="serverTime">Server time in Unix form.</param>
    /// <param name="isLast">True if this was last page.</param>
    private void OnServerResponse(IEnumerable<object> rankingData, long serverTime, bool isLast, int? myPage)
    {
        if (currentLock != null)
        {
            currentLock.Release();
            currentLock = null;
        }

        if (myPage.HasValue)
        {
            SetRankingPage(myPage.Value >= 0 ? myPage.Value : 0);
        }

        // Hide empty entries
        for (int i = 0; i < cachedEntries.Length; i++)
        {
            cachedEntries[i].gameObject.SetActive(false);
        }

        // Parse received data
        int goodEntryIndex = 0;
        foreach (IDictionary<string, object> cachedEntry in rankingData)
        {
            bool isParsed = rankingEntryParserFunction(goodEntryIndex, serverTime, cachedEntry);
            if (isParsed)
            {
                goodEntryIndex++;
                if (goodEntryIndex >= cachedEntries.Length)
                {
                    // That should be impossible, but still we want to stay safe
                    break;
                }
            }
        }

        // This causes refresh and updates window copies
        guiStackPanel.Refresh();

        if (isLast)
        {
            arrowNextPage.Disable();
            arrowLastPage.Disable();
        }
        else
        {
            arrowNextPage.Enable();
            arrowLastPage.Enable();
        }

        if (rankingPage == 0)
        {
            arrowFirstPage.Disable();
            arrowPreviousPage.Disable();
        }
        else
        {
            arrowFirstPage.Enable();
            arrowPreviousPage.Enable();
        }
    }

    /// <summary>
    /// Sets displayed numbers of current page.
    /// </summary>
    private void SetRankingPage(int number)
    {
        rankingPage = number;
        pageLabel.SetText(SpecialMath.SmartFormat(rankingPage * ENTRIES_PER_PAGE + 1) + "-" + SpecialMath.SmartFormat((rankingPage + 1) * ENTRIES_PER_PAGE));
    }

    /// <summary>
    /// Event fired on view onder given index.
    /// </summary>
    /// <param name="userID">UID of ranking entry.</param>
    public void ClickView(string userID)
    {
        if (userID != null && userID.Length > 0)
        {
            lastOpenPage = rankingPage;
            Main.openOnStart = WindowType.RANKING;
            ViewConditionalScript.isPlayerCanAttack = UnitManager.Instance.CheckIfCanStartAttack();
            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.View, userID);
        }
    }

    /// <summary>
    /// Event fired on attack onder given index.
    /// </summary>
    /// <param name="userID">UID of ranking entry.</param>
    public void ClickAttack(string userID)
    {
        if (userID != null)
        {
            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
            GS_Events.RequestEvent(GS_Events.AttackCheck, userID, this);
        }
    }

    /// <summary>
    /// Makes currently loaded entry displaying shield.
    /// </summary>
    /// <param name="uid">UID of ranking entry.</param>
    public void MarkShield(string uid)
    {
        foreach (RootRankingEntry rankingEntry in cachedEntries)
        {
            if (!(rankingEntry is RankingEntry))
            {
                break;
            }
            if ((rankingEntry as RankingEntry).UserID == uid)
            {
                (rankingEntry as RankingEntry).IsShielded = true;
                break;
            }
        }
    }

    /// <summary>
    /// Makes currently loaded entry displaying current online presence.
    /// </summary>
    /// <param name="uid">UID of ranking entry.</param>
    public void MarkOnline(string uid)
    {
        foreach (RootRankingEntry rankingEntry in cachedEntries)
        {
            if (!(rankingEntry is RankingEntry))
            {
                break;
            }
            if ((rankingEntry as RankingEntry).UserID == uid)
            {
                (rankingEntry as RankingEntry).IsOnline = true;
                break;
            }
        }
    }

    /// <summary>
    /// Updates information about local player Guildhall detection.
    /// </summary>
    private void UpdateGuildHallStatus()
    {
        Building guildHallReference = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL);
        IsGuildHallDetected = guildHallReference != null && !guildHallReference.IsUnderConstruction;
    }

    /// <summary>
    /// Halts scroll components, snapshots position.
    /// </summary>
    public void HaltScroll()
    {
        scrollSnapshot = guiScrollBehaviour.ScrollManager.Scroll;
        guiScrollBehaviour.enabled = false;
    }


    /// <summary>
    /// Unlocks scroll components, restores position.
    /// </summary>
    public void RestoreScroll()
    {
        guiScrollBehaviour.enabled = true;
        if (scrollSnapshot.HasValue)
        {
            guiScrollBehaviour.ScrollManager.Scroll = scrollSnapshot.Value;
            scrollSnapshot = null;
        }
        guiScrollBehaviour.Refresh();
    }

    /// <summary>
    /// Opens window without data extrapolation. Used in no way but in ranking window - chosen rank.
    /// </summary>
    /// <param name="rankingType">Type of ranking to open.</param>
    /// <param name="alternativeView">Use alternative view</param>
    /// <param name="pushToHistory">Push window to stack.</param>
    public static void Open(RankingType rankingType, bool pushToHistory = true, bool alternativeView = false)
    {
        if (alternativeView)
        {
            RankingWindow.alternativeView = true;
        }
        selectedRankingType = rankingType;
        selectedMiscType = RankingWindow.MiscType.NONE;
        WindowManager.OpenWindow(WindowType.RANKING, pushToHistory);
        RedirectToEventInfo();
    }

    /// <summary>
    /// Opens window without data extrapolation. Used in no way but in ranking window - chosen rank.
    /// </summary>
    /// <param name="miscType">Selected misc event of type <code>MiscType</code>.</param>
    /// <param name="pushToHistory">Push window to stack.</param>
    public static void Open(MiscType miscType, bool pushToHistory = true, bool alternativeView = false)
    {
        if (alternativeView)
        {
            RankingWindow.alternativeView = true;
        }
        selectedRankingType = RankingType.MISC;
        selectedMiscType = miscType;
        WindowManager.OpenWindow(WindowType.RANKING, pushToHistory);
        RedirectToEventInfo();
    }

    /// <summary>
    /// Redirect to event info window if redirection flag is set.
    /// </summary>
    private static void RedirectToEventInfo()
    {
        if (redirectToEventInfo)
        {
            var lockItem = ElementManager.Get<RankingWindow>("WindowType." + WindowType.RANKING).currentLock;
            if (lockItem != null)
            {
                lockItem.Release();
                lockItem = null;
            }
            // We want to avoid going back to ranking, pop it from stack if it's at the top
            if (WindowManager.TopStackType == WindowType.RANKING)
            {
                WindowManager.PopPrevious();
            }
            WindowManager.OpenWindow(WindowType.EVENT_INFO, false);
        }
    }

    /// <summary>
    /// Returns true if ranking window is currently opened and the same <code>RankingType</code> is selected.
    /// </summary>
    /// <param name="rankingType">Ranking type to check of type <code>RankingType</code>.</param>
    /// <returns>True if enabled and same type is given.</returns>
    public static bool IsOpen(RankingType rankingType)
    {
        return WindowManager.CurrentWindow == WindowType.RANKING && selectedRankingType == rankingType;
    }

    /// <summary>
    /// Returns true if ranking window is currently opened and the same <code>MiscType</code> is selected.
    /// </summary>
    /// <param name="miscType">Misc type to check of type <code>MiscType</code>.</param>
    /// <returns>True if enabled and same type is given.</returns>
    public static bool IsOpen(MiscType miscType)
    {
        return WindowManager.CurrentWindow == WindowType.RANKING && selectedRankingType == RankingType.MISC && selectedMiscType == miscType;
    }

    /// <summary>
    /// Simple check if ranking window is already opened and if so refreshes its content.
    /// </summary>
    /// <param name="rankingType">Ranking type of type <code>RankingType</code>.</param>
    public static void RefreshIfOpened(RankingType rankingType)
    {
        if (IsOpen(rankingType))
        {
            Open(rankingType, false);
        }
    }

    /// <summary>
    /// Open preview of arena ranking entry.
    /// </summary>
    /// <param name="arenaPlayerData">Player data to show in preview.</param>
    public static void OpenArenaPreview(ArenaPlayerData arenaPlayerData)
    {
        if (!IsOpen(RankingType.PLAYER_ARENA))
        {
            return;
        }
        RankingWindow instance = ElementManager.Get<RankingWindow>("WindowType." + WindowType.RANKING);

        if (instance.arenaPreviewObject != null)
        {
            Destroy(instance.arenaPreviewObject.gameObject);
        }
        instance.touchShieldObject.SetActive(true);
        GameObject arenaEnemyAssetReference = Resources.Load<GameObject>("GUI/Prefabs/ArenaEnemy");
        GameObject avatarMiniscaturAssetReference = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");

        instance.HaltScroll();

        instance.arenaPreviewObject = Instantiate(arenaEnemyAssetReference).GetComponent<ArenaEnemyScript>();
        instance.arenaPreviewObject.gameObject.transform.parent = instance.gameObject.transform;
        instance.arenaPreviewObject.gameObject.transform.localPosition = new Vector3(0f, -1f, -1.2f);
        instance.arenaPreviewObject.Initialize(avatarMiniscaturAssetReference, arenaPlayerData);
        instance.arenaPreviewObject.attackLabel.Text = Translate.Simple("Close");
        instance.arenaPreviewObject.attackButton.OnClickMethod = () =>
        {
            instance.touchShieldObject.SetActive(false);
            Destroy(instance.arenaPreviewObject.gameObject);
            instance.RestoreScroll();
        };
    }
}
