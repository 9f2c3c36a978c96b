using System.Collections.Generic;
using System.Linq;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

public class VillageTests : GameTest
{
    /// <summary>
    /// The type most tests build, so that one Config call sets its cost, time and health per level.
    /// </summary>
    const Building.BUILDING_TYPE Decoration = Building.BUILDING_TYPE.DECORATION_TYPE1;

    // A ground unit as the pathfinder sees it, built with the game's prefab-free Unit constructor.
    sealed class Walker : Unit
    {
        /// <summary>
        /// The unit is made from a texture instead of a prefab, with a full one-point health bar
        /// and its tile set through DataPosX and DataPosY.
        /// </summary>
        public Walker(int x, int y) : base(UnitType.VIKING)
        {
            CreateFromTexture("Walker", "Unit/viking");
            healthBar = new SimpleHealthBar(true, false);
            healthBar.MaxValue = 1;
            healthBar.CurrentValue = 1;
            DataPosX = x;
            DataPosY = y;
        }

        /// <summary>
        /// Shows the pathfinder's result, which the pathfinder test reads from both ends.
        /// </summary>
        public LinkedList<Vector2> Path { get { return path; } }
    }

    public VillageTests()
    {
        // Managers are created in this order. The three frames at the end let the scene settle,
        // and clearing the requests afterwards keeps whatever setup sent out of the tests' Sent
        // checks.
        Main.gameplayType = GameplayType.Village;
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        CheatDetectionManager.Reset();
        ElementManager.Create();
        ElementManager.Add("MiscFolder", new GameObject("Misc"));
        ElementManager.Add("GUI", camera);
        AutoUpdater.Create();
        CameraElement.Create();
        CacheManager.CreateInstance();
        ResourceManager.CreateInstance();
        ResourceManager.ClearAll();
        GameData.CreateInstance(true);
        BuildingPrefab.Reset();
        Map.CreateInstance(40, 40);
        WalkableManager.CreateInstance();
        BarracksManager.CreateInstance();
        CombatLogic.CreateInstance();
        TowerManager.CreateInstance();
        TasksManager.CreateInstance();
        new GameObject("GlobalController").AddComponent<GlobalController>();
        ResourceManager.PreloadStaticPush("Buildings/Prefabs/Base3x3", new GameObject("Base3x3"));
        RunFrames(3);
        GameSparksServer.Requests.Clear();
    }

    // The building's config as the server's metadata gives it, and the object its prefab would be.
    internal static void Config(Building.BUILDING_TYPE type, string upgrades)
    {
        // The JSON holds one entry for the type, and each object in upgrades is one level: the
        // first is level 1, the second level 2. With Time 0 a level is built at once.
        CacheManager.PreSave();
        CacheManager.SaveConfigCache(("{\"" + type + "\":{\"Might\":1,\"CostType\":\"PRIMARY_RESOURCE\",\"Upgrades\":[" + upgrades + "]}}").toJsonDict());
        CacheManager.PostSave();
        CacheManager.DeserializeCache(type);
        // Types whose config names no prefab get none. The others get an empty object with
        // BuildingPrefabProperties, registered under the prefab name so the building's load finds
        // it.
        if (BuildingConfig.Load(type).prefabName == null)
            return;
        GameObject prefab = new GameObject(type.ToString());
        prefab.AddComponent<BuildingPrefabProperties>();
        ResourceManager.PreloadStaticPush(BuildingConfig.Load(type).prefabName, prefab);
    }

    // A decoration standing in the village, as the village's load puts it there.
    static Building Loaded(int x, int y, int id, int level = 1)
    {
        // LoadBuilding places the building without paying or sending a buy, which is why the
        // refusal test finds no BUILDING_BUY after loading one. The id stands in for the server's
        // id that the events carry.
        Building building = new DecorationType1(x, y, level);
        building.GS_BuildingID = id;
        building.LoadBuilding();
        return building;
    }

    /// <summary>
    /// SingleOrDefault throws if an event was sent twice, so each check also asserts the event went
    /// out at most once.
    /// </summary>
    static new GSData Sent(string eventKey)
    {
        return GameSparksServer.Requests.SingleOrDefault(r => r.GetString("eventKey") == eventKey);
    }

