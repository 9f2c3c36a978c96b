using System.Xml.Serialization;

/// <summary>
/// Base of the objects used to serialize buildings on the village level.
/// </summary>
[XmlType(TypeName="BuildingData")]   
public class BuildingData
{
}
