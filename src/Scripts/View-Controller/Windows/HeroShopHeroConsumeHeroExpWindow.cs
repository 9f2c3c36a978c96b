/*
 * Lets the player feed hero-experience bottles to the hero chosen in the details window. Three
 * inventory slots show the owned large, medium and small bottles, and three selection slots hold
 * the bottles picked for use. Each change to the selection calls Refresh, which previews the
 * resulting level and leftover experience in levelToSet and xpToSet. Confirm then uses the
 * bottles, applies those two values to the hero and reports the counts to the server. The
 * ConsumeButton objects call back into this window through AddBottleToList and
 * MoveSlotsAfterRemove.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroShopHeroConsumeHeroExpWindow : GenericWindow
{
	private const float SPACE_BETWEEN_SLOTS = 0.5f;

	private const float SPACE_BETWEEN_SELECTED_ITEMS = 0.15f;

	public TextBoxWidthScript heroName;

	public TextBoxWidthScript heroCurrLevel;

	public TextBoxWidthScript nextLevel;

	public TextBoxWidthScript levelXPProgress;

	public TextBoxWidthScript confirmTxt;

	public ButtonScript confirmExpButton;

	public ButtonScript nextHero;

	public ButtonScript prevHero;

	public SpriteRenderer heroSlot;

	public SpriteRenderer nameBG;

	public SpriteRenderer heroClassIcon;

	public SpriteRenderer levelBG;

	public ProgressBarWithGainShaderScript levelPrgoressBar;

	public GameObject bottlesPosition;

	public GameObject selectedBottlesPosition;

	public ButtonScript evoButton;

	private GameObject fx;

	[HideInInspector]
	public List<ConsumeButton> buttons;

	[HideInInspector]
	public List<ConsumeButton> selectedBottles;

	/// <summary>
	/// Source of the hero id. The next and previous buttons move it through the hero list and
	/// reopen this window.
	/// </summary>
	private HeroShopHeroDetailsWindow heroDetailsWindow;

	private Hero hero;

	/// <summary>
	/// Preview results set by Refresh and applied by the confirm button; both stay 0 when nothing
	/// is selected.
	/// </summary>
	private int levelToSet;

	private int xpToSet;

	public override void OnWindowManagerStart()
	{
		heroDetailsWindow = ElementManager.Get<HeroShopHeroDetailsWindow>("WindowType." + WindowType.HERO_SHOP_HERO_DETAILS);
		confirmTxt.SetText(Translate.Simple("Button.Confirm"));
		nextHero.OnClickMethod = delegate
		{
			heroDetailsWindow.SetNextHero();
			WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_HERO_EXP, false);
		};
		prevHero.OnClickMethod = delegate
		{
			heroDetailsWindow.SetPreviousHero();
			WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_HERO_EXP, false);
		};
		buttons = new List<ConsumeButton>();
		selectedBottles = new List<ConsumeButton>();
		// The counts are taken from selection slots by bottle type and sent after the hero is
		// updated. SetUpBottles then clears the selection and reloads the owned stacks, so it must
		// follow the bottle use and the hero update.
		confirmExpButton.OnClickMethod = delegate
		{
			int expS = 0;
			int expM = 0;
			int expL = 0;
			foreach (ConsumeButton selectedBottle in selectedBottles)
			{
				if (selectedBottle.Bottle != 0)
				{
					BottleManager.UseBottle(selectedBottle.Bottle, selectedBottle.Stack);
				}
				switch (selectedBottle.Bottle)
				{
				case Bottle.HERO_XP_L:
					expL = selectedBottle.Stack;
					break;
				case Bottle.HERO_XP_M:
					expM = selectedBottle.Stack;
					break;
				case Bottle.HERO_XP_S:
					expS = selectedBottle.Stack;
					break;
				}
			}
			// The level-up effect and task progress fire only when the preview crosses at least
			// one level.
			if (hero.Level != levelToSet)
			{
				if (fx != null)
				{
					Object.Destroy(fx);
				}
				GameObject levelUpPrefab = Resources.Load<GameObject>("FxPrefabs/xHeroLevelUp");
				SoundManager.PlaySound(SoundName.HERO_UPGRADE);
				fx = Object.Instantiate(levelUpPrefab);
				fx.transform.parent = levelBG.transform;
				fx.transform.localPosition = Vector3.zero;
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK45, 1);
			}
			HeroManager.DictionaryOfHeroes[heroDetailsWindow.HeroId].SetHeroLevelAndExperience(levelToSet, xpToSet);
			HeroManager.SortOrderOfHeroes();
			SetUpBottles();
			GS_Events.RequestEvent(GS_Events.HeroConsumeHeroExp, heroDetailsWindow.HeroId, expS, expM, expL, 0);
		};
		GameObject bottleSlotPrefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		selectedBottles.Add(CreateBottleButton(bottleSlotPrefab, 0, selectedBottlesPosition, 0.15f, selectSlot: true));
		selectedBottles.Add(CreateBottleButton(bottleSlotPrefab, 1, selectedBottlesPosition, 0.15f, selectSlot: true));
		selectedBottles.Add(CreateBottleButton(bottleSlotPrefab, 2, selectedBottlesPosition, 0.15f, selectSlot: true));
		buttons.Add(CreateBottleButton(bottleSlotPrefab, 0, bottlesPosition, 0.5f, selectSlot: false));
		buttons.Add(CreateBottleButton(bottleSlotPrefab, 1, bottlesPosition, 0.5f, selectSlot: false));
		buttons.Add(CreateBottleButton(bottleSlotPrefab, 2, bottlesPosition, 0.5f, selectSlot: false));
		// The two anchors only mark where slots go; they are removed once all six slots are
		// placed.
		Object.Destroy(bottlesPosition);
		Object.Destroy(selectedBottlesPosition);
		evoButton.OnClickMethod = delegate
		{
			HeroEvoWindow.OpenForHeroID = hero.Id;
			WindowManager.OpenWindow(WindowType.HERO_EVO);
		};
	}

	public override void OnGameLoadCompleted()
	{
		// Only the bottle types are assigned here. Stack counts are filled from inventory in
		// SetUpBottles each time the window opens.
		buttons[0].SetBottle(Bottle.HERO_XP_L, 0);
		buttons[1].SetBottle(Bottle.HERO_XP_M, 0);
		buttons[2].SetBottle(Bottle.HERO_XP_S, 0);
	}

	/// <summary>
	/// Slots are centred on the anchor by id: with width 1 and spacing 0.5, ids 0, 1 and 2 sit at
	/// -1.5, 0 and +1.5 from it. Selection slots start empty.
	/// </summary>
	private ConsumeButton CreateBottleButton(GameObject srcPrefab, int id, GameObject posObj, float spaceBetween, bool selectSlot = false)
	{
		GameObject slotObject = Object.Instantiate(srcPrefab);
		slotObject.transform.parent = base.transform;
		slotObject.transform.localScale = posObj.transform.localScale;
		BottleButtonScript childScript = slotObject.GetComponent<BottleButtonReferenceScript>().childScript;
		childScript.parentSlot = slotObject;
		float width = childScript.Width;
		slotObject.transform.position = new Vector3(posObj.transform.position.x + (float)(id - 1) * (width + spaceBetween), posObj.transform.position.y, posObj.transform.position.z);
		ConsumeButton consumeButton = new ConsumeButton(childScript);
		consumeButton.isSelectedBottle = selectSlot;
		consumeButton.expWindow = this;
		if (selectSlot)
		{
			childScript.SetBottle(Bottle.NONE, 0);
		}
		return consumeButton;
	}

	/// <summary>
	/// When fromSelected is true the bottle goes back to the inventory slots, otherwise into the
	/// selection. Slots are scanned in order, and the first one that is empty or already holds this
	/// bottle takes it. If none does, nothing is stored, but the preview is still rebuilt.
	/// </summary>
	public void AddBottleToList(bool fromSelected, Bottle bottle)
	{
		List<ConsumeButton> list = (fromSelected ? buttons : selectedBottles);
		foreach (ConsumeButton item in list)
		{
			if (item.Bottle == Bottle.NONE)
			{
				item.SetBottle(bottle, 1);
				break;
			}
			if (item.Bottle == bottle)
			{
				item.SetStackOnBottle(item.Stack + 1);
				break;
			}
		}
		Refresh();
	}

	/// <summary>
	/// Moves the contents of each slot into an empty slot just before it, so gaps left by a removal
	/// shift one place toward the front.
	/// </summary>
	public void MoveSlotsAfterRemove()
	{
		for (int i = 0; i < selectedBottles.Count; i++)
		{
			int index = i + 1;
			if (selectedBottles[i].Bottle == Bottle.NONE && i != selectedBottles.Count - 1 && selectedBottles[index].Bottle != 0)
			{
				selectedBottles[i].SetBottle(selectedBottles[index].Bottle, selectedBottles[index].Stack);
				selectedBottles[index].SetStackOnBottle(0);
			}
		}
	}

	private void ClearSlots()
	{
		foreach (ConsumeButton selectedBottle in selectedBottles)
		{
			selectedBottle.SetStackOnBottle(0);
		}
	}

	private void SetUpBottles()
	{
		confirmExpButton.Disable(Color.white);
		confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		ClearSlots();
		buttons[0].SetStackOnBottle(BottleManager.GetBottleStack(Bottle.HERO_XP_L));
		buttons[1].SetStackOnBottle(BottleManager.GetBottleStack(Bottle.HERO_XP_M));
		buttons[2].SetStackOnBottle(BottleManager.GetBottleStack(Bottle.HERO_XP_S));
		// A hero at max level gets no enabled inventory bottles, so nothing can be selected.
		if (hero.IsMaxLevel())
		{
			DisableBottles();
		}
		else
		{
			EnableBottles();
		}
		evoButton.gameObject.SetActive(hero.CanEvolve());
		PrepareText();
	}

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("Building." + Building.BUILDING_TYPE.HERO_SHOP);
		bool hasSeveralHeroes = HeroManager.DictionaryOfHeroes.Count > 1;
		nextHero.gameObject.SetActive(hasSeveralHeroes);
		prevHero.gameObject.SetActive(hasSeveralHeroes);
		hero = HeroManager.DictionaryOfHeroes[heroDetailsWindow.HeroId];
		CommonReferences.EAvatar avatar = hero.HeroType.ToEnum<CommonReferences.EAvatar>();
		heroSlot.sprite = CommonReferences.Get.SpriteReferences.First((CommonReferences.SpritePseudoDictionary adict) => adict.key == avatar).avatar;
		SetUpBottles();
	}

	public override void OnCloseButtonClick()
	{
		ElementManager.Get<HeroShopWindow>("WindowType." + WindowType.HERO_SHOP).currentDisplayMode = HeroShopWindow.DISPLAY_MODE.DEFAULT;
	}

	public override void OnWindowClose()
	{
		if (fx != null)
		{
			Object.Destroy(fx);
		}
	}

	private void PrepareText()
	{
		heroName.SetText(Translate.Simple(hero.Name));
		heroCurrLevel.SetText(hero.Level.ToString());
		nameBG.sprite = hero.GetHeroBanner();
		nextLevel.SetText(hero.Level);
		SetPercentToDefault();
		SetXPText(hero.Experience, hero.ExperienceNeededToLevel, hero.Level);
		heroClassIcon.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(hero.HeroType).Class);
	}

	private void DisableBottles()
	{
		foreach (ConsumeButton button in buttons)
		{
			button.Disable();
		}
	}

	private void EnableBottles()
	{
		// Empty stacks are skipped and keep whatever state they already had.
		foreach (ConsumeButton button in buttons)
		{
			if (button.Stack > 0)
			{
				button.Enable();
			}
		}
	}

	/// <summary>
	/// Builds the preview. The selected bottle values are summed, scaled by the talent multiplier
	/// and truncated, then added to the hero's current experience. The loop then spends per-level
	/// thresholds. Example: level 5 with 30 XP, thresholds 100 and 150, and 200 gained give 230,
	/// then 130 after one level. That sets levelToSet 6 and xpToSet 130 with a gain of 200.
	/// </summary>
	private void Refresh()
	{
		EnableBottles();
		levelToSet = 0;
		xpToSet = 0;
		int experience = 0;
		foreach (ConsumeButton selectedBottle in selectedBottles)
		{
			if (selectedBottle.Bottle != 0)
			{
				experience += selectedBottle.Stack * BottleManager.GetBottleValue(selectedBottle.Bottle);
			}
		}
		experience = (int)((float)experience * hero.Talent.GetExperienceMultiplier());
		int gain = 0;
		if (experience > 0)
		{
			int addedExperience = experience;
			gain = addedExperience;
			int levelsGained = 0;
			experience += hero.Experience;
			while (experience >= hero.ExperienceToSpecificLevel(levelsGained + hero.Level))
			{
				experience -= hero.ExperienceToSpecificLevel(levelsGained + hero.Level);
				levelsGained++;
				// On reaching the cap, leftover experience is dropped and the gain shown is only
				// what was used. Inventory bottles are disabled so no more can be added.
				if (hero.Level + levelsGained >= hero.MaxLevel)
				{
					gain = addedExperience - experience;
					experience = 0;
					DisableBottles();
					break;
				}
			}
			if (levelsGained > 0)
			{
				levelPrgoressBar.Percent = 0f;
			}
			else
			{
				SetPercentToDefault();
			}
			levelPrgoressBar.GainPercent = (float)experience / (float)hero.ExperienceToSpecificLevel(levelsGained + hero.Level);
			SetXPText(experience, hero.ExperienceToSpecificLevel(levelsGained + hero.Level), levelsGained + hero.Level, gain);
			if (levelsGained > 0)
			{
				nextLevel.SetText("<statGain>" + (hero.Level + levelsGained));
			}
			else
			{
				nextLevel.SetText(hero.Level.ToString());
			}
			confirmExpButton.Enable();
			confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			xpToSet = experience;
			levelToSet = levelsGained + hero.Level;
		}
		else
		{
			SetPercentToDefault();
			SetXPText(hero.Experience, hero.ExperienceNeededToLevel, hero.Level);
			nextLevel.SetText(hero.Level);
			confirmExpButton.Disable(Color.white);
			confirmExpButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		}
	}

	private void SetPercentToDefault()
	{
		levelPrgoressBar.Percent = (float)hero.Experience / (float)hero.ExperienceNeededToLevel;
		levelPrgoressBar.GainPercent = 0f;
	}

	/// <summary>
	/// At or above max level the text reads "Max" and the gain bar fills. The base bar is full only
	/// when no gain is shown.
	/// </summary>
	private void SetXPText(int xp, int limit, int lvl, int gain = 0)
	{
		string text = string.Empty;
		if (lvl >= hero.MaxLevel)
		{
			text = Translate.Simple("Max");
			levelPrgoressBar.GainPercent = 1f;
			levelPrgoressBar.Percent = ((gain == 0) ? 1 : 0);
		}
		else
		{
			text = "<symbols>E</>: " + SpecialMath.FormatNumber(xp) + "/" + SpecialMath.FormatNumber(limit);
		}
		if (gain != 0)
		{
			text = text + " <statGain>(+" + SpecialMath.FormatNumber(gain) + ")</>";
		}
		levelXPProgress.SetText(text);
	}

	/// <summary>
	/// The slot objects are plain classes, so this window forwards its per-frame update to all six
	/// of them.
	/// </summary>
	private void Update()
	{
		foreach (ConsumeButton button in buttons)
		{
			button.Update();
		}
		foreach (ConsumeButton selectedBottle in selectedBottles)
		{
			selectedBottle.Update();
		}
	}
}
