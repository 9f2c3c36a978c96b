/*
 * Resurrects a single respawning hero for premium currency and keeps a label with its current
 * price. Click is static and takes a hero id and an optional success callback, so it can run
 * without this button; the button passes the hero of the selected platform. Prices come from
 * HeroResurrectExchange of totalRespawnTime - respawnTime. The dialog actions price the hero
 * again, because time passes while a dialog is open.
 */
using UnityEngine;

public class HeroResurrectButtonScript : BBSButton, IAutoUpdatable
{
	public TextBoxWidthScript costLabel;

    public override void Start()
    {
        OnClickMethod = OnClick;
        AutoUpdater.Register(this);
    }

    private void OnClick()
    {
        int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;        
        Click(heroId);
    }

    public static void Click(int heroID, SimpleDelegate onSuccess = null)
    {
        Hero heroTMP = HeroManager.DictionaryOfHeroes[heroID];
        int cost = GameData.HeroResurrectExchange(heroTMP.totalRespawnTime - heroTMP.respawnTime);

        if (GameData.Premium < cost) 
        {
            int missingPremium = cost - GameData.Premium;
            var title = Translate.Simple("Dialog.NoPremiumTitle");
            var message = Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.ToString());
            DialogWindow.AddMessage
            (
                title, 
                message,
                () => 
                { 
                    // LastAction is set to rerun Click with the same id and callback, which prices
                    // the hero again from its state at that time.
                    DialogWindow.LastAction = delegate() 
                    { 
                        Click(heroID, onSuccess);
                    };
                    WindowManager.OpenShopAtPremium();
                },
                true
            );
		} 
        else 
        {
            var title = Translate.Simple("SummaryWindow.BuyHeroes");
            var message = Translate.Var("BuyHeroBody", cost.ToString() + "<symbols>$</>");
            DialogWindow.AddMessage
            (
                title, 
                message,
                () =>
                {
                    // The hero may have finished respawning while the dialog was open. In that
                    // case nothing is charged and a too-late message shows.
                    if (heroTMP.IsRespawning)
                    {
                        int actualCost = GameData.HeroResurrectExchange(heroTMP.totalRespawnTime - heroTMP.respawnTime);                        
                        // The price is taken again at confirmation, so it can differ from the one
                        // displayed.
                        if (GameData.SpendPremium(actualCost))
                        {
                            bool found = false;

                            // The first platform holding the hero gets a premium resurrect.
                            foreach (HeroPlatform platform in BarracksManager.HeroPlatforms)
                            {
                                if (platform.HeroId == heroID)
                                {
                                    platform.PremiumResurrect();
                                    found = true;
                                    break;
                                }
                            }

                            // If no platform holds the hero, its totalRespawnTime is zeroed and a
                            // HeroResurrect event is sent with its id instead.
                            if (!found)
                            {
                                HeroManager.DictionaryOfHeroes[heroID].totalRespawnTime = 0;
                                GS_Events.RequestEvent(GS_Events.HeroResurrect, heroID);
                            }

                            // onSuccess runs only after the spend succeeds.
                            if(onSuccess != null)
                            {
                                onSuccess();
                            }
                        }
                        else
                        {
                            // A failed spend shows its own message and leaves the hero respawning.
                            var hecotTitle = Translate.Simple("Dialog.HackedPremiumTitle");
                            var hackedMessage = Translate.Multiline("Dialog.HackedPremiumBody", "\n");
                            DialogWindow.AddMessage(hecotTitle, hackedMessage);
                        }
                    } 
                    else 
                    {
                        var heroTitle = Translate.Simple("Dialog.TooLateTitle");
                        var tooLateMessage = Translate.Multiline("Dialog.TooLateBody", "\n");
                        DialogWindow.AddMessage(heroTitle, tooLateMessage);
                    }
                },
                true
            );
		}
    }

    public void AutoUpdate()
    {
        if (!gameObject.activeSelf)
            return;

        if (Map.IsBuildingSelected()&&Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.HERO_PLATFORM)
        {
            int heroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
            // An id of -1 skips the update and keeps the previous label text.
            if (heroId != -1)
            {
                Hero heroTMP = HeroManager.DictionaryOfHeroes[heroId];
                costLabel.SetText(SpecialIcons.GetPremium(GameData.HeroResurrectExchange(heroTMP.totalRespawnTime - heroTMP.respawnTime)));
            }
        }
    }
}
