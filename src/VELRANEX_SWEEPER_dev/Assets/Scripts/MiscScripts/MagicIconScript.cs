/*
 * Shows one spell's sprite: setting MagicType stores the type and swaps the icon sprite at once,
 * and SetScale resizes it uniformly in X and Y.
 */
using UnityEngine;

public class MagicIconScript: MonoBehaviour
{
	private MagicManager.MAGIC_TYPE magicType;

	public MagicManager.MAGIC_TYPE MagicType
	{
		get { return magicType; }

		set { magicType = value; icon.sprite = ReferenceDictionary.GetSpellSprite(value); }
	}
	
	//Icon sprite
	public SpriteRenderer icon;
	
	public void SetScale(float scale)
	{
		gameObject.transform.localScale = new Vector3 (scale, scale, 1f);
	}
}
