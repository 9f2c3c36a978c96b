/// <summary>
/// Class of a hero, as the hero configs name it (quest requirements compare its value).
/// </summary>
public enum Class
{
    ARCHER = 0,
    MAGE = 1,
    WARRIOR = 2,
    TANK = 3,
    HEALER = 4
}
