/*
 * Shows a loading overlay with a progress caption and a random tip with its icon. It registers
 * with AutoUpdater on Start, and AutoUpdate picks a new tip each time the object becomes active.
 * The tip text, its id, the last seen visibility and the recent-tip history are static, so every
 * instance shares them and a new instance can redraw the current tip at once.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using CatlikeCoding.TextBox;

public class ServerSyncScript : MonoBehaviour, IAutoUpdatable {

	// ===========================================================
	// STATIC VARIABLES	
	public GameObject progressFull;
	public SpriteRenderer progressEmpty;
	
	public TextBox progressInfo;
	
    public TextBox tipTextBox;
    public SpriteRenderer imgTipIcon;
    public Sprite[] tipIcons;
	
	// ===========================================================
	// MEMBERS
	int curr, max;
	static string tip;
	static int tipId;
	
	static bool lastVisibility = false;

    private static List<int> tipIdToExclude = new List<int>();

	// ===========================================================
	// PUBLIC METHODS
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	public void Show() {
		gameObject.SetActive(true);
	}

	// ===========================================================
	// MONOBEHAVIOUR METHODS
	void Start() {
		progressInfo.SetText(string.Empty);
		progressInfo.RenderText();
		
		progressFull.SetActive(false);
		progressEmpty.gameObject.SetActive(false);
		
		AutoUpdater.Register(this);

        // A tip chosen by an earlier instance is redrawn here so the new boxes are not left empty.
        if (tip != null) RefreshTip();
	}
	
	// ===========================================================
	// NEW PUBLIC METHODS
	public void SetMaxProgress(int max) {
		this.max = max;
	}
	
	public void IncreaseMaxProgress(int increase) {
		max += increase;
	}
	
	public void SetProgress(int curr, string info = null) {
		this.curr = curr;
	}
	
	public void IncreaseProgress(int increase, string info = null) {
		curr += increase;
	}
	
	public void SetText(string text) {
		progressInfo.SetText(text);
		progressInfo.RenderText();
	}

	
	// ===========================================================
	// PRIVATE METHODS
	public void AutoUpdate() {
		if(gameObject.activeSelf != lastVisibility) {
			lastVisibility = gameObject.activeSelf;
			if(gameObject.activeSelf) {
				ResetTip();
			}
		}
	}

	void SetShaderProp() {
	}
    
    public void ResetTip() {
        int i;
        while (tipIdToExclude.Count > 0 && tipIdToExclude.Count >= tipIcons.Length) tipIdToExclude.RemoveAt(0);
        do {
            // The upper bound is exclusive, so ids run from 1 to the icon count.
            i = UnityEngine.Random.Range(1, tipIcons.Length + 1);
        } while (tipIdToExclude.Contains(i));
        
        tipIdToExclude.Add(i);
        if (tipIdToExclude.Count > 5) tipIdToExclude.RemoveAt(0);
        
        tipId = i;
        // The id is padded to three digits, so id 7 reads the key LoadingTip007.
        tip = Translate.Simple("LoadingTip"+i.ToString("000"), false);
        RefreshTip();
    }
    
    private void RefreshTip() {
		tipTextBox.SetText(tip);
		tipTextBox.RenderText();
        // Tip ids are 1-based, hence the check against the length and the minus one.
        if (tipIcons!=null && tipIcons.Length >= tipId) GUIScalerBehaviour.SetSprite(imgTipIcon, tipIcons[tipId - 1], false);
    }
    
}
