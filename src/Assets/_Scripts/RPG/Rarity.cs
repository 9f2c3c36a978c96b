/// <summary>
/// Rarity of a hero, from COMMON (1) up to LEGEND (4); windows step through it by its value.
/// </summary>
public enum Rarity
{
    UNKNOWN = 0,
    COMMON = 1,
    RARE = 2,
    EPIC = 3,
    LEGEND = 4
}
