using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class as an updatable building, mean that this one has diferentes update behaviors.
/// All updatable buildings should inherit from this.
/// </summary>
public abstract class UpdatableBuilding : Building {
  //of each updatable building, containing all the updatable buildings.
  private static List<UpdatableBuilding> updatableBuildings;

  /// <summary>
  /// Initializes a new instance of the <see cref="UpdatableBuilding"/> class.
  /// </summary>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  public UpdatableBuilding(int sizeX, int sizeY, int offsetX, int offsetY)
    : base(sizeX, sizeY, offsetX, offsetY) {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="UpdatableBuilding"/> class.
  /// </summary>
  /// <param name="x">The x.</param>
  /// <param name="y">The y.</param>
  /// <param name="sizeX">The sizeX.</param>
  /// <param name="sizeY">The sizeY.</param>
  /// <param name="offsetX">The offsetX.</param>
  /// <param name="offsetY">The offsetY.</param>
  /// <param name="level">The level.</param>
  public UpdatableBuilding(int x, int y, int sizeX, int sizeY, int offsetX, int offsetY, int level)
    : base(x, y, sizeX, sizeY, offsetX, offsetY, level) {
  }

  /// <summary>
  /// Resets this instance, Important: This method should be called only after the Player.Load() method.
  /// </summary>
  public static void Reset() {
    UpdatableBuilding.updatableBuildings = new List<UpdatableBuilding>();
  }

  /// <summary>
  /// Calls the update on the updatable buildings.
  /// </summary>
  public static void UpdateAll() {
    for (int i = UpdatableBuilding.updatableBuildings.Count - 1; i >= 0; i--) {
      UpdatableBuilding building = UpdatableBuilding.updatableBuildings[i];
      if (building.isDestroyed) {
        UpdatableBuilding.updatableBuildings.RemoveAt(i);
      } else {
        building.Update();
      }
    }
  }

  /// <summary>
  /// Initializes this instance.
  /// </summary>
  protected override void Initialize() {
    UpdatableBuilding.updatableBuildings.Add(this);
    base.Initialize();
  }

  /// <summary>
  /// Updates this instance.
  /// </summary>
  protected abstract void Update();
}
