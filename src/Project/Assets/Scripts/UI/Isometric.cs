/*
 * Converts between map tile coordinates and world positions on a diamond isometric grid, with 128
 * by 96 pixel tiles scaled to units by 1/100.
 */
using UnityEngine;

public class Isometric {
	public const float TILE_WIDTH_IN_PIXELS = 128.0f;

	public static float scale = 1.0f/100.0f;
	public static float topViewLimit;
	public static float bottomViewLimit;
	public static float leftViewLimit;
	public static float rightViewLimit;
	// tiles are 128 x 96 pixels: half a tile is 0.64 x 0.48, the 4:3 of SpecialMath.EllipticalCollision
	public static float tileWidth = TILE_WIDTH_IN_PIXELS * scale;
	public static float tileHeight = tileWidth * 0.75f;

	public static float HalfTileWidth {
		get { return tileWidth / 2.0f; }
	}

	public static float HalfTileHeight {
		get { return tileHeight / 2.0f; }
	}

	private Isometric() {

	}

	public static Vector2 MapToScreen(Vector2 coords) {
		return MapToScreen(coords.x, coords.y);
	}

	/// <summary>
	/// Map (1,0) gives (0.64, 0.48), and map (1,1) gives (1.28, 0).
	/// </summary>
	public static Vector2 MapToScreen(float coordX, float coordY) {
		return new Vector2(((coordX + coordY) * HalfTileWidth),
						   ((coordX - coordY) * HalfTileHeight));
	}

	public static Vector2 ScreenToMap(Vector2 coords) {
		return ScreenToMap(coords.x, coords.y);
	}

	/// <summary>
	/// Screen (0.64, 0.48) gives x = (1+1)/2 + 0.5 = 1.5, which truncates to 1, and y = -(int)(0 -
	/// 0.5) = 0. Because the cast truncates toward zero, this rounds to nearest only for
	/// non-negative map coordinates.
	/// </summary>
	public static Vector2 ScreenToMap(float coordX, float coordY) {
		return new Vector2((int)(((coordX / HalfTileWidth) + (coordY / HalfTileHeight)) / 2.0f + 0.5f),
						  -(int)(((coordY / HalfTileHeight) - (coordX / HalfTileWidth)) / 2.0f - 0.5f));
	}

	/// <summary>
	/// Same inverse without rounding, for fractional positions inside a tile.
	/// </summary>
	public static Vector2 ScreenToMapPrecise(float coordX, float coordY) {
		return new Vector2((((coordX / HalfTileWidth) + (coordY / HalfTileHeight)) / 2.0f),
						  -((coordY / HalfTileHeight) - (coordX / HalfTileWidth)) / 2.0f);
	}
}
