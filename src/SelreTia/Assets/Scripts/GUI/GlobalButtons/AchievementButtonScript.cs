/*
 * Opens the achievement window on click. After a one-second delay, it shows a counter badge only
 * while the pending count is positive.
 */
using UnityEngine;

public class AchievementButtonScript : ButtonScript
{
	public TextBoxWidthScript counter;
	public GameObject counterContainer;
	
	private int prevValue = -1;
	private float coolStart = 1;
	
	public override void Start ()
	{
		counterContainer.SetActive (false);
		OnClickMethod = delegate {
			WindowManager.OpenWindow (WindowType.ACHIEVEMENT, true);
		};
	}
	
	void Update ()
	{
		if (coolStart > 0) {
			coolStart -= Time.deltaTime;
			return;
		}
		int value = AchievementManager.GetCounter;
		
		// Text and visibility are rewritten only when the count changes.
		if (prevValue != value) {
			counterContainer.SetActive (value > 0);
			counter.SetText (value.ToString ());
			prevValue = value;
		}
	}
}
