/*
 * A friend-list row for the guild chat. Init clips the row to its scrolled area and makes the
 * button open the guild channel under the guild's name, and Refresh shows that name and the unread
 * count.
 */
using UnityEngine;

/// <summary>
/// The friend list's entry that opens the guild's chat, with its count of unread messages.
/// </summary>
public class OpenGuildChatScript : MonoBehaviour
{
    public ButtonScript openChatButton;
    public TextBoxWidthScript nameLabel;
    public TextBoxWidthScript unreadMessagesLabel;

    public void Init(float clipTop, float clipDown)
    {
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
        SpecialMath.SetPropertyToTextBox(nameLabel.TextBox, "clipy", "_CLIP_TOP", clipTop);
        SpecialMath.SetPropertyToTextBox(nameLabel.TextBox, "clipy", "_CLIP_DOWN", clipDown);

        // GuildName is read when the button is clicked, so a renamed guild needs no new Init.
        openChatButton.OnClickMethod = () => FriendManager.OpenFriendChatByChannel(ChatManager.GUILD_CHANNEL, GameData.GuildName);
    }

    public void Refresh()
    {
        nameLabel.SetText("<clipY>" + GameData.GuildName);

        int unread = ChatManager.CountNewMessages(ChatManager.GUILD_CHANNEL);
        unreadMessagesLabel.SetText(unread > 0 ? "<clipY>" + unread : string.Empty);
    }
}