    [Fact]
    public void PlaceBuildingSpendsItsCostTakesItsTilesAndSendsTheBuy()
    {
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        GameData.LoadPlayerPrimary(250);
        // The answer's ID 7 becomes the building's GS_BuildingID. Paying 100 from 250 leaves the
        // 150 asserted below.
        GameSparksServer.SetAnswer("BUILDING_BUY", "{\"DATA\":{\"Success\":{\"ID\":7,\"TotalTime\":0}}}");

        Building building = new DecorationType1(10, 12, 1);
        Map.SelectBuildingViaCode(building);
        Map.SaveNewBuildingPosition();
        RunFrames(3);

        Assert.True(building.IsBuilt);
        Assert.Equal(150, GameData.Player.Primary);
        // Tile 11,13 lies inside the footprint of a building placed at 10,12.
        Assert.Same(building, Map.GetBuilding(11, 13));
        GSData sent = Sent("BUILDING_BUY");
        Assert.Equal("DECORATION_TYPE1", sent.GetString("TYPE"));
        Assert.Equal(10, sent.GetInt("X"));
        Assert.Equal(12, sent.GetInt("Y"));
        Assert.Equal(0, sent.GetInt("PREMIUM"));
        Assert.Equal(7, building.GS_BuildingID);
    }

    [Fact]
    public void PlacementIsRefusedOnTakenTilesAndWhenThePlayerCannotPay()
    {
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        Building standing = Loaded(10, 12, 1);
        GameData.LoadPlayerPrimary(250);

        // Placed at 11,13, this building overlaps the one standing at 10,12, so the save is
        // refused and the tile keeps its owner.
        Building overlapping = new DecorationType1(11, 13, 1);
        Map.SelectBuildingViaCode(overlapping);
        Map.SaveNewBuildingPosition();
        Assert.False(overlapping.IsBuilt);
        Assert.Same(standing, Map.GetBuilding(11, 13));
        // Unselecting clears the refused building before the next one is selected.
        Map.UnselectBuilding();

        // 99 is one short of the level-1 cost of 100, so nothing is spent, placed or sent.
        GameData.LoadPlayerPrimary(99);
        Building unpaid = new DecorationType1(20, 20, 1);
        Map.SelectBuildingViaCode(unpaid);
        Map.SaveNewBuildingPosition();
        RunFrames(3);

        Assert.False(unpaid.IsBuilt);
        Assert.Null(Map.GetBuilding(20, 20));
        Assert.Equal(99, GameData.Player.Primary);
        Assert.Null(Sent("BUILDING_BUY"));
    }

    [Fact]
    public void UpgradeSelectedBuildingRaisesItsLevelSpendsTheCostAndSendsTheUpgrade()
    {
        // Upgrading to level 2 costs that level's 300, so 500 becomes 200.
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50},{\"Time\":0,\"Cost\":300,\"Health\":80}");
        Building building = Loaded(5, 5, 3);
        GameData.LoadPlayerPrimary(500);

        Map.SelectBuildingViaCode(building);
        Map.UpgradeSelectedBuilding(false);
        RunFrames(3);

