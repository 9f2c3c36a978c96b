/*
 * Cycles the battle speed through 1x, 2x and 4x with each button click and stores the state in
 * PlayerPrefs under "BattleSpeed". A missing key is saved as 0.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class BattleSpeedWindowPanel : MonoBehaviour {

	public TextBox label, speedLabel;


	public ButtonScript button;

	int speedState;
	
	void Start () {
		label.SetTextWithRender ("<near>" + Translate.Simple ("AttackWindow.DefaultSpeed"));

		speedState = PlayerPrefs.GetInt ("BattleSpeed", -1);
		if (speedState == -1) {
			speedState = 0;
			PlayerPrefs.SetInt ("BattleSpeed", speedState);
			PlayerPrefs.Save ();
		}

		SetSpeed ();

		button.OnClickMethod = delegate () {
			speedState++;
			SetSpeed ();

			PlayerPrefs.SetInt ("BattleSpeed", speedState);
			PlayerPrefs.Save ();
		};
	}

	void SetSpeed () {
		// Wraps the counter: a click after state 2 gives 3, which resets to 0 (1x). This also
		// clamps any stored value of 3 or more.
		if (speedState >= 3) {
			speedState = 0;
		}
		switch (speedState) {
		
			case 0:
				speedLabel.SetTextWithRender ("1x");
				break;
		    
			case 1:
				speedLabel.SetTextWithRender ("2x");
				break;
			
			case 2:
				speedLabel.SetTextWithRender ("4x");
				break;

		}
	}
}
