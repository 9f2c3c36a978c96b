/*
 * Opens the daily rewards window on click; Refresh hides the counter once the daily reward is
 * taken, and otherwise shows how many are left.
 */
using UnityEngine;

public class OpenDailyRewardsButtonScript : ButtonScript
{
	public TextBoxWidthScript rewardsCounterLabel;
	public GameObject rewardsCounter;

	// Use this for initialization
	public override void Start ()
	{
		OnClickMethod = () => {
			WindowManager.OpenWindow(WindowType.DAILY, true);
		};
	}
	
	public void Refresh() {
		if (GameData.DailyTaken) { 
			rewardsCounter.SetActive(false);
		} else {
			rewardsCounterLabel.SetText(GameData.DailyLeft.ToString());
		}
	}
}
