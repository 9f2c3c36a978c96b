/*
 * Plain data for one level: cost, timers, health, slots, damage, range and speed. With
 * XmlSerializer, prefabName maps to the PrefabName attribute.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
public class LevelConfig
{
   [XmlAttribute( "PrefabName" )]
   public string prefabName;
   public int cost;
	public int researchTime;
	public int recruitTime;
   public int health;
	public int slots;
   public int damage;
   public float range;
   public float movementSpeed;

   public LevelConfig() { }
}
