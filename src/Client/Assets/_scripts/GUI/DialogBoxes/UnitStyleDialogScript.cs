/*
 * Shows a dialog of skin styles for one unit type, marks the skin that is active now, and lets the
 * player apply an unlocked skin or buy a locked one. Open loads the skin cost table into
 * unitSkinCache, which GetCostLabel, CanPayCost and PayCost later look up by upper-case unit type
 * and skin ID, so Open has to run before any selection. Style buttons report clicks through
 * OnBecomeSelected, which stores selectedStyle and sets the accept button's label and enabled
 * state. OnClickAccept sends an apply request; its callback charges the cost, records the skin as
 * active and bought, refreshes friendly units and the training details window, and closes the
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitStyleDialogScript : MonoBehaviour
{
    public TextBoxWidthScript titleLabel;
    public TextBoxWidthScript cancelLabel;
    public TextBoxWidthScript acceptLabel;
    public TextBoxWidthScript costLabel;
    public ButtonScript cancelButton;
    public ButtonScript acceptButton;
    public UnitStyleScript[] availableStyles;

	/// <summary>
	/// Two-level lookup read in Open: upper-case unit type name maps to a dictionary keyed by skin
	/// ID, whose values are the per-skin cost dictionaries handed to SpecialMath.
	/// </summary>
	private Dictionary<string, object> unitSkinCache;
    /// <summary>
    /// Written only by OnBecomeSelected and read by the OnClickAccept callback.
    /// </summary>
    private UnitStyleScript selectedStyle;

    public delegate void StyleSelectionDelegate(UnitStyleScript unitStyleScript);

    public void Open(Unit.UnitType unitType)
    {
		// Read again on every Open, so each opening sees the current cache contents.
		unitSkinCache = CacheManager.ReadMisc<Dictionary<string, object>>(MiscCache.UNIT_SKINS);

        titleLabel.SetText(Translate.Simple("UnitStyleDialog.Title", false));
        cancelLabel.SetText(Translate.Simple("UnitStyleDialog.Cancel", false));
        acceptLabel.SetText(Translate.Simple("UnitStyleDialog.Select", false));
        costLabel.SetText(string.Empty);

        gameObject.SetActive(true);

        // Assigning rather than adding means repeated Opens leave exactly one handler per button.
        cancelButton.OnClickMethod = OnClickCancel;
        acceptButton.OnClickMethod = OnClickAccept;

        // Setup styles
        string activeSkinID = "000";
        if(GameData.ActiveUnitSkins.ContainsKey(unitType))
        {
            activeSkinID = GameData.ActiveUnitSkins[unitType];
        }

        for(int i=0; i<availableStyles.Length; i++)
        {
            // Each style gets a descending number; with three styles, indices 0, 1, 2 receive 3,
            // 2, 1.
            availableStyles[i].Prepare(unitType, availableStyles.Length - i, OnBecomeSelected);
            // Only the style whose skinID string equals the active ID is selected; if none match,
            // all end up unselected.
            if(activeSkinID == availableStyles[i].skinID)
            {
                availableStyles[i].Select();
            }
            else
            {
                availableStyles[i].Unselect();
            }
        }
    }

    /// <summary>
    /// Called when a style button becomes selected.
    /// </summary>
    private void OnBecomeSelected(UnitStyleScript unitStyleScript)
    {
        selectedStyle = unitStyleScript;
        // Unselecting every other style keeps at most one style highlighted.
        foreach(UnitStyleScript other in availableStyles)
        {
            // Deselect others
            if(unitStyleScript != other)
                other.Unselect();
        }

        if(unitStyleScript.IsUnlocked)
        {
            acceptLabel.SetText(Translate.Simple("UnitStyleDialog.Select", false));
            costLabel.SetText(string.Empty);

			string activeSkinID = "000";
			if(GameData.ActiveUnitSkins.ContainsKey(unitStyleScript.UnitType))
			{
				activeSkinID = GameData.ActiveUnitSkins[unitStyleScript.UnitType];
			}

			// An unlocked skin that is already active gets a disabled button, so the same skin is
			// not applied twice.
			if(activeSkinID == unitStyleScript.skinID)
			{
				acceptButton.Disable();
			}
			else
			{
				acceptButton.Enable();
			}
        }
        else
        {
            acceptLabel.SetText(Translate.Simple("UnitStyleDialog.Unlock", false));

            // A locked style shows its cost, and the button is enabled only when that cost can be
            // paid.
            costLabel.SetText(GetCostLabel(unitStyleScript.UnitType, unitStyleScript.skinID));

            // Set button to usuable
            if(CanPayCost(unitStyleScript.UnitType, unitStyleScript.skinID))
            {
                acceptButton.Enable();
            }
            else
            {
                acceptButton.Disable();
            }
        }
    }

    private string GetCostLabel(Unit.UnitType unitType, string skinID)
    {
		string typeString = unitType.ToString().ToUpper();
		// Dictionary indexers throw KeyNotFoundException when the type or skin ID is not in the
		// cache.
		Dictionary<string, object> currentUnit = (Dictionary<string, object>)unitSkinCache[typeString];
		Dictionary<string, object> currentUnitSkin = (Dictionary<string, object>)currentUnit[skinID];
        return SpecialMath.GetUnifiedCostLabel(currentUnitSkin);
    }

    private bool CanPayCost(Unit.UnitType unitType, string skinID)
    {
		string typeString = unitType.ToString().ToUpper();
		Dictionary<string, object> currentUnit = (Dictionary<string, object>)unitSkinCache[typeString];
		Dictionary<string, object> currentUnitSkin = (Dictionary<string, object>)currentUnit[skinID];
		return SpecialMath.CanPayUnifiedCost(currentUnitSkin);
    }

    private void PayCost(Unit.UnitType unitType, string skinID)
    {
		string type = unitType.ToString().ToUpper();
		// The key joins type and skin ID, e.g. VIKING and "003" give "VIKING003"; OnClickAccept
		// marks bought skins under the same key.
		string uniqueId = type + skinID;
		// Nothing is spent for the default skin or for a skin already marked bought.
		if(skinID == "000" || (GameData.BoughtUnitSkins.ContainsKey(uniqueId) && GameData.BoughtUnitSkins[uniqueId]))
		{
			return;
		}
		
		Dictionary<string, object> currentUnit = (Dictionary<string, object>)unitSkinCache[type];
		Dictionary<string, object> currentUnitSkin = (Dictionary<string, object>)currentUnit[skinID];
		SpecialMath.SpendLocallyUnifiedCost(currentUnitSkin); 
	}

    void OnClickCancel()
    {
        // Each style is cleared before the dialog hides; OnClickAccept also closes through this
        // method.
        foreach(var style in availableStyles)
        {
            style.Clear();
        }

        gameObject.SetActive(false);
    }

    void OnClickAccept()
    {
        // A global lock is held until the request callback releases it.
        LockItem lockItem = GlobalLock.Create();
        lockItem.minimalTime = 0.0f;
        GS_Events.RequestEvent(GS_Events.ApplyUnitSkin, selectedStyle.UnitType.ToString().ToUpper(), selectedStyle.skinID, new SimpleDelegate(()=>
            {
                // PayCost runs before the skin is marked bought below; in the other order its
                // bought check would skip the charge.
                PayCost(selectedStyle.UnitType, selectedStyle.skinID);

                if(GameData.ActiveUnitSkins.ContainsKey(selectedStyle.UnitType))
                {
                    GameData.ActiveUnitSkins[selectedStyle.UnitType] = selectedStyle.skinID;
                }
                else
                {
                    GameData.ActiveUnitSkins.Add(selectedStyle.UnitType, selectedStyle.skinID);
                }

                // Only friendly units of the selected type are told their skin changed.
                foreach(Unit u in UnitManager.Instance.GetTeamFriendly)
                {
                    if(u.Type == selectedStyle.UnitType)
                    {
                        u.OnActiveUnitSkinChanged();
                    }
                }
                var trainingDetailsWindow = ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS);
                trainingDetailsWindow.UpdateButtons();

                string uniqueId = selectedStyle.UnitType.ToString().ToUpper() + selectedStyle.skinID;
                if(GameData.BoughtUnitSkins.ContainsKey(uniqueId))
                {
                    GameData.BoughtUnitSkins[uniqueId] = true;
                }
                else
                {
                    GameData.BoughtUnitSkins.Add(uniqueId, true);
                }                

                // The lock is released before the dialog closes and the styles are cleared.
                lockItem.Release();
                OnClickCancel();
            }));
    }
}
