/*
 * Fills a guild member detail panel from a GuildMemberPanel and wires its promote, demote,
 * leadership, kick and rank buttons. Start looks up the guild window once and gives each action
 * button a handler that opens a confirmation dialog. Only on confirmation does the handler close
 * the detail box and raise a guild event carrying userID, so the id sent is whatever
 * SetGuildMember stored last. SetGuildMember copies texts and icons and sets the online styling.
 * It then calls SetRank to decide which rank button is usable, and shows the leader-only buttons
 * when the local player is the guild leader.
 */
using UnityEngine;

public class EditPlayerScript : MonoBehaviour
{
    public ButtonScript promote;
    public ButtonScript demote;
    public ButtonScript guildLeadership;
    public ButtonScript kick;
    public ButtonScript rankGPButton;
    public TextBoxWidthScript rank;
    public TextBoxWidthScript guildPoints;
    public TextBoxWidthScript might;
    public TextBoxWidthScript place;
    public TextBoxWidthScript username;
    public TextBoxWidthScript rankLabel;
    public TextBoxWidthScript guildPointsLabel;

    [HideInInspector]
    public string userID;

    private GuildRanksConfig.GuildPointsRank guildPointsRank;
    private GUILD_RANK currentRank;
    public SpriteRenderer rankGPIcon;

    public CatlikeCoding.TextBox.TextBox buttonPromoteLabel;
    public CatlikeCoding.TextBox.TextBox buttonDemoteLabel;
    public CatlikeCoding.TextBox.TextBox buttonGiveLeaderLabel;
    public CatlikeCoding.TextBox.TextBox buttonKickLabel;
    public CatlikeCoding.TextBox.TextBox lastOnline;

    public AutoPanel autoPanel;

    /// <summary>
    /// Starts true, so only a first assignment of false swaps in the desaturated material; an
    /// initial true does nothing.
    /// </summary>
    private bool online = true;
    public bool IsOnline
    {
        get { return online; }
        set
        {
            // Skips the material swap and UpdateMaterials when the state is unchanged.
            if (online == value)
                return;

            online = value;

            if (online)
                autoPanel.panelMaterial = AutoPanel.PanelMaterial.DEFAULT;
            else
                autoPanel.panelMaterial = AutoPanel.PanelMaterial.DESATURATION;

            autoPanel.UpdateMaterials();
        }
    }

    void Start()
    {
        // Fetched once here and captured by every handler below, so all of them act on this same
        // window instance.
        GuildWindow par = ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD);

        guildLeadership.OnClickMethod = new SimpleDelegate(() =>
        {
            DialogWindow.AddMessage(Translate.Simple("GuildWindow.EditPlayer.GuildLeadership"), Translate.Multiline("GuildWindow.EditPlayer.GuildLeadershipQuestion", "\n"), new SimpleDelegate(() =>
            {
                par.CloseDetailBox();
                GS_Events.RequestEvent(GS_Events.GuildGiveLeader, userID);
            }));
        });

        promote.OnClickMethod = new SimpleDelegate(() =>
        {
            DialogWindow.AddMessage(Translate.Simple("GuildWindow.EditPlayer.Promote"), Translate.Multiline("GuildWindow.EditPlayer.PromoteQuestion", "\n"), new SimpleDelegate(() =>
            {
                par.CloseDetailBox();
                // The button is greyed out as soon as the dialog is confirmed, before anything
                // comes back from the event. It stays unusable on this panel until a later SetRank
                // enables it again.
                promote.Disable(Color.white);
                promote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
                GS_Events.RequestEvent(GS_Events.GuildPromote, userID);
            }));
        });

        demote.OnClickMethod = new SimpleDelegate(() =>
        {
            DialogWindow.AddMessage(Translate.Simple("GuildWindow.EditPlayer.Demote"), Translate.Multiline("GuildWindow.EditPlayer.DemoteQuestion", "\n"), new SimpleDelegate(() =>
            {
                par.CloseDetailBox();
                demote.Disable(Color.white);
                demote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
                GS_Events.RequestEvent(GS_Events.GuildDemote, userID);
            }));
        });

        kick.OnClickMethod = new SimpleDelegate(() =>
        {
            DialogWindow.AddMessage(Translate.Simple("GuildWindow.EditPlayer.Kick"), Translate.Multiline("GuildWindow.EditPlayer.KickQuestion", "\n"), new SimpleDelegate(() =>
            {
                par.CloseDetailBox();
                GS_Events.RequestEvent(GS_Events.GuildKick, userID);
            }));
        });

        rankGPButton.OnClickMethod = new SimpleDelegate(() =>
        {
            // Opens the rank display anchored at this button, using the guild points rank stored
            // by the last SetGuildMember.
            par.OnClickRank(rankGPButton.gameObject.transform, guildPointsRank);
        });
    }

    public void SetGuildMember(GuildMemberPanel member)
    {
        guildPointsRank = member.guildPointsRank;
        guildPoints.SetText(member.guildPoints.Text);
        might.SetText(member.might.Text);
        place.SetText(member.place.Text);
        username.SetText(member.username.TextBox.GetCurrentText());

        guildPointsLabel.SetText(Translate.Simple("Guild.GuildPoints"));
        rankLabel.SetText(Translate.Simple("Guild.Rank"));

        userID = member.UserID;
        rankGPIcon.sprite = member.guildRankIcon.sprite;

        buttonPromoteLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.EditPlayer.Promote"));
        buttonDemoteLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.EditPlayer.Demote"));
        buttonGiveLeaderLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.EditPlayer.GuildLeadership"));
        buttonKickLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.EditPlayer.Kick"));

        // Setting this through the property changes materials only when it differs from the
        // previous member's value.
        IsOnline = member.IsOnline;

        lastOnline.SetTextWithRender("<clipY>" + Translate.Simple("Friendlist.LastOnline") + ":\n" + SpecialMath.JavascriptTimeToDiffString(member.lastOnline, true));

        // The member rank is converted to GUILD_RANK before SetRank decides which of promote or
        // demote is usable.
        SetRank(member.memberRank.ToEnum<GUILD_RANK>());

        bool leader = GameData.GuildRank == GUILD_RANK.LEADER;
        promote.gameObject.SetActive(leader);
        demote.gameObject.SetActive(leader);
        guildLeadership.gameObject.SetActive(leader);
        Vector3 kickpos = kick.transform.position;
        // A leader sees promote, demote and leadership, and kick moves to the mirror of promote's
        // world x position. Otherwise kick is the only visible action and is centred at world x 0.
        kickpos.x = leader ? -promote.transform.position.x : 0;
        kick.transform.position = kickpos;

    }

    /// <summary>
    /// Call only controls for changing Rank set here.
    /// </summary>
    /// <param name="newRank"></param>
    public void SetRank(GUILD_RANK newRank)
    {
        // A MEMBER can only be promoted, so demote is greyed out; any other rank can only be
        // demoted here.
        if (newRank == GUILD_RANK.MEMBER)
        {
            demote.Disable(Color.white);
            promote.Enable();

            demote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
            promote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            demote.Enable();
            promote.Disable(Color.white);

            promote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
            demote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }

        // This runs after the rank branch, so it overrides it: when the guild window reports
        // CanPromote as false, promote is disabled even for a MEMBER.
        if (!ElementManager.Get<GuildWindow>("WindowType." + WindowType.GUILD).CanPromote)
        {
            promote.Disable(Color.white);
            promote.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
        }

        rank.SetText(Translate.Simple("Guild.Rank." + newRank.ToString()));
    }

}
