/*
 * Collects blitz results into a scrolling list. Callers queue experience and bottle counts, then
 * ExecuteQueue clones the hidden template row into a BlitzDialogData entry numbered by
 * resultIterator and empties the queue. ManualActivation creates the dialog's own clip-Y materials
 * once and hands them to the scroll manager for clipping. Closing destroys every entry and hides
 * the dialog, and Show resets the entry number.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlitzDialog : MonoBehaviour {
	public static int BLITZ_DUNGEON_COST;
	public static int BLITZ_DEFENSE_COST;
	public static int BLITZ_BOSS_COST = 0;

	public ButtonScript closeButton;
	public GameObject firstScrollableObject;
	public GUIStackPanel stackPanel;
	public TextBoxWidthScript dialogTitle;

	List<BlitzDialogData> allDialogData;
	long queuedXP;
	Dictionary<Bottle, int> bData = new Dictionary<Bottle, int>();
	bool activated;
	int resultIterator;

	Material mat;
	Material fontMat;
	Material symbolMat;

	public void ManualActivation() {
		// ExecuteQueue and Show both call this, so the guard keeps the materials and handlers from
		// being created twice.
		if(activated) {
			return;
		}

		mat = Instantiate<Material>(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		fontMat = Instantiate<Material>(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y));
		symbolMat = Instantiate<Material>(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y));

		var s = stackPanel.GetComponent<GUIScrollBehaviour>();
		s.ScrollManager.ExternalMaterials = true;
		s.ScrollManager.ClipMaterials = new Material[] { mat, fontMat, symbolMat };

		activated = true;
		closeButton.OnClickMethod = OnClickClose;
		allDialogData = new List<BlitzDialogData>();
		// The template row stays hidden and is only used as the source for clones.
		firstScrollableObject.SetActive(false);

		dialogTitle.SetText(Translate.Simple("Blitz.DialogTitle"));
	}

	void OnClickClose() {
		stackPanel.LockRefreshFromEvents = true;
		foreach (var d in allDialogData) {
			Destroy(d.gameObject);
		}
		allDialogData.Clear();
		stackPanel.LockRefreshFromEvents = false;

		gameObject.SetActive(false);
	}

	public void ClearQueue() {
		queuedXP = 0;
		bData.Clear();
	}

	public void QueueXP(int xp) {
		queuedXP += xp;
	}

	public void QueueItem(Bottle bottle, int count) {
		// Counts for the same bottle add up: queuing 2 and then 3 of one bottle gives 5.
		if(bData.ContainsKey(bottle)) {
			bData[bottle] += count;
		}
		else {
			bData.Add(bottle, count);
		}
	}

	public void ClearIterator() {
		resultIterator = 0;
	}

	/// <summary>
	/// Callers must advance between results, otherwise consecutive entries share the same number.
	/// </summary>
	public void AdvanceIterator() {
		resultIterator++;
	}

	public void ExecuteQueue() {
		ManualActivation();

		stackPanel.LockRefreshFromEvents = true;

		var s = Instantiate<GameObject>(firstScrollableObject);
		s.SetActive(true);
		s.transform.parent = firstScrollableObject.transform.parent;
		s.transform.localPosition = Vector3.zero;
		var d = s.GetComponent<BlitzDialogData>();
		allDialogData.Add(d);

		// bData is cleared by ClearQueue right after, so the entry must read its items inside
		// Initialize.
		d.Initialize(resultIterator, queuedXP, bData, mat, fontMat, symbolMat);
		stackPanel.LockRefreshFromEvents = false;
		stackPanel.Refresh();

		ClearQueue();
	}

	public void Show() {
		ManualActivation();
		gameObject.SetActive(true);
		ClearIterator();
	}
}
