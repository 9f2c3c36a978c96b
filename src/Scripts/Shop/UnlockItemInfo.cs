/*
 * Shows a building as a shop thumbnail with a counter text. LoadBuilding spawns a level-1 building
 * under this transform at its shopOffset and scale 0.45, and for a farm it also starts the farming
 * animation. If the tallest child sprite is taller than the thumbnail sprite, the building is
 * rescaled to fit 75% of that height. It then applies spriteMaterial to all children.
 * SetShaderProperties passes horizontal clip bounds to the counter text.
 */
using UnityEngine;

public class UnlockItemInfo : MonoBehaviour , ISetShaderProperties
{
	public CatlikeCoding.TextBox.TextBox counter;
	public Material spriteMaterial;
	public SpriteRenderer thumbnail;
	
	public void LoadBuilding(Building.BUILDING_TYPE type)
	{
		BuildingPrefab newBuilding = new BuildingPrefab(type, 1, transform, false);
		newBuilding.GetTransform().localPosition = (Vector3)newBuilding.GetThePrefabItself.GetComponent<BuildingPrefabProperties>().shopOffset;
		newBuilding.GetTransform().localScale = new Vector3(0.45f, 0.45f, 1.0f);
		
		if(type == Building.BUILDING_TYPE.FARM)
			newBuilding.prefabGameObject.GetComponent<FlowerController>().StartFarming(Farm.resourceType.SECONDARY, 0, -1);
		
		if (FindTallestSprite(newBuilding.GetAllChildren()) != null)
		{
			SpriteRenderer sr = FindTallestSprite(newBuilding.GetAllChildren());
			// The new scale replaces 0.45 instead of multiplying it. For example, a thumbnail 2
			// units tall at scale 1 and a tallest sprite 4 units tall give 1 × 2 / 4 × 0.75 =
			// 0.375. Local sprite bounds are compared, not world sizes.
			if(sr.sprite.bounds.size.y > thumbnail.sprite.bounds.size.y)
				newBuilding.GetTransform().localScale = new Vector3(((thumbnail.transform.localScale.x * thumbnail.sprite.bounds.size.y) / sr.sprite.bounds.size.y) * 0.75f, ((thumbnail.transform.localScale.y * thumbnail.sprite.bounds.size.y) / sr.sprite.bounds.size.y) * 0.75f, 1.0f);
		}
		
		SpecialMath.SetChildMaterials(transform, spriteMaterial);
	}

	/// <summary>
	/// Returns null when no child has a SpriteRenderer; on equal heights the first one found is
	/// kept.
	/// </summary>
	private SpriteRenderer FindTallestSprite(Transform[] children)
	{
		SpriteRenderer spriteToReturn = null;
		foreach (Transform child in children)
		{
			SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				if (spriteToReturn == null)
					spriteToReturn = sr;
				else if(sr.sprite.bounds.size.y > spriteToReturn.sprite.bounds.size.y)
					spriteToReturn = sr;
			}
		}
		return spriteToReturn;
	}
	/// <summary>
	/// Write-only property; each set re-renders the counter immediately.
	/// </summary>
	public string Text
	{
		set
		{
			counter.SetText(value);
			counter.RenderText();
		}
	}
	
	public void SetShaderProperties(float left, float right)
	{
		SpecialMath.SetPropertyToTextBox(counter, "clipx", "_CLIP_LEFT", left);
		SpecialMath.SetPropertyToTextBox(counter, "clipx", "_CLIP_RIGHT", right);
	}
}
