/*
 * Sells an extra worker slot for premium currency through confirmation dialogs, and disables
 * itself once the worker limit reaches 10.
 */
using UnityEngine;

public class AddWorkerButton : ButtonScript
{
    public Sprite DisabledGFX;
    [HideInInspector]
    public SimpleDelegate onCompleteAction;

    public void BuyWorker(SimpleDelegate afterBuy) {
        int cost = GameData.GetWorkerCost();
        // When funds are short, the dialog states the shortfall; for example, a cost of 300 with
        // 120 premium shows 180. Confirming stores a retry of BuyWorker as DialogWindow.LastAction
        // and opens the premium shop.
        if ( GameData.Premium < cost ) {
            int missingPremium = cost - GameData.Premium;
            DialogWindow.AddMessage( Translate.Simple("Dialog.BuyWorker")
                                   , Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.FormatNumber())
                                   , delegate {
                DialogWindow.LastAction = delegate {
                    BuyWorker(afterBuy);
                };
                WindowManager.OpenShopAtPremium();
            });
        }
        else {
            DialogWindow.AddMessage( Translate.Simple("Dialog.BuyWorker")
                                   , Translate.VarMultiline("Dialog.SpendPremiumBody", cost.FormatNumber() + "<symbols>$</>")
                                   , delegate() {
                // SpendPremium is checked again when the player confirms. The limit rises and the
                // callback runs only if it succeeds; otherwise an error dialog is shown.
                if (GameData.SpendPremium( cost )) {
                    GS_Events.RequestEvent(GS_Events.WorkerBuy);
                    GameData.IncreaseWorkerLimit();
                    if (afterBuy != null)
                        afterBuy();
                    HideIfNeeded();
                } else {
                    DialogWindow.AddMessage( Translate.Simple("Dialog.HackedPremiumTitle")
                                           , Translate.Multiline("Dialog.HackedPremiumBody")
                                           , null, false );
                }
            });
        }
    }

	public override void Start ()
	{
        HideIfNeeded();
		OnClickMethod = () => BuyWorker(onCompleteAction);
	}

    public void HideIfNeeded() {
        // The sprite is swapped only when a disabled sprite is assigned.
        if( GameData.WorkerLimit >= 10){
            Disable(Color.white);
            if(DisabledGFX != null)
                GetComponent<SpriteRenderer>().sprite = DisabledGFX;
        }
    }
}
