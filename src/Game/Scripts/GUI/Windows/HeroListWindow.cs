/*
 * Shows a scrollable grid of hero slots, six per row. There is one slot for each hero type that
 * has a non-empty entry in the forge config, and owned heroes come before unowned ones.
 * BeforeWindowIsShown builds the slots through SetUpScroll and RefreshHeroSlots, then Update moves
 * each row to follow the scroll value. When the window is opened through OpenAsSelector, a filter
 * decides which slots are enabled and a callback receives the clicked hero. OnGameLoadCompleted
 * must have loaded forgeConfig before any slots are built, because the ordering reads it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroListWindow : GenericWindow {

    private const float SPACE_BETWEEN_SLOTS_X = 2.08f;
    private const float SPACE_BETWEEN_SLOTS_Y = 0.7f; 
    private const float MARGIN_X = 5.2f;
    private const float SCROLL_MARGIN_TOP = 0.6f;
    private const float SCROLL_MARGIN_BOTTOM = 0.7f;
    private const int HEROES_PER_ROW = 6;

    /// <summary>
    /// Passed to ScrollingManagerY, whose reported area height and Y position set the scroll
    /// limits.
    /// </summary>
    public GameObject shaderClippingArea;   ///Shader is applied from inside of the heroSlot code

    private List<HeroCreatingButtonScript> heroButtons;
    private ScrollingManagerY scrollManagerY;

    //variable fields
    private float heroSlotHeight;
    private float scrollHeroTop;
    private float scrollHeroBottom;

    private HeroType[] allHeroTypes;
    private List<HeroTypeInfo> heroOrder;
    private List<int> orderedHeroes;
    private IDictionary<string, object> forgeConfig;
    
    /// <summary>
    /// Holds the sort key for one hero type; lower sortValue values are placed earlier in the grid.
    /// </summary>
    public class HeroTypeInfo {
        public HeroType heroType;
        public int sortValue;
        public string heroTypeName;

        /// <summary>
        /// Worked examples: an owned level-30 hero on platform 2 scores -10000 - 100000 + 2000 - 30
        /// = -108030, and the same hero off a platform scores -10030. Owned heroes at a higher
        /// level get a lower score. Unowned types only receive their rarity group sort number.
        /// </summary>
        public HeroTypeInfo(HeroType ht) {
            heroType = ht;
            sortValue = 0;

            Hero h = HeroManager.FindFirstHeroOfType(heroType);
            if (h == null) {
                sortValue += Hero.RarityUpgradeAllData.GetGroupSortNumber(ht);
            } else {
                sortValue -= 10000;
                if (h.IsOnPlatform) {
                    sortValue -= 100000;
                    sortValue += BarracksManager.GetPlatformNumber(h.Id) * 1000;
                }

                sortValue -= h.Level;                
            }

            heroTypeName = Translate.Simple("Hero." + ht.ToString(), false);
        }
    }

    /// <summary>
    /// Rebuilds every slot from a fresh ordering and creates a new ScrollingManagerY, so any
    /// earlier scroll state is discarded.
    /// </summary>
    private void SetUpScroll() {
        orderedHeroes = GetHeroOrderForCreating();

        if (heroButtons != null) {
            foreach (HeroCreatingButtonScript heroButton in heroButtons) {
                Destroy(heroButton.gameObject);
            }
        }

        heroButtons = new List<HeroCreatingButtonScript>();
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, gameObject);

        GameObject resHeroSlot = Resources.Load<GameObject>("GUI/Prefabs/HeroCreatingSlot");
        for (int i = 0; i < orderedHeroes.Count; i++) {
            HeroCreatingButtonScript iHero = (Instantiate(resHeroSlot) as GameObject).GetComponent<HeroCreatingButtonScript>();
            iHero.transform.parent = transform;
            iHero.transform.localScale = new Vector3(0.95f, 0.95f, 1);
            iHero.transform.localPosition = StaticDefinition.Vector3Zero;
            // Only the column is set here; for example, i = 7 gives column 1 and x = -5.2 + 2.08 =
            // -3.12. The row height is applied later in Update.
            iHero.transform.position = new Vector3(-MARGIN_X + (i % HEROES_PER_ROW) * SPACE_BETWEEN_SLOTS_X, iHero.transform.position.y, iHero.transform.position.z);
            heroButtons.Add(iHero);
        }

        float accumulatedY = 0f;
        if (heroButtons.Count > 0) {
            // The slot height is read from the first slot's Width. With no slots it keeps its
            // previous value.
            heroSlotHeight = heroButtons[0].Width;
            int rowCount = Mathf.CeilToInt((float)(heroButtons.Count) / (float)(HEROES_PER_ROW));
            // Worked example: 13 slots give 3 rows, so the content is 3 × height + 2 × 0.7 + 0.175
            // tall.
            accumulatedY = (heroSlotHeight * rowCount) + SPACE_BETWEEN_SLOTS_Y * (rowCount - 1) + 0.175f;
            // Clamping the content to at least the visible height keeps the bottom limit from
            // landing above the top limit when only a few rows exist.
            if (accumulatedY < scrollManagerY.GetShaderAreaHeight) {
                accumulatedY = scrollManagerY.GetShaderAreaHeight;
            }
        }

        scrollManagerY.SetSoftScrollLimitTop = (scrollManagerY.GetShaderAreaHeight) / 2 - heroSlotHeight / 2 + scrollManagerY.GetShaderAreaY - SCROLL_MARGIN_TOP;
        scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2 + accumulatedY - heroSlotHeight / 2 + scrollManagerY.GetShaderAreaY + SCROLL_MARGIN_BOTTOM + 0.175f;

        UpdateShadres();
    }

    /// <summary>
    /// RefreshHeroSlots rebuilds the slots again and applies the filter, and only then is the view
    /// moved to the top limit.
    /// </summary>
    public override void BeforeWindowIsShown() {
        Title = Translate.Simple("CreatingHeroWindow.Title1", false);

        SetUpScroll();
        RefreshHeroSlots();

        scrollManagerY.SetScrollToSoftLimitTop();

        BottlePanelScript bPanel = ElementManager.Get<BottlePanelScript>("BottlePanel");
        bPanel.Show(true);
        bPanel.SelectButton(bPanel.forge);
        BottleManager.ClearNewStonesList();
    }

    public override void OnWindowClose() {
        // Clearing these fields makes the next ordinary opening unfiltered.
        activeFilter = null;
        customClick = null;

        foreach (HeroCreatingButtonScript hcbs in heroButtons) {
            Destroy(hcbs.fx);
        }

        ElementManager.Get<BottlePanelScript>("BottlePanel").Show(false);
    }

    /// <summary>
    /// With no filter set, Filter_None is used and hasFilter is false. In every case a slot is
    /// enabled only if a hero of that type is owned and the filter accepts it.
    /// </summary>
    public void RefreshHeroSlots() {
        HeroDelegate filter = activeFilter;
        bool hasFilter = true;
        if (filter == null) {
            filter = Filter_None;
            hasFilter = false;
        }

        foreach (HeroCreatingButtonScript heroButton in heroButtons) {
            Destroy(heroButton.gameObject);
        }

        SetUpScroll();

        for (int i = 0; i < orderedHeroes.Count; i++) { 
            Hero h = HeroManager.FindFirstHeroOfType((HeroType)(orderedHeroes[i]));
            
            heroButtons[i].EnabledByFilter = (h != null && filter(h, heroButtons[i]));
            heroButtons[i].UsesFilter = hasFilter;
            
            heroButtons[i].HeroNum = orderedHeroes[i];

            // The new-item marker shows when the bottle named "C_" plus the hero type is in the
            // new-stones list.
            heroButtons[i].newItemMarker.SetActive(BottleManager.ContainsNewStone(SpecialMath.ToEnum<Bottle>("C_" + heroButtons[i].HeroType.ToString())));
            heroButtons[i].newItemMarker.GetComponent<SpriteRenderer>().color = Color.white;

            // Registering the icon material lets the scroll manager update its clipping values.
            scrollManagerY.CustomMaterialsToUpdate.Add(heroButtons[i].icon.sharedMaterial);

            // The click handler is replaced only in selector mode.
            if (hasFilter) {
                // h is declared inside the loop, so each closure captures its own slot's hero.
                heroButtons[i].OnClickMethod = delegate {
                    // customClick is copied into a local first so the call still works once
                    // closing the window clears the field, as OnWindowClose does.
                    GenericDelegate<Hero> heroClickMethod = customClick;
                    WindowManager.OpenPreviousWindow();      //Close before calling custom action for avoiding memory issues
                    heroClickMethod(h);
                };
            }
        }

        scrollManagerY.RequestMaterialUpdate();
    }

    private void Update() {
        // Example of the row position: i = 8 is in row 1, so its y becomes Scroll - (height +
        // 0.7).
        if (scrollManagerY.IsScrollChanged) {
            for (int i = 0; i < heroButtons.Count; i++) {
                heroButtons[i].transform.localPosition = new Vector3(heroButtons[i].transform.localPosition.x, scrollManagerY.Scroll - (i / HEROES_PER_ROW) * (heroSlotHeight + SPACE_BETWEEN_SLOTS_Y), heroButtons[i].transform.localPosition.z);
                heroButtons[i].SetShaderProperties(scrollManagerY.GetTopShaderValue, scrollManagerY.GetBotShaderValue);
            }
        }

        // This passes the scroll manager's click permission to every slot, but only on frames
        // where it changes.
        if (scrollManagerY.IsClickBanChanged) {
            foreach (HeroCreatingButtonScript hCBScript in heroButtons) {
                hCBScript.IsClickAllowed = scrollManagerY.IsClickAllowed;
            }
        }
    }

    /// <summary>
    /// Pushes the current clip values for the three clipping material keys.
    /// </summary>
    private void UpdateShadres() {
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_Y);
    }

    public override void OnGameLoadCompleted() {
        forgeConfig = CacheManager.ReadMisc(MiscCache.FORGE_CONFIG);
    }

    /// <summary>
    /// Side effect: this overwrites the allHeroTypes and heroOrder fields on each call.
    /// </summary>
    public List<int> GetHeroOrderForCreating() {
        allHeroTypes = (HeroType[])Enum.GetValues(typeof(HeroType));
        heroOrder = new List<HeroTypeInfo>();

        for (int i = 0; i < allHeroTypes.Length; i++) {
            // Skips a type that has no forge config key, or whose entry enumerates to no items.
            if (!forgeConfig.ContainsKey(allHeroTypes[i].ToString()) || ((IEnumerable<object>)forgeConfig[allHeroTypes[i].ToString()]).ToArray().Length <= 0) continue;
            heroOrder.Add(new HeroTypeInfo(allHeroTypes[i]));
        }

        // Ties in sortValue fall back to the numeric enum value, which keeps the order stable
        // between rebuilds.
        heroOrder = heroOrder.OrderBy(htInfo => htInfo.sortValue).ThenBy(htInfo => (int)htInfo.heroType).ToList();
        List<int> convOrder = new List<int>();
        foreach (HeroTypeInfo ht in heroOrder) {
            convOrder.Add((int)(ht.heroType));
        }
        return convOrder;
    }
    
    /// <summary>
    /// Scrolls to the row of the last matching slot. An unlisted type leaves idx at 0, which
    /// scrolls to 0; index 13 gives row 2 and a scroll of 2 × (height + 0.7).
    /// </summary>
    public void ScrollToHero(HeroType heroType) {
        int h = (int)heroType;
        int idx = 0;
        for (int i = 0; i < orderedHeroes.Count; i++) {
            if (orderedHeroes[i] == h) {
                idx = i / HEROES_PER_ROW;
            }
        }

        float scrollPos = (heroSlotHeight + SPACE_BETWEEN_SLOTS_Y) * idx;
        scrollManagerY.Scroll = scrollPos;
    }

    ////////////////////////////////PUBLIC ACCESSOR
    public static void OpenAsSelector(HeroDelegate filterFunction, GenericDelegate<Hero> selectedHero) {
        // The filter and callback are stored on the shared window instance before it is opened.
        HeroListWindow hlw = ElementManager.Get<HeroListWindow>("WindowType." + WindowType.HERO_LIST);
        hlw.activeFilter = filterFunction;
        hlw.customClick = selectedHero;
        WindowManager.OpenWindow(WindowType.HERO_LIST, true);
    }

    ///////////////////////////////FILTER DEFINITIONS
    private HeroDelegate activeFilter;
    private GenericDelegate<Hero> customClick;

    public static bool Filter_None(Hero hero, HeroCreatingButtonScript hisButton) {
        return true;
    }

    public static bool Filter_HeroXP(Hero hero, HeroCreatingButtonScript hisButton) {
        return !hero.IsMaxLevel();
    }

    public static bool Filter_SkillXP(Hero hero, HeroCreatingButtonScript hisButton) {
        return hero.Skill.Level < hero.FindMaxSkillLevel();
    }

    public static bool Filter_Evo(Hero hero, HeroCreatingButtonScript hisButton) {
        // Accepts a hero that is at its current level cap while that cap is still below
        // Hero.MaxPossibleEvoLevel.
        return hero.IsMaxLevel() && hero.MaxLevel != Hero.MaxPossibleEvoLevel;
    }

    public static bool Filter_SilverDust(Hero hero, HeroCreatingButtonScript hisButton) {
        // Checks attribute index 0 against the current silver dust stack.
        return hero.CanGainSpecificAttribute(0, BottleManager.GetBottleStack(Bottle.SILVER_DUST));
    }

    public static bool Filter_SilverStone(Hero hero, HeroCreatingButtonScript hisButton) {
        int silverStoneStack = BottleManager.GetBottleStack(Bottle.SILVER_STONE);
        // Accepts the hero if any of attribute indices 1 to 3 can be gained with the silver stone
        // stack.
        return hero.CanGainSpecificAttribute(1, silverStoneStack) || hero.CanGainSpecificAttribute(2, silverStoneStack) || hero.CanGainSpecificAttribute(3, silverStoneStack);
    }

    public static bool Filter_UltraStone(Hero hero, HeroCreatingButtonScript hisButton) {
        return hero.MaxLevel != 200;
    }

    public static bool Filter_NonLegendaryThreeStars(Hero hero, HeroCreatingButtonScript hisButton) {
        // Excludes only legend-rarity heroes with exactly three stars.
        return !(hero.Rarity == Rarity.LEGEND && hero.Stars == 3);
    }
}
