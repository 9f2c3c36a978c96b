/*
 * Adds, removes and detects glow highlights. CreateGlow instantiates the glow prefab as a child of
 * a target, with a sprite chosen by type and an optional shared material. DeleteGlow and HasGlow
 * find glows by their GlowScript component.
 */
using UnityEngine;

public class GlowScript : MonoBehaviour {
	public SpriteRenderer glowSprite;

	public static void CreateGlow( GameObject parent, GLOW_TYPE glowType, Material material = null ) {
		GameObject glowPrefab		= Resources.Load<GameObject>( "GUI/Prefabs/Glow" );
		GlowScript glowObj			= ( Instantiate( glowPrefab ) as GameObject ).GetComponent<GlowScript>();
		glowObj.transform.parent	= parent.transform;
		// Reparenting keeps the world scale, so the local scale becomes double the prefab's world
		// scale.
		glowObj.transform.localScale = glowObj.transform.lossyScale * 2;
		glowObj.transform.position	= new Vector3( parent.transform.position.x, parent.transform.position.y, ( parent.transform.position.z - 0.001f ) );
		glowObj.glowSprite.sprite	= ReferenceDictionary.GetGlowSprite( glowType );
		if( material != null )		glowObj.glowSprite.sharedMaterial = material;
	}

	public static void DeleteGlow( GameObject parent ) {
		foreach( Transform child in parent.transform ) {
			if( child.gameObject.GetComponent<GlowScript>() != null ) {
				Destroy( child.gameObject );
			}
		}
	}

	public static bool HasGlow( GameObject parent ) {
		// GetComponentsInChildren also checks the parent itself and skips inactive children.
		foreach( GlowScript component in parent.GetComponentsInChildren<GlowScript>() ) {
			if ( component  != null ) {
				return true;
			}
		}
		return false;
	}

	public enum GLOW_TYPE {
		MINIATURE = 0,
		SPELL = 1,
		SLOT = 2,
		BUTTON_230x70 = 3,
		LANGUAGE_FLAG = 4,
		SQUARE = 5,
		GUILD_SHIELD = 6,
		PLUS = 7,
		COUNTER_SMALL = 8,
		HERO_SHOP = 9,
		HERO_PLATFORM = 10,
		CLOSE_WINDOW = 11,
		RIBBON = 12,
		BUILDING_ICON = 13,
		COLLECTABLES_MINIATURE = 14,
	};

}
