/*
 * Upgrade config for farms that stores one yield figure per resource type and returns the one
 * matching a Farm.resourceType.
 */
using UnityEngine;

public class FarmUpgradeConfig : UpgradeConfig
{

	public int resourceGen;
	public int trophies;
	public int knowlege;
    public int silver_dust;
    public int evo_dust;
    public int getResourceByFarmLevel(Farm.resourceType resource)
    {

        switch (resource)
        {
            case Farm.resourceType.PRIMARY:
            // PRIMARY and SECONDARY share resourceGen; NOTHING and any unlisted value yield 0.
            case Farm.resourceType.SECONDARY: return resourceGen; 
            case Farm.resourceType.TROPHIES: return trophies;
            case Farm.resourceType.KNOWLEDGE: return knowlege;
            case Farm.resourceType.SILVER_DUST: return silver_dust;
            case Farm.resourceType.EVO_DUST: return evo_dust;
            default: return 0;
        }
    }
}
