/*
 * Runs a window where the player puts collectable hero stones into input slots and pays to turn
 * them into stones of a chosen rarity or hero. It has two modes: upgrade uses five input slots,
 * and change uses one slot that holds a stack. It also has a regular and a special category, and
 * the special category scales stone counts by a ratio read from config. Clicks on available
 * buttons move stones into the selected slots through TransferHero, which keeps counts and
 * visibility in step. The transform buttons check the player's currency, then send a server
 * request. DisplayReward then returns the granted stones to the list and resets the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class TransformCollectablesScript: GenericWindow
{
	/// <summary>
	/// Number of input slots in upgrade mode. The slot builders add one more slot for the result.
	/// </summary>
	private const int UPGRADE_TRANSFORM = 5;
	/// <summary>
	/// Number of input slots in change mode. That single slot holds a stack, and
	/// CountOfTransformation tracks its size.
	/// </summary>
	private const int CHANGE_TRANSFORM = 1;

	private enum TransformType
	{
		REGULAR,
		SPECIAL
	}

	/// <summary>
	/// Chooses which visibility rules, which transform button and which enable check apply. The
	/// category buttons switch it.
	/// </summary>
	private TransformType selectedTansform;

    public ButtonScript modeChangeButton;
    public ButtonScript transformButton;
    public ButtonScript transformButton2;
    public ButtonScript infoButton;

	public ButtonScript regularTransform;
	public ButtonScript specialTransform;
	public ButtonScript selectedCat;

    public TextBoxWidthScript modeChangeButtonLabel;
    public TextBoxWidthScript transformButtonLabel;
    public TextBoxWidthScript transformButtonLabel2;
    public TextBoxWidthScript resultLabel;
	public TextBox modeChangeLabel;
	public TextBox transformLabel;
	public TextBox transformLabel2;
	public TextBox noStonesInfo;
	public TextBox counterLabel;
	public TextBox counterResultsLabel;
	public ButtonScript[] rarityButtons;
	public TextBox playerCurrency;

	private List<TransformCollectableButton> availableCollectables;
	private List<TransformCollectableButton> selectedCollectables;

	public GUIWrapPanel wrapPanel;
	public GUIWrapPanel wrapPanelRarity;
	public GUIScrollBehaviour availableScrollBehaviour;
	public Transform selectedAvatarsPos;

	private Vector3 avHeroSlotScale = new Vector3(1.0f, 1.0f, 1.0f);
	private Vector3 selUpgradingHeroSlotScale = new Vector3(0.8f, 0.8f, 1.0f);
	private Vector3 selChangeHeroSlotScale = new Vector3(1.2f, 1.2f, 1.0f);

	/// <summary>
	/// Stays null until SetOpenParams or the first BeforeWindowIsShown sets it. SetCost and the
	/// slot builders read `.Value` from it, so they need it set first.
	/// </summary>
	private Rarity? selectedRarity = null;
	private GameObject collectablesQuestionFx = null;
	private IDictionary<string, object> config = null;
	/// <summary>
	/// Per-transformation prices read by SetCost. Each final* field below is its price times
	/// CountOfTransformation.
	/// </summary>
	private int trophiesCost = 0;
	private int premiumCost = 0;
	private int primaryCost = 0;
	private int finalTrophiesCost = 0;
	private int finalPremiumCost = 0;
	private int finalPrimaryCost = 0;
	/// <summary>
	/// Stones used per special transformation, read from config as RatioAlt. Counts and transfers
	/// in the special category are multiplied by it.
	/// </summary>
	private int stonesRatio = 0;
	private int trophiesAltCost = 0;
	private int premiumAltCost = 0;
	private int finalTrophiesAltCost = 0;
	private int finalPremiumAltCost = 0;
	private int countOfTransformation = 0;
	/// <summary>
	/// Cleared whenever mode or open params change, so the next PrepareSlots reloads prices for the
	/// new mode and rarity.
	/// </summary>
	private bool costSet = false;
	private bool upgradeTransform = true;
	/// <summary>
	/// Set by PrepareSlots so that Update refreshes the wrap panel once on the next frame.
	/// </summary>
	private bool needRefresh = false;
	
	/// <summary>
	/// Every write recomputes all final costs and relabels the counters. This is why callers assign
	/// 0 after changing category, mode or cost.
	/// </summary>
	private int CountOfTransformation
	{
		get
		{
			return countOfTransformation;
		}
		set
		{
			countOfTransformation = value;
			// The counter shows stones used, and the results label shows transformations. For
			// example, in the special category with stonesRatio 3 and a count of 2, this reads
			// "x6" and the next line reads "x2".
			counterLabel.SetTextWithRender("x" + (countOfTransformation * ((selectedCat == regularTransform) ? 1 : stonesRatio)));
			counterResultsLabel.SetTextWithRender("x" + countOfTransformation);
			finalTrophiesCost = trophiesCost * countOfTransformation;
			finalPremiumCost = premiumCost * countOfTransformation;
			finalPrimaryCost = primaryCost * countOfTransformation;
			finalTrophiesAltCost = trophiesAltCost * countOfTransformation;
			finalPremiumAltCost = premiumAltCost * countOfTransformation;
			// Only the first positive base price among trophies, premium and primary is shown.
			// When the count is 0, the unit price is shown instead of 0.
			if(trophiesCost > 0)
			{
                transformLabel.SetTextWithRender(SpecialIcons.GetTrophies(countOfTransformation == 0 ? trophiesCost : finalTrophiesCost));
			}
			else
			if(premiumCost > 0)
			{
                transformLabel.SetTextWithRender(SpecialIcons.GetPremium(countOfTransformation == 0 ? premiumCost : finalPremiumCost));
			}
			else
			if(primaryCost > 0)
			{
				transformLabel.SetTextWithRender(SpecialIcons.GetPrimary(countOfTransformation == 0 ? primaryCost : finalPrimaryCost));
			}
            transformLabel2.SetTextWithRender(SpecialIcons.GetTrophies(countOfTransformation == 0 ? trophiesAltCost : finalTrophiesAltCost) + SpecialIcons.GetPremium(countOfTransformation == 0 ? premiumAltCost : finalPremiumAltCost));
		}
	}
	
    /// <summary>
    /// Creates both slot lists, which every other method assumes exist. It also wires all button
    /// callbacks once; their behaviour depends on the mode and category state at click time.
    /// </summary>
    public override void OnWindowManagerStart()
	{
		SetGlowOnCategory(regularTransform);
		availableCollectables = new List<TransformCollectableButton>();
		selectedCollectables = new List<TransformCollectableButton>();
		resultLabel.SetText(Translate.Simple("TransformCollectables.Result"));
		modeChangeButtonLabel.SetText(Translate.Simple("TransformCollectables.Mode"));
		transformButtonLabel.SetText(Translate.Simple("TransformCollectables.Transform"));
        transformButtonLabel2.SetText(Translate.Simple("TransformCollectables2.Transform"));
		noStonesInfo.SetTextWithRender(Translate.Simple("TransformCollectable.NoStones"));
		// Every click flips between upgrade and change mode and rebuilds the slots.
		modeChangeButton.OnClickMethod = () =>
        {
			ChangeMode();
		};
        
        infoButton.OnClickMethod = () =>
        {
			SpeechBubble.ShowHelper(null, true, .5f, null);
			// The help bubbles depend on the current mode: two are shown for upgrade and one for
			// change.
			if(upgradeTransform)
			{
				SpeechBubble.AddBubble(Translate.Simple("TransformCollectables.Upgrade.Info1"), true, null);
				SpeechBubble.AddBubble(Translate.Simple("TransformCollectables.Upgrade.Info2"), true, null);
			}
			else
			{
				SpeechBubble.AddBubble(Translate.Simple("TransformCollectables.Change.Info"), true, null);
			}
            SpeechBubble.HideHelper(true);
        };
        
        transformButton.OnClickMethod = () =>
        {
			List<string> collectablesToUse = new List<string>();
			// Stops before the last slot because that slot is the result slot added by
			// PrepareSelectedCollectables, so only input heroes are collected.
			for(int i = 0; i < selectedCollectables.Count - 1; i++)
			{
				collectablesToUse.Add(((HeroType)selectedCollectables[i].HeroNum).ToString());
			}
			// The current window is captured so that, after a detour to the shop, the callbacks
			// can reopen this window, refill the slots and click again.
			WindowType currentWindow = WindowManager.CurrentWindow;
			// The currency is chosen in a fixed order: premium first, then trophies, then primary.
			// Only the first positive final cost is charged.
			if(finalPremiumCost > 0)
			{
				if(GameData.Premium < finalPremiumCost)
				{
					int premiumCost = finalPremiumCost - GameData.Premium;
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", premiumCost.ToString()), () =>
					{
						// Runs after the shop closes. Reopening the window rebuilds the slots, so
						// Refill puts the same heroes back before the click is retried.
						DialogWindow.LastAction = () =>
                        {
							WindowManager.OpenWindow(currentWindow);
							Refill(collectablesToUse);
							transformButton.OnClickMethod();
						};
						WindowManager.OpenShopAtPremium();
					});
				}
				else
				{
					// Premium is only spent after the player confirms in the dialog. The trophy
					// and primary branches below charge at once.
					DialogWindow.AddMessage(Translate.Simple("Dialog.TransformCollectable.Title"), Translate.Var("Dialog.TransformCollectable.Body", SpecialIcons.GetPremium(finalPremiumCost)), () =>
					{
						GameData.SpendPremium(finalPremiumCost);
						SendGSEvent(collectablesToUse, finalPremiumCost, 0, 0, CountOfTransformation);
					});
				}
			}
			else
			if(finalTrophiesCost > 0)
			{
				if(GameData.Trophies < finalTrophiesCost)
				{
					// This local shadows the trophiesCost field and holds only the missing amount
					// shown to the player.
					int trophiesCost = finalTrophiesCost - GameData.Trophies;
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoTrophies.Title"), Translate.VarMultiline("Dialog.NoTrophies.Body", trophiesCost.ToString()), () =>
					{
						DialogWindow.LastActionTrophies = () =>
                        {
							WindowManager.OpenWindow(currentWindow);
							Refill(collectablesToUse);
							// After the trophy shop the slot layout and visibility are also
							// rebuilt before the retry, unlike the premium path.
							PrepareSlots();
							CheckIfAllSlotsAreOccupied();
							CheckAllSlots();
							transformButton.OnClickMethod();
						};
						WindowManager.OpenShopAtTrophiesAndKnowledge(true);
					});
				}
				else
				{
					GameData.UseTrophies(finalTrophiesCost);
					SendGSEvent(collectablesToUse, 0, finalTrophiesCost, 0, CountOfTransformation);
				}
			}
			else
			if(finalPrimaryCost > 0)
			{
				int primary = GameData.VillageOwner.Primary;
				if(finalPrimaryCost > primary)
				{
					// The missing primary is converted to a premium price. The event is then sent
					// with only the primary the player owns and usePremium set to 1.
					int premiumToBuyDialogCost = GameData.CurrencyExchange(finalPrimaryCost - primary);
					DialogWindow.UsePremiumToBuyDialog(premiumToBuyDialogCost, primary, finalPrimaryCost - primary, true, () =>
					{
						SendGSEvent(collectablesToUse, premiumToBuyDialogCost, 0, primary, CountOfTransformation, 1);
					}, () =>
                    {
						WindowManager.OpenWindow(currentWindow);
						Refill(collectablesToUse);
						transformButton.OnClickMethod();
					});
				}
				else
				{
					GameData.SpendPrimary(finalPrimaryCost);
					SendGSEvent(collectablesToUse, 0, 0, finalPrimaryCost, CountOfTransformation);
				}
			}
        };
        
        // Special-category purchase. It pays both alternative prices, premium and trophies,
        // together, and it needs a target hero picked in the hero selector.
        transformButton2.OnClickMethod = () =>
        {
			List<string> collectablesToUse = new List<string>();
			for(int i = 0; i < selectedCollectables.Count - 1; i++)
			{
				collectablesToUse.Add(((HeroType)selectedCollectables[i].HeroNum).ToString());
			}
			WindowType currentWindow = WindowManager.CurrentWindow;
			// Both shortfall checks sit inside this branch, so the trophy check and the selector
			// only run when the alternative premium cost is positive.
			if(finalPremiumAltCost > 0)
			{
				if(GameData.Premium < finalPremiumAltCost)
				{
					int premiumCost = finalPremiumAltCost - GameData.Premium;
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", premiumCost.ToString()), () =>
					{
						DialogWindow.LastAction = () =>
						{
							WindowManager.OpenWindow(currentWindow);
							Refill(collectablesToUse);
							transformButton2.OnClickMethod();
						};
						WindowManager.OpenShopAtPremium();
					});
				}
				else
				if(GameData.Trophies < finalTrophiesAltCost)
				{
					int trophiesCost = finalTrophiesAltCost - GameData.Trophies;
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoTrophies.Title"), Translate.VarMultiline("Dialog.NoTrophies.Body", trophiesCost.ToString()), () =>
					{
						DialogWindow.LastActionTrophies = () =>
						{
							WindowManager.OpenWindow(currentWindow);
							Refill(collectablesToUse);
							PrepareSlots();
							CheckIfAllSlotsAreOccupied();
							CheckAllSlots();
							transformButton2.OnClickMethod();
						};
						WindowManager.OpenShopAtTrophiesAndKnowledge(true);
					});
				}
				else
				{
					// Count and costs are copied into locals before the selector and dialog
					// callbacks run. This way later writes to the fields cannot change what is
					// shown or charged.
					int countOftransTMP = CountOfTransformation;
					int finalPremiumAltTMP = finalPremiumAltCost, finalTrophiesAltTMP = finalTrophiesAltCost;
                    HeroListWindow.OpenAsSelector(HeroListWindow.Filter_NonLegendaryThreeStars, (Hero hero) =>
					{
						DialogWindow.AddMessage(Translate.Simple("Dialog.TransformCollectable2.Title"), Translate.WithParamsMultiline("Dialog.TransformCollectable2.Body",
                            (countOftransTMP * stonesRatio) + " " + Translate.Simple("Hero." + collectablesToUse[0]), 
                            SpecialIcons.GetTrophies(finalTrophiesAltTMP) + 
                            SpecialIcons.GetPremium(finalPremiumAltTMP),
                            countOftransTMP,
                            Translate.Simple("Hero." + hero.HeroType)), () =>
                        {
						// Passed to the server event so the slots are rebuilt once the request
						// completes.
						SimpleDelegate d = () =>
							{
								PrepareSlots();
								CheckAllSlots();
							};
							GameData.UseTrophies(finalTrophiesAltTMP);
							GameData.SpendPremium(finalPremiumAltTMP);
							SendGSEvent(collectablesToUse, finalPremiumAltTMP, finalTrophiesAltTMP, 0, countOftransTMP, 0, 1, hero.HeroType.ToString(), d);
						});
                    });
                }
			}
        };
        
		regularTransform.OnClickMethod = () =>
		{
			// Clicking the category that is already selected does nothing. Switching resets the
			// count before the slots are rechecked and rebuilt.
			if(selectedCat != regularTransform)
			{
				selectedTansform = TransformType.REGULAR;
				SetGlowOnCategory(regularTransform);
				CountOfTransformation = 0;
				CheckAllSlots();
				CheckIfAllSlotsAreOccupied();
				PrepareSlots();
			}
		};

		specialTransform.OnClickMethod = () =>
		{
			if(selectedCat != specialTransform)
			{
				selectedTansform = TransformType.SPECIAL;
				SetGlowOnCategory(specialTransform);
				CountOfTransformation = 0;
				CheckAllSlots();
				CheckIfAllSlotsAreOccupied();
				PrepareSlots();
			}
		};

		CheckIfAllSlotsAreOccupied();
	}

	/// <summary>
	/// Moves the glow from the old category button to the new one and records the choice in
	/// selectedCat. Several places compare selectedCat with regularTransform to pick the stone
	/// multiplier.
	/// </summary>
	private void SetGlowOnCategory(ButtonScript categoryButton)
	{
		if((selectedCat != null)&&(selectedCat != categoryButton))
		{
			GlowScript.DeleteGlow(selectedCat.gameObject);
		}
		GlowScript.CreateGlow(categoryButton.gameObject, GlowScript.GLOW_TYPE.SQUARE);
		selectedCat = categoryButton;
	}

	public override void OnGameLoadCompleted()
    {
        // Holds cost tables keyed by "UPGRADE" or "CHANGE", then by rarity name. SetCost depends
        // on this being loaded first.
        config = CacheManager.ReadMisc(MiscCache.COLLECTABLES_TRANSFORM);
    }

	/// <summary>
	/// Puts previously used heroes back into the input slots by index and takes their stones out of
	/// the available list again. The list must not be longer than selectedCollectables.
	/// </summary>
	void Refill(List<string> collectablesToUse)
	{
		for(int i = 0; i < collectablesToUse.Count; i++)
		{
			availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Remove(selectedCollectables[i].icon.sharedMaterial);
			// Converts the stored enum name back to its integer hero number.
			int heroType = (int)SpecialMath.ToEnum<HeroType>(collectablesToUse[i]);
			selectedCollectables[i].HeroNum = heroType;
			TransferHero(false, heroType, 1);
			selectedCollectables[i].Enable();
			availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Add(selectedCollectables[i].icon.sharedMaterial);
			availableScrollBehaviour.ScrollManager.RequestMaterialUpdate();
		}
	}

	/// <summary>
	/// Shows a global lock while the request runs. Only the change mode sends
	/// GS_Events.CollectablesChangeTransform, with collectablesToUse[0] as the source hero.
	/// </summary>
	void SendGSEvent(List<string> collectablesToUse, int premium, int trophies, int primary, int CountOfTransformation, int usePremium = 0, int altType = 0, string selectedHero = "not selected", SimpleDelegate sd = null)
	{
		LockItem lockItem = GlobalLock.Create();
		lockItem.text = Translate.Simple("OneMoment");
		lockItem.minimalTime = 0;
		if(!upgradeTransform)
        {
            GS_Events.RequestEvent(GS_Events.CollectablesChangeTransform, collectablesToUse[0], CountOfTransformation, usePremium, premium, trophies, primary, lockItem, altType, selectedHero, stonesRatio, sd);
        }
	}

	/// <summary>
	/// Sets the mode and rarity from outside. It clears costSet so the next PrepareSlots reads the
	/// prices for that combination.
	/// </summary>
	public void SetOpenParams(Rarity rarity, bool upgrade)
	{
		upgradeTransform = upgrade;
		costSet = false;
		RefreshChangeInfo();
        RefreshSelectedRarityInfo(rarity);
    }

	public void RefreshPlayerCurrency()
	{
		playerCurrency.SetTextWithRender(SpecialMath.ShortenedNumberNotation(GameData.Trophies) + "<symbols>C</>" + SpecialMath.ShortenedNumberNotation(GameData.Premium) + "<symbols>$</>");
	}

	/// <summary>
	/// The rarity buttons are indexed in reverse enum order. With four rarities, for example, value
	/// 0 maps to button 3. The old button is dimmed to 0.6 alpha and the new one is shown at full
	/// alpha.
	/// </summary>
	private void RefreshSelectedRarityInfo(Rarity rarity)
	{
		if(selectedRarity != null)
		{
			rarityButtons[System.Enum.GetNames(typeof(Rarity)).Length - (int)selectedRarity.Value - 1].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.6f);
        }
        selectedRarity = rarity;
        rarityButtons[System.Enum.GetNames(typeof(Rarity)).Length - (int)selectedRarity.Value - 1].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Rebuilds every slot from the prefab after destroying the old ones. Prices are only reloaded,
	/// and the count only reset, while costSet is false.
	/// </summary>
	private void PrepareSlots()
	{
		DestroyAll();
		GameObject hcPrefab = ResourceManager.Load("GUI/Prefabs/TransformCollectableButton");
		PrepareSelectedCollectables(hcPrefab);
		PrepareAvailableCollectables(hcPrefab);
		
		needRefresh = true;

		if(!costSet)
		{
			SetCost();
			CountOfTransformation = 0;
			costSet = true;
		}
	}

	private void SetCost()
	{
		// The config path is mode section, then rarity name, then a table of integer prices and
		// the alternative ratio. A missing key throws.
		IDictionary<string, object> currentCfg = (IDictionary<string, object>)((IDictionary<string, object>)config[upgradeTransform ? "UPGRADE" : "CHANGE"])[(selectedRarity).ToString()];
		premiumCost = SpecialMath.ToInt(currentCfg["Premium"]);
		trophiesCost = SpecialMath.ToInt(currentCfg["Trophies"]);
		primaryCost = SpecialMath.ToInt(currentCfg["Primary"]);
		premiumAltCost = SpecialMath.ToInt(currentCfg["PremiumAlt"]);
		trophiesAltCost = SpecialMath.ToInt(currentCfg["TrophiesAlt"]);
		stonesRatio = SpecialMath.ToInt(currentCfg["RatioAlt"]);
	}

    private void RefreshChangeInfo()
    {
		// Hides the first rarity button in upgrade mode and shows it in change mode.
		rarityButtons[0].gameObject.SetActive(!upgradeTransform);
        // Shows the exchange rate as input shards to one output: 5 to 1 in upgrade, 1 to 1 in
        // change.
        modeChangeLabel.SetTextWithRender(SpecialIcons.GetShard(upgradeTransform ? UPGRADE_TRANSFORM : CHANGE_TRANSFORM)  + ": " + SpecialIcons.GetShard(CHANGE_TRANSFORM));
		wrapPanelRarity.Refresh();
    }

    private void ChangeMode()
    {
		// Clearing costSet before PrepareSlots makes the rebuild load the new mode's prices.
		// RefreshChangeInfo then updates the labels for that mode.
		upgradeTransform = !upgradeTransform;
		costSet = false;
		if(upgradeTransform && selectedRarity == Rarity.COMMON)
		{
			PrepareSlots();
		}
		else
		{
			PrepareSlots();
		}
		RefreshChangeInfo();
    }

	#region IWindow implementation

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("TransformCollectables.Title");
		// On the first show without SetOpenParams, COMMON is chosen and ChangeMode flips
		// upgradeTransform from its initial true, so the window opens in change mode.
		if(selectedRarity == null)
		{
			selectedRarity = Rarity.COMMON;
			ChangeMode();
		}
		else
		{
			PrepareSlots();
		}
		BottlePanelScript BotPan = ElementManager.Get<BottlePanelScript>("BottlePanel");
		BotPan.Show(true);
		BotPan.SelectButton(BotPan.transformCollectables);
		RefreshPlayerCurrency();
		CheckIfAllSlotsAreOccupied();
		// The count is reset last so the labels show unit prices for whatever cost was loaded
		// above.
		CountOfTransformation = 0;
	}

	/// <summary>
	/// Returns the local position for a slot. In upgrade mode, ids 0–4 form an arc of inputs and id
	/// 5 is the centred result. In change mode, only ids 0 and 1 are used, as input and result.
	/// Unknown ids fall back to id 0.
	/// </summary>
	private Vector3 GetSelectedPosition(int id)
	{
		switch(id)
		{
		case 0:
		default:
			return upgradeTransform ? new Vector3(-2.75f, 0.125f, 0.0f) : new Vector3(-1.2f, -0.5f, 0.0f);
		case 1:
			return upgradeTransform ? new Vector3(-2.0f, -1.8f, 0.0f) : new Vector3(1.2f, -0.5f, 0.0f);
		case 2:
			return new Vector3(0.0f, -2.5f, 0.0f);
		case 3:
			return new Vector3(2.0f, -1.8f, 0.0f);
		case 4:
			return new Vector3(2.75f, 0.125f, 0.0f);
		case 5:
			return new Vector3(0.0f, -0.3f, 0.0f);
		}
	}

    private void Update()
    {
        if(needRefresh)
        {
	        wrapPanel.Refresh();
	        needRefresh = false;
        }
    }

	/// <summary>
	/// Walks every HeroType value, skips those that HeroManager excludes, and keeps those whose
	/// configured rarity equals the argument.
	/// </summary>
	public List<HeroType> GetCollectablesList(Rarity rarity)
	{
		HeroType[] allCollectables = (HeroType[])System.Enum.GetValues(typeof(HeroType));
		List<HeroType> collectablesList = new List<HeroType>();
		for(int i = 0; i < allCollectables.Length; i++)
		{
			if(HeroManager.ShouldSkipHero(allCollectables[i]))
			{
				continue;
			}
			
			Rarity heroRarity = HeroConfig.Get(SpecialMath.ToEnum<HeroType>(allCollectables[i])).rarity;
			if(rarity == heroRarity)
			{
				collectablesList.Add(allCollectables[i]);
			}
		}
		return collectablesList;
	}

	/// <summary>
	/// First hides and desaturates both transform buttons. Then it shows only the current
	/// category's button and enables it when that category's condition holds.
	/// </summary>
	private void CheckIfAllSlotsAreOccupied()
    {
		transformButton.gameObject.SetActive(false);
        transformButtonLabel.gameObject.SetActive(false);
        transformButton2.gameObject.SetActive(false);
        transformButtonLabel2.gameObject.SetActive(false);
        transformButton.Disable(Color.white);
        transformButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        transformButton2.Disable(Color.white);
        transformButton2.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

		switch(selectedTansform)
		{
		case TransformType.REGULAR:
			transformButton.gameObject.SetActive(true);
	        transformButtonLabel.gameObject.SetActive(true);
			// Regular transform is only allowed once at least one transformation has been counted.
			if(countOfTransformation > 0)
			{
				transformButton.Enable();
                transformButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
			}
			break;

		case TransformType.SPECIAL:
			transformButton2.gameObject.SetActive(true);
	        transformButtonLabel2.gameObject.SetActive(true);
			Hero thatHero = null;
			// Finds the owned hero that matches the first input slot. If several match, the last
			// one in the dictionary wins.
			foreach (KeyValuePair<int, Hero> item in HeroManager.DictionaryOfHeroes)
			{
				if(selectedCollectables.Count > 0 && selectedCollectables[0].HeroType == item.Value.HeroType)
				{
					thatHero = item.Value;
				}
			}
			if(thatHero != null && thatHero.Stars == 3 && thatHero.Rarity == Rarity.LEGEND)
			{
				transformButton2.Enable();
                transformButton2.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
			break;
		}
    }

	/// <summary>
	/// Handles the server reward. It adds each granted stack back to the available stones, and for
	/// every input slot it plays a burst coloured for the target rarity, then empties the slot.
	/// </summary>
	public void DisplayReward(List<Bottle> bottles, List<int> stacks)
	{
		RefreshPlayerCurrency();
		for(int i = 0; i < bottles.Count; i++)
		{
            // The hero type name is taken from the bottle's string form without its first two
            // characters.
            TransferHero(true, (int)SpecialMath.ToEnum<HeroType>(bottles[i].ToString().Substring(2)), stacks[i]);
		}
		RefreshScroll();
		// In upgrade mode the result is one rarity above the input rarity. In change mode it is
		// the same rarity.
		Rarity targetRarity = (Rarity)(upgradeTransform ? (int)selectedRarity.Value + 1 : (int)selectedRarity.Value);
		GameObject boomEffectPrefab = Resources.Load<GameObject>("FxPrefabs/CollectableTransformBoomFx");
		for(int i = 0; i < selectedCollectables.Count - 1; i++)
		{
			GameObject effect = Instantiate(boomEffectPrefab) as GameObject;
			effect.GetComponent<ParticleColorScript>().SetColor(ParticleColorScript.GetRarityColor(targetRarity));
			effect.transform.parent = selectedCollectables[i].transform;
			effect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			effect.transform.localPosition = new Vector3(0.0f, 0.0f, -2.65f);
			selectedCollectables[i].HeroNum = 0;
			selectedCollectables[i].Disable(Color.white);
		}
		CountOfTransformation = 0;
		CheckIfAllSlotsAreOccupied();
		CheckAllSlots();
	}

	/// <summary>
	/// Builds amount + 1 slots under selectedAvatarsPos. The last one is the result slot and
	/// carries the question-mark effect. The others are input slots that give their stones back
	/// when clicked.
	/// </summary>
	private void PrepareSelectedCollectables(GameObject sourcePrefab)
	{
		int amount = (upgradeTransform ? UPGRADE_TRANSFORM : CHANGE_TRANSFORM);

		for(int i = 0; i < amount + 1; i++)
		{
			TransformCollectableButton hcSlot = Instantiate(sourcePrefab).GetComponent<TransformCollectableButton>();
			hcSlot.Init();
			SetCollectablesOnSlot(hcSlot, HeroType.UNKNOWN, selectedAvatarsPos, false, upgradeTransform ? selUpgradingHeroSlotScale : selChangeHeroSlotScale);
			hcSlot.transform.localPosition = GetSelectedPosition(i);
			if(i == amount)
			{
				hcSlot.ShowSimpleVersion(selectedRarity.Value);
				hcSlot.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
				// The effect is created only when none exists. DestroyAll clears the reference, so
				// each rebuild gets one fresh effect.
				if(collectablesQuestionFx == null)
				{
					collectablesQuestionFx = Instantiate(Resources.Load<GameObject>("FxPrefabs/CollectablesQuestion")) as GameObject;
					collectablesQuestionFx.transform.parent = hcSlot.transform;
					collectablesQuestionFx.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
					collectablesQuestionFx.transform.localPosition = new Vector3(0.0f, 0.0f, -0.15f);
				}
			}
			else
			{
				hcSlot.ShowSimpleVersion((Rarity)((upgradeTransform ? (int)selectedRarity.Value + 1 : (int)selectedRarity.Value)));
				hcSlot.onTransfer = () =>
				{
					// Empty slots, with HeroNum 0, ignore clicks.
					if(hcSlot.HeroNum != 0)
					{
						TransferHero(true, hcSlot.HeroNum, 1);
						if(!upgradeTransform)
							CountOfTransformation--;
						// In change mode one stone comes back per click, and the slot only empties
						// when the stack reaches 0. In upgrade mode each slot holds one stone and
						// empties at once.
						if(upgradeTransform || CountOfTransformation == 0)
						{
							hcSlot.HeroNum = 0;
							hcSlot.Disable(Color.white);
						}
						RefreshScroll();
						CheckIfAllSlotsAreOccupied();
					}
				};
			}
			// All slots start disabled. An input slot counts as free exactly while it is disabled.
			hcSlot.Disable(Color.white);
			selectedCollectables.Add(hcSlot);
		}
	}

	/// <summary>
	/// Creates one button per hero of the target rarity in the wrap panel. Panel-driven refreshes
	/// are locked during the build, and the panel is refreshed once at the end.
	/// </summary>
	private void PrepareAvailableCollectables(GameObject sourcePrefab)
	{
		wrapPanel.LockRefreshFromEvents = true;
		// Upgrade mode lists heroes one rarity above selectedRarity, and change mode lists heroes
		// of the same rarity.
		List<HeroType> tmp = GetCollectablesList((Rarity)(upgradeTransform ? (int)selectedRarity.Value + 1 : (int)selectedRarity.Value));
		bool hideNoStonesInfo = true;
		foreach(var item in tmp)
		{
			TransformCollectableButton hcSlot = Instantiate(sourcePrefab).GetComponent<TransformCollectableButton>();
			hcSlot.Init();
			SetCollectablesOnSlot(hcSlot, item, wrapPanel.transform, true, avHeroSlotScale);

			hcSlot.onTransfer = () =>
			{				
				HeroCreatingButtonScript createdButton = null;
				if(upgradeTransform)
				{
					// Upgrade mode uses the first free input slot. If all five are filled,
					// createdButton stays null and the no-free-slots dialog is shown.
					for(int i = 0; i < UPGRADE_TRANSFORM; i++)
					{
						if(selectedCollectables[i].IsDisabled)
						{
							createdButton = selectedCollectables[i];
							break;
						}
					}
				}
				else
				{
					// Change mode first returns the whole current stack to its hero. For example,
					// if slot 0 holds A ×2 and A is clicked, 2 go back, the count becomes 3 and 3
					// are taken. If B is clicked instead, the count resets to 0, becomes 1, and 1
					// of B is taken.
					if(!selectedCollectables[0].IsDisabled)
					{
						TransferHero(true, selectedCollectables[0].HeroNum, CountOfTransformation);
						if(selectedCollectables[0].HeroNum != hcSlot.HeroNum)
						{
							CountOfTransformation = 0;
						}
					}
					createdButton = selectedCollectables[0];
					CountOfTransformation ++;
				}
				
				if(createdButton != null)
				{
					TransferHero(false, hcSlot.HeroNum, upgradeTransform ? 1 : CountOfTransformation);
					// The list is only re-laid out when this button ran out of stones or the
					// slot's hero changes.
					if(hcSlot.StonesCount == 0 || selectedCollectables[0].HeroNum != hcSlot.HeroNum)
					{
						RefreshScroll();
					}

					// The icon material is removed from the scroll's update list and added again
					// after the hero changes, so the scroll manager picks up the new material.
					availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Remove(createdButton.icon.sharedMaterial);
					createdButton.HeroNum = hcSlot.HeroNum;
					createdButton.Enable();
					availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Add(createdButton.icon.sharedMaterial);
					availableScrollBehaviour.ScrollManager.RequestMaterialUpdate();
					CheckIfAllSlotsAreOccupied();
				}
				else
				{
					DialogWindow.AddMessage(Translate.Simple("TransformCollectables.NoFreeSlotsDialog.Title"), Translate.Simple("TransformCollectables.NoFreeSlotsDialog.Body"), null, false);
				}
			};

			availableCollectables.Add(hcSlot);
			if(!HideIfNotMeetingConditions(hcSlot))
			{
				hideNoStonesInfo = false;
			}
		}

		// The no-stones notice shows only when no created button stayed visible.
		noStonesInfo.gameObject.SetActive(hideNoStonesInfo);

		wrapPanel.Refresh();
		availableScrollBehaviour.ScrollManager.SetScrollToSoftLimitTop();
	}
	
	/// <summary>
	/// Keeps the scroll offset if the content was and still is taller than the visible area.
	/// Otherwise it scrolls back to the top. The panel is refreshed again after the scroll change.
	/// </summary>
	void RefreshScroll()
	{
		Vector2 whereAreU = availableScrollBehaviour.ScrollManager.Scroll;
		bool wasLongerThanVisible = wrapPanel.ElementsSize.y > availableScrollBehaviour.WorkingArea.height;
		wrapPanel.Refresh();
		if(wrapPanel.ElementsSize.y > availableScrollBehaviour.WorkingArea.height && wasLongerThanVisible)
		{
			availableScrollBehaviour.SetScrollY(whereAreU.y);
		}
		else
		{
			availableScrollBehaviour.ScrollManager.SetScrollToSoftLimitTop();
		}
		wrapPanel.Refresh();
	}

	/// <summary>
	/// Returns true when the button ends up hidden. Regular needs at least one stone. Special needs
	/// stonesRatio stones and an owned, non-invader, three-star legendary hero of that type.
	/// </summary>
	private bool HideIfNotMeetingConditions(TransformCollectableButton hcSlot)
	{
		bool shouldBeVisible = false;
		Hero tmpHero = null;
		switch(selectedTansform)
		{
		case TransformType.REGULAR:
			shouldBeVisible = (hcSlot.StonesCount >= 1);
			break;
			
		case TransformType.SPECIAL:
			foreach (KeyValuePair<int, Hero> item in HeroManager.DictionaryOfHeroes)
			{
				if(hcSlot.HeroType == item.Value.HeroType)
				{
					// Skips the hero the invader manager currently holds and keeps searching for
					// another owned hero of that type.
					if(InvadersManager.Instance.InvaderHero == item.Value)
					{
						continue;
					}
					tmpHero = item.Value;
					break;
				}
			}
			shouldBeVisible = (hcSlot.StonesCount >= stonesRatio && tmpHero != null && tmpHero.Stars == 3 && tmpHero.Rarity == Rarity.LEGEND && tmpHero != InvadersManager.Instance.InvaderHero);
			break;
		}
		// The button is detached from its parent while its active state changes and reattached
		// afterwards. This happens only when the state actually changes.
		if(hcSlot.gameObject.activeSelf != shouldBeVisible)
		{
			Transform parent = hcSlot.gameObject.transform.parent;
			hcSlot.gameObject.transform.parent = null;
			hcSlot.gameObject.SetActive(shouldBeVisible);
			hcSlot.gameObject.transform.parent = parent;
		}
		
		return !shouldBeVisible;
	}

	/// <summary>
	/// Reapplies the visibility rules to every available button, for example after a category
	/// switch changes which rules apply.
	/// </summary>
	private void CheckAllSlots()
	{
		foreach(TransformCollectableButton item in availableCollectables)
		{
			selectedCollectables[0].HeroNum = 0;
			HideIfNotMeetingConditions(item);
		}
	}

	/// <summary>
	/// Parents, positions, scales and enables a slot. It also re-registers the slot's icon material
	/// with the scroll manager so the new hero's material is updated.
	/// </summary>
	private void SetCollectablesOnSlot(TransformCollectableButton slot, HeroType heroType, Transform parent, bool scrollY, Vector3 scale)
	{
		availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Remove(slot.icon.sharedMaterial);
		
		slot.transform.parent = parent;
		slot.transform.localPosition = StaticDefinition.Vector3Zero;
		slot.HeroNum = (int)heroType;
		slot.transform.localScale = scale;
		slot.Enable();
		
		availableScrollBehaviour.ScrollManager.CustomMaterialsToUpdate.Add(slot.icon.sharedMaterial);
		availableScrollBehaviour.ScrollManager.RequestMaterialUpdate();
	}

	/// <summary>
	/// Moves stones for one hero between the available list and the slots. It adds when toAvailable
	/// is true and subtracts otherwise, then recomputes which buttons are visible and whether any
	/// button has enough stones left.
	/// </summary>
	private void TransferHero(bool toAvailable, int type, int count = 1)
	{
		// The special category works in whole ratios. For example, a count of 2 at stonesRatio 3
		// moves 6 stones.
		count *= (selectedCat == regularTransform) ? 1 : stonesRatio;
		bool allLackingStones = true;
		foreach(TransformCollectableButton hcButton in availableCollectables)
		{
			if(hcButton.HeroNum == type)
			{
				hcButton.StonesCount += (toAvailable ? count : - count);
				HideIfNotMeetingConditions(hcButton);
			}
			if (hcButton.StonesCount >= (selectedCat == regularTransform ? 1 : stonesRatio))
			{
				allLackingStones = false;
			}
			else
			{
				// Buttons that fall below the category's minimum are released.
				hcButton.Release();
			}
		}
		noStonesInfo.gameObject.SetActive(allLackingStones);
	}

	/// <summary>
	/// Destroys all slots and hides the bottle panel. BeforeWindowIsShown rebuilds them through
	/// PrepareSlots or ChangeMode the next time the window opens.
	/// </summary>
	public override void OnWindowClose()
	{
		DestroyAll();
		ElementManager.Get<BottlePanelScript>("BottlePanel").Show(false);
	}
	
	private void DestroyAll()
	{
		// Available buttons are deactivated before the deferred Destroy, so they disappear
		// immediately. Both lists are then cleared so the rebuild starts empty.
		foreach(var item in availableCollectables)
		{
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
		availableCollectables.Clear();
		
		foreach(var item in selectedCollectables)
		{
			Destroy(item.gameObject);
		}
		selectedCollectables.Clear();
		Destroy(collectablesQuestionFx);
		collectablesQuestionFx = null;
	}
	
	#endregion
}
