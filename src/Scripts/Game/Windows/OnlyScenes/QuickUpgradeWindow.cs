/*
 * Lists buildings in a vertically scrolling, shader-clipped panel. Finish entries for running
 * upgrades come first, then upgrade entries for other buildings, with farms excluded.
 * BeforeWindowIsShown rebuilds every entry through RefreshEntries and SortEntries, which stack the
 * entries and set the scroll limits. It then resets the scroll to the top and updates the clip
 * materials. Update moves the container with ScrollingManagerY, deactivates entries outside the
 * clip area and passes on click permission. A finish entry calls NotifyAboutFinish, which rebuilds
 * the whole list.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

public class QuickUpgradeWindow : GenericWindow
{
    public GameObject shaderClippingArea;
    
    public AddWorkerButton addWorkerButton;
    public TextBox workerLabel;
    public TextBoxWidthScript primaryLabel;
    public TextBoxWidthScript secondaryLabel;
    
    /// <summary>
    /// This is the vertical step between entries. SortEntries and the culling in Update use the
    /// same step and the same order, so their positions agree.
    /// </summary>
    private const float PANEL_HEIGHT = 1.8f;

    /// <summary>
    /// Parent of every entry, so moving it scrolls all of them together.
    /// </summary>
    private GameObject scrollableContainer;
    private ScrollingManagerY scrollManagerY;

    private List<QuickUpgradeEntryScript> allPanels;
    private List<QuickFinishEntryScript> allFinish;
    private GameObject noBuildings;


    public override void OnWindowManagerStart()
    {
        //create container to move
        scrollableContainer = new GameObject("Scrollable Container");
        scrollableContainer.transform.parent = transform;
        scrollableContainer.transform.localPosition = StaticDefinition.Vector3Zero;

        allPanels = new List<QuickUpgradeEntryScript>();
        allFinish = new List<QuickFinishEntryScript>();
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, gameObject);
        // A worker purchase refreshes only the header counters, not the list.
        addWorkerButton.onCompleteAction = RefreshTopPanel;
    }

    public override void BeforeWindowIsShown()
    {
        // The entries are rebuilt first, because SortEntries sets the scroll limits that
        // SetScrollToSoftLimitTop then uses.
        RefreshEntries();

        //prepare scrolling:
        scrollManagerY.SetScrollToSoftLimitTop();
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_Y);

        //progress tasks if needed
        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK68, 1, 0, secondChance: true);
        TasksManager.Synchronize();
    }

    #region update-loop

    void Update()
    {
        if (scrollManagerY.IsScrollChanged)
        {
            scrollableContainer.transform.localPosition = new Vector3(0, scrollManagerY.Scroll, 0);
            // These are the clip area bounds. For example, with an area y of 0 and a height of 6,
            // the top is -3 and the bottom is 3.
            float shaderAreaTopY = scrollManagerY.GetShaderAreaY - scrollManagerY.GetShaderAreaHeight / 2f;
            float shaderAreaBotY = scrollManagerY.GetShaderAreaY + scrollManagerY.GetShaderAreaHeight / 2f;

            // The running offset walks the finish entries and then the upgrade entries, in the
            // same order as SortEntries.
            float localTank = 0;

            foreach(QuickFinishEntryScript qfes in allFinish)
            {
                localTank += PANEL_HEIGHT;

                float localMove = scrollManagerY.Scroll - localTank + (scrollManagerY.GetShaderAreaHeight / 2f);

                // With that example area and a scroll of 0, the first entry gives 0 - 1.8 + 3 =
                // 1.2 and stays active. The fifth entry gives 0 - 9 + 3 = -6, and -6 + 1.8 is
                // below -3, so it is hidden.
                if(localMove + PANEL_HEIGHT < shaderAreaTopY || localMove > shaderAreaBotY)
                {
                    qfes.gameObject.SetActive(false);
                }
                else
                {
                    qfes.gameObject.SetActive(true);
                }
            }

            foreach (QuickUpgradeEntryScript quse in allPanels)
            {
                localTank += PANEL_HEIGHT;

                //notice, scrollingY.Scroll is negative!
                float localMove = scrollManagerY.Scroll - localTank + (scrollManagerY.GetShaderAreaHeight / 2f);
                if (localMove + PANEL_HEIGHT < shaderAreaTopY || localMove > shaderAreaBotY)
                {
                    quse.gameObject.SetActive(false);
                }
                else
                {
                    quse.gameObject.SetActive(true);
                }
            }
        }

        //change click permission if needed
        if (scrollManagerY.IsClickBanChanged)
        {
            // Only when the permission changes does every entry receive it.
            foreach (QuickUpgradeEntryScript quse in allPanels)
            {
                quse.SetClickAllowed = scrollManagerY.IsClickAllowed;
            }

            foreach (QuickFinishEntryScript qfes in allFinish)
            {
                qfes.SetClickAllowed = scrollManagerY.IsClickAllowed;
            }
        }
    }

    #endregion

    private void RefreshTopPanel()
    {
        addWorkerButton.HideIfNeeded();
        // Shows available workers over the limit, for example "2/5".
        workerLabel.SetText(GameData.AvailableWorkers + "/" + GameData.WorkerLimit);
        workerLabel.RenderText();

        primaryLabel.SetText(SpecialIcons.GetPrimary(GameData.Player.Primary));
        secondaryLabel.SetText(SpecialIcons.GetSecondary(GameData.Player.Secondary));
    }

    private void RefreshEntries()
    {
        Title = Translate.Simple("QuickUpgrade.Window");

        // Scrolling is enabled again on every rebuild, because SortEntries disables it when the
        // list is empty.
        scrollManagerY.Enable();

        RefreshTopPanel();

        //destroy panels
        foreach (QuickUpgradeEntryScript dummy in allPanels)
        {
            // Every entry is destroyed and recreated on each refresh; none is reused.
            Destroy(dummy.gameObject);
        }
        allPanels.Clear();

        foreach (QuickFinishEntryScript dummy in allFinish)
        {
            Destroy(dummy.gameObject);
        }
        allFinish.Clear();

        //load templates
        GameObject template1 = Resources.Load<GameObject>("GUI/Prefabs/QuickFinishEntry");
        GameObject template = Resources.Load<GameObject>("GUI/Prefabs/QuickUpgradeEntry");

        //load data to display
        Map.ShortestBuildingStruct buildStruct = Map.GetShortestUpgradeBuildings();

        foreach (Building b in buildStruct.shortestCurrentUpgradeBuildings)
        {
            GameObject panel = Instantiate(template1) as GameObject;
            panel.transform.parent = scrollableContainer.transform;
            panel.transform.localScale = StaticDefinition.Vector3One;

            QuickFinishEntryScript script = panel.GetComponent<QuickFinishEntryScript>();

            script.Initialize(b, this);
            allFinish.Add(script);
        }

        foreach (Map.ShortestBuilding s in buildStruct.shortestUpgradeBuildings)
        {
            // Farms never get an upgrade entry.
            if (s.building.Type != Building.BUILDING_TYPE.FARM)
            {
                GameObject panel = Instantiate(template) as GameObject;
                panel.transform.parent = scrollableContainer.transform;
                panel.transform.localScale = StaticDefinition.Vector3One;

                QuickUpgradeEntryScript script = panel.GetComponent<QuickUpgradeEntryScript>();

                script.Initialize(s);
                allPanels.Add(script);
            }
        }

        if (buildStruct.shortestCurrentUpgradeBuildings.Count == 0 && buildStruct.shortestUpgradeBuildings.Count == 0)
        {
            // The empty message is created once and kept while the list stays empty. It is
            // destroyed as soon as any building appears.
            if (noBuildings == null)
            {
                noBuildings = Instantiate(
                    Resources.Load<GameObject>("GUI/Prefabs/NoBuildings")) as GameObject;
                noBuildings.transform.parent = scrollableContainer.transform;
                noBuildings.transform.localScale = StaticDefinition.Vector3One;

                TextBox tbNoBuildings = noBuildings.GetComponent<TextBoxReference>().textbox;
                tbNoBuildings.SetText(Translate.Simple("QuickUpgrade.MaxBuildings"));
                tbNoBuildings.RenderText();
            }
        }
        else if (noBuildings != null)
        {
            Destroy(noBuildings);
            noBuildings = null;
        }

        SortEntries();
    }

    
    private void SortEntries()
    {
        float tank = 0;

        //sort finish
        foreach (QuickFinishEntryScript qfes in allFinish)
        {
            // Entries start at y = 2.3 and step down by PANEL_HEIGHT.
            qfes.gameObject.transform.localPosition = new Vector3(0, 2.3f - tank, 0);
            tank += PANEL_HEIGHT;
        }

        //sort active upgrades
        foreach (QuickUpgradeEntryScript quse in allPanels)
        {
            quse.gameObject.transform.localPosition = new Vector3(0, 2.3f - tank, 0);
            tank += PANEL_HEIGHT;
        }

        bool wasNoBuildingActivatedNow = false;

        //sort no building text
        if (noBuildings != null)
        {
            // The empty message goes below any entries, and its 1.4 height counts toward the
            // scroll limit.
            noBuildings.transform.localPosition = new Vector3(0, 2.3f - tank, 0);
            tank += 1.4f;//that's font size

            //make sure we won't be able to do anything 
            scrollManagerY.Disable();
            scrollManagerY.ForceScrollChange();

            wasNoBuildingActivatedNow = true;
        }

        scrollManagerY.SetSoftScrollLimitTop = -1;//default best val when there is no scrolling
        // The lowest scroll is the stacked height minus the clip height plus the clip y, and it is
        // never less than the top limit. For example, five entries stack to 9, so with a height of
        // 6 and a y of 0 the limit is 3. Two entries stack to 3.6, giving -2.4, which is clamped
        // to -1 and leaves no scroll range.
        float scrollLimit = tank - scrollManagerY.GetShaderAreaHeight +
                            scrollManagerY.GetShaderAreaY;

        if (scrollLimit < scrollManagerY.GetSoftScrollLimitTop)
        {
            scrollLimit = scrollManagerY.GetSoftScrollLimitTop;
        }

        scrollManagerY.SetSoftScrollLimitBot = scrollLimit;

        //move scroll if needed (important when no buildings are upgraded)
        if (wasNoBuildingActivatedNow)
        {
            // Snaps the container to the top limit, because scrolling is now disabled.
            scrollableContainer.transform.localPosition =
                new Vector3(0, scrollManagerY.GetSoftScrollLimitTop, 0);
        }
    }

    public void NotifyAboutFinish(QuickFinishEntryScript qfes)
    {
        // The whole list is rebuilt rather than removing only the finished entry.
        RefreshEntries();//this is a slightly lame solution
    }
}
