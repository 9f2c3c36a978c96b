/*
 * Shows one day's reward slot: ManualStart builds a bottle slot as a child of this button, turns
 * off that slot's own collider and styles, and sends clicks to the daily window's SelectReward
 * unless this button is already selected there. Initialize counts repeated entries in the day's
 * reward list and passes the bottle and its count to the slot. Select, SetTaken, IsClickAllowed
 * and the FX methods change the look afterwards. ManualStart must run first, because they all use
 * bottle or initScale.
 */
using UnityEngine;

public class DailyRewardButtonScript : ButtonScript
{
	[HideInInspector]
	public BottleButtonScript bottle;
	public GameObject taken;
	[HideInInspector]
	public int id;

	/// <summary>
	/// Count of the bottle or hero reward found by Initialize; stays 0 when the day has none.
	/// </summary>
	int stackSize;
	string bottleName;

	Vector3 initScale;
	/// <summary>
	/// Current looping effect. AddAvailableFX creates one only while this is null, but
	/// AddCompleteFX replaces it without destroying the old one, so the window destroys it first.
	/// </summary>
	public GameObject fx;

	public int StackSize
	{
		get { return stackSize; }
	}

	public string BottleName
	{
		get { return bottleName; }
	}

	public Sprite GetIcon
	{
		get { return bottle.bottleIcon.sprite; }
	}

	public void ManualStart(string customBottleName)
	{
		//Load the Bottle UI prefab
		GameObject bottlePrefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		GameObject bottleParent = Object.Instantiate(bottlePrefab) as GameObject;
		// The prefab root holds a reference script that points at the child BottleButtonScript
		// doing the drawing.
		bottle = bottleParent.GetComponent<BottleButtonReferenceScript>().childScript;
		bottle.overrideBottleText = customBottleName;
		bottle.parentSlot = bottleParent;
		bottle.stackText.gameObject.SetActive(false);

		//Setup parent
		bottleParent.transform.parent = transform;
		bottleParent.transform.position = transform.position;
		bottleParent.transform.localScale = StaticDefinition.Vector3One;

		//Disable the bottle styles
		bottle.Disable(Color.white);
		bottle.style = "<clipY>";

		//Setup dynamic materials
		bottleParent.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		bottle.SetColliderEnable(false);

		// Taken before any Select call changes the scale, so Select(false) can return to this
		// value.
		initScale = transform.localScale;

		//Setup the bottle inner click delegate
		OnClickMethod = () =>
		{
			var window = ElementManager.Get<DailyRewardsWindow>("WindowType." + WindowType.DAILY.ToString());
			// Passing false for autoSelect means a manual click selects the day without moving the
			// scroll.
			if (!window.CompareSelectedReward(this)) window.SelectReward(this, false);
		};
	}

	/// <summary>
	/// Repeats are found with List.Contains, i.e. DailyRewardConfig equality. Example: [A, A, B]
	/// gives alreadyPresent [A, B] and count [2, 1].
	/// </summary>
	public void Initialize(DailyRewardConfig[] allRewards)
	{
		var alreadyPresent = new System.Collections.Generic.List<DailyRewardConfig>();
		var count = new System.Collections.Generic.List<int>();

		foreach (var item in allRewards)
		{
			if (!alreadyPresent.Contains(item))
			{
				alreadyPresent.Add(item);
				count.Add(1);
			}
			else
			{
				count[alreadyPresent.IndexOf(item)]++;
			}
		}

		for (int i = 0; i < alreadyPresent.Count; i++)
		{
			var item = alreadyPresent[i];
			// Premium and trophy rewards change nothing here. If a day lists several bottle or
			// hero rewards, the last one sets bottleName and stackSize.
			switch (item.rewardType)
			{
				case DAILY_REWARDS.PREMIUM:       //Premium currency
					break;
				case DAILY_REWARDS.TROPHIES:      //Trophies
					break;
				case DAILY_REWARDS.HERO:        //Unit rarity (HERO/BOTTLE)
				case DAILY_REWARDS.BOTTLE:
					var units = item.ValueToEnum<Bottle>();
					bottleName = BottleManager.GetBottleName(units);
					stackSize = count[i];

					bottle.SetBottle(units, stackSize);
					break;
				default:
					throw new UnityEngine.UnityException("Add new daily reward type here!");
			}
		}
	}

	public void Select(bool value)
	{
		if (value)
		{
			// Each call multiplies the current x and y by 1.1 (1 becomes 1.1) and sets z to 1;
			// Select(false) puts back initScale instead of dividing.
			transform.localScale = new Vector3(transform.localScale.x * 1.1f, transform.localScale.y * 1.1f, 1f);
			GlowScript.CreateGlow(bottle.parentSlot.gameObject, GlowScript.GLOW_TYPE.SLOT, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		}
		else
		{
			transform.localScale = initScale;
			GlowScript.DeleteGlow(bottle.parentSlot.gameObject);
		}
	}

	public void SetShaderStyle(string nameStyle)
	{
		bottle.bottleName.style = nameStyle;
	}

	public void SetTaken(bool isTaken)
	{
		if (isTaken)
		{
			// Tints the whole hierarchy grey, then lets the bottle recompute its overlay and
			// restyle its name with a text tag.
			gameObject.SetChildAndParentColor(new Color(0.5f, 0.5f, 0.5f, 1f));
			bottle.RefreshOverlayColor();
			bottle.bottleName.SetText("<grayy>" + bottle.overrideBottleText);
		}
		else
		{
			gameObject.SetChildAndParentColor(Color.white);
			bottle.RefreshOverlayColor();
			bottle.bottleName.SetText("<clipY>" + bottle.overrideBottleText);
		}
		taken.SetActive(isTaken);
		// Resets the marker's renderer to white after the hierarchy-wide tint set above.
		taken.GetComponent<SpriteRenderer>().color = Color.white;
	}

	public bool IsClickAllowed
	{
		set
		{
			if (value)
			{
				isDisabled = false;
				UpdateScale(false);
			}
			else
			{
				// Clears the pressed state and rescales before marking the button disabled.
				isDown = false;
				UpdateScale(false);
				isDisabled = true;
			}
		}
	}

	public void AddCompleteFX()
	{
		// Always creates a new instance and does not check an existing fx.
		fx = Object.Instantiate(ResourceManager.GetResource("FxPrefabs/daily_frame_complete")) as GameObject;
		fx.transform.parent = transform;
		fx.transform.localPosition = new Vector3(0, 0, -0.15F);
	}

	public void AddAvailableFX()
	{
		if (fx == null)
		{
			fx = Object.Instantiate(ResourceManager.GetResource("FxPrefabs/daily_to_get")) as GameObject;
			fx.transform.parent = transform;
			fx.transform.localPosition = new Vector3(0, 0, -0.15F);
		}
	}
}
