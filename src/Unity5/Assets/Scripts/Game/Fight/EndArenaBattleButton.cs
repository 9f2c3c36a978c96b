/*
 * Clicking ends arena combat, and the back button instead asks for confirmation before running
 * that same once-only action.
 */
using UnityEngine;

public class EndArenaBattleButton : ButtonScript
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
			// The flag is set first, so later clicks or confirmations do nothing.
			execOnce = true;
			UnitManager.Instance.EndCombat(false, false);
		};
		OnClickMethod = clickAction;
		CoreScript.overrideBackButton = delegate
		{
			DialogWindow.AddMessage(Translate.Simple("EndBattleTitle", false), Translate.Simple("EndBattleBody", false), clickAction, true);
		};
	}
}
