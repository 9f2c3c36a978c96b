/*
 * Sets this object's sprite for a building level: the first entry whose inclusive LevelBegin to
 * LevelEnd range holds the level wins, otherwise defaultSprite.
 */
using UnityEngine;

public class BuildingShadowScript : MonoBehaviour {

	public Sprite defaultSprite;
	
	[System.Serializable]
	public class ShadowData {
		public int LevelBegin;
		public int LevelEnd;
		public Sprite Sprite;
	}

	public ShadowData[] shadowData;

	public void SetLevel(int level) {

		SpriteRenderer sprRen = GetComponent<SpriteRenderer>();

		Sprite sprite = defaultSprite;

		foreach (ShadowData shadow in shadowData) {
			
			if (shadow.LevelBegin <= level && shadow.LevelEnd >= level) {
				sprite = shadow.Sprite;
				break;
			}
			
		}

		sprRen.sprite = sprite;
	}
}
