/*
 * Builds an in-game developer panel of buttons grouped into nested categories, with contents
 * chosen by Main.gameplayType, and animates it on and off screen. Start creates the ROOT category,
 * then registers buttons for the current gameplay type through CreateCategory and
 * AddLeftOption/AddRightOption, which instantiate a left or right prefab and hand it to the named
 * DevOptionCategory; RepositionOptions then lays every category out. Each category owns a left and
 * a right container, and only the one named by currentCategory is shown. Update slides both
 * containers in or out according to showDevOptions, and eases the toggle button vertically toward
 * a height derived from the visible category's left button count. Many buttons forward a GS_Events
 * request or flip a static game flag, often behind a DialogWindow confirmation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using UnityEngine;

public class DevOptions : MonoBehaviour
{
    public static bool IsAdmin
    {
        get
        {
            return _isAdmin;
        }
        // Besides storing the flag, the setter syncs two UI elements at once. The "DevOptions"
        // element is enabled only when admin is set and MagicalScript.HidePartOfInterface is
        // false, so hiding the interface wins over admin rights. The hidden log button is switched
        // on or off to match. Both lookups may return null, and each is skipped in that case.
        set
        {
            _isAdmin = value;

            Element element = ElementManager.GetIfContains("DevOptions");
            if (element != null)
                element.IsEnabled = value && !MagicalScript.HidePartOfInterface;

            var log = ElementManager.GetIfContains<ServerSyncButtonScript>("HiddenLogButton");
            if (log != null)
            {
                if (_isAdmin)
                    log.EnableLogButton();
                else log.DisableLogButton();
            }
        }
    }
    private static bool _isAdmin = false;

    /// <summary>
    /// Public static toggle flipped by the "R2R_Mode" button below; this class only writes it.
    /// </summary>
    public static bool rankingAsRandom = false;

    public ButtonScript showOptionsButton;
    /// <summary>
    /// The two prefabs set the size of every button: their renderer widths give the off-screen
    /// slide distance and their heights give the row spacing used by RepositionOptions and the
    /// toggle button's target height.
    /// </summary>
    public GameObject devButtonPrefabLeft, devButtonPrefabRight, leftContainer, rightContainer;
    private ScreenSnappingScript leftContainerSnapping, rightContainerSnapping;
    /// <summary>
    /// True while the panel should be open; flipped by showOptionsButton and read every frame by
    /// Update to choose the slide direction.
    /// </summary>
    private bool showDevOptions;
    private List<GameObject> leftOptions, rightOptions;
    /// <summary>
    /// Keyed by the category name, which also serves as the value of currentCategory, so category
    /// names must be unique; Dictionary.Add in CreateCategory throws on a duplicate.
    /// </summary>
    private Dictionary<string, DevOptionCategory> categories;
    private string currentCategory = "ROOT";

    /// <summary>
    /// State of the toggle button's vertical ease: progress runs from 0 to 1 in unscaled seconds,
    /// between translateFrom and translateTo. Values above 1 stop the animation in Update.
    /// </summary>
    private float translateProgress;
    private float translateFrom;
    private float translateTo;

    private void Start()
    {
        // The component only runs while IsAdmin is already true when Start fires; otherwise the
        // whole object is deactivated.
        gameObject.SetActive(IsAdmin);

        leftOptions = new List<GameObject>();
        rightOptions = new List<GameObject>();
        categories = new Dictionary<string, DevOptionCategory>();
        // ROOT is created with a null parent, so it gets no enter or exit buttons, and it is the
        // only category made visible at start. It has to exist before any other CreateCategory
        // call, because each child adds its enter button to its parent.
        CreateCategory("ROOT", true, null);
        categories["ROOT"].IsVisible = true;

        //-------------------------------------------------------------------------------
        leftContainerSnapping = leftContainer.GetComponent<ScreenSnappingScript>();
        // Shifting each container outward by one button width starts both fully off screen: left
        // by a negative width, right by a positive one. Update later slides them toward 0 and back
        // to these values.
        leftContainerSnapping.PointXTranslation = -devButtonPrefabLeft.GetComponent<Renderer>().bounds.size.x;
        rightContainerSnapping = rightContainer.GetComponent<ScreenSnappingScript>();
        rightContainerSnapping.PointXTranslation = devButtonPrefabRight.GetComponent<Renderer>().bounds.size.x;
        //-------------------------------------------------------------------------------
        showOptionsButton.OnClickMethod = delegate ()
        {
            // Only the flag flips here; the sliding itself happens gradually in Update.
            showDevOptions = !showDevOptions;
        };
        //-------------------------------------------------------------------------------

        switch (Main.gameplayType)
        {
            // Every category referenced by an Add call below must already be created, because
            // AddLeftOption and AddRightOption index the dictionary directly and an unknown name
            // throws KeyNotFoundException.
            case GameplayType.Village:
                #region Village
                AddRightOption("ROOT", "<yellow>Reload", () =>
                {
                    ResetMap();
                });

                //------------------ Category -----------------
                string scategory = "<symbols>P</><symbols>S</><symbols>$</><symbols>C</><symbols>K</>";
                // useLeft false puts the "New Game" enter button, and its matching exit button, in
                // the right column of ROOT.
                CreateCategory("New Game", false);
                CreateCategory(scategory, true, "ROOT", new Color(.87f, .67f, .36f));
                CreateCategory("Building");
                CreateCategory("Bottles", true, "ROOT", new Color(.24f, .48f, 1f));
                CreateCategory("Misc");
                CreateCategory("Trash", true, "ROOT", new Color(.39f, .39f, .39f));

                AddRightOption("New Game", "<error>Wipe", () =>
                {
                    // The wipe runs only from the dialog's confirm delegate, so closing the dialog
                    // leaves the save untouched; the parameterless NewGame reinitializes locally
                    // and then reloads the village.
                    DialogWindow.AddMessage("Skasowanie save", "Czy napewno skasować całą wioskę i rozpocząć wszystko od nowa?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame();
                    });
                });

                AddRightOption("New Game", "<gray>Wipe + Delete Nick", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Czy napewno skasować całą wioskę i rozpocząć wszystko od nowa?", delegate()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        // The nick deletion request is queued before NewGame, so it is sent ahead
                        // of the reinitialization events.
                        GS_Events.RequestEvent(GS_Events.DevNickDelete);
                        NewGame();
                    });
                });

                AddRightOption("New Game", "<common>Post Tutorial", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game i pominąć tutorial?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        // The keyed variants call NewGame(string), which sends the key with
                        // NewGameExtra instead of running the local reinitialization path used by
                        // "Wipe".
                        NewGame("POST");
                    });
                });

                AddRightOption("New Game", "<common>Common L.100", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game z pospolitymi bohaterami?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame("WEAKLINGS");
                    });
                });

                AddRightOption("New Game", "<rare>Rare L.100", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game z żadkimi bohaterami?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame("MINUS");
                    });
                });

                AddRightOption("New Game", "<epic>Epic L.100", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game z epickimi bohaterami?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame("PLUS");
                    });
                });

                AddRightOption("New Game", "<legend>Legendary L.100", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game z legendarnymi bohaterami?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame("PLUS2");
                    });
                });

                AddRightOption("New Game", "<legend>Legendary L.200", () =>
                {
                    DialogWindow.AddMessage("Skasowanie save", "Zrobić New Game z wymaksowanymi bohaterami?", delegate ()
                    {
                        QuestGiverScript.spawnQuestGiverInstantly = false;
                        NewGame("BOSS");
                    });
                });

                AddRightOption("New Game", "<magenta>Custom", () =>
                {
                    DevNewGameDialog.Show();
                });

                AddRightOption("ROOT", "3DMap", () =>
                {
                    // Toggles between exactly two views; any other current view switches to
                    // MapView.
                    Main.CurrView = (Main.CurrView == ViewType.Normal ? ViewType.MapView : ViewType.Normal);
                });

                AddRightOption("ROOT", "Nidhogg", () =>
                {
                    DungeonHelper.RequestEnterDungeonEvent(DungeonHelper.MapName.ULTRA_BOSS1.ToString(), "ULTRA_BOSS", true);
                });

                AddRightOption("ROOT", "Delete PlayerPrefs", () =>
                {
                    // Every local PlayerPrefs entry is removed before the village is reloaded
                    // through ResetMap.
                    PlayerPrefs.DeleteAll();
                    ResetMap();
                });

                AddLeftOption(scategory, "Max <symbols>P</><symbols>S</><symbols>$</>", () =>
                {
                    MaxResources();
                });

                AddLeftOption(scategory, "Max <symbols>$</>", () =>
                {
                    MaxPremium();
                });

                AddLeftOption(scategory, "Max <symbols>P</>", () =>
                {
                    MaxPrimary();
                });

                AddLeftOption(scategory, "Max <symbols>S</>", () =>
                {
                    MaxSecondary();
                });

                AddLeftOption(scategory, "+5 000 000<symbols>C</>", () =>
                {
                    GameData.AddTrophies(5000000);
                    // After the local change the new total is sent with DevSetResource, which
                    // keeps the server value matching the local one.
                    GS_Events.RequestEvent(GS_Events.DevSetResource, "TROPHIES", GameData.Trophies);
                });

                AddLeftOption(scategory, "+5 000 000<symbols>K</>", () =>
                {
                    GameData.AddToExperiencePool(5000000);
                    GS_Events.RequestEvent(GS_Events.DevSetResource, "KNOWLEDGE", GameData.ExperiencePool);
                });

                AddRightOption(scategory, "Zero <symbols>P</><symbols>S</><symbols>$</>", () =>
                {
                    ZeroResources();
                });

                AddRightOption(scategory, "Zero <symbols>$</>", () =>
                {
                    ZeroPremium();
                });

                AddRightOption(scategory, "Zero <symbols>P</>", () =>
                {
                    ZeroPrimary();
                });

                AddRightOption(scategory, "Zero <symbols>S</>", () =>
                {
                    ZeroSecondary();
                });

                AddRightOption(scategory, "Zero <symbols>C</>", () =>
                {
                    // Zeroing spends the whole current amount locally and reports an explicit 0 to
                    // the server.
                    GameData.UseTrophies(GameData.Trophies);
                    GS_Events.RequestEvent(GS_Events.DevSetResource, "TROPHIES", 0);
                });

                AddRightOption(scategory, "Zero <symbols>K</>", () =>
                {
                    GameData.LoadExperiencePool(0);
                    GS_Events.RequestEvent(GS_Events.DevSetResource, "KNOWLEDGE", 0);
                });

                AddRightOption(scategory, "Ready Harvest", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevHarvestReady);
                });

                /*-------------------------------------------------------------------------------*/

                AddLeftOption("Building", "Selected to L.20", () =>
                {
                    // Both a selected and already built building are required; the upgrade request
                    // is sent only if the building can still be upgraded, and each failed check
                    // shows its own message instead.
                    if (Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().IsBuilt)
                    {
                        if (Map.GetSelectedBuildingInfo().CanBeUpgraded)
                            GS_Events.RequestEvent(GS_Events.DevBuildings, Map.GetSelectedBuildingInfo().GetBuilding.GS_BuildingID, "MAX_LEVEL", true);
                        else DialogWindow.AddMessage("DevOption", "Nie można już bardziej ulepszyć tego budynku.");
                    }
                    else DialogWindow.AddMessage("DevOption", "Zaznacz budynek, który chcesz ulepszyć.");
                });

                AddLeftOption("Building", "All to L.20", () =>
                {
                    // -1 is passed in place of a building ID for the requests that act on all
                    // buildings.
                    GS_Events.RequestEvent(GS_Events.DevBuildings, -1, "MAX_ALL", true);
                });

                AddLeftOption("Building", "Destroy Obstacles", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevBuildings, -1, "TERRAFORM", true);
                });

                /*-------------------------------------------------------------------------------*/

                AddLeftOption("Bottles", "<error>Delete All", () =>
                {
                    // The confirmation dialog is offered only when at least one bottle exists;
                    // otherwise only an informational message is shown.
                    if (BottleManager.Count > 0)
                    {
                        DialogWindow.AddMessage("Delete All", "Skasować wszystkie twoje butelki?", delegate ()
                        {
                            GS_Events.RequestEvent(GS_Events.DevBottles, "CLEAR", string.Empty);
                        });
                    }
                    else DialogWindow.AddMessage("Delete All", "Nie masz butelek do skasowania.");
                });

                AddLeftOption("Bottles", "<yellow>Random 500", () =>
                {
                    DialogWindow.AddMessage("Items", "Dowalić 500 losowych butelek?", delegate ()
                    {
                        GS_Events.RequestEvent(GS_Events.DevRandomBottles, 500);
                    });
                });

                AddLeftOption("Bottles", "All Skins", () =>
                {
                    DialogWindow.AddMessage("Skins", "Dodac wszystkie skiny bohaterow? (Poza skinami dla mercenary '000')", delegate ()
                    {
                        GS_Events.RequestEvent(GS_Events.DevSkinBottles);
                    });
                });

                // btypes first counts how many Bottle values fall under each BottleType, so that
                // only types with more than one bottle get their own subcategory. HERO is skipped
                // here and in both loops below.
                Dictionary<string, int> btypes = new Dictionary<string, int>();
                string[] btypesNames = Enum.GetNames(typeof(BottleType));
                foreach (string t in btypesNames)
                {
                    if (t == BottleType.HERO.ToString()) continue;
                    btypes.Add(t, 0);
                }

                // bList holds every Bottle enum value except the listed special ones; each
                // remaining bottle gets its own button later.
                List<Bottle> bList = new List<Bottle>((Bottle[])Enum.GetValues(typeof(Bottle)));
                bList.Remove(Bottle.AMBER);
                bList.Remove(Bottle.NONE);
                bList.Remove(Bottle.LOCKED);
                bList.Remove(Bottle.META);
                bList.Remove(Bottle.KEY1);
                bList.Remove(Bottle.KEY2);
                bList.Remove(Bottle.KEY3);
                bList.Remove(Bottle.DEV_DELETE);
                bList.Remove(Bottle.HERO_SLOT);
                foreach (Bottle b in bList)
                {
                    string otype = BottleManager.FindBottleType(b).ToString();
                    if (otype == BottleType.HERO.ToString()) continue;

                    // FindBottleType can only return names that are keys of btypes here, because
                    // btypes holds every BottleType name except HERO, and HERO results are skipped
                    // just above.
                    btypes[otype]++;
                }

                CreateCategory("Barely Used", false, "Bottles", new Color(.39f, .39f, .39f));
                // Entries are compared with type names in the next loop and with bottle names in
                // the loop after it, so the list can hold both.
                List<string> barelyUsedSelected = new List<string>(new string[]
                {
                    BottleType.SHIELD.ToString(),
                    BottleType.UNIT.ToString(),
                    BottleType.BOX.ToString(),
                    BottleType.ENERGY.ToString(),
                    BottleType.RESOURCE.ToString(),
                    BottleType.BUILDING_TIME.ToString(),
                    BottleType.MAGIC.ToString(),
                    BottleType.CHEST.ToString(),
                    BottleType.RANDOM_HERO.ToString(),
                    Bottle.HERO_SLOT.ToString(),
                    Bottle.ITEM_SLOT.ToString(),
                    Bottle.TALENT_SWITCHER.ToString()
                });

                // Separate running counters decide the column of each new subcategory: under
                // "Barely Used" the first six go left and the rest right; under "Bottles" the
                // first eleven go left and the rest right. For example, the seventh "Barely Used"
                // subcategory gets xOffset2 = 7, so 7 < 7 is false and it is placed on the right.
                int xOffset = 0;
                int xOffset2 = 0;
                // Iterating btypesNames instead of the dictionary keeps subcategories in enum
                // declaration order.
                foreach (string t in btypesNames)
                {
                    if (!btypes.ContainsKey(t))
                        continue;

                    if (btypes[t] > 1)
                    {
                        if (barelyUsedSelected.Contains(t))
                        {
                            ++xOffset2;
                            CreateCategory(t, xOffset2 < 7, "Barely Used");
                        }
                        else
                        {
                            ++xOffset;
                            CreateCategory(t, xOffset < 12, "Bottles");
                        }
                    }
                    // Every count is reset to 0 so that the next loop can reuse btypes as a
                    // running index of bottles placed per type.
                    btypes[t] = 0;
                }

                foreach (Bottle b in bList)
                {
                    string bname = b.ToString();
                    string otype = BottleManager.FindBottleType(b).ToString();
                    if (otype == BottleType.HERO.ToString()) continue;
                    // A bottle whose type got no subcategory (one bottle of that type) goes
                    // directly into "Barely Used" if its own name is in the selected list, else
                    // into "Bottles", and always in the right column because exists is false.
                    bool exists = categories.ContainsKey(otype);

                    btypes[otype]++;

                    // bname is declared inside the loop body, so each delegate captures its own
                    // bottle name.
                    AddOption(exists ? otype : (barelyUsedSelected.Contains(bname) ? "Barely Used" : "Bottles"), bname, delegate()
                    {
                        int max = 5000000;
                        // The slider ranges from 1 to 5,000,000 and starts at the maximum; the
                        // value is read at confirmation time through GetLastKnownSliderValue, not
                        // when the dialog opens.
                        ulong wID = DialogWindow.AddMessage(bname, string.Empty, delegate()
                        {
                            GS_Events.RequestEvent(GS_Events.DevBottles, "ADD_MULTI", bname, null, DialogWindow.GetLastKnownSliderValue);
                        }, true, null, new DialogSliderConfig()
                        {
                            initialValue = max,
                            minValue = 1,
                            maxValue = max
                        });
                        // Copies the current slider value into the dialog body while this dialog,
                        // identified by wID, is current; the delegate returns false once another
                        // window is current.
                        AutoUpdateByDelegate.Create(delegate()
                        {
                            if (DialogWindow.IsCurrent(wID))
                            {
                                DialogWindow.ModifyCurrentBody(DialogWindow.GetLastKnownSliderValue.ToString());
                                return true;
                            }
                            else return false;
                        }, 1);
                    }, exists && btypes[otype] < 13);
                }

                /*-------------------------------------------------------------------------------*/

                AddRightOption("Misc", "Toggle FPS", () =>
                {
                    ClockScript.DrawFPS = !ClockScript.DrawFPS;
                });

                AddRightOption("Misc", "Reset AD Timer", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevResetAd);
                });

                AddRightOption("Misc", "Make me old", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevOldAcc);
                });

                AddRightOption("Misc", "<priceBad>R2R_Mode</>", () =>
                {
                    rankingAsRandom = !rankingAsRandom;
                });

                AddRightOption("Misc", "<yellow>Compare Metadata", () =>
                {
                    DialogWindow.AddMessage("Compare Metadata", "Czy chcesz by serwer przetworzył wszystkie pliki meta? To może zająć ze 2 minuty.", delegate ()
                    {
                        // One lock is shared by all thirty requests; each passes its index, a flag
                        // that is true only for i = 30, and the total of 30.
                        var locker = GlobalLock.Create();
                        locker.minimalTime = 0;
                        for (int i = 1; i <= 30; ++i)
                            GS_Events.RequestEvent(GS_Events.DevCompareMetadata, locker, i, i == 30, 30);
                    });
                });

                AddRightOption("Misc", "Print CyclicEvents", () =>
                {
                    foreach (var item in CyclicEventManager.AllCyclicData)
                        Debug.LogWarning(item);
                });

                AddRightOption("ROOT", "<error>Attack Self", () =>
                {
                    DialogWindow.AddMessage("Samokrzywdzenie", "Nie jest mądrze bić siebie. Czy napewno chcesz się pokrzywdzić?", delegate ()
                    {
                        // The sync shield is shown before the gameplay change is requested, the
                        // same order used by ResetMap.
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Attack, GlobalController.Instance.UserID, Main.COMBAT_TYPE.DEV_SELF);
                    });
                });

                AddRightOption("ROOT", "<cyan>Edit TimeScale", () =>
                {
                    string title = "Edit TimeScale";
                    ulong msgID = DialogWindow.AddMessage(title, string.Empty, delegate ()
                    {
                        // The slider stores time scale times 1000: a value of 250 gives 0.25, and
                        // maxValue 1000 caps the result at 1.0. initialValue converts the current
                        // scale the same way, so 1.0 opens at 1000.
                        Time.timeScale = (float)DialogWindow.GetLastKnownSliderValue / 1000f;
                    }, true, null, new DialogSliderConfig()
                    {
                        initialValue = (int)(Time.timeScale * 1000f),
                        maxValue = 1000
                    });
                    AutoUpdateByDelegate.Create(delegate ()
                    {
                        if (DialogWindow.IsCurrent(msgID))
                        {
                            // Shows the slider value converted the same way as the confirm
                            // delegate, so the preview matches what will be applied.
                            DialogWindow.ModifyCurrentBody("TimeScale: " + (float)DialogWindow.GetLastKnownSliderValue / 1000f);
                            return true;
                        }
                        else return false;
                    }, 1);
                });

                AddRightOption("Misc", "Resurrect Bosses", () =>
                {
                    var lockRB = GlobalLock.Create();
                    lockRB.text = "Trwa odblokowywanie";
                    lockRB.minimalTime = 0;

                    GS_Events.RequestEvent(GS_Events.DevResBoss, lockRB);
                });

                AddLeftOption("Misc", "Uber: Clear Players", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevUberClear);
                });
                AddLeftOption("Misc", "Uber: Cancel Map", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevUberReset);
                });
                AddLeftOption("Misc", "Uber: Force Finish", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevTheEndOfUber);
                });

                AddLeftOption("Misc", "<legend>Max Progress</>", () =>
                {
                    DialogWindow.AddMessage("Max Progress", "This option will max your progress in defence, dungeons and bosses.", delegate ()
                    {
                        GS_Events.RequestEvent(GS_Events.DevProgress);
                    });
                });

                AddLeftOption("Trash", "Arena: Atak Self", () =>
                {
                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                    GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Arena, GlobalController.Instance.UserID);
                });

                AddLeftOption("Trash", "Arena: Ranking Toggle", () =>
                {
                    RankingEntry.devOptionArena = !RankingEntry.devOptionArena;
                });

                AddLeftOption("Trash", "Offers: Toggle", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevOffers);
                    // The server request is sent first, then the local disable flag is flipped;
                    // the local flag is not set from any reply here.
                    SpecialOffersManager.DisableOffers = !SpecialOffersManager.DisableOffers;
                });

                AddLeftOption("Trash", "Offers: Pull", () =>
                {
                    SpecialOffersManager.ResetOffers();
                    SpecialOffersManager.TryPullNew();
                });

                // A method group from MagicalScript is used directly as the click handler instead
                // of a lambda.
                AddRightOption("Trash", "MagicalScript: Toggle", MagicalScript.DevOptionsToggle);

                AddRightOption("Trash", "Crafting: Finish", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevCraftingFinish);
                });

                AddRightOption("Trash", "Crafting: Daily", () =>
                {
                    GS_Events.RequestEvent(GS_Events.DevCraftingDaily);
                });

                /*-------------------------------------------------------------------------------*/
                #endregion
                break;
            case GameplayType.Attack:
            case GameplayType.Defence:
                // Boss mode gets only the single nuke button; the per-side kill buttons are added
                // only outside boss mode.
                if (DungeonHelper.IsBossMode)
                {
                    #region Dungeon Boss Mode (Attack or Defence)

                    AddLeftOption("ROOT", "<statGain>N</><magenta>u</><lightBrown>k</><cyan>e</>", () =>
                    {
                        UnitManager.Instance.DevNukeBoss();
                    });

                    #endregion
                }
                else
                {
                    #region Attack or Defence

                    AddLeftOption("ROOT", "Kill My", () =>
                    {
                        // DevOptionsKillUnits takes 1, 2 or 3 depending on the button; the same
                        // three calls are repeated in the Arena branch.
                        UnitManager.Instance.DevOptionsKillUnits(1);
                    });

                    AddLeftOption("ROOT", "Kill Enemy", () =>
                    {
                        UnitManager.Instance.DevOptionsKillUnits(2);
                    });

                    AddLeftOption("ROOT", "Kill 'Em All", () =>
                    {
                        UnitManager.Instance.DevOptionsKillUnits(3);
                    });

                    AddLeftOption("ROOT", "Destruction", () =>
                    {
                        CombatLogic.DevOptionsDestruction();
                    });

                    // Win is offered in Attack only, never in Defence.
                    if (Main.gameplayType != GameplayType.Defence)
                    {
                        AddLeftOption("ROOT", "Win", () =>
                        {
                            // The steps run in this order: the enemy-side kill call, the
                            // destruction call, then the win finish. Setting showDevOptions to
                            // false lets Update slide the panel away afterwards.
                            UnitManager.Instance.DevOptionsKillUnits(2);
                            CombatLogic.DevOptionsDestruction();
                            UnitManager.Instance.DevFinishWithWin();
                            showDevOptions = false;
                        });
                    }

                    #endregion
                }
                break;
            case GameplayType.Arena:
                #region Arena
                AddLeftOption("ROOT", "Kill My", () =>
                {
                    UnitManager.Instance.DevOptionsKillUnits(1);
                });

                AddLeftOption("ROOT", "Kill Enemy", () =>
                {
                    UnitManager.Instance.DevOptionsKillUnits(2);
                });

                AddLeftOption("ROOT", "Kill 'Em All", () =>
                {
                    UnitManager.Instance.DevOptionsKillUnits(3);
                });
                #endregion
                break;
        }

        /*
            Wszystkie gryplay poza: Village razem z Map.
        */
        if (Main.gameplayType != GameplayType.Village && Main.gameplayType != GameplayType.Edit)
        {
            // Fixed time scale presets are added only outside Village and Edit. Update uses
            // unscaled time, so the panel stays usable after x0 freezes the game.
            AddRightOption("ROOT", "x0", () =>
            {
                Time.timeScale = 0f;
            });

            AddRightOption("ROOT", "x0.5", () =>
            {
                Time.timeScale = 0.5f;
            });

            AddRightOption("ROOT", "x1", () =>
            {
                Time.timeScale = 1f;
            });

            AddRightOption("ROOT", "x2", () =>
            {
                Time.timeScale = 2f;
            });

            AddRightOption("ROOT", "x8", () =>
            {
                Time.timeScale = 8f;
            });
        }

        // In Village the button goes into "Trash", a category created only in the Village branch;
        // every other gameplay type puts it in ROOT.
        AddRightOption((Main.gameplayType == GameplayType.Village ? "Trash" : "ROOT"), "<statGain>Spawn</><lightBrown>Test</><magenta>F</><cyan>X</>", () =>
        {
            GameObject fxtp = Resources.Load<GameObject>("fxTestPrefab");
            // Resources.Load returns null when no "fxTestPrefab" exists in a Resources folder, and
            // a message is shown instead of instantiating.
            if (fxtp == null)
            {
                DialogWindow.AddMessage("Missing", "Could not find 'fxTestPrefab' in 'Resources' folder.");
            }
            else
            {
                GameObject instantiated = Instantiate(fxtp) as GameObject;
                Vector3 posa = CameraElement.MainCamera.GetTransform.position;
                // The copy keeps the camera's x and y but uses a fixed z of -8.
                posa.z = -8f;
                instantiated.transform.position = posa;
            }
        });

        // Runs once after all buttons exist, so every category is laid out with its final button
        // count.
        RepositionOptions();
    }

    /// <summary>
    /// Registers a category and its two containers, and unless parentCategory is null, adds a pair
    /// of navigation buttons, both labelled "~" plus the name: an enter button in the parent and an
    /// exit button inside the new category, in the same column chosen by useLeft. The parent must
    /// already exist. Colour is customColor if given, otherwise one default for children of ROOT
    /// and another for deeper levels.
    /// </summary>
    private void CreateCategory(string categoryName, bool useLeft = true, string parentCategory = "ROOT", Color? customColor = null)
    {
        // Dictionary.Add throws on a duplicate name, so each category can be created only once.
        categories.Add(categoryName, new DevOptionCategory(leftContainer, rightContainer, categoryName));
        leftOptions.Add(categories[categoryName].GetLeftContainer());
        rightOptions.Add(categories[categoryName].GetRightContainer());

        if (parentCategory != null)
        {
            GameObject enterBtn = AddOption(parentCategory, "~" + categoryName, delegate ()
            {
                // Entering a category hides the parent, shows the child and makes it current, then
                // retargets the toggle button to the new left button count.
                currentCategory = categoryName;
                categories[parentCategory].IsVisible = false;
                categories[currentCategory].IsVisible = true;

                RefreshOpenOptionButtonPosition();
            }, useLeft);

            GameObject exitBtn = AddOption(categoryName, "~" + categoryName, delegate ()
            {
                // Exiting shows the parent again and hides the current category before moving
                // currentCategory back to the parent, so the hide still refers to the category
                // being left.
                categories[parentCategory].IsVisible = true;
                categories[currentCategory].IsVisible = false;
                currentCategory = parentCategory;

                RefreshOpenOptionButtonPosition();
            }, useLeft);

            SpriteRenderer sr = enterBtn.GetComponent<SpriteRenderer>();
            Color color = customColor != null ? customColor.Value : (parentCategory == "ROOT" ? new Color(.05f, .95f, 1, 1) : new Color(.45f, 1, .32f, 1));
            exitBtn.GetComponent<SpriteRenderer>().color = color;
            sr.color = color;
        }
    }

    /// <summary>
    /// Routes to the left or right variant so CreateCategory and the bottle loop can pick the
    /// column with a bool.
    /// </summary>
    private GameObject AddOption(string categoryName, string label, SimpleDelegate simpleDelegate, bool isLeft)
    {
        if (isLeft) return AddLeftOption(categoryName, label, simpleDelegate);
        else return AddRightOption(categoryName, label, simpleDelegate);
    }

    /// <summary>
    /// Both Add variants create the button under the column's shared container and then register it
    /// with the named category; an unknown category name throws KeyNotFoundException after the
    /// button has been instantiated.
    /// </summary>
    private GameObject AddLeftOption(string categoryName, string label, SimpleDelegate simpleDelegate)
    {
        GameObject opt = CreateOption(label, simpleDelegate, leftContainer, devButtonPrefabLeft);
        categories[categoryName].AddLeft(opt);
        return opt;
    }

    private GameObject AddRightOption(string categoryName, string label, SimpleDelegate simpleDelegate)
    {
        GameObject opt = CreateOption(label, simpleDelegate, rightContainer, devButtonPrefabRight);
        categories[categoryName].AddRight(opt);
        return opt;
    }

    /// <summary>
    /// Sets the label, click handler, parent container and a readable object name; the label also
    /// appears in the object name, such as "Dev Option (Misc)".
    /// </summary>
    private GameObject CreateOption(string label, SimpleDelegate simpleDelegate, GameObject container, GameObject prefab)
    {
        GameObject opt = Instantiate(prefab);
        TextBoxWidthScript opt_tbws = opt.GetComponentInChildren<TextBoxWidthScript>();
        opt_tbws.SetText(label);
        opt.GetComponent<ButtonScript>().OnClickMethod = simpleDelegate;
        opt.transform.parent = container.transform;
        opt.name = "Dev Option (" + label + ")";

        return opt;
    }

    /// <summary>
    /// Lays out each category with the row heights of both prefabs, then computes the toggle
    /// button's target height from the current category.
    /// </summary>
    private void RepositionOptions()
    {
        float heightL = devButtonPrefabLeft.GetComponent<Renderer>().bounds.size.y;
        float heightR = devButtonPrefabRight.GetComponent<Renderer>().bounds.size.y;
        foreach (var item in categories)
        {
            item.Value.RepositionOptions(heightL, heightR);
        }

        // Progress 1 makes the next Update evaluate the ease at its end, so the button moves to
        // the target in a single frame instead of animating.
        translateProgress = 1f;
        translateFrom = showOptionsButton.gameObject.GetComponent<ScreenSnappingScript>().PointYTranslation;
        // Target height = left buttons / 2 × row height + the toggle button's own height. The
        // float cast keeps halves: 5 left buttons with a 0.4 row and a 0.3 button give 5 / 2 × 0.4
        // + 0.3 = 1.3.
        translateTo = ((float)categories[currentCategory].CountLeftOptions() / 2 * heightL) + showOptionsButton.gameObject.GetComponent<Renderer>().bounds.size.y;
    }

    /// <summary>
    /// Same target as RepositionOptions without laying categories out again; called after a
    /// category switch changes the visible left button count.
    /// </summary>
    private void RefreshOpenOptionButtonPosition()
    {
        float heightL = devButtonPrefabLeft.GetComponent<Renderer>().bounds.size.y;

        translateProgress = 1f;
        translateFrom = showOptionsButton.gameObject.GetComponent<ScreenSnappingScript>().PointYTranslation;
        translateTo = ((float)categories[currentCategory].CountLeftOptions() / 2 * heightL) + showOptionsButton.gameObject.GetComponent<Renderer>().bounds.size.y;
    }

    private void Update()
    {
        // Both slide branches use unscaledDeltaTime, so the panel moves even while Time.timeScale
        // is 0.
        if (showDevOptions)
        {
            float showDestination = 0f;
            if (leftContainerSnapping.PointXTranslation < showDestination)
            {
                // Step = (distance + 0.5) × unscaled delta × 5, so the slide is fast far away and
                // still finishes near the end. Example: 2 units away at 0.02 s per frame moves (2
                // + 0.5) × 0.02 × 5 = 0.25. The right container moves by the same amount in the
                // opposite direction.
                float c = (Mathf.Abs(leftContainerSnapping.PointXTranslation - showDestination) + .5F) * Time.unscaledDeltaTime * 5;
                leftContainerSnapping.PointXTranslation += c;
                rightContainerSnapping.PointXTranslation -= c;
                // An overshoot is clamped, and both containers are set to mirrored final values so
                // they end symmetric.
                if (leftContainerSnapping.PointXTranslation > showDestination)
                {
                    leftContainerSnapping.PointXTranslation = showDestination;
                    rightContainerSnapping.PointXTranslation = -showDestination;
                }
            }
        }
        else
        {
            // The hidden position is one left button width to the left, the same offset Start
            // applies.
            float lLeftLength = -devButtonPrefabLeft.GetComponent<Renderer>().bounds.size.x;
            if (leftContainerSnapping.PointXTranslation > lLeftLength)
            {
                float c = (Mathf.Abs(leftContainerSnapping.PointXTranslation - lLeftLength) + .5F) * Time.unscaledDeltaTime * 5;
                leftContainerSnapping.PointXTranslation -= c;
                rightContainerSnapping.PointXTranslation += c;
                if (leftContainerSnapping.PointXTranslation < lLeftLength)
                {
                    leftContainerSnapping.PointXTranslation = lLeftLength;
                    rightContainerSnapping.PointXTranslation = -lLeftLength;
                }
            }
            else if (currentCategory != "ROOT")
            {
                categories["ROOT"].IsVisible = true;
                categories[currentCategory].IsVisible = false;
                currentCategory = "ROOT";
                RefreshOpenOptionButtonPosition();
                translateProgress = 0f;
            }
        }

        // Progress is clamped to 0..1 when evaluated, and the final frame pushes it past 1, which
        // stops further updates until the next retarget.
        if (translateProgress <= 1f)
        {
            translateProgress += Time.unscaledDeltaTime;
            showOptionsButton.gameObject.GetComponent<ScreenSnappingScript>().PointYTranslation = SpecialMath.EasingBounceOut(Mathf.Clamp01(translateProgress), translateFrom, translateTo - translateFrom, 1);
        }
    }

    /// <summary>
    /// The keyed variant sets the normal view, sends the reset and NewGameExtra requests with the
    /// key, and resets offers locally; unlike the parameterless NewGame it does not reload the map
    /// itself.
    /// </summary>
    private void NewGame(string key)
    {
        Main.CurrView = ViewType.Normal;
        GS_Events.RequestEvent(GS_Events.DevInvadeReset, false);
        GS_Events.RequestEvent(GS_Events.NewGameExtra, key);

        //Dev oferty.
        SpecialOffersManager.ResetOffers();
    }

    /// <summary>
    /// The order matters locally: account change handling runs and gameplayType is set to Village
    /// before GameInitialize is requested, then ResetMap shows the sync shield and asks for the
    /// Village gameplay.
    /// </summary>
    private void NewGame()
    {
        GS_Events.RequestEvent(GS_Events.DevInvadeReset, false);
        Main.OnAccountChange();
        Main.gameplayType = GameplayType.Village;
        GS_Events.RequestEvent(GS_Events.GameInitialize);
        ResetMap();
    }

    /// <summary>
    /// The sync shield is shown before the gameplay change request is sent.
    /// </summary>
    private void ResetMap()
    {
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
    }

    private void MaxResources()
    {
        MaxPremium();
        MaxPrimary();
        MaxSecondary();
    }

    private void MaxPremium()
    {
        // Adds the difference to reach 1,000,000,000: a balance of 250,000 adds 999,750,000. The
        // same total is then reported to the server.
        GameData.AddPremium(1000000000 - GameData.Premium);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "PREMIUM", 1000000000);
    }

    private void MaxPrimary()
    {
        // Adds the full PrimaryLimit amount to the current balance, while the server is sent the
        // limit as the new value.
        GameData.AddPrimary(GameData.VillageOwner.PrimaryLimit);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "PRIMARY", GameData.VillageOwner.PrimaryLimit);
    }

    private void MaxSecondary()
    {
        GameData.AddSecondary(GameData.VillageOwner.SecondaryLimit);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "SECONDARY", GameData.VillageOwner.SecondaryLimit);
    }

    private void ZeroResources()
    {
        ZeroPremium();
        ZeroPrimary();
        ZeroSecondary();
    }

    private void ZeroPremium()
    {
        // Spends exactly the current balance so the local value reaches zero, then reports 0 to
        // the server.
        GameData.SpendPremium(GameData.Premium);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "PREMIUM", 0);
    }

    private void ZeroPrimary()
    {
        GameData.SpendPrimary(GameData.VillageOwner.Primary);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "PRIMARY", 0);
    }

    private void ZeroSecondary()
    {
        GameData.SpendSecondary(GameData.VillageOwner.Secondary);
        GS_Events.RequestEvent(GS_Events.DevSetResource, "SECONDARY", 0);
    }

    private void FillGenerators()
    {
        GS_Events.RequestEvent(GS_Events.DevFillAllGenerators);
    }
}
