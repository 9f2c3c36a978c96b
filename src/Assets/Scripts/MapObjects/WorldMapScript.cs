/*
 * Scene singleton that indexes the campaign map markers. Markers call the Register methods from
 * their own Awake, which add them to a dictionary per marker type keyed by level and to one list
 * that LoadStars walks. The lookups and LoadStars return nothing without an instance, but the
 * Register methods use instance directly, so this Awake has to run before the markers' Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMapScript : MonoBehaviour
{
	private static WorldMapScript instance;
	
	private Dictionary<DungeonHelper.MapName, DungeonMapObjectScript> dungeonObjects;
	private Dictionary<DungeonHelper.MapName, BossMapObjectScript> bossObjects;
	private Dictionary<DefenseManager.DEFENSE_LEVEL, DefenseMapObjectScript> defenseObjects;
	
	private LinkedList<CampaignMapObjectScript> allObjects;
	
	public static bool IsAvailable {get{return (instance!=null);}}
	
	void Awake()
	{
		instance = this;
		instance.dungeonObjects = new Dictionary<DungeonHelper.MapName, DungeonMapObjectScript>();
		instance.bossObjects = new Dictionary<DungeonHelper.MapName, BossMapObjectScript>();
		instance.defenseObjects = new Dictionary<DefenseManager.DEFENSE_LEVEL, DefenseMapObjectScript>();
		instance.allObjects = new LinkedList<CampaignMapObjectScript>();
	}
	
	public static void RegisterDungeonObj(DungeonMapObjectScript mapObj)
	{
		// Dictionary.Add throws on a duplicate key, so two markers with the same level cannot both
		// register.
		instance.dungeonObjects.Add(mapObj.level, mapObj);
		instance.allObjects.AddLast(mapObj);
	}
	
	public static void RegisterBossObj(BossMapObjectScript mapObj)
	{
		instance.bossObjects.Add(mapObj.level, mapObj);
		instance.allObjects.AddLast(mapObj);
	}
	
	public static void RegisterDefenseObj(DefenseMapObjectScript mapObj)
	{
		instance.defenseObjects.Add(mapObj.level, mapObj);
		instance.allObjects.AddLast(mapObj);
	}
	
	public static DefenseMapObjectScript GetDefenseMapObject(DefenseManager.DEFENSE_LEVEL level)
	{
		if(!IsAvailable) return null;
		return (instance.defenseObjects.ContainsKey(level) ? instance.defenseObjects[level] : null);
	}
	
	public static BossMapObjectScript GetBossMapObject(DungeonHelper.MapName level)
	{
		if(!IsAvailable) return null;
		return (instance.bossObjects.ContainsKey(level) ? instance.bossObjects[level] : null);
	}
	
	public static DungeonMapObjectScript GetDungeonMapObject(DungeonHelper.MapName level)
	{
		if(!IsAvailable) return null;
		return (instance.dungeonObjects.ContainsKey(level) ? instance.dungeonObjects[level] : null);
	}
	
	public static void LoadStars()
	{
		// Stars are also skipped until Main.GameLoadCompleted is true.
		if(!IsAvailable||!Main.GameLoadCompleted) return;
		
		LinkedListNode<CampaignMapObjectScript> curr=instance.allObjects.First;
		while(curr!=null)
		{
			curr.Value.LoadStars();
			curr=curr.Next;
		}
	}
	
	void OnDestroy()
	{
		// Clearing the singleton makes IsAvailable false after this object is destroyed.
		instance = null;
	}
	
	/// <summary>
	/// A setter only; it does nothing when no instance exists.
	/// </summary>
	public static bool Active {set{if(IsAvailable) instance.gameObject.SetActive(value);}}
}
