/*
 * Runs the crafting window: the player picks a recipe category, starts crafting jobs that fill
 * crafter slots, buys more crafters, and collects finished jobs or pays premium to finish them
 * early. OnGameLoadCompleted loads the recipes into a static dictionary and loads crafter prices
 * and rewards; it must run before the window is shown, because SetCategory reads recipeList and
 * RefreshButtons reads crafterCosts. Choosing a category rebuilds a pooled list of create buttons.
 * After each server event, the crafter slots are rebound from GameData.CraftingArray. Every change
 * goes through GS_Events.RequestEvent with a callback that refreshes the slots and buttons. The
 * static locked and waitForEvt flags and the pendingRequests counter hold back the create and
 * collect buttons while a request is outstanding, and Update redraws the selected job's progress
 * every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemCraftingWindow : GenericWindow
{
    /// <summary>
    /// Sentinel that FindCurrentIndex returns when the selected slot's job is not in
    /// GameData.CraftingArray; RefreshCrafterList turns it back into 0 before using it as a search
    /// start.
    /// </summary>
    const int INVALID_INDEX = 100000;
    public CatlikeCoding.TextBox.TextBox categoryName;
    public CatlikeCoding.TextBox.TextBox knowledgeValue;
    public CatlikeCoding.TextBox.TextBox dailyReward;

    public TextBoxWidthScript collectButtonText;
    public SpriteRenderer currentIcon;
    public SpriteRenderer currentIconShadow;
    public CatlikeCoding.TextBox.TextBox currentName;
    public CatlikeCoding.TextBox.TextBox progressText;
    public ProgressBarShaderScript progressBar;
    public ButtonScript collectButton;

    public ButtonScript categoryEXPButton;
    public ButtonScript categorySKILLButton;
    public ButtonScript categoryEVOButton;
    public ButtonScript storageButton;

    public GameObject categoryEXPHighlight;
    public GameObject categorySKILLHighlight;
    public GameObject categoryEVOHighlight;
    public Sprite categoryEXPSprite;
    public Sprite categorySKILLSprite;
    public Sprite categoryEVOSprite;

    public Transform buttonContainer;
    public GUIStackPanel stackPanel;
    public Vector3 expPositionOffset;
    public Vector3 skillPositionOffset;
    public Vector3 evoPositionOffset;

    Vector3 defaultPosition;
    public CrafterSlotScript[] crafterSlots;
    public GameObject viewItemSelected;
    public GameObject viewItemNotSelected;
    public CatlikeCoding.TextBox.TextBox crafterCount;
    public GUIScrollBehaviour scrollBehav;

    public ButtonScript infoButton;

    protected RecipeCategory currentCategory;
    /// <summary>
    /// Static and keyed by category, so the static FindRecipe can search it; OnGameLoadCompleted
    /// clears and refills it.
    /// </summary>
    static Dictionary<RecipeCategory, List<Recipe>> recipeList = new Dictionary<RecipeCategory, List<Recipe>>();
    /// <summary>
    /// Pool of create buttons reused across category switches: SetCategory rebinds entries by
    /// position and destroys any left over.
    /// </summary>
    List<CreateBottleScript> createButtons;
    CrafterSlotScript selectedScript;
    Recipe selectedRecipe;
    /// <summary>
    /// Position in GameData.CraftingArray of the selected job, or INVALID_INDEX;
    /// RefreshCrafterList(true) starts its search for a new selection from here.
    /// </summary>
    int lastSelectedIndex;

    /// <summary>
    /// crafterCosts[n] is the premium price of the crafter that raises MaxCrafters from n to n+1,
    /// so its length is the most crafters that can be owned.
    /// </summary>
    static int[] crafterCosts;
    /// <summary>
    /// After its first raw entry is dropped, index k holds the reward for owning k+1 crafters.
    /// </summary>
    List<int> crafterRewards;

    /// <summary>
    /// NONE is the default value of currentCategory, which BeforeWindowIsShown reads as no category
    /// chosen yet.
    /// </summary>
    public enum RecipeCategory
    {
        NONE = 0,
        EXP = 1,
        SKILL = 2,
        EVO = 3
    }

    /// <summary>
    /// Opens the window first, then switches to the tab through currentInstance, which
    /// OnWindowManagerStart assigns; if it is still null, only an error is logged.
    /// </summary>
    public static void OpenAtCategory(RecipeCategory recipeCategory)
    {
        WindowManager.OpenWindow(WindowType.ITEM_CRAFTING, true);

        if (currentInstance == null)
            Log.Error("ItemCraftingWindow instance doesn't exist. Impossible.");
        else
            currentInstance.SetCategory(recipeCategory);
    }

    static ItemCraftingWindow currentInstance = null;
    /// <summary>
    /// Set in ClickCreate when an AddBottle request goes out; while it is set, RefreshButtons
    /// disables every create button. OnWindowManagerStart resets it.
    /// </summary>
    public static bool locked = false;
    /// <summary>
    /// True while a CheckBottling request is pending; it keeps the collect button disabled, because
    /// Update only re-enables the button when this is false. The request's callback clears it.
    /// </summary>
    public static bool waitForEvt = false;
    /// <summary>
    /// AddBottle requests sent but not yet answered; ClickCreate adds them to the running job
    /// count, so jobs already requested count against MaxCrafters.
    /// </summary>
    int pendingRequests;

    public override void OnWindowManagerStart()
    {
        currentInstance = this;
        locked = false;
        waitForEvt = false;

        createButtons = new List<CreateBottleScript>();

        collectButton.OnClickMethod = FinishBottling;
        categoryEXPButton.OnClickMethod = delegate { SetCategory(RecipeCategory.EXP); };
        categorySKILLButton.OnClickMethod = delegate { SetCategory(RecipeCategory.SKILL); };
        categoryEVOButton.OnClickMethod = delegate { SetCategory(RecipeCategory.EVO); };
        storageButton.OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.BOTTLES, true);
        };

        // Rest position captured once; RefreshCurrentItemIcon always adds the category offset to
        // this value, not to the current position, so the offsets never build up.
        defaultPosition = currentIcon.gameObject.transform.localPosition;

        infoButton.OnClickMethod = delegate
        {
            SpeechBubble.AllowSkip();
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("CraftingTutorial.Part1"));
            SpeechBubble.AddBubble(Translate.Simple("CraftingTutorial.Part2"));
            // The tutorial text shows rewards for one through six crafters, so crafterRewards
            // needs at least six entries after trimming.
            SpeechBubble.AddBubble(Translate.WithParamsMultiline("CraftingTutorial.Part3", SpecialIcons.GetKnowledge(crafterRewards[0]), SpecialIcons.GetKnowledge(crafterRewards[1]), SpecialIcons.GetKnowledge(crafterRewards[2]), SpecialIcons.GetKnowledge(crafterRewards[3]), SpecialIcons.GetKnowledge(crafterRewards[4]), SpecialIcons.GetKnowledge(crafterRewards[5])));
            SpeechBubble.HideHelper();
        };
    }

    public override void OnGameLoadCompleted()
    {
        // Cleared first because the dictionary is static and a second load would otherwise append
        // duplicate recipes.
        recipeList.Clear();
        foreach (IDictionary<string, object> recipeListKV in CacheManager.ReadMisc<IEnumerable<object>>(MiscCache.RECIPE_LIST))
        {
            // Recipes are grouped by their Category field, and a category's list is created when
            // its first recipe appears.
            RecipeCategory cat = recipeListKV["Category"].ToEnum<RecipeCategory>();
            if (!recipeList.ContainsKey(cat))
                recipeList.Add(cat, new List<Recipe>());
            recipeList[cat].Add(new Recipe(cat, recipeListKV));
        }

        IDictionary<string, object> craftersKV = CacheManager.ReadMisc(MiscCache.CRAFTERS);
        crafterRewards = CacheManager.ReadMisc<IEnumerable<object>>(MiscCache.CRAFTER_REWARD).ToIntList();
        // Dropping the first entry lines the list up with RefreshDailyRewardText's
        // crafterRewards[MaxCrafters-1]: with 3 crafters it reads index 2, which is the fourth raw
        // entry.
        crafterRewards.RemoveAt(0);
        List<object> costsTemp = (List<object>)craftersKV["Cost"];
        crafterCosts = new int[costsTemp.Count];
        int index = 0;
        foreach (object obj in costsTemp)
        {
            crafterCosts[index++] = obj.ToInt();
        }

        RefreshDailyRewardText();
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("CraftingWindow.Title");

        // On first open currentCategory is NONE, so the window starts on EXP; otherwise
        // forceRefresh rebuilds the same tab so the hidden and hero-level filters are checked
        // again.
        if (currentCategory == 0)
            SetCategory(RecipeCategory.EXP);
        else
            SetCategory(currentCategory, true);

        FullRefresh();
        // Keeps the collect button off if a CheckBottling request from before is still pending.
        if (waitForEvt)
            collectButton.Disable();

        // RefreshCrafterList clears selectedScript, so the click below always selects rather than
        // toggles off; the loop picks the first finished job in slot order.
        RefreshCrafterList();
        for (int i = 0; i < GameData.CraftingArray.Count; i++)
        {
            if (crafterSlots[i].CraftingRecipe != null && crafterSlots[i].CraftingRecipe.TimeLeft <= 0)
            {
                ClickCraftingJob(crafterSlots[i]);
                break;
            }
        }

        // Redraws the progress bar again one second later; the null check skips this if the bar
        // object no longer exists by then.
        DelayDelegate.Add(1f, delegate
        {
            if (progressBar != null)
                progressBar.Refresh();
        });

        ElementManager.Get<CrafterNPCAnimation>("CrafterNPC").TryCollectDaily();
    }

    public override void OnWindowClose()
    {
        TooltipManager.HideAllTooltips();
        // Writes pending PlayerPrefs changes to storage when the window closes.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rebinds every slot in three bands: slots below CraftingArray.Count show jobs, slots up to
    /// MaxCrafters are owned idle crafters, and the rest are buy slots where only the first gets
    /// the add button. For example, 2 jobs, MaxCrafters 4 and 6 slots give jobs in 0–1, idle in
    /// 2–3, the add button in 4 and a plain buy slot in 5, and the method returns 1. The return
    /// value is the index of the last bound job (0 if there are none), which ClickCreate uses to
    /// select the newly added job.
    /// </summary>
    public int RefreshCrafterList(bool autoSelect = false)
    {
        int index = 0;
        int lastKnownIndex = 0;
        // The previous position is only reused if something was selected; an INVALID_INDEX there
        // becomes 0.
        if (selectedScript != null)
        {
            lastKnownIndex = lastSelectedIndex;
            if (lastKnownIndex == INVALID_INDEX)
                lastKnownIndex = 0;
        }

        // The selection is cleared before rebinding because the slots may now hold different jobs.
        selectedScript = null;
        selectedRecipe = null;
        int recentlyAddedButton = 0;
        foreach (GameData.CraftingRecipe cr in GameData.CraftingArray)
        {
            recentlyAddedButton = index;
            crafterSlots[index++].BindToRecipe(cr, ClickCraftingJob);
        }

        for (; index < GameData.MaxCrafters; index++)
            crafterSlots[index].ResetToZero();
        bool addButton = true;
        for (; index < crafterSlots.Length; index++)
        {
            crafterSlots[index].BindToMessage(ClickBuyCrafter, addButton);
            addButton = false;
        }

        // Search order: first a finished job at or below lastKnownIndex, scanning downward; then a
        // finished job above it; then any job at or below it. For example, with lastKnownIndex 2
        // and finished jobs in slots 0 and 3, slot 0 is picked.
        if (autoSelect && GameData.CraftingArray.Count > 0)
        {
            for (int i = lastKnownIndex; i >= 0; i--)
            {
                if (crafterSlots[i].CraftingRecipe != null && crafterSlots[i].CraftingRecipe.TimeLeft <= 0)
                {
                    ClickCraftingJob(crafterSlots[i]);
                    break;
                }
            }
            if (selectedScript == null)
            {
                for (int i = lastKnownIndex + 1; i < GameData.CraftingArray.Count; i++)
                {
                    if (crafterSlots[i].CraftingRecipe != null && crafterSlots[i].CraftingRecipe.TimeLeft <= 0)
                    {
                        ClickCraftingJob(crafterSlots[i]);
                        break;
                    }
                }
            }
            if (selectedScript == null)
            {
                for (int i = lastKnownIndex; i >= 0; i--)
                {
                    if (crafterSlots[i].CraftingRecipe != null)
                    {
                        ClickCraftingJob(crafterSlots[i]);
                        break;
                    }
                }
            }
        }

        // Counts idle crafters: with MaxCrafters 4 and 1 running job the label reads "3/4".
        int youHaveCrafters = GameData.MaxCrafters - GameData.CraftingArray.Count;
        crafterCount.SetText(youHaveCrafters + "/" + GameData.MaxCrafters);
        crafterCount.RenderText();

        // With nothing selected, the placeholder view and the category icon are shown.
        if (selectedScript == null)
        {
            viewItemSelected.SetActive(false);
            viewItemNotSelected.SetActive(true);
            RefreshCurrentItemIcon();
        }

        return recentlyAddedButton;
    }

    void RefreshDailyRewardText()
    {
        // Shows the reward for the current crafter count: MaxCrafters 1 reads crafterRewards[0].
        dailyReward.SetTextWithRender(Translate.WithParamsMultiline("CraftingWindow.Reward", SpecialMath.ShortenedNumberNotation(crafterRewards[GameData.MaxCrafters-1]) + "<symbols>K</>"));
    }

    /// <summary>
    /// Toggles the selection. Clicking the selected slot clears it and resets lastSelectedIndex to
    /// 0. Any other slot takes the glow, and its Recipe is looked up by UID, because Update and
    /// FinishBottling need Time and CreateItem from it; its position in CraftingArray is also
    /// recorded.
    /// </summary>
    void ClickCraftingJob(CrafterSlotScript clickedSlot)
    {
        if (clickedSlot == selectedScript)
        {
            selectedScript.glow.SetActive(false);
            selectedScript = null;
            selectedRecipe = null;
            viewItemSelected.SetActive(false);
            viewItemNotSelected.SetActive(true);
            lastSelectedIndex = 0;
        }
        else
        {
            if (selectedScript != null)
                selectedScript.glow.SetActive(false);
            selectedScript = clickedSlot;
            selectedRecipe = FindRecipe(selectedScript.CraftingRecipe.RecipeUID);
            selectedScript.glow.SetActive(true);
            viewItemSelected.SetActive(true);
            viewItemNotSelected.SetActive(false);
            lastSelectedIndex = FindCurrentIndex();
        }

        RefreshCurrentItemIcon();
    }

    /// <summary>
    /// Purchase flow: the limit check, then a confirm dialog with the price. If premium is short, a
    /// second dialog opens the shop and sets LastAction so ClickBuyCrafter can run again. Otherwise
    /// premium is spent and CrafterBuy is requested, and a false result from SpendPremium shows the
    /// hacked-premium message instead.
    /// </summary>
    void ClickBuyCrafter()
    {
        if (GameData.MaxCrafters >= crafterCosts.Length)
        {
            DialogWindow.AddTranslatedMessage("CraftingWindow.CrafterLimit.Title", "CraftingWindow.CrafterLimit.Body");
        }
        else
        {
            // The price is indexed by the current crafter count: owning 3 crafters charges
            // crafterCosts[3].
            int cost = crafterCosts[GameData.MaxCrafters];
            DialogWindow.AddMessage(Translate.Simple("CraftingWindow.CrafterBuy.Title"), Translate.WithParams("CraftingWindow.CrafterBuy.Body", SpecialIcons.GetPremium(cost)), delegate
            {
                if (GameData.Premium < cost)
                {
                    int diffCost = cost - GameData.Premium;
                    DialogWindow.AddMessage(Translate.Simple("CraftingWindow.CrafterBuy.Title"), Translate.VarMultiline("Dialog.NoPremiumBody", diffCost.FormatNumber()), delegate
                    {
                        DialogWindow.LastAction = ClickBuyCrafter;
                        WindowManager.OpenShopAtPremium();
                    }, true);
                }
                else if (GameData.SpendPremium(cost))
                {
                    // A global lock is held until the CrafterBuy callback runs; minimalTime 0 lets
                    // it be released as soon as that happens.
                    LockItem li = GlobalLock.Create();
                    li.minimalTime = 0f;
                    SimpleDelegate sd = delegate
                    {
                        li.Release();
                        // MaxCrafters only goes up inside the server callback, so the new slot,
                        // the reward text and the buttons all refresh at that point.
                        GameData.MaxCrafters++;
                        AnalyticsManager.LogBuyItem("Crafter_" + GameData.MaxCrafters, cost);
                        RefreshCrafterList();
                        RefreshButtons();
                        RefreshDailyRewardText();
                    };
                    GS_Events.RequestEvent(GS_Events.CrafterBuy, sd);
                }
                else
                    DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"));
            }, true);
        }
    }

    /// <summary>
    /// Rebuilds the button list only when the category changes or forceRefresh is set, but
    /// RefreshButtons runs every time, so affordability is always rechecked.
    /// </summary>
    void SetCategory(RecipeCategory category, bool forceRefresh = false)
    {
        if (currentCategory != category || forceRefresh)
        {
            currentCategory = category;
            // The scroll save key is null while the buttons are rebuilt and becomes the category
            // name at the end, giving each category its own key.
            scrollBehav.SetSaveKey(null);

            GameObject createObj = ResourceManager.Load("GUI/Prefabs/CreateBottle");
            List<Recipe> recipes = recipeList[category];
            int index = 0;
            bool dirtyStack = false;
            // Highest level among all heroes except the invader hero; a recipe whose
            // ShowByHeroLevel is above it is skipped. For example, a best level of 9 hides a
            // recipe that needs 10.
            int maxHeroLevel = 0;
            foreach (var heroKV in HeroManager.DictionaryOfHeroes)
            {
                if (heroKV.Value != InvadersManager.Instance.InvaderHero)
                {
                    if (heroKV.Value.Level > maxHeroLevel)
                        maxHeroLevel = heroKV.Value.Level;
                }
            }

            for (int i = 0; i < recipes.Count; i++)
            {
                if (recipes[i].IsHidden)
                    continue;
                if (recipes[i].ShowByHeroLevel != null && maxHeroLevel < recipes[i].ShowByHeroLevel)
                    continue;

                // Reuses the pooled button at this position. The lambda captures this iteration's
                // own cbs, so each button reports itself to ClickCreate.
                if (createButtons.Count > index)
                {
                    CreateBottleScript cbs = createButtons[index];
                    cbs.ResetCount(recipes[i]);
                    cbs.Prepare(recipes[i], ((recipe) =>
                        {
                            ClickCreate(recipe, cbs);
                        })
                    );
                }
                else
                {
                    // New buttons start at the container's origin; setting dirtyStack makes
                    // stackPanel lay them out afterward.
                    CreateBottleScript cbs =  GameObject.Instantiate(createObj).GetComponent<CreateBottleScript>();
                    cbs.ResetCount(recipes[i]);
                    cbs.Prepare(recipes[i], ((recipe) =>
                        {
                           ClickCreate(recipe, cbs);
                        })
                    );
                        
                    cbs.transform.parent = buttonContainer;
                    cbs.transform.localPosition = StaticDefinition.Vector3Zero;
                    createButtons.Add(cbs);
                    dirtyStack = true;
                }
                index++;
            }
            TooltipManager.HideAllTooltips();
            // Surplus buttons are removed from the end backward, so RemoveAt never shifts an index
            // still to be visited.
            for (int i = createButtons.Count - 1; i >= index; i--)
            {
                Destroy(createButtons[i].gameObject);
                createButtons.RemoveAt(i);
                dirtyStack = true;
            }
            // The stack is laid out again only when buttons were added or removed.
            if (dirtyStack)
                stackPanel.Refresh();

            categoryEXPHighlight.SetActive(false);
            categorySKILLHighlight.SetActive(false);
            categoryEVOHighlight.SetActive(false);

            switch (currentCategory)
            {
                case RecipeCategory.EXP:
                    categoryEXPHighlight.SetActive(true);
                    break;
                case RecipeCategory.SKILL:
                    categorySKILLHighlight.SetActive(true);
                    break;
                case RecipeCategory.EVO:
                    categoryEVOHighlight.SetActive(true);
                    break;
            }
            RefreshCurrentItemIcon();

            // Text keys are built from the enum name, for example "CraftingWindow.Action.EXP".
            currentName.SetText(Translate.Simple("CraftingWindow.Action." + currentCategory.ToString()));
            currentName.RenderText();

            categoryName.SetText(Translate.Simple("CraftingWindow.Category." + currentCategory.ToString()));
            categoryName.RenderText();

            scrollBehav.SetSaveKey(currentCategory.ToString());
        }
        RefreshButtons();
    }

    /// <summary>
    /// With no selected recipe, the icon shows the category sprite at the default position plus
    /// that category's offset, using the default material; with a category of NONE the sprite and
    /// position are left as they were. With a selection, it shows the crafted item's sprite at the
    /// default position, with the premium material for ULTRA_STONE. The shadow always gets the same
    /// sprite as the icon.
    /// </summary>
    void RefreshCurrentItemIcon()
    {
        if (selectedRecipe == null)
        {
            switch (currentCategory)
            {
                case RecipeCategory.EXP:
                    currentIconShadow.sprite = (currentIcon.sprite = categoryEXPSprite);
                    currentIcon.gameObject.transform.localPosition = defaultPosition + expPositionOffset;
                    break;
                case RecipeCategory.SKILL:
                    currentIconShadow.sprite = (currentIcon.sprite = categorySKILLSprite);
                    currentIcon.gameObject.transform.localPosition = defaultPosition + skillPositionOffset;
                    break;
                case RecipeCategory.EVO:
                    currentIconShadow.sprite = (currentIcon.sprite = categoryEVOSprite);
                    currentIcon.gameObject.transform.localPosition = defaultPosition + evoPositionOffset;
                    break;
            }
            currentIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            currentIcon.gameObject.transform.localPosition = defaultPosition;
            Sprite sprite = ReferenceDictionary.GetSprite(selectedRecipe.CreateItem.ToReferenceKey());
            currentIconShadow.sprite = (currentIcon.sprite = sprite);
            if (selectedRecipe.CreateItem == Bottle.ULTRA_STONE)
                currentIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM);
            else
                currentIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
    }

    /// <summary>
    /// Static lookup over every category. It calls WindowManager.ExecuteLoadOnDemand for this
    /// window before the linear search by UID, and returns null when no recipe matches.
    /// </summary>
    public static Recipe FindRecipe(int UID)
    {
        WindowManager.ExecuteLoadOnDemand(WindowType.ITEM_CRAFTING);
        foreach (KeyValuePair<RecipeCategory, List<Recipe>> kv in recipeList)
            foreach (Recipe recipe in kv.Value)
                if (recipe.UID == UID)
                    return recipe;
        return null;
    }

    /// <summary>
    /// Runs every frame. With no selection, it disables collect and shows the category action text.
    /// With a selection, it enables collect unless waitForEvt is set and shows either Done or the
    /// remaining seconds with the skip price. CeilToInt means 0.2 s left still displays 1, and
    /// progress is 1 - TimeLeft/Time, so 30 s left of 120 gives 0.75.
    /// </summary>
    void Update()
    {
        if (selectedRecipe == null)
        {
            collectButton.Disable();
            currentName.SetText(Translate.Simple("CraftingWindow.Action." + currentCategory.ToString()));
            currentName.RenderText();
        }
        else
        {
            if (!waitForEvt)
                collectButton.Enable();
            currentName.SetText(Translate.Simple("Bottle." + selectedRecipe.CreateItem));
            currentName.RenderText();
            if (Mathf.CeilToInt(selectedScript.CraftingRecipe.TimeLeft) == 0)
            {
                progressText.SetText(Translate.Simple("Misc.Done"));
                collectButtonText.SetText(Translate.Simple("Misc.Collect"));
            }
            else
            {
                progressBar.Percent = 1 - (selectedScript.CraftingRecipe.TimeLeft / selectedRecipe.Time);
                progressText.SetText(Mathf.CeilToInt(selectedScript.CraftingRecipe.TimeLeft).Format());
                collectButtonText.SetText(SpecialIcons.GetPremium(CustomTimeExchange(selectedScript.CraftingRecipe.TimeLeft)));
            }
            progressText.RenderText();
        }
    }

    void SetStoredTxt()
    {
        // Two-line summary of knowledge, premium, evo dust and silver dust, each in shortened
        // notation followed by its symbol.
        knowledgeValue.SetTextWithRender(GameData.ExperiencePool.ShortenedNumberNotation() + "<symbols>K</>, " + GameData.Premium.ShortenedNumberNotation() + "<symbols>$</>\n" +
            BottleManager.GetBottleStack(Bottle.EVO_DUST).ShortenedNumberNotation() + "<symbols>D</>, " + BottleManager.GetBottleStack(Bottle.SILVER_DUST).ShortenedNumberNotation() + "<symbols>i</>");
    }

    /// <summary>
    /// Three button states. While locked, every create button is disabled. When running jobs reach
    /// both the crafter price list length and MaxCrafters, every button is greyed with LockColor.
    /// Otherwise each button is enabled or dimmed by its own affordability. For example, with 6
    /// prices, MaxCrafters 4 and 4 jobs, 4 &gt;= 6 fails, so buttons stay clickable and ClickCreate
    /// can offer a crafter purchase.
    /// </summary>
    public void RefreshButtons()
    {
        SetStoredTxt();

        foreach (CreateBottleScript cbs in createButtons)
            cbs.Refresh();

        if (locked)
        {
            foreach (CreateBottleScript cbs in createButtons)
            {
                cbs.LockColor = false;
                cbs.Disable(true);
            }

        }
        else if (GameData.CraftingArray.Count >= Mathf.Max(crafterCosts.Length, GameData.MaxCrafters))
        {
            foreach (CreateBottleScript cbs in createButtons)
            {
                cbs.LockColor = false;
                cbs.Enable();
                cbs.Disable(false);
                cbs.LockColor = true;
            }
        }
        else
        {
            foreach (CreateBottleScript cbs in createButtons)
            {
                cbs.LockColor = false;
                if (cbs.Recipe.CanAffordCosts(cbs))
                {
                    cbs.Enable();   
                }
                else
                {
                    cbs.Enable();
                    cbs.Disable(false);
                }
            }
        }
    }

    /// <summary>
    /// For an affordable recipe, when running plus pending jobs already fill MaxCrafters, it offers
    /// to buy a crafter. Otherwise it locks every create button and requests AddBottle for the
    /// button's RecipeCNT copies. The callback refreshes everything, selects the last bound slot
    /// and decrements pendingRequests. An unaffordable recipe shows a dialog listing the missing
    /// resource symbols.
    /// </summary>
    void ClickCreate(Recipe recipe, CreateBottleScript _cbs)
    {
        if (recipe.CanAffordCosts(_cbs))
        {
            if (GameData.CraftingArray.Count + pendingRequests >= GameData.MaxCrafters)
            {
                ClickBuyCrafter();
            }
            else
            {
                foreach (CreateBottleScript cbs in createButtons)
                {
                    cbs.LockColor = false;
                    cbs.Disable(true);
                }
                locked = true;
                SimpleDelegate sDel = delegate
                {
                    RefreshButtons();
                    int index = RefreshCrafterList();
                    ClickCraftingJob(crafterSlots[index]);
                    pendingRequests--;
                };
                // Counted before the request is sent, and decremented only in its callback.
                pendingRequests++;
                GS_Events.RequestEvent(GS_Events.AddBottle, recipe, sDel, _cbs.RecipeCNT);
            }
        }
        else
        {
            string missingMaterials = recipe.GetMissingCosts(_cbs);
            DialogWindow.AddMessage(Translate.WithParams("Dialog.NoExpTitle", missingMaterials), Translate.WithParams("Dialog.NoExpBody", missingMaterials));
        }
    }

    /// <summary>
    /// Restores the placeholder texts: the category action name, an empty progress label, a full
    /// progress bar and the Collect caption.
    /// </summary>
    void ResetGUI()
    {
        currentName.SetText(Translate.Simple("CraftingWindow.Action." + currentCategory.ToString()));
        currentName.RenderText();
        progressText.SetText(string.Empty);
        progressText.RenderText();
        progressBar.Percent = 1f;
        collectButtonText.SetText(Translate.Simple("Misc.Collect"));
        categoryName.SetText(Translate.Simple("CraftingWindow.Category." + currentCategory.ToString()));
        categoryName.RenderText();
    }

    public void FullRefresh()
    {
        RefreshButtons();
        ResetGUI();
    }

    /// <summary>
    /// Finds the selected job by reference in GameData.CraftingArray; needs selectedScript to be
    /// set, and returns INVALID_INDEX when the job is gone.
    /// </summary>
    int FindCurrentIndex()
    {
        for (int i = 0; i < GameData.CraftingArray.Count; i++)
        {
            if (GameData.CraftingArray[i] == selectedScript.CraftingRecipe)
                return i;
        }
        return INVALID_INDEX;
    }

    /// <summary>
    /// Premium price to skip the remaining time: the GameData.TimeExchange result divided by 5 and
    /// rounded up, so 12 becomes 3.
    /// </summary>
    int CustomTimeExchange(float time)
    {
        return Mathf.CeilToInt(GameData.TimeExchange(time) / 5f);
    }

    /// <summary>
    /// Needs storage room for the crafted item; otherwise BottleManager.BuySlot is given this
    /// method to call again. A finished job sends CheckBottling with no cost. An unfinished one is
    /// priced with CustomTimeExchange: with too little premium, the purchase dialog reopens the
    /// window and retries if the job is still unfinished; otherwise, after confirmation, premium is
    /// spent and CheckBottling carries the cost. Either path sets waitForEvt, and the shared
    /// callback clears it and reselects with autoSelect.
    /// </summary>
    void FinishBottling()
    {
        if (BottleManager.CanAddBottle(selectedRecipe.CreateItem))
        {
            SimpleDelegate sDel = delegate
            {
                waitForEvt = false;
                RefreshCrafterList(true);
            };
            if (selectedScript.CraftingRecipe.TimeLeft > 0)
            {
                int cost = CustomTimeExchange(selectedScript.CraftingRecipe.TimeLeft);
                if (cost > GameData.Premium)
                {
                    DialogWindow.UsePremiumBuyDialog(cost, delegate{
                        WindowManager.OpenWindow(WindowType.ITEM_CRAFTING, true);
                        if (selectedScript.CraftingRecipe.TimeLeft > 0)
                        {
                            FinishBottling();
                        }
                    });
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Misc.BuyTimeTitle"), Translate.WithParams("Misc.BuyTime", SpecialIcons.GetPremium(cost)), delegate
                    {
                        waitForEvt = true;
                        collectButton.Disable();
                        GameData.SpendPremium(cost);
                        GS_Events.RequestEvent(GS_Events.CheckBottling, sDel, true, cost, FindCurrentIndex());
                    }, true);
                }
            }
            else
            {
                waitForEvt = true;
                collectButton.Disable();
                GS_Events.RequestEvent(GS_Events.CheckBottling, sDel, false, 0, FindCurrentIndex());
            }
        }
        else
            BottleManager.BuySlot(FinishBottling, 1, WindowType.ITEM_CRAFTING);
    }

    /// <summary>
    /// Reads the trimmed reward list, so index k is the reward for k+1 crafters.
    /// </summary>
    public int GetCrafterReward(int index)
    {
        return crafterRewards[index];
    }

    /// <summary>
    /// Recipe data parsed once from a cache dictionary; every property has a private setter and is
    /// only set in the constructor.
    /// </summary>
    public class Recipe
    {
        public RecipeCategory RecipeCategory { get; private set; }
        public int UID { get; private set; }
        public Bottle CreateItem { get; private set; }

        public float Time { get; private set; }
        public int PremiumCost { get; private set; }
        public int PrimaryCost { get; private set; }
        public int SecondaryCost { get; private set; }
        public int TrophiesCost { get; private set; }
        public int KnowledgeCost { get; private set; }
        public Dictionary<Bottle, int> BottleCost { get; private set; }

        public int MinCraft { get; private set; }
        public int MaxCraft { get; private set; }
        public int PlusMinusStep { get; private set; }
        public bool IsHidden { get; private set; }
        public int? ShowByHeroLevel { get; private set; }

        public Recipe(RecipeCategory recipeCategory, IDictionary<string, object> json)
        {
            this.RecipeCategory = recipeCategory;
            this.UID = json["UID"].ToInt();
            this.CreateItem = BottleManager.ParseBottle(json["CreateItem"]);

            IDictionary<string, object> costTemp = (IDictionary<string, object>)json["Cost"];
            // The time is stored as text and converted to seconds here; Update divides the time
            // left by it.
            this.Time = SpecialMath.ParseTimeToSec(costTemp["Time"].ToString());
            this.PremiumCost = costTemp.ExtractInt("Premium");
            this.PrimaryCost = costTemp.ExtractInt("Primary");
            this.SecondaryCost = costTemp.ExtractInt("Secondary");
            this.TrophiesCost = costTemp.ExtractInt("Trophies");
            this.KnowledgeCost = costTemp.ExtractInt("Knowledge");

            this.BottleCost = new Dictionary<Bottle, int>();
            // Bottle costs are optional; each key is parsed into a Bottle, and the value is the
            // count per crafted unit.
            if (costTemp.ContainsKey("Bottles"))
            {
                IDictionary<string, object> bottleCostTemp = (IDictionary<string, object>)costTemp["Bottles"];
                foreach (KeyValuePair<string, object> json2 in bottleCostTemp)
                    this.BottleCost.Add(BottleManager.ParseBottle(json2.Key), json2.Value.ToInt());
            }

            this.MinCraft = json["MinCraft"].ToInt();
            this.MaxCraft = json["MaxCraft"].ToInt();
            this.PlusMinusStep = json["PlusMinusStep"].ToInt();
            this.IsHidden = json["IsHidden"].ToBool();
            // Stays null when the key is absent, and SetCategory then never hides the recipe by
            // hero level.
            this.ShowByHeroLevel = null;
            if (json.ContainsKey("ShowByHeroLevel"))
            {
                this.ShowByHeroLevel = json["ShowByHeroLevel"].ToInt();
            }
        }

        /// <summary>
        /// Every cost is multiplied by the button's RecipeCNT, and all five currencies plus each
        /// bottle cost must be covered. For example, a KnowledgeCost of 50 with RecipeCNT 3 needs
        /// an ExperiencePool of at least 150.
        /// </summary>
        public bool CanAffordCosts(CreateBottleScript cbs)
        {
            if (GameData.Premium >= PremiumCost * cbs.RecipeCNT && GameData.Player.Primary >= PrimaryCost * cbs.RecipeCNT && GameData.Player.Secondary >= SecondaryCost * cbs.RecipeCNT && GameData.Trophies >= TrophiesCost * cbs.RecipeCNT
                && GameData.ExperiencePool >= KnowledgeCost * cbs.RecipeCNT)
            {
                foreach (KeyValuePair<Bottle, int> kv in this.BottleCost)
                {
                    if (BottleManager.GetBottleStack(kv.Key) < kv.Value * cbs.RecipeCNT)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one symbol per resource that falls short, using the same RecipeCNT multiplier as
        /// CanAffordCosts, and returns an empty string when nothing is short. Only evo dust, silver
        /// dust and evo stone are checked among the bottle costs, in that order.
        /// </summary>
        public string GetMissingCosts(CreateBottleScript cbs)
        {
            string content = string.Empty;
            if (GameData.Premium < PremiumCost * cbs.RecipeCNT)
                content += "<symbols>$</>";
            if (GameData.Player.Primary < PrimaryCost * cbs.RecipeCNT)
                content += "<symbols>P</>";
            if (GameData.Player.Secondary < SecondaryCost * cbs.RecipeCNT)
                content += "<symbols>S</>";
            if (GameData.Trophies < TrophiesCost * cbs.RecipeCNT)
                content += "<symbols>C</>";
            if (GameData.ExperiencePool < KnowledgeCost * cbs.RecipeCNT)
                content += "<symbols>K</>";
            if (BottleCost.ContainsKey(Bottle.EVO_DUST) && BottleManager.GetBottleStack(Bottle.EVO_DUST) < BottleCost[Bottle.EVO_DUST] * cbs.RecipeCNT)
                content += "<symbols>D</>";
            if (BottleCost.ContainsKey(Bottle.SILVER_DUST) && BottleManager.GetBottleStack(Bottle.SILVER_DUST) < BottleCost[Bottle.SILVER_DUST] * cbs.RecipeCNT)
                content += "<symbols>i</>";
            if (BottleCost.ContainsKey(Bottle.EVO_STONE) && BottleManager.GetBottleStack(Bottle.EVO_STONE) < BottleCost[Bottle.EVO_STONE] * cbs.RecipeCNT)
                content += "<symbols>q</>";
            return content;

        }

    }
}
