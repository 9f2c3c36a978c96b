using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TowerBuilding : Building {
  private float range;
  private int damage;

  public List<int> SelectedHeroes;
  private float hRange;
  private float hDamage;
  private float hFireCD;
  private float hDamageToHero;
  private GameObject ice;

  public int TowerFreezeSources = 0;

  protected float fireTimer;
  public bool loaded;

  protected BetterObject rangeOval;
  /// <summary>The target.</summary>
  protected Unit target;

  private const float constUnfreezeTime = 0.1f; //0.1 вполне хватит, чтобы анфрощнуть, если заснуться после анфриза

  protected abstract void Shoot();

  protected abstract float GetFireCD();

  /// <summary>Initializes a new instance of the <see cref="TowerBuilding"/> class.</summary>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  public TowerBuilding(int sizeX, int sizeY, int offsetX, int offsetY)
    : base(sizeX, sizeY, offsetX, offsetY) {
  }

  /// <summary>Initializes a new instance of the <see cref="TowerBuilding"/> class.</summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  /// <param name="level">The level.</param>
  public TowerBuilding(int x, int y, int sizeX, int sizeY, int offsetX, int offsetY, int level)
    : base(x, y, sizeX, sizeY, offsetX, offsetY, level) {
  }

  public float HRange {
    get {
      return this.hRange;
    }
    set {
      this.hRange = value;
    }
  }

  public float HDamage {
    get {
      return this.hDamage;
    }
    set {
      this.hDamage = value;
    }
  }

  public float HFireCD {
    get {
      return this.hFireCD;
    }
    set {
      this.hFireCD = value;
    }
  }

  public float HDamageToHero {
    get {
      return this.hDamageToHero;
    }
    set {
      this.hDamageToHero = value;
    }
  }

  public float Range {
    get { return range; }
  }

  public int Damage {
    get {
      return damage;
    }
    set {
      damage = value;
    }
  }

  /// <summary>Gets the projectile spawn point.</summary>
  /// <value>The yellow bullet spawn point.</value>
  public Vector2 ProjectileSpawnPoint {
    get { return buildingPrefab.GetComponent<ProjectileShootingPrefab>().projectileSpawnPoint.position; }
  }

  /// <summary>Initializes this instance.</summary>
  protected override void Initialize() {
    this.rangeOval = BetterObject.FromTexture("oval");
    this.rangeOval.gameObject.name = "Range Oval";
    base.Initialize();
    this.rangeOval.position = Isometric.MapToScreen(this.Position);
    this.rangeOval.z = 9140f;
    this.rangeOval.transform.parent = buildingPrefab.GetTransform();

    this.SelectedHeroes = new List<int>();
  }

  /// <summary>Loads the building state.</summary>
  public override void LoadBuilding() {
    base.LoadBuilding();
    this.ShowRangeView(false);
  }

  /// <summary>Resets the level.</summary>
  /// <param name="level">The level.</param>
  public override void ResetLevel(int level) {
    // can't just update Oval with SetTiles(): SetTiles() doesn't destroy it's SpriteRenderer
    // See BetterObject.SetTiles().
    if (Main.gameplayType == GameplayType.Edit) {
      if (this.rangeOval != null && this.rangeOval.gameObject != null) {
        this.rangeOval.Destroy();
      }
      this.buildingLevel = level;
      this.rangeOval = BetterObject.FromTexture("oval");
      this.rangeOval.gameObject.name = "Range Oval";

      this.SetTiles();
      this.rangeOval.position = Isometric.MapToScreen(this.Position);
      this.rangeOval.z = 9140;
      this.rangeOval.transform.parent = buildingPrefab.GetTransform();
      this.SetPropertiesToLevel();
    }
  }

  /// <summary>Shows the range view.</summary>
  /// <param name="show">If set to <c>true</c> show.</param>
  public void ShowRangeView(bool show) {
    if (rangeOval != null && this.rangeOval.spriteRenderer != null) {
      this.rangeOval.spriteRenderer.GetComponent<Renderer>().enabled = show;
    }
  }

  public float GetFireCDForHeroes() {
    return GetFireCD();
  }

  /// <summary>Selects this instance.</summary>
  public override void Select() {
    base.Select();
    TowerManager.ShowTowersRange(true, false);
  }

  /// <summary>Unselects this instance.</summary>
  public override void Unselect() {
    base.Unselect();
    TowerManager.ShowTowersRange(false, false);
  }

  /// <summary>Updates the fire of the tower.</summary>
  public virtual void FireUpdate() {
    if (!this.Drag && Main.gameplayType != GameplayType.Village) {
      if (!this.loaded) {
        if (!IsBarVisible) {
          this.fireTimer -= Time.deltaTime;
        }

        if (this.fireTimer <= 0) {
          this.fireTimer = GetFireCD() - this.HFireCD;
          this.loaded = true;
        }
      }
      if (this.loaded) {
        var myPosition = Isometric.MapToScreen(this.Position);
        if (target != null) {
          if (target.IsDead || !SpecialMath.EllipticalCollision(myPosition,
                               target.position,
                               this.Range + this.HRange)) {
            target = null;
          }
        }

        if (target == null) {
          UnitManager.Instance.SetCurrentUnit = null;
          if (Main.gameplayType == GameplayType.Defence) {
            target = UnitManager.Instance.GetClosestNotFriendlyUnit(this.posX, this.posY);
          } else if (Main.gameplayType == GameplayType.Attack) {
            target = UnitManager.Instance.GetClosestFriendlyUnit(this.posX, this.posY);
          }
          if (target != null && !SpecialMath.EllipticalCollision(myPosition,
              target.position,
              this.Range + this.HRange)) {
            target = null;
          }
        }

        Shoot();
      }
    }
  }

  /// <summary>Checks if he he hero and put DMG bonus.</summary>
  /// <param name="type">The type.</param>
  /// <returns>the DMG bonus if he he, zero if he's not.</returns>
  public float CheckIfHeHeroAndPutDmgBonus(Unit.UnitType type) {
    float hDamageToHero = 0;
    if (type == Unit.UnitType.HERO) {
      hDamageToHero = this.HDamageToHero;
    }
    return hDamageToHero;
  }

  /// <summary>Called on building update.</summary>
  protected override void OnUpgrade() {
    this.rangeOval.gameObject.transform.parent = null;
    base.OnUpgrade();
    this.rangeOval.transform.parent = buildingPrefab.GetTransform();
  }

  /// <summary>Scales the oval.</summary>
  private void ScaleOval() {
    // reset to default scale
    this.rangeOval.gameObject.transform.localScale = new Vector2(1f, 1f);
    // scale object
    float newScale = this.range * 2 / this.rangeOval.height;
    this.rangeOval.gameObject.transform.localScale = new Vector2(newScale, newScale);
  }

  /// <summary>
  /// Sets the properties from the current level.
  /// </summary>
  protected override void SetPropertiesToLevel() {
    base.SetPropertiesToLevel();
    this.damage = ((TowerUpgradeConfig)this.buildingConfig.Upgrades[this.buildingLevel - 1]).damage;
    this.damage = (int)ScalingManager.GetScaledBuildingDamage(this.damage, !Unit.CheckIfCanAttackBuildings(true));
    this.range = SpecialMath.PixelsSizeToUnity(((TowerUpgradeConfig)this.buildingConfig.Upgrades[this.buildingLevel - 1]).range);
    this.ScaleOval();
  }

  /// <summary>Destroys this building.</summary>
  public override void Destroy() {
    TowerManager.RemoveTower(this);
    this.rangeOval.Destroy();
    base.Destroy();
  }

  /// <summary>Freeze this instance.</summary>
  public virtual void AddIce(GameObject _ice) {
    if (TowerFreezeSources == 0) {
      ice = _ice;
      ice.transform.parent = buildingPrefab.GetAnySortedChild(1).transform;
      ice.transform.localPosition = new Vector3(-0.064f, -1.39f, -0.0002f);
    } else {
      GameObject.Destroy(_ice);
    }
    TowerFreezeSources++;
  }

  /// <summary>Unfreeze this instance.</summary>
  public virtual void RemoveIce() {
    TowerFreezeSources--;
    if (ice && TowerFreezeSources == 0) {
      GameObject.Destroy(ice);
    }
  }
}
