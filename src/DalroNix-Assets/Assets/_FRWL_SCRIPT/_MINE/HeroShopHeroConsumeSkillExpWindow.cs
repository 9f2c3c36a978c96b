/*
 * Runs the screen where the player moves skill-XP bottles, hero bottles and spare heroes from a
 * bottom scroll into a selected scroll, previews the resulting skill level of the hero chosen in
 * the hero details window, and confirms the upgrade. OnWindowManagerStart must run first, since it
 * builds the lists, prefabs, scroll managers and cloned materials that everything else uses.
 * BeforeWindowIsShown rebuilds both scrolls through SetUpScroll. The Transfer and Delete methods
 * move elements between the two lists and end in TransferRefresh, whose Refresh call computes
 * levelToSet and xpToSet. The confirm handler applies those values locally, then posts a GS_Events
 * request, while Update repositions the elements every frame from the two scroll managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using CatlikeCoding.TextBox;
using GameSparks.Core;
using System;

// Handles the scene where the bottle and other hero is used to consume/sacrificed/offered (depends on your translate preference)
// to power-up the current hero's skill
public class HeroShopHeroConsumeSkillExpWindow : GenericWindow
{
	/// <summary>
	/// Gap in world units between neighbouring slots; CalcScrollLimit and UpdateScroll both use
	/// width plus this value as the slot pitch.
	/// </summary>
	private const float SPACE_BETWEEN_SLOTS = 0.02f;
	/// <summary>
	/// buttonWidth is the AvatarMiniature collider width times this; e.g. a collider width of 1
	/// gives a bottom slot pitch of 0.83 + 0.02 = 0.85.
	/// </summary>
	private const float BOTTOM_SCALE = 0.83f;
	/// <summary>
	/// Selected-row width and hero rescale factor; a collider width of 1 gives a selected pitch of
	/// 0.65 + 0.02 = 0.67.
	/// </summary>
	private const float SELECTED_SCALE = 0.65f;
	/// <summary>
	/// Scale given to a bottle button newly created on the bottom side by TransferBottle.
	/// </summary>
	private const float BOTTLE_BOTTOM_SCALE = 1f;
	/// <summary>
	/// Scale given to a bottle button newly created on the selected side by TransferBottle.
	/// </summary>
	private const float BOTTLE_SELECTED_SCALE = 0.83f;
	
	public ButtonScript confirmExpButton, nextHero, prevHero;
	public TextBoxWidthScript confirmLabel;
	public TextBoxWidthScript skillXPProgressLabel;
	public TextBoxWidthScript heroName;
	public TextBoxWidthScript heroLevel;
	public TextBoxWidthScript skillName;
	public TextBox skillDescription;
	public ProgressBarWithGainShaderScript skillPrgoressBar;
	public SpriteRenderer heroSlot, nameBG, heroClassIcon;
	public GameObject skillIconPos;
	private SkillIconScript skillIcon;
	private GameObject bottleSrcPref, heroSrcPref;
	[HideInInspector] // dictionary cause screen jerks when bottle stacks change
    private List<SkillConsumeButton> availableElements, selectedElements;
	// available heroes at the bottom scroll and hero slots at the calculation block
    private float buttonWidth, selectedButtonWidth;
    /// <summary>
    /// Drives the bottom row; its Scroll value is the x of the first element and its shader values
    /// give the clip bounds.
    /// </summary>
    private ScrollingManagerX scrollManagerX;
	private ScrollingManagerX scrollManagerXSelected;
    public GameObject shaderClippingArea, shaderClippingAreaSelected;
	private HeroShopHeroDetailsWindow heroDetailsWindow;
	private Hero hero;
	private Material selectedScrollMat;
	private Material selectedTxtScrollMat;
	/// <summary>
	/// One bottle button per buttonID on the selected side, so adding the same bottle type again
	/// raises an existing stack instead of making a second button.
	/// </summary>
	private Dictionary<int, SkillConsumeButton> selectedBottles;
	/// <summary>
	/// Same mapping for the bottom side; only bottles are stored here, heroes never.
	/// </summary>
	private Dictionary<int, SkillConsumeButton> availableBottles;
	private GameObject fx, fx2;
	/// <summary>
	/// Written by Refresh (reset to 0 on each call) and read by the confirm handler; the confirm
	/// button is only enabled when Refresh found selected XP, so they hold a computed preview when
	/// confirm runs.
	/// </summary>
	private int levelToSet, xpToSet;
	/// <summary>
	/// Read by UpdateScroll so a scroll click-ban change cannot re-enable clicks once the skill is
	/// capped.
	/// </summary>
	private bool buttonsDisabled;

	// Cache the current selected hero accessed by the battle result screen when exiting this window
	public Hero Hero { get { return hero; } }

	private void DisplayArrows()
	{ // show navigation arrows when user has more than 1 hero
		// Re-evaluated after a confirm, because consumed heroes are removed from
		// DictionaryOfHeroes and the count may drop to one.
		bool hasMultipleHero = HeroManager.DictionaryOfHeroes.Count > 1;
		nextHero.gameObject.SetActive(hasMultipleHero);
		prevHero.gameObject.SetActive(hasMultipleHero);
	}

	public override void OnWindowManagerStart ()
	{
		if (GlobalController.ModeRightToLeft)
		{
			skillDescription.ReverseAlignment();
		}

		// The details window owns the current HeroId, which this window reads for the hero being
		// upgraded.
		heroDetailsWindow = ElementManager.Get<HeroShopHeroDetailsWindow>("WindowType." + WindowType.HERO_SHOP_HERO_DETAILS);
		// Both arrows change the details window's hero and then ask WindowManager to open this
		// window type again for that hero.
		nextHero.OnClickMethod = () => {
			heroDetailsWindow.SetNextHero();
			WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);
		};
		
		prevHero.OnClickMethod = () =>{
			heroDetailsWindow.SetPreviousHero();
			WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);
		};
		// Created once here; SetUpScroll, Refresh and the transfer methods all assume these lists
		// exist.
		selectedElements = new List<SkillConsumeButton>();
        availableElements = new List<SkillConsumeButton>();

		// Order matters: consumed heroes and bottles are removed locally first, then effects and
		// logs use the old skill level, then the new level is stored, the UI is reset, and the
		// server event goes out last.
		confirmExpButton.OnClickMethod = () => {
			// remove hero from server and clear local dictionary by doing this event call
			// create a list of hero to consume though
			List<int> HeroToSacrifice = new List<int>();
			foreach(SkillConsumeButton element in selectedElements)
			{
				if (element.IsHero) {
					// The hero type is read before the dictionary entry is removed two lines
					// below.
					AnalyticsManager.LogHeroConsume(HeroManager.DictionaryOfHeroes[element.HeroID].HeroType.ToString());
					HeroToSacrifice.Add(element.HeroID);
					HeroManager.OrderOfHeroes.Remove(element.HeroID);
					HeroManager.DictionaryOfHeroes.Remove(element.HeroID);
				}
			}

			// Plain XP bottles are sent as three counts; each bottle type has at most one
			// selectedBottles entry, so each case is assigned at most once.
			int smallXP = 0, mediumXP = 0, largeXP = 0;
			Dictionary<string, object> heroBottles = new Dictionary<string, object>();
			foreach(KeyValuePair<int, SkillConsumeButton> bottleElmt in selectedBottles)
			{
				// Deducts the selected stack from the player's local bottle count.
				BottleManager.UseBottle(bottleElmt.Value.Bottle, bottleElmt.Value.Stack);
				// Hero-type bottles are sent as a map from bottle name to stack, wrapped in
				// GSData.
				if (BottleManager.GetBottleType(bottleElmt.Value.Bottle) == BottleType.HERO) {
					heroBottles.Add(bottleElmt.Value.Bottle.ToString(), bottleElmt.Value.Stack);
				} else {
					switch(bottleElmt.Value.Bottle)
					{
					case Bottle.SKILL_XP_S:
						smallXP = bottleElmt.Value.Stack;
						break;
					case Bottle.SKILL_XP_M:
						mediumXP = bottleElmt.Value.Stack;
						break;
					case Bottle.SKILL_XP_L:
						largeXP = bottleElmt.Value.Stack;
						break;
					}
				}
			}
			
			// play fx and sound on level up
			if (hero.Skill.Level != levelToSet)
			{
				// Earlier effects are destroyed first so repeated confirms do not stack instances
				// under the icon.
				if (fx != null) {
					Destroy(fx);
				}

				if (fx2 != null) {
					Destroy(fx2);
				}

				SoundManager.PlaySound(SoundName.HERO_UPGRADE);
                // Both effect prefabs are parented to the skill icon at its local origin.
                GameObject fxPref = Resources.Load("FxPrefabs/xTalentRollA") as GameObject;
                fx = Instantiate(fxPref) as GameObject;
                fx.transform.parent = skillIcon.transform;
                fx.transform.localPosition = Vector3.zero;

				fxPref = Resources.Load("FxPrefabs/xTalentRollB") as GameObject;
				fx2 = Instantiate(fxPref) as GameObject;
				fx2.transform.parent = skillIcon.transform;
				fx2.transform.localPosition = Vector3.zero;
			}

			// One log and one task increment per gained level; e.g. Level 2 and levelToSet 4 runs
			// i = 3 and 4, logging 4 and 5, since the shown level is the internal level plus one.
			for(int i = hero.Skill.Level + 1; i <= levelToSet; ++i)
			{
				AnalyticsManager.LogHeroSkillLevelUp(hero, (i + 1));
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK56, 1);
			}

			// Must follow the loop above, which reads the pre-upgrade hero.Skill.Level.
			HeroManager.DictionaryOfHeroes[heroDetailsWindow.HeroId].SetSkillLevelAndExperience(levelToSet, xpToSet);


			// post event to GameSparks
			ClearSelectedElements();
			// Hero buttons that were selected are destroyed by ClearSelectedElements, and the
			// arrows are rechecked against the reduced hero count.
			DisplayArrows();
			PrepareText();
			GS_Events.RequestEvent(GS_Events.HeroConsumeSkillExp, heroDetailsWindow.HeroId, smallXP, mediumXP, largeXP, 0, HeroToSacrifice, new GSData(heroBottles));
		};
		
		confirmLabel.SetText(Translate.Simple("SkillWindow.Confirm"));
		
		// Bottles and heroes share one slot width, taken from the hero miniature's BoxCollider2D;
		// the cast fails if that prefab's collider is another type.
		bottleSrcPref = Resources.Load("GUI/Prefabs/BottleSlot") as GameObject;
		heroSrcPref = Resources.Load("GUI/Prefabs/AvatarMiniature") as GameObject;
		buttonWidth = ((BoxCollider2D)heroSrcPref.GetComponent<Collider2D>()).size.x;
        selectedButtonWidth = buttonWidth * SELECTED_SCALE;
		buttonWidth *= BOTTOM_SCALE;
        GameObject skillIconPref = Resources.Load("GUI/Prefabs/SkillIcon") as GameObject;
        skillIcon = (Instantiate(skillIconPref) as GameObject).GetComponent<SkillIconScript>();
        skillIcon.transform.parent = transform;
        skillIcon.transform.position = skillIconPos.transform.position;
        skillIcon.OnlyIcon(false);

		// Each scroll manager clips to its own area; both take this window's GameObject.
		scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);
		scrollManagerXSelected = new ScrollingManagerX(shaderClippingAreaSelected, gameObject);
		scrollManagerXSelected.DontScaleShaderValue = true;

		// clean up
		Destroy(skillIconPos);

		// don't use the ones in the referenceDictionary, Interface will share materials with Main menu
		// if destroy on main menu and its loaded back it becomes pink
		selectedScrollMat = Instantiate(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X)) as Material;
		// Clip bounds are written once into the cloned materials, from the selected scroll's area,
		// so only selected elements use them.
		selectedTxtScrollMat = Instantiate(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X)) as Material;
		selectedScrollMat.SetFloat("_CLIP_LEFT", scrollManagerXSelected.GetLeftShaderValue);
		selectedScrollMat.SetFloat("_CLIP_RIGHT", scrollManagerXSelected.GetRightShaderValue);

		selectedTxtScrollMat.SetFloat("_CLIP_LEFT", scrollManagerXSelected.GetLeftShaderValue);
		selectedTxtScrollMat.SetFloat("_CLIP_RIGHT", scrollManagerXSelected.GetRightShaderValue);
	}

	/// <summary>
	/// A bottle type with a stack of zero gets no button at all.
	/// </summary>
	private void CreateBottleButton(Bottle bottle, GameObject srcPref)
	{
		int stack = BottleManager.GetBottleStack(bottle);
		if (stack > 0) {
			availableElements.Add(new SkillConsumeButton(bottle, stack, srcPref, transform, 1f, false));
		}
	}

	// clear selected element and move them to available bottommost
	private void ClearSelectedElements()
	{
		// Puts confirm back in its disabled, desaturated state, destroys every selected button and
		// replaces selectedBottles, so no stale selection survives.
		confirmExpButton.Disable(Color.white);
		confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		selectedBottles = new Dictionary<int, SkillConsumeButton>();
		foreach(SkillConsumeButton element in selectedElements)
		{
			element.Destroy();
		}
		selectedElements.Clear();
	}

	// Create scroll for heroes and bottles
	private void SetUpScroll()
	{
		// clear everything first
		ClearSelectedElements();
		// Button order is L, M, S XP bottles, then hero bottles in HeroType enum order, then
		// heroes in OrderOfHeroes; buttonID is that index and InsertToAvailable uses it to restore
		// order.
		availableBottles = new Dictionary<int, SkillConsumeButton>();
		foreach(SkillConsumeButton element in availableElements)
		{
			element.Destroy();
		}
		availableElements.Clear();

		// bottles first
		CreateBottleButton(Bottle.SKILL_XP_L, bottleSrcPref);
		CreateBottleButton(Bottle.SKILL_XP_M, bottleSrcPref);
		CreateBottleButton(Bottle.SKILL_XP_S, bottleSrcPref);
		
		// then hero bottles, ignore none
		foreach(HeroType heroType in Enum.GetValues(typeof(HeroType)))
		{
			if (heroType != HeroType.NONE) {
				// Relies on a Bottle member named after each HeroType other than NONE.
				CreateBottleButton(heroType.ToString().ToEnum<Bottle>(), bottleSrcPref);
			}
		}

		// then heroes on hero list
		for(int i = 0; i < HeroManager.OrderOfHeroes.Count; ++i)
		{
			int id = HeroManager.OrderOfHeroes[i];
			Hero hero = HeroManager.DictionaryOfHeroes[id];
			// Skips invaders, the hero being upgraded, heroes placed on platforms and heroes on
			// quests.
			if (!hero.Invader && hero.Id != this.heroDetailsWindow.HeroId && !HeroManager.FindHeroOnPlatforms(hero.Id) && !QuestManager.IsHeroQuesting(hero.Id))
			{
				availableElements.Add(new SkillConsumeButton(hero.Id, heroSrcPref, transform, BOTTOM_SCALE));
			}
		}
		
		// set positions to default
		for(int i = 0; i < availableElements.Count; ++i)
		{
			// x is left at 0 here; UpdateScroll sets the real x from the scroll value.
			availableElements[i].SetPosition(new Vector3(0, scrollManagerX.GetShaderAreaY, transform.position.z - .3f));
			availableElements[i].buttonID = i;
			if (!availableElements[i].IsHero) {
				availableBottles.Add(availableElements[i].buttonID, availableElements[i]);
			}
		}
		
		// set scroll limits
		CalcScrollsLimits();
		for(int i = 0; i < availableElements.Count; ++i)
		{
			availableElements[i].SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
		}
	}

	// put the selected to the bottommost list
	private void InsertToAvailable(SkillConsumeButton element)
	{
		// Keeps the bottom list sorted by buttonID; e.g. with ids 0, 2, 5, inserting 3 goes before
		// 5, and inserting 7 falls through to Add.
		bool inserted = false;
		for(int i = 0; i < availableElements.Count; ++i)
		{
			if (availableElements[i].buttonID > element.buttonID) {
				availableElements.Insert(i, element);
				inserted = true;
				break;
			}
		}
		
		if (!inserted) {
			availableElements.Add(element);
		}

		// Returned elements go back to the shared bottom clip materials instead of the cloned
		// selected ones.
		element.ChangeMaterial(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
		element.SetPosition(new Vector3(0, scrollManagerX.GetShaderAreaY, transform.position.z - .3f));
	}
	
	// transfer Hero between selected/available lists
	public void TransferHero(SkillConsumeButton consumeElement)
	{
		bool newElement = false;
		// IsSelected tells which side the clicked button sits on; hero buttons themselves move
		// between lists, unlike bottles.
		if (!consumeElement.IsSelected) {
			selectedElements.Add(consumeElement);
			availableElements.Remove(consumeElement);
			consumeElement.ChangeMaterial(selectedScrollMat, selectedTxtScrollMat);
			consumeElement.SetPosition(new Vector3(0, scrollManagerXSelected.GetShaderAreaY, transform.position.z - .3f));
			newElement = true;
			consumeElement.Rescale(SELECTED_SCALE);
		} else {
			selectedElements.Remove(consumeElement);
			InsertToAvailable(consumeElement);
			consumeElement.Rescale(BOTTOM_SCALE);
		}
        
		TransferRefresh(newElement);
	}
	
	// transfer bottles between selected/available bottles
	public void TransferBottle(SkillConsumeButton consumeElement)
	{	// just count the available bottles and removes when they reach 0
        // fromList and dict point to the side the bottle is going to; scale is picked for a button
        // created on that side.
        List<SkillConsumeButton> fromList = null, toList = null;
        Dictionary<int, SkillConsumeButton> dict = null;
        float scale = BOTTLE_BOTTOM_SCALE;
        if (!consumeElement.IsSelected)
        { // from bottom scroll
            fromList = selectedElements;
            dict = selectedBottles;
            scale = BOTTLE_SELECTED_SCALE;
        }
        else
        { // move from selected to bottom
            fromList = availableElements;
            dict = availableBottles;
        }
        bool newElement = false;
        // The destination gets a new button with stack 0 only if it has none for this buttonID;
        // AddBottle then raises it to 1.
        if (!dict.ContainsKey(consumeElement.buttonID))
        {
            SkillConsumeButton element = new SkillConsumeButton(consumeElement.Bottle, 0, bottleSrcPref, transform, scale, !consumeElement.IsSelected);
            element.buttonID = consumeElement.buttonID;

			// position on bottom scroll
			if (consumeElement.IsSelected) {
				InsertToAvailable(element);
				element.ChangeMaterial(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
				element.SetPosition(new Vector3(0, scrollManagerX.GetShaderAreaY, transform.position.z - .3f));
			} else {
				fromList.Add(element);
				element.ChangeMaterial(selectedScrollMat, selectedTxtScrollMat);
				element.SetPosition(new Vector3(0, scrollManagerXSelected.GetShaderAreaY, transform.position.z - .3f));
				newElement = true;
			}
            // Keyed by the source's buttonID, so both sides use the same id for the same bottle
            // type.
            dict.Add(element.buttonID, element);
        }
        // add from entry list
        dict[consumeElement.buttonID].AddBottle();
        TransferRefresh(newElement);
	}

	// remove destroy element from scroll
	public void DeleteBottles(SkillConsumeButton consumeElement)
	{
		// Removes the button from whichever side's list and dictionary it belongs to, then
		// refreshes layout and preview.
		consumeElement.Destroy();
        if (consumeElement.IsSelected)
        {
            selectedElements.Remove(consumeElement);
            selectedBottles.Remove(consumeElement.buttonID);
        }
        else
        {
            availableElements.Remove(consumeElement);
            availableBottles.Remove(consumeElement.buttonID);
        }
		TransferRefresh(false);
	}
	
	private void TransferRefresh(bool newElement)
	{
		// Limits are set before positions; a newly added selected element snaps the selected row
		// to its left soft limit, so the row's last element is shown.
		CalcScrollsLimits();
		if (newElement) {
			scrollManagerXSelected.SetScrollToSoftLimitLeft();
		}
		UpdateScrolls(true);
		// update just to make sure the positions are right
		for(int i = 0; i < availableElements.Count; ++i)
		{
			availableElements[i].SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
		}
		for(int i = 0; i < selectedElements.Count; ++i)
		{
			selectedElements[i].SetShaderProperties(scrollManagerXSelected.GetLeftShaderValue, scrollManagerXSelected.GetRightShaderValue);
		}
		Refresh();
	}

	private void CalcScrollsLimits()
	{
		CalcScrollLimit(scrollManagerX, availableElements, SPACE_BETWEEN_SLOTS, buttonWidth);
		CalcScrollLimit(scrollManagerXSelected, selectedElements, SPACE_BETWEEN_SLOTS, selectedButtonWidth);
	}

	private void CalcScrollLimit(ScrollingManagerX scroll, List<SkillConsumeButton> list, float space, float width)
	{
		
		float total = 0;
		if (list.Count > 0) {
			// Row length; e.g. width 1, space 0.02 and 3 items give 3.04, and an empty list gives
			// 0.
			total = width * list.Count + (list.Count - 1) * space;
		}
		// The right limit puts the first slot flush with the area's left edge, and the left limit
		// puts the last slot flush with the right edge; e.g. area width 2 at x 0 with total 3.04
		// gives left -1.54 and right -0.5.
		float limitLeft = -total + scroll.GetShaderAreaWidth / 2f + width / 2f + scroll.GetShaderAreaX;
		float limitRight = -scroll.GetShaderAreaWidth / 2f + width / 2f + scroll.GetShaderAreaX;
		
		// always keep on the right when its not enough to scroll
		if (total >= scroll.GetShaderAreaWidth) {
			scroll.SetSoftScrollLimitLeft = limitLeft;
		} else {
			// This works out to exactly limitRight, so a row shorter than the area stays pinned to
			// the left edge and cannot scroll; e.g. one item of width 1 gives 0.5 - 1 = -0.5.
			scroll.SetSoftScrollLimitLeft = limitLeft - (scroll.GetShaderAreaWidth - total);
		}

		scroll.SetSoftScrollLimitRight = limitRight;
	}

	public override void BeforeWindowIsShown()
	{
		// load atlas
		ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);

		// set title
		Title = Translate.Simple("Building." + Building.BUILDING_TYPE.HERO_SHOP);
		DisplayArrows();
		SetUpScroll();
		hero = HeroManager.DictionaryOfHeroes[heroDetailsWindow.HeroId];

		// display the hero
		CommonReferences.EAvatar heroType = hero.HeroType.ToEnum<CommonReferences.EAvatar>();
		// First throws if no sprite reference matches the hero's avatar key.
		heroSlot.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == heroType).avatar;

		heroName.SetText(Translate.Simple(hero.Name));
        heroLevel.SetText(hero.Level.ToString());
        nameBG.sprite = hero.GetHeroBanner();
		heroClassIcon.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(hero.HeroType).Class);
		skillName.SetText(hero.Skill.GetTranslatedName());
        
        ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, hero.HeroType.ToString(), skillIcon.icon);

		// Internal skill level 6 is the cap, so a maxed hero's bottom buttons are disabled.
		if (hero.Skill.Level >= 6)
		{
			DisableButtons();
		}
		else {
			EnableButtons();
		}

		PrepareText();
		// Both rows start at the right soft limit, with their first element at the left edge.
		scrollManagerX.SetScrollToSoftLimitRight();
		scrollManagerXSelected.SetScrollToSoftLimitRight();
		// The shared desaturation clip material is bounded to the bottom row's area.
		Material desaturationMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
		desaturationMaterial.SetFloat("_CLIP_LEFT", scrollManagerX.GetLeftShaderValue);
		desaturationMaterial.SetFloat("_CLIP_RIGHT", scrollManagerX.GetRightShaderValue);
	}

	public override void OnCloseButtonClick ()
	{
		// Leaving this window resets the hero shop window's display mode.
		ElementManager.Get<HeroShopWindow>("WindowType." + WindowType.HERO_SHOP).currentDisplayMode = HeroShopWindow.DISPLAY_MODE.DEFAULT;
	}

	private void PrepareText()
	{
		DisplaySkillLevelAndDesc();
		SetPercentToDefault();
		SetXPText(hero.SkillExperience, hero.SkillExperienceToNextLevel);
	}

	// disable bottle selection
	public void DisableButtons()
	{
		// Only bottom elements are disabled; selected ones stay clickable so they can be sent
		// back.
		buttonsDisabled = true;
        foreach (SkillConsumeButton element in availableElements)
        {
            element.Disable();
        }
	}

	// enable bottle selection
	public void EnableButtons()
	{
		buttonsDisabled = false;
        foreach (SkillConsumeButton element in availableElements)
        {
            element.Enable();
			// Copies the bottom scroll's current click allowance so dragging still blocks clicks.
			element.IsClickAllowed = scrollManagerX.IsClickAllowed;
        }
	}

	public void Refresh()
	{
		levelToSet = 0;
		xpToSet = 0;
		EnableButtons();
		int totalBottleXP = 0;

		foreach(SkillConsumeButton element in selectedElements)
		{
			// Each element's Value is its XP contribution; the sum drives the whole preview.
			totalBottleXP += element.Value;
		}

		if (totalBottleXP > 0)
		{	
			// trigger confirm button
			
			int totalLevelToInc = totalBottleXP;
			int maxConsumedXP = totalBottleXP;
			int tempLevel = 0;
			totalBottleXP += hero.SkillExperience;
			// Levels are gained while below 6 and the pooled XP covers the next level; e.g. Level
			// 1, 50 XP and 80 selected gives 130, and a cost of 100 leaves 30 at tempLevel 1.
			while(tempLevel + hero.Skill.Level < 6 && totalBottleXP >= hero.SkillExperienceToLevel(tempLevel + hero.Skill.Level))
			{	
				totalBottleXP -= hero.SkillExperienceToLevel(tempLevel + hero.Skill.Level);
				++tempLevel;
				if (tempLevel + hero.Skill.Level == 6)
				{
					// At the cap, only the XP actually used counts; e.g. Level 4, 30 XP, costs 100
					// and 200, and 400 selected leaves 130, so 270 is shown as used and the bar is
					// set to the full cost.
					maxConsumedXP = totalLevelToInc - totalBottleXP;
					totalBottleXP = hero.SkillExperienceToLevel(tempLevel + hero.Skill.Level);
					DisableButtons(); // user cant use anymore bottle
				}
			}

			if (tempLevel > 0)
			{
				// After a level gain the base bar is empty and the gain part shows progress inside
				// the new level.
				skillPrgoressBar.Percent = 0f;
			}
			else
			{
				SetPercentToDefault();	
			}

			skillPrgoressBar.GainPercent = (float)totalBottleXP / (float)hero.SkillExperienceToLevel(tempLevel + hero.Skill.Level);
			SetXPText(totalBottleXP, hero.SkillExperienceToLevel(tempLevel + hero.Skill.Level), maxConsumedXP);
			DisplaySkillLevelAndDesc(tempLevel);

			// set confirm button
			confirmExpButton.Enable();
			confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			// In the capped case this equals the cost of level 6, which SetXPText shows as Max.
			xpToSet = totalBottleXP;
			levelToSet = tempLevel + hero.Skill.Level;
		}
		else
		{ // reset values to default
			SetPercentToDefault();
			SetXPText(hero.SkillExperience, hero.SkillExperienceToNextLevel);
			DisplaySkillLevelAndDesc();

			confirmExpButton.Disable(Color.white);
			confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		}
	}

	private void DisplaySkillLevelAndDesc(int bonus = 0)
	{
		string xp = string.Empty;
		string skillDescContent = string.Empty;
		if (bonus != 0) // if got skill level bonus
		{
			// The shown level is the internal level plus one, and the preview description comes
			// from a skill built at the new level.
			xp += "<statGain>" + (hero.Skill.Level + 1 + bonus) + "</>";
			Skill s = Skill.Create(hero.HeroType, hero.Skill.Level + bonus);
			skillDescContent = s.ProcessTranslation();
		}
		else
		{
			xp += (hero.Skill.Level + 1).ToString();
			skillDescContent = hero.Skill.ProcessTranslation();
		}
		// Seven shown levels match internal levels 0 to 6.
		xp += ("/" + 7);

		skillIcon.skillLevel.SetText(xp);
		skillIcon.skillLevel.RenderText();

		skillDescription.SetText(skillDescContent);
		skillDescription.RenderText();
	}
	
	private void SetPercentToDefault()
	{
		skillPrgoressBar.GainPercent = 0;
		if (hero.Skill.Level < 6)
		{
			// Fill is current XP over the cost of the next level; a maxed skill shows a full bar.
			skillPrgoressBar.Percent = (float)hero.SkillExperience / (float)hero.SkillExperienceToNextLevel;
		}
		else
		{
			skillPrgoressBar.Percent = 1;
		}
	}

	private void SetXPText(int val, int limit, int bonus = 0)
	{
		if (hero.Skill.Level < 6) {
			string str = string.Empty;
			// Equality happens in Refresh's capped case, so the whole bar turns into gain and the
			// label reads Max.
			if (val == limit) {
				str = Translate.Simple("Max");
				skillPrgoressBar.GainPercent = 1;
				skillPrgoressBar.Percent = 0;
			}
			else {
				str = SpecialMath.FormatNumber(val) + "/" + SpecialMath.FormatNumber(limit);
				
			}

			if(bonus != 0)
			{
				// The bonus is the selected XP actually used, shown after the progress numbers.
				str += (" <statGain>(+" + SpecialMath.FormatNumber(bonus) +")</>");
			}

			skillXPProgressLabel.SetText(str);
		} else {
			// Already-maxed skills show only Max, whatever the numbers.
			skillXPProgressLabel.SetText(Translate.Simple("Max"));
		}
	}

	private void Update()
	{
		UpdateScrolls();

		// Only bottle buttons are ticked each frame, through the two dictionaries; hero buttons
		// are not.
		foreach(KeyValuePair<int, SkillConsumeButton> kvp in availableBottles)
		{
			kvp.Value.Update();
		}

		foreach(KeyValuePair<int, SkillConsumeButton> kvp in selectedBottles)
		{
			kvp.Value.Update();
		}
	}

	// call this every update to position the element
	// based on the ScrollManager's scroll
	private void UpdateScrolls(bool forceUpdate = false)
	{
		UpdateScroll(scrollManagerX, availableElements, SPACE_BETWEEN_SLOTS, buttonWidth, forceUpdate);
		UpdateScroll(scrollManagerXSelected, selectedElements, SPACE_BETWEEN_SLOTS, selectedButtonWidth, forceUpdate);
	}

	private void UpdateScroll(ScrollingManagerX scroll, List<SkillConsumeButton> list, float space, float width, bool forceUpdate)
	{
		if (scroll.IsScrollChanged || forceUpdate) {
			for(int i = 0; i < list.Count; ++i)
			{
				// Slot i sits at scroll plus i times the pitch; e.g. pitch 0.85 and scroll -0.5
				// give -0.5, 0.35, 1.2.
				list[i].SetPositionX(scroll.Scroll + i * (width + space));
			}
		}
		
		if (scroll.IsClickBanChanged) {
			foreach(SkillConsumeButton element in list)
			{
				// Clicks need both the scroll's allowance and buttons not being disabled.
				element.IsClickAllowed = scroll.IsClickAllowed && !buttonsDisabled;
			}
		}
	}
	

	public override void OnWindowClose ()
	{
		// Effects are removed on close, and the HeroIcons atlas loaded in BeforeWindowIsShown is
		// unloaded.
		if (fx != null) 
		{ // destroy upon leaving window just as the sound does
			Destroy(fx);
		}
		
		if (fx2 != null) {
			Destroy(fx2);
		}
		ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
	}
}
