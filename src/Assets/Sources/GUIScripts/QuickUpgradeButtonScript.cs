/*
 * Shows a free builders badge whose count is the smaller of building signs and available workers,
 * and opens the quick upgrade window on click. Refresh reactivates the button and updates the
 * badge only when the count changes; Hide deactivates it.
 */
using UnityEngine;
using System;

public class QuickUpgradeButtonScript : ButtonScript
{
	public TextBoxWidthScript lbFreeBuilders;
	public GameObject goFreeBuilders;
	/// <summary>
	/// -1 forces the first Refresh to update the badge.
	/// </summary>
	private int LastSignCount = -1;
	
	public override void Start ()
	{
		OnClickMethod = () => {
			WindowManager.OpenWindow(WindowType.QUICKUPGRADE, false);
		};
	}

	public void Refresh() {
		if (!gameObject.activeSelf) { gameObject.SetActive(true); }
		int buildingSigns = GameData.BuildingSigns;
		// Example: 4 signs and 2 workers give 2 open slots.
		int localOpenSlots = Math.Min (buildingSigns, GameData.AvailableWorkers);
		if (localOpenSlots != LastSignCount) {
			LastSignCount = localOpenSlots;
			if (localOpenSlots <= 0) {
				goFreeBuilders.SetActive(false);
			} else {
				goFreeBuilders.SetActive(true);
				lbFreeBuilders.SetText(localOpenSlots);
			}
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
