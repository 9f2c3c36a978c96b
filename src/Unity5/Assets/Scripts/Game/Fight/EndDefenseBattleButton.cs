/*
 * Clicking force-quits the defense battle, and the back button asks for confirmation first. Both
 * run a once-only action.
 */
using UnityEngine;

public class EndDefenseBattleButton : ButtonScript
{
	private bool execOnce;

	public override void Start()
	{
		gameObject.GetComponentInChildren<TextBoxWidthScript>().SetText(Translate.Simple("EndBattle", false));
		execOnce = false;
		SimpleDelegate clickAction = delegate
		{
			if (execOnce)
				return;
			execOnce = true;
			DefenseManager.ForceQuit();
		};
		OnClickMethod = clickAction;

		CoreScript.overrideBackButton = delegate
		{
			DialogWindow.AddMessage(Translate.Simple("EndBattleTitle", false), Translate.Simple("EndBattleBody", false), clickAction, true);
		};

		if (Tutorial.isTutorial)
		{
			// Only the button is hidden in the tutorial; the back-button override stays set.
			gameObject.SetActive(false);
		}
	}
}
