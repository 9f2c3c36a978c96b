/*
 * Shows one defense level, chosen by world and by its index inside that world. It shows the
 * level's stars, experience range and energy cost, and a strip of possible reward bottles that
 * scrolls sideways, along with enter and blitz buttons. Initialize must run first, because it
 * creates scrollManagerX and rewardsObjects, which every later method uses. SetLevel then stores
 * the level and the world's start offset, and UpdateWindow redraws shaders, rewards and
 * navigation; the previous and next buttons repeat that pair. The absolute level used for configs,
 * entry and blitz requests is always worldStart + currentLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefenseDetailsWindow : MonoBehaviour
{
	/// <summary>
	/// Negative gap, so neighbouring reward slots overlap by 0.2 units; the same value drives both
	/// slot placement and the total strip width.
	/// </summary>
	private const Single SPACE_BETWEEN_SLOTS_X = -0.2f;
	private const Single SPACE_BETWEEN_SLOTS = 0.2f;
	private const Single SCALE = 0.83f;
	/// <summary>
	/// Extra energy each blitz costs on top of the world's entry cost; with an entry cost of 4, one
	/// blitz costs 5 energy.
	/// </summary>
	private const Int32 BLITZ_TAX = 1;
	public ButtonScript btNext;
	public ButtonScript btPrevious;
	public DesaturingButtonScript enterButton;
	public TextBoxWidthScript roomName;
	public TextBoxWidthScript enterLabel;
	public TextBoxWidthScript lockedLabel;
	public TextBoxWidthScript energyCounterTxt;
	public TextBoxWidthScript xpCountTxt;
	public TextBoxWidthScript title;
	public TextBoxWidthScript rewardsTxt;
	public TextBoxWidthScript chanceToFindTxt;
	public GameObject energyObject;
	public GameObject shaderClippingArea;
	public SpriteRenderer worldIcon;
	public SpriteRenderer[] stars;
	public ButtonScript blitz1;
	public ButtonScript blitz5;
	public TextBoxWidthScript blitz1Label;
	public TextBoxWidthScript blitz5Label;
	/// <summary>
	/// World enum taken from DefenseWindow.SelectedWorld and used only to index the world icon,
	/// unlike worldNumber, which builds the "DEFENSE_W" limiter and cost keys.
	/// </summary>
	private DefenseWindow.DEFENSE_WORLD worldNum;
	private Material spriteClipMat;
	private ScrollingManagerX scrollManagerX;
	private Single scrollHeroLeft;
	private Single scrollHeroRight;
	private Single slotWidth;
	private Int32 currentLevel;
	/// <summary>
	/// Offset added to currentLevel to get the absolute level number, read from DefenseWindow in
	/// SetLevel.
	/// </summary>
	private Int32 worldStart;
	private Int32 worldNumber;
	private DefenseWindow.DEFENSE_WORLD currentWorld;
	private DefenseConfig defenceConfig;
	/// <summary>
	/// Reward slots this window instantiates; they are destroyed and rebuilt on every UpdateRewards
	/// so that old bottles never pile up.
	/// </summary>
	private List<BottleButtonReferenceScript> rewardsObjects;
	private Material currentMaterial;
	private readonly Vector3 bottleScale = new Vector3(0.8f, 0.8f, 1f);

	/// <summary>
	/// Wires the button handlers and builds the scroll manager over the clipping area; UpdateWindow
	/// and Update dereference what is created here.
	/// </summary>
	public void Initialize()
	{
		enterButton.OnClickMethod = ClickEnter;
		scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);
		currentMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		rewardsObjects = new List<BottleButtonReferenceScript>();
		title.SetText(Translate.Simple("Defense"));
		enterLabel.SetText(Translate.Simple("Enter"));
		rewardsTxt.SetText(Translate.Simple("Rewards"));
		chanceToFindTxt.SetText(Translate.Simple("ChanceToFind"));
		btNext.OnClickMethod = btNext_Click;
		btPrevious.OnClickMethod = btPrevious_Click;
		// The single blitz always costs one run, while the multi button asks the limiter for a
		// count in OnClickBlitz.
		blitz1.OnClickMethod = delegate { OnClickBlitz(false); };
		blitz5.OnClickMethod = delegate { OnClickBlitz(true); };
	}

	/// <summary>
	/// Three outcomes, checked in order. Too little premium opens a dialog that leads to the shop;
	/// if the limiter allows costMult entries plus the tax, a confirmation appears; otherwise a
	/// limit speech bubble is shown.
	/// </summary>
	private void OnClickBlitz(Boolean isMulti)
	{
		Int32 costMult = 1;
		if(isMulti)
		{
			// This count becomes both the cost multiplier and, after confirmation, the number of
			// blitz requests sent.
			costMult = GenericWindowPrefabProperties.Instance.entryLimiter.GetMaxBlitzNumber("DEFENSE_W" + worldNumber, 1);
		}

		// Example: costMult 5 and a blitz cost of 2 need 10 premium; holding 7 gives
		// missingPremium 3 in the dialog.
		if (GameData.Premium < costMult * BlitzDialog.BLITZ_DEFENSE_COST)
		{
			var missingPremium = costMult * BlitzDialog.BLITZ_DEFENSE_COST - GameData.Premium;
			DialogWindow.AddMessage(Translate.Simple("Blitz.DialogTitle"),
				Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(missingPremium)),
				() =>
				{
					// Stored before the shop opens. The follow-up reopens the defense window,
					// reactivates this object and retries with the same isMulti, so costMult is
					// computed again.
					DialogWindow.LastAction = () =>
					{
						WindowManager.OpenWindow(WindowType.DEFENSE, true);
						gameObject.SetActive(true);
						OnClickBlitz(isMulti);
					};
					WindowManager.OpenShopAtPremium();
				}, true);
		}
		else if (GenericWindowPrefabProperties.Instance.entryLimiter.AllowEntryMulti("DEFENSE_W" + worldNumber, costMult, BLITZ_TAX))
		{
			// The premium part is shown only when the blitz cost is above zero. Energy is
			// costMult*(tax+entry cost), for example 5*(1+4)=25.
			DialogWindow.AddMessage(Translate.Simple("Blitz.ConfirmTitle"),
				Translate.WithParams("Blitz.ConfirmBody",
					BlitzDialog.BLITZ_DEFENSE_COST > 0 ? SpecialIcons.GetPremium(costMult * BlitzDialog.BLITZ_DEFENSE_COST) : string.Empty,
					SpecialIcons.GetEnergy(costMult * (BLITZ_TAX + LimitManager.entryCost["DEFENSE_W" + worldNumber.ToString()]))
					),
				() =>
				{
					OnBlitzConfirmed(costMult);
				}, true);
		}
		else
		{
			// The helper is shown, given the bubble, then hidden, as in ClickEnter.
			SpeechBubble.ShowHelper();
			SpeechBubble.AddBubble(Translate.Simple("Limit.Defense"));
			SpeechBubble.HideHelper();
		}
	}

	/// <summary>
	/// With costMulti 1 there is one request and no reward summary; above 1, costMulti requests run
	/// with showReward set. All requests share one lock item.
	/// </summary>
	private void OnBlitzConfirmed(Int32 costMulti)
	{
		Int32 repetitions = 1;
		Boolean showReward = false;
		if(costMulti > 1)
		{
			repetitions = costMulti;
			showReward = true;
		}

		LockItem lockItem = GlobalLock.Create();
		lockItem.minimalTime = 0f;
		lockItem.showSnake = true;
		lockItem.text = string.Empty;

		// Keys of heroes currently on the platform, sent with every blitz request as the team.
		List<Int32> list = new List<Int32>();
		foreach (KeyValuePair<int, Hero> current in HeroManager.DictionaryOfHeroes)
		{
			if (current.Value.IsOnPlatform)
			{
				list.Add(current.Key);
			}
		}
		// Counted once per confirmation, whatever the number of repetitions.
		TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK34, 1, 0, null, true);

		if (TasksManager.ContainsTask(TasksManager.TaskID.TASK35))
		{
			TasksManager.AbstractTask taskByID = TasksManager.GetTaskByID(TasksManager.TaskID.TASK35);
			// The task parameter is a 1-based world number, and worldStart/8 assumes eight levels
			// per world; worldStart 16 gives 2, which matches a parameter of "3".
			Int32 worldInTask = int.Parse(taskByID.parameters[1]) - 1;
			if (worldInTask == worldStart / 8)
			{
				TasksManager.IncreaseProgress(TasksManager.TaskID.TASK35, 1, 0, true, null, true);
			}
		}

		// Energy spent uses the same formula as the confirmation text, costMulti*(tax+entry cost).
		LimitManager.IncreaseLimitTasksProgress(costMulti * (BLITZ_TAX + LimitManager.entryCost["DEFENSE_W" + worldNumber.ToString()]));

		for(Int32 i = 1; i <= repetitions; i++)
		{
			// Only the last request has the final flag (i == repetitions), and the progress label
			// such as "2/5" appears only when there is more than one run.
			GS_Events.RequestEvent(GS_Events.DefenseBlitz, worldStart + currentLevel, lockItem, list, (i == repetitions), showReward, (repetitions > 1 ? i + "/" + repetitions : string.Empty));
		}
		GS_Events.RequestEvent(GS_Events.HeroesLoad, false);

		// Logged under the absolute level, with the total premium spent.
		AnalyticsManager.LogBattleBlitz("DEFENSE_" + (worldStart + currentLevel), BlitzDialog.BLITZ_DEFENSE_COST * costMulti, repetitions);
	}

	/// <summary>
	/// Loads the config for the absolute level, then writes the experience text and energy cost. It
	/// rebuilds the bottle strip starting at the clipping area's left edge and recomputes the
	/// scroll limits.
	/// </summary>
	void UpdateRewards()
	{
		// For example, worldStart 8 and currentLevel 3 parse "DEFENSE_11".
		defenceConfig = DefenseConfig.Load(SpecialMath.ToEnum<DefenseManager.DEFENSE_LEVEL>("DEFENSE_" + (worldStart + currentLevel)));
		if(defenceConfig.minXP != defenceConfig.maxXP)
		{
			xpCountTxt.SetText(SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.minXP)) + " - " + SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.maxXP)));
		}
		else
		{
			xpCountTxt.SetText(SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.maxXP)));
		}
		UpdateWorldIcon();
		energyCounterTxt.SetText(LimitManager.entryCost["DEFENSE_W" + worldNumber.ToString()].ToString());

		foreach(BottleButtonReferenceScript bottleScript in rewardsObjects)
		{
			Destroy(bottleScript.gameObject);
		}
		rewardsObjects.Clear();

		GameObject slotObject = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		// Slot width comes from the prefab's sprite bounds and is kept for the offscreen
		// repositioning in Update.
		slotWidth = slotObject.GetComponent<SpriteRenderer>().bounds.size.x;
		chanceToFindTxt.gameObject.SetActive(defenceConfig.possibleRewards.Count > 0);
		for(Int32 i = 0; i < defenceConfig.possibleRewards.Count; i++)
		{
			GameObject instance = Instantiate<GameObject>(slotObject);
			BottleButtonScript script = instance.GetComponent<BottleButtonReferenceScript>().childScript;
			instance.transform.localScale = bottleScale;
			// x = left + i*(slotWidth-0.2); with width 1.0 the slots sit at left, left+0.8 and
			// left+1.6. z sits just in front of the window.
			instance.transform.position = new Vector3(scrollManagerX.GetLeftShaderValue + i * (SPACE_BETWEEN_SLOTS_X + slotWidth), scrollManagerX.GetShaderAreaY, transform.position.z - 0.1f);
			instance.transform.parent = transform;
			// The clipX style and, further down, the clip material make the bottles cut off at the
			// shader area.
			script.style = "<clipX>";
			script.bottleName.style = "clipx";
			script.Initialize();
			script.SetBottle(defenceConfig.possibleRewards[i], 666);
			// Removing the script and collider makes each bottle display-only.
			script.DestroyScriptAndCollider();
			script.stackText.gameObject.SetActive(false);
			rewardsObjects.Add(instance.GetComponent<BottleButtonReferenceScript>());
			SpecialMath.SetChildAndParentMaterials(instance, currentMaterial);
		}

		Single totalWidth = 0f;
		if(defenceConfig.possibleRewards.Count > 0)
		{
			// For example, 3 slots of width 1.0 give 3*1.0 + (-0.2)*2 = 2.6.
			totalWidth = slotWidth * defenceConfig.possibleRewards.Count + SPACE_BETWEEN_SLOTS_X * (defenceConfig.possibleRewards.Count - 1);
		}
		scrollHeroLeft = -totalWidth + scrollManagerX.GetShaderAreaWidth / 2f + slotWidth / 2f + scrollManagerX.GetShaderAreaX;
		scrollHeroRight = -scrollManagerX.GetShaderAreaWidth / 2f + slotWidth / 2f + scrollManagerX.GetShaderAreaX;
		// If the strip is narrower than the area, the left limit becomes
		// scrollHeroLeft-(W-totalWidth) = -W/2+slotWidth/2+X, which equals scrollHeroRight, so the
		// strip cannot scroll.
		if(totalWidth >= scrollManagerX.GetShaderAreaWidth)
		{
			scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft;
		}
		else
		{
			scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft - (scrollManagerX.GetShaderAreaWidth - totalWidth);
		}
		scrollManagerX.SetSoftScrollLimitRight = scrollHeroRight;
		// Starts scrolled to the right limit.
		scrollManagerX.SetScrollToSoftLimitRight();
	}

	/// <summary>
	/// Updates state, stars and the blitz buttons only; the caller must run UpdateWindow afterwards
	/// to redraw rewards and navigation.
	/// </summary>
	public void SetLevel(Int32 level, DefenseWindow.DEFENSE_WORLD t_World)
	{
		currentLevel = level;
		currentWorld = t_World;
		worldStart = ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE).GetWorldStartLevel();
		worldNumber = ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE).GetWorldNum();
		// Stars are looked up at level + world enum*8; world enum 1 with level 3 reads level 11.
		Int32 starsInResult = GameData.GetDefenseStars(level + (Int32)t_World * 8);

		for(Int32 i = 0; i < 3; i++)
		{
			stars[i].sprite = i < starsInResult ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}

		// Blitz is unlocked only at full three stars; anything less disables both buttons and
		// shows a three-star hint.
		if (starsInResult == 3)
		{
			// The single-blitz label shows 1 + entry cost, the same amount as BLITZ_TAX + entry
			// cost.
			blitz1Label.Text = Translate.WithParams("Blitz.Single", string.Empty, SpecialIcons.GetEnergy(1 + LimitManager.entryCost["DEFENSE_W" + worldNumber.ToString()]));
			blitz5Label.Text = Translate.Simple("Blitz.Multi");
			blitz1.Enable(Color.white);
			blitz5.Enable(Color.white);
		}
		else
		{
			blitz1Label.Text = Translate.WithParams("Blitz.Disabled", SpecialIcons.GetStar(3));
			blitz5Label.Text = Translate.WithParams("Blitz.Disabled", SpecialIcons.GetStar(3));
			blitz1.Disable(Color.white);
			blitz5.Disable(Color.white);
		}
	}

	/// <summary>
	/// Does nothing unless the absolute level is unlocked; then it either starts defense mode or
	/// shows the limit bubble.
	/// </summary>
	void ClickEnter()
	{
		if(currentLevel + worldStart <= GameData.UnlockedDefenseLevels)
		{
			if(GenericWindowPrefabProperties.Instance.entryLimiter.AllowEntry("DEFENSE_W" + worldNumber, 0))
			{
				DefenseManager.RunDefenseMode((DefenseManager.DEFENSE_LEVEL)(currentLevel + worldStart));
			}
			else
			{
				SpeechBubble.ShowHelper();
				SpeechBubble.AddBubble(Translate.Simple("Limit.Defense"));
				SpeechBubble.HideHelper();
			}
		}
	}

	/// <summary>
	/// Has no lower-bound check of its own and relies on UpdateButtons hiding this button at level
	/// 1.
	/// </summary>
	void btPrevious_Click()
	{
		SetLevel(currentLevel - 1, currentWorld);
		UpdateWindow();
	}

	void btNext_Click()
	{
		SetLevel(currentLevel + 1, currentWorld);
		UpdateWindow();
	}

	public void UpdateWindow()
	{
		UpdateShadres();
		UpdateRewards();
		UpdateButtons();

		if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(enterButton.gameObject, ArrowManager.ParentType.WINDOW, 0.6f, 0f, -90f, 2f, -0.5f);
		}
	}

	void UpdateShadres()
	{
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
	}

	/// <summary>
	/// Next is shown only if the following absolute level is unlocked and currentLevel is not a
	/// multiple of 8. Level 8, the last of a world, hides it.
	/// </summary>
	void UpdateButtons()
	{
		btPrevious.gameObject.SetActive(currentLevel != 1);
		if(currentLevel + 1 + DefenseWindow.GetWorldStartLevel(currentWorld) <= GameData.UnlockedDefenseLevels)
		{
			btNext.gameObject.SetActive(currentLevel % 8 != 0);
		}
		else
		{
			btNext.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Room name is the translated world name plus the level index within the world; the icon is
	/// indexed by the selected world enum.
	/// </summary>
	void UpdateWorldIcon()
	{
		DefenseWindow defenseWindow = ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE);
		worldNum = defenseWindow.SelectedWorld;
		roomName.SetText(Translate.Simple("Defense.World" + worldNumber) + " " + currentLevel.ToString());
		worldIcon.sprite = ElementManager.Get<DefenseWorldsWindow>("WindowType." + WindowType.DEFENSE_WORLDS).worldIcons[(Int32)worldNum];
	}

	void Update()
	{
		// Repositioning runs only on frames where the scroll has changed.
		if(scrollManagerX.IsScrollChanged)
		{
			SpecialMath.OffscreenDisablerX<BottleButtonReferenceScript>(rewardsObjects.ToArray(), scrollManagerX, slotWidth, SPACE_BETWEEN_SLOTS_X, DisablerActiveDelegate, DisablerPositionDelegate);
		}
	}

	/// <summary>
	/// Moves a slot to the given x and keeps its y and z; always returns true.
	/// </summary>
	private Boolean DisablerActiveDelegate(BottleButtonReferenceScript obj, Single axisPos)
	{
		obj.transform.localPosition = new Vector3(axisPos, obj.transform.localPosition.y, obj.transform.localPosition.z);
		return true;
	}

	/// <summary>
	/// Slot position is the scroll value plus iterator steps; with scroll 2 and sumDist 0.8,
	/// iterator 2 gives 3.6.
	/// </summary>
	private Single DisablerPositionDelegate(Int32 count, Int32 iterator, Single scrollValue, Single sumDist)
	{
		return scrollValue + iterator * sumDist;
	}
}
