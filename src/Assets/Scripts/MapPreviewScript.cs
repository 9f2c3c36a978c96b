/*
 * Draws a preview of a cached map as a 40 by 40 grid of tile sprites set out in a diamond. Each
 * tile is tinted by the building on it, and some building types get a sprite placed on top. Start
 * builds the type-to-color lookup from the inspector array, then loads the map named in mapName.
 * LoadMap creates the tiles once, resets them all to the UNKNOWN color, then reads the cached
 * MAP_DATA entries to color and decorate each building's tile.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class MapPreviewScript : SuperMonoBehaviour
{
    /// <summary>
    /// Inspector entry pairing a building type with its tile tint; Start turns the array into a
    /// lookup keyed by type.
    /// </summary>
    [Serializable]
    public class TileConfig
    {
        
        public Building.BUILDING_TYPE buildingType;
        public Color color;
    }

    /// <summary>
    /// One grid cell: a tinted tile sprite under the preview object, plus at most one building
    /// sprite as its child.
    /// </summary>
    class Tile
    {
        const float TILE_SIZE = 0.5f;
        private GameObject gameObject;
        private SpriteRenderer spriteRenderer;
        private GameObject myBuilding;
        private MapPreviewScript parent;
        public Tile(int x, int y, MapPreviewScript parent)
        {
            X = x;
            Y = y;
            gameObject = new GameObject(String.Format("X: {0}, Y: {1}", X, Y));
            gameObject.transform.parent = parent.transform;
            gameObject.transform.localPosition = GetUnityPosition(X, Y);

            gameObject.transform.localScale = Vector3.one;
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = parent.tileSprite;
            this.parent = parent;

        }

        public int X { get; private set; }
        public int Y { get; private set; }

        public void SetColor(Color color)
        {
            spriteRenderer.color = color;
        }

        public void ApplyBuilding(Building.BUILDING_TYPE type, int level)
        {
            // Any old building sprite is removed first, so a tile carries at most one. Editor
            // markers, walls and moats return after that removal and keep only the tile color.
            RemoveBuilding();
            Sprite sprite = null;
            Vector2 buildingPos = new Vector2();
            float scale = 1f;
            switch (type)
            {
                default:
                    buildingPos.x = -0.03f;
                    sprite = parent.anyBuildingSprite;
                    scale = 1f;
                    break;
                case Building.BUILDING_TYPE.MAIN_BUILDING:
                    buildingPos.x = -0.03f;
                    buildingPos.y = 0.5f;
                    sprite = parent.anyBuildingSprite;
                        scale = 1.3f;
                    break;
                case Building.BUILDING_TYPE.EDITOR_NO_SPAWN:
                case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK:
                case Building.BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY:
                case Building.BUILDING_TYPE.EDITOR_PORTAL:
                case Building.BUILDING_TYPE.WALL:
                case Building.BUILDING_TYPE.MOAT:
                    return;
                case Building.BUILDING_TYPE.DUNGEON_TOWER:
                case Building.BUILDING_TYPE.BASIC_TOWER:
                    sprite = parent.towerSprite;
                    buildingPos.x = -0.03f;
                    buildingPos.y = 0.18f;
                        scale = 1f;
                    break;
                case Building.BUILDING_TYPE.BARRACKS:
                    sprite = parent.barrackSprite;
                    buildingPos.x = -0.04f;
                    buildingPos.y = 0.5f;
                        scale = 1.5f;
                    break;
                case Building.BUILDING_TYPE.HERO_PLATFORM:
                    sprite = parent.bossSprite;
                    buildingPos.x = -0.03f;
                        scale = 1f;
                    break;

            }
            myBuilding = new GameObject(sprite.name);
            SpriteRenderer spriteRenderer = myBuilding.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            myBuilding.transform.parent = gameObject.transform;
            // z rises with X and falls with Y, so each cell's building gets a distinct depth: cell
            // (0,0) gets -0.5 + 40/4000 = -0.49, and cell (39,39) gets -0.5 + 1561/4000, about
            // -0.11.
            myBuilding.transform.localPosition = new Vector3(buildingPos.x, buildingPos.y, -0.5f + ((MAP_SIZE - Y + X*MAP_SIZE)/4000f));
            myBuilding.transform.localScale = new Vector3(scale, scale, 1f);

        }

        public void RemoveBuilding()
        {
            if (myBuilding != null)
            {
                Destroy(myBuilding);
                myBuilding = null;
            }
        }

        /// <summary>
        /// Maps grid cells to local positions as a diamond centered on cell (20,20). Cell (20,20)
        /// gives (0,0); cell (0,0) becomes x=20, y=-20 and gives (20, 0).
        /// </summary>
        public static Vector2 GetUnityPosition(int x, int y)
        {
            x = 20 - x;
            y = y - 20;

            Vector2 unityPos = new Vector2(x * TILE_SIZE - y * TILE_SIZE, - x * TILE_SIZE - y * TILE_SIZE);
            return unityPos;
        }
         
    }

    private const int MAP_SIZE = 40;

    public Sprite tileSprite;
    public Sprite bossSprite;
    public Sprite anyBuildingSprite;
    public Sprite towerSprite;
    public Sprite barrackSprite;
    public TileConfig[] tileConfig;
    public DungeonHelper.MapName mapName;
    private Tile[][] allTiles;
    /// <summary>
    /// Buildings of the loaded map, keyed by the number in their data key; ResetMap clears it so a
    /// reload does not hit duplicate ids.
    /// </summary>
    Dictionary<int, PseudoBuilding> allBuildings;
    private Dictionary<Building.BUILDING_TYPE, TileConfig> dictTileConfig;
    class PseudoBuilding
    {
        public Building.BUILDING_TYPE buildingType;
        public bool isDestroyed = false;
        public int level;

        public PseudoBuilding(Building.BUILDING_TYPE buildingType, int level)
        {
            this.buildingType = buildingType;
            this.level = level;
        }
    }
    /// <summary>
    /// x (0.25) is the uniform scale that Start applies to the preview.
    /// </summary>
    private readonly Vector2 SCALE_BOUNDS = new Vector2(0.25f, 0.5f);
    void Start()
    {
        gameObject.transform.localScale = new Vector3(SCALE_BOUNDS.x, SCALE_BOUNDS.x, 1f);

        dictTileConfig = new Dictionary<Building.BUILDING_TYPE, TileConfig>();
        foreach (TileConfig tileConfig in this.tileConfig)
        {
            // Dictionary.Add throws if a building type appears twice in the array.
            dictTileConfig.Add(tileConfig.buildingType, tileConfig);
        }

        LoadMap(mapName);


    }

    public void Initialize()
    {
        // Tiles are created only once; later LoadMap calls reuse them through ResetMap.
        if(allTiles !=null)
               return;
        
        allTiles = new Tile[MAP_SIZE][];

        for (int x = 0; x < MAP_SIZE; x++)
        {
            allTiles[x] = new Tile[MAP_SIZE];
            for (int y = 0; y < MAP_SIZE; y++)
            {
                allTiles[x][y] = new Tile(x, y, this);
            }
        }

        allBuildings = new Dictionary<int, PseudoBuilding>();
    }

    public void ResetMap()
    {
        // Every tile gets the UNKNOWN color, so the config array needs an UNKNOWN entry or
        // GetColor throws.
        Color color = GetColor(Building.BUILDING_TYPE.UNKNOWN); 

        for (int x = 0; x < MAP_SIZE; x++)
        {
            for (int y = 0; y < MAP_SIZE; y++)
            {
                allTiles[x][y].SetColor(color);
                allTiles[x][y].RemoveBuilding();
            }
        }

        allBuildings.Clear();
    }

    public void LoadMap(DungeonHelper.MapName mapName)
    {
        this.Initialize();
        ResetMap();

        IDictionary<string, object> data = CacheManager.GetCache(mapName);

        IDictionary<string, object> mapData = (IDictionary<string, object>)data["MAP_DATA"];
        
        foreach (KeyValuePair<string, object> pair in mapData)
        {
            // Each MAP_DATA entry holds Type, Level, PosX and PosY; tutorial arrows are skipped
            // before anything else is parsed.
            IDictionary<string, object> buildingData = (IDictionary<string, object>)pair.Value;

            string buildingType = buildingData["Type"].ToString();
            if(buildingType == "TUTORIAL_ARROW") continue;
            
            // For a key of "ID_12" this gives 12.
            int id = SpecialMath.ToInt(pair.Key.Substring(3)); //Remove ID_ at the beginning
            int level = SpecialMath.ToInt(buildingData["Level"]);
            int posX = SpecialMath.ToInt(buildingData["PosX"]);
            int posY = SpecialMath.ToInt(buildingData["PosY"]);
             
            Building.BUILDING_TYPE bt = SpecialMath.ToEnum<Building.BUILDING_TYPE>(buildingType);

            // A repeated id throws from Add, and PosX and PosY must lie in 0..39 or the array
            // index throws.
            allBuildings.Add(id, new PseudoBuilding(bt, level));
            allTiles[posX][posY].SetColor(GetColor(bt));
            allTiles[posX][posY].ApplyBuilding(bt, level);

        }
    }

    public Color GetColor(Building.BUILDING_TYPE buildingType)
    {

        // Types with no entry fall back to the UNKNOWN entry, which must exist.
        if (dictTileConfig.ContainsKey(buildingType))
        {
            return dictTileConfig[buildingType].color;
        }

        return dictTileConfig[Building.BUILDING_TYPE.UNKNOWN].color;
    }

    public void ApplyUberData()
    {
        
    }

    [SuperMethodButton]
    public void DevRecolor()
    {
        // Reads the cache again for the current mapName and redraws every tile.
        LoadMap(mapName);
    }

}
