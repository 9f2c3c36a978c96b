/*
 * Shows one chat emote. Init stores the emote and its window, renders the emote text with the
 * <symbolsy> tag turned into <symbols>, and a click hands the emote back to
 * ChatWindow.OnClickEmote.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class ChatIconButton : ButtonScript {
	public TextBox textBox;
	ChatWindow.EmoteData emoteData;
	ChatWindow parent;
	
	public void Init(ChatWindow.EmoteData emoteData, ChatWindow parent) {
		this.emoteData = emoteData;
		this.parent = parent;
		
		OnClickMethod = OnClick;
		textBox.SetTextWithRender(emoteData.value.Replace("<symbolsy>", "<symbols>"));
	}
	
	void OnClick() {
		parent.OnClickEmote(emoteData);
	}
}
