/*
 * Lets the player turn automatic start on or off for the map selected in the uber mode window and
 * pick its start hour. Initialize wires the buttons and the toggle. Show(true) loads serverTime
 * and serverActive into the controls, and Show(false) hides the dialog and unlocks the select
 * window's scroll. Accept sends the map, the toggle state and the hour through GS_Events behind a
 * global lock, and asks for confirmation first when serverActive is set.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class AutoGuildWarDialogScript : MonoBehaviour {
	public TextBox activeTxt;
	public TextBox timeTxt;
	public TextBox editTimeTxt;
	
	public ButtonScript editTime;
	public ButtonScript cancelButton;
	public ButtonScript acceptButton;
	public ButtonScript closeButton;
	public ToggleButtonScript activeToggle;
	
	public bool serverActive;
	public int serverTime;
	
	public TextBoxWidthScript title;
	
	int autoStartTime;
	public int AutoStartTime {
		get {
			return autoStartTime;
		}
		set {
			autoStartTime = value;
			// The label is only drawn while the dialog is active. A gray prefix marks the time as
			// inactive when the toggle is off.
			if (gameObject.activeInHierarchy) {
				timeTxt.SetTextWithRender((activeToggle.IsToggled ? string.Empty : "<gray>") + Translate.Var("UberAuto.Time", GetTimeString(autoStartTime)));
			}
		}
	}
	
	void Save() {
		LockItem item = GlobalLock.Create();
		item.text = Translate.Simple("OneMoment");
		item.shieldColor = new Color(0f, 0f, 0f, .75f);
		item.minimalTime = 0f;

		GS_Events.RequestEvent(GS_Events.UberAuto, ElementManager.Get<UberModeSelectWindow>("WindowType." + WindowType.UBER_MODE_SELECTWINDOW).selectedMapName, activeToggle.IsToggled, AutoStartTime, item);
		Show(false);
	}

	public void Initialize() {
		acceptButton.OnClickMethod = delegate () {
			if (serverActive) {
				DialogWindow.AddMessage(Translate.Simple("UberAuto.ActivatedInfo.Title"), Translate.Simple("UberAuto.ActivatedInfo.Body"), Save, true);
			}
			else {
				Save();
			}
		};

		cancelButton.OnClickMethod = closeButton.OnClickMethod = delegate () {
			Show(false);
		};

		editTime.OnClickMethod = delegate () {
			// The slider starts at the current hour and goes up to 23. Only confirming the message
			// writes the slider value back into AutoStartTime.
			var msgID = DialogWindow.AddMessage(Translate.Simple("UberAuto.SliderTitle"), string.Empty, delegate () {
				AutoStartTime = DialogWindow.GetLastKnownSliderValue;
			}, true, null, new DialogSliderConfig() { initialValue = autoStartTime, maxValue = 23 });

			// Returns true while the slider message is current, rewriting its body with the live
			// hour as a preview, and false once that message is no longer current.
			AutoUpdateByDelegate.Create(delegate () {
				if (DialogWindow.IsCurrent(msgID)) {
					DialogWindow.ModifyCurrentBody(Translate.Var("UberAuto.Time", GetTimeString(DialogWindow.GetLastKnownSliderValue)));
					return true;
				}
				return false;
			}, 1);
		};

		activeToggle.ManualCreate();
		activeToggle.OnToggleOnMethod = delegate () {
			editTime.Enable(Color.white);
			SpecialMath.SetChildAndParentMaterials(editTime.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
			// Re-assigning the property redraws the time label with or without the gray prefix for
			// the new toggle state.
			AutoStartTime = AutoStartTime;
		};

		activeToggle.OnToggleOffMethod = delegate () {
			editTime.Disable(Color.white);
			SpecialMath.SetChildAndParentMaterials(editTime.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
			AutoStartTime = AutoStartTime;
		};

		// Runs the off handler once so editTime starts disabled and desaturated.
		activeToggle.SetToggleOff();
		activeToggle.ExecuteCurrentToggle();

		title.SetText(Translate.Simple("UberAuto.Title"));
		activeTxt.SetTextWithRender(Translate.Simple("UberAuto.Active"));
		editTimeTxt.SetTextWithRender(Translate.Simple("GuildWindow.Edit"));
	}

	/// <summary>
	/// Formats the hour with the current culture's short time pattern, so 14 gives "14:00" or "2:00
	/// PM". An hour outside 0–23 makes the DateTime constructor throw.
	/// </summary>
	public static string GetTimeString(int hour){
		return new System.DateTime(1900, 1, 1, hour, 0, 0).ToString("t", GlobalController.CurrentCultureInfo);
	}

	public void Show(bool show) {
		gameObject.SetActive(show);

		var w = ElementManager.Get<UberModeSelectWindow>("WindowType." + WindowType.UBER_MODE_SELECTWINDOW);
		if (!show) {
			w.UnlockScroll();
		}
		else {
			AutoStartTime = serverTime;

			// The toggle starts on only when the server's auto map is the map being viewed and
			// auto mode is active.
			if (w.autoSelectedMap == w.selectedMapName && serverActive) {
				activeToggle.SetToggleOn();
			}
			else {
				activeToggle.SetToggleOff();
			}
			activeToggle.ExecuteCurrentToggle();
		}
	}
}
