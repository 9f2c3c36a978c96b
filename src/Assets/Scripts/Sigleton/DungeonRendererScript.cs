/*
 * Runs a standalone scene that renders a dungeon layout from a JSON file in the system temp
 * folder. Start brings up the managers and caches that an attack-mode dungeon needs. If both the
 * notify file and the preview JSON exist, it deletes the notify file and loads the JSON as the
 * village layout before restarting the background. Update drives barracks, units and map each
 * frame. Whenever a new notify file appears, Update reloads the scene, so writing the preview file
 * and then the notify file triggers a redraw.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;
using System;

public class DungeonRendererScript : MonoBehaviour
{
	private delegate System.Collections.Generic.IDictionary<string, object> CacheDelegate<T>(T type);
	private string notifyPath;
	private string filePath;

	/// <summary>
	/// The element manager and auto-updater are created in Awake so that they exist before any
	/// Start runs, including this object's.
	/// </summary>
	private void Awake()
	{
		ElementManager.Create();
		AutoUpdater.Create();
	}

	void Start()
	{
		notifyPath = Path.Combine(Path.GetTempPath(), "wc_notify.tmp");
		filePath = Path.Combine(Path.GetTempPath(), "wc_preview.json");

		CameraElement.Create(false);
		GS_Events.CreateInstance();
		LockManager.CreateLocks();
		AchievementManager.CreateInstance();
		CacheManager.CreateInstance();
		LoadAllCache();
		ResourceManager.CreateInstance();
		EasingManager.Create();
		DelayDelegate.Create();

		DungeonHelper.Unload();
		Main.gameplayType = GameplayType.Attack;
		Main.selectedType = Main.COMBAT_TYPE.DUNGEON;

		GameData.CreateInstance(true);
		InputManager.CreateIfNullAndReset();
		UpdatableBuilding.Reset();
		Unit.Reset();
		BuildingPrefab.Reset();
		ResourceGenerator.Reset();
		Map.CreateInstance(40, 40);
		WalkableManager.CreateInstance();
		BarracksManager.CreateInstance();
		UnitManager.CreateInstance();
		CombatLogic.CreateInstance();
		XffectManager.CreateInstance();
		TowerManager.CreateInstance();

		if (File.Exists(notifyPath) && File.Exists(filePath))
		{
			// Deleting the notify file first keeps Update from reloading the scene again for the
			// same preview.
			File.Delete(notifyPath);

			string json = File.ReadAllText(filePath);
			var cache = CacheManager.GetCacheHelper(json);
			GS_Events.LoadVillage(cache, 0);

			ElementManager.Get<BackgroundSwapper>("Background").Restart();
			Map.PlaceDungeonTilesUnderBuildings(0);
		}
		else
		{
			ElementManager.Get<BackgroundSwapper>("Background").Restart();
			Map.PlaceDungeonTilesUnderBuildings(0);
		}

		Map.ShowSpawnFields(false, false);
	}

	void Update()
	{
		BarracksManager.Update();
		UnitManager.Instance.Update();
		Map.Update();

		// A notify file present after Start means a newer preview was written, so the whole scene
		// reloads and Start reads it again.
		if (File.Exists(notifyPath) && File.Exists(filePath))
		{
			SceneManager.LoadScene("DungeonRenderer");
		}
	}

	/// <summary>
	/// Deserializes cached definitions for every unit, building, magic, hero and talent type,
	/// skipping UNKNOWN, HERO units and DISABLED entries. It also loads the heroic abstract, the HP
	/// modifier tables and the attribute table.
	/// </summary>
	private void LoadAllCache()
	{
		foreach (var unitType in Enum.GetValues(typeof(Unit.UnitType)))
		{
			switch ((Unit.UnitType)unitType)
			{
				case Unit.UnitType.UNKNOWN: continue;
				case Unit.UnitType.HERO: continue;
			}
			CacheManager.DeserializeCache((Unit.UnitType)unitType);
		}
		foreach (var buldingType in Enum.GetValues(typeof(Building.BUILDING_TYPE)))
		{
			switch ((Building.BUILDING_TYPE)buldingType)
			{
				case Building.BUILDING_TYPE.UNKNOWN: continue;
			}
			CacheManager.DeserializeCache((Building.BUILDING_TYPE)buldingType);
		}
		{
			// The heroic abstract is not deserialized like the others: its dictionary is read from
			// the cache under the enum's own name and passed straight to HeroicAbstract.Load.
			var cache = CacheManager.GetCache(MiscCache.HEROIC_ABSTRACT);
			HeroicAbstract.Load((System.Collections.Generic.IDictionary<string, object>)cache[MiscCache.HEROIC_ABSTRACT.ToString()]);
		}
		CacheManager.DeserializeCache(MiscCache.BUILDING_HP_MOD);
		CacheManager.DeserializeCache(MiscCache.UNIT_HP_MOD);
		CacheManager.DeserializeCache(MiscCache.ATTRIBUTES);
		foreach (var magicType in Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
		{
			switch ((MagicManager.MAGIC_TYPE)magicType)
			{
				case MagicManager.MAGIC_TYPE.UNKNOWN: continue;
			}
			CacheManager.DeserializeCache((MagicManager.MAGIC_TYPE)magicType);
		}
		foreach (var heroType in Enum.GetValues(typeof(HeroType)))
		{
			switch ((HeroType)heroType)
			{
				case HeroType.DISABLED: continue;
			}
			CacheManager.DeserializeCache((HeroType)heroType);
		}
		foreach (var talentType in Enum.GetValues(typeof(TalentType)))
		{
			switch ((TalentType)talentType)
			{
				case TalentType.DISABLED: continue;
			}
			CacheManager.DeserializeCache((TalentType)talentType);
		}
	}
}
