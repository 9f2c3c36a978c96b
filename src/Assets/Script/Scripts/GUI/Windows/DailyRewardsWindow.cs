/*
 * Builds and runs the daily rewards window in Village gameplay: 32 reward buttons laid out three
 * per row inside a container moved by ScrollingManagerY, a preview bottle slot and a collect
 * button. OnWindowManagerStart creates all of these, OnGameLoadCompleted fills each button from
 * DailyRewardsConfig, and BeforeWindowIsShown refreshes the taken and locked states and selects a
 * day. The state comes from GameData.DailyReward (current day index), DailyTaken and DailyLeft.
 * When DailyTaken is set and DailyReward is 0, the last button counts as collected. Collect
 * advances GameData and reselects; ShowCollectFX later plays bursts on the button that Collect
 * remembered.
 */
using SmartLocalization;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class DailyRewardsWindow : GenericWindow
{
	/// <summary>
	/// Column is i % 3 and row is i / 3. The same divisor turns a day into a row for
	/// auto-scrolling.
	/// </summary>
	private const int ITEMS_PER_ROW = 3;

	[HideInInspector]
	public DailyRewardButtonScript[] dailyRewards;
	private DailyRewardButtonScript selectedReward;              //The selected reward button-script

	//The status console
	public ButtonScript collectButton;
	public TextBox collectLabel;
	public TextBox premiumReward;

	//The little battle investor
	public GameObject bottlePos;            //The position in the scene from which the hero slot will take all the propertyes
	private BottleButtonScript bottleReward;

	//The scrolling stuff
	public GameObject shaderClippingArea;               //The transform that carry all the infos of the shader simulated scrollview

	//Use a Scrolling Manager to manage scrolling
	private ScrollingManagerY scrollManagerY;       //The scrolling manager

	//The container (for the layout)
	private GameObject container;                   //The container GameObject, iside which there will be all the deck slot buttons

	//Vertical data
	private float buttonHeight;

	//Related to scale
	public Vector3 baseScale;           //The base scale for the Component Transform's Scale property of the deck slot button
	public Vector3 targetScale;         //In deck expanding state, the deck slot scale is going to increase, and it's going to be resetted

	//The space between each button
	public float SPACE_BETWEEN_SLOTS_X;       //The space bewteen the horizontal slots
	public float SPACE_BETWEEN_SLOTS_Y;       //The space bewteen the vertical slots

	//The position from which the container is gonna start spawning (percentage from the left part of the shader simulated scrollview to the total shader simulated scrollview)
	public float containerPosX;     //The percentage [0.0, 1.0] of the shader simulated area X size from which rendering the prefab in scene the deck buttons

	/// <summary>
	/// Added twice to the container height and subtracted from the scroll value in Update.
	/// </summary>
	public float BONUS_SPACE;

	/// <summary>
	/// The actual make the offset button works
	/// </summary>
	float topScroll;

	/// <summary>
	/// Lets RefreshRewardsButtons recompute the taken and locked states once, until Collect clears
	/// it. SetFX still runs on every call.
	/// </summary>
	bool refreshed;
	GameObject collectFX;
	/// <summary>
	/// Burst effects from ShowCollectFX, kept so OnWindowClose can remove any still alive.
	/// </summary>
	List<GameObject> onCollectFX;
	/// <summary>
	/// Set by Collect and cleared by ShowCollectFX after use.
	/// </summary>
	DailyRewardButtonScript itemToShowFX;

	public override void OnWindowManagerStart()
	{
		if (Main.gameplayType == GameplayType.Village)
		{
			//Setup Scrolling Manager
			scrollManagerY = new ScrollingManagerY(shaderClippingArea, this.gameObject);

			//Fill the container with childrens 
			container = new GameObject("Container");
			container.transform.parent = transform;
			container.transform.localPosition = StaticDefinition.Vector3Zero;

			// A fixed count of 32 buttons. Every layout, wrap and clamp calculation below uses
			// dailyRewards.Length.
			dailyRewards = new DailyRewardButtonScript[32];
			GameObject buttonPrefab = Resources.Load<GameObject>("GUI/Prefabs/DailyRewardButton");
			// The prefab's collider must be a BoxCollider2D; its size is used as the button
			// footprint.
			Vector2 buttonSize = ((BoxCollider2D)buttonPrefab.GetComponent<Collider2D>()).size;
			for (int i = 0; i < dailyRewards.Length; i++)
			{

				dailyRewards[i] = Object.Instantiate(buttonPrefab).GetComponentInChildren<DailyRewardButtonScript>();

				dailyRewards[i].transform.parent = container.transform;
				dailyRewards[i].transform.localPosition = StaticDefinition.Vector3Zero;
				// x is the left edge of the shader area + half a button + column * (width + gap
				// X). y drops by row * (height + gap Y). Example: i = 4 gives column 1, row 1.
				dailyRewards[i].transform.position = new Vector3(scrollManagerY.GetShaderAreaX - scrollManagerY.GetShaderAreaWidth / 2f + buttonSize.x / 2 + (buttonSize.x + SPACE_BETWEEN_SLOTS_X) * (i % ITEMS_PER_ROW), dailyRewards[i].transform.position.y - (i / ITEMS_PER_ROW) * (buttonSize.y + SPACE_BETWEEN_SLOTS_Y), dailyRewards[i].transform.position.z);

				dailyRewards[i].transform.localScale = baseScale;
				dailyRewards[i].id = i;
				dailyRewards[i].ManualStart(Translate.WithParams("DailyReward.Day", i + 1));
			}
			float containerSpace = 0;
			if (dailyRewards.Length > 0)
			{
				// 32 / 3 = 10.67, rounded up to 11 rows, so containerSpace = 11h + 10 gaps + 2 *
				// BONUS_SPACE.
				int rows = Mathf.CeilToInt(dailyRewards.Length / (float)ITEMS_PER_ROW);
				buttonHeight = buttonSize.y;
				containerSpace = buttonHeight * rows + SPACE_BETWEEN_SLOTS_Y * (rows - 1) + BONUS_SPACE * 2;
			}
			else
			{
				buttonHeight = 0;
			}

			// The scroll value that puts the first row's centre half a button below the top of the
			// clipping area. SelectReward also uses it as the base for auto-scrolling.
			topScroll = scrollManagerY.GetShaderAreaHeight / 2 - buttonHeight / 2 + scrollManagerY.GetShaderAreaY;
			scrollManagerY.SetSoftScrollLimitTop = topScroll;
			// The bottom limit moves the top limit down by the container height, so the last row
			// can be scrolled into view.
			scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2 + containerSpace - buttonHeight / 2 + scrollManagerY.GetShaderAreaY;

			foreach (var item in dailyRewards)
			{
				item.SetShaderStyle("clipY");
			}

			collectButton.OnClickMethod = () => 
			{
				Collect();
			};

			GameObject bottlePrefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
			GameObject bottleParent = Object.Instantiate(bottlePrefab) as GameObject;
			bottleReward = bottleParent.GetComponent<BottleButtonReferenceScript>().childScript;
			bottleReward.parentSlot = bottleParent;
			//Setup parent
			bottleParent.transform.parent = transform;
			bottleParent.transform.position = bottlePos.transform.position;
			bottleParent.transform.localScale = bottlePos.transform.localScale;

			//Disable the hero styles
			bottleReward.Disable(Color.white);
			bottleReward.SetColliderEnable(false);

			// bottlePos only supplies position and scale; it is destroyed once they are copied.
			Destroy(bottlePos);

			container.transform.localPosition = new Vector3(containerPosX, 0f, 0f);
			onCollectFX = new List<GameObject>();
		}
	}

	/// <summary>
	/// Reads the day before CollectDailyReward, so the arrow cleanup and scale reset act on the
	/// button that was current when collecting.
	/// </summary>
	public void Collect(bool firstCall = true)
	{
		itemToShowFX = selectedReward;

		// Clearing the flag makes RefreshRewardsButtons recompute taken and locked states after
		// GameData changes.
		refreshed = false;

		int day = GameData.DailyReward;
		GameData.CollectDailyReward(firstCall);

		RefreshRewardsButtons();
		
		//Clean-up
		GameObject.Destroy(dailyRewards[day].gameObject.GetComponent<TutorialArrowAnimation>());
		dailyRewards[day].transform.localScale = baseScale;
		// If the day is now taken, the day just collected stays selected; otherwise the new
		// current day is selected. autoSelect scrolls to it.
		SelectReward(dailyRewards[GameData.DailyTaken ? day : GameData.DailyReward], true);
		SoundManager.PlaySound(SoundName.DAILY_COLLECT);
	}

	public void ShowCollectFX()
	{
		DestroyFX(collectFX);
		// Works on the button remembered by the last Collect; its looping fx is replaced by a
		// one-shot burst.
		DestroyFX(itemToShowFX.fx);

		GameObject fx1 = Object.Instantiate(ResourceManager.GetResource("FxPrefabs/daily_button_boom")) as GameObject;
		fx1.transform.parent = collectButton.transform;
		fx1.transform.localPosition = new Vector3(0, 0, -1.4F);

		// Each burst destroys itself after 5 seconds. It is also listed so closing the window
		// removes it sooner.
		Object.Destroy(fx1, 5f);
		onCollectFX.Add(fx1);

		GameObject fx2 = Object.Instantiate(ResourceManager.GetResource("FxPrefabs/daily_frame_boom")) as GameObject;
		fx2.transform.parent = itemToShowFX.gameObject.transform;
		fx2.transform.localPosition = new Vector3(0, 0, -0.15F);

		Object.Destroy(fx2, 5f);
		onCollectFX.Add(fx2);

		itemToShowFX = null;
	}

	public override void OnGameLoadCompleted()
	{
		for (int i = 0; i < dailyRewards.Length; i++)
		{
			// Day i reads entry i of the config's rewards, so the config needs at least 32
			// entries.
			var rewards = DailyRewardsConfig.Load().rewards[i].rewardList;
			dailyRewards[i].Initialize(rewards);
		}
	}

	#region REWARDS BUTTONS
	void RefreshRewardsButtons()
	{
		if (!refreshed)
		{
			int currentReward = GameData.DailyReward;
			bool isTheLastThatHasBeenAssigned = false;
			if (GameData.DailyTaken && currentReward == 0)          //Ultimo bottone giorno 31
			{
				// Wrap case: index 31 becomes the current day, and it is also marked taken below.
				currentReward = dailyRewards.Length - 1;
				isTheLastThatHasBeenAssigned = true;
			}

			for (int i = 0; i < dailyRewards.Length; i++)
			{
				// Example: DailyReward 5, not taken, marks buttons 0 to 4 taken. The wrap case
				// marks all 32.
				dailyRewards[i].SetTaken(i < currentReward || (i == currentReward && isTheLastThatHasBeenAssigned));
			}
			//desaturation shader must be set on all the reward buttons that still are to be reached
			if (GameData.DailyLeft + GameData.DailyReward < dailyRewards.Length && !isTheLastThatHasBeenAssigned)
			{
				// Desaturates the days beyond those still reachable. Example: DailyReward 5 and
				// DailyLeft 3 desaturate buttons 8 to 31.
				for (int i = GameData.DailyLeft + GameData.DailyReward; i < dailyRewards.Length; i++)
				{
					dailyRewards[i].gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
				}
			}
			refreshed = true;

			//Setup arrow
			if (!GameData.DailyTaken)
			{
				// The pulsing arrow sits only on an uncollected current day; Collect removes it.
				var arrow = dailyRewards[GameData.DailyReward].gameObject.AddComponent<TutorialArrowAnimation>() as TutorialArrowAnimation;
				arrow.targetScale = targetScale;
				arrow.duration = 0.7f;
			}
		}
		SetFX();
	}

	void SetFX()
	{
		if (!GameData.DailyTaken || GameData.DailyReward != 0)//means that you still have to take something and it's not the last day
		{
			int rewardsLeft = GameData.DailyLeft + GameData.DailyReward;

			// Clamped to 32. Example: DailyReward 5 and DailyLeft 3 put the available effect on
			// buttons 6 and 7.
			if (rewardsLeft >= dailyRewards.Length) rewardsLeft = dailyRewards.Length;
			for (int i = GameData.DailyReward + 1; i < rewardsLeft; i++)
			{
				dailyRewards[i].AddAvailableFX();
			}
		}
		if (!GameData.DailyTaken)
		{
			// Destroys any available effect first, because AddCompleteFX does not check for an
			// existing one.
			DestroyFX(dailyRewards[GameData.DailyReward].fx);
			dailyRewards[GameData.DailyReward].AddCompleteFX();
		}
	}
	#endregion

	void Update()
	{
		if (scrollManagerY.IsScrollChanged)
		{
			// The container follows the scroll value, shifted up by BONUS_SPACE.
			container.transform.localPosition = new Vector3(container.transform.localPosition.x, scrollManagerY.Scroll - BONUS_SPACE, container.transform.localPosition.z);
		}
		if (scrollManagerY.IsClickBanChanged)
		{
			foreach (var item in dailyRewards)
			{
				item.IsClickAllowed = scrollManagerY.IsClickAllowed;
			}
		}
	}

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("DailyRewardsWindow.Title");

		RefreshRewardsButtons();

		int reward = GameData.DailyReward;
		if (GameData.DailyTaken)
		{
			// Once today is taken, the previous day is shown instead. Day 0 wraps to index 31.
			reward--;
			if (reward < 0) reward = dailyRewards.Length - 1;
		}
		SelectReward(dailyRewards[reward]);

		// Pushes the scroll area into every clipping material used by the buttons, text and
		// particles, so they clip to the current view.
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_Y);

		ElementManager.ExecuteIfContains<DailyPanelScript>("DailyPanel", (dailyPanelScript) => { dailyPanelScript.ActivateAs(transform, dailyPanelScript.dailyButton); });
	}

	#region Slot selection
	/// <summary>
	/// Moves the highlight to reward. The collect button is enabled only for the current, untaken
	/// day. The reward label and preview bottle are rebuilt, and with autoSelect the view scrolls
	/// toward the current day's row.
	/// </summary>
	public void SelectReward(DailyRewardButtonScript reward, bool autoSelect = true)
	{
		int currentReward = GameData.DailyReward;
		bool isTheLastThatHasBeenAssigned = false;
		if (GameData.DailyTaken && currentReward == 0)           //Ultimo bottone giorno 31
		{
			currentReward = dailyRewards.Length - 1;
			isTheLastThatHasBeenAssigned = true;
		}

		if (selectedReward != null)
		{
			selectedReward.Select(false);
		}
		selectedReward = reward;
		selectedReward.Select(true);
		if (selectedReward.id != currentReward || GameData.DailyTaken)
		{
			if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK24) ArrowManager.HideArrow(false);
			collectButton.Disable(Color.white);
			collectButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		}
		else
		{
			if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK24) ArrowManager.ShowArrow(collectButton.gameObject, ArrowManager.ParentType.WINDOW, -1.2f, 0f, 90f, 1.4f, -0.5f);
			collectButton.Enable();
			collectButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		}

		StringBuilder label = new StringBuilder();
		var rewards = DailyRewardsConfig.Load().rewards[selectedReward.id].rewardList;
		List<DailyRewardConfig> alreadyPresent = new List<DailyRewardConfig>();
		// Repeated entries are listed once. Premium amounts end with a line break; trophy amounts
		// do not.
		foreach (var item in rewards)
		{
			if (!alreadyPresent.Contains(item))
			{
				alreadyPresent.Add(item);
			}
		}
		for (int i = 0; i < alreadyPresent.Count; i++)
		{
			DailyRewardConfig item = alreadyPresent[i];
			switch (item.rewardType)
			{
				case DAILY_REWARDS.PREMIUM:       //Premium currency
					label.Append(item.ValueToInt());
					label.AppendLine("<symbols>$</>");
					break;
				case DAILY_REWARDS.TROPHIES:      //Trophies
					label.Append(item.ValueToInt().ToString());
					label.Append("<symbols>C</>");
					break;
				case DAILY_REWARDS.HERO:        //Unit rarity (HERO/BOTTLE)
				case DAILY_REWARDS.BOTTLE:
					var units = item.ValueToEnum<Bottle>();
					// The preview uses the count that the button computed in Initialize.
					bottleReward.SetBottle(units, selectedReward.StackSize);

					bottleReward.Disable(Color.white);
					break;
				default:
					throw new UnityException("Add new daily reward type here!");
			}
		}

		// Days from the current one onward read Collect; earlier days, and all days in the wrap
		// case, read Collected.
		if (selectedReward.id >= currentReward && !isTheLastThatHasBeenAssigned)
		{
			collectLabel.SetText(Translate.Simple("DailyRewardsWindow.Collect"));
		}
		else
		{
			collectLabel.SetText(Translate.Simple("DailyRewardsWindow.Collected"));
		}
		collectLabel.RenderText();
		premiumReward.SetText(label.ToString());
		premiumReward.RenderText();

		if (autoSelect)
		{
			// Example: DailyReward 10 gives row 3, then 2, so scroll = topScroll + 2h +
			// BONUS_SPACE/2 + 2 gaps. Rows 0 to 1 go to the top and rows 9 or more to the bottom;
			// the wrap case uses 32 / 3 = 10.
			int rowIndex = (isTheLastThatHasBeenAssigned ? dailyRewards.Length : GameData.DailyReward) / ITEMS_PER_ROW;
			if (rowIndex >= 2)
			{
				if (rowIndex < 9)
				{
					rowIndex--;
					scrollManagerY.Scroll = topScroll + rowIndex * buttonHeight + BONUS_SPACE / 2 + SPACE_BETWEEN_SLOTS_Y * rowIndex;
				}
				else
				{
					scrollManagerY.SetScrollToSoftLimitBot();
				}
			}
			else
			{
				scrollManagerY.SetScrollToSoftLimitTop();
			}
			// Stops any leftover scroll momentum, so the view stays at the position just set.
			scrollManagerY.ResetForce();
		}

		//Setup collectButton FX
		DestroyFX(collectFX);
		// The glow on the collect button exists only while it can be pressed; the previous glow is
		// always removed first.
		if (!collectButton.IsDisabled)
		{
			collectFX = Object.Instantiate(ResourceManager.GetResource("FxPrefabs/daily_button_complete")) as GameObject;
			collectFX.transform.parent = collectButton.transform;
			collectFX.transform.localPosition = new Vector3(0, 0, -1.4F);
		}
	}
	#endregion

	void DestroyFX(GameObject fx)
	{
		if (fx != null) Destroy(fx);
	}

	public override void OnWindowClose()
	{
		// Removes bursts that are still alive, then all looping effects. The next SetFX recreates
		// them.
		for (int i = 0; i < onCollectFX.Count; i++)		//Destroy old Collect FX
		{
			DestroyFX(onCollectFX[i]);
		}
		onCollectFX.Clear();
		//Destroy current FX
		DestroyFX(collectFX);
		foreach (var item in dailyRewards)
		{
			DestroyFX(item.fx);
		}

		// While TASK24 is the selected task, the guide arrow moves back to the rewards-opening
		// button.
		if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK24)
		{
			ArrowManager.ShowArrow(ElementManager.Get("OpenRewardsButton").GetGameObject, ArrowManager.ParentType.NONE, -0.65F, -0.4f, 135, 1.25f, -0.5f);
		}
		else if (TasksManager.ContainsTask(TasksManager.TaskID.TASK24) && TasksManager.GetTaskByID(TasksManager.TaskID.TASK24).status == TasksManager.TaskState.DONE)
			TasksManager.ShowTutorialArrowOnTaskButton();
	}

	public bool CompareSelectedReward(DailyRewardButtonScript itemToCompare)
	{
		return selectedReward == itemToCompare;
    }
}
