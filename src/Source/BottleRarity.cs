/**
 *  Rarity of a bottle, as the bottle metadata names it. DEFAULT is for bottles without one.
 */
public enum BottleRarity
{
    DEFAULT = 0,
    COMMON,
    RARE,
    EPIC,
    LEGEND
}
