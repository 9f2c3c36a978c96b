using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// The village grid: the tiles with the buildings standing on them, the selected building and the
/// connection builder of walls and moats, the spawn blocks around the buildings, the storages and
/// the building counters unlocked by the main building.
/// </summary>
public class Map
{
	//---------------------------------------------- DEFINITIONS -----------------------------------------------------------------
	public enum ShortestBuildingInfo
	{
		READY,
		TOWN_HALL
	}

	/// <summary>
	/// A building that can be upgraded, with the time of its next upgrade
	/// </summary>
	public struct ShortestBuilding
	{
		public Building building;
		public ShortestBuildingInfo info;
		public int time;
	}

	public struct ShortestBuildingStruct
	{
		public List<Building> shortestCurrentUpgradeBuildings;
		public List<ShortestBuilding> shortestUpgradeBuildings;
	}

	private const float SPAWN_BORDER_SHOW_TIME = 3f;
	private const float SPAWN_BORDER_FLASH_TIME = 1.5f;
	private const float SPAWN_BORDER_Z = 1f;
	private const float DUNGEON_TILE_Z = 900f;

	//---------------------------------------------- VARIABLES --------------------------------------------------------------------
	private static Map instance = null;

	private int width;
	private int height;
	private Building[,] tiles;
	private int[,] spawnBlocks;

	private SelectedBuilding selected;
	private BuildingInfo selectedInfo;
	private bool justUnselected;
	private bool startBuildingMode;

	// walls / moats drawn in a line from the selected new one
	private bool connectionBuilderActive;
	private List<Building> connectedBuildings = new List<Building>();

	private List<ResourceStorage> primaryStorages = new List<ResourceStorage>();
	private List<ResourceStorage> secondaryStorages = new List<ResourceStorage>();
	private int lastPrimary = -1;
	private int lastSecondary = -1;

	private Dictionary<Building.BUILDING_TYPE, int> maximumCounters = new Dictionary<Building.BUILDING_TYPE, int>();
	private Dictionary<Building.BUILDING_TYPE, int> buildingCounters = new Dictionary<Building.BUILDING_TYPE, int>();
	// walls and moats left in the editor's stash
	private Dictionary<Building.BUILDING_TYPE, int> connectableCounters = new Dictionary<Building.BUILDING_TYPE, int>();

	private GameObject folder;

	private List<GameObject> borders = new List<GameObject>();
	private bool bordersDirty = true;
	private bool bordersActive;
	private bool spawnFieldsVisible;
	private bool spawnFieldsLocked;
	private float combatBordersTime;
	private Color bordersColor = new Color(1f, 1f, 1f, 0.5f);

	private List<GameObject> dungeonTiles = new List<GameObject>();
	private int dungeonMagicNum;

	private Map(int width, int height)
	{
		this.width = width;
		this.height = height;
		tiles = new Building[width, height];
		spawnBlocks = new int[width, height];
	}

	public static void CreateInstance(int width, int height)
	{
		instance = new Map(width, height);
	}

	public static void Update()
	{
		instance.justUnselected = false;

		MapController.Update();

		if (instance.combatBordersTime > 0f)
			instance.combatBordersTime -= Time.deltaTime;
		RefreshBorders();

		if (Main.gameplayType == GameplayType.Village)
		{
			// storages show what the owner has
			if (instance.primaryStorages.Count > 0 && GameData.VillageOwner.Primary != instance.lastPrimary)
				RefreshPrimaryStorages();
			if (instance.secondaryStorages.Count > 0 && GameData.VillageOwner.Secondary != instance.lastSecondary)
				RefreshSecondaryStorages();
		}
	}

	/// <summary>
	/// Forgets the scene objects of the map when its scene is destroyed
	/// </summary>
	public static void DestroyTemporaryData()
	{
		instance.selected = null;
		instance.selectedInfo = null;
		instance.connectionBuilderActive = false;
		instance.connectedBuildings.Clear();
		instance.borders.Clear();
		instance.dungeonTiles.Clear();
		instance.folder = null;
	}

	//---------------------------------------------- PROPERTIES -------------------------------------------------------------
	public static int MapWidth { get { return instance.width; } }

	public static int MapHeight { get { return instance.height; } }

	public static bool JustUnselected { get { return instance.justUnselected; } }

	public static bool StartBuildingMode { get { return instance.startBuildingMode; } }

	public static void TurnOffStartBuildingMode()
	{
		instance.startBuildingMode = false;
	}

	public static List<ResourceStorage> PrimaryStoragesList { get { return instance.primaryStorages; } }

	public static List<ResourceStorage> SecondaryStoragesList { get { return instance.secondaryStorages; } }

	//---------------------------------------------- TILES -----------------------------------------------------------------
	#region Tiles
	public static bool IsInBorders(int x, int y)
	{
		return x >= 0 && y >= 0 && x < instance.width && y < instance.height;
	}

	public static void ClampToBorders(ref int x, ref int y)
	{
		x = Mathf.Clamp(x, 0, instance.width - 1);
		y = Mathf.Clamp(y, 0, instance.height - 1);
	}

	public static Building GetBuilding(int x, int y)
	{
		return IsInBorders(x, y) ? instance.tiles[x, y] : null;
	}

	public static void SetBuildingTile(int x, int y, Building building)
	{
		if (IsInBorders(x, y))
			instance.tiles[x, y] = building;
	}

	public static void UnsetBuildingTile(int x, int y)
	{
		if (IsInBorders(x, y))
			instance.tiles[x, y] = null;
	}

	public static bool IsBuilding(int x, int y)
	{
		return GetBuilding(x, y) != null;
	}

	public static bool IsBuildingDestro(int x, int y)
	{
		Building building = GetBuilding(x, y);
		return building != null && building.IsDestroyed;
	}

	/// <summary>
	/// Do both tiles hold the same building?
	/// </summary>
	public static bool CompareBuilding(int x1, int y1, int x2, int y2)
	{
		Building building = GetBuilding(x1, y1);
		return building != null && building == GetBuilding(x2, y2);
	}

