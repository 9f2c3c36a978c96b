using UnityEngine;

public class VendorNPCAnimation : NPCAnimation, IAutoUpdatable
{
	public ButtonScript button;

	public GameObject mightIcon;
	public CatlikeCoding.TextBox.TextBox mightInfo;

	protected override void OnStart()
	{
		button.OnClickMethod = OnClick;

		//can't show up unless they're high enough mightTier
		AutoUpdater.Register(this);
		gameObject.SetActive(false);

		mightInfo.SetTextWithRender("12"); //it doesn't show unless they're rank 12
		mightIcon.transform.parent = null; //set to null so it doesn't rotate when the parent does since there's a RotateEasingComponent!
		mightIcon.GetComponent<ButtonScript>().OnClickMethod = delegate
		{ 
			SpeechBubble.ShowHelper(); 
			SpeechBubble.AddBubble(Translate.Simple("VillageView.VendorInfo"));
			SpeechBubble.HideHelper();
		};
	}

	void OnClick()
	{
		WindowManager.OpenWindow(WindowType.ITEM_SHOP);
	}

	protected override void UpdateState ()
	{
	}

	protected override void OnLoop(){}

	public void AutoUpdate()
	{
		if (MightPanelScript.LastKnownMightTier >= 12)
		{
			gameObject.SetActive(true);
			AutoUpdater.Unregister(this);
			mightIcon.SetActive(false);
		}
	}
}
