/*
 * Dialog offering two ways to buy more entries: spending trophies directly, or spending premium
 * after a confirmation. Initialize must be called on each new instance; it parents the dialog
 * under the GenericWindow element, fills texts and costs, greys out the trophy option when the
 * player has too few trophies, and wires the three buttons. A purchase closes the dialog through
 * closeButton's handler, deducts the currency and requests a BuyLimit event with 0 for trophies or
 * 1 for premium. With too little premium it sends the player to the premium shop and leaves a last
 * action that reopens this dialog.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class BuyEntriesDialogScript : MonoBehaviour
{
	/// <summary>
	/// Prices in premium and trophies; both are checked against the player's balance and shown in
	/// the cost labels.
	/// </summary>
	public const int RUNES_COST = 50;
	public const int TROPHIES_COST = 400;
	public ButtonScript closeButton;
	public ButtonScript trophiesButton;
	public ButtonScript runesButton;
	public TextBoxWidthScript title;
	public TextBox trophiesInfo;
	public TextBox runesInfo;
	public TextBox runesCost;
	public TextBox trophiesCost;
	
	public void Initialize()
	{
		gameObject.SetActive(true);
		gameObject.transform.parent = ElementManager.Get<ManagedElement>("GenericWindow").gameObject.transform;
		gameObject.transform.localPosition = new Vector3(0, 0, -2.5f);

		
		title.SetText(Translate.Simple("BuyEntry.Title"));
		
		trophiesInfo.SetTextWithRender(Translate.Var("BuyEntry", "10"));
		runesInfo.SetTextWithRender(Translate.Var("BuyEntry", "50"));
		trophiesCost.SetTextWithRender(SpecialIcons.GetTrophies(TROPHIES_COST));
		runesCost.SetTextWithRender(SpecialIcons.GetPremium(RUNES_COST));

		// Only the trophy button is disabled here; its click handler does not check the balance
		// again.
		if(GameData.Trophies < TROPHIES_COST)
		{
			trophiesButton.Disable(Color.white);		
			SpecialMath.SetChildAndParentMaterials(trophiesButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		}
		
		

		trophiesButton.OnClickMethod = delegate
		{
			// The close handler destroys this dialog, but Unity's Destroy is deferred, so the
			// following lines still run.
			closeButton.OnClickMethod.Invoke ();
			GameData.UseTrophies(TROPHIES_COST);
			GS_Events.RequestEvent(GS_Events.BuyLimit, new object[]{0});
		};
		
		runesButton.OnClickMethod = delegate
		{
			BuyEntryButtonScript entryButton = ElementManager.Get<BuyEntryButtonScript>("BuyEntryButton");
			if(GameData.Premium < RUNES_COST)
			{
				// Example: holding 30 premium gives a missing amount of 20 in the message.
				int missingPremium = RUNES_COST - GameData.Premium;
				WindowType currentWindow = WindowManager.CurrentWindow;

				DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"),Translate.VarMultiline("Dialog.NoPremiumBody",missingPremium.ToString()),delegate 
				{
					// After the shop, this reopens the previous window and a fresh dialog that
					// re-runs the premium path, so the confirmation appears again.
					DialogWindow.LastAction = delegate
					{ 
						WindowManager.OpenWindow(currentWindow,true);
						entryButton.ReopenBuyEntriesWindowAndUsePremium();
					};
					closeButton.OnClickMethod.Invoke ();
					WindowManager.OpenShopAtPremium ();
				},true);
			}
			else
			{
				DialogWindow.AddMessage(Translate.Simple("BuyEntry.Title"),Translate.WithParams("BuyEntry.Confirm",new object[]{"50",RUNES_COST.ToString()}),delegate
				{
					closeButton.OnClickMethod.Invoke ();
					GameData.SpendPremium(RUNES_COST);
					GS_Events.RequestEvent(GS_Events.BuyLimit, new object[]{1});
				},true);
			}
		};

		// Assigned last, but the other handlers call it only at click time, after Initialize has
		// finished.
		closeButton.OnClickMethod = delegate
		{
			Destroy(gameObject);
		};
	}

}
