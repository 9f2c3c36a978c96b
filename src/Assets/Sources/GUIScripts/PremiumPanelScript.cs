/*
 * Makes the button open the shop on its premium section.
 */
using UnityEngine;

public class PremiumPanelScript : MonoBehaviour
{
	public ButtonScript openShopButton;

	void Start() {
		openShopButton.OnClickMethod = () => { WindowManager.OpenShopAtPremium(); };
	}
}
