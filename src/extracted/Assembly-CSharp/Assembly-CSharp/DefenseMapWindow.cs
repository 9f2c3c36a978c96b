/*
 * World-map version of the defense level details, driven by a selected map object rather than a
 * world and index. SetLevel stores the map object and derives the 1-based world from its absolute
 * level at eight levels per world. It then sets stars and blitz buttons and calls UpdateWindow
 * itself. Rewards go into a GUIWrapPanel that lays them out, and previous/next follow the map
 * object's prevDef/nextDef links and scroll the map camera. Blitz follows the same premium,
 * limiter and confirmation flow as the other window. Closing the window hides the entry limiter
 * and clears the map object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class DefenseMapWindow : GenericWindow
{
	private const Int32 BLITZ_TAX = 1;
	public ButtonScript btNext;
	public ButtonScript btPrevious;
	public GUIWrapPanel rewards;
	public DesaturingButtonScript enterButton;
	public TextBoxWidthScript roomName;
	public TextBoxWidthScript enterLabel;
	public TextBoxWidthScript lockedLabel;
	public TextBoxWidthScript energyCounterTxt;
	public TextBoxWidthScript rewardsTxt;
	public TextBoxWidthScript chanceToFindTxt;
	public SpriteRenderer worldIcon;
	public GameObject energyObject;
	public SpriteRenderer[] stars;
    public ButtonScript blitz1;
    public ButtonScript blitz5;
    public TextBoxWidthScript blitz1Label;
    public TextBoxWidthScript blitz5Label;
	private Int32 worldNumber;
	private DefenseConfig defenceConfig;
	private List<BottleButtonReferenceScript> rewardsObjects;
	/// <summary>
	/// Source of the absolute level and of the neighbour links; it is null after OnWindowClose.
	/// </summary>
	private DefenseMapObjectScript currMapObj;

	/// <summary>
	/// Wires the handlers and creates the reward list that UpdateRewards empties and fills.
	/// </summary>
	public override void OnWindowManagerStart()
	{
		enterLabel.SetText(Translate.Simple("Enter"));
		rewardsTxt.SetText(Translate.Simple("Rewards"));
		chanceToFindTxt.SetText(Translate.Simple("ChanceToFind"));
		enterButton.OnClickMethod = ClickEnter;
		btNext.OnClickMethod = btNext_Click;
		btPrevious.OnClickMethod = btPrevious_Click;
        blitz1.OnClickMethod = delegate { OnClickBlitz(false); };
        blitz5.OnClickMethod = delegate { OnClickBlitz(true); };
		rewardsObjects = new List<BottleButtonReferenceScript>();
	}

    /// <summary>
    /// The entry limiter shown here is hidden again in OnWindowClose.
    /// </summary>
    public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("Defense");
		EntryLimiter.Show("DEFENSE", true);
    }

    private void OnClickBlitz(Boolean isMulti)
    {
        Int32 costMult = 1;
        if(isMulti)
        {
            costMult = GenericWindowPrefabProperties.Instance.entryLimiter.GetMaxBlitzNumber("DEFENSE_W" + worldNumber, 1);
        }

        if (GameData.Premium < costMult * BlitzDialog.BLITZ_DEFENSE_COST)
        {
            // Captured now because OnWindowClose sets currMapObj to null; the retry restores it
            // with SetLevel before reopening the window and blitzing again.
            var temp2 = currMapObj;
            var defaultVal = costMult * BlitzDialog.BLITZ_DEFENSE_COST - GameData.Premium;
            DialogWindow.AddMessage(Translate.Simple("Blitz.DialogTitle"),
                Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(defaultVal)),
                () =>
                {
                    DialogWindow.LastAction = () =>
                    {
                        SetLevel(temp2);
                        WindowManager.OpenWindow(WindowType.MAP_DEFENSE, true);
                        OnClickBlitz(isMulti);
                    };
                    WindowManager.OpenShopAtPremium();
                }, true);
        }
        else if (GenericWindowPrefabProperties.Instance.entryLimiter.AllowEntryMulti("DEFENSE_W" + worldNumber, costMult, BLITZ_TAX))
        {
            // The premium part shows only for a positive blitz cost; energy is costMult*(tax+entry
            // cost).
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
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("Limit.Defense"));
            SpeechBubble.HideHelper();
        }
    }

    /// <summary>
    /// repetitions starts at BLITZ_TAX, which is 1, so a single blitz runs once without a reward
    /// summary; a multi blitz runs costMulti times.
    /// </summary>
    private void OnBlitzConfirmed(Int32 costMulti)
    {
        Int32 repetitions = BLITZ_TAX;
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

        List<Int32> list = new List<Int32>();
        foreach (KeyValuePair<int, Hero> current in HeroManager.DictionaryOfHeroes)
        {
            if (current.Value.IsOnPlatform == true)
            {
                list.Add(current.Key);
            }
        }
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK34, 1, 0, null, true);

        if (TasksManager.ContainsTask(TasksManager.TaskID.TASK35))
        {
            TasksManager.AbstractTask taskByID = TasksManager.GetTaskByID(TasksManager.TaskID.TASK35);
            Int32 worldInTask = int.Parse(taskByID.parameters[1]) - 1;
            // worldNumber is 1-based, so it is shifted down to match the task's parameter minus
            // one.
            if (worldInTask == worldNumber - 1)
            {
                TasksManager.IncreaseProgress(TasksManager.TaskID.TASK35, 1, 0, true, null, true);
            }
        }

        LimitManager.IncreaseLimitTasksProgress(costMulti * (BLITZ_TAX + LimitManager.entryCost["DEFENSE_W" + worldNumber]));

        for(Int32 i = 1; i <= repetitions; i++)
        {
            // Each request uses the map object's absolute level; only the last carries the final
            // flag, and the "i/n" label appears only for several runs.
            GS_Events.RequestEvent(GS_Events.DefenseBlitz, (Int32)currMapObj.level, lockItem, list, (i == repetitions), showReward, (repetitions > 1 ? i + "/" + repetitions : string.Empty));
        }
        GS_Events.RequestEvent(GS_Events.HeroesLoad, false);

        AnalyticsManager.LogBattleBlitz("DEFENSE_" + (Int32)currMapObj.level, BlitzDialog.BLITZ_DEFENSE_COST * costMulti, repetitions);
    }

    /// <summary>
    /// Event refreshes of the panel are locked while old bottles are destroyed and new ones added,
    /// then it is refreshed once at the end.
    /// </summary>
    void UpdateRewards()
	{
		rewards.LockRefreshFromEvents = true;
		// Level 11, for example, loads "DEFENSE_11".
		defenceConfig = DefenseConfig.Load(SpecialMath.ToEnum<DefenseManager.DEFENSE_LEVEL>("DEFENSE_" + (Int32)currMapObj.level));
		if(defenceConfig.minXP != defenceConfig.maxXP)
		{
			// Experience appears as a min - max range, or as a single value when both are equal.
			rewardsTxt.SetText(Translate.WithParams("DefenseMapWindow.Rewards", SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.minXP)) + " - " + SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.maxXP))));
		}
		else
		{
			rewardsTxt.SetText(Translate.WithParams("DefenseMapWindow.Rewards", SpecialIcons.GetExperience(SpecialMath.ToInt(defenceConfig.maxXP))));
		}
		UpdateWorldIcon();
		energyCounterTxt.SetText(LimitManager.entryCost["DEFENSE_W" + worldNumber.ToString()].ToString());

		foreach(BottleButtonReferenceScript bottleScript in rewardsObjects)
		{
			Destroy(bottleScript.gameObject);
		}
		rewardsObjects.Clear();

		GameObject slotObject = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		chanceToFindTxt.gameObject.SetActive(defenceConfig.possibleRewards.Count > 0);
		for(Int32 i = 0; i < defenceConfig.possibleRewards.Count; i++)
		{
			GameObject instance = Instantiate(slotObject) as GameObject;
			BottleButtonScript script = instance.GetComponent<BottleButtonReferenceScript>().childScript;
			Transform trans = instance.transform;
			// Parenting comes before setting the local scale and position, so those are relative
			// to the panel, which lays the slots out on Refresh.
			trans.parent = rewards.transform;
			trans.localScale = StaticDefinition.Vector3One;
			trans.localPosition = StaticDefinition.Vector3Zero;
			script.Initialize();
			script.SetBottle(defenceConfig.possibleRewards[i], 666);
			// Removing the script and collider makes each bottle display-only.
			script.DestroyScriptAndCollider();
			script.stackText.gameObject.SetActive(false);
			rewardsObjects.Add(instance.GetComponent<BottleButtonReferenceScript>());
		}
		rewards.LockRefreshFromEvents = false;
		rewards.Refresh();
	}

	/// <summary>
	/// worldNumber = (level-1)/8+1, so level 8 gives 1 and level 9 gives 2. Blitz opens only at
	/// three stars, and UpdateWindow runs at the end.
	/// </summary>
	public void SetLevel(DefenseMapObjectScript mapObj)
	{
		currMapObj = mapObj;
		worldNumber = (Int32)(currMapObj.level - 1) / 8 + 1;
		Int32 starsInResult = GameData.GetDefenseStars((Int32)currMapObj.level);

		for(Int32 i = 0; i < 3; i++)
		{
			stars[i].sprite = i < starsInResult ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}

        if (starsInResult == 3)
        {
            // The single-blitz label shows 1 + entry cost, the same as BLITZ_TAX + entry cost.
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
		UpdateWindow();
	}

	void ClickEnter()
	{
		// Does nothing if the level is not yet unlocked.
		if((Int32)currMapObj.level <= GameData.UnlockedDefenseLevels)
		{
			if(GenericWindowPrefabProperties.Instance.entryLimiter.AllowEntry("DEFENSE_W" + worldNumber, 0))
			{
				DefenseManager.RunDefenseMode(currMapObj.level);
			}
			else
			{
				SpeechBubble.ShowHelper();
				SpeechBubble.AddBubble(Translate.Simple("Limit.Defense"));
				SpeechBubble.HideHelper();
			}
		}
	}

	void btPrevious_Click()
	{
		// SetLevel replaces currMapObj, so the camera scrolls to the new neighbour. UpdateButtons
		// hides this button when prevDef is null.
		SetLevel(currMapObj.prevDef);
		ElementManager.Get<WorldMapCameraScript>("WorldMapCamera").ScrollCameraToPosition(currMapObj.transform.position, false);
	}

	void btNext_Click()
	{
		SetLevel(currMapObj.nextDef);
		ElementManager.Get<WorldMapCameraScript>("WorldMapCamera").ScrollCameraToPosition(currMapObj.transform.position, false);
	}

	public void UpdateWindow()
	{
		UpdateRewards();
		UpdateButtons();

		if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(enterButton.gameObject, ArrowManager.ParentType.WINDOW, 0.6f, 0f, -90f, 2f, -0.5f);
		}
	}

	void UpdateButtons()
	{
		btPrevious.gameObject.SetActive(currMapObj.prevDef != null);
		// Next needs both the following level to be unlocked and a linked next object.
		if((Int32)currMapObj.level + 1 <= GameData.UnlockedDefenseLevels && currMapObj.nextDef != null)
		{
			btNext.gameObject.SetActive(true);
		}
		else
		{
			btNext.gameObject.SetActive(false);
		}
	}

	void UpdateWorldIcon()
	{
		// Index within the world is (level-1)%8+1, so level 11 shows 3; the icon array is 0-based,
		// hence worldNumber-1.
		roomName.SetText(Translate.Simple("Defense.World" + worldNumber) + " " + ((Int32)(currMapObj.level - 1) % 8 + 1).ToString());
		worldIcon.sprite = ElementManager.Get<DefenseWorldsWindow>("WindowType." + WindowType.DEFENSE_WORLDS).worldIcons[worldNumber - 1];
	}

	public override void OnWindowClose()
	{
		EntryLimiter.Hide();
		currMapObj = null;
	}
}
