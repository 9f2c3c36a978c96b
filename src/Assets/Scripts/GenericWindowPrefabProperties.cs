/*
 * Sets up a shared window prefab with a default and an alternate view, and titles go to whichever
 * view is active. Both close buttons run the window manager's close hook and clear the dialog's
 * last action, and both back buttons reopen the previous window. The last component to wake is
 * exposed through the static Instance. SetToSummaryWindow narrows the backgrounds and hides the
 * bottom panels, and SetToDefault reverses this.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
public class GenericWindowPrefabProperties : MonoBehaviour {

	private static GenericWindowPrefabProperties instance;
	public GameObject closeButton;
	public GameObject backButton;

	public GameObject altCloseButton;
	public GameObject altBackButton;

	public GameObject defaultView;
	public GameObject altView;

	public TextBox title;
	public TextBox altTitle;

	public EntryLimiterScript entryLimiter;

	public BuildingPanelScript buildingPanelScript;

	public GameObject backgroundLeft;
	public GameObject backgroundRight;

	public GameObject panelBotLeft;
	public GameObject panelBotRight;

	// Use this for initialization
	void Awake () {
		closeButton.GetComponent<ButtonScript>().OnClickMethod = delegate {WindowManager.BeforeWindowClose();DialogWindow.ClearLastAction();};
		// The alternate buttons are optional, but the primary buttons must be assigned or Awake
		// fails.
		if(altCloseButton != null)
			altCloseButton.GetComponent<ButtonScript>().OnClickMethod = delegate {WindowManager.BeforeWindowClose();DialogWindow.ClearLastAction();};
		backButton.GetComponent<ButtonScript>().OnClickMethod = WindowManager.OpenPreviousWindow;
		if(altBackButton != null)
			altBackButton.GetComponent<ButtonScript>().OnClickMethod = WindowManager.OpenPreviousWindow;
		SetAlt(false);
		instance = this;
	}

	private bool isAlt;
	public void SetAlt(bool isAlt){
		this.isAlt = isAlt;
		defaultView.SetActive(!isAlt);
		altView.SetActive(isAlt);
	}
	
	public void SetTitle(string titleValue){
		if (isAlt)
			altTitle.SetTextWithRender(titleValue);
		else
			title.SetTextWithRender(titleValue);
	}

	public static GenericWindowPrefabProperties Instance{
		get{
			return instance;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// This runs every frame, so the back button hides whenever no previous window exists; the
		// alternate back button is never toggled here.
		backButton.SetActive(WindowManager.CanOpenPreviousWindow());
	}

	public void SetToSummaryWindow(){
		backgroundLeft.transform.localScale = new Vector3(0.75f,1,1);
		backgroundRight.transform.localScale = new Vector3(0.75f,1,1);
		panelBotLeft.transform.gameObject.SetActive(false);
		panelBotRight.transform.gameObject.SetActive(false);
	}
	
	public void SetToDefault(){
		backgroundLeft.transform.localScale = Vector3.one;
		backgroundRight.transform.localScale = Vector3.one;
		panelBotLeft.transform.gameObject.SetActive(true);
		panelBotRight.transform.gameObject.SetActive(true);
	}
}
