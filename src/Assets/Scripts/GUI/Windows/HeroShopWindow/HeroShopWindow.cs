/*
 * Lists the player's heroes as a horizontally scrolling grid of slots two rows high, with buttons
 * to roll for heroes with premium currency or trophies, open bottles and create a hero.
 * SetUpScroll builds one slot per hero slot, plus one more when a slot can be bought, and computes
 * the scroll limits. RefreshHeroSlots destroys and rebuilds that grid and assigns hero ids in
 * sorted order. Update redraws the currency and hero count every frame, rebuilds the grid when the
 * slot count has grown, and repositions the slots whenever the ScrollingManagerX reports a scroll
 * change. currentDisplayMode is public so other windows can switch the list into a pick-a-hero
 * mode before it is shown, and closing resets it.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class HeroShopWindow : GenericWindow
{
    /// <summary>
    /// DEFAULT shows the bottom buttons, while every other mode hides them and shows a prompt text
    /// instead.
    /// </summary>
    public enum DISPLAY_MODE
    {
        DEFAULT,
        HERO_XP,
        SKILL_XP,
        TALENT,
        EVO_STONE
    }

    /// <summary>
    /// These are the gap between columns, the unit for the vertical offset of the two rows, and the
    /// scale applied to each slot.
    /// </summary>
    private const float SPACE_BETWEEN_SLOTS_X = 0.2f;
    private const float SPACE_BETWEEN_SLOTS_Y = 0.8f;
    private const float HERO_SCALE = 0.8f;

    public CatlikeCoding.TextBox.TextBox trophiesTxt;
    public CatlikeCoding.TextBox.TextBox premiumTxt;
    public CatlikeCoding.TextBox.TextBox heroCountTxt;

    public TextBoxWidthScript premiumInfo;
    public TextBoxWidthScript trophiesInfo;
    public TextBoxWidthScript selectHeroInfo;



    public ButtonScript premiumRollButton;
    public ButtonScript trophiesRollButton;
    public ButtonScript bottlesButton;
    public ButtonScript createHeroButton;

    private List<HeroShopHeroButtonScript> heroButtons;

    public GameObject shaderClippingArea;
    public GameObject bottomButtons;

    /// <summary>
    /// heroSlotWidth is read from the first slot, and scrollHeroLeft and scrollHeroRight hold the
    /// soft scroll limits given to the manager.
    /// </summary>
    private ScrollingManagerX scrollManagerX;
    private float heroSlotWidth;
    private float scrollHeroLeft;
    private float scrollHeroRight;

    public DISPLAY_MODE currentDisplayMode;

    public override void OnWindowManagerStart()
    {
        selectHeroInfo.gameObject.SetActive(false);
        SetUpScroll();

        premiumRollButton.OnClickMethod = delegate
        {
            var heroForRuneWindow = ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES);
            heroForRuneWindow.currentRollType = HeroForRunesWindow.ROLL_TYPE.PREMIUM;
            WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, true);
        };

        trophiesRollButton.OnClickMethod = delegate
        {
            var heroForRuneWindow = ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES);
            heroForRuneWindow.currentRollType = HeroForRunesWindow.ROLL_TYPE.TROPHIES;
            WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, true);
        };

        bottlesButton.OnClickMethod = delegate
        {
            // Pressing again while the bottles window is on top goes back. Otherwise it selects
            // the main building, moves the camera to its tile and opens the bottles window.
            if (WindowManager.TopStackType != WindowType.BOTTLES)
            {
                var mainBuilding = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING);
                Map.SelectBuilding((int)mainBuilding.SavedPosition.x, (int)mainBuilding.SavedPosition.y);
                DraggableCamera.ScrollCameraToTile((int)mainBuilding.SavedPosition.x, (int)mainBuilding.SavedPosition.y, false);
                WindowManager.OpenWindow(WindowType.BOTTLES, true);
            }
            else
            {
                WindowManager.OpenPreviousWindow();
            }
        };

        createHeroButton.OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.HERO_CREATING_LIST, true);
        };
    }

    private void SetUpScroll()
    {
        // This replaces both the list and the scroll manager, so any previous slots must be
        // destroyed first, as RefreshHeroSlots does.
        heroButtons = new List<HeroShopHeroButtonScript>();
        scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);

        var heroButtonPrefab = Resources.Load<GameObject>("GUI/Prefabs/HeroShopHeroSlot");
        // There is one slot per owned hero slot, plus one for buying another slot when that is
        // allowed.
        var maxPossibleHeroes = GameData.HeroSlots + (GameData.CanAddSlot ? 1 : 0);

        for (var i = 0; i < maxPossibleHeroes; i++)
        {
            var script = ((GameObject)Instantiate(heroButtonPrefab)).GetComponent<HeroShopHeroButtonScript>();
            script.transform.parent = transform;
            script.transform.localPosition = Vector3.zero;
            // Odd indices sit 0.8 below the area's centre and even indices sit 1.2 above it (0.8 ×
            // -1.5 subtracted), which forms two rows. Update later puts slot i in column i / 2.
            script.transform.position = new Vector3(script.transform.position.x,
                                                    scrollManagerX.GetShaderAreaY - (HeroShopWindow.SPACE_BETWEEN_SLOTS_Y * ((i % 2 == 1) ? 1 : -1.5f)),
                                                    script.transform.position.z);
            script.CreateMiniature();
            script.transform.localScale = new Vector3(HeroShopWindow.HERO_SCALE, HeroShopWindow.HERO_SCALE, 1);
            heroButtons.Add(script);
        }
        var scrollLimitRight = 0F;

        if (heroButtons.Count > 0)
        {
            heroSlotWidth = heroButtons[0].Width;
            // The content width is the number of columns times the slot width, plus the gaps
            // between columns. For example, 5 slots of width 1.0 make 3 columns, giving 3 × 1.0 +
            // 2 × 0.2 = 3.4. This width is raised to the visible width when it is smaller.
            var numberOfColumns = Mathf.CeilToInt((float)heroButtons.Count / 2f);
            scrollLimitRight = (heroSlotWidth * numberOfColumns) + (HeroShopWindow.SPACE_BETWEEN_SLOTS_X * (numberOfColumns - 1));

            if (scrollLimitRight < scrollManagerX.GetShaderAreaWidth)
            {
                scrollLimitRight = scrollManagerX.GetShaderAreaWidth;
            }
        }

        // When the content is no wider than the area, the two limits come out equal and the list
        // cannot move. Wider content lowers the left limit by the extra width, which lets the
        // later columns scroll into view.
        scrollHeroLeft = (-scrollLimitRight + (scrollManagerX.GetShaderAreaWidth / 2) + (heroSlotWidth / 2)) + scrollManagerX.GetShaderAreaX;
        scrollHeroRight = (-scrollManagerX.GetShaderAreaWidth / 2) + (heroSlotWidth / 2) + scrollManagerX.GetShaderAreaX;
        scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft;
        scrollManagerX.SetSoftScrollLimitRight = scrollHeroRight;
    }

    public override void BeforeWindowIsShown()
    {
        //Trophies
        trophiesTxt.SetText(SpecialIcons.GetTrophies(GameData.Trophies));
        trophiesTxt.RenderText();
        Title = Translate.Simple("Building." + Building.BUILDING_TYPE.HERO_SHOP);

        premiumInfo.SetText(Translate.Simple("HeroShop.HireWith") + " <symbols>$</>");
        trophiesInfo.SetText(Translate.Simple("HeroShop.HireWith") + " <symbols>C</>");

        RefreshHeroSlots();

        // Each time the window is shown, scrolling starts at the right soft limit, the end that
        // holds column 0.
        scrollManagerX.SetScrollToSoftLimitRight();

        // A mode set by another window before opening decides whether the prompt or the bottom
        // buttons are shown.
        switch (this.currentDisplayMode)
        {
            case DISPLAY_MODE.HERO_XP:
                selectHeroInfo.gameObject.SetActive(true);
                selectHeroInfo.SetText(Translate.Simple("HeroShop.SelectHeroXPInfo"));
                bottomButtons.SetActive(false);
                break;
            case DISPLAY_MODE.SKILL_XP:
                selectHeroInfo.gameObject.SetActive(true);
                selectHeroInfo.SetText(Translate.Simple("HeroShop.SelectHeroSkillInfo"));
                bottomButtons.SetActive(false);
                break;
            case DISPLAY_MODE.TALENT:
                selectHeroInfo.gameObject.SetActive(true);
                selectHeroInfo.SetText(Translate.Simple("HeroShop.SelectHeroTalentInfo"));
                bottomButtons.SetActive(false);
                break;
            case DISPLAY_MODE.EVO_STONE:
                selectHeroInfo.gameObject.SetActive(true);
                selectHeroInfo.SetText(Translate.Simple("HeroShop.SelectHeroEvoInfo"));
                bottomButtons.SetActive(false);
                break;
            case DISPLAY_MODE.DEFAULT:
                selectHeroInfo.gameObject.SetActive(false);
                bottomButtons.SetActive(true);
                break;
        }
    }

    public override void OnCloseButtonClick()
    {
        currentDisplayMode = DISPLAY_MODE.DEFAULT;
    }

    /// <summary>
    /// Heroes on the platform come first, because false sorts before true. After that come lower
    /// Rarity values, then higher levels through the negated level. Leftover slots get -1, and when
    /// buying is allowed the last slot always gets -2.
    /// </summary>
    public void RefreshHeroSlots()
    {
        foreach (var heroButton in heroButtons)
        {
            Destroy(heroButton.gameObject);
        }

        SetUpScroll();
        var heroList = new List<int>(HeroManager.OrderOfHeroes)
            .OrderBy(heroID => !HeroManager.DictionaryOfHeroes[heroID].IsOnPlatform)
            .ThenBy(heroID => (int)HeroManager.DictionaryOfHeroes[heroID].Rarity)
            .ThenBy(heroID => -HeroManager.DictionaryOfHeroes[heroID].Level)
            .ToList();
        int i;

        for (i = 0; i < heroList.Count; i++)
        {
            heroButtons[i].HeroId = heroList[i];
        }

        for (var j = i; j < heroButtons.Count; j++)
        {
            heroButtons[j].HeroId = -1;
        }

        if (GameData.CanAddSlot)
        {
            heroButtons[heroButtons.Count - 1].HeroId = -2;
        }
    }

    void Update()
    {
        premiumTxt.SetText(SpecialIcons.GetPremium(GameData.Premium));
        premiumTxt.RenderText();

        // When an invader hero exists, one is subtracted from the dictionary count shown against
        // the slot limit.
        heroCountTxt.SetTextWithRender(HeroManager.DictionaryOfHeroes.Count - (InvadersManager.Instance.InvaderHero == null ? 0 : 1) +
            "/" + GameData.HeroSlots);

        // If HeroSlots exceeds the number of regular slots while the last slot still holds -2, a
        // slot has been bought since the grid was built. For example, 4 slots plus the buy slot
        // make 5 buttons, and HeroSlots becoming 5 triggers a rebuild with 6. The view then jumps
        // to the left limit, the far end of the list.
        if (GameData.HeroSlots > heroButtons.Count - 1 &&
            heroButtons[heroButtons.Count - 1].HeroId == -2)
        {
            RefreshHeroSlots();
            scrollManagerX.SetScrollToSoftLimitLeft();
        }

        if (scrollManagerX.IsScrollChanged)
        {
            for (var i = 0; i < heroButtons.Count; i++)
            {
                // Each slot's x is the scroll offset plus its column × (slot width + gap). The y
                // is kept so the two rows stay apart, and each slot's shader receives the clipping
                // edges.
                heroButtons[i].transform.localPosition = new Vector3(scrollManagerX.Scroll + ((i / 2) * (heroSlotWidth + SPACE_BETWEEN_SLOTS_X)),
                                                                     heroButtons[i].transform.localPosition.y,
                                                                     heroButtons[i].transform.localPosition.z);
                heroButtons[i].SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
            }
        }

        // While the scroll manager bans clicks, the slots ignore taps.
        if (scrollManagerX.IsClickBanChanged)
        {
            foreach (var button in heroButtons)
            {
                button.IsClickAllowed = scrollManagerX.IsClickAllowed;
            }
        }
    }
}
