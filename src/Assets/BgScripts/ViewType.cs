/// <summary>
/// Camera view of the village scene (Main.CurrView).
/// </summary>
public enum ViewType
{
    Normal = 0,
    WorldMap,

    // Other name of WorldMap.
    MapView = WorldMap
}
