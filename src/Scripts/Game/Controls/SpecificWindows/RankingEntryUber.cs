/*
 * Shows one guild's row in a ranking and opens the Uber mode summary window for it. Init stores
 * the guild ID, the preview dictionary and the title, then highlights the row when the ID matches
 * GameData.GuildID.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

public class RankingEntryUber : RootRankingEntry
{
    public TextBoxWidthScript nameLabel, placeLabel, scoreLabel, viewLabel;
    public ButtonScript viewButton;
    public GameObject nameBackground;

    private string guildID;
    private bool isGlowOn;
    /// <summary>
    /// OnClickView reads the "Cycle", "State" and "Stats" entries from this dictionary. The Stats
    /// value must be an IDictionary&lt;string, object&gt;, or the cast throws InvalidCastException.
    /// </summary>
    private IDictionary<string, System.Object> previewData;
    private string previewTitle;

    private void Awake()
    {
        //page:
        viewButton.OnClickMethod = OnClickView;

        //text:
        viewLabel.SetText("<clipY>" + Translate.Simple("Button.View"));
    }

    private void OnClickView()
    {
        int day = SpecialMath.ToInt(previewData["Cycle"], 0);

        //preparation:
        UberModeSummaryWindow window = ElementManager.Get<UberModeSummaryWindow>("WindowType." + WindowType.UBER_MODE_SUMMARY_WINDOW);
        // The window is filled before OpenWindow, so its content is ready when it is shown.
        window.ShowCustom(
            SpecialMath.ToFloat(previewData["State"]),//State
            day,//Cycle
            (IDictionary<string, object>)previewData["Stats"],//Stats
            previewTitle
        );

        //setting:
        WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW, true);
    }

    //------------------PUBLICS-------------------
    public void Init(string guildID, IDictionary<string, System.Object> previewData, string previewTitle)
    {
        this.guildID = guildID;
        this.previewData = previewData;
        this.previewTitle = previewTitle;

        SetGlow();
    }
    
    public override bool IsClickPanelAllowed
    {
        get;
        set;
    }

    /// <summary>
    /// isGlowOn makes this idempotent. Repeated calls create the glow once and delete it only when
    /// it exists, so calling it again is harmless.
    /// </summary>
    public void SetGlow()
    {
        if (GameData.GuildID == guildID)
        {
            if (!isGlowOn)
            {
                isGlowOn = true;

                GlowScript.CreateGlow(nameBackground, GlowScript.GLOW_TYPE.RIBBON,
                    ReferenceDictionary.GetMaterial(
                        ReferenceDictionary.MATERIAL_KEY.CLIP_Y)
                );
            }
        }
        else if (isGlowOn)
        {
            isGlowOn = false;
            GlowScript.DeleteGlow(nameBackground);
        }
    }
}
