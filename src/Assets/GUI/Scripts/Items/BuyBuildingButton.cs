/*
 * Shop entry for one building type. A ManualActivation overload stores the type and upgrade level,
 * then commonActivation spawns a half-scale preview model under the button, fills the name and
 * cost labels from BuildingConfig, and installs the buy and info click handlers. Buying goes
 * through Map.SelectBuildingIfPossible, or first through a premium-worker request when no worker
 * is free and the build takes time. Update polls the Map counts every frame and switches the
 * button between its normal look and a desaturated, disabled look when the available count reaches
 * the maximum. It uses isColored so the material swap runs only when that state changes.
 */
using UnityEngine;

public class BuyBuildingButton : BuyStuffButton
{
    public TextBoxWidthScript counterLabel;
    public TextBoxWidthScript costLabel;
    public TextBoxWidthScript nameLabel;
    public ButtonScript infoButton;
    public GameObject[] hideWhenDisabled;

    /// <summary>
    /// Set only by the ManualActivation overloads; level is 1-based and selects
    /// config.Upgrades[level - 1].
    /// </summary>
    private Building.BUILDING_TYPE buildingType;
    private int level;

    public Building.BUILDING_TYPE BuildingType { get { return buildingType; } }

    /// <summary>
    /// True while the disabled, desaturated look is applied; Update compares against it so
    /// materials and children are toggled only on a change of limit state.
    /// </summary>
    private bool isColored = false;

    public void ManualActivation(BuildingLevelPair building)
    {
        this.buildingType = building.building;
        this.level = building.level;
        commonActivation();
    }

    /// <summary>
    /// A bare type is treated as level 1, so the first upgrade entry supplies the cost and build
    /// time.
    /// </summary>
    public void ManualActivation(Building.BUILDING_TYPE building)
    {
        this.buildingType = building;
        this.level = 1;
        commonActivation();
    }

