/*
 * Panel in the magic window for one spell: buy it into the selected category, show its level, cost
 * and upgrade timer, and open its details. Spell must be set before Start, because its setter
 * resolves the matching bottle and Start loads the MagicConfig from it. Update recomputes canBuy
 * each frame from slot count, ownership and unlock or scroll availability, shows the remaining
 * upgrade time, and calls OnTranslation when the level has changed. ChangeIconToInfo swaps the
 * upgrade icon and spawns or removes the upgrade effect. BuyButtonMethod acts on spellNeedUnlock
 * and canBuy, which these refreshes keep current.
 */
using UnityEngine;

public class BuyMagicPanel : MonoBehaviour {
	
	public TextBoxWidthScript spellNameLabel;
	public TextBoxWidthScript costLabel;
	public TextBoxWidthScript levelLabel;
	public TextBoxWidthScript timeLabel;
	public ButtonScript buyButton;
	public ButtonScript buyButton2;
	public ButtonScript infoButton;
	public SpriteRenderer spellIcon;
	public SpriteRenderer upgradeIcon;
	public SpriteRenderer spellBackground;
	public SpriteRenderer counterBackground;
	public SpriteRenderer spellNameBackground;
	public Sprite infoSprite;
	public Sprite upgradeSprite;
	public GameObject background;
	public SizeScript sizeScript;
	/// <summary>
	/// Effect under the info button; it exists only while an upgrade is possible and no upgrade is
	/// running.
	/// </summary>
	private GameObject upgradeFx;
	
	private MagicManager.MAGIC_TYPE spell;
	/// <summary>
	/// Bottle whose name matches the spell type's name; when stacked it buys the spell in place of
	/// BuyMagic.
	/// </summary>
	private Bottle bottleSpell;

	[HideInInspector]
	public MagicManager.MAGIC_TYPE Spell
	{
		get
		{
			return spell;
		}
		set
		{
			spell = value;
			bottleSpell = BottleManager.ParseBottle(value.ToString ());
		}
	}
	[HideInInspector]
	public MagicConfig magicConfig;

	/// <summary>
	/// Recomputed every Update, so a click acts on the state of the last frame.
	/// </summary>
	private bool canBuy;
	/// <summary>
	/// OnTranslation returns early until Start has loaded magicConfig.
	/// </summary>
	private bool started;
	/// <summary>
	/// Tracks which sprite upgradeIcon shows, so the sprite is reassigned only on a change.
	/// </summary>
	private bool changedIconToInfo;
	/// <summary>
	/// Set by OnTranslation from the unlock check; a stacked bottle clears it again.
	/// </summary>
	private bool spellNeedUnlock;
	private MagicWindow magicWindow;

