/*
 * Fills the unit info window for the unit type held in the static unitTypeInfo: avatar, name,
 * description with numbers filled in, a column of stat labels beside a column of values, and the
 * summed upgrade level. The previous and next buttons step unitTypeInfo and reopen the window, and
 * BeforeWindowIsShown rebuilds every field from that static. The train button gives the unit to
 * TrainingDetailsWindow, then either moves to the training camp and opens that window or returns
 * to it when it is already on top. The avatar is loaded on show and unbound on close through the
 * handle kept in loadedTexture.
 */
using UnityEngine;

public class UnitInfoWindow : GenericWindow
{
    /// <summary>
    /// Static, so the value lasts between openings; it has to be set before the window is opened.
    /// </summary>
    public static Unit.UnitType unitTypeInfo = Unit.UnitType.UNKNOWN;

    /// <summary>
    /// infoTitles and infoValues are parallel columns: line n of one belongs with line n of the
    /// other.
    /// </summary>
    public CatlikeCoding.TextBox.TextBox infoTitles, infoValues, nameTxt;
    public TextBoxWidthScript levelTxt;
    public TextBoxWidthScript trainLabel;
    public SpriteRenderer avatarTexture;
    public SpriteRenderer lockIcon;
    public SpriteRenderer levelIcon;
    public ButtonScript trainButton;
    public ButtonScript prevUnit;
    public ButtonScript nextUnit;
    public CatlikeCoding.TextBox.TextBox description;
    public Building lastSelectedBarrack;
    public Building trainingCamp;

    /// <summary>
    /// Handle from LoadAndBindAvatar, passed back to UnbindMultiSprite on close, which replaces it
    /// with that call's result.
    /// </summary>
    private ManagedAtlas.AtlasName? loadedTexture = null;

    public override void OnWindowManagerStart()
    {
        trainLabel.SetText(Translate.Simple("UnitInfo.Train", false));
        trainButton.OnClickMethod = delegate
        {
            // Set before the branch so both navigation paths see the chosen unit.
            ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS).ActiveUnit = unitTypeInfo;
            if (WindowManager.TopStackType != WindowType.TRAINING_DETAILS)
            {
                // Selects the camp and scrolls the camera to its saved tile before opening the
                // details window.
                Map.SelectBuilding((int)trainingCamp.SavedPosition.x, (int)trainingCamp.SavedPosition.y);
                DraggableCamera.ScrollCameraToTile((int)trainingCamp.SavedPosition.x, (int)trainingCamp.SavedPosition.y, false);
                WindowManager.OpenWindow(WindowType.TRAINING_DETAILS);
            }
            else
            {
                // This closes the HIREWINDOW modal window when the user is coming from the trainingcamp.
                WindowManager.OpenPreviousWindow();
            }           
        };

        prevUnit.OnClickMethod = delegate
        {
            int type = (int)unitTypeInfo;
            type--;
            // Steps wrap within 1 to name count minus 2; with 10 enum names, going below 1 gives 8
            // and going past 8 gives 1.
            if (type < 1)
            {
                type = System.Enum.GetNames(typeof(Unit.UnitType)).Length - 2;
            }

            unitTypeInfo = (Unit.UnitType)type;

            // Reopening with the new static value lets BeforeWindowIsShown redraw the window for
            // the new unit.
            WindowManager.OpenWindow(WindowType.UNITINFO, false);
        };

