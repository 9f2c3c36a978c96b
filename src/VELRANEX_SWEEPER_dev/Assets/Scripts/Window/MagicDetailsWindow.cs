/*
 * Runs the spell details window. On start it builds one scrollable slot per spell type and wires
 * the upgrade, category and info buttons. Each frame it repositions the slots, passes click
 * permission to them and redraws text when flagged. The shown spell (mc) must be set through
 * RefreshProperties or SetMagic before any refresh, because slots call SetMagic on click and
 * IsCurrent every frame. Redraws are gated by the shared GameData.Magic.GUIChangedUpgrade flag
 * together with forceRefreshGUI.
 */
using UnityEngine;
using System;

public class MagicDetailsWindow : GenericWindow
{
	//Icon of object
	public SpriteRenderer iconRenderer;

	public TextBoxWidthScript nameLabel;
	public TextBoxWidthScript levelLabel;
	public CatlikeCoding.TextBox.TextBox upgradeLabel;
	public TextBoxWidthScript upgradeCostLabel;
	public CatlikeCoding.TextBox.TextBox descriptionLabel;
	public CatlikeCoding.TextBox.TextBox statNamesLabel;
	public CatlikeCoding.TextBox.TextBox statValuesLabel;
	public CatlikeCoding.TextBox.TextBox progressLabel;

	public ButtonScript upgradeButton;
	public ButtonScript defenseInfo;
	
	//Object being shown in details window
	MagicConfig mc;
	/// <summary>
	/// Forces the next RefreshGUI to rebuild even when GUIChangedUpgrade is already set; RefreshGUI
	/// clears it.
	/// </summary>
	bool forceRefreshGUI;
	
	//Shader Area
	public GameObject shaderArea;
	private ScrollingManagerX scrollManagerX;
	private MagicSlotScript[] magicSlots;
	private float buttonWidth;
	public float SpaceBetweenSlots = 0.2f;
	
	public ProgressBarScript progressBar;

public ButtonScript offenseCat;
	public ButtonScript defenseCat;
	public ButtonScript selectedCat;

