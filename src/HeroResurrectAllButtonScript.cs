/*
 * Resurrects every respawning hero on the barracks platforms at once for premium currency, and
 * keeps a label showing the total price. A click sums the price of each respawning hero. If the
 * player cannot pay, a dialog reports the shortfall and leads to the shop. Otherwise a
 * confirmation dialog charges each hero separately when it is accepted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroResurrectAllButtonScript : BBSButton, IAutoUpdatable
{
	public TextBoxWidthScript costLabel;

    public override void Start()
    {
        OnClickMethod = OnClick;
        AutoUpdater.Register(this);
    }

    private void OnClick()
    {
        int cost = 0;
        foreach (HeroPlatform platform in BarracksManager.HeroPlatforms)
        {
            if (HeroManager.DictionaryOfHeroes.ContainsKey(platform.HeroId))
            {
                Hero hero = HeroManager.DictionaryOfHeroes[platform.HeroId];
                if (hero.IsRespawning)
                {
                    // Each hero's price comes from HeroResurrectExchange of totalRespawnTime -
                    // respawnTime.
                    cost += GameData.HeroResurrectExchange(hero.totalRespawnTime - hero.respawnTime);
                }
            }
        }
        if (GameData.Premium < cost)
        {
            // For example, a cost of 30 with 12 premium reports 18 missing. Accepting stores
            // OnClick in DialogWindow.LastAction and opens the shop.
            int missingPremium = cost - GameData.Premium;
            DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.ToString()),
                                    () => { DialogWindow.LastAction = OnClick; WindowManager.OpenShopAtPremium(); }, true);
        }
        else
        {
            // Snapshot of the heroes respawning when the dialog opens, used later to tell whether
            // any were still left at confirmation.
            var heroes = new List<Hero>();
            foreach (HeroPlatform platform in BarracksManager.HeroPlatforms)
            {
                if (HeroManager.DictionaryOfHeroes.ContainsKey(platform.HeroId))
                {
                    Hero hero = HeroManager.DictionaryOfHeroes[platform.HeroId];
                    if (hero.IsRespawning)
                    {
                        heroes.Add(hero);
                    }
                }
            }
            DialogWindow.AddMessage(Translate.Simple("SummaryWindow.BuyHeroes"), Translate.Var("SummaryWindow.BuyHeroesBody", cost.ToString() + "<symbols>$</>"),
            () => 
            {
                // Time passes while the dialog is open, so confirmation rechecks each hero and
                // charges its current price, which can differ from the total shown.
                foreach (HeroPlatform platform in BarracksManager.HeroPlatforms)
                {
                    if (HeroManager.DictionaryOfHeroes.ContainsKey(platform.HeroId))
                    {
                        Hero hero = HeroManager.DictionaryOfHeroes[platform.HeroId];
                        if (hero.IsRespawning)
                        {
                            int actualCost = GameData.HeroResurrectExchange(hero.totalRespawnTime - hero.respawnTime);
                            if (GameData.SpendPremium(actualCost))
                            {
                                platform.PremiumResurrect();
                            }
                        }
                        else
                        {
                            // A hero that finished respawning in the meantime leaves the snapshot,
                            // and if none remain the too-late message shows. For example, two
                            // snapshotted heroes that both respawned leave a count of 0.
                            heroes.Remove(hero);
                        }
                    }
                }
                if (heroes.Count == 0)
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.TooLateTitle"), Translate.Multiline("Dialog.TooLateBody", "\n"));
                }
            }, true);
        }
    }

    public void AutoUpdate()
    {
        // The label is recomputed only while this button is active and a hero platform is
        // selected.
        if (!gameObject.activeSelf)
            return;

        if (Map.IsBuildingSelected()&&Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.HERO_PLATFORM)
        {
            int cost = 0;
            foreach (HeroPlatform platform in BarracksManager.HeroPlatforms)
            {
                if (HeroManager.DictionaryOfHeroes.ContainsKey(platform.HeroId))
                {
                    Hero hero = HeroManager.DictionaryOfHeroes[platform.HeroId];
                    if (hero.IsRespawning)
                    {
                        cost += GameData.HeroResurrectExchange(hero.totalRespawnTime - hero.respawnTime);
                    }
                }
            }
            costLabel.SetText(SpecialIcons.GetPremium(cost));
        }
    }
}
