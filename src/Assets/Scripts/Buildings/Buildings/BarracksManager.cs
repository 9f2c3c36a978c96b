/*
 * Keeps one registry of barracks, hero platforms and a third list of unit-holding buildings (main
 * building and training camp), exposed through static methods that all go through a single
 * instance. CreateInstance must run before any other member, because each one dereferences that
 * instance; Destroy clears it and, in village gameplay, detaches the pause handler that
 * CreateInstance attached. Buildings enter through the Add methods, which stagger each one's
 * searchTime, and leave through the Remove methods. A building's ID here is its index in its list,
 * so a removal shifts later IDs. Update drives every registered building, and the lookup and
 * selection methods map between buildings, list indexes and map selection.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SmartLocalization;

public class BarracksManager {
    private static BarracksManager instance = null;
    private List <Barracks> barracks;
    private List<HeroPlatform> heroPlatforms;
    /// <summary>
    /// Only MAIN_BUILDING and TRAINING_CAMP buildings are added here, but lookups with any type
    /// other than barracks or hero platform fall through to this list.
    /// </summary>
    private List<BuildingHoldingUnits> otherBuildings;

    private BarracksManager() {
        barracks = new List<Barracks>();
        heroPlatforms = new List<HeroPlatform>();
        otherBuildings = new List<BuildingHoldingUnits>();
    }

    public static List <HeroPlatform> HeroPlatforms {
        get { return instance.heroPlatforms; }
    }

    /// <summary>
    /// A repeated call first runs Destroy, which unsubscribes the old handler, so the pause event
    /// never holds this handler twice.
    /// </summary>
    public static void CreateInstance() {
        if (instance != null) {
            Destroy();
        }
        instance = new BarracksManager();
        if(Main.gameplayType == GameplayType.Village)
        {
            PushController.onPauseGame += HandleonPauseGame;
        }
    }

    /// <summary>
    /// On pause, adds up the remaining respawn time of every platform whose respawn bar is visible,
    /// so despite its name highest is a sum and not a maximum. For example, bars with 30 and 45
    /// left give 75, and a notification is scheduled with (int)75. Nothing is scheduled when no bar
    /// is visible or when CanQueuePush refuses.
    /// </summary>
    static void HandleonPauseGame()
    {
        float highest = 0;
        foreach (HeroPlatform plat in instance.heroPlatforms)
        {
            if (plat.IsRespawnBarVisible)
            {
                highest += plat.RespBar.TimeToEnd;
            }
        }
        if (highest > 0 && NotificationsDialogScript.CanQueuePush("OptionsWindow.Notifications.HeroesResurrect"))
        {
            // Unity's integer Range excludes the upper bound, so r is 1 or 2 and picks one of two
            // translated message keys.
            int r = UnityEngine.Random.Range(1, 3);
            string message = Translate.Simple("Push.full_heroes_health." + r);
            PushController.Instance.SceduleLocalNotification(message, (int)highest, false);
        }

    }

    /// <summary>
    /// Updates every barracks, then every hero platform, then every other building, each in list
    /// order.
    /// </summary>
    public static void Update () {
        foreach (Barracks br in instance.barracks) {
            br.Update();
        }
        foreach (HeroPlatform hp in instance.heroPlatforms) {
            hp.Update();
        }
        foreach(BuildingHoldingUnits bhu in instance.otherBuildings) {
            bhu.Update();
        }
    }

    public static void Destroy() {
        // The instance is cleared before unsubscribing, and unsubscribing happens only in village
        // gameplay, which is where CreateInstance subscribes.
        instance = null;
        if(Main.gameplayType == GameplayType.Village)
        {
            PushController.onPauseGame -= HandleonPauseGame;
        }
    }

    /// <summary>
    /// Buildings of any other type are ignored. The searchTime offset grows with the list: the
    /// first barracks gets 0 and the third gets 2 × BuildingLag.
    /// </summary>
    public static void AddBarracks(Building building) {
        if (building.Type == Building.BUILDING_TYPE.BARRACKS) {
            Barracks barrack = (Barracks)building;
            barrack.searchTime = Building.BuildingLag * instance.barracks.Count;
            instance.barracks.Add(barrack);
        }
 
    }

    public static void AddHeroPlatform(Building building) {
        if (building.Type == Building.BUILDING_TYPE.HERO_PLATFORM) {
            HeroPlatform hPlatform = (HeroPlatform)building;
            // The +4 shifts platform offsets past those of the barracks list: the first platform
            // gets 4 × BuildingLag and the second gets 5 × BuildingLag.
            hPlatform.searchTime = Building.BuildingLag * (instance.heroPlatforms.Count + 4);
            instance.heroPlatforms.Add(hPlatform);
        }

    }

    public static void AddOtherBuilding(Building building)
    {
        
        // Only main building and training camp are accepted, and other types fall through the
        // switch unregistered. The +9 offset gives the first one 9 × BuildingLag.
        switch (building.Type)
        {
            case Building.BUILDING_TYPE.MAIN_BUILDING:
            case Building.BUILDING_TYPE.TRAINING_CAMP:
                BuildingHoldingUnits stinkinBuilding = (BuildingHoldingUnits)building;
                stinkinBuilding.searchTime = Building.BuildingLag * (instance.otherBuildings.Count + 9);
                instance.otherBuildings.Add(stinkinBuilding);
                break;
        }
    }

    /// <summary>
    /// The cast throws if the building is not a Barracks. Removing shifts the index, and so the ID,
    /// of every later barracks, while the searchTime values set at add time stay as they were.
    /// </summary>
    public static void RemoveBarrack(Building building) {
        instance.barracks.Remove((Barracks)building);
    }

    public static void RemoveHeroPlatform(Building building) {
        instance.heroPlatforms.Remove((HeroPlatform)building);
    }

    public static void RemoveOtherBuilding(Building building)
    {
        instance.otherBuildings.Remove((BuildingHoldingUnits)building);
    }

    /// <summary>
    /// Returns the selected building's index in the list for its type, or -1 if it is not
    /// registered. Any type other than barracks or hero platform is searched in the other-buildings
    /// list.
    /// </summary>
    public static int SelectedBuildingToID() {
        Building selected = Map.GetSelectedBuildingInfo().GetBuilding;
        switch (selected.Type) { 
            case Building.BUILDING_TYPE.BARRACKS:
                for(int i = 0; i < instance.barracks.Count; i++) {
                    if(instance.barracks[i].Equals(selected)) {
                        return i;
                    }
                }
                break;
            case Building.BUILDING_TYPE.HERO_PLATFORM:
                for(int i = 0; i < instance.heroPlatforms.Count; i++) {
                    if(instance.heroPlatforms[i].Equals(selected)) {
                        return i;
                    }
                }
                break;
            default:
                for(int i = 0; i < instance.otherBuildings.Count; i++) {
                    if (instance.otherBuildings[i].Equals(selected)) {
                        return i;
                    }
                }
                break;
        }
        return -1;
    }

    /// <summary>
    /// Same search as SelectedBuildingToID, but for a given building, matching with Equals.
    /// </summary>
    public static int BuildingToID(Building building) {
        switch (building.Type) {
            case Building.BUILDING_TYPE.BARRACKS:
                for (int i = 0; i < instance.barracks.Count; i++) {
                    if (instance.barracks[i].Equals(building)) {
                        return i;
                    }
                }
                break;
            case Building.BUILDING_TYPE.HERO_PLATFORM:
                for (int i = 0; i < instance.heroPlatforms.Count; i++) {
                    if (instance.heroPlatforms[i].Equals(building)) {
                        return i;
                    }
                }
                break;
            default:
                for(int i = 0; i < instance.otherBuildings.Count; i++) {
                    if (instance.otherBuildings[i].Equals(building)) {
                        return i;
                    }
                }
                break;
        }
        return -1;
    }

    /// <summary>
    /// No bounds check: ID must be a valid index for the list of bType, otherwise the list indexer
    /// throws. Selection uses SavedPosition truncated to int, while the returned value is the
    /// building's Position.
    /// </summary>
    public static Vector2 SelectBuildingByID(Building.BUILDING_TYPE bType, int ID) {
        switch (bType) {
            case Building.BUILDING_TYPE.BARRACKS:
                Map.SelectBuilding((int)(instance.barracks[ID].SavedPosition.x), (int)(instance.barracks[ID].SavedPosition.y));
                return instance.barracks[ID].Position;
            case Building.BUILDING_TYPE.HERO_PLATFORM:
                Map.SelectBuilding((int)(instance.heroPlatforms[ID].SavedPosition.x), (int)(instance.heroPlatforms[ID].SavedPosition.y));
                return instance.heroPlatforms[ID].Position; 
            default:
                Map.SelectBuilding((int)(instance.otherBuildings[ID].SavedPosition.x), (int)(instance.otherBuildings[ID].SavedPosition.y));
                return instance.otherBuildings[ID].Position;
        }
    }

    /// <summary>
    /// Matches on GS_BuildingID, not on list index as the other ID methods do, and returns null
    /// when no other building has that id.
    /// </summary>
    public static BuildingHoldingUnits GetOtherBuildingByID(int id)
    {
        foreach(BuildingHoldingUnits b in instance.otherBuildings)
        {
            if (b.GS_BuildingID == id)
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Only barracks and hero platforms are counted; every other type, including main building and
    /// training camp, throws a UnityException.
    /// </summary>
    public static int GetBuildingCount(Building.BUILDING_TYPE bType) {
        switch (bType) {
            case Building.BUILDING_TYPE.BARRACKS:
                return instance.barracks.Count;
            case Building.BUILDING_TYPE.HERO_PLATFORM:
                return instance.heroPlatforms.Count;
            default:
                throw new UnityException("Unknown building");;
        }
    }

    /// <summary>
    /// Buildings in the other-buildings list get no range oval change here.
    /// </summary>
    public static void ShowRange(bool show) {
        foreach (Barracks br in instance.barracks) {
            br.ShowRangeOval(show, true);
        }          

        foreach (HeroPlatform hp in instance.heroPlatforms) {
            hp.ShowRangeOval(show, true);
        }
    }

    /// <summary>
    /// Gathers unit IDs from barracks only, grouped by unit type and skipping IDs of -1. A type
    /// with no valid ID gets no key, so an empty result means no barracks holds a valid ID.
    /// </summary>
    public static Dictionary<Unit.UnitType, List<int>> GetAllUnitsIDs() {
        Dictionary<Unit.UnitType, List<int>> ids = new Dictionary<Unit.UnitType, List<int>>();
        foreach(Barracks bar in instance.barracks) {
            List <UnitData> data = bar.GetUnitData();
            foreach(UnitData uData in data) {
                if (uData.UnitID != -1) {
                    if (!ids.ContainsKey(uData.type)) {
                        ids.Add(uData.type, new List<int>());
                    }
                    ids[uData.type].Add(uData.UnitID);
                }
            }
        }
        return ids;
    }

    /// <summary>
    /// Returns the first barracks, in registration order, whose ContainsUnit accepts the id, or
    /// null if none does.
    /// </summary>
    public static Barracks GetUnitHome(int id) {
        foreach(Barracks bar in instance.barracks) {
            if (bar.ContainsUnit(id)) {
                return bar;
            }
        }
        return null;
    }

    /// <summary>
    /// Bounds-checked counterpart of SelectBuildingByID: an out-of-range index, including a
    /// negative one, returns null instead of throwing.
    /// </summary>
    public static Building GetBuildingByArrayID(int arrayID, Building.BUILDING_TYPE type) {
        switch(type) {
            case Building.BUILDING_TYPE.BARRACKS:
                if(arrayID >= 0 && arrayID < instance.barracks.Count) {
                    return instance.barracks[arrayID];
                }
                break;               
            case Building.BUILDING_TYPE.HERO_PLATFORM:
                if(arrayID >= 0 && arrayID < instance.heroPlatforms.Count) {
                    return instance.heroPlatforms[arrayID];
                }
                break;
            default:
                if (arrayID >= 0 && arrayID < instance.otherBuildings.Count)
                {
                    return instance.otherBuildings[arrayID];
                }
                break;
        }
        return null;        
    }

    /// <summary>
    /// Compares uType with each barracks' UnitType property and returns true on the first match; no
    /// unit list is inspected.
    /// </summary>
    public static bool AnyBarrackContainsUnit(Unit.UnitType uType) {
        foreach (Barracks bar in instance.barracks) {
            if (uType == bar.UnitType) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Platform numbers are one-based so that 0 can mean not found; a hero on the second platform
    /// gives 2.
    /// </summary>
    public static int GetPlatformNumber (int heroID)
    {
        for (int i=0; i<HeroPlatforms.Count; ++i)
        {
            if (HeroPlatforms[i].HeroId == heroID) return i+1;
        }
        return 0;
    }

    public static int GetSelectedPlatformNumber ()
    {
        // Uses the same one-based numbering as GetPlatformNumber, with 0 when the selected
        // platform is not registered. The cast throws if the selection is not a HeroPlatform.
        HeroPlatform selected = (HeroPlatform)Map.GetSelectedBuildingInfo().GetBuilding;
        for (int i=0; i<HeroPlatforms.Count; ++i)
        {
            if (HeroPlatforms[i] == selected) return i+1;
        }
        return 0;
    }

    /// <summary>
    /// Wraps past the last platform: with three platforms and the third selected, the first is
    /// chosen. If the selected platform is not in the list, nothing changes.
    /// </summary>
    public static void SelectNextHeroPlatform ()
    {
        HeroPlatform selected = (HeroPlatform)Map.GetSelectedBuildingInfo().GetBuilding;

        HeroPlatform nextPlatform = null;

        for (int i=0; i<HeroPlatforms.Count; ++i)
        {
            if (HeroPlatforms[i] == selected)
            {
                if (HeroPlatforms.Count > i+1)
                    nextPlatform = HeroPlatforms[i+1];
                else
                    nextPlatform = HeroPlatforms[0];

                break;
            }
        }
        if (nextPlatform != null)
        {
            // Selection goes by SavedPosition and the camera scrolls to Position, both truncated
            // to int.
            Map.SelectBuilding((int)nextPlatform.SavedPosition.x, (int)nextPlatform.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)nextPlatform.Position.x, (int)nextPlatform.Position.y, false);
        }
    }

    /// <summary>
    /// Mirrors SelectNextHeroPlatform but wraps the other way: with the first of three selected,
    /// the third is chosen.
    /// </summary>
    public static void SelectPreviousHeroPlatform ()
    {
        HeroPlatform selected = (HeroPlatform)Map.GetSelectedBuildingInfo().GetBuilding;

        HeroPlatform prevPlatform = null;

        for (int i=0; i<HeroPlatforms.Count; ++i)
        {
            if (HeroPlatforms[i] == selected)
            {
                if (0 <= i-1)
                    prevPlatform = HeroPlatforms[i-1];
                else
                    prevPlatform = HeroPlatforms[HeroPlatforms.Count - 1];

                break;
            }
        }
        if (prevPlatform != null)
        {
            Map.SelectBuilding((int)prevPlatform.SavedPosition.x, (int)prevPlatform.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)prevPlatform.Position.x, (int)prevPlatform.Position.y, false);
        }
    }

}
