using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CatlikeCoding.TextBox;

/// <summary>
/// Main class for handling hire window 
/// </summary>
public class HireWindow : GenericWindow {
	List<HireUnitButtonScript> hireButtons;
	[HideInInspector]public HireUnitButtonScript selectedUnit;

    [HideInInspector]public GameObject glowFx;

	// Botones y sus evets
    public ChangeBuildingScript changeBuildingScript;
	// Container de los botones
	public GUIWrapPanel buttonContainer; 

    // Barraks upgrade button methods
    public ButtonScript trainUnitButton;
    public TextBox unitPowerLevelLabel;
    public TextBox barrackBonusLabel;
    public TextBox hpBonus;
    public TextBox dmgBonus;

    // Barraks description fields and labels
    public TextBoxWidthScript trainUnitLabel;
    public TextBoxWidthScript healthLabel;
    public TextBoxWidthScript damageLabel;
    public TextBoxWidthScript attackSpeedLabel;
    public TextBoxWidthScript rangeLabel;
    public TextBoxWidthScript movementSpeedLabel;

	// The local avatar texture
	public SpriteRenderer avatar;
	public SpriteRenderer avatarShadow;
	private ManagedAtlas.AtlasName? loadedTexture;

	public override void OnWindowManagerStart() {
		base.OnWindowManagerStart();

		// Instantiate and set parent
		hireButtons = new List<HireUnitButtonScript>(); 
        var unitValues = Enum.GetValues(typeof(Unit.UnitType)) as Unit.UnitType[];
        var hireButtonPrefab = Resources.Load<GameObject> ("GUI/Prefabs/HireUnitButton");
        // Container refreshes from events are held off while the buttons are added, then one
        // Refresh lays them all out at once.
        buttonContainer.LockRefreshFromEvents = true;
        // Walks the enum from last to first, so buttons are added in reverse declaration order.
        // UNKNOWN and HERO never get a button.
        for (int i = unitValues.Length - 1; i >= 0; i--) {
            // Avoid some of them!
            if (unitValues[i] == Unit.UnitType.UNKNOWN || unitValues[i] == Unit.UnitType.HERO)
				continue;
			
			// Create
			HireUnitButtonScript obj = (UnityEngine.Object.Instantiate (hireButtonPrefab) as GameObject).GetComponent<HireUnitButtonScript> (); 
			
			// Set
			obj.transform.parent = buttonContainer.transform; 
			obj.transform.localScale = new Vector3(0.9f,0.9f,1f);
			obj.transform.localPosition = Vector3.zero;

            obj.unitType = unitValues[i];
			obj.onSelectDelegate = OnSelectUnit;			
			obj.onUnselectDelegate = OnUnselectUnit;
            obj.ManualStart(this);
			hireButtons.Add (obj);
        }
        buttonContainer.LockRefreshFromEvents = false;

        buttonContainer.Refresh();

        changeBuildingScript.Initialize(Building.BUILDING_TYPE.BARRACKS, WindowType.HIRE, new BonusRotationPair[0]);
        changeBuildingScript.setTextAsWindowTitle = true;

        trainUnitButton.OnClickMethod = () =>
        {
            // With no unit selected, the train button does nothing.
            if (selectedUnit == null) return;
            var cstInfoWindow = ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS);
            cstInfoWindow.ActiveUnit = selectedUnit.unitType;

            WindowManager.OpenWindow(WindowType.TRAINING_DETAILS);
            
        };

