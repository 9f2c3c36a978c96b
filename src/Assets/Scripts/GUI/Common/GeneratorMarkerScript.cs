/*
 * Drives a pulse shared by every marker. CommonUpdate moves one static progress value back and
 * forth between 0 and 1 and turns it into a scale, and each marker copies that scale on rare
 * updates, so all markers pulse in step.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class GeneratorMarkerScript : MonoBehaviour {
	
	private const float 		TIME_SCALE		= 0.85f;
	
	public 						SpriteRenderer 	icon;
	public 						Sprite 			food;
	public 						Sprite 			gold;

	public 						TextBox			textBox;
	public 						ButtonScript	buttonScript;

	public		Transform		scalableStuff;

	private static bool			scaleUp			= true;
	private static float		progress		= 0f;
	public static Vector3		scale			= StaticDefinition.Vector3One;

	private static Vector3		bigScale		= new Vector3( 1.2f, 1.2f, 1f );

	private void Update() {
		if( CoreScript.DoRareUpdate )											scalableStuff.localScale = scale;
	}
	
	public static void CommonUpdate() {
		
		// Progress logic
		if( scaleUp ) {
			// At 0.85 per second, each half of the pulse takes about 1.18 seconds.
			progress															+= Time.deltaTime * TIME_SCALE;
			if( progress >= 1f ) {
				progress														=  1f;
				scaleUp															=  false;
			}
		} else {
			progress															-= Time.deltaTime * TIME_SCALE;
			if( progress <= 0f ) {
				progress														=  0f;
				scaleUp															=  true;
			}
		}

		// Increase the scale logic
		scale																	= Vector3.Lerp( StaticDefinition.Vector3One, bigScale, progress );
	}
}
