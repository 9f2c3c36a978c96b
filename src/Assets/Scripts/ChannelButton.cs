/*
 * Toggles one log channel on or off and saves the choice in PlayerPrefs under the channel's name.
 * Start reads the saved state, styles the button and installs a click handler that flips the
 * state, restyles and saves it. Every restyle also makes the "Log" element recompute its enabled
 * channels.
 */
using UnityEngine;


public class ChannelButton : ButtonScript
{
	public LogOld.InnerCode.Channel channel;

	private Color initialColor;
	private bool isTurnedOn;
	public bool IsTurnedOn { get { return isTurnedOn; } }
	public override void Start()
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		textBox = gameObject.GetComponentInChildren<TextBoxWidthScript>();
		initialColor = spriteRenderer.color;
		// A channel that was never saved reads the default 1, so it starts turned on.
		isTurnedOn = PlayerPrefs.GetInt(channel.ToString(), 1) == 1;
		this.RefreshVisibility();

		OnClickMethod = () =>
		{
			isTurnedOn = !isTurnedOn;
			RefreshVisibility();
			PlayerPrefs.SetInt(channel.ToString(), isTurnedOn ? 1 : 0);
			PlayerPrefs.Save();
		};
	}

	private SpriteRenderer spriteRenderer;
	private TextBoxWidthScript textBox;

	private void RefreshVisibility()
	{
		if (isTurnedOn)
		{
			spriteRenderer.color = initialColor;
			textBox.SetTextStyle("white", true);
		}
		else
		{
			// Multiplying a Unity Color scales alpha as well, so an opaque tint also drops to
			// alpha 0.55.
			spriteRenderer.color = initialColor * 0.55f;
			textBox.SetTextStyle("gray", true);
		}
		// Start calls this too, so the log rescans its channels once per button at startup, not
		// only on clicks.
		ElementManager.Get<LogScript>("Log").FindEnabledChannels();
	}
}