	public override void OnWindowManagerStart()
	{
		// In right-to-left mode the stat name and value columns trade places, and the description
		// aligns the other way.
		if (GlobalController.ModeRightToLeft)
		{
			SpecialMath.Swap(statNamesLabel, statValuesLabel, new Vector3(0.5f, 0f, 0f));

			descriptionLabel.ReverseAlignment();
		}

upgradeButton.OnClickMethod = delegate ()
		{
			// There are three cases. If the shop level is below the unlock level of the next level
			// entry, a requirement message is shown. If no upgrade is running, this spell's
			// upgrade starts. Otherwise an upgrade is running and the button offers a premium
			// skip.
			if (GameData.Magic.magicShopLevel < mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)].unlockLevel)
			{
				int unlockLevel = mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)].unlockLevel;

				// If the spell is not unlocked at all, the first level's requirement is reported
				// instead of the next level's.
				if (GameData.Magic.magicShopLevel < mc.levels[0].unlockLevel)
				{
					unlockLevel = mc.levels[0].unlockLevel;
				}
				
				DialogWindow.AddMessage(Translate.Simple("MagicWindow.LockInfoTitle"), Translate.Simple("MagicDetailsWindow.LevelReq1") + ": " + Translate.Simple("Building." + Building.BUILDING_TYPE.MAGIC_SHOP)
					+"\n" + Translate.Simple("MagicDetailsWindow.LevelReq2") + " " + unlockLevel);
			}
			else if (GameData.Magic.UpgradeTime == 0)
			{
				UpgradeSpell(mc);
			}
			else
			{
				PremiumSkipTime();
			}
		};

		
		//Load shader area:
		scrollManagerX = new ScrollingManagerX(shaderArea, this.gameObject);
		
		//Load icons:
		magicSlots = new MagicSlotScript[Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)).Length - 1];//One less because of the empty type
		GameObject magicSlotTemplate = Resources.Load<GameObject>("GUI/Prefabs/MagicSlot");
		int iconCounter = 0;
		
		foreach(MagicManager.MAGIC_TYPE mType in Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
		{
			if(mType == MagicManager.MAGIC_TYPE.UNKNOWN)
				continue;
			
			magicSlots[iconCounter] = ((GameObject) Instantiate((GameObject) magicSlotTemplate)).GetComponent<MagicSlotScript>();
			magicSlots[iconCounter].SetType(mType, this);
			
			// Each slot is parented to the window at the shader area's height and slightly forward
			// on Z. Update later sets its X from the scroll value.
			magicSlots[iconCounter].transform.parent = this.transform;
			magicSlots[iconCounter].transform.localPosition = new Vector3(0, shaderArea.transform.localPosition.y, -0.01f);
			
			iconCounter++;
		}
		
		//Shader area scrolling calculation:
		buttonWidth = magicSlots[0].sizeScript.Width;
		float shaderAreaWidth = 0;
		
		// The strip width is the slots plus the gaps between them. For example, 7 slots of width 1
		// with 0.2 gaps give 7 + 1.2 = 8.2. The width is raised to the visible area's width if it
		// is smaller.
		shaderAreaWidth = (buttonWidth * magicSlots.Length) + (SpaceBetweenSlots * (magicSlots.Length - 1));
		if (shaderAreaWidth < scrollManagerX.GetShaderAreaWidth) { shaderAreaWidth = scrollManagerX.GetShaderAreaWidth; }
		
		// At the right limit the scroll value sits half a slot width right of the visible area's
		// left edge (area X minus half its width). The left limit is shifted left by the whole
		// strip width, less that half area, plus a further 0.2.
		scrollManagerX.SetSoftScrollLimitLeft = -shaderAreaWidth + (scrollManagerX.GetShaderAreaWidth / 2f) + (buttonWidth / 2f) + scrollManagerX.GetShaderAreaX - 0.2f;
		scrollManagerX.SetSoftScrollLimitRight = -(scrollManagerX.GetShaderAreaWidth / 2f) + (buttonWidth / 2f) + scrollManagerX.GetShaderAreaX;
		
// Category buttons store the choice on the magic window so it persists across openings. Each one
// forces a rebuild so the stat text switches category, moves the glow, and shows the defense info
// button only for defense.
offenseCat.OnClickMethod = delegate ()
		{
			ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
			forceRefreshGUI = true;
			RefreshGUI();
			SetGlowOnCategory(offenseCat);

			defenseInfo.gameObject.SetActive(false);
		};
		defenseCat.OnClickMethod = delegate ()
		{
			ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC).selectedCategory = MagicManager.MAGIC_CATEGORY.DEFENSE;
			forceRefreshGUI = true;
			RefreshGUI();
			SetGlowOnCategory(defenseCat);

			defenseInfo.gameObject.SetActive(true);
		};

		defenseInfo.OnClickMethod = delegate ()
		{
			SpeechBubble.ShowHelper(null);
			SpeechBubble.AddBubble(Translate.Simple("Magic.Defense.Info"));
			SpeechBubble.HideHelper();
		};
	}

	private void SetGlowOnCategory(ButtonScript categoryButton)
	{
		// Removes the glow from the previous button. Clicking the same button again keeps its glow
		// and calls CreateGlow on it once more.
		if (selectedCat != null && selectedCat != categoryButton)
		{
			GlowScript.DeleteGlow(selectedCat.gameObject);
		}

		GlowScript.CreateGlow(categoryButton.gameObject, GlowScript.GLOW_TYPE.SQUARE);
		selectedCat = categoryButton;
	}
	
	public static void UpgradeSpell(MagicConfig mc)
	{
		// The cost comes from index level-1 and the unlock requirement from index level. At level
		// 2 the cost is levels[1].upgradeCost and the shop must reach levels[2].unlockLevel.
		int upgradeCost = mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)-1].upgradeCost;
		
		// Checks again that no upgrade is running and the shop level is high enough, since this is
		// also reached from the retry callback below.
		if(GameData.Magic.UpgradeTime == 0 && GameData.Magic.magicShopLevel >= mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)].unlockLevel)
		{
			if(upgradeCost > GameData.VillageOwner.Secondary)
			{
				// Only the shortfall is converted: a cost of 500 with 300 owned exchanges 200 for
				// premium.
				int premiumNeeded = GameData.CurrencyExchange(upgradeCost - GameData.VillageOwner.Secondary);

                // The first callback starts the upgrade with the premium flag. The second reopens
                // this window and calls UpgradeSpell again, which runs every check anew.
                DialogWindow.UsePremiumToBuyDialog(premiumNeeded, GameData.VillageOwner.Secondary, upgradeCost - GameData.VillageOwner.Secondary, false, delegate()
                        {
                            GameData.Magic.GUIChangedUpgrade = false;
                            GameData.Magic.StartUpgrade(mc, true);
                        }, delegate()
                        {
                            WindowManager.OpenWindow(WindowType.MAGIC_DETAILS, false);
                            UpgradeSpell(mc);
                        });
			}
			else
			{
				// Clearing GUIChangedUpgrade lets the next RefreshGUI rebuild the text and button
				// for the running upgrade.
				GameData.Magic.GUIChangedUpgrade = false;
				GameData.Magic.StartUpgrade(mc, false);
			}
		}
	}
	
	private void PremiumSkipTime()
	{

        DialogWindow.AddMessage(Translate.Simple("Dialog.InstantMagic"), Translate.Var("Dialog.InstantMagicBody", SpecialIcons.GetPremium(GameData.TimeExchange((float)GameData.Magic.UpgradeTime))), delegate()
                {
                    // Checked again inside the callback because the upgrade may finish while the
                    // dialog is open. The premium price is also recomputed from the remaining
                    // time.
                    if (GameData.Magic.UpgradeTime > 0)
                    {
                        if (GameData.SpendPremium(GameData.TimeExchange((float)GameData.Magic.UpgradeTime)))
                        {
                            // Read before completing, so the event carries the spell type as it
                            // was during the upgrade.
                            MagicManager.MAGIC_TYPE temptype = GameData.Magic.GetUpgradeType;
                            GameData.Magic.InstantCompleteUpgrade();
                            GS_Events.RequestEvent(GS_Events.SpellsUpgradeInstant, GameData.Premium, temptype);
                        }
                        else
                        {
                            DialogWindow.AddMessage(Translate.Simple("Dialog.NotEnough"), Translate.Simple("Dialog.VisitShop"), delegate()
                            {
                                // LastAction reopens this window and offers the skip again. It is
                                // set before the shop opens.
                                DialogWindow.LastAction = delegate()
                                {
                                    WindowManager.OpenWindow(WindowType.MAGIC_DETAILS, false);
                                    PremiumSkipTime();

                                };

                                WindowManager.OpenShopAtPremium();
                            }, true);
                        }
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Dialog.TooLate"), Translate.Simple("Dialog.MagicDone"));

                    }
                });
	
	}
	
	public override void BeforeWindowIsShown ()
	{
		// Replays the stored category's click handler, which rebuilds the text and sets the glow.
		// A category other than OFFENSE or DEFENSE runs neither handler.
		switch(ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC).selectedCategory)
		{
		case MagicManager.MAGIC_CATEGORY.OFFENSE:
			offenseCat.OnClickMethod.Invoke();
			break;
		case MagicManager.MAGIC_CATEGORY.DEFENSE:
			defenseCat.OnClickMethod.Invoke();
			break;
		}

		Title = Translate.Simple("MagicShop.SpellDetails");
		forceRefreshGUI = true;
		RefreshGUI();
		
		// Clip bounds from the scroll manager go to each slot's text and to the shared CLIP_X
		// material, so content outside the visible strip is cut off.
		for(int i1 = 0; i1 < magicSlots.Length; i1++)
			magicSlots[i1].SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
		
		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X).SetFloat("_CLIP_LEFT", scrollManagerX.GetLeftShaderValue);
		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X).SetFloat("_CLIP_RIGHT", scrollManagerX.GetRightShaderValue);
	}
	
	
	private void RefreshGUI()
	{
		// Rebuilds only when GUIChangedUpgrade is false or a rebuild is forced, then sets the
		// flag. Later frames skip the work until an upgrade start clears the flag or a caller
		// forces a refresh.
		if(!GameData.Magic.GUIChangedUpgrade || forceRefreshGUI)
		{
			// Offense uses the base translation keys. Only DEFENSE appends ".Defense", giving keys
			// such as Magic.RAGE.Defense.Description.
			string category = string.Empty;
			MagicManager.MAGIC_CATEGORY currentCat = ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC).selectedCategory;
			switch(currentCat)
			{
			case MagicManager.MAGIC_CATEGORY.DEFENSE:
				category = ".Defense";
				break;
			}

			forceRefreshGUI = false;
			int upgradeCost = mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)-1].upgradeCost;
			GameData.Magic.GUIChangedUpgrade = true;

			//Set Captions
			descriptionLabel.SetText(Translate.Simple("Magic." + mc.magicType.ToString() + category + ".Description"));
            descriptionLabel.RenderText();
			
			nameLabel.SetText(Translate.Simple("Magic." + mc.magicType.ToString()));
			
			// Until the first level's unlock requirement is met, the level shows as 0 and the
			// button reads Unlock.
			if(mc.levels[0].unlockLevel <= GameData.Magic.magicShopLevel)
			{
				levelLabel.SetText(GameData.Magic.GetMagicLevel(mc.magicType) + "/" + mc.levels.Length);

				upgradeLabel.SetText("<flatBrown>" + Translate.Simple("Magic.Upgrade"));
				upgradeLabel.RenderText();
			}
			else
			{
				levelLabel.SetText("0/" + mc.levels.Length);

				upgradeLabel.SetText("<flatBrown>" + Translate.Simple("Magic.Unlock"));
				upgradeLabel.RenderText();
			}
			
			//Images
			iconRenderer.sprite = ReferenceDictionary.GetSpellSprite(mc.magicType);



			//Add stat labels
			string upgradeTime = mc.GetUpgradeDuration();

            string spellDuration = null;
            string spellRange = null;

            GameObject spellPrefab = null;

            // Each spell type maps to its prefab and to the component that holds its duration. Any
            // other type, including UNKNOWN, throws.
            switch(mc.magicType) {
                case MagicManager.MAGIC_TYPE.BALLISTA: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellBalista"); spellDuration = spellPrefab.GetComponent<SpellHealth>().duration.ToString() + "s"; break;
                case MagicManager.MAGIC_TYPE.HEALING: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellHealing"); spellDuration = spellPrefab.GetComponent<SpellHealth>().duration.ToString() + "s"; break;
                case MagicManager.MAGIC_TYPE.BANNER: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellBanner"); spellDuration = spellPrefab.GetComponent<SpellAttack>().duration.ToString() + "s"; break;
			case MagicManager.MAGIC_TYPE.RAGE: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellRage"); spellDuration = spellPrefab.GetComponent<SpellRage>().duration.ToString() + "s"; break;
                case MagicManager.MAGIC_TYPE.DISPEL: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellDispel"); spellDuration = spellPrefab.GetComponent<SpellDispel>().duration.ToString() + "s"; break;
                case MagicManager.MAGIC_TYPE.FREEZE: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellFreeze"); spellDuration = spellPrefab.GetComponent<SpellSpeed>().duration.ToString() + "s"; break;
			case MagicManager.MAGIC_TYPE.GUARDIAN: spellPrefab = (GameObject)Resources.Load("Spells/Prefabs/SpellGuardian"); spellDuration = spellPrefab.GetComponent<SpellDeathless>().duration.ToString() + "s"; break;
                
                default: throw new UnityException("Unknown Magic Type");
            }
            //BoxCollider2D of the spell prefab is its damage trigger.
            BoxCollider2D damageTriggerCollider = spellPrefab.GetComponent<BoxCollider2D>();
            if ( damageTriggerCollider != null)
            {
               // Range is the mean of the collider's width and height, rounded: 3 by 5 gives 4.
               // Math.Round rounds halves to even, so 2 by 3 gives 2.
               var temp = Math.Round((damageTriggerCollider.size.x + damageTriggerCollider.size.y) / 2f);
               spellRange = temp.ToString();
            }

            bool dontDisplayDuration = spellPrefab.GetComponent<SpellItem>().dontDisplayDuration || currentCat == MagicManager.MAGIC_CATEGORY.DEFENSE;


            // Names and values are built from the same optional rows in the same order, so each
            // value lines up with its name. A missing range or upgrade time drops both halves of
            // that row, and duration is dropped when the prefab asks or in the defense category.
            statNamesLabel.SetText("<flatBrown>" + mc.GetStatName(currentCat) + ":" + (dontDisplayDuration ? string.Empty : "\n" + Translate.Simple("MagicWindow.NamesLabel.Duration"))
                + (spellRange == null ? string.Empty : "\n" + Translate.Simple("MagicWindow.NamesLabel.Range"))                                                                     
                + (upgradeTime == null ? string.Empty : "\n" + Translate.Simple("MagicWindow.NamesLabel.UpgradTime")));
            statNamesLabel.RenderText();

            statValuesLabel.SetText(mc.GetStatValue(currentCat) + " " + mc.GetNextStatDiff("<statGain>", currentCat) + (dontDisplayDuration ? string.Empty : "\n" + spellDuration) 
                      + (spellRange == null ? string.Empty : "\n" + spellRange + " " + Translate.Simple("Map.tiles"))
                      + (upgradeTime == null ? string.Empty : "\n" + upgradeTime));
            statValuesLabel.RenderText();

			// UNKNOWN as the upgrade type counts as no upgrade running, so it does not hide the
			// controls.
			if(GameData.Magic.GetMagicLevel(mc.magicType) == mc.levels.Length || 
				(GameData.Magic.GetUpgradeType != mc.magicType && GameData.Magic.GetUpgradeType != MagicManager.MAGIC_TYPE.UNKNOWN))
			{
				// spell is max level, or another spell is upgrading
				upgradeLabel.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(false);
				progressBar.gameObject.SetActive(false);
			}
			else
			{
				upgradeLabel.gameObject.SetActive(true);
				upgradeButton.gameObject.SetActive(true);
				
				if(GameData.Magic.UpgradeTime > 0)
				{
					progressBar.gameObject.SetActive(true);
					
					RefreshProgressBar();
				}
				else
				{
					progressBar.gameObject.SetActive(false);
				}
				
				// While an upgrade runs, the button becomes a speed-up priced in premium from the
				// remaining time. Otherwise it shows the secondary-currency cost and is
				// desaturated while the shop level is below the next level's requirement.
				if(GameData.Magic.UpgradeTime > 0)
				{
					upgradeLabel.SetText("<flatBrown>" + Translate.Simple("Magic.SpeedUp"));
                    upgradeLabel.RenderText();

					upgradeCostLabel.SetText(SpecialIcons.GetPremium(GameData.TimeExchange((float)GameData.Magic.UpgradeTime)));

                    SpecialMath.SetChildAndParentMaterials(upgradeButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));

				}
				else
				{
					upgradeCostLabel.SetText(SpecialIcons.GetSecondary(upgradeCost));
					
					if(GameData.Magic.magicShopLevel < mc.levels[GameData.Magic.GetMagicLevel(mc.magicType)].unlockLevel)
					{
						SpecialMath.SetChildAndParentMaterials(upgradeButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
					}
					else
					{
						SpecialMath.SetChildAndParentMaterials(upgradeButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
					}
				}
			}
		}
	}
	
	private void RefreshProgressBar()
	{
		// Uses the same ratio as the slots. The label rounds up, so 24.3 seconds shows 25 and
		// exactly 24 shows 24.
		progressBar.Percent = (float)(1 - (GameData.Magic.UpgradeTime / GameData.Magic.totalUpgradeTime));
		progressLabel.SetTextWithRender(SpecialMath.Format(Mathf.CeilToInt((float)GameData.Magic.UpgradeTime)));
	}
	
	void Update()
	{
		//Refresh textboxes / upgrade button if necessary.
		RefreshGUI();

		//Update magic icon scrolling
		if(scrollManagerX.IsScrollChanged)
		{
			// Slot X is the scroll value plus i slot widths and gaps plus 0.1. With width 1 and
			// gap 0.2, slot 2 sits at Scroll + 2.5.
			for(int i1 = 0; i1 < magicSlots.Length; i1++)
			{
				magicSlots[i1].transform.localPosition = new Vector3(
					scrollManagerX.Scroll + (i1 * (buttonWidth + SpaceBetweenSlots)) + 0.1f, 
					magicSlots[i1].transform.localPosition.y, 
					magicSlots[i1].transform.localPosition.z);
			}
		}
		
		if(scrollManagerX.IsClickBanChanged)
		{
			foreach(MagicSlotScript scr in magicSlots)
			{
				scr.SetClickAllowed = scrollManagerX.IsClickAllowed;
			}
		}
		
		// Progress refreshes once per second rather than every frame, and only while the bar is
		// shown.
		if(progressBar.gameObject.activeSelf && CoreScript.NewSecondStarted)
		{
			RefreshProgressBar();
		}
	}  
	
	public void RefreshProperties(MagicConfig mc, bool register = false)
	{		
		// mc must be set before the window opens, because RefreshGUI and IsCurrent read it.
		this.mc = mc;
		
		iconRenderer.sprite = ReferenceDictionary.GetSpellSprite(mc.magicType);
		
		WindowManager.OpenWindow(WindowType.MAGIC_DETAILS, register);

		scrollManagerX.SetScrollToSoftLimitRight();
	}

	public void SetMagic(MagicManager.MAGIC_TYPE mType, bool doScroll = false)
	{
		// Called from slot clicks. It reloads the config and replays BeforeWindowIsShown to
		// rebuild everything for the new spell without reopening the window.
		this.mc = MagicConfig.Load(mType);

		iconRenderer.sprite = ReferenceDictionary.GetSpellSprite(mc.magicType);

		BeforeWindowIsShown();

		if (doScroll)
		{
			scrollManagerX.SetScrollToSoftLimitRight();
		}
	}

	/// <summary>
	/// Polled every frame by each slot for its selected state, so mc must already be set.
	/// </summary>
	public bool IsCurrent(MagicManager.MAGIC_TYPE mType)
	{
		return mc.magicType == mType;
	}

	public override void OnWindowClose()
	{
		// Clearing selectedCat lets the next opening create a fresh glow without deleting one that
		// is already gone.
		if (selectedCat != null)
		{
			GlowScript.DeleteGlow(selectedCat.gameObject);
			selectedCat = null;
		}
	}
}
