/*
 * Lists every hero type whose forge config entry is a non-empty source list, as a scrolling grid
 * of slot buttons, five per row. GetHeroOrderForCreating sorts those types by rarity and then by
 * descending type value; the details window also uses it to step between heroes.
 * BeforeWindowIsShown rebuilds the buttons, assigns each its hero by position and scrolls to the
 * top. Update then moves the buttons and passes on clip values and click bans whenever the scroll
 * manager reports a change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroCreatingWindow : GenericWindow
{
    /// <summary>
    /// Column spacing and left offset: x = -4.5 + (i % 5) * 2.25 puts the five columns at -4.5,
    /// -2.25, 0, 2.25 and 4.5.
    /// </summary>
    private const float SPACE_BETWEEN_SLOTS_X = 2.25f;
    private const float SPACE_BETWEEN_SLOTS_Y = 0.9f;
    private const float MARGIN_X = 4.5f;

    private const float SCROLL_MARGIN_TOP = 0.5f;
    private const float SCROLL_MARGIN_BOTTOM = 0.5f;

    public GameObject shaderClippingArea;

    private List<HeroCreatingButtonScript> heroButtons;
    private ScrollingManagerY scrollManagerY;

    private float heroSlotHeight;
    private float scrollHeroTop;
    private float scrollHeroBottom;

    private HeroType[] allHeroTypes;
    private List<HeroTypeInfo> heroOrder;
    private List<int> orderedHeroes;
    private IDictionary<string, object> forgeConfig;

    /// <summary>
    /// Pairs a hero type with its rarity for sorting, and stores the translated hero name.
    /// </summary>
    public class HeroTypeInfo
    {
        public HeroType heroType;
        public Rarity rarity;
        public string heroTypeName;

        public HeroTypeInfo(HeroType ht, Rarity rar)
        {
            heroType = ht;
            rarity = rar;
            heroTypeName = Translate.Simple("Hero." + ht.ToString());
        }
    }
    
    /// <summary>
    /// Destroys any old buttons and creates one per ordered hero, so heroButtons[i] lines up with
    /// orderedHeroes[i]; it also makes a new scroll manager and sets its soft limits from the grid
    /// height.
    /// </summary>
    private void SetUpScroll()
    {
        orderedHeroes = GetHeroOrderForCreating();

       
        if (heroButtons != null)
        {
            foreach (var heroButton in heroButtons)
            {
                Destroy(heroButton.gameObject);
            }
        }

        heroButtons = new List<HeroCreatingButtonScript>();

        scrollManagerY = new ScrollingManagerY(shaderClippingArea, gameObject);

        GameObject heroSlotPrefab = Resources.Load<GameObject>("GUI/Prefabs/HeroCreatingSlot");

        for (int i = 0; i < orderedHeroes.Count; i++)
        {
            HeroCreatingButtonScript heroBtn = Instantiate(heroSlotPrefab).GetComponent<HeroCreatingButtonScript>();
            heroBtn.transform.parent = this.transform;
            heroBtn.transform.localScale = Vector3.one;
            heroBtn.transform.localPosition = Vector3.zero;
            heroBtn.transform.position = new Vector3(-MARGIN_X + (i % 5) * SPACE_BETWEEN_SLOTS_X, heroBtn.transform.position.y, heroBtn.transform.position.z);
            heroButtons.Add(heroBtn);
        }

        float scrollSize = 0;

        if (heroButtons.Count > 0)
        {
            heroSlotHeight = heroButtons[0].Width;

            // Each row holds five slots, so 12 heroes give 3 rows and a height of 3 slot heights
            // plus 2 gaps of 0.9. A grid shorter than the clipping area is raised to the area's
            // height.
            int rowCount = Mathf.CeilToInt((heroButtons.Count) / 5f);

            scrollSize = heroSlotHeight * rowCount + SPACE_BETWEEN_SLOTS_Y * (rowCount - 1);

            if (scrollSize < scrollManagerY.GetShaderAreaHeight)
            {
                scrollSize = scrollManagerY.GetShaderAreaHeight;
            }
        }

        scrollManagerY.SetSoftScrollLimitTop = scrollManagerY.GetShaderAreaHeight / 2 - heroSlotHeight / 2 + scrollManagerY.GetShaderAreaY - SCROLL_MARGIN_TOP;
        scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2 + scrollSize - heroSlotHeight / 2 + scrollManagerY.GetShaderAreaY + SCROLL_MARGIN_BOTTOM;

        UpdateShadres();
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("CreatingHeroWindow.Title1");
        SetUpScroll();
        RefreshHeroSlots();
       
        scrollManagerY.SetScrollToSoftLimitTop();
    }

    /// <summary>
    /// Rebuilds the buttons and writes each hero type value into the button at the same index.
    /// </summary>
    public void RefreshHeroSlots()
    {
        foreach (var heroButton in heroButtons)
        {
            Destroy(heroButton.gameObject);
        }

        SetUpScroll();

        for (int i = 0; i < orderedHeroes.Count; i++)
        {
            heroButtons[i].HeroNum = orderedHeroes[i];
        }
    }

    private void Update()
    {

        // Buttons move only when the scroll has changed. Each row sits one slot height plus 0.9
        // below the row above it, measured from the scroll offset, and the clip bounds are passed
        // to each button.
        if (scrollManagerY.IsScrollChanged)
        {
            for (int i = 0; i < heroButtons.Count; i++)
            {
                heroButtons[i].transform.localPosition = new Vector3(heroButtons[i].transform.localPosition.x, scrollManagerY.Scroll - (i / 5) * (heroSlotHeight + SPACE_BETWEEN_SLOTS_Y), heroButtons[i].transform.localPosition.z);
                heroButtons[i].SetShaderProperties(scrollManagerY.GetTopShaderValue, scrollManagerY.GetBotShaderValue);
            }
        }

        // Click permission is copied to every button only when the scroll manager reports that the
        // click ban changed.
        if (scrollManagerY.IsClickBanChanged)
        {
            foreach (HeroCreatingButtonScript heroCreatingButtonScript in heroButtons)
            {
                heroCreatingButtonScript.IsClickAllowed = scrollManagerY.IsClickAllowed;
            }
        }
    }

    private void UpdateShadres()
    {
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
    }
    public override void OnGameLoadCompleted()
    {
        forgeConfig = CacheManager.ReadMisc(MiscCache.FORGE_CONFIG);
    }

    /// <summary>
    /// Keeps the hero types whose forge config entry exists and is non-empty, then orders them by
    /// rarity value ascending and, within a rarity, by type value descending. OnGameLoadCompleted
    /// must have loaded forgeConfig first, including when the details window calls this method.
    /// </summary>
    public List<int> GetHeroOrderForCreating()
    {
        allHeroTypes = (HeroType[])System.Enum.GetValues(typeof(HeroType));
        heroOrder = new List<HeroTypeInfo>();
        
        for (int i = 0; i < allHeroTypes.Length; i++)
        {
            if (forgeConfig.ContainsKey(allHeroTypes[i].ToString()) && ((IEnumerable<object>)forgeConfig[allHeroTypes[i].ToString()]).ToArray().Length > 0)
            {
                var rar = HeroConfig.Get(SpecialMath.ToEnum<HeroType>(allHeroTypes[i])).rarity;
                heroOrder.Add(new HeroTypeInfo(allHeroTypes[i], rar));
            }
        }

        heroOrder = heroOrder.OrderBy(htInfo => (int)htInfo.rarity).ThenBy(htInfo => -(int)htInfo.heroType).ToList();

        var aorderedHeroes = new List<int>();

        foreach (var typeInfo in heroOrder)
        {
            aorderedHeroes.Add((int)typeInfo.heroType);
        }

        return aorderedHeroes;
    }
}
