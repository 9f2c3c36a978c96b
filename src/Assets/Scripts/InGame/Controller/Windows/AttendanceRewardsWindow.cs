/*
 * Shows the daily attendance reward track as a row of slots. OnGameLoadCompleted builds one slot
 * button per slots entry from the cached attendance data. The growing rewards fill the first slots
 * in order, and the looping rewards repeat after them. Each showing and each collect calls
 * RefreshSlotsData, which maps AttendanceManager's day counter onto a slot, enables only that slot
 * while unclaimed, marks earlier slots as done and places the tomorrow marker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine;
using SmartLocalization;

public class AttendanceRewardsWindow : GenericWindow {
	public CatlikeCoding.TextBox.TextBox infoLabel;
	public GameObject[] slots;
	public TextBoxWidthScript tomorrowLabel;
	public GameObject snapObject;
	
	/// <summary>
	/// One script per slot, added in slot order, so a list index equals a slot index.
	/// </summary>
	private List<AttendanceSlotScript> allBottleButtons;
	private int loopingCount;
	private int growingCount;
	
	/// <summary>
	/// The slot focused today, remembered so the next refresh can stop its bounce and glow.
	/// </summary>
	private AttendanceSlotScript lastFocusedButton;
	private GameObject highlight_fx=null;
	private GameObject collect_fx=null;
	
	public override void OnWindowManagerStart ()
	{
		tomorrowLabel.SetText (Translate.Simple ("AttendanceRewardsWindow.Tomorrow"));
	}

	public override void OnGameLoadCompleted ()
	{
		IDictionary<string, object> tempCache = CacheManager.ReadMisc (MiscCache.ATTENDANCE);
		
		IEnumerable<object> growingSlots = (IEnumerable<object>)tempCache["GROWING_REWARDS"];
		this.growingCount = growingSlots.Count();
		
		IEnumerable<object> loopingSlots = (IEnumerable<object>)tempCache["LOOPING_REWARDS"];
		this.loopingCount = loopingSlots.Count();
		
		allBottleButtons = new List<AttendanceSlotScript>();
		
		GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/AttendanceSlot");
		
		for(int i = 0; i < slots.Length; i++) {
			IDictionary<string, object> slotData = null;
			bool isLooping;
			// Example with 3 growing and 4 looping rewards: slots 0-2 use growing entries 0-2,
			// slot 3 uses looping entry 0, and slot 7 uses looping entry (7-3)%4 = 0. Once past
			// the growing slots, loopingCount must be non-zero, or the modulo throws.
			if(i < growingCount) {
				slotData = (IDictionary<string, object>)growingSlots.ElementAt(i);
				isLooping = false;
			} else {
				slotData = (IDictionary<string, object>)loopingSlots.ElementAt((i - growingCount) % loopingCount);
				isLooping = true;
			}
			
			GameObject newbutton = GameObject.Instantiate(prefab);
			newbutton.transform.parent = slots[i].transform;
			newbutton.transform.localPosition = StaticDefinition.Vector3Zero;
			newbutton.transform.localScale = StaticDefinition.Vector3One;
			
			AttendanceSlotScript newScript = newbutton.GetComponent<AttendanceSlotScript>();
			
			// The index is copied on each pass because all closures share a for-loop variable.
			// Without the copy, every slot would report slots.Length.
			int index = i;
			newScript.Initialise(delegate {
				OnClickCurrent(index);
			}, SpecialMath.ToEnum<Bottle>(slotData["Item"]), SpecialMath.ToInt(slotData["Count"],0), isLooping);
			
			allBottleButtons.Add(newScript);
		}
		
		this.infoLabel.SetTextWithRender (Translate.Simple("AttendanceRewardsWindow.Info"));
	}
	
	public override void BeforeWindowIsShown ()
	{
		Title = Translate.Simple ("AttendanceRewardsWindow.Title");
		
		this.RefreshSlotsData();
		if(collect_fx!=null) {
			Destroy(collect_fx);
			collect_fx=null;
		}
		
		AttendanceManager.OnAttendanceWindowOpen ();
		ElementManager.ExecuteIfContains<DailyPanelScript>("DailyPanel",delegate(DailyPanelScript dailyPanelScript) {
			dailyPanelScript.ActivateAs(this.transform,dailyPanelScript.attendanceButton);
		});
	}
	
	private void RefreshSlotsData() {
		int realIndex = AttendanceManager.DailyDay;
		if (AttendanceManager.CollectedToday)
			realIndex--;
		int index = realIndex;
		// Example with 3 growing and 4 looping rewards: realIndex 9 maps to slot 3 + (9-3)%4 = 5.
		// pastTheLimit becomes true from realIndex 7, after one full loop, and then the last slot
		// is also drawn as done.
		if (index >= growingCount) {
			index = growingCount + (index - growingCount) % loopingCount;
		}
		bool pastTheLimit = realIndex >= (growingCount + loopingCount);
		
		// Clears the focus left by the previous refresh before a new slot is chosen.
		if(lastFocusedButton!=null) {
			lastFocusedButton.SetBouncingEnabled (false);
			lastFocusedButton.glow.SetActive(false);
			lastFocusedButton=null;
		}
		
		if(highlight_fx!=null) {
			Destroy(highlight_fx);
			highlight_fx=null;
		}
		
		for (int i = 0; i < allBottleButtons.Count; i++) {
			SpecialMath.SetChildAndParentColor(allBottleButtons[i].transform.parent.gameObject,Color.white);
			if (i == index) {
				if (AttendanceManager.CollectedToday) {
					allBottleButtons[i].SetColliderEnable(false);
					allBottleButtons[i].SetOkIcon(true);
				} else {
					allBottleButtons[i].SetColliderEnable(true);
					allBottleButtons[i].SetOkIcon(false);
					allBottleButtons[i].SetBouncingEnabled(true);
					
					GameObject parent = allBottleButtons[i].transform.parent.gameObject;
					highlight_fx = GameObject.Instantiate(ResourceManager.Load("FxPrefabs/daily_frame_complete")) as GameObject;
					highlight_fx.transform.parent = parent.transform;
					highlight_fx.transform.localPosition = StaticDefinition.Vector3Zero;
				}
				lastFocusedButton = allBottleButtons[i];
				allBottleButtons[i].glow.SetActive(true);
			} else {
				if (i != index)
					allBottleButtons[i].SetColliderEnable(false);
				if (i < index || (pastTheLimit && i == (allBottleButtons.Count - 1))) {
					SpecialMath.SetChildAndParentColor(allBottleButtons[i].transform.parent.gameObject,new Color(0.5f,0.5f,0.5f,1f));
					allBottleButtons[i].SetOkIcon(true);
				} else {
					allBottleButtons[i].SetOkIcon(false);
				}
			}
			allBottleButtons[i].ReapplyColor();
		}
		
		// The tomorrow marker sits on the slot after today's slot, wrapped the same way. It is
		// shown only once today's reward has been collected.
		int snapIndex = realIndex + 1;
		if (snapIndex >= growingCount) {
			snapIndex = growingCount + (snapIndex - growingCount) % loopingCount;
		}
		
		
		if(AttendanceManager.CollectedToday) {
			snapObject.gameObject.SetActive(true);
			snapObject.transform.parent = slots[snapIndex].transform;
			snapObject.transform.localPosition = StaticDefinition.Vector3Zero;
		} else {
			snapObject.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The burst is destroyed after 10 seconds, or earlier by the next click or showing. The server
	/// request uses DailyDay as read before OnClickCollect runs, and the slots are redrawn
	/// afterwards.
	/// </summary>
	private void OnClickCurrent(int index) {
		if(collect_fx!=null) {
			Destroy(collect_fx);
			collect_fx=null;
		}
		
		collect_fx = GameObject.Instantiate(ResourceManager.Load("FxPrefabs/daily_button_boom")) as GameObject;
		collect_fx.transform.parent = slots[index].transform;
		collect_fx.transform.localPosition = new Vector3(0,0,-0.2f);
		collect_fx.transform.localScale = new Vector3(0.2f,0.1f,1);
		Destroy(collect_fx, 10);

		GS_Events.RequestEvent (GS_Events.AttendanceCollect, AttendanceManager.DailyDay);
		AttendanceManager.OnClickCollect ();
		RefreshSlotsData();
	}
}
