/*
 * A friend-list row for the global chat channel that ChatManager has selected. Init clips the row
 * to its scrolled area and wires the button, and Refresh rewrites the name and the unread count.
 * Both read the channel when they run, so a change of channel needs only a Refresh.
 */
using UnityEngine;

/// <summary>
/// The friend list's entry that opens the global chat room that the server suggested, with its count of unread messages.
/// </summary>
public class OpenGlobalChatScript : MonoBehaviour
{
    public ButtonScript openChatButton;
    public TextBoxWidthScript nameLabel;
    public TextBoxWidthScript unreadMessagesLabel;

    private string Channel
    {
        // The number is zero-padded to three digits, so channel 7 gives the key GLOBAL_007.
        get { return "GLOBAL_" + ChatManager.SelectedGlobalChannel.ToString("000"); }
    }

    public void Init(float clipTop, float clipDown)
    {
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
        SpecialMath.SetPropertyToTextBox(nameLabel.TextBox, "clipy", "_CLIP_TOP", clipTop);
        SpecialMath.SetPropertyToTextBox(nameLabel.TextBox, "clipy", "_CLIP_DOWN", clipDown);

        openChatButton.OnClickMethod = () => FriendManager.OpenFriendChatByChannel(Channel, ChatManager.GetGlobalChannelName(ChatManager.SelectedGlobalChannel));
    }

    public void Refresh()
    {
        nameLabel.SetText("<clipY>" + ChatManager.GetGlobalChannelName(ChatManager.SelectedGlobalChannel));

        int unread = ChatManager.CountNewMessages(Channel);
        // With no unread messages the label is left empty rather than showing 0.
        unreadMessagesLabel.SetText(unread > 0 ? "<clipY>" + unread : string.Empty);
    }
}
