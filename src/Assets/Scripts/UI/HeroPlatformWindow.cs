/*
 * Drives the panel for a selected hero platform building. On first start it wires the button
 * handlers and builds clickable skill and talent icons. Before each showing it loads the hero icon
 * atlas, rebuilds a horizontally scrolling row of hero slots sorted by rarity and then by
 * descending level, sets the scroll limits and fills the detail panel through RefreshInfo. Update
 * moves the slots and their clip values only when the scroll manager reports a change. The
 * handlers read the hero id from the currently selected building on every click, and -1 means the
 * platform is empty.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class HeroPlatformWindow : GenericWindow {

    /// <summary>
    /// Gap added between neighbouring slots when the total strip length is computed; it is also
    /// passed to the offscreen disabler in Update.
    /// </summary>
    const float SPACE_BETWEEN_SLOTS = 0.2f;
    /// <summary>
    /// Scale applied to every slot miniature in SetUpScroll.
    /// </summary>
    const float SCALE = 0.83f;

    public SpriteRenderer avatar;
    public SpriteRenderer storeXP;
    public SpriteRenderer notStoreXP;
    public SpriteRenderer heroNameBG;
    public SpriteRenderer infoIcon;
    public SpriteRenderer levelBG;
    public SpriteRenderer heroClassIcon;
    public SpriteRenderer cardFrame;
    public TextBoxWidthScript level;
    public TextBoxWidthScript nameTxt;

    public TextBoxWidthScript expHeroLabel;
    public CatlikeCoding.TextBox.TextBox selectHeroInfo;

    public TextBoxWidthScript valueOfAttack	;
    public TextBoxWidthScript valueOfHealth;
    public TextBoxWidthScript valueOfAtkSpd;
    public TextBoxWidthScript valueOfRange;
    public TextBoxWidthScript valueOfMovSpd;

    public GameObject skillIconPos;
    public GameObject talentIconPos;

    public GameObject infoPanel;

    public ButtonScript storeEXPButton;
    public ButtonScript infoButton;
    public ButtonScript expHeroButton;
    public ButtonScript heroShopButton;
    public ButtonScript storageButton;
    public ButtonScript cardButton;
    private SkillIconScript skillIcon;
    private SkillIconScript talentIcon;
    public ButtonScript evoButton;
    public ButtonScript rarityUpgradeButton;

    public SpriteRenderer[] stars;

    // Hero slots
    [HideInInspector]
    public HeroDetailsButtonScript[] heroSlots;

    /// <summary>
    /// Hero ids in display order; index i matches heroSlots[i], and UpdateSpecialIcons relies on
    /// that pairing.
    /// </summary>
    private List<int> sortedHeroes = new List<int>();
    public GameObject shaderClippingArea;
    private ScrollingManagerX scrollManagerX;
    /// <summary>
    /// Taken from the first slot's avatar width, so every slot is treated as having that width in
    /// the limit and strip calculations.
    /// </summary>
    private float heroSlotWidth;
    private float scrollHeroLeft;
    private float scrollHeroRight;
    /// <summary>
    /// False until the first showing, which jumps to the right soft limit; later showings keep the
    /// current scroll instead.
    /// </summary>
    private bool scrollSet;
    public GameObject noHero;
    public GameObject noHeroCard;

    public ChangeBuildingScript changeBuildingScript;

    /// <summary>
    /// Set by the info button just before the selection moves to the hero shop, and cleared at the
    /// start of every showing.
    /// </summary>
    public Building lastSelectedPlatform;
    /// <summary>
    /// First hero shop building found on each showing; when it is null, RefreshInfo disables the
    /// info button whose handler uses the shop's SavedPosition.
    /// </summary>
    public Building heroShop;
    private GameObject upgradeFX;
    private GameObject cardFx;

    /// <summary>
    /// Handle for the avatar's bound multi-sprite, or null when none is bound; UnbindMultiSprite
    /// receives it and its return value replaces it.
    /// </summary>
    private ManagedAtlas.AtlasName? loadedTexture = null;

    /// <summary>
    /// One-time setup: sizes heroSlots to the current hero count and creates the scroll manager
    /// over the clipping area before any showing uses them.
    /// </summary>
    public override void OnWindowManagerStart() {
        expHeroLabel.SetText(Translate.Simple("HeroShopWindow.HeroXP"));

        heroSlots = new HeroDetailsButtonScript[HeroManager.OrderOfHeroes.Count];
        scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);

        // Flips the hero's storeXP flag locally, sends the new value through GS_Events, shows the
        // matching dialog and then syncs the two indicator sprites to the flag's new value.
        storeEXPButton.OnClickMethod = () => {

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;

            if (heroId != -1) {

                Hero hero = HeroManager.DictionaryOfHeroes[heroId];

                if (hero.storeXP) {
                    hero.storeXP = false;

                    GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, false);
                    DialogWindow.AddMessage(Translate.Simple("Dialog.StoreXPTitle"), Translate.Simple("Dialog.StoreXPOffBody"), null, false);
                }
                else {
                    hero.storeXP = true;

                    GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, true);
                    DialogWindow.AddMessage(Translate.Simple("Dialog.StoreXPTitle"), Translate.Simple("Dialog.StoreXPOnBody"), null, false);
                }

                SetStoreXP(hero.storeXP);
            }
        };

        infoButton.OnClickMethod = () => {

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;

            if (heroId != -1) {
                // Stored here because the next line changes the selected building to the hero
                // shop.
                lastSelectedPlatform = Map.GetSelectedBuildingInfo().GetBuilding;
                Map.SelectBuilding((int)heroShop.SavedPosition.x, (int)heroShop.SavedPosition.y);// We need it again, to refresh InfoWindow
                DraggableCamera.ScrollCameraToTile((int)heroShop.SavedPosition.x, (int)heroShop.SavedPosition.y);
                HeroWindow.Open(heroId, HeroWindow.View.MAIN);
            }
        };

        expHeroButton.OnClickMethod = () => {

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;

            if (heroId != -1) {
                HeroWindow.Open(heroId, HeroWindow.View.HERO_XP);
            }
        };

        // No -1 check here; RefreshInfo hides this button when the platform is empty and shows it
        // only when the hero CanEvolve.
        evoButton.OnClickMethod = () => {
            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
            HeroWindow.Open(heroId, HeroWindow.View.EVO_STONES);
        };

        // Both icons come from the same prefab and copy the position and scale of their marker
        // objects, which are destroyed at the end of this method once they are no longer needed.
        GameObject skillIconPrefab = Resources.Load<GameObject>("GUI/Prefabs/SkillIcon");

        skillIcon = GameObject.Instantiate(skillIconPrefab).GetComponent<SkillIconScript>();
        skillIcon.transform.parent = infoPanel.transform;
        skillIcon.transform.position = skillIconPos.transform.position;
        skillIcon.transform.localScale = skillIconPos.transform.localScale;

        talentIcon = GameObject.Instantiate(skillIconPrefab).GetComponent<SkillIconScript>();
        talentIcon.transform.parent = infoPanel.transform;
        talentIcon.transform.position = talentIconPos.transform.position;
        talentIcon.transform.localScale = talentIconPos.transform.localScale;

        // The prefab gets a collider and a ButtonScript here so the icon becomes clickable; the
        // collider is sized from the skill icon's background bounds.
        BoxCollider2D skillIconColider = skillIcon.gameObject.AddComponent<BoxCollider2D>();
        skillIconColider.size = new Vector2(skillIcon.background.bounds.size.x, skillIcon.background.bounds.size.y);

        ButtonScript skillIconButton = skillIcon.gameObject.AddComponent<ButtonScript>();

        BoxCollider2D talentIconCollider = talentIcon.gameObject.AddComponent<BoxCollider2D>();
        talentIconCollider.size = new Vector2(skillIcon.background.bounds.size.x, skillIcon.background.bounds.size.y);

        ButtonScript talentIconButton = talentIcon.gameObject.AddComponent<ButtonScript>();

        skillIconButton.OnClickMethod = () => {

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;

            if (heroId != -1) {
                HeroWindow.Open(heroId, HeroWindow.View.SKILL_XP);
            }
        };

        talentIconButton.OnClickMethod = () => {

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;

            if (heroId != -1) {
                HeroWindow.Open(heroId, HeroWindow.View.TALENT);
            }
        };

        GameObject.Destroy(talentIconPos);
        GameObject.Destroy(skillIconPos);

        selectHeroInfo.SetText(Translate.Simple("HeroPlatformWindow.SelectHeroInfo"));
        selectHeroInfo.RenderText();

        // Returns without opening anything when no building is selected.
        rarityUpgradeButton.OnClickMethod = () => {

            if (!Map.IsBuildingSelected()) {
                return;
            }

            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
            HeroWindow.Open(heroId, HeroWindow.View.HERO_STONES);
        };

        heroShopButton.OnClickMethod = () => {
            WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, true);
        };

        storageButton.OnClickMethod = () => {
            WindowManager.OpenWindow(WindowType.HERO_LIST, true);
        };
    }

    /// <summary>
    /// Order matters: the atlas is loaded before RefreshInfo binds sprites from it, and the slots
    /// are rebuilt before the scroll limits and shader values are applied.
    /// </summary>
    public override void BeforeWindowIsShown() {
        ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);
                
        lastSelectedPlatform = null;
        heroShop=Map.FindFirstBuildingByType(Building.BUILDING_TYPE.HERO_SHOP);

        // SetUpScroll fills heroSlots index by index up to its length, so the array must match the
        // hero count; for example, 5 slots and 6 heroes reallocates the array to 6 after
        // destroying the old slot objects the new array would lose.
        if (heroSlots.Length != HeroManager.OrderOfHeroes.Count) {
            foreach (HeroDetailsButtonScript heroSlot in heroSlots) {
                if (heroSlot != null) {
                    Destroy(heroSlot.gameObject);
                }
            }

            heroSlots = new HeroDetailsButtonScript[HeroManager.OrderOfHeroes.Count];
        }
        SetUpScroll();

        RefreshInfo();

        changeBuildingScript.RefreshText();

        // The first showing starts at the right soft limit; later showings force a scroll change
        // so Update repositions the fresh slots, then clear the force flag.
        if (!scrollSet) {
            scrollManagerX.SetScrollToSoftLimitRight();
            scrollSet = true;
        }
        else {
            scrollManagerX.ForceScrollChange();
            scrollManagerX.ResetForce();
        }

        // Przed pojawieniem się bohaterów, niezależnie od sposobu w jaki jesteśmy do tego doprowadzeni, ponownie wyliczamy wartości shaderów.
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
    }

    /// <summary>
    /// Destroys the card effect and releases the avatar binding before unloading the hero icon
    /// atlas that BeforeWindowIsShown loaded.
    /// </summary>
    public override void OnWindowClose() {

        Destroy(cardFx);
        cardFx = null;

        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, avatar);
        ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
    }

    // Called before the window is shown
    private void SetUpScroll() {

        // Slot objects from the previous showing are destroyed before new ones are created, so
        // slots never stack up across showings.
        foreach (var heroDetailsButtonScript in heroSlots) {
            if (heroDetailsButtonScript != null) {
                Destroy(heroDetailsButtonScript.gameObject);
            }
        }

        // With no heroes the array stays empty and the previous scroll limits are left as they
        // were.
        if (HeroManager.OrderOfHeroes.Count > 0) {
            GameObject heroDetailsButtonPrefab = Resources.Load<GameObject>("GUI/Prefabs/HeroDetailsButton");

            // Ascending rarity enum value, then descending level; for example A (rarity 0, level
            // 3), B (rarity 0, level 7) and C (rarity 1, level 1) sort as B, A, C.
            sortedHeroes = HeroManager.OrderOfHeroes.OrderBy(heroID => (int)HeroManager.DictionaryOfHeroes[heroID].Rarity).ThenBy(heroID => -HeroManager.DictionaryOfHeroes[heroID].Level).ToList();

            Hero _hero;
            List<HeroDetailsButtonScript> onscreenHeroSlot = new List<HeroDetailsButtonScript>();
            
            // The length equals OrderOfHeroes.Count after BeforeWindowIsShown, so sortedHeroes[i]
            // is always in range; an id missing from the dictionary throws.
            var len = heroSlots.Length;
            for (int i = 0; i < len; ++i) {
                if (!HeroManager.DictionaryOfHeroes.TryGetValue(sortedHeroes[i], out _hero)) {
                    throw new UnityEngine.UnityException("Problem w ładowaniu danych.");
                }

                // Each slot is parented to the window, reset to the local origin and placed at the
                // clip area's Y; its X is set later in Update through DisablerActiveDelegate.
                heroSlots[i] = Instantiate(heroDetailsButtonPrefab).GetComponent<HeroDetailsButtonScript>();
                heroSlots[i].transform.parent = transform;
                heroSlots[i].transform.localScale = StaticDefinition.Vector3One;
                heroSlots[i].ManualActivation(_hero, this);
                heroSlots[i].transform.localPosition = StaticDefinition.Vector3Zero;
                heroSlots[i].transform.position = new Vector3(heroSlots[i].transform.position.x, scrollManagerX.GetShaderAreaY, heroSlots[i].transform.position.z);

                heroSlots[i].miniature.SetLevel(_hero.Level);
                onscreenHeroSlot.Add(heroSlots[i]);
                heroSlots[i].miniature.SetScale(SCALE);
                // The plus badge appears when either the talent or the skill can be upgraded; the
                // upgrade badge appears when rarity can be raised.
                heroSlots[i].ShowAvatarPlus(_hero.CanUpgradeTalent() || _hero.CanUpgradeSkill());
                heroSlots[i].ShowAvatarUpgrade(_hero.CanGainRarity());

                // Only the first matching status gets an icon, in the order platform, respawning,
                // quest, invasion.
                if (HeroManager.FindHeroOnPlatforms(_hero.Id)) {
                    heroSlots[i].miniature.SetOnPlatformIcon();
                }
                else if (_hero.IsRespawning) {
                    heroSlots[i].miniature.SetResurrectIcon();
                }
                else if (QuestManager.IsHeroQuesting(_hero.Id)) {
                    heroSlots[i].miniature.SetOnQuestIcon();
                }
                else if (_hero.Invader) {
                    heroSlots[i].miniature.SetOnInvasionIcon();
                }
            }
            // Copies the filled slots back in the same order, keeping index parity with
            // sortedHeroes.
            heroSlots = onscreenHeroSlot.ToArray();


            // Total strip length is the slot widths plus the gaps between them; for example, 4
            // slots of width 1.0 give 4 × 1.0 + 0.2 × 3 = 4.6.
            float heroSumDist = 0;
            // Force clamp
            if (heroSlots.Length > 0) {
                heroSlotWidth = heroSlots[0].miniature.AvatarSize.x;
                heroSumDist = ((heroSlotWidth * heroSlots.Length) + (SPACE_BETWEEN_SLOTS * (heroSlots.Length - 1)));
            }

            // With clip width W = 4, area X = 0, slot width 1 and strip 4.6: left = -4.6 + 2 + 0.5
            // = -2.1 and right = -2 + 0.5 = -1.5, which is half a slot inside the area's left
            // edge.
            scrollHeroLeft = -heroSumDist + (scrollManagerX.GetShaderAreaWidth / 2) + (heroSlotWidth / 2) + scrollManagerX.GetShaderAreaX;
            scrollHeroRight = -(scrollManagerX.GetShaderAreaWidth / 2) + (heroSlotWidth / 2) + scrollManagerX.GetShaderAreaX;

            // When the strip is shorter than the area, the left limit is shifted so it equals the
            // right limit exactly (−S + W/2 + w/2 + X − (W − S) = −W/2 + w/2 + X), so the row
            // cannot scroll; for example, S = 2.2 gives 0.3 − 1.8 = −1.5.
            if (heroSumDist >= scrollManagerX.GetShaderAreaWidth) {
                scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft;
            }
            else {
                scrollManagerX.SetSoftScrollLimitLeft = scrollHeroLeft - (scrollManagerX.GetShaderAreaWidth - heroSumDist);
            }

            scrollManagerX.SetSoftScrollLimitRight = scrollHeroRight;
        }

    }

    /// <summary>
    /// Indexes sortedHeroes with the same i as heroSlots, so it must run only after SetUpScroll has
    /// built both lists. The checks run in the order platform, quest, invasion, respawning; the
    /// first three only fire when the current icon sprite differs from the target, and each branch
    /// clears the old icon first.
    /// </summary>
    public void UpdateSpecialIcons() {
        for (int i = 0; i < heroSlots.Length; ++i) {
            Hero hero = HeroManager.DictionaryOfHeroes[sortedHeroes[i]];

            if (HeroManager.FindHeroOnPlatforms(hero.Id) && heroSlots[i].miniature.specialIcon != ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ON_PLATFORM_ICON)) {
                heroSlots[i].miniature.RemoveSpecialIcon();
                heroSlots[i].miniature.SetOnPlatformIcon();
            }
            else if (QuestManager.IsHeroQuesting(hero.Id) && heroSlots[i].miniature.specialIcon != ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ON_QUEST_ICON)) {
                heroSlots[i].miniature.RemoveSpecialIcon();
                heroSlots[i].miniature.SetOnQuestIcon();
            }
            else if (hero.Invader && heroSlots[i].miniature.specialIcon != ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ON_INVASION_ICON)) {
                heroSlots[i].miniature.RemoveSpecialIcon();
                heroSlots[i].miniature.SetOnInvasionIcon();
            }
            else if (hero.IsRespawning) {
                heroSlots[i].miniature.RemoveSpecialIcon();
                heroSlots[i].miniature.SetResurrectIcon();
            }
            else {
                heroSlots[i].miniature.RemoveSpecialIcon();
            }
        }
    }

    // USTAWIA OBIEKTOM POZYCJĘ SCROLLOWANIA PRZEZ SHADER
    private bool DisablerActiveDelegate(HeroDetailsButtonScript obj, float axisPos) {
        // Moves the slot along local X to the computed axis position, keeping its Y and Z; it
        // always returns true.
        obj.transform.localPosition = new Vector3(axisPos, obj.transform.localPosition.y, obj.transform.localPosition.z);
        return true;
    }
    // Wyliczanie X koordynatów - a właściwie te informacje są zawarte w metodzie DisablerActiveDelegate
    private float DisablerPositionDelegate(int count, int iterator, float scrollValue, float sumDist) {
        // Slot X is the scroll value plus the slot's index times the per-slot distance; for
        // example, scroll -2.1, distance 1.2 and index 3 give 1.5.
        return scrollValue + (iterator * sumDist);
    }

    private void Update() {
        // Work is done only on frames where the scroll manager flags a scroll change.
        if (scrollManagerX.IsScrollChanged) {
            // USTAWIA WYŁĄCZENIE OBIEKTÓW GDY OFFSCREEN
            SpecialMath.OffscreenDisablerX<HeroDetailsButtonScript>(heroSlots, scrollManagerX, heroSlotWidth, SPACE_BETWEEN_SLOTS, DisablerActiveDelegate, DisablerPositionDelegate);

            // USTAWIA OBIEKTOM POZYCJĘ SCROLLOWANIA PRZEZ SHADER
            foreach (var heroDetailsButtonScript in heroSlots) {
                // Every miniature receives the current left and right clip values, so its shader
                // cuts it off at the clipping area's edges.
                heroDetailsButtonScript.miniature.SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
            }
        }

        // The scroll manager's click permission is copied to every slot only when it changes.
        if (scrollManagerX.IsClickBanChanged) {
            foreach (var heroDetailsButtonScript in heroSlots) {
                heroDetailsButtonScript.IsClickAllowed = scrollManagerX.IsClickAllowed;
            }
        }
    }

    /// <summary>
    /// Exactly one of the two indicators is active at a time.
    /// </summary>
    private void SetStoreXP(bool store) {
        notStoreXP.gameObject.SetActive(!store);
        storeXP.gameObject.SetActive(store);
    }

    /// <summary>
    /// Returns early when no building is selected. Otherwise it destroys effects from the previous
    /// refresh so they never stack, and releases the old avatar binding before either branch binds
    /// a new one or clears the sprite.
    /// </summary>
    public void RefreshInfo() {

        if (!Map.IsBuildingSelected()) {
            return;
        }

        if (upgradeFX != null) {
            Destroy(upgradeFX);
            upgradeFX = null;
        }

        if (cardFx != null) {
            Destroy(cardFx);
            cardFx = null;
        }

        var heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, avatar);

        // Empty platform: buttons are disabled and desaturated, the texts are cleared, and the
        // prompts with their shortcuts to the shop and storage are shown.
        if (heroId == -1) {
            avatar.sprite = null;
            infoPanel.SetActive(false);
            storeEXPButton.Disable();
            infoButton.Disable();
            SetStoreXP(false);
            SpecialMath.SetChildAndParentMaterials(storeEXPButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            SpecialMath.SetChildAndParentMaterials(infoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            levelBG.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
            heroNameBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER);
            nameTxt.SetText(string.Empty);
            level.SetText(string.Empty);
            selectHeroInfo.gameObject.SetActive(true);
            storageButton.gameObject.SetActive(true);
            heroShopButton.gameObject.SetActive(true);

            // The highest card in the stack is offered, checked from legend down to common; a
            // stack holding rare and common cards offers rare. With none, the plain no-hero view
            // is shown instead.
            var card = Bottle.NONE;
            if (BottleManager.BottleInStack(Bottle.HERO_LEGEND)) {
                card = Bottle.HERO_LEGEND;
            }
            else if (BottleManager.BottleInStack(Bottle.HERO_EPIC)) {
                card = Bottle.HERO_EPIC;
            }
            else if (BottleManager.BottleInStack(Bottle.HERO_RARE)) {
                card = Bottle.HERO_RARE;
            }
            else if (BottleManager.BottleInStack(Bottle.HERO_COMMON)) {
                card = Bottle.HERO_COMMON;
            }

            noHero.SetActive(card == Bottle.NONE);
            noHeroCard.SetActive(card != Bottle.NONE);

            if (card != Bottle.NONE) {
                cardFrame.sprite = ReferenceDictionary.GetSprite(SpecialMath.ToReferenceKey(card));

                cardFx = (GameObject)GameObject.Instantiate(Resources.Load("FxPrefabs/HeroCardPlatform", typeof(GameObject)));
                cardFx.transform.parent = noHeroCard.transform;
                cardFx.transform.localPosition = new Vector3(0.07f, 0.13f, -1f);
                cardFx.transform.localScale = new Vector3(1.77f, 1.77f, 1f);

                // The handler captures the chosen card and is replaced on every refresh, so it
                // always uses the latest choice.
                cardButton.OnClickMethod = () => {
                    BottleManager.UseBottleWithAction(card);
                };
            }

            heroClassIcon.gameObject.SetActive(false);
            evoButton.gameObject.SetActive(false);
        }
        else {
            var hero = HeroManager.DictionaryOfHeroes[heroId];
            infoPanel.SetActive(true);
            loadedTexture = ManagedAtlas.LoadAndBindAvatar(hero.HeroType.ToString(), avatar);
            avatar.sharedMaterial = BottleManager.DetectMaterial(hero.SkinMetaData);
            nameTxt.SetText(Translate.Simple("Hero."+hero.HeroType.ToString()));

            // The info button is only enabled when a hero shop exists, because its handler selects
            // that shop and scrolls the camera to it.
            if (heroShop != null) {
                infoButton.Enable();
                SpecialMath.SetChildAndParentMaterials(infoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
            else {
                infoButton.Disable();
                SpecialMath.SetChildAndParentMaterials(infoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            }
            storeEXPButton.Enable();

            SetStoreXP(hero.storeXP);
            SpecialMath.SetChildAndParentMaterials(storeEXPButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            levelBG.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);

            heroClassIcon.gameObject.SetActive(true);
            heroClassIcon.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(hero.HeroType).Class);

            skillIcon.skillName.SetText(hero.Skill.GetTranslatedName());
            // The skill level is shown as the stored level plus one, while the talent level below
            // is shown unchanged.
            skillIcon.SetSkillLevel(hero.Skill.Level+1, 14, string.Empty, hero.CanUpgradeSkill());
            ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, hero.HeroType.ToString(), skillIcon.icon);

            talentIcon.skillName.SetText(hero.Talent.GetTranslatedName());
            talentIcon.SetTalentLevel(hero.Talent.Level, hero.CanUpgradeTalent());
            ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, hero.Talent.Type.ToString(), talentIcon.icon);
            talentIcon.SetRecommended(hero.Talent.IsRecommendedFor(hero.HeroType));

            evoButton.gameObject.SetActive(hero.CanEvolve());

            level.SetText(hero.Level.ToString());
            heroNameBG.sprite = hero.GetHeroBanner();
            valueOfAttack.Text = SpecialMath.FormatNumber(hero.Dmg);
            valueOfHealth.Text= SpecialMath.FormatNumber(hero.HP);
            valueOfAtkSpd.Text = hero.AttackSpeed.ToString("0.00");
            valueOfRange.Text = hero.AttackRange.ToString("0.00");
            
            // Displayed movement speed is the base speed times the talent multiplier; for example,
            // 2.5 × 1.2 shows as 3.00.
            valueOfMovSpd.Text = (hero.BaseSpeed *  hero.Talent.GetMovementSpeedMultiplier()).ToString("0.00");

            // The first min(stars.Length, Stars) renderers get gold stars and the rest get empty
            // ones; for example, 5 renderers and 3 stars give 3 gold and 2 empty, and a count
            // above the array length is capped.
            int starId = 0;
            for ( ; starId < Mathf.Min(stars.Length, hero.Stars); ++starId) {
                stars[starId].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
            }
            for ( ; starId < stars.Length; ++starId) {
                stars[starId].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
            }

            selectHeroInfo.gameObject.SetActive(false);
            storageButton.gameObject.SetActive(false);
            heroShopButton.gameObject.SetActive(false);

            noHero.SetActive(false);
            noHeroCard.SetActive(false);

            // This effect is parented under the rarity upgrade button and destroyed at the start
            // of the next refresh.
            if (hero.CanGainRarity()) {
                upgradeFX = (GameObject)GameObject.Instantiate(Resources.Load("FX/HeroSummoningAvailable", typeof(GameObject)));
                SpecialMath.RecolorParticlesByRarity(upgradeFX, hero.Rarity);
                upgradeFX.transform.parent = rarityUpgradeButton.gameObject.transform;
                upgradeFX.transform.localPosition = new Vector3(0f, -0.5f, -0.15f);
            }
        }

        // Every slot receives the platform's hero id, which is -1 when the platform is empty.
        foreach(HeroDetailsButtonScript heroDetails in heroSlots) {
            heroDetails.MUpdate(heroId);
        }
    }
}
