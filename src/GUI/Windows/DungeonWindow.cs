/*
 * Builds one horizontally scrolling tier button for each sprite in tiersGraphics and opens world
 * selection for the tier that is clicked. OnWindowManagerStart creates the tiers and sets the
 * scroll limits from their total width. Update moves the tiers whenever the scroll changes and
 * passes on the scroll manager's click permission. OnGameLoadCompleted records the highest
 * unlocked tier, which BeforeWindowIsShown uses to choose the starting scroll.
 */
using CatlikeCoding.TextBox;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonWindow : GenericWindow
{
    private const float SPACE_BETWEEN_ITEMS = 0.15f;

    public Sprite[] tiersGraphics; // changed in Inspector
    public List<HeroDungeonTier> tiers; // generated
    public TextBox description;
    public GameObject shaderClippingArea; //changed in Inspector

    private ScrollingManagerX scrollManagerX;
    private float itemWidth;

    private int highestUnlockedWorldID;

    public override void OnWindowManagerStart()
    {
        scrollManagerX = new ScrollingManagerX(shaderClippingArea, this.gameObject);

        tiers = new List<HeroDungeonTier>();

        description.SetText(Translate.Simple("HeroDungeonWindow.Description"));
        description.RenderText();

        GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/DungeonEntry");

        // Tiers are placed at a z 0.01 lower than the window's own.
        float no = this.gameObject.transform.position.z - 0.01f;

        // create tiers
        for (int i = 0; i < tiersGraphics.Length; i++)
        {
            string name = (i + 1).ToString();

            HeroDungeonTier tier = ((UnityEngine.Object.Instantiate(prefab) as GameObject)).GetComponent<HeroDungeonTier>();
            tier.transform.parent = this.transform;
            tier.transform.localPosition = StaticDefinition.Vector3Zero;
            tier.transform.position = new Vector3(0, scrollManagerX.GetShaderAreaY, no);
            tier.label.SetText("<clipX>" + Translate.Simple("HeroDungeonWindow.Tier" + name));

            int storedIterator = i;
            tier.buttonScript.OnClickMethod = new SimpleDelegate(() =>
            {
                // SelectedWorld must be set before OpenWindow, because the select window reads it
                // as it is shown; tier index 0 becomes world 1.
                ElementManager.Get<DungeonSelectWindow>("WindowType." + WindowType.DUNGEON_SELECT).SelectedWorld = storedIterator+1; //!ugh (1..n)
                WindowManager.OpenWindow(WindowType.DUNGEON_SELECT);
            });

            tier.icon.sprite = tiersGraphics[i];
            tiers.Add(tier);
        }

        float totalWidth = 0;

        if (tiers.Count > 0)
        {
            tiers[0].chain.SetActive(false); //this is an ugly hardcoded way!
            // One tier's world width: its box collider width times its x scale.
            itemWidth = ((BoxCollider2D)tiers[0].GetComponent<Collider2D>()).size.x * tiers[0].transform.localScale.x;
            // Three tiers of width 1 give 3 + 0.15 * 2 = 3.3.
            totalWidth = itemWidth * tiers.Count + SPACE_BETWEEN_ITEMS * (tiers.Count - 1);
        }

        // Example: with an area width of 4 at x 0, an item width of 1 and a total of 3.3, the left
        // limit is -3.3 + 2 + 0.5 = -0.8 and the right limit is -2 + 0.5 = -1.5.
        float softLimitLeft = -totalWidth + scrollManagerX.GetShaderAreaWidth / 2 + itemWidth / 2 + scrollManagerX.GetShaderAreaX;
        float softLimitRight = -scrollManagerX.GetShaderAreaWidth / 2 + itemWidth / 2 + scrollManagerX.GetShaderAreaX;

        if (totalWidth >= scrollManagerX.GetShaderAreaWidth)
        {
            scrollManagerX.SetSoftScrollLimitLeft = softLimitLeft;
        }
        else
        {
            // When all tiers fit, the left limit shifts by the unused width: in the example, -0.8
            // - 0.7 = -1.5, equal to the right limit, so the row cannot scroll.
            scrollManagerX.SetSoftScrollLimitLeft = softLimitLeft - (scrollManagerX.GetShaderAreaWidth - totalWidth);
        }

        scrollManagerX.SetSoftScrollLimitRight = softLimitRight;

        // Starting at the right limit puts the first tier's left edge at the clipping area's left
        // edge.
        scrollManagerX.SetScrollToSoftLimitRight();
    }

    void Update()
    {
        if (scrollManagerX.IsScrollChanged)
        {
            for (int i = 0; i < tiers.Count; i++)
            {
                // Each tier is laid out from the scroll offset, one item width plus the gap apart.
                tiers[i].transform.localPosition = new Vector3(scrollManagerX.Scroll + i * (itemWidth + SPACE_BETWEEN_ITEMS), tiers[i].transform.localPosition.y, tiers[i].transform.localPosition.z);
            }
        }

        if (scrollManagerX.IsClickBanChanged)
        {
            foreach (HeroDungeonTier tier in tiers)
                tier.buttonScript.SetClickAllowed = scrollManagerX.IsClickAllowed;
        }
    }

    public override void OnGameLoadCompleted()
    {
        for (int i = 0; i < tiers.Count; i++)
        {
            // Keeps the last index that unlocks, which is not the count of unlocked tiers, and
            // stays 0 when none unlock.
            if (tiers[i].UpdateWorldLock(i))
                highestUnlockedWorldID = i;
        }
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("HeroDungeonWindow.Title");
        EntryLimiter.Show("HERO_DUNGEON");

        // Each clipping material gets the current area properties, so clipped sprites and text are
        // cut at the area's edges.
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X);

        // scroll to higherst world unlocked show all unlocked worlds
        float scrollToWorld = Mathf.Clamp01(1f - ((float) highestUnlockedWorldID / (tiers.Count - 3f)));
        float leftScroll = Mathf.Min(scrollManagerX.GetSoftScrollLimitLeft, scrollManagerX.GetSoftScrollLimitRight);
        float rightScroll = Mathf.Max(scrollManagerX.GetSoftScrollLimitLeft, scrollManagerX.GetSoftScrollLimitRight);

        float finalScroll = ((rightScroll - leftScroll) * scrollToWorld) + leftScroll;
        scrollManagerX.Scroll = finalScroll;
    }

    public override void OnWindowClose()
    {
        EntryLimiter.Hide();
    }
}
