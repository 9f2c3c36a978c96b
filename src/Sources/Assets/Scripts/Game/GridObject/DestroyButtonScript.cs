/*
 * Keeps the cost label up to date through AutoUpdater. While the button is active, a building is
 * selected and its bar is hidden, the label shows that building's TotalUpgradeCost. The cost uses
 * the primary or secondary resource icon according to the building config's cost type.
 */
using UnityEngine;

public class DestroyButtonScript : BBSButton, IAutoUpdatable {

    public TextBoxWidthScript costLabel;
    private Building.COST_TYPE prevCostType;
    /// <summary>
    /// Starting at -1 makes the first check differ for any non-negative cost, so the label is
    /// written on the first update.
    /// </summary>
    private int prevCost = -1;

    public override void Start()
    {
        AutoUpdater.Register(this);
    }

    public void AutoUpdate()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsBarVisible)
        {
            var upgradeCost = Map.GetSelectedBuildingInfo().TotalUpgradeCost;
            BuildingConfig buildingConfig = BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type);
            // The label text is rebuilt only when the cost or cost type changed.
            if (prevCost != upgradeCost || prevCostType != buildingConfig.costType)
            {
                if (buildingConfig.costType == Building.COST_TYPE.PRIMARY_RESOURCE)
                {
                    costLabel.SetText(SpecialIcons.GetPrimary(upgradeCost));
                }
                else
                {
                    costLabel.SetText(SpecialIcons.GetSecondary(upgradeCost));
                }
                prevCost = upgradeCost;
                prevCostType = buildingConfig.costType;
            }
        }
    }
}
