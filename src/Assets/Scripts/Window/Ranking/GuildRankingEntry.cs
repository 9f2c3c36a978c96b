/*
 * One guild row in the ranking list. Awake mirrors label and value pairs for right-to-left layouts
 * and wires the join button. The button either warns that no guild hall was found or sends a join
 * request and greys itself out. IsClickPanelAllowed combines the panel's click state with the last
 * ActivateButton state. SetGlow adds or removes a ribbon glow depending on whether guildID is the
 * player's guild.
 */
using UnityEngine;

public class GuildRankingEntry : RootRankingEntry
{
    public TextBoxWidthScript guildName;
    public TextBoxWidthScript points;
    public TextBoxWidthScript place;
    public TextBoxWidthScript join;
    public TextBoxWidthScript members;
    public TextBoxWidthScript recrutationType;
    public TextBoxWidthScript mightReq;
    public TextBoxWidthScript mightTotal;
    public TextBoxWidthScript gpLabel;
    public TextBoxWidthScript recruitLabel;
    public TextBoxWidthScript membersLabel;
    public TextBoxWidthScript mightLabel;
    public GameObject nameBackgroud;
    [HideInInspector]
    public string guildID;
    public ButtonScript joinButton;
    private bool clickAllowed = false;
    private bool isGlowOn = false;
    private bool isButtonActive = false;

    void Awake()
    {
        // Each label and value box pair trades places so reading order runs the other way.
        if (GlobalController.ModeRightToLeft)
        {
            SpecialMath.Swap(recrutationType.TextBox, recruitLabel.TextBox, true);
            SpecialMath.Swap(gpLabel.TextBox, points.TextBox, true);
            SpecialMath.Swap(mightReq.TextBox, mightLabel.TextBox, true);
            SpecialMath.Swap(members.TextBox, membersLabel.TextBox, true);
        }
        join.Text = "<clipY>" + Translate.Simple("Guild.Join");

        joinButton.OnClickMethod = () => {
            // The guild hall check applies only while the GUILD_FULL ranking is open. In other
            // rankings, join always sends the request.
            if (RankingWindow.IsOpen(RankingWindow.RankingType.GUILD_FULL) && !RankingWindow.IsGuildHallDetected)
            {
                DialogWindow.AddMessage(Translate.Simple("GuildsRankingWindow.NoGuildhall.Title"), Translate.Simple("GuildsRankingWindow.NoGuildhall.Body"));
            }
            else
            {
                // The row is passed with the request. The button then loses its collider and is
                // desaturated until ActivateButton(true) is called.
                GS_Events.RequestEvent(GS_Events.GuildJoin, guildID, this);
                ActivateButton(false);
            }
        };
    }

    public void ActivateButton(bool active)
    {
        // Stored so IsClickPanelAllowed can combine it with the panel state. ActivateButton itself
        // only toggles the collider and material.
        isButtonActive = active;
        if(active)
        {
            Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            joinButton.SetColliderEnable(true);
            joinButton.GetComponent<Renderer>().sharedMaterial = mat;
        }
        else
        {
            Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
            joinButton.SetColliderEnable(false);
            joinButton.GetComponent<Renderer>().sharedMaterial = mat;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is click panel allowed.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is click panel allowed; otherwise, <c>false</c>.
    /// </value>
    public override bool IsClickPanelAllowed
    {
        get
        {
            return clickAllowed;
        }
        set
        {
            // Setting the same value again is ignored. A change in isButtonActive alone therefore
            // reaches SetClickAllowed only at the next real toggle here.
            if (clickAllowed != value)
            {
                clickAllowed = value;
                if (joinButton != null)
                {
                    joinButton.SetClickAllowed = value && isButtonActive;
                }
            }
        }
    }

    public void SetMaterial(float topValue, float botValue)
    {
        Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        SpecialMath.SetChildAndParentMaterials(gameObject, mat);
    }

    public void SetGlow()
    {
        // isGlowOn keeps CreateGlow and DeleteGlow from running twice. The glow stays only while
        // this row's guildID equals the player's GuildID.
        if (GameData.GuildID == guildID)
        {
            if (!isGlowOn)
            {
                isGlowOn = true;
                GlowScript.CreateGlow(nameBackgroud, GlowScript.GLOW_TYPE.RIBBON, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
            }
        }
        else
        {
            if (isGlowOn)
            {
                isGlowOn = false;
                GlowScript.DeleteGlow(nameBackgroud);
            }
        }
    }
}
