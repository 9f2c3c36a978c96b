/*
 * Builds and runs an animated preview of one unit skin in a skin-selection list. Prepare sets the
 * label, spawns the unit model under unitFeetPosition with the skin's material, copies that
 * material to the miniature, shows the lock icons and wires the select button. Update then turns
 * the model through ROTATATION_SEQUENCE and moves to the next entry of STATE_SEQUENCE after each
 * full turn. Select and Unselect toggle the glows and the button, and Select reports back through
 * the callback. Clear destroys the model and stops Update, so Prepare must run again before the
 * preview animates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnitStyleScript : MonoBehaviour
{
	public TextBoxWidthScript skinName;
	public ButtonScript selectButton;
	
	public GameObject platformGlow;
	public GameObject frameGlow;
	public GameObject buttonGlow;
	
	public GameObject okIcon;
	public GameObject notOkIcon;
	
	public SpriteRenderer miniatureRenderer;
	public Transform unitFeetPosition;
	
	/// <summary>
	/// A skinID of "000" is treated as the default skin: no suffix on the label key, the default
	/// material, and always unlocked.
	/// </summary>
	public string skinID;
	
	public bool IsUnlocked { get; set; }
	public Unit.UnitType UnitType { get; set; }

	/// <summary>
	/// Fractional position in ROTATATION_SEQUENCE; the integer part picks the facing direction.
	/// </summary>
	private float rotationIndex;
	private int stateIndex;

	private static readonly AUnitsAnimation.Direction[] ROTATATION_SEQUENCE = new AUnitsAnimation.Direction[] {
		AUnitsAnimation.Direction.Front,
		AUnitsAnimation.Direction.FrontRight,
		AUnitsAnimation.Direction.Front,
		AUnitsAnimation.Direction.FrontLeft
	};
	private static readonly AUnitsAnimation.State[] STATE_SEQUENCE = new AUnitsAnimation.State[] {
		AUnitsAnimation.State.Idle,
		AUnitsAnimation.State.Move,
		AUnitsAnimation.State.Attack
	};

	private GameObject unit;
	private AUnitsAnimation anim;

	private bool canAnimate;

	/// <summary>
	/// Supplied by Prepare; Select calls it without a null check, so Select must not run before
	/// Prepare.
	/// </summary>
	private UnitStyleDialogScript.StyleSelectionDelegate onBecomeSelected;

	public void Prepare(Unit.UnitType unitType, int offset, UnitStyleDialogScript.StyleSelectionDelegate onBecomeSelected)
	{
		this.onBecomeSelected = onBecomeSelected;
		UnitType = unitType;
		// set label
		bool isDefault = skinID == "000";
		// For a default skin the key is "UnitSkin." plus the upper-case type; for others the
		// skinID is appended to it.
		skinName.SetText(Translate.Simple("UnitSkin." + unitType.ToString().ToUpper() + (isDefault ? string.Empty : skinID)));
		// animate unit
		unit = Instantiate(ResourceManager.GetResource("Unit/" + unitType.ToString().ToLower()));
		unit.transform.parent = unitFeetPosition;
		unit.transform.localPosition = Vector3.zero;
		anim = unit.transform.GetComponentInChildren<AUnitsAnimation>();
		anim.LocalStart();
		Material mat;
		if(isDefault)
			mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		else
			mat = Resources.Load<Material>("Material/UnitColorScheme/" + unitType.ToString().ToUpper() + skinID);
		anim.GetComponent<Renderer>().sharedMaterial = mat;
		anim.CurrentAnimationState = AUnitsAnimation.State.Idle;
		anim.CurrentAnimationDirection = AUnitsAnimation.Direction.Front;
		// miniature
		miniatureRenderer.sprite = CommonReferences.FindMiniature(unitType.ToEnum<CommonReferences.EAvatar>());
		miniatureRenderer.sharedMaterial = mat;
		// set animation variables
		rotationIndex = offset * 0.1f;
		stateIndex = 0;
		canAnimate = true;
		// check for lock
		string skin = unitType.ToString().ToUpper() + skinID;
		// A skin missing from BoughtUnitSkins counts as locked, just like one stored as false.
		if(isDefault || (GameData.BoughtUnitSkins.ContainsKey(skin) && GameData.BoughtUnitSkins[skin]))
		{
			okIcon.SetActive(true);
			notOkIcon.SetActive(false);
			IsUnlocked = true;
		}
		else
		{
			okIcon.SetActive(false);
			notOkIcon.SetActive(true);
			IsUnlocked = false;
		}
		// Button
		selectButton.OnClickMethod = Select;
	}
	public void Select()
	{
		platformGlow.SetActive(true);
		frameGlow.SetActive(true);
		buttonGlow.SetActive(true);
		selectButton.Disable();
		onBecomeSelected(this);
	}
	public void Unselect()
	{
		platformGlow.SetActive(false);
		frameGlow.SetActive(false);
		buttonGlow.SetActive(false);
		selectButton.Enable();
	}
	public void Clear()
	{
		Destroy(unit);
		unit = null;
		anim = null;
		miniatureRenderer.sprite = null;
		canAnimate = false;
	}
	private void Update()
	{
		if(canAnimate)
		{
			// At 0.33 per second each direction lasts about 3 seconds, so one pass over the four
			// directions takes about 12 seconds.
			rotationIndex += Time.deltaTime * 0.33f;
			if(rotationIndex >= ROTATATION_SEQUENCE.Length)
			{
				// Subtracting the length instead of resetting to zero keeps the overshoot, so the
				// timing does not drift; for example, 4.02 becomes 0.02.
				rotationIndex -= ROTATATION_SEQUENCE.Length;
				stateIndex++;
				if(stateIndex >= STATE_SEQUENCE.Length)
					stateIndex = 0;
				// The state changes only when a pass wraps, so each state plays for one full
				// Front, FrontRight, Front, FrontLeft cycle: Idle, then Move, then Attack, then
				// back to Idle.
				anim.CurrentAnimationState = STATE_SEQUENCE[stateIndex];
			}
			// The cast truncates, so 2.7 selects index 2 (Front).
			anim.CurrentAnimationDirection = ROTATATION_SEQUENCE[(int)rotationIndex];
			anim.Animate();
		}
	}
}
