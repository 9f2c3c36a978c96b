/*
 * Serializable pairing of a building type with a level that starts at 1.
 */
using System;

[Serializable]
public class BuildingLevelPair
{
    public Building.BUILDING_TYPE building;
    public int level = 1;
}
