/*
 * Drives one unit tile in the training camp. SetIcon must run first: it stores the unit type that
 * the other methods read, fills in the icon and translated name, and wires the info button to open
 * the unit info window. RefreshLevelLabel shows the total of the unit's levels, and only for
 * unlocked units. OnClickAvailable or OnClickNotAvailable then chooses what a click on the tile
 * does: open training details or show an unlock message.
 */
using System.Linq;
using CatlikeCoding.TextBox;
using UnityEngine;

public class TrainingCampMiniature : ButtonScript
{
    public SpriteRenderer icon;
    public SpriteRenderer frame;

    public SpriteRenderer infoIcon;
    public TextBoxWidthScript unitName;
    public ButtonScript info;

    public GameObject levelInfo;

    private Unit.UnitType unitType;

    public TextBox level;

    public Unit.UnitType UnitType
    {
        get { return unitType; }
    }

    public void SetIcon(Unit.UnitType unitType)
    {
        this.unitType = unitType;
        // The unit type is converted to the avatar enum so its miniature sprite can be looked up.
        // First throws if no sprite reference has that key.
        CommonReferences.EAvatar uType = unitType.ToEnum<CommonReferences.EAvatar>();
        icon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == uType).miniature;
        unitName.SetText(Translate.Simple("Unit." + unitType));
        info.OnClickMethod = () =>
        {
            // The info window reads the unit to show from this static field, so the field is set
            // before the window opens.
            UnitInfoWindow.unitTypeInfo = unitType;
            WindowManager.OpenWindow(WindowType.UNITINFO);
        };
    }

    public void RefreshLevelLabel()
    {
        if (!GameData.Player.IsUnitUnlocked(unitType))
        {
            levelInfo.SetActive(false);
        }
        else
        {
            levelInfo.SetActive(true);
            // The label shows the sum of every entry in the level array, for example levels {2, 3,
            // 1} display 6.
            int[] levels = GameData.VillageOwner.GetUnitLevels(unitType);
            int sum = 0;
            foreach (int level in levels)
            {
                sum += level;
            }
            level.SetTextWithRender("<clipY>" + sum);
        }
    }

    public void OnClickAvailable()
    {
        OnClickMethod = () =>
        {
            TrainingDetailsWindow tdw = ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS);
            // Clicking the unit already shown does nothing. Otherwise the details window is reset
            // to the new unit and reopened over the current window.
            if (tdw.ActiveUnit != unitType)
            {
                tdw.reopened = true;
                tdw.lastIndex = -1;
                tdw.ActiveUnit = unitType;
                tdw.OnReopen();
                WindowManager.OpenWindow(WindowType.TRAINING_DETAILS, false);
            }
        };
    }

    public void OnClickNotAvailable()
    {
        OnClickMethod = () =>
        {
            // The message passes the unit type's integer value into the translated unlock text.
            DialogWindow.AddMessage(Translate.Simple("Unit." + unitType), Translate.Var("Dialog.UnlockUnit", ((int)unitType).ToString()));
        };
    }
}
