using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The chat window: the messages of ChatManager's active channel, the message input with its emotes, and the avatar selection.
/// </summary>
public class ChatWindow : GenericWindow {
	public delegate void MessageOffsetDelegate(GameObject message, float heightDelta);

	/// <summary>
	/// An avatar that the player can show in the chat: its key on the server, picture, frame and price in premium (-1: not for sale).
	/// </summary>
	[Serializable]
	public class MiniatureData {
		public string uniqueKey;
		public CommonReferences.EAvatar miniatureKey;
		public ReferenceDictionary.REFERENCE_KEY frameKey;
		public bool flipAxisX;
		public int price;
	}

	/// <summary>
	/// An emote: the code that messages carry, and the text that shows it.
	/// </summary>
	[Serializable]
	public class EmoteData {
		public string code;
		public string value;
	}

	public MiniatureData[] miniatures;
	public EmoteData[] emotes;

	public GameObject messagePrefab;
	public GameObject miniButtonPrefab;
	public GameObject emoteButtonPrefab;

	public Transform messagesContainer;
	public Transform avatarsContainer;
	public Transform emotesContainer;
	public GameObject avatarSelection;

	public InputFieldScript messageInput;
	public ButtonScript sendButton;
	public ButtonScript selectAvatar;

	static ChatWindow instance;

	List<ChatMessageScript> shownMessages = new List<ChatMessageScript>();
	List<ChatMiniButton> miniButtons = new List<ChatMiniButton>();
	float totalMessagesHeight;

	public string LastLoadedChannel { get; private set; }
	public bool DisplayOnlyAvatarSelection { get; private set; }

	void Awake() {
		instance = this;
	}

	public override void OnWindowManagerStart() {
		sendButton.OnClickMethod = OnClickSend;
		selectAvatar.OnClickMethod = delegate { avatarSelection.SetActive(true); };

		foreach(MiniatureData miniature in miniatures) {
			ChatMiniButton miniButton = Instantiate(miniButtonPrefab).GetComponent<ChatMiniButton>();
			miniButton.transform.SetParent(avatarsContainer, false);
			miniButton.Init(miniature, this, true);
			miniButtons.Add(miniButton);
		}

		foreach(EmoteData emote in emotes) {
			ChatIconButton emoteButton = Instantiate(emoteButtonPrefab).GetComponent<ChatIconButton>();
			emoteButton.transform.SetParent(emotesContainer, false);
			emoteButton.Init(emote, this);
		}
	}

	public override void BeforeWindowIsShown() {
		avatarSelection.SetActive(DisplayOnlyAvatarSelection);
		if(DisplayOnlyAvatarSelection) {
			Title = Translate.Simple("Chat.AvatarSelection");
			return;
		}

		Title = ChatManager.ActiveChannelLabel ?? (ChatManager.ActiveChannel == ChatManager.GUILD_CHANNEL ? GameData.GuildName : string.Empty);
		LoadMessages();
	}

	public override void OnWindowClose() {
		DisplayOnlyAvatarSelection = false;
		if(ChatManager.ActiveChannel != null) {
			ChatManager.ResetChannelTime(ChatManager.ActiveChannel);
		}
	}

	void Update() {
		if(WindowManager.CurrentWindow == WindowType.CHAT && !DisplayOnlyAvatarSelection && LastLoadedChannel == ChatManager.ActiveChannel) {
			LoadMessages();
		}
	}

	/// <summary>
	/// Shows the window with the avatar selection only.
	/// </summary>
	public void OpenOnlyAvatarSelect() {
		DisplayOnlyAvatarSelection = true;
		WindowManager.OpenWindow(WindowType.CHAT, true);
	}

	/// <summary>
	/// The shown messages are dropped: the next opening loads the whole channel again.
	/// </summary>
	public void InvalidateLastLoadedChannel() {
		LastLoadedChannel = null;
	}

	public void OnChatHistoryReload() {
		ClearMessages();
		LastLoadedChannel = null;
	}

	public void RefreshMessageButtonsState() {
		foreach(ChatMessageScript message in shownMessages) {
			message.RefreshButtonState();
		}
	}

