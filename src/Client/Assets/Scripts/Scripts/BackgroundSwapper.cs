/*
 * Sets up the battle background once per instance. All instances share one static quad mesh sized
 * from the 2048 constants times scaleTo. PvE dungeon fights spawn a dungeon or boss map prefab
 * instead of a texture. Other modes load a map texture into the renderer. Restart clears the guard
 * so this setup runs again.
 */
using UnityEngine;

public class BackgroundSwapper : MonoBehaviour 
{

	public const int SizeX = 2048;
	public const int SizeY = 2048;
	bool startedOnce = false;
	public float scaleTo;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	static Mesh storedMesh = null;
	[HideInInspector]
	public Texture currentTexture;

	public void Start () 
	{
		if(startedOnce)
			return;
		startedOnce = true;
		// Only the first instance builds the mesh, so later scaleTo values have no effect; scaleTo
		// 1 gives a 20.48 by 20.48 quad.
		if(storedMesh == null)
			storedMesh = QuadBuilder.CreateQuadMesh(SizeX / 100f * scaleTo, SizeY / 100f * scaleTo, new Vector4(0f, 0f, 1f, 1f), new Vector2(1, 0.5f));

		this.meshFilter.sharedMesh = storedMesh;

		if(Main.gameplayType == GameplayType.PvE && Main.selectedType == Main.COMBAT_TYPE.DUNGEON)
		{
			currentTexture = null;
			GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(DungeonHelper.IsBossMode ? "Prefabs/map_boss" : "Prefabs/map_dungeon"));
			go.transform.localPosition = new Vector3(25, 0, 800);
			go.transform.localScale = new Vector3(2.75f, 2.75f, 1);
		}
		else
		{
			string textureName = "Map/Textures/Map_01";
			if(Main.gameplayType == GameplayType.Arena)
				textureName = "Map/Textures/Map_03";
			currentTexture = Resources.Load<Texture2D>(textureName);
			// A property block sets the texture for this renderer without changing its shared
			// material.
			MaterialPropertyBlock mpb = new MaterialPropertyBlock ();
			mpb.SetTexture("_MainTex", currentTexture);
			meshRenderer.SetPropertyBlock(mpb);
		}
	}

	public void Restart()
	{
		startedOnce = false;
		Start();
	}

}
