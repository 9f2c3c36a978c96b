/*
 * Shows a guild's summary panel. Start fills the captions from translation keys in the label
 * style. ClearTexts blanks every value field and the trophies text, and resets the reward state.
 * Each raw TextBox gets RenderText right after SetText; the width-script field and the trophies
 * text are only set.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class GuildInfoScript : MonoBehaviour
{
    public TextBox totalPointLabel;
    public TextBox membersLabel;
    public TextBox officersLabel;
    public TextBox recruitmentLabel;
    public TextBox mightCensusLabel;
    public TextBox guildMessage;
    public TextBox totalPoint;
    public TextBox members;
    public TextBox officers;
    public TextBox recruitment;
    public TextBox mightCensus;
    public TextBoxWidthScript guildName;

    public string labelStyle = "gray";

    private void SetTextBoxTextTranslate(TextBox textBox, string textKey)
    {
        // The style tag prefixes the whole translated text, so changing labelStyle before Start
        // recolours all captions.
        textBox.SetText("<" + labelStyle + ">" + Translate.Multiline(textKey, "\n"));
        textBox.RenderText();
    }

    private void Start()
    {
        SetTextBoxTextTranslate(totalPointLabel, "Guild.Points");
        SetTextBoxTextTranslate(membersLabel, "Guild.Members");
        SetTextBoxTextTranslate(officersLabel, "Guild.Officers");
        SetTextBoxTextTranslate(recruitmentLabel, "GuildWindow.Edit.Recruitment");
        SetTextBoxTextTranslate(mightCensusLabel, "GuildWindow.Edit.MightReq");
    }

    public void ClearTexts()
    {
        guildMessage.SetText(string.Empty);
        guildMessage.RenderText();
        totalPoint.SetText(string.Empty);
        totalPoint.RenderText();
        members.SetText(string.Empty);
        members.RenderText();
        officers.SetText(string.Empty);
        officers.RenderText();
        recruitment.SetText(string.Empty);
        recruitment.RenderText();
        mightCensus.SetText(string.Empty);
        mightCensus.RenderText();
        guildName.SetText(string.Empty);
        ElementManager.Get<GuildTrophiesScript>("GuildTrophies").trophies.SetText(string.Empty);
        EnableReward(false);
    }

    public void EnableReward(bool enable)
    {
        // Below level 1 of the GUILD_REWARD upgrade, enable is forced to false.
        // GameData.GuildReward stores the inverse of enable, so in that case it becomes true.
        if (GameData.Player.GetGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_REWARD) < 1)
        {
            enable = false;
        }
        GameData.GuildReward = (!enable);
    }
}