	private void BuyButtonMethod()
	{
		if(spellNeedUnlock)
		{
			// The message quotes the unlock level of the entry at current level - 1.
			DialogWindow.AddMessage(Translate.Simple("Magic."+ Spell.ToString ()),
			                        Translate.Var("Magic.UnlockMagic",magicConfig.levels[GameData.Magic.GetMagicLevel(magicConfig.magicType)-1].unlockLevel.ToString()));
		}
		else if(canBuy)
		{
			// With a stacked bottle, one is consumed and the labels are refreshed through
			// OnTranslation; BuyMagic is not called.
			if(BottleManager.BottleInStack(bottleSpell))
			{
				BottleManager.UseBottleWithAction(bottleSpell, 1, delegate
				{
					OnTranslation();
				});
			}
			else
			{
				GameData.Magic.BuyMagic(magicConfig, magicWindow.selectedCategory);
			}
		}
		else
		{
			// Not buyable means already owned in this category or no free slot; the slot message
			// also animates the window's sell buttons.
			if(GameData.Magic.ContainsMagic(Spell, magicWindow.selectedCategory))
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.SpellBoughtTitle"), Translate.Simple("Dialog.SpellBoughtBody"));
			}
			else
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.NoSpellSlotTitle"), Translate.Simple("Dialog.NoSpellSlotBody"), delegate
				                        {
					ElementManager.Get<MagicWindow>("WindowType."+WindowType.MAGIC.ToString()).AnimateSellButtons();
				});
			}
			
		}
	}

	/// <summary>
	/// Write-only; applies the same value to all three buttons.
	/// </summary>
	public bool IsClickAllowed
	{
		set 
		{
			buyButton.SetClickAllowed = value;
			buyButton2.SetClickAllowed = value;
			infoButton.SetClickAllowed = value;
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Loaded first because OnTranslation and ChangeIconToInfo read it; started is set before
		// OnTranslation so that call does not return early.
		magicConfig = MagicConfig.Load(Spell);
		buyButton.OnClickMethod = BuyButtonMethod;
		buyButton2.OnClickMethod = BuyButtonMethod;
		
		infoButton.OnClickMethod = delegate
		{
			ElementManager.Get<MagicDetailsWindow>("WindowType.MAGIC_DETAILS").RefreshProperties(magicConfig, true);	
		};

		started = true;
		OnTranslation();
		ChangeIconToInfo();
		spellIcon.sprite = ReferenceDictionary.GetSpellSprite(magicConfig.magicType);

		
			SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));

		
		// Update and BuyButtonMethod read magicWindow.selectedCategory; Start runs before the
		// first Update, so it is set in time.
		magicWindow = ElementManager.Get<MagicWindow>("WindowType."+WindowType.MAGIC.ToString());
	}


	void Update()
	{
		// Buyable only if the spell is not in the selected category, the category has fewer
		// purchases than availableSlots, and either a bottle is stacked or the shop level reaches
		// the first entry's unlock level. Example: with 3 slots and 3 purchases it is false even
		// with a bottle.
		canBuy = !GameData.Magic.ContainsMagic(Spell, magicWindow.selectedCategory) && 
			GameData.Magic.availableSlots > GameData.Magic.PurchasedMagicCount(magicWindow.selectedCategory)
			&&(BottleManager.BottleInStack(bottleSpell)
			   ||magicConfig.levels[0].unlockLevel <= GameData.Magic.magicShopLevel);

		if(GameData.Magic.GetUpgradeType == Spell && GameData.Magic.UpgradeTime > 0)
		{
			timeLabel.gameObject.SetActive(true);
			// Shown only for the spell being upgraded; the time is rounded up with CeilToInt
			// before formatting.
			timeLabel.SetText("<clipX>" + SpecialMath.Format(Mathf.CeilToInt((float)GameData.Magic.UpgradeTime)));
		}
		else
		{
			// prevLevel holds the level OnTranslation last displayed, so labels are rebuilt only
			// after the level changes, such as when an upgrade finishes.
			if(prevLevel != GameData.Magic.GetMagicLevel(Spell))
			{
				OnTranslation();
			}
			timeLabel.gameObject.SetActive(false);
		}

		ChangeIconToInfo();
	}
	
	void ChangeIconToInfo()
	{
		// The info icon is used at the last level or when the shop level is below the unlock level
		// of levels[current level]; the length check comes first so that index is never past the
		// end.
		if(GameData.Magic.GetMagicLevel(Spell) >= magicConfig.levels.Length || GameData.Magic.magicShopLevel < magicConfig.levels[GameData.Magic.GetMagicLevel(magicConfig.magicType)].unlockLevel)
		{
			if(!changedIconToInfo)
			{
				upgradeIcon.sprite = infoSprite;
				changedIconToInfo = true;
				Destroy (upgradeFx);
			}

		}
		else
		{
			if (changedIconToInfo)
			{
				upgradeIcon.sprite = upgradeSprite;
				changedIconToInfo = false;
			}

			// UNKNOWN means no upgrade is running, so the effect marks an upgrade as available.
			if (GameData.Magic.GetUpgradeType == MagicManager.MAGIC_TYPE.UNKNOWN)
			{
				if(upgradeFx == null)
				{
					upgradeFx = ((GameObject)Instantiate(ResourceManager.GetResource("FxPrefabs/SpellUpgrade")));
					// Parented under the info button with a z offset of .001 so it follows that
					// button.
					upgradeFx.transform.parent = infoButton.transform;
					upgradeFx.transform.localPosition = new Vector3(0,0,.001f);
				}

			}
			else
			{
				if(upgradeFx!=null)
				{
					Destroy (upgradeFx);
				}
			}
		}
	}

	int prevLevel;
	public void OnTranslation()
	{
		if(!started)
			return;


		// Shows current level over total only once the first entry is unlocked by shop level;
		// otherwise 0 over total.
		if(magicConfig.levels[0].unlockLevel <= GameData.Magic.magicShopLevel)
		{
			prevLevel = GameData.Magic.GetMagicLevel(Spell);
			levelLabel.SetText("<clipX>"+prevLevel.ToString()+"/" + magicConfig.levels.Length);
		}
		else
		{
			levelLabel.SetText("<clipX>0/" + magicConfig.levels.Length);
		}

		// Cost comes from entry level - 1, the same entry the unlock check below reads.
		int costValue = magicConfig.levels[GameData.Magic.GetMagicLevel(magicConfig.magicType)-1].cost;

		// Picks the normal or desaturated materials for the whole panel and sets spellNeedUnlock
		// from the shop level.
		if(GameData.Magic.magicShopLevel >= magicConfig.levels[GameData.Magic.GetMagicLevel(magicConfig.magicType)-1].unlockLevel)
		{
			buyButton.onPressResize = 0.9f;
			spellNeedUnlock = false;
			buyButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			spellIcon.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			spellBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			SpecialMath.SetAutopanelChildMaterials(background.transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X));
			counterBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			spellNameBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		}
		else
		{
			buyButton.onPressResize = 1.0f;
			spellNeedUnlock = true;
			buyButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			spellIcon.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			spellBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			SpecialMath.SetAutopanelChildMaterials(background.transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_X));
			counterBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			spellNameBackground.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
		}
		

		// Overwritten below when a bottle is stacked.
		costLabel.SetText(SpecialIcons.GetSecondaryX(costValue));
		spellNameLabel.SetText("<clipX>" + Translate.Simple("Magic." + magicConfig.magicType.ToString()));
		// A stacked bottle overrides the lock: it clears spellNeedUnlock, restores the buy button
		// material and shows the bottle count; the other parts keep the materials chosen above.
		if(BottleManager.BottleInStack(bottleSpell))
		{
			buyButton.onPressResize = 0.9f;
			spellNeedUnlock = false;
			buyButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			costLabel.SetText("<clipX>"+Translate.Simple("MagicWindow.Scroll") + " (" + BottleManager.GetBottleStack(bottleSpell) + ")");
		}
	}
	
	/// <summary>
	/// Passes the left and right values to the labels' materials as _CLIP_LEFT and _CLIP_RIGHT.
	/// </summary>
	public void SetShaderProperties(float left, float right)
	{
		SetProperty("_CLIP_LEFT", left);
		SetProperty("_CLIP_RIGHT", right);
	}
	
	private void SetProperty(string property, float value)
	{
		SpecialMath.SetPropertyToTextBox(spellNameLabel.TextBox, "clipx", property, value);
		SpecialMath.SetPropertyToTextBox(costLabel.TextBox, "clipx", property, value);
		// The cost label is updated on two materials, clipx and symbolsx.
		SpecialMath.SetPropertyToTextBox(costLabel.TextBox, "symbolsx", property, value);
		SpecialMath.SetPropertyToTextBox(levelLabel.TextBox, "clipx", property, value);
		SpecialMath.SetPropertyToTextBox(timeLabel.TextBox, "clipx", property, value);

	}

}
