/*
 * Shows a detail popup with production and limit for the primary or secondary resource when the
 * matching resource bar is clicked, and places it under that bar. Activate hides the popup and
 * wires both bar buttons to ShowDetailBox. The popup hides itself whenever a window is open.
 */
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

public class HUDPopupScript : MonoBehaviour
{
    public GameObject box;
    public GameObject primary;
    public GameObject secondary;
    public TextBox info;

    public void Activate()
    {
        gameObject.SetActive(false);
        ElementManager.Get<ButtonScript>("PrimaryResourceBar").OnClickMethod =
			() => { ShowDetailBox (Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR); };

		ElementManager.Get<ButtonScript>("SecondaryResourceBar").OnClickMethod =
			() => { ShowDetailBox (Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR); };        
    }

    private string GetResourceInfo(Building.BUILDING_TYPE generatorType)
    {        
        BuildingConfig config = BuildingConfig.Load (generatorType);
		HashSet<Building> buildings = Map.ListAllBuildingsByType(generatorType);
		int generation = 0;
		// The foreach casts each listed building to ResourceGenerator. Finished generators add the
		// resourceGen of their current upgrade, whose config index is UpgradeLevel - 1.
		foreach (ResourceGenerator building in buildings) 
        {
            if (!building.IsUnderConstruction)
            {
                GeneratorUpgradeConfig upgrade = ((GeneratorUpgradeConfig)config.Upgrades[building.UpgradeLevel - 1]);
                generation += upgrade.resourceGen;
            }
		}
		// The guild modifier for the generator type scales the sum, and the result is truncated.
		// For example, 100 + 150 with a modifier of 1.1 gives 275.
		generation = (int)(generation * GameData.Player.GetGuildMod (generatorType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ?
            GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR :
            GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR));

		string info = Translate.Simple("Production") + ": " + SpecialMath.FormatNumber (generation) + " / h ";
        int max = generatorType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? GameData.Player.PrimaryLimit : GameData.Player.SecondaryLimit;
        info += "\nMax: " + SpecialMath.FormatNumber(max);
		return info;
    }

    public void ShowDetailBox(Building.BUILDING_TYPE generatorType)
    {
        info.SetText(this.GetResourceInfo(generatorType));
        info.RenderText();
		float boxPosition = generatorType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? primary.transform.position.y : secondary.transform.position.y;
        // The box keeps its x and z and sits 0.88 units below the chosen bar.
        box.gameObject.transform.position = new Vector3(box.gameObject.transform.position.x, boxPosition - 0.88f, box.gameObject.transform.position.z);
        gameObject.SetActive(true); 
    }

    public void CloseDetailBox()
    {
        gameObject.SetActive(false); 
    }

    void Update()
    {
        // Closes the popup while any window is open.
        if (gameObject.activeInHierarchy && WindowManager.CurrentWindow != WindowType.NONE)
        {
            CloseDetailBox();
        }
    }
}
