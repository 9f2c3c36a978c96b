/*
 * Shows the player's friends, friend requests and chat shortcuts as one vertically scrolling list.
 * OnWindowManagerStart builds the fixed parts once. Update moves the list by the scroll manager's
 * offset, copies its click ban to every entry, polls online status every 60 s, and calls
 * PullFriendsData whenever FriendManager.LastChangeID differs from the value seen at the last
 * pull. ProcessFriendsResponse rebuilds all entry objects from the server records and
 * ProcessStatusResponse updates online state. Both end in SortEntries, which lays everything out
 * top to bottom and sets the scroll limits.
 */
using UnityEngine;
using System.Collections;
using CatlikeCoding.TextBox;
using System.Linq;

public class FriendlistWindow : GenericWindow
{
    #region CONSTANTS

    /// <summary>
    /// Constant value of time in seconds between two calls for refreshing friendlist.
    /// </summary>
    private const float REFRESH_COOLDOWN = 60.0f;

    #endregion

    #region INSPECTOR FIELDS
    
    //Dragged and dropped elements.

    /// <summary>
    /// Transform, box, etc.
    /// There is shader of "clipping/clipY" which can use this transform as material.
    /// Needed to know starting and ending locaction of ScrollSprite and local scales.
    /// </summary>
    public GameObject shaderClippingArea;

    #endregion

    #region CLASS FIELDS

    /// <summary>
    /// Parent of every list element; Update shifts its local Y by the scroll offset, so the whole
    /// list scrolls as one.
    /// </summary>
    private GameObject scrollableContainer;

    /// <summary>
    /// Received requests, sent requests and friends; each list holds entries whose GameObjects
    /// ProcessFriendsResponse destroys before rebuilding.
    /// </summary>
    private System.Collections.Generic.List<FriendRequestScript> recvEntries;
    private System.Collections.Generic.List<FriendRequestScript> sendEntries;
    private System.Collections.Generic.List<FriendEntryScript> friendEntries;

    /// <summary>
    /// FriendManager.LastChangeID as of the last PullFriendsData; a mismatch seen in Update
    /// triggers a new pull.
    /// </summary>
    private ulong lastChangeID;

    private GameObject separatorPre;
    private GameObject separatorPost;
    private GameObject nofriends;

    private GameObject separatorGuild;
    private OpenGuildChatScript guildPanelScript;
    private OpenGlobalChatScript globalPanelScript;

    /// <summary>
    /// Seconds until the next status poll; set to 60 when the window is shown and after each poll.
    /// </summary>
    private float timeToReloadFriendsStatus;

    private ScrollingManagerY scrollManagerY;


    #region Checkin variables for Guild 
    /// <summary>
    /// Guild state captured by SortEntries; Update compares it with GameData to re-lay out the list
    /// when the guild changes without any friend data change.
    /// </summary>
    private string lastKnownGuildID;
    private string lastKnownGuildName;
    private GUILD_RANK lastKnownGuildRank;
    #endregion

    #endregion

#region WINDOW METHODS

    #region model methods

    /// <summary>
    /// Static, so it is shared by every instance: the chat history probe is requested only after
    /// the first friends response handled while it is true.
    /// </summary>
    private static bool probeIsNeeded = true;


