/**
 *  Kind of a meta bottle ("META:<type>:..."), the highest block of its value (see BottleManager.ParseMetaData).
 */
public enum BottleMetaType
{
    SKIN = 0,
    HERO_META
}