	public static Building.BUILDING_TYPE GetBuildingTypeOnPosition(int x, int y)
	{
		Building building = GetBuilding(x, y);
		return building == null ? Building.BUILDING_TYPE.UNKNOWN : building.Type;
	}

	public static bool GetBuildingDragOnPosition(int x, int y)
	{
		Building building = GetBuilding(x, y);
		return building != null && building.Drag;
	}

	public static float GetBuildingMovementValue(int x, int y)
	{
		return GetBuilding(x, y).MovementValue;
	}

	/// <summary>
	/// Can a unit walk on the tile? Ranged units ignore the low obstacles (walls, no walk fields) they shoot over.
	/// </summary>
	public static bool IsWalkable(int x, int y, bool ignoreLowObstacles = false)
	{
		Building building = GetBuilding(x, y);
		if (building == null || building.IsDestroyed || building.IsTileWalkable(x, y))
			return true;

		return ignoreLowObstacles && (building.Type == Building.BUILDING_TYPE.WALL || building.Type == Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK);
	}

	/// <summary>
	/// The closest walkable tile around the point, null when there is none
	/// </summary>
	public static Vector2? IsAnyFreeSpaceNearPoint(int x, int y)
	{
		Point? free = FindNearest(x, y, 1, (tx, ty) => IsInBorders(tx, ty) && IsWalkable(tx, ty));
		return free.HasValue ? new Vector2(free.Value.x, free.Value.y) : (Vector2?)null;
	}