        trainUnitLabel.SetText(Translate.Simple("UnitInfo.Train"));
        barrackBonusLabel.SetTextWithRender(Translate.Simple("BarrackInfoWindow.StatInfo"));
    }

	// Recarga del contenido de la ventana
	public override void BeforeWindowIsShown (){

        changeBuildingScript.RefreshText();

        // Instantiate Glow Fx
        glowFx = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FxPrefabs/HireGlow"));
        glowFx.SetActive(false);

        // If there is a unity type selected, select it
        var selectedUnitType = ((Barracks)Map.GetSelectedBuildingInfo().GetBuilding).UnitType;
        if (selectedUnitType.HasValue)
            foreach (HireUnitButtonScript obj in hireButtons)
                if (obj.unitType == selectedUnitType.Value)
                {
                    obj.Select();
                    // Only the first button whose type matches is selected.
                    break;
                }

        // Semaforizate buttons
        foreach (HireUnitButtonScript obj in hireButtons)
        {
            obj.RefreshLock();
            obj.RefreshMaterial();
        }

        // Refresh BARRACKS STATS
        var freezeBonus = UnitConfig.GetBarrackMultiplier(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
        // The multiplier is shown as a gain over 1 and "0%" scales by 100, so a multiplier of 1.25
        // displays as "+25%".
        var freezeBonusStr = "+" + (freezeBonus-1).ToString("0%");
        dmgBonus.SetTextWithRender(freezeBonusStr);
        hpBonus.SetTextWithRender(freezeBonusStr);

    }

    /// <summary>
    /// When comandant selects a unit at the dialog
    /// </summary>
    /// <param name="unitType">Unit type.</param>
    private void OnSelectUnit(Unit.UnitType unitType)
    {
		// UNKNOWN leaves the avatar and stat labels as they were.
		if (unitType == Unit.UnitType.UNKNOWN) { // If no unit type is selected, ignore all
			return;
		}

		// Change avatar
		loadedTexture = ManagedAtlas.LoadAndBindAvatar(unitType.ToString(), avatar, avatarShadow);
		this.avatar.GetComponent<Renderer>().sharedMaterial = GameData.GetUnitSkin(unitType, true, AutoClip.DISABLED);

		int[] levels = GameData.VillageOwner.GetUnitLevels (unitType);

		int level = 0;
		// Power level is the sum of every entry in levels, so {3, 2, 1} shows 6.
		foreach(var obj in levels) level += obj;
        // Power Text
        unitPowerLevelLabel.SetText(level.ToString());
		unitPowerLevelLabel.RenderText ();

		// Unit Config
		UnitConfig uc = UnitConfig.Get(unitType);

        // Level up bonus
		int barracksLevel = ((Barracks)Map.GetSelectedBuildingInfo().GetBuilding).UpgradeLevel;
		// The stat gain tag goes in front of health and damage only when the barracks is above
		// level 1.
		var mult = barracksLevel > 1 ? "<statGain>" : string.Empty;

		// Hp Text
		healthLabel.SetText(mult + uc.GetFinalHealth (levels, barracksLevel).ShortenedNumberNotation());

        // Damage Text
		damageLabel.SetText(mult + uc.GetFinalDamage (levels, barracksLevel).ShortenedNumberNotation());

        // Atk speed Text
        attackSpeedLabel.SetText(uc.GetFinalAtkSpeed (levels).ToString("0.00"));

        // Range Text
		rangeLabel.SetText(uc.GetFinalRange (levels).ToString("0.00"));

        // Movement speed Text
		movementSpeedLabel.SetText(uc.GetFinalMovement (levels).ToString("0.00"));
    }

	// On unselect
	private void OnUnselectUnit(Unit.UnitType unitType) {
        // The value returned by UnbindMultiSprite replaces the stored atlas, so the next unbind
        // starts from that result.
        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, avatar, avatarShadow);
	}

    /// <summary>
    /// OnCloseWindow event, destroys the light
    /// </summary>
    public override void OnWindowClose(){
		// Unselecting first fires the unselect delegate, which releases the avatar atlas before
		// the window goes away.
		if (selectedUnit != null) selectedUnit.Unselect ();

		// Destroy Glow Fx
		UnityEngine.Object.Destroy(glowFx);
	}

    public delegate void UnitDelegate(Unit.UnitType unitType);
}
