using UnityEngine;

/// <summary>
/// The button that a chat message may carry (such as giving a hero to an invader), with its label.
/// </summary>
public class ChatMessageButton : MonoBehaviour {
	public ButtonScript button;
	public TextBoxWidthScript label;
}