        Assert.Equal(2, building.UpgradeLevel);
        Assert.Equal(200, GameData.Player.Primary);
        GSData sent = Sent("BUILDING_UPGRADE");
        Assert.Equal(3, sent.GetInt("ID"));
        Assert.Equal(0, sent.GetInt("PREMIUM"));
    }

    [Fact]
    public void UpgradeIsRefusedWhenThePlayerCannotPayOrTheLevelIsTheLast()
    {
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50},{\"Time\":0,\"Cost\":300,\"Health\":80}");
        Building unpaid = Loaded(5, 5, 3);
        Building last = Loaded(15, 15, 4, 2);
        // 299 is one short of level 2's 300. The second building is already at level 2, the last
        // level configured, so it has nothing to upgrade to even once 1000 is loaded.
        GameData.LoadPlayerPrimary(299);

        Map.SelectBuildingViaCode(unpaid);
        Map.UpgradeSelectedBuilding(false);
        GameData.LoadPlayerPrimary(1000);
        Map.SelectBuildingViaCode(last);
        Map.UpgradeSelectedBuilding(false);
        RunFrames(3);

        Assert.Equal(1, unpaid.UpgradeLevel);
        Assert.Equal(2, last.UpgradeLevel);
        // Primary stays at 1000 because neither upgrade spent anything after the reload.
        Assert.Equal(1000, GameData.Player.Primary);
        Assert.Null(Sent("BUILDING_UPGRADE"));
    }

    [Fact]
    public void CancelUpgradeGivesHalfTheCostAndTheWorkerBack()
    {
        // Level 2 takes 90 seconds, so the upgrade is still running when it is cancelled.
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50},{\"Time\":90,\"Cost\":300,\"Health\":80}");
        Building building = Loaded(5, 5, 3);
        GameData.LoadPlayerPrimary(500);
        // With one worker the upgrade takes it, which the assert after the upgrade checks.
        GameData.WorkerLimit = GameData.AvailableWorkers = 1;
        // the upgrade's bar and scaffold as their prefabs hold them
        ProgressBarShaderScript bar = Prefab("GUI/Prefabs/BuildingBar").AddComponent<ProgressBarShaderScript>();
        bar.textBox = bar.gameObject.AddComponent<CatlikeCoding.TextBox.TextBox>();
        Prefab("Buildings/Prefabs/Scaffold3x3");
        ElementManager.Add("WorldGUI", new GameObject("WorldGUI"));
        ResourceManager.PreloadStaticPush("FxPrefabs/xBuildDust", new GameObject("xBuildDust"));
        Map.SelectBuildingViaCode(building);
        Map.UpgradeSelectedBuilding(false);
        Assert.Equal(0, GameData.AvailableWorkers);

        Map.GetSelectedBuildingInfo().CancelUpgrade();
        RunFrames(3);

        Assert.Equal(1, GameData.AvailableWorkers);
        // 500 minus the 300 cost is 200; cancelling gives back half of 300, so 200 plus 150 is
        // 350.
        Assert.Equal(350, GameData.Player.Primary);
        Assert.Equal(1, building.UpgradeLevel);
        Assert.Equal(3, Sent("BUILDING_UPGRADE_CANCEL").GetInt("ID"));
    }

    [Fact]
    public void CameraSentToATileEndsOverIt()
    {
        CameraElement.MainCameraComponent.orthographic = true;
        InputManager.CreateIfNullAndReset();
        DraggableCamera.Reset();
        // After the reset the zoom is 8 within a range of 7 to 14.4, which makes (8 - 7) / (14.4 -
        // 7), about 0.135.
        Assert.Equal((8f - 7f) / (14.4f - 7f), DraggableCamera.GetZoomPercent(), 3);

        DraggableCamera.FocusCameraOnTile(12, 20);
        // Focusing moves the camera at once to the tile's screen position.
        Assert.Equal(Isometric.MapToScreen(12, 20), (Vector2)CameraElement.MainCameraComponent.transform.position);

        // Scrolling moves the camera over frames: 28 frames of 0.25 seconds give it 7 seconds of
        // game time to arrive, and the position is then compared to three decimals.
        DraggableCamera.ScrollCameraToTile(25, 18);
        for (int i = 0; i < 28; i++)
        {
            RunFrames(1, 0.25f);
            DraggableCamera.Update();
        }
        Vector2 position = CameraElement.MainCameraComponent.transform.position;
        Assert.Equal(Isometric.MapToScreen(25, 18).x, position.x, 3);
        Assert.Equal(Isometric.MapToScreen(25, 18).y, position.y, 3);
    }

    [Fact]
    public void MoveBuildingTakesItsNewTilesAndSendsTheMove()
    {
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        Building building = Loaded(5, 5, 3);

        Map.SelectBuildingViaCode(building);
        // The building moves from 5,5 to 20,21. Saving takes the new tiles, frees the old one and
        // sends the move with the building's id.
        Map.MoveBuilding(20, 21);
        Map.SaveNewBuildingPosition();
        RunFrames(3);

        Assert.Same(building, Map.GetBuilding(20, 21));
        Assert.Null(Map.GetBuilding(5, 5));
        GSData sent = Sent("BUILDING_MOVE");
        Assert.Equal(3, sent.GetInt("ID"));
        Assert.Equal(20, sent.GetInt("X"));
        Assert.Equal(21, sent.GetInt("Y"));
    }

    [Fact]
    public void MoveOntoAnotherBuildingGoesBackToItsPlace()
    {
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        Building building = Loaded(5, 5, 3);
        Building other = Loaded(10, 10, 4);

        Map.SelectBuildingViaCode(building);
        // At 9,9 the moved building would overlap the one loaded at 10,10, whose footprint covers
        // 9,9. The save then puts it back at 5,5 and sends no move.
        Map.MoveBuilding(9, 9);
        Map.SaveNewBuildingPosition();
        RunFrames(3);

        Assert.Equal(new Vector2(5, 5), building.Position);
        Assert.Same(building, Map.GetBuilding(5, 5));
        Assert.Same(other, Map.GetBuilding(9, 9));
        Assert.Null(Sent("BUILDING_MOVE"));
    }

    [Fact]
    public void QuickUpgradeListsTheUpgradableBuildingsFromTheShortestUpgrade()
    {
        // Each hall's next upgrade is the level above its own: the level-1 hall's takes 600
        // seconds and the level-2 hall's 60. The level-3 hall has no further level and is left
        // out.
        Config(Building.BUILDING_TYPE.QUESTHALL, "{\"Time\":0,\"Cost\":100,\"Health\":50},{\"Time\":600,\"Cost\":200,\"Health\":60},{\"Time\":60,\"Cost\":300,\"Health\":70}");
        Config(Decoration, "{\"Time\":0,\"Cost\":100,\"Health\":50},{\"Time\":10,\"Cost\":300,\"Health\":80}");
        Building first = new QuestHall(5, 5, 1);
        Building second = new QuestHall(10, 5, 2);
        Building last = new QuestHall(15, 5, 3);
        foreach (Building building in new[] { first, second, last })
            building.LoadBuilding();
        // This decoration's next upgrade takes only 10 seconds, yet the list asserted below does
        // not hold it.
        Loaded(20, 5, 1);

        List<Map.ShortestBuilding> list = Map.GetShortestUpgradeBuildings().shortestUpgradeBuildings;

        // The list is ordered from the shortest upgrade time to the longest, so the level-2 hall
        // with 60 seconds comes before the level-1 hall with 600.
        Assert.Equal(new[] { second, first }, list.Select(b => b.building));
        Assert.Equal(new[] { 60, 600 }, list.Select(b => b.time));
    }

    [Fact]
    public void WalkabilityFollowsTheBuildingsWalkableTiles()
    {
        Config(Building.BUILDING_TYPE.QUESTHALL, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        Config(Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK, "{\"Time\":0,\"Cost\":0,\"Health\":1}");
        new QuestHall(10, 10, 1).LoadBuilding();
        new NoSpawnWalk(20, 20, 1).LoadBuilding();

        // The hall's tile at 10,10 is blocked, while 9,11 and open ground at 30,30 are walkable.
        Assert.False(Map.IsWalkable(10, 10));
        Assert.True(Map.IsWalkable(9, 11));
        Assert.True(Map.IsWalkable(30, 30));
        // The NoSpawnWalk tile is blocked by default but walkable when the third argument is true.
        // The hall stays blocked either way.
        Assert.False(Map.IsWalkable(20, 20));
        Assert.True(Map.IsWalkable(20, 20, true));
        Assert.False(Map.IsWalkable(10, 10, true));
    }

    [Fact]
    public void StoragesHoldTheOwnersResourceUpToTheirCapacities()
    {
        // Locks and an achievement whose condition is a primary storage at level 2 are set up
        // before the storages load, and the level-2 storage below meets that condition.
        LockManager.CreateLocks();
        AchievementManager.CreateInstance();
        AchievementManager.Load("[{\"ID\":1,\"RewardKey\":\"PREMIUM\",\"ConditionKey\":\"PRIMARY_STORAGE_LEVEL\",\"Levels\":[{\"RewardValue\":5,\"ConditionValue\":2}]}]".toJsonArray());
        Config(Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE, "{\"Time\":0,\"Cost\":100,\"Health\":50,\"Capacity\":1000},{\"Time\":0,\"Cost\":200,\"Health\":60,\"Capacity\":1500}");
        // The storage prefab needs StorageBuildingPrefabProperties. Empty renderer arrays give its
        // low, half and high fill levels nothing to draw.
        StorageBuildingPrefabProperties parts = ResourceManager.LoadStatic(BuildingConfig.Load(Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE).prefabName).AddComponent<StorageBuildingPrefabProperties>();
        parts.storageLowRenderers = parts.storageHalfRenderers = parts.storageHighRenderers = new SpriteRenderer[0];
        // a full storage's tooltip is a prefab that the project does not hold
        GameData.CanShowToolTip = false;
        GameData.LoadPlayerPrimary(0);
        // Level 2 holds 1500 and level 1 holds 1000, as configured above.
        ResourceStorage big = new PrimaryResourceStorage(5, 5, 2);
        ResourceStorage small = new PrimaryResourceStorage(10, 5, 1);
        big.LoadBuilding();
        small.LoadBuilding();

        // Of the 1700 added, the bigger storage takes 1500 and the smaller one the remaining 200.
        GameData.AddPrimary(1700);
        Map.Update();
        Assert.Equal(1500, big.StoredResource);
        Assert.Equal(200, small.StoredResource);

        // Spending 1000 of the 1700 leaves 700, all of it in the bigger storage, while the smaller
        // one is emptied.
        Assert.True(GameData.SpendPrimary(1000));
        Map.Update();
        Assert.Equal(700, big.StoredResource);
        Assert.Equal(0, small.StoredResource);
    }

    [Fact]
    public void GameDataRefusesWhatThePlayerLacksAndKeepsWorkersWithinTheLimit()
    {
        GameData.LoadPlayerSecondary(50);
        GameData.LoadPremium(5);
        GameData.WorkerLimit = 1;
        GameData.AvailableWorkers = 1;

        // 51 is one more secondary than the 50 held, and 6 one more premium than the 5 held. Both
        // are refused with nothing spent, while spending exactly 5 premium leaves 0.
        Assert.False(GameData.SpendSecondary(51));
        Assert.False(GameData.SpendPremium(6));
        Assert.True(GameData.SpendPremium(5));
        Assert.Equal(50, GameData.Player.Secondary);
        Assert.Equal(0, GameData.Premium);

        // With a limit of 1 the first worker is taken and the second request is refused. Returning
        // twice still leaves one available worker, never more than the limit.
        Assert.True(GameData.UseWorker());
        Assert.False(GameData.UseWorker());
        GameData.ReturnWorker();
        GameData.ReturnWorker();
        Assert.Equal(1, GameData.AvailableWorkers);
    }

    [Fact]
    public void PathfinderLeadsAUnitAroundBlockedTilesToItsTargetBuilding()
    {
        Config(Building.BUILDING_TYPE.QUESTHALL, "{\"Time\":0,\"Cost\":100,\"Health\":50}");
        Config(Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK, "{\"Time\":0,\"Cost\":0,\"Health\":1}");
        Building hall = new QuestHall(20, 20, 1);
        hall.LoadBuilding();
        // A wall of NoSpawnWalk tiles at x = 12 from y = 16 to 24 stands between the walker at
        // 5,20 and the hall at 20,20.
        for (int y = 16; y <= 24; y++)
            new NoSpawnWalk(12, y, 1).LoadBuilding();
        new GameObject("Astar").AddComponent<Astar>();
        Walker walker = new Walker(5, 20);
        walker.TargetBuilding = hall;
        // One frame lets the new Astar component start before anything is queued, and a frame
        // after each AddToQueue lets the queued path be worked out.
        RunFrames(1);

        Astar.AddToQueue(walker);
        RunFrames(1);

        Assert.NotEmpty(walker.Path);
        Assert.DoesNotContain(walker.Path, p => p.x == 12 && p.y >= 16 && p.y <= 24);
        // The path's first node is on a tile of the target hall and its last node is the unit's
        // next step, one tile on from 5,20 at 6,20.
        Vector2 end = walker.Path.First.Value;
        Assert.Same(hall, Map.GetBuilding((int)end.x, (int)end.y));
        Assert.Equal(new Vector2(6, 20), walker.Path.Last.Value);

        // A unit standing on a blocked tile keeps its first step off it.
        Walker blocked = new Walker(12, 20);
        blocked.TargetBuilding = hall;
        Astar.AddToQueue(blocked);
        RunFrames(1);
        // From inside the wall at 12,20, the next step is 13,20, towards the hall.
        Assert.Equal(new Vector2(13, 20), blocked.Path.Last.Value);
    }

    // A hero's respawn bar ends, and the hero is back, when its time is run to the second.
    [Fact]
    public void HeroRespawnBarEndsWhenItsTimeIsRun()
    {
        ElementManager.Add("WorldGUI", new GameObject("WorldGUI"));
        GameObject prefab = Prefab("GUI/Prefabs/HeroRespawnBar");
        ProgressBarShaderScript bar = prefab.AddComponent<ProgressBarShaderScript>();
        bar.textBox = Child<CatlikeCoding.TextBox.TextBox>(prefab);
        bar.foreground = new GameObject("Foreground");
        bool respawned = false;
        // The bar runs for 2 seconds. With DynamicDelta set to 1, three updates count 3 seconds,
        // which is enough to complete it and call OnCompleteMethod.
        HeroRespawnBar respawn = new HeroRespawnBar(2);
        respawn.OnCompleteMethod = () => respawned = true;
        typeof(CoreScript).GetProperty("DynamicDelta").SetValue(null, 1f);

        for (int i = 0; i < 3; i++)
            AutoUpdater.Update();
        // DynamicDelta is static, so it is set back to 0 after the updates.
        typeof(CoreScript).GetProperty("DynamicDelta").SetValue(null, 0f);

        Assert.True(respawned);
        Assert.True(respawn.IsDestroyed());
    }

    // A moat's mesh: a second moat of the same sprite gets its white mesh after the first one was coloured.
    [Fact]
    public void SecondMoatGetsItsMeshAfterTheFirstIsColoured()
    {
        // Both moats use the same sprite and the same triangle. Only the first is coloured while
        // they are built.
        Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        AnyMeshRenderer[] moats = new AnyMeshRenderer[2];
        for (int i = 0; i < moats.Length; i++)
        {
            moats[i] = new GameObject("Moat").AddComponent<AnyMeshRenderer>();
            moats[i].sprite = sprite;
            moats[i].vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0, 0.5f, 0) };
            moats[i].uvs = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) };
            moats[i].triangles = new[] { 0, 1, 2 };
            if (i == 0)
                moats[i].SetColor(Color.red);
        }

        moats[1].SetColor(Color.white);

        // The second moat's mesh is white while the first keeps red, so colouring one moat does
        // not change the other's mesh.
        Assert.Equal((Color32)Color.white, moats[1].GetComponent<MeshFilter>().sharedMesh.colors32[0]);
        Assert.Equal((Color32)Color.red, moats[0].GetComponent<MeshFilter>().sharedMesh.colors32[0]);
    }

    [Fact]
    public void BuyWorkerSpendsPremiumAddsAWorkerAndSendsTheBuy()
    {
        DialogWindow dialog = CreateDialogWindow();
        GameData.LoadPremium(300);
        GameData.WorkerLimit = 1;
        GameData.AvailableWorkers = 0;
        // The frame lets the button start before it is clicked.
        AddWorkerButton button = new GameObject("AddWorkerButton").AddComponent<AddWorkerButton>();
        RunFrames(1);

        // The click opens the dialog. AutoUpdate runs the dialog once before its accept button
        // confirms the purchase.
        button.OnClickMethod();
        dialog.AutoUpdate();
        dialog.accept[0].OnClickMethod();
        RunFrames(3);

        // The purchase costs 250 of the 300 premium. It raises the limit from 1 to 2 and makes the
        // new worker available.
        Assert.Equal(50, GameData.Premium);
        Assert.Equal(2, GameData.WorkerLimit);
        Assert.Equal(1, GameData.AvailableWorkers);
        Assert.NotNull(Sent("WORKER_BUY"));
    }
}
