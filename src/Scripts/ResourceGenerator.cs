/*
 * Accumulates a resource in a per-building float buffer over time, capped at the capacity for the
 * current upgrade level, and shows a collect marker with a quarter-step fill label in Village
 * gameplay. Collection goes through MoveResourceToVault, which sends a server request at most once
 * while lockRequest is set, from the marker click, from Select or from
 * CollectResourcesFromAllGenerators. Built generators are kept in a static list, so Reset must run
 * before any generator is built. On game pause it schedules a local notification timed for when
 * the buffer will be full, and gains in health spawn capped, throttled effects.
 */
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// Class as a resource generator, this is a basic class for inheretance, the classes PrimaryResourceGenerator 
/// and SecondaryResourceGenerator inherits from this one.
/// </summary>
public abstract class ResourceGenerator : UpdatableBuilding {
  /// <summary>
  /// Most hit effects tracked at once in activeFX; new ones are skipped at this count.
  /// </summary>
  private const int FX_LIMIT = 10;
  private const float SPAWN_COOLDOWN = 0.1f;

  private static List<ResourceGenerator> allGenerators;
  /// <summary>
  /// Last quarter bucket written to the label; starting at -1 forces the first refresh to write
  /// text.
  /// </summary>
  private int toolTipVal = -1;
  protected string collectFxName;
  protected XffectManager.XffectType collectFxType;
  /// <summary>
  /// Kept as a float so small per-frame gains add up instead of being lost to rounding.
  /// </summary>
  private float internalResourceBuffer;
  private float internalResourceBufferCapacity;
  private int resourceGainPerHour;
  /// <summary>The element that is clicked to collect the resources from the generator</summary>
  private Element collectButton;
  //the type of resource that is generated
  protected COST_TYPE generatedResource;

  private bool hideButtonTakeResources;

  private TextBox valueLabel;

  /// <summary>
  /// Once set by MoveResourceToVault, further collect requests are dropped until it is set false
  /// again.
  /// </summary>
  public bool lockRequest;
  /// <summary>
  /// Real time of the last evented Collect; used for a five-second throttle.
  /// </summary>
  private float lastCollect;
  float lastSpawnAt;
  List<XffectElementScript> activeFX = new List<XffectElementScript>();

  protected abstract int UnloadResource(int amount);