        nextUnit.OnClickMethod = delegate
        {
            int type = (int)unitTypeInfo;
            type++;
            if (type > (System.Enum.GetNames(typeof(Unit.UnitType)).Length - 2))
            {
                type = 1;
            }

            unitTypeInfo = (Unit.UnitType)type;

            WindowManager.OpenWindow(WindowType.UNITINFO, false);
        };
    }

    public override void BeforeWindowIsShown()
    {
        if (WindowManager.TopStackType != WindowType.TRAINING_DETAILS)
        {
            // Unless opened from training details, the selected building is remembered and the
            // title reads as hiring.
            lastSelectedBarrack = Map.GetSelectedBuildingInfo().GetBuilding;
            Title = Translate.Simple("HireWindow.Hire", false);
        }
        else
        {
            Title = Translate.Simple("Building." + Building.BUILDING_TYPE.TRAINING_CAMP, false);
        }
        
        // May be null; the train button is then disabled.
        trainingCamp = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);

        bool locked = !GameData.Player.IsUnitUnlocked(unitTypeInfo);

        // Train is enabled only when the camp exists, is not under construction, and the unit is
        // unlocked; otherwise the button also gets the desaturated material.
        if (trainingCamp != null && !trainingCamp.IsUnderConstruction && !locked)
        {
            trainButton.Enable();
            trainButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            trainButton.Disable();
            trainButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
        }

        lockIcon.gameObject.SetActive(locked);
        levelIcon.gameObject.SetActive(!locked);
        levelTxt.gameObject.SetActive(!locked);

        // Per-upgrade levels passed to the UnitConfig getters below.
        int[] unitLevels = GameData.VillageOwner.GetUnitLevels(unitTypeInfo);

        System.Text.StringBuilder sbk = new System.Text.StringBuilder();
        System.Text.StringBuilder sbv = new System.Text.StringBuilder();

        // Style tags are added once at the start of each column.
        sbk.Append("<brownNear>");
        sbv.Append("<near>");

        // Max Unit level is the max Barrack level.
        int unitValuesLevel = 1;
        // When the selected building is a Barracks, its upgrade level replaces the default of 1
        // for the level-dependent getters (damage, health, siege, thievery, healing).
        if (Map.GetSelectedBuildingInfo() != null && Map.GetSelectedBuildingInfo().GetBuilding is Barracks)
        {
            unitValuesLevel = Map.GetSelectedBuildingInfo().GetBuilding.UpgradeLevel;
        }

        avatarTexture.sharedMaterial = GameData.GetUnitSkin(unitTypeInfo);

        string descriptionString = Translate.Simple("Unit." + unitTypeInfo.ToString() + ".Description", false);

        // Each case fills its description placeholders with fixed numbers and adds label and value
        // lines in pairs, ahead of the common rows, so the columns stay aligned.
        switch (unitTypeInfo)
        {
            case Unit.UnitType.SHIELDMAIDEN:
                descriptionString = descriptionString.Replace("{0}", 25f.ToString()).Replace("{1}", 15.000001f.ToString());
                break;
            case Unit.UnitType.VALKYRIE:
                descriptionString = descriptionString.Replace("{0}", 14.999998f.ToString()).Replace("{1}", 3f.ToString()).Replace("{2}", 5.ToString()).Replace("{3}", 3f.ToString());
                break;
            case Unit.UnitType.VIKING:
                descriptionString = descriptionString.Replace("{0}", 1f.ToString());
                break;
            case Unit.UnitType.DRAGON:
                descriptionString = descriptionString.Replace("{0}", 29.999996f.ToString());
                sbk.Append(Translate.Simple("Unit.Upgrade.AOE", false));
                sbk.AppendLine(":");
                // The shown area value is twice the final area bonus, with two decimals.
                sbv.AppendLine((2f * UnitConfig.Get(unitTypeInfo).GetFinalAreaOfEffectBonus(unitLevels)).ToString("0.00"));
                break;
            case Unit.UnitType.BERSERKER:
                descriptionString = descriptionString.Replace("{0}", 60.000004f.ToString()).Replace("{1}", 35.000004f.ToString()).Replace("{2}", 50f.ToString());
                
                sbk.Append(Translate.Simple("Unit.Upgrade.FURY", false));
                sbk.AppendLine(":");
                sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalFurySpeed(unitLevels, 0f).ToString("0.00"));
                sbk.Append(Translate.Simple("Unit.Upgrade.SLOWRES", false));
                sbk.AppendLine(":");
                sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalSlowResist(unitLevels).ToString("0.00"));
                break;
            case Unit.UnitType.DESTROYER:
                descriptionString = descriptionString.Replace("{0}", 20f.ToString());
                sbk.Append(Translate.Simple("Unit.Upgrade.SIEGE", false));
                sbk.AppendLine(":");
                sbv.AppendLine(SpecialMath.FormatNumber(UnitConfig.Get(unitTypeInfo).GetFinalSiegeDamage(unitLevels, unitValuesLevel)));
                break;
            case Unit.UnitType.THIEF:
                sbk.Append(Translate.Simple("Unit.Upgrade.THIEVERY", false));
                sbk.AppendLine(":");
                sbv.AppendLine(SpecialMath.FormatNumber(UnitConfig.Get(unitTypeInfo).GetFinalThieveryDamage(unitLevels, unitValuesLevel)));
                sbk.Append(Translate.Simple("Unit.Upgrade.SLOWRES", false));
                sbk.AppendLine(":");
                sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalSlowResist(unitLevels).ToString("0.00"));
                break;
            case Unit.UnitType.WITCH:
                sbk.Append(Translate.Simple("Unit.Upgrade.HEAL", false));
                sbk.AppendLine(":");
                sbv.AppendLine(SpecialMath.FormatNumber(UnitConfig.Get(unitTypeInfo).GetFinalHealingPower(unitLevels, unitValuesLevel)));
                sbk.Append(Translate.Simple("Unit.Upgrade.HEALSPD", false));
                sbk.AppendLine(":");
                sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalHealingSpeed(unitLevels).ToString("0.00"));
                sbk.Append(Translate.Simple("Unit.Upgrade.HEALRA", false));
                sbk.AppendLine(":");
                sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalHealingRange(unitLevels).ToString("0.00"));
                break;
        }

        // The six common labels match the value lines below in order: target, damage, health,
        // attack speed, movement, range.
        sbk.Append(Translate.Simple("UnitInfo.Target", false));
        sbk.AppendLine(":");
        sbk.Append(Translate.Simple("Unit.Upgrade.ATK", false));
        sbk.AppendLine(":");
        sbk.Append(Translate.Simple("Unit.Upgrade.DEF", false));
        sbk.AppendLine(":");
        sbk.Append(Translate.Simple("Unit.Upgrade.ATKSPD", false));
        sbk.AppendLine(":");
        sbk.Append(Translate.Simple("Unit.Upgrade.MOVE", false));
        sbk.AppendLine(":");
        sbk.Append(Translate.Simple("Unit.Upgrade.RANGE", false));
        sbk.AppendLine(":");

        sbv.AppendLine(Translate.Simple("UnitInfo.Target." + Unit.GetTargetType(unitTypeInfo), false));

        sbv.AppendLine(SpecialMath.FormatNumber(UnitConfig.Get(unitTypeInfo).GetFinalDamage(unitLevels, unitValuesLevel)));
        sbv.AppendLine(SpecialMath.FormatNumber(UnitConfig.Get(unitTypeInfo).GetFinalHealth(unitLevels, unitValuesLevel)));
        sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalAtkSpeed(unitLevels).ToString("0.00"));
        sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalMovement(unitLevels).ToString("0.00"));
        sbv.AppendLine(UnitConfig.Get(unitTypeInfo).GetFinalRange(unitLevels).ToString("0.00"));

        description.SetText("<near>" + descriptionString);
        description.RenderText();
           
        infoTitles.SetText(sbk.ToString());
        infoTitles.RenderText();

        infoValues.SetText(sbv.ToString());
        infoValues.RenderText();

        nameTxt.SetText(Translate.Simple("Unit."+unitTypeInfo.ToString(), false));
        nameTxt.RenderText();
        int[] levels = GameData.VillageOwner.GetUnitLevels(unitTypeInfo);
        // The shown level is the sum of all upgrade levels; levels {2, 3, 1} show 6.
        int sum = 0;
        foreach (int i in levels)
        {
            sum += i;
        }

        levelTxt.SetText(sum.ToString());

        loadedTexture = ManagedAtlas.LoadAndBindAvatar(unitTypeInfo.ToString(), avatarTexture);
    }

    public override void OnWindowClose()
    {
        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, avatarTexture);
    }
}
