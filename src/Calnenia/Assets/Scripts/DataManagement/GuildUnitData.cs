/*
 * Serialized unit data that also carries an array of levels.
 */
using System.Xml.Serialization;
using UnityEngine;

public class GuildUnitData : UnitData
{
    public int[] levels;
}
