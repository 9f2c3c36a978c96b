/*
 * Builds a bottom pop-up menu of buttons from SelectListItem entries. CreateBottom instantiates
 * the prefab, clones its template button once per item and slides the panel up from below while
 * fading in a shield. Buttons accept clicks only after the slide-in ends. Tapping the shield or
 * any button runs DestroySelectList, which slides the panel out, then calls onSelectClose and
 * destroys the menu. A button's own action runs right after the close animation starts.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Describes one menu button. Glow, disabling and the bubble are optional, and desaturateButton
/// only has an effect when disableButton is also set.
/// </summary>
public struct SelectListItem {
	public SimpleDelegate buttonAction;
	public string buttonName;
	public bool applyGlow;
	public bool disableButton;
	public bool desaturateButton;
	public SelectList.UpdateBubbleDelegate updateDelegate;
	
	public SelectListItem(SimpleDelegate buttonAction, string buttonName, bool applyGlow = false,
			bool disableButton = false, SelectList.UpdateBubbleDelegate updateDelegate = null, bool desaturateButton = false){
		this.buttonAction = buttonAction;
		this.buttonName = buttonName;
		this.applyGlow = applyGlow;
		this.disableButton = disableButton;
		this.updateDelegate = updateDelegate;
		this.desaturateButton = desaturateButton;
	}
}

public class SelectList : MonoBehaviour {

	/// <summary>
	/// Returns the bubble label text for a button. It is called again each time
	/// CoreScript.NewSecondStarted is set.
	/// </summary>
	public delegate string UpdateBubbleDelegate(ButtonScript bs);

	// ===========================================================
	// STATIC VARIABLES	
	public ButtonScript firstButton;
	public AutoPanel autoPanel;
	public EventShieldButtonScript shieldScript;
	public GameObject translatedObject;
    
    const float IN_DURATION = 0.55f;
    const float OUT_DURATION = 0.35f;
	
	private List<ButtonScript> allButtons = new List<ButtonScript>();
	
	private Vector3 hiddenState;
	private Vector3 shownState;
	
	SimpleDelegate onSelectClose;
	
	// ===========================================================
	// PRIVATE METHODS	
	void ShowSelectList() {
		// Colliders stay off during the slide-in so no button can be pressed mid-animation. The
		// shield close handler is also attached only when the ease finishes.
		foreach(ButtonScript bs in allButtons) {
			bs.SetColliderEnable(false);
		}
		
		EasingManager.Add(SpecialMath.EasingLerp, new Color(1, 1, 1, 0), new Color(1, 1, 1, 0.8f), IN_DURATION, shieldScript.GetComponent<SpriteRenderer>());
		ulong easingId = EasingManager.Add(SpecialMath.EasingQuadOut, translatedObject, 
			                      EasingManager.EasingTargetVector3.LOCAL_POSITION, 
			                      hiddenState, shownState, IN_DURATION);
		EasingManager.AddAfter(easingId, translatedObject, delegate{
			foreach(ButtonScript bs in allButtons) {
				bs.SetColliderEnable(true);
			}
			shieldScript.OnClickMethod = DestroySelectList;
		});
	}
	
	void DestroySelectList() {
		// The shield handler is cleared first, so a second tap on the shield cannot start another
		// close while this one animates.
		shieldScript.OnClickMethod = null;
		foreach(ButtonScript bs in allButtons) {
			bs.SetColliderEnable(false);
		}
		
		EasingManager.Add(SpecialMath.EasingLerp, new Color(1, 1, 1, 0.8f), new Color(1, 1, 1, 0), OUT_DURATION, shieldScript.GetComponent<SpriteRenderer>());
		ulong easingId = EasingManager.Add(SpecialMath.EasingQuadIn, translatedObject, 
			                      EasingManager.EasingTargetVector3.LOCAL_POSITION, 
			                      shownState, hiddenState, OUT_DURATION);
		EasingManager.AddAfter(easingId, translatedObject, delegate{
			if(onSelectClose != null) {
				onSelectClose();
			}
			Destroy(gameObject);
		});
	}

	
	// ===========================================================
	// STATIC METHODS	
	public static void CreateBottom(float positionX, SimpleDelegate onSelectClose, params SelectListItem[] items) {
		GameObject go = Instantiate(ResourceManager.Load("GUI/Prefabs/SelectList")) as GameObject;
		SelectList sl = go.GetComponent<SelectList>();
		go.transform.localPosition = new Vector3(0f, 0f, -21.5f);
		
		// With 3 items, the shown y is -4.35 + 2*0.5 = -3.35 and the hidden y is -7 - 2*0.5 = -8.
		// Taller lists therefore rise higher and start lower.
		sl.shownState = new Vector3(positionX, -4.35f + (items.Length-1) * 0.5f, 0f);
		sl.hiddenState = new Vector3(positionX, -7f - (items.Length-1) * 0.5f , 0f);
		
		sl.autoPanel.panelSize.y = items.Length;
		sl.autoPanel.RefreshAll();
		
		sl.onSelectClose = onSelectClose;
		
		// With no items the template is destroyed, but the empty panel still animates in and
		// closes only through the shield.
		if(items.Length == 0) {
			Destroy(sl.firstButton.gameObject);
		} else {
			// Clones are made from the template before it is set up as item 0. This way no clone
			// copies item 0's name, glow or handlers.
			for(int i = 1; i < items.Length; i++) {
				GameObject newOne = Instantiate(sl.firstButton.gameObject) as GameObject;
				newOne.transform.parent = sl.firstButton.transform.parent;
				InitializeButton(sl, newOne, items[i], i, items.Length);
			}
			InitializeButton(sl, sl.firstButton.gameObject, items[0], 0, items.Length);
		}
		sl.ShowSelectList();
	}
	
	static void InitializeButton(SelectList parent, GameObject button, SelectListItem item, int index, int length) {
		button.name = item.buttonName;
		
		LinkScript ls  = button.GetComponent<LinkScript>();
		ls.Find<CatlikeCoding.TextBox.TextBox>("ButtonLabel").SetTextWithRender("<near>" + item.buttonName);
		ButtonScript bs = button.GetComponent<ButtonScript>();
		
		parent.allButtons.Add(bs);
		
		// Centers the column on the parent, with index 0 at the top. For 3 buttons the y values
		// are 1, 0 and -1.
		button.transform.localPosition = new Vector3(0f, -index + (length-1)/2f, -0.02f);
		
		if(item.applyGlow) {
			GlowScript.CreateGlow(ls.Find("GlowParent"), GlowScript.GLOW_TYPE.BUTTON_230x70, null);
		}
		
		if(item.disableButton) {
			bs.Disable(Color.white);
			if(item.desaturateButton) {
				button.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
			}
		}
		
		// Starts closing the list first, then runs the item's action while the list slides out.
		bs.OnClickMethod = delegate {
			parent.DestroySelectList();
			item.buttonAction();
		};
		
		GameObject bubbleObject = ls.Find("BubbleObject");
		TextBoxWidthScript bubbleLabel = ls.Find<TextBoxWidthScript>("BubbleLabel");
		
		if(item.updateDelegate == null) {
			bubbleObject.SetActive(false);
			bubbleLabel.gameObject.SetActive(false);
		} else {
			bubbleObject.SetActive(true);
			bubbleLabel.gameObject.SetActive(true);

			bubbleObject.transform.parent = button.transform.parent;
			bubbleLabel.SetText(string.Empty);
			
			// The updater callback returns false once the button has been destroyed. The label
			// text only changes at the start of each new second.
			AutoUpdateByDelegate.Create(delegate {
				if(button == null)
					return false;
				if(CoreScript.NewSecondStarted)
					bubbleLabel.SetText(item.updateDelegate(bs));
				return true;
			}, LP_ASYNCHRONOUS_UPDATE.NORMAL);
		}
	}
}
