/*
 * Singleton registry of towers, created by CreateInstance and dropped by Destroy, that fires the
 * towers on each update and toggles their range display. Only basic and dungeon towers are added.
 */
using System.Collections.Generic;

public class TowerManager {

    static TowerManager instance = null;
    private List<TowerBuilding> towers = new List<TowerBuilding>();

    TowerManager() {
        towers = new List<TowerBuilding>();
    }

    public static List<TowerBuilding> Towers {
        get { return instance.towers; }
    }

    public static void CreateInstance() {
        if (instance != null) {
            Destroy();
        }
        instance = new TowerManager();
    }

    public static void Update () {
        // No tower fires while a speech bubble is visible or once the battle is finished. Of the
        // rest, only towers with health above zero and no freeze sources fire.
        if (SpeechBubble.IsVisible || UnitManager.Instance.finishBattle) return;

        foreach (TowerBuilding towerBuilding in instance.towers) {
            if (towerBuilding.CurrentHealth > 0 && towerBuilding.TowerFreezeSources == 0) {
                towerBuilding.FireUpdate();
            }
        }
    }

    /// <summary>
    /// Outside village gameplay nothing changes unless forceChange is set, and a selected tower
    /// always keeps its range shown whatever show says.
    /// </summary>
    public static void ShowTowersRange(bool show, bool forceChange = false) {
        if(Main.gameplayType == GameplayType.Village || forceChange) {
            foreach (TowerBuilding towerBuilding in instance.towers) {
                if (towerBuilding.IsSelected) {
                    towerBuilding.ShowRangeView(true);
                }
                else {
                    towerBuilding.ShowRangeView(show);
                }
            }
        }
    }

    public static void Destroy() {
        instance = null;
    }

    public static void AddTower(Building building) {
        if (building.Type == Building.BUILDING_TYPE.BASIC_TOWER || 
            building.Type == Building.BUILDING_TYPE.DUNGEON_TOWER) {
            instance.towers.Add((TowerBuilding)building);
        }
    }

    public static void RemoveTower(Building building) {
        instance.towers.Remove((TowerBuilding)building);
    }
}