	/// <summary>
	/// The tile closest to (x, y) where fits holds, searched ring by ring from the given radius; null when there is none
	/// </summary>
	private static Point? FindNearest(int x, int y, int fromRadius, System.Func<int, int, bool> fits)
	{
		int maxRadius = Mathf.Max(instance.width, instance.height);
		for (int r = fromRadius; r < maxRadius; r++)
		{
			for (int i = -r; i <= r; i++)
			{
				for (int j = -r; j <= r; j++)
				{
					if (Mathf.Abs(i) != r && Mathf.Abs(j) != r)
						continue;
					if (fits(x + i, y + j))
						return new Point(x + i, y + j);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Is the tile free for the selected building (its own tiles count as free)?
	/// </summary>
	public static bool IsTileAbleForSelectedBuilding(int x, int y)
	{
		if (!IsInBorders(x, y))
			return false;

		Building building = instance.tiles[x, y];
		return building == null || (instance.selected != null && instance.selected.All.Contains(building));
	}

	/// <summary>
	/// The position closest to (x, y) where the new building fits
	/// </summary>
	public static Point FindFreeSpaceForNewBuilding(Building building, int x, int y)
	{
		return FindNearest(x, y, 0, building.CanBeBuildAt) ?? new Point(x, y);
	}

	public static void AddToFolder(BetterObject betterObject)
	{
		betterObject.transform.parent = Folder.transform;
	}

	private static GameObject Folder
	{
		get
		{
			if (instance.folder == null)
			{
				instance.folder = new GameObject("Map");
				Element misc = ElementManager.GetIfContains("MiscFolder");
				if (misc != null)
					instance.folder.transform.parent = misc.GetTransform;
			}
			return instance.folder;
		}
	}

	public static void AnalyticsLogMapPercent()
	{
		int used = 0;
		foreach (Building building in instance.tiles)
		{
			if (building != null && !building.IsEnvironmentObstacle)
				used++;
		}
		AnalyticsManager.LogMapUsage(used * 100 / (instance.width * instance.height));
	}
	#endregion

	//---------------------------------------------- FINDING BUILDINGS ------------------------------------------------------
	#region Finding
	public static HashSet<Building> ListAllBuildings()
	{
		HashSet<Building> buildings = new HashSet<Building>();
		for (int x = 0; x < instance.width; x++)
		{
			for (int y = 0; y < instance.height; y++)
			{
				if (instance.tiles[x, y] != null)
					buildings.Add(instance.tiles[x, y]);
			}
		}
		return buildings;
	}

	public static HashSet<Building> ListAllBuildingsByType(Building.BUILDING_TYPE type)
	{
		HashSet<Building> buildings = ListAllBuildings();
		buildings.RemoveWhere(b => b.Type != type);
		return buildings;
	}

	/// <summary>
	/// All buildings keyed by their tile index
	/// </summary>
	public static Dictionary<int, Building> FindAllBuildings()
	{
		Dictionary<int, Building> buildings = new Dictionary<int, Building>();
		foreach (Building building in ListAllBuildings())
		{
			buildings.Add((int)building.SavedPosition.x + (int)building.SavedPosition.y * instance.width, building);
		}
		return buildings;
	}

	public static Dictionary<int, Building> FindAllBuildingsByType(Building.BUILDING_TYPE type)
	{
		Dictionary<int, Building> buildings = new Dictionary<int, Building>();
		foreach (KeyValuePair<int, Building> pair in FindAllBuildings())
		{
			if (pair.Value.Type == type)
				buildings.Add(pair.Key, pair.Value);
		}
		return buildings;
	}

	public static Building FindFirstBuildingByType(Building.BUILDING_TYPE type)
	{
		foreach (Building building in instance.tiles)
		{
			if (building != null && building.Type == type)
				return building;
		}
		return null;
	}

	public static Building FindLowestBuildingByType(Building.BUILDING_TYPE type)
	{
		Building lowest = null;
		foreach (Building building in ListAllBuildingsByType(type))
		{
			if (lowest == null || building.UpgradeLevel < lowest.UpgradeLevel)
				lowest = building;
		}
		return lowest;
	}

	public static Building FindBuildingByID(int id)
	{
		foreach (Building building in instance.tiles)
		{
			if (building != null && building.GS_BuildingID == id)
				return building;
		}
		return null;
	}

	public static int GetNumberOfExistTypeBuildingOnMap(Building.BUILDING_TYPE type)
	{
		return ListAllBuildingsByType(type).Count;
	}

	/// <summary>
	/// Buildings whose tiles are within the radius of the point (in unity units);
	/// onlyDestructible leaves out the destroyed ones and those that take no damage.
	/// </summary>
	public static List<Building> ListBuildingsInRadius(Vector2 position, float radius, bool onlyDestructible = false)
	{
		List<Building> buildings = new List<Building>();
		HashSet<Building> checkedBuildings = new HashSet<Building>();
		float radiusSq = radius * radius;

		for (int x = 0; x < instance.width; x++)
		{
			for (int y = 0; y < instance.height; y++)
			{
				Building building = instance.tiles[x, y];
				if (building == null || checkedBuildings.Contains(building))
					continue;

				if (onlyDestructible && (building.IsDestroyed || building.IsEnvironmentObstacle || building.IsDecoration
					|| building.IsEditorObject || building.Type == Building.BUILDING_TYPE.MOAT))
					continue;

				if (SpecialMath.DistanceSquared(Isometric.MapToScreen(x, y), position) <= radiusSq)
				{
					checkedBuildings.Add(building);
					buildings.Add(building);
				}
			}
		}
		return buildings;
	}

	/// <summary>
	/// Sum of the health of the buildings that count for the destruction
	/// </summary>
	public static int CountBuildingHealth()
	{
		int health = 0;
		foreach (Building building in ListAllBuildings())
		{
			if (!building.IsEnvironmentObstacle && !building.IsDecoration && !building.IsEditorObject
				&& !CombatLogic.GetUnDestroBuilding.Contains(building.Type))
				health += building.CurrentHealth;
		}
		return health;
	}

	public static HashSet<Building> ListBuildingsUnderConstruction()
	{
		HashSet<Building> buildings = ListAllBuildings();
		buildings.RemoveWhere(b => !b.IsBarVisible || b.Type == Building.BUILDING_TYPE.FARM);
		return buildings;
	}

	public static HashSet<Building> ListFarmsGrowingCrops()
	{
		HashSet<Building> farms = ListAllBuildingsByType(Building.BUILDING_TYPE.FARM);
		farms.RemoveWhere(b => ((Farm)b).GatheredResource == Farm.resourceType.NOTHING || ((Farm)b).TimeLeft <= 0);
		return farms;
	}

	/// <summary>
	/// The building whose upgrade or construction ends first, null when no worker is busy on a building
	/// </summary>
	public static Building FindFastestUpgradingBuilding()
	{
		Building fastest = null;
		foreach (Building building in ListBuildingsUnderConstruction())
		{
			if (fastest == null || building.TimeToFinish < fastest.TimeToFinish)
				fastest = building;
		}
		return fastest;
	}

	/// <summary>
	/// The buildings being upgraded, and the buildings that can be upgraded (walls and moats by their lowest one),
	/// both sorted from the shortest time
	/// </summary>
	public static ShortestBuildingStruct GetShortestUpgradeBuildings()
	{
		ShortestBuildingStruct result = new ShortestBuildingStruct();
		result.shortestCurrentUpgradeBuildings = new List<Building>(ListBuildingsUnderConstruction());
		result.shortestCurrentUpgradeBuildings.Sort((a, b) => a.TimeToFinish.CompareTo(b.TimeToFinish));

		result.shortestUpgradeBuildings = new List<ShortestBuilding>();
		Dictionary<Building.BUILDING_TYPE, ShortestBuilding> lowestConnectables = new Dictionary<Building.BUILDING_TYPE, ShortestBuilding>();
		foreach (Building building in ListAllBuildings())
		{
			if (building.IsEnvironmentObstacle || building.IsDecoration || building.IsEditorObject
				|| building.IsBarVisible || !building.CanBeUpgraded)
				continue;

			ShortestBuilding sb = new ShortestBuilding();
			sb.building = building;
			sb.info = building.UpgradeLevel < GetMaxUpgradeLevel(building.Type) ? ShortestBuildingInfo.READY : ShortestBuildingInfo.TOWN_HALL;
			sb.time = building.GetBuildingUpgradeTime(building.UpgradeLevel + 1);

			if (building is Connectable)
			{
				if (!lowestConnectables.ContainsKey(building.Type) || building.UpgradeLevel < lowestConnectables[building.Type].building.UpgradeLevel)
					lowestConnectables[building.Type] = sb;
			}
			else
			{
				result.shortestUpgradeBuildings.Add(sb);
			}
		}
		result.shortestUpgradeBuildings.AddRange(lowestConnectables.Values);
		result.shortestUpgradeBuildings.Sort((a, b) => a.info != b.info ? a.info.CompareTo(b.info) : a.time.CompareTo(b.time));

		return result;
	}
	#endregion

	//---------------------------------------------- UPGRADE LIMITS AND COUNTERS --------------------------------------------
	#region Counters
	public static int GetMaxUpgradeLevel(Building.BUILDING_TYPE type)
	{
		Building mainBuilding = FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING);
		return GetMaxUpgradeLevel(type, mainBuilding == null ? 0 : mainBuilding.UpgradeLevel);
	}

	/// <summary>
	/// The highest level the type can reach while the main building has the given level
	/// </summary>
	public static int GetMaxUpgradeLevel(Building.BUILDING_TYPE type, int mainBuildingLevel)
	{
		int configMax = BuildingConfig.Load(type).Upgrades.Length;
		if (type == Building.BUILDING_TYPE.MAIN_BUILDING || mainBuildingLevel < 1)
			return configMax;

		UpgradeConfig[] mainUpgrades = BuildingConfig.Load(Building.BUILDING_TYPE.MAIN_BUILDING).Upgrades;
		MainBuildingUpgradeConfig.Unlocks unlocks = ((MainBuildingUpgradeConfig)mainUpgrades[Mathf.Min(mainBuildingLevel, mainUpgrades.Length) - 1]).unlocks;

		int max;
		switch (type)
		{
			case Building.BUILDING_TYPE.BARRACKS:
				max = unlocks.Barracks;
				break;
			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
				max = unlocks.Storage;
				break;
			case Building.BUILDING_TYPE.BASIC_TOWER:
				max = unlocks.Tower;
				break;
			case Building.BUILDING_TYPE.MAGIC_SHOP:
				max = unlocks.MagicShop;
				break;
			case Building.BUILDING_TYPE.FARM:
				max = unlocks.Farm;
				break;
			default:
				max = unlocks.Misc;
				break;
		}
		return Mathf.Min(max, configMax);
	}

	/// <summary>
	/// Sets how many buildings of each type the main building allows
	/// </summary>
	public static void SetAvailableBuildingCounter(Dictionary<Building.BUILDING_TYPE, int> availableBuildings)
	{
		instance.maximumCounters = availableBuildings;
	}

	public static void IncreaseBuildingCounter(Building.BUILDING_TYPE type)
	{
		instance.buildingCounters[type] = GetAvailabeBuildingCount(type) + 1;
	}

	public static void DecreaseBuildingCounter(Building.BUILDING_TYPE type)
	{
		instance.buildingCounters[type] = Mathf.Max(0, GetAvailabeBuildingCount(type) - 1);
	}

	/// <summary>
	/// How many buildings of the type stand in the village
	/// </summary>
	public static int GetAvailabeBuildingCount(Building.BUILDING_TYPE type)
	{
		int count;
		return instance.buildingCounters.TryGetValue(type, out count) ? count : 0;
	}

	/// <summary>
	/// How many buildings of the type the main building allows
	/// </summary>
	public static int GetMaximumBuildingCount(Building.BUILDING_TYPE type)
	{
		int count;
		return instance.maximumCounters.TryGetValue(type, out count) ? count : 0;
	}

	private static int GetLeftBuildingCount(Building.BUILDING_TYPE type)
	{
		return Mathf.Max(0, GetMaximumBuildingCount(type) - GetAvailabeBuildingCount(type));
	}

	/// <summary>
	/// How many buildings of each type can still be built
	/// </summary>
	public static Dictionary<Building.BUILDING_TYPE, int> GetCounters()
	{
		Dictionary<Building.BUILDING_TYPE, int> counters = new Dictionary<Building.BUILDING_TYPE, int>();
		foreach (Building.BUILDING_TYPE type in instance.maximumCounters.Keys)
		{
			counters.Add(type, GetLeftBuildingCount(type));
		}
		return counters;
	}

	public static int TotalAvailableBuildings
	{
		get
		{
			int total = 0;
			foreach (Building.BUILDING_TYPE type in instance.maximumCounters.Keys)
			{
				if (type != Building.BUILDING_TYPE.WALL && type != Building.BUILDING_TYPE.MOAT)
					total += GetLeftBuildingCount(type);
			}
			return total;
		}
	}

	public static int AvailableWallCount { get { return GetLeftBuildingCount(Building.BUILDING_TYPE.WALL); } }

	public static int AvailableMoatCount { get { return GetLeftBuildingCount(Building.BUILDING_TYPE.MOAT); } }

	/// <summary>
	/// In the editor the walls and moats can be placed as many as there are in the stash
	/// </summary>
	public static void RefreshConnectableBuildingCounter(Dictionary<Building.BUILDING_TYPE, EditBottomPanelScript.StashStructure> stash)
	{
		instance.connectableCounters.Clear();
		foreach (KeyValuePair<Building.BUILDING_TYPE, EditBottomPanelScript.StashStructure> pair in stash)
		{
			if (pair.Key == Building.BUILDING_TYPE.WALL || pair.Key == Building.BUILDING_TYPE.MOAT)
				instance.connectableCounters[pair.Key] = pair.Value.buildings.Count;
		}
	}

	public static void ClearConnectableBuildingCounter(HashSet<Building> buildings)
	{
		foreach (Building building in buildings)
		{
			if (building is Connectable)
				instance.connectableCounters[building.Type] = 0;
		}
	}

	/// <summary>
	/// How many walls / moats of the type the connection builder may place
	/// </summary>
	private static int ConnectableLimit(Building.BUILDING_TYPE type)
	{
		if (Main.gameplayType == GameplayType.Edit)
		{
			int count;
			return instance.connectableCounters.TryGetValue(type, out count) ? count : 0;
		}
		return GetLeftBuildingCount(type);
	}
	#endregion

	//---------------------------------------------- STORAGES AND SIGNS -----------------------------------------------------
	#region Storages
	public static void AddPrimaryStorages(Building building)
	{
		if (!instance.primaryStorages.Contains((ResourceStorage)building))
			instance.primaryStorages.Add((ResourceStorage)building);
		RefreshPrimaryStorages();
	}

	public static void AddSecondaryStorage(Building building)
	{
		if (!instance.secondaryStorages.Contains((ResourceStorage)building))
			instance.secondaryStorages.Add((ResourceStorage)building);
		RefreshSecondaryStorages();
	}

	public static void RemovePrimaryStorages(Building building)
	{
		instance.primaryStorages.Remove((ResourceStorage)building);
		RefreshPrimaryStorages();
	}

	public static void RemoveSecondaryStorage(Building building)
	{
		instance.secondaryStorages.Remove((ResourceStorage)building);
		RefreshSecondaryStorages();
	}

	/// <summary>
	/// Spreads the owner's primary resource over the primary storages
	/// </summary>
	public static void RefreshPrimaryStorages()
	{
		if (instance.primaryStorages.Count > 0)
			instance.lastPrimary = FillStorages(instance.primaryStorages, GameData.VillageOwner.Primary);
	}

	/// <summary>
	/// Spreads the owner's secondary resource over the secondary storages
	/// </summary>
	public static void RefreshSecondaryStorages()
	{
		if (instance.secondaryStorages.Count > 0)
			instance.lastSecondary = FillStorages(instance.secondaryStorages, GameData.VillageOwner.Secondary);
	}

	private static int FillStorages(List<ResourceStorage> storages, int resource)
	{
		int rest = resource;
		foreach (ResourceStorage storage in storages)
		{
			rest = storage.Store(rest);
			storage.UpdateSprites();
			storage.AddToolTip();
		}
		return resource;
	}

	public static void RefreshAllSigns()
	{
		foreach (Building building in ListAllBuildings())
		{
			building.ConsiderShowingSign();
		}
	}
	#endregion

	//---------------------------------------------- SELECTION --------------------------------------------------------------
	#region Selection
	public static bool IsBuildingSelected()
	{
		return instance.selected != null;
	}

	/// <summary>
	/// Public information of the selected building, null when nothing is selected
	/// </summary>
	public static BuildingInfo GetSelectedBuildingInfo()
	{
		return instance.selectedInfo;
	}

	public static void SelectBuilding(int x, int y)
	{
		SelectBuilding(GetBuilding(x, y), false);
	}

	public static void SelectBuildingViaCode(Building building)
	{
		SelectBuilding(building, false);
	}

	public static void SelectBuilding(Building building, bool scrollCamera)
	{
		if (building == null)
			return;

		if (instance.selected != null && instance.selected.Count() == 1 && instance.selected.First == building)
		{
			building.Select();
		}
		else
		{
			UnselectBuilding();
			Select(new List<Building> { building });
		}

		MapController.ForceUserSelectedNewBuilding();

		if (scrollCamera)
			DraggableCamera.ScrollCameraToTile((int)building.SavedPosition.x, (int)building.SavedPosition.y);
	}

	private static void Select(List<Building> buildings)
	{
		instance.selected = new SelectedBuilding(buildings);
		instance.selectedInfo = new BuildingInfo(instance.selected);
		foreach (Building building in buildings)
		{
			building.Select();
		}
	}

	/// <summary>
	/// Unselects the selection; a new building that was not built is taken away,
	/// the moved buildings that were not dropped go back to their places
	/// </summary>
	public static void UnselectBuilding()
	{
		ClearConnectionBuilder();

		if (instance.selected == null)
			return;

		List<Building> buildings = instance.selected.All;
		instance.selected = null;
		instance.selectedInfo = null;
		instance.justUnselected = true;

		foreach (Building building in buildings)
		{
			building.Unselect();
			if (!building.IsBuilt)
				building.Destroy();
			else if (building.Position != building.SavedPosition)
				building.MoveToSavedPosition();
		}
	}

	/// <summary>
	/// Creates a new building of the type and selects it to be placed, when one more of the type is allowed
	/// </summary>
	public static bool SelectBuildingIfPossible(Building.BUILDING_TYPE type, int level)
	{
		if (Main.gameplayType == GameplayType.Village && GetLeftBuildingCount(type) == 0)
			return false;

		UnselectBuilding();

		Building building = CreateBuilding(type, level);
		if (building.UpgradeLevel != level)
			building.ResetLevel(level);

		Select(new List<Building> { building });
		building.Drag = true;
		building.SetColorsToAvailableTiles();

		MapController.ForceUserSelectedNewBuilding();
		instance.startBuildingMode = true;
		return true;
	}

	private static Building CreateBuilding(Building.BUILDING_TYPE type, int level)
	{
		switch (type)
		{
			case Building.BUILDING_TYPE.MAIN_BUILDING: return new MainBuilding();
			case Building.BUILDING_TYPE.WALL: return new Wall();
			case Building.BUILDING_TYPE.MOAT: return new Moat();
			case Building.BUILDING_TYPE.BASIC_TOWER: return new BasicTower();
			case Building.BUILDING_TYPE.DUNGEON_TOWER: return new DungeonTower();
			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR: return new PrimaryResourceGenerator();
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR: return new SecondaryResourceGenerator();
			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE: return new PrimaryResourceStorage();
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE: return new SecondaryResourceStorage();
			case Building.BUILDING_TYPE.BARRACKS: return new Barracks();
			case Building.BUILDING_TYPE.OBSTACLE_PRIMARY: return new PrimaryObstacle();
			case Building.BUILDING_TYPE.OBSTACLE_SECONDARY: return new SecondaryObstacle();
			case Building.BUILDING_TYPE.DECORATION_TYPE1: return new DecorationType1();
			case Building.BUILDING_TYPE.DECORATION_TYPE2: return new DecorationType2();
			case Building.BUILDING_TYPE.DECORATION_TYPE3: return new DecorationType3();
			case Building.BUILDING_TYPE.DECORATION_TYPE4: return new DecorationType4();
			case Building.BUILDING_TYPE.DECORATION_ALPHABET: return new DecorationAlphabet(level);
			case Building.BUILDING_TYPE.MAGIC_SHOP: return new MagicShop();
			case Building.BUILDING_TYPE.HERO_PLATFORM: return new HeroPlatform();
			case Building.BUILDING_TYPE.HERO_SHOP: return new HeroShop();
			case Building.BUILDING_TYPE.TRAINING_CAMP: return new TrainingCamp();
			case Building.BUILDING_TYPE.GUILDHALL: return new GuildCamp();
			case Building.BUILDING_TYPE.QUESTHALL: return new QuestHall();
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN: return new NoSpawn();
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK: return new NoSpawnWalk();
			case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY: return new NoSpawnWalkFly();
			case Building.BUILDING_TYPE.EDITOR_PORTAL: return new Portal();
			case Building.BUILDING_TYPE.EDITOR_JAIL: return new Jail();
			case Building.BUILDING_TYPE.TRAINING_POUCH: return new TrainingPouch();
			case Building.BUILDING_TYPE.FARM: return new Farm();
			default: throw new UnityException("Add building type here!");
		}
	}

	/// <summary>
	/// Moves the selected (not yet placed) buildings so that the first one stands on (x, y)
	/// </summary>
	public static void MoveBuilding(int x, int y)
	{
		MoveSelection(x - (int)instance.selected.Position.x, y - (int)instance.selected.Position.y);
	}

	/// <summary>
	/// Builds the selected new building (and the walls / moats of the connection builder) where it stands,
	/// or saves the new place of the moved buildings
	/// </summary>
	public static void SaveNewBuildingPosition(bool premium = false)
	{
		if (instance.selected == null)
			return;

		if (instance.selected.IsBuilt)
		{
			DropSelection();
			return;
		}

		List<Building> newBuildings = new List<Building>(instance.selected.All);
		newBuildings.AddRange(instance.connectedBuildings);
		foreach (Building building in newBuildings)
		{
			if (!building.CanBeBuild())
			{
				SoundManager.PlaySound(SoundName.BUILDING_DROP_ERROR);
				return;
			}
		}

		bool ignoreCost = premium || Main.gameplayType == GameplayType.Edit;
		List<Building> built = new List<Building>();
		foreach (Building building in newBuildings)
		{
			building.Build(ignoreCost);
			if (!building.IsBuilt)
				break;
			building.SetOnMap();
			building.Drag = false;
			built.Add(building);
		}

		if (built.Count == 0)
			return;

		if (built[0] is Connectable)
		{
			if (Main.gameplayType == GameplayType.Village && instance.connectionBuilderActive)
				GS_Events.RequestEvent(GS_Events.BuildingBuyConnectable, built, premium);
			else if (Main.gameplayType == GameplayType.Edit && StashItemScript.selectedItem != null)
				StashItemScript.selectedItem.FillConnectableIDs(built);
		}

		// the not built rest of the line goes away
		foreach (Building building in instance.connectedBuildings)
		{
			if (!building.IsBuilt)
				building.Destroy();
		}
		instance.connectedBuildings.Clear();
		instance.connectionBuilderActive = false;

		RefreshConnectedBuildings();
		ShowSpawnFields(false);
		instance.startBuildingMode = true;
	}

	/// <summary>
	/// Upgrades the selected buildings that can be upgraded
	/// </summary>
	public static void UpgradeSelectedBuilding(bool premium)
	{
		List<Building> upgraded = new List<Building>();
		foreach (Building building in instance.selected.All)
		{
			if (!building.CanBeUpgraded || building.IsBarVisible)
				continue;

			int level = building.UpgradeLevel;
			building.UpgradeBuilding(premium);
			if (building.IsUpgrading || building.UpgradeLevel > level)
				upgraded.Add(building);
		}

		// a single building sends its upgrade itself
		if (instance.selected.Count() > 1 && upgraded.Count > 0 && Main.gameplayType == GameplayType.Village)
			GS_Events.RequestEvent(GS_Events.BuildingUpgradeConnectable, upgraded, premium);
	}

	/// <summary>
	/// Removes the selected obstacle or sells the selected decoration
	/// </summary>
	public static void DestroySelectedBuilding()
	{
		foreach (Building building in instance.selected.All.ToArray())
		{
			building.DestroyBuilding();
		}
	}
	#endregion

	//---------------------------------------------- DRAGGING (used by MapController) ---------------------------------------
	#region Dragging
	/// <summary>
	/// Is one of the selected buildings on the tile?
	/// </summary>
	internal static bool IsSelectionPressed(int x, int y)
	{
		if (instance.selected == null)
			return false;

		foreach (Building building in instance.selected.All)
		{
			if (building.IsPressed(x, y))
				return true;
		}
		return false;
	}

	internal static bool IsNewConnectableSelected
	{
		get { return instance.selected != null && !instance.selected.IsBuilt && instance.selected.First is Connectable; }
	}

	internal static void StartDrag()
	{
		foreach (Building building in instance.selected.All)
		{
			building.Drag = true;
		}
	}

	/// <summary>
	/// Moves all the selected buildings by the offset, as far as they stay on the map
	/// </summary>
	internal static void MoveSelection(int offsetX, int offsetY)
	{
		foreach (Building building in instance.selected.All)
		{
			int x1 = (int)building.Position.x + building.OffsetX;
			int y1 = (int)building.Position.y + building.OffsetY;
			offsetX = Mathf.Clamp(offsetX, -x1, instance.width - building.SizeX - x1);
			offsetY = Mathf.Clamp(offsetY, -y1, instance.height - building.SizeY - y1);
		}

		if (offsetX == 0 && offsetY == 0)
			return;

		foreach (Building building in instance.selected.All)
		{
			building.MoveToPosition((int)building.Position.x + offsetX, (int)building.Position.y + offsetY);
			building.SetColorsToAvailableTiles();
		}
	}

	/// <summary>
	/// Puts the dragged buildings down: where they fit their new places are saved, else they go back.
	/// New buildings stay selected where they are, waiting to be accepted.
	/// </summary>
	internal static void DropSelection()
	{
		SelectedBuilding selection = instance.selected;
		if (!selection.IsBuilt)
			return;

		bool moved = false;
		foreach (Building building in selection.All)
		{
			moved |= building.Position != building.SavedPosition;
		}

		if (moved && !selection.CanBeBuild())
		{
			SoundManager.PlaySound(SoundName.BUILDING_DROP_ERROR);
			foreach (Building building in selection.All)
			{
				building.MoveToSavedPosition();
			}
		}
		else if (moved)
		{
			foreach (Building building in selection.All)
			{
				building.UnsetOnMap();
			}
			foreach (Building building in selection.All)
			{
				building.SetOnMap();
			}

			// a single building sends its move itself
			if (selection.Count() > 1 && Main.gameplayType == GameplayType.Village)
				GS_Events.RequestEvent(GS_Events.BuildingMoveConnectable, selection.All);
		}

		foreach (Building building in selection.All)
		{
			building.Drag = false;
		}
		RefreshConnectedBuildings();
	}
	#endregion

	//---------------------------------------------- WALLS AND MOATS --------------------------------------------------------
	#region Connectables
	public static bool IsConnectionBuilderActive { get { return instance.connectionBuilderActive; } }

	internal static void StartConnectionBuilding()
	{
		instance.connectionBuilderActive = true;
	}

	/// <summary>
	/// Lays the line of new walls / moats from the selected new one towards the tile,
	/// along the longer axis and as long as the limit of the type allows
	/// </summary>
	internal static void DrawConnection(int x, int y)
	{
		Building first = instance.selected.First;
		int startX = (int)first.Position.x;
		int startY = (int)first.Position.y;
		int dx = x - startX;
		int dy = y - startY;
		if (Mathf.Abs(dx) >= Mathf.Abs(dy))
			dy = 0;
		else
			dx = 0;

		int length = Mathf.Min(Mathf.Abs(dx + dy), ConnectableLimit(first.Type) - 1);
		int stepX = System.Math.Sign(dx);
		int stepY = System.Math.Sign(dy);

		foreach (Building building in instance.connectedBuildings)
		{
			building.Destroy();
		}
		instance.connectedBuildings.Clear();

		for (int i = 1; i <= length; i++)
		{
			int posX = startX + stepX * i;
			int posY = startY + stepY * i;
			if (!IsInBorders(posX, posY))
				break;

			Connectable connectable = first.Type == Building.BUILDING_TYPE.WALL ?
				(Connectable)new Wall(posX, posY, first.UpgradeLevel) : new Moat(posX, posY, first.UpgradeLevel);
			connectable.Drag = true;
			connectable.SetAvailableTilesColor(IsTileAbleForSelectedBuilding(posX, posY) ? Color.white : Color.red);
			instance.connectedBuildings.Add(connectable);
		}
		first.SetColorsToAvailableTiles();
	}

	private static void ClearConnectionBuilder()
	{
		foreach (Building building in instance.connectedBuildings)
		{
			building.Destroy();
		}
		instance.connectedBuildings.Clear();
		instance.connectionBuilderActive = false;
	}

	/// <summary>
	/// Takes away the new walls / moats of the connection builder with the selected new one
	/// </summary>
	public static void CancelConnectionBuilding()
	{
		ClearConnectionBuilder();
		UnselectBuilding();
	}

	/// <summary>
	/// How many new walls / moats are waiting to be built
	/// </summary>
	public static int ConnectorCount()
	{
		if (instance.selected == null || instance.selected.IsBuilt || !(instance.selected.First is Connectable))
			return 0;
		return 1 + instance.connectedBuildings.Count;
	}

	public static int TotalConnectedBuildingCost
	{
		get
		{
			Building first = instance.selected.First;
			return first.GetBuildingUpgradeCost(first.UpgradeLevel) * ConnectorCount();
		}
	}

	/// <summary>
	/// Refreshes the connections of the connectables around the tile
	/// </summary>
	public static void RefreshConnectedBuilding(int x, int y, Building building)
	{
		for (int i = -1; i <= 1; i++)
		{
			for (int j = -1; j <= 1; j++)
			{
				Connectable connectable = GetBuilding(x + i, y + j) as Connectable;
				if (connectable != null && connectable != building)
					connectable.UpdateConnectionSprite();
			}
		}
	}

	public static void RefreshConnectedBuildings(bool deleteConnectors = false)
	{
		foreach (Building building in ListAllBuildings())
		{
			if (building is Connectable)
				((Connectable)building).UpdateConnectionSprite(deleteConnectors);
		}
	}

	private static bool IsConnectedTo(Building first, int x, int y)
	{
		Building building = GetBuilding(x, y);
		return building != null && building.Type == first.Type && building.IsBuilt;
	}

	/// <summary>
	/// Selects the straight line of walls / moats that the selected one is part of
	/// </summary>
	public static void SelectConnectedBuildingsLine()
	{
		Building first = instance.selected.First;
		int x = (int)first.SavedPosition.x;
		int y = (int)first.SavedPosition.y;
		bool horizontal = IsConnectedTo(first, x - 1, y) || IsConnectedTo(first, x + 1, y);
		int stepX = horizontal ? 1 : 0;
		int stepY = horizontal ? 0 : 1;

		List<Building> line = new List<Building> { first };
		for (int i = 1; IsConnectedTo(first, x + stepX * i, y + stepY * i); i++)
		{
			line.Add(GetBuilding(x + stepX * i, y + stepY * i));
		}
		for (int i = 1; IsConnectedTo(first, x - stepX * i, y - stepY * i); i++)
		{
			line.Add(GetBuilding(x - stepX * i, y - stepY * i));
		}

		ReplaceSelection(line);
	}

	/// <summary>
	/// Selects all the walls / moats connected to the selected one
	/// </summary>
	public static void SelectConnectedBuildingsAll()
	{
		Building first = instance.selected.First;
		List<Building> all = new List<Building> { first };
		Queue<Building> toVisit = new Queue<Building>();
		toVisit.Enqueue(first);
		while (toVisit.Count > 0)
		{
			Building current = toVisit.Dequeue();
			int x = (int)current.SavedPosition.x;
			int y = (int)current.SavedPosition.y;
			foreach (Point p in new Point[] { new Point(x - 1, y), new Point(x + 1, y), new Point(x, y - 1), new Point(x, y + 1) })
			{
				if (IsConnectedTo(first, p.x, p.y) && !all.Contains(GetBuilding(p.x, p.y)))
				{
					all.Add(GetBuilding(p.x, p.y));
					toVisit.Enqueue(GetBuilding(p.x, p.y));
				}
			}
		}

		ReplaceSelection(all);
	}

	private static void ReplaceSelection(List<Building> buildings)
	{
		foreach (Building building in instance.selected.All)
		{
			if (!buildings.Contains(building))
				building.Unselect();
		}
		Select(buildings);
		MapController.ForceUserSelectedNewBuilding();
	}

	/// <summary>
	/// Turns the selected line of walls / moats by 90 degrees around the first one;
	/// where it fits the new place is saved, else it stays dragged to be moved on
	/// </summary>
	public static void RotateConnectedBuildings()
	{
		List<Building> buildings = instance.selected.All;
		Vector2 pivot = instance.selected.Position;
		Point[] targets = new Point[buildings.Count];
		for (int i = 0; i < buildings.Count; i++)
		{
			Vector2 offset = buildings[i].Position - pivot;
			targets[i] = new Point((int)(pivot.x - offset.y), (int)(pivot.y + offset.x));
			if (!IsInBorders(targets[i].x, targets[i].y))
				return;
		}

		StartDrag();
		for (int i = 0; i < buildings.Count; i++)
		{
			buildings[i].MoveToPosition(targets[i].x, targets[i].y);
			buildings[i].SetColorsToAvailableTiles();
		}

		if (instance.selected.CanBeBuild())
			DropSelection();
	}
	#endregion

	//---------------------------------------------- SPAWN FIELDS -----------------------------------------------------------
	#region Spawn
	public static void AddSpawnBlock(int x, int y)
	{
		if (!IsInBorders(x, y))
			return;
		instance.spawnBlocks[x, y]++;
		instance.bordersDirty = true;
	}

	public static void RemoveSpawnBlock(int x, int y)
	{
		if (!IsInBorders(x, y) || instance.spawnBlocks[x, y] == 0)
			return;
		instance.spawnBlocks[x, y]--;
		instance.bordersDirty = true;
	}

	public static bool CanSpawnUnit(int x, int y)
	{
		return IsInBorders(x, y) && instance.spawnBlocks[x, y] == 0;
	}

	/// <summary>
	/// Shows or hides the borders of the fields where units cannot spawn;
	/// a permanent call keeps them so (the editor shows them, battles hide them) against the later calls
	/// </summary>
	public static void ShowSpawnFields(bool show, bool permanent = false)
	{
		if (permanent)
			instance.spawnFieldsLocked = true;
		else if (instance.spawnFieldsLocked)
			return;

		instance.spawnFieldsVisible = show;
		RefreshBorders();
	}

	/// <summary>
	/// Shows the spawn borders of the battle for a while: longer at its start, a flash on a wrong tap
	/// </summary>
	public static void ShowSpawnBorderInCombat(bool show, bool flash)
	{
		if (show)
			instance.combatBordersTime = Mathf.Max(instance.combatBordersTime, SPAWN_BORDER_SHOW_TIME);
		if (flash)
			instance.combatBordersTime = Mathf.Max(instance.combatBordersTime, SPAWN_BORDER_FLASH_TIME);
		RefreshBorders();
	}

	public static void SpawnBordersColor(float r, float g, float b, float a)
	{
		instance.bordersColor = new Color(r, g, b, a);
		foreach (GameObject border in instance.borders)
		{
			border.GetComponent<SpriteRenderer>().color = instance.bordersColor;
		}
	}

	/// <summary>
	/// Keeps the border objects for the next scene
	/// </summary>
	public static void ReturnBordersToObjectPool()
	{
		foreach (GameObject border in instance.borders)
		{
			ObjectPool.AddToPool(ObjectPool.BORDER, border);
		}
		instance.borders.Clear();
		instance.bordersDirty = true;
		instance.bordersActive = false;
	}

	private static void RefreshBorders()
	{
		bool active = instance.spawnFieldsVisible || instance.combatBordersTime > 0f;
		if (active && instance.bordersDirty)
		{
			RebuildBorders();
			instance.bordersActive = !active;
		}

		if (active != instance.bordersActive)
		{
			instance.bordersActive = active;
			foreach (GameObject border in instance.borders)
			{
				border.SetActive(active);
			}
		}
	}

	/// <summary>
	/// One border tile on each blocked tile at the edge of the blocked fields
	/// </summary>
	private static void RebuildBorders()
	{
		instance.bordersDirty = false;
		int used = 0;
		for (int x = 0; x < instance.width; x++)
		{
			for (int y = 0; y < instance.height; y++)
			{
				if (CanSpawnUnit(x, y) || (!CanSpawnUnit(x - 1, y) && !CanSpawnUnit(x + 1, y)
					&& !CanSpawnUnit(x, y - 1) && !CanSpawnUnit(x, y + 1)))
					continue;

				if (used == instance.borders.Count)
				{
					GameObject border = ObjectPool.GetFromPool(ObjectPool.BORDER);
					if (border == null)
						border = Object.Instantiate(Resources.Load<GameObject>("Map/WhiteTile"));
					border.name = "SpawnBorder";
					border.transform.parent = Folder.transform;
					border.GetComponent<SpriteRenderer>().color = instance.bordersColor;
					instance.borders.Add(border);
				}

				Vector2 position = Isometric.MapToScreen(x, y);
				instance.borders[used].transform.position = new Vector3(position.x, position.y, SPAWN_BORDER_Z);
				used++;
			}
		}

		for (int i = instance.borders.Count - 1; i >= used; i--)
		{
			ObjectPool.AddToPool(ObjectPool.BORDER, instance.borders[i]);
			instance.borders.RemoveAt(i);
		}
	}
	#endregion

	//---------------------------------------------- DUNGEON ----------------------------------------------------------------
	#region Dungeon
	/// <summary>
	/// Lays the dungeon floor tiles under the buildings, picked by the number of the dungeon
	/// </summary>
	public static void PlaceDungeonTilesUnderBuildings(int magicNum)
	{
		instance.dungeonMagicNum = magicNum;
		foreach (GameObject tile in instance.dungeonTiles)
		{
			Object.Destroy(tile);
		}
		instance.dungeonTiles.Clear();

		RandomTileScript tileSet = ElementManager.GetIfContains<RandomTileScript>("Background");
		if (tileSet == null || tileSet.BasicTiles.Length == 0)
			return;

		for (int x = 0; x < instance.width; x++)
		{
			for (int y = 0; y < instance.height; y++)
			{
				if (instance.tiles[x, y] == null)
					continue;

				GameObject tile = new GameObject("DungeonTile");
				tile.transform.parent = Folder.transform;
				Vector2 position = Isometric.MapToScreen(x, y);
				tile.transform.position = new Vector3(position.x, position.y, DUNGEON_TILE_Z);
				tile.transform.localScale = new Vector3(tileSet.BasicTileScale, tileSet.BasicTileScale, 1f);
				int index = Mathf.Abs((magicNum * 31 + x) * 31 + y) % tileSet.BasicTiles.Length;
				tile.AddComponent<SpriteRenderer>().sprite = tileSet.BasicTiles[index];
				instance.dungeonTiles.Add(tile);
			}
		}
	}

	public static void OnDungeonResume()
	{
		PlaceDungeonTilesUnderBuildings(instance.dungeonMagicNum);
	}
	#endregion
}