    /// <summary>
    /// Must run after buildingType and level are set, because the config lookup and both click
    /// handlers read them.
    /// </summary>
    private void commonActivation()
    {
        // The preview model is always built at level 1, whatever level the button sells, and is
        // parented to this button.
        var buildingPrefab = new BuildingPrefab(this.buildingType, 1, transform, true);
        Vector2 shopOffset = buildingPrefab.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;
        // Positions the preview by the prefab's own shopOffset, shifted down by 0.32 and to z
        // -0.05.
        buildingPrefab.GetTransform().localPosition = new Vector3(shopOffset.x, -0.32f + shopOffset.y, -0.05f);
        buildingPrefab.GetTransform().localScale = new Vector3(0.5f, 0.5f, 1.0f);

        // Resetting this lets the next Update re-check the limit and reapply the disabled look if
        // the count is already at maximum.
        isColored = false;
        BuildingConfig config = BuildingConfig.Load(buildingType);
        // Level 1 reads Upgrades[0]; a level above the number of entries throws here.
        UpgradeConfig upgradeConfig = config.Upgrades[level - 1];
        nameLabel.SetText("<clipX>" + Translate.Simple(config.name));
        // Stays null when the cost is zero; string concatenation treats null as empty, so a free
        // building shows only the alternate cost, or nothing.
        string cost = null;

        if (upgradeConfig.cost != 0)
        {
            switch (config.costType)
            {
                case Building.COST_TYPE.PRIMARY_RESOURCE:
                    cost = SpecialIcons.GetPrimaryX(upgradeConfig.cost);
                    break;
                case Building.COST_TYPE.SECONDARY_RESOURCE:
                    cost = SpecialIcons.GetSecondaryX(upgradeConfig.cost);
                    break;
                case Building.COST_TYPE.PREMIUM:
                    cost = SpecialIcons.GetPremiumX(upgradeConfig.cost);
                    break;
                // Any cost type other than the three handled ones aborts activation.
                default: throw new UnityException("Unknown Cost Type");
            }
        }

        //Farm settings
        if(buildingType == Building.BUILDING_TYPE.FARM)
        {
            // Only the farm preview gets its FlowerController started, with the secondary resource
            // type.
            buildingPrefab.prefabGameObject.GetComponent<FlowerController>().StartFarming(Farm.resourceType.SECONDARY, 0, -1);
        }
        

        // Optional second price in another currency; both strings are joined in one label, e.g. a
        // primary cost followed by a secondary cost.
        string costAlt = null;
        if (upgradeConfig.costAlt != 0)
        {
            switch (config.costTypeAlt)
            {
                case Building.COST_TYPE.PRIMARY_RESOURCE:
                    costAlt = SpecialIcons.GetPrimaryX(upgradeConfig.costAlt);
                    break;
                case Building.COST_TYPE.SECONDARY_RESOURCE:
                    costAlt = SpecialIcons.GetSecondaryX(upgradeConfig.costAlt);
                    break;
                case Building.COST_TYPE.PREMIUM:
                    costAlt = SpecialIcons.GetPremiumX(upgradeConfig.costAlt);
                    break;
                default: throw new UnityException("Unknown Cost Type");
            }
        }

        costLabel.SetText(cost + costAlt);

        // Direct placement is allowed when a worker is free or the upgrade has zero build time;
        // the window closes only if the map accepts the selection.
        OnClickMethod = delegate
        {
            if (GameData.IsWorkerAvailable || upgradeConfig.time == 0)
            {
                if (Map.SelectBuildingIfPossible(buildingType, level))
                {
                    WindowManager.CloseWindow(false, true);
                }
            }
            else
            {
                // Without a free worker the window closes first, and the selection is deferred to
                // the callback passed to RequestPremiumWorker.
                WindowManager.CloseWindow(false, true);
                UpgradeButtonScript.RequestPremiumWorker(delegate { Map.SelectBuildingIfPossible(buildingType, level); });
            }
        };

        infoButton.OnClickMethod = delegate
        {
            // The cast expects the building with ID 0 to be a MainBuilding.
            MainBuilding mb = (MainBuilding)Map.FindBuildingByID(0);
            BuildingConfig mainBuildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.MAIN_BUILDING);

            int unlockLevel = -1;
            // Scans main building upgrade entries from the current upgrade level up to the
            // maximum; entry i is reported as level i + 1. Example: with UpgradeLevel 3, a match
            // in entry 4 reports level 5.
            for (int i = mb.UpgradeLevel; i < mb.GetMaxUpgradeLevel(); i++)
            {
                foreach (NewBuildingNode node in ((MainBuildingUpgradeConfig)(mainBuildingConfig.Upgrades[i])).newBuildings)
                {
                    if (node.buildingType == buildingType)
                    {
                        unlockLevel = i + 1;
                        // Pushing i to the maximum ends the outer loop once break leaves the inner
                        // one, so the first matching level wins.
                        i = mb.GetMaxUpgradeLevel();
                        break;
                    }
                }
            }

            string dialogMessage = Translate.Simple(config.description);

            // -1 means no remaining main building level lists this type, so only the description
            // is shown.
            if (unlockLevel != -1)
            {
                dialogMessage += "\n" + Translate.Var("Dialog.ShopNexUnlock", unlockLevel.ToString());
            }

            DialogWindow.AddMessage(Translate.Simple(config.name), dialogMessage);
        };

        ForceRightMaterials();
    }

    /// <summary>
    /// The counter text is rewritten every frame; enable state and materials change only on
    /// transitions.
    /// </summary>
    void Update()
    {
        counterLabel.SetText("<clipX>" + Map.GetAvailabeBuildingCount(buildingType) + "/" + Map.GetMaximumBuildingCount(buildingType));
        int maxBuildingCount = Map.GetMaximumBuildingCount(buildingType);

        if (Map.GetAvailabeBuildingCount(buildingType) == maxBuildingCount)
        {
            if (!isColored)
            {
                isColored = true;
                // Set to 1.0 while disabled; re-enabling restores 0.9 below.
                onPressResize = 1.0f;
                Disable();

                SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
                // The info button gets the plain clip material so it keeps its normal look on a
                // disabled entry.
                SpecialMath.SetChildAndParentMaterials(infoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));

                hideWhenDisabled.ForEach(go => go.SetActive(false));

                // Re-activates the counter after the hide pass only when some buildings are
                // allowed, so a 0/0 counter stays as hideWhenDisabled left it.
                if (maxBuildingCount > 0)
                {
                    counterLabel.gameObject.SetActive(true);
                }
            }
        }
        else if (isColored)
        {
            isColored = false;
            onPressResize = 0.9f;
            Enable();

            SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
            hideWhenDisabled.ForEach(go => go.SetActive(true));
        }
    }
}
