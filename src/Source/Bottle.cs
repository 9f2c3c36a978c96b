/**
 *  Every item that can lie in the player's inventory. The server sends bottles by name, so the names are the
 *  keys of the bottle metadata. NONE must stay 0; values from 1000000000 up are meta bottles (BottleManager.IsMeta).
 */
public enum Bottle
{
    NONE = 0,
    LOCKED,
    META,
    AMBER,

    ARENA_CHEST_S1,

    PRIMARY_S,
    PRIMARY_M,
    PRIMARY_L,
    SECONDARY_S,
    SECONDARY_M,
    SECONDARY_L,

    HERO_XP_S,
    HERO_XP_M,
    HERO_XP_L,
    HERO_XP_XL,
    SKILL_XP_S,
    SKILL_XP_M,
    SKILL_XP_L,
    SKILL_XP_XL,

    SHIELD_S,
    SHIELD_M,
    SHIELD_L,

    BALLISTA,
    HEALING,
    DISPEL,
    GUARDIAN,
    FREEZE,
    RAGE,
    BANNER,

    VIKING,
    SHIELDMAIDEN,
    DESTROYER,
    THIEF,
    BERSERKER,
    VALKYRIE,
    DRAGON,
    WITCH,

    BUILDING_TIME,
    BUILDING_TIME_S,
    BUILDING_TIME_M,
    BUILDING_TIME_L,

    TALENT_SWITCHER,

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

    KEY1,
    KEY2,
    KEY3,
    KEY0,

    ENERGY1,
    ENERGY2,
    ENERGY3,
    ENERGY4,

    CHEST1,
    CHEST2,
    CHEST3,

    HERO_SLOT,
    ITEM_SLOT,

    // Collectable hero stones: "C_" + HeroType.
    C_DOMINATOR,
    C_SORCERER,
    C_FIREARCHER,
    C_BIGGY,
    C_DARKANGEL,
    C_FORSETI,
    C_KVASIR,
    C_MAGNI,
    C_DRUID,
    C_FROSTARCHER,
    C_EXECUTOR,
    C_MYSTIC,
    C_BRUNHILD,
    C_UNDEAD,
    C_FREYA,
    C_HEL,
    C_URD,
    C_IGNIS,
    C_RAGNAR,
    C_LOKI,
    C_THOR,
    C_TYR,
    C_DELLING,
    C_ODIN,

    EVO_DUST,
    EVO_STONE,
    SILVER_DUST,
    SILVER_STONE,
    ULTRA_STONE,

    HERO_COMMON,
    HERO_RARE,
    HERO_EPIC,
    HERO_LEGEND,

    BOX_COMMON,
    BOX_RARE,
    BOX_EPIC,
    BOX_LEGEND,

    DEV_DELETE,

    // Hero types with no bottle of their own: the skill XP window parses every hero type as a bottle.
    NIDHOGG,
    UNKNOWN,
    DISABLED
}
