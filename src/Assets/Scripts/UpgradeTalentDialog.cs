/*
 * Offers a talent upgrade through either a cheap roll at 150 premium or a certain roll at 250.
 * Open fills the window for one talent and stores the hero ID and callbacks. Either roll button
 * asks for confirmation through DialogWindow and closes the window, and the confirmed action
 * spends premium and requests the upgrade event. Layout positions are cached on the first Open,
 * while the talent icon is created on every Open and destroyed on cancel.
 */
using System;
using UnityEngine;
using CatlikeCoding.TextBox;

public class UpgradeTalentDialog : MonoBehaviour
{
    public GameObject cheapContainer, safeContainer, placeholder;
    public ButtonScript cheapRollButton, safeRollButton, cancelButton;
    public TextBox titleLabel, cheapRollCostLabel, cheapRollChanceLabel, safeRollCostLabel, safeRollChanceLabel,
        descriptionLabel;

    /// <summary>
    /// Set the first time a level-0 talent is opened; until then, opening at a higher level leaves
    /// the cheap container where it is.
    /// </summary>
    private Vector3? initialPosCheap;
    /// <summary>
    /// The placeholder is destroyed once its position has been read, so this cache is the only
    /// record of where the icon goes.
    /// </summary>
    private Vector3? placeholderPosition;
    private GameObject talentIcon;

    private UpgradeStructure upgradeStructure;

    void Start()
    {
        cheapRollButton.OnClickMethod = OnCheapRoll;
        safeRollButton.OnClickMethod = OnSafeRoll;
        cancelButton.OnClickMethod = OnCancel;

        safeRollChanceLabel.SetText("<flatBrown>100%");
        safeRollChanceLabel.RenderText();
        
        cheapRollCostLabel.SetText(SpecialIcons.GetPremium(150));
        cheapRollCostLabel.RenderText();
        
        safeRollCostLabel.SetText(SpecialIcons.GetPremium(250));
        safeRollCostLabel.RenderText();
        
        titleLabel.SetText(Translate.Simple("TalentUpgradeWindowTitle"));
        titleLabel.RenderText();
    }

    public void Open(Talent currentTalent, int heroID, SimpleDelegate lastAction, SimpleDelegate onSpendPremium)
    {
        upgradeStructure = new UpgradeStructure()
        {
            heroID = heroID,
            lastAction = lastAction,
            onSpendPremium = onSpendPremium,
        };
        
        gameObject.SetActive(true);

        // Indexed by talent level, so level 0 shows 100% and level 3 shows 70%; levels above 5
        // fall outside the table.
        var chanceValues = new string[] { "100%", "90%", "80%", "70%", "60%", "50%" };
        cheapRollChanceLabel.SetText("<flatBrown>" + chanceValues[currentTalent.Level]);
        cheapRollChanceLabel.RenderText();

        if (currentTalent.Level == 0)
        {
            if (!initialPosCheap.HasValue)
            {
                initialPosCheap = cheapContainer.transform.localPosition;
            }
            // At level 0 the cheap roll already shows 100%, so it is shown alone and moved to x =
            // 0.
            safeContainer.SetActive(false);
            cheapContainer.transform.localPosition = new Vector3(
                0,
                initialPosCheap.Value.y,
                initialPosCheap.Value.z
                );
        }
        else
        {
           if (initialPosCheap.HasValue)
            {
                cheapContainer.transform.localPosition = initialPosCheap.Value;
            }
            safeContainer.SetActive(true);
        }

        if (!placeholderPosition.HasValue)
        {
            placeholderPosition = placeholder.transform.localPosition;
            Destroy(placeholder);
        }

        talentIcon = (GameObject)Instantiate(Resources.Load<GameObject>("GUI/Prefabs/SkillIcon"));
        talentIcon.transform.parent = transform;
        talentIcon.transform.localPosition = placeholderPosition.Value;

        SkillIconScript skillIcon = talentIcon.GetComponent<SkillIconScript>();
        skillIcon.skillName.SetText(currentTalent.GetTranslatedName());
        // Shows the level plus two out of seven, so level 1 reads "3/7".
        skillIcon.skillLevel.SetText(currentTalent.Level + 2 + "/7");
        skillIcon.skillLevel.RenderText();
        ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, currentTalent.Type.ToString(), skillIcon.icon);
        Destroy(skillIcon.brownBorder);
        
        var nextTalent = Talent.Create(currentTalent.Type, currentTalent.Level + 1);
        string description = nextTalent.GetTranslatedDescription("statGain");
        int idx = 0;
        // Placeholders {0}, {1} and so on in the next level's text are filled in key order with
        // the value the current talent reports as next, each wrapped in the statGain tag.
        foreach (var key in nextTalent.GetKeys())
        {
            description = description.Replace("{" + idx.ToString() + "}", "<statGain>" + currentTalent.GetNextVisualisedValue(key) + "</>");
            idx++;
        }
        descriptionLabel.SetText(description);
        descriptionLabel.RenderText();
    }

    private void OnCheapRoll()
    {
        RequestUpgrade(false);
        // The window closes straight away; the confirmation dialog runs afterwards and uses the
        // stored upgradeStructure.
        OnCancel();
    }

    private void OnSafeRoll()
    {
        RequestUpgrade(true);
        OnCancel();
    }

    private void RequestUpgrade(bool isCertain)
    {
        int upgradeCost;
        if (isCertain) 
        {
            upgradeCost = 250;
        }
        else
        {
            upgradeCost = 150;
        }
        
        if (GameData.Premium < upgradeCost)
        {
            // For example, 100 premium against the cheap roll gives a shortfall of 50, which the
            // message shows.
            int diff = upgradeCost - GameData.Premium;
            DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"),
                Translate.VarMultiline("Dialog.NoPremiumBody", diff.ToString()),
                delegate() { 
                    // If the player confirms, the stored lastAction is handed to DialogWindow and
                    // the shop opens at premium.
                    DialogWindow.LastAction = upgradeStructure.lastAction;
                    WindowManager.OpenShopAtPremium();
                },
                true
            );
            
                
        }
        else 
        {
            DialogWindow.AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"),
                Translate.VarMultiline("Dialog.SpendPremiumBody", upgradeCost.ToString()),
                delegate()
                {
                    // The result of SpendPremium at confirmation decides the outcome, not the
                    // earlier balance check; only a successful spend runs onSpendPremium and sends
                    // the event.
                    if (GameData.SpendPremium(upgradeCost))
                    {
                        upgradeStructure.onSpendPremium();
                        LockItem lockItem = GlobalLock.Create();
                        lockItem.minimalTime = 0f;
                        // The second event argument is 1 for the certain roll and 0 for the cheap
                        // one; the lock and lastAction are sent with the request.
                        GS_Events.RequestEvent(GS_Events.HeroTalentUpgrade, upgradeStructure.heroID, isCertain ? 1 : 0, lockItem, upgradeStructure.lastAction);
                    }
                    else
                    {
                        DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"),
                            Translate.Multiline("Dialog.HackedPremiumBody"));
                    }
                }, true);
        }
    }

    private void OnCancel()
    {
        gameObject.SetActive(false);
        if (talentIcon != null)
        {
            Destroy(talentIcon);
            talentIcon = null;
        }
    }

    /// <summary>
    /// Per-open state read by the confirmation delegates when they run.
    /// </summary>
    private class UpgradeStructure
    {
        public SimpleDelegate lastAction;
        public SimpleDelegate onSpendPremium;
        public int heroID;
    }
}
