using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Object used to serialize hero shop building on the village level.
/// </summary>
[XmlType(TypeName="HeroShopBuildingData")]   
public class HeroShopBuildingData : BuildingData
{
    #region PROPERTIES ===========================================

    [XmlAttribute("totalSlots")]
    public int totalSlots;
    
    [XmlArray("Heroes")]
    [XmlArrayItem(Type = typeof(HeroData))]
    public List<HeroData> heroes;

    #endregion
}
