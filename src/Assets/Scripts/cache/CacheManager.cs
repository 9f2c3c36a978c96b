/*
 * Holds game configuration as raw JSON text for each enum member and loads that text from disk. It
 * checks the text against hashes it is given and turns it into typed config objects. The private
 * constructor runs once through CreateInstance. It first unpacks bundled text assets into the
 * persistent Cache folder when a PlayerPrefs flag is unset, then reads every per-member file in
 * that folder into one dictionary per enum type. New data arrives through SaveConfigCache, which
 * writes the file and, between PreSave and PostSave, swaps the in-memory text through ReloadCache.
 * The DeserializeCache overloads parse the stored text with toJsonDict and copy the values into
 * config classes, while ReadMisc keeps parsed misc sections in a static dictionary until
 * ReloadCache drops them.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Unity.IO.Compression;

/// <summary>
/// Singleton reached only through static members; every static member except CreateInstance,
/// LoadConfigCache, GetCacheHelper and the compression helpers reads through instance, so they may
/// not run before CreateInstance.
/// </summary>
public class CacheManager {
	/// <summary>
	/// Set inside the constructor itself rather than by CreateInstance, so code the constructor
	/// calls can already use it.
	/// </summary>
	private static CacheManager instance;
	/// <summary>
	/// Maps a cache name (an enum member name or "LOCAL_HASHES") to its raw JSON text, or to null
	/// when there is nothing to load; CacheLoad runs either LoadConfigCache or QuickCacheLoader
	/// through this signature.
	/// </summary>
	public delegate string CacheLoadingDelegate(string cacheName);
	
	/// <summary>
	/// One raw-text dictionary per config family, keyed by enum member; a member stays absent until
	/// a loader or ReloadCache supplies text for it, and GetCache on an absent member throws
	/// KeyNotFoundException from the dictionary indexer.
	/// </summary>
	private Dictionary<Unit.UnitType, string> unitData;
	private Dictionary<Building.BUILDING_TYPE, string> buildingData;
	private Dictionary<MagicManager.MAGIC_TYPE, string> magicData;
	private Dictionary<DefenseManager.DEFENSE_LEVEL, string> defenseData;
	private Dictionary<HeroType, string> heroesData;
	private Dictionary<MiscCache, string> miscData;
	private Dictionary<TalentType, string> talentData;
	private Dictionary<GuildUpgradeConfig.GUILD_UPGRADE, string> guildUpgradesData;
	private Dictionary<DungeonHelper.MapName, string> dungeonData;
	private Dictionary<QuestManager.QuestName, string> questData;

	/// <summary>
	/// Hash per section name, filled from the LOCAL_HASHES file and by UpdateLocalHashes, and
	/// written back to disk only by SaveLocalHashes.
	/// </summary>
	private Dictionary<string, uint> localHashes; 
	/// <summary>
	/// Static, so parsed misc objects are kept apart from the instance; ReadMisc fills it lazily
	/// and ReloadCache removes a key when new text for it arrives, so stale parses are not handed
	/// out.
	/// </summary>
	private static Dictionary<MiscCache, object> parsedMiscCache = new Dictionary<MiscCache, object>();
	
	/// <summary>
	/// Enum name arrays that are only non-null between PreSave and PostSave; ReloadCache searches
	/// them to decide which family a key belongs to.
	/// </summary>
	private string[] unitTypes;
	private string[] buildingTypes;
	private string[] magicTypes;
	private string[] miscTypes;
	private string[] defenseTypes;
	private string[] heroesTypes;
	private string[] talentTypes;
	private string[] guildUpgradesTypes;
	private string[] dungeonTypes;
	private string[] questTypes;

	/// <summary>
	/// Only stored here and exposed through NeedToLoad; this class itself never reads it.
	/// </summary>
	private bool needToLoad = true;
	private CacheManager(){
		// Must come before TryLoadQuickCache, because that method, QuickCacheLoader and the
		// SaveConfigCache calls it makes all go through the static instance.
		instance = this;
		unitData = new Dictionary<Unit.UnitType, string>();
		buildingData = new Dictionary<Building.BUILDING_TYPE, string>();
		defenseData = new Dictionary<DefenseManager.DEFENSE_LEVEL, string>();
		heroesData = new Dictionary<HeroType, string>();
		magicData = new Dictionary<MagicManager.MAGIC_TYPE, string>();
		miscData = new Dictionary<MiscCache, string>();
		talentData = new Dictionary<TalentType, string>();
		guildUpgradesData = new Dictionary<GuildUpgradeConfig.GUILD_UPGRADE, string>();
		dungeonData = new Dictionary<DungeonHelper.MapName, string>();
		questData = new Dictionary<QuestManager.QuestName, string>();
		localHashes = new Dictionary<string, uint>();
		// The quick cache pass writes the bundled assets to disk and fills the dictionaries. The
		// second pass then reads the Cache folder, so any member with a file there ends up with
		// that file's text, including files the first pass just wrote.
		TryLoadQuickCache();
		CacheLoad(LoadConfigCache);
	}

	/// <summary>
	/// Static guard so the bundled cache is unpacked at most once per process, even if
	/// TryLoadQuickCache is called again.
	/// </summary>
	static bool skip = false;
	
	/// <summary>
	/// Both accessors go through instance and throw NullReferenceException before CreateInstance
	/// has run.
	/// </summary>
	public static bool NeedToLoad { get { return instance.needToLoad; } set { instance.needToLoad = value; } }
	/// <summary>
	/// Repeated calls do nothing once the singleton exists; the constructor sets instance, so the
	/// created object is not lost.
	/// </summary>
	public static void CreateInstance() { if(instance == null) new CacheManager(); } 
	
	/// <summary>
	/// Fills every family from the given loader, then merges LOCAL_HASHES; entries for which the
	/// loader returns null keep their earlier value, so running it twice layers the second source
	/// over the first.
	/// </summary>
	private void CacheLoad(CacheLoadingDelegate cacheLoadingDelegate){
		LoadCacheOfType(unitData, cacheLoadingDelegate);
		LoadCacheOfType(buildingData, cacheLoadingDelegate);
		LoadCacheOfType(miscData, cacheLoadingDelegate);
		LoadCacheOfType(magicData, cacheLoadingDelegate);
		LoadCacheOfType(defenseData, cacheLoadingDelegate);
		LoadCacheOfType(heroesData, cacheLoadingDelegate);
		LoadCacheOfType(talentData, cacheLoadingDelegate);
		LoadCacheOfType(guildUpgradesData, cacheLoadingDelegate);
		LoadCacheOfType(dungeonData, cacheLoadingDelegate);
		LoadCacheOfType(questData, cacheLoadingDelegate);
		// LOCAL_HASHES is a flat object of name to number, as written by SaveLocalHashes; each
		// value goes through ToUInt and replaces any entry of the same name.
		string rawLocalHashes = cacheLoadingDelegate("LOCAL_HASHES");
		if(rawLocalHashes != null){
			var cached = GetCacheHelper(rawLocalHashes);
			foreach (var item in cached) {
				if(localHashes.ContainsKey(item.Key)){
					localHashes[item.Key] = item.Value.ToUInt();
				}else{
					localHashes.Add(item.Key, item.Value.ToUInt());
				}
			}
		}
	} 
	
	/// <summary>
	/// Asks the loader for every member of enum T by its exact name, so a file or asset must be
	/// named like the member; only non-null results are stored, each replacing earlier text.
	/// </summary>
	private void LoadCacheOfType<T>(Dictionary<T, string> dict, CacheLoadingDelegate cacheLoadingDelegate){
		var Types = Enum.GetValues(typeof(T));
		foreach (T type in Types){
			string rawCache = cacheLoadingDelegate(type.ToString());
			if(rawCache != null){
				if(dict.ContainsKey(type)){
					dict[type] = rawCache;
				}else{
					dict.Add(type, rawCache);
				}
			}
		}
	}

	/// <summary>
	/// Serializes obj compactly, runs it through CleanString and hashes that, filing the hash under
	/// obj's first key. Example: {"A": 1} serializes to {"A":1}, cleans to {A:1}, and that hash is
	/// stored under "A". An empty obj makes First throw.
	/// </summary>
	public static void UpdateLocalHashes(IDictionary<string, object> obj){
		string key = obj.Keys.First();
		var raw = MiniJSON.Json.Serialize(obj);
		var hash = CalculateMurmur3Hash(CleanString(raw));

		if(instance.localHashes.ContainsKey(key)){
			instance.localHashes[key] = hash;
		}else{
			instance.localHashes.Add(key, hash);
		}
	}

	/// <summary>
	/// Builds JSON by hand; entries A=5 and B=7 give {"A":5,"B":7}. The values are unsigned
	/// integers, so they need no quotes, and CacheLoad reads the file back under the name
	/// LOCAL_HASHES on the next start.
	/// </summary>
	public static void SaveLocalHashes(){
		var rawData = "{";
		bool isFirst = true;
		foreach (var local in instance.localHashes) {
			if(isFirst){
				isFirst = false;
			}else{
				rawData += ',';
			}
			rawData += "\"" + local.Key + "\":" + local.Value;
		}

		rawData += '}';

		string dataPath = UnityEngine.Application.persistentDataPath + "/Cache/";
		// The Cache folder may not exist on a fresh install, and File.WriteAllText does not create
		// directories.
		if(!Directory.Exists(dataPath)){	Directory.CreateDirectory(dataPath);}
		WriteToFile(dataPath, "LOCAL_HASHES.JSON", rawData);
	}
	
	/// <summary>
	/// Every GetCache overload parses the text anew on each call, so callers get an independent
	/// tree; only ReadMisc keeps results.
	/// </summary>
	public static IDictionary<string, object> GetCacheHelper(string rawData){
		return rawData.toJsonDict();
	}
	
	/// <summary>
	/// The returned object still wraps the data under the member's name; the DeserializeCache
	/// overloads unwrap it with member.ToString().
	/// </summary>
	public static IDictionary<string, object> GetCache(Unit.UnitType uType){
		return GetCacheHelper(instance.unitData[uType]);
	}

	public static IDictionary<string, object> GetCache(Building.BUILDING_TYPE bType){
		return GetCacheHelper(instance.buildingData[bType]);
	}
	
	public static IDictionary<string, object> GetCache(MagicManager.MAGIC_TYPE mType){
		return GetCacheHelper(instance.magicData[mType]);
	}

	public static IDictionary<string, object> GetCache(MiscCache mcType){
		return GetCacheHelper(instance.miscData[mcType]);
	}

	public static IDictionary<string, object> GetCache(DefenseManager.DEFENSE_LEVEL dType){
		return GetCacheHelper(instance.defenseData[dType]);
	}

	public static IDictionary<string, object> GetCache(HeroType hType){
		return GetCacheHelper(instance.heroesData[hType]);
	}

	public static IDictionary<string, object> GetCache(TalentType tType){
		return GetCacheHelper(instance.talentData[tType]);
	}

	public static IDictionary<string, object> GetCache(GuildUpgradeConfig.GUILD_UPGRADE tType){
		return GetCacheHelper(instance.guildUpgradesData[tType]);
	}
	
	/// <summary>
	/// Dungeon text is an object keyed by the map name whose value is either the map object or a
	/// compressed string. Unlike the other overloads, this one returns that inner value and not the
	/// wrapping object.
	/// </summary>
	public static IDictionary<string, object> GetCache(DungeonHelper.MapName mName){
		System.Object rawData = GetCacheHelper(instance.dungeonData[mName])[mName.ToString()];
		if(rawData is IDictionary<string, object>) {
			return (IDictionary<string, object>) rawData;
		} else if (rawData is string) {
			return DecompressDungeon((string) rawData);
		}
		// Reached for any other value type, such as a number or a list; a missing key would
		// already have thrown at the indexer above.
		throw new UnityException("UnknownType: " + rawData.GetType().ToString() + ", " + mName.ToString());
	}

	/// <summary>
	/// Expects "deflate:" followed by base64 of a raw deflate stream of UTF-8 JSON. The prefix is
	/// cut by its length of 8 characters without being compared; IsCompressed performs that
	/// comparison separately.
	/// </summary>
	public static IDictionary<string, object> DecompressDungeon(string sub) {
		using(MemoryStream stream = new MemoryStream(Convert.FromBase64String(sub.Substring("deflate:".Length)))) {
			using(DeflateStream d = new DeflateStream(stream, Unity.IO.Compression.CompressionMode.Decompress)){
				using(var reader = new StreamReader(d, System.Text.Encoding.UTF8)) {
				 	// The JSON is read completely and parsed before the nested using blocks close
				 	// the reader, the deflate stream and the memory stream.
				 	string rawDungeonJson = reader.ReadToEnd();
				 	return GetCacheHelper(rawDungeonJson);
				}
			}
		}
	}
	
	public static bool IsCompressed(string sub) {
		return sub.StartsWith("deflate:");
	}

	public static IDictionary<string, object> GetCache(QuestManager.QuestName qName){
		return GetCacheHelper(instance.questData[qName]);
	}
	
	/// <summary>
	/// Each IsHashEqual overload returns true only when text is loaded for the member and the hash
	/// of that exact stored text matches; an absent member gives false, the same result as a
	/// mismatch.
	/// </summary>
	public static bool IsHashEqual(Unit.UnitType uType, uint hash){
		return instance.unitData.ContainsKey(uType) && CalculateMurmur3Hash(instance.unitData[uType]) == hash;
	}
	public static bool IsHashEqual(Building.BUILDING_TYPE bType, uint hash){
		return instance.buildingData.ContainsKey(bType) && CalculateMurmur3Hash(instance.buildingData[bType]) == hash;
	}
	public static bool IsHashEqual(MagicManager.MAGIC_TYPE mType, uint hash){
		return instance.magicData.ContainsKey(mType) && CalculateMurmur3Hash(instance.magicData[mType]) == hash;
	}
	public static bool IsHashEqual(TalentType tType, uint hash){
		return instance.talentData.ContainsKey(tType) && CalculateMurmur3Hash(instance.talentData[tType]) == hash;
	}
	public static bool IsHashEqual(GuildUpgradeConfig.GUILD_UPGRADE tType, uint hash){
		return instance.guildUpgradesData.ContainsKey(tType) && CalculateMurmur3Hash(instance.guildUpgradesData[tType]) == hash;
	}
	
	public static bool IsHashEqual(MiscCache mcType, uint hash){
		return instance.miscData.ContainsKey(mcType) && CalculateMurmur3Hash(instance.miscData[mcType]) == hash;
	}
	
	/// <summary>
	/// Uses the indexer directly, so unlike IsHashEqual it throws KeyNotFoundException when the
	/// misc member has no text.
	/// </summary>
	public static uint GetHashDebug(MiscCache mcType){
		return CalculateMurmur3Hash(instance.miscData[mcType]);
	}
	
	public static bool IsHashEqual(DefenseManager.DEFENSE_LEVEL dType, uint hash){
		return instance.defenseData.ContainsKey(dType) && CalculateMurmur3Hash(instance.defenseData[dType]) == hash;
	}
	public static bool IsHashEqual(HeroType hType, uint hash){ 
		return instance.heroesData.ContainsKey(hType) && CalculateMurmur3Hash(instance.heroesData[hType]) == hash;
	}
	
	/// <summary>
	/// Dungeons hash the text after CleanString, the same form UpdateLocalHashes uses; {"M": "x"}
	/// is hashed as {M:x}.
	/// </summary>
	public static bool IsHashEqual(DungeonHelper.MapName mName, uint hash){
		return instance.dungeonData.ContainsKey(mName) && CalculateMurmur3Hash(CleanString(instance.dungeonData[mName])) == hash;
	}

	/// <summary>
	/// Quest text is stored wrapped as {"NAME":value}, and only the inner value is hashed. For a
	/// five-letter name the prefix {"ABCDE": is 9 characters, which is 5 + 4. The length
	/// data.Length - 1 - 9 also drops the closing brace. The cut assumes compact text with no space
	/// after the colon.
	/// </summary>
	public static bool IsHashEqual(QuestManager.QuestName qName, uint hash){
		if(instance.questData.ContainsKey(qName)){	
			string data = instance.questData[qName];
			int startingPoint = qName.ToString().Length + 4;
			string parsed = data.Substring(startingPoint, data.Length - 1 - startingPoint);
			return CalculateMurmur3Hash(parsed) == hash;
		}
		return false;
	}
	

	/// <summary>
	/// A name with no stored hash compares false whatever hash is passed.
	/// </summary>
	public static bool IsLocalHashEqual(string hashName, uint hash){
		return instance.localHashes.ContainsKey(hashName) && instance.localHashes[hashName] == hash;
	}

	/// <summary>
	/// Returns 0 for unknown names, so a stored hash of 0 and a missing entry look alike to
	/// callers.
	/// </summary>
	public static uint GetLocalHash(string hashName){
		if(instance.localHashes.ContainsKey(hashName)){
			return instance.localHashes[hashName];
		}

		return 0;
	}
	
	/// <summary>
	/// Strips quotes, backslashes and spaces everywhere, including inside string values, so two
	/// texts that differ only in those characters hash the same.
	/// </summary>
	private static string CleanString(string input){
		return input.Replace("\"", string.Empty).Replace(@"\", string.Empty).Replace(" ",string.Empty);
	}
	
	/// <summary>
	/// Writes obj serialized as &lt;key&gt;.JSON in the Cache folder; key defaults to obj's first
	/// key. With doReload the in-memory text is replaced too, which requires PreSave to have run,
	/// since ReloadCache looks the key up in the name arrays.
	/// </summary>
	public static void SaveConfigCache(IDictionary<string, object> obj, bool doReload = true, string key = null){
		string dataPath = UnityEngine.Application.persistentDataPath + "/Cache/";
		if(!Directory.Exists(dataPath)){	Directory.CreateDirectory(dataPath);}
		// With no key passed, obj must hold at least one entry, or First throws.
		if(key == null)
			key = obj.Keys.First();	
		
		string raw = MiniJSON.Json.Serialize(obj);
		WriteToFile(dataPath, key + ".JSON", raw);
		if(doReload)
			ReloadCache(key, raw);
	}
	
	/// <summary>
	/// File.WriteAllText replaces any existing file of that name rather than appending.
	/// </summary>
	private static void WriteToFile(string directory, string file, string data){
		File.WriteAllText(directory + file, data, System.Text.Encoding.UTF8);
	}

	/// <summary>
	/// Must be called before any SaveConfigCache that reloads, and PostSave releases the arrays
	/// afterwards. Enum.GetNames returns the exact member names, so the Contains checks in
	/// ReloadCache match case-sensitively even though the Enum.Parse calls there ignore case.
	/// </summary>
	public static void PreSave(){
		instance.unitTypes = Enum.GetNames(typeof(Unit.UnitType));
		instance.buildingTypes = Enum.GetNames(typeof(Building.BUILDING_TYPE));
		instance.magicTypes = Enum.GetNames(typeof(MagicManager.MAGIC_TYPE));
		instance.defenseTypes = Enum.GetNames(typeof(DefenseManager.DEFENSE_LEVEL));
		instance.heroesTypes = Enum.GetNames(typeof(HeroType));
		instance.talentTypes = Enum.GetNames(typeof(TalentType));
		instance.miscTypes = Enum.GetNames(typeof(MiscCache));
		instance.guildUpgradesTypes = Enum.GetNames(typeof(GuildUpgradeConfig.GUILD_UPGRADE));
		instance.dungeonTypes = Enum.GetNames(typeof(DungeonHelper.MapName));
		instance.questTypes = Enum.GetNames(typeof(QuestManager.QuestName));
	}

	/// <summary>
	/// After this, ReloadCache and SaveConfigCache with doReload throw on the null arrays until
	/// PreSave runs again.
	/// </summary>
	public static void PostSave(){
		instance.unitTypes = null;
		instance.buildingTypes = null;
		instance.magicTypes = null;
		instance.defenseTypes = null;
		instance.heroesTypes = null;
		instance.talentTypes = null;
		instance.miscTypes = null;
		instance.guildUpgradesTypes = null;
		instance.dungeonTypes = null;
		instance.questTypes = null;
	}
	
	/// <summary>
	/// Checks the families in the order written and stores data under the first one whose enum has
	/// a member named key. A name found in two enums goes to the earlier family, and a key found in
	/// none is ignored silently.
	/// </summary>
	public static void ReloadCache(string key, string data){
		if(instance.unitTypes.Contains(key)){
			Unit.UnitType unitType = (Unit.UnitType)Enum.Parse(typeof(Unit.UnitType), key, true);
			if(instance.unitData.ContainsKey(unitType)){	instance.unitData[unitType] = data;	}
			else { instance.unitData.Add(unitType, data); }
		} else if(instance.buildingTypes.Contains(key)){
			Building.BUILDING_TYPE buildingType = (Building.BUILDING_TYPE)Enum.Parse(typeof(Building.BUILDING_TYPE), key, true);
			if(instance.buildingData.ContainsKey(buildingType)){	instance.buildingData[buildingType] = data;	}
			else { instance.buildingData.Add(buildingType, data); }
		} else if(instance.magicTypes.Contains(key)){
			MagicManager.MAGIC_TYPE magicType = (MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), key, true);
			if(instance.magicData.ContainsKey(magicType)){	instance.magicData[magicType] = data;	}
			else { instance.magicData.Add(magicType, data); }
		} else if(instance.defenseTypes.Contains(key)){
			DefenseManager.DEFENSE_LEVEL defenseLevel = (DefenseManager.DEFENSE_LEVEL)Enum.Parse(typeof(DefenseManager.DEFENSE_LEVEL), key, true);
			if(instance.defenseData.ContainsKey(defenseLevel)){	instance.defenseData[defenseLevel] = data;	}
			else { instance.defenseData.Add(defenseLevel, data); }
		} else if(instance.heroesTypes.Contains(key)){
			HeroType heroType = (HeroType)Enum.Parse(typeof(HeroType), key, true);
			if(instance.heroesData.ContainsKey(heroType)){	instance.heroesData[heroType] = data;	}
			else { instance.heroesData.Add(heroType, data); }
		} else if(instance.talentTypes.Contains(key)){
			TalentType talentType = (TalentType)Enum.Parse(typeof(TalentType), key, true);
			if(instance.talentData.ContainsKey(talentType)){	instance.talentData[talentType] = data;	}
			else { instance.talentData.Add(talentType, data); }
		} else if(instance.guildUpgradesTypes.Contains(key)){
			GuildUpgradeConfig.GUILD_UPGRADE guildUpgradeType = (GuildUpgradeConfig.GUILD_UPGRADE)Enum.Parse(typeof(GuildUpgradeConfig.GUILD_UPGRADE), key, true);
			if(instance.guildUpgradesData.ContainsKey(guildUpgradeType)){	instance.guildUpgradesData[guildUpgradeType] = data;	}
			else { instance.guildUpgradesData.Add(guildUpgradeType, data); }
		} else if(instance.miscTypes.Contains(key)){
			MiscCache miscType = (MiscCache)Enum.Parse(typeof(MiscCache), key, true);
			if(instance.miscData.ContainsKey(miscType)){	instance.miscData[miscType] = data;	}
			else { instance.miscData.Add(miscType, data); }
			// Drops the cached parse of this section so the next ReadMisc parses the new text
			// instead of returning the old object.
			parsedMiscCache.Remove(miscType);
		} else if(instance.dungeonTypes.Contains(key)){
			DungeonHelper.MapName dungeonMap = key.ToEnum<DungeonHelper.MapName>();
			if(instance.dungeonData.ContainsKey(dungeonMap)){	instance.dungeonData[dungeonMap] = data;	}
			else { instance.dungeonData.Add(dungeonMap, data); }
		} else if(instance.questTypes.Contains(key)){
			QuestManager.QuestName questName = key.ToEnum<QuestManager.QuestName>();
			if(instance.questData.ContainsKey(questName)){	instance.questData[questName] = data;	}
			else { instance.questData.Add(questName, data); }
		}
	} 
	
	/// <summary>
	/// Returns the file text, or null when no file exists, which makes CacheLoad keep whatever
	/// value it had before.
	/// </summary>
	public static string LoadConfigCache(string cacheName){
		string fullPath = UnityEngine.Application.persistentDataPath + "/Cache/" + cacheName + ".JSON";
		if(File.Exists(fullPath)){ 
			if(cacheName == "GLOBAL_CHANNELS"){
				string data = System.Text.RegularExpressions.Regex.Unescape(File.ReadAllText(fullPath, System.Text.Encoding.UTF8));
				return data;
			}
			return File.ReadAllText(fullPath, System.Text.Encoding.UTF8); 
		}
		else { return null;	}
	}
	
	/// <summary>
	/// Hashes the string's UTF-16 characters, so the result depends on the exact text, including
	/// spacing and key order.
	/// </summary>
	private static uint CalculateMurmur3Hash(string data){
		return Murmur3.MurmurHash3_32bit(data.ToCharArray());
	}
	
	#region deserialize
	//unit
	public static void DeserializeCache(Unit.UnitType unitType){
		// Units and talents hand the inner object, found under the member's name, to their config
		// class unchanged.
		IDictionary<string, object> rawUnit = GetCache(unitType);
		IDictionary<string, object> rawUnitData = (IDictionary<string, object>)rawUnit[unitType.ToString()];
		UnitConfig.Set(unitType, rawUnitData);
	}
	//building
	public static void DeserializeCache(Building.BUILDING_TYPE buildingType){
		// Fills the object returned by BuildingConfig.Load in place rather than building a new
		// config.
		IDictionary<string, object> rawBuilding = GetCache(buildingType);
		IDictionary<string, object> rawBuildingData = (IDictionary<string, object>)rawBuilding[buildingType.ToString()];
		BuildingConfig config = BuildingConfig.Load(buildingType);
		config.might = rawBuildingData["Might"].ToInt(0);
		config.costType = rawBuildingData["CostType"].ToEnum<Building.COST_TYPE>();
		// CostTypeAlt is optional; without it costTypeAlt keeps whatever value the loaded config
		// already had.
		if(rawBuildingData.ContainsKey("CostTypeAlt")) {
			config.costTypeAlt = rawBuildingData["CostTypeAlt"].ToEnum<Building.COST_TYPE>();
		}

		// Upgrades is required; each element describes one upgrade level, in order.
		IEnumerable<object> rawUpgrades = (IEnumerable<object>)rawBuildingData["Upgrades"];
		// The switch only creates the level objects and sets their type-specific fields, and the
		// loop after it fills the shared fields, so every slot must be filled here first. The
		// array's runtime type is the subclass, so only that subclass may be stored in it.
		switch(buildingType) {
			default:
				config.Upgrades = new UpgradeConfig[rawUpgrades.Count()];
				for (int i = 0; i < config.Upgrades.Length; i++) {
					config.Upgrades[i] = new UpgradeConfig();
				}
				break;

			case Building.BUILDING_TYPE.GUILDHALL:
				config.Upgrades = new GuildHallUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					GuildHallUpgradeConfig tmp = new GuildHallUpgradeConfig();
					tmp.gpCost = rawUpgrade["GPCost"].ToDouble();
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.BARRACKS:
				config.Upgrades = new BarracksUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					BarracksUpgradeConfig tmp = new BarracksUpgradeConfig();
					tmp.range = rawUpgrade["AttackRange"].ToInt(0);
					tmp.capacity = rawUpgrade["Capacity"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
				config.Upgrades = new GeneratorUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					GeneratorUpgradeConfig tmp = new GeneratorUpgradeConfig();
					tmp.resourceGen = rawUpgrade["ResourceGen"].ToInt(0);
					tmp.capacity = rawUpgrade["Capacity"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.HERO_PLATFORM:
				config.Upgrades = new HeroPlatformUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					HeroPlatformUpgradeConfig tmp = new HeroPlatformUpgradeConfig();
					tmp.range = rawUpgrade["AttackRange"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.MAGIC_SHOP:
				config.Upgrades = new MagicShopUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					MagicShopUpgradeConfig tmp = new MagicShopUpgradeConfig();
					tmp.slots = rawUpgrade["Slots"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.MAIN_BUILDING:
				config.Upgrades = new MainBuildingUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					MainBuildingUpgradeConfig tmp = new MainBuildingUpgradeConfig();
					// NewBuildings is optional and becomes an empty array when missing, while
					// Unlocks and all six of its counts are required.
					if(rawUpgrade.ContainsKey("NewBuildings")){
						var rawBuildings = (IEnumerable<object>) rawUpgrade["NewBuildings"];
						tmp.newBuildings = new NewBuildingNode[rawBuildings.Count()];
						for(int j = 0; j < tmp.newBuildings.Length; j++){
							NewBuildingNode buildingNode = new NewBuildingNode();
							var rawNewBuilding = (IDictionary<string, object>) rawBuildings.ElementAt(j);
							buildingNode.buildingType = rawNewBuilding["BuildingType"].ToEnum<Building.BUILDING_TYPE>();
							buildingNode.addedCount = rawNewBuilding["AddedCount"].ToInt(0);

							tmp.newBuildings[j] = buildingNode;
						} 
					}else{
						tmp.newBuildings = new NewBuildingNode[0];
					}

					var rawUnlocks = (IDictionary<string, object>) rawUpgrade["Unlocks"];
					tmp.unlocks = new MainBuildingUpgradeConfig.Unlocks();
					tmp.unlocks.Barracks = rawUnlocks["Barracks"].ToInt(0);
					tmp.unlocks.Storage = rawUnlocks["Storage"].ToInt(0);
					tmp.unlocks.Tower = rawUnlocks["Tower"].ToInt(0);
					tmp.unlocks.MagicShop = rawUnlocks["MagicShop"].ToInt(0);
					tmp.unlocks.Farm = rawUnlocks["Farm"].ToInt(0);
					tmp.unlocks.Misc = rawUnlocks["Misc"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.MOAT:
				config.Upgrades = new MoatUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					MoatUpgradeConfig tmp = new MoatUpgradeConfig();
					tmp.movement = rawUpgrade["Movement"].ToFloat();
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
			case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
				config.Upgrades = new StorageUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					StorageUpgradeConfig tmp = new StorageUpgradeConfig();
					tmp.capacity = rawUpgrade["Capacity"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.BASIC_TOWER:
			case Building.BUILDING_TYPE.DUNGEON_TOWER:
				config.Upgrades = new TowerUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					TowerUpgradeConfig tmp = new TowerUpgradeConfig();
					tmp.damage = rawUpgrade["Damage"].ToInt(0);
					tmp.range = rawUpgrade["Range"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;

			case Building.BUILDING_TYPE.FARM:
				config.Upgrades = new FarmUpgradeConfig[rawUpgrades.Count()];
				for(int i = 0; i < config.Upgrades.Length; i++){
					var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);
					FarmUpgradeConfig tmp = new FarmUpgradeConfig();
					tmp.resourceGen = rawUpgrade["ResourceGen"].ToInt(0);
					tmp.trophies = rawUpgrade["TROPHIES"].ToInt(0);
					tmp.knowlege = rawUpgrade["KNOWLEDGE"].ToInt(0);
					tmp.silver_dust = rawUpgrade["SILVER_DUST"].ToInt(0);
					tmp.evo_dust = rawUpgrade["EVO_DUST"].ToInt(0);
					config.Upgrades[i] = tmp;
				}
				break;
		}

		//dekodanie common reqs
		for(int i = 0; i < config.Upgrades.Length; i++){
			var rawUpgrade = (IDictionary<string, object>) rawUpgrades.ElementAt(i);

			config.Upgrades[i].time = rawUpgrade["Time"].ToInt(0);
			config.Upgrades[i].cost = rawUpgrade["Cost"].ToInt(0);
			config.Upgrades[i].health = rawUpgrade["Health"].ToInt(0);

			if(rawUpgrade.ContainsKey("CostAlt")){
				config.Upgrades[i].costAlt = rawUpgrade["CostAlt"].ToInt(0);
			}
		}

	}
	//magic
	public static void DeserializeCache(MagicManager.MAGIC_TYPE magicType){
		// Fills the object from MagicConfig.Load in place; shopIcon is built from the member name,
		// so a member named X points at GUI/MagicShop/X.
		IDictionary<string, object> rawMagic = GetCache(magicType);
		IDictionary<string, object> rawMagicData = (IDictionary<string, object>)rawMagic[magicType.ToString()];
		MagicConfig config = MagicConfig.Load(magicType);
		config.magicType = magicType;
		config.shopIcon = "GUI/MagicShop/" + magicType.ToString();
		// Levels is cast to List<object>, not IEnumerable<object>, so any other list type from the
		// parser fails the cast.
		List<object> rawLevels = (List<object>)rawMagicData["Levels"];
		config.levels = new MagicLevelConfig[rawLevels.Count()];
		for(int i = 0; i < config.levels.Length; i++){
			var rawLevel = (IDictionary<string, object>) rawLevels[i];
			MagicLevelConfig tmp = new MagicLevelConfig();
			tmp.cost = rawLevel["Cost"].ToInt(0);
			tmp.upgradeCost = rawLevel["UpgradeCost"].ToInt(0);
			tmp.upgradeTime = rawLevel["UpgradeTime"].ToInt(0);
			tmp.effect = rawLevel["Effect"].ToInt(0);
			
			// The three secondary effects are optional; when missing they keep the value the new
			// MagicLevelConfig starts with.
			if(rawLevel.ContainsKey("DefenseEffect"))
				tmp.defenseEffect = rawLevel["DefenseEffect"].ToInt(0);
			
			if(rawLevel.ContainsKey("SecondaryEffect"))
				tmp.secondaryEffect = rawLevel["SecondaryEffect"].ToInt(0);
			
			if(rawLevel.ContainsKey("SecondaryDefenseEffect"))
				tmp.secondaryDefenseEffect = rawLevel["SecondaryDefenseEffect"].ToInt(0);
			
			tmp.unlockLevel = rawLevel["Unlock"].ToInt(0);
			config.levels[i] = tmp;
		}

	}
	//defenseLevels
	public static void DeserializeCache(DefenseManager.DEFENSE_LEVEL defenseLevel){
		// Fills the object from DefenseConfig.Load in place; the XP totals and rewards are reset
		// first because they are built up by adding across waves.
		IDictionary<string, object> rawDefense = GetCache(defenseLevel);
		IDictionary<string, object> rawDefenseData = (IDictionary<string, object>)rawDefense[defenseLevel.ToString()];
		DefenseConfig config = DefenseConfig.Load(defenseLevel);
		config.minXP = 0;
		config.maxXP = 0;
		config.possibleRewards = new List<Bottle>();
		// minXP and maxXP are sums over the reward waves of each wave's smallest and largest XP.
		// Example: lists [10, 30] and [5] give minXP 15 and maxXP 35; a wave with an empty list
		// adds nothing.
		if(rawDefenseData.ContainsKey("WavesRewards")){
			var wavesRewList = (IEnumerable<object>) rawDefenseData["WavesRewards"];
			int rewardWavesCount = wavesRewList.Count();
			for(int i = 0; i < rewardWavesCount; i++){
				var waveRew = (IDictionary<string, object>) wavesRewList.ElementAt(i);
				
				var expList = (IEnumerable<object>) waveRew["XP"];
				if(expList.Count() > 0) {
					int minXP = int.MaxValue;
					int maxXP = 0;
					foreach (var exp in expList) {
						int x = exp.ToInt(0);
						maxXP = Mathf.Max(maxXP, x);
						minXP = Mathf.Min(minXP, x);
					}
					
					if(minXP != int.MaxValue){
						config.minXP += minXP;
					}
					
					config.maxXP += maxXP;
				}
				
				// Bottles is read only when BottlesNumber is above 0, and a bottle for which
				// Contains already reports a match is skipped, so each reward is listed once.
				int bottlesAmount = waveRew["BottlesNumber"].ToInt(0);
				if(bottlesAmount > 0){
					var wavesRew = (IEnumerable<object>) waveRew["Bottles"];
					foreach (var bottle in wavesRew){
						Bottle parsedB = BottleManager.ParseBottle(bottle);
						if(!config.possibleRewards.Contains(parsedB))
							config.possibleRewards.Add(parsedB);
					}
				}
			}
		}
		// Waves is required; each wave is a list of unit entries and becomes one
		// List<WaveUnitConfig> at the same index.
		IEnumerable<object> rawWaves = (IEnumerable<object>)rawDefenseData["Waves"];
		config.waves = new List<WaveUnitConfig>[rawWaves.Count()];
		for(int i = 0; i < rawWaves.Count(); i++){
			var waveUnits = (IEnumerable<object>) rawWaves.ElementAt(i);		
			config.waves[i] = new List<WaveUnitConfig>();
			for(int j = 0; j < waveUnits.Count(); j++){
				var waveUnit = (IDictionary<string, object>) waveUnits.ElementAt(j);
				var unitType = waveUnit["UnitType"].ToEnum<Unit.UnitType>();
				WaveUnitConfig tmpWaveUnit = null;
				// Non-hero units need only a Levels array, while HERO entries become
				// WaveHeroUnitConfig with HeroType, SkillLevel, TalentLevel and Level required.
				if(unitType != Unit.UnitType.HERO){
					tmpWaveUnit = new WaveUnitConfig();
					tmpWaveUnit.levels = waveUnit["Levels"].ToIntArray();
				}else{
					WaveHeroUnitConfig tmpWaveHero = new WaveHeroUnitConfig();
					tmpWaveHero.heroType = waveUnit["HeroType"].ToEnum<HeroType>();
					tmpWaveHero.skillLevel = waveUnit["SkillLevel"].ToInt(0);
					tmpWaveHero.talentLevel = waveUnit["TalentLevel"].ToInt(0);
					tmpWaveHero.level = waveUnit["Level"].ToInt(0);
					// The boss fields are read only when IsBoss is present, and then BossHealth
					// and BossDPS are required as well.
					if(waveUnit.ContainsKey("IsBoss")){
						tmpWaveHero.isBoss = waveUnit["IsBoss"].ToBool();
						tmpWaveHero.bossHealth = waveUnit["BossHealth"].ToInt(0);
						tmpWaveHero.bossDPS = waveUnit["BossDPS"].ToInt(0);
					}

					if(waveUnit.ContainsKey("Talent")){
						tmpWaveHero.talent = waveUnit["Talent"].ToEnum<TalentType>();
					}

					if(waveUnit.ContainsKey("Rarity")){
						tmpWaveHero.rarity = waveUnit["Rarity"].ToEnum<Rarity>();
					}

					if(waveUnit.ContainsKey("Stars")){
						tmpWaveHero.stars = waveUnit["Stars"].ToInt(0);
					}else{
						// Stars is set to 0 explicitly when missing, unlike Talent and Rarity,
						// which keep the object's starting values.
						tmpWaveHero.stars = 0;
					}

					tmpWaveUnit = tmpWaveHero;
				}
				// Quantity and UnitType are read for both kinds, after the branch has created the
				// right object.
				tmpWaveUnit.quantity = waveUnit["Quantity"].ToInt(0);
				tmpWaveUnit.unitType = unitType;
			
				config.waves[i].Add(tmpWaveUnit);
			}
		}
	}	
	//heroes
	public static void DeserializeCache(HeroType heroType){
		// Builds a new HeroConfig on every call and registers it with HeroConfig.Set only at the
		// end, after all required fields have been read.
		IDictionary<string, object> rawHero = GetCache(heroType);
		IDictionary<string, object> rawHeroData = (IDictionary<string, object>)rawHero[heroType.ToString()];
		HeroConfig config = new HeroConfig();
		config.heroType = heroType;
		config.attackType = rawHeroData["AttackType"].ToEnum<Unit.ATTACK_TYPE>();
		config.baseSpeed = rawHeroData["BaseSpeed"].ToFloat();
		config.rarity = rawHeroData["Rarity"].ToEnum<Rarity>();
		config.Class = rawHeroData["Class"].ToEnum<Class>();
		config.roleString = rawHeroData["Role"].ToString();
		config.rangeString = rawHeroData["Range"].ToString();
		config.speedString = rawHeroData["AttackSpeed"].ToString();

		// Range, attack speed and base and per-level stats come from RecalculateAbstract, called
		// with the rarity, 0f and 0, not from the JSON; the JSON gives only their display strings.
		HeroicAbstract abs = config.RecalculateAbstract(config.rarity, 0f, 0);
		
		config.attackRange = abs.Range;
		config.attackSpeed = abs.AttackSpeed;
		config.baseHp = abs.BaseHealth;
		config.baseDmg = abs.BaseDamage;
		config.hpPerLvl = abs.HealthGain;
		config.dmgPerLvl = abs.DamageGain;
		
		config.skillConst = (IDictionary<string, object>)rawHeroData["SkillConst"];
		config.skillScaling = (IDictionary<string, object>)rawHeroData["SkillScaling"];
		
		// HM and DM default to 1 when missing.
		config.hModifier = rawHeroData.ContainsKey("HM") ? rawHeroData["HM"].ToFloat() : 1f;
		config.dModifier = rawHeroData.ContainsKey("DM") ? rawHeroData["DM"].ToFloat() : 1f;
		
		// RecommendedTalents is optional and becomes an empty array when missing, so callers never
		// see null here.
		if(rawHeroData.ContainsKey("RecommendedTalents")){
			config.recommendedTalents = rawHeroData["RecommendedTalents"].ToIntArray();
		}else{
			config.recommendedTalents = new int[0];
		}

		HeroConfig.Set(heroType, config);
	}

	public static void DeserializeCache(TalentType talentType){
		IDictionary<string, object> rawTalent = GetCache(talentType);
		IDictionary<string, object> rawTalentData = (IDictionary<string, object>)rawTalent[talentType.ToString()];
		TalentConfig.Set(talentType, rawTalentData);
	}

	/// <summary>
	/// Fills the object from GuildUpgradeConfig.Load in place.
	/// </summary>
	public static void DeserializeCache(GuildUpgradeConfig.GUILD_UPGRADE guildUpgrade){
		IDictionary<string, object> rawUpgrade = GetCache(guildUpgrade);
		IDictionary<string, object> rawUpgradeData = (IDictionary<string, object>)rawUpgrade[guildUpgrade.ToString()];
		GuildUpgradeConfig config = GuildUpgradeConfig.Load(guildUpgrade);
		config.costType = rawUpgradeData["CostType"].ToEnum<Building.COST_TYPE>();
		// Cleared first so that deserializing again replaces the upgrade list instead of appending
		// a second copy.
		config.upgrades.Clear();
		var upgrades = (IEnumerable<object>) rawUpgradeData["Upgrades"];
		foreach (var rawUpgradeItem in upgrades) {
			var rawUpgradeItemData = (IDictionary<string, object>) rawUpgradeItem;
			var tmp = new GuildUpgradeConfig.GuildUpgrade();
			tmp.value = rawUpgradeItemData["Value"].ToFloat();
			tmp.cost = rawUpgradeItemData["Cost"].ToLong();
			config.upgrades.Add(tmp);
		}
	}
	
	//misc, like balances/rewards/etc 
	
	public static void DeserializeCache(MiscCache miscCache){
		// Misc members with no case here are left alone; their text can still be read through
		// ReadMisc or GetCache.
		switch(miscCache){
		case MiscCache.PREMIUM:{
			// The config is registered under "Premium" before its items are filled; Set receives
			// this same object, so the filled items appear through it.
			IDictionary<string, object> rawPremium = GetCache(miscCache);
			IDictionary<string, object> rawPremiumData = (IDictionary<string, object>)rawPremium[miscCache.ToString()];
			var shopItems = (IEnumerable<object>)rawPremiumData["ShopItems"];
			ShopConfig config = new ShopConfig();
			ShopConfig.Set("Premium", config);
			config.ShopItems = new ShopItem[shopItems.Count()];
			
			// With store prices present, each SKU is reduced to a number by removing "premiumpack"
			// and then every "a". Example: "premiumpack500a" becomes "500", which is matched to
			// the shop item whose Value is 500. A failing Add, such as a duplicate number, is
			// caught and ignored, so the first SKU wins.
			var SKUprices = IAPManager.Instance.GetPrices();
			if(SKUprices != null && SKUprices.Count() > 0) {
				var valueTest = new Dictionary<int, OnePF.SkuDetails>();
				foreach (var item in SKUprices) {
					string f = item.Sku.Replace("premiumpack", string.Empty).Replace("a", string.Empty);
					try {
						valueTest.Add(f.ToInt(0), item);
					} catch (Exception) {	}
				}
				
				for(int i = 0; i < config.ShopItems.Length; i++){
					var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
					PremiumShopItem tmp = new PremiumShopItem();
					config.ShopItems[i] = tmp;
					tmp.id = i;
					tmp.value = shopItem["Value"].ToInt(0);
					// An item whose Value has no matching SKU gets "error" as both price and sku.
					if(valueTest.ContainsKey(tmp.value)) {
						tmp.priceString = valueTest[tmp.value].CurrencyCode + " " + valueTest[tmp.value].PriceValue;
						tmp.sku = valueTest[tmp.value].Sku;
					} else {
						tmp.priceString = "error";
						tmp.sku = "error";
					}
				}
			} else {
				// Without store prices the price text comes from USDPrice, and SKULoaded is set
				// false.
				for(int i = 0; i < config.ShopItems.Length; i++){
					var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
					PremiumShopItem tmp = new PremiumShopItem();
					config.ShopItems[i] = tmp;
					tmp.id = i;
					tmp.value = shopItem["Value"].ToInt(0);
					tmp.priceString = "USD " + shopItem["USDPrice"].ToString();
					ShopConfig.SKULoaded = false;
				}
			}
		}break;
		case MiscCache.PREMIUM_SUBSCRIPTIONS:{
			IDictionary<string, object> rawPremium = GetCache(miscCache);
			IDictionary<string, object> rawPremiumData = (IDictionary<string, object>)rawPremium[miscCache.ToString()];
			var shopItems = (IEnumerable<object>)rawPremiumData["ShopItems"];
			ShopConfig config = new ShopConfig();
			ShopConfig.Set("PremiumSubscriptions", config);
			config.ShopItems = new ShopItem[shopItems.Count()];
			
			// Only SKUs containing "daycard" are used; removing "daycard" and "wc." gives the
			// number, e.g. "wc.daycard30" becomes 30. That number is matched against Days, not
			// Value. This Add is not wrapped in try, so two SKUs giving the same number throw.
			var SKUprices = IAPManager.Instance.GetPrices();
			if(SKUprices != null && SKUprices.Count() > 0) {
				var valueTest = new Dictionary<int, OnePF.SkuDetails>();
				foreach (var item in SKUprices) {
					if(item.Sku.Contains("daycard")){
						string f = item.Sku.Replace("daycard", string.Empty).Replace("wc.", string.Empty);
						valueTest.Add(f.ToInt(0), item);
					}
				}
				
				for(int i = 0; i < config.ShopItems.Length; i++){
					var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
					PremiumSubscriptionShopItem tmp = new PremiumSubscriptionShopItem();
					config.ShopItems[i] = tmp;
					tmp.id = i;
					tmp.days = shopItem["Days"].ToInt(0);
					tmp.value = shopItem["Value"].ToInt(0);
					// Items is optional; only its keys are parsed as bottles, and the values are
					// not read.
					if(shopItem.ContainsKey("Items")){
						tmp.items = new List<Bottle>();
						IDictionary<string, object> items = (IDictionary<string, object>)shopItem["Items"];
						foreach(KeyValuePair<string, object> item in items){
							tmp.items.Add(BottleManager.ParseBottle(item.Key));
						}
					}
					
					if(valueTest.ContainsKey(tmp.days)) { 
						tmp.priceString = valueTest[tmp.days].CurrencyCode + " " + valueTest[tmp.days].PriceValue;
						tmp.sku = valueTest[tmp.days].Sku;
					} else {
						tmp.priceString = "error";
						tmp.sku = "error";
					}
				}
			} else {
				for(int i = 0; i < config.ShopItems.Length; i++){
					var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
					PremiumSubscriptionShopItem tmp = new PremiumSubscriptionShopItem();
					config.ShopItems[i] = tmp;
					tmp.id = i;
					tmp.days = shopItem["Days"].ToInt(0);
					tmp.value = shopItem["Value"].ToInt(0);
					tmp.priceString = "USD " + shopItem["USDPrice"].ToString();
					if(shopItem.ContainsKey("Items")){
						tmp.items = new List<Bottle>();
						IDictionary<string, object> items = (IDictionary<string, object>)shopItem["Items"];
						foreach(var item in items){
							tmp.items.Add(BottleManager.ParseBottle(item.Key));
						}
					}
					ShopConfig.SKULoaded = false;
				}
			}
		}   break;
		case MiscCache.SHIELDS:{
			IDictionary<string, object> rawShield = GetCache(miscCache);
			IDictionary<string, object> rawShieldData = (IDictionary<string, object>)rawShield[miscCache.ToString()];
			var shopItems = (IEnumerable<object>)rawShieldData["ShopItems"];
			ShopConfig config = new ShopConfig();
			ShopConfig.Set("Shields", config);
			config.ShopItems = new ShopItem[shopItems.Count()];
			for(int i = 0; i < config.ShopItems.Length; i++){
				var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
				ShieldShopItem tmp = new ShieldShopItem();
				config.ShopItems[i] = tmp;
				tmp.id = i;
				tmp.itemName = shopItem["ItemName"].ToString();
				tmp.time = shopItem["Time"].ToInt(0);
				// An item sets either primaryPrice or premiumPrice, never both; PrimaryPrice is
				// preferred when present.
				if(shopItem.ContainsKey("PrimaryPrice")){
					tmp.primaryPrice = shopItem["PrimaryPrice"].ToInt(0);
				}else{
					tmp.premiumPrice = shopItem["PremiumPrice"].ToInt(0);
				}
			}
		}break;
		case MiscCache.RESOURCES:{
			IDictionary<string, object> rawResource = GetCache(miscCache);
			IDictionary<string, object> rawResourceData = (IDictionary<string, object>)rawResource[miscCache.ToString()];
			var shopItems = (IEnumerable<object>)rawResourceData["ShopItems"];
			ShopConfig config = new ShopConfig();
			ShopConfig.Set("Resources", config);
			config.ShopItems = new ShopItem[shopItems.Count()];
			for(int i = 0; i < config.ShopItems.Length; i++){
				var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
				ResourceShopItem tmp = new ResourceShopItem();
				config.ShopItems[i] = tmp;
				tmp.id = i;
				tmp.isPrimary = shopItem["IsPrimary"].ToBool();
				tmp.value = shopItem["Value"].ToInt(0);
			}
		}break;
		case MiscCache.CUSTOM_RESOURCES:{
			IDictionary<string, object> rawResource = GetCache(miscCache);
			IDictionary<string, object> rawResourceData = (IDictionary<string, object>)rawResource[miscCache.ToString()];
			var shopItems = (IEnumerable<object>)rawResourceData["ShopItems"];
			ShopConfig config = new ShopConfig();
			ShopConfig.Set("CustomResources", config);
			config.ShopItems = new ShopItem[shopItems.Count()];
			for(int i = 0; i < config.ShopItems.Length; i++){
				var shopItem = (IDictionary<string, object>) shopItems.ElementAt(i);
				CustomResourceShopItem tmp = new CustomResourceShopItem();
				config.ShopItems[i] = tmp;
				tmp.id = i;
				tmp.type = shopItem["Type"].ToString();
				tmp.value = shopItem["Value"].ToInt(0);
				tmp.cost = shopItem["Cost"].ToInt(0);
				tmp.topRow = shopItem["TopRow"].ToBool();
			}
		}break;
		case MiscCache.DAILY_REWARDS:{
			DailyRewardsConfig rewards = DailyRewardsConfig.Load();
			
			// The inner value is a list, with one RewardItemConfig per element, each holding its
			// own list of rewards; each reward's Value stays a raw parsed object.
			IEnumerable<object> dailyRewardList = (IEnumerable<object>)GetCache(miscCache)[miscCache.ToString()];
			rewards.rewards = new RewardItemConfig[dailyRewardList.Count()];
			for(int i = 0; i < dailyRewardList.Count(); i++){
				var rewardItem = (IDictionary<string, object>) dailyRewardList.ElementAt(i);
				RewardItemConfig tmp = new RewardItemConfig();
				var subList = rewardItem["Rewards"];
				IEnumerable<object> rawSubList = (IEnumerable<object>) subList;
				tmp.rewardList = new DailyRewardConfig[rawSubList.Count()];
				for(int j = 0; j < rawSubList.Count(); j++){
					var subReward = (IDictionary<string, object>) rawSubList.ElementAt(j);
					DailyRewardConfig singleReward = new DailyRewardConfig();
					singleReward.rewardType = subReward["RewardType"].ToEnum<DAILY_REWARDS>();
					singleReward.value = subReward["Value"];
					tmp.rewardList[j] = singleReward;
				}
				rewards.rewards[i] = tmp;
			}
		}break;
		case MiscCache.ACHIEVEMENTS:{
			// Achievements, bottles and the skill level lock pass the inner value to their owners
			// without reading it here.
			IEnumerable<object> config = (IEnumerable<object>)GetCache(miscCache)[miscCache.ToString()];
			AchievementManager.Load(config);
		}break;
		case MiscCache.BOTTLES:{
			IDictionary<string, object> config = (IDictionary<string, object>)GetCache(miscCache)[miscCache.ToString()];
			BottleManager.GameSparks.LoadMeta(config);
		}break;
		case MiscCache.GUILD_RANKS: {
			GuildRanksConfig.config = new GuildRanksConfig();
			var ranks = (IEnumerable<object>) GetCache(miscCache)[miscCache.ToString()];
			GuildRanksConfig.config.guildRanks = new GuildRanksConfig.GuildPointsRank[ranks.Count()];
			for(int i = 0; i < ranks.Count(); i++){
				var rank = (IDictionary<string, object>) ranks.ElementAt(i);

				var tmp = new GuildRanksConfig.GuildPointsRank();
				tmp.gp = rank["GP"].ToInt(0);
				tmp.dmg = rank["DMG"].ToFloat();
				tmp.hp = rank["HP"].ToFloat();
				tmp.silver = rank["SILVER"].ToInt(0);

				GuildRanksConfig.config.guildRanks[i] = tmp;
			}
		}break;
		case MiscCache.SKILLLEVELLOCK: {
			IDictionary<string, object> cache = (IDictionary<string, object>)GetCache(miscCache)[miscCache.ToString()];
			HeroManager.LoadSkillLevelLockCache(cache);
		}break;
		case MiscCache.EVO_COST: {
			// EvoTiers is cleared, then tier numbers start at 1 in the enumeration order of the
			// parsed dictionary. Example: entries with NewMax 30 then 40 give 30 to 1 and 40 to 2,
			// and MaxPossibleEvoLevel rises to 40 if it was lower. The parse comes from ReadMisc,
			// so it is kept for later reads.
			Hero.EvoTiers.Clear();
			int tierNumber = 1;
			foreach (KeyValuePair<string, object> tier in ReadMisc(MiscCache.EVO_COST)) {
				var packed = (IDictionary<string, object>)tier.Value;
				int level = packed["NewMax"].ToInt(0);
				if (level > Hero.MaxPossibleEvoLevel) {
					Hero.MaxPossibleEvoLevel = level;
				}

				Hero.EvoTiers.Add(level, tierNumber);
				tierNumber++;
			}
		} break;
		case MiscCache.RARITY_UPGRADE: {
			// The entry keyed "DATA" holds shared data and every other key is one entry; the as
			// casts give null when a value is not exactly Dictionary<string, object>.
			Hero.RarityUpgradeAllEntries = new Dictionary<string, Hero.RarityUpgradeEntry>();
			foreach (KeyValuePair<string, object> entry in ReadMisc(MiscCache.RARITY_UPGRADE)) {
				if (entry.Key == "DATA") {
					Hero.RarityUpgradeAllData = new Hero.RarityUpgradeData(entry.Value as Dictionary<string, object>);
				} else {
					Hero.RarityUpgradeAllEntries.Add(entry.Key, new Hero.RarityUpgradeEntry(entry.Value as Dictionary<string, object>));
				}
			}
		} break;
		case MiscCache.BUILDING_HP_MOD: {
			// The generic ReadMisc casts the inner value to a list, which ToFloatArray then
			// converts.
			var buildingSource = ReadMisc<IEnumerable<object>>(MiscCache.BUILDING_HP_MOD);
			float[] buildingHPMod = buildingSource.ToFloatArray();
			BuildingConfig.PostProcessData(buildingHPMod);
		} break;
			
		case MiscCache.UNIT_HP_MOD: {
			var unitSource = ReadMisc<IEnumerable<object>>(MiscCache.UNIT_HP_MOD);
			float[] unitHPMod = unitSource.ToFloatArray();	
			UnitConfig.PostProcessData(unitHPMod);
		} break;
		
		case MiscCache.XP_TABLE: {
			var xpSource = ReadMisc<IEnumerable<object>>(MiscCache.XP_TABLE);
			HeroManager.xpTable = xpSource.ToIntArray();
		} break;
		
		case MiscCache.ATTRIBUTES: {
			var attributes = ReadMisc(MiscCache.ATTRIBUTES);
			// Replaced with a new dictionary; every key must be a HeroType name.
			HeroManager.AttributeScaling = new Dictionary<HeroType, float[]>();
			foreach(var item in attributes) {
				HeroManager.AttributeScaling.Add(item.Key.ToEnum<HeroType>(), item.Value.ToFloatArray());
			}
		}break;
		}
	}
	
	public static void DeserializeCache(QuestManager.QuestName questName){
		// Quest text wraps its data under the quest name, the same layout that IsHashEqual for
		// quests strips before hashing.
		IDictionary<string, object> rawQuests = GetCache(questName);
		IDictionary<string, object> rawQuestData = (IDictionary<string, object>)rawQuests[questName.ToString()];
		QuestManager.LoadQuestMetadata(rawQuestData);
	}
	#endregion
	
	/// <summary>
	/// The first call parses the text and stores the inner object; later calls return that same
	/// object until ReloadCache removes the key. It throws when no text is loaded, and the cast
	/// fails when the inner value is not an object.
	/// </summary>
	public static IDictionary<string, object> ReadMisc(MiscCache key){
		if(parsedMiscCache.ContainsKey(key)){
			return (IDictionary<string, object>) parsedMiscCache[key];
		}else{
			var miscCache = GetCache(key);
			var data = (IDictionary<string, object>)miscCache[key.ToString()];
			parsedMiscCache.Add(key, data);
			return data;
		}
	}
	
	/// <summary>
	/// Shares parsedMiscCache with the non-generic overload, so reading a key as a list here and
	/// then as a dictionary there fails the cast on the kept object.
	/// </summary>
	public static T ReadMisc<T>(MiscCache key){
		if(parsedMiscCache.ContainsKey(key)){
			return (T) parsedMiscCache[key];
		}else{
			var miscCache = GetCache(key);
			var data = (T)miscCache[key.ToString()];
			parsedMiscCache.Add(key, data);
			return data;
		}
	}
	
	
	//Copies the bundled cache from resources to the persistentDataPath directory
	public static void TryLoadQuickCache(){
		// The static skip flag returns early on repeated calls in one process; the PlayerPrefs
		// flag below makes the unpacking happen only once for as long as PlayerPrefs keeps it.
		if(skip) return;
		skip = true;
		if(PlayerPrefs.GetInt("QUICK_CACHE.UNPACKED", 0) == 0){
			// Needs instance already set, which the constructor does before calling this method.
			instance.CacheLoad(QuickCacheLoader);
			// The flag is set only after CacheLoad returns, so an exception during unpacking
			// leaves it unset and unpacking is tried again on the next start.
			PlayerPrefs.SetInt("QUICK_CACHE.UNPACKED", 1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Loads Resources/QuickCache/&lt;name&gt; and returns null for a missing or empty asset.
	/// Otherwise it writes the asset to the Cache folder without reloading and returns the asset
	/// text for CacheLoad to store. The file holds MiniJSON's re-serialized form, named after the
	/// member whatever the first key is.
	/// </summary>
	private static string QuickCacheLoader(string cacheName){
		TextAsset asset = Resources.Load<TextAsset>("QuickCache/" + cacheName);
		if(asset == null) return null;
		if(string.IsNullOrEmpty(asset.text)) return null;
		SaveConfigCache(asset.text.toJsonDict(), false, cacheName);
		return asset.text;
	}
}
