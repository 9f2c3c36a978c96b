/*
 * Wraps one instantiated building prefab and manages its scene object. It creates the object,
 * reusing pooled walls and moats, places it on the isometric map and sets its depth per tile or as
 * a whole. It also handles the sign, tooltip, tint, level visuals and, in edit mode, a name label.
 * Static state is shared by every instance: Reset builds the four parent folders that the first
 * constructor and SetMaterial index, baseList collects base plates for SetMaterial, and
 * pooledPrefabs holds walls and moats until ReturnAllToPool hands them to ObjectPool. The second
 * constructor builds a standalone preview with no Building, sign or pooling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region Delegates
public delegate void TransformDelegate(Transform child);
#endregion

public class BuildingPrefab : IAutoUpdatable
{
    #region MemberVariables
    /// <summary>
    /// Z offset that PutInFront subtracts and PutInBack adds, so an attached child sits just to one
    /// side or the other of its tile.
    /// </summary>
    private const float FRONT_BACK_POS_Z = 0.0004f;

    /// <summary>
    /// Filled by Reset as 0 buildings, 1 obstacles, 2 moats, 3 farms; the first constructor and
    /// SetMaterial index it, so Reset must run first.
    /// </summary>
    private static GameObject[] folders;
    /// <summary>
    /// Walls and moats built since the last ReturnAllToPool, which empties it.
    /// </summary>
    private static List<BuildingPrefab> pooledPrefabs = new List<BuildingPrefab>();
    /// <summary>
    /// Base plates made by the first constructor, kept so SetMaterial can give them the background
    /// material; Reset replaces the list.
    /// </summary>
    private static List<GameObject> baseList = new List<GameObject>();
    /// <summary>
    /// Buildings material from the last SetMaterial call, or null after Reset; ReturnAllToPool
    /// checks it before restoring the default material.
    /// </summary>
    private static Material appliedMaterial = null;

    public GameObject EasingSafeTarget { get; private set; }

    private GameObject thePrefabItself;
    private Transform[] allChildrens;
    private BuildingTileProperties[] allTiles;
    private Color storedColor;
    private bool isSignVisible = true;

    private int posX;
    private int posY;

    private SignProperties sign;
    private GameObject toolTip;

    private CatlikeCoding.TextBox.TextBox nameBox;
    private string textBoxText;
    private Building myBuilding;
    /// <summary>
    /// Selection flag and selected count seen by the last AutoUpdate; a change in either triggers
    /// RefreshName.
    /// </summary>
    private bool lastSelection;
    private int lastSelCount;
    private CatlikeCoding.TextBox.TextBox tooltipTextBox;
    /// <summary>
    /// Set by the first SetLevel call, after which SetLevel does nothing.
    /// </summary>
    private bool setLevel;
    private BuildingPrefabProperties bpp;
    /// <summary>
    /// Guards the conditional animations so repeated start or stop calls touch them only once.
    /// </summary>
    private bool isPlaying;
    private BuildingShadowScript buildingShadowScript;
    private string prevTooltip;
    /// <summary>
    /// True only for walls and moats from the first constructor; ReturnAllToPool skips other
    /// entries.
    /// </summary>
    private bool poolingEnabled;
    private string prefabName;
    #endregion

    public static Material AppliedMaterial { get { return appliedMaterial; } }

    #region IAutoUpdatable
    /// <summary>
    /// Polls selection while registered, which happens only in edit mode. Once the scene object is
    /// gone it unregisters itself. Otherwise it rebuilds the label only when this building's
    /// selection or the total selected count changed, so the text is not re-rendered on every call.
    /// </summary>
    public void AutoUpdate()
    {
        if (IsDestroyed())
        {
            AutoUpdater.Unregister(this);
        }
        else
        {
            // A null selection list counts as zero selected.
            int setSelCount = 
                Map.GetSelectedBuildingInfo() == null ? 0 : Map.GetSelectedBuildingInfo().Count;
            if (lastSelection != myBuilding.IsSelected || lastSelCount != setSelCount)
            {
                lastSelection = myBuilding.IsSelected;
                lastSelCount = setSelCount;
                RefreshName();
            }
        }
    }
    /// <summary>
    /// Picks the colour tag, scale and depth of the name label. A building selected alone, with the
    /// connection builder off, gets the full label at scale 0.8 and z -1.05. Otherwise walls and
    /// moats hide the label, and everything else gets a "half_" tag at scale 0.4 and z -0.01.
    /// Example: an unselected environment obstacle renders as "&lt;half_gray&gt;" followed by its
    /// name and level.
    /// </summary>
    private void RefreshName()
    {
        string txtType;
        if (myBuilding.IsEnvironmentObstacle)
            txtType = "gray";
        else
            txtType = "cyan";

        if (lastSelection && lastSelCount < 2 && !Map.IsConnectionBuilderActive)
        {
            nameBox.gameObject.SetActive(true);
            nameBox.textScale = 0.8f;
            nameBox.gameObject.transform.localPosition = 
                new Vector3(nameBox.gameObject.transform.localPosition.x, nameBox.gameObject.transform.localPosition.y, -1.05f);
        }
        else
        {
            if (myBuilding.Type == Building.BUILDING_TYPE.MOAT || myBuilding.Type == Building.BUILDING_TYPE.WALL)
            {
                nameBox.gameObject.SetActive(false);
            }
            else
            {
                nameBox.gameObject.SetActive(true);
                txtType = "half_" + txtType;
                nameBox.textScale = 0.4f;
                nameBox.gameObject.transform.localPosition = 
                    new Vector3(nameBox.gameObject.transform.localPosition.x, nameBox.gameObject.transform.localPosition.y, -0.01f);
            }
        }
        
        nameBox.SetText("<" + txtType + ">" + textBoxText);
        nameBox.RenderText();
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Builds the in-game object for a Building at grid cell (posX, posY) under
    /// folders[targetFolder]. A null prefabName returns at once, leaving thePrefabItself null, so
    /// IsDestroyed reports true.
    /// </summary>
    public BuildingPrefab(Building myBuilding, string prefabName, int posX, int posY, int targetFolder)
    {
        this.myBuilding = myBuilding;
        if (prefabName == null)
            return;

        this.prefabName = prefabName;
        // Walls and moats take a pooled instance when one exists, else a new one, and join
        // pooledPrefabs so ReturnAllToPool can reclaim them.
        if (myBuilding.Type == Building.BUILDING_TYPE.WALL || myBuilding.Type == Building.BUILDING_TYPE.MOAT)
        {
            poolingEnabled = true;
            
            GameObject Result;
            if ((Result = ObjectPool.GetFromPool(prefabName, false)) == null)
                thePrefabItself = MonoBehaviour.Instantiate(ResourceManager.LoadStatic(prefabName)) as GameObject;
            else
                thePrefabItself = Result;

            pooledPrefabs.Add(this);
        }
        else
        {
            thePrefabItself = MonoBehaviour.Instantiate(ResourceManager.LoadStatic(prefabName)) as GameObject;
        }
        
        // Cached for GetAllChildren and ZSorting. SetLevel re-reads both arrays later, because a
        // level change alters which children are active.
        allChildrens = thePrefabItself.GetComponentsInChildren<Transform>();
        allTiles = thePrefabItself.GetComponentsInChildren<BuildingTileProperties>();
        this.posX = posX;
        this.posY = posY;
        storedColor = Color.white;

        // Move reads bpp's offsets, so bpp must be fetched and its X offset recalculated before
        // Move runs.
        bpp = thePrefabItself.GetComponent<BuildingPrefabProperties>();
        EasingSafeTarget = bpp.easingSafeTarget;
        bpp.RecalculateOffsetXIfNeeded();
        bpp.myBuilding = myBuilding;
        
        // A zero change applies the stored cell position, offsets and depth once.
        Move(0, 0, false);
        thePrefabItself.transform.parent = folders[targetFolder].transform;
        sign = bpp.sign;

        //base stuff
        if (Main.gameplayType != GameplayType.Arena)
        {
            string basePrefabName = null;
            Vector2 baseOffset = Vector2.zero;
            // Only the listed types get a base plate, and the 4x4 ones are shifted up 0.48. Walls,
            // moats and any unlisted type get none.
            switch (myBuilding.Type)
            {
                case Building.BUILDING_TYPE.BASIC_TOWER:
                case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
                case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
                case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
                case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
                case Building.BUILDING_TYPE.MAGIC_SHOP:
                case Building.BUILDING_TYPE.HERO_PLATFORM:
                case Building.BUILDING_TYPE.HERO_SHOP:
                case Building.BUILDING_TYPE.TRAINING_CAMP:
                case Building.BUILDING_TYPE.GUILDHALL:
                case Building.BUILDING_TYPE.QUESTHALL:
                case Building.BUILDING_TYPE.EDITOR_PORTAL:
                case Building.BUILDING_TYPE.EDITOR_JAIL:
                case Building.BUILDING_TYPE.DUNGEON_TOWER:
                    basePrefabName = "Buildings/Prefabs/Base3x3";
                    break;
                case Building.BUILDING_TYPE.MAIN_BUILDING:
                case Building.BUILDING_TYPE.BARRACKS:
                    basePrefabName = "Buildings/Prefabs/Base4x4";
                    baseOffset.y = 0.48f;
                    break;
            }

            if (basePrefabName != null)
            {
                if (Main.gameplayType != GameplayType.Arena
                    || Main.selectedType != Main.COMBAT_TYPE.DUNGEON)
                {
                    GameObject baseObj = MonoBehaviour.Instantiate(ResourceManager.GetResource(basePrefabName)) as GameObject;
                    baseObj.transform.parent = thePrefabItself.transform;
                    baseObj.transform.localPosition = StaticDefinition.Vector3Zero;
                    // Keeps x and y from the parent's position plus the offset, but pins z to 9150
                    // regardless of the building's own depth.
                    baseObj.transform.position = new Vector3(baseObj.transform.position.x + baseOffset.x, baseObj.transform.position.y + baseOffset.y, 9150);
                    baseList.Add(baseObj);
                }
            }
        }
        //base stuff end
        
        //shadow stuff
        foreach (Transform child in thePrefabItself.transform)
        {
            if (child.gameObject.name.ToLower() == "building_shadow")
            {
                child.gameObject.transform.position =  new Vector3(child.gameObject.transform.position.x, child.gameObject.transform.position.y, 9120);
                
                buildingShadowScript = child.gameObject.GetComponent<BuildingShadowScript>();
            }
            else if (child.gameObject.name.ToLower() == "backitem")
            {
                child.gameObject.transform.position = new Vector3(child.gameObject.transform.position.x, child.gameObject.transform.position.y, 9110);
            }
        }
        //shadow stuff end
        
        if (sign != null && sign.gameObject.activeSelf)
            GameData.BuildingSigns++;
        // isSignVisible starts true, so this call deactivates any sign and decrements the counter,
        // leaving each new building's sign hidden until ShowSign.
        HideSign();
        
        // Edit mode only: adds a name label under the prefab, offset by -OffsetX and BarOffset and
        // filled with the translated type name and level. The instance then registers for
        // AutoUpdate polling.
        if (Main.gameplayType == GameplayType.Edit)
        {
            GameObject input = ResourceManager.Load("GUI/Prefabs/BuildingName");
            GameObject theButton = MonoBehaviour.Instantiate(input) as GameObject;
            theButton.transform.parent = thePrefabItself.transform;
            nameBox = theButton.GetComponent<CatlikeCoding.TextBox.TextBox>();
            textBoxText = Translate.Simple(BuildingConfig.Load(myBuilding.Type).name) + "\n" + Translate.Simple("Level") + " " + myBuilding.UpgradeLevel;
            nameBox.transform.localPosition = new Vector3(-bpp.OffsetX, bpp.BarOffset, -0.01f);
            RefreshName();
            AutoUpdater.Register(this);
        }
    }

    /// <summary>
    /// Preview constructor: builds a building of the given type and level under parent at local
    /// zero, with no Building, sign, grid cell or pooling. Because myBuilding stays null, ZSorting
    /// takes the per-tile path. Because EasingSafeTarget is never set, SetColor only stores the
    /// colour.
    /// </summary>
    public BuildingPrefab(Building.BUILDING_TYPE type, int level, Transform parent, bool useSpecialRendering = true)
    {
        string prefabName = GetPrefabName(type, level);
        if (prefabName == null)
            return;
        thePrefabItself = MonoBehaviour.Instantiate(ResourceManager.LoadStatic(prefabName)) as GameObject;
        storedColor = Color.white;
        bpp = thePrefabItself.GetComponent<BuildingPrefabProperties>();
        bpp.RecalculateOffsetXIfNeeded();
        Move(0, 0, false);
        sign = bpp.sign;
        // A preview never shows a sign, so it is destroyed outright, which also leaves
        // GameData.BuildingSigns untouched.
        if (sign != null)
        {
            MonoBehaviour.Destroy(sign.gameObject);
            sign = null;
        }
        allChildrens = thePrefabItself.GetComponentsInChildren<Transform>();
        allTiles = thePrefabItself.GetComponentsInChildren<BuildingTileProperties>();
        
        foreach (Transform child in thePrefabItself.transform)
        {
            if (child.gameObject.name.ToLower() == "building_shadow")
            {
                // Preview depths are small, 0.12 and 0.11, instead of the in-game values.
                child.gameObject.transform.position = new Vector3(child.gameObject.transform.position.x, child.gameObject.transform.position.y, 0.12f);
                
                buildingShadowScript = child.gameObject.GetComponent<BuildingShadowScript>();
            }
            else if (child.gameObject.name.ToLower() == "backitem")
            {
                child.gameObject.transform.position = new Vector3(child.gameObject.transform.position.x, child.gameObject.transform.position.y, 0.11f);
            }
        }

        // nameBox is null here, so SetLevel never reads the null myBuilding.
        SetLevel(level);
        thePrefabItself.transform.parent = parent;
        thePrefabItself.transform.localPosition = StaticDefinition.Vector3Zero;

        //bottom z offset
        if (type == Building.BUILDING_TYPE.MOAT)
        {
            GameObject bg = GetThePrefabItself.GetComponent<ConnectableFluidProperties>().Background;
            bg.transform.localPosition = new Vector3(bg.transform.localPosition.x, bg.transform.localPosition.y, 0);

            if (!useSpecialRendering)
            {
                AnyMeshRenderer anserl = bg.GetComponent<AnyMeshRenderer>();
                Sprite sprite = anserl.sprite;
                MonoBehaviour.Destroy(bg.GetComponent<AnyMeshRenderer>());
                SpriteRenderer drtr = bg.AddComponent<SpriteRenderer>();
                drtr.sprite = sprite;
            }
        }
    }
    #endregion

    #region StaticMethods
    /// <summary>
    /// Hands each pooled wall and moat back to ObjectPool under its prefab name, then clears the
    /// list. Entries whose object is gone or that have no name are skipped but still dropped.
    /// Before pooling, each object loses its edit label and is tinted white. If a scheme material
    /// was applied, it also gets the SimpleShader material back, so a reused instance starts with
    /// the default look.
    /// </summary>
    public static void ReturnAllToPool()
    {
        Material mat = Resources.Load<Material>("Material/SimpleShader");
        foreach (BuildingPrefab bp in pooledPrefabs)
        {
            if (bp.poolingEnabled && bp.thePrefabItself != null && !string.IsNullOrEmpty(bp.prefabName))
            {

                if (bp.nameBox != null)
                    MonoBehaviour.Destroy(bp.nameBox.gameObject);
                bp.thePrefabItself.transform.ActivateAndDestroyTrash();

                ConnectableBuildingPrefabProperties cbpp;
                if ((cbpp = bp.thePrefabItself.GetComponent<ConnectableBuildingPrefabProperties>()) != null)
                    cbpp.PrepareForPooling();

                bp.SetColor(Color.white);
                if (AppliedMaterial != null)
                    bp.GetTransform().SetMaterialQuick<SpriteRenderer>(mat);
                    
                ObjectPool.AddToPool(bp.prefabName, bp.GetThePrefabItself, false);
            }
        }
        pooledPrefabs.Clear();
    }

    /// <summary>
    /// Walls build a numbered path, e.g. level 3 gives "Buildings/Prefabs/Wall/Wall03" and level 12
    /// gives "Wall12". Moats use the dungeon variant only in Arena dungeon combat. Every other type
    /// takes its name from BuildingConfig.
    /// </summary>
    public static string GetPrefabName(Building.BUILDING_TYPE bType, int level)
    {
        if (bType == Building.BUILDING_TYPE.WALL)
        {
            return "Buildings/Prefabs/Wall/Wall" + FasterLevelToString(level);
        }
        else if (bType == Building.BUILDING_TYPE.MOAT)
        {
            if (Main.gameplayType == GameplayType.Arena 
                && Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
            {
                return "Buildings/Prefabs/Moat/UdgMoat";
            }
            return "Buildings/Prefabs/Moat/Moat";
        }
        else
        {
            return BuildingConfig.Load(bType).prefabName;
        }
    }

    /// <summary>
    /// Levels up to 9 get a leading "0", so 7 becomes "07" and 10 stays "10".
    /// </summary>
    private static string FasterLevelToString(int level)
    {
        if (level > 9)
            return level.ToString();
        else
            return "0" + level;
    }
    #endregion

    #region Methods
    public GameObject prefabGameObject
    {
        get { return thePrefabItself; }
    }

    public Transform[] GetAllChildren()
    {
        return allChildrens;
    }

    public GameObject GetThePrefabItself
    {
        get { return thePrefabItself; }
    }

    public GameObject GetToolTip
    {
        get { return toolTip; }
    }

    /// <summary>
    /// Adds the change to the stored cell and converts the cell to screen space. It then adds the
    /// prefab offsets, keeps the current z and re-sorts depth, passing drag on to ZSorting.
    /// </summary>
    public void Move(int xChange, int yChange, bool drag)
    {
        posX += xChange;
        posY += yChange;

        //recalculated for 2:1 isometric format and tileSize
        Vector2 vec = Isometric.MapToScreen(posX, posY);

        thePrefabItself.transform.position = new Vector3(vec.x + bpp.OffsetX, vec.y + bpp.OffsetY, thePrefabItself.transform.position.z);
        ZSorting(drag);

        //Move Tooltip along with main building
        if (toolTip != null)
            UpdatePosToolTip();
    }

    public void ShowGameObject(bool show)
    {
        thePrefabItself.SetActive(show);
    }


    /// <summary>
    /// Runs at most once per instance, and not at all without a scene object.
    /// </summary>
    public void SetLevel(int level)
    {
        if (setLevel || thePrefabItself == null)
            return;
        setLevel = true;
        // Each BuildingUpgradeProperties child shows or hides itself for the level.
        foreach (Transform child in allChildrens)
        {
            BuildingUpgradeProperties buildingUpgradeProperties;

            if ((buildingUpgradeProperties = child.GetComponent<BuildingUpgradeProperties>()))
                buildingUpgradeProperties.UpdateVisibility(level);
        }
        // Re-read after the visibility change, since GetComponentsInChildren skips inactive
        // objects by default.
        allChildrens = thePrefabItself.GetComponentsInChildren<Transform>();

        //change tiles when upgrading
        allTiles = thePrefabItself.GetComponentsInChildren<BuildingTileProperties>();

        if (nameBox != null)
        {
            textBoxText = Translate.Simple(BuildingConfig.Load(myBuilding.Type).name) + "\n" + Translate.Simple("Level") + " " + myBuilding.UpgradeLevel;
            RefreshName();
        }

        if (buildingShadowScript != null)
        {
            buildingShadowScript.SetLevel(level);
        }
    }

    /// <summary>
    /// Uses one of two depth schemes. With 3D sorting the whole object gets z = (MapHeight - posY +
    /// posX * MapWidth) / 1000 + 800; e.g. on a 40x40 map, cell (2,3) gives (40 - 3 + 80) / 1000 +
    /// 800 = 800.117. Otherwise each tile gets its own z from its cell.
    /// </summary>
    public void ZSorting(bool drag)
    {
        if (myBuilding != null && myBuilding.Use3DSorting)
        {
            Vector3 pos = thePrefabItself.transform.position;
            pos.z = (Map.MapHeight - posY + posX * Map.MapWidth) / 1000f + 800f;
            thePrefabItself.transform.position = pos;
            return;
        }
        // A prefab without tiles has nothing to sort.
        if (allTiles == null)
            return;
        for (int i = 0; i < allTiles.Length; i++)
        {
            // While dragging, every tile uses -1 instead of its own addToSort.
            float moduloMinus = drag ? -1 : allTiles[i].addToSort; 
            float x = posX + allTiles[i].PosX, y = Map.MapHeight - (posY + allTiles[i].PosY);
            float tempZ = x + y;
            // tempZ is the diagonal x + y, and (2 + tempZ) / 2 * tempZ grows with it, while y
            // orders tiles on the same diagonal. Example: MapHeight 40, cell (2,3), tile offset
            // (0,0) gives x = 2, y = 37, tempZ = 39. Then (20.5 * 39 + 37) * 0.1 = 83.65, plus
            // addToSort 0 and 200, is 283.65, or 282.65 while dragging.
            float finalZ = (((float)(2 + tempZ) / 2 * tempZ) + y) * 0.1f  + moduloMinus + 200;
            allTiles[i].transform.position = new Vector3(allTiles[i].transform.position.x, allTiles[i].transform.position.y, finalZ);
        }
    }

    /// <summary>
    /// Returns tile i, or tile 0 when i is past the end; PutInFront and PutInBack always use tile
    /// 0.
    /// </summary>
    public GameObject GetAnySortedChild(int i = 0)
    {
        if (i < allTiles.Length)
            return allTiles[i].gameObject;
        else
            return allTiles[0].gameObject;
    }

    /// <summary>
    /// Reparents child under the first sorted tile. Subtracting the tile's local x and y places the
    /// child at (localX, localY) from the tile's parent when scale and rotation are neutral. It
    /// differs from PutInBack only in the sign of the z offset.
    /// </summary>
    public void PutInFront(Transform child, float localX = 0, float localY = 0)
    {
        child.parent = GetAnySortedChild().transform;
        child.localPosition = new Vector3(localX - child.parent.localPosition.x, localY - child.parent.localPosition.y, -FRONT_BACK_POS_Z);
    }

    public void PutInBack(Transform child, float localX = 0, float localY = 0)
    {
        child.parent = GetAnySortedChild().transform;
        child.localPosition = new Vector3(localX - child.parent.localPosition.x, localY - child.parent.localPosition.y, FRONT_BACK_POS_Z);
    }

    public Color GetColor()
    {
        return storedColor;
    }

    /// <summary>
    /// The colour is always stored for GetColor but applied only when EasingSafeTarget exists.
    /// Moats tint their background mesh; everything else tints each SpriteRenderer DeepSearch
    /// visits under EasingSafeTarget.
    /// </summary>
    public void SetColor(Color c)
    {
        storedColor = c;
        if (EasingSafeTarget == null)
            return;
        
        if (myBuilding.Type == Building.BUILDING_TYPE.MOAT)
        {
            thePrefabItself.GetComponent<ConnectableFluidProperties>().Background.GetComponent<AnyMeshRenderer>().SetColor(c);
        }
        else
            EasingSafeTarget.transform.DeepSearch(delegate(Transform child)
            {
                SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
                if (sr != null)
                    sr.color = c;
            });
    }

    /// <summary>
    /// The tooltip hangs under the Buildings folder, not the prefab, so it is removed separately
    /// before the prefab is destroyed.
    /// </summary>
    public void Destroy()
    {
        HideToolTip();
        allChildrens = null;
        MonoBehaviour.Destroy(thePrefabItself);
    }

    public Transform GetTransform()
    {
        return thePrefabItself.transform;
    }
    #endregion

    #region LAB METHODS
    /// <summary>
    /// Creates the four folders afresh under the MiscFolder element; their order is the index that
    /// targetFolder and SetMaterial rely on. It also forgets the base plates and the applied
    /// material.
    /// </summary>
    public static void Reset()
    {
        folders = new GameObject[4];
        folders[0] = new GameObject("Buildings");
        folders[1] = new GameObject("Obstacles");
        folders[2] = new GameObject("Moats");
        folders[3] = new GameObject("Farms");

        Element fElement = ElementManager.Get("MiscFolder");
        foreach (GameObject folder in folders)
        {
            folder.transform.parent = fElement.GetTransform;
        }

        baseList = new List<GameObject>();
        appliedMaterial = null;
    }

    /// <summary>
    /// Applies a colour scheme folder by folder, and a null material leaves its folders unchanged.
    /// Only the buildings material is remembered in appliedMaterial.
    /// </summary>
    public static void SetMaterial(ColorSchemeConfig.SchemeConfig csc)
    {
        if (csc.buildingsMaterial != null)
        {
            folders[0].transform.SetMaterialQuick<SpriteRenderer>(csc.buildingsMaterial);
            folders[1].transform.SetMaterialQuick<SpriteRenderer>(csc.buildingsMaterial);
            appliedMaterial = csc.buildingsMaterial;
        }
        if (csc.moatBorderMaterial != null)
        {
            folders[2].transform.SetMaterialQuick<SpriteRenderer>(csc.moatBorderMaterial);
        }
        if (csc.backgroundMaterial != null)
        {
            folders[3].transform.SetMaterialQuick<SpriteRenderer>(csc.backgroundMaterial);
            // Each base plate takes the material itself. If the plate has no AnyMeshRenderer, its
            // direct children take it instead.
            foreach (GameObject baseObj in baseList)
            {
                if (ReplaceBaseMat(baseObj, csc.backgroundMaterial))
                {
                    for (int i = 0; i < baseObj.transform.childCount; i++)
                    {
                        ReplaceBaseMat(baseObj.transform.GetChild(i).gameObject, csc.backgroundMaterial);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the material on the AnyMeshRenderer and the shared material of any Renderer. Returns
    /// true only when there is no AnyMeshRenderer, telling SetMaterial to try the children.
    /// </summary>
    private static bool ReplaceBaseMat(GameObject baseObj, Material mat)
    {
        AnyMeshRenderer anyMesh = baseObj.GetComponent<AnyMeshRenderer>();
        if (anyMesh == null)
        {
            return true;
        }
        
        anyMesh.material = mat;
        Renderer renderer = baseObj.GetComponent<Renderer>();
        if (renderer != null)
            renderer.sharedMaterial = mat;
        return false;
    }

    public T GetComponent<T>()
        where T : Component
    {
        return thePrefabItself.GetComponent<T>();
    }

    /// <summary>
    /// isSignVisible pairs with GameData.BuildingSigns, so repeated hides change the count once.
    /// The quick upgrade button is refreshed after each change.
    /// </summary>
    public void HideSign()
    {
        if (sign != null && isSignVisible)
        {
            GameData.BuildingSigns--;
            sign.gameObject.SetActive(false);
            isSignVisible = false;
            GameData.RefreshQuickUpgradeButton();
        }
    }

    public bool IsDestroyed()
    {
        // Unity compares destroyed objects equal to null, so this is true both when no object was
        // created and after it was destroyed.
        return thePrefabItself == null;
    }

    /// <summary>
    /// Mirror of HideSign: counts the sign once and refreshes the quick upgrade button.
    /// </summary>
    public void ShowSign()
    {
        if (sign != null && !isSignVisible)
        {
            GameData.BuildingSigns++;
            sign.gameObject.SetActive(true);
            isSignVisible = true;
            GameData.RefreshQuickUpgradeButton();
        }
    }

    public bool IsSignVisible()
    {
        return isSignVisible;
    }
    

    public void HidePrefab()
    {
        thePrefabItself.SetActive(false);
    }

    /// <summary>
    /// Does nothing while GameData.CanShowToolTip is false. The tooltip is created on first use
    /// under the object named "Buildings" and positioned above the cell.
    /// </summary>
    public void ShowToolTip(string txt, double? timer = null, bool forceRefresh = false)
    {
        if (GameData.CanShowToolTip == false)
            return;
        if (toolTip == null)
        {
            toolTip = (GameObject)MonoBehaviour.Instantiate(Resources.Load("GUI/Prefabs/Tooltip"), ToolTipVectorPos(), Quaternion.Euler(Vector2.zero));
            GameObject find = GameObject.Find("Buildings");
            toolTip.transform.parent = find.transform;
            tooltipTextBox = toolTip.GetComponentInChildren<CatlikeCoding.TextBox.TextBox>();
            UpdatePosToolTip();
        }

        // With a timer, the text becomes the formatted seconds only when a new second has started
        // or forceRefresh is set; otherwise the previous text is kept, so nothing re-renders.
        if (timer.HasValue)
        {
            if (CoreScript.NewSecondStarted || forceRefresh)
                txt = SpecialMath.Format((int)timer.Value);
            else
                txt = prevTooltip;
        }

        // The TextBox is re-rendered only when the text actually changes.
        if (txt != prevTooltip)
        {
            prevTooltip = txt;
            tooltipTextBox.SetText(txt);
            tooltipTextBox.RenderText();
        }
    }

    /// <summary>
    /// Clearing prevTooltip makes the next tooltip render even if its text is the same. Once
    /// destroyed, the reference compares equal to null, so ShowToolTip builds a new one.
    /// </summary>
    public void HideToolTip()
    {
        if (toolTip != null)
        {
            MonoBehaviour.Destroy(toolTip);
            prevTooltip = string.Empty;
        }
    }

    /// <summary>
    /// Needs an existing tooltip, which Move checks before calling; z is fixed at -0.1.
    /// </summary>
    public void UpdatePosToolTip()
    {
        Vector2 vec = ToolTipVectorPos();
        toolTip.transform.position = new Vector3(vec.x, vec.y, -0.1f);
    }

    /// <summary>
    /// Cell position in screen space raised by BarOffset, plus 0.5 more while the bar is visible,
    /// e.g. BarOffset 1.0 gives 1.5.
    /// </summary>
    public Vector2 ToolTipVectorPos()
    {
        Vector2 ret = Isometric.MapToScreen(posX, posY);
        Vector2 temp;
        if (myBuilding.IsBarVisible)
            temp = new Vector2(0, bpp.BarOffset + 0.5f);
        else
            temp = new Vector2(0, bpp.BarOffset);
        ret += temp;
        return ret;
    }
    #endregion

    public void StartConditionalAnimations()
    {
        if (!isPlaying)
        {
            bpp.conditionalAnimations.ForEach(x => x.Play = true);
            isPlaying = true;
        }
    }

    public void StopConditionalAnimations()
    {
        if (isPlaying)
        {
            bpp.conditionalAnimations.ForEach(x => x.Play = false);
            isPlaying = false;
        }
    }
}
