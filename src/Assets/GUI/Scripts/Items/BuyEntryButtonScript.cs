/*
 * Button that starts the entry purchase flow. A click first consumes an energy bottle if one is
 * stacked, trying ENERGY4 down to ENERGY1, and only when none is available opens the
 * BuyEntriesDialog. It registers with AutoUpdater and switches its enabled state and sprite
 * according to LimitManager.GetMaxEntries.
 */
using UnityEngine;

public class BuyEntryButtonScript : ButtonScript, IAutoUpdatable
{
	public Sprite disabledSprite;
	public Sprite enabledSprite;
	
	public override void Start ()
	{
		OnClickMethod = delegate 
		{
			#region Bottle Check
			// Each nested check runs only if the previous UseBottle returned false, so at most one
			// bottle type is used per click.
			if(!UseBottle(Bottle.ENERGY4))
			if(!UseBottle(Bottle.ENERGY3))
			if(!UseBottle(Bottle.ENERGY2))
			if(!UseBottle(Bottle.ENERGY1))
			{
				Instantiate (Resources.Load<GameObject>("GUI/Prefabs/BuyEntriesDialog")).GetComponent<BuyEntriesDialogScript>().Initialize();
			}
			#endregion
		};
		AutoUpdater.Register(this);
	}

	private bool UseBottle(Bottle bottle)
	{
		if(BottleManager.BottleInStack(bottle))
		{
			// Passes the bottle's current stack count as the amount, with no follow-up action.
			BottleManager.UseBottleWithAction(bottle, BottleManager.GetBottleStack(bottle), null);
			return true;
		}
		else
		{
			return false;
		}

	}

	public void AutoUpdate()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}
		// A maximum above zero enables the button; zero or less disables it.
		if(LimitManager.GetMaxEntries() > 0) 
		{
			if(IsDisabled)
			{
				Enable();
				GetComponent<SpriteRenderer>().sprite = enabledSprite;
				// Unregisters after the first enable, so from then on AutoUpdate is no longer
				// called for this button.
				AutoUpdater.Unregister(this);
			}
		}
		else
		{
			if(!IsDisabled)
			{
				Disable(Color.white);
				GetComponent<SpriteRenderer>().sprite = disabledSprite;
			}
		}

	}


	/// <summary>
	/// Called from the dialog's no-premium path after a shop visit: creates a new dialog and
	/// immediately re-runs its premium click handler.
	/// </summary>
	public void ReopenBuyEntriesWindowAndUsePremium()
	{
		BuyEntriesDialogScript script = ((GameObject)Instantiate (Resources.Load<GameObject>("GUI/Prefabs/BuyEntriesDialog"))).GetComponent<BuyEntriesDialogScript>();
		script.Initialize();
		script.runesButton.OnClickMethod.Invoke();
	}
	
}
