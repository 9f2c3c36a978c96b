using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Object used to serialize hero platform building on the village level.
/// </summary>
[XmlType(TypeName="HeroPlatformBuildingData")]   
public class HeroPlatformBuildingData : BuildingData
{
    #region PROPERTIES ===========================================

    // Reference to HeroData.id.
    [XmlAttribute("heroId")]
    public int heroId;

    #endregion
}
