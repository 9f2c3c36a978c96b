/*
 * Builds a colored mesh for a sprite from the template vertices, uvs and triangles, and shares it
 * between every instance that uses the same sprite. Meshes are stored per sprite and then per
 * vertex color, and each one has a count of the instances that show it. Start adds the MeshFilter
 * and MeshRenderer and takes a reference on the white mesh. SetColor moves that reference to a
 * mesh for another color, recoloring or cloning a mesh as needed. OnDestroy releases the reference
 * and destroys meshes that no instance uses any more.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnyMeshRenderer : MonoBehaviour
{
	public Sprite sprite; //note this is only for reading purposes; changing it in the inspector after first frame of play won't do anything
	public Material material;
	
	public Vector3[] vertices;
	public Vector2[] uvs;
	public int[] triangles;

	private MeshData myMeshData;
	private MeshRenderer meshRenderer;
	private MeshFilter meshFilter;
	
	private Color currentColor;
	public float meshSizeMultiplier = 1;

	private bool started;

	public bool skipSetTexture;

	/// <summary>
	/// Keyed by sprite, so the first instance to start with a sprite sets the geometry, multiplier
	/// and texture block for all later instances with that sprite.
	/// </summary>
	static Dictionary<Sprite, MeshData> sharedMeshes = new Dictionary<Sprite, MeshData>();

	void Start()
	{
		// SetColor also calls Start, so without this flag a second call would add duplicate
		// components and count a second reference.
		if (started) return;

		currentColor = Color.white;
			
		meshFilter = gameObject.AddComponent<MeshFilter>();

		FetchMesh();
		// FetchMesh always leaves a white entry with this instance counted, so this lookup finds a
		// mesh.
		meshFilter.sharedMesh = myMeshData.uniqueColors[Color.white].mesh;
		
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		meshRenderer.receiveShadows = false;
		meshRenderer.sharedMaterial = material;
		meshRenderer.useLightProbes = false;

		meshRenderer.SetPropertyBlock(myMeshData.sharedBlock);
			
		started = true;
	}

	void FetchMesh()
	{
		if (sharedMeshes.ContainsKey(sprite))
		{
			MeshData newData = sharedMeshes[sprite];
			MeshCount myMeshCount;
			// If no instance is white right now, the first mesh found is cloned and repainted
			// white instead of rebuilding the geometry.
			if (newData.uniqueColors.TryGetValue(Color.white, out myMeshCount))
			{
				myMeshCount.count++;
			}
			else
			{
				Mesh whiteMesh = null;
				foreach (MeshCount other in newData.uniqueColors.Values)
				{
					whiteMesh = Instantiate(other.mesh) as Mesh;
					whiteMesh.name = other.mesh.name;
					break;
				}
				Color32[] whiteColors = new Color32[whiteMesh.vertices.Length];
				Color32 white = Color.white;
				for (int i = 0; i < whiteColors.Length; i++)
					whiteColors[i] = white;
				whiteMesh.colors32 = whiteColors;
				newData.uniqueColors.Add(Color.white, new MeshCount { mesh = whiteMesh, count = 1 });
			}
			myMeshData = newData;
		}
		else
		{
			Mesh originalMesh = new Mesh();
			originalMesh.name = gameObject.name + " Mesh";
			
			// This changes the public arrays in place. For example, with bounds of 2 by 1 and a
			// multiplier of 1, the vertex (0.5, 0.5) becomes (1, 0.5).
			float width = sprite.bounds.size.x;
			float height = sprite.bounds.size.y;
			
			//vertices adjustment
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].x *= width * meshSizeMultiplier;
				vertices[i].y *= height * meshSizeMultiplier;
			}
			
			originalMesh.vertices = vertices;
			
			//uv adjustment
			Vector4 uvModifier = new Vector4();
			// Stores the sprite rect's offset and size as fractions of the texture. For example, a
			// rect at x=64, width 32 in a 256-wide texture gives x=0.25 and z=0.125, so a uv of 1
			// maps to 0.375.
			uvModifier.x = (sprite.rect.x / (float)sprite.texture.width);
			uvModifier.y = (sprite.rect.y / (float)sprite.texture.height);
			uvModifier.z = (sprite.rect.width / (float)sprite.texture.width);
			uvModifier.w = (sprite.rect.height / (float)sprite.texture.height);
			
			for (int i = 0; i < uvs.Length; i++)
			{
				// Each uv is first scaled about its center by the same multiplier as the vertices.
				// With a multiplier of 2, a uv of 1 becomes 1.5 before the remap.
				uvs[i].x = (uvs[i].x - 0.5f) * meshSizeMultiplier + 0.5f;
				uvs[i].y = (uvs[i].y - 0.5f) * meshSizeMultiplier + 0.5f;
				uvs[i].x = uvModifier.z * uvs[i].x + uvModifier.x;
				uvs[i].y = uvModifier.w * uvs[i].y + uvModifier.y;
			}
			
			originalMesh.uv = uvs;
			originalMesh.triangles = triangles;
			originalMesh.RecalculateNormals();
			
			Color32[] colors = new Color32[originalMesh.vertices.Length];
			
			// currentColor is still white from Start, which matches the white key used below.
			Color32 color = currentColor;
			
			for (int i = 0; i < originalMesh.vertices.Length; i++)
			{
				colors[i] = color;
			}
			
			originalMesh.colors32 = colors;
			
			Dictionary<Color, MeshCount> uniqueColors = new Dictionary<Color, MeshCount>();
			uniqueColors.Add(Color.white, new MeshCount { mesh = originalMesh, count = 1 });


			MaterialPropertyBlock writeMe = new MaterialPropertyBlock();
			if (!skipSetTexture)
				writeMe.SetTexture("_MainTex", sprite.texture);


			myMeshData = new MeshData {
				uniqueColors = uniqueColors,
				sharedBlock = writeMe
			};
			sharedMeshes.Add(sprite, myMeshData);
		}
	}

	void OnDestroy()
	{
		if (started)
		{
			started = true;
			
			// When the count reaches zero, the mesh is destroyed. Once no colors are left, the
			// sprite entry is dropped, so a later instance rebuilds the mesh from its own arrays.
			MeshCount currCount = myMeshData.uniqueColors[currentColor];
			currCount.count--;
			
			if (currCount.count <= 0)
			{				
				DestroyImmediate(currCount.mesh, true);
				myMeshData.uniqueColors.Remove(currentColor);

				if (myMeshData.uniqueColors.Count == 0)
				{
					sharedMeshes.Remove(sprite);
				}
			}
		}
	}

	public void SetColor(Color color)
	{
		Start(); //safety in case we set color in code

		if (color == currentColor) 
			return;
		
		Mesh deleteMesh = null;	
		MeshCount currCount = myMeshData.uniqueColors[currentColor];
		currCount.count--;
		
		// If this instance was the last user of the old color, that mesh is kept and repainted
		// below instead of being cloned. For example, the only white instance set to red, with no
		// red mesh yet, turns the white mesh red.
		if (currCount.count <= 0)
		{
			myMeshData.uniqueColors.Remove(currentColor);
			deleteMesh = currCount.mesh;
		}
		
		if (myMeshData.uniqueColors.ContainsKey(color))
		{
			myMeshData.uniqueColors[color].count++;
		}
		else
		{
			Mesh newMesh = null;
			if (deleteMesh != null) 
			{
				newMesh = deleteMesh;
				deleteMesh = null;
			}
			else
			{
				newMesh = Instantiate(currCount.mesh) as Mesh;
				newMesh.name = currCount.mesh.name;
			}
			
			Color32[] colors = new Color32[newMesh.vertices.Length];
			
			Color32 writeMe = color;
			
			for (int i = 0; i < newMesh.vertices.Length; i++)
				colors[i] = writeMe;
			
			newMesh.colors32 = colors;
			
			myMeshData.uniqueColors.Add(color, new MeshCount { mesh = newMesh, count = 1 });
		}

		
		// This is still set only when the new color already had a mesh, so the freed mesh is not
		// needed.
		if (deleteMesh != null)
			DestroyImmediate(deleteMesh, true);
		
		meshFilter.sharedMesh = myMeshData.uniqueColors[color].mesh;
		currentColor = color;
	}

	/// <summary>
	/// Sums the distinct colored meshes and their reference counts across all sprites.
	/// </summary>
	void LogCount()
	{
		int meshCount = 0;
		int usedByCount = 0;

		foreach (KeyValuePair<Sprite, MeshData> meshD in sharedMeshes)
		{
			meshCount += meshD.Value.uniqueColors.Count;
			foreach (KeyValuePair<Color, MeshCount> meshC in meshD.Value.uniqueColors)
			{
				usedByCount += meshC.Value.count;
			}
		}

		Debug.LogWarning("Meshes: " + meshCount + ", Used By: " + usedByCount);
	}



	private class MeshData
	{
		public Dictionary<Color, MeshCount> uniqueColors;
		public MaterialPropertyBlock sharedBlock;
	}

	private class MeshCount
	{
		public Mesh mesh;
		public int count;
	}
}
