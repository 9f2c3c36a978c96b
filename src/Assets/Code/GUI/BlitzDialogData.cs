/*
 * Fills one blitz result row with a numbered title, the experience gained, and one BottleSlot per
 * queued bottle showing its count. Each slot clips on Y and has its collider turned off. noItems
 * is shown only when the dictionary is empty. The clip materials shared by BlitzDialog then
 * replace the row's materials before the wrap panel lays the slots out.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlitzDialogData : MonoBehaviour {
	public TextBoxWidthScript titleLabel;
	public TextBoxWidthScript experienceLabel;
	public GUIWrapPanel wrapPanel;
	public GameObject noItems;

	public void Initialize(int resultNumber, long experience, Dictionary<Bottle, int> items, Material mat, Material fontMat, Material symbolsMat) {
		titleLabel.SetText("<clipY>"+Translate.WithParams("Blitz.DialogEntry", resultNumber));
		experienceLabel.SetText("<clipY>+" + SpecialIcons.GetExperienceY(experience));

		var bottleObj = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");

		// Refresh stays locked while slots are added and is run once at the end.
		wrapPanel.LockRefreshFromEvents = true;

		foreach (var item in items) {
			var newObj =  Instantiate<GameObject>(bottleObj);
			newObj.transform.parent = wrapPanel.transform;
			newObj.transform.localPosition = Vector3.zero;

			var script = newObj.GetComponent<BottleButtonReferenceScript>().childScript;
			script.style = "<clipY>";
			script.bottleName.style = "clipy";
			script.SetColliderEnable(false);
			script.autoClip = AutoClip.Y;
			script.SetBottle(item.Key, item.Value);
		}

		noItems.SetActive(items.Count == 0);

		SpecialMath.FullMaterialReplaceY(transform, mat, fontMat, symbolsMat);

		wrapPanel.LockRefreshFromEvents = false;
		wrapPanel.Refresh();
	}
}
