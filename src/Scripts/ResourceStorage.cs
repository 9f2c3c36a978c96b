using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class as a resource storage, this is a basic class for inheretance, the classes PrimaryResourceStorage 
/// and SecondaryResourceStorage inherits from this one.
/// </summary>
public abstract class ResourceStorage : Building {
  private const int FX_LIMIT = 10;
  private const float SPAWN_COOLDOWN = 0.1f;

  /// <summary>
  /// The stored resource
  /// </summary>
  protected int resourceStored;

  float lastSpawnAt;
  List<XffectElementScript> activeFX = new List<XffectElementScript>();

  /// <summary>
  /// Initializes a new instance of the <see cref="ResourceStorage" /> class.
  /// </summary>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  public ResourceStorage(int sizeX, int sizeY, int offsetX, int offsetY)
    : base(3, 3, -1, -1) {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ResourceStorage" /> class.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  /// <param name="level">The level.</param>
  public ResourceStorage(int x, int y, int sizeX, int sizeY, int offsetX, int offsetY, int level)
    : base(x, y, 3, 3, -1, -1, level) {
  }

  /// <summary>
  /// Stores the resource.
  /// </summary>
  /// <param name="value">The value.</param>
  /// <returns>The ammount of resource that is overflow.</returns>
  public int Store(int value) {
    int capacity = this.GetCapacity(this.buildingLevel);
    int overflow = value - capacity;

    if (overflow > 0) {
      this.resourceStored = capacity;
      return overflow;
    } else {
      this.resourceStored = value;
      return 0;
    }
  }

  /// <summary>
  /// Gets the capacity.
  /// </summary>
  /// <param name="level">The level.</param>
  /// <returns>The capacity</returns>
  public int GetCapacity(int level) {
    return ((StorageUpgradeConfig)this.buildingConfig.Upgrades[level - 1]).capacity;
  }

  /// <summary>
  /// Updates the sprites.
  /// </summary>
  public void UpdateSprites() {
    if (this.buildingPrefab == null) return;
    if (this.buildingPrefab.IsDestroyed()) return;
    StorageBuildingPrefabProperties components = this.buildingPrefab.GetComponent<StorageBuildingPrefabProperties>();
    int percentFilled = Mathf.Clamp(Mathf.CeilToInt((float)this.resourceStored / (float)this.GetCapacity(this.buildingLevel) / 0.33f), 0, 3);
    foreach (SpriteRenderer lowRenderer in components.storageLowRenderers) {
      if (lowRenderer != null) {
        lowRenderer.enabled = false;
      }
    }
    foreach (SpriteRenderer halfRenderer in components.storageHalfRenderers) {
      if (halfRenderer != null) {
        halfRenderer.enabled = false;
      }
    }
    foreach (SpriteRenderer highRenderer in components.storageHighRenderers) {
      if (highRenderer != null) {
        highRenderer.enabled = false;
      }
    }
    switch (percentFilled) {
      case 1: {
          this.EnableRenderers(components.storageLowRenderers, percentFilled);
          break;
        }
      case 2: {
          this.EnableRenderers(components.storageHalfRenderers, percentFilled);
          break;
        }
      case 3: {
          this.EnableRenderers(components.storageHighRenderers, percentFilled);
          break;
        }
    }
  }

  private void EnableRenderers(SpriteRenderer[] renderers, int state) {
    foreach (SpriteRenderer renderer in renderers) {
      if (renderer != null) {
        BuildingUpgradeProperties properties = renderer.GetComponent<BuildingUpgradeProperties>();
        properties.state = state;
        properties.UpdateVisibility(this.buildingLevel);
      }
    }
  }

  /// <summary>
  /// Gets or sets the stored resource.
  /// </summary>
  /// <value>The stored resource.</value>
  public int StoredResource {
    get {
      return this.resourceStored;
    }
    set {
      this.resourceStored = value;
    }
  }

  /// <summary>
  /// Adds the tool tip.
  /// </summary>
  public void AddToolTip() {
    if (this.isUnderConstruction) {
      this.buildingPrefab.HideToolTip();
    } else if (this.StoredResource == this.GetCapacity(this.buildingLevel)) {
      this.buildingPrefab.ShowToolTip(Translate.Multiline("ToolTip.Full", "\n"));
    } else {
      this.buildingPrefab.HideToolTip();
    }
  }

  protected override void OnHealthChange(int diff) {
    base.OnHealthChange(diff);
    if (diff < 0 || Building.DisableHitFX)
      return;
    float time = Time.time;
    if (this.lastSpawnAt + SPAWN_COOLDOWN > time)
      return;
    this.lastSpawnAt = time;
    if (activeFX.Count >= FX_LIMIT)
      this.activeFX = activeFX.Where((xfx) => { return xfx.gameObject.activeSelf; }).ToList();
    if (IsDestroyed || activeFX.Count >= FX_LIMIT)
      return;
    // play the FX
    string fxname;
    XffectManager.XffectType type;
    if (Type == BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE) {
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
    fx.gameObject.GetComponent<MoveOverXAxis>().unitsPerSecond = UnityEngine.Random.Range(-3f, 3f);
    this.activeFX.Add(fx);
  }
}
