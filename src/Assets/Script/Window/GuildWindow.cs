/*
 * Runs the guild screen for a player who belongs to a guild. It shows the member list, guild info,
 * guild message and a table of guild-point ranks, plus an edit mode for guild settings and a
 * per-member edit view. OnWindowManagerStart must run first, because it builds the scroll
 * managers, cloned clip materials, panel lists and button handlers that everything else uses.
 * Opening the window calls ShowMyGuild, which requests the member data. ParseGuildInfoWithMembers
 * then rebuilds the member panels and passes the same payload to ParseGuildInfo. ParseGuildInfo
 * fills the info texts and the static guild-war ("Uber") fields, which other code reads. Update
 * repositions scrolled content and post-processes the input fields every frame.
 */
using CatlikeCoding.TextBox;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildWindow : GenericWindow
{
    #region Constants

    // Magic constants.
    public const int CHANGE_NAME_COST = 1500;
    public const int GUILD_COST = 600000;

    public const int DONATION_TO_GP_INIT = 100000;

    /// <summary>
    /// Vertical gap added after each member panel. It is counted in totalItemHeight and also passed
    /// to the offscreen disabler as the spacing term.
    /// </summary>
    private const float SPACE_BETWEEN_ITEMS = 0.05f;

    #endregion Constants

    #region Subtypes

    /// <summary>
    /// The show methods set currentView to PLAYER_GUILD, EDIT or EDIT_PLAYER. While it is
    /// ALL_GUILDS, ParseGuildInfo ignores incoming data completely. NONE is the default before any
    /// view has been shown.
    /// </summary>
    public enum GUILD_VIEW
    {
        NONE,
        ALL_GUILDS,
        PLAYER_GUILD,
        EDIT_PLAYER,
        EDIT
    }

    #endregion Subtypes

    #region Variables

    private GUILD_VIEW currentView;

    /// <summary>
    /// Shown, formatted, inside rankExtraInfo each time BeforeWindowIsShown runs.
    /// </summary>
    public static int DonationToGP;

    /// <summary>
    /// Filled from the guild's DonateTrophies value on every ParseGuildInfo.
    /// </summary>
    public static int GuildTrophies;
    /// <summary>
    /// Holds the ActiveUber value and is null when the key is absent or null. ActiveUberPlayer
    /// follows the same rule for the UberLock key.
    /// </summary>
    public static String ActiveUber;
    public static String ActiveUberPlayer;
    /// <summary>
    /// Kept in seconds: the server value is in milliseconds and is divided by 1000. The per-frame
    /// delegate made in OnWindowManagerStart counts it down and clamps it at zero. UberStart works
    /// the same way.
    /// </summary>
    public static float LastUberEnter;
    public static float UberState;
    public static float UberStart = 0;
    public static int UberCycle;
    public static IDictionary<string, object> UberStats;
    /// <summary>
    /// Raised whenever UberStats is replaced or reset, and starts raised.
    /// </summary>
    public static bool UberStatsChanged = true;

    // UI elements.

    public GameObject shaderClippingArea;
    public GameObject grShaderClippingArea;
    public GameObject memberList;
    public GameObject rankDetailBox;
    public GameObject ranksInfoDetails;

    public GameObject rankBG;
    public GameObject messageBG;

    public GameObject playerGuild;
    public GameObject editMode;
    public GameObject guildInfoPanel;
    public GameObject leaderOptions;

    public ButtonScript shield;
    public ButtonScript leaveButton;
    public ButtonScript openEdit;
    public ButtonScript saveEdit;
    public ButtonScript cancelEdit;

    public ButtonScript openRec;
    public ButtonScript reqRec;

    public ButtonScript ranksInfoButton;
    public ButtonScript rankInfoClose;
    public ButtonScript rankInfoMoreInfo;

    public EditPlayerScript editPlayer;

    public SpriteRenderer playerRankIcon;
    public SpriteRenderer playerRankInfoBG;

    public TextBox leaveLabel;
    public TextBox editLabel;

    public TextBox guildMessage;
    public TextBox guildMessageFull;

    public TextBoxWidthScript guildNameCost;
    public TextBoxWidthScript rankInfo;
    public TextBoxWidthScript rankInfoBoxTitle;
    public TextBoxWidthScript rankDmgBonus;
    public TextBoxWidthScript rankHpBonus;
    public TextBoxWidthScript rankHeroBonus;
    public TextBoxWidthScript rankInfoBoxHeroInfo;
    public TextBoxWidthScript playerRankInfoLabel;

    public GuildInfoScript guildInfo;

    public InputFieldScript messageInput;
    public InputFieldScript guildNameInput;
    public InputFieldScript mightReqInput;

    public TextBoxWidthScript rankExtraInfo;

    // Internal variables.
    private string guildName = string.Empty;

    /// <summary>
    /// Panels are reused between refreshes. ParseGuildInfoWithMembers grows or shrinks the list to
    /// the server's member count, then replaces it with a sorted copy.
    /// </summary>
    private List<GuildMemberPanel> guildMembers;
    public AutoPanel mainAutopanel;

    public ButtonScript toggleAutopanelButton;
    public GameObject hideMeGameObject;

    /// <summary>
    /// Scrolls the member list (playerGuild) inside shaderClippingArea. anyItemHeight and
    /// totalItemHeight below set its soft limits.
    /// </summary>
    private ScrollingManagerY scrollManagerY;
    private float anyItemHeight;
    private float totalItemHeight;

    /// <summary>
    /// Set when new member data has been parsed. The next Update clears it and re-activates
    /// memberList, which ShowMyGuild hid when it made the request.
    /// </summary>
    private bool refresh = false;
    private int mightReq;
    /// <summary>
    /// Stores a RecruitmentType value as an int. The OPEN and REQUEST_ACCEPT buttons change it only
    /// locally until the edit is saved.
    /// </summary>
    private int recruitmentType;

    /// <summary>
    /// Set by the shop return action in ChangeGuildName. BeforeWindowIsShown then goes straight to
    /// edit mode, and ShowEditMode keeps the typed inputs instead of reloading them and clears the
    /// flag.
    /// </summary>
    private bool reopenEdit = false;

    /// <summary>
    /// officers comes from the server's Officers value and limit from the guild Limit; CanPromote
    /// and the officers text compare them.
    /// </summary>
    private int officers;
    private int limit;

    /// <summary>
    /// Second scroller, for the rank table. It uses its own cloned materials, so its clip values
    /// don't disturb the shared ones.
    /// </summary>
    private ScrollingManagerY guildRanksScroll;
    private Material guildRanksMaterial;
    private Material guildRanksTxtMaterial;
    private Material guildRanksSymbolMaterial;
    private float grAnyItemHeight;
    private float grTotalItemHeight;
    private List<RankInfoObject> rankInfos;
    public List<Sprite> rankIcons;

    /// <summary>
    /// Static, so it outlives this instance's refreshes. SetLastScroll stores it,
    /// ParseGuildInfoWithMembers restores it after rebuilding, and OnWindowClose clears it so a
    /// fresh open starts at the top.
    /// </summary>
    private static float? lastScroll;
    /// <summary>
    /// The rank button whose detail box is open. Clicking the same transform again closes the box.
    /// </summary>
    private Transform prevRankClicked;

    /// <summary>
    /// Handle of the running autopanel tween. It is finished and removed before any new show or
    /// hide, so two tweens never fight over the panel size.
    /// </summary>
    private ulong easingID = EasingManager.NEVER_USED_ID;
    private bool isAutopanelVisible;

    #endregion Variables

    #region Properties

    public GUILD_VIEW CurrentView
    {
        get
        {
            return currentView;
        }
    }

    #endregion Properties

    /// <summary>
    /// Saves the member list's current scroll. The next ParseGuildInfoWithMembers then restores
    /// this position instead of snapping to the top.
    /// </summary>
    public void SetLastScroll()
    {
        lastScroll = scrollManagerY.Scroll;
    }

    #region Methods

    /// <summary>
    /// Uses the same integer formula as CalcOfficersLimit. With limit 25: 25/10 = 2, times 2 = 4,
    /// so promotion stays allowed while there are 0 to 3 officers.
    /// </summary>
    public bool CanPromote
    {
        get
        {
            return officers < (limit / 10 * 2);
        }
    }

    /// <summary>
    /// Integer division drops the remainder. A limit of 30 allows 6 officers, 39 also allows 6, and
    /// anything below 10 allows none.
    /// </summary>
    public static int CalcOfficersLimit(int guildLimit)
    {
        return guildLimit / 10 * 2;
    }

    /// <summary>
    /// One-time setup. It creates the scroll managers, clones the clip materials for the rank
    /// table, wires every button and starts the Uber timer countdown.
    /// </summary>
    public override void OnWindowManagerStart()
    {
        messageInput.breakLongWords = 18;
        this.guildInfo.ClearTexts();
        this.rankInfo.SetText(String.Empty);
        this.rankInfos = new List<RankInfoObject>();
        // Each ScrollingManagerY pairs a clipping area with the content object it moves: members
        // inside one, rank rows inside the other.
        this.scrollManagerY = new ScrollingManagerY(this.shaderClippingArea, this.playerGuild);
        this.guildRanksScroll = new ScrollingManagerY(this.grShaderClippingArea, this.ranksInfoDetails);

        // Create materials.
        this.guildRanksMaterial = UnityEngine.Object.Instantiate(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y)) as Material;
        // Instantiate makes private copies of the shared clip materials. SetRanksInfo can then
        // write the rank table's _CLIP_TOP/_CLIP_DOWN values without changing the materials the
        // member list relies on.
        this.guildRanksTxtMaterial = UnityEngine.Object.Instantiate(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y)) as Material;
        this.guildRanksSymbolMaterial = UnityEngine.Object.Instantiate(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y)) as Material;

        // Member scrolling starts off. The CloseDetailBox call further down re-enables it.
        this.scrollManagerY.Disable();

        // Init trophies.
        ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Prepare();

        // Init buttons.

        this.openEdit.OnClickMethod = () =>
        {
            this.ShowEditMode();
        };

        // Validates before sending anything. Every rank is held to the 500-character message
        // limit, and only the leader is also checked on the name (3 to 16 characters). A changed
        // name goes through ChangeGuildName, which confirms the premium cost and sends the edit
        // itself, so the window stays in edit mode. Otherwise the edit is sent at once and the
        // view returns to the guild.
        this.saveEdit.OnClickMethod = () =>
        {
            bool canContinue = true;

            #region Data validation.

            // This failure does not stop the leader's name check from running, so both error
            // dialogs can appear together.
            if (this.messageInput.Text.Length > 500)
            {
                DialogWindow.AddMessage
                (
                    Translate.Simple("Dialog.GuildMessageInvalidTitle"),
                    Translate.Multiline("Dialog.GuildMessageInvalidBody")
                );

                canContinue = false;
            }

            // Only leader can modify name and joining conditions.
            if (GameData.GuildRank == GUILD_RANK.LEADER)
            {
                // The null test comes first so Length is never read on a null name.
                if (this.guildNameInput.Text == null || this.guildNameInput.Text.Length < 3 || this.guildNameInput.Text.Length > 16)
                {
                    DialogWindow.AddMessage
                    (
                        Translate.Simple("Dialog.GuildNameInvalidTitle"),
                        Translate.Multiline("Dialog.GuildNameInvalidBody")
                    );

                    canContinue = false;
                }

                // canContinue is false here if either the message or the name failed validation.
                if (this.guildNameInput.Text != this.guildName && canContinue)
                {
                    ChangeGuildName();
                }
                else if (canContinue)
                {
                    // The leader's full edit with an unchanged name: true marks the leader form
                    // carrying name, might requirement and recruitment type.
                    GS_Events.RequestEvent
                    (
                        GS_Events.GuildEdit,
                        true,
                        this.messageInput.Text,
                        this.guildNameInput.Text,
                        this.mightReq,
                        this.recruitmentType
                    );

                    this.ShowMyGuild();
                }
            }
            else if (canContinue)
            {
                // Other ranks may only change the message, so the request carries false and the
                // text alone.
                GS_Events.RequestEvent
                (
                    GS_Events.GuildEdit,
                    false,
                    this.messageInput.Text
                );

                this.ShowMyGuild();
            }

            #endregion Data validation.
        };

        this.cancelEdit.OnClickMethod = () =>
        {
            this.ShowMyGuild();
        };

        // Asks for confirmation first. Only the accept callback clears the info texts and sends
        // GuildLeave together with GameData.ExperiencePool.
        this.leaveButton.OnClickMethod = () =>
        {
            DialogWindow.AddMessage
            (
                Translate.Simple("GuildWindow.Leave"),
                Translate.Multiline("GuildWindow.LeaveQuestion"),
                () =>
                {
                    this.guildInfo.ClearTexts();
                    GS_Events.RequestEvent(GS_Events.GuildLeave, GameData.ExperiencePool);
                },
                true
            );
        };

        // Replaces the displayed "<symbols>M</>" form with the bare number before typing begins.
        // Update adds the suffix back once input is done.
        this.mightReqInput.BeforeKeyboardOpen = () =>
        {
            this.mightReqInput.Text = mightReq.ToString();
        };

        // The recruitment buttons only change the local value and its highlight. Nothing is sent
        // until Save.
        this.openRec.OnClickMethod = () =>
        {
            this.recruitmentType = (int)RecruitmentType.OPEN;
            this.RefreshRecruitmentType();
        };

        this.reqRec.OnClickMethod = () =>
        {
            this.recruitmentType = (int)RecruitmentType.REQUEST_ACCEPT;
            this.RefreshRecruitmentType();
        };

        this.guildMembers = new List<GuildMemberPanel>();
        // Both the close button and the shield dismiss the detail box and the rank table.
        this.rankInfoClose.OnClickMethod = CloseDetailBox;
        this.shield.OnClickMethod = CloseDetailBox;
        // Opens the rank table. It hides the detail box, moves the table 0.7 in front of the box
        // in z, and marks the player's current rank row with a glow and rankBG. It also stops
        // member scrolling so drags reach only the rank scroller, then scrolls to that row.
        this.ranksInfoButton.OnClickMethod = () =>
        {
            this.rankDetailBox.gameObject.SetActive(false);
            this.ranksInfoDetails.gameObject.transform.position = new Vector3(this.ranksInfoDetails.gameObject.transform.position.x, this.ranksInfoDetails.gameObject.transform.position.y, this.rankDetailBox.gameObject.transform.position.z - 0.7f);
            // If this is -1, no row index matches, so every glow is just removed.
            int rank_id = GuildRanksConfig.GetRankID(GameData.Player.GuildPoints);

            // Clear glows.
            for (int i = 0; i < this.rankInfos.Count; i++)
            {
                GlowScript.DeleteGlow(this.rankInfos[i].iconBG.gameObject);

                if (rank_id == i)
                {
                    GlowScript.CreateGlow(this.rankInfos[i].iconBG.gameObject, GlowScript.GLOW_TYPE.COUNTER_SMALL);
                    // rankBG is reparented under the current row so it scrolls with it, and its y
                    // is aligned to the row.
                    this.rankBG.transform.parent = this.rankInfos[i].gameObject.transform;
                    Vector3 new_position = this.rankBG.transform.position;
                    new_position.y = this.rankInfos[i].gameObject.transform.position.y;
                    this.rankBG.transform.position = new_position;
                    // Re-applied after reparenting so rankBG, now a child of the row, is clipped
                    // with the row's material.
                    SpecialMath.SetChildAndParentMaterials(rankInfos[i].gameObject, this.guildRanksMaterial);
                }
            }

            this.ranksInfoDetails.gameObject.SetActive(true);
            this.scrollManagerY.Disable();
            this.SetOnCurrentRank();
        };

        this.CloseDetailBox();
        // Disables rank scrolling while the help bubbles play. The callback on the fourth bubble
        // turns it back on.
        this.rankInfoMoreInfo.OnClickMethod = () =>
        {
            guildRanksScroll.Disable();

            SpeechBubble.AllowSkip();
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("RankInfo.Part1"));
            SpeechBubble.AddBubble(Translate.Simple("RankInfo.Part2"));
            SpeechBubble.AddBubble(Translate.Simple("RankInfo.Part3"));

            SpeechBubble.AddBubble(Translate.Simple("RankInfo.Part4"),false,delegate 
            {
                guildRanksScroll.Enable();
            });

            SpeechBubble.HideHelper();
        };

        this.rankInfoBoxTitle.SetText(Translate.Simple("GuildUpgradesWindow.RankBoxTitle"));
        this.rankInfoBoxHeroInfo.SetText(Translate.Simple("GuildWindow.RankBonusForHero2"));

        // Counts LastUberEnter and UberStart down by CoreScript.DynamicDelta and clamps each at
        // zero, so a large delta never leaves either one negative.
        AutoUpdateByDelegate.Create(delegate
        {
            if (LastUberEnter > 0)
            {
                LastUberEnter -= CoreScript.DynamicDelta;
                if (LastUberEnter < 0)
                {
                    LastUberEnter = 0;
                }
            }

            if (UberStart > 0)
            {
                UberStart -= CoreScript.DynamicDelta;
                if (UberStart < 0)
                {
                    UberStart = 0;
                }
            }

            return true;
        }, 1);

        toggleAutopanelButton.OnClickMethod = OnClickToggleAutopanel;
    }

    /// <summary>
    /// Flips between the expanded and collapsed guild message panel with the animated (non-instant)
    /// versions.
    /// </summary>
    private void OnClickToggleAutopanel()
    {
        if (isAutopanelVisible)
        {
            HideAutopanel();
        }
        else
        {
            ShowAutopanel();
        }
    }

    /// <summary>
    /// Maps the tween value (0 = collapsed, 1 = expanded) to layout. Height is 1.1 + 3.9·value, so
    /// 1.1 at 0 and 5.0 at 1. The offset keeps the top edge fixed at 1.1: at value 1, -(5.0-1.1)/2
    /// + 0.55 = -1.4, and -1.4 + 5.0/2 = 1.1.
    /// </summary>
    private void EasingAutopanelDelegate(float value)
    {
        if (mainAutopanel != null)
        {
            mainAutopanel.panelSize.y = 1.1f + (value * 3.9f);
            mainAutopanel.panelOffset.y = (-(mainAutopanel.panelSize.y - 1.1f) / 2) + 0.55f;

            Vector3 scaledPosition = messageBG.transform.localScale;
            scaledPosition.y = Mathf.Lerp(67.17f, 252.43f, value);
            messageBG.transform.localScale = scaledPosition;

            mainAutopanel.RefreshAll();
            hideMeGameObject.transform.localScale = new Vector3(1, value, 1);

            // The short message is shown only when the panel is exactly collapsed. At any other
            // value the expanded content takes its place.
            guildMessage.gameObject.SetActive(value == 0f);
        }
    }

    /// <summary>
    /// The instant form always jumps to fully expanded, even if the panel is already open. The
    /// animated form runs only when the panel is not visible yet, and eases from scale 0 to 1 over
    /// 0.3 s with quad-out.
    /// </summary>
    private void ShowAutopanel(bool instant = false)
    {
        if (instant)
        {
            isAutopanelVisible = true;
            // A running tween is finished first so it can't overwrite the state applied right
            // after.
            EasingManager.FinishAndRemove(easingID);

            hideMeGameObject.SetActive(true);
            EasingAutopanelDelegate(1f);

            toggleAutopanelButton.transform.rotation = Quaternion.Euler(0, 0, 180);
        }
        else if (!isAutopanelVisible) // If already visible, no need to do it again.
        {
            EasingManager.FinishAndRemove(easingID);
            isAutopanelVisible = true;

            toggleAutopanelButton.transform.rotation = Quaternion.Euler(0, 0, 180);

            hideMeGameObject.SetActive(true);
            hideMeGameObject.transform.localScale = new Vector3(1, 0, 1);

            easingID
                = EasingManager.Add(SpecialMath.EasingQuadOut, 0f, 1f, 0.3f, EasingAutopanelDelegate);
        }
    }

    /// <summary>
    /// Mirror of ShowAutopanel. The animated form eases 1 to 0 over 0.3 s with quad-in and runs
    /// only when the panel is currently visible.
    /// </summary>
    private void HideAutopanel(bool instant = false)
    {
        if (instant)
        {
            isAutopanelVisible = false;
            EasingManager.FinishAndRemove(easingID);

            // hideMeGameObject stays active even when collapsed. It is hidden by its y scale
            // reaching 0 in EasingAutopanelDelegate.
            hideMeGameObject.SetActive(true);
            EasingAutopanelDelegate(0f);

            toggleAutopanelButton.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        else if (isAutopanelVisible) // If already hidden, no need to do it again.
        {
            EasingManager.FinishAndRemove(easingID);
            isAutopanelVisible = false;

            toggleAutopanelButton.transform.rotation = Quaternion.Euler(0, 0, 0);

            hideMeGameObject.SetActive(true);
            hideMeGameObject.transform.localScale = new Vector3(1, 1, 1);
            
            easingID
                = EasingManager.Add(SpecialMath.EasingQuadIn, 1f, 0f, 0.3f, EasingAutopanelDelegate);
        }
    }

    // Scrolling manipulations
    private void SetOnCurrentRank()
    {
        // Resets to the top and lays out the rows. Then, if rankBG (the current rank) sits below
        // the bottom edge of the clipping area, it scrolls to bring it into view, capped at the
        // bottom soft limit.
        this.guildRanksScroll.SetScrollToSoftLimitTop();
        this.RefreshRanksScroll();

        if (this.rankBG.transform.position.y < this.guildRanksScroll.GetShaderAreaY - (this.guildRanksScroll.GetShaderAreaHeight / 2))
        {
            this.guildRanksScroll.Scroll = -this.rankBG.transform.position.y;

            if (this.guildRanksScroll.Scroll > guildRanksScroll.GetSoftScrollLimitBot)
            {
                this.guildRanksScroll.SetScrollToSoftLimitBot();
            }
        }
    }

    /// <summary>
    /// Ranks past the last icon reuse icons from index 1 onward. With 10 icons, rank 10 gets icon 1
    /// and rank 12 gets icon 3, so valid ranks run from 0 to 2·Count−2.
    /// </summary>
    private Sprite GetRankIconSprite(int rank)
    {
        if (rank >= this.rankIcons.Count)
        {
            return this.rankIcons[rank - this.rankIcons.Count + 1];
        }
        else
        {
            return this.rankIcons[rank];
        }
    }

    /// <summary>
    /// Ranks that reuse an icon get the veteran tint, so the background colour tells them apart
    /// from the first set.
    /// </summary>
    private Color GetRankIconColor(int rank)
    {
        if (rank >= this.rankIcons.Count)
        {
            return ReferenceDictionary.GetColor(ReferenceDictionary.COLOR_KEY.GUILD_RANK_VETERAN);
        }
        else
        {
            return Color.white;
        }
    }

    /// <summary>
    /// Builds the rank rows only once; later calls do nothing because rankInfos is no longer empty.
    /// Each row is created from the prefab and given its translated name and bonuses. Rows get
    /// their y from RefreshRanksScroll, not here.
    /// </summary>
    public void SetRanksInfo()
    {
        if (this.rankInfos.Count == 0)
        {
            GameObject obj = Resources.Load<GameObject>("GUI/Prefabs/RankInfoObject");

            float positionY = -9.4f;
            for (int i = 0; i < GuildRanksConfig.config.guildRanks.Length; i++)
            {
                GameObject newObj = UnityEngine.Object.Instantiate(obj);
                RankInfoObject comp = newObj.GetComponent<RankInfoObject>();

                GuildRanksConfig.GuildPointsRank rank = GuildRanksConfig.config.guildRanks[i];

                // The clipY and symbolsy tags route the text to the clip materials that the loop
                // at the end of this method assigns.
                comp.rankName.Text = "<clipY>" + Translate.Simple("GuildRank" + i);
                comp.gp.Text = SpecialIcons.GetGuildPointsY(rank.gp);
                comp.dmg.Text = "<clipY>+" + rank.dmg + "%<symbolsy>(</>";
                comp.hp.Text = "<clipY>+" + rank.hp + "%<symbolsy>)</>";
                comp.silverCount.Text = "<clipY>+" + SpecialMath.FormatNumber(rank.silver);
                comp.icon.sprite = this.GetRankIconSprite(i);
                comp.iconBG.color = this.GetRankIconColor(i);

                this.rankInfos.Add(comp);

                newObj.transform.parent = this.ranksInfoDetails.transform;
                newObj.transform.localPosition = new Vector3(positionY, 0f, -0.5f);
                newObj.transform.localScale = StaticDefinition.Vector3One;
            }

            // Rows are spaced 0.7 apart, and the total counts gaps between rows, not rows. With 8
            // rows the total is 0.7·7 = 4.9.
            if (this.rankInfos.Count > 0)
            {
                this.grAnyItemHeight = 0.7f;
                this.grTotalItemHeight = grAnyItemHeight * (this.rankInfos.Count - 1);
            }
            else
            {
                this.grAnyItemHeight = 0f;
                this.grTotalItemHeight = 0f;
            }

            // A short table is padded to one clipping area's height, so its bottom limit never
            // rises above the top limit.
            if (this.grTotalItemHeight < this.guildRanksScroll.GetShaderAreaHeight)
            {
                this.grTotalItemHeight = this.guildRanksScroll.GetShaderAreaHeight;
            }

            // With area height 4, area y 0 and row height 0.7: the top limit is 2 − 0.35 = 1.65,
            // and with a total of 4.9 the bottom limit is −2 + 4.9 − 0.35 = 2.55.
            this.guildRanksScroll.SetSoftScrollLimitTop = (this.guildRanksScroll.GetShaderAreaHeight / 2) - (this.grAnyItemHeight / 2) + this.guildRanksScroll.GetShaderAreaY;
            this.guildRanksScroll.SetSoftScrollLimitBot = (-this.guildRanksScroll.GetShaderAreaHeight / 2) + (this.grTotalItemHeight) - (this.grAnyItemHeight / 2) + this.guildRanksScroll.GetShaderAreaY;

            // Shader properties.
            this.guildRanksMaterial.SetFloat("_CLIP_TOP", this.guildRanksScroll.GetTopShaderValue);
            this.guildRanksMaterial.SetFloat("_CLIP_DOWN", this.guildRanksScroll.GetBotShaderValue);
            this.guildRanksTxtMaterial.SetFloat("_CLIP_TOP", this.guildRanksScroll.GetTopShaderValue);
            this.guildRanksTxtMaterial.SetFloat("_CLIP_DOWN", this.guildRanksScroll.GetBotShaderValue);
            this.guildRanksSymbolMaterial.SetFloat("_CLIP_TOP", this.guildRanksScroll.GetTopShaderValue);
            this.guildRanksSymbolMaterial.SetFloat("_CLIP_DOWN", this.guildRanksScroll.GetBotShaderValue);

            // Gives every renderer and tagged text run in each row the cloned clip materials. The
            // gp box receives both the symbol and the text material.
            foreach(RankInfoObject r in this.rankInfos)
            {
                // Set material to children.
                SpecialMath.SetChildAndParentMaterials(r.gameObject, this.guildRanksMaterial);

                SpecialMath.SetMaterialToTextBox(r.dmg.TextBox, "clipy", this.guildRanksTxtMaterial);
                SpecialMath.SetMaterialToTextBox(r.hp.TextBox, "clipy", this.guildRanksTxtMaterial);
                SpecialMath.SetMaterialToTextBox(r.gp.TextBox, "symbolsy", this.guildRanksSymbolMaterial);
                SpecialMath.SetMaterialToTextBox(r.gp.TextBox, "clipy", this.guildRanksTxtMaterial);
                SpecialMath.SetMaterialToTextBox(r.rankName.TextBox, "clipy", this.guildRanksTxtMaterial);
                SpecialMath.SetMaterialToTextBox(r.silverCount.TextBox, "clipy", this.guildRanksTxtMaterial);

                // Symbols.
                SpecialMath.SetMaterialToTextBox(r.hp.TextBox, "symbolsy", this.guildRanksSymbolMaterial);
                SpecialMath.SetMaterialToTextBox(r.dmg.TextBox, "symbolsy", this.guildRanksSymbolMaterial);
            }
        }
    }

    /// <summary>
    /// Handles the paid rename. If premium is short, it shows the shortfall (1200 held means 300
    /// more is needed). Accepting that dialog stores a return action that reopens this window in
    /// edit mode and retries, then opens the shop. With enough premium it asks for confirmation and
    /// sends the full leader edit itself.
    /// </summary>
    private void ChangeGuildName()
    {
        if (GameData.Premium < CHANGE_NAME_COST)
        {
            int prem_dif = GuildWindow.CHANGE_NAME_COST - GameData.Premium;
            DialogWindow.AddMessage
            (
                Translate.Simple("Dialog.NoPremiumTitle"),
                Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(prem_dif)),
                delegate
                {
                    DialogWindow.LastAction = () =>
                    {
                        this.reopenEdit = true;
                        WindowManager.OpenWindow(WindowType.GUILD, true);
                        this.ChangeGuildName();
                    };

                    WindowManager.OpenShopAtPremium();
                },
                true
            );
        }
        else
        {
            DialogWindow.AddMessage
            (
                Translate.Simple("Dialog.SpendPremiumTitle"),
                Translate.VarMultiline("Dialog.SpendPremiumBody", SpecialMath.FormatNumber(CHANGE_NAME_COST) + "<symbols>$</>"),
                delegate
                {
                    // Checked again at confirmation time, since the balance may have changed while
                    // the dialog was open.
                    if (GameData.Premium >= CHANGE_NAME_COST)
                    {
                        GS_Events.RequestEvent
                        (
                            GS_Events.GuildEdit,
                            true,
                            this.messageInput.Text,
                            this.guildNameInput.Text,
                            this.mightReq,
                            this.recruitmentType
                        );
                    }
                    else
                    {
                        // When the balance no longer covers the cost, no edit request is sent;
                        // only this dialog appears.
                        DialogWindow.AddMessage
                        (
                            Translate.Simple("Dialog.HackedPremiumTitle"),
                            Translate.Multiline("Dialog.HackedPremiumBody")
                        );
                    }
                },
                true
            );
        }
    }

    /// <summary>
    /// Returns to the guild view. It collapses the message panel at once, resets which panels are
    /// visible, and hides memberList until the requested data arrives and Update shows it again.
    /// Passing this to the request ties the reply to this window.
    /// </summary>
    public void ShowMyGuild()
    {
        HideAutopanel(true);
        toggleAutopanelButton.gameObject.SetActive(true);

        guildInfo.EnableReward(false);

        GlowScript.DeleteGlow(this.openEdit.gameObject);
        this.CloseDetailBox();
        this.memberList.SetActive(false);
        this.currentView = GUILD_VIEW.PLAYER_GUILD;
        this.editMode.SetActive(false);
        this.editPlayer.gameObject.SetActive(false);
        this.playerGuild.SetActive(true);
        this.rankInfo.gameObject.SetActive(true);
        this.playerRankInfoBG.gameObject.SetActive(true);
        this.ranksInfoButton.gameObject.SetActive(true);
        this.playerRankInfoLabel.gameObject.SetActive(true);
        this.guildInfoPanel.SetActive(true);

        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(true);

        GS_Events.RequestEvent(GS_Events.GuildMembers, this);
    }

    /// <summary>
    /// The chosen option is shown disabled with a glow, and the other stays clickable. For any
    /// value other than the two known types, both glows are removed and the buttons are left as
    /// they were.
    /// </summary>
    private void RefreshRecruitmentType()
    {
        GlowScript.DeleteGlow(this.openRec.gameObject);
        GlowScript.DeleteGlow(this.reqRec.gameObject);

        switch (this.recruitmentType)
        {
            case (int)RecruitmentType.OPEN:
                this.openRec.Disable(Color.white);
                this.reqRec.Enable();
                GlowScript.CreateGlow(this.openRec.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
                break;
            case (int)RecruitmentType.REQUEST_ACCEPT:
                this.openRec.Enable();
                this.reqRec.Disable(Color.white);
                GlowScript.CreateGlow(this.reqRec.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
                break;
        }
    }

    /// <summary>
    /// Switches to the settings editor and fills the inputs from the last parsed guild data. When
    /// returning from the shop, reopenEdit is set, so the typed inputs are kept and the flag is
    /// consumed. The name and recruitment section is shown only to the leader.
    /// </summary>
    private void ShowEditMode()
    {
        HideAutopanel(true);
        toggleAutopanelButton.gameObject.SetActive(false);

        this.CloseDetailBox();
        this.playerGuild.SetActive(false);
        this.rankInfo.gameObject.SetActive(false);
        this.playerRankInfoBG.gameObject.SetActive(false);
        this.ranksInfoButton.gameObject.SetActive(false);
        this.playerRankInfoLabel.gameObject.SetActive(false);
        this.editPlayer.gameObject.SetActive(false);
        this.editMode.SetActive(true);
        this.guildInfoPanel.SetActive(true);
        this.currentView = GUILD_VIEW.EDIT;

        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(true);

        if (!this.reopenEdit)
        {
            this.guildNameCost.SetTextStyle("gray");
            this.guildNameInput.Text = this.guildName;

            string text = this.guildMessageFull.GetCurrentText();
            // ParseGuildInfo adds the <near> tag for display. It is stripped so the tag doesn't
            // end up in the saved message.
            this.messageInput.Text = text.Replace("<near>", string.Empty);

            this.mightReqInput.Text = this.mightReq + "<symbols>M</>";

            this.RefreshRecruitmentType();
        }
        else
        {
            this.reopenEdit = false;
        }

        // While editing, the Edit button stays lit but disabled. ShowMyGuild removes the glow and
        // ShowEditButton re-enables it.
        GlowScript.CreateGlow(this.openEdit.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
        this.openEdit.Disable(Color.white);

        this.leaderOptions.SetActive(GameData.GuildRank == GUILD_RANK.LEADER);
    }

    /// <summary>
    /// Opens the editor for one member panel and hides the guild, rank and edit-mode panels. The
    /// caller supplies the panel, and this window only switches views.
    /// </summary>
    public void ShowEditPlayer(GuildMemberPanel member)
    {
        HideAutopanel(true);
        toggleAutopanelButton.gameObject.SetActive(false);

        this.CloseDetailBox();
        this.editPlayer.SetGuildMember(member);
        this.playerGuild.SetActive(false);
        this.rankInfo.gameObject.SetActive(false);
        this.ranksInfoButton.gameObject.SetActive(false);
        this.playerRankInfoBG.gameObject.SetActive(false);
        this.playerRankInfoLabel.gameObject.SetActive(false);
        this.editPlayer.gameObject.SetActive(true);
        this.editMode.SetActive(false);
        this.guildInfoPanel.SetActive(true);
        this.currentView = GUILD_VIEW.EDIT_PLAYER;
    }

    /// <summary>
    /// Sets the text and renders it straight away rather than leaving the TextBox to update later.
    /// </summary>
    private void SetTextBoxText(TextBox textBox, string text)
    {
        textBox.SetText(text);
        textBox.RenderText();
    }

    /// <summary>
    /// Swaps between the normal material and the desaturated one along with the enabled state, so a
    /// disabled Edit button also looks gray.
    /// </summary>
    private void ShowEditButton(bool canEdit)
    {
        if (canEdit)
        {
            this.openEdit.Enable();
            this.openEdit.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            this.openEdit.Disable(Color.white);
            this.openEdit.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
        }
    }

    /// <summary>
    /// Uses the mercenary bonus only when it is of the DONATE type, floored (2.7 shows +2);
    /// otherwise it shows +1.
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        this.rankExtraInfo.SetText(Translate.WithParams("Guild.RanksExtraInfo", new object[] { "<yellow>" + SpecialMath.FormatNumber(GuildWindow.DonationToGP) + "</yellow><symbols>P</><symbols>S</>", "<yellow>+" + (MercenaryManager.BonusType == MercenaryManager.Bonus.DONATE ? Mathf.FloorToInt(MercenaryManager.BonusValue) : 1) + "</>" }));
        
        // Pushes member-scroll clip values into the shared clip materials, but only when the guild
        // window is the current window.
        if (WindowManager.CurrentWindow == WindowType.GUILD)
        {
            this.Title = Translate.Simple("GuildWindow.Title");

            // Activate materials (they need and update for some reasons from window to window).
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y));
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y));
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y));
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_Y));
            scrollManagerY.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
        }

        this.SetTextBoxText(this.leaveLabel, Translate.Simple("GuildWindow.Leave"));
        this.SetTextBoxText(this.editLabel, Translate.Simple("GuildWindow.Edit"));

        // Editing is offered to leaders and officers only. ParseGuildInfo applies the same rule
        // again once fresh rank data arrives.
        this.ShowEditButton(GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER);

        GuildTopPanelScript topPanel = ElementManager.Get<GuildTopPanelScript>("GuildTopPanel");
        topPanel.SelectButton(topPanel.hall);

        // A return from the shop goes straight into edit mode and skips the rank table setup and
        // trophy init of a normal open.
        if (this.reopenEdit)
        {
            this.ShowEditMode();
        }
        else
        {
            this.CloseDetailBox();
            this.SetRanksInfo();
            HideAutopanel(true);

            ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Init(this.guildInfoPanel.transform, 60f);
        }
    }

    /// <summary>
    /// A player without a guild gets the guild-join ranking list instead of this view. Otherwise
    /// the member request is sent.
    /// </summary>
    public override void WhenWindowOpeningIsSafe()
    {
        if (GameData.GuildID == null)
        {
            this.guildInfo.ClearTexts();
            RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN, false, false);
        }
        else
        {
            this.ShowMyGuild();
        }
    }

    /// <summary>
    /// Clears the saved scroll and hides the shared top panel. It also refreshes the guild hall
    /// tooltip, relying on the map holding a GuildCamp of type GUILDHALL.
    /// </summary>
    public override void OnWindowClose()
    {
        GuildWindow.lastScroll = null;

        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(false);

        GuildCamp gcamp = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL) as GuildCamp;
        gcamp.RefreshToolTip();
    }

    #region Update

    // Scrolling manipulations

    private void RefreshScroll()
    {
        // Places member panels through the shared offscreen helper, using anyItemHeight plus
        // SPACE_BETWEEN_ITEMS. The two delegates below supply each panel's y and apply it.
        SpecialMath.OffscreenDisablerY<GuildMemberPanel>
        (
            this.guildMembers,
            this.scrollManagerY,
            this.anyItemHeight,
            SPACE_BETWEEN_ITEMS,
            DisablerActiveDelegate,
            DisablerPositionDelegate
        );
    }

    /// <summary>
    /// Moves the panel to the y the helper computed and keeps it counted as active by returning
    /// true.
    /// </summary>
    private bool DisablerActiveDelegate(GuildMemberPanel obj, float axisPos)
    {
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, axisPos, obj.transform.localPosition.z);
        return true;
    }

    /// <summary>
    /// Steps each item down from the scroll value. With scroll 1.5 and step 0.85, item 2 lands at
    /// 1.5 − 1.7 = −0.2.
    /// </summary>
    private float DisablerPositionDelegate(int count, int iterator, float scrollValue, float sumDist)
    {
        return (scrollValue - (iterator * sumDist));
    }

    /// <summary>
    /// Copies the scroller's click ban to every panel, so a drag that scrolls the list doesn't also
    /// press a member's buttons.
    /// </summary>
    private void SetIsClickAllowed()
    {
        foreach (GuildMemberPanel gmp in this.guildMembers)
        {
            gmp.IsClickAllowed = this.scrollManagerY.IsClickAllowed;
        }
    }

    /// <summary>
    /// Row i sits at Scroll − 0.7·i − 0.25. At scroll 0, row 2 is at −1.65.
    /// </summary>
    private void RefreshRanksScroll()
    {
        for (int i = 0; i < this.rankInfos.Count; i++)
        {
            this.rankInfos[i].transform.localPosition = new Vector3(this.rankInfos[i].transform.localPosition.x, this.guildRanksScroll.Scroll - (i * this.grAnyItemHeight) - 0.25f, this.rankInfos[i].transform.localPosition.z);
        }
    }

    /// <summary>
    /// The null guard skips member scrolling until OnWindowManagerStart has created the list. Rank
    /// rows are moved only while the table is visible.
    /// </summary>
    private void Update()
    {
        if (this.guildMembers != null)
        {
            if (this.scrollManagerY.IsScrollChanged)
            {
                this.RefreshScroll();
            }

            if (this.scrollManagerY.IsClickBanChanged)
            {
                this.SetIsClickAllowed();
            }
        }

        if (this.ranksInfoDetails.activeInHierarchy && this.guildRanksScroll.IsScrollChanged)
        {
            this.RefreshRanksScroll();
        }

        if (refresh)
        {
            refresh = false;
            this.memberList.SetActive(true);
        }

        // When might-requirement input is done, int.TryParse yields 0 for text it can't parse, and
        // negative numbers are raised to 0. The suffixed form is written back, so "-5" and "abc"
        // both become 0.
        if (mightReqInput.Done)
        {
            int newValue = this.mightReq;

            int.TryParse(this.mightReqInput.Text, out newValue);
            if (newValue < 0)
            {
                newValue = 0;
            }
            this.mightReq = newValue;
            this.mightReqInput.Text = newValue.ToString() + "<symbols>M</>";
        }

        // The name cost is shown gray while the name is unchanged and in default style once it
        // differs, which is when Save takes the paid ChangeGuildName path.
        if (this.guildNameInput.Done)
        {
            if (this.guildNameInput.Text == this.guildName)
            {
                this.guildNameCost.SetTextStyle("gray");
            }
            else
            {
                this.guildNameCost.SetTextStyle(string.Empty);
            }
        }
    }
    #endregion Update

    /// <summary>
    /// Reconciles the panel pool with the Members array. Extras are destroyed from the end and
    /// missing panels are created and prepared. Each panel is then filled, and the local player's
    /// entry also updates GameData and the player's rank display. Finally the list is sorted, the
    /// scroll limits are set, and the guild-level fields are parsed.
    /// </summary>
    public void ParseGuildInfoWithMembers(IDictionary<string, object> rawInfo)
    {
        // Member list item height initialization and cleaning.
        this.refresh = true;

        IEnumerable<object> membersInformation = (IEnumerable<object>)rawInfo["Members"];

        // Count() walks the enumerable each time it is called, and panel i is paired with member
        // entry i below.
        if (membersInformation.Count() < this.guildMembers.Count())
        {
            for (int i = this.guildMembers.Count - 1; i >= membersInformation.Count(); i--)
            {
                UnityEngine.Object.Destroy(this.guildMembers[i].gameObject);
                this.guildMembers.RemoveAt(i);
            }
        }
        else if (membersInformation.Count() > this.guildMembers.Count())
        {
            int toAdd = membersInformation.Count() - this.guildMembers.Count();
            GameObject guildMemberPanel = Resources.Load<GameObject>("GUI/Prefabs/GuildMemberPanel");
            for (int i = 0; i < toAdd; i++)
            {
                GuildMemberPanel guildMember;
                this.guildMembers.Add(guildMember = UnityEngine.Object.Instantiate(guildMemberPanel).GetComponent<GuildMemberPanel>());

                guildMember.Prepare();
            }
        }

        // place is written from the server's order here, before the sort further down reorders the
        // panels.
        for (int i = 0; i < this.guildMembers.Count; i++)
        {
            GuildMemberPanel userPanel = this.guildMembers[i];
            IDictionary<string, object> fixedObjects = (IDictionary<string, object>)membersInformation.ElementAt(i);
            IDictionary<string, object> playerInfo = (IDictionary<string, object>)fixedObjects["PLAYER_DATA"];

            GUILD_RANK rank = playerInfo["GUILD_RANK"].ToEnum<GUILD_RANK>();

            userPanel.UserID = fixedObjects["_id"].ToString();
            userPanel.mightVal = playerInfo["MIGHT"].ToInt();
            userPanel.might.SetText(SpecialIcons.GetMightY(userPanel.mightVal));
            userPanel.memberRank = rank;
            userPanel.rank.SetText(Translate.Simple("Guild.Rank") + " " + Translate.Simple("Guild.Rank." + rank.ToString()), "clipY");

            // Matched by user id: the local player's panel disables View and gets the shield glow
            // instead.
            bool isLocalPlayer = userPanel.UserID.Equals(GlobalController.Instance.UserID);
            userPanel.lastOnline = playerInfo["L"].ToLong();
            userPanel.IsOnline = playerInfo["O"].ToBool();
            userPanel.SetGuildWarStatus(playerInfo["UA"].ToBool());

            // The influence icon appears whenever the member's INVADER_ID is non-null.
            userPanel.influenceIcon.gameObject.SetActive(playerInfo["INVADER_ID"] == null ? false : true);

            GlowScript.DeleteGlow(userPanel.mightIcon.gameObject);

            if (!isLocalPlayer)
            {
                userPanel.viewButton.Enable();
                userPanel.viewButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            }
            else
            {
                GlowScript.CreateGlow(userPanel.mightIcon.gameObject, GlowScript.GLOW_TYPE.GUILD_SHIELD, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                userPanel.viewButton.Disable(Color.white);
                userPanel.viewButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
            }
            userPanel.isViewEnabled = !isLocalPlayer;

            userPanel.place.SetText(SpecialMath.FormatNumber(i + 1), "clipY");

            // GetRankID returns -1 for points below every rank, and then the rank icon is hidden.
            long guildP = long.Parse(playerInfo["GUILD_POINTS"].ToString());
            userPanel.guildPoints.SetText(SpecialIcons.GetGuildPointsY(guildP));
            int rank_id = GuildRanksConfig.GetRankID(guildP);

            if (rank_id == -1)
            {
                userPanel.guildRankIcon.gameObject.SetActive(false);
            }
            else
            {
                userPanel.guildRankIcon.gameObject.SetActive(true);
                userPanel.guildPointsRank = GuildRanksConfig.config.guildRanks[rank_id];
                userPanel.guildRankIcon.sprite = this.GetRankIconSprite(rank_id);
                userPanel.guildRankIconBG.color = this.GetRankIconColor(rank_id);
            }

            // A missing or empty NICK falls back to an anonymous name derived from the user id.
            string nick = null;

            if (playerInfo["NICK"] != null)
            {
                nick = playerInfo["NICK"].ToString();
            }

            if (nick != null && nick.Length > 0)
            {
                userPanel.PlayerName = nick;
            }
            else
            {
                userPanel.PlayerName = SpecialMath.GenerateAnonymousName(userPanel.UserID);
            }

            // Only the local player's entry writes back to GameData, both the guild rank and the
            // guild points, and updates the player's own rank icon and label.
            if (isLocalPlayer)
            {
                GameData.GuildRank = rank;

                // Update guild points and guild rank.
                GameData.Player.GuildPoints = long.Parse(playerInfo["GUILD_POINTS"].ToString());

                // Show it in Guild window.
                this.ranksInfoButton.gameObject.GetComponent<SpriteRenderer>().color = this.GetRankIconColor(rank_id);
                this.playerRankIcon.gameObject.SetActive(rank_id != -1);
                if (rank_id != -1)
                {
                    this.playerRankIcon.sprite = this.GetRankIconSprite(rank_id);
                }
                this.playerRankInfoLabel.SetText(Translate.Simple("GuildRank" + rank_id));

                // Shows the points still needed for the next rank: next at 5000 with 3200 held
                // shows 1800. With rank_id −1 the next rank is index 0. At the last rank, the max
                // text is shown instead.
                if (rank_id < GuildRanksConfig.config.guildRanks.Length - 1)
                {
                    GuildRanksConfig.GuildPointsRank nextRank = GuildRanksConfig.config.guildRanks[rank_id + 1];
                    string rankText = Translate.Simple("GuildWindow.RankInfo");
                    rankText = rankText.Replace("[0]", SpecialIcons.GetGuildPoints((int)(nextRank.gp - GameData.Player.GuildPoints)));
                    rankText += 
                    (
                        " (+" + nextRank.dmg + "%<symbols>(</>, +" + nextRank.hp + "%<symbols>)</>, " + 
                        "+" + SpecialIcons.GetSilverDust(nextRank.silver) +")"
                    );
                    this.rankInfo.SetText(rankText);
                }
                else
                {
                    this.rankInfo.SetText(Translate.Simple("GuildWindow.RankInfoMax"));
                }
            }

            // Panels are parented to memberList with unit scale and zero position. RefreshScroll
            // later gives them their real y.
            userPanel.transform.parent = this.memberList.transform;
            userPanel.transform.localScale = StaticDefinition.Vector3One;
            userPanel.transform.localPosition = StaticDefinition.Vector3Zero;
        }

        // Online members come first, then higher might. Every panel is assumed to share the first
        // one's background height.
        if (this.guildMembers.Count > 0)
        {
            this.guildMembers =
            (
                from g in this.guildMembers
                orderby g.IsOnline descending, g.mightVal descending
                select g
            ).ToList();

            this.anyItemHeight = this.guildMembers[0].background.bounds.size.y;
            // With panel height 0.8 and 10 members: 10·0.8 + 10·0.05 = 8.5. Under one area height,
            // the total is padded up to it.
            this.totalItemHeight = (this.anyItemHeight * this.guildMembers.Count) + 
                (SPACE_BETWEEN_ITEMS * this.guildMembers.Count);
        }
        else
        {
            this.anyItemHeight = 0f;
            this.totalItemHeight = 0f;
        }

        if (this.totalItemHeight < this.scrollManagerY.GetShaderAreaHeight)
        {
            this.totalItemHeight = this.scrollManagerY.GetShaderAreaHeight;
        }

        // Same limit formula as the rank table, with an extra 0.14 margin at both ends.
        this.scrollManagerY.SetSoftScrollLimitTop = (this.scrollManagerY.GetShaderAreaHeight / 2) - 
            (this.anyItemHeight / 2) + this.scrollManagerY.GetShaderAreaY - 0.14f;
        this.scrollManagerY.SetSoftScrollLimitBot = (-this.scrollManagerY.GetShaderAreaHeight / 2) + (this.totalItemHeight) - 
            (this.anyItemHeight / 2) + this.scrollManagerY.GetShaderAreaY + 0.14f;
        this.scrollManagerY.SetScrollToSoftLimitTop();

        // A stored scroll from SetLastScroll overrides the reset to the top.
        if (GuildWindow.lastScroll != null)
        {
            this.scrollManagerY.Scroll = (float)GuildWindow.lastScroll;
        }
        this.RefreshScroll();
        this.SetIsClickAllowed();

        // Runs after the panels exist and GameData.GuildRank is updated, because it enables each
        // panel's edit button from that rank.
        this.ParseGuildInfo(rawInfo);

        // The reward is enabled when the server's Reward flag is false.
        this.guildInfo.EnableReward(!bool.Parse(rawInfo["Reward"].ToString()));

        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Refresh();
    }

    /// <summary>
    /// Parses the guild record and skips everything while viewing ALL_GUILDS. Optional keys that
    /// are absent or null reset their static fields to null or 0. Exceptions are UberStats, which
    /// keeps its old value when the key is missing, and GameData.GuildCompletedMaps, which changes
    /// only when its key is present. It refreshes the info texts, the message and the per-member
    /// edit permissions, loads upgrades and the application count, and sets the delayed guild-war
    /// auto mode.
    /// </summary>
    public void ParseGuildInfo(IDictionary<string, object> rawInfo)
    {
        IDictionary<string, object> info = (IDictionary<string, object>)rawInfo["Guild"];

        if (this.currentView != GUILD_VIEW.ALL_GUILDS)
        {
            this.guildName = info["Name"].ToString();
            this.recruitmentType = int.Parse(info["Recrutation"].ToString());
            this.mightReq = int.Parse(info["Req"].ToString());
            // points holds the guild's Members count and is shown as points/limit.
            int points = int.Parse(info["Members"].ToString());
            this.limit = int.Parse(info["Limit"].ToString());
            this.officers = int.Parse(rawInfo["Officers"].ToString());
            long maxGold = long.Parse(info["Points"].ToString());

            GuildTrophies = info["DonateTrophies"].ToInt();

            if (info.ContainsKey("ActiveUber") && info["ActiveUber"] != null)
            {
                ActiveUber = info["ActiveUber"].ToString();
            }
            else
            {
                ActiveUber = null;
            }

            if (info.ContainsKey("UberLock") && info["UberLock"] != null)
            {
                ActiveUberPlayer = info["UberLock"].ToString();
            }
            else
            {
                ActiveUberPlayer = null;
            }

            if (info.ContainsKey("LastUberEnter") && info["LastUberEnter"] != null)
            {
                // Milliseconds to seconds: 90000 becomes 90, which the countdown delegate then
                // reduces.
                LastUberEnter = info["LastUberEnter"].ToFloat() / 1000f;
            }
            else
            {
                LastUberEnter = 0;
            }

            // UberCycle uses TryToIntCheckNaN with default 0, and the guild hall tooltip refreshes
            // only if that building exists.
            if (info.ContainsKey("UberState") && info["UberState"] != null)
            {
                UberState = info["UberState"].ToFloat();
                UberCycle = SpecialMath.TryToIntCheckNaN(info, "UberCycle", 0);

                // Refresh "attack" tooltip.
                GuildCamp gcamp = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL) as GuildCamp;
                if (gcamp != null)
                {
                    gcamp.RefreshToolTip();
                }
            }
            else
            {
                UberState = 0;
                UberCycle = 0;
            }

            if (info.ContainsKey("UberStart") && info["UberStart"] != null)
            {
                UberStart = info["UberStart"].ToLong() / 1000f;
            }
            else
            {
                UberStart = 0;
            }

            if (info.ContainsKey("UberStats"))
            {
                UberStats = (IDictionary<string, object>)info["UberStats"];
                UberStatsChanged = true;
            }

            // The completed-map table is cleared before refilling, so maps the server no longer
            // lists are dropped. A null value leaves it empty.
            if (info.ContainsKey("GuildCompletedMaps"))
            {
                GameData.GuildCompletedMaps.Clear();
                Dictionary<String, object> guildCompletedMaps = (Dictionary<String, object>)info["GuildCompletedMaps"];

                if (guildCompletedMaps != null)
                {
                    foreach (KeyValuePair<String, object> mapInfo in guildCompletedMaps)
                    {
                        if (GameData.GuildCompletedMaps.ContainsKey(mapInfo.Key))
                        {
                            GameData.GuildCompletedMaps[mapInfo.Key] = mapInfo.Value.ToBool();
                        }
                        else
                        {
                            GameData.GuildCompletedMaps.Add(mapInfo.Key, mapInfo.Value.ToBool());
                        }
                    }
                }
            }

            string msg = string.Empty;
            object messageObject = info["Message"];

            this.SetTextBoxText(this.guildInfo.totalPoint, SpecialMath.FormatNumber(maxGold));
            this.SetTextBoxText(this.guildInfo.members, points + "/" + limit);
            this.guildInfo.guildName.SetText(this.guildName);

            GameData.GuildName = this.guildName;
            string recText = string.Empty;
            switch (this.recruitmentType)
            {
                case (int)RecruitmentType.OPEN:
                    recText = Translate.Simple("GuildWindow.Edit.Recruitment.Open");
                    break;
                case (int)RecruitmentType.REQUEST_ACCEPT:
                    recText = Translate.Simple("GuildWindow.Edit.Recruitment.Request");
                    break;
            }
            this.SetTextBoxText(this.guildInfo.recruitment, recText);
            this.SetTextBoxText(this.guildInfo.mightCensus, SpecialMath.FormatNumber(this.mightReq) + "<symbols>M</>");
            this.SetTextBoxText(this.guildInfo.officers, this.officers + "/" + CalcOfficersLimit(this.limit));

            ElementManager.Get<GuildTrophiesScript>("GuildTrophies").ForceRefresh(60f);

            bool canEdit = GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER;

            // Uses the server message if present. Otherwise editors see the default prompt text
            // and other ranks see an empty message.
            if (messageObject != null)
            {
                msg = messageObject.ToString();
            }
            else if (canEdit)
            {
                msg = Translate.Simple("Guild.GuildMessageDefault");
            }

            foreach (GuildMemberPanel gmp in this.guildMembers)
            {
                // The leader may edit anyone except themselves. Officers may edit only MEMBER-rank
                // players, and nobody gets an edit button on their own panel.
                bool c = ((GameData.GuildRank == GUILD_RANK.LEADER)
                    || (GameData.GuildRank == GUILD_RANK.OFFICER && gmp.memberRank == GUILD_RANK.MEMBER))
                        && !gmp.UserID.Equals(GlobalController.Instance.UserID);
                
                if (c)
                {
                    gmp.editButton.Enable();
                    gmp.editButton.GetComponent<Renderer>().sharedMaterial =
                        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
                }
                else
                {
                    gmp.editButton.Disable(Color.white);
                    gmp.editButton.GetComponent<Renderer>().sharedMaterial =
                        ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
                }

                gmp.isEditEnabled = c;
            }

            // Both texts get the <near> prefix. The collapsed view shows the shortened form and
            // the expanded panel shows the full text.
            this.SetTextBoxText(this.guildMessage, "<near>" + this.GetShortGuildMSG(msg));
            this.SetTextBoxText(this.guildMessageFull, "<near>" + msg);
            this.ShowEditButton(canEdit);

            // Upgrades
            if (info.ContainsKey("Upgrades"))
            {
                IEnumerable<object> upgrades = (IEnumerable<object>)info["Upgrades"];

                foreach (IDictionary<string, object> upgrade in upgrades)
                {
                    GuildUpgradeConfig.GUILD_UPGRADE upgradeEnum =
                        upgrade["Name"].ToEnum<GuildUpgradeConfig.GUILD_UPGRADE>();
                    int level = int.Parse(upgrade["Level"].ToString());

                    GameData.Player.LoadGuildUpgradesLevels(upgradeEnum, level);
                }
            }

            if (info.ContainsKey("Applications"))
            {
                // Only the number of applications is kept, and the top panel's button label shows
                // it.
                GameData.GuildApplications = ((IEnumerable<object>)info["Applications"]).Count();
                ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").RefreshApplicationButtonLabel();
            }

            // Auto win in Uber.
            if (info.ContainsKey("AutoMap") && info.ContainsKey("AutoActive") && info.ContainsKey("AutoTime"))
            {
                UberModeSelectWindow.SetDelayedGuildWarAuto(info["AutoActive"].ToInt(0) == 1,
                    info["AutoTime"].ToInt(0), info["AutoMap"].ToEnum<DungeonHelper.MapName>());
            }
            else
            {
                UberModeSelectWindow.SetDelayedGuildWarAuto(false, 0, DungeonHelper.MapName.UBER01);
            }
        }
    }

    /// <summary>
    /// Cuts to 64 characters and appends "...", so a 70-character message becomes 67. Messages of
    /// 64 or fewer pass through unchanged.
    /// </summary>
    private string GetShortGuildMSG(string original)
    {
        if (original.Length > 64)
        {
            original = original.Substring(0, 64);
            original += "...";
        }
        return original;
    }

    /// <summary>
    /// Forgets the clicked rank, hides both the detail box and the rank table, and re-enables
    /// member scrolling.
    /// </summary>
    public void CloseDetailBox()
    {
        this.prevRankClicked = null;
        this.rankDetailBox.gameObject.SetActive(false);
        this.ranksInfoDetails.gameObject.SetActive(false);
        this.scrollManagerY.Enable();
    }

    /// <summary>
    /// Acts as a toggle: a second click on the same rank button closes the box, and a different
    /// button moves it there, 0.17 to the right. Opening it also hides the rank table and restores
    /// member scrolling.
    /// </summary>
    public void OnClickRank(Transform rankButtonTrasform, GuildRanksConfig.GuildPointsRank rankConfig)
    {
        if (this.prevRankClicked != rankButtonTrasform)
        {
            this.scrollManagerY.Enable();
            this.ranksInfoDetails.gameObject.SetActive(false);
            this.rankHeroBonus.SetText(Translate.Simple("GuildWindow.RankBonusForHero1"));
            this.rankDmgBonus.Text = "+" + rankConfig.dmg + "%<symbols>(</>";
            this.rankHpBonus.Text = "+" + rankConfig.hp + "%<symbols>)</>";
            this.rankDetailBox.gameObject.transform.position = new Vector3(rankButtonTrasform.position.x + 0.17f, rankButtonTrasform.position.y, this.rankDetailBox.gameObject.transform.position.z);
            this.rankDetailBox.gameObject.SetActive(true);
            this.prevRankClicked = rankButtonTrasform;
        }
        else
        {
            this.CloseDetailBox();
        }
    }

    /// <summary>
    /// Resets to an empty dictionary rather than null and raises the flag, so readers reload the
    /// cleared stats.
    /// </summary>
    public static void ResetUberStats()
    {
        UberState = 0;
        UberCycle = 0;
        UberStatsChanged = true;
        UberStats = new Dictionary<string, object>();
    }

    #endregion Methods
}
