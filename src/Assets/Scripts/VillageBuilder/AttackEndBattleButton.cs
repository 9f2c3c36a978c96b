/*
 * Turns this button into the way out of a battle. One click action, also reachable through a
 * confirmation dialog on the back button, either abandons an attack that has not begun or ends
 * combat with the summary. After Start, only the first click does anything.
 */
using UnityEngine;

public class AttackEndBattleButton : ButtonScript {

	private bool execOnce;
	
	public override void Start(){
		gameObject.GetComponentInChildren<TextBoxWidthScript>().SetText(Translate.Simple("EndBattle"));

		execOnce = false;

		// execOnce turns every later click into a no-op, including one confirmed through the
		// back-button dialog.
		SimpleDelegate clickAction = delegate {
			if(execOnce)
				return;

			execOnce = true;
			
			// Wild hunt dungeons after the first one skip the timer check and go straight to the
			// summary.
			if(Main.gameplayType == GameplayType.WildHunt && Main.selectedType == Main.COMBAT_TYPE.DUNGEON){
				if(DungeonHelper.IsFirstDungeon){
					CheckTimer();
				} else {
					EndWithSummaryWindow();
				}
			} else {
				CheckTimer();
			}
		};

		OnClickMethod = clickAction;

		CoreScript.overrideBackButton = delegate {
			DialogWindow.AddMessage(Translate.Simple("EndBattleTitle"), Translate.Simple("EndBattleBody"), 
			                        clickAction, true);
		};

		if(Tutorial.isTutorial){
			gameObject.SetActive(false);
		}
	}

	private void CheckTimer(){
		if(AttackConditionalScript.Instance.TimerBeginAttack > 0f){

			AnalyticsManager.LogBattleCancel();

			if(Main.selectedType == Main.COMBAT_TYPE.DUNGEON){
				GS_Events.RequestEvent(delegate { GS_Events.WildHuntSurrender(); });
			} else {
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
			}

		} else {
			EndWithSummaryWindow();
		}
	}

	private void EndWithSummaryWindow(){
		UnitManager.Instance.EndCombat(AttackConditionalScript.Instance.GetDestructionCount() > 0, true);
	}
}
