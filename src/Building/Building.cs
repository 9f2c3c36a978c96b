/*
 * Models one placeable object on an isometric tile map and runs its whole life: where it sits,
 * dragging and dropping it, paying for it, timed building and upgrading, cancelling, selling or
 * removing it, and taking combat damage. A constructor fixes the footprint and anchor, either from
 * the given numbers or from the camera centre, then calls Initialize. Initialize creates the
 * health bar, applies the current level's stats, builds the prefab and registers spawn borders.
 * Spending goes through BuyUpgrade and refunds through OnDestroy and CancelUpgrade; a worker is
 * taken whenever the chosen level has a non-zero time and is handed back when that work ends.
 * Timed work uses one BuildingBar whose completion callback calls OnBuild, OnUpgrade or OnDestroy,
 * and server events are only requested in Village mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public abstract class Building
{		
	//---------------------------------------------- DEFINITIONS -----------------------------------------------------------------
	public enum COST_TYPE
	{
		PRIMARY_RESOURCE,
		SECONDARY_RESOURCE,
		PREMIUM
	}
	
	/// <summary>
	/// The numbers are explicit and do not follow listing order (DECORATION_TYPE3 is 28, FARM is
	/// 30), so a new member needs an unused number of its own, not the next one in the list.
	/// </summary>
	public enum BUILDING_TYPE
	{
		UNKNOWN = 0,
		MAIN_BUILDING = 1,
		WALL = 2,
		MOAT = 3,
		BASIC_TOWER = 4,
		PRIMARY_RESOURCE_GENERATOR = 5,
		SECONDARY_RESOURCE_GENERATOR = 6,
		PRIMARY_RESOURCE_STORAGE = 7,
		SECONDARY_RESOURCE_STORAGE = 8,
		BARRACKS = 9,
		OBSTACLE_PRIMARY = 10,
		OBSTACLE_SECONDARY = 11,
		DECORATION_TYPE1 = 12,
		DECORATION_TYPE2 = 13,
		DECORATION_TYPE3 = 28,
		DECORATION_TYPE4 = 29,
		DECORATION_ALPHABET = 14,
		MAGIC_SHOP = 15,
		HERO_PLATFORM = 16,
		HERO_SHOP = 17,
		TRAINING_CAMP = 18,
		GUILDHALL = 19,
		QUESTHALL = 20,
		EDITOR_NO_SPAWN = 21,
		EDITOR_NO_SPAWN_WALK = 22,
		EDITOR_NO_SPAWN_WALK_FLY  = 23,
		EDITOR_PORTAL  = 24,
		EDITOR_JAIL  = 25,
		DUNGEON_TOWER  = 26,
		TRAINING_POUCH = 27,
		FARM = 30,
	}

	// Z offsets from the building's position, for what is drawn over it (see BuildingVector)
	public enum BUILDING_SORTING_ORDER
	{
		HERO_TARGET_SHIELD = -5
	}
	
	/// <summary>
	/// When true, OnHealthChange skips the rotation shake for every building; the floating damage
	/// text is controlled separately by DisplayFloatingText.
	/// </summary>
	public static bool DisableHitFX = false;

	/// <summary>
	/// A fixed value of 1/18, about 0.0556, recomputed on each read.
	/// </summary>
	public static float BuildingLag
	{
		get
		{
			return 1f/18f;
		}
	}
	
	/// <summary>
	/// Stays -1 until assigned from outside; it identifies this building in the web-removal event
	/// and in TvT generator damage reports.
	/// </summary>
	public int GS_BuildingID = -1;
	public const int BUILDING_WITH_RANGE = 9;
    public const float SEARCH_BREAK = 0.5f;

	
	//---------------------------------------------------------------------------------------------------------------------------
	
	//---------------------------------------------- VARIABLES --------------------------------------------------------------------
		private string prefabName;
		/// <summary>
		/// Created in Initialize. CurrentHealth, MaxHealth and IsDestroyed dereference it with no
		/// check, and only PercentHealth allows it to be null.
		/// </summary>
		protected SimpleHealthBar healthBar;
		/// <summary>
		/// Replaced by SetTiles on every level change, and the old prefab is destroyed first, so do
		/// not keep a reference to it across an upgrade.
		/// </summary>
		protected BuildingPrefab buildingPrefab;
		/// <summary>
		/// The grid anchor. The footprint starts at the anchor plus the offset, so posX 10, offsetX
		/// -1 and sizeX 3 cover tiles 9, 10 and 11.
		/// </summary>
		protected int posX;
		protected int posY;
		protected int sizeX;
		protected int sizeY;
		protected int offsetX;
		protected int offsetY;
		protected float barOffsetY;
		private bool drag;
		protected bool built;
		protected bool isUpgrading;
		protected bool isUnderConstruction;
		/// <summary>
		/// The single timed-work bar for building, upgrading or removal. It stays null until a bar
		/// is shown and is set back to null by CancelUpgrade.
		/// </summary>
		private BuildingBar bar;
		protected bool isDestroyed;
		/// <summary>
		/// Sequence numbers taken from the shared CombatLogic counters in Initialize. They identify
		/// storages in TvT damage reports.
		/// </summary>
		protected int storagesPrimaryID;
		protected int storagesSecondaryID;
		/// <summary>
		/// Pairs SetSpawnBorders with UnsetSpawnBorders, so the blocks are added once and removed
		/// once whatever the order of calls.
		/// </summary>
		private bool spawnBordersSet;
		protected bool isSecondPathUse;
		/// <summary>
		/// Set by the first SetOnMap that succeeds. Until then a failed placement plays no error
		/// sound and no drop dust is queued.
		/// </summary>
		bool wasSetOnce = false;
		private GameObject dustFX;
		public bool activeScaffolds;
		public static bool DisplayFloatingText;
		
		public static bool UseSpawnBorders { get; set; }
		protected string PrefabName { get { return prefabName; } }
		
		/// <summary>
		/// The easing that the current hit shake uses. OnHealthChange checks it before starting
		/// another shake, so rapid hits do not stack rotations.
		/// </summary>
		private ulong hitEasingID;
		
		private bool isEnvironmentObstacle;
		private bool isDecoration;
		private bool isEditorObject;
		
		// Level records
		protected int buildingLevel = 1;
		
		// Health records
		private int maxHealth;
		
		/// <summary>
		/// One flag per footprint tile, stored row by row with sizeX entries per row. It can be
		/// null, and IsTileWalkable then reports every tile as blocked.
		/// </summary>
		protected bool[] walkableArea;		
		
	//---------------------------------------------------------------------------------------------------------------------------
	
	//---------------------------------------------- PROPERTIES -------------------------------------------------------------
			
		public BUILDING_TYPE Type
		{
			get
			{
				return buildingConfig.buildingType;
			}
		}
		
		public COST_TYPE CostType
		{
			get
			{
				return buildingConfig.costType;
			}
		}
		
		public COST_TYPE CostTypeAlt
		{
			get
			{
				return buildingConfig.costTypeAlt;
			}
		}
		
		public string TranslatedName
		{
			get
			{
				return Translate.Simple(buildingConfig.name);
			}
		}
	
		public float MovementValue
		{
			get { return movementValue; }
		}
	
		protected float movementValue = 1;
		public float GetBarOffsetY{get{return barOffsetY;}}
	//---------------------------------------------------------------------------------------------------------------------------
		protected BuildingConfig buildingConfig;
		
		private bool selected;
        /// <summary>
        /// The last placement that was committed. While dragging, posX and posY follow the finger
        /// but this keeps the old spot, which UnsetOnMap, IsTileWalkable and MoveToSavedPosition
        /// rely on.
        /// </summary>
        private Vector2 savedPosition;
	
		/// <summary>
		/// Every assignment, even of the same value, refreshes connection sprites and calls the
		/// grow or shrink animation. Those animations guard themselves with isDragAnimationGrown.
		/// </summary>
		public bool Drag 
		{
			get{ return drag; }
			set 
			{ 
				drag = value;
				if(this is Connectable)
				{
					(this as Connectable).UpdateConnectionSprite(false);
					// The refresh uses savedPosition, the committed tile, not the live drag
					// position.
					Map.RefreshConnectedBuilding((int)savedPosition.x, (int)savedPosition.y, this);
				}
				
				if(drag)
				{
					PlayOnDragGrowAnimation();
				}
				else
				{
					PlayOnDragShrinkAnimation();
				}
			} 
		}
		
		/// <summary>
		/// One highlight tile per footprint cell, stored x-outer and y-inner. Creation, recolouring
		/// and moving all use that loop order, so index i always refers to the same cell.
		/// </summary>
		protected List<BetterObject> availableTiles;
		
		public BuildingPrefab GetBuildingPrefab{get{return buildingPrefab;}}
		public SimpleHealthBar HealthBar { get { return healthBar; } set { healthBar = value; } }
		public bool IsUnderConstruction { get { return isUnderConstruction; } }
        public bool Use3DSorting { get; protected set; }
	
		public int CurrentHealth 
		{ 
			get
			{
				return healthBar.CurrentValue;
			} 
			set 
			{ 
				// The difference is positive for damage: going from 100 to 70 gives 30, and
				// OnHealthChange then shows -30 as floating text.
				int healthBeforeHit = healthBar.CurrentValue;
				int healthDiff = healthBeforeHit - value;
				if(healthDiff != 0)
				{
					OnHealthChange(healthDiff);
					healthBar.CurrentValue = value; 
					// Runs after the new value is stored, so the reported percent is the health
					// after the hit.
					GrabResource(healthBar);
				}
				
				if(healthBar.CurrentValue < MaxHealth)
				{
					healthBar.Show();
					if(healthBar.CurrentValue <= 0)
					{
                        // Only a change from positive to zero or below triggers destruction, so
                        // setting 0 again on a ruined building does not run HealthZero a second
                        // time.
                        if (healthBeforeHit > 0)
                        {
                            HealthZero();
                        }
					}
                    else if (Type == BUILDING_TYPE.WALL)
                    {
                        // A wall that is damaged but still standing pulls nearby idle units onto
                        // it on each hit.
                        MassAttackWall(this);
                    }
				}
				else
				{
					healthBar.Hide();
				}
			} 
		}
		
		private bool isWebbed;
		private GameObject web;

		/// <summary>
		/// diff is the old health minus the new one, so a heal arrives as a negative number.
		/// </summary>
		protected virtual void OnHealthChange(int diff)
		{
			if(DisplayFloatingText)
				SpecialMath.SpawnFloatingCombatText(-diff, BuildingVector(), GetBarOffsetY);
			
			// NOT useing for walls for now - as they receive multiple hits at a time
			// NOT useing hit fx while easing is happening 
			if(!DisableHitFX && Main.GameLoadCompleted && Type!=BUILDING_TYPE.WALL && !EasingManager.Exists(hitEasingID)
				&& buildingPrefab != null && !buildingPrefab.IsDestroyed() && buildingPrefab.EasingSafeTarget!=null)
			{
				float sign = Random.value>0.5f ? -1f : 1f;
				// The shake grows as health falls: a bar at 0.25 gives (1 - 0.25) * 3 + 1 = 3.25,
				// and a full bar gives 1. The sign picks the rotation direction at random.
				float power = (1f - healthBar.GetPercent)*3f+1f;
				// easing shake target and default rotation
				hitEasingID = EasingManager.Add(SpecialMath.EasingShakeDescending, buildingPrefab.EasingSafeTarget, EasingManager.EasingTargetVector3.ROTATION, 
						Vector3.zero, new Vector3(0f,0f,power*sign), 0.5f);
			}
		}
		
		public bool IsDestroyed
		{ 
			get
			{
				// True only when the current value equals zero exactly.
				return (healthBar.CurrentValue==0);
			}
		}
		
		public float PercentHealth
		{
			get
			{
				// Returns 0 when there is no health bar yet, unlike the other health members.
				return healthBar == null ? 0 : healthBar.GetPercent;
			}
		}
		
		public int MaxHealth
		{
			get
			{
				return healthBar.MaxValue;
			}
			set
			{
				healthBar.MaxValue = value;
			}
		} 
		
		public bool IsEnvironmentObstacle
		{
			get
			{
				return isEnvironmentObstacle;
			}
		}
		
		public bool IsDecoration
		{
			get
			{
				return isDecoration;
			}
		}

		public bool IsEditorObject
		{
			get
			{
				return isEditorObject;
			}
		}

        public int GetStoragesPrimaryID
        {
            get
            {
                return storagesPrimaryID;
            }
        }

        protected int buildingSeed = -1;
        public int BuildingSeed
        {
            get
            {
                return buildingSeed;
            }
            set
            {
                buildingSeed = value;
            }
        }

        public bool IsSecondPathUse
        {
            get
            {
                return isSecondPathUse;
            }
            set
            {
                isSecondPathUse = value;
            }
        }
        public int GetStoragesSecondaryID
        {
            get
			{
                return storagesSecondaryID;
			}
        }

        public bool IsSelected
        {
            get
            {
                return selected;
            }
        }

        public Vector2 SavedPosition
        {
            get
            {
                return savedPosition;
            }
        }

        public int UpgradeLevel
        {
            get
            {
                return buildingLevel;
            }
        }

        public int Surface
        {
            get
            {
                // The number of tiles covered; a 3x3 building gives 9.
                return sizeX * sizeY;
            }
        }

        public bool IsBarVisible
        {
            get
            {
                // A bar that exists but has been destroyed counts as hidden. ShowBuildingBar uses
                // this test to keep at most one bar.
                if (bar == null)
                    return false;
                return !bar.IsDestroyed();
            }
        }

        public bool IsBuilt
        {
            get
            {
                return built;
            }
        }

        public bool IsUpgrading
        {
            get
            {
                return isUpgrading;
            }
        }

        public Vector2 Position
        {
            get
            {
                return new Vector2(posX, posY);
            }
        }

        public int OffsetX
        {
            get
            {
                return offsetX;
            }
        }

        public int OffsetY
        {
            get
            {
                return offsetY;
            }
        }

        public int SizeX
        {
            get
            {
                return sizeX;
            }
        }

        public int SizeY
        {
            get
            {
                return sizeY;
            }
        }

        public bool IsWebbed
        {
            get
            {
                return isWebbed;
            }
        }
        #region Health Implementation

        /// <summary>
        /// Only acts in TvT. It reports the post-hit health percent for storages, keyed by storage
        /// sequence number, and for generators, keyed by GS_BuildingID; every other type is
        /// ignored.
        /// </summary>
        private void GrabResource(SimpleHealthBar buidlingHealth)
        {
            if (Main.gameplayType == GameplayType.TvT)
            {
                switch (Type)
                {
                    case BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
                        AttackConditionalScript.Instance.DamageStorageBuilding(true, buidlingHealth.GetPercent, GetStoragesPrimaryID);
                        break;
                    case BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
                        AttackConditionalScript.Instance.DamageStorageBuilding(false, buidlingHealth.GetPercent, GetStoragesSecondaryID);
                        break;
                    case BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
                        AttackConditionalScript.Instance.DamageGeneratorBuilding(true, buidlingHealth.GetPercent, GS_BuildingID);
                        break;
                    case BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
                        AttackConditionalScript.Instance.DamageGeneratorBuilding(false, buidlingHealth.GetPercent, GS_BuildingID);
                        break;
                }
            }
        }


        #endregion

		
		
	//---------------------------------------------------------------------------------------------------------------------------	
		
	
	//---------------------------------------------- CONSTRUCTORS -----------------------------------------------------------------
		public Building()
		{
			// A 1x1 footprint with zero offsets, placed at the camera centre.
			sizeX = 1;
			sizeY = 1;
			
			// Must run after the size and offsets are set, because the clamping uses them, and
			// before Initialize, which stores the result as savedPosition and as the spawn-border
			// origin.
			SetToCenterCameraPosition();
			
			Initialize();
		}
		
		public Building(int buildingLevel)
		{
			sizeX = 1;
			sizeY = 1;
			this.buildingLevel = buildingLevel;
			
			SetToCenterCameraPosition();
			
			Initialize();
		}
		
		public Building(int sizeX, int sizeY, int offsetX, int offsetY, int buildingLevel)
		{
			this.buildingLevel = buildingLevel;
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			
			SetToCenterCameraPosition();
			
			Initialize();
		}
	
		public Building(int sizeX, int sizeY, int offsetX, int offsetY)
		{			
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			
			SetToCenterCameraPosition();
			
			Initialize();
		}
	
		/// <summary>
		/// Takes the anchor as given and skips camera placement and the free-space search.
		/// </summary>
		public Building(int posX, int posY, int sizeX, int sizeY, int offsetX, int offsetY, int buildingLevel)
		{
			this.posX = posX;
			this.posY = posY;
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.buildingLevel = buildingLevel;
			
			Initialize();
		}
	
		public Building(int posX, int posY, int buildingLevel)
		{			
			this.posX = posX;
			this.posY = posY;
			sizeX = 1;
			sizeY = 1;
			
			this.buildingLevel = buildingLevel;
			
			Initialize();
		}
	
		/// <summary>
		/// Converts the camera's world position to a map tile, clamps the footprint inside the map,
		/// asks Map for a free spot near it and scrolls the camera there.
		/// </summary>
		void SetToCenterCameraPosition()
		{
			Vector2 cameraOnScreenPosition = CameraElement.MainCameraComponent.transform.position;
			Vector2 cameraOnMapPosition = Isometric.ScreenToMap(cameraOnScreenPosition);
			
			posX = (int)cameraOnMapPosition.x;
			posY = (int)cameraOnMapPosition.y;
			
			int bX = posX + offsetX;
			int bY = posY + offsetY;
			
			int bXsize = bX + sizeX;
			int bYsize = bY + sizeY;
			
			// A footprint that would start off the map is shifted so it begins at tile 0: with
			// offsetX -1 the anchor becomes 1.
			if(bX < 0)
			{
				posX = -offsetX;
			}
			
			if(bY < 0)
			{
				posY = -offsetY;
			}
			
			// With MapWidth 40, sizeX 3 and offsetX 0, an anchor of 38 gives an end of 41, so the
			// anchor becomes 40 - 3 - 0 = 37 and covers tiles 37 to 39.
			if((bXsize) >= Map.MapWidth)
			{
				posX = Map.MapWidth - sizeX - offsetX;
			}
			
			if((bYsize) >= Map.MapHeight)
			{
				posY = Map.MapHeight - sizeY - offsetY;
			}
			
			// The free-space search has the final say, so the clamped value is only a starting
			// point.
			Point newPos = Map.FindFreeSpaceForNewBuilding(this, posX, posY);
			posX = newPos.x;
			posY = newPos.y;
			
			DraggableCamera.ScrollCameraToTile(newPos.x, newPos.y, false);
		}
	
		public static bool IsObstacle(BUILDING_TYPE bType)
		{
			return (bType == BUILDING_TYPE.OBSTACLE_PRIMARY || bType == BUILDING_TYPE.OBSTACLE_SECONDARY);
		}
		
		/// <summary>
		/// The order matters: the health bar must exist before SetPropertiesToLevel writes its
		/// values, and SetPropertiesToLevel sets prefabName, which SetTiles needs before the prefab
		/// used for the bar anchor can exist.
		/// </summary>
		protected virtual void Initialize()
		{
			// Set Primary ID because ID isn't set directly onto the object
			if(Type == BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE)
			{
				// Takes the next number from a static counter: if the counter is 3, this storage
				// gets 3 and the counter moves to 4.
				storagesSecondaryID = CombatLogic.StoragesSecondaryID;
				CombatLogic.StoragesSecondaryID++;
			}
			else if (Type == BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE)
			{
				storagesPrimaryID = CombatLogic.StoragesPrimaryID;
				CombatLogic.StoragesPrimaryID++;
			}
			
			// Obstacle
			if(IsObstacle(Type))
				isEnvironmentObstacle = true;
			
			if(Type == BUILDING_TYPE.EDITOR_JAIL || Type == BUILDING_TYPE.EDITOR_PORTAL || Type == BUILDING_TYPE.EDITOR_NO_SPAWN
				|| Type == BUILDING_TYPE.EDITOR_NO_SPAWN_WALK || Type == BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY )
				isEditorObject = true;
			
			healthBar = new SimpleHealthBar(IsEnvironmentObstacle || IsEditorObject || Type == BUILDING_TYPE.MOAT, Main.gameplayType != GameplayType.Defence);
			
			isDecoration = CheckIfDecoration(Type);
	
			SetPropertiesToLevel();
			SetTiles();
			
			// Health bar setup
			
			if(buildingPrefab.GetThePrefabItself != null)
			{
				BuildingPrefabProperties bpp = buildingPrefab.GetComponent<BuildingPrefabProperties>();
				
				barOffsetY = bpp.BarOffset;
				
				healthBar.Initialize(buildingPrefab.GetTransform(),-bpp.OffsetX, barOffsetY);
			}
			
			// Looked up by type only, so every building of a type shares the same layout, sized
			// sizeX by sizeY.
			walkableArea = WalkableManager.GetWalkableArray(Type);
			
			savedPosition = new Vector2(posX, posY);
	
			if(Main.gameplayType == GameplayType.Village)
			{
				// OnDestroy removes this handler under the same Village check.
				PushController.onPauseGame += HandleonPauseGame;
			}
            SetSpawnBorders(posX, posY);
		}

		/// <summary>
		/// Schedules a local "building finished" notification for the time left on a running bar.
		/// Random.Range with integers excludes the upper bound, so the phrase key ends in 1 or 2.
		/// </summary>
		void HandleonPauseGame ()
		{
			if(IsBarVisible && TimeToFinish > 0)
			{
				if(NotificationsDialogScript.CanQueuePush("OptionsWindow.Notifications.BuildingUpgradeDone"))
				{
					int which = Random.Range(1, 3);
					BuildingConfig bc = BuildingConfig.Load(Type);
					string buildingName = Translate.Simple(bc.name);
					string phrase = Translate.VarMultiline("Push.finished_building." + which, buildingName);
					PushController.Instance.SceduleLocalNotification(phrase,(int)TimeToFinish, false);
				}
			}
		}
		
		/// <summary>
		/// Lists the decoration types; DECORATION_TYPE3 and DECORATION_TYPE4 have numbers far from
		/// the other two.
		/// </summary>
		public static bool CheckIfDecoration(BUILDING_TYPE bType)
		{
			 return (bType == BUILDING_TYPE.DECORATION_TYPE1
						|| bType == BUILDING_TYPE.DECORATION_TYPE2
						|| bType == BUILDING_TYPE.DECORATION_TYPE3
						|| bType == BUILDING_TYPE.DECORATION_TYPE4
						|| bType == BUILDING_TYPE.DECORATION_ALPHABET);
		}
		
		public void GeneratorSeed()
		{
			// The integer form of Random.Range gives 0 to 99999.
			BuildingSeed = Random.Range(0,100000);
		}
	
	
	
	//---------------------------------------------------------------------------------------------------------------------------
	
	//---------------------------------------------- METHODS ----------------------------------------------------------------
	
		#region Walkability
		public bool IsTileWalkable(int x, int y)
		{
			// Dungeon tower has no walk map
			if(walkableArea == null)
				return false;

			// Uses savedPosition, so walkability follows the committed spot, not a drag in
			// progress.
			int x1Building = (int)savedPosition.x + offsetX;
			int y1Building = (int)savedPosition.y + offsetY;
			
			int xOffset = x - x1Building;
			int yOffset = y - y1Building;
			
			// Indexes the flags row by row: in a footprint 3 wide, tile offset (2,1) gives 2 + 1 *
			// 3 = 5. The caller must pass a tile inside the footprint.
			int index = xOffset + (yOffset * SizeX);
			
			return walkableArea[index];
		}
		#endregion
    	#region Pressable Manipulation
        /// <summary>
        /// Scans every footprint tile at the live position, the same test as a bounds check on the
        /// rectangle.
        /// </summary>
        public bool IsPressed(int touch_x, int touch_y)
        {
			int x1 = posX + offsetX;
	        int y1 = posY + offsetY;
	
            for (int x = x1; x < x1 + sizeX; x++)
            {
                for (int y = y1; y < y1 + sizeY; y++)
                {
                    if (x == touch_x && y == touch_y)
                       return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Checks the live position. CanBeBuildAt runs the same test for any anchor without moving
		/// the building.
		/// </summary>
		public bool CanBeBuild()
		{
			int x1 = posX + offsetX;
	        int y1 = posY + offsetY;
			
			for (int x = x1; x < x1 + sizeX; x++)
			{
				for (int y = y1; y < y1 + sizeY; y++)
				{
					if(!Map.IsTileAbleForSelectedBuilding(x, y))
						return false;
				}
			}
			
			return true;
		}

        public bool CanBeBuildAt(int atX, int atY) {
            int x1 = atX + offsetX;
            int y1 = atY + offsetY;

            for (int x = x1; x < x1 + sizeX; x++) {
                for (int y = y1; y < y1 + sizeY; y++) {
                    if (!Map.IsTileAbleForSelectedBuilding(x, y))
                        return false;
                }
            }

            return true;
        }
		
		/// <summary>
		/// Red marks a blocked cell, white marks a free cell while the connection builder is
		/// active, and green marks a free cell otherwise.
		/// </summary>
		public void SetColorsToAvailableTiles()
		{
			if (availableTiles == null)
				return;
			
			int x1 = posX + offsetX;
			int y1 = posY + offsetY;
			
			int i=0;
			for (int x = x1; x < x1 + sizeX; x++)
			{
				for (int y = y1; y < y1 + sizeY; y++)
				{
					if(!Map.IsTileAbleForSelectedBuilding(x, y))
						availableTiles[i].spriteRenderer.color = Color.red;
					else if(Map.IsConnectionBuilderActive)
						availableTiles[i].spriteRenderer.color = Color.white;
					else
						availableTiles[i].spriteRenderer.color = Color.green;
					i++;
				}
			}
		}
		
	#endregion
		/// <summary>
		/// In TvT dungeon combat the building is written to the map even when its tiles are not
		/// free.
		/// </summary>
		public virtual void SetOnMap()
		{
			if(CanBeBuild() || (Main.gameplayType == GameplayType.TvT	&& Main.selectedType == Main.COMBAT_TYPE.DUNGEON))
			{
				int x1 = posX + offsetX;
		        int y1 = posY + offsetY;
	
				int x2 = x1 + sizeX;
				int y2 = y1 + sizeY;

				for (int x = x1; x < x2; x++)
				{
					for (int y = y1; y < y2; y++)
					{
						Map.SetBuildingTile(x, y, this);
					}
				}
				
				// savedPosition changes only after the tiles are written, and the move event is
				// sent only for a built building that is the single selected one.
				if(SavedPosition.x != posX || SavedPosition.y != posY)
				{
					savedPosition = new Vector2(posX, posY);
					
					if(built && Map.GetSelectedBuildingInfo().Count == 1)
						GS_BuildingMove();
				}

				// Dust is queued only for a built building on its second or later placement. The
				// delayed callback in PlayOnDragShrinkAnimation uses it up.
				if(wasSetOnce && built)
					allowToSpawnDust = true;
				wasSetOnce = true;
			}
			else
			{
				if(wasSetOnce)
					SoundManager.PlaySound(SoundName.BUILDING_DROP_ERROR);
			}
		}
		
		/// <summary>
		/// While dragging, the building grows to 1.15 of its size. On drop it lerps from 1.15 to
		/// 1.2 in 0.05 seconds, then bounces back to 1 over 0.5 seconds.
		/// </summary>
		const float EASING_SCALE = 1.2f;
		const float EASING_GROW_SCALE = 1.15f;
		
		/// <summary>
		/// Keeps grow and shrink from repeating, since the Drag setter calls one of them on every
		/// assignment.
		/// </summary>
		bool isDragAnimationGrown = false;

        protected int targetFolder;

		public void PlayOnDragGrowAnimation()
		{
			if (isDragAnimationGrown)
				return;
			isDragAnimationGrown = true;
			
			// The highlight tiles are created on the first grow and destroyed on shrink.
			if(availableTiles==null)
				CreateAvailableTiles();
			
			if(Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().GetBuilding==this)
			{
				if(Type == BUILDING_TYPE.MOAT)
					SoundManager.PlaySound(SoundName.MOAT_PICKUP);
				else
					SoundManager.PlaySound(SoundName.BUILDING_PICKUP);
			}
			
			
			GameObject target = buildingPrefab.EasingSafeTarget;

			if(target!=null)
			{
				// kill all easing dealing with that object
				ulong[] easings = EasingManager.ListEasingIDAffectingObject(target);
				EasingManager.BatchProcessing(EasingManager.FinishAndRemove, easings);
				
				Vector3 defScale = Vector3.one;
				Vector3 tarScale = new Vector3(defScale.x*EASING_GROW_SCALE, defScale.y*EASING_GROW_SCALE, defScale.z);
				EasingManager.Add(SpecialMath.EasingQuadOut, target,
								  EasingManager.EasingTargetVector3.SCALE, defScale, tarScale, 0.25f);
			}
		}
		
		public void PlayOnDragShrinkAnimation()
		{
			if(!isDragAnimationGrown)
				return;
			isDragAnimationGrown = false;
			
			DestroyAvailableTiles();
			
			// store the flag before coroutine
			bool shouldPlay = (
				Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().GetBuilding==this
				);
			
			GameObject target = buildingPrefab.EasingSafeTarget;
			if(target != null)
			{
				// kill all easing dealing with that object
				ulong[] easings = EasingManager.ListEasingIDAffectingObject(target);
				EasingManager.BatchProcessing(EasingManager.FinishAndRemove, easings);
				
				Vector3 defScale = Vector3.one;
				Vector3 tarScale = new Vector3(defScale.x*EASING_GROW_SCALE, defScale.y*EASING_GROW_SCALE, defScale.z);
				Vector3 shrink = new Vector3(defScale.x*EASING_SCALE, defScale.y*EASING_SCALE, defScale.z);
				
				ulong grow = EasingManager.Add(SpecialMath.EasingLerp, target,
					EasingManager.EasingTargetVector3.SCALE, tarScale, shrink, 0.05f);
				EasingManager.AddAfter(grow, SpecialMath.EasingBounceOut, target,
						EasingManager.EasingTargetVector3.SCALE, shrink, defScale, 0.5f);
				
				
				DelayDelegate.Add(0.236f, delegate() {
				
					if(shouldPlay)
					{
						if(Type == BUILDING_TYPE.MOAT)
							SoundManager.PlaySound(SoundName.MOAT_DROP);
						else
							SoundManager.PlaySound(SoundName.BUILDING_DROP);
					}
					
					// spawn debris at the end of dragging animation
					if(allowToSpawnDust)
					{
					allowToSpawnDust = false;
						string prefab = null;
						float yPlus = 0f;
						switch(Type)
						{
							// no debris 
							case BUILDING_TYPE.WALL:
							case BUILDING_TYPE.MOAT:	
								break;
							
							// main - 4
							case BUILDING_TYPE.MAIN_BUILDING:
							case BUILDING_TYPE.BARRACKS:
								prefab = "FxPrefabs/DebrisBase4x4";
								yPlus = 0.48f;
								break;
								
							// other - 3
							default:
								prefab = "FxPrefabs/DebrisBase3x3";
								break;
						}
						
						// The building is checked again here because it may have been ruined
						// during the delay.
						if(prefab != null && !this.IsDestroyed)
						{
							GameObject sprite = Object.Instantiate<GameObject>(ResourceManager.GetResource(prefab));
							// target tile (the one on bottom right or bottom left corner)
							Transform tileSprite = buildingPrefab.GetAnySortedChild(0).transform;
							sprite.transform.position = new Vector3(
								tileSprite.position.x - tileSprite.localPosition.x, 
								tileSprite.position.y - tileSprite.localPosition.y + yPlus, 
								155);
						}
					}
				});
			}
		}
        public void UnsetOnMap()
        {
	        // Clears the tiles at the committed position, so it has to run before savedPosition
	        // changes.
	        int x1 = (int)savedPosition.x + offsetX;
	        int y1 = (int)savedPosition.y + offsetY;
	
	        int x2 = x1 + sizeX;
	        int y2 = y1 + sizeY;
	
	        for (int x = x1; x < x2; x++)
	        {
	            for (int y = y1; y < y2; y++)
	            {
	                Map.UnsetBuildingTile(x, y);
	            }
	        }
			
			Map.ShowSpawnFields(false);
        }

        public void MoveToSavedPosition()
        {
			// Returns a dragged building to its committed spot and hides the spawn fields.
			MoveToPosition((int)savedPosition.x, (int)savedPosition.y);
			
			Map.ShowSpawnFields(false);
        }

        /// <summary>
        /// A 1x1 editor object blocks only its own tile. Other types, except decorations, obstacles
        /// and farms, block the footprint plus a one-tile ring: anchor 10, offset 0 and size 3
        /// block x 9 to 13 and y 9 to 13, which is 25 tiles.
        /// </summary>
        private void SetSpawnBorders(int x, int y)
        {
			if (!UseSpawnBorders || spawnBordersSet)
				return;
			
			spawnBordersSet = true;
			
			if (isEditorObject && sizeX == 1 && sizeY == 1)
			{
                Map.AddSpawnBlock(x, y);
            }
			else if (!isDecoration && !isEnvironmentObstacle && Type != BUILDING_TYPE.FARM)
			{
				int x1 = x + offsetX - 1;
		        int y1 = y + offsetY - 1;
		
		        int x2 = x1 + sizeX + 2;
		        int y2 = y1 + sizeY + 2;
		
		        for (int x_i = x1; x_i < x2; x_i++)
		        {
		            for (int y_i = y1; y_i < y2; y_i++)
		            {
		                Map.AddSpawnBlock(x_i, y_i);
		            }
		        }
            }
        }

        protected void UnsetSpawnBorders(int x, int y)
        {
            if (!UseSpawnBorders || !spawnBordersSet)
                return;

			spawnBordersSet = false;
			
            // An editor object releases only the tile at (x, y), whatever its size.
            if (isEditorObject)
            {
                    Map.RemoveSpawnBlock(x, y);
            }
			else if (!isDecoration && !isEnvironmentObstacle && Type != BUILDING_TYPE.FARM)
			{
				// The ring is taken from the posX and posY fields. MoveToPosition calls this
				// before moving the anchor, so they still hold the position the ring was added at.
				int x1 = posX + offsetX - 1;
	            int y1 = posY + offsetY - 1;
	
	            int x2 = x1 + sizeX + 2;
	            int y2 = y1 + sizeY + 2;
	
	            for (int x_i = x1; x_i < x2; x_i++)
	            {
	                for (int y_i = y1; y_i < y2; y_i++)
	                {
	                    Map.RemoveSpawnBlock(x_i, y_i);
	                }
	            }
			}
        }
		
        public void MoveToPosition(int x, int y)
        {
			// These locals hide the offset fields and hold the move delta: going from (10,10) to
			// (12,9) gives (2,-1). The footprint below uses this.offsetX and this.offsetY.
			int offsetX = x - posX;
			int offsetY = y - posY;
			
			// Spawn borders are moved only when the anchor really changes; they are removed here
			// at the old spot and added again at the end.
			if (offsetX != 0 || offsetY != 0)
            {
				Map.ShowSpawnFields(true, false);
				UnsetSpawnBorders(posX, posY);
            }
			
            posX = x;
            posY = y;
			
			// The prefab moves by the delta, not to an absolute position.
			buildingPrefab.Move(offsetX, offsetY, Drag);
			
			Vector2 currentUnityPosition = Isometric.MapToScreen(posX, posY);
			OnBuildingMove(currentUnityPosition);
			
			// Highlight tiles follow the building only while it is selected.
			if(selected && availableTiles != null)
			{
				int x1 = posX + this.offsetX;
		        int y1 = posY + this.offsetY;
		
				int x2 = x1 + sizeX;
				int y2 = y1 + sizeY;
        
	        	int i=0;
				for (int x_i = x1; x_i < x2; x_i++)
				{
					for (int y_i = y1; y_i < y2; y_i++)
					{
						availableTiles[i].position = Isometric.MapToScreen(x_i, y_i);
						availableTiles[i].z = 0;
						i++;
					}
				}
			}
			
			if (offsetX != 0 || offsetY != 0)
				SetSpawnBorders(posX, posY);
        }

        public virtual void Select()
        {
	        // Setting Drag to false runs the shrink animation, which does nothing if the building
	        // never grew.
	        selected = true;
	
			// Reset drag flag
	        Drag = false;
			
			SetDisplayMode(false);
			ChangeAvailableTilesToSelected();
			
			buildingPrefab.ZSorting(Drag);

            if (!built)
                Map.ShowSpawnFields(true, false);
				
			// A webbed building loses its web when selected, and the server is told before the web
			// is removed locally.
			if(isWebbed)
			{
				GS_Events.RequestEvent(GS_Events.RemoveWeb, new object[] {GS_BuildingID});
				
				RemoveWeb();
			}
				
        }

        public virtual void Unselect()
        {
	        selected = false;
	        // Unselecting drops any drag, restores full opacity and clears any colour tint.
	        Drag = false;
			
			SetDisplayMode(false);
			
			SetBuildingColor(1f,1f,1f);
        }
		
		private void ChangeAvailableTilesToSelected()
		{
			if (availableTiles == null)
				return;
			
			foreach (BetterObject bo in availableTiles)
			{
				bo.spriteRenderer.color = Color.green;
				bo.z = 0;
			}
		}
		
		private void CreateAvailableTiles()
		{
			// Lists one white tile per footprint cell, in the same x-outer, y-inner order as
			// SetColorsToAvailableTiles.
			availableTiles = new List<BetterObject>();
			
			int x1 = posX + offsetX;
	        int y1 = posY + offsetY;
	
			int x2 = x1 + sizeX;
			int y2 = y1 + sizeY;
			
			for (int x = x1; x < x2; x++)
			{
				for (int y = y1; y < y2; y++)
				{
					BetterObject bo = new BetterObject("Map/WhiteTile");
					Map.AddToFolder(bo);

					bo.position = Isometric.MapToScreen(x, y);
					bo.z = 0;
					
					availableTiles.Add(bo);
				}
			}
		}
	
		public void SetDisplayMode(bool alphaOn)
		{
            // Half-transparent white or opaque white; both replace any colour tint.
            Color tint = alphaOn ? new Color(1, 1, 1, 0.5f) : Color.white;
            buildingPrefab.SetColor(tint);
		}
		
		public void SetBuildingColor(float r, float g, float b)
		{
			// Keeps the current alpha, so a half-transparent display mode survives the tint.
			Color color = new Color(r,g,b,buildingPrefab.GetColor().a);
			buildingPrefab.SetColor(color);
		}

        protected virtual void OnDestroy()
        {
            if (selected)
            {
                Map.UnselectBuilding();
            }

            // Credits the current level's cost, halved unless the building is an environment
            // obstacle: a cost of 1000 gives back 500, and an obstacle gets the full 1000.
            int cost = GetBuildingUpgradeCost(buildingLevel);
            if (!isEnvironmentObstacle)
                cost /= 2;
            switch (CostType)
            {
                case COST_TYPE.PRIMARY_RESOURCE:
                    GameData.AddPrimary(cost);
                    break;
                case COST_TYPE.SECONDARY_RESOURCE:
                    GameData.AddSecondary(cost);
                    break;
                case COST_TYPE.PREMIUM:
                    GameData.AddPremium(cost);
                    break;
            }

            if (Type == BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE)
            {
                Map.RemoveSecondaryStorage(this);
            }
            else if (Type == BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE)
            {
                Map.RemovePrimaryStorages(this);
            }
		
			UnsetOnMap();
            Destroy();
			
			// Hands back the worker that BuyUpgrade took for this same level's time when removal
			// started.
			if(GetBuildingUpgradeTime(buildingLevel) != 0)
				GameData.ReturnWorker();
			
			if(Main.gameplayType == GameplayType.Village)
			{
				PushController.onPauseGame -= HandleonPauseGame;
			}
		}
		
		public void DestroyBuilding()
		{
			// With ignoreCost true nothing is spent; the call only takes a worker when the current
			// level is timed, which OnDestroy later returns.
			if(!IsDecoration) // Decorations prices are diferent in editor
        		BuyUpgrade(buildingLevel, true);
			
			if(IsEnvironmentObstacle)
				GS_ObstacleRemove();
            else if (IsDecoration)
                GS_DecorationSell();

			CreateDestroyBar();
		}
		
		public void CreateDestroyBar()
		{
	        int buildTime = GetBuildingUpgradeTime(buildingLevel);
			
			// An untimed level removes the building at once, with no bar.
			if(buildTime == 0)
			{
				OnDestroy();
				return;
			}
			
			ShowBuildingBar(buildTime);
	        
			bar.OnCompleteMethod = delegate()
	        {
				SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.BuildingComplete);
				
				OnDestroy();
	        };
		}

        public void UpgradeBuilding(bool ignoreCost = false)
        {
			// The next level is paid for before any bar exists, and a failed payment stops the
			// upgrade.
			if(!BuyUpgrade(buildingLevel + 1, ignoreCost))
				return;
			
			if(Map.GetSelectedBuildingInfo().Count == 1)
				GS_BuildingUpgrade(ignoreCost);
			
			// At the top level, or with a bar already running, no bar is created.
			if (buildingLevel < GetMaxUpgradeLevel() && IsBarVisible == false)
                CreateUpgradeBar();
        }
		
		public void CreateUpgradeBar()
		{
				int buildTime = GetBuildingUpgradeTime(buildingLevel + 1);
			
				// isUpgrading is set even on the instant path, where OnUpgrade clears it straight
				// away.
				isUpgrading = true;
			
				if(buildTime == 0)
				{
					PlayLevelUpSound();
					OnUpgrade();
					return;
				}
				
				ShowBuildingBar(buildTime);
	        
			bar.OnCompleteMethod = delegate()
	        {
				SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.BuildingComplete);
				
				PlayLevelUpEffect();
				PlayLevelUpSound();
				OnUpgrade();
	        };
		}
		
		protected void PlayLevelUpSound()
		{
			// The moat and wall sounds play only for the selected building. Farms reuse the hunter
			// sound, and types not listed use the mine sound.
			switch(Type)
			{
				case BUILDING_TYPE.BARRACKS:
					SoundManager.PlaySound(SoundName.BARRACK_UPGRADE);
					break;
				case BUILDING_TYPE.MOAT:
					if(Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().GetBuilding==this)
						SoundManager.PlaySound(SoundName.MOAT_UPGRADE);
					break;
				case BUILDING_TYPE.WALL:
					if(Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().GetBuilding==this)
						SoundManager.PlaySound(SoundName.WALL_UPGRADE);
					break;
				case BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
					SoundManager.PlaySound(SoundName.MINE_UPGRADE);
					break;
				case BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
					SoundManager.PlaySound(SoundName.HUNTER_UPGRADE);
					break;
				case BUILDING_TYPE.HERO_SHOP:
					SoundManager.PlaySound(SoundName.HERO_SHOP_UPGRADE);
					break;
				case BUILDING_TYPE.MAGIC_SHOP:
					SoundManager.PlaySound(SoundName.MAGIC_SHOP_UPGRADE);
					break;
				case BUILDING_TYPE.MAIN_BUILDING:
					SoundManager.PlaySound(SoundName.TOWN_HALL_UPGRADE);
					break;
				case BUILDING_TYPE.TRAINING_CAMP:
					SoundManager.PlaySound(SoundName.TRAINING_CAMP_UPGRADE);
					break;
				case BUILDING_TYPE.GUILDHALL:
					SoundManager.PlaySound(SoundName.GUILDHALL_UPGRADE);
					break;
				case BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
					SoundManager.PlaySound(SoundName.PRIMARY_STORAGE_UPGRADE);
					break;
				case BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
					SoundManager.PlaySound(SoundName.SECONDARY_STORAGE_UPGRADE);
					break;
				case BUILDING_TYPE.BASIC_TOWER:
					SoundManager.PlaySound(SoundName.TOWER_UPGRADE);
					break;
				case BUILDING_TYPE.HERO_PLATFORM:
					SoundManager.PlaySound(SoundName.HEROPLATFORM_UPGRADE);
					break;
				case BUILDING_TYPE.FARM:
					SoundManager.PlaySound(SoundName.HUNTER_UPGRADE);
					break;
				default:
					SoundManager.PlaySound(SoundName.MINE_UPGRADE);
					break;
			}
		}
		
		protected void PlayLevelUpEffect()
		{
			// The level-up effect is only scheduled in Village mode.
			if(Main.gameplayType == GameplayType.Village)
				AutoUpdateByDelegate.Create(CreateLevelUpEffect, 1);
		}

		#region Level Up Effect Delegate

		
		private bool CreateLevelUpEffect()
		{
			// Returns true, without spawning anything, while the world is hidden, and false once
			// the effect is placed.
			if(!Main.IsWorldVisible)
				return true;
			


			XffectElementScript prefab = XffectManager.GetXffect("FxPrefabs/xLevelUpBuilding", XffectManager.XffectType.BUILDING_LEVEL_UP, null);
			
			prefab.transform.position = new Vector3(buildingPrefab.GetTransform().position.x,
			                                        buildingPrefab.GetTransform().position.y,-5);
			
			// The camera follows the upgraded building only when nothing is selected.
			if(!Map.IsBuildingSelected())
				DraggableCamera.ScrollCameraToTile(posX, posY, true);
			
			return false;
		}

		#endregion

		private void PlayDustFX()
		{
			// Only one dust effect exists at a time; it is parented to the prefab and later
			// removed by StopDustFX.
			if (dustFX==null)
			{
				dustFX = Object.Instantiate<GameObject>(ResourceManager.GetResource("FxPrefabs/xBuildDust"));
				dustFX.transform.parent = buildingPrefab.GetThePrefabItself.transform;
				dustFX.transform.position = new Vector3(dustFX.transform.parent.position.x, dustFX.transform.parent.position.y,-5);
			}
		}

		public void StopDustFX()
		{
			if (dustFX!=null)
			{
				Object.Destroy(dustFX);
				dustFX = null;
			}
		}

        protected virtual void OnUpgrade()
        {
            // The level goes up first, so SetPropertiesToLevel restores full health for the new
            // level and SetTiles loads that level's prefab.
            buildingLevel++;

            SetPropertiesToLevel();
            SetTiles();
			isUpgrading = false;
			
			// Hands back the worker that BuyUpgrade took for this level's time when the upgrade
			// was bought.
			if(GetBuildingUpgradeTime(buildingLevel) != 0)
				GameData.ReturnWorker();

            if (Type == BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE)
            {
                Map.RefreshPrimaryStorages();
            }
            else if (Type == BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE)
            {
                Map.RefreshSecondaryStorages();
            }
			
			ConsiderShowingSign(false);
        }

        protected virtual void SetTiles()
        {
            if (buildingPrefab != null)
                buildingPrefab.Destroy();
            buildingPrefab = new BuildingPrefab(this, PrefabName, posX, posY, targetFolder);
            buildingPrefab.SetLevel(buildingLevel);
        }

        public bool IsSignVisible()
        {
            return buildingPrefab.IsSignVisible();
        }
        
		public int GetMaxUpgradeLevel()
		{
			// Levels run from 1 to the number of config entries.
			return buildingConfig.Upgrades.Length;
		}

        private void DestroyAvailableTiles()
        {
            if (availableTiles != null)
            {
				foreach (BetterObject bo in availableTiles)
				{
					bo.Destroy();
				}
				availableTiles = null;
            }
        }

        public virtual void Destroy()
        {
            // Only a built building occupies map tiles and is counted, so an unbuilt one skips
            // both.
            if (IsBuilt)
            {
                UnsetOnMap();

                if (!IsEnvironmentObstacle)
                {
                    Map.DecreaseBuildingCounter(Type);
                }
            }

            buildingPrefab.Destroy();
            DestroyAvailableTiles();
            isDestroyed = true;
            UnsetSpawnBorders(posX, posY);
        }
		
		public List<GameObject> ShowScaffold()
		{
			string scaffoldPath = null;
			
			Vector3 offset = Vector3.zero;
			
			// Scaffolding exists only for footprints wider than one tile: the main building uses a
			// 4x4 frame, and every other wide type uses 3x3, shifted up for barracks.
			if(sizeX > 1)
			{
				if(Type == BUILDING_TYPE.MAIN_BUILDING)
				{
					scaffoldPath = "Buildings/Prefabs/Scaffold4x4";
				}
				else
				{
					scaffoldPath = "Buildings/Prefabs/Scaffold3x3";
					if(Type == BUILDING_TYPE.BARRACKS)
					{
						offset.y = 0.54f;
					}
				}
			}
			
			List<GameObject> scafflodsList = new List<GameObject>();
			
			if(scaffoldPath != null)
			{
				GameObject scaffoldPrefab = Object.Instantiate<GameObject>(Resources.Load<GameObject>(scaffoldPath));

				// Walks the children from last to first so that indexes still to be visited stay
				// valid if moving a child removes it from this parent. Names are compared in lower
				// case.
				for(int i=scaffoldPrefab.transform.childCount-1; i>=0; i--)
				{
					Transform child = scaffoldPrefab.transform.GetChild(i);
						
						string childName = child.gameObject.name.ToLower();
						if(childName.Equals("front"))
						{
							buildingPrefab.PutInFront(child, child.localPosition.x+offset.x, child.localPosition.y+offset.y);
							scafflodsList.Add(child.gameObject);
						}
						else if(childName.Equals("back"))
						{
							buildingPrefab.PutInBack(child, child.localPosition.x+offset.x, child.localPosition.y+offset.y);
							scafflodsList.Add(child.gameObject);
						}
				}
				
					
				// Only the children named front and back are kept; the instantiated root is
				// destroyed.
				Object.Destroy(scaffoldPrefab);
			}
			activeScaffolds = true;
			return scafflodsList;
		}

        public void ShowBuildingBar(int timeInSeconds)
        {
            // Does nothing while a bar is already visible.
            if (!IsBarVisible)
            {
                    bar = new BuildingBar(timeInSeconds, this);
					
					PlayDustFX();
					
					bar.scaffs = ShowScaffold();
					
					Vector2 currentUnityPosition = Isometric.MapToScreen(posX, posY);
					
					OnBuildingMove(currentUnityPosition);
					
					ConsiderShowingSign(true);
            }
        }

        protected virtual void OnBuildingMove(Vector2 currentUnityPosition)
        {
            // Keeps the bar above the building, raised by the prefab's bar offset.
            if (bar != null && !bar.IsDestroyed())
            {
				bar.SetPosition = new Vector3(currentUnityPosition.x, currentUnityPosition.y + barOffsetY ,0);
            }
        }

		public virtual void LoadBuilding()
		{
				// Marks the building as built, sets its level and places it on the map, with no
				// payment and no bar.
				SetToBuilt();
				
				buildingPrefab.SetLevel(buildingLevel);
				
			    SetOnMap();
				
				Vector2 currentUnityPosition = Isometric.MapToScreen(posX, posY);
				
				OnBuildingMove(currentUnityPosition);
		}
		
		protected virtual void SetToBuilt()
		{
			// Hands itself to each manager and registers storages with Map; obstacles are neither
			// counted nor added as combat targets.
			built = true;
				
				TowerManager.AddTower(this);
				BarracksManager.AddBarracks(this);
				BarracksManager.AddHeroPlatform(this);
				BarracksManager.AddOtherBuilding(this);
				GameData.Magic.MagicShop = this;
				
				if(Type == BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE)
				{
					Map.AddSecondaryStorage(this);
				}
				else if(Type == BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE)
				{
					Map.AddPrimaryStorages(this);
				}
				if(!IsEnvironmentObstacle)
				{
					if(Main.gameplayType == GameplayType.Village)
						Map.IncreaseBuildingCounter(Type);
					
					CombatLogic.createListTargetBuilding(this);		// add to the list
				}
				
				savedPosition = new Vector2(posX, posY);
		}
		
        protected virtual void OnBuild()
        {
            ConsiderShowingSign(false);
            buildingPrefab.SetLevel(buildingLevel);
			
			PlayLevelUpSound();
        }

        public virtual void Build(bool ignoreCost = false)
        {	
			// Pays for the current level, since buildingLevel starts at the level being built.
			if(!BuyUpgrade(buildingLevel, ignoreCost))
			{
				return;
			}
		
			SetToBuilt();
				
			SoundManager.PlaySound(SoundName.GLOBAL_UPGRADE);
			
			// No buy event is sent while the connection builder is active.
			if(!Map.IsConnectionBuilderActive)//Connectables
				GS_BuildingBuy(ignoreCost);

			CreateBar();
        }
		
		public void CreateBar()
		{
		        // A timed level marks the building as under construction and finishes through
		        // CompleteDelegete; an untimed one finishes at once.
		        if (GetBuildingUpgradeTime(buildingLevel) != 0)
		        {
					isUnderConstruction = true;
		            ShowBuildingBar(GetBuildingUpgradeTime(buildingLevel));
		            bar.OnCompleteMethod = new SimpleDelegate(CompleteDelegete);
		        }
		        else
		            OnBuild();
		}

		private void CompleteDelegete()
		{
			PlayLevelUpEffect();
			// Hands back the worker that Build took through BuyUpgrade for this level.
			GameData.ReturnWorker();

			OnBuild();

			isUnderConstruction = false;
			WindowManager.RefreshBuildingsPanel();
			
			SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.BuildingComplete);
		}

        protected virtual void SetPropertiesToLevel()
        {
			prefabName = BuildingPrefab.GetPrefabName(Type, buildingLevel);

            // Level 3 reads Upgrades[2].health. The value is then scaled and used as both the
            // maximum and the current health, so every level change restores full health.
            maxHealth = buildingConfig.Upgrades[buildingLevel - 1].health;
			maxHealth = ScalingManager.GetScaledBuildingLife(maxHealth, !Unit.CheckIfCanAttackBuildings(true));
			healthBar.MaxValue = maxHealth;
			
			healthBar.CurrentValue = maxHealth;
        }

		public virtual void ResetLevel(int level)
		{
			// Only acts in Edit mode.
			if(Main.gameplayType == GameplayType.Edit)
			{
				buildingLevel = level;
				
				SetPropertiesToLevel();
				
				SetTiles();
			}
		}
		
		public bool CanBeUpgraded
		{
			get
			{
				return (buildingLevel < GetMaxUpgradeLevel());
			}
		}
		
		public bool CanUseWorker(int level)
		{
			return(GetBuildingUpgradeTime(level) == 0 || GameData.IsWorkerAvailable);
		}
		
		public static bool CanBuyUpgrade(COST_TYPE costType, int cost, int upgradeTime, bool ignoreCost)
		{
			// The worker check comes before ignoreCost, so even a free timed upgrade needs an idle
			// worker. Edit mode skips every check.
			if(Main.gameplayType == GameplayType.Edit)
				return true;
			
			if(upgradeTime != 0 && !GameData.IsWorkerAvailable)
				return false;
			
			if(ignoreCost)
				return true;

			// An unbuilt selected farm is checked against Primary whatever costType says; this
			// reads the selection, not the costType argument.
			if(Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.FARM && !Map.GetSelectedBuildingInfo().IsBuilt)
			{
				if (GameData.VillageOwner.Primary >= cost)
					return true;
			}
			else
			{
			if(costType == COST_TYPE.PRIMARY_RESOURCE && GameData.VillageOwner.Primary >= cost)
				return true;
			
			else if(costType == COST_TYPE.SECONDARY_RESOURCE && GameData.VillageOwner.Secondary >= cost)
				return true;
			
			else if(costType == COST_TYPE.PREMIUM	&& GameData.Premium >= cost)
				return true;
			}
			
			return false;
		}
			

        private bool BuyUpgrade(int level, bool ignoreCost = false)
		{
			if(!ignoreCost)
			{
				if(CostType == COST_TYPE.PRIMARY_RESOURCE && !GameData.SpendPrimary(GetBuildingUpgradeCost(level)))
					return false;
				
				else if(CostType == COST_TYPE.SECONDARY_RESOURCE && !GameData.SpendSecondary(GetBuildingUpgradeCost(level)))
					return false;
				
				else if(CostType == COST_TYPE.PREMIUM)
				{
					if(buildingConfig.Upgrades[(level-1)].cost != 0)
					{
						if(!GameData.SpendPremium(GetBuildingUpgradeCost(level)))
							return false;
					}
					else if(CostTypeAlt == COST_TYPE.PRIMARY_RESOURCE)
					{
						if(!GameData.SpendPrimary(GetBuildingUpgradeCost(level)))
							return false;
					}
					else 
					{
						if(!GameData.SpendSecondary(GetBuildingUpgradeCost(level)))
							return false;
					}
				}
			}
			
			// A worker is taken after any successful payment, and also when ignoreCost skips
			// payment.
			if(GetBuildingUpgradeTime(level) != 0)
				GameData.UseWorker();
			
			return true;
		}

        public int GetBuildingUpgradeCost(int level)
        {
            // A level above the maximum costs 0. The level must be at least 1 or the array index
            // goes negative.
            if (level <= GetMaxUpgradeLevel())
				return (buildingConfig.Upgrades[level-1].cost != 0) ? buildingConfig.Upgrades[level-1].cost : buildingConfig.Upgrades[level-1].costAlt;
            return 0;
        }

        public int GetBuildingUpgradeTime(int level)
        {
			// A level above the maximum counts as instant, which is what lets OnDestroy, OnUpgrade
			// and CancelUpgrade skip the worker at the edges.
			if (level <= GetMaxUpgradeLevel())
                return buildingConfig.Upgrades[level-1].time;
            return 0;
        }
		
		public void ForceComplete()
		{
			if(bar != null)
        		bar.ForceComplete();
		}

		public void ForceCompleteWithPremium()
		{
			// Read before completing, because completion clears the under-construction flag.
			bool isUC = IsUnderConstruction;
			ForceComplete();
			GS_BuildingInstant(isUC);
		}
		
		public float TimeToFinish
		{
			get
			{
				// 0 when no bar was ever created.
				return (bar != null) ? bar.TimeToEnd : 0;
			}
		}
		
        public void CancelUpgrade()
        {
            if (bar != null)
            {
				bar.Destroy();
				bar = null;
				if(isUpgrading)
					isUpgrading = false;
				
                if (!isUnderConstruction)
                {
                    int cost = 0;

                    // For an upgrade, the refund and worker use the next level: cancelling a move
                    // to level 3 that costs 800 Primary gives back 400. Obstacles use the current
                    // level and get no refund. Premium cost types get nothing back here.
                    int upgrade = buildingLevel;
                    if(!isEnvironmentObstacle)
                        upgrade++;

                    if (!isEnvironmentObstacle)
                    {
                        cost = GetBuildingUpgradeCost(upgrade) / 2;
                        if (CostType == COST_TYPE.PRIMARY_RESOURCE)
                        {
                            GameData.AddPrimary(cost);
                        }
                        else if (CostType == COST_TYPE.SECONDARY_RESOURCE)
                        {
                            GameData.AddSecondary(cost);
                        }
                    }

                    if (GetBuildingUpgradeTime(upgrade) != 0)
                        GameData.ReturnWorker();
                }
                else
                {
                    // Cancelling first construction removes the building, and OnDestroy refunds
                    // half the level cost.
                    OnDestroy();                    
                }

				GS_BuildingUpgradeCancel();
            }
        }

        protected virtual void HealthZero()
        {
			if(Main.gameplayType == GameplayType.TvT)
            {
				// Counts toward the task only in random or default TvT combat, and passes the type
				// name as the option.
				if(Main.selectedType == Main.COMBAT_TYPE.RANDOM || Main.selectedType == default(Main.COMBAT_TYPE))
                {
                    Dictionary<int, string> options = new Dictionary<int, string>();
                    options.Add(0, Type.ToString());
                    TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK47, 1, 0, false, options, true);
                }
            }

            Vector2 posToSpawn = buildingPrefab.GetTransform().position;
			
			Transform[] attTransformCom  = buildingPrefab.GetTransform().gameObject.GetComponentsInChildren<Transform>();
			
			// Finds the first transform whose name contains base and moves it, or its parent if
			// that is also a base, out of the prefab so it stays visible after HidePrefab. The
			// ruin is then placed at that spot.
			foreach(Transform attTr in attTransformCom)
			{
				if(attTr.gameObject.name.ToLower().Contains("base"))
				{
					if(attTr.parent != null && attTr.parent.gameObject.name.ToLower().Contains("base"))
					{
						attTr.parent.parent = buildingPrefab.GetTransform().parent;
						posToSpawn = attTr.parent.position;
					}
					else
					{
						attTr.parent = buildingPrefab.GetTransform().parent;
						posToSpawn = attTr.position;
					}
					break;
				}
			}
			
			string spawnPrefabName = "";
			
			switch(Type)
			{
				case (BUILDING_TYPE.WALL):
				{
					// Walls and every type other than the main building pick one of two ruin
					// variants with equal chance.
					spawnPrefabName = "Buildings/Prefabs/DestroBuilding1x1"+ (Random.value < 0.5F ? string.Empty : "_1" );
				} break;
				case (BUILDING_TYPE.MAIN_BUILDING):
				{
					spawnPrefabName = "Buildings/Prefabs/DestroBuilding4x4";
				} break;
				default:
				{	
					spawnPrefabName = "Buildings/Prefabs/DestroBuilding3x3" + (Random.value < 0.5F ? string.Empty : "_1" );
				}break;
			}

			GameObject destroFx = (GameObject)Object.Instantiate(Resources.Load(spawnPrefabName),BuildingVector(9050),
								Quaternion.Euler(Vector2.zero));

			// retarget quickly
			if (BuildingPrefab.AppliedMaterial != null)
				SpecialMath.SetMaterialQuick<SpriteRenderer>(destroFx.transform, BuildingPrefab.AppliedMaterial);
			
			// Gives the ruin the prefab's depth first, then moves it to the prefab's parent so it
			// survives HidePrefab, and finally sets its x and y to the base position.
			destroFx.transform.parent = buildingPrefab.GetTransform();
            destroFx.transform.localPosition = new Vector3(0, 0, 9050);

			destroFx.transform.parent = buildingPrefab.GetTransform().parent;
            destroFx.transform.position = new Vector3(posToSpawn.x, posToSpawn.y, destroFx.transform.position.z);
			
		    CombatLogic.removeItemFromList(this);
			if(SoundManager.Instance.SoundOn)
		    	SoundManager.Instance.GetComponent<AudioSource>().PlayOneShot(SoundManager.Instance.buildingDestroy[Random.Range(0,SoundManager.Instance.buildingDestroy.Length)]);
		    
			buildingPrefab.HidePrefab();
			
		    isDestroyed = true;

            if (Main.gameplayType == GameplayType.TvT)
            {
                // Prevent addingup up moat and wall when building them
                if(!IsEnvironmentObstacle && !IsDecoration && !IsEditorObject && !CombatLogic.GetUnDestroBuilding.Contains(Type))
                    AttackConditionalScript.Instance.UpdateDestructionCounter(MaxHealth);
				
				AttackConditionalScript.Instance.HeroOrderMachine.RemoveSelectedTargetForHeroesAfterFinish(true, false);
            }
        	UnsetSpawnBorders(posX, posY);
		}
				
        public static void MassAttackWall(Building targetWall)
        {
            if (targetWall == null || targetWall.IsDestroyed)
                return;

            // Pulls units from within a radius of five tiles of the wall's committed position;
            // whether they must be able to attack buildings follows CheckIfCanAttackBuildings.
            float timeToCall = Skill.RadiusInTiles(5f);

            List<Unit> someRandomUnits;
            if (Unit.CheckIfCanAttackBuildings(true))
                someRandomUnits = UnitManager.Instance.GetSomeRandomUnitInRange(int.MaxValue, Isometric.MapToScreen(targetWall.savedPosition), timeToCall, true);
            else
                someRandomUnits = UnitManager.Instance.GetSomeRandomUnitInRange(int.MaxValue, Isometric.MapToScreen(targetWall.savedPosition), timeToCall, false);
            foreach (Unit u in someRandomUnits)
            {
                // Only takes units that have no unit target, are not already called, are not aimed
                // at this wall, aim at nothing or at another wall, and are not stealthed.
                if (u.Target == null && !u.IsCalledToAttackWall && u.TargetBuilding != targetWall)
                {
                    if (u.TargetBuilding == null || u.TargetBuilding.Type == BUILDING_TYPE.WALL)
                    {
                        if (!u.Stealth)
                        {
                            u.ResetPath();
                            u.TargetBuilding = targetWall;
                            u.FindNewPath();

                            // Each call removes one frame's time from the unit's timer. Once it
                            // runs out, the unit is flagged and later wall hits leave it alone.
                            if (u.TimeToStopMassAttackWall > 0)
                            {
                                u.TimeToStopMassAttackWall -= Time.deltaTime;
                            }
                            else
                            {
                                u.IsCalledToAttackWall = true;
                            }
                        }
                    }
                }
            }
        }
			
		public Vector3 BuildingVector()
		{
			Vector3 bV =  buildingPrefab.GetTransform().position;
			
			return bV;
		}

		public Vector3 BuildingVector(int plusZ)
		{
			Vector3 bV =  buildingPrefab.GetTransform().position;
			// Adds plusZ to the depth of the prefab's world position.
			bV += new Vector3(0,0,plusZ);
			
			return bV;
		}

		public void ConsiderShowingSign(bool considerBar = true)
		{
			bool showSign = true;
			
			// A sign needs Village mode, a next level in the config and under Map's cap, and no
			// visible bar when considerBar is true.
			if(IsBarVisible && considerBar)
				showSign = false;
			else if(buildingLevel >= buildingConfig.Upgrades.Length || Main.gameplayType != GameplayType.Village)
				showSign = false;
			else if(Map.GetMaxUpgradeLevel(Type) <= buildingLevel)
				showSign = false;
            else if (buildingConfig.costType == COST_TYPE.PRIMARY_RESOURCE)
            {
                // Upgrades[buildingLevel] is the next level's entry, because the array counts from
                // 0 and levels from 1. Any cost type other than primary is compared with
                // Secondary.
                if (buildingConfig.Upgrades[buildingLevel].cost > GameData.VillageOwner.Primary)
                    showSign = false;
            }
			else if(buildingConfig.Upgrades[buildingLevel].cost > GameData.VillageOwner.Secondary)
				showSign = false;

			// A worker must also be free, otherwise the sign is hidden.
			if(showSign && GameData.IsWorkerAvailable)
				buildingPrefab.ShowSign();
			else
				buildingPrefab.HideSign();
		}
		
		public void SetBarTime(float currentTime, int maxTime)
		{
			if(bar != null)
				bar.SetTime(currentTime, maxTime);
		}

        private void GS_DecorationSell()
        {
            // Each GS_ request is sent only in Village mode and is ignored in every other mode.
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.DecorationSell, new object[] { this });
        }

        private void GS_ObstacleRemove()
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.ObstacleRemove, new object[] { this });
        }

		private void GS_BuildingMove()
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.BuildingMove, new object[] { this });
        }

        private void GS_BuildingBuy(bool premium)
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.BuildingBuy, new object[] { this, premium });
        }

        private void GS_BuildingUpgrade(bool premium)
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.BuildingUpgrade, new object[] { this, premium });
        }

        private void GS_BuildingUpgradeCancel()
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.BuildingUpgradeCancel, new object[] { this });
        }

        protected virtual void GS_BuildingInstant(bool isUC = false)
        {
            if(Main.gameplayType == GameplayType.Village)
                GS_Events.RequestEvent(GS_Events.BuildingInstant, new object[] { this, GameData.Premium, isUC });
        }
		
		public string GetFormatedBuildingTime()
		{
			if (IsBarVisible)
			{
				return bar.GetFormatedTime();
			}

			return string.Empty;
		}

        public float GetBarPercent()
        {
            if (IsBarVisible)
            {
                return bar.GetPercent();
            }
            // Reports 1, fully complete, when no bar is showing.
            return 1;
        }

        public virtual double GetRemainingBuildingTime()
        {
            if (IsBarVisible)
            {
                return bar.GetRemainingTime();
            }
            return 0.0f;
        }

        public void SetUpWeb()
        {
            isWebbed = true;
            web = Object.Instantiate(Resources.Load("WEB")) as GameObject;
            web.transform.parent = GetBuildingPrefab.GetThePrefabItself.transform;
            // The web sits slightly in front of the prefab in local depth.
            web.transform.localPosition = new Vector3(0, 0, -0.1f);
        }

        public void RemoveWeb()
        {
            // The helper bubble appears on a random side and shows the building's tutorial
            // description before the web is destroyed.
            bool isLeft = Random.Range(0f, 1f) > 0.5f ? true : false;

            SpeechBubble.ShowHelper(null, isLeft, 0.5f);
            SpeechBubble.AddBubble(Translate.Simple(buildingConfig.name + ".TutorialDescription"), isLeft);
            SpeechBubble.HideHelper(isLeft);

            isWebbed = false;
            Object.Destroy(web);
        }

		/// <summary>
		/// Set by SetOnMap on later placements of a built building and used up by the delayed drop
		/// callback, which spawns debris at most once for each drop.
		/// </summary>
		private bool allowToSpawnDust = false;

	//---------------------------------------------------------------------------------------------------------------------------
}
