/*
 * Drives one row of the guild upgrades list for a single upgrade type. The row shows the level,
 * the current and next value, and progress toward the next level's cost. Donate spends the
 * player's own resource, while Transfer spends the guild's stock; the upgrade config's costType
 * decides between primary and secondary. Both buttons open a slider dialog capped at the smaller
 * of the resource available and the amount still needed. Update rewrites that dialog every frame.
 * Refresh needs the static pos to be assigned and reads donatedValue, which this class never
 * writes.
 */
using UnityEngine;

public class GuildUpgradeItemScript : MonoBehaviour
{
    //Settings
    public SpriteRenderer background;
    public TextBoxWidthScript level;
    public TextBoxWidthScript description;
    public TextBoxWidthScript progressInfo;
    public TextBoxWidthScript donateLabel;
    public TextBoxWidthScript current;
    public TextBoxWidthScript next;
    public TextBoxWidthScript transferLabel;
    public ProgressBarShaderScript progressBar;
    public ButtonScript donateButton;
    public ButtonScript transferButton;
    public ButtonScript infoButton;
    public GuildUpgradeConfig.GUILD_UPGRADE upgradeType;
    [HideInInspector]
    public long donatedValue;
    public Sprite foodBar;
    public Sprite goldBar;
    private ulong myMessageID;
    /// <summary>
    /// Set by whichever button was clicked last and read later by GetMax, Update and the dialog's
    /// confirm callback, so it decides whether the dialog is a donation or a transfer.
    /// </summary>
    private bool usePlayerResources = true;
    /// <summary>
    /// Set by Refresh on the final level; IsClickAllowed uses it to keep both spending buttons
    /// unclickable.
    /// </summary>
    private bool isMax;
    /// <summary>
    /// Shared by all rows. Refresh reads pos.Value, so it must be set before the first Refresh.
    /// </summary>
    public static Vector3? pos;

