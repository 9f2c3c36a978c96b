/*
 * Moves a hero slot between position buttons on an arena platform. Button i maps to position i -
 * 1, so positions[0] is position -1. Setting CurrentPosition re-enables the old button, disables
 * the new one and reparents the hero slot under it.
 */
using UnityEngine;

public class ArenaPlatfromScript : MonoBehaviour {	
	[HideInInspector]
	public HeroDataSlot heroSlot;

	public ButtonScript[] positions;
	private int currentPosition;

	public int CurrentPosition {
		get {
			return currentPosition;
		}
		set {
			positions[currentPosition + 1].Enable();
			positions[value + 1].Disable();

			currentPosition = value;

			if (heroSlot != null) {
				heroSlot.transform.parent = positions[value + 1].transform;
				heroSlot.transform.localPosition = new Vector3(0, 0, -0.01f);
			}
		}
	}

	void Start() {
		for (int i = 0; i < positions.Length; ++i) {
			int j = i - 1;
			positions[i].OnClickMethod = delegate() {
				CurrentPosition = j;
				
				ElementManager.Get<ArenaTeamSelectorWindow>("WindowType." + WindowType.ARENA_TEAM_SELECTOR).ClearSelectedSlots();
				
				heroSlot.button.OnClickMethod.Invoke();
			};
		}
	}
}
