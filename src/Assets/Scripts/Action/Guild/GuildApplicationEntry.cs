/*
 * One row in the guild application list. Start wires accept and decline to server events keyed by
 * userID. Each click also decrements the pending count in GameData, refreshes the top panel's
 * application label, and greys out both buttons through ActivateButtons(false). userID must be set
 * before either button is clicked.
 */
using GameSparks.Core;
using UnityEngine;

public class GuildApplicationEntry : MonoBehaviour
{
    public TextBoxWidthScript username;
    public TextBoxWidthScript might;
    public TextBoxWidthScript place;
    public TextBoxWidthScript guildPoints;
    public TextBoxWidthScript acceptLabel;
    public TextBoxWidthScript declineLabel;
    public TextBoxWidthScript guildPointsLabel;
    [HideInInspector]
    public string userID;
    public ButtonScript acceptButton;
    public ButtonScript declineButton;
    public SizeScript background;
    public SpriteRenderer counter;
    public SpriteRenderer icon;

    private void Start()
    {
        acceptButton.OnClickMethod = new SimpleDelegate(() => {
            // Accept sends this entry along with the id; decline sends only the id.
            GS_Events.RequestEvent(GS_Events.GuildAcceptApplication, userID, this);
            // The local count drops right away, without waiting for a server reply.
            GameData.GuildApplications--;
            ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").RefreshApplicationButtonLabel();
            ActivateButtons(false);
        });

        declineButton.OnClickMethod = new SimpleDelegate(() => {
            GS_Events.RequestEvent(GS_Events.GuildDeclineApplication, userID);
            GameData.GuildApplications--;
            ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").RefreshApplicationButtonLabel();
            ActivateButtons(false);
        });

        acceptLabel.SetText(Translate.Simple("GuildApplicationWindow.Accept"), "clipY");
        declineLabel.SetText(Translate.Simple("GuildApplicationWindow.Decline"), "clipY");
        guildPointsLabel.SetText(Translate.Multiline("Guild.GuildPoints", "\n"), "clipY");
    }

    /// <summary>
    /// Switches both buttons together. True enables them with the CLIP_Y material; false disables
    /// them with the desaturated clip variant. These are the same material keys whose shader
    /// properties the list window's scroll manager updates.
    /// </summary>
    public void ActivateButtons(bool actvate)
    {
        if (actvate)
        {
            acceptButton.Enable();
            declineButton.Enable();
            acceptButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            declineButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        }
        else
        {
            acceptButton.Disable(Color.white);
            declineButton.Disable(Color.white);
            acceptButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
            declineButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        }
    }

    /// <summary>
    /// Applies the style to the field. It then writes the top and bottom bounds as _CLIP_TOP and
    /// _CLIP_DOWN for that style on the underlying text box.
    /// </summary>
    private void SetClipProperty(TextBoxWidthScript textField, string nameStyle, float top, float bottom)
    {
        textField.style = nameStyle;
        SpecialMath.SetPropertyToTextBox(textField.TextBox, nameStyle, "_CLIP_TOP", top);
        SpecialMath.SetPropertyToTextBox(textField.TextBox, nameStyle, "_CLIP_DOWN", bottom);
    }
}
