
/*
 * Holds inspector-assigned tile sprites and a tile scale, panel and decoration sprites with 2D
 * offsets, and a panel decoration probability. RenderData3D describes a mesh entry with material,
 * rotation, scale and offset.
 */
using UnityEngine;

public class RandomTileScript : MonoBehaviour {
	public float BasicTileScale;
	public Sprite[] BasicTiles;
	public Sprite[] SpawnTiles;
	public RenderData[] BottomPanels;
	public RenderData[] TopPanels;
	public RenderData[] NoWalkDeco;
	public float PanelDecoProbability;
	public RenderData[] PanelDeco;

	[System.Serializable]
	public class RenderData{
		public Sprite sprite;
		[Tooltip("Offset Y musi mieć odwrotny znak względem pozycji unity gdyż oś jest odwrócona w renderze.")]
		public Vector2 offset;
	}

	[System.Serializable]
	public class RenderData3D{
		public Mesh mesh;
		public Material material;
		public Vector3 rotation;
		public Vector3 scale;
		public Vector2 offset;
	}
}