  /// <summary>
  /// Initializes a new instance of the <see cref="ResourceGenerator"/> class.
  /// </summary>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  public ResourceGenerator(int sizeX, int sizeY, int offsetX, int offsetY)
    : base(sizeX, sizeY, offsetX, offsetY) {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ResourceGenerator"/> class.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  /// <param name="level">The level.</param>
  public ResourceGenerator(int x, int y, int sizeX, int sizeY, int offsetX, int offsetY, int level)
    : base(x, y, sizeX, sizeY, offsetX, offsetY, level) {
  }

  /// <summary>
  /// Setter-only; Collect uses it to empty the buffer locally.
  /// </summary>
  public float SetIternalResourceBuffer {
    set {
      this.internalResourceBuffer = value;
    }
  }

  public float GetInternalResourceBufferCapacity {
    get {
      return this.internalResourceBufferCapacity;
    }
  }

  public static void Reset() {
    ResourceGenerator.allGenerators = new List<ResourceGenerator>();
  }

  /// <summary>
  /// Keeps the marker above the moving building; z -1.01 places it in front of the world.
  /// </summary>
  protected override void OnBuildingMove(Vector2 currentUnityPosition) {
    base.OnBuildingMove(currentUnityPosition);
    if (this.collectButton != null) {
      this.collectButton.Position = new Vector3(currentUnityPosition.x, currentUnityPosition.y + this.barOffsetY, -1.01f);
    }
  }

  /// <summary>
  /// The marker exists only in Village gameplay, so elsewhere collectButton stays null and Update
  /// does nothing.
  /// </summary>
  protected override void Initialize() {
    base.Initialize();
    if (Main.gameplayType == GameplayType.Village) {
      this.collectButton = new Element("GUI/Prefabs/GeneratorMarker");
      this.collectButton.Name = "Collect Resources (From Resource Generator Building)";
      this.collectButton.SetParent = ElementManager.Get("WorldGUI");
      GeneratorMarkerScript markerScript = this.collectButton.GetComponent<GeneratorMarkerScript>();
      markerScript.buttonScript.OnClickMethod = delegate() { MoveResourceToVault(); };
      this.collectButton.IsEnabled = false;
      valueLabel = markerScript.textBox;

      if (this is PrimaryResourceGenerator) {
        markerScript.icon.sprite = markerScript.gold;
      } else {
        markerScript.icon.sprite = markerScript.food;
      }

      PushController.onPauseGameOverride += HandleonPauseGameOverride;

    }
  }

  /// <summary>
  /// TimeToRefull is 0 when the buffer is full, so no notification is scheduled; Random.Range(1, 4)
  /// picks one of three texts, 1 to 3.
  /// </summary>
  public void HandleonPauseGameOverride() {
    int TimeToRefull = CalculateTimeToRefill();
    if (TimeToRefull > 0 && NotificationsDialogScript.CanQueuePush("OptionsWindow.Notifications.StorageFull")) {
      int randLocaleValue = Random.Range(1, 4);
      string localeLocationStr = Translate.Simple("Push.full_store." + randLocaleValue, false);
      PushController.Instance.SceduleLocalNotification(localeLocationStr, TimeToRefull, false);
    }
  }

  protected override void OnBuild() {
    base.OnBuild();
    ResourceGenerator.allGenerators.Add(this);
  }

  /// <summary>
  /// Example: 3600 per hour gains 1 per unit of DynamicDelta; with capacity 1000 the marker appears
  /// once the buffer passes 100, the 10% mark.
  /// </summary>
  protected override void Update() {
    if (this.collectButton != null && GameData.Player != null) {
      this.CheckSpaceInStorages(this.Type);

      this.internalResourceBuffer += (float)this.resourceGainPerHour / 3600f * CoreScript.DynamicDelta;

      if (this.internalResourceBuffer > this.internalResourceBufferCapacity)
        this.internalResourceBuffer = this.internalResourceBufferCapacity;

      // Exact equality holds because the clamp above sets the buffer to exactly the capacity.
      if (internalResourceBuffer == internalResourceBufferCapacity) {
        this.buildingPrefab.StopConditionalAnimations();
      } else {
        this.buildingPrefab.StartConditionalAnimations();
      }

      // With capacity 0 the buffer is clamped to 0, 0/0 gives NaN, and the comparison is false, so
      // the marker stays hidden.
      if (this.internalResourceBuffer * 100 / this.internalResourceBufferCapacity > 10.0f && !this.hideButtonTakeResources) {
        if (!this.collectButton.IsEnabled) {
          this.collectButton.IsEnabled = true;
          this.RefreshCollectTexture();
        } else {
          this.RefreshCollectTexture();
        }
      } else {
        this.collectButton.IsEnabled = false;
      }
    }
  }

  /// <summary>
  /// Example: capacity 1000 and buffer 600 gives bucket 2 and the text 50%; anything below half
  /// shows 25%. Text is rendered again only when the bucket changes.
  /// </summary>
  private void RefreshCollectTexture() {
    int value;
    if (this.internalResourceBuffer >= 1.0f * this.internalResourceBufferCapacity) {
      value = 4;
    } else if (this.internalResourceBuffer >= 0.75f * this.internalResourceBufferCapacity) {
      value = 3;
    } else if (this.internalResourceBuffer >= 0.5f * this.internalResourceBufferCapacity) {
      value = 2;
    } else {
      value = 1;
    }

    if (value != toolTipVal) {
      toolTipVal = value;
      valueLabel.SetText(value * 25 + "%");
      valueLabel.RenderText();
    }
  }

  protected override void SetPropertiesToLevel() {
    base.SetPropertiesToLevel();
    this.RefreshResourceGain();
    // Upgrades is indexed by level minus one, so level 1 reads Upgrades[0].
    this.internalResourceBufferCapacity = ((GeneratorUpgradeConfig)this.buildingConfig.Upgrades[this.buildingLevel - 1]).capacity;
  }

  public void RefreshResourceGain() {
    // The base rate times the guild modifier for this generator type is truncated toward zero.
    resourceGainPerHour = (int)(((GeneratorUpgradeConfig)this.buildingConfig.Upgrades[this.buildingLevel - 1]).resourceGen * GameData.Player.GetGuildMod(this.Type == BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR : GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR));
  }

  /// <summary>
  /// Moves the resource to vault on server.
  /// </summary>
  public void MoveResourceToVault(bool showSpeech = true) {
    if (!lockRequest) {
      lockRequest = true;
      GS_Events.RequestEvent(GS_Events.CollectResourcesID, GS_BuildingID, this, showSpeech);
    }
  }

  /// <summary>
  /// Gets the current buffer.
  /// </summary>
  /// <value>The current buffer.</value>
  public int CurrentBuffer {
    // Truncates the fractional part of the buffer.
    get { return (int)internalResourceBuffer; }
  }

  public static void DevOptionFillGenerators() {
    foreach (ResourceGenerator rg in ResourceGenerator.allGenerators) {
      // Adds a quarter of capacity and clamps, so four calls fill an empty generator.
      rg.internalResourceBuffer += rg.internalResourceBufferCapacity * 0.25f;
      if (rg.internalResourceBufferCapacity < rg.internalResourceBuffer) {
        rg.internalResourceBuffer = rg.internalResourceBufferCapacity;
      }
    }
  }

  public static void CollectResourcesFromAllGenerators() {
    foreach (ResourceGenerator resourceGenerator in ResourceGenerator.allGenerators) {
      // Generators whose lockRequest is still set send nothing.
      resourceGenerator.MoveResourceToVault();
    }
  }

  /// <summary>
  /// Collects the resources in the server.
  /// </summary>
  public void Collect(bool noEvt = false) {
    // With noEvt the buffer is emptied locally and the effect plays, with no server event and no
    // sound; the evented path leaves the buffer untouched.
    if (noEvt) {
      SetIternalResourceBuffer = 0;

      XffectElementScript collectFX = XffectManager.GetXffect(this.collectFxName, this.collectFxType);
      collectFX.gameObject.transform.position = new Vector3(buildingPrefab.GetTransform().position.x,
      buildingPrefab.GetTransform().position.y,
          -5);
    } else if (this.lastCollect + 5 < Time.realtimeSinceStartup) {
      lastCollect = Time.realtimeSinceStartup;
      GS_Events.RequestEvent(GS_Events.GeneratorExistResources, this.GS_BuildingID);

      XffectElementScript collectFX = XffectManager.GetXffect(this.collectFxName, this.collectFxType);
      collectFX.gameObject.transform.position = new Vector3(buildingPrefab.GetTransform().position.x,
      buildingPrefab.GetTransform().position.y,
          -5);

      SoundManager.PlaySound(this.Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? SoundName.GoldResourceGenerator : SoundName.FoodResourceGenerator);
    }
  }

  /// <summary>
  /// Hides the marker while the player's matching stock is at its limit, unless the buffer is full.
  /// </summary>
  private void CheckSpaceInStorages(Building.BUILDING_TYPE type) {
    if (type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR) {
      if (GameData.Player.Primary >= GameData.Player.PrimaryLimit && this.internalResourceBuffer < 1.0f * this.internalResourceBufferCapacity) {
        this.hideButtonTakeResources = true;
      } else {
        this.hideButtonTakeResources = false;
      }
    } else if (type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR) {
      if (GameData.Player.Secondary >= GameData.Player.SecondaryLimit && this.internalResourceBuffer < 1.0f * this.internalResourceBufferCapacity) {
        this.hideButtonTakeResources = true;
      } else {
        this.hideButtonTakeResources = false;
      }
    }
  }

  protected override void OnHealthChange(int diff) {
    base.OnHealthChange(diff);
    // Effects play only for zero or positive health changes, at most once per SPAWN_COOLDOWN
    // seconds.
    if (diff < 0 || Building.DisableHitFX)
      return;
    float time = Time.time;
    if (this.lastSpawnAt + SPAWN_COOLDOWN > time)
      return;
    this.lastSpawnAt = time;
    // At the cap, effects whose objects are no longer active are dropped; if ten remain active,
    // nothing spawns.
    if (activeFX.Count >= FX_LIMIT)
      this.activeFX = activeFX.Where((xfx) => { return xfx.gameObject.activeSelf; }).ToList();
    if (IsDestroyed || activeFX.Count >= FX_LIMIT)
      return;
    // play the FX
    string fxname;
    XffectManager.XffectType type;
    if (Type == BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR) {
      fxname = "FxPrefabs/xGoldGain";
      type = XffectManager.XffectType.HIT_GOLD;
    } else {
      fxname = "FxPrefabs/xFoodGain";
      type = XffectManager.XffectType.HIT_FOOD;
    }
    XffectElementScript fx = XffectManager.GetXffect(fxname, type);
    fx.gameObject.transform.position = new Vector3(buildingPrefab.GetTransform().position.x,
        buildingPrefab.GetTransform().position.y,
        -5);
    // Random horizontal drift, from -3 to 3 units per second.
    fx.gameObject.GetComponent<MoveOverXAxis>().unitsPerSecond = Random.Range(-3f, 3f);
    this.activeFX.Add(fx);
  }

  /// <summary>
  /// Result is in seconds; example: 3600 per hour is 1 per second, and capacity 1000 with buffer
  /// 400 gives 600.
  /// </summary>
  private int CalculateTimeToRefill() {
    float resourceGain = (float)this.resourceGainPerHour / 3600f;
    float capacityValue = this.internalResourceBufferCapacity - this.internalResourceBuffer;
    return (int)(capacityValue / resourceGain);
  }

  public override void Select() {
    // Selecting a built, finished generator that is not already selected in Village gameplay
    // collects without a speech bubble before the base selection runs.
    if (Main.gameplayType == GameplayType.Village && !IsSelected && IsBuilt && !IsUnderConstruction) {
      MoveResourceToVault(false);
    }
    base.Select();
  }
}
