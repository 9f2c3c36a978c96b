/*
 * A tabbed shop window: six category buttons each open one CategoryAbstract, and all six share one
 * horizontal ScrollingManagerX. OnWindowManagerStart wires the buttons and creates the scroll
 * manager, and InitCategories builds the categories after the game has loaded. BeforeWindowIsShown
 * applies store prices until they have been applied once and always returns the window to the
 * category list. Update drives the open category, refreshes the per-category building counters,
 * and toggles the scroll arrows. Tutorial tasks 71, 76 and 80 add guide arrows on the shop button,
 * the category buttons or a building button while the required building is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopWindow : GenericWindow
{
    public enum Category
    {
        NONE,
        PREMIUM,
        SHIELD,
        DECORATION,
        RESOURCES,
        ATTACK,
        DEFENSES
    }

    public GameObject shaderClippingArea;

    public CategoryButtonScript openCatPremium;

    public CategoryButtonScript openCatShield;

    public CategoryButtonScript openCatDeco;

    public CategoryButtonScript openCatResources;

    public CategoryButtonScript openCatAttack;

    public CategoryButtonScript openCatDefenses;

    private CategoryAbstract catPremium;

    private CategoryAbstract catShield;

    private CategoryAbstract catDeco;

    private CategoryAbstract catResources;

    private CategoryAbstract catAttack;

    private CategoryAbstract catDefenses;

    public BuildingLevelPair[] decorationCategoryBuildings;

    public Building.BUILDING_TYPE[] resourcesCategoryBuildings;

    public Building.BUILDING_TYPE[] attackCategoryBuildings;

    public Building.BUILDING_TYPE[] defenseCategoryBuildings;

    public TextBoxWidthScript resourcesCounter;

    public TextBoxWidthScript attackCounter;

    public TextBoxWidthScript defenseCounter;

    private float refreshCountersCooldown;

    public ButtonScript arrowLeft;

    public ButtonScript arrowRight;

    private bool displayArrows;

    private CategoryAbstract currentCategory;

    private ScrollingManagerX scrollingMangerX;

    private bool categoryViaManager;

    /// <summary>
    /// This runs before any category can open, because OpenCategory and Update both use
    /// scrollingMangerX, which is created here. Each category button calls OpenCategory with the
    /// default arguments, so a click always counts as a user-opened category and never scrolls to a
    /// column.
    /// </summary>
    public override void OnWindowManagerStart()
    {
        currentCategory = null;
        openCatPremium.OnClickMethod = delegate
        {
            OpenCategory(Category.PREMIUM);
        };
        openCatShield.OnClickMethod = delegate
        {
            OpenCategory(Category.SHIELD);
        };
        openCatDeco.OnClickMethod = delegate
        {
            OpenCategory(Category.DECORATION);
        };
        openCatResources.OnClickMethod = delegate
        {
            OpenCategory(Category.RESOURCES);
        };
        openCatAttack.OnClickMethod = delegate
        {
            OpenCategory(Category.ATTACK);
        };
        openCatDefenses.OnClickMethod = delegate
        {
            OpenCategory(Category.DEFENSES);
        };
        // This single scroll manager is handed to whichever category is open, through
        // PrepareScrollManager and Update, so its limits come from the most recently opened
        // category.
        scrollingMangerX = new ScrollingManagerX(shaderClippingArea, base.gameObject);
        scrollingMangerX.SetHardScrollLimitLeft = -2.5f;
        scrollingMangerX.SetHardScrollLimitRight = 4.5f;
        // The left arrow pushes the scroll positive and the right arrow pushes it negative. Update
        // shows each arrow only while there is room left to scroll in that arrow's direction.
        arrowLeft.OnClickMethod = delegate
        {
            scrollingMangerX.SetForce(28.8f);
        };
        arrowRight.OnClickMethod = delegate
        {
            scrollingMangerX.SetForce(-28.8f);
        };
    }

    public override void OnGameLoadCompleted()
    {
        // Categories are built here rather than at window start. Until then the cat fields are
        // null and OpenCategory picks nothing for most categories.
        InitCategories();
    }

    public override void OnCloseButtonClick()
    {
        PopupSpecialOffers popupSpecialOffers = ElementManager.Get<PopupSpecialOffers>("WindowType." + WindowType.SPECIAL_OFFER);
        // Closing the shop resumes the special-offer sequence only when the offer popup reports
        // that it is keeping an offer.
        if (popupSpecialOffers.KeepOffer)
        {
            popupSpecialOffers.ShowNextOffer();
        }
    }

    public override void OnWindowClose()
    {
        // The via-manager flag and the dialog's last-action values are cleared before
        // base.OnWindowClose runs.
        categoryViaManager = false;
        DialogWindow.LastActionKnowledge = null;
        DialogWindow.LastActionTrophies = null;
        base.OnWindowClose();
        // This is true when tutorial task 71, 76 or 80 is selected but its building is still
        // missing: no barracks, no tower, or no magic shop.
        if ((TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0) || (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && TowerManager.Towers.Count == 0) || (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && GameData.Magic.MagicShop == null))
        {
            // With no building selected, or with a finished one selected, the guide arrow goes
            // back to the shop button. If an unbuilt building of the task's type is selected, the
            // village layer shows its accept arrow instead.
            if (Map.GetSelectedBuildingInfo() == null || Map.GetSelectedBuildingInfo().IsBuilt)
            {
                ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
            }
            else if ((TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BARRACKS) || (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.BASIC_TOWER) || (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAGIC_SHOP))
            {
                ElementManager.Get<VillageConditionalScript>("ConditionalLayer.Village").ShowTutorialArrowOnAccept();
            }
        }
    }

    /// <summary>
    /// Every category gets the same three reference transforms: the premium, resources and shield
    /// buttons. The four building categories are all CategorySmart and differ only in their
    /// building list.
    /// </summary>
    public void InitCategories()
    {
        Transform transform = openCatPremium.transform;
        Transform transform2 = openCatResources.transform;
        Transform transform3 = openCatShield.transform;
        catPremium = new CategoryPremium(this, transform, transform2, transform3);
        catShield = new CategoryShield(this, transform, transform2, transform3);
        catDeco = new CategorySmart(this, decorationCategoryBuildings, transform, transform2, transform3);
        catResources = new CategorySmart(this, resourcesCategoryBuildings, transform, transform2, transform3);
        catAttack = new CategorySmart(this, attackCategoryBuildings, transform, transform2, transform3);
        catDefenses = new CategorySmart(this, defenseCategoryBuildings, transform, transform2, transform3);
    }

    /// <summary>
    /// Matches store SKUs to premium packs and day-card subscriptions by the number left in each
    /// SKU. For example, "wc.daycard30" becomes "30", which is key 30. Replace removes every "a"
    /// from premium-pack SKUs, not only the first one. Dictionary.Add needs each resulting number
    /// to be unique within its kind.
    /// </summary>
    private void RefreshPrices()
    {
        // Once the prices have been applied, later shows skip this work entirely.
        if (ShopConfig.SKULoaded)
        {
            return;
        }
        List<global::OnePF.SkuDetails> prices = IAPManager.Instance.GetPrices();
        // No price list yet leaves SKULoaded false, so the next time the window is shown it tries
        // again.
        if (prices == null || prices.Count <= 0)
        {
            return;
        }
        Dictionary<int, global::OnePF.SkuDetails> dictionary = new Dictionary<int, global::OnePF.SkuDetails>();
        Dictionary<int, global::OnePF.SkuDetails> dictionary2 = new Dictionary<int, global::OnePF.SkuDetails>();
        foreach (global::OnePF.SkuDetails item in prices)
        {
            if (item.Sku.Contains("daycard"))
            {
                string text = item.Sku.Replace("daycard", string.Empty).Replace("wc.", string.Empty);
                dictionary.Add(text.ToInt(), item);
            }
            else if (item.Sku.Contains("premiumpack"))
            {
                string text2 = item.Sku.Replace("premiumpack", string.Empty).Replace("sale.", string.Empty).Replace("a", string.Empty);
                dictionary2.Add(text2.ToInt(), item);
            }
        }
        // Premium items are matched on value and subscriptions on days. Items with no matching SKU
        // keep their current priceString and sku.
        ShopItem[] shopItems = ShopConfig.Get("Premium").ShopItems;
        foreach (ShopItem shopItem in shopItems)
        {
            PremiumShopItem premiumShopItem = (PremiumShopItem)shopItem;
            if (dictionary2.ContainsKey(premiumShopItem.value))
            {
                // The displayed price is the currency code, then a space, then the store's price
                // value.
                premiumShopItem.priceString = dictionary2[premiumShopItem.value].CurrencyCode + " " + dictionary2[premiumShopItem.value].PriceValue;
                premiumShopItem.sku = dictionary2[premiumShopItem.value].Sku;
            }
        }
        shopItems = ShopConfig.Get("PremiumSubscriptions").ShopItems;
        foreach (ShopItem shopItem2 in shopItems)
        {
            PremiumSubscriptionShopItem premiumSubscriptionShopItem = (PremiumSubscriptionShopItem)shopItem2;
            if (dictionary.ContainsKey(premiumSubscriptionShopItem.days))
            {
                premiumSubscriptionShopItem.priceString = dictionary[premiumSubscriptionShopItem.days].CurrencyCode + " " + dictionary[premiumSubscriptionShopItem.days].PriceValue;
                premiumSubscriptionShopItem.sku = dictionary[premiumSubscriptionShopItem.days].Sku;
            }
        }
        ((CategoryPremium)catPremium).RefreshPremiumCosts();
        // The flag is set only after both item lists and the premium category's costs have been
        // refreshed.
        ShopConfig.SKULoaded = true;
    }

    public override void BeforeWindowIsShown()
    {
        RefreshPrices();
        base.Title = Translate.Simple("Shop");
        openCatPremium.Text = Translate.Simple("Shop.Runes");
        openCatShield.Text = Translate.Simple("Shop.Shields");
        openCatDeco.Text = Translate.Simple("Shop.Decorations");
        openCatResources.Text = Translate.Simple("Shop.Resources");
        openCatAttack.Text = Translate.Simple("Shop.Attack");
        openCatDefenses.Text = Translate.Simple("Shop.Defenses");
        // Closing any open category means the window always opens on the category list. Setting
        // the cooldown to zero makes the next Update refresh the counters at once.
        CloseCurrentCategory();
        refreshCountersCooldown = 0f;
    }

    /// <summary>
    /// The counter cooldown counts down by frame time. After it is reset to 0, the first frame
    /// drops it below zero, the counters refresh, and it restarts at 3 seconds.
    /// </summary>
    private void Update()
    {
        if (currentCategory != null)
        {
            currentCategory.Update(scrollingMangerX);
        }
        refreshCountersCooldown -= Time.deltaTime;
        if (refreshCountersCooldown < 0f)
        {
            RefreshCounters();
            refreshCountersCooldown = 3f;
        }
        if (displayArrows)
        {
            // While arrows are enabled, the left arrow shows only below the soft right limit and
            // the right arrow only above the soft left limit, so each arrow hides at its end.
            arrowLeft.gameObject.SetActive(scrollingMangerX.Scroll < scrollingMangerX.GetSoftScrollLimitRight);
            arrowRight.gameObject.SetActive(scrollingMangerX.Scroll > scrollingMangerX.GetSoftScrollLimitLeft);
        }
    }

    /// <summary>
    /// Decorations have no counter. Each of the other three sums the map's counts over its own
    /// building-type list.
    /// </summary>
    private void RefreshCounters()
    {
        Dictionary<Building.BUILDING_TYPE, int> counters = Map.GetCounters();
        int resourcesCount = 0;
        foreach (Building.BUILDING_TYPE bType in resourcesCategoryBuildings)
        {
            resourcesCount += GetCountByType(bType, counters);
        }
        FillCounter(resourcesCounter, resourcesCount);
        int attackCount = 0;
        foreach (Building.BUILDING_TYPE bType in attackCategoryBuildings)
        {
            attackCount += GetCountByType(bType, counters);
        }
        FillCounter(attackCounter, attackCount);
        int defenseCount = 0;
        foreach (Building.BUILDING_TYPE bType in defenseCategoryBuildings)
        {
            defenseCount += GetCountByType(bType, counters);
        }
        FillCounter(defenseCounter, defenseCount);
    }

    /// <summary>
    /// A zero count hides the counter's parent object, badge included. Otherwise the count shows
    /// as, for example, "x3".
    /// </summary>
    private void FillCounter(TextBoxWidthScript counter, int value)
    {
        if (value == 0)
        {
            counter.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            counter.transform.parent.gameObject.SetActive(true);
            counter.SetText("x" + value);
        }
    }

    private int GetCountByType(Building.BUILDING_TYPE bType, Dictionary<Building.BUILDING_TYPE, int> counters)
    {
        if (counters.ContainsKey(bType))
        {
            // Walls and moats add at most 1 each, so 40 wall pieces add 1, not 40. A type missing
            // from the map adds 0.
            if (bType == Building.BUILDING_TYPE.WALL || bType == Building.BUILDING_TYPE.MOAT)
            {
                return Mathf.Min(counters[bType], 1);
            }
            return counters[bType];
        }
        return 0;
    }

    public bool IsCategoryOpen()
    {
        // A category opened through the manager (categoryViaManager true) does not count as open
        // here.
        return currentCategory != null && !categoryViaManager;
    }

    /// <summary>
    /// Returns true only when it closes a category the user opened. It returns false when nothing
    /// was open, or when the category was opened through the manager, and in that case it also
    /// clears the flag.
    /// </summary>
    public bool CloseCurrentCategory()
    {
        // While tasks 71 or 80 still lack their building, the arrow points at the attack button,
        // and for task 76 it points at the defenses button. This happens even when no category was
        // open.
        if ((TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0) || (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && GameData.Magic.MagicShop == null))
        {
            ArrowManager.ShowArrow(openCatAttack.gameObject, ArrowManager.ParentType.WINDOW, 0f, 1f, 0f, 1.5f, -1f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && TowerManager.Towers.Count == 0)
        {
            ArrowManager.ShowArrow(openCatDefenses.gameObject, ArrowManager.ParentType.WINDOW, 0f, 1f, 0f, 1.5f, -1f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        // The scroll arrows are hidden in every case, before the early return.
        displayArrows = false;
        arrowLeft.gameObject.SetActive(false);
        arrowRight.gameObject.SetActive(false);
        if (currentCategory == null)
        {
            return false;
        }
        currentCategory.Close();
        currentCategory = null;
        openCatPremium.Show();
        openCatShield.Show();
        openCatDeco.Show();
        openCatResources.Show();
        openCatAttack.Show();
        openCatDefenses.Show();
        base.Title = Translate.Simple("Shop");
        if (categoryViaManager)
        {
            categoryViaManager = false;
            return false;
        }
        return true;
    }

    /// <summary>
    /// NONE is ignored. For the other values this hides the category buttons, prepares the shared
    /// scroller, and shows the scroll arrows when there are more than six buttons. Note that the
    /// categoryViaManager parameter hides the field of the same name.
    /// </summary>
    public void OpenCategory(Category cat, bool categoryViaManager = false, int scrollToColumn = 0)
    {
        if (cat == Category.NONE)
        {
            return;
        }
        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 || TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 || TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80)
        {
            // The tutorial arrow that points at a category button is removed, and the attack and
            // defenses cases below may replace it with one pointing inside the category.
            ArrowManager.HideArrow();
        }
        switch (cat)
        {
            case Category.PREMIUM:
                currentCategory = catPremium;
                base.Title = openCatPremium.Text;
                break;
            case Category.SHIELD:
                currentCategory = catShield;
                // The shield category is the only one refreshed each time it is opened.
                base.Title = openCatShield.Text;
                ((CategoryShield)catShield).Refresh();
                break;
            case Category.DECORATION:
                currentCategory = catDeco;
                base.Title = openCatDeco.Text;
                break;
            case Category.RESOURCES:
                currentCategory = catResources;
                base.Title = openCatResources.Text;
                break;
            case Category.ATTACK:
                currentCategory = catAttack;
                base.Title = openCatAttack.Text;
                if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK71 && BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0)
                {
                    // Task 71 points at button 0 and task 80 at button 2 of the attack category.
                    // This relies on the buttons being in that fixed order.
                    ArrowManager.ShowArrow(currentCategory.buttons[0].gameObject, ArrowManager.ParentType.ELEMENT, 1f, 0f, -90f, 1.5f, -1f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                }
                else if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK80 && GameData.Magic.MagicShop == null)
                {
                    ArrowManager.ShowArrow(currentCategory.buttons[2].gameObject, ArrowManager.ParentType.ELEMENT, -1f, 0f, 90f, 1.5f, -1f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                }
                break;
            case Category.DEFENSES:
                currentCategory = catDefenses;
                base.Title = openCatDefenses.Text;
                if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK76 && TowerManager.Towers.Count == 0)
                {
                    ArrowManager.ShowArrow(currentCategory.buttons[2].gameObject, ArrowManager.ParentType.ELEMENT, 1f, 0f, -90f, 1.5f, -1f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                }
                break;
        }
        if (currentCategory != null)
        {
            HideButtons();
            // PrepareScrollManager returns the column count. A non-zero scrollToColumn jumps to
            // that fraction of the soft left limit. For example, with a limit of -10, 5 columns
            // and column 2, Scroll becomes -4. ResetForce then stops any leftover motion.
            int columns = currentCategory.PrepareScrollManager(scrollingMangerX);
            if (columns != 0 && scrollToColumn != 0)
            {
                scrollingMangerX.Scroll = scrollingMangerX.GetSoftScrollLimitLeft * ((float)scrollToColumn / columns);
                scrollingMangerX.ResetForce();
            }
            currentCategory.Open();
            // Six buttons or fewer need no arrows. Otherwise only the right arrow starts visible,
            // and Update takes over both arrows from the next frame.
            if (currentCategory.ButtonsCount <= 6)
            {
                displayArrows = false;
                arrowLeft.gameObject.SetActive(false);
                arrowRight.gameObject.SetActive(false);
            }
            else
            {
                displayArrows = true;
                arrowRight.gameObject.SetActive(true);
            }
        }
        // The flag is stored only after the category is open, so CloseCurrentCategory can tell
        // manager-opened categories apart.
        this.categoryViaManager = categoryViaManager;
    }

    private void HideButtons()
    {
        openCatPremium.Hide();
        openCatShield.Hide();
        openCatDeco.Hide();
        openCatResources.Hide();
        openCatAttack.Hide();
        openCatDefenses.Hide();
    }
}
