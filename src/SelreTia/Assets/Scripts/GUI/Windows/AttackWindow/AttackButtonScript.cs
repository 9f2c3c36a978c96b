/*
 * Clicking first tries to show a special-offer popup, then prepares combat and opens the attack
 * window.
 */
using UnityEngine;

public class AttackButtonScript : DesaturingButtonScript
{
    public override void Start()
    {
		OnClickMethod = delegate {
			SpecialOffersManager.TryShow( SpecialOffersManager.en_PopupStartupPlace.AttackButtonClicked );
			UnitManager.PreparationToCombat(false);
            WindowManager.OpenWindow(WindowType.ATTACK, true);
		};
    }
}
