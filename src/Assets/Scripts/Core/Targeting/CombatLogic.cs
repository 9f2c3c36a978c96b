/*
 * Static front over one CombatLogic instance that tracks enemy buildings in a battle: which count
 * as targets, how many there were and how many were lost, storage ids, and stolen gold and meat.
 * CreateInstance must be called before any other member, since each one reads the instance field.
 * Buildings are registered with createListTargetBuilding, which skips types in the excluded list,
 * and removed with removeItemFromList as they fall.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatLogic
{
    /// <summary>
    /// Replaces any previous instance, so every counter, list and exclusion change starts fresh.
    /// </summary>
    public static void CreateInstance()
    {
        if( instance != null )
        {
            Destroy();
        }
        instance = new CombatLogic();
    }

    public static void Destroy()
    {
        instance = null;
    }

    public static List<Building.BUILDING_TYPE> GetUnDestroBuilding {
        get {
            return instance.unDestroBuilding;
        }
    }

    public static int StoragesPrimaryID
    {
        get
        {
            return instance.storagesPrimaryID;
        }
        set
        {
            instance.storagesPrimaryID = value;
        }
    }

    public static int StoragesSecondaryID
    {
        get
        {
            return instance.storagesSecondaryID;
        }
        set
        {
            instance.storagesSecondaryID = value;
        }
    }

    public static int StolenGold
    {
        get
        {
            return instance.stolenGold;
        }
        set
        {
            instance.stolenGold = value;
        }
    }

    public static int StolenMeat
    {
        get
        {
            return instance.stolenMeat;
        }
        set
        {
            instance.stolenMeat = value;
        }
    }

    public static int GetHowManyBuildingsEnemyhad
    {
        get
        {
            return instance.howManyBuildingsEnemyhad;
        }
    }

    public static int GetHowManyBuildingEnemyLost
    {
        get
        {
            return instance.howManyBuildingEnemyLost;
        }
    }

    public static void ResetAllID()
    {
        instance.storagesPrimaryID = 0;
        instance.storagesSecondaryID = 0;
    }

    public static void createListTargetBuilding( Building setBuilding )
    {
        // Buildings whose type is in the excluded list are neither listed nor counted. Each call
        // with a non-excluded type adds the building and raises the count.
        bool createList = true;

        for( int i = 0; i < instance.unDestroBuilding.Count; i++ )
        {
            if( instance.unDestroBuilding[i] == setBuilding.Type )
            {
                createList = false;
                break;
            }
        }

        if( createList )
        {
            instance.enemyBuildingList.Add( setBuilding );
            instance.howManyBuildingsEnemyhad++;
        }
    }

    public static int returnCountEnemyBuildingList()
    {
        return instance.enemyBuildingList.Count;
    }

    public static List<Building> returnListEnemyBuilding()
    {
        return instance.enemyBuildingList;
    }

    public static void removeItemFromList( Building building )
    {
        // Walls are never removed or counted. For other types, the lost counter rises even when
        // the building was not in the list.
        if( building.Type != Building.BUILDING_TYPE.WALL )
        {
            instance.enemyBuildingList.Remove( building );
            instance.howManyBuildingEnemyLost++;
        }
    }

    public static void DevOptionsDestruction()
    {
        // Every listed building has its health set to zero, walking from the end, and the list is
        // then emptied without raising the lost counter.
        for( int i = instance.enemyBuildingList.Count - 1; i >= 0; --i )
        {
            instance.enemyBuildingList[i].CurrentHealth = 0;
        }

        instance.enemyBuildingList.Clear();
    }

    public static void AllowPortalTargeting()
    {
        // Changes to the excluded list affect only buildings registered afterwards. Remove drops
        // one occurrence, while LockTargetingHeroPlatforms adds another entry on each call.
        instance.unDestroBuilding.Remove( Building.BUILDING_TYPE.EDITOR_PORTAL );
    }

    public static void LockTargetingHeroPlatforms()
    {
        instance.unDestroBuilding.Add( Building.BUILDING_TYPE.HERO_PLATFORM );
    }

    /// <summary>
    /// Returns true as soon as any listed building matches any of the given types, and false when
    /// either collection is empty.
    /// </summary>
    public static bool FindTypeBuildingInEnemyBuildingList( System.Collections.Generic.IEnumerable<Building.BUILDING_TYPE> bTypeList )
    {
        foreach( Building building in returnListEnemyBuilding() )
        {
            foreach( Building.BUILDING_TYPE building_TYPE in bTypeList )
            {
                if( building.Type == building_TYPE )
                    return true;
            }
        }
        return false;
    }

    private	int howManyBuildingsEnemyhad;
    private	int howManyBuildingEnemyLost;
    private static	CombatLogic instance;

    private int storagesPrimaryID;
    private int storagesSecondaryID;
    private int stolenGold;
    private int stolenMeat;

    private List<Building> enemyBuildingList = new List<Building>();

    /// <summary>
    /// Types never registered as targets: decorations, moat, wall, editor markers, portal, dungeon
    /// tower and farm.
    /// </summary>
    private List<Building.BUILDING_TYPE> unDestroBuilding = new List<Building.BUILDING_TYPE> { Building.BUILDING_TYPE.DECORATION_ALPHABET,
        Building.BUILDING_TYPE.DECORATION_TYPE1,
        Building.BUILDING_TYPE.DECORATION_TYPE2,
        Building.BUILDING_TYPE.DECORATION_TYPE3,
        Building.BUILDING_TYPE.DECORATION_TYPE4,
        Building.BUILDING_TYPE.MOAT,
        Building.BUILDING_TYPE.WALL,
        Building.BUILDING_TYPE.EDITOR_NO_SPAWN,
        Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK,
        Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY,
        Building.BUILDING_TYPE.EDITOR_PORTAL,
        Building.BUILDING_TYPE.DUNGEON_TOWER,
        Building.BUILDING_TYPE.FARM
    };
}