	/// <summary>
	/// The avatar with this key; the first one (the default avatar) for an unknown key.
	/// </summary>
	public MiniatureData GetMiniatureByKey(string key) {
		foreach(MiniatureData miniature in miniatures) {
			if(miniature.uniqueKey == key) {
				return miniature;
			}
		}
		return miniatures[0];
	}

	public void OnClickMiniature(MiniatureData miniatureData) {
		GameData.CurrentAvatar = miniatureData.uniqueKey;
		for(int i = 0; i < miniButtons.Count; i++) {
			miniButtons[i].Reset(miniatures[i], true);
		}

		VillageConditionalScript village = ElementManager.GetIfContains<VillageConditionalScript>(ConditionalLayer.Village);
		if(village != null) {
			village.SetAvatar(miniatureData.uniqueKey);
		}
	}

	public void OnClickEmote(EmoteData emoteData) {
		messageInput.Text += emoteData.code;
	}

	/// <summary>
	/// Replaces the emote codes of a text with the emotes.
	/// </summary>
	public static string DecodeEmotes(string text) {
		if(instance == null || text == null) {
			return text;
		}
		foreach(EmoteData emote in instance.emotes) {
			text = text.Replace(emote.code, emote.value);
		}
		return text;
	}

	/// <summary>
	/// Appends the text of a message that the guild's system sends (a player joined, left, was kicked...).
	/// </summary>
	public static void BuildGuildSystemMessageBody(StringBuilder sb, string[] parameters, string messageKey) {
		sb.Append(Translate.WithParams("ChatMessage." + messageKey, parameters));
	}

	void LoadMessages() {
		string channel = ChatManager.ActiveChannel;
		ChatManager.ChatMessage[] messages;
		if(LastLoadedChannel != channel) {
			ClearMessages();
			messages = ChatManager.GetAllMessages(channel);
			LastLoadedChannel = channel;
		} else {
			messages = ChatManager.GetNewMessages(channel);
		}

		foreach(ChatManager.ChatMessage message in messages) {
			AddMessage(message);
		}
	}

	void AddMessage(ChatManager.ChatMessage msg) {
		if(shownMessages.Count > 0) {
			float lastObjectHeight = 0;
			if(shownMessages[shownMessages.Count - 1].TryMerge(msg, ref totalMessagesHeight, ref lastObjectHeight)) {
				return;
			}
		}

		string text;
		if(msg.senderID == "GuildSystem") {
			StringBuilder sb = new StringBuilder();
			BuildGuildSystemMessageBody(sb, msg.parameters, msg.message);
			text = sb.ToString();
		} else if(msg.translateMessage) {
			text = Translate.WithParams(msg.message, msg.parameters);
		} else {
			string sender = msg.sender ?? SpecialMath.GenerateAnonymousName(msg.senderID);
			text = "<bodyHL>" + sender + ":</bodyHL> " + DecodeEmotes(msg.message);
		}

		ChatMessageScript message = Instantiate(messagePrefab).GetComponent<ChatMessageScript>();
		message.transform.SetParent(messagesContainer, false);
		message.Create(text, msg.FormattedTime, 0f, 0f, ref totalMessagesHeight, GetMiniatureByKey(msg.avatarKey),
		               msg.senderID == GlobalController.Instance.UserID, msg, OnMessageOffset);
		shownMessages.Add(message);
	}

	// A message grew (its translation came): the messages below it move down
	void OnMessageOffset(GameObject message, float heightDelta) {
		bool below = false;
		foreach(ChatMessageScript shown in shownMessages) {
			if(below) {
				shown.transform.localPosition -= new Vector3(0, heightDelta, 0);
			}
			below |= shown.gameObject == message;
		}
		totalMessagesHeight += heightDelta;
	}

	void ClearMessages() {
		foreach(ChatMessageScript message in shownMessages) {
			Destroy(message.gameObject);
		}
		shownMessages.Clear();
		totalMessagesHeight = 0;
	}

	void OnClickSend() {
		string text = AllowedLetters.RegexCleanNotAllowed(messageInput.Text, true).Trim();
		if(text.Length == 0) {
			return;
		}
		ChatManager.SendChatMessage(text, ChatManager.ActiveChannel);
		messageInput.Text = string.Empty;
	}
}
