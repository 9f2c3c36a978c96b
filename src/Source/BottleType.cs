/**
 *  Group of a bottle (BottleManager.FindBottleType). The inventory is sorted by this order.
 */
public enum BottleType
{
    NONE = 0,
    META,
    ARENA_CHEST,
    RESOURCE,
    HERO_XP,
    SKILL_XP,
    SHIELD,
    MAGIC,
    UNIT,
    BUILDING_TIME,
    TALENT_SWITCHER,
    HERO,
    KEY,
    ENERGY,
    CHEST,
    HERO_SLOT,
    ITEM_SLOT,
    COLLECTABLE,
    EVO_ITEMS,
    RANDOM_HERO,
    BOX,
    DEV_ITEM,
    OTHER
}
