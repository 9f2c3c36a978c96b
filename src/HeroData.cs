/*
 * Holds a hero's saved state for XML serialization, adding to unit data an id, hero type, star and
 * regular levels, experience, three gem values and a talent type and level. Each field added here
 * is written as an XML attribute.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Object used to serialize data for heroes.
/// </summary>
[XmlType(TypeName="HeroData")]   
public class HeroData : UnitData
{
    #region PROPERTIES ===========================================

    [XmlAttribute("id")]    
    public int id;
    
    [XmlAttribute("heroType")]
    public HeroType heroType;

    [XmlAttribute("starLevel")]
    public int starLevel;

    [XmlAttribute("level")]
    public int level;

    [XmlAttribute("experience")]
    public int experience;

    [XmlAttribute("gem1")]
    public int gem1;

    [XmlAttribute("gem2")]
    public int gem2;

    [XmlAttribute("gem3")]
    public int gem3;

    [XmlAttribute("talentType")]
    public TalentType talentType;

    [XmlAttribute("talentLevel")]
    public int talentLevel;

    #endregion
}