    #region Unity methods
    public override void OnWindowManagerStart()
    {
        this.scrollableContainer = new GameObject("Scrollable Container");
        this.scrollableContainer.transform.parent = this.transform;
        this.scrollableContainer.transform.localPosition = StaticDefinition.Vector3Zero;

        recvEntries = new System.Collections.Generic.List<FriendRequestScript>();
        sendEntries = new System.Collections.Generic.List<FriendRequestScript>();
        friendEntries = new System.Collections.Generic.List<FriendEntryScript>();

        // The same separator prefab is instantiated three times: before the friends, after the
        // friends, and below the guild panel.
        GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/FriendSeparator");

        separatorPre = Instantiate(prefab);
        separatorPre.transform.parent = this.scrollableContainer.transform;
        separatorPre.SetActive(false);

        separatorPost = Instantiate(prefab);
        separatorPost.transform.parent = this.scrollableContainer.transform;
        separatorPost.SetActive(false);

        separatorGuild = Instantiate(prefab);
        this.separatorGuild.transform.parent = this.scrollableContainer.transform;
        this.separatorGuild.SetActive(false);

        this.nofriends = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/NoFriends"));
        nofriends.transform.parent = this.scrollableContainer.transform;

        GameObject open_guild_chat_object = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/OpenGuildChat"));
        open_guild_chat_object.transform.parent = this.scrollableContainer.transform;

        GameObject open_global_chat_object = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/OpenGlobalChat"));
        open_global_chat_object.transform.parent = this.scrollableContainer.transform;

        // The scroll manager must exist before the lines below, which hand its top and bottom clip
        // getters to the no-friends text and to both chat panels.
        scrollManagerY = new ScrollingManagerY(this.shaderClippingArea, base.gameObject);

        this.nofriends.GetComponent<TextBoxReference>().textbox.SetText("<brownClipY>" + Translate.Simple("Friendlist.NoFriends1") + "\n" + Translate.Simple("Friendlist.NoFriends2"));
        this.nofriends.GetComponent<TextBoxReference>().textbox.RenderText();
        SpecialMath.SetPropertyToTextBox(this.nofriends.GetComponent<TextBoxReference>().textbox, "clipy", "_CLIP_TOP", this.scrollManagerY.GetTopShaderValue);
        SpecialMath.SetPropertyToTextBox(this.nofriends.GetComponent<TextBoxReference>().textbox, "clipy", "_CLIP_DOWN", this.scrollManagerY.GetBotShaderValue);

        this.guildPanelScript = open_guild_chat_object.GetComponent<OpenGuildChatScript>();
        this.guildPanelScript.Init(this.scrollManagerY.GetTopShaderValue, this.scrollManagerY.GetBotShaderValue);

        this.globalPanelScript = open_global_chat_object.GetComponent<OpenGlobalChatScript>();
        this.globalPanelScript.Init(this.scrollManagerY.GetTopShaderValue, this.scrollManagerY.GetBotShaderValue);

        // The no-friends label and the guild panel start hidden; SortEntries decides whether to
        // show them.
        this.nofriends.SetActive(false);
        open_guild_chat_object.SetActive(false);

    }
    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("Friendlist.Window");
        // Zero makes the next Update see a change and pull the full list, unless
        // FriendManager.LastChangeID is also zero.
        this.lastChangeID = 0;
        this.timeToReloadFriendsStatus = REFRESH_COOLDOWN;

