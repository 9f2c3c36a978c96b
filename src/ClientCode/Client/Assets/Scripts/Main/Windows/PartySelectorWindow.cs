/*
 * Lets the player edit a ten-entry party of hero IDs. BeforeWindowIsShown copies the caller's
 * array into a compacted working array of Hero references, shown in ten party slots. It also
 * rebuilds a scrolling list of every hero with a non-negative Id and hides those already in the
 * party. Clicking a list entry appends that hero to the party and hides the entry; clicking a
 * party slot removes its hero, shifts later heroes left and shows the list entry again. Only
 * accepting writes the working array back into the caller's array, and then it invokes the accept
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PartySelectorWindow : GenericWindow
{
    private const int SELECTOR_SLOTS = 10;

    public ButtonScript autoButton;
    public ButtonScript clearButton;
    public ButtonScript cancelButton;
    public ButtonScript acceptButton;

    public Transform[] slotPositions;

    public GUIStackPanel stackPanel;
    public GUIScrollBehaviour scrollBehaviour;

    /// <summary>
    /// The caller's array, overwritten in place only when the selection is accepted.
    /// </summary>
    private int?[] sourceArray;
    /// <summary>
    /// Working party: entries below clonedArrayFreeID are filled and the rest are null, so filled
    /// entries stay packed at the front.
    /// </summary>
    private Hero[] clonedArray;

    private HeroDataSlot[] slotPrefabs;
    private GameObject sourcePrefab;

    private List<HeroDataSlot> selectableDataSlots;

    /// <summary>
    /// Count of filled party entries, which is also the index the next added hero is written to.
    /// </summary>
    private int clonedArrayFreeID;

    private SimpleDelegate onAccept;
    
    public override void OnWindowManagerStart()
    {
        autoButton.OnClickMethod = OnClickAuto;
        clearButton.OnClickMethod = OnClickClear;
        cancelButton.OnClickMethod = OnClickCancel;
        acceptButton.OnClickMethod = OnClickAccept;

        clonedArray = new Hero[SELECTOR_SLOTS];
        clonedArrayFreeID = 0;

        slotPrefabs = new HeroDataSlot[SELECTOR_SLOTS];
        sourcePrefab = (GameObject)ResourceManager.Load("GUI/Prefabs/HeroDataSlot");

        // Replaces each placeholder in slotPositions with a live slot at the same parent and local
        // position, so slotPositions needs at least ten entries.
        for (int i = 0; i < SELECTOR_SLOTS; i++)
        {
            slotPrefabs[i] = ((GameObject)MonoBehaviour.Instantiate(sourcePrefab)).GetComponent<HeroDataSlot>();
            slotPrefabs[i].IgnoreInvaderStatus = true;
            slotPrefabs[i].IgnoreQuestStatus = true;
            slotPrefabs[i].transform.parent = slotPositions[i].parent;
            slotPrefabs[i].transform.localPosition = slotPositions[i].localPosition;
            Destroy(slotPositions[i].gameObject);

            slotPrefabs[i].SetCallback(i, OnPartySlotClick);
        }

        selectableDataSlots = new List<HeroDataSlot>();
    }

    public void BeforeWindowIsShown(int?[] arrayToModify, SimpleDelegate onAccept, string windowTitle)
    {
        if (arrayToModify.Length != SELECTOR_SLOTS)
            throw new UnityException("Selector requires exactly " + SELECTOR_SLOTS + " slots array.");

        ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);

        if (String.IsNullOrEmpty(windowTitle))
            Title = Translate.Simple("PartySelector.DefaultTitle");
        else
            Title = windowTitle;

        this.onAccept = onAccept;

        sourceArray = arrayToModify;
        clonedArrayFreeID = 0;

        // Compacts valid entries to the front and drops null, negative or unknown IDs; for
        // example, source [5, null, 7, …] becomes [hero5, hero7, null, …] with clonedArrayFreeID
        // 2.
        for (int i = 0; i < SELECTOR_SLOTS; i++)
        {
            clonedArray[clonedArrayFreeID] = (sourceArray[i] != null && sourceArray[i].Value >= 0 && HeroManager.DictionaryOfHeroes.ContainsKey(sourceArray[i].Value)) ? HeroManager.DictionaryOfHeroes[sourceArray[i].Value] : null;
            slotPrefabs[clonedArrayFreeID].SetHero(clonedArray[clonedArrayFreeID]);

            if (clonedArray[clonedArrayFreeID] != null)
                clonedArrayFreeID += 1;
        }

        // Clears stale heroes left in the tail from a previous showing.
        for (int i = clonedArrayFreeID; i < SELECTOR_SLOTS; i++)
        {
            clonedArray[i] = null;
            slotPrefabs[i].SetHero(null);
        }

        // Suppresses event-driven refreshes while slots are destroyed and rebuilt; a single
        // refresh follows once the list is complete.
        stackPanel.LockRefreshFromEvents = true;

        // Clear selector object panel
        foreach (var slot in selectableDataSlots)
            Destroy(slot.gameObject);

        selectableDataSlots.Clear();

        // Generate new one
        int uniqueCounter = 0;

        var storageSortedByUpgrade = HeroManager.DictionaryOfHeroes.OrderBy(h => h.Value.SortingValue);
        foreach (var entry in storageSortedByUpgrade)
        {
            if (entry.Value.Id < 0)
                continue;

            HeroDataSlot slot = ((GameObject)MonoBehaviour.Instantiate(sourcePrefab)).GetComponent<HeroDataSlot>();
            slot.IgnoreInvaderStatus = true;
            slot.IgnoreQuestStatus = true;
            slot.transform.SetParent(stackPanel.transform, false);
            slot.SetMaterialClipX();
            slot.SetHero(entry.Value);
            slot.SetCallback(uniqueCounter++, OnSelectableSlotClick);
            selectableDataSlots.Add(slot);

            // Check if index is already in table - enable slot if not, disable if yes
            for (int j = 0; j < clonedArrayFreeID; j++)
            {
                if (clonedArray[j] == entry.Value)
                {
                    slot.gameObject.SetActive(false);
                    break;
                }
            }
        }

        stackPanel.LockRefreshFromEvents = false;
        RefreshStackPanel(0);

        scrollBehaviour.ScrollManager.SetScrollToSoftLimitLeft();
    }

    private void Update()
    {
        // Re-skins list slots only on frames where the scroll changed, keeping their clipped
        // material in step with the scroll position.
        if (scrollBehaviour.ScrollManager.IsScrollChanged)
        {
            foreach (var slot in selectableDataSlots)
                slot.UpdateSkinMaterial(scrollBehaviour.ScrollManager);
        }
    }

    public override void DefaultCloseAction()
    {
        // Asks whether to save; accepting runs OnCloseAccept, and declining closes without writing
        // back.
        DialogWindow.AddTranslatedMessage("PartySelector.SavePrompt.Title", "PartySelector.SavePrompt.Body", OnCloseAccept, true, base.DefaultCloseAction);
    }

    public override void OnWindowClose()
    {
        ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
    }

    private void OnClickAuto()
    {
        OnClickClear();

        int totalAddedHeroes = 0;
        // Takes heroes in SortingValue order, skipping negative Ids and heroes that are
        // respawning, questing or the current invader, until all ten slots are filled.
        var storageSortedByUpgrade = HeroManager.DictionaryOfHeroes.OrderBy(h => h.Value.SortingValue);
        foreach (var entry in storageSortedByUpgrade)
        {
            if (entry.Value.Id >= 0 && !entry.Value.IsRespawning && !QuestManager.IsHeroQuesting(entry.Key) && entry.Value != InvadersManager.Instance.InvaderHero)
            {
                clonedArray[clonedArrayFreeID] = entry.Value;
                slotPrefabs[clonedArrayFreeID].SetHero(entry.Value);

                for (int i = 0; i < selectableDataSlots.Count; i++)
                {
                    if (selectableDataSlots[i].Hero == entry.Value)
                    {
                        selectableDataSlots[i].gameObject.SetActive(false);
                        // Counts hidden list entries as a negative number, so the refresh below
                        // shifts the scroll left by half a slot pitch for each hidden entry.
                        totalAddedHeroes -= 1;
                        break;
                    }
                }

                clonedArrayFreeID++;

                if (clonedArrayFreeID == SELECTOR_SLOTS)
                    break;
            }
        }

        RefreshStackPanel(totalAddedHeroes);
    }

    private void OnClickClear()
    {
        // Walks from the last filled slot back to the first, so each removal takes the tail entry;
        // for example, with 3 filled, slots 2, 1 and 0 are removed and clonedArrayFreeID goes 2,
        // 1, 0.
        for (int i = clonedArrayFreeID - 1; i >= 0; --i)
        {
            OnPartySlotClick(slotPrefabs[i]);
        }
    }

    private void OnClickCancel()
    {
        // Clearing leaves sourceArray untouched, so the caller keeps its original party.
        OnClickClear();
        WindowManager.OpenPreviousWindow();
    }

    private void OnClickAccept()
    {
        BaseOnAccept();
        WindowManager.OpenPreviousWindow();
    }

    private void OnCloseAccept()
    {
        BaseOnAccept();
        // Calls the base close directly, because this class's own DefaultCloseAction would show
        // the save prompt again.
        base.DefaultCloseAction();
    }

    private void BaseOnAccept()
    {
        // The write-back must happen before OnClickClear, which empties clonedArray.
        for (int i = 0; i < SELECTOR_SLOTS; i++)
        {
            sourceArray[i] = clonedArray[i] != null ? (int?)clonedArray[i].Id : null;
        }

        OnClickClear();

        if (onAccept != null)
            onAccept();
    }

    private void OnPartySlotClick(HeroDataSlot caller)
    {
        // A click on an empty trailing slot does nothing.
        if (caller.UniqueID >= clonedArrayFreeID)
            return;

        // remove old
        Hero oldHero = caller.Hero;

        // Move rest of array
        for (int i = caller.UniqueID; i < SELECTOR_SLOTS - 1; i++)
        {
            clonedArray[i] = clonedArray[i + 1];
            slotPrefabs[i].SetHero(clonedArray[i]);
        }

        // Clear last slot
        clonedArray[SELECTOR_SLOTS - 1] = null;
        slotPrefabs[SELECTOR_SLOTS - 1].SetHero(null);

        clonedArrayFreeID -= 1;
        if (clonedArrayFreeID < 0)
            clonedArrayFreeID = 0;

        // find old in selector array and enable it
        foreach (var slot in selectableDataSlots)
        {
            if (slot.Hero == oldHero)
            {
                slot.gameObject.SetActive(true);
                break;
            }
        }

        // One list entry reappears, so the scroll moves right by half a slot pitch.
        RefreshStackPanel(1);
    }

    private void OnSelectableSlotClick(HeroDataSlot caller)
    {
        // When all ten slots are full, the click is ignored and the list entry stays visible.
        if (clonedArrayFreeID < SELECTOR_SLOTS)
        {
            clonedArray[clonedArrayFreeID] = caller.Hero;
            slotPrefabs[clonedArrayFreeID].SetHero(caller.Hero);
            clonedArrayFreeID += 1;

            caller.gameObject.SetActive(false); // disable after adding to selection

            // Refresh stack panel with scrolling
            RefreshStackPanel(-1);
        }
    }

    private void RefreshStackPanel(int activateCount)
    {
        Vector2 oldScroll = scrollBehaviour.ScrollManager.Scroll;

        stackPanel.Refresh();

        // Scroll panel to prev pos +- object size
        float margin = (stackPanel.ElementSize.ElementSize.x + stackPanel.SpaceBetweenElements.x) * activateCount / 2.0f;
        // The result is clamped to the soft scroll limits so the shift cannot scroll past either
        // end.
        oldScroll.x = Mathf.Clamp(oldScroll.x + margin, scrollBehaviour.ScrollManager.SoftScrollLimit.Left, scrollBehaviour.ScrollManager.SoftScrollLimit.Right);

        scrollBehaviour.ScrollManager.Scroll = oldScroll;
    }
}
