using UnityEngine;

using System.Xml.Serialization;

/// <summary>
/// Object used to serialize data for units.
/// </summary>
[XmlType(TypeName="UnitData")]   
public class UnitData
{
    #region PROPERTIES ===========================================

    [XmlAttribute("type")]
    public Unit.UnitType type;

    public int UnitID;

    #endregion
}
