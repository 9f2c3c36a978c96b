using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Object used to serialize barracks building on the village level.
/// </summary>
[XmlType(TypeName="BarracksBuildingData")]   
public class BarracksBuildingData : BuildingData
{
    [XmlArray("Units")]
    [XmlArrayItem(Type = typeof(UnitData))]
    [XmlArrayItem(Type = typeof(GuildUnitData))]
    public List<UnitData> units;
}
