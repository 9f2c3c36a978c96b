/*
 * One member row in the guild window. View, edit and rank clicks go to the GuildWindow found
 * through ElementManager. The friend button, created by Prepare, is kept in step with UserID,
 * PlayerName and IsClickAllowed. IsOnline recolours the status dot by time since lastOnline and
 * swaps the panel between normal and desaturated clip materials. Prepare must run before
 * IsClickAllowed is set, and lastOnline must be set before IsOnline is set to false.
 */
using System;
using CatlikeCoding.TextBox;
using GameSparks.Core;
using UnityEngine;

public class GuildMemberPanel : MonoBehaviour
{
    public TextBoxWidthScript username;
    public TextBoxWidthScript might;
    public TextBoxWidthScript place;
    public TextBoxWidthScript guildPoints;
    public TextBoxWidthScript rank;
    public TextBoxWidthScript viewLabel;
    public TextBoxWidthScript editLabel;
    private string userID;
    [HideInInspector]
    public GUILD_RANK memberRank;
    public ButtonScript viewButton;
    public ButtonScript editButton;
    public ButtonScript guildRankButton;
    public SpriteRenderer background;
    public SpriteRenderer guildRankIcon;
    public SpriteRenderer guildRankIconBG;
    public SpriteRenderer mightIcon;
    public SpriteRenderer onlineStatus;
    public SpriteRenderer guildWarStatus;
    public SpriteRenderer influenceIcon;
    public AutoPanel autoPanel;
    [HideInInspector]
    public GuildRanksConfig.GuildPointsRank guildPointsRank;
    /// <summary>
    /// Static, so one flag is shared by all rows. The view button sets it before switching to
    /// another player's view.
    /// </summary>
    public static bool isGuildView = false;
    public bool isViewEnabled;
    public bool isEditEnabled;
    public ReplacePlaceholderScript replacePlaceholderScript;
    private FriendAddOrChatButton friendButton;
    [HideInInspector]
    public int mightVal;
    [HideInInspector]
    public long lastOnline;

    /// <summary>
    /// Gets or sets the user identifier.
    /// </summary>
    /// <value>
    /// The user identifier.
    /// </value>
    public string UserID
    {
        get { return userID; }
        set
        {
            // A new id resets the friend button's lastKnownChange to 0 and reloads its materials
            // and icon for the new player.
            userID = value;
            if (friendButton != null)
            {
                friendButton.PlayerID = this.userID;
                friendButton.lastKnownChange = 0UL;
                friendButton.SetMatterialsAndIcon();
            }
        }
    }

    public string PlayerName
    {
        set
        {
            // The clipY tag is prepended so the name is clipped like the rest of the row.
            username.Text = "<clipY>" + value;
            if (friendButton != null)
            {
                friendButton.DisplayName = value;
            }
        }
    }

    private bool online = true;

    public bool IsOnline
    {
        get
        {
            return online;
        }
        set
        {
            // The colour is picked on every false assignment, even when already offline. Under 1
            // day is yellow, 1 to 6 days is orange, and 7 or more is red. Example: 3.9 days
            // truncates to 3, giving orange.
            if (value == false)
            {
                var dateTime = SpecialMath.JavascriptTimeToDateTime(lastOnline);
                var diff = DateTime.UtcNow - dateTime;

                int days = (int)diff.TotalDays;
                if (days < 1)
                {
                    onlineStatus.color = Color.yellow;
                }
                if (days >= 1 && days < 7)
                {
                    onlineStatus.color = new Color(1.0f, 0.5f, 0.0f, 1.0f);
                }
                if (days >= 7)
                {
                    onlineStatus.color = Color.red;
                }               
            }

            // Materials and depth change only on a real state change. Because online starts true,
            // a first true assignment does nothing, and the dot keeps its existing colour.
            if (online == value)
            {
                return;
            }

            online = value;

            if (online)
            {
                autoPanel.panelMaterial = AutoPanel.PanelMaterial.CLIP_Y;
                autoPanel.transform.localPosition = new Vector3(0.0f, 0.0f, -0.001f);
                onlineStatus.color = Color.green;
            }
            else
            {
                autoPanel.panelMaterial = AutoPanel.PanelMaterial.DESATURATION_CLIP_Y;
                // Offline rows move back to z 0.1; online rows sit at -0.001.
                autoPanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
            }

            autoPanel.UpdateMaterials();
        }
    }

    public void SetGuildWarStatus(bool participatedInLastGuildWar)
    {
        guildWarStatus.gameObject.SetActive(participatedInLastGuildWar);
    }
    
    public void Prepare()
    {
        if (friendButton == null)
        {
            // The placeholder is replaced only once; later calls keep the first friend button.
            friendButton = replacePlaceholderScript.ManualExecution<FriendAddOrChatButton>();
        }
    }

    private void Start()
    {
        viewButton.OnClickMethod = () =>
        {
            // Before leaving, the guild window is set to reopen on start and to keep its scroll
            // position. Then the view of userID is requested and the sync shield is shown.
            isGuildView = true;
            Main.openOnStart = WindowType.GUILD;
            ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD).SetLastScroll();
            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.View, userID);
            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
        };

        editButton.OnClickMethod = () =>
        {
            ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD).ShowEditPlayer(this);
        };

        // The window is looked up once at Start, and the rank click always uses that instance.
        var parent = ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD);

        guildRankButton.OnClickMethod = () =>
        {
            parent.OnClickRank(guildRankButton.gameObject.transform, guildPointsRank);
        };

        viewLabel.SetText(Translate.Simple("GuildWindow.View"), "clipY");
        editLabel.SetText(Translate.Simple("GuildWindow.EditMember"), "clipY");
    }

    private void SetClipProperty(TextBoxWidthScript textField, string nameStyle, float top, float bottom)
    {
        textField.style = nameStyle;
        SpecialMath.SetPropertyToTextBox(textField.TextBox, nameStyle, "_CLIP_TOP", top);
        SpecialMath.SetPropertyToTextBox(textField.TextBox, nameStyle, "_CLIP_DOWN", bottom);
    }

    /// <summary>
    /// Sets a value indicating whether this instance is click allowed.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is click allowed; otherwise, <c>false</c>.
    /// </value>
    public bool IsClickAllowed
    {
        set
        {
            // View and edit also need their own enable flags; the rank and friend buttons follow
            // value alone. friendButton must already exist through Prepare.
            viewButton.SetClickAllowed = value && isViewEnabled;
            editButton.SetClickAllowed = value && isEditEnabled;
            guildRankButton.SetClickAllowed = value;
            friendButton.IsDownscaleAllowed = value;
            friendButton.allowClick = value;
        }
    }
}
