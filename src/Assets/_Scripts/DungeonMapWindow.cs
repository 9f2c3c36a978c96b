	/*
	 * Runs a window for one hero dungeon room chosen on the world map. It shows the room's stars,
	 * its reward slots, its tier and entry cost, and buttons to enter the room, step to the next
	 * or previous room, or blitz it. SetLevel is the entry point: it stores the map object, reads
	 * the world and room numbers from its level id, sets the stars and blitz buttons, and then
	 * calls UpdateWindow to rebuild the rewards and navigation. The rewards config is read once in
	 * OnWindowManagerStart into cnfg and looked up by level id. OnWindowClose clears currMapObj,
	 * so SetLevel must run before any method that reads it.
	 */
	using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonMapWindow : GenericWindow 
{
    /// <summary>
    /// Extra charge passed to the entry limiter for each blitz run. Energy shown for one run is 1
    /// plus the world's entry cost.
    /// </summary>
    private const int BLITZ_TAX = 1;
    
	public ButtonScript btNext;
    public ButtonScript btPrevious;

	public GUIWrapPanel rewards;
    public DesaturingButtonScript enterButton;

	public HeroDungeonTier currentTier;
    
    public TextBoxWidthScript enterLabel;
    public TextBoxWidthScript lockedLabel;
    public TextBoxWidthScript rewardsTxt;
    public TextBoxWidthScript chanceToFindTxt;
    
    public GameObject energyObject;
    public SpriteRenderer[] stars;

    public ButtonScript blitz1;
    public ButtonScript blitz5;

    public TextBoxWidthScript blitz1label;
    public TextBoxWidthScript blitz5label;

    private Dictionary<string, object> rewardsList;
    private IDictionary<string, object> cnfg;
    private DungeonMapObjectScript currMapObj;
    private List<DungeonDetailsRewardSlot> rewardSlots = new List<DungeonDetailsRewardSlot>();
    /// <summary>
    /// Both numbers start at 1 and are overwritten by SetLevel from the room's level id.
    /// </summary>
    private int currentRoomNumber = 1;
    private int currentWorldNum = 1;
    
    public override void OnWindowManagerStart() 
	{
        cnfg = CacheManager.ReadMisc(MiscCache.REWARDS_DUNGEON);

        enterButton.OnClickMethod = ClickEnterHeroDungeon;

		btNext.OnClickMethod = btNext_Click;
		btPrevious.OnClickMethod = btPrevious_Click;
        blitz1.OnClickMethod = ()=>OnClickBlitz(false);
        blitz5.OnClickMethod = ()=>OnClickBlitz(true);

        enterLabel.SetText(Translate.Simple("Enter"));
	}

    #region BLITZ
    /// <summary>
    /// A single blitz costs one unit. A multi blitz multiplies the cost by the limiter's maximum
    /// run count. For example, with 5 runs and a unit cost of 10, it needs 50 premium, and having
    /// 30 reports 20 missing.
    /// </summary>
    void OnClickBlitz(bool isMulti)
    {        
        int costMult = 1;

        if(isMulti)
            costMult = GenericWindowPrefabProperties.Instance.entryLimiter.GetMaxBlitzNumber("HERO_DUNGEON_" + currentWorldNum, BLITZ_TAX);

        if(GameData.Premium < costMult*BlitzDialog.BLITZ_DUNGEON_COST)
        {
            // OnWindowClose nulls currMapObj when the shop opens, so the room is kept in a local
            // copy. The deferred action can then reopen this window on the same room and retry the
            // blitz.
            var currObjTMP = currMapObj;
            var missingPremium = costMult*BlitzDialog.BLITZ_DUNGEON_COST - GameData.Premium;
            
            DialogWindow.AddMessage(Translate.Simple("Blitz.DialogTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.FormatNumber()), ()=>
            {
                DialogWindow.LastAction = ()=>
                {
                    SetLevel(currObjTMP);
                    WindowManager.OpenWindow(WindowType.MAP_DUNGEON, true);
                    OnClickBlitz(isMulti);
                };

                WindowManager.OpenShopAtPremium();
            }, true);    
        }
        else if (CheckLimiter(costMult, true))
        {
            // The premium icon is left out when the blitz cost is zero. Energy is costMult times
            // (1 + entry cost), so 5 runs at an entry cost of 6 shows 35.
            DialogWindow.AddMessage(Translate.Simple("Blitz.ConfirmTitle"), Translate.WithParams("Blitz.ConfirmBody", new object[]
            {
                BlitzDialog.BLITZ_DUNGEON_COST > 0 ? SpecialIcons.GetPremium(costMult*BlitzDialog.BLITZ_DUNGEON_COST) : string.Empty,
                SpecialIcons.GetEnergy(costMult*(1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]))
            }), () =>
            {
                OnBlitzConfirmed(costMult);
            }, true);
        }
        else
        {
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("Limit.HeroDungeon"));
            SpeechBubble.HideHelper();
        }
    }

    public bool CheckLimiter(int times = 1, bool blitz = false)
    {
        // Blitz entries add BLITZ_TAX per entry to the limiter check. Normal entries add nothing.
        return EntryLimiter.AllowEntryMulti("HERO_DUNGEON_" + currentWorldNum, times, blitz ? BLITZ_TAX : 0);
    }

	/// <summary>
	/// A costMulti of 1 is a single run. Anything higher runs that many times and flags the batch
	/// as multi.
	/// </summary>
	private void OnBlitzConfirmed(int costMulti)
    {
        int blitzCount = 1;
        bool isBlitzMulti = false;     
           
        if(costMulti > 1)
        {
            blitzCount = costMulti;
            isBlitzMulti = true;
        }     

        var globalLock = GlobalLock.Create();
        globalLock.minimalTime = 0;
        globalLock.showSnake = true;
        // Ids of heroes currently on the platform are collected once and passed to every
        // FinishDungeon request.
        List<int> soldierToReviveAfterBattle = new List<int>();
        
        foreach(var _hero in HeroManager.DictionaryOfHeroes)
        {
            if(_hero.Value.IsOnPlatform)
                soldierToReviveAfterBattle.Add(_hero.Key);
        }

        // The blitz dialog's iterator is reset before the new batch of events is queued.
        ElementManager.Get<BlitzDialog>("BlitzDialog").ClearIterator();
        var dungeonID = "Dungeon" + currentWorldNum + "R" + currentRoomNumber;
        AchievementManager.Find(AchievementStructures.AchievementCondition.DUNGEON_LEVEL).AddProgress(blitzCount);
        for(int t = 0; t < blitzCount; ++t)
            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK36);
        // TASK37 counts only when its second parameter, parsed as an int, equals the current
        // world.
        if(TasksManager.ContainsTask(TasksManager.TaskID.TASK37) && int.Parse(TasksManager.GetTaskByID(TasksManager.TaskID.TASK37).parameters[1]) == currentWorldNum)
            TasksManager.IncreaseProgress(TasksManager.TaskID.TASK37, blitzCount, 0, true, null, true);
        // Limit tasks advance by the total energy spent, which uses the same formula as the
        // confirm dialog.
        LimitManager.IncreaseLimitTasksProgress(costMulti*(1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]));

        // Only the last request gets the final flag. In a multi batch each request carries a label
        // such as "2/5", and a single run carries an empty one.
        for(int i = 1; i <= blitzCount; ++i)
            GS_Events.RequestEvent(GS_Events.FinishDungeon, dungeonID, 0, 0, 3L, soldierToReviveAfterBattle, 1f, globalLock, new Dictionary<string, object>(), new List<int>(), true, i==blitzCount, isBlitzMulti, blitzCount > 1 ? i + "/" + blitzCount : string.Empty);

        // Heroes are reloaded after all finish requests are queued.
        GS_Events.RequestEvent(GS_Events.HeroesLoad, false);
        AnalyticsManager.LogBattleBlitz(dungeonID, BlitzDialog.BLITZ_DUNGEON_COST*costMulti, blitzCount);
    }
    #endregion

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("HeroDungeonWindow.Title");
        EntryLimiter.Show("HERO_DUNGEON", true);
    }

	public void UpdateWindow()
	{
        chanceToFindTxt.SetText(Translate.Simple("DungeonRewardWindow.RewardTitle"));

        UpdateRewards();
        // The tier label combines the translated world tier name with the room number, for example
        // "#4".
        currentTier.label.SetText(Translate.Simple("HeroDungeonWindow.Tier" + currentWorldNum) + " #" + currentRoomNumber);

        if(currentTier.buttonScript != null)
            currentTier.buttonScript.DestroyScriptAndCollider();

        // The tier graphics array is indexed by world minus one, so world 1 uses the first sprite.
        currentTier.icon.sprite = ElementManager.Get<DungeonWindow>("WindowType." + WindowType.DUNGEON).tiersGraphics[currentWorldNum - 1];
        currentTier.entryCounterTxt.SetText(LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]);

        UpdateButtons();
    }

    private void UpdateButtons()
    {   
        btPrevious.gameObject.SetActive(currMapObj.prevDungeon != null);
        // Next is shown only when the current room has been completed. Previous is shown whenever
        // a previous room exists.
        btNext.gameObject.SetActive(currMapObj.nextDungeon != null && DungeonHelper.WasDungeonCompleted(currMapObj.level.ToString()));
    }

	public void SetLevel(DungeonMapObjectScript mapObj)
	{
		currMapObj = mapObj;
        
        // Substring(7) drops the leading "Dungeon" and the rest is split at 'R'. For example,
        // "Dungeon3R4" gives "3R4", which becomes world 3 and room 4. A part that fails to parse
        // becomes 0.
        var dungeonIdNumbers = currMapObj.level.ToString().Substring(7).Split('R');
                      
        currentWorldNum = dungeonIdNumbers[0].ToInt(0);
        currentRoomNumber = dungeonIdNumbers[1].ToInt(0);

        var totalStars = GameData.GetDungeonStars(currMapObj.level);

        // Exactly three star sprites are set, so the stars array needs at least three entries.
        for(int i = 0; i < 3; ++i)
            stars[i].sprite = i < totalStars ? ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) : ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);

        // Blitz is enabled only for rooms cleared with all three stars. Otherwise both buttons
        // show the three-star requirement.
        if(totalStars == 3)
        {
            blitz1label.Text = Translate.WithParams("Blitz.Single", new object [] { string.Empty, SpecialIcons.GetEnergy(1 + LimitManager.entryCost["HERO_DUNGEON_" + currentWorldNum]) });
            blitz5label.Text = Translate.Simple("Blitz.Multi");

            blitz1.Enable(Color.white);
            blitz5.Enable(Color.white);
        }
        else
        {
            blitz1label.Text = Translate.WithParams("Blitz.Disabled", new object[] {SpecialIcons.GetStar(3)});
            blitz5label.Text = Translate.WithParams("Blitz.Disabled", new object[] {SpecialIcons.GetStar(3)});

            blitz1.Disable(Color.white);
            blitz5.Disable(Color.white);
        }

		UpdateWindow();
	}

	private void ClickEnterHeroDungeon()
	{
        // The limiter is checked before unit availability, so a limited player sees the limit
        // bubble rather than the no-units dialog.
        if(CheckLimiter())
        {
            if(UnitManager.Instance.CheckIfCanStartAttack())
            {
                var dungeonId = currMapObj.level.ToString();
                
                DungeonHelper.RequestEnterDungeonEvent(dungeonId, "HERO_DUNGEON");
            }
            else
                DialogWindow.AddMessage(Translate.Simple("NoUnits.Title"), Translate.Simple("NoUnits.Body"));
        }
        else
        {
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("Limit.HeroDungeon"));
            SpeechBubble.HideHelper();
        }
	}

	private Dictionary<string, object> GetRewardsForCurrentRoom()
	{
		var key = currMapObj.level.ToString();
		// cnfg must contain an entry for this level id, and that entry must hold "XP" and
		// "Rewards" keys.
		var cfg = (IDictionary<string, object>) cnfg[key];

        rewardsTxt.SetText(Translate.WithParams("DefenseMapWindow.Rewards", new object[] { SpecialIcons.GetExperience(cfg["XP"].ToInt(0)) }));
        
        return (Dictionary<string, object>) cfg["Rewards"];
	}

	private void UpdateRewards()
	{
		// Refresh is locked while slots are rebuilt, then run once at the end.
		rewards.LockRefreshFromEvents = true;

        // Slots from the previous room are destroyed first so rewards do not pile up across rooms.
        foreach(var _slot in rewardSlots)
            Object.Destroy(_slot.gameObject);

        rewardSlots.Clear();

		rewardsList = GetRewardsForCurrentRoom();

        var rewardSlotGO = Resources.Load<GameObject>("GUI/Prefabs/RewardSlot");

		// The "chance to find" title is hidden when the room lists no rewards.
		chanceToFindTxt.gameObject.SetActive(rewardsList.Count > 0);

        foreach(var _reward in rewardsList)
		{
			var rewardSlot = Object.Instantiate(rewardSlotGO).GetComponent<DungeonDetailsRewardSlot>();
			var rewardTransform = rewardSlot.transform;
			rewardTransform.parent = rewards.transform;
			rewardTransform.localPosition = StaticDefinition.Vector3Zero;
			rewardTransform.localScale = new Vector3(1.2f, 1.2f, 1);
			// Each reward key has any "C_" removed and is parsed as a HeroType. Its value is read
			// as the amount shown.
			rewardSlot.Set(_reward.Key.Replace("C_", string.Empty).ToEnum<HeroType>(), _reward.Value.ToInt(0));
			rewardSlots.Add(rewardSlot);
		}
        
        // A room is locked while its previous room is still uncompleted. The first room has no
        // previous room and is always open.
        if(currMapObj.prevDungeon != null && !DungeonHelper.WasDungeonCompleted(currMapObj.prevDungeon.level.ToString()))
        {
            enterButton.Disable();
            energyObject.SetActive(false);
            enterLabel.gameObject.SetActive(false);
            lockedLabel.gameObject.SetActive(true);
        }
        else
        {
            enterButton.Enable();
            enterLabel.gameObject.SetActive(true);
            lockedLabel.gameObject.SetActive(false);
            energyObject.SetActive(true);
        }
        
		rewards.LockRefreshFromEvents = false;
		rewards.Refresh();
	}

	void btPrevious_Click() 
	{
        // SetLevel runs first so that the camera scrolls to the newly selected room's position.
        SetLevel(currMapObj.prevDungeon);
        ElementManager.Get<WorldMapCameraScript>("WorldMapCamera").ScrollCameraToPosition(currMapObj.transform.position);
	}

	void btNext_Click() 
	{
        SetLevel(currMapObj.nextDungeon);
        ElementManager.Get<WorldMapCameraScript>("WorldMapCamera").ScrollCameraToPosition(currMapObj.transform.position);
    }

    public override void OnWindowClose()
    {
        EntryLimiter.Hide();

        // Clearing the room forces the next opening to go through SetLevel.
        currMapObj = null;
    }
}
