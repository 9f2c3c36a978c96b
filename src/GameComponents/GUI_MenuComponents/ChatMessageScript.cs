/*
 * Lays out and updates one chat message row. Create renders the text, timestamp, avatar and an
 * optional icon or action button, grows the background panel to fit, and moves the shared running
 * height down for the next row. After that, TryMerge can fold later guild-system messages of the
 * same kind into this row, and the translate button swaps in translated text. Each of these
 * re-measures the rendered text and resizes the panel by the height change. The caller keeps every
 * row's vertical offset in step, either through the ref heights or through messageOffsetDelegate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CatlikeCoding.TextBox;
using UnityEngine;

public class ChatMessageScript : MonoBehaviour {
	public delegate void SetTranslationDelegate(string translatedMessage, bool gotErrors);
	
	public const float MESSAGE_SPACING = 0.5f;
	
	public TextBox textBox;
	public TextBox timestamp;
	public AutoPanel autoPanel;
	public SpriteRenderer miniatureIcon;
	public SpriteRenderer miniatureFrame;
	public SpriteRenderer optionalIcon;
	public ButtonScript translationButton;
	public GameObject shieldContainer;
	public GameObject shieldImage;
	
	ChatManager.ChatMessage msg;
	ChatMessageButton chatMessageButton;
	string formattedMessage;
	ChatWindow.MessageOffsetDelegate messageOffsetDelegate;
	/// <summary>
	/// Names gathered across successive merges, with the first one taken from this row's own
	/// message; it only grows, so each merge re-lists every name so far.
	/// </summary>
	List<string> mergeParameters = new List<string>();
	
	/// <summary>
	/// totalMessagesHeight is both input and output: it gives this row's top offset and comes back
	/// advanced past this row plus MESSAGE_SPACING.
	/// </summary>
	public void Create(string message, string time, float topValue, float botValue, ref float totalMessagesHeight, 
	                   ChatWindow.MiniatureData miniatureData, bool isMine, ChatManager.ChatMessage msg, 
	                   ChatWindow.MessageOffsetDelegate messageOffsetDelegate) {
		this.messageOffsetDelegate = messageOffsetDelegate;
		formattedMessage = message;
		this.msg = msg;
		string msgPrefix = string.Empty;
		
		if(msg.iconKey != null) {
			// An icon message narrows the text box by 1.45 and shifts it right by the same amount
			// to make room for the icon, and it hides the translation button.
			textBox.width -= 1.45f;
			Vector3 newPos = textBox.transform.localPosition;
			newPos.x += 1.45f;
			textBox.transform.localPosition = newPos;
			
			optionalIcon.gameObject.SetActive(true);
			optionalIcon.sprite = ReferenceDictionary.GetSprite(msg.iconKey.Value);
			if(translationButton != null) translationButton.gameObject.SetActive(false);
		} else {
			optionalIcon.gameObject.SetActive(false);
			
			if(translationButton != null) {
				// Eight spaces pad the start of the text while the translation button is shown;
				// SetTranslatedText keeps this padding only when the button stays visible.
				msgPrefix = "        ";
				translationButton.OnClickMethod = OnClickTranslate;
			}
		}

		GameObject chatButton = null;
		if(!string.IsNullOrEmpty(msg.button)) {
			chatButton = Object.Instantiate(ResourceManager.Load("GUI/Prefabs/ChatMessageButton")) as GameObject;
			chatMessageButton = chatButton.GetComponent<ChatMessageButton>();
			switch(msg.button) {
			default:
				chatMessageButton.button.Disable();
				chatMessageButton.label.SetText("<clipy>...");
				break;
			case "GiveInvader":
				chatMessageButton.button.OnClickMethod = OnClickInvader;
				chatMessageButton.label.SetText("<clipy>" + Translate.Simple("ChatMessage.GiveInvader.Button"));
				if(isMine) chatMessageButton.button.Disable();
				break;
			}
			
			// A consumed button is disabled even for the GiveInvader case, whatever isMine is.
			if(msg.isButtonConsumed) chatMessageButton.button.Disable();
		}
		
		textBox.SetText(msgPrefix + message);
		textBox.RenderText();

		timestamp.SetTextWithRender(time);

		if(miniatureFrame != null) {
			miniatureFrame.sprite = ReferenceDictionary.GetSprite(miniatureData.frameKey);
		}

		if(miniatureIcon != null) {
			miniatureIcon.sprite = CommonReferences.FindMiniature(miniatureData.miniatureKey);
			// Own messages use the opposite rotation of other players' messages, and flipAxisX
			// swaps which side gets 0 or 180 degrees.
			if(isMine) miniatureIcon.transform.localRotation = Quaternion.Euler(0, miniatureData.flipAxisX ? 0 : 180, 0);
			else miniatureIcon.transform.localRotation = Quaternion.Euler(0, miniatureData.flipAxisX ? 180 : 0, 0);
		}

		float lastObjectHeight = MeasureTextSize();
		if(chatButton != null) {
			chatButton.transform.parent = transform;
			// The action button sits just below the measured text, centred on the text box, and
			// then adds 1 unit to the height the panel must cover.
			chatButton.transform.localPosition = new Vector3(textBox.transform.localPosition.x + textBox.width/2, -lastObjectHeight -0.1f, 0);
			lastObjectHeight += 1;
		}

		float oldHeight = autoPanel.panelSize.y;
		// The panel only grows, never shrinks. With an old height of 2 and content of 3.2, the
		// size becomes 3.25 and the offset moves down by 0.625, half the growth, so a centred
		// panel keeps its top edge.
		autoPanel.panelSize.y = Mathf.Max(lastObjectHeight + 0.05f, oldHeight);
		autoPanel.panelOffset.y -= (autoPanel.panelSize.y - oldHeight)/2f;
		autoPanel.RefreshAll();

		// Rows stack downward. From a total of 0, a 3.25-high panel is placed at y = 0 and the
		// next row starts at -3.75.
		transform.localPosition = new Vector3(0, -totalMessagesHeight, 0);
		totalMessagesHeight += autoPanel.panelSize.y + MESSAGE_SPACING;

		if(msg.iconKey != null) {
			// The icon moves down by half the panel growth so it stays level with the panel's
			// centre.
			float heightDiff = autoPanel.panelSize.y - oldHeight;
			Vector3 iconPos = optionalIcon.gameObject.transform.localPosition;
			iconPos.y -= heightDiff/2f;
			optionalIcon.gameObject.transform.localPosition = iconPos;
		}
	}
	
	/// <summary>
	/// Height of the rendered text: the normal-text renderer's height alone, or the span from the
	/// lowest to the highest point of both renderers when the symbol renderer is active.
	/// </summary>
	float MeasureTextSize() {
		Renderer normalRenderer = SpecialMath.FindTextBoxRenderer(textBox, "clipy");
		Renderer specialRenderer = SpecialMath.FindTextBoxRenderer(textBox, "symbolsy");
		float bodyHeight = 0;
		
		if(specialRenderer.gameObject.activeSelf) {
			bodyHeight = Mathf.Max(normalRenderer.bounds.max.y, specialRenderer.bounds.max.y) - Mathf.Min(normalRenderer.bounds.min.y, specialRenderer.bounds.min.y);
		} else {
			bodyHeight = normalRenderer.bounds.size.y;
		}
		
		return bodyHeight;
	}
	
	void OnClickInvader() {
		HeroListWindow.OpenAsSelector((Hero hero, HeroCreatingButtonScript hisButton) => {
			// Only heroes that are not invaders and not on a quest can be chosen to give.
			return !hero.Invader && !QuestManager.IsHeroQuesting(hero.Id);
		}, (Hero selectedHero) => {
			DialogWindow.AddMessage(Translate.Simple("InvaderRequest.GiveHero.Title"),
					                    Translate.Simple("InvaderRequest.GiveHero.Body"),
					                    delegate {
				LockItem li = GlobalLock.Create();
				li.minimalTime = 0;
				GS_Events.RequestEvent(GS_Events.InvaderGive, msg.UID, selectedHero.Id, li);
			},
			                    true);
		});
	}
	
	public void RefreshButtonState() {
		if(chatMessageButton != null && msg.isButtonConsumed) {
			chatMessageButton.button.Disable();
		}
	}
	
	/// <summary>
	/// Merges only when both messages come from GuildSystem with the same message key, and only for
	/// PlayerKicked, PlayerJoined or PlayerLeft; otherwise it returns false and changes nothing.
	/// msg itself is not replaced, so later messages with the same key can keep merging into this
	/// row.
	/// </summary>
	public bool TryMerge(ChatManager.ChatMessage otherMessage, ref float totalMessagesHeight, ref float lastObjectHeight) {
		if(msg.senderID == otherMessage.senderID && otherMessage.senderID == "GuildSystem" && msg.message == otherMessage.message) {
			
			string[] parameterArray = null;
			string mergedString = otherMessage.message;
			switch(mergedString) {
			case "PlayerKicked":
				if(mergeParameters.Count == 0) {
					mergeParameters.Add(msg.parameters.ElementAt(1));
				}
				mergeParameters.Add(otherMessage.parameters.ElementAt(1));
				parameterArray = new string[3];
				parameterArray[0] = msg.parameters.ElementAt(0);
				parameterArray[1] = string.Empty;
				parameterArray[2] = mergeParameters[mergeParameters.Count - 1];
				// All names but the newest are joined with ", ", each wrapped in bodyHL, and the
				// newest goes in its own slot. For A, B, C this gives "<bodyHL>A</bodyHL>,
				// <bodyHL>B</bodyHL>" and "C". For PlayerKicked, slot 0 keeps parameter 0 of the
				// first message.
				for(int i = 0; i < mergeParameters.Count - 1; i++) {
					if(i > 0)
						parameterArray[1] += ", ";
					parameterArray[1] += "<bodyHL>" + mergeParameters[i] + "</bodyHL>";
				}
				break;
			case "PlayerJoined":
			case "PlayerLeft":
				if(mergeParameters.Count == 0) {
					mergeParameters.Add(msg.parameters.ElementAt(0));
				}
				mergeParameters.Add(otherMessage.parameters.ElementAt(0));
				parameterArray = new string[2];
				parameterArray[0] = string.Empty;
				parameterArray[1] = mergeParameters[mergeParameters.Count - 1];
				for(int i = 0; i < mergeParameters.Count - 1; i++) {
					if(i > 0)
						parameterArray[0] += ", ";
					parameterArray[0] += "<bodyHL>" + mergeParameters[i] + "</bodyHL>";
				}
				break;
			default:
				return false;
			}
			
			
			StringBuilder sb = new StringBuilder();
			// The merged text uses the message key with ".Merged" appended, filled with the joined
			// names.
			ChatWindow.BuildGuildSystemMessageBody(sb, parameterArray, msg.message + ".Merged");
			string newString = sb.ToString();
			
			float oldTextHeight = MeasureTextSize();
			textBox.SetText(newString);
			textBox.RenderText();
			float newTextHeight = MeasureTextSize();
			
			// Only the change in text height is applied, to the panel and to both ref heights, so
			// rows below move by the same amount.
			float textHeightDelta = newTextHeight - oldTextHeight;
			autoPanel.panelSize.y += textHeightDelta;
			autoPanel.panelOffset.y -= textHeightDelta / 2f;
			autoPanel.RefreshAll();
			totalMessagesHeight += textHeightDelta;
			lastObjectHeight += textHeightDelta;
			
			return true;
		}
		
		return false;
	}
	
	void OnClickTranslate() {
		translationButton.Disable(Color.white);
		shieldContainer.SetActive(true);
		Vector3 shieldScale = shieldImage.transform.localScale;
		// The loading shield is scaled to the panel height times 100 plus 30, and moved by half of
		// that change divided by 100. For example, a panel of 2 gives a scale of 230; from an old
		// scale of 100 that is a difference of -130, so y drops by 0.65.
		float newShieldScale = autoPanel.panelSize.y*100f + 30;
		float shieldDiff = shieldScale.y - newShieldScale;
		Vector3 shieldPos = shieldContainer.transform.localPosition;
		shieldPos.y += shieldDiff/200f;
		shieldContainer.transform.localPosition = shieldPos;
		shieldScale.y = newShieldScale;
		shieldImage.transform.localScale = shieldScale;
		
		GS_Events.RequestEvent(GS_Events.TranslateChat, msg.UID, new SetTranslationDelegate(SetTranslatedText));
	}
	
	/// <summary>
	/// Callback for the translation request: it hides the shield and appends the translated text
	/// under the original. An ebody block is used on error, with the padding kept and the button
	/// enabled again for a retry. A tbody block is used on success, with the button hidden.
	/// </summary>
	void SetTranslatedText(string translatedMessage, bool gotErrors) {
		shieldContainer.SetActive(false);
		
		string completeMessage = null;
		if(gotErrors) {
			completeMessage = "        " + formattedMessage + "\n<ebody>";
			translationButton.Enable();
		} else {
			completeMessage = formattedMessage + "\n<tbody>";
			translationButton.gameObject.SetActive(false);
		}
		
		completeMessage += ChatWindow.DecodeEmotes(translatedMessage) + "</>";
		
		float oldTextHeight = MeasureTextSize();
		textBox.SetText(completeMessage);
		textBox.RenderText();
		float newTextHeight = MeasureTextSize();
		
		float textHeightDelta = newTextHeight - oldTextHeight;
		autoPanel.panelSize.y += textHeightDelta;
		autoPanel.panelOffset.y -= textHeightDelta/2f;
		autoPanel.RefreshAll();
		
		// The window is told how much this row grew so it can shift the rows after it.
		messageOffsetDelegate(gameObject, textHeightDelta);
	}
}