        // Pushes the current clip area to each clipping material key in turn.
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_Y);
    }

    void Update()
    {
        //Check if refresh friends status isn't needed
        this.timeToReloadFriendsStatus -= Time.deltaTime;
        if (this.timeToReloadFriendsStatus < 0)
        {
            // Status poll; the reply goes to ProcessStatusResponse, and the timer restarts at once
            // rather than when the reply arrives.
            GS_Events.RequestEvent(GS_Events.FriendsStatus, new ArrayProcessDelegate(ProcessStatusResponse));
            this.timeToReloadFriendsStatus = REFRESH_COOLDOWN;
        }

        //Update scrolling 
        if (this.scrollManagerY.IsScrollChanged)
        {
            this.scrollableContainer.transform.localPosition = new Vector3(0, this.scrollManagerY.Scroll, 0); ;
        }

        //Update Click ban
        if (this.scrollManagerY.IsClickBanChanged)
        {
            // Copied only when the ban flag changed, to every entry of all three lists.
            foreach (FriendEntryScript entry in this.friendEntries)
            {
                entry.SetClickAllowed = this.scrollManagerY.IsClickAllowed;
            }
            foreach (FriendRequestScript entry in this.recvEntries)
            {
                entry.SetClickAllowed = this.scrollManagerY.IsClickAllowed;
            }
            foreach (FriendRequestScript entry in this.sendEntries)
            {
                entry.SetClickAllowed = this.scrollManagerY.IsClickAllowed;
            }
        }

        //Check if any entry has to be resorted
        bool resorting = false;
        // Every flag is cleared, even after one was found set, so many requests in one frame cause
        // a single sort.
        foreach (FriendEntryScript entry in this.friendEntries)
        {
            if (entry.RequestSorting)
                resorting = true;
            entry.RequestSorting = false;
        }
        if (resorting)
            this.SortEntries();


        //Check changes in the frienslist and refresh

        //If request amount hasn't changed, nothing has to be done this time
        if (lastChangeID == FriendManager.LastChangeID)
        {
            // No new friend data, but a guild join, leave, rename or rank change still needs a new
            // layout for the guild panel.
            if (this.lastKnownGuildRank != GameData.GuildRank || this.lastKnownGuildID != GameData.GuildID || this.lastKnownGuildName != GameData.GuildName)
                this.SortEntries();

            return;
        }

        this.PullFriendsData();
    }

    #endregion

    #endregion

    #region USER CONTROL METHODS

    #region Events Requests
    public void PullFriendsData()
    {
        // Stored before the request so Update does not send it again every frame while the reply
        // is pending.
        lastChangeID = FriendManager.LastChangeID;
        GS_Events.RequestEvent(GS_Events.FriendsData, new ArrayProcessDelegate(ProcessFriendsResponse));
    }

    private void ProcessFriendsResponse(System.Collections.Generic.IEnumerable<object> array)
    {
        // Old entries are destroyed and all three lists emptied, so every response fully replaces
        // the list.
        foreach (FriendRequestScript script in this.recvEntries)
        {
            Destroy(script.gameObject);
        }
        this.recvEntries.Clear();
        foreach (FriendRequestScript script in this.sendEntries)
        {
            Destroy(script.gameObject);
        }
        this.sendEntries.Clear();
        foreach (FriendEntryScript script in this.friendEntries)
        {
            Destroy(script.gameObject);
        }
        this.friendEntries.Clear();

        GameObject recvPrefab = Resources.Load<GameObject>("GUI/Prefabs/FriendRequestRecv");
        GameObject sendPrefab = Resources.Load<GameObject>("GUI/Prefabs/FriendRequestSend");
        GameObject entryPrefab = Resources.Load<GameObject>("GUI/Prefabs/FriendEntry");

        foreach (object listenParam in array)
        {
            System.Collections.Generic.IDictionary<string, object> listenEntry = (System.Collections.Generic.IDictionary<string, object>)listenParam;
            // Field R picks the record type: F fills friendEntries, S fills sendEntries and R
            // fills recvEntries.
            string recordType = listenEntry["R"].ToString();

            GameObject toSort = null;
            switch (recordType)
            {
                case "F":
                    toSort = Instantiate(entryPrefab);
                    FriendEntryScript feScript = toSort.GetComponent<FriendEntryScript>();
                    // GN is optional, and GP is read only when GN is present, otherwise 0. A null
                    // N passes a null name; L is passed only for offline friends, online ones get
                    // null.
                    bool isOnGuild = listenEntry.ContainsKey("GN");
                    bool isOnline = SpecialMath.ToBool(listenEntry["O"]);

                    feScript.Prepare(listenEntry["ID"].ToString(),
                        (listenEntry["N"] == null ? null : listenEntry["N"].ToString()),
                        (isOnGuild ? listenEntry["GN"].ToString() : null),
                        (isOnGuild ? SpecialMath.ToInt(listenEntry["GP"], 0) : 0),
                        isOnline,
                        (isOnline ? null : (listenEntry["L"] == null ? null : listenEntry["L"].ToString())),
                        SpecialMath.ToInt(listenEntry["M"], 0),
                        this.scrollManagerY.GetTopShaderValue,
                        this.scrollManagerY.GetBotShaderValue);
                    this.friendEntries.Add(feScript);
                    break;
                case "S":
                    toSort = Instantiate(sendPrefab);
                    FriendRequestScript fssScript = toSort.GetComponent<FriendRequestScript>();

                    fssScript.Prepare(listenEntry["ID"].ToString(),
                        (listenEntry["N"] == null ? null : listenEntry["N"].ToString()),
                        (listenEntry.ContainsKey("GN") ? listenEntry["GN"].ToString() : null),
                        listenEntry["T"].ToString(),
                        this.scrollManagerY.GetTopShaderValue,
                        this.scrollManagerY.GetBotShaderValue);
                    this.sendEntries.Add(fssScript);
                    break;
                case "R":
                    toSort = Instantiate(recvPrefab);
                    FriendRequestScript fsrScript = toSort.GetComponent<FriendRequestScript>();

                    fsrScript.Prepare(listenEntry["ID"].ToString(),
                        (listenEntry["N"] == null ? null : listenEntry["N"].ToString()),
                        (listenEntry.ContainsKey("GN") ? listenEntry["GN"].ToString() : null),
                        listenEntry["T"].ToString(),
                        this.scrollManagerY.GetTopShaderValue,
                        this.scrollManagerY.GetBotShaderValue);
                    this.recvEntries.Add(fsrScript);
                    break;
                // Unknown types are logged and skipped by continue, so nothing is instantiated or
                // parented for them.
                default:
                    Log.Error("Unknown entry type detected in friendlist. Response of FRIENDS_DATA event.");
                    continue;
            }

            // Reparented under the container so the entry scrolls with the list; scale reset to
            // one.
            toSort.transform.parent = scrollableContainer.transform;
            toSort.transform.localScale = StaticDefinition.Vector3One;
        }
        

        this.SortEntries();


        // Runs once per program run, since the static flag is never set back to true here.
        if (probeIsNeeded)
        {
            probeIsNeeded = false;
            GS_Events.RequestEvent(GS_Events.ProbeChatHistory);
        }
    }

    private void ProcessStatusResponse(System.Collections.Generic.IEnumerable<object> array)
    {
        // Map from PlayerID to entry; PlayerIDs must be unique, as Add rejects a duplicate key.
        System.Collections.Generic.Dictionary<string, FriendEntryScript> tmp = new System.Collections.Generic.Dictionary<string, FriendEntryScript>();
        foreach (FriendEntryScript entry in this.friendEntries)
        {
            tmp.Add(entry.PlayerID, entry);
        }

        foreach (object obj in array)
        {
            System.Collections.Generic.IDictionary<string, object> dict = (System.Collections.Generic.IDictionary<string, object>)obj;
            string key = dict["ID"].ToString();
            string lastonline = dict["L"].ToString();

            // Each ID in the response must belong to a current entry. Listed friends get
            // RefreshStatus(false, L) and are dropped from the map.
            tmp[key].RefreshStatus(false, lastonline);

            tmp.Remove(key);
        }

        // Friends missing from the response are still in the map and get RefreshStatus(true,
        // null).
        foreach (System.Collections.Generic.KeyValuePair<string, FriendEntryScript> p in tmp)
        {
            p.Value.RefreshStatus(true, null);
        }

        this.SortEntries();
    }
    #endregion

    /// <summary>
    /// Lays out downward from TOP_Y_POS = 2.8, with iteratorY holding the height used so far:
    /// global chat panel, guild panel and separator when in a guild, received requests by name, a
    /// separator, friends or the no-friends label, a separator, then sent requests by name. Example
    /// with no guild, one received request and two friends: global at 2.8, request at 1.6,
    /// separator at 0.8, friends at 0.15 and -1.05, ending with iteratorY 5.05.
    /// </summary>
    private void SortEntries()
    {
        // Snapshot for Update's guild change check.
        this.lastKnownGuildRank = GameData.GuildRank;
        this.lastKnownGuildID = GameData.GuildID;
        this.lastKnownGuildName = GameData.GuildName;


        const float SORT_ENTRY_HEIGHT = 1.2f;
        const float GUILD_PANEL_STEP = 1.1f;
        const float NO_FRIENDS_OFFSET = 0.2f;
        const float TOP_Y_POS = 2.8f;

        //Determines how far one entry was placed on the Y axis. It will be increased by entry height
        float iteratorY= 0.0f;

        this.globalPanelScript.gameObject.SetActive(true);
        this.globalPanelScript.gameObject.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY, 0);
        this.globalPanelScript.Refresh();

        iteratorY += SORT_ENTRY_HEIGHT;

        if (GameData.GuildID != null)
        {
            this.guildPanelScript.gameObject.SetActive(true);
            this.guildPanelScript.gameObject.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY, 0);
            this.guildPanelScript.Refresh();

            iteratorY += GUILD_PANEL_STEP;

            // The guild separator appears only if at least one request or friend follows it.
            SortSeparator((recvEntries.Count > 0 || friendEntries.Count > 0 || sendEntries.Count > 0), separatorGuild, TOP_Y_POS, ref iteratorY);
        }
        else
        {
            this.guildPanelScript.gameObject.SetActive(false);
            this.separatorGuild.SetActive(false);
        }


        foreach (FriendRequestScript script in this.recvEntries.OrderBy(e => e.PlayerName))
        {
            script.gameObject.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY , 0);
            iteratorY += SORT_ENTRY_HEIGHT;
        }

        SortSeparator((recvEntries.Count > 0), separatorPre, TOP_Y_POS, ref iteratorY);


        if (friendEntries.Count > 0)
        {
            // Friends with the most unread messages come first, then online before offline (true
            // sorts above false when descending), then by name.
            foreach (FriendEntryScript script in this.friendEntries.OrderByDescending( e => e.GetUnreadMessageCount).ThenByDescending(e => e.IsOnline).ThenBy(e => e.PlayerName))
            {
                script.gameObject.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY , 0);
                iteratorY += SORT_ENTRY_HEIGHT;
            }

            nofriends.SetActive(false);
        }
        else
        {
            nofriends.SetActive(true);
            // The no-friends label gets an extra 0.2 gap above it and then takes one entry height.
            iteratorY += NO_FRIENDS_OFFSET;
            nofriends.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY, 0);
            iteratorY += SORT_ENTRY_HEIGHT;
        }

        SortSeparator((sendEntries.Count > 0), separatorPost, TOP_Y_POS, ref iteratorY);


        foreach (FriendRequestScript script in this.sendEntries.OrderBy(e => e.PlayerName))
        {
            script.gameObject.transform.localPosition = new Vector3(0, TOP_Y_POS - iteratorY , 0);
            iteratorY += SORT_ENTRY_HEIGHT;
        }

        this.scrollManagerY.SetSoftScrollLimitTop = 0.0f;
        // Bottom limit is content height minus visible clip height, clamped at 0 so a short list
        // cannot scroll; e.g. 5.05 of content in a 4.0 area gives 1.05.
        float scrollLimit =  iteratorY - this.scrollManagerY.GetShaderAreaHeight;
        if (scrollLimit < 0)  //  Scroll cant be at negative value
            scrollLimit = 0.0f;

        this.scrollManagerY.SetSoftScrollLimitBot = scrollLimit;
    }


    /// <summary>
    /// Places a separator 0.4 above where the next element would go and pushes later elements down
    /// by a net 0.25, or hides it when condition is false. E.g. iterator 2.4 becomes 2.0, the
    /// separator sits at TOP_Y_POS - 2.0, and iterator leaves as 2.65.
    /// </summary>
    void SortSeparator(bool condition, GameObject separator, float TOP_Y_POS, ref float iterator)
    {
        const float SORT_ENTRY_SEPARATOR = 0.4f;
        const float SORT_ENTRY_SEPARATOR2 = 0.65f;

        if (condition)
        {
            iterator -= SORT_ENTRY_SEPARATOR;
            separator.transform.localPosition = new Vector3(0, TOP_Y_POS - iterator , 0);
            iterator += SORT_ENTRY_SEPARATOR2;
            separator.SetActive(true);
        }
        else
        {
            separator.SetActive(false);
        }
    }

    #endregion

    #endregion
}
