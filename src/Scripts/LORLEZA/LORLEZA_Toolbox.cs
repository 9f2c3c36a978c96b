/*
 * Debug toolbox whose methods appear as buttons through SuperMethodButton. Each one scans the
 * active scene objects with FindObjectsOfType and then logs a count, or disables, destroys or
 * moves what it finds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;

public class LORLEZA_Toolbox : SuperMonoBehaviour
{
	[SuperMethodButton]
	public void CountNullSpriteRenderer()
	{
		// Only the null-sprite commands check for play mode.
		if (!Application.isPlaying)
			return;

		var nullSR = GetNullSR();
		Debug.LogWarning(nullSR.Length);
	}

	[SuperMethodButton]
	public void KillNullSpriteRenderer()
	{
		if (!Application.isPlaying)
			return;

		var nullSR = GetNullSR();

		// Only the SpriteRenderer component is destroyed, half a second later; its GameObject
		// stays.
		nullSR.ForEach(sr => Destroy(sr, 0.5f));
	}

	private SpriteRenderer[] GetNullSR()
	{
		var allSR = FindObjectsOfType<SpriteRenderer>();

		var nullSRList = new List<SpriteRenderer>();

		foreach (var sr in allSR)
		{
			if (sr.sprite == null)
				nullSRList.Add(sr);
		}

		return nullSRList.ToArray();
	}

	[SuperMethodButton]
	public void DisableAllTextBoxes()
	{
		var allTextBoxes = FindObjectsOfType<TextBox>();

		Debug.LogWarning(allTextBoxes.Count());

		allTextBoxes.ForEach(t => t.gameObject.SetActive(false));
	}

	[SuperMethodButton]
	public void HideWalls()
	{
		var allconnectBuildings = FindObjectsOfType<ConnectableBuildingPrefabProperties>();

		allconnectBuildings.ForEach(c => c.gameObject.SetActive(false));
	}

	[SuperMethodButton]
	public void CountUniqueMaterials()
	{
		var allRenderer = FindObjectsOfType<Renderer>();

		var materialCount = new Dictionary<Material, int>();

		foreach (var r in allRenderer)
		{
			if (materialCount.ContainsKey(r.sharedMaterial))
				materialCount[r.sharedMaterial]++;
			else
				materialCount.Add(r.sharedMaterial, 1);
		}

		// Only the number of distinct shared materials is logged, not how often each one is used.
		Debug.LogWarning(materialCount.Count);
	}

	[SuperMethodButton]
	public void HaxZet()
	{
		var spellBuildings = GameObject.Find("Buildings");
		// GetComponentsInChildren includes the root's own Transform, so the Buildings object
		// itself is also moved to the origin and rescaled.
		var allSpellBuildingTransform = spellBuildings.GetComponentsInChildren<Transform>();

		foreach (var t in allSpellBuildingTransform)
		{
			t.position = new Vector3(0f, 0f, 0f);
			t.localScale = StaticDefinition.Vector3One;
		}
	}
}
