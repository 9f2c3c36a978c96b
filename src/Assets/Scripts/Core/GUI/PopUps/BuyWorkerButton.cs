/*
 * Shop button that buys one more worker through the AddWorkerButton element, opening the premium
 * shop from the callback it passes. Update redraws the label only when the worker limit changes;
 * prevMaxWorker starts at -1, so the first active frame always draws it.
 */
using UnityEngine;

public class BuyWorkerButton : BuyStuffButton {
	
	public TextBoxWidthScript label;

	private int prevMaxWorker = -1;

	public void ManualActivation() {
		OnClickMethod = delegate {
			if(!IsDownscaleAllowed) return;

			ElementManager.Get<AddWorkerButton>("AddWorkerButton").BuyWorker(delegate {
				WindowManager.OpenShopAtPremium();
			});
		};

		ForceRightMaterials();
	}

	private void Update() {
		if(gameObject.activeInHierarchy && prevMaxWorker != GameData.WorkerLimit) {
			// At a limit of 10 the button greys out and sets IsDownscaleAllowed to false, which
			// the click handler checks before buying.
			if(GameData.WorkerLimit == 10) {
				Disable(Color.white);

				IsDownscaleAllowed = false;

				SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
				
				label.SetText("<clipX>" + Translate.Simple("Max"));
			} else {
				label.SetText(SpecialIcons.GetPremiumX(GameData.GetWorkerCost(-1)));
			}

			prevMaxWorker = GameData.WorkerLimit;
		}
	}
}
