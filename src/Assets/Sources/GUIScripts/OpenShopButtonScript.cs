/*
 * Opens the shop on click and shows a counter of available buildings, with moat and wall counting
 * at most one each.
 */
using UnityEngine;

public class OpenShopButtonScript : ButtonScript
{
	public TextBoxWidthScript counter;
	public GameObject counterContainer;
	
	// Use this for initialization
	public override void Start ()
	{
		OnClickMethod = () => {
			WindowManager.OpenWindow(WindowType.SHOP, true);
		};
	}

	/// <summary>
	/// -1 forces the first Update to set the counter.
	/// </summary>
	private int prevValue = -1;
	void Update() {
		// Example: 2 buildings, 5 moats, 0 walls give 3.
		int currValue = Map.TotalAvailableBuildings + Mathf.Min(Map.AvailableMoatCount, 1) + Mathf.Min(Map.AvailableWallCount, 1);
		if (prevValue != currValue) {
			counterContainer.SetActive(currValue>0);
			counter.SetText(currValue.ToString());
			prevValue = currValue;
		}
	}
}
