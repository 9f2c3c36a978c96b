/*
 * Clicking shows the unit info window for the unit type selected in the hire window.
 */
using UnityEngine;

public class UnitInfoWindowOpen : ButtonScript
{
    public HireWindow hireWindow;

    public override void Start()
    {
        OnClickMethod = delegate
        {
            // With no unit selected, the click does nothing.
            if (hireWindow.selectedUnit == null) return;
            UnitInfoWindow.unitTypeInfo = hireWindow.selectedUnit.unitType;
            WindowManager.OpenWindow(WindowType.UNITINFO, true);
        };
    }
}
