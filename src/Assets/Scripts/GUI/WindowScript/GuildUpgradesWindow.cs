/*
 * Builds a Unity window that lays out one item per guild upgrade type in a two-column scrolling
 * grid and shows fill bars for the guild's primary and secondary storage. OnWindowManagerStart
 * creates the item list and the scroll manager, and OnGameLoadCompleted fills that list and
 * derives the scroll limits, so it relies on the start hook having run first. Showing the window
 * hides the grid and requests upgrade data. The public Refresh repositions and refreshes the
 * items, reveals the grid and recomputes the storage bars. Update re-places items whenever the
 * scroll changes and passes click bans on to them.
 */
using CatlikeCoding.TextBox;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildUpgradesWindow : GenericWindow
{
    /// <summary>
    /// Every item is moved left by this amount, and odd-indexed items are then moved right by 5.6,
    /// so the columns sit at x = -2.8 and x = 2.8.
    /// </summary>
    private const float SPACE_BETWEEN_ITEMS_X = 2.8f;
    /// <summary>
    /// Added once between consecutive rows, both in the total-height sum and in the scroll
    /// placement; the negative value pulls the rows slightly together.
    /// </summary>
    private const float SPACE_BETWEEN_ITEMS_Y = -0.15f;
    private List<GuildUpgradeItemScript> guildUpgradesItems;
    public GameObject shaderClippingArea;
    public GameObject upgradesList;
    private ScrollingManagerY scrollManagerY;
    private float anyItemHeight;
    private float totalItemHeight;
    public static int MyDonations = 0;
    public ProgressBarShaderScript bankP;
    public ProgressBarShaderScript bankS;
    public TextBoxWidthScript bankPVal;
    public TextBoxWidthScript bankSVal;
    public TextBoxWidthScript bankTitle;
    public TextBox maxP;
    public TextBox maxS;
    public ButtonScript infoButton;

    public override void OnWindowManagerStart()
    {
        this.guildUpgradesItems = new List<GuildUpgradeItemScript>();
        this.scrollManagerY = new ScrollingManagerY(this.shaderClippingArea, this.upgradesList);
        bankP.Percent = 0;
        bankS.Percent = 0;
        bankPVal.SetText("0");
        bankSVal.SetText("0");
        maxP.SetText(Translate.Simple("Info.Max") + ": 0");
        maxP.RenderText();
        maxS.SetText(Translate.Simple("Info.Max") + ": 0");
        maxS.RenderText();
        bankTitle.SetText(Translate.Simple("GuildUpgradesWindow.Storages"));

        // Queues the four storage help texts as speech bubbles in order, with the helper shown
        // before them and hidden after.
        infoButton.OnClickMethod = delegate
        {
            SpeechBubble.AllowSkip();
            SpeechBubble.ShowHelper(null, false);
            SpeechBubble.AddBubble(Translate.Simple("GuildStorage.Info1"));
            SpeechBubble.AddBubble(Translate.Simple("GuildStorage.Info2"));
            SpeechBubble.AddBubble(Translate.Simple("GuildStorage.Info3"));
            SpeechBubble.AddBubble(Translate.Simple("GuildStorage.Info4"));
            SpeechBubble.HideHelper();
        };
    }

    public override void OnGameLoadCompleted()
    {
        GameObject prefabUpgradeItem = Resources.Load<GameObject>("GUI/Prefabs/GuildUpgradeItem");

        int iterator = 0;
        // Enum order decides grid order: an even index goes to the left column and an odd index to
        // the right.
        foreach (GuildUpgradeConfig.GUILD_UPGRADE gu in Enum.GetValues(typeof(GuildUpgradeConfig.GUILD_UPGRADE)))
        {
            GuildUpgradeItemScript guis = (Instantiate(prefabUpgradeItem) as GameObject).GetComponent<GuildUpgradeItemScript>();
            this.guildUpgradesItems.Add(guis);
            guis.transform.parent = this.upgradesList.transform;
            // The item starts at the origin, so the x computed below reduces to -2.8 or 2.8; y
            // stays 0 here and is set later by DisablerActiveDelegate.
            guis.transform.localPosition = Vector3.zero;
            guis.transform.localScale = Vector3.one;
            guis.upgradeType = gu;

            guis.transform.localPosition = new Vector3
            (
                this.guildUpgradesItems[iterator].transform.localPosition.x - SPACE_BETWEEN_ITEMS_X + ((iterator % 2 == 0) ? 0.0f : (4 + 1.6f)),
                this.guildUpgradesItems[iterator].transform.localPosition.y,
                0
            );
            ++iterator;
        }

        // Stores the first item's donate-button position in a static field that the item script
        // shares.
        GuildUpgradeItemScript.pos = guildUpgradesItems[0].donateButton.transform.localPosition;
        if (this.guildUpgradesItems.Count > 0)
        {
            this.anyItemHeight = this.guildUpgradesItems[0].background.bounds.size.y;
            // Rows = ceil(count / 2); for 5 items of height h this gives 3h + (-0.15 * 2) = 3h -
            // 0.3.
            this.totalItemHeight = this.anyItemHeight * Mathf.CeilToInt(this.guildUpgradesItems.Count / 2f) + SPACE_BETWEEN_ITEMS_Y * (Mathf.CeilToInt(this.guildUpgradesItems.Count / 2f) - 1);
        }

        else
        {
            this.anyItemHeight = 0;
            this.totalItemHeight = 0;
        }

        // Because total is at least the clip height, the bottom limit below can never be less than
        // the top limit, so content that fits leaves no scroll range.
        if (this.totalItemHeight < this.scrollManagerY.GetShaderAreaHeight)
        {
            this.totalItemHeight = this.scrollManagerY.GetShaderAreaHeight;
        }

        // Top limit minus bottom limit equals H - total, so the two limits match when total equals
        // the clip height H.
        this.scrollManagerY.SetSoftScrollLimitTop = (this.scrollManagerY.GetShaderAreaHeight / 2) - this.anyItemHeight / 2 + this.scrollManagerY.GetShaderAreaY;
        this.scrollManagerY.SetSoftScrollLimitBot = (-this.scrollManagerY.GetShaderAreaHeight / 2) + this.totalItemHeight - this.anyItemHeight / 2 + this.scrollManagerY.GetShaderAreaY;

        this.scrollManagerY.SetScrollToSoftLimitTop();
        this.RefreshScroll();
    }

    public override void BeforeWindowIsShown()
    {
        this.Title = Translate.Simple("GuildWindow.Title");
        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(true);
        this.scrollManagerY.SetScrollToSoftLimitTop();
        // The grid stays hidden until Refresh reactivates it.
        this.upgradesList.SetActive(false);

        GS_Events.RequestEvent(GS_Events.GuildGetUpgrades);

        // Pushes the current clip bounds into every clipping material type the items may use.
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
        this.scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);

        ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Init(this.transform);
    }

    public override void OnWindowClose()
    {
        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(false);
    }

    void Update()
    {
        if (this.scrollManagerY.IsScrollChanged)
        {
            RefreshScroll();
        }

        // While the scroll manager bans clicks, for example during a drag, every item receives the
        // same permission.
        if (this.scrollManagerY.IsClickBanChanged)
        {
            foreach (GuildUpgradeItemScript buttons in this.guildUpgradesItems)
            {
                buttons.IsClickAllowed = this.scrollManagerY.IsClickAllowed;
            }
        }
    }


    private void RefreshScroll()
    {
        // Hands the items, item height and row gap to SpecialMath.OffscreenDisablerY, together
        // with two callbacks: DisablerPositionDelegate computes each item's y, and
        // DisablerActiveDelegate applies it.
        SpecialMath.OffscreenDisablerY<GuildUpgradeItemScript>(this.guildUpgradesItems, this.scrollManagerY, this.anyItemHeight, SPACE_BETWEEN_ITEMS_Y, this.DisablerActiveDelegate, this.DisablerPositionDelegate);
    }

    private bool DisablerActiveDelegate(GuildUpgradeItemScript obj, float axisPos)
    {
        // Keeps the column x set at load time and changes only y, then updates the item's clip
        // values so it is cut at the area edges.
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, axisPos, 0);
        obj.SetShaderProperties(this.scrollManagerY.GetTopShaderValue, this.scrollManagerY.GetBotShaderValue);
        return true;
    }

    private float DisablerPositionDelegate(int count, int iterator, float scrollValue, float sumDist)
    {
        // Integer division puts items 0 and 1 on the same row; for example, item 3 lands on row 1
        // at scrollValue - sumDist.
        return scrollValue - (iterator / 2) * sumDist;
    }


    /// <summary>
    /// Only the first item with a matching type is updated; if no item matches, nothing changes.
    /// </summary>
    public void SetDonatedValue(GuildUpgradeConfig.GUILD_UPGRADE type, long donated)
    {
        foreach (GuildUpgradeItemScript gui in this.guildUpgradesItems)
        {
            if (gui.upgradeType == type)
            {
                gui.donatedValue = donated;
                break;
            }
        }
    }

    public void Refresh()
    {
        this.RefreshScroll();

        foreach (GuildUpgradeItemScript gui in this.guildUpgradesItems)
        {
            gui.Refresh();
        }

        this.upgradesList.SetActive(true);

        bankPVal.SetText(SpecialMath.FormatNumber(GameData.GetGuildPrimary()));
        bankSVal.SetText(SpecialMath.FormatNumber(GameData.GetGuildSecondary()));

        // Capacity is taken from the bank upgrade's entry at the player's current level, with a
        // negative level read as entry 0.
        int valueMaxP = (int)GuildUpgradeConfig.Load(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_P).upgrades[Mathf.Max(0, GameData.Player.GetGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_P))].value;
        int valueMaxS = (int)GuildUpgradeConfig.Load(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_S).upgrades[Mathf.Max(0, GameData.Player.GetGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_S))].value;

        // A zero capacity is special-cased to avoid dividing by zero; otherwise, for example, 500
        // stored of 2000 gives 0.25, and the value is not clamped above 1.
        if (valueMaxP == 0)
            bankP.Percent = 0;
        else
            bankP.Percent = GameData.GetGuildPrimary() / (float)valueMaxP;

        if (valueMaxS == 0)
            bankS.Percent = 0;
        else
            bankS.Percent = GameData.GetGuildSecondary() / (float)valueMaxS;

        // These TextBox fields need RenderText after SetText before the new value is drawn.
        maxP.SetText(Translate.Simple("Info.Max") + ": " + SpecialMath.FormatNumber(valueMaxP));
        maxS.SetText(Translate.Simple("Info.Max") + ": " + SpecialMath.FormatNumber(valueMaxS));
        maxP.RenderText();
        maxS.RenderText();
    }
}
