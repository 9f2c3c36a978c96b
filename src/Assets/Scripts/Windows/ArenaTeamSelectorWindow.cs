/*
 * Lets the player pick an arena team of six heroes and saves it through ArenaSettings. Each time
 * the window is shown, six team slots are built from the saved team: the first ones go onto arena
 * platforms and the rest into a stack panel. Beside them a scrollable grid is built, holding every
 * hero with a non-negative id. Two selection fields, selectedSlot for a team slot and
 * selectedAvailableHero for a grid hero, let the player pair a slot with a hero in either order.
 * Once a hero type is in the team, every grid entry of that type is hidden. Nothing is written
 * back until BaseOnAccept runs, and every slot is destroyed again when the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArenaTeamSelectorWindow : GenericWindow
{
    public ButtonScript autoButton;
    public ButtonScript clearButton;
    public ButtonScript cancelButton;
    public ButtonScript acceptButton;
    /// <summary>
    /// Platform i holds team slot i and keeps its own saved position, so only the first
    /// platforms.Length team slots sit on platforms.
    /// </summary>
    public ArenaPlatfromScript[] platforms;

    /// <summary>
    /// Grid slots, one per hero with a non-negative id, in SortingValue order; they are filled when
    /// the window is shown and emptied when it closes.
    /// </summary>
    private List<HeroDataSlot> availableHeroes;
    /// <summary>
    /// Team slots built when the window is shown; a slot's list index is the team index used with
    /// ArenaSettings when loading and saving.
    /// </summary>
    private List<HeroDataSlot> selectedHeroes;
    public GUIWrapPanel wrapPanel;
    public GUIStackPanel stackPanel;
    public GUIScrollBehaviour availableScrollBehaviour;

    /// <summary>
    /// Scale for team slots; grid slots use the slightly larger avHeroSlotScale.
    /// </summary>
    Vector3 selHeroSlotScale = new Vector3(0.85f, 0.85f, 1f);
    Vector3 avHeroSlotScale = new Vector3(0.90f, 0.90f, 1f);

    // Was back or cancel pressed?
    public bool BackDefault { get; private set; }

    /// <summary>
    /// The lists are created here so they already exist when BeforeWindowIsShown fills them.
    /// </summary>
    public override void OnWindowManagerStart()
    {
        autoButton.OnClickMethod = OnClickAuto;
        clearButton.OnClickMethod = OnClickClear;
        cancelButton.OnClickMethod = OnClickCancel;
        acceptButton.OnClickMethod = OnClickAccept;

        // Create member lists
        availableHeroes = new List<HeroDataSlot>();
        selectedHeroes = new List<HeroDataSlot>();
    }

    public override void BeforeWindowIsShown()
    {
        // Clear flag
        BackDefault = false;

        // Load atlas
        ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);

        // Set window title
        Title = Translate.Simple("ArenaTeamSelectorWindow.Title");

        // Use the same source prefab for all cloned heroes
        GameObject sourcePrefab = ResourceManager.Load("GUI/Prefabs/HeroDataSlot");
        PrepareSelectedHeroes(sourcePrefab);
        PrepareAvailableHeroes(sourcePrefab);

        PreparePlatformPositions();
    }

    /// <summary>
    /// Grid slots clip their skins to the scroll area, so their materials are refreshed only on
    /// frames where the scroll changed.
    /// </summary>
    private void Update()
    {
        if (availableScrollBehaviour.ScrollManager.IsScrollChanged)
        {
            foreach (HeroDataSlot slot in availableHeroes)
            {
                slot.UpdateSkinMaterial(availableScrollBehaviour.ScrollManager);
            }
        }
    }

    /// <summary>
    /// Restores each platform's saved position; BaseOnAccept later writes CurrentPosition back to
    /// the settings.
    /// </summary>
    private void PreparePlatformPositions()
    {
        for (int i = 0; i < platforms.Length; i++)
        {
            platforms[i].CurrentPosition = ArenaSettings.GetPlatformPosition(i);
        }
    }

    private void PrepareSelectedHeroes(GameObject sourcePrefab)
    {
        stackPanel.LockRefreshFromEvents = true;

        // Six team slots are built no matter how many platforms exist; any slot beyond the
        // platform count goes into the stack panel.
        for (int i = 0; i < 6; i++)
        {
            HeroDataSlot slot = ((GameObject)GameObject.Instantiate(sourcePrefab)).GetComponent<HeroDataSlot>();

            int? heroID = ArenaSettings.GetHeroInArenaTeam(i);
            Transform parent = null;

            if (i < platforms.Length)
            {
                // The slot is parented to entry GetPlatformPosition(i) + 1 of the platform's
                // positions; for example, a saved position of 0 uses positions[1].
                parent = platforms[i].positions[ArenaSettings.GetPlatformPosition(i) + 1].transform;
                platforms[i].heroSlot = slot;
            }
            else
            {
                parent = stackPanel.transform;
            }

            // An empty team entry gives a null hero, which leaves the slot blank.
            SetHeroOnHeroDataSlot(slot, heroID == null ? null : HeroManager.DictionaryOfHeroes[heroID.Value], parent, false, selHeroSlotScale);

            // Clicking the slot that is already selected empties it, returns its hero type to the
            // grid and keeps it selected; if it was already empty, it is deselected. Clicking a
            // different slot selects it, and if a grid hero was waiting, that hero is placed into
            // it.
            slot.button.OnClickMethod = delegate
            {
                if (selectedSlot != null)
                    GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);

                if (selectedSlot == slot)
                {
                    if (selectedSlot.Hero != null)
                    {
                        GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.MINIATURE);
                        ShowHeroInAvailable(selectedSlot.Hero.Id);
                        slot.SetHero(null);
                        slot.button.Enable();
                        wrapPanel.Refresh();
                    }
                    else
                    {
                        selectedSlot = null;
                    }
                }
                else
                {
                    selectedSlot = slot;
                    if (selectedAvailableHero != null)
                    {
                        GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject);

                        // The incoming hero's type is hidden before the replaced hero's type is
                        // shown again.
                        ShowHeroInAvailable(selectedAvailableHero.Hero.Id, false);
                        if (selectedSlot.Hero != null)
                        {
                            ShowHeroInAvailable(selectedSlot.Hero.Id);
                        }

                        slot.SetHero(selectedAvailableHero.Hero);
                        selectedAvailableHero = null;
                        wrapPanel.Refresh();
                    }

                    // The glow shows whether the selected slot holds a hero
                    // (COLLECTABLES_MINIATURE) or is empty (MINIATURE).
                    if (selectedSlot.Hero != null)
                    {
                        GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE);
                    }
                    else
                    {
                        GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.MINIATURE);
                    }
                }
            };

            selectedHeroes.Add(slot);
        }

        stackPanel.Refresh();
    }

    /// <summary>
    /// The selected team slot, or null. It stays selected after a grid hero is placed into it, so
    /// each further grid click replaces that hero.
    /// </summary>
    HeroDataSlot selectedSlot;
    private void PrepareAvailableHeroes(GameObject sourcePrefab)
    {
        wrapPanel.LockRefreshFromEvents = true;

        foreach (KeyValuePair<int, Hero> kp in HeroManager.DictionaryOfHeroes.OrderBy(h => h.Value.SortingValue))
        {
            // Skip Alpha heroes
            if (kp.Value.Id < 0) continue;

            // Create the slot hero
            HeroDataSlot slot = ((GameObject)GameObject.Instantiate(sourcePrefab)).GetComponent<HeroDataSlot>();
            SetHeroOnHeroDataSlot(slot, kp.Value, wrapPanel.transform, true, avHeroSlotScale);

            // On click
            slot.button.OnClickMethod = () =>
            {
                if (selectedAvailableHero != null || selectedAvailableHero == slot)
                    GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject);

                if (selectedSlot != null)
                {
                    GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);
                    GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE);

                    ShowHeroInAvailable(slot.Hero.Id, false);
                    if (selectedSlot.Hero != null)
                    {
                        ShowHeroInAvailable(selectedSlot.Hero.Id);
                    }

                    selectedSlot.SetHero(slot.Hero);
                    wrapPanel.Refresh();
                }
                else if (selectedAvailableHero != null && selectedAvailableHero == slot)
                {
                    selectedAvailableHero = null;
                }
                else
                {
                    selectedAvailableHero = slot;
                    GlowScript.CreateGlow(selectedAvailableHero.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                }
            };

            availableHeroes.Add(slot);
        }

        // Check availables
        foreach (var hds in availableHeroes)
        {
            if (ArenaSettings.ContainsHeroInArenaTeam(hds.Hero.Id))
            {
                ShowHeroInAvailable(hds.Hero.Id, false);
            }
        }

        wrapPanel.Refresh();
        // Starts the freshly built grid scrolled to its top.
        availableScrollBehaviour.ScrollManager.SetScrollToSoftLimitTop();
    }

    /// <summary>
    /// Shows or hides every grid slot whose hero shares the HeroType of the given id, not just that
    /// one hero. The id must be a key in DictionaryOfHeroes.
    /// </summary>
    private void ShowHeroInAvailable(int heroID, bool show = true)
    {
        var heroType = HeroManager.DictionaryOfHeroes[heroID].HeroType;

        foreach (var hds in availableHeroes)
        {
            if (hds.Hero.HeroType == heroType)
            {
                hds.gameObject.SetActive(show);
            }
        }
    }

    /// <summary>
    /// Prepares a slot for this window: it sits at the parent's origin, ignores its status markers,
    /// and gets Y clipping when scrollY is true, which is the case for grid slots inside the scroll
    /// area.
    /// </summary>
    private void SetHeroOnHeroDataSlot(HeroDataSlot slot, Hero hero, Transform parent, bool scrollY, Vector3 scale)
    {
        slot.IgnoreInvaderStatus = true;
        slot.IgnoreQuestStatus = true;
        slot.IgnoreDeadStatus = true;

        slot.transform.parent = parent;
        slot.transform.localPosition = StaticDefinition.Vector3Zero;
        slot.SetHero(hero);
        if (scrollY)
            slot.SetMaterialClipY();
        slot.transform.localScale = scale;
        slot.button.Enable();
    }

    /// <summary>
    /// Closing asks whether to save: accepting saves and then closes, cancelling closes without
    /// saving.
    /// </summary>
    public override void DefaultCloseAction()
    {
        NotSavedDialog(OnCloseAccept, base.DefaultCloseAction);
    }

    /// <summary>
    /// BackDefault is set even if the player then chooses to save; either way the previous window
    /// is opened.
    /// </summary>
    public void OnBackButton()
    {
        BackDefault = true;

        NotSavedDialog(delegate
        {
            BaseOnAccept();
            WindowManager.OpenPreviousWindow();
        },
        WindowManager.OpenPreviousWindow);
    }

    private void NotSavedDialog(SimpleDelegate onAccept, SimpleDelegate onCancel)
    {
        DialogWindow.AddTranslatedMessage("PartySelector.SavePrompt.Title", "PartySelector.SavePrompt.Body", onAccept, true, onCancel, null);
    }

    /// <summary>
    /// Destroys every team and grid slot, so the next show rebuilds them from the settings.
    /// </summary>
    public override void OnWindowClose()
    {
        foreach (HeroDataSlot slot in availableHeroes)
        {
            Destroy(slot.gameObject);
        }
        availableHeroes.Clear();

        foreach (HeroDataSlot slot in selectedHeroes)
        {
            Destroy(slot.gameObject);
        }
        selectedHeroes.Clear();

        ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
    }

    /// <summary>
    /// Rebuilds the team from scratch. Heroes are sorted with those on a platform first, then by
    /// higher level, then lower rarity, stars and id, and the first hero of each new type is taken
    /// until six are placed.
    /// </summary>
    void OnClickAuto()
    {
        ClearAllSlots();
        List<HeroType> supportSlotsTaken = new List<HeroType>();

        // Order by platform, level, rarity, stars and id and choose
        foreach (var hero in HeroManager.DictionaryOfHeroes.OrderByDescending(h => h.Value.IsOnPlatform).ThenByDescending(h => h.Value.Level).ThenBy(h => h.Value.Rarity).ThenBy(h => h.Value.Stars).ThenBy(h => h.Value.Id))
        {
            // No alpha heroes
            if (hero.Value.Id < 0 || supportSlotsTaken.Contains(hero.Value.HeroType)) continue;

            if (supportSlotsTaken.Count >= 6)
                break;

            supportSlotsTaken.Add(hero.Value.HeroType);
            // The nth accepted hero goes into team slot n-1. For example, the first goes into slot
            // 0 because Count is then 1; the break at six keeps the index inside the team slots.
            selectedHeroes[supportSlotsTaken.Count - 1].SetHero(hero.Value);
            ShowHeroInAvailable(hero.Value.Id, false);
        }

        wrapPanel.Refresh();
    }

    /// <summary>
    /// Drops both pending selections and their glows without changing any slot's hero.
    /// </summary>
    public void ClearSelectedSlots()
    {
        if (selectedSlot != null)
        {
            GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);
            selectedSlot = null;
        }

        if (selectedAvailableHero != null)
        {
            GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject);
            selectedAvailableHero = null;
        }
    }

    /// <summary>
    /// Empties every team slot and shows every grid slot again; the caller refreshes the wrap
    /// panel.
    /// </summary>
    private void ClearAllSlots()
    {
        ClearSelectedSlots();

        foreach (var selectedHero in selectedHeroes)
        {
            selectedHero.SetHero(null);
            selectedHero.button.Enable();
        }

        foreach (var availableHero in availableHeroes)
        {
            availableHero.gameObject.SetActive(true);
        }
    }

    void OnClickClear()
    {
        ClearAllSlots();
        wrapPanel.Refresh();
    }

    /// <summary>
    /// Leaves without saving anything.
    /// </summary>
    void OnClickCancel()
    {
        BackDefault = true;
        WindowManager.OpenPreviousWindow();
    }

    void OnClickAccept()
    {
        BaseOnAccept();
        WindowManager.OpenPreviousWindow();
    }

    void OnCloseAccept()
    {
        BaseOnAccept();
        base.DefaultCloseAction();
    }

    /// <summary>
    /// The grid slot chosen before any team slot was picked, or null.
    /// </summary>
    HeroDataSlot selectedAvailableHero;
    /// <summary>
    /// Writes every platform's position and, under each slot's index, that team slot's hero id
    /// (null if empty), then saves the settings once with SaveSettingsOnGS.
    /// </summary>
    private void BaseOnAccept()
    {
        for (int i = 0; i < platforms.Length; i++)
        {
            ArenaSettings.SetPlatformPosition(i, platforms[i].CurrentPosition);
        }

        HeroDataSlot slot;
        for (int i = 0; i < selectedHeroes.Count; i++)
        {
            slot = selectedHeroes[i];
            int? heroID = null;

            if (slot.Hero != null)
                heroID = slot.Hero.Id;

            ArenaSettings.AddHeroToArenaTeam(i, heroID);
        }

        ArenaSettings.SaveSettingsOnGS();
    }
}
