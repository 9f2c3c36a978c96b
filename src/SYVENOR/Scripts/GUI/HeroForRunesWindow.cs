/*
 * Runs the hero shop roll screen, where three rewards are bought with premium currency or trophies
 * and revealed with effects. ClickRoll makes room in the bottle slots, confirms and spends, sets
 * serverSync, disables the buttons and asks HeroManager to hire. The results arrive through
 * LoadBoughtBottles, which stores them, plays the effect and reveals each slot on a delay;
 * OnFXEnds then clears serverSync and re-enables the buttons. The stored rewards let
 * BeforeWindowIsShown redisplay the last roll once when reloadLastSet is set, and the nested
 * ChanceDialog shows odds fetched from the server.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;

public class HeroForRunesWindow : GenericWindow
{
	public GameObject heroesPos;
	public GameObject otherPos;
	/// <summary>
	/// World-space y positions read from the two marker objects before they are destroyed;
	/// ShowBottle places each reward at one or the other.
	/// </summary>
	float heroPosition;
	float otherPosition;
	
	public ButtonScript rollsForPremiumButton;
	public ButtonScript rollsForTrophiesButton;
    public ButtonScript trophiesChancesButton;
    public ButtonScript runesChancesButton;
	
	public enum ROLL_TYPE
	{
		PREMIUM, TROPHIES
	}
	// The roll the hero shop opened this window for
	public ROLL_TYPE currentRollType;
	
	/// <summary>
	/// Per-reward costs; the buttons roll 3 at a time, so a premium roll costs 300 and a trophy
	/// roll 900.
	/// </summary>
	public const int premiumCost = 100;
	public const int trophiesCost = 300;
	
	public TextBoxWidthScript premiumCostLabel;
	public TextBoxWidthScript trophiesCostLabel;
	public TextBox trophiesTxt;
	public TextBox premiumTxt;

    public ChanceDialog chanceDialog;

	BottleInShopScript[] slots;
	BottleSlotShopScript[] bottleSlots;
	
	Roll3Script fx3;
	
	/// <summary>
	/// These start at -1 so the first RefreshResources call redraws any non-negative balance.
	/// </summary>
	int prevTrophies = -1;
	int prevPremium = -1;
	
	/// <summary>
	/// True from the moment a roll is paid for until its effect ends; Refresh leaves the trophy
	/// button alone in the meantime.
	/// </summary>
	bool serverSync = false;
	
	public bool reloadLastSet = false;
	
	/// <summary>
	/// Rewards and stack sizes of the last roll, kept for redisplay when the window reopens with
	/// reloadLastSet.
	/// </summary>
	List<Bottle> lastRewards = null;
	List<int> lastStacks = null;
	
	public override void OnWindowManagerStart()
	{
		heroPosition = heroesPos.transform.position.y;
		otherPosition = otherPos.transform.position.y;
		Destroy(heroesPos);
		Destroy(otherPos);
		
		
		premiumCostLabel.SetText(trophiesCost.ToString() + "<symbols>$</>");
		trophiesCostLabel.SetText (900 + "<symbols>C</>");
		rollsForPremiumButton.OnClickMethod = delegate() {ClickRoll(3, ROLL_TYPE.PREMIUM);};
		rollsForTrophiesButton.OnClickMethod = delegate() {ClickRoll(3, ROLL_TYPE.TROPHIES);};

        trophiesChancesButton.OnClickMethod = delegate() { OnClickChance("TROPHIES"); };
        runesChancesButton.OnClickMethod = delegate() { OnClickChance("PREMIUM"); };
		
		bottleSlots = new BottleSlotShopScript[3];
		GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlotShop");
		Vector2 bounds = prefab.GetComponent<Renderer>().bounds.size;
		slots = new BottleInShopScript[3];
		for (int i = 0; i < bottleSlots.Length; i++)
		{
			GameObject newSlot = (GameObject)Instantiate(prefab);
			newSlot.transform.parent = transform;
			// The slots sit in a row with 0.5 gaps around the centre slot; for a prefab width of
			// 2, the x positions are -2.5, 0 and 2.5.
			newSlot.transform.localPosition = new Vector3(-bounds.x - 0.5f + (bounds.x + 0.5f) * i, -1.35f, -0.01f);
			bottleSlots[i] = newSlot.GetComponent<BottleSlotShopScript>();
			bottleSlots[i].nameBG.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Shows a lock while the odds for the given roll key are requested. The reply lists hero types
    /// with a C_ prefix, which is stripped before the conversion to HeroType; then the dialog opens
    /// and the lock is released.
    /// </summary>
    void OnClickChance(string key)
    {
        LockItem li = GlobalLock.Create();
        li.text = Translate.Simple("OneMoment");
        li.minimalTime = 0f;

        GS_Events.RequestEvent(new SimpleDelegate(GS_Events.PullChances), key, new DataProcessDelegate((data) =>
        {
            List<HeroType> heroes1 = new List<HeroType>();
            foreach (string h1 in data.GetStringList("Heroes1"))
            {
                heroes1.Add(SpecialMath.ToEnum<HeroType>(h1.Replace("C_", string.Empty)));
            }

            List<HeroType> heroes2 = new List<HeroType>();
            foreach (string h2 in data.GetStringList("Heroes2"))
            {
                heroes2.Add(SpecialMath.ToEnum<HeroType>(h2.Replace("C_", string.Empty)));
            }

            chanceDialog.Open(data.GetString("Key"), data.GetInt("Cost").Value, data.GetInt("RewardValue").Value, data.GetInt("RewardCount").Value, data.GetFloat("Chance1").Value, data.GetFloat("Chance2").Value, heroes1, heroes2);

            li.Release();
        }));
    }
	
	void RefreshResources()
	{
		// Texts are re-rendered only when a balance has changed, since Update calls this every
		// frame.
		if (GameData.Premium != prevPremium)
		{
			premiumTxt.SetTextWithRender(SpecialIcons.GetPremium(GameData.Premium));
			prevPremium = GameData.Premium;
		}
		
		if(GameData.Trophies != prevTrophies)
		{
			trophiesTxt.SetTextWithRender(SpecialIcons.GetTrophies(GameData.Trophies));
			prevTrophies = GameData.Trophies;
		}
	}
	
	void Update()
	{
		RefreshResources();
	}
	
	/// <summary>
	/// Replaces whatever reward the slot showed. Bottle.NONE with stack 0 is used to empty a slot,
	/// and the null check after CreateBottle lets a slot stay empty.
	/// </summary>
	void ShowBottle(int index, Bottle bottle, int stack)
	{
		bottleSlots[index].gameObject.SetActive(true);
		if (slots[index] != null)
		{
			Destroy(slots[index].gameObject);
			slots[index] = null;
			bottleSlots[index].nameBG.gameObject.SetActive(false);
		}
		
		slots[index] = BottleInShopScript.CreateBottle(bottle, stack);
		
		if (slots[index] != null)
		{
			slots[index].transform.parent = this.transform;
			
			slots[index].transform.localScale = new Vector3(0,0,1);
			
			slots[index].transform.localPosition = StaticDefinition.Vector3Zero;
			float yPos = otherPosition;
			// Heroes, collectables and units use the hero marker height; every other reward uses
			// the other marker.
			if (BottleManager.GetBottleType(bottle) == BottleType.HERO ||
				BottleManager.GetBottleType(bottle) == BottleType.COLLECTABLE ||
				BottleManager.GetBottleType(bottle) == BottleType.UNIT )
			{
				yPos = heroPosition;
			}
			// Aligned with the slot in x and set 0.01 apart from it in z, so the two do not share
			// a depth.
			slots[index].transform.position = new Vector3(bottleSlots[index].transform.position.x, yPos, bottleSlots[index].transform.position.z - 0.01f);
			
			bottleSlots[index].SetName(bottle);
			
			
		}
	}
	
	void Refresh()
	{
		// During a roll the trophy button stays as DisableButtons left it. Otherwise it is enabled
		// only with at least 900 trophies, the price of a three-reward roll.
		if (!serverSync)
		{
			if (GameData.Trophies >= 900)
			{
				rollsForTrophiesButton.Enable();
			}
			else
			{
				rollsForTrophiesButton.Disable(Color.white);
			}
		}
	}
	
	void ClickRoll(int desiredNumber, ROLL_TYPE rollType)
	{
		
		// Example: with 8 bottles held, 10 slots unlocked and 3 wanted, the result is 11, so one
		// slot is offered for purchase and the roll retries through the callback.
		int result = BottleManager.Count + desiredNumber;
		if (result > BottleManager.UnlockedSlots)
		{
			BottleManager.BuySlot(delegate() {ClickRoll(desiredNumber, rollType);}, result - BottleManager.UnlockedSlots, WindowType.HERO_FOR_RUNES);
			
			return;
		}
		
		switch (rollType)
		{
		case ROLL_TYPE.PREMIUM:
			if (GameData.Premium >= premiumCost * desiredNumber )
			{
				// In the tutorial the premium roll is charged without a confirmation dialog.
				if (Tutorial.isTutorial)
				{
		   			serverSync = true;
						
			        GameData.SpendPremium(premiumCost * desiredNumber);
				   
		        	DisableButtons();
					
			        HeroManager.HireHeroForRunes(desiredNumber, rollType);
				}
				else
				{
					string bodyText = Translate.Simple("Dialog.Spend");
			        bodyText = bodyText.Replace("%var%", (premiumCost * desiredNumber).ToString() + "<symbols>$</>");
									
					DialogWindow.AddMessage(Translate.Simple("Dialog.ConfirmPurchase"), bodyText,  delegate() {
						
						serverSync = true;
				        GameData.SpendPremium(premiumCost * desiredNumber);
						
				        DisableButtons();
				
				        HeroManager.HireHeroForRunes(desiredNumber, rollType);
				
				}, true);
				}
			}
			else
			{
				// Without enough premium the player is sent to the shop; LastAction then reopens
				// this window and retries the same roll.
				DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle0"), Translate.Simple("Dialog.VisitShop"), delegate() {
					DialogWindow.LastAction = delegate() {
						
						WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, true);
						
						ClickRoll(desiredNumber, rollType);
					};
					
					WindowManager.OpenShopAtPremium();
				});
			}
			break;
		// Charges trophiesCost per reward, 900 for three, once the player confirms.
		case ROLL_TYPE.TROPHIES:
			
			string bodyText2 = Translate.Simple("Dialog.Spend");
			bodyText2 = bodyText2.Replace("%var%", (trophiesCost * desiredNumber).ToString() + "<symbols>C</>".ToString());
			
			DialogWindow.AddMessage(Translate.Simple("Dialog.ConfirmPurchase"), bodyText2, delegate() {
				
				serverSync = true;
				GameData.UseTrophies(trophiesCost * desiredNumber);
				
				DisableButtons();
				
				HeroManager.HireHeroForRunes(desiredNumber, rollType);
				
			}, true);
			
			
			
			break;
		}
		
	}
	
	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("Building." + Building.BUILDING_TYPE.HERO_SHOP);
		
		Refresh();
		
		// Rebuilds the last roll's rewards over the static background effect. This needs
		// lastRewards and lastStacks from an earlier LoadBoughtBottles, and the flag is cleared
		// below so it applies to one opening only.
		if (reloadLastSet)
		{
			fx3 = ((GameObject)Instantiate(ResourceManager.GetResource("FxPrefabs/TempleOfHeroes_fx_back_3"))).GetComponent<Roll3Script>();
			fx3.gameObject.transform.parent = this.transform;
			fx3.gameObject.transform.localPosition = StaticDefinition.Vector3Zero;
			
			for (int i = 0; i < lastRewards.Count; i++)
			{
				fx3.particles[i].SetColor(ParticleColorScript.GetRarityColor(BottleManager.GetBottleRarity(lastRewards[i])));
				ShowBottle(i, lastRewards[i], lastStacks[i]);
			}
		}
		else
		{
			for (int i = 0; i < slots.Length; i++)
			{
				ShowBottle(i, Bottle.NONE, 0);
			}
			ClearFx();
		}
		
		RefreshResources();
		reloadLastSet = false;
		
		BottlePanelScript bottlepanel = ElementManager.Get<BottlePanelScript>("BottlePanel");
		bottlepanel.Show(true);
		bottlepanel.SelectButton(bottlepanel.heroForRunes);
        chanceDialog.Close();
	}
	
	/// <summary>
	/// Empties every slot, removes the effect and hides the shared bottle panel.
	/// </summary>
	public override void OnWindowClose()
	{
		for (int i = 0; i < slots.Length; i++)
		{
			ShowBottle(i, Bottle.NONE, 0);
		}
		ClearFx();
		
		BottlePanelScript bottlepanel = ElementManager.Get<BottlePanelScript>("BottlePanel");
		bottlepanel.Show(false);
	}
	
	void ClearFx()
	{
		// Unity's overloaded null check treats a destroyed object as null, so later calls skip it.
		if (fx3 != null)
		{
			Destroy(fx3.gameObject);
		}
	}
	
	/// <summary>
	/// Expects at least three bottles and stacks. Each slot's particle is tinted by reward rarity
	/// at once, while the rewards themselves appear after 1.9, 2.1 and 2.3 seconds. The buttons
	/// come back after the third, or 0.75 s later with a no-space message when noSpace is true.
	/// </summary>
	public void LoadBoughtBottles(List<Bottle> bottles, List<int> stacks,bool noSpace)
	{
		lastRewards = bottles;
		lastStacks = stacks;
		
        for (int i = 0; i < slots.Length; i++)
        {
            ShowBottle(i, Bottle.NONE, 0);
        }
        ClearFx();
        
        float waitingTime = 0.2f;
		float fxWaitingTime = 1.7f;
		
        SoundManager.PlaySound(SoundName.PREMIUM_ROLL);
        
        fx3 = ((GameObject)Instantiate(ResourceManager.GetResource("FxPrefabs/TempleOfHeroes_fx_serpentine_3"))).GetComponent<Roll3Script>();
		fx3.gameObject.transform.parent = this.transform;
		fx3.gameObject.transform.localPosition = StaticDefinition.Vector3Zero;
		
		fx3.particles[0].SetColor(ParticleColorScript.GetRarityColor(Hero.FindCurrentOrDefaultRarity(bottles[0])));
		DelayDelegate.Add(waitingTime + fxWaitingTime, delegate() {
			ShowBottle(0, bottles[0], stacks[0]);
		});
		
		fx3.particles[1].SetColor(ParticleColorScript.GetRarityColor(Hero.FindCurrentOrDefaultRarity(bottles[1])));
		DelayDelegate.Add(waitingTime * 2 + fxWaitingTime, delegate() {
			ShowBottle(1, bottles[1], stacks[1]);
		});
		
		fx3.particles[2].SetColor(ParticleColorScript.GetRarityColor(Hero.FindCurrentOrDefaultRarity(bottles[2])));
		DelayDelegate.Add(waitingTime * 3 + fxWaitingTime, delegate() {
			ShowBottle(2, bottles[2], stacks[2]);
			
			if (noSpace) {
				DelayDelegate.Add(0.75f, delegate() {
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoHeroSpaceTitle"), Translate.Simple("Dialog.NoHeroSpaceBody"));
					OnFXEnds();
				});
			}
			else
				{OnFXEnds();}
		});
	}
	
	/// <summary>
	/// serverSync is cleared before Refresh, so Refresh can disable the trophy button again when
	/// the player has fewer than 900 trophies.
	/// </summary>
	void OnFXEnds()
	{
		EnableButons();
		
		serverSync = false;
		Refresh();
	}
	
	/// <summary>
	/// Both buttons come back, but only the premium button gets its material restored; the trophy
	/// button relies on Enable alone.
	/// </summary>
	void EnableButons()
	{
		rollsForPremiumButton.Enable();
		rollsForTrophiesButton.Enable();
		
		Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		rollsForPremiumButton.GetComponent<Renderer>().sharedMaterial = mat;
	}
	
	void DisableButtons()
	{
		rollsForPremiumButton.Disable(Color.white);
		rollsForTrophiesButton.Disable(Color.white);
		
		Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		rollsForPremiumButton.GetComponent<Renderer>().sharedMaterial = mat;
	}

    /// <summary>
    /// Serializable so that its scene references can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public struct ChanceDialog
    {
        public GameObject gameObject;
        public ButtonScript closeButton;

        public TextBoxWidthScript titleLabel;
        public TextBox bodyLabel;

        public ChanceBox boxA;
        public ChanceBox boxB;

        public void Open(string key, int cost, int rewardValue, int rewardCount, float chance1, float chance2, List<HeroType> heroes1, List<HeroType> heroes2)
        {
            gameObject.SetActive(true);

            titleLabel.SetText(Translate.Simple("ChanceDialog.Title"));

            string currency;
            // Unknown keys show ??? as the currency mark.
            switch (key)
            {
                default: currency = "???"; break;
                case "TROPHIES": currency = "<symbols>C</>"; break;
                case "PREMIUM": currency = "<symbols>$</>"; break;
            }

            // The last parameter is the total reward, such as 50 × 3 = 150.
            bodyLabel.SetTextWithRender(Translate.WithParams("ChanceDialog.Body", cost, currency, rewardValue, rewardCount, rewardValue * rewardCount));

            // The 0% format scales by 100, so 0.25 shows as 25%.
            boxA.chanceLabel.SetText(chance1.ToString("0%"));
            boxA.SetHeroes(heroes1);

            boxB.chanceLabel.SetText(chance2.ToString("0%"));
            boxB.SetHeroes(heroes2);

            closeButton.OnClickMethod = Close;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        [System.Serializable]
        public struct ChanceBox
        {
            public TextBox chanceLabel;
            public GUIWrapPanel wrapPanel;

            /// <summary>
            /// Rebuilds the hero entries. Refresh from events is locked while children are
            /// destroyed and added, then one Refresh lays them out.
            /// </summary>
            public void SetHeroes(List<HeroType> heroes)
            {
                wrapPanel.LockRefreshFromEvents = true;

                foreach (Transform child in wrapPanel.transform)
                {
                    Destroy(child.gameObject);
                }

                GameObject prefab = ResourceManager.Load("Prefabs/HeroChanceInfoElement");

                foreach (HeroType type in heroes)
                {
                    GameObject go = Instantiate(prefab);
                    go.transform.parent = wrapPanel.transform;
                    go.transform.localPosition = StaticDefinition.Vector3Zero;

                    LinkScript ls = go.GetComponent<LinkScript>();

                    Sprite frame = null;
                    // Rarities other than these four leave the frame sprite null.
                    switch (Hero.FindCurrentOrDefaultRarity(type))
                    {
                        case Rarity.COMMON: frame = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_COMMON); break;
                        case Rarity.RARE: frame = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_RARE); break;
                        case Rarity.EPIC: frame = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_EPIC); break;
                        case Rarity.LEGEND: frame = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_LEGEND); break;
                    }

                    ls.Find<SpriteRenderer>("Frame").sprite = frame;

                    CommonReferences.EAvatar typeCopy = SpecialMath.ToEnum<CommonReferences.EAvatar>(type);
                    // First throws if no sprite reference matches, so every listed hero type needs
                    // one.
                    ls.Find<SpriteRenderer>("Miniature").sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == typeCopy).miniature;
                    
                    go.GetComponent<TooltipButtonScript>().hero = type;
                }

                wrapPanel.LockRefreshFromEvents = false;
                wrapPanel.Refresh();
            }
        }
    }
}
