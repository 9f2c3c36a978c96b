/// <summary>
/// Type of a hero. The server and the configs name heroes by these names. NONE (0) is an empty hero slot;
/// the heroes follow in the order of Skill.Create. The unit names only serve the unit texts.
/// </summary>
public enum HeroType
{
    NONE = 0,
    DOMINATOR,
    SORCERER,
    FIREARCHER,
    BIGGY,
    DARKANGEL,
    FORSETI,
    KVASIR,
    MAGNI,
    DRUID,
    FROSTARCHER,
    EXECUTOR,
    MYSTIC,
    BRUNHILD,
    UNDEAD,
    FREYA,
    HEL,
    URD,
    IGNIS,
    RAGNAR,
    LOKI,
    THOR,
    TYR,
    DELLING,
    ODIN,
    NIDHOGG,
    UNKNOWN,
    DISABLED,
    VIKING,
    SHIELDMAIDEN,
    THIEF,
    DESTROYER,
    WITCH,
    DRAGON,
    VALKYRIE,
    BERSERKER
}
