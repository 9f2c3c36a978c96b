/*
 * Holds inspector-filled sprite tables on a prefab that is loaded once from Resources, and looks
 * sprites up by name or by avatar enum. Each lookup is a linear scan that returns the first
 * matching entry, or null when nothing matches, so duplicate keys resolve to the earliest element.
 */
using UnityEngine;

public class CommonReferences : MonoBehaviour {
	public SpritePseudoDictionary[] SpriteReferences;
	public SpriteNamePair[] NamedSprites;

	private static CommonReferences _loadedInstance = null;

	public enum EAvatar {
		Viking,
		ShieldMaiden,
		Destroyer,
		Thief,
		Berserker,
		Valkyrie,
		Dragon,
		Witch,
		Dominator,
		Sorcerer,
		FireArcher,
		Biggy,
		DarkAngel,
		Forseti,
		Kvasir,
		Magni,
		Druid,
		FrostArcher,
		Executor,
		Mystic,
		Brunhild,
		Undead,
		Freya,
		Hel,
		Urd,
		Ignis,
		Ragnar,
		Loki,
		Thor,
		Tyr,
		Delling,
		Odin
	}

	public enum EColor {
		Unit,
		CommonHero,
		RareHero,
		EpicHero,
		LegendaryHero
	};

	#region Accessor

	/// <summary>
	/// Loads the GUI/CommonReferences prefab on first access and caches its component in the static
	/// field for all later calls.
	/// </summary>
	public static CommonReferences Get {
		get {
			if (_loadedInstance == null) {
				_loadedInstance = Resources.Load<GameObject> ("GUI/CommonReferences").GetComponent<CommonReferences>();
			}
			return _loadedInstance;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Names are compared with string equality, so the match is case-sensitive.
	/// </summary>
	public static Sprite FindSprite(string name) {
		foreach (SpriteNamePair namedSprite in Get.NamedSprites) {
			if(namedSprite.name == name) {
				return namedSprite.sprite;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the miniature of the first entry whose key equals the enum value; FindAvatar scans
	/// the same array for the avatar field.
	/// </summary>
	public static Sprite FindMiniature(EAvatar eAvatar) {
		foreach (SpritePseudoDictionary spritePseudoDictionary in Get.SpriteReferences) {
			if(spritePseudoDictionary.key == eAvatar) {
				return spritePseudoDictionary.miniature;
			}
		}
		return null;
	}

	public static Sprite FindAvatar(EAvatar eAvatar) {
		foreach (SpritePseudoDictionary spritePseudoDictionary in Get.SpriteReferences) {
			if(spritePseudoDictionary.key == eAvatar) {
				return spritePseudoDictionary.avatar;
			}
		}
		return null;
	}

	#endregion

	#region Subclasses

	/// <summary>
	/// Serializable, so the array appears in the inspector as editable key and sprite rows.
	/// </summary>
	[System.Serializable]
	public class SpritePseudoDictionary {
		//This behaves like key/value would have.
		public EAvatar key;
		public Sprite miniature;
		public Sprite avatar;
	}
	
	[System.Serializable]
	public class SpriteNamePair {
		public string name;
		public Sprite sprite;
	}

	#endregion
}
