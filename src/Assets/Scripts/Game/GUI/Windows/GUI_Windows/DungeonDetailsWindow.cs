/*
 * Shows one hero-dungeon room with its stars, XP, reward slots and entry and blitz controls.
 * Initialize must run first: it loads the reward config and builds the horizontal scroll manager
 * used by UpdateRewards and Update. SetRoom stores the world and room and sets the stars and blitz
 * buttons, then UpdateWindow refreshes the texts, rebuilds the reward slots and scroll limits, and
 * shows or hides the arrows. Entering checks the entry limit and available units. Blitz checks
 * premium and limits, asks for confirmation, then sends one finish-dungeon event per run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonDetailsWindow : MonoBehaviour 
{
	/// <summary>
	/// Gap between reward slots, used both when placing slots and when computing the scroll length;
	/// at zero the slots are spaced by slot width alone.
	/// </summary>
	private const float SPACE_BETWEEN_SLOTS_X = 0f;
	private const int BLITZ_TAX = 1;
	
	public ButtonScript btNext, btPrevious;
	public DesaturingButtonScript enterButton;

	public HeroDungeonTier currentTier;
	public CatlikeCoding.TextBox.TextBox xpCount;
	public TextBoxWidthScript enterLabel, lockedLabel, title, rewardsTxt, chanceToFindTxt;
	public GameObject energyObject;

	public GameObject shaderClippingArea;

	public SpriteRenderer[] stars;

	public ButtonScript blitz1;
	public ButtonScript blitz5;
	public TextBoxWidthScript blitz1label;
	public TextBoxWidthScript blitz5label;

	private ScrollingManagerX scrollManagerX;

	private float scrollHeroLeft;
	private float scrollHeroRight;

	private List<DungeonDetailsRewardSlot> rewardSlots = new List<DungeonDetailsRewardSlot>();
	private int currentRoomNumber = 1;
	private int currentWorldNum = 1;
	private float heroSlotWidth;

	private Dictionary<string, object> rewardsList;
	private IDictionary<string, object> cnfg;
	
	public void Initialize()
	{
		// Holds one entry per room, keyed "Dungeon{world}R{room}", which GetRewardsForCurrentRoom
		// reads, so it must be loaded before UpdateWindow runs.
		cnfg = CacheManager.ReadMisc(MiscCache.REWARDS_DUNGEON);

		enterButton.OnClickMethod = ClickEnterHeroDungeon;
		
		scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);
		
		btNext.OnClickMethod = btNext_Click;
		btPrevious.OnClickMethod = btPrevious_Click;

		// Both blitz buttons share one handler; the flag picks a single run or the maximum number
		// of runs the limiter allows.
		blitz1.OnClickMethod = delegate {
			OnClickBlitz(false);
		};
		blitz5.OnClickMethod = delegate {
			OnClickBlitz(true);
		};
	}


	private void OnClickBlitz(bool isMulti)
	{
		int costMult = 1;
		if (isMulti)
		{
			// costMult becomes the number of runs and multiplies both the premium and the energy
			// cost below.
			costMult = GenericWindowPrefabProperties.Instance.entryLimiter.GetMaxBlitzNumber("HERO_DUNGEON_"+currentWorldNum, 1);
		}
		
		// Example: with a per-run cost of 2 and 5 runs, 10 premium is needed; a player holding 7
		// is told 3 are missing.
		if (GameData.Premium < costMult * BlitzDialog.BLITZ_DUNGEON_COST)
		{
			int missingPremium = costMult * BlitzDialog.BLITZ_DUNGEON_COST - GameData.Premium;
			DialogWindow.AddMessage(Translate.Simple("Blitz.DialogTitle"), Translate.VarMultiline("Dialog.NoPremiumBody",SpecialMath.FormatNumber(missingPremium)), () => 
			                        {
				// The stored action reopens the dungeon selection, reactivates this panel and
				// retries the same blitz with the same flag.
				DialogWindow.LastAction = delegate {
					WindowManager.OpenWindow(WindowType.DUNGEON_SELECT);
					gameObject.SetActive(true);
					OnClickBlitz(isMulti);
				};
				WindowManager.OpenShopAtPremium();
			}, true);
		}
		else if (ElementManager.Get<DungeonSelectWindow>("WindowType." + WindowType.DUNGEON_SELECT).CheckLimiter(costMult, true))
		{
			// The premium icon appears only when the per-run cost is positive; energy per run is
			// the entry cost plus one.
			DialogWindow.AddMessage(Translate.Simple("Blitz.ConfirmTitle"), 
			                        Translate.WithParams("Blitz.ConfirmBody", new object[]{
				(BlitzDialog.BLITZ_DUNGEON_COST > 0 ? SpecialIcons.GetPremium(costMult * BlitzDialog.BLITZ_DUNGEON_COST) : string.Empty), 
				SpecialIcons.GetEnergy(costMult * (1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]))
			}), 										
			                        () => OnBlitzConfirmed(costMult), true);
		} else
		{
			SpeechBubble.ShowHelper();
			SpeechBubble.AddBubble(Translate.Simple("Limit.HeroDungeon"));
			SpeechBubble.HideHelper();
		}
	}

	private void OnBlitzConfirmed(int costMulti)
	{
		int howMany = 1;
		bool isMulti = false;
		
		// A count of 1 stays a single run; a count of 5 gives five runs flagged as multi.
		if(costMulti > 1)
		{
			howMany = costMulti;
			isMulti = true;
		}
		
		LockItem lockItem = GlobalLock.Create();
		lockItem.minimalTime = 0;
		lockItem.showSnake = true;
		
		// IDs of heroes currently on the platform, passed to every finish event.
		List<int> platformUnits = new List<int>();
		
		foreach (KeyValuePair<int, Hero> pair in HeroManager.DictionaryOfHeroes)
		{
			if(pair.Value.IsOnPlatform)
				platformUnits.Add(pair.Key);
		}

		ElementManager.Get<BlitzDialog>("BlitzDialog").ClearIterator();
		
		string roomName = "Dungeon" + currentWorldNum + "R" + currentRoomNumber;

		// Achievement and task progress are added once with the total run count, before any finish
		// event is sent.
		AchievementManager.Find(AchievementStructures.AchievementCondition.DUNGEON_LEVEL).AddProgress(howMany);

		TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK36, howMany);

		// TASK37 only counts when its second parameter names the current world.
		if (TasksManager.ContainsTask(TasksManager.TaskID.TASK37) && int.Parse(TasksManager.GetTaskByID(TasksManager.TaskID.TASK37).parameters[1]) == currentWorldNum)
		{
			TasksManager.IncreaseProgress(TasksManager.TaskID.TASK37, howMany);
		}

		// Same amount as the energy in the confirmation: an entry cost of 4 over 5 runs gives 5 ×
		// 5 = 25.
		LimitManager.IncreaseLimitTasksProgress(costMulti * (1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]));

		for(int i = 1; i <= howMany; ++i)
		{
			// All events share one lock; only the last run gets true as the final flag, and a
			// progress label such as "2/5" is sent only when there is more than one run.
			GS_Events.RequestEvent(GS_Events.FinishDungeon, new object[]{roomName, 0, 0, 3L, platformUnits, 1f, lockItem, new Dictionary<string, object>(), new List<int>(), true, (i == howMany), isMulti, (howMany > 1) ? (i + "/" + howMany) : string.Empty});
		}
		
		GS_Events.RequestEvent(GS_Events.HeroesLoad, new object[]{false});
		AnalyticsManager.LogBattleBlitz(roomName, BlitzDialog.BLITZ_DUNGEON_COST * costMulti, howMany);
	}
	
	public void UpdateWindow()
	{
		title.SetText(Translate.Simple("HeroDungeonWindow.Title"));
		enterLabel.SetText(Translate.Simple("Enter"));
		rewardsTxt.SetText(Translate.Simple("Rewards"));
		
		chanceToFindTxt.SetText(Translate.Simple("DungeonRewardWindow.RewardTitle"));
		
		UpdateRewards();
		
		currentTier.label.SetText(Translate.Simple("HeroDungeonWindow.Tier" + currentWorldNum) + " #" + currentRoomNumber);
		if(currentTier.buttonScript != null)
			currentTier.buttonScript.DestroyScriptAndCollider();
		// The icon index is the world number minus one, so world 1 uses the first graphic and
		// worlds start at 1.
		currentTier.icon.sprite = ElementManager.Get<DungeonWindow>("WindowType." + WindowType.DUNGEON).tiersGraphics[(int)currentWorldNum - 1];
		currentTier.entryCounterTxt.SetText(LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]);
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		// Previous is hidden in room 1. Next is hidden on every eighth room, the last room of a
		// world, and whenever the current room is not completed.
		btPrevious.gameObject.SetActive(!(currentRoomNumber == 1));
		btNext.gameObject.SetActive(!((currentRoomNumber % 8) == 0 || !(DungeonHelper.WasDungeonCompleted("Dungeon" + currentWorldNum + "R" + currentRoomNumber))));
    }

	public void SetRoom(int worldNum, int roomNum)
	{
		currentWorldNum = worldNum;
		currentRoomNumber = roomNum;

		// Stars are indexed across worlds with eight rooms each: world 2 room 3 reads index 11.
		int starState = GameData.GetDungeonStars((worldNum - 1) * 8 + roomNum);

		for (int i = 0; i < 3; i++)
		{
			stars[i].sprite = i < starState ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}
		
		// Blitz is offered only for rooms cleared with all three stars.
		if (starState == 3)
		{
			blitz1label.Text = Translate.WithParams("Blitz.Single", new string[]{string.Empty, SpecialIcons.GetEnergy(1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum])});
			blitz5label.Text = Translate.Simple("Blitz.Multi");
			blitz1.Enable();
			blitz5.Enable();
		} else
		{
			blitz1label.Text = Translate.WithParams("Blitz.Disabled", new string[]{SpecialIcons.GetStar(3)});
			blitz5label.Text = Translate.WithParams("Blitz.Disabled", new string[]{SpecialIcons.GetStar(3)});
			blitz1.Disable();
			blitz5.Disable();
		}
	}
	
	private void ClickEnterHeroDungeon()
	{
		if (ElementManager.Get<DungeonSelectWindow>("WindowType." + WindowType.DUNGEON_SELECT).CheckLimiter(1, false))
		{
			if (UnitManager.Instance.CheckIfCanStartAttack())
			{
				string roomName = "Dungeon" + currentWorldNum + "R" + currentRoomNumber;
				DungeonHelper.RequestEnterDungeonEvent(roomName, "HERO_DUNGEON");
			} else
			{
				DialogWindow.AddMessage(Translate.Simple("NoUnits.Title"), Translate.Simple("NoUnits.Body"), null, false);
			}
		} else
		{
			SpeechBubble.ShowHelper();
			SpeechBubble.AddBubble(Translate.Simple("Limit.HeroDungeon"));
			SpeechBubble.HideHelper();
		}
	}

	private void Update()
	{
		// Slots are repositioned only on frames where the scroll moved.
		if(scrollManagerX.IsScrollChanged)
		{
			SpecialMath.OffscreenDisablerX(rewardSlots.ToArray(), scrollManagerX, heroSlotWidth, SPACE_BETWEEN_SLOTS_X, DisablerActiveDelegate, DisablerPositionDelegate);
		}
	}
	
	private bool DisablerActiveDelegate(DungeonDetailsRewardSlot obj, float axisPos)
	{
		// Moves the slot to the computed x position and keeps its y and z.
		obj.transform.localPosition = new Vector3(axisPos, obj.transform.localPosition.y, obj.transform.localPosition.z);
		
		return true;
	}
	
	private float DisablerPositionDelegate(int count, int iterator, float scrollValue, float sumDist)
	{
		// Slot i sits at the scroll value plus i slot spacings: scroll 1, spacing 2, slot 3 goes
		// to 7.
		return scrollValue + (float)iterator * sumDist;
	}

	private Dictionary<string, object> GetRewardsForCurrentRoom()
	{
		string roomName = "Dungeon" + currentWorldNum + "R" + currentRoomNumber;
		IDictionary<string, object> roomConfig = (IDictionary<string, object>)cnfg[roomName];

		// Also updates the XP label as a side effect of reading the room config.
		xpCount.SetText(SpecialIcons.GetExperience(SpecialMath.ToInt(roomConfig["XP"], 0)));
		xpCount.RenderText();
		
		return (Dictionary<string, object>)roomConfig["Rewards"];
	}
	
	private void UpdateRewards()
	{
		// Old slots are destroyed and the list cleared first, or each refresh would stack a new
		// set over the old one.
		foreach(DungeonDetailsRewardSlot script in rewardSlots)
		{
			Destroy(script.gameObject);
		}
		
		rewardSlots.Clear();
		
		int iterator = 0;
		
		rewardsList = GetRewardsForCurrentRoom();
		
		GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/RewardSlot");
		chanceToFindTxt.gameObject.SetActive(rewardsList.Count > 0);
		
		foreach(KeyValuePair<string, object> pair in rewardsList)
		{
			DungeonDetailsRewardSlot script = Instantiate(prefab).GetComponent<DungeonDetailsRewardSlot>();
			script.transform.parent = transform;
			script.transform.position = new Vector3(scrollManagerX.GetLeftShaderValue + iterator * (SPACE_BETWEEN_SLOTS_X + script.AvatarSize.x), scrollManagerX.GetShaderAreaY, transform.position.z);
			script.SetMaterial(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), "clipX");
			script.SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);

			// The "C_" prefix is stripped from the reward key, the rest is parsed as a HeroType,
			// and the value is used as the count.
			script.Set(SpecialMath.ToEnum<HeroType>(pair.Key.Replace("C_", string.Empty)), SpecialMath.ToInt(pair.Value, 0));
			
			rewardSlots.Add(script);
			
			iterator++;
		}
		
		// A room is locked until the previous room is completed; room 1 is never locked this way.
		if (currentRoomNumber != 1 && !DungeonHelper.WasDungeonCompleted("Dungeon" + currentWorldNum + "R" + (currentRoomNumber -1)))
		{
			enterButton.Disable();
			energyObject.SetActive(false);
			enterLabel.gameObject.SetActive(false);
			lockedLabel.gameObject.SetActive(true);
			
		} else 
		{
			enterButton.Enable();
			enterLabel.gameObject.SetActive(true);
			lockedLabel.gameObject.SetActive(false);
			energyObject.SetActive(true);
		}
		
		float surfaceLength = 0;

		if(rewardsList.Count > 0)
		{
			// Slot width minus 0.3 drives both the scroll limits and the spacing in Update; with
			// no rewards it keeps its previous value.
			heroSlotWidth = rewardSlots[0].AvatarSize.x - 0.3f;
			surfaceLength = heroSlotWidth * rewardsList.Count + SPACE_BETWEEN_SLOTS_X * (rewardsList.Count - 1);
		}

		// Example: area width 6 at x 0, slot width 1, 4 slots gives a surface of 4, left = -4 + 3
		// + 0.5 = -0.5 and right = -3 + 0.5 = -2.5.
		scrollHeroLeft = -surfaceLength + scrollManagerX.GetShaderAreaWidth / 2f + heroSlotWidth / 2f + scrollManagerX.GetShaderAreaX;
		scrollHeroRight = -scrollManagerX.GetShaderAreaWidth / 2f + heroSlotWidth / 2f + scrollManagerX.GetShaderAreaX;

		// When the slots are narrower than the area, the left limit moves by the unused width:
		// -0.5 - 2 = -2.5 equals the right limit, so the row cannot scroll.
		if (surfaceLength < scrollManagerX.GetShaderAreaWidth)
		{
			scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft - (scrollManagerX.GetShaderAreaWidth - surfaceLength);
		} else
		{
			scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft;
		}

		scrollManagerX.SetSoftScrollLimitRight = scrollHeroRight;
		// Each refresh resets the scroll to the right soft limit.
		scrollManagerX.SetScrollToSoftLimitRight();
	}

	private void btPrevious_Click()
	{
		// No bounds check is made here; UpdateButtons hides the arrows that would leave the
		// allowed range.
		SetRoom(currentWorldNum, currentRoomNumber - 1);
		UpdateWindow();
	}
	
	private void btNext_Click()
	{
		SetRoom(currentWorldNum, currentRoomNumber + 1);
   		UpdateWindow();
	}
}
