/// <summary>
/// The colour schemes of the village map, picked by Main for the mode being played (ColorSchemeConfig holds their materials).
/// </summary>
public enum VillageColorScheme
{
    Default,
    Dungeon,
    Boss,
    WildHuntHC,
    Valhalla
}
