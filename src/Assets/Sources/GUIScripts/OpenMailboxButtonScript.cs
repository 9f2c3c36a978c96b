/*
 * Puts a badge on the mailbox button showing unread mail plus unread bonus event messages, and
 * opens the mailbox window on click. Update recounts only when MailManager's refresh ID changes.
 * It touches the badge only when the count differs: it hides the badge at zero, or sets the number
 * and plays a pop animation.
 */
using UnityEngine;

public class OpenMailboxButtonScript : ButtonScript
{
	public GameObject mailCounter;
	public TextBoxWidthScript mailCounterLabel;

	private Vector3 baseScale;
	/// <summary>
	/// long.MinValue makes the first Update always recount.
	/// </summary>
	private long lastRefreshID = (long.MinValue);
	private int lastValue = -1;

	// Use this for initialization
	public override void Start ()
	{
		mailCounter.SetActive(false);
		OnClickMethod = () => {
			WindowManager.OpenWindow(WindowType.MAILBOX, true);
		};
		baseScale = mailCounter.transform.localScale;
	}

	void Update() {
		if (lastRefreshID != MailManager.GUIRefreshID) {
			int newValue = MailManager.GetUnreadMessagesCount()+BonusEventManager.CountUnreadMessages();
			lastRefreshID = MailManager.GUIRefreshID;
			if (lastValue != newValue) {
				lastValue = newValue;
				if (lastValue == 0) {
					mailCounter.SetActive(false);
				} else {
					mailCounter.SetActive(true);
					mailCounterLabel.SetText(newValue.ToString());
					// Earlier scale easings are finished first; then the badge grows to 3x over
					// 0.5s and bounces back to its base scale over 1s.
					EasingManager.BatchProcessing (EasingManager.FinishAndRemove, EasingManager.ListEasingIDAffectingObject(mailCounter));
					ulong endEasingID = EasingManager.Add (SpecialMath.EasingQuadIn, mailCounter, EasingManager.EasingTargetVector3.SCALE, baseScale, new Vector3(3f,3f,1), 0.5f);
					EasingManager.AddAfter (endEasingID, SpecialMath.EasingBounceOut, mailCounter, EasingManager.EasingTargetVector3.SCALE, new Vector3(3f,3f,1), baseScale, 1);
				}
			}
		}
	}
}
