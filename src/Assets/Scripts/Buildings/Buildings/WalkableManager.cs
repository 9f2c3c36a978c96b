/*
 * Caches one bool array per building type, built on first request and shared afterwards.
 * CreateInstance must run before any lookup, and Destroy drops the whole cache. Types with the
 * same layout get equal contents but separate array instances.
 */
using System.Collections.Generic;

public class WalkableManager {
    static WalkableManager instance = null;
    private Dictionary<Building.BUILDING_TYPE, bool[]> walkableArrays;
    
    WalkableManager() {
        walkableArrays = new Dictionary<Building.BUILDING_TYPE, bool[]>();
    }

    public static void CreateInstance() {
        if (instance != null) {
            Destroy();
        }
        instance = new WalkableManager();
    }

    /// <summary>
    /// The first call for a type builds and stores the array, and later calls return that same
    /// instance, so a caller that changes it changes it for every other caller. A type with no case
    /// stores and returns null.
    /// </summary>
    public static bool[] GetWalkableArray(Building.BUILDING_TYPE type) {
        if (instance.walkableArrays.ContainsKey(type)) {
            return instance.walkableArrays[type];
        }
        else {
            bool[] walkArray = instance.CreateWalkableArray(type);
            instance.walkableArrays.Add(type, walkArray);
            return walkArray;
        }
    }

    private bool[] CreateWalkableArray(Building.BUILDING_TYPE type) {
        switch (type) {
            case Building.BUILDING_TYPE.BASIC_TOWER:
            case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
            case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
            case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
            case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
            case Building.BUILDING_TYPE.DECORATION_TYPE1:
            case Building.BUILDING_TYPE.DECORATION_TYPE2:
            case Building.BUILDING_TYPE.MAGIC_SHOP:
            case Building.BUILDING_TYPE.HERO_SHOP:
            case Building.BUILDING_TYPE.TRAINING_CAMP:
            case Building.BUILDING_TYPE.GUILDHALL:
            case Building.BUILDING_TYPE.QUESTHALL:
            case Building.BUILDING_TYPE.EDITOR_JAIL:
            case Building.BUILDING_TYPE.DUNGEON_TOWER:
            case Building.BUILDING_TYPE.DECORATION_TYPE3:
                // Nine entries, with only the middle one false.
                return new bool[] { true, true, true,
                                    true, false, true,
                                    true, true, true};
            case Building.BUILDING_TYPE.HERO_PLATFORM:
            case Building.BUILDING_TYPE.EDITOR_PORTAL:
            case Building.BUILDING_TYPE.DECORATION_TYPE4:
            case Building.BUILDING_TYPE.FARM:
                return new bool[] { true, true, true,
                                    true, true, true,
                                    true, true, true};
            case Building.BUILDING_TYPE.MAIN_BUILDING:
            case Building.BUILDING_TYPE.BARRACKS:
                // Sixteen entries, written here in rows of five, of which four are false.
                return new bool[] { 
                    true, true,  true,  true,  true,
                    false,false, true,  true, false,
                    false,true,  true,  true,  true,
                    true };
            case Building.BUILDING_TYPE.WALL:
            case Building.BUILDING_TYPE.OBSTACLE_PRIMARY:
            case Building.BUILDING_TYPE.OBSTACLE_SECONDARY:
            case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK:
            case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY:
                // A single false entry for walls, obstacles and the no-spawn walk and walk-fly
                // editor types.
                return new bool[] { false };
            case Building.BUILDING_TYPE.MOAT:
            case Building.BUILDING_TYPE.DECORATION_ALPHABET:
            case Building.BUILDING_TYPE.EDITOR_NO_SPAWN:
                // A single true entry.
                return new bool[] { true};
            default:
                // Any other type gets null, which GetWalkableArray caches as well.
                return null;
        }
    }

    public static void Destroy() {
        instance = null;
    }
}
