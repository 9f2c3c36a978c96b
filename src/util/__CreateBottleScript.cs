/*
 * Drives one crafting row for a recipe. It collects the recipe's nonzero costs, each multiplied by
 * the chosen craft count, and fills up to two cost slots with either a currency symbol or a bottle
 * icon plus an affordability mark. It also shows the result item, the total time, the count and
 * how many are in stock. The count is stored in PlayerPrefs per recipe UID: ResetCount reads it
 * and Refresh writes it. The plus and minus buttons step the count, call Reload (which re-runs
 * Prepare with the stored recipe and click delegate), and then enable or disable the row through
 * the recipe's affordability check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;

public class CreateBottleScript : MonoBehaviour
{
    //konsumpcja w recpicie
    [Serializable]
	public class CostItem
	{
		public TextBox valueLabel;
		public TextBox symbolLabel;
		public SpriteRenderer icon;
		public SpriteRenderer shadow;
		public SpriteRenderer status;
		/// <summary>
		/// Must be assigned, because RefreshCanAfford takes the ok/bad sprites and colors from it.
		/// </summary>
		public CreateBottleScript parent;
		public GameObject valueBG;
		public GameObject self;
		public CanAffordDelegate canAffordDelegate;
        /// <summary>
        /// True when the slot shows a bottle icon and false when it shows a currency symbol;
        /// SetActive uses it to pick which child to toggle.
        /// </summary>
        private bool disableSymbol;
        [HideInInspector]
		public string tooltipText;

		/// <summary>
		/// Currency variant: hides the icon, shows the symbol text and formats the amount with
		/// ShortenedNumberNotation.
		/// </summary>
		public void SetData(string symbol, int value, CanAffordDelegate canAffordDelegate)
		{
			tooltipText = "<statGain>" + SpecialIcons.SymbolToName(symbol) + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");

			icon.gameObject.SetActive(false);
			symbolLabel.gameObject.SetActive(true);

			symbolLabel.SetText(symbol);
			symbolLabel.RenderText();

			valueLabel.SetText("<clipY>" + SpecialMath.ShortenedNumberNotation(value));
			valueLabel.RenderText();

			this.canAffordDelegate = canAffordDelegate;
			disableSymbol = false;
            // The check runs right away, so the status mark matches the new amount.
            RefreshCanAfford();
		}

		/// <summary>
		/// Bottle variant: the icon and its shadow share the sprite looked up by the bottle's
		/// reference key.
		/// </summary>
		public void SetData(Bottle bottle, int value, CanAffordDelegate canAffordDelegate)
        { 
			tooltipText = TooltipManager.BottleToTooltip(bottle);

			icon.gameObject.SetActive(true);
			symbolLabel.gameObject.SetActive(false);

			shadow.sprite = icon.sprite = ReferenceDictionary.GetSprite(bottle.ToReferenceKey());

			valueLabel.SetText("<clipY>" + SpecialMath.ShortenedNumberNotation(value));
			valueLabel.RenderText();

			this.canAffordDelegate = canAffordDelegate;
			disableSymbol = true;
            RefreshCanAfford();
		}

		/// <summary>
		/// Toggles the whole slot, but only the child that matches the current mode follows the
		/// flag; the other child stays hidden even when active is true.
		/// </summary>
		public void SetActive(bool active)
		{
			this.self.SetActive(active);

			if (disableSymbol)
			{
				icon.gameObject.SetActive(active);
				symbolLabel.gameObject.SetActive(false);
			}
			else
			{
				icon.gameObject.SetActive(false);
				symbolLabel.gameObject.SetActive(active);
			}
		}

		public void RefreshCanAfford()
		{
			// A null delegate counts as unaffordable, so a slot that never received data shows the
			// bad status.
			if (canAffordDelegate != null && canAffordDelegate())
			{
				status.sprite = parent.okSprite;
				status.color = parent.okColor;
			}
			else
			{
				status.sprite = parent.badSprite;
				status.color = parent.badColor;
			}
		}

		public delegate bool CanAffordDelegate();
	}

    //ile tych rodzajów konsumpcji max danym recipem
    public const int MAX_COSTS = 2;
    //ile tych rodzajów konsumpcji
    public CostItem[] costItems;

    /// <summary>
    /// Guards Init so the button callbacks are wired only once, even though Prepare calls Init
    /// every time.
    /// </summary>
    private bool initialized;

	public ButtonScript createButton;
    public TextBox inStorageLabel;
    public TextBox timeLabel;
    public TextBox craftCount;
    public TextBox itemName;
    public TextBox createButtonText;

    public SpriteRenderer itemIcon;
    public SpriteRenderer itemShadow;
    public GameObject plus1;

	public Sprite okSprite;
	public Sprite badSprite;
	public Color okColor;
	public Color badColor;
	public GUIStackPanel stackPanel;

	public ButtonScript plusButton;
	public ButtonScript minusButton;
	public ButtonScript infoButton;

	public TooltipButtonScript tooltipCost1;
	public TooltipButtonScript tooltipCost2;
	public TooltipButtonScript tooltipCreatedItem;

    public ItemCraftingWindow.Recipe Recipe { get; private set; }

    /// <summary>
    /// Number of crafts done at once; Prepare multiplies every cost and the time by it.
    /// </summary>
    private int recipeCNT = 1;
	public int RecipeCNT
	{
		get{ return recipeCNT; }
	}
	
	/// <summary>
	/// When true, Disable and Enable leave the create button's material alone.
	/// </summary>
	public bool LockColor { get; set; }

	
	/// <summary>
	/// Kept so that Reload can pass it back into Prepare.
	/// </summary>
	private CraftingClickDelegate onClickDelegate;


	public delegate void CraftingClickDelegate(ItemCraftingWindow.Recipe recipe);

	private void Init()
	{
        if (initialized) return;
        initialized = true;

		createButton.OnClickMethod = OnClickCreate;
		plusButton.OnClickMethod = OnClickPlus;

		minusButton.OnClickMethod = OnClickMinus;
		infoButton.OnClickMethod = OnClickInfo;

	}
   
    public void ResetCount(ItemCraftingWindow.Recipe recipe)
    {
        // Falls back to 1 when nothing is saved for this recipe UID.
        recipeCNT = PlayerPrefs.GetInt("Recipe." + recipe.UID, 1);

        // Int division drops building step
        recipeCNT = (int)(recipeCNT / (float)recipe.PlusMinusStep) * recipe.PlusMinusStep;

        // Rounding comes before clamping. With a saved 7, step 5 and range 1..20: 7/5f = 1.4,
        // truncated to 1, times 5 = 5, and the clamp keeps 5. Bounds that are not multiples of the
        // step can still come out of the clamp unchanged.
        recipeCNT = Mathf.Clamp(recipeCNT, recipe.MinCraft, recipe.MaxCraft);
    }

    /// <summary>
    /// Rebuilds the whole row for the current count; the plus and minus handlers call it after
    /// changing recipeCNT.
    /// </summary>
    public void Reload()
    {
        Prepare(this.Recipe, this.onClickDelegate);
    }

    public bool Prepare(ItemCraftingWindow.Recipe recipe, CraftingClickDelegate onClickDelegate)
	{
        Init();

        this.onClickDelegate = onClickDelegate;
        this.Recipe = recipe;

        // Each entry pairs a cost key (a string symbol or a Bottle) with its scaled amount and an
        // affordability check. The order of the CountCost calls sets the slot order: premium,
        // primary, secondary, trophies, knowledge, then bottles.
        var costsToAssign = new List<KeyValuePair<object, KeyValuePair < int, CostItem.CanAffordDelegate>>>();
        // The lambdas read recipeCNT when they are invoked, not when they are created, so a later
        // count change is reflected in the affordability checks.
        CountCost(costsToAssign, "<symbolsy>$</>", recipe.PremiumCost * recipeCNT, () => { return GameData.Premium >= recipe.PremiumCost * recipeCNT; });

        CountCost(costsToAssign, "<symbolsy>P</>", recipe.PrimaryCost * recipeCNT, () => { return GameData.Player.Primary >= recipe.PrimaryCost * recipeCNT; });

        CountCost(costsToAssign, "<symbolsy>S</>", recipe.SecondaryCost * recipeCNT, () => { return GameData.Player.Secondary >= recipe.SecondaryCost * recipeCNT; });

        CountCost(costsToAssign, "<symbolsy>C</>", recipe.TrophiesCost * recipeCNT, () => { return GameData.Trophies >= recipe.TrophiesCost * recipeCNT; });

        CountCost(costsToAssign, "<symbolsy>K</>", recipe.KnowledgeCost * recipeCNT, () => { return GameData.ExperiencePool >= recipe.KnowledgeCost * recipeCNT; });

        foreach(var kvp in recipe.BottleCost)
        {
            // Copying into a local gives each lambda its own entry to capture.
            var bottleCost = kvp;
            CountCost(costsToAssign, bottleCost.Key, bottleCost.Value * recipeCNT, () => { return BottleManager.GetBottleStack(bottleCost.Key) >= bottleCost.Value * recipeCNT; });
        }

        // Recipe and onClickDelegate are already updated here, but no slot or label has been
        // touched yet.
        if (costsToAssign.Count > MAX_COSTS)
        {
            Log.Error("BAD RECIPE: UID:" + recipe.UID + ", Costs in recipe: " + costsToAssign.Count + ", Max allowed costs: " + MAX_COSTS);
            return false;     
        }

        for (int i = 0; i < costsToAssign.Count; i++)
        {
            var cost = costsToAssign[i];

            // A string key is a currency symbol; any other key is cast to Bottle.
            if (cost.Key is string)
            {
                costItems[i].SetData((string)cost.Key, cost.Value.Key, cost.Value.Value);
            }
            else
            {
                costItems[i].SetData((Bottle) cost.Key, cost.Value.Key, cost.Value.Value);
            }
        }

        switch(costsToAssign.Count)
        {
            // Zero costs falls here and hides both slots.
            default:
                costItems[0].SetActive(false);
                costItems[1].SetActive(false);
                plus1.SetActive(false);
                break;
            case 1:
                costItems[0].SetActive(true);
                costItems[1].SetActive(false);
                plus1.SetActive(false);
                break;
            // plus1 is shown only when both slots are visible.
            case 2:
                costItems[0].SetActive(true);
                costItems[1].SetActive(true);
                plus1.SetActive(true);
                break;
        }

		stackPanel.Refresh();
        
		// Saves the count and updates the stock label and every slot's affordability mark.
		Refresh();

		// Total time is rounded up, for example Time 2.5 with count 3 gives 7.5 and shows 8.
		timeLabel.SetText("<clipY>" + SpecialMath.FormatNoZeros(Mathf.CeilToInt (recipe.Time * recipeCNT)));
        timeLabel.RenderText();

		// The multiplier label is hidden for a single craft.
		if (recipeCNT == 1)
        {
			craftCount.gameObject.SetActive(false);
		}
        else
        {
			craftCount.gameObject.SetActive(true);
			craftCount.SetText("<veryLightY>x" + SpecialMath.ShortenedNumberNotation(recipeCNT));
			craftCount.RenderText();
		}

		itemName.SetText("<clipY>" + BottleManager.GetBottleName(recipe.CreateItem));
		itemName.RenderText();

		itemShadow.sprite = itemIcon.sprite = ReferenceDictionary.GetSprite(recipe.CreateItem.ToReferenceKey());

		// Only ULTRA_STONE uses the PREMIUM_Y material; every other item uses CLIP_Y.
		if (recipe.CreateItem == Bottle.ULTRA_STONE) itemIcon.sharedMaterial = ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.PREMIUM_Y);
        else itemIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);

		createButtonText.SetText("<brownClipY>" + Translate.Simple("CraftingWindow.CraftTime"));
		createButtonText.RenderText();

		RefreshPlusMinusButtons();

		tooltipCreatedItem.item = Recipe.CreateItem;

		tooltipCost1.text = costItems[0].tooltipText;
		tooltipCost2.text = costItems[1].tooltipText;

        return true;
	}

	/// <summary>
	/// Each button is hard-disabled only when the count is exactly equal to its bound.
	/// </summary>
	private void RefreshPlusMinusButtons()
	{
		minusButton.SetStrongDisable(recipeCNT == Recipe.MinCraft);
		plusButton.SetStrongDisable(recipeCNT == Recipe.MaxCraft);
	}

	private void CountCost(List<KeyValuePair<object, KeyValuePair<int, CostItem.CanAffordDelegate>>> allCosts, object costType, int value, CostItem.CanAffordDelegate canAffordDelegate)
    {
        // Zero and negative amounts are skipped, so unused currencies do not take a slot and do
        // not count toward MAX_COSTS.
        if (value > 0)
        {
            allCosts.Add(new KeyValuePair<object, KeyValuePair<int, CostItem.CanAffordDelegate>>(costType, new KeyValuePair<int, CostItem.CanAffordDelegate>(value, canAffordDelegate)));
        }
    }
    

    /// <summary>
    /// A non-strong call only recolors the create button; a strong call also locks the create,
    /// minus and plus buttons.
    /// </summary>
    public void Disable(bool strong)
    {
        if(!LockColor)
		    createButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);

        if (strong)
        {
            createButton.StrongDisable();
            minusButton.StrongDisable();
            plusButton.StrongDisable();
        }
    }

    /// <summary>
    /// Unlocks only the create button; plus and minus are re-evaluated against the count bounds.
    /// </summary>
    public void Enable()
    {
        createButton.StrongEnable();
        if(!LockColor)
		    createButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);

        RefreshPlusMinusButtons();
    }
    
    //notifies InStore
	public void Refresh()
	{
		// Saves the count under the same key that ResetCount reads, so the choice persists across
		// sessions.
		PlayerPrefs.SetInt("Recipe." + Recipe.UID, recipeCNT);
		PlayerPrefs.Save();

		inStorageLabel.SetText("<brownClipY>" + Translate.Simple("CraftingWindow.InStorage") + "</><clipY> " + SpecialMath.ShortenedNumberNotation(BottleManager.GetBottleStack(Recipe.CreateItem)));
		inStorageLabel.RenderText();	

		foreach(var cost in costItems)
		{
			cost.RefreshCanAfford();
		}
	}

	void OnClickCreate()
	{
		// Hands the current recipe to whatever delegate was passed to Prepare.
		onClickDelegate(Recipe);
	}

	void OnClickPlus()
	{
		// Int division drops building step
		recipeCNT = (int)(recipeCNT / (float)Recipe.PlusMinusStep) * Recipe.PlusMinusStep;

		// Rounds down to a step multiple, then adds one step: a count of 7 with step 5 becomes 5
		// and then 10, clamped to MaxCraft.
		recipeCNT = Mathf.Clamp(recipeCNT + Recipe.PlusMinusStep, Recipe.MinCraft, Recipe.MaxCraft);

		Reload();

		// The affordability check receives this row, so it sees the updated count.
		if (Recipe.CanAffordCosts(this)) Enable();
		else Disable(false);
	}

	void OnClickMinus()
	{
		// Int division drops building step
		recipeCNT = (int)(recipeCNT / (float)Recipe.PlusMinusStep) * Recipe.PlusMinusStep;

		// A count of 7 with step 5 becomes 5 and then 0, which the clamp raises to MinCraft.
		recipeCNT = Mathf.Clamp(recipeCNT - Recipe.PlusMinusStep, Recipe.MinCraft, Recipe.MaxCraft);

		Reload();

		if (Recipe.CanAffordCosts(this)) Enable();
		else Disable(false);
	}

	void OnClickInfo()
	{
		DialogWindow.AddMessage(BottleManager.GetBottleName(Recipe.CreateItem), BottleManager.GetBottleDescription(Recipe.CreateItem, BottleManager.GetBottleType(Recipe.CreateItem)));
	}
}
