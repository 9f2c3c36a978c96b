/*
 * Serves sprites, materials and colors by enum key from one prefab loaded out of Resources at
 * "GUI/ReferenceDictionary". The first call to any static getter loads that prefab, keeps its
 * component in a static field and runs Create, which copies the inspector arrays into lookup
 * dictionaries. Every later call reads from those dictionaries. The sprite-by-type helpers build a
 * REFERENCE_KEY name from a prefix plus another enum's member name and parse it, so those names
 * must match exactly. Missing sprites and colors get a visible placeholder, while missing
 * materials and offer icons have no fallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReferenceDictionary : MonoBehaviour {
	/// <summary>
	/// Keys for colors set in the colors array. GetColor returns magenta for any key that has no
	/// entry.
	/// </summary>
	public enum COLOR_KEY {
		BOX_COMMON = 1, BOX_RARE = 2, BOX_EPIC = 3, BOX_LEGEND = 4,
		GUILD_RANK_VETERAN = 5
	}
	
	/// <summary>
	/// Values are explicit and not in source order. Unity stores enum fields as their integer, so
	/// changing a number here re-points entries already saved in the prefab's materials array.
	/// </summary>
	public enum MATERIAL_KEY {
		DEFAULT = 0,
		
		GHOST = 21, SIMPLE = 20, TILING = 12, TILING_CLIP_X = 13, TILING_CLIP_Y = 14, TILING_DESATURE = 15,
		TILING_DESATURE_X = 16, TILING_DESATURE_Y = 17,
		
		CLIP_X = 1, CLIP_Y = 2, CLIP_XY = 3, DESATURATION = 4, DESATURATION_CLIP_X = 5, DESATURATION_CLIP_Y = 6,
		NO_ALPHA = 7,
		
		PARTICLE_ADDITIVE_X = 18, PARTICLE_ADDITIVE_Y = 19,
		
		TEXTBOX_CLIP_X = 8, TEXTBOX_CLIP_Y = 9, TEXTBOX_SYMBOL_CLIP_X = 10, TEXTBOX_SYMBOL_CLIP_Y = 11,
		
		PREMIUM = 22, PREMIUM_Y = 23, PREMIUM_SKINNED = 24,

        YELLOW_BUTTON = 25
	}
	
	/// <summary>
	/// Each key's integer is what the prefab's sprite arrays store, so numbers must stay stable.
	/// The SPELL_, GLOW_, HERO_CLASS_, NUMBER_ and TASK_ names must also stay as they are, because
	/// the helper getters build those names as strings.
	/// </summary>
	public enum REFERENCE_KEY {
		LOCKED = 44,
		
		CHEST1 = 0, CHEST2 = 1, CHEST3 = 2, KEY0 = 115, KEY1 = 3, KEY2 = 4, KEY3 = 5,
		
		BUILDING_TIME = 6, BUILDING_TIME_S = 123, BUILDING_TIME_M = 124, BUILDING_TIME_L = 125,
		
		BALLISTA = 7, BANNER = 8, FREEZE = 9, GUARDIAN = 10, HEALING = 11, RAGE = 12, DISPEL = 13,
		
		SKILL_XP_S = 14, SKILL_XP_M = 15, SKILL_XP_L = 16, SKILL_XP_XL = 183,
		HERO_XP_S = 17, HERO_XP_M = 18, HERO_XP_L = 19, HERO_XP_XL = 184,
		
		SHIELD_S = 20, SHIELD_M = 21, SHIELD_L = 22,
		
		PRIMARY_S = 23, PRIMARY_M = 24, PRIMARY_L = 25,
		SECONDARY_S = 26, SECONDARY_M = 27, SECONDARY_L = 28,
		
		HERO_SLOT = 114, ITEM_SLOT = 119, TALENT_SWITCHER = 121,
        
        EVO_DUST = 176,
        EVO_STONE = 177,
        
        SILVER_DUST = 201,
        SILVER_STONE = 202,
        
        HERO_COMMON = 179,
        HERO_RARE = 180,
        HERO_EPIC = 181,
        HERO_LEGEND = 182,
		
		COMMON_BANNER = 29, RARE_BANNER = 30, EPIC_BANNER = 31, DEFAULT_BANNER = 32, LEGEND_BANNER = 130,
		
		MINIATURE_DEFAULT_BANNER = 33, MINIATURE_COMMON_BANNER = 41, MINIATURE_RARE_BANNER = 42,
		MINIATURE_EPIC_BANNER = 43, MINIATURE_LEGEND_BANNER = 131,
		
		ICON_PRIMARY = 45, ICON_SECONDARY = 46, ICON_TROPHIES = 47, ICON_KNOWLEDGE_POINTS = 192, ICON_XP = 48, ICON_RANKING = 186, ICON_ELO = 187, ICON_PREMIUM = 194,
		
		MINIATURE_HERO_COMMON = 83, MINIATURE_HERO_RARE = 84, MINIATURE_HERO_EPIC = 85, MINIATURE_HERO_LEGEND = 132,
		
		HERO_CLASS_ARCHER = 100, HERO_CLASS_MAGE = 101, HERO_CLASS_WARRIOR = 102, HERO_CLASS_TANK = 103, HERO_CLASS_HEALER = 104,
		
		COUNTER_SMALL = 117, GLOW_COUNTER_SMALL = 105,
		
		SHARD_COUNTER = 118,
		
		RED_HEALTH_BAR = 122,
		
		ON_QUEST_ICON = 126, ON_PLATFORM_ICON = 127, ON_INVASION_ICON = 134, RESURRECT_ICON = 146, ATTACK_ICON = 135,

        COLLECTABLE_COMMON = 136, COLLECTABLE_RARE = 137, COLLECTABLE_EPIC = 138, COLLECTABLE_LEGEND = 139, COLLECTABLE_SHARD_COMMON = 140, COLLECTABLE_SHARD_RARE = 141, COLLECTABLE_SHARD_EPIC = 142, COLLECTABLE_SHARD_LEGEND = 143,
		
		SPELL_BALLISTA = 34, SPELL_BANNER = 35, SPELL_FREEZE = 36, SPELL_GUARDIAN = 37, SPELL_HEALING = 38, SPELL_RAGE = 39, SPELL_DISPEL = 40,
		
		STAT_ATK = 50, STAT_DEF = 51, STAT_ATKSPD = 52, STAT_MOVE = 53, STAT_RANGE = 54, STAT_AOE = 55, STAT_FURY = 56, STAT_SLOWRES = 57,
		STAT_SIEGE = 58, STAT_THIEVERY = 59, STAT_HEAL = 60, STAT_HEALSPD = 61, STAT_HEALRA = 62,
		
		GLOW_MINIATURE = 87, GLOW_SPELL = 88, GLOW_SLOT = 89, GLOW_BUTTON_230x70 = 90, GLOW_SQUARE = 91, GLOW_LANGUAGE_FLAG = 92, GLOW_GUILD_SHIELD = 93, GLOW_PLUS = 94, 
		GLOW_HERO_SHOP = 112, GLOW_HERO_PLATFORM = 113, GLOW_CLOSE_WINDOW = 120, GLOW_RIBBON = 164, GLOW_BUILDING_ICON = 165, GLOW_COLLECTABLES_MINIATURE = 185,
		
		TASK_CATEGORY0 = 149, TASK_CATEGORY1 = 150, TASK_CATEGORY2 = 151, TASK_CATEGORY3 = 152,
		
		ENERGY1 = 153, ENERGY2 = 154, ENERGY3 = 155, ENERGY4 = 156,
			
		BOSS_FRAME_BLUE = 157, BOSS_FRAME_RED = 158, BOSS_FRAME_GOLD = 159, BOSS_FRAME_PURPLE = 160,
		
		NUMBER_1 = 166, NUMBER_2 = 167, NUMBER_3 = 168, NUMBER_4 = 169, NUMBER_5 = 170, NUMBER_6 = 171,
		NUMBER_7 = 172, NUMBER_8 = 173, NUMBER_9 = 174, NUMBER_0 = 175,

        HERO_FRAME = 188,
		
		ARENA_CHEST_S1 = 189,
		
		GOLD_STAR = 190, NO_STAR = 191,
		
		UNIT_FRAME = 144, MERCENARY_FRAME = 193,
		
		BOX = 195, BOX_OVERLAY = 196, STARPANEL_COMMON = 197, STARPANEL_RARE = 198, STARPANEL_EPIC = 199, STARPANEL_LEGEND = 200,
		
		INFLUENCE = 203,
		
		ULTRA_STONE = 204,
		
		MISSING_REFERENCE = 1000000000
	}
	
	/// <summary>
	/// Keys for the special offer icon lookup. They have no explicit values, so they count from
	/// PRIMARY = 0.
	/// </summary>
	public enum SpecialOfferElementType {
		PRIMARY, PREMIUM, SECONDARY, TROPHIES, KNOWLEDGE
	}
	
	// ===========================================================
	// STATIC METHODS

	private static ReferenceDictionary _loadedInstance = null;
	
	/// <summary>
	/// Fills the dictionaries only while spriteDictionary is still null, so it does its work once
	/// per loaded instance. All eight sprite arrays feed the same dictionary through Add, which
	/// throws on a repeated key. A REFERENCE_KEY may therefore appear only once across bottles,
	/// uiElements, spells, statsIcons, glows, taskCategoryIcons, bossFrames and numbers together.
	/// </summary>
	private void Create() {
		if(spriteDictionary == null) {
			spriteDictionary = new Dictionary<ReferenceDictionary.REFERENCE_KEY, Sprite>();
			materialDictionary = new Dictionary<ReferenceDictionary.MATERIAL_KEY, Material>();
			colorDictionary = new Dictionary<ReferenceDictionary.COLOR_KEY, Color>();
			specialOfferElementsDictionary = new Dictionary<ReferenceDictionary.SpecialOfferElementType, GameObject>();
			for(int i = 0; i < bottles.Length; i++) {
				spriteDictionary.Add(bottles[i].key, bottles[i].sprite);
			}
			for(int i = 0; i < uiElements.Length; i++) {
				spriteDictionary.Add(uiElements[i].key, uiElements[i].sprite);
			}
			for(int i = 0; i < spells.Length; i++) {
				spriteDictionary.Add(spells[i].key, spells[i].sprite);
			}
			for(int i = 0; i < statsIcons.Length; i++) {
				spriteDictionary.Add(statsIcons[i].key, statsIcons[i].sprite);
			}
			for(int i = 0; i < glows.Length; i++) {
				spriteDictionary.Add(glows[i].key, glows[i].sprite);
			}
			for(int i = 0; i < taskCategoryIcons.Length; i++) {
				spriteDictionary.Add(taskCategoryIcons[i].key, taskCategoryIcons[i].sprite);
			}			
			for(int i = 0; i < bossFrames.Length; i++) {
				spriteDictionary.Add(bossFrames[i].key, bossFrames[i].sprite);
			}
			for (int i = 0; i < numbers.Length; i++) {
				spriteDictionary.Add(numbers[i].key, numbers[i].sprite);
			}
					
			// Materials and colors go into their own dictionaries, so their keys only need to be
			// unique within their own arrays.
			for(int i = 0; i < materials.Length; i++) {
				materialDictionary.Add(materials[i].key, materials[i].material);
			}
			
			for(int i = 0; i < colors.Length; i++) {
				colorDictionary.Add(colors[i].key, colors[i].color);
			}
		}
	}
	
	/// <summary>
	/// Lazily loads the prefab and builds its dictionaries on first use. Every static getter
	/// repeats this same block, so whichever one is called first does the loading.
	/// </summary>
	public static Sprite GetSprite(REFERENCE_KEY key) {
		if(_loadedInstance == null) {
			GameObject goFound = (GameObject)Resources.Load("GUI/ReferenceDictionary");
			ReferenceDictionary rdFound = goFound.GetComponent<ReferenceDictionary>();
			
			_loadedInstance = rdFound;
			_loadedInstance.Create();
		}
		// ContainsKey is checked first, so an unknown key returns a placeholder instead of
		// throwing.
		if(_loadedInstance.spriteDictionary.ContainsKey(key)) {
			return _loadedInstance.spriteDictionary[key];
		} else {
			// The fallback is the dev options button sprite, so a missing key shows up on screen
			// as that icon.
			return Resources.Load<Sprite>("GUI/DevOptions/dev_show_options_button");
		}
	}
	
	/// <summary>
	/// Uses the same lazy load as GetSprite and falls back to Color.magenta for keys missing from
	/// the colors array.
	/// </summary>
	public static Color GetColor(COLOR_KEY key) {
		if(_loadedInstance == null) {
			GameObject goFound = (GameObject)Resources.Load("GUI/ReferenceDictionary");
			ReferenceDictionary rdFound = goFound.GetComponent<ReferenceDictionary>();
			
			_loadedInstance = rdFound;
			_loadedInstance.Create();
		}
		if(_loadedInstance.colorDictionary.ContainsKey(key)) {
			return _loadedInstance.colorDictionary[key];
		} else {
			return Color.magenta;
		}
	}
	
	/// <summary>
	/// Builds a key name from the spell type, for example a type named FREEZE gives "SPELL_FREEZE",
	/// which is SPELL_FREEZE = 36. Renaming a MAGIC_TYPE member without renaming the matching
	/// SPELL_ key breaks the lookup.
	/// </summary>
	public static Sprite GetSpellSprite(MagicManager.MAGIC_TYPE type) {
		return GetSprite(SpecialMath.ToEnum<REFERENCE_KEY>("SPELL_"+type.ToString()));
	}
	/// <summary>
	/// For example GLOW_TYPE.BUTTON_230x70 becomes "GLOW_BUTTON_230x70", which is
	/// GLOW_BUTTON_230x70 = 90.
	/// </summary>
	public static Sprite GetGlowSprite(GlowScript.GLOW_TYPE type) {
		return GetSprite(SpecialMath.ToEnum<REFERENCE_KEY>("GLOW_"+type.ToString()));
	}
	
	/// <summary>
	/// Prefixes the class name with "HERO_CLASS_". Only ARCHER, MAGE, WARRIOR, TANK and HEALER have
	/// matching members.
	/// </summary>
	public static Sprite GetHeroClassSprite(Class type) {
		return GetSprite(SpecialMath.ToEnum<REFERENCE_KEY>("HERO_CLASS_"+type.ToString()));
	}
	
	/// <summary>
	/// The digit becomes part of the name, so 7 gives "NUMBER_7" = 172. Only 0 through 9 have
	/// matching members, so multi-digit numbers must be split by the caller.
	/// </summary>
	public static Sprite GetNumberSprite(int i) {
		return GetSprite(SpecialMath.ToEnum<REFERENCE_KEY>("NUMBER_"+i.ToString()));
	}
	
	/// <summary>
	/// Uses the indexer directly, so a key with no entry in the materials array throws
	/// KeyNotFoundException instead of returning a placeholder.
	/// </summary>
	public static Material GetMaterial(MATERIAL_KEY key) {
		if(_loadedInstance == null) {
			GameObject goFound = (GameObject)Resources.Load("GUI/ReferenceDictionary");
			ReferenceDictionary rdFound = goFound.GetComponent<ReferenceDictionary>();
			
			_loadedInstance = rdFound;
			_loadedInstance.Create();
		}
		return _loadedInstance.materialDictionary[key];
	}
	
	/// <summary>
	/// Prefixes with "TASK_". The matching members are TASK_CATEGORY0 through TASK_CATEGORY3.
	/// </summary>
	public static Sprite GetTaskCategorySprite(TasksManager.TaskCategory TaskCategory) {
		return GetSprite(SpecialMath.ToEnum<REFERENCE_KEY>("TASK_"+TaskCategory.ToString()));
	}

	/// <summary>
	/// Reads specialOfferElementsDictionary with the indexer and no ContainsKey check, so it has no
	/// placeholder like GetSprite.
	/// </summary>
	public static GameObject GetSpecialOfferElementIcon(SpecialOfferElementType soet) {
		if(_loadedInstance == null) {
			GameObject goFound = (GameObject)Resources.Load("GUI/ReferenceDictionary");
			ReferenceDictionary rdFound = goFound.GetComponent<ReferenceDictionary>();
			
			_loadedInstance = rdFound;
			_loadedInstance.Create();
		}
		return _loadedInstance.specialOfferElementsDictionary[soet];
	}

	// ===========================================================
	// PUBLIC VARIABLES
	public ReferenceElement[] bottles;
	/// <summary>
	/// Inspector-filled arrays. They are split only for editing; Create merges all the
	/// ReferenceElement arrays into one sprite lookup.
	/// </summary>
	public ReferenceElement[] uiElements;
	public ReferenceElement[] glows;
	public ReferenceElement[] spells;
	public ReferenceElement[] statsIcons;
	public ReferenceElement[] taskCategoryIcons;
	public ReferenceElement[] bossFrames;
	public ReferenceMaterialElement[] materials;
	public ReferenceElement[] numbers;
	public ReferenceColorElement[] colors;
	
	/// <summary>
	/// One inspector row pairing a key with its sprite. Create copies each row into
	/// spriteDictionary.
	/// </summary>
	[System.Serializable]
	public class ReferenceElement {
		public REFERENCE_KEY key;
		public Sprite sprite;
	}
	
	[System.Serializable]
	public class ReferenceMaterialElement {
		public MATERIAL_KEY key;
		public Material material;
	}
	
	[System.Serializable]
	public class ReferenceColorElement {
		public COLOR_KEY key;
		public Color color;
	}
	
	// ===========================================================
	// PRIVATE VARIABLES
	private Dictionary<REFERENCE_KEY, Sprite> spriteDictionary;
	/// <summary>
	/// Built by Create from the materials array and read by GetMaterial.
	/// </summary>
	private Dictionary<MATERIAL_KEY, Material> materialDictionary;
	private Dictionary<COLOR_KEY, Color> colorDictionary;
	private Dictionary<SpecialOfferElementType, GameObject> specialOfferElementsDictionary;
	
}
