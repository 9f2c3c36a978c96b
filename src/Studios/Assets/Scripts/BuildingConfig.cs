/*
 * Holds building settings as plain serializable data: a per-kind upgrade class for each building
 * family, all extending UpgradeConfig, plus BuildingConfig. BuildingConfig caches one instance per
 * building type in a static dictionary. Load creates a default entry on the first request for a
 * type. PostProcessData later scales the health of every cached upgrade level once, using
 * per-level multipliers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

#region Generators
[Serializable]
public class GeneratorUpgradeConfig : UpgradeConfig
{
    public int resourceGen;
    public int capacity;
}
#endregion

#region Warning
[Serializable]
public class DecorationAlphabetConfig : UpgradeConfig
{
    /// <summary>
    /// XmlSerializer writes this field as an attribute named Symbol; the other public fields here
    /// are written as elements.
    /// </summary>
    [XmlAttribute("Symbol")]
    public char symbol;
}
#endregion

#region Barracks
[Serializable]
public class BarracksUpgradeConfig : UpgradeConfig
{
    public int capacity;
    public int range;
}
#endregion

#region GuildHall
[Serializable]
public class GuildHallUpgradeConfig : UpgradeConfig
{
    public double gpCost;
}
#endregion

#region HeroPlatform
[Serializable]
public class HeroPlatformUpgradeConfig : UpgradeConfig
{
    public int range;
}
#endregion

#region MagicShop
[Serializable]
public class MagicShopUpgradeConfig : UpgradeConfig
{
    public int slots;
}
#endregion

#region MainBuilding
[Serializable]
public class MainBuildingUpgradeConfig : UpgradeConfig
{
    public NewBuildingNode[] newBuildings;

    [Serializable]
    public struct Unlocks
    {
        public int Barracks;
        public int Storage;
        public int Tower;
        public int MagicShop;
        public int Farm;
        public int Misc;

        /// <summary>
        /// Produces text such as { Barracks: 1, Storage: 2, Tower: 0, MagicShop: 0, Farm: 1, Misc:
        /// 0 }.
        /// </summary>
        public override string ToString()
        {
            return "{ Barracks: " + Barracks + ", Storage: " + Storage + ", Tower: " + Tower + ", MagicShop: " + MagicShop + ", Farm: " + Farm + ", Misc: " + Misc + " }";
        }
    }

    public Unlocks unlocks;
}
#endregion

#region Moat
[Serializable]
public class MoatUpgradeConfig : UpgradeConfig 
{
    public float movement;
}
#endregion

#region Storage
[Serializable]
public class StorageUpgradeConfig : UpgradeConfig
{
    public int capacity;
}
#endregion

#region Tower
[Serializable]
public class TowerUpgradeConfig : UpgradeConfig
{
    public int damage;
    public int range;
}
#endregion

[Serializable]
public class UpgradeConfig
{
    public int time;
    public int cost;
    /// <summary>
    /// The only field that PostProcessData rescales.
    /// </summary>
    public int health;
    public int costAlt;
}

[Serializable]
public class NewBuildingNode
{
    public Building.BUILDING_TYPE buildingType;
    public int addedCount;
}

[Serializable]
public class BuildingConfig
{
	public string name;
	public string description;
	public Building.BUILDING_TYPE buildingType;
	public Building.COST_TYPE costType;
	public Building.COST_TYPE costTypeAlt;
	public int might;
	public string prefabName;

	public UpgradeConfig[] Upgrades;

	private bool isPostProcessed;

    private static Dictionary<Building.BUILDING_TYPE, BuildingConfig> configs = new Dictionary<Building.BUILDING_TYPE, BuildingConfig>();

    /// <summary>
    /// Lazily builds and caches the config, so later calls return the same instance. Name and
    /// description are key strings such as Building.DECORATION_TYPE1 and
    /// Building.DECORATION_TYPE1.Description. The prefab path is lowercased, e.g.
    /// Buildings/Prefabs/decoration_type1, and the three EDITOR_NO_SPAWN types get no prefab.
    /// Upgrades is left unset here.
    /// </summary>
    public static BuildingConfig Load(Building.BUILDING_TYPE type)
    {
        if (!configs.ContainsKey(type))
        {
            BuildingConfig config = new BuildingConfig();

            config.name = "Building." + type.ToString();
            config.description = "Building." + type.ToString() + ".Description";
            config.buildingType = type;

            if (type == Building.BUILDING_TYPE.EDITOR_NO_SPAWN ||
                type == Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK ||
                type == Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY)
            {
                config.prefabName = null;
            }
            else
            {
                config.prefabName = "Buildings/Prefabs/" + type.ToString().ToLower();
            }

            configs.Add(type, config);
        }

        return configs[type];
    }

    /// <summary>
    /// Every cached config's Upgrades array must be filled in before this runs. The isPostProcessed
    /// flag stops repeat calls from scaling a config twice, while configs cached since the last
    /// call are still covered.
    /// </summary>
    public static void PostProcessData(float[] multipliers)
    {
        foreach (KeyValuePair<Building.BUILDING_TYPE, BuildingConfig> kvp in configs)
        {
            if (kvp.Value.isPostProcessed)
            {
                continue;
            }

            for (int i = 0; i < kvp.Value.Upgrades.Length; i++)
            {
                // Levels past the end of the array reuse the last multiplier: with three
                // multipliers, level 5 uses multipliers[2].
                float mult = multipliers[Mathf.Clamp(i, 0, multipliers.Length - 1)];

                kvp.Value.Upgrades[i].health = SpecialMath.GoodLookingRounding(kvp.Value.Upgrades[i].health * mult);
            }

            kvp.Value.isPostProcessed = true;
        }
    }
}
