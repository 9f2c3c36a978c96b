/*
 * Shows one unit entry in a hire window and handles choosing it. ManualStart must run first: it
 * stores the window and fills the icon and translated name. RefreshLock then sets the click
 * action. Selecting clears the window's previous choice, moves the window's single glow effect
 * onto this button, calls the select delegate and sends a barracks request for the selected
 * building.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Control the hire unit button
/// </summary>
public class HireUnitButtonScript : ButtonScript {
	
	/// <summary>
	/// Select and Unselect call these without a null check, so both must be assigned before either
	/// runs.
	/// </summary>
	[HideInInspector]public HireWindow.UnitDelegate onSelectDelegate = null;
	[HideInInspector]public HireWindow.UnitDelegate onUnselectDelegate = null;

    [HideInInspector]public Unit.UnitType unitType;
    public TextBoxWidthScript unitName;
    public SpriteRenderer icon;

    public GameObject unitFrame;

    private HireWindow hireWindow;

	public void ManualStart(HireWindow hireWindow) {
        this.hireWindow = hireWindow;
        CommonReferences.EAvatar unitTypeTMP = unitType.ToEnum<CommonReferences.EAvatar>();
        // First throws if no sprite reference matches the avatar converted from unitType.
        icon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == unitTypeTMP).miniature;
        unitName.SetText(Translate.Simple("Unit." + unitType.ToString()));
    }

	// Select this hire unit
	public void Select () {

		// Unselect another
		if(hireWindow.selectedUnit != null) 
            hireWindow.selectedUnit.Unselect();


		// Set new as actual
		hireWindow.selectedUnit = this;

		// Spawn tedious glow
        GlowScript.CreateGlow(unitFrame, GlowScript.GLOW_TYPE.MINIATURE);
        /* Make tedious glow fx */
        hireWindow.glowFx.SetActive(true);
        // There is one shared glow object, so parenting it here and zeroing its position moves it
        // to the newest selection.
        hireWindow.glowFx.transform.parent = this.transform;
        hireWindow.glowFx.transform.localPosition = Vector3.zero;

        // Empty description window (buy desired unit)
        onSelectDelegate(unitType);

        // GS Request	
        GS_Events.RequestEvent(new SimpleDelegate(GS_Events.BarracksSetUnit), new object[] { unitType, Map.GetSelectedBuildingInfo().GS_BuildingID });
    }

	// Unselect this hire unit
	public void Unselect () {
        // Empty description window (buy desired unit)
        onUnselectDelegate(hireWindow.selectedUnit.unitType);

        // Destroy actual
        hireWindow.selectedUnit = null;

		// Destroy fx particles tediously
		GlowScript.DeleteGlow (this.unitFrame);
	}

    public void RefreshMaterial()
    {
        icon.sharedMaterial = GameData.GetUnitSkin(unitType, true, AutoClip.DISABLED);
    }

    public void RefreshLock()
    {
        if (!GameData.VillageOwner.IsUnitUnlocked(unitType))
        {
            // Locked units look desaturated, and clicking them only shows an unlock dialog built
            // from the numeric value of unitType.
            this.transform.SetChildMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            OnClickMethod = () => DialogWindow.AddMessage(Translate.Simple("Unit." + unitType), Translate.Var("Dialog.UnlockUnit", ((int)unitType).ToString()));
        }
        else
        {
            this.transform.SetChildMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            OnClickMethod = () =>
            {
                // Clicking the unit that is already selected changes nothing, so the building
                // update and request are not repeated.
                if (hireWindow.selectedUnit != this)
                {
                    (Map.GetSelectedBuildingInfo().GetBuilding as Barracks).SetUnitType(unitType);
                    Select();
                }
            };
        }
    }
}
