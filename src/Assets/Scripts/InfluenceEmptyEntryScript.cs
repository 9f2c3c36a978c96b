/*
 * Sets up an empty influence slot through ManualActivate in one of two modes. In legate mode the
 * buy button and slot info are destroyed and a legate button lets the player pick a hero and
 * confirm, which requests the guild influence event. In buy mode the price label moves onto the
 * buy button, SetCostLabel fills in the price and bonus, and a click reads the next slot's cost,
 * then sends the player to the shop or spends premium and adds a slot.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

/// <summary>
/// Influence empty entry script is a button to
/// buy new slot in influence menu or set
/// legate button if not 
/// </summary>
public class InfluenceEmptyEntryScript : MonoBehaviour
{
	public TextBox label;
	public TextBox legateLabel;
	public TextBoxWidthScript slotInfo;
	public ButtonScript buyNewSlot;
	public ButtonScript legateButton;

    /// <summary>
    /// Configure this button 
    /// </summary>
    /// <param name="buyButton"></param>
    public void ManualActivate(bool buyButton)
    {
        if (!buyButton)
        {
            // The fields are nulled after Destroy, so SetCostLabel, which writes to slotInfo,
            // would throw if called on an entry set up in this mode.
            Destroy(buyNewSlot.gameObject);
            buyNewSlot = null;
            Destroy(slotInfo.gameObject);
            slotInfo = null;

            // Activate "Set legate" button
            legateButton.gameObject.SetActive(true);
            legateLabel.SetTextWithRender(Translate.Simple("Influence.Legate"));
            legateButton.OnClickMethod = delegate
            {
                HeroListWindow.OpenAsSelector(delegate (Hero hero, HeroCreatingButtonScript hisButton)
                {
                    // The selector filter lets through only heroes that are neither invaders nor
                    // currently on a quest.
                    return !hero.Invader && !QuestManager.IsHeroQuesting(hero.Id);
                }, delegate(Hero selectedHero)
                {
                    DialogWindow.AddMessage(Translate.Simple("Influence.LegateDialog.Titile"),
                        Translate.Simple("Influence.LegateDialog.Body"), delegate
                        {
                            var lGuard = GlobalLock.Create();
                            lGuard.minimalTime = 0;
                            GS_Events.RequestEvent(GS_Events.InfluenceGuild, selectedHero.Id, lGuard);
                        });
                });
            };
        }
        else
        {
            // Deactivate "Set legate" button
            legateButton.gameObject.SetActive(false);

            // Activate "Buy slot" button
            label.gameObject.transform.parent = buyNewSlot.transform;
            // After reparenting, zeroing local x centres the label horizontally on the buy
            // button's origin.
            Vector3 localPosition = label.gameObject.transform.localPosition;
            localPosition.x = 0;
            label.gameObject.transform.localPosition = localPosition;

            SetCostLabel();
            buyNewSlot.OnClickMethod = delegate
            {
                // The cost is read again on each click from the cached slot table, keyed "S" plus
                // the current limit with the price under "C". For example, a limit of 3 reads
                // entry "S3". Because the limit rises after each purchase, the next click prices
                // the following slot.
                int actualCost = ((IDictionary<string, object>)CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS)
                    ["S" + (InvadersManager.Instance.InfluenceLimit)])["C"].ToInt();

                if (GameData.Premium < actualCost)
                {
                    // The amount still needed, e.g. a cost of 50 with 20 premium shows 30.
                    int restTo = actualCost - GameData.Premium;
                    DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"),
                        Translate.VarMultiline("Dialog.NoPremiumBody", restTo.ToString()),
                        delegate
                        {
                            DialogWindow.LastAction = delegate
                            {
                                // Need this or DialogWindow will consume this window.
                                WindowManager.OpenWindow(WindowType.INFLUENCES);
                                // The same handler runs again, so the cost check repeats with the
                                // player's new balance.
                                buyNewSlot.OnClickMethod();
                            };

                            WindowManager.OpenShopAtPremium();
                        });
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.BuyInfluenceSlotTitle"),
                        Translate.Var("Dialog.BuyInfluenceSlotBody", SpecialIcons.GetPremium(actualCost)),
                        delegate
                        {
                            // SpendPremium is checked again at confirm time. Only on success is
                            // the limit raised before the window adds the slot and the purchase
                            // event is sent.
                            if (GameData.SpendPremium(actualCost))
                            {
                                InvadersManager.Instance.InfluenceLimit++;
                                ElementManager.Get<InfluencesWindow>
                                    ("WindowType." + WindowType.INFLUENCES).BuyNewSlot();

                                // ADD EVENT
                                GS_Events.RequestEvent(GS_Events.InfluenceBuySlot, actualCost);
                            }
                            else
                            {
                                DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"),
                                    Translate.Multiline("Dialog.HackedPremiumBody"));
                            }
                        });
                }
		    };
	    }
    }
    

	/// <summary>
	/// Branded translation.
	/// </summary>
	public void SetCostLabel()
	{
		object actualCost = ((IDictionary<string, object>)CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS)
				["S" + (InvadersManager.Instance.InfluenceLimit)])["C"];
		this.label.SetTextWithRender(SpecialIcons.GetPremiumY(actualCost.ToInt()));

		// The slot bonus is multiplied by 100 for display, so 0.15 is shown as 15.
		float bonus = 100 * InvadersManager.Instance.GetSlotBonusXP(InvadersManager.Instance.InfluenceLimit);
		this.slotInfo.SetText("<clipY>" + Translate.Var("InfluenceWindow.SlotInfo", bonus.ToString()));
	}
}