    void Start()
    {
        this.donateLabel.SetText("<clipY>" + Translate.Simple("GuildUpgradesWindow.Donate"));
        this.transferLabel.SetText("<clipY>" + Translate.Simple("GuildUpgradesWindow.Transfer"));

        donateButton.OnClickMethod = delegate
        {
            usePlayerResources = true;
            int totalValue = GetResourceToUse(usePlayerResources);
            // With nothing to spend, an info message replaces the slider dialog.
            if (totalValue == 0)
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.GuildDonateNoResourceTitle"),
                    Translate.Var("Dialog.GuildDonateNoResourceBody", GetIcon()));
            }
            else
            {
                // Example: the player holds 5,000, the next cost is 12,000 and 9,000 is already
                // donated. Needed is 3,000, so the slider spans 1 to 3,000 and starts at 3,000.
                int maxValue = (int)GetMax();
                myMessageID = DialogWindow.AddMessage(Translate.Simple("Dialog.GuildDonateTitle"),
                    Translate.Var("Dialog.GuildDonateBody", "0" + GetIcon()),
                    () => Donate(DialogWindow.GetLastKnownSliderValue, usePlayerResources), true, null,
                    new DialogSliderConfig
                    {
                        minValue = 1,
                        maxValue = maxValue,
                        initialValue = maxValue
                    });
            }
        };

        transferButton.OnClickMethod = delegate
        {
            usePlayerResources = false;
            int totalValue = GetResourceToUse(false);
            if (totalValue == 0)
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.GuildTransferNoGuildResourceTitle"),
                    Translate.Var("Dialog.GuildTransferNoGuildResourceBody", GetIcon()));
            }
            else
            {
                int maxValue = (int)GetMax();
            myMessageID = DialogWindow.AddMessage(Translate.Simple("Dialog.GuildTransferTitle"),
                    Translate.Var("Dialog.GuildTransferBody", "0" + GetIcon()),
                    () => Donate(DialogWindow.GetLastKnownSliderValue, usePlayerResources), true, null,
                    new DialogSliderConfig
                    {
                        minValue = 1,
                        maxValue = maxValue,
                        initialValue = maxValue
                    });
            }
        };

        GuildUpgradeConfig upgrade = GuildUpgradeConfig.Load(upgradeType);
        // Other cost types keep the prefab's bar sprite.
        switch (upgrade.costType)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                this.progressBar.foreground.GetComponent<SpriteRenderer>().sprite = this.goldBar;
                break;
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                this.progressBar.foreground.GetComponent<SpriteRenderer>().sprite = this.foodBar;
                break;
        }

        infoButton.OnClickMethod = delegate
        {
            SpeechBubble.AllowSkip();
            SpeechBubble.ShowHelper(null, false);
            // The help text key is built from the enum name.
            SpeechBubble.AddBubble(Translate.Simple("GuildBonus." + upgradeType.ToString() + ".Info"));
            SpeechBubble.HideHelper();
        };
    }

    private void Donate(int value, bool usePlayerResources)
    {
        GuildUpgradeConfig upgrade = GuildUpgradeConfig.Load(upgradeType);
        // The resource is deducted locally before the server request. For any other cost type,
        // nothing is deducted.
        switch (upgrade.costType)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                if (usePlayerResources)
                    GameData.SpendPrimary(value);
                else
                    GameData.SetGuildPrimary(GameData.GetGuildPrimary() - value);
                break;
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                if (usePlayerResources)
                    GameData.SpendSecondary(value);
                else
                    GameData.SetGuildSecondary(GameData.GetGuildSecondary() - value);
                break;
        }

        // A non-positive amount sends no request and leaves the donation counter unchanged.
        if (value > 0)
        {
            int gpCounter = 0;
            if (usePlayerResources)
            {
                // gpCounter sends the count from before this donation, and MyDonations keeps only
                // the remainder below DonationToGP. Example: DonationToGP 1000, MyDonations 700,
                // donating 500 gives gpCounter 700 and MyDonations 200. Transfers send 0 and leave
                // the counter alone.
                gpCounter = GuildUpgradesWindow.MyDonations;
                GuildUpgradesWindow.MyDonations = (GuildUpgradesWindow.MyDonations + value) % GuildWindow.DonationToGP;
            }

            // The request carries a newly created global lock whose minimalTime is 0.
            LockItem lockItem = GlobalLock.Create();
            lockItem.minimalTime = 0;

            // The third argument marks the source: 0 for the player's own resources, 1 for a guild
            // transfer.
            GS_Events.RequestEvent(GS_Events.GuildUpgradeDonate, upgradeType, value, usePlayerResources ? 0 : 1, gpCounter, lockItem);
        }
    }

    private string GetIcon()
    {
        GuildUpgradeConfig upgrade = GuildUpgradeConfig.Load(upgradeType);
        switch (upgrade.costType)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                return "<symbolsy>P</>";
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                return "<symbolsy>S</>";
            default:
                Debug.LogError("Unknown cost type");
                return string.Empty;
        }
    }

    public void Refresh()
    {
        int level = GameData.Player.GetGuildUpgradesLevels(upgradeType);
        // A level of -1 leaves the whole row untouched.
        if (level != -1)
        {
            var config = GuildUpgradeConfig.Load(upgradeType);

            this.description.SetText("<clipY>" + Translate.Simple("GuildUpgrades." + upgradeType.ToString() + ".Desc"));
            string toInsert;
            // Picks the unit suffix shown after the current and next values: percent, a resource
            // icon or nothing.
            switch (upgradeType)
            {
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_EXP:
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY:
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY:
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_DEFENSE:
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR:
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR:
                    toInsert = "%";
                    break;
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_P:
                    toInsert = "<symbolsy>P</>";
                    break;
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_BANK_S:
                    toInsert = "<symbolsy>S</>";
                    break;
                case GuildUpgradeConfig.GUILD_UPGRADE.GUILD_REWARD:
                    toInsert = "<symbolsy>C</>";
                    break;
                default:
                    toInsert = string.Empty;
                    break;
            }

            // There is a next level only while level is below the last index. With 5 entries,
            // level 3 targets entry 4, and level 4 is max.
            if (level < config.upgrades.Count - 1)
            {
                // Example: 9,000 donated toward a cost of 12,000 gives 0.75.
                this.progressBar.Percent = (float)this.donatedValue / config.upgrades[level + 1].cost;
                this.progressInfo.SetText("<clipY>" + SpecialMath.FormatNumber(this.donatedValue) + "/" + SpecialMath.FormatNumber(config.upgrades[level + 1].cost) + "</>" + GetIcon());

                float value = config.upgrades[level + 1].value;
                // Whole values go through FormatNumber as ints; fractional ones print raw, so 10
                // shows formatted and 2.5 shows as "2.5".
                this.next.SetText("<brownClipY>" + Translate.Simple("GuildUpgradesWindow.Next") + ":</><clipY> " + ((value % 1 == 0) ? SpecialMath.FormatNumber((int)value) : value.ToString()) + toInsert);
                this.donateButton.Enable();
                this.transferButton.Enable();
                isMax = false;
            }
            else
            {
                this.progressBar.Percent = 1;
                this.progressInfo.SetText("<clipY>" + Translate.Simple("Max"));
                this.next.SetText(string.Empty);

                this.donateButton.Disable(Color.white);
                // Swaps in the desaturated clipping material so the disabled button looks gray.
                this.donateButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);

                this.transferButton.Disable(Color.white);
                this.transferButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);

                // At max the next line is blank, so the current line moves up to sit near where it
                // was.
                this.current.transform.localPosition = new Vector3(0, this.next.transform.localPosition.y + 0.2f, this.current.transform.localPosition.z);
                isMax = true;
            }

            this.level.SetText("<clipY>" + Translate.Simple("GuildUpgradesWindow.Level") + level);

            float val = config.upgrades[level].value;
            this.current.SetText("<brownClipY>" + Translate.Simple("GuildUpgradesWindow.Current") + ":</><clipY> " + ((val % 1 == 0) ? SpecialMath.FormatNumber((int)val) : val.ToString()) + toInsert);

            // Leaders and officers see Donate and Transfer side by side at x -1.1 and 1; everyone
            // else sees Donate alone at pos.
            if (GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER)
            {
                this.transferButton.gameObject.SetActive(true);

                this.donateButton.transform.localPosition = new Vector3(-1.1f, pos.Value.y, pos.Value.z);
                this.transferButton.transform.localPosition = new Vector3(1f, pos.Value.y, pos.Value.z);
            }
            else
            {
                this.transferButton.gameObject.SetActive(false);

                this.donateButton.transform.localPosition = pos.Value;
            }

        }
    }

    public void SetShaderProperties(float top, float bottom)
    {
        this.progressBar.SetVerticalShaderProperties(top, bottom);
    }

    private int GetResourceToUse(bool playerRes)
    {
        var upgrade = GuildUpgradeConfig.Load(upgradeType);
        int totalValue = 0;

        switch (upgrade.costType)
        {
            case Building.COST_TYPE.PRIMARY_RESOURCE:
                totalValue = playerRes ? GameData.Player.Primary : GameData.GetGuildPrimary();
                break;
            case Building.COST_TYPE.SECONDARY_RESOURCE:
                totalValue = playerRes ? GameData.Player.Secondary : GameData.GetGuildSecondary();
                break;
        }

        return totalValue;
    }

    private long GetNeededValue()
    {
        var upgrade = GuildUpgradeConfig.Load(upgradeType);
        // Cost of the next level minus what has already been donated toward it.
        long neededValue = upgrade.upgrades[GameData.Player.GetGuildUpgradesLevels(upgradeType) + 1].cost - donatedValue;
        return neededValue;
    }

    private long GetMax()
    {
        int resourceToUse = GetResourceToUse(usePlayerResources);
        long neededValue = GetNeededValue();
        // Math.Min of an int and a long yields a long; the callers cast it back to int for the
        // slider.
        return System.Math.Min(resourceToUse, neededValue);
    }

    void Update()
    {
        if (DialogWindow.IsCurrent(myMessageID))
        {
            int val = DialogWindow.GetLastKnownSliderValue;
            string icon = this.GetIcon();
            string msg = Translate.Var(usePlayerResources ? "Dialog.GuildDonateBody" : "Dialog.GuildTransferBody", SpecialMath.FormatNumber(val) + icon);

            // Example: DonationToGP 1000, MyDonations 700, slider 500 makes 1,200. playerDonations
            // is 1000 - 200 = 800 still needed, and gpGain is floor(1.2) = 1. A DONATE bonus of 2
            // makes it 2.
            int playerDonations = GuildWindow.DonationToGP - ((GuildUpgradesWindow.MyDonations + val) % GuildWindow.DonationToGP);
            int gpGain = Mathf.FloorToInt((GuildUpgradesWindow.MyDonations + val) / (float)GuildWindow.DonationToGP);
            if (MercenaryManager.BonusType == MercenaryManager.Bonus.DONATE)
                gpGain = Mathf.FloorToInt(gpGain * MercenaryManager.BonusValue);

            // The guild-point line appears only for donations from the player's own resources.
            if (usePlayerResources)
                msg += "\n" + Translate.WithParams("Guild.NextGPIn", SpecialIcons.GetGuildPoints(gpGain), SpecialMath.FormatNumber(playerDonations) + icon);

            DialogWindow.ModifyCurrentBody(msg);
        }
    }

    public bool IsClickAllowed
    {
        set
        {
            // At max level both spending buttons stay unclickable even when clicks are allowed;
            // the info button follows the value alone.
            donateButton.SetClickAllowed = value && !isMax;
            transferButton.SetClickAllowed = value && !isMax;
            infoButton.SetClickAllowed = value;
        }
    }
}
